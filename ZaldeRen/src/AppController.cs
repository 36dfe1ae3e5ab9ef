/*
 * Builds the main window of a workshop manager from inline XAML and connects its buttons, grids
 * and filters to handlers that read and change Store.Data, the shared in-memory data that
 * Store.Save writes out. Machines move through three states kept on each record: inside (not
 * archived), issued (archived) and soft-deleted. Each grid shows a filtered projection of the
 * records as row objects, and the row's Id is used to find the stored record again. Most handlers
 * follow one order: find the selected record, open a dialog or ask for confirmation, change the
 * record, call Store.Save, then call the refresh methods so the grids and counters match. Theme
 * and language choices are stored in Store.Data as well; a language change closes the window and
 * sets a public flag instead of rebuilding the window in place.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace ZaldeRen
{
    /// <summary>
    /// Owns the window and every named control it uses, and is shown through ShowDialog.
    /// Construction order matters: controls are looked up, events are subscribed, and then the
    /// selectors are set, so some handlers already run during construction.
    /// </summary>
    public class AppController
    {
        /// <summary>
        /// The window parsed from XAML; each control field below points into its tree and is found
        /// by x:Name.
        /// </summary>
        private readonly Window win;
        /// <summary>
        /// Grids for machines inside, warehouse parts, issued machines and general search results;
        /// their Refresh methods replace each ItemsSource as a whole rather than updating rows.
        /// </summary>
        private readonly DataGrid gridIn, gridParts, gridOut, gridSearch;
        /// <summary>
        /// Tab indices follow the XAML order: 0 inside, 1 warehouse, 2 issued, 3 search, 4 debtors,
        /// 5 clients. FocusSearch, ArchiveSelected and ReturnToInside switch tabs by these numbers,
        /// so reordering the tabs changes their behaviour.
        /// </summary>
        private readonly TabControl tabs;
        /// <summary>
        /// Header counters and the footer status line, all written by RefreshSummary.
        /// </summary>
        private readonly TextBlock countInside, countUnpaid, unpaidAmount, countOrder, footer;
        /// <summary>
        /// Collapsed in the footer; RefreshSummary still updates its label with the trash count,
        /// and the same dialog is reached through the settings window.
        /// </summary>
        private readonly Button trashButton;
        /// <summary>
        /// Preview pane for the part selected in gridParts, filled and cleared by
        /// RefreshPartPreview.
        /// </summary>
        private readonly Image partPreview;
        private readonly TextBlock partInfo;
        /// <summary>
        /// Query box for the general search tab; it is read only when Search runs, from the button
        /// or on Enter.
        /// </summary>
        private readonly TextBox searchBox;
        /// <summary>
        /// Warehouse filter text; each change reruns RefreshParts.
        /// </summary>
        private readonly TextBox warehouseSearch;
        /// <summary>
        /// Holds ComboBoxItems whose Tag is the category name and "*" for all; RefreshParts and
        /// RefreshCategoryFilter read the Tag, not the translated Content.
        /// </summary>
        private readonly ComboBox categoryFilter;
        /// <summary>
        /// Collapsed, but its SelectedIndex 0–4 is the chosen theme: the settings window sets it
        /// through a callback and ThemeChanged maps it to a stored name.
        /// </summary>
        private readonly ComboBox themeSelector;
        /// <summary>
        /// Its index is turned into a language code by L.CodeAt.
        /// </summary>
        private readonly ComboBox languageSelector;
        /// <summary>
        /// lowOnly limits parts to Stock &lt;= MinStock; unpaidOnly limits issued machines to
        /// unpaid ones.
        /// </summary>
        private readonly CheckBox lowOnly, unpaidOnly;
        /// <summary>
        /// Set by LanguageChanged just before the window closes, so it is already true when
        /// ShowDialog returns.
        /// </summary>
        public bool LanguageChangeRequested;
        /// <summary>
        /// Debtor list and its filter box, used by RefreshDebtors and the debtor handlers.
        /// </summary>
        private DataGrid gridDebtors; private TextBox debtorSearch;

        /// <summary>
        /// Parses the window, locates controls, subscribes handlers, then sets the language and
        /// theme selectors and fills all grids.
        /// </summary>
        public AppController()
        {
            // The x:Name values here are the keys that FindName and Hook use below, and the
            // DynamicResource brush keys are the ones ApplyTheme replaces at runtime. A missing
            // name makes FindName return null, and the first member access on it throws; a brush
            // key renamed on one side only leaves that colour unchanged when the theme changes.
            // StaticResource button styles are resolved once, at parse time.
            var xaml = @"
<Window xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
        xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
        Title='TelriVel - Töökoja haldus' Width='1520' Height='880'
        MinWidth='1180' MinHeight='700' WindowStartupLocation='CenterScreen'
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
  <Grid.RowDefinitions><RowDefinition Height='226'/><RowDefinition Height='*'/><RowDefinition Height='54'/></Grid.RowDefinitions>

  <Grid Grid.Row='0'>
   <Grid.RowDefinitions><RowDefinition Height='122'/><RowDefinition Height='104'/></Grid.RowDefinitions>
   <Border x:Name='WindowDragHeader' Background='{DynamicResource HeaderBg}' Grid.Row='0'>
    <Grid Margin='28,10'><Grid.ColumnDefinitions><ColumnDefinition Width='*'/><ColumnDefinition Width='340'/><ColumnDefinition Width='100'/></Grid.ColumnDefinitions>
     <StackPanel VerticalAlignment='Center'><TextBlock Text='TelriVel' FontSize='13' Foreground='{DynamicResource HeaderAccent}'/><TextBlock Text='TelriVel' FontSize='32' Foreground='White' Margin='0,3,0,3'/><TextBlock Text='Remont ja hooldus ühes kohas' FontSize='14' Foreground='#C0CEDC'/></StackPanel>
     <Image x:Name='HeaderIllustration' Grid.Column='1' Stretch='Uniform' Opacity='.9' IsHitTestVisible='False'/>
     <ComboBox Grid.Column='2' x:Name='LanguageSelector' Width='86' Padding='6' VerticalAlignment='Center'><ComboBoxItem Content='EST'/><ComboBoxItem Content='ENG'/><ComboBoxItem Content='РУС'/></ComboBox>
    </Grid>
   </Border>
   <UniformGrid Grid.Row='1' Columns='3' Margin='18,14,18,0'>
    <Border CornerRadius='10' Background='{DynamicResource PanelBg}' BorderBrush='#DDE5EE' BorderThickness='1' Margin='0,0,10,0' Padding='18,10'><StackPanel><TextBlock Text='SEES' Foreground='{DynamicResource TextMuted}' FontSize='13'/><TextBlock x:Name='CountInside' Text='0' FontSize='28' Foreground='{DynamicResource TextMain}'/></StackPanel></Border>
    <Border CornerRadius='10' Background='{DynamicResource PanelBg}' BorderBrush='#DDE5EE' BorderThickness='1' Margin='0,0,10,0' Padding='18,10'><StackPanel><TextBlock Text='MAKSMATA' Foreground='{DynamicResource TextMuted}' FontSize='13'/><StackPanel Orientation='Horizontal'><TextBlock x:Name='CountUnpaid' Text='0' FontSize='28' Foreground='#B45343'/><TextBlock x:Name='UnpaidAmount' Text='0,00 €' Foreground='#B45343' FontSize='16' VerticalAlignment='Center' Margin='16,0,0,0'/></StackPanel></StackPanel></Border>
    <Border CornerRadius='10' Background='{DynamicResource PanelBg}' BorderBrush='#DDE5EE' BorderThickness='1' Padding='18,10'><StackPanel><TextBlock Text='TELLIDA' Foreground='{DynamicResource TextMuted}' FontSize='13'/><TextBlock x:Name='CountOrder' Text='0' FontSize='28' Foreground='#A76A24'/></StackPanel></Border>
   </UniformGrid>
  </Grid>
  <TabControl Grid.Row='1' x:Name='MainTabs' Margin='18,14,18,10' Background='{DynamicResource PanelBg}'>
   <TabItem Header='▣  Masinad sees'>
    <Grid Margin='12'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <WrapPanel Grid.Row='0' Margin='0,0,0,10'>
      <Button x:Name='AddMachine' Content='+  Lisa masin' Style='{StaticResource PrimaryButton}'/>
      <Button x:Name='EditMachine' Content='✎  Muuda'/>
      <Button x:Name='UsedParts' Content='◇  Kasutatud varuosad'/>
      <Button x:Name='MachinePhotosIn' Content='▧  Pildid'/>
      <Button x:Name='OutMachine' Content='➜  Väljasta kliendile'/>
      <Button x:Name='HistoryIn' Content='◷  Hooldusajalugu'/>
      <Button x:Name='ClientHistoryIn' Content='👤  Kliendi ajalugu'/>
      <Button x:Name='PrintLabel' Content='▤  Prindi kleeps'/>
      <Button x:Name='PrintIntake' Content='▧  Prindi vastuvõtuleht A4'/>
      <Button x:Name='DeleteMachine' Content='Kustuta' Style='{StaticResource DangerButton}'/>
     </WrapPanel>
     <DataGrid Grid.Row='1' x:Name='GridIn' RowHeight='64'>
      <DataGrid.Columns>
       <DataGridTemplateColumn Header='Pilt' Width='78' CanUserSort='False'><DataGridTemplateColumn.CellTemplate><DataTemplate><Image Source='{Binding Thumbnail}' ToolTip='{Binding PictureTitle}' Width='68' Height='54' Stretch='Uniform'/></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn><DataGridTextColumn Header='TR nr' Binding='{Binding TrNo}' Width='135'/>
       <DataGridTextColumn Header='Sisse' Binding='{Binding DateIn}' Width='95'/>
       <DataGridTextColumn Header='Klient' Binding='{Binding Client}' Width='160'/>
       <DataGridTextColumn Header='Telefon' Binding='{Binding Phone}' Width='125'/>
       <DataGridTextColumn Header='Masin' Binding='{Binding Machine}' Width='210'/>
       <DataGridTextColumn Header='Registrinumber' Binding='{Binding Registration}' Width='110'/><DataGridTextColumn Header='VIN' Binding='{Binding SerialNo}' Width='140'/>
       <DataGridTemplateColumn Header='Staatus' Width='180'><DataGridTemplateColumn.CellTemplate><DataTemplate><Border Background='{Binding StatusBackground}' CornerRadius='5' Padding='7,4' Margin='3'><TextBlock Text='{Binding Status}' Foreground='{Binding StatusForeground}' HorizontalAlignment='Center'/></Border></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn>
       <DataGridTextColumn Header='Vea kirjeldus' Binding='{Binding Fault}' Width='250'/>
       <DataGridTextColumn Header='Tehtud töö' Binding='{Binding DoneWork}' Width='250'/>
       <DataGridTextColumn Header='Eeldatav hind' Binding='{Binding Price}' Width='155'/>
      </DataGrid.Columns>
     </DataGrid>
    </Grid>
   </TabItem>

   <TabItem Header='◇  Ladu'>
    <Grid Margin='12'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <Grid.ColumnDefinitions><ColumnDefinition Width='*'/><ColumnDefinition Width='310'/></Grid.ColumnDefinitions>
     <StackPanel Grid.Row='0' Grid.ColumnSpan='2' Margin='0,0,0,10'>
      <WrapPanel Margin='0,0,0,8'>
       <Button x:Name='AddPart' Content='+  Lisa varuosa' Style='{StaticResource PrimaryButton}'/>
       <Button x:Name='EditPart' Content='✎  Muuda'/>
       <Button x:Name='PartImage' Content='▧  Lisa / muuda pilt'/>
       <Button x:Name='StockChange' Content='+ / −  Lao muutus'/>
       <Button x:Name='OrderList' Content='☷  Ostunimekiri'/>
       <Button x:Name='ManageCategories' Content='⚙  Kategooriad'/>
       <Button x:Name='DeletePart' Content='Kustuta' Style='{StaticResource DangerButton}'/>
      </WrapPanel>
      <TextBlock x:Name='WarehouseValue' FontWeight='SemiBold' Foreground='{DynamicResource TextMain}' TextWrapping='Wrap' Margin='0,0,0,9'/>
      <Grid>
       <Grid.ColumnDefinitions><ColumnDefinition Width='Auto'/><ColumnDefinition Width='*'/><ColumnDefinition Width='Auto'/><ColumnDefinition Width='220'/><ColumnDefinition Width='Auto'/></Grid.ColumnDefinitions>
       <TextBlock Grid.Column='0' Text='Otsi laost:' VerticalAlignment='Center' FontWeight='SemiBold' Margin='0,0,8,0'/>
       <TextBox Grid.Column='1' x:Name='WarehouseSearch' Padding='9,7' Margin='0,0,12,0'/>
       <TextBlock Grid.Column='2' Text='Kategooria:' VerticalAlignment='Center' FontWeight='SemiBold' Margin='0,0,8,0'/>
       <ComboBox Grid.Column='3' x:Name='CategoryFilter' Padding='6' Margin='0,0,12,0'/>
       <CheckBox Grid.Column='4' x:Name='LowOnly' Content='Näita ainult tellitavaid' VerticalAlignment='Center' FontWeight='SemiBold'/>
      </Grid>
     </StackPanel>
     <DataGrid Grid.Row='1' Grid.Column='0' x:Name='GridParts' Margin='0,0,12,0' RowHeight='68'>
      <DataGrid.Columns>
       <DataGridTemplateColumn Header='Pilt' Width='78' MinWidth='78'><DataGridTemplateColumn.CellTemplate><DataTemplate><Border Width='56' Height='56' Background='#F3F5F8' CornerRadius='6' BorderBrush='#D9E0E8' BorderThickness='1' Margin='3'><Image Source='{Binding ImageSource}' Stretch='Uniform' Margin='3'/></Border></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn>
       <DataGridTextColumn Header='Varuosa' Binding='{Binding Name}' Width='180' MinWidth='180'/>
       <DataGridTextColumn Header='Kategooria' Binding='{Binding Category}' Width='120' MinWidth='120'/>
       <DataGridTextColumn Header='Tootja' Binding='{Binding Manufacturer}' Width='140' MinWidth='140'/>
       <DataGridTextColumn Header='Asukoht' Binding='{Binding Location}' Width='115' MinWidth='115'/>
       <DataGridTextColumn Header='Tarnija' Binding='{Binding Supplier}' Width='130' MinWidth='130'/>
       <DataGridTextColumn Header='Kood' Binding='{Binding PartNo}' Width='135' MinWidth='135'/>
       <DataGridTextColumn Header='Sobivus' Binding='{Binding Fits}' Width='*' MinWidth='150'/>
       <DataGridTextColumn Header='Jääk' Binding='{Binding Stock}' Width='70' MinWidth='70'/>
       <DataGridTextColumn Header='Sisseost' Binding='{Binding PurchasePrice}' Width='115' MinWidth='115'/>
       <DataGridTextColumn Header='Müük' Binding='{Binding SellPrice}' Width='105' MinWidth='105'/>
       <DataGridTextColumn Header='Min' Binding='{Binding MinStock}' Width='65' MinWidth='65'/>
       <DataGridTemplateColumn Header='Seis' Width='115' MinWidth='115'><DataGridTemplateColumn.CellTemplate><DataTemplate><TextBlock Text='{Binding OrderState}' Foreground='{Binding OrderForeground}' FontWeight='SemiBold' VerticalAlignment='Center'/></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn>
      </DataGrid.Columns>
     </DataGrid>
     <Border Grid.Row='1' Grid.Column='1' Background='White' BorderBrush='#DDE3EA' BorderThickness='1' CornerRadius='10' Padding='14'>
      <Grid><Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='280'/><RowDefinition Height='*'/></Grid.RowDefinitions>
       <TextBlock Text='Varuosa eelvaade' FontSize='18' FontWeight='SemiBold' Foreground='#172554' Margin='0,0,0,10'/>
       <Border Grid.Row='1' Background='{DynamicResource PreviewBg}' CornerRadius='8' Padding='8'><Image x:Name='PartPreview' Stretch='Uniform'/></Border>
       <TextBlock Grid.Row='2' x:Name='PartInfo' Text='Vali nimekirjast varuosa.' TextWrapping='Wrap' Margin='2,14,2,0' Foreground='#374151'/>
      </Grid>
     </Border>
    </Grid>
   </TabItem>

   <TabItem Header='◷  Väljastatud sõidukid'>
    <Grid Margin='12'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <WrapPanel Grid.Row='0' Margin='0,0,0,10'>
      <Button x:Name='Payment' Content='€  Muuda makset'/>
      <Button x:Name='HistoryOut' Content='◷  Hooldusajalugu'/>
      <Button x:Name='ClientHistoryOut' Content='👤  Kliendi ajalugu'/>
      <Button x:Name='MachinePhotosOut' Content='▧  Pildid'/>
      <Button x:Name='PrintLabelOut' Content='▤  Prindi kleeps'/>
      <Button x:Name='ReturnMachine' Content='↶  Tagasi masinad sees'/>
      <Button x:Name='DeleteOut' Content='Kustuta' Style='{StaticResource DangerButton}'/>
      <CheckBox x:Name='UnpaidOnly' Content='Näita ainult maksmata' VerticalAlignment='Center' Margin='12,0,0,0' FontWeight='SemiBold'/>
     </WrapPanel>
     <DataGrid Grid.Row='1' x:Name='GridOut' RowHeight='64'>
      <DataGrid.Columns>
       <DataGridTemplateColumn Header='Pilt' Width='78' CanUserSort='False'><DataGridTemplateColumn.CellTemplate><DataTemplate><Image Source='{Binding Thumbnail}' ToolTip='{Binding PictureTitle}' Width='68' Height='54' Stretch='Uniform'/></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn><DataGridTextColumn Header='TR nr' Binding='{Binding TrNo}' Width='135'/>
       <DataGridTextColumn Header='Välja' Binding='{Binding DateOut}' Width='95'/>
       <DataGridTextColumn Header='Klient' Binding='{Binding Client}' Width='165'/>
       <DataGridTextColumn Header='Masin' Binding='{Binding Machine}' Width='220'/>
       <DataGridTextColumn Header='Registrinumber' Binding='{Binding Registration}' Width='110'/><DataGridTextColumn Header='VIN' Binding='{Binding SerialNo}' Width='140'/>
       <DataGridTextColumn Header='Lõpphind' Binding='{Binding Price}' Width='130'/>
       <DataGridTemplateColumn Header='Makstud' Width='110'><DataGridTemplateColumn.CellTemplate><DataTemplate><TextBlock Text='{Binding Paid}' Foreground='{Binding PaidForeground}' FontWeight='Bold' VerticalAlignment='Center'/></DataTemplate></DataGridTemplateColumn.CellTemplate></DataGridTemplateColumn>
       <DataGridTextColumn Header='Makseviis' Binding='{Binding PaymentMethod}' Width='150'/>
       <DataGridTextColumn Header='Vea kirjeldus' Binding='{Binding Fault}' Width='230'/>
       <DataGridTextColumn Header='Tehtud töö' Binding='{Binding DoneWork}' Width='*'/>
      </DataGrid.Columns>
     </DataGrid>
    </Grid>
   </TabItem>

   <TabItem Header='⌕  Üldotsing'>
    <Grid Margin='12'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <Grid Grid.Row='0' Margin='0,0,0,10'><Grid.ColumnDefinitions><ColumnDefinition Width='Auto'/><ColumnDefinition Width='*'/><ColumnDefinition Width='Auto'/></Grid.ColumnDefinitions>
      <TextBlock Grid.Column='0' Text='Otsi:' VerticalAlignment='Center' FontWeight='SemiBold' Margin='0,0,10,0'/>
      <TextBox Grid.Column='1' x:Name='SearchBox' Padding='10,8' FontSize='15'/>
      <Button Grid.Column='2' x:Name='SearchButton' Content='⌕  Otsi' Style='{StaticResource PrimaryButton}' Margin='8,0,0,0'/>
     </Grid>
     <DataGrid Grid.Row='1' x:Name='GridSearch'>
      <DataGrid.Columns>
       <DataGridTextColumn Header='Tüüp' Binding='{Binding Type}' Width='100'/>
       <DataGridTextColumn Header='TR / kood' Binding='{Binding Code}' Width='145'/>
       <DataGridTextColumn Header='Klient / nimetus' Binding='{Binding Name}' Width='190'/>
       <DataGridTextColumn Header='Masin / sobivus' Binding='{Binding Item}' Width='230'/>
       <DataGridTextColumn Header='Info' Binding='{Binding Info}' Width='*'/>
       <DataGridTextColumn Header='Staatus' Binding='{Binding State}' Width='130'/>
      </DataGrid.Columns>
     </DataGrid>
    </Grid>
   </TabItem>
   <TabItem Header='⚠  Võlglased'>
    <Grid Margin='14'>
     <Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='Auto'/><RowDefinition Height='*'/></Grid.RowDefinitions>
     <TextBlock Text='Võlglased ja probleemsed kliendid. Kontroll toimub telefoni või firma nime järgi, ka tasutud võla korral.' TextWrapping='Wrap' Margin='0,0,0,12' Foreground='{DynamicResource TextMuted}'/>
     <WrapPanel Grid.Row='1' Margin='0,0,0,12'>
      <Button x:Name='AddDebtor' Content='+  Lisa klient' Style='{StaticResource PrimaryButton}'/>
      <Button x:Name='EditDebtor' Content='✎  Muuda'/>
      <Button x:Name='DeleteDebtor' Content='Eemalda nimekirjast'/>
      <TextBlock Text='Otsi:' VerticalAlignment='Center' Margin='12,0,8,0'/>
      <TextBox x:Name='DebtorSearch' Width='270' Padding='7'/>
     </WrapPanel>
     <DataGrid x:Name='GridDebtors' Grid.Row='2' AutoGenerateColumns='False' IsReadOnly='True' SelectionMode='Single'>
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
   <TabItem x:Name='ClientsTab' Header='Kliendid'/>
  </TabControl>

  <Border Grid.Row='2' Background='{DynamicResource PanelBg}' BorderBrush='#E0E5EB' BorderThickness='0,1,0,0'>
   <Grid Margin='18,0'><Grid.ColumnDefinitions><ColumnDefinition Width='*'/><ColumnDefinition Width='Auto'/></Grid.ColumnDefinitions>
    <StackPanel Grid.Column='0' Orientation='Horizontal' VerticalAlignment='Center'>
     <TextBlock Text='●  TelriVel' Foreground='#167C68' FontWeight='SemiBold'/>
     <TextBlock x:Name='Footer' Text='Andmed: lokaalsed' Foreground='#667085' FontSize='11' TextTrimming='CharacterEllipsis' Margin='16,0,0,0'/>
    </StackPanel>
    <StackPanel Grid.Column='1' Orientation='Horizontal' VerticalAlignment='Center'>
     <TextBlock Text='© 2026 JaldaNor OÜ' Foreground='#98A2B3' VerticalAlignment='Center' Margin='0,0,14,0'/>

     <ComboBox x:Name='ThemeSelector' Visibility='Collapsed' Width='132' Padding='4' Margin='0,0,10,0'>
      <ComboBoxItem Content='Classic Light'/>
      <ComboBoxItem Content='Blue Grey'/>
      <ComboBoxItem Content='Graphite'/>
      <ComboBoxItem Content='Midnight'/><ComboBoxItem Content='JaldaNor Carbon'/>
     </ComboBox>
     <Button x:Name='Trash' Visibility='Collapsed' Content='♲  Prügikast' Padding='10,5' Margin='0,0,8,0'/>
     <Button x:Name='Diagnostics' Visibility='Collapsed' Content='Diagnostika' Padding='10,5' Margin='0,0,8,0'/>
     <Button x:Name='About' Visibility='Collapsed' Content='Teave' Padding='10,5' Margin='0,0,8,0'/>
     <Button x:Name='Restore' Visibility='Collapsed' Content='↶  Taasta' Padding='10,5' Margin='0,0,8,0'/>
     <Button x:Name='Backup' Visibility='Collapsed' Content='☁  Varukoopia' Padding='10,5' Margin='0,0,8,0'/>
     <Button x:Name='SettingsButton' Content='Seaded' Padding='18,7'/><TextBlock x:Name='VersionLabel' Text='' Foreground='#98A2B3' VerticalAlignment='Center'/>
    </StackPanel>
   </Grid>
  </Border>
 </Grid>
</Window>";
            // The markup passes through L.Xaml before parsing, so the parsed tree holds whatever
            // L.Xaml returns rather than the literal text above.
            xaml = L.Xaml(xaml);
            // Both arguments are lambdas, so the current theme and language code are read whenever
            // CarbonTheme calls them, not at this point.
            CarbonTheme.Install(() => Store.Data.Theme == "JaldaNorCarbon", () => L.Code);
            // Parsing yields a live Window object; nothing is shown until ShowDialog.
            win = (Window)XamlReader.Parse(xaml);
            // The named header Border is passed as the area that drags the window.
            WindowLayout.EnableHeaderDrag(win, (FrameworkElement)win.FindName("WindowDragHeader"));
            win.Icon = SuiteLegal.AppIcon();
            ((Image)win.FindName("HeaderIllustration")).Source = MachineArt.Header();
            // Kept in a field because FocusSearch, ArchiveSelected, ReturnToInside and ApplyTheme
            // all change or read the selected tab.
            tabs = (TabControl)win.FindName("MainTabs");
            // A preview event on the window sees Ctrl+F before the focused grid or text box does,
            // so the shortcut works from anywhere in the window.
            win.PreviewKeyDown += SearchKey;
            gridIn = (DataGrid)win.FindName("GridIn");
            gridParts = (DataGrid)win.FindName("GridParts");
            gridOut = (DataGrid)win.FindName("GridOut");
            // Each text column in the inside and issued grids gets a new TextBlock style:
            // vertically centred, 6-pixel side margins and ellipsis trimming, so long text fits
            // the 64-pixel rows. The warehouse, search and debtor grids keep the default element
            // style.
            foreach (var g in new[] { gridIn, gridOut }) foreach (var c in g.Columns.OfType<DataGridTextColumn>()) { var ts = new Style(typeof(TextBlock)); ts.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center)); ts.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(6, 0, 6, 0))); ts.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis)); c.ElementStyle = ts; }
            gridSearch = (DataGrid)win.FindName("GridSearch");
            countInside = (TextBlock)win.FindName("CountInside");
            countUnpaid = (TextBlock)win.FindName("CountUnpaid");
            unpaidAmount = (TextBlock)win.FindName("UnpaidAmount");
            countOrder = (TextBlock)win.FindName("CountOrder");
            footer = (TextBlock)win.FindName("Footer");
            trashButton = (Button)win.FindName("Trash");
            partPreview = (Image)win.FindName("PartPreview");
            partInfo = (TextBlock)win.FindName("PartInfo");
            searchBox = (TextBox)win.FindName("SearchBox");
            warehouseSearch = (TextBox)win.FindName("WarehouseSearch");
            categoryFilter = (ComboBox)win.FindName("CategoryFilter");
            themeSelector = (ComboBox)win.FindName("ThemeSelector");
            languageSelector = (ComboBox)win.FindName("LanguageSelector");
            lowOnly = (CheckBox)win.FindName("LowOnly");
            unpaidOnly = (CheckBox)win.FindName("UnpaidOnly");
            gridDebtors = (DataGrid)win.FindName("GridDebtors");
            debtorSearch = (TextBox)win.FindName("DebtorSearch");
            // The clients tab content is built once here and built again each time that tab is
            // selected, so it reflects data changed in the other tabs.
            var clientsTab = (TabItem)win.FindName("ClientsTab"); clientsTab.Content = Records.ClientPanel(win);
            // SelectionChanged is a routed event that bubbles up from the DataGrids and ComboBoxes
            // inside the tabs; the OriginalSource check keeps those inner selections from
            // rebuilding the clients panel.
            tabs.SelectionChanged += (sender, args) => {
                if (args.OriginalSource == tabs && tabs.SelectedItem == clientsTab) clientsTab.Content = Records.ClientPanel(win);
            };

            // Add and edit share one method, with a flag that chooses between creating a new entry
            // and editing the selected one.
            Hook("AddDebtor", (s,e) => EditDebtor(true)); Hook("EditDebtor", (s,e) => EditDebtor(false)); Hook("DeleteDebtor", DeleteDebtor);
            // The debtor list is filtered again on each keystroke.
            debtorSearch.TextChanged += (s,e) => RefreshDebtors();
            // A double-click with no row selected does nothing here, whereas the machine grid
            // shows a selection prompt.
            gridDebtors.MouseDoubleClick += (s,e) => { if (gridDebtors.SelectedItem != null) EditDebtor(false); };
            Hook("AddMachine", AddMachine);
            Hook("EditMachine", EditMachine);
            Hook("UsedParts", UsedParts);
            // Photo, history and label handlers take the machine from their own grid, so one
            // method serves both the inside and issued tabs.
            Hook("MachinePhotosIn", (s,e) => ShowMachinePhotos(SelectedIn()));
            Hook("OutMachine", ArchiveSelected);
            // The second argument chooses client-wide history instead of the history of the
            // selected vehicle.
            Hook("HistoryIn", (s,e) => ShowHistory(SelectedIn(), false)); Hook("ClientHistoryIn", (s,e) => ShowHistory(SelectedIn(), true));
            Hook("PrintLabel", PrintLabel);
            Hook("PrintIntake", PrintIntake);
            Hook("DeleteMachine", DeleteInside);
            Hook("AddPart", AddPart);
            Hook("EditPart", EditPart);
            Hook("PartImage", ChangePartImage);
            Hook("StockChange", ChangeStock);
            Hook("OrderList", ShowOrderList);
            Hook("ManageCategories", ManageCategories);
            Hook("DeletePart", DeletePart);
            Hook("Payment", EditPayment);
            Hook("HistoryOut", (s,e) => ShowHistory(SelectedOut(), false)); Hook("ClientHistoryOut", (s,e) => ShowHistory(SelectedOut(), true));
            Hook("MachinePhotosOut", (s,e) => ShowMachinePhotos(SelectedOut()));
            Hook("PrintLabelOut", (s,e) => PrintMachineLabel(SelectedOut()));
            Hook("ReturnMachine", ReturnToInside);
            Hook("DeleteOut", DeleteOutgoing);
            // The settings window gets the current theme index and callbacks into this class,
            // which keeps the collapsed footer actions reachable. Its index callback sets
            // themeSelector.SelectedIndex, which raises ThemeChanged, which stores, applies and
            // saves the theme.
            Hook("SettingsButton", (s, e) => new SettingsWindow(themeSelector.SelectedIndex, index => themeSelector.SelectedIndex = index, () => Backup(null, null), () => Restore(null, null), () => About(null, null), () => ShowTrash(null, null), () => Diagnostics(null, null)) { Owner = win }.ShowDialog());
            Hook("SearchButton", Search);
            // These buttons are hooked even though the markup collapses them.
            Hook("Trash", ShowTrash);
            Hook("Diagnostics", Diagnostics);
            Hook("About", About);
            Hook("Backup", Backup);
            Hook("Restore", Restore);
            // Click fires only on user toggles, so setting IsChecked from code would not rerun the
            // filter.
            lowOnly.Click += (s,e) => RefreshParts();
            unpaidOnly.Click += (s,e) => RefreshOut();
            warehouseSearch.TextChanged += (s,e) => RefreshParts();
            // Subscribed before RefreshCategoryFilter runs below, so filling the category list
            // already triggers a RefreshParts pass.
            categoryFilter.SelectionChanged += (s,e) => RefreshParts();
            themeSelector.SelectionChanged += ThemeChanged;
            // Each change of part selection redraws the preview pane.
            gridParts.SelectionChanged += (s, e) => RefreshPartPreview();
            // With nothing selected, the double-click reaches EditMachine, which shows the
            // selection message.
            gridIn.MouseDoubleClick += (s, e) => EditMachine(null, null);
            gridOut.MouseDoubleClick += (s, e) => EditPayment(null, null);
            // Only Enter starts a search; other keys just edit the query.
            searchBox.KeyDown += (s, e) => { if (e.Key == Key.Return) Search(null, null); };
            // Fills the category filter before the first full refresh; through the handler above
            // this also runs RefreshParts once.
            RefreshCategoryFilter();
            // The index is set before LanguageChanged is subscribed, so setting up the selector
            // does not close the window.
            languageSelector.SelectedIndex = L.LanguageIndex;
            languageSelector.SelectionChanged += LanguageChanged;
            // Theme names are compared case-insensitively here, while ApplyTheme compares
            // "JaldaNorCarbon" with ==, so only that exact spelling gets the carbon colours; other
            // unknown values fall back to index 0.
            if (string.Equals(Store.Data.Theme, "BlueGrey", StringComparison.OrdinalIgnoreCase)) themeSelector.SelectedIndex = 1;
            else if (string.Equals(Store.Data.Theme, "Graphite", StringComparison.OrdinalIgnoreCase)) themeSelector.SelectedIndex = 2;
            else if (string.Equals(Store.Data.Theme, "Midnight", StringComparison.OrdinalIgnoreCase)) themeSelector.SelectedIndex = 3;
            else if (string.Equals(Store.Data.Theme, "JaldaNorCarbon", StringComparison.OrdinalIgnoreCase)) themeSelector.SelectedIndex = 4;
            else themeSelector.SelectedIndex = 0;
            // ThemeChanged was subscribed earlier, so the SelectedIndex assignment above raises
            // it: it writes the name for that index to Store.Data.Theme, applies it and saves.
            // This call then applies the stored name again.
            ApplyTheme(Store.Data.Theme);
            // Fills all grids, counters and the debtor list once the theme brushes are in place.
            RefreshAll();
            ((TextBlock)win.FindName("VersionLabel")).Text = SuiteSupport.VersionLabel;
        }

        /// <summary>
        /// Any combination that includes Control counts, so Ctrl+Shift+F also focuses search.
        /// </summary>
        private void SearchKey(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F || (Keyboard.Modifiers & ModifierKeys.Control) == 0) return;
            FocusSearch();
            // Marking the key handled keeps the F from reaching the focused control.
            e.Handled = true;
        }

        /// <summary>
        /// Chooses the search box that fits the current tab and returns it so callers can use it.
        /// </summary>
        public TextBox FocusSearch()
        {
            // The warehouse tab (1) gets the warehouse filter and the debtor tab (4) the debtor
            // filter; every other tab falls through to the general search box.
            var box = tabs.SelectedIndex == 1 ? warehouseSearch : tabs.SelectedIndex == 4 ? debtorSearch : searchBox;
            // The general box lives on tab 3, so the tab is switched before focusing it.
            if (box == searchBox) tabs.SelectedIndex = 3;
            box.Focus();
            // Selecting the text makes the next keystrokes replace the previous query.
            box.SelectAll();
            return box;
        }

        /// <summary>
        /// Looks up a named Button and attaches the handler; an absent name throws during
        /// construction.
        /// </summary>
        private void Hook(string name, RoutedEventHandler h) { ((Button)win.FindName(name)).Click += h; }
        /// <summary>
        /// Blocks until the window closes and returns its DialogResult.
        /// </summary>
        public bool? ShowDialog() { return win.ShowDialog(); }

        /// <summary>
        /// Grid rows are projections, so the record is found again by Id and edits reach the stored
        /// object. Returns null when no row is selected or when the Id is no longer in
        /// Store.Data.Machines.
        /// </summary>
        private Machine SelectedIn() {
            var r = gridIn.SelectedItem as MachineRow;
            if (r == null) return null;
            return Store.Data.Machines.FirstOrDefault(x => x.Id == r.Id);
        }
        /// <summary>
        /// The same lookup for the issued grid; both grids draw from Store.Data.Machines and differ
        /// only in their row type.
        /// </summary>
        private Machine SelectedOut() {
            var r = gridOut.SelectedItem as OutRow;
            if (r == null) return null;
            return Store.Data.Machines.FirstOrDefault(x => x.Id == r.Id);
        }
        /// <summary>
        /// Finds the stored Part behind the selected warehouse row, or null.
        /// </summary>
        private Part SelectedPart() {
            var r = gridParts.SelectedItem as PartRow;
            if (r == null) return null;
            return Store.Data.Parts.FirstOrDefault(x => x.Id == r.Id);
        }

        /// <summary>
        /// Rebuilds the three main grids, then the counters, then the debtor list.
        /// </summary>
        private void RefreshAll() { RefreshIn(); RefreshParts(); RefreshOut(); RefreshSummary(); RefreshDebtors(); }
        private void RefreshDebtors()
        {
            // A null text counts as empty, and trimming keeps stray spaces from blocking matches.
            var q=(debtorSearch.Text??"").Trim();
            // A debtor matches if the query is a case-insensitive substring of its joined fields,
            // or if the query's DebtorCheck.PhoneKey equals that of the debtor's phone, so the
            // same number typed in another format can still match. An empty query matches every
            // entry because IndexOf of an empty string returns 0. The phone test is skipped when
            // the query gives an empty key.
            gridDebtors.ItemsSource=Records.Debts().Where(x=>(x.Client+" "+x.Phone+" "+x.Company+" "+x.State+" "+x.Notes).IndexOf(q,StringComparison.OrdinalIgnoreCase)>=0||(!string.IsNullOrEmpty(DebtorCheck.PhoneKey(q))&&DebtorCheck.PhoneKey(x.Phone)==DebtorCheck.PhoneKey(q))).ToList();
        }
        /// <summary>
        /// Creating edits a blank Debtor and adds it to Store.Data.Debtors only after the dialog
        /// returns true; editing changes the selected object in place.
        /// </summary>
        private void EditDebtor(bool create)
        {
            // When editing, the selected row is cast to Debtor; no selection shows the prompt and
            // stops.
            var d=create?new Debtor():gridDebtors.SelectedItem as Debtor; if(d==null){NeedSelection("Vali klient nimekirjast.");return;}
            // Entries whose Id starts with "job:" stand for a machine: the four-character prefix
            // is cut off to get the machine Id, and the payment dialog for that machine opens
            // instead of the debtor editor. The method returns here whether or not the machine is
            // found.
            if(d.Id.StartsWith("job:")){var m=Store.Data.Machines.FirstOrDefault(x=>x.Id==d.Id.Substring(4));if(m!=null){var w=new PaymentWindow(m){Owner=this.win};if(w.ShowDialog()==true){Store.Save();RefreshAll();}}return;}
            // Only the debtor grid is refreshed, since this path changes no machine or part.
            var dialog=new DebtorEditWindow(d){Owner=this.win}; if(dialog.ShowDialog()==true){ if(create)Store.Data.Debtors.Add(d); Store.Save(); RefreshDebtors(); }
        }
        /// <summary>
        /// Removes a debtor entry from the list outright, unlike machines and parts, which are only
        /// flagged Deleted.
        /// </summary>
        private void DeleteDebtor(object sender,RoutedEventArgs e)
        {
            var d=gridDebtors.SelectedItem as Debtor; if(d==null){NeedSelection("Vali klient nimekirjast.");return;}
            // Machine-backed entries cannot be removed here; the payment dialog opens for the
            // machine instead.
            if(d.Id.StartsWith("job:")){var m=Store.Data.Machines.FirstOrDefault(x=>x.Id==d.Id.Substring(4));if(m!=null){var w=new PaymentWindow(m){Owner=win};if(w.ShowDialog()==true){Store.Save();RefreshAll();}}return;}
            // The default button is No, and DebtorCheck.Describe adds a description of the entry
            // to the question.
            if(MessageBox.Show(win,L.T("Kas eemaldada klient nimekirjast? Selle kirje hoiatusi enam ei näidata.")+"\n\n"+DebtorCheck.Describe(new[]{d}),L.T("Kinnita"),MessageBoxButton.YesNo,MessageBoxImage.Question,MessageBoxResult.No)!=MessageBoxResult.Yes)return;
            // The entry is removed and saved at once, so it cannot be undone from this window.
            Store.Data.Debtors.Remove(d); Store.Save(); RefreshDebtors();
        }
        /// <summary>
        /// Public entry that refreshes only the header and footer counters.
        /// </summary>
        public void RefreshAccessStatus() { RefreshSummary(); }

        private void RefreshSummary() {
            // Unpaid means issued, not paid and not deleted; machines still inside are not counted
            // here even if they have not been paid.
            var unpaid = Store.Data.Machines.Where(x => x.Archived && !x.Paid && !x.Deleted).ToList();
            // Machines inside are those neither archived nor deleted, the same rule RefreshIn and
            // the footer use.
            countInside.Text = Store.Data.Machines.Count(x => !x.Archived && !x.Deleted).ToString();
            countUnpaid.Text = unpaid.Count.ToString();
            // Adds up FinalPrice of the unpaid list: two unpaid issued machines at 120 and 80 give
            // a count of 2 and a total of 200, formatted by Ui.Money.
            unpaidAmount.Text = Ui.Money(unpaid.Sum(x => x.FinalPrice));
            // Uses <=, so a part with Stock 2 and MinStock 2 counts as needing an order, the same
            // threshold as the warehouse grid label and the order list.
            countOrder.Text = Store.Data.Parts.Count(x => !x.Deleted && x.Stock <= x.MinStock).ToString();

            // Counts deleted machines and deleted parts together; the suffix appears only above
            // zero, so 3 deleted machines and 1 deleted part give "(4)".
            int trash = Store.Data.Machines.Count(x => x.Deleted) + Store.Data.Parts.Count(x => x.Deleted);
            // The trash button field is checked for null before use.
            if (trashButton != null) trashButton.Content = "♲  " + L.T("Prügikast") + (trash>0 ? " ("+trash+")" : "");
            // The footer shows the store's automatic backup limit; this method does not limit the
            // number of backups.
            footer.Text = L.F("Vabavara  •  Auto-backup: kuni {0} koopiat  •  Masinaid sees: {1}  •  Varuosi: {2}",
                Store.MaxAutoBackups,
                Store.Data.Machines.Count(x => !x.Archived && !x.Deleted),
                Store.Data.Parts.Count(x => !x.Deleted));
        }

        /// <summary>
        /// Lists machines inside, highest TrNo first.
        /// </summary>
        private void RefreshIn() {
            // A new row list is built on each call; replacing ItemsSource drops the grid's current
            // selection. Price here is the estimate (TotalEstimate), while the issued grid shows
            // FinalPrice.
            gridIn.ItemsSource = Store.Data.Machines.Where(x => !x.Archived && !x.Deleted).OrderByDescending(x => x.TrNo).Select(x => new MachineRow(){
                Id=x.Id, TrNo=x.TrNo, DateIn=x.DateIn, Client=x.Client, Phone=x.Phone,
                Machine=(x.Manufacturer+" "+x.Model).Trim(), Thumbnail=MachineArt.Create(x.PictureKind),
                PictureTitle=L.T(MachineArt.Names[Array.IndexOf(MachineArt.Keys,MachineArt.Normalize(x.PictureKind))]), SerialNo=x.SerialNo, Registration=x.Registration,
                Status=L.T(x.Status), Fault=x.Fault, DoneWork=x.DoneWork, Price=Ui.Money(x.TotalEstimate),
                StatusBackground=Ui.StatusBg(x.Status), StatusForeground=Ui.StatusFg(x.Status)
            }).ToList();
        }

        /// <summary>
        /// Rebuilds the warehouse grid from the filter controls and updates the total-value line
        /// above it.
        /// </summary>
        private void RefreshParts() {
            // Looked up by name on each call instead of being kept in a field.
            TextBlock warehouseValue = (TextBlock)win.FindName("WarehouseValue");
            // The totals come from Store and are computed apart from the filtered query below.
            warehouseValue.Text = L.F("Kogu lao väärtus · sisseost: {0} · müük: {1}", Ui.Money(Store.InventoryPurchaseValue), Ui.Money(Store.InventorySaleValue));
            warehouseValue.ToolTip = L.T("Kõik kustutamata varuosad: laojääk × ühikuhind. Otsingu- ja kategooriafiltrid kogusummat ei muuda.");
            // Filters stack: deleted parts are dropped first, then low stock, text and category
            // each narrow the query; nothing runs until ToList.
            IEnumerable<Part> q = Store.Data.Parts.Where(x => !x.Deleted);
            // IsChecked is a nullable bool, so only an explicit true turns on the low-stock
            // filter.
            if (lowOnly.IsChecked == true) q = q.Where(x => x.Stock <= x.MinStock);
            // The query is lower-cased with the invariant culture and matched as a substring of
            // the joined fields, also lower-cased, so "filt" matches a part named "Oil Filter".
            string search = (warehouseSearch == null ? "" : warehouseSearch.Text ?? "").Trim().ToLowerInvariant();
            if (search.Length > 0) q = q.Where(x => (x.Name + " " + x.Category + " " + x.Manufacturer + " " + x.Location + " " + x.Supplier + " " + x.PartNo + " " + x.Fits + " " + x.Notes).ToLowerInvariant().Contains(search));
            string cat = "";
            // Uses the selected item's Tag, falling back to ToString when the item is not a
            // ComboBoxItem.
            if (categoryFilter != null && categoryFilter.SelectedItem != null) { var item = categoryFilter.SelectedItem as ComboBoxItem; cat = item == null ? categoryFilter.SelectedItem.ToString() : (item.Tag ?? "").ToString(); }
            // A blank Tag or "*" means no category filter.
            if (!string.IsNullOrWhiteSpace(cat) && cat != "*")
                q = q.Where(x => string.Equals(x.Category ?? "", cat, StringComparison.CurrentCultureIgnoreCase));
            // Sorted by category, then manufacturer, then name. Quantities use the "0.##" format
            // with the current culture's separator: 3 shows as 3, 2.5 as 2.5 and 1.255 as 1.26.
            // The state label and its colour use the same Stock <= MinStock rule as the counters.
            gridParts.ItemsSource = q.OrderBy(x => x.Category).ThenBy(x => x.Manufacturer).ThenBy(x => x.Name).Select(x => new PartRow(){
                Id=x.Id, ImageSource=Store.LoadBitmap(x), Name=x.Name, Category=x.Category, Manufacturer=x.Manufacturer,
                Location=x.Location, Supplier=x.Supplier, PartNo=x.PartNo, Fits=x.Fits,
                Stock=x.Stock.ToString("0.##"), PurchasePrice=Ui.Money(x.PurchasePrice), SellPrice=Ui.Money(x.SellPrice), MinStock=x.MinStock.ToString("0.##"),
                OrderState=L.T(x.Stock<=x.MinStock?"TELLIDA":"OK"),
                OrderForeground=x.Stock<=x.MinStock?new SolidColorBrush(Color.FromRgb(181,71,8)):new SolidColorBrush(Color.FromRgb(6,118,71))
            }).ToList();
            // The new ItemsSource cleared the selection, so the preview is reset to match it.
            RefreshPartPreview();
        }

        private void RefreshOut() {
            // Issued machines are the archived ones that are not deleted.
            var q = Store.Data.Machines.Where(x => x.Archived && !x.Deleted);
            // The unpaid filter keeps only machines whose Paid is false.
            if (unpaidOnly.IsChecked == true) q = q.Where(x => !x.Paid);
            // Highest TrNo first. Paid is shown as a translated yes/no label in green or red, and
            // Price is FinalPrice, not the estimate.
            gridOut.ItemsSource = q.OrderByDescending(x => x.TrNo).Select(x => new OutRow(){
                Id=x.Id, TrNo=x.TrNo, DateOut=x.DateOut, Client=x.Client, Machine=(x.Manufacturer+" "+x.Model).Trim(),
                Thumbnail=MachineArt.Create(x.PictureKind),
                PictureTitle=L.T(MachineArt.Names[Array.IndexOf(MachineArt.Keys,MachineArt.Normalize(x.PictureKind))]), SerialNo=x.SerialNo, Registration=x.Registration, Price=Ui.Money(x.FinalPrice),
                Paid=L.T(x.Paid ? "Jah" : "EI"), PaymentMethod=L.T(x.PaymentMethod), Fault=x.Fault, DoneWork=x.DoneWork,
                PaidForeground=x.Paid?new SolidColorBrush(Color.FromRgb(6,118,71)):new SolidColorBrush(Color.FromRgb(180,35,24))
            }).ToList();
        }

        /// <summary>
        /// Rebuilds the category choices from Store.Data.Categories and keeps the current choice
        /// when it still exists.
        /// </summary>
        private void RefreshCategoryFilter()
        {
            // Guards calls made before the field is assigned.
            if (categoryFilter == null) return;
            string current = "";
            // Remembers the selected Tag so the same category can be chosen again after the
            // rebuild.
            if (categoryFilter.SelectedItem != null)
            {
                var tag = categoryFilter.SelectedItem as ComboBoxItem;
                current = tag == null ? categoryFilter.SelectedItem.ToString() : (tag.Tag ?? "").ToString();
            }
            var items = new List<object>();
            // The first item is always "all categories", with Tag "*".
            items.Add(new ComboBoxItem(){Content=L.T("Kõik kategooriad"), Tag="*"});
            // Blank names are skipped and spellings that differ only in case are merged; Distinct
            // keeps the first one met, so with "Filters" listed before "filters" only "Filters"
            // appears.
            foreach (var c in Store.Data.Categories.Where(x=>!string.IsNullOrWhiteSpace(x)).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(x=>x))
                items.Add(new ComboBoxItem(){Content=c, Tag=c});
            // Setting ItemsSource and then SelectedIndex raises SelectionChanged, which reruns
            // RefreshParts.
            categoryFilter.ItemsSource = items;
            int index = 0;
            // Finds the old Tag case-insensitively; if that category was renamed or deleted, index
            // stays 0, the all-categories item.
            for (int i=0;i<items.Count;i++){
                var item = items[i] as ComboBoxItem;
                if (item!=null && string.Equals((item.Tag??"").ToString(), current, StringComparison.CurrentCultureIgnoreCase)) { index=i; break; }
            }
            categoryFilter.SelectedIndex = index;
        }

        /// <summary>
        /// Maps the selector index to a stored theme name, applies it and saves.
        /// </summary>
        private void ThemeChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing while the selector has no selection.
            if (themeSelector == null || themeSelector.SelectedIndex < 0) return;
            // Index 0, or any index above 4, yields ClassicLight.
            string theme = "ClassicLight";
            if (themeSelector.SelectedIndex == 1) theme = "BlueGrey";
            else if (themeSelector.SelectedIndex == 2) theme = "Graphite";
            else if (themeSelector.SelectedIndex == 3) theme = "Midnight";
            else if (themeSelector.SelectedIndex == 4) theme = "JaldaNorCarbon";
            Store.Data.Theme = theme;
            ApplyTheme(theme);
            // A failed save is ignored; the theme has already been applied in memory.
            try { Store.Save(); } catch { }
        }

        /// <summary>
        /// Stores the new language and closes the window instead of translating the controls in
        /// place.
        /// </summary>
        private void LanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            if (languageSelector == null || languageSelector.SelectedIndex < 0) return;
            string code = L.CodeAt(languageSelector.SelectedIndex);
            // Choosing the language already in use does nothing.
            if (code == L.Code) return;
            Store.Data.Language = code;
            // A failed save is ignored, and the flag and close still happen.
            try { Store.Save(); } catch { }
            LanguageChangeRequested = true;
            // Closing ends the ShowDialog loop with LanguageChangeRequested already true.
            win.Close();
        }

        /// <summary>
        /// Replaces the window-level brushes that the XAML uses through DynamicResource, so bound
        /// elements repaint without the window being rebuilt.
        /// </summary>
        private void ApplyTheme(string theme)
        {
            // A null theme counts as ClassicLight, and trimming keeps surrounding spaces from
            // defeating the comparisons below.
            string t=(theme??"ClassicLight").Trim();
            // These four keys take one of two values: the carbon colour or a default shared by all
            // other themes.
            win.Resources["HeaderBg"]=CarbonTheme.Brush(t=="JaldaNorCarbon"?"#17181D":"#172D43");
            win.Resources["HeaderAccent"]=CarbonTheme.Brush(t=="JaldaNorCarbon"?"#FF8995":"#83D2BC");
            win.Resources["ActionBg"]=CarbonTheme.Brush(t=="JaldaNorCarbon"?"#BC3343":"#167C68");
            win.Resources["SelectBg"]=CarbonTheme.Brush(t=="JaldaNorCarbon"?"#56313C":"#23595C");
            // The carbon theme is matched exactly and case-sensitively, while the other names
            // below are matched ignoring case.
            if (t=="JaldaNorCarbon")
            {
                // Carbon colours come from CarbonTheme.Brush with hex strings; the other themes
                // build SolidColorBrush objects from RGB bytes.
                win.Resources["AppBg"]=CarbonTheme.Brush("#14161A"); win.Resources["PanelBg"]=CarbonTheme.Brush("#1D2026");
                win.Resources["TextMain"]=CarbonTheme.Brush("#F0F2F5"); win.Resources["TextMuted"]=CarbonTheme.Brush("#AFB6C2");
                win.Resources["GridBg"]=CarbonTheme.Brush("#1D2026"); win.Resources["GridAlt"]=CarbonTheme.Brush("#242830");
                win.Resources["GridHeader"]=CarbonTheme.Brush("#30343D"); win.Resources["GridLine"]=CarbonTheme.Brush("#3B404A");
                win.Resources["SummaryBg"]=CarbonTheme.Brush("#1D2026"); win.Resources["SummaryUnpaidBg"]=CarbonTheme.Brush("#312129");
                win.Resources["SummaryOrderBg"]=CarbonTheme.Brush("#30291F"); win.Resources["PreviewBg"]=CarbonTheme.Brush("#17191E");
            }
            else if (string.Equals(t, "BlueGrey", StringComparison.OrdinalIgnoreCase)) {
                // BlueGrey: light blue-grey backgrounds with dark text.
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(229,235,242)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(247,249,252));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(31,48,68)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(91,108,126));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(250,252,254)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(239,244,249));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(221,229,238)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(206,216,227));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(239,246,253)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(250,239,240));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(252,245,232)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(234,240,247));
            }
            else if (string.Equals(t, "Graphite", StringComparison.OrdinalIgnoreCase))
            {
                // Graphite: dark grey panels with light text.
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(45,48,53)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(58,62,68));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(238,240,243)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(187,193,201));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(54,58,64)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(64,69,76));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(72,77,85)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(87,93,102));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(62,69,78)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(77,61,64));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(78,71,58)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(49,53,59));
            }
            else if (string.Equals(t, "Midnight", StringComparison.OrdinalIgnoreCase))
            {
                // Midnight: dark blue panels with light text.
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(17,25,39)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(26,36,53));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(232,239,248)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(159,176,199));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(22,32,49)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(29,42,62));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(35,50,73)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(52,70,95));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(27,46,70)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(61,42,52));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(64,54,38)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(21,31,47));
            }
            else
            {
                // Any name not matched above lands here and is replaced in Store.Data with
                // ClassicLight; this method does not save that change.
                Store.Data.Theme = "ClassicLight";
                win.Resources["AppBg"]=new SolidColorBrush(Color.FromRgb(243,246,250)); win.Resources["PanelBg"]=new SolidColorBrush(Color.FromRgb(255,255,255));
                win.Resources["TextMain"]=new SolidColorBrush(Color.FromRgb(31,41,55)); win.Resources["TextMuted"]=new SolidColorBrush(Color.FromRgb(102,112,133));
                win.Resources["GridBg"]=new SolidColorBrush(Color.FromRgb(255,255,255)); win.Resources["GridAlt"]=new SolidColorBrush(Color.FromRgb(249,251,253));
                win.Resources["GridHeader"]=new SolidColorBrush(Color.FromRgb(234,240,246)); win.Resources["GridLine"]=new SolidColorBrush(Color.FromRgb(231,235,240));
                win.Resources["SummaryBg"]=new SolidColorBrush(Color.FromRgb(248,250,253)); win.Resources["SummaryUnpaidBg"]=new SolidColorBrush(Color.FromRgb(255,248,248));
                win.Resources["SummaryOrderBg"]=new SolidColorBrush(Color.FromRgb(255,249,240)); win.Resources["PreviewBg"]=new SolidColorBrush(Color.FromRgb(246,248,251));
            }
            // CarbonTheme.Apply is told whether the carbon theme is active.
            CarbonTheme.Apply(win,t=="JaldaNorCarbon");
            // The dark flag is true for carbon, Graphite and Midnight, so BlueGrey and
            // ClassicLight count as light; the OutMachine button is also passed to
            // NavigationChrome.Apply.
            NavigationChrome.Apply(tabs, t=="JaldaNorCarbon" || t=="Graphite" || t=="Midnight", (Button)win.FindName("OutMachine"));
            ((Image)win.FindName("HeaderIllustration")).Source = MachineArt.Header();
        }
        /// <summary>
        /// Builds a modal category editor in code. Each action saves at once and refreshes both
        /// this list and the main category filter; renaming and deleting also rewrite Part.Category
        /// so parts follow the change.
        /// </summary>
        private void ManageCategories(object s, RoutedEventArgs e)
        {
            var w = new Window(){Title=L.T("Lao kategooriad"),Width=560,Height=520,Owner=win,WindowStartupLocation=WindowStartupLocation.CenterOwner,Background=Ui.Bg,FontFamily=new System.Windows.Media.FontFamily("Segoe UI")};
            // Three rows: the add bar, the list that takes the remaining height, and the button
            // bar.
            var g = new Grid { Margin=new Thickness(14) }; g.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto}); g.RowDefinitions.Add(new RowDefinition()); g.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto}); w.Content=g;
            var add=new StackPanel{Orientation=Orientation.Horizontal,Margin=new Thickness(0,0,0,10)}; var box=Ui.Box(); box.Width=300; box.MinWidth=0; box.Margin=new Thickness(0,0,8,0); var plus=Ui.Button("+ Lisa kategooria",true); add.Children.Add(box); add.Children.Add(plus); Grid.SetRow(add,0); g.Children.Add(add);
            var list=new ListBox{FontSize=14}; Grid.SetRow(list,1); g.Children.Add(list);
            var bar=new StackPanel{Orientation=Orientation.Horizontal,HorizontalAlignment=System.Windows.HorizontalAlignment.Right,Margin=new Thickness(0,10,0,0)}; var ren=Ui.Button("Muuda nime",false); var del=Ui.DangerButton("Kustuta"); var close=Ui.Button("Sulge",false); bar.Children.Add(ren); bar.Children.Add(del); bar.Children.Add(close); Grid.SetRow(bar,2); g.Children.Add(bar);
            // Shows the same cleaned, merged and sorted view as the main filter; ItemsSource is
            // set to null first so the ListBox drops its old items.
            Action refresh=()=>{list.ItemsSource=null;list.ItemsSource=Store.Data.Categories.Where(x=>!string.IsNullOrWhiteSpace(x)).Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(x=>x).ToList();};
            plus.Click += (sender, args) => {
                // Blank input is ignored.
                string name=(box.Text??"").Trim(); if(name.Length==0)return;
                // The duplicate check ignores case, so adding "filters" when "Filters" exists adds
                // nothing, but the box is still cleared and the store saved.
                if(!Store.Data.Categories.Any(x=>string.Equals(x,name,StringComparison.CurrentCultureIgnoreCase))) Store.Data.Categories.Add(name);
                box.Clear(); Store.Save(); refresh(); RefreshCategoryFilter();
            };
            ren.Click += (sender, args) => {
                // The list items are strings, so the selection is cast directly; with nothing
                // selected, nothing happens.
                string old=list.SelectedItem as string; if(string.IsNullOrWhiteSpace(old))return;
                // A null or blank answer from the prompt stops the rename.
                string name=Prompt.Show(L.T("Uus kategooria nimi"),L.T("Muuda kategooriat"),old,w);
                if(string.IsNullOrWhiteSpace(name))return; name=name.Trim();
                // Every case variant of the old name is replaced, both in the list and on parts,
                // so renaming "Filters" also renames "filters". The new name is not checked
                // against existing categories; a clash collapses into one entry in the lists
                // through Distinct.
                for(int i=0;i<Store.Data.Categories.Count;i++) if(string.Equals(Store.Data.Categories[i],old,StringComparison.CurrentCultureIgnoreCase)) Store.Data.Categories[i]=name;
                foreach(var p in Store.Data.Parts) if(string.Equals(p.Category??"",old,StringComparison.CurrentCultureIgnoreCase))p.Category=name;
                // RefreshParts runs because the category filter and part rows may now show the new
                // name.
                Store.Save(); refresh(); RefreshCategoryFilter(); RefreshParts();
            };
            del.Click += (sender, args) => {
                // Needs a selected category, as rename does.
                string old=list.SelectedItem as string; if(string.IsNullOrWhiteSpace(old))return;
                if(MessageBox.Show(w,L.F("Kas kustutada kategooria „{0}”?\n\nVaruosad jäävad alles, nende kategooria muutub tühjaks.",old),L.T("Kinnita"),MessageBoxButton.YesNo,MessageBoxImage.Warning)!=MessageBoxResult.Yes)return;
                // Removes every case variant of the name; parts in it keep existing, with an empty
                // category.
                Store.Data.Categories.RemoveAll(x=>string.Equals(x,old,StringComparison.CurrentCultureIgnoreCase));
                foreach(var p in Store.Data.Parts) if(string.Equals(p.Category??"",old,StringComparison.CurrentCultureIgnoreCase))p.Category="";
                Store.Save(); refresh(); RefreshCategoryFilter(); RefreshParts();
            };
            close.Click += (sender, args) => w.Close();
            // Fills the list before the dialog's modal loop starts.
            refresh();
            w.ShowDialog();
        }
        /// <summary>
        /// Creates a machine with the next work number from Store.NextTr, today's date as two-digit
        /// day and month with a four-digit year, and a waiting status.
        /// </summary>
        private void AddMachine(object s, RoutedEventArgs e) {
            var m = new Machine { TrNo = Store.NextTr(), DateIn = DateTime.Now.ToString("dd.MM.yyyy"), Status = "Ootab" };
            var dialog = new MachineEditWindow(m, true){Owner=this.win};
            // The machine joins Store.Data.Machines only when the dialog returns true and reports
            // Saved; otherwise the new object is simply dropped.
            if (dialog.ShowDialog()==true && dialog.Saved){
                Store.Data.Machines.Add(m); Store.Save(); RefreshAll();
                // Tells the user the work number that was assigned.
                MessageBox.Show(this.win,L.F("Masin lisatud.\n\nTöö number: {0}",m.TrNo),"TelriVel",MessageBoxButton.OK,MessageBoxImage.Information);
            }
        }
        private void EditMachine(object s, RoutedEventArgs e){
            // Edits the stored object in place; Save and refresh follow only a confirmed dialog.
            var m=SelectedIn(); if(m==null){NeedSelection("Vali masin.");return;}
            var dialog=new MachineEditWindow(m,false){Owner=this.win};
            if(dialog.ShowDialog()==true && dialog.Saved){ Store.Save(); RefreshAll(); }
        }
        /// <summary>
        /// ArchiveWindow changes the record; after a confirmed dialog the issued tab (index 2),
        /// where the machine now appears, is shown.
        /// </summary>
        private void ArchiveSelected(object s, RoutedEventArgs e){
            var m=SelectedIn(); if(m==null){NeedSelection("Vali masin, mille annad välja.");return;}
            var dialog=new ArchiveWindow(m){Owner=this.win};
            if(dialog.ShowDialog()==true && dialog.Saved){ Store.Save(); RefreshAll(); tabs.SelectedIndex=2; }
        }
        private void DeleteInside(object s, RoutedEventArgs e){
            // No selection shows the prompt and stops.
            var m=SelectedIn(); if(m==null){NeedSelection("Vali kustutatav masin.");return;}
            if(MessageBox.Show(this.win,L.F("Kas viia töö {0} prügikasti?\n\nKirje jääb taastatavaks. Lao koguseid praegu ei muudeta.",m.TrNo),L.T("Kinnita"),MessageBoxButton.YesNo,MessageBoxImage.Question)!=MessageBoxResult.Yes)return;
            // Soft delete: the record stays in Store.Data.Machines with Deleted set, so every grid
            // and count leaves it out, and DeletedWasArchived keeps which list it was in. Part
            // stock is not touched.
            m.DeletedWasArchived=m.Archived; m.Deleted=true; m.DeletedAt=DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            Store.Save(); RefreshAll();
        }
        /// <summary>
        /// Moves an issued machine back inside: Archived off, status set to "Valmis", and DateOut,
        /// payment state, payment method and FinalPrice cleared. Stock of used parts is not
        /// changed, and the inside tab (index 0) is shown.
        /// </summary>
        private void ReturnToInside(object s, RoutedEventArgs e){
            var m=SelectedOut(); if(m==null){NeedSelection("Vali masin, mille tahad tagasi töökoja nimekirja viia.");return;}
            if(MessageBox.Show(this.win,L.F("Kas viia {0} tagasi „Masinad sees” alla?\n\nKasutatud varuosade lao liikumist ei muudeta.",m.TrNo),L.T("Tagasi töökojas"),MessageBoxButton.YesNo,MessageBoxImage.Question)!=MessageBoxResult.Yes)return;
            // Resetting FinalPrice to 0 means the price must be entered again at the next issue.
            m.Archived=false; m.Status="Valmis"; m.DateOut=""; m.Paid=false; m.PaymentMethod=""; m.FinalPrice=0;
            Store.Save(); RefreshAll(); tabs.SelectedIndex=0;
        }
        /// <summary>
        /// The same soft delete for issued machines; DeletedWasArchived will be true here.
        /// </summary>
        private void DeleteOutgoing(object s, RoutedEventArgs e){
            var m=SelectedOut(); if(m==null){NeedSelection("Vali kustutatav väljastatud masin.");return;}
            if(MessageBox.Show(this.win,L.F("Kas viia väljastatud töö {0} prügikasti?\n\nKirje jääb taastatavaks.",m.TrNo),L.T("Kinnita"),MessageBoxButton.YesNo,MessageBoxImage.Question)!=MessageBoxResult.Yes)return;
            m.DeletedWasArchived=m.Archived; m.Deleted=true; m.DeletedAt=DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            Store.Save(); RefreshAll();
        }
        /// <summary>
        /// Refreshes after the dialog closes whatever its result, since no Saved flag is checked;
        /// this method does not call Store.Save itself.
        /// </summary>
        private void UsedParts(object s, RoutedEventArgs e){
            var m=SelectedIn(); if(m==null){NeedSelection("Vali masin.");return;}
            new UsedPartsWindow(m){Owner=this.win}.ShowDialog();
            RefreshAll();
        }
        /// <summary>
        /// Saves every time the dialog closes, without checking a result.
        /// </summary>
        private void ShowMachinePhotos(Machine m){
            if(m==null){NeedSelection("Vali masin.");return;}
            new MachinePhotosWindow(m){Owner=this.win}.ShowDialog(); Store.Save();
        }
        /// <summary>
        /// Collects related jobs for the selected machine and shows them through Records.History.
        /// </summary>
        private void ShowHistory(Machine basis,bool clientMode){
            if(basis==null){NeedSelection("Vali masin.");return;}
            IEnumerable<Machine> rows;string title;
            // Client mode gathers non-deleted machines whose Records.ClientKey equals the selected
            // one's; vehicle mode first requires a VIN or registration, with a three-language
            // message, then gathers non-deleted machines that VehicleRecords.SameVehicle matches.
            if(clientMode){rows=Store.Data.Machines.Where(x=>!x.Deleted&&Records.ClientKey(x)==Records.ClientKey(basis));title=L.F("Kliendi ajalugu – {0}",basis.Client);}
            else{if(string.IsNullOrWhiteSpace(basis.SerialNo)&&string.IsNullOrWhiteSpace(basis.Registration)){System.Windows.MessageBox.Show(win,SuitePrinting.T(L.Code,"Lisa VIN või registrinumber.","Enter a VIN or registration number.","Укажите VIN или госномер."),"TelriVel");return;}rows=Store.Data.Machines.Where(x=>!x.Deleted&&VehicleRecords.SameVehicle(x,basis));title=L.F("Hooldusajalugu – {0}",basis.Registration+" · "+basis.SerialNo);}
            Records.History(win,rows,title);
        }
        /// <summary>
        /// New parts start at Stock 1 and MinStock 1, so unless the dialog changes these a new part
        /// shows as needing an order at once, because 1 &lt;= 1.
        /// </summary>
        private void AddPart(object s, RoutedEventArgs e) {
            var p = new Part(){Stock=1,MinStock=1};
            var dialog=new PartEditWindow(p){Owner=this.win};
            // The category filter is rebuilt before RefreshAll so RefreshParts filters against the
            // rebuilt list.
            if(dialog.ShowDialog()==true && dialog.Saved){Store.Data.Parts.Add(p);Store.Save();RefreshCategoryFilter();RefreshAll();}
        }
        private void EditPart(object s, RoutedEventArgs e) {
            var p=SelectedPart(); if(p==null){NeedSelection("Vali varuosa.");return;}
            var dialog=new PartEditWindow(p){Owner=this.win};
            // Same order for an edited part: save, rebuild the category filter, refresh.
            if(dialog.ShowDialog()==true && dialog.Saved){ Store.Save(); RefreshCategoryFilter(); RefreshAll(); }
        }
        /// <summary>
        /// Lets the user pick an image for the selected part.
        /// </summary>
        private void ChangePartImage(object s, RoutedEventArgs e) {
            var p=SelectedPart(); if(p==null){NeedSelection("Vali varuosa.");return;}
            OpenFileDialog dlg=new OpenFileDialog();
            // The filter string goes through L.T, so its labels are translated while the patterns
            // stay the same.
            dlg.Filter=L.T("Pildid|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Kõik failid|*.*");
            if(dlg.ShowDialog(this.win)==true){
                // Folders are created first so the import has a target directory.
                Store.EnsureFolders();
                // The file is imported by Store.ImportOptimizedImage into Store.ImageDir with the
                // "part" prefix, and the returned path, not the original file, is stored on the
                // part.
                string target=Store.ImportOptimizedImage(dlg.FileName,Store.ImageDir,"part");
                p.ImageFile=target; Store.Save(); RefreshParts();
            }
        }
        private void ChangeStock(object s, RoutedEventArgs e) {
            var p=SelectedPart(); if(p==null){NeedSelection("Vali varuosa.");return;}
            // Prompts with "1" as the default; a null result means the user cancelled.
            string x=Prompt.Show(L.T("Muudatus (+ sisse / - välja)"),L.F("Lao muutus – {0}",p.Name),"1",this.win);
            if(x==null)return;
            // The text is parsed by Ui.DecimalValue and added to Stock, so a negative entry takes
            // stock out: with Stock 5, an entry parsed as -2 gives 3. No lower bound is applied
            // here.
            p.Stock += Ui.DecimalValue(x); Store.Save(); RefreshAll();
        }
        private void DeletePart(object s, RoutedEventArgs e) {
            var p=SelectedPart(); if(p==null){NeedSelection("Vali varuosa.");return;}
            if(MessageBox.Show(this.win,L.F("Kas viia varuosa „{0}” prügikasti?\n\nVaruosa jääb taastatavaks.",p.Name),L.T("Kinnita"),MessageBoxButton.YesNo,MessageBoxImage.Question)!=MessageBoxResult.Yes)return;
            // Soft delete with a timestamp; the part stays in Store.Data.Parts with Deleted set.
            p.Deleted=true; p.DeletedAt=DateTime.Now.ToString("dd.MM.yyyy HH:mm"); Store.Save(); RefreshAll();
        }
        private void RefreshPartPreview() {
            // With no part selected, the image is cleared and the hint text is shown.
            var p=SelectedPart(); if(p==null){partPreview.Source=null;partInfo.Text=L.T("Vali nimekirjast varuosa.");return;}
            partPreview.Source=Store.LoadPartPreviewBitmap(p);
            // Stock and MinStock are printed with default formatting here, not the grid's "0.##"
            // format.
            partInfo.Text=L.F("{0}\n\nKategooria: {1}\nTootja: {2}\nAsukoht: {3}\nTarnija: {4}\nKood: {5}\nSobivus: {6}\nLao jääk: {7} tk\nSisseost: {8}\nMüük: {9}\nMinimaalne jääk: {10}\n\n{11}",
                p.Name,p.Category,p.Manufacturer,p.Location,p.Supplier,p.PartNo,p.Fits,p.Stock,Ui.Money(p.PurchasePrice),Ui.Money(p.SellPrice),p.MinStock,p.Notes);
        }
        /// <summary>
        /// Lists parts with Stock &lt;= MinStock, sorted by manufacturer and then name. The
        /// anonymous type's property names become the column headers in ShowTable, translated there
        /// through L.T, so renaming a property changes its header.
        /// </summary>
        private void ShowOrderList(object s,RoutedEventArgs e){ShowTable(L.T("Ostunimekiri"),Store.Data.Parts.Where(x=>!x.Deleted && x.Stock<=x.MinStock).OrderBy(x=>x.Manufacturer).ThenBy(x=>x.Name).Select(x=>new{Kategooria=x.Category,Varuosa=x.Name,Tootja=x.Manufacturer,Asukoht=x.Location,Tarnija=x.Supplier,Kood=x.PartNo,Jääk=x.Stock,Min=x.MinStock,Sobivus=x.Fits}).ToList());}
        /// <summary>
        /// Opens the payment dialog for the selected issued machine; a double-click on the issued
        /// grid also lands here. Save and refresh follow only a confirmed dialog.
        /// </summary>
        private void EditPayment(object s,RoutedEventArgs e){var m=SelectedOut(); if(m==null){ NeedSelection("Vali väljastatud masin.");return;} var dialog=new PaymentWindow(m){Owner=this.win}; if(dialog.ShowDialog()==true && dialog.Saved){ Store.Save(); RefreshAll(); }}
        private void Search(object s,RoutedEventArgs e){
            // The query is trimmed and lower-cased with the invariant culture, as the joined
            // fields are below.
            string q=(searchBox.Text??"").Trim().ToLowerInvariant();
            var list=new List<SearchRow>();
            // An empty query clears the results instead of listing every record.
            if(q.Length==0){gridSearch.ItemsSource=list;return;}
            // Machines are matched on a lower-cased join of their fields; all machine hits come
            // before all part hits, each group in store order.
            foreach(var m in Store.Data.Machines.Where(x=>!x.Deleted)){
                string all=(m.TrNo+" "+m.Client+" "+m.Company+" "+m.Phone+" "+m.Manufacturer+" "+m.Model+" "+m.SerialNo+" "+m.Registration+" "+m.VehicleYear+" "+m.Mileage+" "+m.Engine+" "+m.Fuel+" "+m.Fault+" "+m.DoneWork+" "+m.Notes).ToLowerInvariant();
                // Issued machines show a translated paid or unpaid label; machines inside show
                // their Status.
                if(all.Contains(q)) list.Add(new SearchRow(){Type=L.T("Masin"),Code=m.TrNo,Name=m.Client,Item=(m.Manufacturer+" "+m.Model).Trim(),Info=m.Registration+" • "+L.F("S/N: {0} • Viga: {1} • Töö: {2}",m.SerialNo,m.Fault,m.DoneWork),State=L.T(m.Archived?(m.Paid?"Väljas / makstud":"Väljas / MAKSMATA"):m.Status)});
            }
            foreach(var p in Store.Data.Parts.Where(x=>!x.Deleted)){
                string all=(p.Name+" "+p.Category+" "+p.Manufacturer+" "+p.Location+" "+p.Supplier+" "+p.PartNo+" "+p.Fits+" "+p.Notes).ToLowerInvariant();
                // Parts show the order label at Stock <= MinStock and the in-stock label
                // otherwise.
                if(all.Contains(q)) list.Add(new SearchRow(){Type=L.T("Varuosa"),Code=p.PartNo,Name=p.Name,Item=p.Fits,Info=L.F("Tootja: {0} • Asukoht: {1} • Tarnija: {2} • Jääk: {3} • Sisseost: {4}",p.Manufacturer,p.Location,p.Supplier,p.Stock,Ui.Money(p.PurchasePrice)),State=L.T(p.Stock<=p.MinStock?"TELLIDA":"Laos")});
            }
            gridSearch.ItemsSource=list;
        }

        /// <summary>
        /// Public and static so the same printable intake record can be built elsewhere. Vehicle is
        /// always true, and Details falls back to a new IntakeDetails when the machine has none.
        /// </summary>
        public static IntakeRecord IntakeRecordFor(Machine m)
        {
            return new IntakeRecord { Number=m.TrNo, Date=m.DateIn, Client=m.Client, Company=m.Company, Phone=m.Phone,
                Equipment=(m.Manufacturer+" "+m.Model).Trim(), Serial=m.SerialNo, Fault=m.Fault, Vehicle=true,
                Registration=m.Registration, Mileage=m.Mileage, Details=m.Intake ?? new IntakeDetails() };
        }
        /// <summary>
        /// Edits the intake details, and optionally the shared profile, saves them, then previews
        /// the A4 sheet.
        /// </summary>
        private void PrintIntake(object sender,RoutedEventArgs e)
        {
            var m=SelectedIn(); if(m==null){ NeedSelection("Vali masin."); return; }
            // The editor starts from the record's own profile if it has one, otherwise from the
            // shared Store.Data.IntakeProfile.
            var rec=IntakeRecordFor(m); var editor=new IntakeEditor(rec,rec.Details.Profile??Store.Data.IntakeProfile,L.Code){Owner=win};
            // Cancelling the editor changes and prints nothing.
            if(editor.ShowDialog()!=true)return;
            // The old values are kept so a failed save can put them back.
            var oldProfile=Store.Data.IntakeProfile;var oldIntake=m.Intake;
            // The shared profile is replaced only when the editor reports a change, and the
            // details are then stored on the machine.
            try{if(editor.ProfileChanged)Store.Data.IntakeProfile=editor.Profile;m.Intake=editor.Details;
                // If saving throws, the previous profile and details are restored in memory and
                // the exception is rethrown to the outer catch, which shows the message and skips
                // the preview.
                try{ Store.Save(); }
                catch{Store.Data.IntakeProfile=oldProfile;m.Intake=oldIntake;throw;} rec=IntakeRecordFor(m);
                // The record is rebuilt after saving so the preview uses the edited details and
                // profile.
                SuitePrinting.Preview(win,SuitePrinting.Intake(rec,rec.Details.Profile??Store.Data.IntakeProfile,L.Code),L.T("Prindi vastuvõtuleht A4")+" · "+m.TrNo,L.Code);
            }catch(Exception ex){MessageBox.Show(win,L.F("Printimine ebaõnnestus.\n{0}",ex.Message));}
        }
        /// <summary>
        /// Prints the label for the selected machine inside; the issued tab calls PrintMachineLabel
        /// directly.
        /// </summary>
        private void PrintLabel(object s,RoutedEventArgs e){PrintMachineLabel(SelectedIn());}
        private void PrintMachineLabel(Machine machine){
            if(machine==null){NeedSelection("Vali masin.");return;}
            new LabelPrintWindow(machine){Owner=win}.ShowDialog();
        }
        /// <summary>
        /// Store.Backup returns the path, which is shown to the user; any exception is reported in
        /// a message box.
        /// </summary>
        private void Backup(object s,RoutedEventArgs e){try{ string p=Store.Backup(); MessageBox.Show(win,L.F("Varukoopia tehtud:\n{0}",p),"TelriVel",MessageBoxButton.OK,MessageBoxImage.Information); }catch(Exception ex){ MessageBox.Show(win,L.F("Varukoopia tegemine ebaõnnestus.\n{0}",ex.Message),"TelriVel"); }}
        /// <summary>
        /// Replaces the data with a chosen backup folder after confirmation.
        /// </summary>
        private void Restore(object s,RoutedEventArgs e){
            using(System.Windows.Forms.FolderBrowserDialog fd=new System.Windows.Forms.FolderBrowserDialog()){
                fd.Description=L.T("Vali TelriVel varukoopia kaust");
                if(fd.ShowDialog()!=System.Windows.Forms.DialogResult.OK)return;
                if(MessageBox.Show(win,L.T("Taastamine asendab praegused andmed.\nKas jätkata?"),"TelriVel",MessageBoxButton.YesNo,MessageBoxImage.Warning)!=MessageBoxResult.Yes)return;
                try{
                    // The current language is read before the restore and written back afterwards,
                    // so restored data does not switch the interface language.
                    string language=Store.Data.Language;
                    Store.Restore(fd.SelectedPath);
                    Store.Data.Language=language;
                    Store.Save();
                    // The category filter is rebuilt before the grids, since the restored
                    // categories may differ.
                    RefreshCategoryFilter();RefreshAll();
                    MessageBox.Show(win,L.T("Varukoopia taastatud.\n\nEnne taastamist tehti praegusest seisust automaatselt turvakoopia."),"TelriVel");
                }catch(Exception ex){MessageBox.Show(win,L.F("Taastamine ebaõnnestus.\n{0}",ex.Message),"TelriVel");}
            }
        }
        /// <summary>
        /// Refreshes the category filter and grids only when the trash dialog reports changes.
        /// </summary>
        private void ShowTrash(object s,RoutedEventArgs e){var dlg=new TrashWindow{Owner=win};dlg.ShowDialog();if(dlg.Changed){RefreshCategoryFilter();RefreshAll();}}
        /// <summary>
        /// Gathers environment and data-folder details into one message box.
        /// </summary>
        private void Diagnostics(object s,RoutedEventArgs e)
        {
            string autoInfo=L.T("puudub");
            // The latest auto backup is the Auto_* folder whose name sorts last as text, and only
            // its folder name is shown; if the lookup fails, "puudub" stays.
            try{var folder=Directory.GetDirectories(Store.AutoBackupDir,"Auto_*").OrderByDescending(x=>x).FirstOrDefault();if(!string.IsNullOrWhiteSpace(folder))autoInfo=Path.GetFileName(folder);}catch{}
            // Counts crash_*.txt files in the log folder; a failed lookup leaves 0.
            int crashes=0;try{crashes=Directory.GetFiles(Store.LogDir,"crash_*.txt").Length;}catch{}
            string message="TelriVel "+SuiteSupport.VersionLabel+"\n\nWindows: "+Environment.OSVersion+
                "\n64-bit Windows: "+L.T(Environment.Is64BitOperatingSystem?"Jah":"Ei")+
                "\n.NET CLR: "+Environment.Version+
                "\nMachine ID: Freeware"+
                "\n\n"+L.T("Andmekataloog")+":\n"+Store.Root+
                "\n\n"+L.T("Andmefail")+": "+(File.Exists(Store.DataFile)?"OK":L.T("PUUDUB"))+
                "\n"+L.T("Viimane auto-backup")+": "+autoInfo+
                "\n"+L.T("Crash-logisid")+": "+crashes+
                "\n\n"+L.T("Crash-logid")+":\n"+Store.LogDir;
            // Shown as an information box owned by the main window.
            MessageBox.Show(win,message,L.T("TelriVel – Diagnostika"),MessageBoxButton.OK,MessageBoxImage.Information);
        }
        private void About(object s,RoutedEventArgs e)
        {
            new AboutWindow{Owner=win}.ShowDialog();
        }
        /// <summary>
        /// Generic read-only table window; rows must be an IEnumerable, and the columns are
        /// generated from its items' properties.
        /// </summary>
        private void ShowTable(string title,object rows){
            var w=new Window{Title=L.T(title),Width=1050,Height=560,Owner=win,WindowStartupLocation=WindowStartupLocation.CenterOwner,Background=Ui.Bg,FontFamily=new System.Windows.Media.FontFamily("Segoe UI")};
            var dg=new DataGrid{Margin=new Thickness(14),ItemsSource=(System.Collections.IEnumerable)rows,IsReadOnly=true,AutoGenerateColumns=true,CanUserAddRows=false,RowHeight=36,AlternatingRowBackground=new SolidColorBrush(Color.FromRgb(249,251,253))};
            // Generated headers come from property names and are translated through L.T.
            dg.AutoGeneratingColumn += (sender, args) => args.Column.Header=L.T(Convert.ToString(args.Column.Header));
            w.Content=dg; w.ShowDialog();
        }
        /// <summary>
        /// All selection prompts go through here, and their text passes through L.T.
        /// </summary>
        private void NeedSelection(string text) { MessageBox.Show(win,L.T(text),"TelriVel",MessageBoxButton.OK,MessageBoxImage.Information); }
    }
}
