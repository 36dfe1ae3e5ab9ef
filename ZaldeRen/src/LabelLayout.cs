/*
 * Lays out labels as WPF canvases in device-independent units and tiles copies onto fixed pages.
 * CreateLabel puts the work number at the top, the cached QR image at the left and the detail text
 * beside it. It shrinks fonts to fit and throws InvalidOperationException when the label is too
 * small. Document works out the page count and the position of each copy.
 */
#nullable enable

using System; using System.Windows; using System.Windows.Controls; using System.Windows.Documents; using System.Windows.Media; using System.Windows.Shapes;

namespace ZaldeRen;
public static class LabelLayout
{
    /// <summary>
    /// Converts millimetres to WPF units at 96 per inch, e.g. 25.4 mm gives 96.
    /// </summary>
    public static double Dip(double mm) => mm * 96.0 / 25.4;
    /// <summary>
    /// Leaves 14 mm of height for the number line and margins, and takes at most 43% of the width.
    /// Example: a 70×36 mm label gives min(22, 30.1) = 22 mm.
    /// </summary>
    public static double QrSideMm(LabelFormat format) =>
        Math.Min(format.HeightMm - 14, format.WidthMm * 0.43);

    public static Canvas CreateLabel(LabelContent content, LabelFormat format, bool cutLine)
    {
        var width = Dip(format.WidthMm);
        var height = Dip(format.HeightMm);
        var pad = Dip(3);
        var qrSide = Dip(QrSideMm(format));
        // Rejects modules smaller than 0.3 mm. Example: 22 mm over 33 modules is 0.67 mm and
        // passes; over 77 modules it is 0.29 mm and throws.
        if (QrSideMm(format) / content.Matrix.Count < 0.3)
            throw new InvalidOperationException(L.T("QR-kood on selle mõõdu jaoks liiga tihe. Vali suurem kleeps või vähem andmevälju."));

        var canvas = new Canvas { Width = width, Height = height, Background = Brushes.White };
        // The dashed cut outline runs along the label's own edge, so labels laid out side by side
        // show where to cut.
        if (cutLine) canvas.Children.Add(new Rectangle
        {
            Width = width,
            Height = height,
            Stroke = Brushes.Gray,
            StrokeThickness = 0.5,
            StrokeDashArray = new DoubleCollection { 3, 3 }
        });

        var number = new TextBlock
        {
            Text = content.TrNo,
            FontFamily = new FontFamily("Segoe UI"),
            FontWeight = FontWeights.Bold,
            Foreground = Brushes.Black,
            FontSize = 16,
            TextWrapping = TextWrapping.NoWrap
        };
        // Measures at the natural 16 pt size. If the text is too wide, the font is scaled in
        // proportion, but never below 10. Example: 242 units available and 300 measured gives 16 ×
        // 242 / 300 ≈ 12.9.
        number.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        if (number.DesiredSize.Width > width - 2 * pad)
            number.FontSize = Math.Max(10, 16 * (width - 2 * pad) / number.DesiredSize.Width);
        number.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        // Measures again after scaling; the 0.1 tolerance absorbs rounding, and text still too
        // wide at 10 pt throws.
        if (number.DesiredSize.Width > width - 2 * pad + 0.1)
            throw new InvalidOperationException(L.T("Tekst ei mahu kleepsule. Vali suurem mõõt või vähem andmevälju."));
        Canvas.SetLeft(number, pad);
        Canvas.SetTop(number, Dip(2));
        canvas.Children.Add(number);

        var qr = new Image { Source = content.QrImage(), Width = qrSide, Height = qrSide, Stretch = Stretch.Fill };
        RenderOptions.SetEdgeMode(qr, EdgeMode.Aliased);
        Canvas.SetLeft(qr, pad);
        // The QR code starts 10 mm down, below the number line.
        Canvas.SetTop(qr, Dip(10));
        canvas.Children.Add(qr);

        var textLeft = pad + qrSide + Dip(2);
        var textWidth = width - textLeft - pad;
        // The detail text runs from 10 mm down to 2 mm above the bottom edge.
        var maxTextHeight = height - Dip(12);
        var details = new TextBlock
        {
            Text = content.Details,
            Width = textWidth,
            FontFamily = new FontFamily("Segoe UI"),
            Foreground = Brushes.Black,
            TextWrapping = TextWrapping.Wrap
        };
        var fit = false;
        // Tries 12 pt down to 9 pt in 0.5 steps and keeps the first size that fits. Measuring with
        // a fixed width makes wrapping count toward the height.
        for (double size = 12; size >= 9; size -= .5)
        {
            details.FontSize = size;
            details.Measure(new Size(textWidth, double.PositiveInfinity));
            if (details.DesiredSize.Height <= maxTextHeight) { fit = true; break; }
        }
        if (!fit)
            throw new InvalidOperationException(L.T("Tekst ei mahu kleepsule. Vali suurem mõõt või vähem andmevälju."));
        Canvas.SetLeft(details, textLeft);
        Canvas.SetTop(details, Dip(10));
        canvas.Children.Add(details);
        return canvas;
    }

    public static FixedDocument Document(LabelContent content, LabelFormat format, bool a4, int copies, int first, bool cutLines)
    {
        // On A4 each page holds the format's full capacity; a label printer gets one label per
        // page.
        var perPage = a4 ? format.Capacity : 1;
        // first is the 1-based slot on the first page where printing starts. The exception names
        // copies even when first is the bad value.
        if (copies < 1 || copies > 100 || first < 1 || first > perPage) throw new ArgumentOutOfRangeException(nameof(copies));
        var document = new FixedDocument();
        // Ceiling of (skipped slots + copies) / perPage. Example: capacity 8, first 6, copies 5
        // gives (5 + 5 + 7) / 8 = 2 pages, filling global slots 5 to 9.
        var pages = ((first - 1) + copies + perPage - 1) / perPage;
        var pageW = Dip(a4 ? 210 : format.WidthMm);
        var pageH = Dip(a4 ? 297 : format.HeightMm);
        document.DocumentPaginator.PageSize = new Size(pageW, pageH);
        for (int p = 0; p < pages; p++)
        {
            var page = new FixedPage { Width = pageW, Height = pageH, Background = Brushes.White };
            for (int slot = 0; slot < perPage; slot++)
            {
                // number is the slot index counted across all pages; only indices from first-1 up
                // to first-1+copies, exclusive, get a label.
                var number = p * perPage + slot;
                if (number < first - 1 || number >= first - 1 + copies) continue;
                // A fresh canvas is built per slot because a WPF element can have only one parent.
                // Cut lines appear only on A4.
                var label = CreateLabel(content, format, a4 && cutLines);
                // Column is slot % Columns and row is slot / Columns. Columns are spaced by width
                // plus gap, rows by height alone. Example: 3 columns and slot 4 sit in column 1,
                // row 1.
                FixedPage.SetLeft(label, a4 ? Dip(format.LeftMm + (slot % format.Columns) * (format.WidthMm + format.GapMm)) : 0);
                FixedPage.SetTop(label, a4 ? Dip(format.TopMm + (slot / format.Columns) * format.HeightMm) : 0);
                page.Children.Add(label);
            }
            var pageContent = new PageContent();
            ((System.Windows.Markup.IAddChild)pageContent).AddChild(page);
            document.Pages.Add(pageContent);
        }
        return document;
    }
}
