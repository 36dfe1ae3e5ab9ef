/*
 * Builds the main window from an inline XAML string, finds its named grids, text blocks and
 * buttons, and wires the buttons to handlers that work on the shared Store.Data. Most handlers
 * follow the same path: map the selected grid row back to the stored record by Id, open a modal
 * dialog, then call Store.Save and RefreshAll. The grids show display rows rebuilt by RefreshAll,
 * except the debtors grid, which shows the stored objects. The constructor's order matters:
 * CarbonTheme.Install before XamlReader.Parse, the saved language index before its
 * SelectionChanged handler, and ApplyTheme and RefreshAll only after every control is found. Theme
 * changes replace the brushes the XAML reads through DynamicResource, and a language change closes
 * the window with LanguageChangeRequested set so Closing skips the backup prompt.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace WorkshopLiteWpf
{
    /// <summary>
    /// The main window, built from XAML text the way TelriVel's is: the text goes through L.Xaml,
    /// controls are found by name and their buttons hooked here.
    /// </summary>
    public class AppController
    {
        /// <summary>
        /// The window parsed from the XAML below; every named control is found through its
        /// FindName, and ApplyTheme swaps brushes in its Resources.
        /// </summary>
        private readonly Window win;
        /// <summary>
        /// Release selects a tab of this control by index, so the order of the TabItems in the XAML
        /// is part of its behaviour.
        /// </summary>
        private readonly TabControl tabs;
        /// <summary>
        /// The guides tab has no content in the XAML; the constructor fills it, and Restore
        /// replaces it with a fresh instance.
        /// </summary>
        private readonly TabItem guidesTab;
        private readonly ComboBox languageSelector;
        /// <summary>
        /// backupStatus is written only by RefreshBackupStatus, and warehouseValue only by
        /// RefreshAll.
        /// </summary>
        private readonly TextBlock backupStatus, warehouseValue;
        /// <summary>
        /// Each ItemsSource is replaced whole on every RefreshAll. Three grids hold row copies, but
        /// gridDebtors holds the stored Debtor objects, which is why EditDebtor and DeleteDebtor
        /// use SelectedItem directly with no Id lookup.
        /// </summary>
        private readonly DataGrid gridIn, gridParts, gridOut, gridDebtors;
        /// <summary>
        /// Set only in LanguageChanged, right before the window closes. Closing reads it to skip
        /// the close backup, and it is public so the code that showed the window can tell a
        /// language switch from an ordinary close.
        /// </summary>
        public bool LanguageChangeRequested;

        /// <summary>
        /// All setup happens here, while the window is shown only later through ShowDialog, so the
        /// handlers, the theme and the first grid contents are in place before it appears.
        /// </summary>
        public AppController()
        {
            // Every x:Name here is looked up by string in the code below, and FindName gives null
            // for a missing name, so renaming a control without changing its string fails at
            // startup. Colours come through DynamicResource so ApplyTheme can replace them after
            // parsing; a StaticResource would keep the first value. The image columns bind
            // Thumbnail and ImageSource on the row classes built in RefreshAll.
            var xaml = @"
<Window xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
        xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
        Title='Workshop Lite - Töökoja haldus' Width='1460' Height='860'
        MinWidth='1120' MinHeight='680' WindowStartupLocation='CenterScreen'
        Background='{DynamicResource AppBg}' FontFamily='Segoe UI' FontSize='13'
        UseLayoutRounding='True' SnapsToDevicePixels='True'>
 <Window.Resources>
  <SolidColorBrush x:Key='AppBg' Color='#F4F6F9'/>
  <SolidColorBrush x:Key='PanelBg' Color='#FFFFFF'/>
  <SolidColorBrush x:Key='HeaderBg' Color='#172D43'/><SolidColorBrush x:Key='HeaderAccent' Color='#83D2BC'/><SolidColorBrush x:Key='ActionBg' Color='#167C68'/><SolidColorBrush x:Key='SelectBg' Color='#23595C'/><SolidColorBrush x:Key='TextMain' Color='#1F2937'/>
  <SolidColorBrush x:Key='TextMuted' Color='#667085'/>
  <SolidColorBrush x:Key='GridBg' Color='#FFFFFF'/>
  <SolidColorBrush x:Key='GridAlt' Color='#FAFBFC'/>
  <SolidColorBrush x:Key='GridHeader' Color='#F5F7FA'/>
  <SolidColorBrush x:Key='GridLine' Color='#E7EBF0'/>
  <SolidColorBrush x:Key='SummaryBg' Color='#F8FAFD'/>
  <SolidColorBrush x:Key='SummaryUnpaidBg' Color='#FFF8F8'/>
  <SolidColorBrush x:Key='SummaryOrderBg' Color='#FFF9F0'/>
  <SolidColorBrush x:Key='PreviewBg' Color='#F6F8FB'/>
  <Style TargetType='Button'>
   <Setter Property='Background' Value='{DynamicResource PanelBg}'/><Setter Property='Foreground' Value='{DynamicResource TextMain}'/>
   <Setter Property='BorderBrush' Value='#D7DDE5'/><Setter Property='BorderThickness' Value='1'/>
   <Setter Property='Padding' Value='14,9'/><Setter Property='Margin' Value='0,0,8,0'/>
   <Setter Property='Cursor' Value='Hand'/><Setter Property='FontWeight' Value='SemiBold'/>
  </Style>
  <Style x:Key='PrimaryButton' TargetType='Button'>
   <Setter Property='Background' Value='{DynamicResource ActionBg}'/><Setter Property='Foreground' Value='White'/>
   <Setter Property='BorderBrush' Value='#167C68'/><Setter Property='BorderThickness' Value='1'/>
   <Setter Property='Padding' Value='16,9'/><Setter Property='Margin' Value='0,0,8,0'/>
   <Setter Property='Cursor' Value='Hand'/><Setter Property='FontWeight' Value='SemiBold'/>
  </Style>
  <Style x:Key='DangerButton' TargetType='Button'>
   <Setter Property='Background' Value='{DynamicResource PanelBg}'/><Setter Property='Foreground' Value='#B42318'/>
   <Setter Property='BorderBrush' Value='#F0BDB8'/><Setter Property='BorderThickness' Value='1'/>
   <Setter Property='Padding' Value='14,9'/><Setter Property='Margin' Value='0,0,8,0'/>
   <Setter Property='Cursor' Value='Hand'/><Setter Property='FontWeight' Value='SemiBold'/>
  </Style>
  <Style TargetType='DataGridCell'><Setter Property='VerticalContentAlignment' Value='Center'/><Setter Property='Padding' Value='6,4'/><Setter Property='Foreground' Value='{DynamicResource TextMain}'/></Style><Style TargetType='DataGrid'>
   <Setter Property='FontWeight' Value='Normal'/>
   <Setter Property='Background' Value='{DynamicResource GridBg}'/><Setter Property='BorderBrush' Value='#DDE3EA'/>
   <Setter Property='BorderThickness' Value='1'/><Setter Property='GridLinesVisibility' Value='Horizontal'/>
   <Setter Property='HorizontalGridLinesBrush' Value='{DynamicResource GridLine}'/><Setter Property='VerticalGridLinesBrush' Value='{DynamicResource GridLine}'/>
   <Setter Property='RowHeight' Value='42'/><Setter Property='AlternatingRowBackground' Value='{DynamicResource GridAlt}'/><Setter Property='RowBackground' Value='{DynamicResource GridBg}'/>
   <Setter Property='CanUserAddRows' Value='False'/><Setter Property='IsReadOnly' Value='True'/>
   <Setter Property='SelectionMode' Value='Single'/><Setter Property='SelectionUnit' Value='FullRow'/>
   <Setter Property='AutoGenerateColumns' Value='False'/><Setter Property='HeadersVisibility' Value='Column'/>
  </Style>
  <Style TargetType='DataGridColumnHeader'>
   <Setter Property='Background' Value='{DynamicResource GridHeader}'/><Setter Property='Foreground' Value='{DynamicResource TextMain}'/>
   <Setter Property='FontWeight' Value='SemiBold'/><Setter Property='Padding' Value='9,9'/>
   <Setter Property='BorderBrush' Value='#E1E6EC'/><Setter Property='BorderThickness' Value='0,0,1,1'/>
  </Style>
  <Style TargetType='TabItem'>
   <Setter Property='Padding' Value='22,12'/><Setter Property='FontSize' Value='14'/>
   <Setter Property='FontWeight' Value='SemiBold'/>
  </Style>
 </Window.Resources>
 <Grid Background='{DynamicResource AppBg}'>
  <Grid.RowDefinitions><RowDefinition Height='122'/><RowDefinition Height='*'/><RowDefinition Height='54'/></Grid.RowDefinitions>
  <Border x:Name='WindowDragHeader' Background='{DynamicResource HeaderBg}' Grid.Row='0'>
   <Grid Margin='28,10'><Grid.ColumnDefinitions><ColumnDefinition Width='*'/><ColumnDefinition Width='340'/><ColumnDefinition Width='100'/></Grid.ColumnDefinitions>
    <StackPanel VerticalAlignment='Center'><TextBlock Text='WORKSHOP LITE' FontSize='13' Foreground='{DynamicResource HeaderAccent}'/><TextBlock Text='Workshop Lite' FontSize='32' Foreground='White' Margin='0,3,0,3'/><TextBlock Text='Lihtne töökoja haldus • lokaalne ja kiire' FontSize='14' Foreground='#C0CEDC'/></StackPanel>
    <Image x:Name='HeaderIllustration' Grid.Column='1' Stretch='Uniform' Opacity='.9' IsHitTestVisible='False'/>
    <ComboBox Grid.Column='2' x:Name='LanguageSelector' Width='86' Padding='6' VerticalAlignment='Center'><ComboBoxItem Content='EST'/><ComboBoxItem Content='ENG'/><ComboBoxItem Content='РУС'/></ComboBox>
   </Grid>
  </Border>
  <TabControl Grid.Row='1' x:Name='MainTabs' Margin='18,14,18,10' Background='{DynamicResource PanelBg}'>
   <TabItem Header='Masinad sees'>
    <Grid Margin='12'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <WrapPanel Grid.Row='0' Margin='0,0,0,10'>
      <Button x:Name='AddMachine' Content='Lisa masin' Style='{StaticResource PrimaryButton}'/>
      <Button x:Name='EditMachine' Content='Muuda'/>
      <Button x:Name='UsedParts' Content='Kasutatud varuosad'/>
      <Button x:Name='OutMachine' Content='Väljasta kliendile'/>
      <Button x:Name='PrintIntake' Content='Prindi vastuvõtuleht A4'/>
      <Button x:Name='DeleteMachine' Content='Kustuta' Style='{StaticResource DangerButton}'/>
     </WrapPanel>
     <DataGrid Grid.Row='1' x:Name='GridIn' RowHeight='64'>
      <DataGrid.Columns>
       <DataGridTemplateColumn Header='Pilt' Width='78' CanUserSort='False'><DataGridTemplateColumn.CellTemplate><DataTemplate><Image Source='{Binding Thumbnail}' ToolTip='{Binding PictureTitle}' Width='68' Height='54' Stretch='Uniform'/></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn>
       <DataGridTextColumn Header='TR nr' Binding='{Binding TrNo}' Width='120'/>
       <DataGridTextColumn Header='Sisse' Binding='{Binding DateIn}' Width='95'/>
       <DataGridTextColumn Header='Klient' Binding='{Binding Client}' Width='160'/>
       <DataGridTextColumn Header='Telefon' Binding='{Binding Phone}' Width='125'/>
       <DataGridTextColumn Header='Masin' Binding='{Binding Machine}' Width='200'/>
       <DataGridTextColumn Header='Tehase seerianumber' Binding='{Binding SerialNo}' Width='150'/>
       <DataGridTextColumn Header='Staatus' Binding='{Binding Status}' Width='130'/>
       <DataGridTextColumn Header='Vea kirjeldus' Binding='{Binding Fault}' Width='230'/>
       <DataGridTextColumn Header='Tehtud töö' Binding='{Binding DoneWork}' Width='230'/>
       <DataGridTextColumn Header='Eeldatav hind' Binding='{Binding Price}' Width='140'/>
      </DataGrid.Columns>
     </DataGrid>
    </Grid>
   </TabItem>
   <TabItem Header='Ladu'>
    <Grid Margin='12'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <WrapPanel Grid.Row='0' Margin='0,0,0,8'>
      <Button x:Name='AddPart' Content='Lisa varuosa' Style='{StaticResource PrimaryButton}'/>
      <Button x:Name='EditPart' Content='Muuda'/>
      <Button x:Name='PartImage' Content='Lisa / muuda pilt'/>
      <Button x:Name='StockChange' Content='Lao muutus'/>
      <Button x:Name='DeletePart' Content='Kustuta' Style='{StaticResource DangerButton}'/>
     </WrapPanel>
     <TextBlock Grid.Row='1' x:Name='WarehouseValue' FontWeight='SemiBold' Foreground='{DynamicResource TextMain}' TextWrapping='Wrap' Margin='0,0,0,9'/>
     <DataGrid Grid.Row='2' x:Name='GridParts' RowHeight='68'>
      <DataGrid.Columns>
       <DataGridTemplateColumn Header='Pilt' Width='78' CanUserSort='False'><DataGridTemplateColumn.CellTemplate><DataTemplate><Image Source='{Binding ImageSource}' Width='56' Height='56' Stretch='Uniform'/></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn>
       <DataGridTextColumn Header='Varuosa' Binding='{Binding Name}' Width='180'/>
       <DataGridTextColumn Header='Kategooria' Binding='{Binding Category}' Width='120'/>
       <DataGridTextColumn Header='Tootja' Binding='{Binding Manufacturer}' Width='140'/>
       <DataGridTextColumn Header='Asukoht' Binding='{Binding Location}' Width='115'/>
       <DataGridTextColumn Header='Tarnija' Binding='{Binding Supplier}' Width='130'/>
       <DataGridTextColumn Header='Kood' Binding='{Binding PartNo}' Width='135'/>
       <DataGridTextColumn Header='Sobivus' Binding='{Binding Fits}' Width='*'/>
       <DataGridTextColumn Header='Jääk' Binding='{Binding Stock}' Width='70'/>
       <DataGridTextColumn Header='Sisseost' Binding='{Binding PurchasePrice}' Width='115'/>
       <DataGridTextColumn Header='Müük' Binding='{Binding SellPrice}' Width='105'/>
       <DataGridTextColumn Header='Min' Binding='{Binding MinStock}' Width='65'/>
      </DataGrid.Columns>
     </DataGrid>
    </Grid>
   </TabItem>
   <TabItem Header='Väljastatud masinad'>
    <Grid Margin='12'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <WrapPanel Grid.Row='0' Margin='0,0,0,10'>
      <Button x:Name='Delivery' Content='Väljastusandmed'/>
      <Button x:Name='DeleteOut' Content='Kustuta' Style='{StaticResource DangerButton}'/>
     </WrapPanel>
     <DataGrid Grid.Row='1' x:Name='GridOut' RowHeight='42'>
      <DataGrid.Columns>
       <DataGridTextColumn Header='TR nr' Binding='{Binding TrNo}' Width='120'/>
       <DataGridTextColumn Header='Välja' Binding='{Binding DateOut}' Width='95'/>
       <DataGridTextColumn Header='Klient' Binding='{Binding Client}' Width='165'/>
       <DataGridTextColumn Header='Masin' Binding='{Binding Machine}' Width='210'/>
       <DataGridTextColumn Header='Tehase seerianumber' Binding='{Binding SerialNo}' Width='150'/>
       <DataGridTextColumn Header='Lõpphind' Binding='{Binding Price}' Width='130'/>
       <DataGridTextColumn Header='Makstud' Binding='{Binding Paid}' Width='100'/>
       <DataGridTextColumn Header='Makseviis' Binding='{Binding PaymentMethod}' Width='140'/>
       <DataGridTextColumn Header='Väljastusviis' Binding='{Binding DeliveryMethod}' Width='*'/>
      </DataGrid.Columns>
     </DataGrid>
    </Grid>
   </TabItem>
   <TabItem Header='Võlglased'>
    <Grid Margin='14'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <WrapPanel Grid.Row='0' Margin='0,0,0,12'>
      <Button x:Name='AddDebtor' Content='Lisa klient' Style='{StaticResource PrimaryButton}'/>
      <Button x:Name='EditDebtor' Content='Muuda'/>
      <Button x:Name='DeleteDebtor' Content='Eemalda nimekirjast'/>
     </WrapPanel>
     <DataGrid x:Name='GridDebtors' Grid.Row='1'>
      <DataGrid.Columns>
       <DataGridTextColumn Header='Klient' Binding='{Binding Client}' Width='160'/>
       <DataGridTextColumn Header='Telefon' Binding='{Binding Phone}' Width='140'/>
       <DataGridTextColumn Header='Firma nimi' Binding='{Binding Company}' Width='180'/>
       <DataGridTextColumn Header='Staatus' Binding='{Binding State}' Width='170'/>
       <DataGridTextColumn Header='Märkused' Binding='{Binding Notes}' Width='*'/>
       <DataGridTextColumn Header='Lisatud' Binding='{Binding AddedAt}' Width='110'/>
      </DataGrid.Columns>
     </DataGrid>
    </Grid>
   </TabItem>
   <TabItem x:Name='GuidesTab' Header='Remondijuhised'/>
  </TabControl>
  <Border Grid.Row='2' Background='{DynamicResource PanelBg}' BorderBrush='#E0E5EB' BorderThickness='0,1,0,0'>
   <Grid Margin='18,0'><Grid.ColumnDefinitions><ColumnDefinition Width='*'/><ColumnDefinition Width='Auto'/></Grid.ColumnDefinitions>
    <StackPanel Grid.Column='0' Orientation='Horizontal' VerticalAlignment='Center'>
     <TextBlock Text='●  Workshop Lite' Foreground='#167C68' FontWeight='SemiBold'/>
     <TextBlock x:Name='BackupStatus' Foreground='#667085' FontSize='11' TextTrimming='CharacterEllipsis' MaxWidth='760' Margin='16,0,0,0'/>
    </StackPanel>
    <StackPanel Grid.Column='1' Orientation='Horizontal' VerticalAlignment='Center'>
     <TextBlock Text='© 2026 JaldaNor OÜ' Foreground='#98A2B3' VerticalAlignment='Center' Margin='0,0,14,0'/>
     <Button x:Name='SettingsButton' Content='Seaded' Padding='18,7'/><TextBlock x:Name='VersionLabel' Text='' Foreground='#98A2B3' VerticalAlignment='Center'/>
    </StackPanel>
   </Grid>
  </Border>
 </Grid>
</Window>";
            // As in TelriVel: the text is translated before parsing, and the theme hooks are in
            // place before the window is built.
            xaml = L.Xaml(xaml);
            // Both arguments are lambdas, so the theme and the language code are read each time
            // CarbonTheme calls them, not fixed at this point.
            CarbonTheme.Install(() => Store.Data.Theme == "ToolRepairCarbon", () => L.Code);
            // Parse builds the whole tree at once; a malformed string or an unresolved
            // StaticResource throws here, before any control field is set.
            win = (Window)XamlReader.Parse(xaml);
            WindowLayout.EnableHeaderDrag(win, (FrameworkElement)win.FindName("WindowDragHeader"));
            win.Icon = VisualUi.AppIcon();
            tabs = (TabControl)win.FindName("MainTabs");
            guidesTab = (TabItem)win.FindName("GuidesTab");
            // The guides view is created in code rather than in the XAML, and it is placed in the
            // tab that has no content of its own.
            guidesTab.Content = new RepairLibrary();
            languageSelector = (ComboBox)win.FindName("LanguageSelector");
            backupStatus = (TextBlock)win.FindName("BackupStatus");
            warehouseValue = (TextBlock)win.FindName("WarehouseValue");
            gridIn = (DataGrid)win.FindName("GridIn");
            gridParts = (DataGrid)win.FindName("GridParts");
            gridOut = (DataGrid)win.FindName("GridOut");
            gridDebtors = (DataGrid)win.FindName("GridDebtors");
            // Each Hook call finds a button by its x:Name and attaches the handler, so these
            // strings must match the XAML names exactly.
            Hook("AddMachine", AddMachine); Hook("EditMachine", EditMachine); Hook("UsedParts", UsedParts);
            Hook("OutMachine", Release); Hook("PrintIntake", PrintIntake); Hook("DeleteMachine", DeleteInside);
            // A new part starts with stock 1 and minimum 1. EditPart treats it as new because it
            // is not yet in Store.Data.Parts.
            Hook("AddPart", (s, e) => EditPart(new Part { Stock = 1, MinStock = 1 })); Hook("EditPart", (s, e) => EditPart(SelectedPart()));
            Hook("PartImage", ChangePartImage); Hook("StockChange", ChangeStock); Hook("DeletePart", DeletePart);
            Hook("Delivery", Delivery); Hook("DeleteOut", DeleteOutgoing);
            // Add and edit share EditDebtor; the flag chooses between a fresh Debtor and the
            // selected one.
            Hook("AddDebtor", (s, e) => EditDebtor(true)); Hook("EditDebtor", (s, e) => EditDebtor(false)); Hook("DeleteDebtor", DeleteDebtor);
            // Double-click fires even with no row under the cursor; EditMachine then shows the
            // selection hint.
            gridIn.MouseDoubleClick += (s, e) => EditMachine(null, null);
            // The settings dialog gets the current theme position and callbacks into this class,
            // so theme, backup, restore, about, trash and diagnostics all run here with this
            // window as owner. The last callback opens the backup settings over Program.Backups.
            Hook("SettingsButton", (s, e) => new SettingsWindow(ThemeIndex(), SetTheme, Backup, Restore, About, ShowTrash, Diagnostics, () => new BackupSettingsWindow(Program.Backups) { Owner = win }.ShowDialog()) { Owner = win }.ShowDialog());
            // SelectedIndex is set before LanguageChanged is attached, so restoring the saved
            // language at startup does not count as a user change and close the window.
            languageSelector.SelectedIndex = L.LanguageIndex;
            // From here on, a selection change made by the user runs LanguageChanged.
            languageSelector.SelectionChanged += LanguageChanged;
            // Closing can cancel the close when the backup-on-close dialog does not confirm.
            win.Closing += Closing;
            // Runs after the FindName lookups because it writes win.Resources and looks up
            // HeaderIllustration and OutMachine. An unknown saved theme name is reset to
            // ClassicLight in memory here.
            ApplyTheme(Store.Data.Theme);
            // First fill of the four grids and the warehouse total line from Store.Data.
            RefreshAll();
            // Public, so the status line can be brought up to date again after the first fill.
            RefreshBackupStatus();
            ((TextBlock)win.FindName("VersionLabel")).Text = SuiteSupport.VersionLabel;
        }

        /// <summary>
        /// FindName returns null for an unknown name, so a mistyped name throws at the Click access
        /// while the constructor runs, instead of being ignored.
        /// </summary>
        private void Hook(string name, RoutedEventHandler h) { ((Button)win.FindName(name)).Click += h; }
        /// <summary>
        /// Blocks until the window closes and passes on Window.ShowDialog's result.
        /// </summary>
        public bool? ShowDialog() { return win.ShowDialog(); }
        /// <summary>
        /// The tooltip carries the same text because the status block trims with an ellipsis at 760
        /// pixels, so a long detail can still be read on hover.
        /// </summary>
        public void RefreshBackupStatus() { backupStatus.Text = Program.Backups.Detail; backupStatus.ToolTip = Program.Backups.Detail; }
        /// <summary>
        /// Rebuilds all four grid sources and the warehouse line from Store.Data. The handlers call
        /// it after each change instead of updating single rows.
        /// </summary>
        private void RefreshAll()
        {
            // Machines still in the workshop, meaning not archived and not deleted, with the
            // highest TrNo first. MachineArt.Keys and MachineArt.Names are used as parallel
            // arrays: the normalized picture kind's position in Keys picks its title in Names. The
            // Machine text joins manufacturer and model and then trims, so manufacturer "X" with
            // an empty model shows as "X" with no trailing space.
            gridIn.ItemsSource = Store.Data.Machines.Where(x => !x.Archived && !x.Deleted).OrderByDescending(x => x.TrNo).Select(x => new MachineRow {
                Id = x.Id, Thumbnail = MachineArt.Create(x.PictureKind), PictureTitle = L.T(MachineArt.Names[Array.IndexOf(MachineArt.Keys, MachineArt.Normalize(x.PictureKind))]),
                TrNo = x.TrNo, DateIn = x.DateIn, Client = x.Client, Phone = x.Phone, Machine = (x.Manufacturer + " " + x.Model).Trim(), SerialNo = x.SerialNo,
                Status = L.T(x.Status), Fault = x.Fault, DoneWork = x.DoneWork, Price = Ui.Money(x.TotalEstimate) }).ToList();
            // The total is over every part that is not deleted, as in TelriVel's warehouse.
            warehouseValue.Text = L.F("Kogu lao väärtus · sisseost: {0} · müük: {1}", Ui.Money(Store.InventoryPurchaseValue), Ui.Money(Store.InventorySaleValue));
            // Parts not in the trash, sorted by category, then manufacturer, then name. Stock and
            // MinStock use "0.##", which drops trailing zeros and keeps at most two decimals: 3
            // shows as "3", 2.5 as "2.5" and 1.237 as "1.24".
            gridParts.ItemsSource = Store.Data.Parts.Where(x => !x.Deleted).OrderBy(x => x.Category).ThenBy(x => x.Manufacturer).ThenBy(x => x.Name).Select(x => new PartRow {
                Id = x.Id, ImageSource = PartArt.ForPart(x, false), Name = x.Name, Category = x.Category, Manufacturer = x.Manufacturer, Location = x.Location, Supplier = x.Supplier,
                PartNo = x.PartNo, Fits = x.Fits, Stock = x.Stock.ToString("0.##"), PurchasePrice = Ui.Money(x.PurchasePrice), SellPrice = Ui.Money(x.SellPrice), MinStock = x.MinStock.ToString("0.##") }).ToList();
            // Released machines, meaning archived and not deleted, with the highest TrNo first and
            // the final price instead of the estimate. Paid becomes "Jah" or "Ei" before it passes
            // through L.T, and the payment and delivery methods pass through L.T as stored.
            gridOut.ItemsSource = Store.Data.Machines.Where(x => x.Archived && !x.Deleted).OrderByDescending(x => x.TrNo).Select(x => new OutRow {
                Id = x.Id, TrNo = x.TrNo, DateOut = x.DateOut, Client = x.Client, Machine = (x.Manufacturer + " " + x.Model).Trim(), SerialNo = x.SerialNo,
                Price = Ui.Money(x.FinalPrice), Paid = L.T(x.Paid ? "Jah" : "Ei"), PaymentMethod = L.T(x.PaymentMethod), DeliveryMethod = L.T(x.DeliveryMethod) }).ToList();
            // Debtors are shown as the stored objects, in stored order and with no filter. A
            // removed debtor leaves this list entirely rather than being marked deleted.
            gridDebtors.ItemsSource = Store.Data.Debtors.ToList();
        }

        /// <summary>
        /// Grid rows are display copies; the selected row's Id is looked up again in Store.Data so
        /// edits apply to the stored record.
        /// </summary>
        private Machine SelectedIn() { var r = gridIn.SelectedItem as MachineRow; return r == null ? null : Store.Data.Machines.FirstOrDefault(x => x.Id == r.Id); }
        /// <summary>
        /// Returns null when nothing is selected, or when the selected Id is no longer in
        /// Store.Data.Machines; callers treat both cases the same way.
        /// </summary>
        private Machine SelectedOut() { var r = gridOut.SelectedItem as OutRow; return r == null ? null : Store.Data.Machines.FirstOrDefault(x => x.Id == r.Id); }
        /// <summary>
        /// The same lookup for parts, so the edit, image, stock and delete actions change the
        /// stored Part and not the PartRow copy.
        /// </summary>
        private Part SelectedPart() { var r = gridParts.SelectedItem as PartRow; return r == null ? null : Store.Data.Parts.FirstOrDefault(x => x.Id == r.Id); }
        /// <summary>
        /// The hint text goes through L.T here, so callers pass the raw text.
        /// </summary>
        private void NeedSelection(string text) { MessageBox.Show(win, L.T(text), "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Information); }
        /// <summary>
        /// Unlike NeedSelection, the text is shown as given, so callers build it with L.F first.
        /// Only a Yes answer returns true.
        /// </summary>
        private bool Confirm(string text) { return MessageBox.Show(win, text, L.T("Kinnita"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes; }

        /// <summary>
        /// A new job starts with status "Ootab" and today's date as day.month.year text.
        /// </summary>
        private void AddMachine(object s, RoutedEventArgs e)
        {
            // The number is taken before the dialog opens; cancelling discards the machine.
            var m = new Machine { TrNo = Store.NextTr(), DateIn = DateTime.Now.ToString("dd.MM.yyyy"), Status = "Ootab" };
            var dialog = new MachineEditWindow(m, true) { Owner = win };
            // Both the dialog result and dialog.Saved must be true; if either is not, the machine
            // is never added.
            if (dialog.ShowDialog() == true && dialog.Saved)
            {
                // The machine has to be in the list before Store.Save so that it is written. The
                // confirmation shows the TrNo that was taken before the dialog opened.
                Store.Data.Machines.Add(m); Store.Save(); RefreshAll();
                MessageBox.Show(win, L.F("Masin lisatud.\n\nTöö number: {0}", m.TrNo), "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// The dialog gets the stored Machine itself, not a copy. A confirmed save writes it to
        /// disk and rebuilds the grids.
        /// </summary>
        private void EditMachine(object s, RoutedEventArgs e)
        {
            var m = SelectedIn(); if (m == null) { NeedSelection("Vali masin."); return; }
            var dialog = new MachineEditWindow(m, false) { Owner = win };
            if (dialog.ShowDialog() == true && dialog.Saved) { Store.Save(); RefreshAll(); }
        }
        /// <summary>
        /// The grids are rebuilt whatever the dialog returns, and this method itself does not call
        /// Store.Save.
        /// </summary>
        private void UsedParts(object s, RoutedEventArgs e)
        {
            var m = SelectedIn(); if (m == null) { NeedSelection("Vali masin."); return; }
            new UsedPartsWindow(m) { Owner = win }.ShowDialog(); RefreshAll();
        }
        private void Release(object s, RoutedEventArgs e)
        {
            var m = SelectedIn(); if (m == null) { NeedSelection("Vali masin, mille annad välja."); return; }
            var dialog = new ArchiveWindow(m) { Owner = win };
            // After a saved release, the view switches to index 2, the third tab in the XAML
            // order, which holds GridOut.
            if (dialog.ShowDialog() == true && dialog.Saved) { Store.Save(); RefreshAll(); tabs.SelectedIndex = 2; }
        }
        /// <summary>
        /// Builds the print record from the machine. Vehicle is always false here, and a machine
        /// with no saved intake details gets an empty IntakeDetails that is not attached to the
        /// machine.
        /// </summary>
        private static IntakeRecord IntakeRecordFor(Machine m)
        {
            return new IntakeRecord { Number = m.TrNo, Date = m.DateIn, Client = m.Client, Company = m.Company, Phone = m.Phone,
                Equipment = (m.Manufacturer + " " + m.Model).Trim(), Serial = m.SerialNo, Fault = m.Fault, Vehicle = false, Details = m.Intake ?? new IntakeDetails() };
        }
        private void PrintIntake(object s, RoutedEventArgs e)
        {
            var m = SelectedIn(); if (m == null) { NeedSelection("Vali masin."); return; }
            // The record's own profile comes first; the store-wide IntakeProfile is used only when
            // the details carry none. The editor's results are read back through Profile, Details
            // and ProfileChanged.
            var rec = IntakeRecordFor(m); var editor = new IntakeEditor(rec, rec.Details.Profile ?? Store.Data.IntakeProfile, L.Code) { Owner = win };
            // Any result but true, including a closed dialog, leaves both memory and disk as they
            // were.
            if (editor.ShowDialog() != true) return;
            // Both previous values are kept so the inner catch can put them back.
            var oldProfile = Store.Data.IntakeProfile; var oldIntake = m.Intake;
            // Memory is rolled back when the save fails, so it never holds changes that are not on disk.
            try
            {
                // Only the profile replacement depends on ProfileChanged; m.Intake takes the
                // editor's details on every confirmed edit.
                if (editor.ProfileChanged) Store.Data.IntakeProfile = editor.Profile; m.Intake = editor.Details;
                // The inner rethrow passes the failure to the outer catch, so the user sees the
                // message and no preview opens.
                try { Store.Save(); }
                catch { Store.Data.IntakeProfile = oldProfile; m.Intake = oldIntake; throw; }
                // The record is rebuilt after the save, so the preview shows exactly what was
                // stored, including a newly chosen profile.
                rec = IntakeRecordFor(m);
                // The preview runs inside the same try, so a printing error is reported with the
                // same message as a failed save.
                SuitePrinting.Preview(win, SuitePrinting.Intake(rec, rec.Details.Profile ?? Store.Data.IntakeProfile, L.Code), L.T("Prindi vastuvõtuleht A4") + " · " + m.TrNo, L.Code);
            }
            catch (Exception ex) { MessageBox.Show(win, L.F("Printimine ebaõnnestus.\n{0}", ex.Message)); }
        }
        /// <summary>
        /// After confirmation the machine goes through ToTrash; nothing here changes part stock.
        /// </summary>
        private void DeleteInside(object s, RoutedEventArgs e)
        {
            var m = SelectedIn(); if (m == null) { NeedSelection("Vali kustutatav masin."); return; }
            if (!Confirm(L.F("Kas viia töö {0} prügikasti?\n\nKirje jääb taastatavaks. Lao koguseid praegu ei muudeta.", m.TrNo))) return;
            ToTrash(m);
        }
        /// <summary>
        /// Released machines take the same trash path, and ToTrash records that the machine was
        /// archived.
        /// </summary>
        private void DeleteOutgoing(object s, RoutedEventArgs e)
        {
            var m = SelectedOut(); if (m == null) { NeedSelection("Vali kustutatav väljastatud masin."); return; }
            if (!Confirm(L.F("Kas viia väljastatud töö {0} prügikasti?\n\nKirje jääb taastatavaks.", m.TrNo))) return;
            ToTrash(m);
        }
        /// <summary>
        /// DeletedWasArchived remembers the list the machine was in, so the trash can return it there.
        /// </summary>
        private void ToTrash(Machine m) { m.DeletedWasArchived = m.Archived; m.Deleted = true; m.DeletedAt = DateTime.Now.ToString("dd.MM.yyyy HH:mm"); Store.Save(); RefreshAll(); }
        /// <summary>
        /// Works only on released machines selected in GridOut; the grids are rebuilt when the
        /// dialog returns true.
        /// </summary>
        private void Delivery(object s, RoutedEventArgs e)
        {
            var m = SelectedOut(); if (m == null) { NeedSelection("Vali väljastatud masin."); return; }
            // DeliveryWindow saves by itself.
            if (new DeliveryWindow(m) { Owner = win }.ShowDialog() == true) RefreshAll();
        }
        /// <summary>
        /// Called with the selected part for an edit and with a fresh Part for an add, so a null p
        /// comes only from an empty selection.
        /// </summary>
        private void EditPart(Part p)
        {
            if (p == null) { NeedSelection("Vali varuosa."); return; }
            // Whether the part is new is decided by Contains on the stored list: a part from
            // SelectedPart is already there, and the one from AddPart is not.
            bool isNew = !Store.Data.Parts.Contains(p);
            var dialog = new PartEditWindow(p) { Owner = win };
            // A new part joins the list only after a confirmed save, so cancelling an add leaves
            // nothing behind. For an edit, the changes must already be on the stored Part that the
            // dialog received.
            if (dialog.ShowDialog() == true && dialog.Saved) { if (isNew) Store.Data.Parts.Add(p); Store.Save(); RefreshAll(); }
        }
        private void ChangePartImage(object s, RoutedEventArgs e)
        {
            var p = SelectedPart(); if (p == null) { NeedSelection("Vali varuosa."); return; }
            // Label and pattern pairs separated by pipes, the format OpenFileDialog expects; the
            // whole string passes through L.T.
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = L.T("Pildid|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Kõik failid|*.*") };
            if (dialog.ShowDialog(win) != true) return;
            // EnsureFolders runs first so ImageDir exists before the import. The name that
            // ImportOptimizedImage returns replaces p.ImageFile and is saved, and an exception
            // from any of these steps is shown with its message.
            try { Store.EnsureFolders(); p.ImageFile = Store.ImportOptimizedImage(dialog.FileName, Store.ImageDir, "part"); Store.Save(); RefreshAll(); }
            catch (Exception ex) { MessageBox.Show(win, ex.Message, "Workshop Lite"); }
        }
        private void ChangeStock(object s, RoutedEventArgs e)
        {
            var p = SelectedPart(); if (p == null) { NeedSelection("Vali varuosa."); return; }
            // The prompt starts at "1", and a null return means the user cancelled. The text is
            // parsed with Ui.DecimalValue and passed to Adjust as a change, positive for stock in
            // and negative for stock out, as the prompt says.
            string x = Prompt.Show(L.T("Muudatus (+ sisse / - välja)"), L.F("Lao muutus – {0}", p.Name), "1", win);
            if (x == null) return;
            // StockOperations refuses a change below zero and keeps the old stock if the save fails.
            try { StockOperations.Adjust(p, Ui.DecimalValue(x)); } catch (Exception ex) { MessageBox.Show(win, ex.Message, "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Warning); }
            // RefreshAll runs even after a refused change, so the grid shows the stock as it now
            // stands in Store.Data.
            RefreshAll();
        }
        private void DeletePart(object s, RoutedEventArgs e)
        {
            var p = SelectedPart(); if (p == null) { NeedSelection("Vali varuosa."); return; }
            if (!Confirm(L.F("Kas viia varuosa „{0}” prügikasti?\n\nVaruosa jääb taastatavaks.", p.Name))) return;
            // Parts are soft-deleted: the flag hides them from the grid, and DeletedAt records
            // day, month, year and time to the minute.
            p.Deleted = true; p.DeletedAt = DateTime.Now.ToString("dd.MM.yyyy HH:mm"); Store.Save(); RefreshAll();
        }
        private void EditDebtor(bool create)
        {
            // When creating, d is a new Debtor and never null. When editing, the selected item is
            // the stored Debtor, so the dialog changes it in place.
            var d = create ? new Debtor() : gridDebtors.SelectedItem as Debtor; if (d == null) { NeedSelection("Vali klient nimekirjast."); return; }
            // A new entry joins the list only after the dialog confirms, so cancelling leaves nothing behind.
            if (new DebtorEditWindow(d) { Owner = win }.ShowDialog() == true) { if (create) Store.Data.Debtors.Add(d); Store.Save(); RefreshAll(); }
        }
        /// <summary>
        /// DebtorCheck.Describe gets a one-element array, so the prompt shows this debtor's details
        /// below the question.
        /// </summary>
        private void DeleteDebtor(object s, RoutedEventArgs e)
        {
            var d = gridDebtors.SelectedItem as Debtor; if (d == null) { NeedSelection("Vali klient nimekirjast."); return; }
            // The default button is No, so an accidental Enter keeps the entry.
            if (MessageBox.Show(win, L.T("Kas eemaldada klient nimekirjast? Selle kirje hoiatusi enam ei näidata.") + "\n\n" + DebtorCheck.Describe(new[] { d }), L.T("Kinnita"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;
            // Unlike machines and parts, a debtor is removed from the list outright, with no trash
            // step.
            Store.Data.Debtors.Remove(d); Store.Save(); RefreshAll();
        }

        /// <summary>
        /// Unless the window closes for a language change, a backup on close runs first; the
        /// window stays open when that dialog returns anything but true.
        /// </summary>
        private void Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A language switch, or BackupOnClose turned off, closes the window with no prompt.
            if (LanguageChangeRequested || !Program.Backups.Settings.BackupOnClose) return;
            // Cancelling the close keeps the window open; the next close attempt shows the prompt
            // again.
            if (new CloseBackupWindow(Program.Backups) { Owner = win }.ShowDialog() != true) e.Cancel = true;
        }

        private void LanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that position has no language
            // code.
            if (languageSelector.SelectedIndex < 0) return;
            string code = L.CodeAt(languageSelector.SelectedIndex);
            // Picking the language already in use does nothing, so selecting it again cannot close
            // the window.
            if (code == L.Code) return;
            Store.Data.Language = code;
            // A failed save is ignored and the window still closes; in that case the new language
            // is held only in memory.
            try { Store.Save(); } catch { }
            // The texts were translated once when the XAML was parsed, so Program opens a new
            // window in the new language.
            LanguageChangeRequested = true;
            win.Close();
        }

        /// <summary>
        /// The index follows SettingsWindow's item order; an unknown key counts as the first.
        /// </summary>
        private static readonly string[] Themes = { "ClassicLight", "BlueGrey", "Graphite", "Midnight", "ToolRepairCarbon" };
        /// <summary>
        /// FindIndex gives -1 for a missing name, and Math.Max turns that into 0. Matching ignores
        /// case, so "midnight" gives 3 and an unknown "Sepia" gives 0.
        /// </summary>
        private int ThemeIndex() { return Math.Max(0, Array.FindIndex(Themes, x => string.Equals(x, Store.Data.Theme, StringComparison.OrdinalIgnoreCase))); }
        private void SetTheme(int index)
        {
            // An index outside the array is ignored, so a settings item with no entry here changes
            // nothing.
            if (index < 0 || index >= Themes.Length) return;
            Store.Data.Theme = Themes[index];
            ApplyTheme(Store.Data.Theme);
            // The theme is already on screen; a failed save only means it is not kept.
            try { Store.Save(); } catch { }
        }

        /// <summary>
        /// Replaces theme brushes in win.Resources; elements that read them through DynamicResource
        /// repaint at once, with no reload. A null name counts as ClassicLight, and surrounding
        /// spaces are trimmed. The carbon name is compared with ==, so it must match exactly, case
        /// included, while BlueGrey, Graphite and Midnight match ignoring case; a differently cased
        /// carbon name falls to the last branch.
        /// </summary>
        private void ApplyTheme(string theme)
        {
            string t=(theme??"ClassicLight").Trim();
            // The header, accent, action and selection brushes have one value for the carbon theme
            // and one shared by all other themes; only the background and text brushes below
            // differ per theme.
            win.Resources["HeaderBg"]=CarbonTheme.Brush(t=="ToolRepairCarbon"?"#17181D":"#172D43");
            win.Resources["HeaderAccent"]=CarbonTheme.Brush(t=="ToolRepairCarbon"?"#FF8995":"#83D2BC");
            win.Resources["ActionBg"]=CarbonTheme.Brush(t=="ToolRepairCarbon"?"#BC3343":"#167C68");
            win.Resources["SelectBg"]=CarbonTheme.Brush(t=="ToolRepairCarbon"?"#56313C":"#23595C");
            // Each of the five branches sets the same twelve keys. A key left out of one branch
            // would keep the previous theme's value after a switch.
            if (t=="ToolRepairCarbon")
            {
                // The carbon branch builds its values with CarbonTheme.Brush from hex text, while
                // the others build SolidColorBrush from RGB bytes; all of them land in the same
                // keys.
                win.Resources["AppBg"]=CarbonTheme.Brush("#14161A"); win.Resources["PanelBg"]=CarbonTheme.Brush("#1D2026");
                win.Resources["TextMain"]=CarbonTheme.Brush("#F0F2F5"); win.Resources["TextMuted"]=CarbonTheme.Brush("#AFB6C2");
                win.Resources["GridBg"]=CarbonTheme.Brush("#1D2026"); win.Resources["GridAlt"]=CarbonTheme.Brush("#242830");
                win.Resources["GridHeader"]=CarbonTheme.Brush("#30343D"); win.Resources["GridLine"]=CarbonTheme.Brush("#3B404A");
                win.Resources["SummaryBg"]=CarbonTheme.Brush("#1D2026"); win.Resources["SummaryUnpaidBg"]=CarbonTheme.Brush("#312129");
                win.Resources["SummaryOrderBg"]=CarbonTheme.Brush("#30291F"); win.Resources["PreviewBg"]=CarbonTheme.Brush("#17191E");
            }
            else if (string.Equals(t, "BlueGrey", StringComparison.OrdinalIgnoreCase)) {
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(229,235,242)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(247,249,252));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(31,48,68)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(91,108,126));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(250,252,254)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(239,244,249));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(221,229,238)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(206,216,227));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(239,246,253)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(250,239,240));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(252,245,232)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(234,240,247));
            }
            else if (string.Equals(t, "Graphite", StringComparison.OrdinalIgnoreCase))
            {
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(45,48,53)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(58,62,68));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(238,240,243)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(187,193,201));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(54,58,64)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(64,69,76));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(72,77,85)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(87,93,102));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(62,69,78)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(77,61,64));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(78,71,58)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(49,53,59));
            }
            else if (string.Equals(t, "Midnight", StringComparison.OrdinalIgnoreCase))
            {
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(17,25,39)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(26,36,53));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(232,239,248)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(159,176,199));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(22,32,49)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(29,42,62));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(35,50,73)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(52,70,95));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(27,46,70)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(61,42,52));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(64,54,38)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(21,31,47));
            }
            else
            {
                // Any unknown or empty theme name is stored back as "ClassicLight", so a bad saved
                // value corrects itself at the next save.
                Store.Data.Theme = "ClassicLight";
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(243,246,250)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(255,255,255));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(31,41,55)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(102,112,133));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(255,255,255)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(249,251,253));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(234,240,246)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(231,235,240));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(248,250,253)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(255,248,248));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(255,249,240)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(246,248,251));
            }
            // CarbonTheme.Apply gets only a carbon flag, decided by the same exact, case-sensitive
            // comparison as the brushes above.
            CarbonTheme.Apply(win,t=="ToolRepairCarbon");
            // Tab navigation styling switches to its dark variant for the three dark themes.
            NavigationChrome.Apply(tabs, t=="ToolRepairCarbon" || t=="Graphite" || t=="Midnight", (Button)win.FindName("OutMachine"));
            ((Image)win.FindName("HeaderIllustration")).Source = MachineArt.Header();
        }
        /// <summary>
        /// Store.Backup returns the path it wrote, which is shown on success. Any exception is
        /// reported with its message and the app carries on.
        /// </summary>
        private void Backup() { try { string p = Store.Backup(); MessageBox.Show(win, L.F("Varukoopia tehtud:\n{0}", p), "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Information); } catch (Exception ex) { MessageBox.Show(win, L.F("Varukoopia tegemine ebaõnnestus.\n{0}", ex.Message), "Workshop Lite"); } }
        private void Restore()
        {
            // The using block disposes the folder dialog, and its result is checked against the
            // Windows Forms DialogResult, not a WPF bool.
            using (System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fd.Description = L.T("Vali Workshop Lite varukoopia kaust");
                if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                // There are two exits before anything changes: a cancelled folder choice, and any
                // answer but Yes to the overwrite warning.
                if (MessageBox.Show(win, L.T("Taastamine asendab praegused andmed.\nKas jätkata?"), "Workshop Lite", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
                try
                {
                    // The restored data carries its own language; the current one is kept so the
                    // texts on screen and the stored language still match.
                    string language = Store.Data.Language;
                    Store.Restore(fd.SelectedPath);
                    Store.Data.Language = language;
                    // Saved at once so the kept language is on disk together with the restored
                    // data.
                    Store.Save();
                    // RepairLibrary refreshes only itself, so it is made anew over the restored guides.
                    guidesTab.Content = new RepairLibrary();
                    // The grids are rebuilt from the restored Store.Data.
                    RefreshAll();
                    MessageBox.Show(win, L.T("Varukoopia taastatud.\n\nEnne taastamist tehti praegusest seisust automaatselt turvakoopia."), "Workshop Lite");
                }
                catch (Exception ex) { MessageBox.Show(win, L.F("Taastamine ebaõnnestus.\n{0}", ex.Message), "Workshop Lite"); }
            }
        }
        private void About() { new AboutWindow { Owner = win }.ShowDialog(); }
        /// <summary>
        /// The grids are rebuilt only when the trash dialog reports Changed.
        /// </summary>
        private void ShowTrash() { var dlg = new TrashWindow { Owner = win }; dlg.ShowDialog(); if (dlg.Changed) RefreshAll(); }
        /// <summary>
        /// Gathers environment and data-folder facts into one message box. Each file-system lookup
        /// has its own empty catch, so a missing or unreadable folder only leaves that line at its
        /// default.
        /// </summary>
        private void Diagnostics()
        {
            string autoInfo = L.T("puudub");
            // Folders named Auto_* are sorted by full path in descending order and the first is
            // taken, so the one whose path sorts last is reported, as a folder name only. If there
            // is no match or any error, autoInfo keeps its L.T("puudub") default.
            try { var folder = Directory.GetDirectories(Store.AutoBackupDir, "Auto_*").OrderByDescending(x => x).FirstOrDefault(); if (!string.IsNullOrWhiteSpace(folder)) autoInfo = Path.GetFileName(folder); } catch { }
            // Counts the crash_*.txt files in LogDir; a folder that cannot be read counts as 0.
            int crashes = 0; try { crashes = Directory.GetFiles(Store.LogDir, "crash_*.txt").Length; } catch { }
            // The data file line only checks that Store.DataFile exists; it does not open or read
            // it.
            string message = "Workshop Lite " + SuiteSupport.VersionLabel + "\n\nWindows: " + Environment.OSVersion +
                "\n64-bit Windows: " + L.T(Environment.Is64BitOperatingSystem ? "Jah" : "Ei") +
                "\n.NET CLR: " + Environment.Version +
                "\n\n" + L.T("Andmekataloog") + ":\n" + Store.Root +
                "\n\n" + L.T("Andmefail") + ": " + (File.Exists(Store.DataFile) ? "OK" : L.T("PUUDUB")) +
                "\n" + L.T("Viimane auto-backup") + ": " + autoInfo +
                "\n" + L.T("Crash-logisid") + ": " + crashes +
                "\n\n" + L.T("Crash-logid") + ":\n" + Store.LogDir;
            MessageBox.Show(win, message, L.T("Workshop Lite – Diagnostika"), MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
