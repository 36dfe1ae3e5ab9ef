using System.Windows;
using System.Windows.Controls;

public class SuiteAboutWindow : Window
{
    /// <summary>
    /// The lang argument is passed straight to the SuiteLegal helpers and is separate from L, so
    /// this window can be localised by any caller.
    /// </summary>
    public SuiteAboutWindow(string title, string file, string lang)
    {
        Title = title + " · " + SuiteLegal.T(lang, "Teave", "About", "О программе"); Width = 780; Height = 610;
        // The height is capped at the work area, and the content sits in a ScrollViewer, so on
        // small screens the text scrolls and is not cut off.
        MinWidth = 580; MaxHeight = SystemParameters.WorkArea.Height;
        // CenterOwner only centres the window when an Owner is set. Without one, WPF places the
        // window at its default position.
        WindowStartupLocation = WindowStartupLocation.CenterOwner; Icon = SuiteLegal.AppIcon();
        Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(243, 246, 250));
        FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
        StackPanel root = new StackPanel { Margin = new Thickness(26) };
        root.Children.Add(new TextBlock { Text = title, FontSize = 28, FontWeight = FontWeights.Bold,
            Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(32, 48, 71)) });
        root.Children.Add(new TextBlock { Text = SuiteLegal.Freeware(lang), FontSize = 18,
            Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(22, 124, 104)),
            TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 12, 0, 18) });
        root.Children.Add(new TextBlock { Text = SuiteLegal.FreewareDetail(lang), FontSize = 14, TextWrapping = TextWrapping.Wrap });
        // Navigation gets this window and the file name, so its links can act relative to this
        // window.
        root.Children.Add(SuiteLegal.Navigation(this, file, lang)); root.Children.Add(SuiteLegal.Info(this, lang));
        var close = new Button { Content = SuiteLegal.T(lang, "Sulge", "Close", "Закрыть"), Padding = new Thickness(22, 8, 22, 8),
            HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 22, 0, 0) };
        close.Click += delegate { Close(); };
        // The Close button is added last, so it sits below the links and scrolls together with the
        // rest of the content.
        root.Children.Add(close); Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }
}
