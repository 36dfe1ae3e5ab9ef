/*
 * Modal WPF dialogs that build their layouts in code and write the entered values straight back
 * into the record object passed to their constructor. Each one fills its controls from that record
 * and adds labelled rows through Ui.FormRow. On the primary button it validates, copies trimmed
 * text and parsed numbers into the record, sets DialogResult to true and closes; cancel closes
 * without changing the record. Beyond the record, only the part dialog reaches into Store, to
 * import a chosen image and to register a new category in Store.Data.Categories.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace ZaldeRen
{
/// <summary>
/// Debtor dialog: the record changes only when both checks on Save pass. First,
/// DebtorCheck.PhoneKey or CompanyKey must give a non-empty key. Second, any non-blank phone must
/// give a phone key by itself. So phone "123" with a company that yields a key passes the first
/// check but fails the second. Errors go to the red text block and the dialog stays open. Kind uses
/// "Võlg tasumata" as the ChoiceValue fallback.
/// </summary>
public class DebtorEditWindow:Window{public DebtorEditWindow(Debtor record){Title=L.T("Võlglased – kliendi andmed");Width=660;Height=690;MinHeight=500;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");var outer=new StackPanel{Margin=new Thickness(24)};Content=new ScrollViewer{Content=outer,VerticalScrollBarVisibility=ScrollBarVisibility.Auto};outer.Children.Add(new TextBlock{Text=Title,FontSize=22,FontWeight=FontWeights.Bold,Foreground=Ui.Navy});outer.Children.Add(new TextBlock{Text=L.T("Sisesta telefon või firma nimi, mille järgi klienti kontrollida."),TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,10,0,4)});var client=Ui.Box();var phone=Ui.Box();var company=Ui.Box();var notes=Ui.Area();client.Text=record.Client;phone.Text=record.Phone;company.Text=record.Company;notes.Text=record.Notes;Ui.FormRow(outer,"Klient",client);Ui.FormRow(outer,"Telefon",phone);Ui.FormRow(outer,"Firma nimi",company);var kind=new ComboBox{Padding=new Thickness(8)};Ui.AddChoice(kind,"Võlg tasumata");Ui.AddChoice(kind,"Võlg tasutud (ajalugu)");Ui.AddChoice(kind,"Probleemne klient");Ui.SelectChoice(kind,record.Kind);Ui.FormRow(outer,"Staatus",kind);Ui.FormRow(outer,"Märkused",notes);var error=new TextBlock{TextWrapping=TextWrapping.Wrap,Foreground=Brushes.Firebrick,Margin=new Thickness(0,12,0,8)};outer.Children.Add(error);var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right};var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Salvesta",true);cancel.Click+=(_,__)=>Close();save.Click+=(_,__)=>{if(string.IsNullOrEmpty(DebtorCheck.PhoneKey(phone.Text))&&string.IsNullOrEmpty(DebtorCheck.CompanyKey(company.Text))){error.Text=L.T("Sisesta vähemalt korrektne telefoninumber (vähemalt 7 numbrit) või firma nimi.");return;}if(!string.IsNullOrWhiteSpace(phone.Text)&&string.IsNullOrEmpty(DebtorCheck.PhoneKey(phone.Text))){error.Text=L.T("Telefoninumbris peab olema vähemalt 7 numbrit.");return;}record.Client=client.Text.Trim();record.Phone=phone.Text.Trim();record.Company=company.Text.Trim();record.Notes=notes.Text.Trim();record.Kind=Ui.ChoiceValue(kind,"Võlg tasumata");DialogResult=true;Close();};row.Children.Add(cancel);row.Children.Add(save);outer.Children.Add(row);}}
public class PartEditWindow:Window
{
 /// <summary>
 /// Set to true together with DialogResult, and only after Save has written every field into the
 /// part.
 /// </summary>
 public bool Saved;
 private Part p;
 /// <summary>
 /// Path picked in the browse dialog; the file is imported into Store only on Save, so cancelling
 /// leaves p.ImageFile untouched.
 /// </summary>
 private string pendingImage;
 /// <summary>
 /// One checkbox per machine key, whose Tag holds that key; Save reads these back to rebuild
 /// CompatibleMachines.
 /// </summary>
 private List<CheckBox>compatible=new List<CheckBox>();
 private TextBox name=Ui.Box(),maker=Ui.Box(),code=Ui.Box(),fits=Ui.Box(),stock=Ui.Box(),buy=Ui.Box(),sell=Ui.Box(),min=Ui.Box(),notes=Ui.Area(),location=Ui.Box(),supplier=Ui.Box();
 private ComboBox category=new ComboBox();
 public PartEditWindow(Part part)
 {
  p=part;
  Title=L.T("Varuosa");Width=620;Height=790;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var scroll=new ScrollViewer();
  var outer=new Border{Margin=new Thickness(14),Padding=new Thickness(20),Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10)};
  scroll.Content=outer;
  Content=scroll;
  var stack=new StackPanel();outer.Child=stack;

  name.Text=p.Name;maker.Text=p.Manufacturer;code.Text=p.PartNo;fits.Text=p.Fits;
  category.Padding=new Thickness(6);category.IsEditable=true;
  // The combo gets a sorted copy of the categories; IsEditable lets the user type a name that is
  // not in the list yet.
  category.ItemsSource=Store.Data.Categories.OrderBy(x=>x).ToList();
  category.Text=p.Category??"";
  // Numbers are shown with the current culture so they appear with the local decimal separator
  // before Ui.DecimalValue reads them back.
  stock.Text=p.Stock.ToString(CultureInfo.CurrentCulture);buy.Text=p.PurchasePrice.ToString(CultureInfo.CurrentCulture);
  sell.Text=p.SellPrice.ToString(CultureInfo.CurrentCulture);min.Text=p.MinStock.ToString(CultureInfo.CurrentCulture);
  notes.Text=p.Notes;location.Text=p.Location;supplier.Text=p.Supplier;

  var preview=new Image{Height=120,Stretch=Stretch.Uniform,Source=Store.LoadBitmap(p)};
  stack.Children.Add(preview);
  var browse=Ui.Button("Lisa pilt",false);
  stack.Children.Add(browse);
  // The bitmap is only a preview. OnLoad caching reads the whole file at EndInit, and Freeze makes
  // it immutable. If loading throws, the message is shown and pendingImage keeps its previous
  // value.
  browse.Click+=(_,__)=>{var dialog=new OpenFileDialog{Filter=L.T("Pildid|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Kõik failid|*.*")};if(dialog.ShowDialog(this)==true){try{var bitmap=new System.Windows.Media.Imaging.BitmapImage();bitmap.BeginInit();bitmap.CacheOption=System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;bitmap.UriSource=new Uri(dialog.FileName);bitmap.EndInit();bitmap.Freeze();preview.Source=bitmap;pendingImage=dialog.FileName;}catch(Exception ex){MessageBox.Show(this,ex.Message);}}};

  Ui.FormRow(stack,"Varuosa nimetus",name);
  Ui.FormRow(stack,"Kategooria",category);
  Ui.FormRow(stack,"Tootja",maker);Ui.FormRow(stack,"Varuosa kood",code);
  Ui.FormRow(stack,"Lao asukoht",location);Ui.FormRow(stack,"Tarnija",supplier);
  Ui.FormRow(stack,"Millele sobib",fits);Ui.FormRow(stack,"Lao jääk",stock);
  Ui.FormRow(stack,"Sisseostuhind €",buy);Ui.FormRow(stack,"Müügihind €",sell);
  Ui.FormRow(stack,"Minimaalne jääk",min);Ui.FormRow(stack,"Märkused",notes);
  stack.Children.Add(new TextBlock{Text=L.T("Sobivad masinad"),Margin=new Thickness(0,12,0,4)});
  var panel=new StackPanel();
  // Records sharing a Records.MachineKey collapse into one checkbox; the group's last record
  // supplies the label text.
  foreach(var group in Store.Data.Machines.Where(x=>!x.Deleted).GroupBy(Records.MachineKey))
  {
   var machine=group.Last();
   // Pre-checked when the part already lists this key.
   var box=new CheckBox{Tag=group.Key,Content=machine.Manufacturer+" "+machine.Model+" | "+machine.SerialNo+" | "+machine.TrNo,IsChecked=p.CompatibleMachines.Contains(group.Key),Margin=new Thickness(0,5,0,5)};
   compatible.Add(box);panel.Children.Add(box);
  }
  stack.Children.Add(new ScrollViewer{Content=panel,MaxHeight=150,VerticalScrollBarVisibility=ScrollBarVisibility.Auto});
  var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,18,0,0)};
  var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Salvesta",true);
  cancel.Click+=(_,__)=>Close();save.Click+=Save;
  row.Children.Add(cancel);row.Children.Add(save);stack.Children.Add(row);
 }
 private void Save(object sender,RoutedEventArgs e)
 {
  // Name is the only required field; nothing is written when it is blank.
  if(String.IsNullOrWhiteSpace(name.Text)){MessageBox.Show(this,L.T("Sisesta varuosa nimetus."));return;}
  // The image import runs before any field is assigned. If it throws, Save returns with the part
  // unchanged apart from nothing, leaving the dialog open for another attempt.
  if(pendingImage!=null){try{Store.EnsureFolders();p.ImageFile=Store.ImportOptimizedImage(pendingImage,Store.ImageDir,"part");}catch(Exception ex){MessageBox.Show(this,ex.Message);return;}}
  var visible=compatible.Select(c=>(string)c.Tag).ToList();
  // Keys with no checkbox, such as those of deleted machines, are kept, while visible keys follow
  // their checkbox. Example: existing [A, X], visible A and B, only B checked gives [X, B].
  // Distinct drops repeats.
  p.CompatibleMachines=p.CompatibleMachines.Where(k=>!visible.Contains(k)).Concat(compatible.Where(c=>c.IsChecked==true).Select(c=>(string)c.Tag)).Distinct().ToList();
  p.Name=name.Text.Trim();
  p.Category=(category.Text??"").Trim();
  p.Manufacturer=maker.Text.Trim();p.PartNo=code.Text.Trim();p.Fits=fits.Text.Trim();
  p.Location=location.Text.Trim();p.Supplier=supplier.Text.Trim();
  // A typed category is added to the shared list only if no entry matches it ignoring case.
  if(!String.IsNullOrWhiteSpace(p.Category)&&!Store.Data.Categories.Any(x=>String.Equals(x,p.Category,StringComparison.CurrentCultureIgnoreCase)))Store.Data.Categories.Add(p.Category);
  // Stock, prices and minimum stock are all parsed by Ui.DecimalValue from the text boxes.
  p.Stock=Ui.DecimalValue(stock.Text);p.PurchasePrice=Ui.DecimalValue(buy.Text);p.SellPrice=Ui.DecimalValue(sell.Text);p.MinStock=Ui.DecimalValue(min.Text);
  p.Notes=notes.Text.Trim();Saved=true;DialogResult=true;Close();
 }
}
public class ArchiveWindow:Window
{
 public bool Saved;
 private Machine m;
 private TextBox date=Ui.Box(),price=Ui.Box();
 private CheckBox paid=new CheckBox();
 private ComboBox method=new ComboBox();
 public ArchiveWindow(Machine machine)
 {
  m=machine;Title=L.F("Masin välja – {0}",m.TrNo);Width=540;Height=420;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var outer=new Border{Margin=new Thickness(14),Padding=new Thickness(20),Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10)};
  Content=outer;
  var stack=new StackPanel();outer.Child=stack;
  // Defaults to today as dd.MM.yyyy; Save stores the trimmed text as typed, without parsing it as
  // a date.
  date.Text=DateTime.Now.ToString("dd.MM.yyyy");
  // The final price starts from the machine's estimate so the common case needs no typing.
  price.Text=m.TotalEstimate.ToString(CultureInfo.CurrentCulture);
  paid.Content=L.T("Klient on maksnud");paid.Margin=new Thickness(0,5,0,4);
  Ui.AddChoice(method,"Sularaha");Ui.AddChoice(method,"Ülekanne");Ui.AddChoice(method,"Kaart");Ui.AddChoice(method,"Muu");
  method.SelectedIndex=0;method.Padding=new Thickness(6);
  Ui.FormRow(stack,"Väljaandmise kuupäev",date);Ui.FormRow(stack,"Lõpphind €",price);Ui.FormRow(stack,"Makstud",paid);Ui.FormRow(stack,"Makseviis",method);
  var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,18,0,0)};
  var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Masin välja",true);
  // Besides recording the payment, this marks the machine Väljastatud and Archived. The payment
  // method falls back to an empty string when ChoiceValue finds no selection.
  cancel.Click+=(_,__)=>Close();save.Click+=(_,__)=>{m.DateOut=date.Text.Trim();m.FinalPrice=Ui.DecimalValue(price.Text);m.Paid=paid.IsChecked==true;m.PaymentMethod=Ui.ChoiceValue(method,"");m.Status="Väljastatud";m.Archived=true;Saved=true;DialogResult=true;Close();};
  row.Children.Add(cancel);row.Children.Add(save);stack.Children.Add(row);
 }
}
public class PaymentWindow:Window
{
 public bool Saved;
 private Machine m;
 private TextBox price=Ui.Box();
 private CheckBox paid=new CheckBox();
 private ComboBox method=new ComboBox();
 public PaymentWindow(Machine machine)
 {
  m=machine;Title=L.F("Makse – {0}",m.TrNo);Width=520;Height=360;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var outer=new Border{Margin=new Thickness(14),Padding=new Thickness(20),Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10)};
  Content=outer;
  var stack=new StackPanel();outer.Child=stack;
  price.Text=m.FinalPrice.ToString(CultureInfo.CurrentCulture);paid.Content=L.T("Klient on maksnud");paid.IsChecked=m.Paid;
  // If the stored payment method matches no choice and nothing gets selected, the first option is
  // used so the combo never stays empty.
  Ui.AddChoice(method,"Sularaha");Ui.AddChoice(method,"Ülekanne");Ui.AddChoice(method,"Kaart");Ui.AddChoice(method,"Muu");Ui.SelectChoice(method,m.PaymentMethod);if(method.SelectedIndex<0)method.SelectedIndex=0;method.Padding=new Thickness(6);
  Ui.FormRow(stack,"Lõpphind €",price);Ui.FormRow(stack,"Makstud",paid);Ui.FormRow(stack,"Makseviis",method);
  var row=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,18,0,0)};
  var cancel=Ui.Button("Loobu",false);var save=Ui.Button("Salvesta",true);
  // Only price, paid flag and method change here; Status and Archived are left as they were,
  // unlike the release dialog.
  cancel.Click+=(_,__)=>Close();save.Click+=(_,__)=>{m.FinalPrice=Ui.DecimalValue(price.Text);m.Paid=paid.IsChecked==true;m.PaymentMethod=Ui.ChoiceValue(method,"");Saved=true;DialogResult=true;Close();};
  row.Children.Add(cancel);row.Children.Add(save);stack.Children.Add(row);
 }
}
}
