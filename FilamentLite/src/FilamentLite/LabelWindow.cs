using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Printing;
namespace FilamentLite
{
/// <summary>
/// Shows one spool's label and prints it. The preview and the printed copy are both laid out by
/// Page, so they match.
/// </summary>
public class LabelWindow : Window
{
    /// <summary>
    /// The label carries only fixed spool data. Remaining weight changes over time, so it is left
    /// out.
    /// </summary>
    public static string Payload(Spool spool) { return "Filament Lite\n" + spool.Id + "\n" + spool.Brand + " | " + spool.Material + " | " + spool.ColorLabel + "\n" + (spool.Variant ?? "") + "\n" + Ui.N(spool.Diameter) + " mm"; }
    /// <summary>
    /// Draws the code as vector squares rather than a bitmap, so it stays sharp at any printer
    /// resolution.
    /// </summary>
    static ImageSource Qr(string payload)
    {
        // Uses level Q error correction and forces UTF-8 with an ECI marker and no byte-order
        // mark. The -1 leaves the choice of symbol version to the library.
        using (var qr = new QRCoder.QRCodeGenerator())
        using (var data = qr.CreateQrCode(payload, QRCoder.QRCodeGenerator.ECCLevel.Q, true, false, QRCoder.QRCodeGenerator.EciMode.Utf8, -1))
        {
            int count = data.ModuleMatrix.Count;
            var drawing = new System.Windows.Media.DrawingGroup();
            // The white square covers the whole matrix, including the quiet zone. Each module is
            // one unit, and the Image scales it to 150 px.
            drawing.Children.Add(new GeometryDrawing(System.Windows.Media.Brushes.White, null, new System.Windows.Media.RectangleGeometry(new Rect(0, 0, count, count))));
            var geometry = new System.Windows.Media.GeometryGroup();
            // ModuleMatrix is indexed by row y first. Each dark module becomes one 1 × 1 square at
            // its column and row.
            for (int y = 0; y < count; y++)
                for (int x = 0; x < count; x++)
                    if (data.ModuleMatrix[y][x]) geometry.Children.Add(new System.Windows.Media.RectangleGeometry(new Rect(x, y, 1, 1)));
            // Freezing the geometry makes it immutable and cheaper to render.
            geometry.Freeze();
            drawing.Children.Add(new GeometryDrawing(System.Windows.Media.Brushes.Black, null, geometry));
            drawing.Freeze();
            return new System.Windows.Media.DrawingImage(drawing);
        }
    }
    static FixedPage Page(Spool spool)
    {
        // 100 x 50 mm label stock in WPF units.
        double width = 100.0 / 25.4 * 96;
        // At 96 units per inch, 100 mm is about 377.95 units and 50 mm about 188.98.
        double height = 50.0 / 25.4 * 96;
        var page = new FixedPage { Width = width, Height = height, Background = System.Windows.Media.Brushes.White };
        // 150 units is about 39.7 mm. With a top of 20 the code ends at 170, inside the 189-unit
        // height.
        var qrImage = new Image { Source = Qr(Payload(spool)), Width = 150, Height = 150 };
        FixedPage.SetLeft(qrImage, 8); FixedPage.SetTop(qrImage, 20);
        page.Children.Add(qrImage);
        var text = new StackPanel { Width = 204 };
        text.Children.Add(Ui.Text(spool.Id, 19, System.Windows.Media.Brushes.Black));
        text.Children.Add(Ui.Text(spool.Brand, 15, System.Windows.Media.Brushes.Black));
        text.Children.Add(Ui.Text(spool.Material + " · " + spool.ColorLabel, 13, System.Windows.Media.Brushes.Black));
        text.Children.Add(Ui.Text(spool.Variant ?? "", 12, System.Windows.Media.Brushes.Black));
        text.Children.Add(Ui.Text(Ui.N(spool.Diameter) + " mm", 12, System.Windows.Media.Brushes.Black));
        text.Children.Add(Ui.Text("Filament Lite", 10, System.Windows.Media.Brushes.Gray));
        // The text column starts at 165, which is 7 units right of the code's edge (8 + 150). Its
        // 204-unit width ends at 369, inside the 378-unit page.
        FixedPage.SetLeft(text, 165); FixedPage.SetTop(text, 18);
        page.Children.Add(text);
        return page;
    }
    public static FixedDocument Document(Spool spool)
    {
        // Page size is set to the label size so the paginator does not fall back to a default
        // paper size.
        var page = Page(spool); var document = new FixedDocument(); document.DocumentPaginator.PageSize = new Size(page.Width, page.Height);
        var content = new PageContent(); ((System.Windows.Markup.IAddChild)content).AddChild(page); document.Pages.Add(content); return document;
    }
    public LabelWindow(Spool spool)
    {
        Ui.Prepare(this, L.T("Prindieelvaade"), 700, 440);
        var panel = new DockPanel { Margin = new Thickness(20) }; Content = panel;
        var help = Ui.Text(L.T("QR sisaldab pooli ID-d ja püsivaid andmeid. Hetkejääki vaata programmist.") + "\n" + L.T("Leht: 100 × 50 mm. Vali printeris sama paberimõõt."), 13, Ui.Muted); help.Margin = new Thickness(0, 0, 0, 16); DockPanel.SetDock(help, Dock.Top); panel.Children.Add(help);
        var actions = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) }; DockPanel.SetDock(actions, Dock.Bottom); panel.Children.Add(actions);
        var print = Ui.Button("Prindi", true); var close = Ui.Button("Sulge", false); actions.Children.Add(print); actions.Children.Add(close);
        close.Click += delegate { Close(); };
        // The preview gets its own page. A WPF element can have only one parent, so printing
        // builds a fresh page through Document instead of reusing this one.
        var page = Page(spool);
        var preview = Ui.Card(page, new Thickness(0)); preview.Width = page.Width; preview.Height = page.Height; preview.HorizontalAlignment = System.Windows.HorizontalAlignment.Center; preview.VerticalAlignment = System.Windows.VerticalAlignment.Center; panel.Children.Add(preview);
        // The print ticket asks for the page's own 100 × 50 mm media, in 1/96-inch units.
        print.Click += delegate { Ui.Run(() => { var dlg = new PrintDialog(); dlg.PrintTicket = new PrintTicket { PageMediaSize = new PageMediaSize(page.Width, page.Height), PageOrientation = PageOrientation.Portrait }; if (dlg.ShowDialog() ?? false) dlg.PrintDocument(Document(spool).DocumentPaginator, "Filament Lite " + spool.Id); }); };
    }
}
}
