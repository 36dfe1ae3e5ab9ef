/*
 * Holds the modal dialogs for a single job and the parts it touches: intake and edit of a machine,
 * a debtor record, the release of a machine into the archive, one spare part, and the parts used
 * on a job. Each form dialog copies its record into controls in the constructor and writes back
 * only in its save handler, after validation, then sets DialogResult to true and closes; Loobu
 * just closes. Callers learn the outcome from DialogResult and, where the field exists, Saved. The
 * used-parts window instead changes data on every click through StockOperations and redraws from
 * Store.Data and the machine.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace WorkshopLiteWpf
{
/// <summary>
/// Intake and edit form of one job. Nothing is written to the machine until Save passes the price
/// check and, for a listed debtor, the user's confirmation; Cancel leaves it untouched.
/// </summary>
public class MachineEditWindow:Window
{
 /// <summary>
 /// Set only together with DialogResult in Save, so true means the machine object has been
 /// overwritten from the form.
 /// </summary>
 public bool Saved;
 private Machine m;
 /// <summary>
 /// Filled from the machine in the constructor and read back, trimmed, only in Save.
 /// </summary>
 private TextBox dateIn=Ui.Box(),client=Ui.Box(),phone=Ui.Box(),company=Ui.Box(),maker=Ui.Box(),model=Ui.Box(),serial=Ui.Box(),fault=Ui.Area(),done=Ui.Area(),notes=Ui.Area(),price=Ui.Box();
 private ComboBox picture,status=new ComboBox{Padding=new Thickness(6)};
 private JobPriceEditor pricing;
 /// <summary>
 /// isNew only picks the title text; the form and the save path are the same for a new and an
 /// existing machine.
 /// </summary>
 public MachineEditWindow(Machine machine,bool isNew)
 {
  m=machine;
  Title=L.F(isNew?"Uus masin – {0}":"Muuda – {0}",m.TrNo);Width=620;Height=820;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var scroll=new ScrollViewer();
  var outer=new Border{Margin=new Thickness(14),Padding=new Thickness(20),Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10)};
  scroll.Content=outer;
  Content=scroll;
  var stack=new StackPanel();outer.Child=stack;

  dateIn.Text=m.DateIn;client.Text=m.Client;phone.Text=m.Phone;company.Text=m.Company;maker.Text=m.Manufacturer;model.Text=m.Model;
  serial.Text=m.SerialNo;
  fault.Text=m.Fault;done.Text=m.DoneWork;notes.Text=m.Notes;
  picture=MachineArt.Picker(m.PictureKind);
  // Five fixed status labels; Ui.SelectChoice is then handed the machine's stored status to pick
  // among them.
  foreach(var s in new[]{"Ootab","Diagnostika","Remondis","Ootel varuosa","Valmis"})Ui.AddChoice(status,s);
  Ui.SelectChoice(status,m.Status);
  // JobPriceEditor reads the box it is handed, so the stored figure goes in first.
  price.Text=m.EstimatedPrice.ToString(CultureInfo.CurrentCulture);
  // The editor receives the stored estimate, the parts total and the automatic flag; Save takes
  // both the price and the Automatic flag from this editor, not from the price box directly.
  pricing=new JobPriceEditor(price,m.EstimatedPrice,m.PartsTotal,m.AutoCalculatePrice,L.Code);

  Ui.FormRow(stack,"Sissetuleku kuupäev",dateIn);Ui.FormRow(stack,"Klient / kes tõi",client);
  Ui.FormRow(stack,"Telefon",phone);Ui.FormRow(stack,"Firma nimi",company);
  Ui.FormRow(stack,"Tootja",maker);Ui.FormRow(stack,"Mudel",model);
  Ui.FormRow(stack,"Tehase seerianumber",serial);Ui.FormRow(stack,"Pildi tüüp",picture);
  Ui.FormRow(stack,"Vea kirjeldus",fault);
  Ui.FormRow(stack,"Tehtud töö",done);Ui.FormRow(stack,"Märkused",notes);
  Ui.FormRow(stack,"Staatus",status);stack.Children.Add(pricing);
  var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,18,0,0)};
  var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Salvesta",true);
  cancel.Click+=(_,__)=>Close();save.Click+=Save;
  row.Children.Add(cancel);row.Children.Add(save);stack.Children.Add(row);
 }
 private void Save(object sender,RoutedEventArgs e)
 {
  decimal value;
  // The price is checked before the debtor lookup, so a bad price never triggers the debtor
  // question; the message text is chosen by L.Code.
  if(!pricing.TryRead(out value)){MessageBox.Show(this,SuitePrinting.T(L.Code,"Kontrolli hinda.","Check the price.","Проверьте цену."));return;}
  // The lookup uses the phone, company and client text as typed, before trimming; any match asks
  // Yes/No, and any answer but Yes returns with the machine untouched.
  var debts=DebtorCheck.Find(phone.Text,company.Text,client.Text);
  if(debts.Count>0&&MessageBox.Show(this,L.T("Hoiatus: klient on võlglaste nimekirjas.")+"\n\n"+DebtorCheck.Describe(debts)+"\n\n"+L.T("Kas soovid masina siiski salvestada?"),L.T("Kliendi hoiatus"),MessageBoxButton.YesNo,MessageBoxImage.Warning)!=MessageBoxResult.Yes)return;
  // Every text field is written back trimmed, so leading or trailing spaces typed in the form are
  // never stored.
  m.DateIn=dateIn.Text.Trim();m.Client=client.Text.Trim();m.Phone=phone.Text.Trim();m.Company=company.Text.Trim();
  m.Manufacturer=maker.Text.Trim();m.Model=model.Text.Trim();m.SerialNo=serial.Text.Trim();
  m.Fault=fault.Text.Trim();m.DoneWork=done.Text.Trim();m.Notes=notes.Text.Trim();
  // Ui.ChoiceValue is given the machine's current picture kind and status as its second argument.
  m.PictureKind=Ui.ChoiceValue(picture,m.PictureKind);m.Status=Ui.ChoiceValue(status,m.Status);
  m.EstimatedPrice=value;m.AutoCalculatePrice=pricing.Automatic;
  // Saved and DialogResult are set only after all fields are written, so a caller that sees true
  // gets a fully updated machine.
  Saved=true;DialogResult=true;Close();
 }
}
/// <summary>
/// Save needs a phone or a company name that DebtorCheck can turn into a key; then a phone that was
/// typed but gives no key is refused on its own, so a bad number next to a valid company name still
/// stops the save. Refusals only fill the red error text; the record is written only after both
/// checks pass, with Kind read through Ui.ChoiceValue and "Võlg tasumata" passed as its second
/// argument.
/// </summary>
public class DebtorEditWindow:Window{public DebtorEditWindow(Debtor record){Title=L.T("Võlglased – kliendi andmed");Width=660;Height=690;MinHeight=500;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");var outer=new StackPanel{Margin=new Thickness(24)};Content=new ScrollViewer{Content=outer,VerticalScrollBarVisibility=ScrollBarVisibility.Auto};outer.Children.Add(new TextBlock{Text=Title,FontSize=22,FontWeight=FontWeights.Bold,Foreground=Ui.Navy});outer.Children.Add(new TextBlock{Text=L.T("Sisesta telefon või firma nimi, mille järgi klienti kontrollida."),TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,10,0,4)});var client=Ui.Box();var phone=Ui.Box();var company=Ui.Box();var notes=Ui.Area();client.Text=record.Client;phone.Text=record.Phone;company.Text=record.Company;notes.Text=record.Notes;Ui.FormRow(outer,"Klient",client);Ui.FormRow(outer,"Telefon",phone);Ui.FormRow(outer,"Firma nimi",company);var kind=new ComboBox{Padding=new Thickness(8)};Ui.AddChoice(kind,"Võlg tasumata");Ui.AddChoice(kind,"Võlg tasutud (ajalugu)");Ui.AddChoice(kind,"Probleemne klient");Ui.SelectChoice(kind,record.Kind);Ui.FormRow(outer,"Staatus",kind);Ui.FormRow(outer,"Märkused",notes);var error=new TextBlock{TextWrapping=TextWrapping.Wrap,Foreground=Brushes.Firebrick,Margin=new Thickness(0,12,0,8)};outer.Children.Add(error);var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right};var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Salvesta",true);cancel.Click+=(_,__)=>Close();save.Click+=(_,__)=>{if(string.IsNullOrEmpty(DebtorCheck.PhoneKey(phone.Text))&&string.IsNullOrEmpty(DebtorCheck.CompanyKey(company.Text))){error.Text=L.T("Sisesta vähemalt korrektne telefoninumber (vähemalt 7 numbrit) või firma nimi.");return;}if(!string.IsNullOrWhiteSpace(phone.Text)&&string.IsNullOrEmpty(DebtorCheck.PhoneKey(phone.Text))){error.Text=L.T("Telefoninumbris peab olema vähemalt 7 numbrit.");return;}record.Client=client.Text.Trim();record.Phone=phone.Text.Trim();record.Company=company.Text.Trim();record.Notes=notes.Text.Trim();record.Kind=Ui.ChoiceValue(kind,"Võlg tasumata");DialogResult=true;Close();};row.Children.Add(cancel);row.Children.Add(save);outer.Children.Add(row);}}
/// <summary>
/// Releases a finished machine: on save it fills the release date, final price and payment fields,
/// sets Status to "Väljastatud" and marks it Archived.
/// </summary>
public class ArchiveWindow:Window
{
 public bool Saved;
 private Machine m;
 private TextBox date=Ui.Box(),price=Ui.Box();
 private CheckBox paid=new CheckBox();
 private ComboBox method=new ComboBox();
 public ArchiveWindow(Machine machine)
 {
  m=machine;Title=L.F("Masin välja – {0}",m.TrNo);Width=560;Height=560;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var outer=new Border{Margin=new Thickness(14),Padding=new Thickness(20),Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10)};
  Content=outer;
  var stack=new StackPanel();outer.Child=stack;
  // The release date starts as today in dd.MM.yyyy, and the final price as the machine's
  // TotalEstimate in the current culture.
  date.Text=DateTime.Now.ToString("dd.MM.yyyy");
  price.Text=m.TotalEstimate.ToString(CultureInfo.CurrentCulture);
  paid.Content=L.T("Klient on maksnud");paid.Margin=new Thickness(0,5,0,4);
  Ui.AddChoice(method,"Sularaha");Ui.AddChoice(method,"Ülekanne");Ui.AddChoice(method,"Kaart");Ui.AddChoice(method,"Muu");
  // The payment method starts at the first choice, so a release always has one selected unless the
  // user clears it.
  method.SelectedIndex=0;method.Padding=new Thickness(6);
  Ui.FormRow(stack,"Väljaandmise kuupäev",date);Ui.FormRow(stack,"Lõpphind €",price);Ui.FormRow(stack,"Makstud",paid);Ui.FormRow(stack,"Makseviis",method);
  // The delivery choice is part of the release, so it is checked before anything is written.
  var delivery=new DeliveryFields(m);stack.Children.Add(delivery);
  var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,18,0,0)};
  var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Masin välja",true);
  // If delivery.Validate refuses, the handler returns before anything is written; otherwise the
  // delivery data goes onto the machine first, then the date, price (read through
  // Ui.DecimalValue), payment, status and the Archived flag.
  cancel.Click+=(_,__)=>Close();save.Click+=(_,__)=>{if(!delivery.Validate(this))return;delivery.Apply(m);m.DateOut=date.Text.Trim();m.FinalPrice=Ui.DecimalValue(price.Text);m.Paid=paid.IsChecked==true;m.PaymentMethod=Ui.ChoiceValue(method,"");m.Status="Väljastatud";m.Archived=true;Saved=true;DialogResult=true;Close();};
  row.Children.Add(cancel);row.Children.Add(save);stack.Children.Add(row);
 }
}
public class PartEditWindow:Window
{
 public bool Saved;
 private Part p;
 /// <summary>
 /// Set by the general-picture button; it lets picker changes redraw the preview even when the part
 /// has its own photo, and makes Save clear ImageFile.
 /// </summary>
 private bool useDefault;
 private TextBox name=Ui.Box(),maker=Ui.Box(),code=Ui.Box(),fits=Ui.Box(),stock=Ui.Box(),buy=Ui.Box(),sell=Ui.Box(),min=Ui.Box(),notes=Ui.Area(),location=Ui.Box(),supplier=Ui.Box();
 private ComboBox category=new ComboBox(),picture;
 private Image preview=new Image{Height=120,Stretch=Stretch.Uniform};
 // Previews the picture the grid will show: the chosen type, or for "auto" the guess from the name and category typed in.
 private ImageSource ChosenArt(){return PartArt.Create(PartArt.Kind(new Part{PictureKind=Ui.ChoiceValue(picture,"auto"),Name=name.Text,Category=category.Text}));}
 public PartEditWindow(Part part)
 {
  p=part;
  Title=L.T("Varuosa");Width=620;Height=820;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var scroll=new ScrollViewer();
  var outer=new Border{Margin=new Thickness(14),Padding=new Thickness(20),Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10)};
  scroll.Content=outer;
  Content=scroll;
  var stack=new StackPanel();outer.Child=stack;

  name.Text=p.Name;maker.Text=p.Manufacturer;code.Text=p.PartNo;fits.Text=p.Fits;
  category.Padding=new Thickness(6);category.IsEditable=true;
  // The list is a sorted copy of the shared categories; the box is editable, so a category not yet
  // in the list can be typed.
  category.ItemsSource=Store.Data.Categories.OrderBy(x=>x).ToList();
  category.Text=p.Category??"";
  stock.Text=p.Stock.ToString(CultureInfo.CurrentCulture);buy.Text=p.PurchasePrice.ToString(CultureInfo.CurrentCulture);
  sell.Text=p.SellPrice.ToString(CultureInfo.CurrentCulture);min.Text=p.MinStock.ToString(CultureInfo.CurrentCulture);
  notes.Text=p.Notes;location.Text=p.Location;supplier.Text=p.Supplier;

  // The part's own photo is shown when it has one; otherwise the drawing of its picture type.
  preview.Source=PartArt.ForPart(p,true);stack.Children.Add(preview);
  picture=PartArt.Picker(p.PictureKind);
  // While the part's own photo is still in use, changing the type leaves the preview alone, since
  // the photo is what the grid shows.
  picture.SelectionChanged+=delegate{if(useDefault||string.IsNullOrWhiteSpace(p.ImageFile))preview.Source=ChosenArt();};
  var clear=Ui.Button("Kasuta üldpilti",false);clear.HorizontalAlignment=HorizontalAlignment.Left;
  // Only the preview changes here; the photo is dropped in Save, so pressing this and then Loobu
  // keeps the part's photo.
  clear.Click+=delegate{useDefault=true;preview.Source=ChosenArt();};
  Ui.FormRow(stack,"Pildi tüüp",picture);stack.Children.Add(new TextBlock{Text=L.T("Oma foto on eelistatud. Üldpilt on illustratiivne."),TextWrapping=TextWrapping.Wrap,Foreground=Ui.Muted,Margin=new Thickness(0,6,0,6)});stack.Children.Add(clear);

  Ui.FormRow(stack,"Varuosa nimetus",name);
  Ui.FormRow(stack,"Kategooria",category);
  Ui.FormRow(stack,"Tootja",maker);Ui.FormRow(stack,"Varuosa kood",code);
  Ui.FormRow(stack,"Lao asukoht",location);Ui.FormRow(stack,"Tarnija",supplier);
  Ui.FormRow(stack,"Millele sobib",fits);Ui.FormRow(stack,"Lao jääk",stock);
  Ui.FormRow(stack,"Sisseostuhind €",buy);Ui.FormRow(stack,"Müügihind €",sell);
  Ui.FormRow(stack,"Minimaalne jääk",min);Ui.FormRow(stack,"Märkused",notes);
  var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,18,0,0)};
  var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Salvesta",true);
  cancel.Click+=(_,__)=>Close();save.Click+=Save;
  row.Children.Add(cancel);row.Children.Add(save);stack.Children.Add(row);
 }
 /// <summary>
 /// Numbers are shown in the current culture and must read back the same way; the first one that
 /// does not is named and nothing is written.
 /// </summary>
 private bool Number(TextBox box,string label,out decimal value)
 {
  if(decimal.TryParse((box.Text??"").Trim(),NumberStyles.Number,CultureInfo.CurrentCulture,out value))return true;
  MessageBox.Show(this,L.F("Kontrolli arvulist väärtust: {0}",L.T(label)));box.Focus();return false;
 }
 private void Save(object sender,RoutedEventArgs e)
 {
  if(String.IsNullOrWhiteSpace(name.Text)){MessageBox.Show(this,L.T("Sisesta varuosa nimetus."));return;}
  decimal stockValue,buyValue,sellValue,minValue;
  // The four numbers are checked in form order and the || stops at the first failure, which is
  // reported and focused; no field of the part is written until all four parse.
  if(!Number(stock,"Lao jääk",out stockValue)||!Number(buy,"Sisseostuhind €",out buyValue)||!Number(sell,"Müügihind €",out sellValue)||!Number(min,"Minimaalne jääk",out minValue))return;
  p.Name=name.Text.Trim();
  p.Category=(category.Text??"").Trim();
  p.Manufacturer=maker.Text.Trim();p.PartNo=code.Text.Trim();p.Fits=fits.Text.Trim();
  p.Location=location.Text.Trim();p.Supplier=supplier.Text.Trim();
  // A new category is added to the shared list only when no existing entry matches it ignoring
  // case, so typing "filters" next to "Filters" adds nothing.
  if(!String.IsNullOrWhiteSpace(p.Category)&&!Store.Data.Categories.Any(x=>String.Equals(x,p.Category,StringComparison.CurrentCultureIgnoreCase)))Store.Data.Categories.Add(p.Category);
  p.Stock=stockValue;p.PurchasePrice=buyValue;p.SellPrice=sellValue;p.MinStock=minValue;
  // The picker's current value is passed as the second argument, and ImageFile is emptied only
  // when the general-picture button was pressed in this dialog.
  p.PictureKind=Ui.ChoiceValue(picture,p.PictureKind);if(useDefault)p.ImageFile="";
  p.Notes=notes.Text.Trim();Saved=true;DialogResult=true;Close();
 }
}
/// <summary>
/// The spare parts used on one job. Adding takes the quantity out of stock and removing puts it
/// back, each through StockOperations, which saves at once or refuses with a message.
/// </summary>
public class UsedPartsWindow:Window
{
 Machine machine;
 ComboBox parts=new ComboBox{Width=520,Height=38,Margin=new Thickness(0,0,8,0)};
 TextBox qty=Ui.Box();
 TextBlock priceSummary=new TextBlock{Name="JobPriceSummary",TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,4,16,4),VerticalAlignment=VerticalAlignment.Center};
 DataGrid grid=new DataGrid{AutoGenerateColumns=false,IsReadOnly=true,CanUserAddRows=false,HeadersVisibility=DataGridHeadersVisibility.Column,RowHeight=36};
 /// <summary>
 /// The combo box shows ToString, i.e. Text; Id is kept so the click handler can find the real part
 /// again.
 /// </summary>
 class PartChoice{public string Id{get;set;}public string Text{get;set;}public override string ToString(){return Text;}}
 /// <summary>
 /// A display row of preformatted strings; Id ties it back to the entry in machine.UsedParts for
 /// removal.
 /// </summary>
 class UsedRow{public string Id{get;set;}public string Name{get;set;}public string Code{get;set;}public string Qty{get;set;}public string UnitPrice{get;set;}public string Total{get;set;}}
 public UsedPartsWindow(Machine m)
 {
  machine=m;Title=L.F("Kasutatud varuosad – {0}",m.TrNo);Width=900;Height=600;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  Grid r=new Grid{Margin=new Thickness(14)};r.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});r.RowDefinitions.Add(new RowDefinition());r.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});Content=r;
  WrapPanel top=new WrapPanel{Margin=new Thickness(0,0,0,10)};qty.MinWidth=0;qty.Width=80;qty.Height=38;qty.Text="1";qty.Margin=new Thickness(0,0,8,0);
  // The part is looked up again by Id in Store.Data.Parts; with nothing selected or no match the
  // click does nothing, and the quantity is read with Ui.DecimalValue and checked by
  // StockOperations.Use.
  Button add=Ui.Button("+ Lisa tööle",true);add.Click+=delegate{var ch=parts.SelectedItem as PartChoice;var p=ch==null?null:Store.Data.Parts.FirstOrDefault(x=>x.Id==ch.Id);if(p==null)return;Act(()=>StockOperations.Use(machine,p,Ui.DecimalValue(qty.Text)));};
  top.Children.Add(parts);top.Children.Add(qty);top.Children.Add(add);Grid.SetRow(top,0);r.Children.Add(top);
  foreach(var c in new[]{new[]{"Varuosa","Name"},new[]{"Kood","Code"},new[]{"Kogus","Qty"},new[]{"Ühiku hind","UnitPrice"},new[]{"Kokku","Total"}})
   grid.Columns.Add(new DataGridTextColumn{Header=L.T(c[0]),Binding=new Binding(c[1]),Width=c[1]=="Name"?new DataGridLength(1,DataGridLengthUnitType.Star):new DataGridLength(130)});
  Grid.SetRow(grid,1);r.Children.Add(grid);
  StackPanel b=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,10,0,0)};
  Button remove=Ui.DangerButton("Eemalda valitud");Button close=Ui.Button("Sulge",false);
  // Removal finds the used entry by the row's Id; if the row or entry is missing nothing happens,
  // otherwise StockOperations.Return puts the quantity back.
  remove.Click+=delegate{var row=grid.SelectedItem as UsedRow;var used=row==null?null:machine.UsedParts.FirstOrDefault(x=>x.Id==row.Id);if(used!=null)Act(()=>StockOperations.Return(machine,used));};
  close.Click+=delegate{Close();};
  b.Children.Add(priceSummary);b.Children.Add(remove);b.Children.Add(close);Grid.SetRow(b,2);r.Children.Add(b);
  // Fills the part list, the price summary and the grid once before the window is shown.
  RefreshLocal();
 }
 /// <summary>
 /// A refused operation (too little stock, a bad quantity, a failed save) is shown and changes
 /// nothing; StockOperations has already put the stock and the job back.
 /// </summary>
 void Act(Action action){try{action();}catch(Exception ex){MessageBox.Show(this,ex.Message,"Workshop Lite",MessageBoxButton.OK,MessageBoxImage.Warning);}RefreshLocal();}
 void RefreshLocal()
 {
  // Rebuilds the part list from current data after every action: deleted parts are hidden, names
  // sorted, each line shows the stock, and the selection jumps back to the first part.
  parts.ItemsSource=Store.Data.Parts.Where(x=>!x.Deleted).OrderBy(x=>x.Name).Select(x=>new PartChoice{Id=x.Id,Text=x.Name+" | "+x.PartNo+L.F(" | laos {0}",x.Stock)}).ToList();if(parts.Items.Count>0)parts.SelectedIndex=0;
  // The summary is recomputed from the machine's estimate, parts total and automatic flag, so it
  // follows every add or return.
  priceSummary.Text=JobPriceEditor.Summary(machine.EstimatedPrice,machine.PartsTotal,machine.AutoCalculatePrice,L.Code);
  // Each row's total is SellPrice times Quantity, e.g. 2 pieces at 12.50 give 25, both formatted
  // by Ui.Money.
  grid.ItemsSource=machine.UsedParts.Select(x=>new UsedRow{Id=x.Id,Name=x.Name,Code=x.PartNo,Qty=x.Quantity.ToString(),UnitPrice=Ui.Money(x.SellPrice),Total=Ui.Money(x.SellPrice*x.Quantity)}).ToList();
 }
}
}
