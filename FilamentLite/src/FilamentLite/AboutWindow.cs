/*
 * Defines the about window, set up entirely through its base constructor, and a one-way value
 * converter from a bound value's text to a brush.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace FilamentLite
{
    public class AboutWindow : SuiteAboutWindow
    {
        public AboutWindow() : base("Filament Lite " + SuiteSupport.ModuleVersion, "FilamentLite.exe", L.Code) { }
    }

    public sealed class HexConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type t, object p, CultureInfo c)
        {
            // Any failure, in the string conversion or inside Ui.Brush, yields a gray brush
            // instead of an exception.
            try { return Ui.Brush(System.Convert.ToString(value)); } catch { return Brushes.Gray; }
        }

        public object ConvertBack(object value, Type t, object p, CultureInfo c) { throw new NotSupportedException(); }
    }
}
