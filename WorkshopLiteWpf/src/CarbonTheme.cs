/*
 * Re-skins WPF windows with a dark palette by overwriting local property values on the elements of
 * each window's logical tree, and records every value it replaces so the change can be undone.
 * Install registers a single class-level Loaded handler, so every window is themed as it loads
 * whenever the Enabled callback returns true. Apply always reverts the window's earlier overrides
 * before it applies new ones, so repeated calls never stack. The recorded originals are kept in a
 * weak table keyed by window, which does not keep closed windows alive. The class also builds a
 * small utilities panel and a plain-text support summary.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;

public static class CarbonTheme
{
 /// <summary>
 /// Every palette brush is created once and frozen, so one instance can be shared by all windows
 /// and no element can change it.
 /// </summary>
 public static readonly Brush Background=Brush("#14161A"),Surface=Brush("#1D2026"),Raised=Brush("#272B33"),Ink=Brush("#F0F2F5"),Muted=Brush("#AFB6C2"),Line=Brush("#3B404A"),Accent=Brush("#BC3343"),Highlight=Brush("#FF8995"),Selection=Brush("#56313C");
 /// <summary>
 /// The string goes through BrushConverter, and the result is cast to SolidColorBrush, so a string
 /// that cannot be parsed throws here.
 /// </summary>
 public static Brush Brush(string hex){var brush=(SolidColorBrush)new BrushConverter().ConvertFromString(hex);brush.Freeze();return brush;}
 /// <summary>
 /// With these defaults the theme stays off until Install supplies real callbacks.
 /// </summary>
 public static Func<bool> Enabled=()=>false;public static Func<string> Language=()=>"et";
 /// <summary>
 /// Holds one replaced property and its previous local value; Value is
 /// DependencyProperty.UnsetValue when the property had no local value.
 /// </summary>
 class Original{public DependencyObject Target;public DependencyProperty Property;public object Value;}
 class State{public List<Original> Values=new List<Original>();}
 /// <summary>
 /// A ConditionalWeakTable entry does not keep its window alive, so a closed window's recorded
 /// values can be collected with it.
 /// </summary>
 static readonly ConditionalWeakTable<Window,State> states=new ConditionalWeakTable<Window,State>();
 static bool installed;
 /// <summary>
 /// Each template is parsed the first time it is needed and then reused for every window.
 /// </summary>
 static ControlTemplate buttonTemplate,tabTemplate;
 /// <summary>
 /// The callbacks are replaced on every call, and WindowLayout.Install runs before the guard, but
 /// the installed flag makes the class handler register only once.
 /// </summary>
 public static void Install(Func<bool> enabled,Func<string> language)
 {
  WindowLayout.Install();
  Enabled=enabled;Language=language;
  if(installed)return;installed=true;
  // The handler acts only when the window itself raised Loaded, so other Loaded events never reach
  // Apply.
  EventManager.RegisterClassHandler(typeof(Window),FrameworkElement.LoadedEvent,new RoutedEventHandler((sender,e)=>{if(sender==e.OriginalSource&&Enabled())Apply((Window)sender,true);}));
 }
 /// <summary>
 /// Walks the logical tree depth-first and yields each parent before its children; a FixedPage and
 /// all of its content are skipped, and children that are not DependencyObjects, such as plain
 /// strings, are dropped.
 /// </summary>
 static IEnumerable<DependencyObject>Tree(DependencyObject parent)
 {
  if(parent is FixedPage)yield break;
  yield return parent;
  foreach(var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())foreach(var item in Tree(child))yield return item;
 }
 /// <summary>
 /// Records the current local value before overwriting it, so Apply can restore it later.
 /// </summary>
 static void Set(State state,DependencyObject target,DependencyProperty property,object value)
 {
  var old=target.ReadLocalValue(property);
  // Data-bound properties are left alone, as are local values whose type name contains
  // "Expression", such as resource references, so those links are never replaced by a fixed brush.
  if(BindingOperations.IsDataBound(target,property)||(old!=DependencyProperty.UnsetValue&&old.GetType().Name.Contains("Expression")))return;
  state.Values.Add(new Original{Target=target,Property=property,Value=old});target.SetValue(property,value);
 }
 /// <summary>
 /// Color.ToString gives "#AARRGGBB", so opaque white comes out as "#FFFFFFFF"; a null or non-solid
 /// brush gives "".
 /// </summary>
 static string Hex(Brush brush){var solid=brush as SolidColorBrush;return solid==null?"":solid.Color.ToString();}
 /// <summary>
 /// Returns true if any logical ancestor is a ComboBox or ComboBoxItem.
 /// </summary>
 static bool InCombo(DependencyObject item)
 {
  for(var parent=LogicalTreeHelper.GetParent(item);parent!=null;parent=LogicalTreeHelper.GetParent(parent))if(parent is ComboBox || parent is ComboBoxItem)return true;
  return false;
 }
 /// <summary>
 /// Counts as light when the brush is a visible solid color with every channel above 185:
 /// (240,240,240) is light, while (200,200,180) is not because its blue is too low.
 /// </summary>
 static bool Light(Brush brush)
 {
  var solid=brush as SolidColorBrush;if(solid==null)return false;var color=solid.Color;
  return color.A>0&&color.R>185&&color.G>185&&color.B>185;
 }
 /// <summary>
 /// Detects strongly red or green text. (200,40,40) passes because 200&gt;130 and 200&gt;58;
 /// (40,160,60) passes because 160&gt;100 and 160&gt;64; mid-gray (128,128,128) fails both tests.
 /// </summary>
 static bool Semantic(Brush brush)
 {
  var solid=brush as SolidColorBrush;if(solid==null)return false;var color=solid.Color;
  return (color.A>0 && ((color.R>130 && color.R>color.G*1.45) || (color.G>100 && color.G>color.R*1.6)));
 }
 /// <summary>
 /// A trigger listed later wins when several apply, so a keyboard-focused selected tab shows the
 /// focus border rather than the selected one.
 /// </summary>
 static ControlTemplate TabTemplate(){
  return tabTemplate??(tabTemplate=(ControlTemplate)XamlReader.Parse(@"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='TabItem'><Border x:Name='Tab' Background='#1D2026' BorderBrush='#3B404A' BorderThickness='0,0,0,2' Padding='15,11' Margin='0,0,4,0' CornerRadius='4,4,0,0'><ContentPresenter ContentSource='Header' RecognizesAccessKey='True' HorizontalAlignment='Center'/></Border><ControlTemplate.Triggers><Trigger Property='IsSelected' Value='True'><Setter TargetName='Tab' Property='Background' Value='#30343D'/><Setter TargetName='Tab' Property='BorderBrush' Value='#EF6576'/></Trigger><Trigger Property='IsMouseOver' Value='True'><Setter TargetName='Tab' Property='Background' Value='#30343D'/></Trigger><Trigger Property='IsKeyboardFocused' Value='True'><Setter TargetName='Tab' Property='BorderBrush' Value='#FFFFFF'/></Trigger></ControlTemplate.Triggers></ControlTemplate>"));
 }
 /// <summary>
 /// The TemplateBinding values let the background, border and padding set by Apply show through.
 /// Because the IsEnabled trigger comes last, a disabled button shows opacity .45 even while it is
 /// pressed.
 /// </summary>
 static ControlTemplate ButtonTemplate(){
  return buttonTemplate??(buttonTemplate=(ControlTemplate)XamlReader.Parse(@"<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='Button'><Border x:Name='Frame' Background='{TemplateBinding Background}' BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='1' CornerRadius='5' Padding='{TemplateBinding Padding}'><ContentPresenter HorizontalAlignment='Center' VerticalAlignment='Center' RecognizesAccessKey='True'/></Border><ControlTemplate.Triggers><Trigger Property='IsMouseOver' Value='True'><Setter TargetName='Frame' Property='BorderBrush' Value='#FF8995'/></Trigger><Trigger Property='IsKeyboardFocused' Value='True'><Setter TargetName='Frame' Property='BorderBrush' Value='#FFFFFF'/></Trigger><Trigger Property='IsPressed' Value='True'><Setter TargetName='Frame' Property='Opacity' Value='.72'/></Trigger><Trigger Property='IsEnabled' Value='False'><Setter TargetName='Frame' Property='Opacity' Value='.45'/></Trigger></ControlTemplate.Triggers></ControlTemplate>"));
 }
 /// <summary>
 /// Calling this with dark false only reverts. Calling it with dark true reverts first and then
 /// re-themes, so each recorded value is a true pre-theme value.
 /// </summary>
 public static void Apply(Window window,bool dark)
 {
  // An UnsetValue entry is cleared rather than set, so the property falls back to its style or
  // inherited value instead of being pinned.
  State old;if(states.TryGetValue(window,out old)){foreach(var value in old.Values){if(value.Value==DependencyProperty.UnsetValue)value.Target.ClearValue(value.Property);else value.Target.SetValue(value.Property,value.Value);}states.Remove(window);}
  if(!dark)return;
  var state=new State();states.Add(window,state);
  Set(state,window,Control.BackgroundProperty,Background);Set(state,window,Control.ForegroundProperty,Ink);
  // The window itself gets the base colors; the tree is then collected into an array before any
  // property is written.
  foreach(var d in Tree(window).ToArray())
  {
   // A border's background is replaced only when it is light, but any non-null border brush is
   // replaced regardless of its color.
   var b=d as Border;if(b!=null){if(Light(b.Background))Set(state,b,Border.BackgroundProperty,Surface);if(b.BorderBrush!=null)Set(state,b,Border.BorderBrushProperty,Line);}
   var p=d as Panel;if(p!=null && Light(p.Background))Set(state,p,Panel.BackgroundProperty,Surface);
   // Opaque white text keeps its color. Text inside a combo box gets a fixed dark brush to match
   // the light combo background set below. Other text gets Muted at font size 12 or smaller and
   // Ink from 13 upward.
   var t=d as TextBlock;if(t!=null && !Semantic(t.Foreground)){var currentText=Hex(t.Foreground);if(currentText!="#FFFFFFFF")Set(state,t,TextBlock.ForegroundProperty,InCombo(t)?Brush("#16191F"):(t.FontSize<=12?Muted:Ink));}
   else if(t!=null && Semantic(t.Foreground) && !InCombo(t)){var color=((SolidColorBrush)t.Foreground).Color;Set(state,t,TextBlock.ForegroundProperty,color.R>color.G?Highlight:Brush("#8BD5BA"));}
   var l=d as Label;if(l!=null)Set(state,l,Control.ForegroundProperty,Ink);
   var tb=d as TextBox;if(tb!=null){Set(state,tb,Control.BackgroundProperty,Raised);Set(state,tb,Control.ForegroundProperty,Ink);Set(state,tb,Control.BorderBrushProperty,Line);Set(state,tb,TextBoxBase.CaretBrushProperty,Ink);}
   var cb=d as ComboBox;if(cb!=null){Set(state,cb,Control.BackgroundProperty,Brush("#DDE1E8"));Set(state,cb,Control.ForegroundProperty,Brush("#16191F"));Set(state,cb,Control.BorderBrushProperty,Line);}
   var ch=d as CheckBox;if(ch!=null)Set(state,ch,Control.ForegroundProperty,Ink);
   var ex=d as Expander;if(ex!=null)Set(state,ex,Control.ForegroundProperty,Ink);
   // Tabs tagged "SuiteNavigation" keep both their look and their template.
   var ti=d as TabItem;if(ti!=null && Convert.ToString(ti.Tag)!="SuiteNavigation"){Set(state,ti,Control.ForegroundProperty,Ink);Set(state,ti,Control.TemplateProperty,TabTemplate());}
   // Buttons tagged "SuiteRelease" are skipped entirely.
   var bt=d as Button;if(bt!=null && Convert.ToString(bt.Tag)!="SuiteRelease"){
    // A button whose content equals the compared string is drawn as plain text: transparent
    // background and border, Muted foreground. Otherwise a white foreground gets the Accent
    // background and any other foreground gets Raised. Semantic text colors become Highlight.
    bool text=Convert.ToString(bt.Content)=="service-desk.example",white=Hex(bt.Foreground)=="#FFFFFFFF",semantic=Semantic(bt.Foreground)&&!white;
    Set(state,bt,Control.BackgroundProperty,text?Brushes.Transparent:(white?Accent:Raised));Set(state,bt,Control.ForegroundProperty,text?Muted:(semantic?Highlight:Ink));Set(state,bt,Control.BorderBrushProperty,text?Brushes.Transparent:Line);Set(state,bt,Control.TemplateProperty,ButtonTemplate());
   }
   // Row backgrounds are themed only when the grid has no RowStyle.
   var grid=d as DataGrid;if(grid!=null){Set(state,grid,Control.BackgroundProperty,Surface);Set(state,grid,Control.ForegroundProperty,Ink);Set(state,grid,Control.BorderBrushProperty,Line);if(grid.RowStyle==null){Set(state,grid,DataGrid.RowBackgroundProperty,Surface);Set(state,grid,DataGrid.AlternatingRowBackgroundProperty,Raised);}}
  }
 }
 /// <summary>
 /// Returns a wrap panel with two buttons. Their errors are shown in a message box owned by owner
 /// and are not thrown.
 /// </summary>
 public static FrameworkElement Utilities(Window owner,string folder,string app,string lang)
 {
  var p=new WrapPanel{Margin=new Thickness(0,10,0,10)};
  var open=new Button{Content=SuiteLegal.T(lang,"Ava andmekaust","Open data folder","Открыть папку данных"),Padding=new Thickness(10,7,10,7),Margin=new Thickness(0,0,8,8)};
  // The folder is created first if it is missing, then opened through the shell.
  open.Click+=(_,e)=>{try{System.IO.Directory.CreateDirectory(folder);System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(folder){UseShellExecute=true});}catch(Exception ex){MessageBox.Show(owner,ex.Message);}};p.Children.Add(open);
  var copy=new Button{Content=SuiteLegal.T(lang,"Kopeeri tugiteave","Copy support details","Скопировать сведения"),Padding=new Thickness(10,7,10,7),Margin=new Thickness(0,0,8,8)};
  copy.Click+=(_,e)=>{try{System.Windows.Clipboard.SetText(SupportDetails(app,lang));MessageBox.Show(owner,SuiteLegal.T(lang,"Tugiteave kopeeritud. Kliendiandmeid see ei sisalda.","Support details copied. Customer data is not included.","Сведения скопированы. Данные клиентов не включены."));}catch(Exception ex){MessageBox.Show(owner,ex.Message);}};p.Children.Add(copy);
  return p;
 }
 /// <summary>
 /// Builds CRLF-separated lines only from the app name, the language and the bundle, assembly, OS
 /// and runtime values.
 /// </summary>
 public static string SupportDetails(string app,string language)
 {
  return app+"\r\nLiteSuite "+SuiteSupport.BundleVersion+" Freeware\r\n"+System.Reflection.Assembly.GetExecutingAssembly().GetName().Version+"\r\nWindows: "+Environment.OSVersion.Version+"\r\n64-bit: "+Environment.Is64BitOperatingSystem+"\r\nLanguage: "+language+"\r\n.NET: "+Environment.Version;
 }
}
