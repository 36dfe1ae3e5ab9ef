/*
 * Builds one shared colour palette from a theme key, so that window and drawing code all read
 * their brushes from the same static fields. Keys and Names are parallel arrays, so a position in
 * the list of names maps to the key at the same position. Apply copies the carbon palette from
 * CarbonTheme and returns early. Every other key goes through the same ternaries. Until Apply
 * runs, the brush fields declared below stay null.
 */
using System;
using System.Windows.Media;
namespace FilamentLite
{
    public static class Appearance
    {
        /// <summary>
        /// Keep Keys and Names in the same length and order, because SettingsWindow turns a combo
        /// index into a key by position.
        /// </summary>
        public static readonly string[] Keys = { "ocean", "forest", "plum", "carbon" };
        public static readonly string[] Names = { "Ookean", "Mets", "Ploom", "ToolRepair Carbon" };
        public static void Apply(string key)
        {
            // The return is needed: without it, the light-palette assignments below would
            // overwrite every carbon brush, Surface included.
            if (key == "carbon")
            {
                Ui.Ink = CarbonTheme.Ink; Ui.Muted = CarbonTheme.Muted; Ui.Green = CarbonTheme.Accent;
                Ui.Background = CarbonTheme.Background;
                Header = CarbonTheme.Brush("#17181D"); Highlight = CarbonTheme.Highlight;
                HeaderText = CarbonTheme.Muted; TableHeader = CarbonTheme.Raised; Alternate = CarbonTheme.Brush("#242830"); Line = CarbonTheme.Line; Surface = CarbonTheme.Surface;
                return;
            }
            // Any key other than forest or plum, including "ocean", null or an unknown string,
            // leaves both flags false and gets the last value of each ternary, for example
            // "#203047" for Ink.
            bool forest = key == "forest", plum = key == "plum";
            Ui.Ink = Ui.Brush(forest ? "#233E31" : plum ? "#3B2946" : "#203047");
            Ui.Muted = Ui.Brush(forest ? "#627C69" : plum ? "#806A89" : "#687B90");
            Ui.Green = Ui.Brush(forest ? "#3E7950" : plum ? "#86549D" : "#167C68");
            Ui.Background = Ui.Brush(forest ? "#F1F6EF" : plum ? "#F7F2F9" : "#F3F6FA");
            Header = Ui.Brush(forest ? "#203D2D" : plum ? "#392344" : "#172D43");
            Highlight = Ui.Brush(forest ? "#B8DA91" : plum ? "#D8B0EC" : "#83D2BC");
            HeaderText = Ui.Brush(forest ? "#D0E1D0" : plum ? "#DFCFE7" : "#C0CEDC");
            TableHeader = Ui.Brush(forest ? "#E5EEE1" : plum ? "#EFE5F4" : "#EAF0F6");
            Alternate = Ui.Brush(forest ? "#F7FAF5" : plum ? "#FBF8FD" : "#F9FBFD");
            Line = Ui.Brush(forest ? "#D5E2CF" : plum ? "#E3D6EB" : "#DEE5EE");
            // Surface is white in all three light themes; only the carbon branch uses a different
            // surface.
            Surface = Brushes.White;
        }
        public static Brush Header;
        public static Brush Highlight;
        public static Brush HeaderText;
        public static Brush TableHeader;
        public static Brush Alternate;
        public static Brush Line;
        public static Brush Surface;
    }
    public sealed class SpoolImageConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// System.Convert.ToString turns a null value into an empty string, and Create then swaps
        /// that for its default grey. ConvertBack throws, so the converter only works one way.
        /// </summary>
        public object Convert(object value, Type target, object parameter, System.Globalization.CultureInfo culture) { return SpoolArt.Create(System.Convert.ToString(value)); }
        public object ConvertBack(object value, Type target, object parameter, System.Globalization.CultureInfo culture) { throw new NotSupportedException(); }
    }
}
