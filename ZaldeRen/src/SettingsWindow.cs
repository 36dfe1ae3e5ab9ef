/*
 * Builds the settings window in code and wires its controls to callbacks from the creator, which
 * does the actual theme, backup, restore, trash, About and diagnostics work. The theme box reports
 * the chosen index through setTheme and then restyles this window from Store.Data.Theme. The
 * company-details button edits Store.Data.IntakeProfile and saves it, rolling back on a failed
 * save. Neither of those two closes the window, unlike the buttons made by Add.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZaldeRen
{
    /// <summary>
    /// The only way to theme, backup, restore, trash, About and diagnostics: the footer buttons for
    /// those stay collapsed. Every action button closes this window before it runs its action.
    /// </summary>
    public class SettingsWindow : Window
    {
        public SettingsWindow(int theme, Action<int> setTheme, Action backup, Action restore, Action about, Action trash, Action diagnostics)
        {
            Title = L.T("Seaded"); Width = 760; Height=610; MinWidth=620; MinHeight=450;
            // The cap keeps the window within the work area's height; the ScrollViewer set as
            // content then scrolls whatever does not fit.
            MaxHeight=SystemParameters.WorkArea.Height; WindowStartupLocation=WindowStartupLocation.CenterOwner; Background=Ui.Bg;
            FontFamily=new FontFamily("Segoe UI"); Icon = SuiteLegal.AppIcon();
            StackPanel root=new StackPanel{Margin=new Thickness(28)};
            Content=new ScrollViewer{Content=root,VerticalScrollBarVisibility=ScrollBarVisibility.Auto};
            Heading(root, L.T("Seaded"),30);
            Heading(root, SuitePrinting.T(L.Code,"Kujundus","Appearance","Оформление"),16);
            ComboBox themeBox=new ComboBox{Name="AppearanceTheme",Padding=new Thickness(8),Margin=new Thickness(0,0,0,12)};
            // The item order must match the main window's ThemeSelector, because the selected
            // index is passed through unchanged. Index 4 is the carbon theme.
            themeBox.Items.Add("Classic Light"); themeBox.Items.Add("Blue Grey"); themeBox.Items.Add("Graphite"); themeBox.Items.Add("Midnight");
            themeBox.Items.Add("JaldaNor Carbon");
            // SelectedIndex is set before the handler is attached, so the opening value does not
            // call setTheme. After setTheme, the carbon check reads Store.Data.Theme, so it
            // reflects the new choice only if setTheme has already stored the theme name there.
            themeBox.SelectedIndex=theme; themeBox.SelectionChanged+=delegate{ setTheme(themeBox.SelectedIndex); CarbonTheme.Apply(this, Store.Data.Theme == "JaldaNorCarbon"); };
            root.Children.Add(themeBox);
            root.Children.Add(new TextBlock{Text=SuitePrinting.T(L.Code,"Kujundus jäetakse järgmiseks avamiseks meelde.","Your appearance choice is saved.","Оформление сохраняется для следующего запуска."),Foreground=Ui.Muted,TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,0,0,24)});
            Heading(root, SuitePrinting.T(L.Code,"Andmed ja varukoopiad","Data and backups","Данные и резервные копии"),16);
            WrapPanel group = new WrapPanel{Margin=new Thickness(0,8,0,12)}; root.Children.Add(group);
            Add(group, L.T("Varukoopia"), backup); Add(group, L.T("Taasta"), restore); Add(group, L.T("Prügikast"), trash);
            WrapPanel links=new WrapPanel{Margin=new Thickness(0,6,0,24)}; root.Children.Add(links);
            Add(links, L.T("Teave"), about); Add(links, L.T("Diagnostika"), diagnostics);
            Button company=new Button{Name="CompanySettings",Content=SuitePrinting.T(L.Code,"Ettevõtte andmed / A4","Company details / A4","Реквизиты компании / A4"),Padding=new Thickness(16,9,16,9),Margin=new Thickness(0,8,0,16),HorizontalAlignment=HorizontalAlignment.Left};
            // The callback keeps the previous profile, swaps in the new one and saves. If Save
            // throws, the previous profile is put back and the exception rethrown, so the
            // in-memory data does not hold a profile that failed to save.
            company.Click+=delegate{CompanyProfileEditor.Edit(this,Store.Data.IntakeProfile,L.Code,next=>{IntakeProfile removed=Store.Data.IntakeProfile;Store.Data.IntakeProfile=next;try{Store.Save();}catch{Store.Data.IntakeProfile=removed;throw;}},true);};root.Children.Add(company);
            root.Children.Add(CarbonTheme.Utilities(this,Store.Root,"TelriVel",L.Code));
            Button close=Ui.Button("Sulge",true); close.HorizontalAlignment=HorizontalAlignment.Right; close.Click+=delegate{Close();}; root.Children.Add(close);
        }
        private static void Heading(Panel panel, string text, double size)
        {
            panel.Children.Add(new TextBlock { Text = text, FontSize = size, Foreground = Ui.Navy, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0,0,0,8) });
        }
        private void Add(Panel panel, string label, Action action)
        {
            Button b=Ui.Button(label,false); b.Margin=new Thickness(0,0,8,8);
            // Close runs first, so an exception thrown by action leaves the click handler after
            // this window has already closed.
            b.Click += delegate { Close(); action(); };
            panel.Children.Add(b);
        }
    }
}
