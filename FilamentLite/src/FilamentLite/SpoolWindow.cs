/*
 * A modal form that creates one or more identical new spools or edits an existing one. The
 * constructor fills inputs from the source spool or from defaults and lays them out two per row
 * with the add helper. Its brand, material and color lists merge catalog values with those already
 * in stored spools. Live handlers keep the hex code, the remaining weight and the price total in
 * step with typing. On save, ReadResult puts a Spool built from the inputs into Result and the
 * quantity into Count, then passes it to Store.ValidateSpool. In edit mode the initial and
 * remaining weights are read-only and quantity is disabled.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace FilamentLite {
public class SpoolWindow:Window {
 public ComboBox Brand,Material,Color;
 TextBox variant,hex,diameter,tare,low,location,supplier,notes;
 public TextBox Initial,Remaining,Price,Quantity;
 DatePicker purchased;readonly Spool original;readonly bool editing;
 public Spool Result;public int Count;
 public SpoolWindow(Spool source,bool edit){
  editing=edit;original=source;
  Ui.Prepare(this,L.T(edit?"Pooli andmed":"Uus filament"),780,650);MinWidth=660;MinHeight=570;
  var outer=new DockPanel{Margin=new Thickness(22)};Content=outer;
  var top=new StackPanel{Margin=new Thickness(0,0,0,16)};
  top.Children.Add(Ui.Text(L.T(edit?"Pooli andmed":"Lisa filamenti"),24,Ui.Ink));
  top.Children.Add(Ui.Text(L.T("Vali loendist või kirjuta oma nimetus."),13,Ui.Muted));
  DockPanel.SetDock(top,Dock.Top);outer.Children.Add(top);
  var bottom=new StackPanel{Margin=new Thickness(0,14,0,0)};DockPanel.SetDock(bottom,Dock.Bottom);outer.Children.Add(bottom);
  var total=Ui.Text("", 14,Ui.Green);total.Margin=new Thickness(0,0,0,8);bottom.Children.Add(total);
  var buttons=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Right};
  var save=Ui.Button("Salvesta",true);save.IsDefault=true;var cancel=Ui.Button("Loobu",false);cancel.IsCancel=true;
  buttons.Children.Add(cancel);buttons.Children.Add(save);bottom.Children.Add(buttons);
  var scroll=new ScrollViewer{VerticalScrollBarVisibility=ScrollBarVisibility.Auto};outer.Children.Add(scroll);
  var center=new StackPanel();scroll.Content=center;
  var fields=new Grid();fields.ColumnDefinitions.Add(new ColumnDefinition());fields.ColumnDefinitions.Add(new ColumnDefinition());
  center.Children.Add(fields);int index=0;
  // Places each input in a two-column grid. An even index goes left and opens a new auto-height
  // row, and an odd index goes right. E.g. index 3 goes to row 1, column 1. The inner margins
  // leave a 20 px gap between the columns.
  Action<string,FrameworkElement> add=(label,input)=>{
   int row=index/2,column=index%2;
   if(column==0)fields.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});
   var wrap=new StackPanel{Margin=new Thickness(column==0?0:10,0,column==0?10:0,12)};
   var name=Ui.Text(L.T(label),12,Ui.Muted);name.Margin=new Thickness(0,0,0,5);wrap.Children.Add(name);wrap.Children.Add(input);
   Grid.SetRow(wrap,row);Grid.SetColumn(wrap,column);fields.Children.Add(wrap);index++;
  };
  // If source is given without edit, its values prefill the form. Remaining still starts at its
  // initial weight and the purchase date at today.
  var shown=source??new Spool{Brand="Bambu Lab",Material="PLA",Color="Must",Hex=Catalog.HexFor("Must"),InitialGrams=1000,RemainingGrams=1000,TareGrams=0,Diameter=1.75m,LowGrams=200,Purchased=DateTime.Today};
  Brand=Ui.Combo(Catalog.Brands.Concat(Store.Data.Spools.Select(x=>x.Brand)).Distinct().OrderBy(x=>x),shown.Brand,true);add("Tootja",Brand);
  Material=Ui.Combo(Catalog.Materials.Concat(Store.Data.Spools.Select(x=>x.Material)).Distinct(),shown.Material,true);add("Materjal",Material);
  // The list shows names through L.T, and ReadResult maps the chosen text back to the catalog key.
  // A name that is not in the catalog is kept as typed.
  Color=Ui.Combo(Catalog.Colors.Concat(Store.Data.Spools.Select(x=>x.Color)).Distinct().Select(L.T),L.T(shown.Color),true);add("Värv",Color);
  variant=Ui.Input(shown.Variant);variant.ToolTip=L.T("Näiteks Matte, Silk, Basic või värvi tootjakood");add("Variant",variant);
  Initial=Ui.Input(Ui.N(shown.InitialGrams));Initial.IsReadOnly=edit;add("Algkaal (g)",Initial);
  Price=Ui.Input(Ui.N(shown.PurchasePrice));add("Ostuhind / pool (€)",Price);
  Quantity=Ui.Input("1");Quantity.IsEnabled=!edit;add("Poolide arv",Quantity);
  location=Ui.Input(shown.Location);add("Asukoht",location);
  var bulk=Ui.Text(L.T("Sisesta ühe pooli kaal ja hind. Iga pool saab oma ID."),12,Ui.Muted);bulk.Margin=new Thickness(0,0,0,14);center.Children.Add(bulk);
  // A fresh grid and a reset index let the same add helper fill the expander's grid from row 0.
  fields=new Grid();fields.ColumnDefinitions.Add(new ColumnDefinition());fields.ColumnDefinitions.Add(new ColumnDefinition());index=0;
  var advanced=new Expander{Header=L.T("Lisavalikud: jääk, läbimõõt, kaal ja ostuandmed"),Content=fields,IsExpanded=edit,Padding=new Thickness(0,8,0,0)};
  center.Children.Add(advanced);
  Remaining=Ui.Input(Ui.N(edit?shown.RemainingGrams:shown.InitialGrams));Remaining.IsReadOnly=edit;add("Jääk (g)",Remaining);
  purchased=new DatePicker{SelectedDate=edit?shown.Purchased:DateTime.Today,MinHeight=32};add("Ostukuupäev",purchased);
  diameter=Ui.Input(Ui.N(shown.Diameter));add("Läbimõõt (mm)",diameter);
  tare=Ui.Input(Ui.N(shown.TareGrams));add("Tühja pooli kaal (g)",tare);
  low=Ui.Input(Ui.N(shown.LowGrams));add("Hoiatus alla (g)",low);
  hex=Ui.Input(shown.Hex);add("Värvikood (#RRGGBB)",hex);
  supplier=Ui.Input(shown.Supplier);add("Tarnija",supplier);
  notes=Ui.Input(shown.Notes);notes.AcceptsReturn=true;notes.Height=60;notes.TextWrapping=TextWrapping.Wrap;add("Märkused",notes);
  // Picking a catalog color overwrites the hex field with that color's catalog code. A color not
  // found in the catalog leaves the hex unchanged.
  Color.SelectionChanged+=(s,e)=>{var actual=Convert.ToString(Color.SelectedItem);var found=Catalog.Colors.FirstOrDefault(x=>L.T(x)==actual);if(found!=null)hex.Text=Catalog.HexFor(found);};
  // When adding, remaining follows initial only while it still equals initial's previous text.
  // E.g. with both at 1000, typing 750 into initial moves remaining to 750. If remaining was
  // changed to 400, it stays at 400.
  string oldInitial=Initial.Text;Initial.TextChanged+=(s,e)=>{if(!editing&&Remaining.Text==oldInitial)Remaining.Text=Initial.Text;oldInitial=Initial.Text;};
  // The price parses with the invariant culture after commas become dots, while the quantity uses
  // the current culture. If either parse fails, the total is cleared. E.g. price 24,90 and
  // quantity 3 show 3 spools and 74.70.
  Action update=()=>{decimal p,q;if(decimal.TryParse(Price.Text.Replace(',','.'),NumberStyles.Number,CultureInfo.InvariantCulture,out p)&&decimal.TryParse(Quantity.Text,out q))total.Text=L.F("Kokku: {0} pooli · {1:N2} €",q,p*q);else total.Text="";};
  Price.TextChanged+=(s,e)=>update();Quantity.TextChanged+=(s,e)=>update();update();
  save.Click+=(s,e)=>Ui.Run(()=>{ReadResult();DialogResult=true;});cancel.Click+=(s,e)=>Close();
 }
 public void ReadResult(){
  var count=Ui.Number(Quantity.Text,"Poolide arv");
  // The count must be a whole number from 1 to 100. Values such as 2.5 or 0 throw before any other
  // field is read.
  if(count!=decimal.Truncate(count)||count<1||count>100)throw new ArgumentException(L.T("Poolide arv peab olema 1–100."));
  Count=(int)count;
  // Maps a translated catalog name back to its catalog key, so the stored color matches the
  // catalog entries.
  var actualColor=Color.Text.Trim();actualColor=Catalog.Colors.FirstOrDefault(x=>L.T(x)==actualColor)??actualColor;
  // A missing purchase date throws, with the field label as the message.
  if(purchased.SelectedDate==null)throw new ArgumentException(L.T("Ostukuupäev"));
  // Editing keeps the original Id and archived flag, and new spools get a null Id. Result is
  // assigned before Store.ValidateSpool runs, so it is set even if that call throws.
  Result=new Spool{
   Id=editing?original.Id:null,Archived=editing&&original.Archived,
   Brand=Brand.Text.Trim(),Material=Material.Text.Trim(),Color=actualColor,Variant=variant.Text.Trim(),Hex=hex.Text.Trim(),
   InitialGrams=Ui.Number(Initial.Text,"Algkaal (g)"),RemainingGrams=Ui.Number(Remaining.Text,"Jääk (g)"),
   PurchasePrice=Ui.Number(Price.Text,"Ostuhind / pool (€)"),Diameter=Ui.Number(diameter.Text,"Läbimõõt (mm)"),
   TareGrams=Ui.Number(tare.Text,"Tühja pooli kaal (g)"),LowGrams=Ui.Number(low.Text,"Hoiatus alla (g)"),
   Location=location.Text.Trim(),Supplier=supplier.Text.Trim(),Notes=notes.Text.Trim(),Purchased=purchased.SelectedDate.Value.Date};Store.ValidateSpool(Result);}}}
