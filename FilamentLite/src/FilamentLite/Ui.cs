using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FilamentLite
{
    /// <summary>
    /// Small control factory shared by the windows. The brushes start as the ocean theme and are
    /// replaced by Appearance.Apply.
    /// </summary>
    public static class Ui
    {
        public static Brush Ink = Brush("#203047"), Muted = Brush("#687B90"), Green = Brush("#167C68"), Background = Brush("#F3F6FA");
        /// <summary>
        /// Throws on a code that is not a colour; HexConverter relies on that to fall back.
        /// </summary>
        public static Brush Brush(string hex) { return CarbonTheme.Brush(hex); }
        public static TextBlock Text(string text, double size, Brush brush) { return new TextBlock { Text = text, FontSize = size, Foreground = brush, TextWrapping = TextWrapping.Wrap }; }
        public static TextBox Input(string text) { return new TextBox { Text = text ?? "", FontSize = 14, Padding = new Thickness(6, 5, 6, 5) }; }
        /// <summary>
        /// Callers pass Estonian keys. A primary button has white text on the accent fill, which is
        /// also what CarbonTheme keeps as a primary button.
        /// </summary>
        public static Button Button(string text, bool primary)
        {
            var b = new Button { Content = L.T(text), Padding = new Thickness(14, 8, 14, 8), Margin = new Thickness(0, 0, 8, 8), FontSize = 13 };
            if (primary) { b.Foreground = Brushes.White; b.Background = Green; b.BorderBrush = Green; b.FontWeight = FontWeights.SemiBold; }
            return b;
        }
        /// <summary>
        /// Items go in through ItemsSource, because MainWindow.Refresh later replaces ItemsSource on
        /// the same combos and a combo filled through Items would refuse that.
        /// </summary>
        public static ComboBox Combo(IEnumerable<string> items, string selected, bool editable)
        {
            var box = new ComboBox { ItemsSource = items.ToList(), IsEditable = editable, FontSize = 14, Padding = new Thickness(6, 5, 6, 5) };
            box.SelectedItem = selected; if (editable) box.Text = selected ?? "";
            return box;
        }
        public static Border Card(UIElement content, Thickness padding) { return new Border { Child = content, Padding = padding, Background = Brushes.White, BorderBrush = Brush("#DEE5EE"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8) }; }
        public static void Prepare(Window window, string title, double width, double height)
        {
            window.Title = title; window.Width = width; window.Height = height; window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Background = Background; window.Foreground = Ink; window.FontFamily = new FontFamily("Segoe UI"); window.Icon = SuiteLegal.AppIcon();
        }
        /// <summary>
        /// Every command runs through here, so a refused change shows its message instead of ending
        /// the program.
        /// </summary>
        public static void Run(Action action)
        {
            try { action(); }
            catch (Exception ex) { MessageBox.Show(ex.Message, L.T("Viga"), MessageBoxButton.OK, MessageBoxImage.Warning); }
        }
        /// <summary>
        /// No rounding and no group separator, so Number reads back exactly what N wrote; Store.Edit
        /// refuses any change of the weights.
        /// </summary>
        public static string N(decimal value) { return value.ToString(CultureInfo.CurrentCulture); }
        public static decimal Number(string text, string field)
        {
            decimal value;
            if (decimal.TryParse((text ?? "").Trim().Replace(',', '.'), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value)) return value;
            throw new FormatException(L.F("Sisesta arv: {0}", L.T(field)));
        }
    }
}
