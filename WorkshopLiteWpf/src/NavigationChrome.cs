using System.Windows;

public static class NavigationChrome
{
    static System.Windows.Controls.ControlTemplate light, dark;
    /// <summary>
    /// Each theme's template is parsed once and cached. Later calls return the same instance for
    /// every tab.
    /// </summary>
    static System.Windows.Controls.ControlTemplate Template(bool isDark)
    {
        // The caches are plain static fields with no locking, so this is meant to be called on the
        // UI thread.
        if (isDark && dark != null) return dark;
        if (!isDark && light != null) return light;
        string top = isDark ? "#353B46" : "#FFFFFF", bottom = isDark ? "#232830" : "#E5EAF0";
        string line = isDark ? "#515A69" : "#BBC6D3", selected = isDark ? "#465466" : "#FFFFFF";
        string accent = isDark ? "#83BEDF" : "#23658B";
        string highlight = isDark ? "#667283" : "#FFFFFF";
        string xaml =
"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='TabItem'>" +
"<Grid Margin='0,2,6,0'><Border x:Name='Frame' BorderBrush='LINE' BorderThickness='1' CornerRadius='6,6,0,0'>" +
"<Border.Background><LinearGradientBrush StartPoint='0,0' EndPoint='0,1'><GradientStop Color='TOP' Offset='0'/><GradientStop Color='BOTTOM' Offset='1'/></LinearGradientBrush></Border.Background>" +
"<Grid><Border BorderBrush='HIGHLIGHT' BorderThickness='0,1,0,0' CornerRadius='5,5,0,0' Margin='1'/>" +
"<ContentPresenter Margin='17,11,17,13' ContentSource='Header' RecognizesAccessKey='True' HorizontalAlignment='Center' VerticalAlignment='Center'/>" +
"<Border x:Name='Active' Height='3' VerticalAlignment='Bottom' Background='Transparent'/></Grid></Border></Grid>" +
"<ControlTemplate.Triggers><Trigger Property='IsSelected' Value='True'>" +
"<Setter TargetName='Frame' Property='Background' Value='SELECTED'/><Setter TargetName='Frame' Property='BorderBrush' Value='ACCENT'/>" +
"<Setter TargetName='Active' Property='Background' Value='ACCENT'/><Setter Property='FontWeight' Value='Bold'/></Trigger>" +
"<Trigger Property='IsMouseOver' Value='True'><Setter TargetName='Frame' Property='BorderBrush' Value='ACCENT'/></Trigger>" +
"<Trigger Property='IsKeyboardFocused' Value='True'><Setter TargetName='Frame' Property='BorderThickness' Value='2'/><Setter TargetName='Frame' Property='BorderBrush' Value='ACCENT'/></Trigger>" +
"<Trigger Property='IsEnabled' Value='False'><Setter TargetName='Frame' Property='Opacity' Value='.5'/></Trigger></ControlTemplate.Triggers></ControlTemplate>";
        // The replace order matters: "TOP" is replaced after the colour names are inserted, and
        // "HIGHLIGHT" goes first so no token is hit inside another. A token name appearing inside
        // an inserted hex colour cannot happen, since colours contain only '#' and hex digits.
        xaml = xaml.Replace("HIGHLIGHT", highlight).Replace("SELECTED", selected).Replace("ACCENT", accent).Replace("BOTTOM", bottom).Replace("TOP", top).Replace("LINE", line);
        System.Windows.Controls.ControlTemplate result = (System.Windows.Controls.ControlTemplate)System.Windows.Markup.XamlReader.Parse(xaml);
        if (isDark) dark = result; else light = result;
        return result;
    }
    public static void Apply(System.Windows.Controls.TabControl tabs, bool isDark, System.Windows.Controls.Button release = null)
    {
        if (tabs == null) return;
        // Only items that are TabItem objects are styled. Other items, such as bound data objects,
        // are skipped.
        foreach (object item in tabs.Items)
        {
            System.Windows.Controls.TabItem tab = item as System.Windows.Controls.TabItem;
            if (tab == null) continue;
            // The Tag marks these tabs as navigation tabs and is set on every call.
            tab.Tag = "SuiteNavigation"; tab.Template = Template(isDark);
            tab.Foreground = isDark ? System.Windows.Media.Brushes.White : CarbonTheme.Brush("#24364A");
            tab.FontSize = 13; tab.FontWeight = System.Windows.FontWeights.SemiBold;
        }
        if (release != null)
        {
            // The release button's look is reset on each call so it follows the current theme.
            release.Tag = "SuiteRelease"; release.FontWeight = System.Windows.FontWeights.Bold; release.Margin = new Thickness(16, 0, 14, 0);
            release.BorderThickness = new Thickness(1);
            release.Background = CarbonTheme.Brush(isDark ? "#594427" : "#FFF0D3");
            release.Foreground = CarbonTheme.Brush(isDark ? "#FFE3AE" : "#74490B");
            release.BorderBrush = CarbonTheme.Brush(isDark ? "#AB8550" : "#C89B55");
        }
    }
}
