/*
 * Builds a scrolling intake and edit form for one Machine. The constructor copies the machine's
 * fields into boxes, and Save copies them back, trimmed, only after the price reads and any debtor
 * warning is accepted. Until then the machine object is untouched and Saved stays false. A new job
 * also gets a lookup panel that fills the vehicle fields from an earlier vehicle. Save ends by
 * setting DialogResult, so the form has to be opened with ShowDialog.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZaldeRen
{
/// <summary>
/// Intake and edit form of one job. Nothing is written to the machine until Save passes the price
/// check and, for a listed debtor, the user's confirmation; Cancel leaves it untouched.
/// </summary>
public class MachineEditWindow:Window
{
 /// <summary>
 /// Saved becomes true only at the end of Save; Cancel and the window's close box both leave it
 /// false.
 /// </summary>
 public bool Saved;
 private Machine m;
 private TextBox dateIn=Ui.Box(),client=Ui.Box(),phone=Ui.Box(),company=Ui.Box(),maker=Ui.Box(),model=Ui.Box(),vin=Ui.Box(),registration=Ui.Box(),year=Ui.Box(),mileage=Ui.Box(),engine=Ui.Box(),fuel=Ui.Box(),fault=Ui.Area(),done=Ui.Area(),notes=Ui.Area(),price=Ui.Box();
 /// <summary>
 /// picture is created in the constructor by MachineArt.Picker from the machine's stored picture
 /// kind.
 /// </summary>
 private ComboBox picture,status=new ComboBox{Padding=new Thickness(6)};
 private JobPriceEditor pricing;
 public MachineEditWindow(Machine machine,bool isNew)
 {
  m=machine;
  Title=L.F(isNew?"Uus masin – {0}":"Muuda – {0}",m.TrNo);Width=640;Height=860;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;FontFamily=new FontFamily("Segoe UI");
  var scroll=new ScrollViewer();
  var outer=new Border{Margin=new Thickness(14),Padding=new Thickness(20),Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10)};
  scroll.Content=outer;
  Content=scroll;
  var stack=new StackPanel();outer.Child=stack;

  dateIn.Text=m.DateIn;client.Text=m.Client;phone.Text=m.Phone;company.Text=m.Company;maker.Text=m.Manufacturer;model.Text=m.Model;
  vin.Text=m.SerialNo;registration.Text=m.Registration;year.Text=m.VehicleYear;mileage.Text=m.Mileage;engine.Text=m.Engine;fuel.Text=m.Fuel;
  fault.Text=m.Fault;done.Text=m.DoneWork;notes.Text=m.Notes;
  picture=MachineArt.Picker(m.PictureKind);
  // Items carry the Estonian status as their Tag. If m.Status is not among them, SelectChoice
  // leaves nothing selected and Save's ChoiceValue falls back to m.Status, so an unlisted status
  // is kept as it was.
  foreach(var s in new[]{"Ootab","Diagnostika","Remondis","Ootel varuosa","Valmis"})Ui.AddChoice(status,s);
  Ui.SelectChoice(status,m.Status);
  // JobPriceEditor reads the box it is handed, so the stored figure goes in first.
  price.Text=m.EstimatedPrice.ToString(CultureInfo.CurrentCulture);
  pricing=new JobPriceEditor(price,m.EstimatedPrice,m.PartsTotal,m.AutoCalculatePrice,L.Code);

  // Only a new job can start from an earlier vehicle; the panel's choice fills the vehicle fields
  // alone, never the customer, mileage or fault.
  if(isNew)stack.Children.Add(new VehicleLookupPanel(v=>{maker.Text=v.Manufacturer;model.Text=v.Model;vin.Text=v.SerialNo;registration.Text=v.Registration;year.Text=v.VehicleYear;engine.Text=v.Engine;fuel.Text=v.Fuel;picture.SelectedIndex=Array.IndexOf(MachineArt.Keys,MachineArt.Normalize(v.PictureKind));}));
  Ui.FormRow(stack,"Sissetuleku kuupäev",dateIn);Ui.FormRow(stack,"Klient / kes tõi",client);
  Ui.FormRow(stack,"Telefon",phone);Ui.FormRow(stack,"Firma nimi",company);
  Ui.FormRow(stack,"Tootja",maker);Ui.FormRow(stack,"Mudel",model);
  Ui.FormRow(stack,"Pildi tüüp",picture);Ui.FormRow(stack,"VIN",vin);
  Ui.FormRow(stack,"Registrinumber",registration);Ui.FormRow(stack,"Väljalaskeaasta",year);
  Ui.FormRow(stack,"Läbisõit (km)",mileage);Ui.FormRow(stack,"Mootor",engine);
  Ui.FormRow(stack,"Kütus",fuel);Ui.FormRow(stack,"Vea kirjeldus",fault);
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
  // The price is checked first, so a price that does not read stops Save before the debtor lookup
  // and before any field is written.
  if(!pricing.TryRead(out value)){MessageBox.Show(this,SuitePrinting.T(L.Code,"Kontrolli hinda.","Check the price.","Проверьте цену."));return;}
  var debts=DebtorCheck.Find(phone.Text,company.Text,client.Text);
  // Only an explicit Yes continues; No, or closing the message box, returns with the machine
  // unchanged.
  if(debts.Count>0&&MessageBox.Show(this,L.T("Hoiatus: klient on võlglaste nimekirjas.")+"\n\n"+DebtorCheck.Describe(debts)+"\n\n"+L.T("Kas soovid masina siiski salvestada?"),L.T("Kliendi hoiatus"),MessageBoxButton.YesNo,MessageBoxImage.Warning)!=MessageBoxResult.Yes)return;
  m.DateIn=dateIn.Text.Trim();m.Client=client.Text.Trim();m.Phone=phone.Text.Trim();m.Company=company.Text.Trim();
  m.Manufacturer=maker.Text.Trim();m.Model=model.Text.Trim();m.SerialNo=vin.Text.Trim();m.Registration=registration.Text.Trim();
  m.VehicleYear=year.Text.Trim();m.Mileage=mileage.Text.Trim();m.Engine=engine.Text.Trim();m.Fuel=fuel.Text.Trim();
  m.Fault=fault.Text.Trim();m.DoneWork=done.Text.Trim();m.Notes=notes.Text.Trim();
  m.PictureKind=Ui.ChoiceValue(picture,m.PictureKind);m.Status=Ui.ChoiceValue(status,m.Status);
  // value is the figure TryRead produced, and Automatic records whether the editor's automatic
  // price calculation is on.
  m.EstimatedPrice=value;m.AutoCalculatePrice=pricing.Automatic;
  // Setting DialogResult closes a window opened with ShowDialog, and throws
  // InvalidOperationException for a window opened with Show.
  Saved=true;DialogResult=true;Close();
 }
}
}
