/*
 * Builds and runs the main window of a filament spool inventory: a header with a language picker,
 * four stock totals, a toolbar, and tabs for the stock grid and the movement history. Build
 * constructs the whole UI from scratch and can run again after a language, theme or restore
 * change. Refresh rebuilds the filter lists and totals from Store.Data, then RefreshRows
 * re-filters both grids. The shared building flag stops change handlers from refreshing while
 * controls are being filled. Toolbar actions go through Action, so each completed action is
 * followed by Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FilamentLite {
/// <summary>
/// Every control field is reassigned on each Build, so references held from an earlier build point
/// to detached controls.
/// </summary>
public class MainWindow : Window {
 public DataGrid StockGrid, HistoryGrid;
 /// <summary>
 /// The four filter combos each show an "all" entry at index 0 in front of the values kept in the
 /// matching list field.
 /// </summary>
 public TextBox Search; public ComboBox MaterialFilter, ColorFilter, BrandFilter, StatusFilter; TabControl mainTabs; TextBox historySearch;
 TextBlock totals,license,empty,spoolCount,kilograms,valuation,lowCount,details;
 /// <summary>
 /// materials, colors and brands hold raw values in the same order as their combo items after the
 /// "all" entry, and stay null until the first Refresh. While building is true, selection and text
 /// handlers skip their refresh.
 /// </summary>
 List<string> materials,colors,brands; bool building;
 public MainWindow(bool test) {
  // The theme and language are handed to CarbonTheme as lambdas, so they are read each time they
  // are needed rather than fixed at construction.
  Ui.Prepare(this, "Filament Lite " + SuiteSupport.ModuleVersion, 1380, 900);MinWidth = 1120;MinHeight = 730;WindowStartupLocation = WindowStartupLocation.CenterScreen;CarbonTheme.Install(() => Store.Data.Theme == "carbon", () => L.Code);
  // PreviewKeyDown runs before the focused control sees the key, so Ctrl+F works from anywhere in
  // the window. The bit test also accepts Ctrl combined with other modifiers.
  PreviewKeyDown += (sender, e) => { if(e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) != 0) { FocusSearch(); e.Handled = true; } };
  Build();
 }
 /// <summary>
 /// The action runs first and Refresh only after it returns. If the action throws, for example when
 /// Selected finds no row, Refresh is not reached.
 /// </summary>
 void Action(Action action) { Ui.Run(() => { action(); Refresh(); }); }
 /// <summary>
 /// Focuses the history search when the second tab is active, and the stock search otherwise. The
 /// text is selected so typing replaces it.
 /// </summary>
 public TextBox FocusSearch() { TextBox target = mainTabs.SelectedIndex == 1 ? historySearch : Search; target.Focus(); target.SelectAll(); return target; }
 /// <summary>
 /// The click is routed through Action, so the grids and totals are refreshed after the tool's
 /// work.
 /// </summary>
 void Tool(Panel panel, string name, bool primary, Action action) { var b = Ui.Button(name, primary); b.Click += (o,e)=> Action(action); panel.Children.Add(b); }
 static void Dock(DockPanel root, UIElement element, Dock dock) { DockPanel.SetDock(element, dock); root.Children.Add(element); }
 public void Build() {
  // building stays true until the end of construction, so handlers attached along the way do
  // nothing while controls get their first values. Replacing Content discards the previous UI
  // completely.
  building=true;Appearance.Apply(Store.Data.Theme);Background=Ui.Background;Foreground=Ui.Ink;var root=new DockPanel();Content=root;
  // The header has a star column for the title and an auto column for the language picker.
  var header=new Grid{Background=Appearance.Header,Margin=new Thickness(0),Height=100};WindowLayout.EnableHeaderDrag(this,header);header.ColumnDefinitions.Add(new ColumnDefinition());header.ColumnDefinitions.Add(new ColumnDefinition{Width=GridLength.Auto});
  // The illustration is not hit-testable, so mouse presses pass through it to the header grid
  // underneath.
  var art = new Image{Source=SpoolArt.HeaderIllustration(),Width=440,Height=100,HorizontalAlignment=HorizontalAlignment.Right,VerticalAlignment=VerticalAlignment.Center,Margin=new Thickness(0,0,20,0),Opacity=0.72,IsHitTestVisible=false}; header.Children.Add(art);
  // The title icon is drawn in the highlight colour; Appearance.Highlight must be a
  // SolidColorBrush or the cast throws. The picker's index follows the order Eesti, English,
  // Русский, and any code other than en or ru selects index 0.
  var title=new StackPanel{Margin=new Thickness(26,16,0,12)}; title.Children.Add(Ui.Text("FILAMENT LITE",11,Appearance.Highlight)); var titleLine=new StackPanel{Orientation=Orientation.Horizontal}; var heading=Ui.Text(L.T("Filamentide ladu"),28,Brushes.White);heading.VerticalAlignment=VerticalAlignment.Center;titleLine.Children.Add(heading);titleLine.Children.Add(new Image{Source=SpoolArt.Create(((SolidColorBrush)Appearance.Highlight).Color.ToString()),Width=44,Height=44,Margin=new Thickness(14,-4,0,-3)});title.Children.Add(titleLine);title.Children.Add(Ui.Text(L.T("Poolid, värvid ja materjalid ühes kohas"),12,Appearance.HeaderText));header.Children.Add(title);ComboBox lang=new ComboBox{ItemsSource=new[]{"Eesti","English","Русский"},SelectedIndex=L.Code=="en"?1:L.Code=="ru"?2:0,Width=130,Height=32,Margin=new Thickness(12,30,24,0),VerticalAlignment=VerticalAlignment.Top};Grid.SetColumn(lang,1);header.Children.Add(lang);
  // The index is mapped to et/en/ru in the same order as the items. A cloned copy of the data gets
  // the new language and is saved. L.Code is set before Build, so the rebuild runs under the new
  // code.
  lang.SelectionChanged+=(s,ev)=>{if(building)return; Ui.Run(()=>{string c=new[]{"et","en","ru"}[lang.SelectedIndex];var d=Store.Clone(Store.Data);d.Language=c;Store.Save(d);L.Code=c;Build();});};Dock(root,header,System.Windows.Controls.Dock.Top);
  var status=new Grid{Margin=new Thickness(24,12,24,14)};status.ColumnDefinitions.Add(new ColumnDefinition());status.ColumnDefinitions.Add(new ColumnDefinition{Width=GridLength.Auto});
  // The status bar holds the version text on the left and the settings button in an auto column.
  license=Ui.Text("",13,Ui.Green);license.VerticalAlignment=VerticalAlignment.Center;license.FontWeight=FontWeights.SemiBold;license.Margin=new Thickness(0,0,12,0);status.Children.Add(license);
  // The status bar is docked before content is added, so content, as the last DockPanel child,
  // fills the rest of the window. The settings dialog receives export, backup and restore wrapped
  // in Action so the data is refreshed afterwards. The status filter starts at index 1, "only in
  // stock". The filter reset raises building while clearing, so one RefreshRows runs instead of
  // one per control. Double-clicking a row opens it for editing, and the selection text falls back
  // to a general hint when nothing is selected.
  var settings=Ui.Button("Seaded",false);settings.Name="SettingsButton";settings.FontSize=13;settings.Padding=new Thickness(18,8,18,8);settings.Margin=new Thickness(0);settings.Click+=(s,ev)=>Ui.Run(()=>new SettingsWindow(()=>Action(Export),()=>Action(Backup),()=>Action(Restore),SetTheme,ShowAbout){Owner=this}.ShowDialog());Grid.SetColumn(settings,1);status.Children.Add(settings);Dock(root,status,System.Windows.Controls.Dock.Bottom);var content=new DockPanel{Margin=new Thickness(24,18,24,0)};root.Children.Add(content);var stats=new Grid{Margin=new Thickness(0,0,0,16)};for(int i=0;i<4;i++)stats.ColumnDefinitions.Add(new ColumnDefinition());spoolCount=Stat(stats,0,"Laos poole");kilograms=Stat(stats,1,"Filamenti kokku");valuation=Stat(stats,2,"Kogu lao väärtus");lowCount=Stat(stats,3,"Vähe alles");Dock(content,stats,System.Windows.Controls.Dock.Top);var tools=new WrapPanel{Margin=new Thickness(0,0,0,8)};Tool(tools,"Lisa filamenti",true,()=>Add(null,false));Tool(tools,"Kanna kulusse",false,()=>Change(false));Tool(tools,"Kaalu / paranda jääki",false,()=>Change(true));Tool(tools,"Muuda",false,()=>Add(Selected(),true));Tool(tools,"Lisa samasugune",false,()=>Add(Selected(),false));Tool(tools,"QR-kleeps",false,()=>new LabelWindow(Selected()){Owner=this}.ShowDialog());Tool(tools,"Laoaruanne A4",false,PrintInventory);Tool(tools,"Arhiveeri / taasta",false,()=>Store.Archive(Selected().Id));var remove=Ui.Button("Kustuta",false);remove.Foreground=Ui.Brush("#AE3D42");remove.Click+=(s,e)=>Action(DeleteSelected);tools.Children.Add(remove);Dock(content,tools,System.Windows.Controls.Dock.Top);var tabs=new TabControl{Background=Brushes.Transparent,BorderThickness=new Thickness(0)};mainTabs=tabs;content.Children.Add(tabs);var stockTab=new TabItem{Header=L.T("Ladu"),Padding=new Thickness(20,8,20,8)};var historyTab=new TabItem{Header=L.T("Liikumised"),Padding=new Thickness(20,8,20,8)};tabs.Items.Add(stockTab);tabs.Items.Add(historyTab);var tab=new DockPanel{Margin=new Thickness(0,14,0,0)};stockTab.Content=tab;Search=Ui.Input("");Search.ToolTip=L.T("Otsi tootjat, värvi, ID-d või asukohta…");var searchPanel=new DockPanel{Margin=new Thickness(0,0,0,8)};var searchLabel=Ui.Text(L.T("Otsi tootjat, värvi, ID-d või asukohta…"),12,Ui.Muted);searchLabel.Margin=new Thickness(0,0,0,4);Dock(searchPanel,searchLabel,System.Windows.Controls.Dock.Top);searchPanel.Children.Add(Search);Dock(tab,searchPanel,System.Windows.Controls.Dock.Top);var filters=new Grid{Margin=new Thickness(0,0,0,12)};for(int i=0;i<4;i++)filters.ColumnDefinitions.Add(new ColumnDefinition());filters.ColumnDefinitions.Add(new ColumnDefinition{Width=GridLength.Auto});MaterialFilter=Ui.Combo(new[]{L.T("Kõik materjalid")},"",false);ColorFilter=Ui.Combo(new[]{L.T("Kõik värvid")},"",false);BrandFilter=Ui.Combo(new[]{L.T("Kõik tootjad")},"",false);StatusFilter=Ui.Combo(new[]{L.T("Kõik aktiivsed"),L.T("Ainult laos"),L.T("Vähe alles"),L.T("Tühjad poolid"),L.T("Arhiiv")},"",false);StatusFilter.SelectedIndex=1;var combos=new[]{MaterialFilter,ColorFilter,BrandFilter,StatusFilter};for(int i=0;i<4;i++){combos[i].Margin=new Thickness(0,0,8,0);Grid.SetColumn(combos[i],i);filters.Children.Add(combos[i]);combos[i].SelectionChanged+=(s,e)=>{if(!building)RefreshRows();};}var reset=Ui.Button("Puhasta filtrid",false);reset.Margin=new Thickness(0);Grid.SetColumn(reset,4);filters.Children.Add(reset);reset.Click+=(s,e)=>{building=true;Search.Clear();MaterialFilter.SelectedIndex=ColorFilter.SelectedIndex=BrandFilter.SelectedIndex=0;StatusFilter.SelectedIndex=1;building=false;RefreshRows();};Dock(tab,filters,System.Windows.Controls.Dock.Top);var footer=new StackPanel{Margin=new Thickness(0,10,0,0)};totals=Ui.Text("",12,Ui.Muted);details=Ui.Text("",12,Ui.Ink);details.Margin=new Thickness(0,5,0,0);footer.Children.Add(totals);footer.Children.Add(details);Dock(tab,footer,System.Windows.Controls.Dock.Bottom);var gridPanel=new Grid();tab.Children.Add(gridPanel);StockGrid=GridBase();ApplyStockWarnings(StockGrid);var colorTemplate=new DataTemplate();var image=new FrameworkElementFactory(typeof(Image));image.SetValue(FrameworkElement.WidthProperty,44.0);image.SetValue(FrameworkElement.HeightProperty,44.0);image.SetBinding(Image.SourceProperty,new Binding("Hex"){Converter=new SpoolImageConverter()});image.SetBinding(FrameworkElement.ToolTipProperty,new Binding("ColorLabel"));colorTemplate.VisualTree=image;StockGrid.Columns.Add(new DataGridTemplateColumn{Header=L.T("Rull"),CellTemplate=colorTemplate,Width=62});StockGrid.Columns.Add(Column("ID","Id",90));StockGrid.Columns.Add(Column("Tootja","Brand",105));StockGrid.Columns.Add(Column("Materjal","Material",90));var t=new DataTemplate();var panelFactory=new FrameworkElementFactory(typeof(StackPanel));panelFactory.SetValue(StackPanel.OrientationProperty,Orientation.Horizontal);panelFactory.SetValue(FrameworkElement.MarginProperty,new Thickness(6,0,0,0));var dot=new FrameworkElementFactory(typeof(System.Windows.Shapes.Ellipse));dot.SetValue(FrameworkElement.WidthProperty,14.0);dot.SetValue(FrameworkElement.HeightProperty,14.0);dot.SetValue(System.Windows.Shapes.Shape.StrokeProperty,Ui.Brush("#CDD6E0"));dot.SetValue(FrameworkElement.MarginProperty,new Thickness(0,0,7,0));dot.SetBinding(System.Windows.Shapes.Shape.FillProperty,new Binding("Hex"){Converter=new HexConverter()});panelFactory.AppendChild(dot);var text=new FrameworkElementFactory(typeof(TextBlock));text.SetBinding(TextBlock.TextProperty,new Binding("ColorLabel"));text.SetValue(FrameworkElement.VerticalAlignmentProperty,VerticalAlignment.Center);panelFactory.AppendChild(text);t.VisualTree=panelFactory;StockGrid.Columns.Add(new DataGridTemplateColumn{Header=L.T("Värv"),CellTemplate=t,Width=125,SortMemberPath="ColorLabel"});StockGrid.Columns.Add(Column("Variant","Variant",95));StockGrid.Columns.Add(Column("Jääk (g)","RemainingGrams",90,"N0"));StockGrid.Columns.Add(Column("Ostuhind / pool (€)","PurchasePrice",130,"N2"));StockGrid.Columns.Add(Column("Jäägi väärtus (€)","RemainingValue",130,"N2"));StockGrid.Columns.Add(Column("Asukoht","Location",100));StockGrid.Columns.Add(Column("Olek","Status",105));gridPanel.Children.Add(StockGrid);empty=Ui.Text("",17,Ui.Muted);empty.HorizontalAlignment=HorizontalAlignment.Center;empty.VerticalAlignment=VerticalAlignment.Center;empty.IsHitTestVisible=false;gridPanel.Children.Add(empty);StockGrid.MouseDoubleClick+=(s,e)=>{if(StockGrid.SelectedItem!=null)Action(()=>Add(Selected(),true));};StockGrid.SelectionChanged+=(s,e)=>details.Text=StockGrid.SelectedItem is Spool x?x.Id+" · "+Ui.N(x.Diameter)+" mm · "+x.PricePerKg.ToString("N2")+" €/kg · "+L.T("Algkaal (g)")+": "+Ui.N(x.InitialGrams)+" · "+(x.Notes??""):L.T("Üks pool on üks laorida. Jääk ja lao väärtus vähenevad kasutamisel.");
  // The history grid shows times as day.month.year hour:minute, and deltas with an explicit sign,
  // so 12.5 shows as +12.5 and a zero shows as 0. The search handlers are attached only now, and
  // building is cleared just before the first Refresh. Theme chrome is applied last, after all
  // controls exist.
  var history=new DockPanel{Margin=new Thickness(0,14,0,0)};historyTab.Content=history;var historyLabel=Ui.Text(L.T("Otsi liikumist või pooli ID-d…"),12,Ui.Muted);Dock(history,historyLabel,System.Windows.Controls.Dock.Top);historySearch=Ui.Input("");historySearch.Margin=new Thickness(0,4,0,10);Dock(history,historySearch,System.Windows.Controls.Dock.Top);HistoryGrid=GridBase();HistoryGrid.Columns.Add(Column("Aeg","Time",145,"dd.MM.yyyy HH:mm"));HistoryGrid.Columns.Add(Column("ID","SpoolId",90));HistoryGrid.Columns.Add(Column("Pool / filament","Product",280));HistoryGrid.Columns.Add(Column("Toiming","KindLabel",160));HistoryGrid.Columns.Add(Column("Muutus (g)","Delta",100,"+0.###;-0.###;0"));HistoryGrid.Columns.Add(Column("Jääk (g)","Balance",100,"N0"));HistoryGrid.Columns.Add(Column("Selgitus","Note",200));history.Children.Add(HistoryGrid);Search.TextChanged+=(s,e)=>{if(!building)RefreshRows();};historySearch.TextChanged+=(s,e)=>{if(!building)RefreshRows();};building=false;Refresh();CarbonTheme.Apply(this,Store.Data.Theme=="carbon");NavigationChrome.Apply(mainTabs,Store.Data.Theme=="carbon",null);
 }
 /// <summary>
 /// Returns the value TextBlock so Refresh can update it later. The fourth card, the low-stock
 /// count, gets an amber value and no right margin because it closes the row.
 /// </summary>
 TextBlock Stat(Grid panel,int index,string title){var body=new StackPanel();body.Children.Add(Ui.Text(L.T(title),12,Ui.Muted));var value=Ui.Text("0",27,index==3?Ui.Brush("#AD7131"):Ui.Ink);value.Margin=new Thickness(0,3,0,0);value.FontWeight=FontWeights.SemiBold;body.Children.Add(value);var border=Ui.Card(body,new Thickness(16,12,16,12));border.Margin=new Thickness(0,0,index==3?0:12,0);Grid.SetColumn(border,index);panel.Children.Add(border);return value;}
 /// <summary>
 /// Grids are read-only with single full-row selection. No columns are generated automatically, so
 /// each grid must add its own columns.
 /// </summary>
 static DataGrid GridBase() { var g=new DataGrid{AutoGenerateColumns=false,IsReadOnly=true,CanUserAddRows=false,CanUserDeleteRows=false,SelectionMode=DataGridSelectionMode.Single,SelectionUnit=DataGridSelectionUnit.FullRow,HeadersVisibility=DataGridHeadersVisibility.Column,GridLinesVisibility=DataGridGridLinesVisibility.Horizontal,HorizontalGridLinesBrush=Appearance.Line,Background=Appearance.Surface,RowBackground=Appearance.Surface,Foreground=Ui.Ink,BorderBrush=Appearance.Line,RowHeight=54,ColumnHeaderHeight=38,AlternatingRowBackground=Appearance.Alternate,EnableRowVirtualization=true}; var headerStyle=new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));headerStyle.Setters.Add(new Setter(Control.BackgroundProperty,Appearance.TableHeader));headerStyle.Setters.Add(new Setter(Control.PaddingProperty,new Thickness(7)));headerStyle.Setters.Add(new Setter(Control.ForegroundProperty,Ui.Ink));headerStyle.Setters.Add(new Setter(Control.FontWeightProperty,FontWeights.SemiBold));g.ColumnHeaderStyle=headerStyle;
  // The header template wraps long column titles, and the header height is raised from 38 to 48 to
  // fit two lines.
  var headerTemplate=new DataTemplate();var wrap=new FrameworkElementFactory(typeof(TextBlock));wrap.SetBinding(TextBlock.TextProperty,new Binding());wrap.SetValue(TextBlock.TextWrappingProperty,TextWrapping.Wrap);wrap.SetValue(TextBlock.FontSizeProperty,12.0);headerTemplate.VisualTree=wrap;headerStyle.Setters.Add(new Setter(ContentControl.ContentTemplateProperty,headerTemplate));g.ColumnHeaderHeight=48;var style=new Style(typeof(DataGridCell));style.Setters.Add(new Setter(Control.PaddingProperty,new Thickness(6,7,6,4)));style.Setters.Add(new Setter(Control.BorderThicknessProperty,new Thickness(0)));g.CellStyle=style;return g;}
 /// <summary>
 /// Creates a text column bound to the property at path. format is passed as the binding's
 /// StringFormat, and null leaves values unformatted.
 /// </summary>
 static DataGridColumn Column(string title,string path,double width,string format=null) { var style=new Style(typeof(TextBlock)); style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty,VerticalAlignment.Center)); style.Setters.Add(new Setter(FrameworkElement.MarginProperty,new Thickness(4,0,4,0))); return new DataGridTextColumn{Header=L.T(title),Binding=new Binding(path){StringFormat=format},Width=width,ElementStyle=style};}
 /// <summary>
 /// Replaces the plain row colours of the stock grid with a row style that marks low spools and
 /// selection.
 /// </summary>
 static void ApplyStockWarnings(DataGrid grid)
 {
  // The grid-level row brushes are cleared so that the style below decides row backgrounds.
  // AlternationCount 2 makes AlternationIndex switch between 0 and 1.
  grid.ClearValue(DataGrid.RowBackgroundProperty);grid.ClearValue(DataGrid.AlternatingRowBackgroundProperty);grid.AlternationCount=2;
  var row=new Style(typeof(DataGridRow));
  row.Setters.Add(new Setter(Control.BackgroundProperty,Appearance.Surface));row.Setters.Add(new Setter(Control.ForegroundProperty,Ui.Ink));
  // Rows with AlternationIndex 1 get the alternate background.
  var even=new Trigger{Property=ItemsControl.AlternationIndexProperty,Value=1};even.Setters.Add(new Setter(Control.BackgroundProperty,Appearance.Alternate));row.Triggers.Add(even);
  // A row whose IsLow is true gets a red-tinted background, red text and semibold weight, with
  // colours picked for the carbon theme or the light themes.
  var low=new DataTrigger{Binding=new Binding("IsLow"),Value=true};low.Setters.Add(new Setter(Control.BackgroundProperty,Ui.Brush(Store.Data.Theme=="carbon"?"#42252D":"#FFF0F2")));low.Setters.Add(new Setter(Control.ForegroundProperty,Ui.Brush(Store.Data.Theme=="carbon"?"#FFADB7":"#B42335")));low.Setters.Add(new Setter(Control.FontWeightProperty,FontWeights.SemiBold));row.Triggers.Add(low);
  // This trigger comes after the low trigger, so a selected row shows the selection colour even
  // when it is low.
  var selected=new Trigger{Property=DataGridRow.IsSelectedProperty,Value=true};selected.Setters.Add(new Setter(Control.BackgroundProperty,Ui.Brush(Store.Data.Theme=="carbon"?"#56313C":"#DCECE8")));row.Triggers.Add(selected);
  // Because this condition is the last trigger, a row that is both low and selected gets its own
  // stronger tint instead of the plain selection colour.
  var lowSelected=new MultiDataTrigger();lowSelected.Conditions.Add(new Condition(new Binding("IsLow"),true));lowSelected.Conditions.Add(new Condition(new Binding("IsSelected"){RelativeSource=new RelativeSource(RelativeSourceMode.Self)},true));lowSelected.Setters.Add(new Setter(Control.BackgroundProperty,Ui.Brush(Store.Data.Theme=="carbon"?"#63333F":"#FAD1D8")));row.Triggers.Add(lowSelected);
  grid.RowStyle=row;
  // The new cell style is based on the existing CellStyle, so the padding and zero border from
  // GridBase are kept.
  var cellStyle=new Style(typeof(DataGridCell),grid.CellStyle);
  // A selected cell is made transparent and copies its row's foreground, so the row triggers above
  // remain visible through the cells.
  var cellSelected=new Trigger{Property=DataGridCell.IsSelectedProperty,Value=true};cellSelected.Setters.Add(new Setter(Control.BackgroundProperty,Brushes.Transparent));cellSelected.Setters.Add(new Setter(Control.ForegroundProperty,new Binding("Foreground"){RelativeSource=new RelativeSource(RelativeSourceMode.FindAncestor,typeof(DataGridRow),1)}));cellStyle.Triggers.Add(cellSelected);grid.CellStyle=cellStyle;
 }
 /// <summary>
 /// Static report builder that only uses its arguments. Stock is limited to spools that are not
 /// deleted, not archived and have grams left, sorted by ascending Id. Without a profile or company
 /// name the brand line shows "Filament Lite". The summary converts grams to kilograms, for example
 /// 2500 g gives 2.500 kg. Each spool then gets one pair line, and a null location prints as empty.
 /// </summary>
 public static FixedDocument InventoryReport(IEnumerable<Spool> input,string language,IntakeProfile profile=null){var stock=input.Where(s=>!s.Deleted&&!s.Archived&&s.RemainingGrams>0).OrderBy(s=>s.Id).ToList();var report=new A4Builder("Filament Lite · "+DateTime.Now.ToString("dd.MM.yyyy"),language);report.Brand(profile==null||string.IsNullOrWhiteSpace(profile.Company)?"Filament Lite":profile.Company,profile==null?"":SuitePrinting.CompanyContact(profile,language));report.Text(SuitePrinting.T(language,"Laoaruanne","Inventory report","Складской отчёт"),23,true,10);report.Text(SuitePrinting.T(language,"Kogu aktiivne ladu · jäägi väärtus ostuhinnas","All active stock · remaining value at purchase cost","Весь активный склад · стоимость остатка по закупочной цене"),12,false,10);report.Text(stock.Count+SuitePrinting.T(language," pooli · "," spools · "," катушек · ")+(stock.Sum(s=>s.RemainingGrams)/1000).ToString("N3")+" kg · "+stock.Sum(s=>s.RemainingValue).ToString("N2")+" €",15,true,16);foreach(var s in stock)report.Pair(s.Id+" · "+s.Brand+" · "+s.Material+" · "+s.ColorLabel+" · "+s.Variant,SuitePrinting.T(language,"Jääk: ","Remaining: ","Остаток: ")+s.RemainingGrams.ToString("N0")+" g · "+s.RemainingValue.ToString("N2")+" € · "+SuitePrinting.T(language,"Asukoht: ","Location: ","Расположение: ")+(s.Location??""));return report.Finish();}
 /// <summary>
 /// The report always covers all stored spools, not the filtered grid, and uses the current
 /// language and stored intake profile.
 /// </summary>
 void PrintInventory(){SuitePrinting.Preview(this,InventoryReport(Store.Data.Spools,L.Code,Store.Data.IntakeProfile),L.T("Laoaruanne A4"),L.Code);}
 void ShowAbout() { Ui.Run(() => new AboutWindow { Owner = this }.ShowDialog()); }
 /// <summary>
 /// Index 0, the "all" entry, and any index past the list give an empty value, meaning no filter.
 /// With materials ABS and PLA, index 2 gives PLA. Index -1 also gives an empty value.
 /// </summary>
 string FilterValue(ComboBox combo,List<string> values)=>combo.SelectedIndex<=0||combo.SelectedIndex>values.Count?"":values[combo.SelectedIndex-1];
 public void Refresh() {
  // The current filter choices are read before the lists are rebuilt, and are treated as empty on
  // the first call while the lists are null. Deleted spools are excluded from the lists, but
  // archived ones are included. Colours are sorted by their translated label while the list keeps
  // the raw values.
  string material=materials==null?"":FilterValue(MaterialFilter,materials),color=colors==null?"":FilterValue(ColorFilter,colors),brand=brands==null?"":FilterValue(BrandFilter,brands);building=true; var current=Store.Data.Spools.Where(x=>!x.Deleted);materials=current.Select(x=>x.Material).Distinct().OrderBy(x=>x).ToList();colors=current.Select(x=>x.Color).Distinct().OrderBy(L.T).ToList();brands=current.Select(x=>x.Brand).Distinct().OrderBy(x=>x).ToList();
  // A previous choice missing from the new list gives IndexOf -1, which becomes index 0, the "all"
  // entry. The four totals count only active stock with grams left, regardless of the filters. A
  // red low count appears only when at least one spool is low. RefreshRows runs after building is
  // cleared; otherwise its guard would skip it.
  MaterialFilter.ItemsSource=new[]{L.T("Kõik materjalid")}.Concat(materials);ColorFilter.ItemsSource=new[]{L.T("Kõik värvid")}.Concat(colors.Select(L.T));BrandFilter.ItemsSource=new[]{L.T("Kõik tootjad")}.Concat(brands);MaterialFilter.SelectedIndex=materials.IndexOf(material)+1;ColorFilter.SelectedIndex=colors.IndexOf(color)+1;BrandFilter.SelectedIndex=brands.IndexOf(brand)+1;var inventory=Store.Data.Spools.Where(s=>!s.Deleted&&!s.Archived&&s.RemainingGrams>0).ToList();spoolCount.Text=inventory.Count.ToString();kilograms.Text=(inventory.Sum(s=>s.RemainingGrams)/1000).ToString("N3")+" kg";valuation.Text=inventory.Sum(s=>s.RemainingValue).ToString("N2")+" €";valuation.ToolTip=L.T("Kogu aktiivne laojääk ostuhinnas. Filtrid koguväärtust ei muuda.");lowCount.Text=inventory.Count(s=>s.IsLow).ToString();lowCount.Foreground=inventory.Any(s=>s.IsLow)?Ui.Brush(Store.Data.Theme=="carbon"?"#FFADB7":"#B42335"):Ui.Muted;RefreshLicense();building=false;RefreshRows();
 }
 /// <summary>
 /// The selected spool is remembered by Id and selected again in the new row list. Rows are ordered
 /// by descending Id. The empty-grid message tells an empty store apart from filters that match
 /// nothing. A history entry matches when the trimmed search text occurs anywhere in its joined
 /// fields, ignoring case, and an empty search matches every entry.
 /// </summary>
 public void RefreshRows(){if(building)return; string selected=StockGrid.SelectedItem is Spool x?x.Id:null; var rows=Store.Filter(Search.Text,FilterValue(MaterialFilter,materials),FilterValue(ColorFilter,colors),FilterValue(BrandFilter,brands),StatusFilter.SelectedIndex).OrderByDescending(s=>s.Id).ToList();StockGrid.ItemsSource=rows;if(selected!=null)StockGrid.SelectedItem=rows.FirstOrDefault(s=>s.Id==selected);totals.Text=L.F("Näha {0} pooli · {1:N3} kg · {2:N2} €",rows.Count,rows.Sum(s=>s.RemainingGrams)/1000,rows.Sum(s=>s.RemainingValue));empty.Text=rows.Count==0?L.T(Store.Data.Spools.Count==0?"Ladu on tühi. Alusta nupust „Lisa filamenti“.":"Filtritele vastavaid poole ei leitud."):"";string find=historySearch.Text.Trim();var history=Store.Data.Movements.Where(m=>string.Join(" ",m.SpoolId,m.Product,m.KindLabel,m.Note).IndexOf(find,StringComparison.OrdinalIgnoreCase)>=0).OrderByDescending(m=>m.Time);HistoryGrid.ItemsSource=history.ToList();}
 /// <summary>
 /// Throws with a translated prompt when no row is selected, which stops any action that needs a
 /// spool before it does anything.
 /// </summary>
 Spool Selected(){var value=StockGrid.SelectedItem as Spool;if(value==null)throw new InvalidOperationException(L.T("Vali kõigepealt pool."));return value;}
 /// <summary>
 /// Shows the version label and freeware tooltip, always in green.
 /// </summary>
 void RefreshLicense(){license.Text=SuiteSupport.VersionLabel;license.ToolTip=SuiteLegal.FreewareDetail(L.Code);license.Foreground=Ui.Green;}
 /// <summary>
 /// The confirmation defaults to No, and only an explicit Yes deletes the spool by Id.
 /// </summary>
 void DeleteSelected(){var s=Selected();if(MessageBox.Show(this,L.F("Kustutada pool {0} ({1} {2}, {3})?\nLaost eemaldatakse {4:N0} g. Liikumiste ajalugu säilib.\nEnne kustutamist tehakse automaatne varukoopia.",s.Id,s.Brand,s.Material,s.ColorLabel,s.RemainingGrams),L.T("Kustuta"),MessageBoxButton.YesNo,MessageBoxImage.Warning,MessageBoxResult.No)==MessageBoxResult.Yes)Store.Delete(s.Id);}
 public void SetTheme(string key) {
  // Rejects keys outside Appearance.Keys before saving. The search text, filters, status and
  // selected Id are captured, because Build recreates every control. They are restored with
  // building raised, then RefreshRows runs once. Finally the row is selected again by Id among the
  // rebuilt rows.
  if(!Appearance.Keys.Contains(key))throw new ArgumentException("Unknown theme");string search=Search.Text,material=FilterValue(MaterialFilter,materials),color=FilterValue(ColorFilter,colors),brand=FilterValue(BrandFilter,brands);int status=StatusFilter.SelectedIndex;string selected=(StockGrid.SelectedItem as Spool)?.Id;var settings=Store.Clone(Store.Data);settings.Theme=key;Store.Save(settings);Build();building=true;Search.Text=search;MaterialFilter.SelectedIndex=materials.IndexOf(material)+1;ColorFilter.SelectedIndex=colors.IndexOf(color)+1;BrandFilter.SelectedIndex=brands.IndexOf(brand)+1;StatusFilter.SelectedIndex=status;building=false;RefreshRows();if(selected!=null)StockGrid.SelectedItem=StockGrid.Items.Cast<Spool>().FirstOrDefault(s=>s.Id==selected);
 }
 /// <summary>
 /// A null source opens an empty form. With edit true the dialog result replaces the spool;
 /// otherwise it is added Count times per the dialog's Count value. Nothing is stored unless the
 /// dialog returns true.
 /// </summary>
 void Add(Spool source,bool edit) { var w=new SpoolWindow(source,edit){Owner=this};if(w.ShowDialog()==true){if(edit)Store.Edit(w.Result);else Store.Add(w.Result,w.Count);}}
 /// <summary>
 /// weigh selects between the weigh/correct mode and recording usage. The same flag is passed to
 /// the dialog and to Store.Change together with the entered amount and note.
 /// </summary>
 void Change(bool weigh) { var s=Selected();var w=new BalanceWindow(s,weigh){Owner=this};if(w.ShowDialog()==true)Store.Change(s.Id,w.Amount,weigh,w.Note);}
 /// <summary>
 /// Exports StockGrid.Items, which are the rows the current filters show, not the whole store.
 /// </summary>
 void Export(){var d=new Microsoft.Win32.SaveFileDialog{Filter="CSV (*.csv)|*.csv",FileName="FilamentLite-"+DateTime.Now.ToString("yyyy-MM-dd")+".csv"};if(d.ShowDialog(this)==true){Store.Export(d.FileName,StockGrid.Items.Cast<Spool>());MessageBox.Show(this,L.T("Fail salvestatud."),"Filament Lite");}}
 /// <summary>
 /// The backup name includes the date and time to the minute, so two backups saved in the same
 /// minute get the same suggested name.
 /// </summary>
 void Backup(){var d=new Microsoft.Win32.SaveFileDialog{Filter="Filament Lite (*.xml)|*.xml",FileName="FilamentLite-backup-"+DateTime.Now.ToString("yyyy-MM-dd-HHmm")+".xml"};if(d.ShowDialog(this)==true){Store.Backup(d.FileName);MessageBox.Show(this,L.T("Fail salvestatud."),"Filament Lite");}}
 /// <summary>
 /// Restore runs only after a file is picked and the replacement is confirmed. The language is then
 /// taken from the restored data, and the UI is rebuilt to match it.
 /// </summary>
 void Restore(){var d=new Microsoft.Win32.OpenFileDialog{Filter="Filament Lite (*.xml)|*.xml"};if(d.ShowDialog(this)==true&&MessageBox.Show(this,L.T("Asendada praegune ladu valitud varukoopiaga? Praegusest laost jääb automaatne varukoopia."),L.T("Taasta varukoopia"),MessageBoxButton.YesNo,MessageBoxImage.Question)==MessageBoxResult.Yes){Store.Restore(d.FileName);L.Code=Store.Data.Language;Build();}}
}}
