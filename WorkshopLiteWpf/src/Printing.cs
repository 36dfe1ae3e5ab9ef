/*
 * Builds a printable A4 repair-intake form in Estonian, English or Russian, shows it in a WPF
 * preview window and sends it to a printer. Intake feeds localized labels and record values, in
 * top-to-bottom order, into A4Builder. A4Builder stacks text blocks and ruled fields down fixed
 * pages by moving a vertical cursor, and opens a new page when content would pass its bottom
 * limit. Finish then stamps footers and lays out every page. Preview hosts the document and routes
 * both its button and the Print command to PrintA4, which insists on A4 media and wraps the pages
 * in A4PrintPaginator so each one is scaled into the printer's imageable area.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

public static class SuitePrinting
{
    /// <summary>
    /// WPF units are 1/96 inch, so 210 mm / 25.4 × 96 ≈ 793.70 and 297 mm ≈ 1122.52; the builder,
    /// paginator and A4 check all measure against these two values.
    /// </summary>
    public const double A4Width = 793.7007874; // 210 mm
    public const double A4Height = 1122.519685; // 297 mm

    /// <summary>
    /// Only "en" and "ru" select their strings; any other code, including null, falls back to the
    /// Estonian text.
    /// </summary>
    public static string T(string lang, string et, string en, string ru)
    {
        return lang == "en" ? en : (lang == "ru" ? ru : et);
    }
    /// <summary>
    /// Registration and VAT numbers get a localized prefix only when present, and blank entries are
    /// dropped before joining, so no separator is doubled. For example, in English with
    /// registration "123", phone "555" and the rest blank, the result is "Reg. no. 123  |  555". A
    /// null profile is replaced by a new default IntakeProfile.
    /// </summary>
    public static string CompanyContact(IntakeProfile profile, string lang)
    {
        profile = profile ?? new IntakeProfile();
        string sep = "  |  ";
        string[] parts = {
            (string.IsNullOrWhiteSpace(profile.RegistrationCode) ? "" : T(lang,"Reg nr ","Reg. no. ","Рег. № ") + profile.RegistrationCode),
            (string.IsNullOrWhiteSpace(profile.VatNumber) ? "" : T(lang,"KMKR ","VAT ","НДС ") + profile.VatNumber),
            profile.Address,
            profile.Phone,
            profile.Email,
            profile.Website
        };
        return string.Join(sep, parts.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray());
    }
    /// <summary>
    /// The Estonian culture uses a comma decimal separator, so 12.5 becomes "12,50 €" whatever the
    /// UI language is.
    /// </summary>
    private static string Money(decimal value)
    {
        return value.ToString("0.00", CultureInfo.GetCultureInfo("et-EE")) + " €";
    }

    /// <summary>
    /// The order of builder calls below is the order on the page. A null record throws, while null
    /// profile or details are replaced by defaults. The Vehicle flag switches the title, the model
    /// label, the registration/mileage row and the VIN/serial label.
    /// </summary>
    public static FixedDocument Intake(IntakeRecord record, IntakeProfile profile, string lang)
    {
        if (record == null) throw new ArgumentNullException("record");
        profile = profile ?? new IntakeProfile();
        var d = record.Details ?? new IntakeDetails();
        // The job number becomes the reference shown in continuation headers and footers, with
        // null turned into an empty string.
        var b = new A4Builder(record.Number ?? "", lang);
        b.Brand(profile.Company, CompanyContact(profile, lang));
        b.Text(T(lang, record.Vehicle ? "Sõiduki vastuvõtuleht" : "Masina vastuvõtuleht",
               record.Vehicle ? "Vehicle intake form" : "Equipment intake form",
               record.Vehicle ? "Акт приёма автомобиля" : "Акт приёма оборудования"), 26, true, 9);
        b.Text(T(lang, "Vastuvõtt defekteerimiseks või remondiks", "Received for diagnosis or repair", "Приём на диагностику или ремонт"), 11, false, 10);
        // Ordinary rows use a 29-unit minimum height; the customer's fault description gets 44 so
        // there is more space under it.
        b.Fields(T(lang, "Tellimuse nr", "Job number", "Заказ"), record.Number,
                 T(lang, "Vastuvõtu kuupäev", "Date received", "Дата приёма"), record.Date, 29);
        b.Field(T(lang, "Klient / ettevõte", "Customer / company", "Клиент / компания"),
                string.Join(" / ", new[] { record.Client, record.Company }.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray()), 29);
        b.Fields(T(lang, "Telefon", "Phone", "Телефон"), record.Phone, "E-mail", d.Email, 29);
        b.Field(T(lang, record.Vehicle ? "Sõiduk / mudel" : "Masina liik / tootja / mudel",
                  record.Vehicle ? "Vehicle / model" : "Equipment type / make / model",
                  record.Vehicle ? "Автомобиль / модель" : "Тип / производитель / модель"),
                string.Join(" / ", new[] { d.EquipmentType, record.Equipment }.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray()), 29);
        // The registration and mileage row is added only for vehicles.
        if (record.Vehicle) b.Fields(T(lang,"Registreerimisnumber","Registration","Регистрационный номер"), record.Registration,
                                     T(lang,"Läbisõit","Mileage","Пробег"), record.Mileage, 29);
        b.Field(record.Vehicle ? "VIN" : T(lang,"Seerianumber","Serial number","Серийный номер"), record.Serial, 29);
        b.Field(T(lang, "Kaasas olevad tarvikud", "Included accessories", "Переданные принадлежности"), d.Accessories, 29);
        b.Field(T(lang, "Välised kahjustused / puuduvad osad", "Visible damage / missing parts", "Внешние повреждения / отсутствующие детали"), d.Damage, 29);
        b.Field(T(lang, "Vea kirjeldus kliendi sõnul", "Fault reported by customer", "Неисправность со слов клиента"), record.Fault, 44);
        b.Text(T(lang, "Vastuvõtu ja remondi tingimused", "Intake and repair terms", "Условия приёма и ремонта"), 13, true, 7);
        // The noun is spliced into term 3 in the Estonian and English strings only; the Russian
        // text uses its own fixed wording.
        string what = T(lang, record.Vehicle ? "sõiduk" : "masin", record.Vehicle ? "vehicle" : "equipment", record.Vehicle ? "автомобиль" : "оборудование");
        // Fee amounts pass through Money and the storage period is inserted as a plain number, so
        // the terms always match the current profile values.
        string[] terms = {
            T(lang, "1. Defekteerimine " + Money(profile.DiagnosisFee) + ". Rikke tuvastamise tasu kehtib ka remondist loobumisel. Klient lubab selleks vajaliku lahtivõtmise.",
                    "1. Diagnosis " + Money(profile.DiagnosisFee) + ". The fee also applies if repair is declined. The customer authorises dismantling necessary for diagnosis.",
                    "1. Диагностика " + Money(profile.DiagnosisFee) + ". Плата взимается и при отказе от ремонта. Клиент разрешает необходимую для диагностики разборку."),
            T(lang, "2. Remont kokkuleppel. Remonditööd, varuosad ja kogumaksumus kooskõlastatakse enne remondi alustamist. Lisatööd tehakse üksnes kliendi nõusolekul.",
                    "2. Repair by agreement. Work, parts and the total price are agreed before repair. Additional work requires the customer's consent.",
                    "2. Ремонт по согласованию. Работы, запчасти и общая стоимость согласуются до начала ремонта. Дополнительные работы выполняются только с согласия клиента."),
            T(lang, "3. Remondist loobumine. Defekteerimiseks lahti võetud " + what + " tagastatakse lahtivõetuna koos selle juurde kuuluvate osadega.",
                    "3. Declining repair. Dismantled " + what + " is returned disassembled together with its parts.",
                    "3. Отказ от ремонта. Разобранное для диагностики изделие возвращается в разобранном виде вместе с его деталями."),
            T(lang, "4. Eraldi kokkupanek " + Money(profile.AssemblyFee) + ". Kliendi eraldi soovil, kui tehniline seisukord seda võimaldab. Tasu lisandub defekteerimistasule. Kokkupanek ei tähenda rikke kõrvaldamist.",
                    "4. Reassembly " + Money(profile.AssemblyFee) + ". Available at the customer's separate request if technically possible. This fee is additional to diagnosis. Reassembly does not mean the fault has been repaired.",
                    "4. Сборка " + Money(profile.AssemblyFee) + ". По отдельной просьбе клиента, если это технически возможно. Плата добавляется к диагностике. Сборка не означает устранения неисправности."),
            T(lang, "5. Järeletulemine hiljemalt " + profile.StorageMonths + " kuu jooksul alates järeletulemise teate kättesaamisest. Teade saadetakse kliendi antud telefonile või e-postile. Tähtaja ületamisel saadetakse meeldetuletus ja antakse täiendav mõistlik tähtaeg. Omand ei lähe töökojale üle ning eset ei utiliseerita automaatselt.",
                    "5. Collect within " + profile.StorageMonths + " months of receiving the collection notice, sent to the supplied phone number or email. If overdue, a reminder and an additional reasonable deadline are provided. Ownership does not transfer to the workshop and the item is not automatically disposed of.",
                    "5. Забрать изделие в течение " + profile.StorageMonths + " месяцев с получения уведомления по указанному телефону или электронной почте. При просрочке направляется напоминание и предоставляется дополнительный разумный срок. Право собственности не переходит мастерской, автоматическая утилизация не производится."),
            T(lang, "6. Tasumine ja väljastamine. Tasutakse tagastamisel, kui pole kokku lepitud hilisemas maksetähtajas. Kokkuleppel väljastatakse ese enne tasumist ja tähtaeg märgitakse arvele. Eespool nimetatud tasud on lõpphinnad.",
                    "6. Payment and collection. Payment is due at collection unless a later due date is agreed. By agreement, the item may be released before payment; the due date is stated on the invoice. The fees above are final prices.",
                    "6. Оплата и выдача. Оплата при выдаче, если не согласован более поздний срок. По соглашению изделие выдаётся до оплаты, срок указывается в счёте. Указанные выше цены являются окончательными.")
        };
        // Each term is its own text block, so a long term can still split across pages through
        // Text.
        foreach (string t in terms) b.Text(t, 13.3, false, 6);
        b.Text(T(lang, "Töökoja vastutusel oleva töö puuduse kõrvaldamine on kliendile tasuta. Tingimused ei piira kliendi seadusest tulenevaid õigusi.",
                      "Defects in the workshop's work for which it is responsible are remedied free of charge. These terms do not restrict the customer's statutory rights.",
                      "Недостатки работ, за которые отвечает мастерская, устраняются бесплатно. Условия не ограничивают законные права клиента."), 10.5, false, 7);
        // With PayLater set, the due date is appended exactly as stored; otherwise payment on
        // collection is printed.
        b.Field(T(lang, "Tasumine", "Payment", "Оплата"), d.PayLater ? T(lang, "Hiljem arve alusel. Maksetähtaeg: ", "Later by invoice. Due date: ", "Позже по счёту. Срок оплаты: ") + d.DueDate : T(lang, "Masina tagastamisel", "On collection", "При выдаче"), 29);
        b.Text(T(lang, "Kinnitan andmete õigsust, olen tingimustega enne töö tellimist tutvunud ning nõustun nendega.", "I confirm the information is correct and that I read and accepted these terms before ordering the work.", "Подтверждаю правильность данных, ознакомление с условиями до заказа работ и согласие с ними."), 11, false, 6);
        // Empty values leave only the label and rule, giving blank lines to sign on; the taller 35
        // minimum leaves room for a signature.
        b.Fields(T(lang, "Kliendi allkiri", "Customer signature", "Подпись клиента"), "",
                 T(lang, "Vastuvõtja nimi ja allkiri", "Received by / signature", "Принял / подпись"), "", 35);
        b.Text(T(lang, "Kliendile antakse vastuvõtulehe koopia.", "The customer receives a copy of this form.", "Клиенту выдаётся копия акта."), 10, false, 0);
        // Finish must come last because the footers need the final page count.
        return b.Finish();
    }

    /// <summary>
    /// Opens a modal preview centred on the owner. The toolbar button and the window-level Print
    /// command share doPrint, so both run the A4-checked path. Any exception from PrintA4,
    /// including the non-A4 rejection, is shown in a message box with a localized prefix instead of
    /// escaping.
    /// </summary>
    public static void Preview(Window owner, FixedDocument document, string title, string lang)
    {
        var w = new Window { Title = title, Width = 980, Height = 850, Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        var panel = new DockPanel(); w.Content = panel;
        var bar = new WrapPanel { Margin = new Thickness(12) }; DockPanel.SetDock(bar, Dock.Top); panel.Children.Add(bar);
        var print = new Button { Content = T(lang, "Prindi A4…", "Print A4…", "Печать A4…"),
                                 Padding = new Thickness(18, 8, 18, 8), Margin = new Thickness(0, 0, 12, 0) };
        bar.Children.Add(print);
        bar.Children.Add(new TextBlock { Text = T(lang, "Vali A4-printer või Microsoft Print to PDF.",
                                                       "Choose an A4 printer or Microsoft Print to PDF.",
                                                       "Выберите принтер A4 или Microsoft Print to PDF."),
                                         VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap });
        var viewer = new DocumentViewer { Document = document };
        panel.Children.Add(viewer);
        Action doPrint = delegate {
            try { PrintA4(w, document, title); }
            catch (Exception ex) { MessageBox.Show(w, T(lang, "Printimine ebaõnnestus.\n", "Printing failed.\n", "Ошибка печати.\n") + ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error); }
        };
        print.Click += delegate { doPrint(); };
        // The binding always reports the command as executable and marks it handled, so a Print
        // command that reaches the window runs doPrint.
        w.CommandBindings.Add(new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Print,
            delegate(object s, System.Windows.Input.ExecutedRoutedEventArgs e) { e.Handled = true; doPrint(); },
            delegate(object s, System.Windows.Input.CanExecuteRoutedEventArgs e) { e.CanExecute = true; e.Handled = true; }));
        // ShowDialog blocks until the preview window is closed.
        w.ShowDialog();
    }

    /// <summary>
    /// A4 portrait is requested before the dialog opens and forced again on a clone of the user's
    /// ticket afterwards. The queue then validates the merged ticket, so the media size checked
    /// below is what the driver will actually use. Cancelling the dialog returns without printing.
    /// </summary>
    public static void PrintA4(Window owner, FixedDocument doc, string title)
    {
        var dlg = new PrintDialog();
        dlg.PrintTicket = new PrintTicket { PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4), PageOrientation = PageOrientation.Portrait };
        if (dlg.ShowDialog() != true) return;
        PrintTicket selected = dlg.PrintTicket.Clone();
        selected.PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4);
        selected.PageOrientation = PageOrientation.Portrait;
        PrintTicket merged = dlg.PrintQueue.MergeAndValidatePrintTicket(dlg.PrintTicket, selected).ValidatedPrintTicket;
        PageMediaSize media = merged.PageMediaSize;
        // A tolerance of 5 units (about 1.3 mm) allows for driver rounding; anything else, or
        // missing dimensions, throws, and Preview reports that to the user.
        if (media == null || media.Width == null || media.Height == null || Math.Abs(media.Width.Value - A4Width) > 5 || Math.Abs(media.Height.Value - A4Height) > 5)
            throw new InvalidOperationException("A4 (210 × 297 mm) printer required.");
        dlg.PrintTicket = merged;
        // The imageable area is read for the validated ticket and handed to the paginator, which
        // falls back to the full A4 sheet when the area is null.
        PageImageableArea area = dlg.PrintQueue.GetPrintCapabilities(merged).PageImageableArea;
        dlg.PrintDocument(new A4PrintPaginator(doc.DocumentPaginator, area), title);
    }
}

/// <summary>Draws each A4 page into the printer's real imageable area.</summary>
public sealed class A4PrintPaginator : DocumentPaginator
{
    private readonly DocumentPaginator source;
    private readonly PageImageableArea area;
    public A4PrintPaginator(DocumentPaginator source, PageImageableArea area) { this.source = source; this.area = area; }
    /// <summary>
    /// Missing pages pass through unchanged. The scale is capped at 1, so pages only shrink and are
    /// centred in the printable area. For an extent of 760 × 1090, the scale is min(760/793.7,
    /// 1090/1122.5) ≈ 0.9575. The scaled height is about 1074.8, so the page is shifted down by oy
    /// + (1090 − 1074.8)/2 ≈ oy + 7.6.
    /// </summary>
    public override DocumentPage GetPage(int number)
    {
        DocumentPage page = source.GetPage(number);
        if (page == DocumentPage.Missing) return page;
        double ox = area == null ? 0 : area.OriginWidth;
        double oy = area == null ? 0 : area.OriginHeight;
        double w = area == null ? SuitePrinting.A4Width : area.ExtentWidth;
        double h = area == null ? SuitePrinting.A4Height : area.ExtentHeight;
        double scale = Math.Min(1, Math.Min(w / SuitePrinting.A4Width, h / SuitePrinting.A4Height));
        var visual = new DrawingVisual();
        using (DrawingContext dc = visual.RenderOpen())
        {
            dc.PushTransform(new TranslateTransform(ox + (w - SuitePrinting.A4Width * scale) / 2,
                                                    oy + (h - SuitePrinting.A4Height * scale) / 2));
            dc.PushTransform(new ScaleTransform(scale, scale));
            // The VisualBrush with Fill stretches the source page into an A4-sized rectangle, and
            // the two transforms pushed above then shrink and offset it.
            dc.DrawRectangle(new VisualBrush(page.Visual) { Stretch = System.Windows.Media.Stretch.Fill }, null,
                             new Rect(0, 0, SuitePrinting.A4Width, SuitePrinting.A4Height));
        }
        // The returned page reports the full A4 size as its bleed box and the imageable area as
        // its content box.
        return new DocumentPage(visual, new Size(SuitePrinting.A4Width, SuitePrinting.A4Height),
                                new Rect(0, 0, SuitePrinting.A4Width, SuitePrinting.A4Height),
                                new Rect(ox, oy, w, h));
    }
    /// <summary>
    /// Page count, size and source come straight from the wrapped paginator, so wrapping adds or
    /// removes no pages.
    /// </summary>
    public override bool IsPageCountValid { get { return source.IsPageCountValid; } }
    public override int PageCount { get { return source.PageCount; } }
    public override Size PageSize { get { return source.PageSize; } set { source.PageSize = value; } }
    public override IDocumentPaginatorSource Source { get { return source.Source; } }
}

/// <summary>Exact-size A4 composer.</summary>
public sealed class A4Builder
{
    /// <summary>
    /// A 48-unit (half-inch) margin on each side leaves a text width of 793.7 − 96 ≈ 697.7.
    /// </summary>
    private const double Margin = 48;
    private const double Width = SuitePrinting.A4Width - 2 * Margin;
    /// <summary>
    /// Body content must end above 1055; the area from there down to the page edge holds the
    /// footer, which Finish places at 1082.
    /// </summary>
    private const double Bottom = 1055;
    private readonly FixedDocument document = new FixedDocument();
    private readonly string reference;
    private readonly string lang;
    /// <summary>
    /// These hold the page currently being filled and the top of the next element on it; every
    /// placement method advances y by the height it used.
    /// </summary>
    private FixedPage page;
    private double y;

    /// <summary>
    /// Sets the paginator size to A4 and opens the first page, so there is always a current page
    /// before any content is added.
    /// </summary>
    public A4Builder(string reference, string lang)
    {
        this.reference = reference; this.lang = lang;
        document.DocumentPaginator.PageSize = new Size(SuitePrinting.A4Width, SuitePrinting.A4Height);
        NewPage();
    }
    /// <summary>
    /// Each page starts its content at y = 44. From the second page on, a bold "reference —
    /// continued" header is drawn first, which moves y to about 68 before any body text.
    /// </summary>
    private void NewPage()
    {
        page = new FixedPage { Width = SuitePrinting.A4Width, Height = SuitePrinting.A4Height, Background = Brushes.White };
        PageContent pc = new PageContent(); ((System.Windows.Markup.IAddChild)pc).AddChild(page); document.Pages.Add(pc);
        y = 44;
        if (document.Pages.Count > 1) Text(reference + " — " + SuitePrinting.T(lang, "järg", "continued", "продолжение"), 10, true, 12);
    }
    private void Place(UIElement element, double x, double top)
    {
        FixedPage.SetLeft(element, x); FixedPage.SetTop(element, top); page.Children.Add(element);
    }
    /// <summary>
    /// Measuring with unlimited height makes DesiredSize.Height the wrapped height at the given
    /// width. That is how every caller decides fit and spacing. Null text is treated as empty.
    /// </summary>
    private TextBlock Block(string text, double size, bool bold, double width)
    {
        var b = new TextBlock
        {
            Text = text ?? "", FontFamily = new FontFamily("Arial"),
            FontSize = size, FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
            Foreground = Brushes.Black, TextWrapping = TextWrapping.Wrap, Width = width, LineHeight = size * 1.2
        };
        b.Measure(new Size(width, double.PositiveInfinity));
        return b;
    }
    /// <summary>
    /// A page break happens only when the content would cross Bottom and the page already holds
    /// more than a header (y &gt; 90). On a fresh or continuation page, oversized content is placed
    /// anyway, so breaking again cannot loop.
    /// </summary>
    private void Room(double height)
    {
        if (y + height > Bottom && y > 90) NewPage();
    }
    /// <summary>
    /// Reserves space for the heading and detail together, capped at 965 (Bottom − 90, the most
    /// that fits below y = 90), so a heading is not left alone at the foot of a page.
    /// </summary>
    public void Pair(string heading, string detail)
    {
        double need = Block(heading, 12, true, Width).DesiredSize.Height + 3 + Block(detail, 11, false, Width).DesiredSize.Height + 12;
        Room(Math.Min(need, 965));
        Text(heading, 12, true, 3);
        Text(detail, 11, false, 12);
    }
    /// <summary>
    /// Text that fits is placed and followed by the given gap. Text under 965 tall moves to a new
    /// page whole. Taller text is split at the longest prefix that fits, found by binary search on
    /// character count. The gap after is added only after the last piece, and a do-while ensures
    /// empty text still places one block.
    /// </summary>
    public void Text(string text, double size, bool bold, double after)
    {
        string rest = text ?? "";
        do
        {
            TextBlock block = Block(rest, size, bold, Width);
            if (block.DesiredSize.Height <= Bottom - y)
            {
                Place(block, Margin, y); y += block.DesiredSize.Height + after; return;
            }
            if (block.DesiredSize.Height < 965) { NewPage(); continue; }
            int low = 1, high = rest.Length, best = 0;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                TextBlock candidate = Block(rest.Substring(0, mid), size, bold, Width);
                if (candidate.DesiredSize.Height <= Bottom - y) { best = mid; low = mid + 1; } else high = mid - 1;
            }
            // If not even one character fits in the space left, the search starts again on a fresh
            // page.
            if (best == 0) { NewPage(); continue; }
            // This searches the whole fitting prefix for its last space and cuts after it only if
            // it lies in the second half. For example, with best = 100, a space at 80 gives a cut
            // at 81, but a space at 30 keeps the cut at 100 and splits the word.
            int spaceAt = rest.LastIndexOf(' ', Math.Max(0, best - 1), best);
            if (spaceAt > best / 2) best = spaceAt + 1;
            TextBlock part = Block(rest.Substring(0, best), size, bold, Width);
            Place(part, Margin, y); y += part.DesiredSize.Height;
            rest = rest.Substring(best); NewPage();
        } while (rest.Length > 0);
    }
    /// <summary>
    /// A one-line row is 13.3 × 1.2 + 8 ≈ 24 units tall, so the minimum of 29 applies. The text
    /// sits 2 units below the row top and the grey rule 3 units above its bottom. Content over 965
    /// tall flows through Text instead, with no rule.
    /// </summary>
    public void Field(string label, string value, double min = 29)
    {
        string text = label + ": " + (value ?? "");
        TextBlock block = Block(text, 13.3, false, Width);
        if (block.DesiredSize.Height > 965) { Text(text, 13.3, false, 8); return; }
        double h = Math.Max(min, block.DesiredSize.Height + 8); Room(h);
        Place(block, Margin, y + 2);
        Place(new Line { X1 = 0, Y1 = h - 3, X2 = Width, Y2 = h - 3, Stroke = Brushes.Gray, StrokeThickness = .5 }, Margin, y);
        y += h;
    }
    /// <summary>
    /// The columns are (697.7 − 22)/2 ≈ 337.85 wide with a 22-unit gap, and the row takes the
    /// taller column's height. If that exceeds 965, both columns become separate full-width Field
    /// rows.
    /// </summary>
    public void Fields(string leftLabel, string leftValue, string rightLabel, string rightValue, double min = 29)
    {
        double half = (Width - 22) / 2;
        TextBlock left = Block(leftLabel + ": " + (leftValue ?? ""), 13.3, false, half), right = Block(rightLabel + ": " + (rightValue ?? ""), 13.3, false, half);
        double h = Math.Max(min, Math.Max(left.DesiredSize.Height, right.DesiredSize.Height) + 8);
        if (h > 965) { Field(leftLabel, leftValue, min); Field(rightLabel, rightValue, min); return; }
        Room(h);
        Place(left, Margin, y + 2); Place(right, Margin + half + 22, y + 2);
        foreach (double x in new[] { Margin, Margin + half + 22 })
            Place(new Line { X1 = 0, Y1 = h - 3, X2 = half, Y2 = h - 3, Stroke = Brushes.Gray, StrokeThickness = .5 }, x, y);
        y += h;
    }
    /// <summary>
    /// The 78-unit logo sits at the left, with the name and contact lines starting 98 units to its
    /// right. The cursor advances by at least 88 so the logo clears the next element even when the
    /// text is short.
    /// </summary>
    public void Brand(string company, string contact)
    {
        Room(100);
        Place(new GearMark { Width = 78, Height = 78 }, Margin, y);
        TextBlock name = Block(string.IsNullOrWhiteSpace(company) ? "" : company, 24, true, Width - 100);
        Place(name, Margin + 98, y + 3);
        TextBlock details = Block(contact, 11, false, Width - 100);
        Place(details, Margin + 98, y + name.DesiredSize.Height + 10);
        y += Math.Max(88, name.DesiredSize.Height + details.DesiredSize.Height + 20);
    }
    /// <summary>
    /// Footers are added here because only now is the page count known; calling Finish again would
    /// add a second set. Each page is measured, arranged and updated so its visual is laid out
    /// before it is viewed or drawn through the print paginator's VisualBrush.
    /// </summary>
    public FixedDocument Finish()
    {
        for (int i = 0; i < document.Pages.Count; i++)
        {
            FixedPage current = document.Pages[i].Child;
            TextBlock left = Block(reference, 9, false, Width - 100);
            FixedPage.SetLeft(left, Margin); FixedPage.SetTop(left, 1082); current.Children.Add(left);
            TextBlock right = Block((i + 1) + " / " + document.Pages.Count, 9, false, 75);
            right.TextAlignment = TextAlignment.Right;
            FixedPage.SetLeft(right, SuitePrinting.A4Width - Margin - 75); FixedPage.SetTop(right, 1082); current.Children.Add(right);
            current.Measure(new Size(current.Width, current.Height)); current.Arrange(new Rect(0, 0, current.Width, current.Height)); current.UpdateLayout();
        }
        return document;
    }
}

/// <summary>
/// Draws the gear logo in a 112 × 112 design space scaled to the element's actual size. The outline
/// is one closed figure of 16 teeth, each tracing five points between the root radius 44 and the
/// tip radius 53 at fixed fractions of its 22.5° sector. It is filled white, then overlaid with
/// three rings (38, the thicker 31.5, and 13) and six spokes made of line pairs 0.1 radian either
/// side of each 60° direction, running from radius 15 to 29. The final Pop removes the scale
/// transform pushed at the start.
/// </summary>
public sealed class GearMark : FrameworkElement
{
    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);
        dc.PushTransform(new ScaleTransform(ActualWidth / 112.0, ActualHeight / 112.0));
        StreamGeometry geometry = new StreamGeometry();
        using (StreamGeometryContext ctx = geometry.Open())
        {
            bool first = true;
            for (int tooth = 0; tooth < 16; tooth++)
            {
                double[] t = { 0.0, 0.19, 0.27, 0.7, 0.78 }; double[] r = { 44, 44, 53, 53, 44 };
                for (int point = 0; point < t.Length; point++)
                {
                    double angle = (tooth + t[point]) * Math.PI * 2 / 16;
                    Point p = new Point(56 + Math.Cos(angle) * r[point], 56 + Math.Sin(angle) * r[point]);
                    if (first) { ctx.BeginFigure(p, true, true); first = false; } else ctx.LineTo(p, true, false);
                }
            }
        }
        dc.DrawGeometry(Brushes.White, new Pen(Brushes.Black, 1.8), geometry);
        foreach (double radius in new double[] { 38, 31.5, 13 })
            dc.DrawEllipse(null, new Pen(Brushes.Black, radius == 31.5 ? 2.6 : 1.4), new Point(56, 56), radius, radius);
        for (int spoke = 0; spoke < 6; spoke++)
        foreach (double offset in new[] { -.1, .1 })
        {
            double angle = spoke * Math.PI / 3 + offset;
            dc.DrawLine(new Pen(Brushes.Black, 1), new Point(56 + Math.Cos(angle) * 15, 56 + Math.Sin(angle) * 15),
                        new Point(56 + Math.Cos(angle) * 29, 56 + Math.Sin(angle) * 29));
        }
        dc.Pop();
    }
}
