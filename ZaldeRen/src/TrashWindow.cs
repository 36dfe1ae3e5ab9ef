/*
 * Lists the soft-deleted machines and parts from Store.Data in one grid and lets the user restore
 * or permanently remove the selected row. Refresh rebuilds every row from the store, so the grid
 * never holds its own copy of the data. Restore and Purge both look the record up by the row's
 * KindKey and Id, then save the store, set Changed and call Refresh. AboutWindow hands the module
 * version and current language code to the suite's shared about window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ZaldeRen
{
/// <summary>
/// Deleted machines and parts. Restoring returns a machine to the list it was deleted from; a
/// permanent delete removes the record only. Changed tells the caller to refresh its lists.
/// </summary>
public class TrashWindow:Window
{
 /// <summary>
 /// Set to true after each save in Restore or Purge; nothing in this window sets it back to false.
 /// </summary>
 public bool Changed;
 /// <summary>
 /// Single selection matters because Restore and Purge act only on SelectedItem.
 /// </summary>
 private DataGrid grid=new DataGrid{IsReadOnly=true,AutoGenerateColumns=false,CanUserAddRows=false,SelectionMode=DataGridSelectionMode.Single,RowHeight=34,Margin=new Thickness(0,0,0,12)};
 public TrashWindow()
 {
  Title=L.T("Prügikast");Width=900;Height=560;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var root=new DockPanel{Margin=new Thickness(14)};Content=root;
  // Each pair is a header to translate and the TrashRow property to bind. Info takes the remaining
  // width, Kind gets 110 and the rest get 200.
  foreach(var c in new[]{new[]{"Tüüp","Kind"},new[]{"Nimetus / TR","Title"},new[]{"Info","Info"},new[]{"Kustutatud","DeletedAt"}})
   grid.Columns.Add(new DataGridTextColumn{Header=L.T(c[0]),Binding=new Binding(c[1]),Width=c[1]=="Info"?new DataGridLength(1,DataGridLengthUnitType.Star):new DataGridLength(c[1]=="Kind"?110:200)});
  var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right};
  var restore=Ui.Button("↶ Taasta",true);var purge=Ui.DangerButton("Kustuta jäädavalt");var close=Ui.Button("Sulge",false);
  restore.Click+=(_,__)=>Restore();purge.Click+=(_,__)=>Purge();close.Click+=(_,__)=>Close();
  row.Children.Add(restore);row.Children.Add(purge);row.Children.Add(close);
  // The docked row is added before the grid because a DockPanel's last child fills the space that
  // is left.
  DockPanel.SetDock(row,Dock.Bottom);root.Children.Add(row);root.Children.Add(grid);
  Refresh();
 }
 void Refresh()
 {
  // Machines come first, then parts. KindKey stays the fixed Estonian key while Kind is
  // translated, so Restore and Purge compare KindKey and work in any language.
  grid.ItemsSource=Store.Data.Machines.Where(m=>m.Deleted).Select(m=>new TrashRow{KindKey="Masin",Kind=L.T("Masin"),Id=m.Id,Title=m.TrNo+" · "+m.Client,Info=(m.Manufacturer+" "+m.Model+" "+m.Registration).Trim(),DeletedAt=m.DeletedAt})
   .Concat(Store.Data.Parts.Where(p=>p.Deleted).Select(p=>new TrashRow{KindKey="Varuosa",Kind=L.T("Varuosa"),Id=p.Id,Title=p.Name,Info=(p.PartNo+" "+p.Manufacturer).Trim(),DeletedAt=p.DeletedAt})).ToList();
 }
 void Restore()
 {
  var r=grid.SelectedItem as TrashRow;if(r==null)return;
  // Archived is set back from DeletedWasArchived, so a machine deleted from the archive returns to
  // the archive and not to the active list.
  if(r.KindKey=="Masin"){var m=Store.Data.Machines.First(x=>x.Id==r.Id);m.Deleted=false;m.Archived=m.DeletedWasArchived;m.DeletedAt="";}
  else{var p=Store.Data.Parts.First(x=>x.Id==r.Id);p.Deleted=false;p.DeletedAt="";}
  Store.Save();Changed=true;Refresh();
 }
 void Purge()
 {
  var r=grid.SelectedItem as TrashRow;if(r==null)return;
  // Only an explicit Yes continues; No or closing the dialog leaves the record untouched.
  if(MessageBox.Show(this,L.T("Kas kustutada valitud kirje jäädavalt?\n\nSeda tegevust ei saa tagasi võtta."),L.T("Kinnita jäädav kustutamine"),MessageBoxButton.YesNo,MessageBoxImage.Warning)!=MessageBoxResult.Yes)return;
  // RemoveAll drops every record with that Id from the matching list.
  if(r.KindKey=="Masin")Store.Data.Machines.RemoveAll(x=>x.Id==r.Id);else Store.Data.Parts.RemoveAll(x=>x.Id==r.Id);
  Store.Save();Changed=true;Refresh();
 }
}

public class AboutWindow : SuiteAboutWindow
{
    /// <summary>
    /// L.Code is read once here, so an open About window keeps the language it was created in.
    /// </summary>
    public AboutWindow() : base("TelriVel " + SuiteSupport.ModuleVersion, "TelriVel.exe", L.Code) { }
}
}
