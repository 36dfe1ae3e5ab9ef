/*
 * Builds the settings dialog in code as a scrolling stack of controls. The caller supplies the
 * actions for export, backup, restore, theme change and the optional about box. Most buttons close
 * the window first and then run their action. The company-details button leaves it open and saves
 * an edited copy of the stored data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace FilamentLite
{
    public class SettingsWindow:Window
    {
        public ComboBox ThemeSelector;
        public SettingsWindow(Action export,Action backup,Action restore,Action<string> theme,Action about=null)
        {
            Ui.Prepare(this,L.T("Seaded"),650,485);MinWidth=600;MinHeight=460;var root=new StackPanel{Margin=new Thickness(24)};
            Content=new ScrollViewer{Content=root,VerticalScrollBarVisibility=ScrollBarVisibility.Auto};
            root.Children.Add(Ui.Text(L.T("Seaded"),26,Ui.Ink));
            var appearance=Ui.Text(L.T("Kujundus"),14,Ui.Muted);appearance.Margin=new Thickness(0,20,0,8);root.Children.Add(appearance);
            // IndexOf returns -1 when Store.Data.Theme is not in Keys, and Math.Max turns that
            // into the first entry. The index is set before SelectionChanged is wired up, so the
            // initial selection does not apply a theme and close the window.
            ThemeSelector=Ui.Combo(Array.ConvertAll(Appearance.Names,L.T),"",false);ThemeSelector.SelectedIndex=Math.Max(0,Array.IndexOf(Appearance.Keys,Store.Data.Theme));
            root.Children.Add(ThemeSelector);var themeHint=Ui.Text(L.T("Kujundus jäetakse järgmiseks avamiseks meelde."),12,Ui.Muted);themeHint.Margin=new Thickness(0,8,0,18);root.Children.Add(themeHint);
            // The theme callback runs first, and the window then recolours itself from the updated
            // Ui.Background and Ui.Ink before closing.
            ThemeSelector.SelectionChanged+=(sender,e)=>Ui.Run(()=>{theme(Appearance.Keys[ThemeSelector.SelectedIndex]);Background=Ui.Background;Foreground=Ui.Ink;Close();});
            root.Children.Add(Ui.Text(L.T("Andmed ja varukoopiad"),14,Ui.Muted));var actions=new WrapPanel{Margin=new Thickness(0,10,0,0)};root.Children.Add(actions);
            string[] names={"CSV eksport","Varukoopia","Taasta varukoopia"};Action[] methods={export,backup,restore};
            // The loop variable is copied into index because the closure captures a variable, not
            // a value. Without the copy, every handler would read the final value 3 and index past
            // the end of methods. Close is called before the action is handed to Ui.Run.
            for(int i=0;i<3;i++){int index=i;Button b=Ui.Button(names[i],false);b.FontSize=12;b.Padding=new Thickness(10,6,10,6);b.Click+=(sender,e)=>{Close();Ui.Run(()=>methods[index]());};actions.Children.Add(b);}
            var help=Ui.Text(L.T("CSV-faili lähevad laotabelis filtreeritud read."),12,Ui.Muted);help.Margin=new Thickness(0,8,0,18);root.Children.Add(help);
            // The about action is optional; when it is null, the button only closes the window.
            Button info=Ui.Button(SuiteLegal.T(L.Code,"Teave","About","О программе"),false);info.HorizontalAlignment=HorizontalAlignment.Left;info.Click+=delegate{Close();if(about!=null)about();};root.Children.Add(info);
            Button company=new Button{Name="CompanySettings",Content=SuitePrinting.T(L.Code,"Ettevõtte andmed / A4","Company details / A4","Реквизиты компании / A4"),Padding=new Thickness(16,9,16,9),Margin=new Thickness(0,8,0,16),HorizontalAlignment=HorizontalAlignment.Left};
            // The profile is written into a copy from Store.Clone, and that copy is saved, so
            // Store.Data itself is not changed in place by this handler.
            company.Click+=delegate{CompanyProfileEditor.Edit(this,Store.Data.IntakeProfile,L.Code,delegate(IntakeProfile profile){InventoryData wrapper=Store.Clone(Store.Data);wrapper.IntakeProfile=profile;Store.Save(wrapper);},false);};
            root.Children.Add(company);root.Children.Add(CarbonTheme.Utilities(this,Store.Root,"Filament Lite",L.Code));
            Button close=Ui.Button("Sulge",true);close.HorizontalAlignment=HorizontalAlignment.Right;close.Click+=delegate{Close();};root.Children.Add(close);
        }
    }
}
