/*
 * Attaches parts from the shared parts list to a machine as used parts: adding takes the quantity
 * from stock and removing gives it back. The constructor builds the picker row, a read-only grid
 * and a price summary, and wires buttons whose handlers change Store.Data or the machine and then
 * call Store.Save and RefreshLocal. RefreshLocal is the one place that rebuilds the picker items,
 * the grid rows and the summary from current data. A change shows up only after it runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ZaldeRen
{
public class UsedPartsWindow:Window{
    Machine machine;
    ComboBox parts=new ComboBox();
    /// <summary>
    /// When unchecked, all non-deleted parts are listed; when checked, only parts that Records.Fits
    /// accepts for this machine.
    /// </summary>
    CheckBox onlyCompatible=new CheckBox{Content=L.T("Ainult sobivad varuosad")};
    TextBox qty=Ui.Box();
    TextBlock priceSummary=new TextBlock{Name="JobPriceSummary",TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,4,16,4),VerticalAlignment=VerticalAlignment.Center};
    DataGrid grid=new DataGrid();
    /// <summary>
    /// RequiredPartIds is replaced only when the required-parts dialog returns true. A new part
    /// starts with stock 1 and this machine's key as compatible. It is added to Store.Data only
    /// when the edit dialog confirms, and it is then reselected by Id, because RefreshLocal
    /// replaced all picker items.
    /// </summary>
    public UsedPartsWindow(Machine m){machine=m;Title=L.F("Kasutatud varuosad – {0}",m.TrNo);Width=900;Height=600;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");Grid r=new Grid{Margin=new Thickness(14)};r.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});r.RowDefinitions.Add(new RowDefinition());r.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});Content=r;WrapPanel top=new WrapPanel{Margin=new Thickness(0,0,0,10)};parts.Width=520;parts.Height=38;parts.Margin=new Thickness(0,0,8,0);qty.Width=80;qty.Height=38;qty.Text="1";qty.Margin=new Thickness(0,0,8,0);Button add=Ui.Button("+ Lisa tööle",true);add.Click+=AddPart;onlyCompatible.Click+=delegate{RefreshLocal();};top.Children.Add(onlyCompatible);Button required=Ui.Button("Vajalikud varuosad",false);required.Click+=delegate{var w=new RequiredPartsWindow(machine,machine.RequiredPartIds){Owner=this};if(w.ShowDialog()==true){machine.RequiredPartIds=w.Selected;Store.Save();RefreshLocal();}};top.Children.Add(required);Button createPart=Ui.Button("+ Uus varuosa",false);createPart.Click+=delegate{var part=new Part{Stock=1};part.CompatibleMachines.Add(Records.MachineKey(machine));var w=new PartEditWindow(part){Owner=this};if(w.ShowDialog()==true){Store.Data.Parts.Add(part);Store.Save();RefreshLocal();parts.SelectedItem=parts.Items.Cast<PartChoice>().FirstOrDefault(x=>x.Id==part.Id);}};top.Children.Add(createPart);top.Children.Add(parts);top.Children.Add(qty);top.Children.Add(add);Grid.SetRow(top,0);r.Children.Add(top);grid.AutoGenerateColumns=false;grid.IsReadOnly=true;grid.CanUserAddRows=false;grid.HeadersVisibility=DataGridHeadersVisibility.Column;grid.RowHeight=36;grid.Columns.Add(new DataGridTextColumn{Header=L.T("Varuosa"),Binding=new Binding("Name"),Width=new DataGridLength(1,DataGridLengthUnitType.Star)});grid.Columns.Add(new DataGridTextColumn{Header=L.T("Kood"),Binding=new Binding("Code"),Width=150});grid.Columns.Add(new DataGridTextColumn{Header=L.T("Kogus"),Binding=new Binding("Qty"),Width=105});grid.Columns.Add(new DataGridTextColumn{Header=L.T("Ühiku hind"),Binding=new Binding("UnitPrice"),Width=145});grid.Columns.Add(new DataGridTextColumn{Header=L.T("Kokku"),Binding=new Binding("Total"),Width=110});Grid.SetRow(grid,1);r.Children.Add(grid);StackPanel b=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,10,0,0)};Button remove=Ui.DangerButton("Eemalda valitud");Button close=Ui.Button("Sulge",false);remove.Click+=RemovePart;close.Click+=delegate{Close();};b.Children.Add(priceSummary);b.Children.Add(remove);b.Children.Add(close);Grid.SetRow(b,2);r.Children.Add(b);RefreshLocal();}
    /// <summary>
    /// ToString returns Text so the ComboBox displays it; Id is used to find the real part again in
    /// AddPart.
    /// </summary>
    class PartChoice{public string Id{get;set;}public string Text{get;set;} public override string ToString(){return Text;}}
    /// <summary>
    /// All values are preformatted display strings; Id links a grid row back to its UsedPart in
    /// RemovePart.
    /// </summary>
    class UsedRow{public string Id{get;set;}public string Name{get;set;}public string Code{get;set;}public string Qty{get;set;}public string UnitPrice{get;set;}public string Total{get;set;}}
    void RefreshLocal(){
        // Required parts come first, then fitting parts, then parts by name. A required part that
        // does not fit therefore precedes a fitting one. Setting index 0 on every rebuild resets
        // the picker to the top item after each add or remove.
        parts.ItemsSource=Store.Data.Parts.Where(x=>!x.Deleted && (!onlyCompatible.IsChecked.GetValueOrDefault() || Records.Fits(x,machine))).OrderByDescending(x=>machine.RequiredPartIds.Contains(x.Id)).ThenByDescending(x=>Records.Fits(x,machine)).ThenBy(x=>x.Name).Select(x=>new PartChoice{Id=x.Id,Text=(machine.RequiredPartIds.Contains(x.Id)?L.T("Vajalik")+" — ":"")+(Records.Fits(x,machine)?"✓ ":"")+x.Name+" | "+x.PartNo+L.F(" | laos {0}",x.Stock)}).ToList();if(parts.Items.Count>0)parts.SelectedIndex=0;
        priceSummary.Text=JobPriceEditor.Summary(machine.EstimatedPrice,machine.PartsTotal,machine.AutoCalculatePrice,L.Code);
        // Each row total is SellPrice times Quantity, for example 4.00 × 2.5 = 10.00, formatted by
        // Ui.Money.
        grid.ItemsSource=machine.UsedParts.Select(x=>new UsedRow{Id=x.Id,Name=x.Name,Code=x.PartNo,Qty=x.Quantity.ToString(),UnitPrice=Ui.Money(x.SellPrice),Total=Ui.Money(x.SellPrice*x.Quantity)}).ToList();
    }
    /// <summary>
    /// Nothing happens if no part is chosen, the part's Id is no longer found, or the quantity is
    /// zero or less. With Stock 3 and a quantity of 5, only a warning appears. Otherwise stock
    /// drops and the used entry keeps the sell price current at this moment.
    /// </summary>
    void AddPart(object sender,RoutedEventArgs e){var ch=parts.SelectedItem as PartChoice;if(ch==null)return;var p=Store.Data.Parts.FirstOrDefault(x=>x.Id==ch.Id);decimal q=Ui.DecimalValue(qty.Text);if(p==null||q<=0)return;if(p.Stock<q){MessageBox.Show(this,L.T("Laos pole piisavalt."),"TelriVel",MessageBoxButton.OK,MessageBoxImage.Warning);return;}p.Stock-=q;machine.UsedParts.Add(new UsedPart{PartId=p.Id,Name=p.Name,PartNo=p.PartNo,Quantity=q,SellPrice=p.SellPrice,AddedAt=DateTime.Now.ToString("s")});Store.Save();RefreshLocal();}
    /// <summary>
    /// Stock is returned only if the part is still in Store.Data.Parts. If it is not, the used
    /// entry is still removed, but no stock is restored.
    /// </summary>
    void RemovePart(object sender,RoutedEventArgs e){var row=grid.SelectedItem as UsedRow;if(row==null)return;var u=machine.UsedParts.FirstOrDefault(x=>x.Id==row.Id);if(u==null)return;var p=Store.Data.Parts.FirstOrDefault(x=>x.Id==u.PartId);if(p!=null)p.Stock+=u.Quantity;machine.UsedParts.Remove(u);Store.Save();RefreshLocal();}
}
}
