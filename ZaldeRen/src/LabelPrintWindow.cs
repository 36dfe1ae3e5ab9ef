/*
 * A window where the user picks paper type, label format, copy count, start slot and the machine
 * fields shown, previews the resulting pages and prints them. Every input change runs Refresh,
 * which checks the inputs, rebuilds the whole FixedDocument and the page list, and shows errors
 * inline. ShowPage paints the selected page into the preview through a VisualBrush. Print rebuilds
 * the document again and opens the printer dialog with a ticket preset to the preview's paper. It
 * checks the validated ticket and the printable area against the layout before sending the
 * document.
 */
#nullable enable

using System; using System.Collections.Generic; using System.Linq; using System.Printing; using System.Windows; using System.Windows.Controls; using System.Windows.Documents; using System.Windows.Media; using System.Windows.Shapes;

namespace ZaldeRen;
public sealed class LabelPrintWindow : Window
{
    private readonly Machine machine;
    private readonly ComboBox formatBox = new(), paperBox = new(), pageBox = new();
    private readonly TextBox copiesBox = new() { Text = "1", Width = 60 }, firstBox = new() { Text = "1", Width = 60 };
    private readonly CheckBox cutLines = new() { IsChecked = true };
    /// <summary>
    /// Keyed by the same literal field names that Refresh reads back, so the two lists must stay in
    /// step.
    /// </summary>
    private readonly Dictionary<string, CheckBox> fields = new();
    private readonly TextBlock error = new() { TextWrapping = TextWrapping.Wrap, Foreground = Brushes.Firebrick, Margin = new Thickness(0, 12, 0, 12) };
    private readonly Button print = Ui.Button("Prindi", true);
    private readonly Viewbox preview = new() { Stretch = Stretch.Uniform, Margin = new Thickness(10) };
    /// <summary>
    /// Null whenever the last Refresh failed; Print relies on this to skip printing.
    /// </summary>
    private FixedDocument? document;
    /// <summary>
    /// Set while Refresh rebuilds. Refresh changes pageBox items and selection, which would fire
    /// ShowPage and other handlers; while this is set, those calls return at once.
    /// </summary>
    private bool updating;
    public LabelPrintWindow(Machine selected)
    {
        machine = selected;
        Title = L.T("QR-kleepsu printimine") + " – " + selected.TrNo;
        Width = 1060; Height = 790; MinWidth = 850; MinHeight = 620;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Background = Ui.Bg; FontFamily = new FontFamily("Segoe UI");
        var root = new Grid { Margin = new Thickness(18) };
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(310) });
        root.ColumnDefinitions.Add(new ColumnDefinition());
        Content = root;

        var left = new StackPanel { Margin = new Thickness(0, 0, 18, 0) };
        root.Children.Add(new ScrollViewer { Content = left, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        left.Children.Add(new TextBlock { Text = L.T("QR-kleepsu printimine"), FontSize = 21, FontWeight = FontWeights.Bold, Foreground = Ui.Navy });
        // Selecting index 0 means Refresh always finds a format to cast.
        foreach (var item in LabelFormat.Standard) formatBox.Items.Add(item);
        formatBox.SelectedIndex = 0;
        // Index 0 is A4 and index 1 is a label printer; Refresh and Print both test SelectedIndex
        // == 0.
        paperBox.Items.Add(L.T("A4 tavaprinter")); paperBox.Items.Add(L.T("Kleepsuprinter")); paperBox.SelectedIndex = 0;
        AddRow(left, "Paber", paperBox);
        AddRow(left, "Kleepsu mõõt", formatBox);
        AddRow(left, "Kleepsude arv (1–100)", copiesBox);
        AddRow(left, "Alguskoht A4 lehel", firstBox);
        left.Children.Add(new TextBlock { Text = L.T("QR-koodi ja kleepsu andmed"), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 16, 0, 6) });
        left.Children.Add(new TextBlock { Text = L.T("Töönumber on alati kaasas."), Foreground = Ui.Muted, TextWrapping = TextWrapping.Wrap });
        // "S/N" maps to Serial, which adds both the VIN and the registration number lines.
        foreach (var key in new[] { "Klient", "Sisse", "Firma nimi", "Telefon", "Masin", "S/N" })
        {
            var check = new CheckBox { Content = L.T(key), IsChecked = true, Margin = new Thickness(0, 6, 0, 0) };
            fields.Add(key, check); left.Children.Add(check);
            check.Click += (_, _) => Refresh();
        }
        cutLines.Content = L.T("Lõikejooned (A4)");
        cutLines.Margin = new Thickness(0, 16, 0, 6);
        left.Children.Add(cutLines);
        left.Children.Add(new TextBlock { Text = L.T("QR-kood sisaldab valitud andmeid tekstina. A4 lehel loetakse kohti vasakult paremale, ülevalt alla. Prindi tegelikus suuruses (100%)."), TextWrapping = TextWrapping.Wrap, Foreground = Ui.Muted, Margin = new Thickness(0, 6, 0, 0) });
        left.Children.Add(error);
        var controls = new WrapPanel();
        controls.Children.Add(print);
        var close = Ui.Button("Sulge", false);
        controls.Children.Add(close);
        left.Children.Add(controls);
        close.Click += (_, _) => Close(); print.Click += Print;

        var right = new Grid();
        Grid.SetColumn(right, 1);
        root.Children.Add(right);
        right.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        right.RowDefinitions.Add(new RowDefinition());
        var pageRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
        pageRow.Children.Add(new TextBlock { Text = L.T("Eelvaate leht"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) });
        pageBox.Width = 100; pageRow.Children.Add(pageBox); right.Children.Add(pageRow);
        var paper = new Border { Background = new SolidColorBrush(Color.FromRgb(215, 220, 226)), Child = preview, Padding = new Thickness(8) };
        Grid.SetRow(paper, 1); right.Children.Add(paper);
        formatBox.SelectionChanged += (_, _) => Refresh();
        // A label printer allows only start slot 1. Changing the text already triggers a refresh
        // through TextChanged; the explicit call covers the case where the text was already "1".
        paperBox.SelectionChanged += (_, _) => { firstBox.Text = "1"; Refresh(); };
        copiesBox.TextChanged += (_, _) => Refresh();
        firstBox.TextChanged += (_, _) => Refresh();
        cutLines.Click += (_, _) => Refresh();
        pageBox.SelectionChanged += (_, _) => ShowPage();
        // Runs the first build. The handlers above are already attached, so later changes refresh
        // too.
        Refresh();
    }
    static void AddRow(Panel panel, string label, Control control)
    {
        panel.Children.Add(new TextBlock { Text = L.T(label), Margin = new Thickness(0, 12, 0, 4), FontWeight = FontWeights.SemiBold });
        control.Padding = new Thickness(6);
        panel.Children.Add(control);
    }
    void Refresh()
    {
        if (updating) return;
        // The print button is disabled and the preview cleared up front, so a failed rebuild
        // leaves nothing printable.
        updating = true; print.IsEnabled = false; error.Text = "";
        preview.Child = null; document = null;
        try
        {
            var format = (LabelFormat)formatBox.SelectedItem;
            var a4 = paperBox.SelectedIndex == 0;
            // The start slot and cut lines matter only on A4, so they are disabled for the label
            // printer.
            firstBox.IsEnabled = a4;
            cutLines.IsEnabled = a4;
            if (!int.TryParse(copiesBox.Text, out int copies) || copies is < 1 or > 100)
                throw new InvalidOperationException(L.T("Sisesta kleepsude arv vahemikus 1–100."));
            // On A4 the start slot must lie within the format's capacity, e.g. 1–8 for eight
            // labels per sheet; on a label printer only 1 is allowed.
            if (!int.TryParse(firstBox.Text, out int first) || first < 1 || first > (a4 ? format.Capacity : 1))
                throw new InvalidOperationException(L.F("Alguskoht peab olema 1–{0}.", a4 ? format.Capacity : 1));
            var fieldSet = new LabelFields
            {
                Client = fields["Klient"].IsChecked == true,
                Date = fields["Sisse"].IsChecked == true,
                Company = fields["Firma nimi"].IsChecked == true,
                Phone = fields["Telefon"].IsChecked == true,
                Machine = fields["Masin"].IsChecked == true,
                Serial = fields["S/N"].IsChecked == true
            };
            // Any step can throw: Create on a missing work number or an oversized payload, and the
            // layout on a dense QR code or text that does not fit. The messages land in the error
            // text.
            document = LabelLayout.Document(LabelContent.Create(machine, fieldSet), format, a4, copies, first, cutLines.IsChecked == true);
            // Setting the page selection here fires ShowPage, which returns early while updating
            // is set; the call after finally draws the page.
            pageBox.Items.Clear();
            for (int i = 1; i <= document.Pages.Count; i++) pageBox.Items.Add(i);
            pageBox.SelectedIndex = 0;
            print.IsEnabled = true;
        }
        catch (QRCoder.Exceptions.DataTooLongException) { error.Text = L.T("QR-koodi jaoks on liiga palju teksti. Vali vähem andmevälju."); }
        catch (Exception ex) { error.Text = ex.Message; }
        finally { updating = false; }
        // Runs after updating is cleared; if the rebuild failed, it only clears the preview.
        ShowPage();
    }
    void ShowPage()
    {
        if (updating) return;
        preview.Child = null;
        // Guards against an empty or stale page list.
        if (document == null || pageBox.SelectedIndex < 0 || pageBox.SelectedIndex >= document.Pages.Count) return;
        var page = document.Pages[pageBox.SelectedIndex].Child;
        // The page is not in the visual tree, so it must be measured and arranged by hand before a
        // VisualBrush can paint it.
        page.Measure(new Size(page.Width, page.Height)); page.Arrange(new Rect(0, 0, page.Width, page.Height)); page.UpdateLayout();
        // A page-sized rectangle filled with the page's image; the Viewbox scales it to the
        // preview area.
        preview.Child = new Rectangle
        {
            Width = page.Width,
            Height = page.Height,
            Fill = new VisualBrush(page) { Stretch = Stretch.Fill }
        };
    }
    void Print(object sender, RoutedEventArgs e)
    {
        // Rebuilds from the current inputs so the printed document matches them; on invalid input
        // the error is already shown and nothing prints.
        Refresh();
        if (document == null) return;
        try
        {
            var a4 = paperBox.SelectedIndex == 0;
            var format = (LabelFormat)formatBox.SelectedItem;
            var dialog = new PrintDialog();
            // Presets portrait, 100% scaling and a media size of either ISO A4 or the label size
            // in 1/96-inch units.
            dialog.PrintTicket.PageOrientation = PageOrientation.Portrait;
            dialog.PrintTicket.PageScalingFactor = 100;
            dialog.PrintTicket.PageMediaSize = a4
                ? new PageMediaSize(PageMediaSizeName.ISOA4)
                : new PageMediaSize(LabelLayout.Dip(format.WidthMm), LabelLayout.Dip(format.HeightMm));
            if (dialog.ShowDialog() != true) return;
            var expectedWidth = LabelLayout.Dip(a4 ? 210 : format.WidthMm);
            var expectedHeight = LabelLayout.Dip(a4 ? 297 : format.HeightMm);
            // Merges the user's choices with the queue defaults; the validated ticket reflects
            // what the printer will actually use.
            var validated = dialog.PrintQueue.MergeAndValidatePrintTicket(dialog.PrintQueue.DefaultPrintTicket, dialog.PrintTicket).ValidatedPrintTicket;
            // Rejects a missing size, a width or height off by more than 1 mm, or an explicit
            // orientation other than portrait or scaling other than 100; unset orientation and
            // scaling pass.
            if (validated.PageMediaSize == null || !validated.PageMediaSize.Width.HasValue || !validated.PageMediaSize.Height.HasValue
                || Math.Abs(validated.PageMediaSize.Width.Value - expectedWidth) > LabelLayout.Dip(1)
                || Math.Abs(validated.PageMediaSize.Height.Value - expectedHeight) > LabelLayout.Dip(1)
                || (validated.PageOrientation.HasValue && validated.PageOrientation.Value != PageOrientation.Portrait)
                || (validated.PageScalingFactor.HasValue && validated.PageScalingFactor.Value != 100))
                throw new InvalidOperationException(L.T("Printeri paberimõõt ei vasta eelvaatele. Vali printeris sama paberimõõt ja püstpaigutus."));
            dialog.PrintTicket = validated;
            var capabilities = dialog.PrintQueue.GetPrintCapabilities(validated);
            // Each label's content area must fit in the printable area. It is inset 3 mm left and
            // right and 2 mm top and bottom, matching the padding and number offset. The check is
            // skipped when the printer reports no printable area.
            if (capabilities.PageImageableArea is { } area)
            {
                var printable = new Rect(area.OriginWidth, area.OriginHeight, area.ExtentWidth, area.ExtentHeight);
                foreach (PageContent page in document.Pages)
                    foreach (var label in page.Child.Children.OfType<Canvas>())
                    {
                        var rect = new Rect(FixedPage.GetLeft(label) + LabelLayout.Dip(3), FixedPage.GetTop(label) + LabelLayout.Dip(2), label.Width - LabelLayout.Dip(6), label.Height - LabelLayout.Dip(4));
                        if (!printable.Contains(rect)) throw new InvalidOperationException(L.T("Kleeps jääb printeri prindialast välja. Vali teine mõõt või muuda printeri veeriseid."));
                    }
            }
            // Sends the same paginator as the preview, with a job name built from the work number.
            dialog.PrintDocument(document.DocumentPaginator, L.F("Töökleebis {0}", machine.TrNo));
        }
        catch (Exception ex) { MessageBox.Show(this, L.F("Printimine ebaõnnestus.\n{0}", ex.Message), "TelriVel", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
    }
}
