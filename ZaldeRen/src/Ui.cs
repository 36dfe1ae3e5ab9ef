/*
 * Builds the text boxes, buttons, labelled form rows and combo boxes used by code-built windows,
 * using fixed brushes from CarbonTheme.Brush. Text given to Button, FormRow and AddChoice is
 * translated with L.T. Combo items keep the untranslated key in Tag, so SelectChoice and
 * ChoiceValue match and return stored keys whatever the language. DecimalValue and Money read and
 * write numbers in the current culture. StatusBg and StatusFg give each status key a background
 * and text brush pair.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZaldeRen
{
    /// <summary>
    /// Control factory for the code-built windows, in the colours of the main window's XAML.
    /// </summary>
    public static class Ui
    {
        public static readonly Brush Bg = CarbonTheme.Brush("#F4F6F9"), Border = CarbonTheme.Brush("#D7DDE5"), Blue = CarbonTheme.Brush("#23658B"), Muted = CarbonTheme.Brush("#667085"), Navy = CarbonTheme.Brush("#172D43");
        public static TextBox Box() { return new TextBox { Padding = new Thickness(6), MinWidth = 220, FontSize = 13 }; }
        /// <summary>
        /// Built on Box, so multi-line fields share its padding, minimum width and font size.
        /// </summary>
        public static TextBox Area() { var box = Box(); box.AcceptsReturn = true; box.TextWrapping = TextWrapping.Wrap; box.MinHeight = 70; box.VerticalScrollBarVisibility = ScrollBarVisibility.Auto; return box; }
        /// <summary>
        /// Callers pass the Estonian text. A primary button is white on the action colour, as the
        /// XAML's PrimaryButton style.
        /// </summary>
        public static Button Button(string text, bool primary)
        {
            var b = new Button { Content = L.T(text), Padding = new Thickness(14, 9, 14, 9), Margin = new Thickness(0, 0, 8, 0), FontWeight = FontWeights.SemiBold, Cursor = System.Windows.Input.Cursors.Hand, BorderThickness = new Thickness(1), BorderBrush = Border, Background = Brushes.White };
            // The border uses the same brush as the background, so the edge blends in. Horizontal
            // padding grows from 14 to 16.
            if (primary) { b.Background = CarbonTheme.Brush("#167C68"); b.BorderBrush = b.Background; b.Foreground = Brushes.White; b.Padding = new Thickness(16, 9, 16, 9); }
            return b;
        }
        public static Button DangerButton(string text)
        {
            // Starts from a non-primary button, so the background stays white and only the text
            // and border turn red.
            var b = Button(text, false); b.Foreground = CarbonTheme.Brush("#B42318"); b.BorderBrush = CarbonTheme.Brush("#F0BDB8");
            return b;
        }
        /// <summary>
        /// The label is added before the control, so a vertical panel shows each label directly
        /// above its field.
        /// </summary>
        public static void FormRow(Panel panel, string label, UIElement control)
        {
            panel.Children.Add(new TextBlock { Text = L.T(label), FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 10, 0, 4) });
            panel.Children.Add(control);
        }
        /// <summary>
        /// The Tag keeps the Estonian key, which is what gets stored; only the shown text is
        /// translated.
        /// </summary>
        public static void AddChoice(ComboBox box, string value) { box.Items.Add(new ComboBoxItem { Content = L.T(value), Tag = value }); }
        public static void SelectChoice(ComboBox box, string value)
        {
            // Reset first so that a value with no matching Tag leaves nothing selected instead of
            // keeping the previous choice.
            box.SelectedIndex = -1;
            for (int i = 0; i < box.Items.Count; i++)
                if (box.Items[i] is ComboBoxItem item && (string)item.Tag == value) { box.SelectedIndex = i; return; }
        }
        /// <summary>
        /// The fallback covers both no selection and an item whose Tag is not a string.
        /// </summary>
        public static string ChoiceValue(ComboBox box, string fallback) { return box.SelectedItem is ComboBoxItem item && item.Tag is string value ? value : fallback; }
        /// <summary>
        /// Fields show numbers in the current culture, so they are read back the same way; text that
        /// does not read counts as 0.
        /// </summary>
        public static decimal DecimalValue(string text)
        {
            decimal value;
            // Null is read as empty. With en-US, "1,234.50" gives 1234.50, while "abc" or "" gives
            // 0.
            return decimal.TryParse((text ?? "").Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out value) ? value : 0m;
        }
        /// <summary>
        /// N2 rounds to two decimals and adds group separators. With en-US, 1234.5 gives "1,234.50
        /// €".
        /// </summary>
        public static string Money(decimal value) { return value.ToString("N2", CultureInfo.CurrentCulture) + " €"; }
        public static Brush StatusBg(string status)
        {
            // Cases compare stored Estonian status keys, not translated text. Any other value,
            // including null, gets the default brush.
            switch (status)
            {
                case "Ootab": return CarbonTheme.Brush("#FFF4E5");
                case "Diagnostika": return CarbonTheme.Brush("#EEF4FF");
                case "Remondis": return CarbonTheme.Brush("#E8F3FB");
                case "Ootel varuosa": return CarbonTheme.Brush("#FDEDEC");
                case "Valmis": return CarbonTheme.Brush("#E7F6EF");
                default: return CarbonTheme.Brush("#F2F4F7");
            }
        }
        public static Brush StatusFg(string status)
        {
            // Uses the same keys as StatusBg, so each status gets a matching text colour for its
            // background.
            switch (status)
            {
                case "Ootab": return CarbonTheme.Brush("#93510B");
                case "Diagnostika": return CarbonTheme.Brush("#3538CD");
                case "Remondis": return CarbonTheme.Brush("#175CD3");
                case "Ootel varuosa": return CarbonTheme.Brush("#B42318");
                case "Valmis": return CarbonTheme.Brush("#067647");
                default: return CarbonTheme.Brush("#344054");
            }
        }
    }
}
