/*
 * Three WPF pieces are built entirely in code: an intake dialog, a company-profile dialog, and a
 * price panel for a job. The intake dialog edits a record's intake details together with a
 * reusable company profile. The company-profile dialog hands the edited profile to a save action
 * supplied by the caller. The price panel switches a job price between labour-only and
 * manual-total entry. All visible text goes through SuitePrinting.T, which picks an Estonian,
 * English or Russian variant by a language string. Both dialogs edit copies of the profile they
 * receive and close by setting DialogResult; CompanyProfileEditor checks its fees with
 * JobPriceEditor.Parse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Results are left in the public fields Profile, Details and ProfileChanged; Save fills them in
/// before it sets DialogResult to true, and Cancel leaves ProfileChanged at its default false.
/// </summary>
public sealed class IntakeEditor : Window
{
    readonly string lang; readonly StackPanel fields = new StackPanel();
    /// <summary>
    /// Profile and Details start as Copy() results of the constructor arguments, and Save
    /// overwrites them from the boxes.
    /// </summary>
    public IntakeProfile Profile; public IntakeDetails Details; public bool ProfileChanged;
    /// <summary>
    /// Snapshot of the profile as it was when the dialog opened; Save compares every edited profile
    /// field against it to decide ProfileChanged.
    /// </summary>
    readonly IntakeProfile initialProfile;
    TextBox email, type, accessories, damage, due;
    TextBox company, registrationCode, vatNumber, address, phone, mail, website;
    TextBox diagnosis, assembly, months; CheckBox later;
    /// <summary>
    /// Picks the text for the current language; each caption is supplied in all three languages.
    /// </summary>
    string T(string et, string en, string ru) { return SuitePrinting.T(lang, et, en, ru); }
    /// <summary>
    /// Appends a caption and a text box to parent and returns the box, so the constructor can keep
    /// a field for each input. Multi-line boxes accept Enter, allow 10000 characters and start at
    /// 55 pixels high; single-line boxes are capped at 240 characters. A null value is shown as an
    /// empty box.
    /// </summary>
    TextBox Row(Panel parent, string title, string value, bool multi = false)
    {
        parent.Children.Add(new TextBlock { Text = title, Margin = new Thickness(0, 9, 0, 4), FontWeight = FontWeights.SemiBold });
        TextBox box = new TextBox { Text = value ?? "", Padding = new Thickness(8), MinHeight = 32, AcceptsReturn = multi,
            TextWrapping = TextWrapping.Wrap, MaxLength = multi ? 10000 : 240 };
        if (multi) box.MinHeight = 55;
        parent.Children.Add(box); return box;
    }
    public IntakeEditor(IntakeRecord record, IntakeProfile profile, string language)
    {
        lang = language; Profile = profile == null ? new IntakeProfile() : profile.Copy();
        // record must not be null, since its Details, Number, Equipment, Client and Phone are all
        // read; only missing Details are replaced with a new object.
        Details = record.Details == null ? new IntakeDetails() : record.Details.Copy();
        // Taken after the null check, so a null profile is compared against a fresh default
        // profile.
        initialProfile = Profile.Copy();
        Title = T("A4-vastuvõtuleht", "A4 intake form", "Акт приёма A4"); Width = 720; Height = 850; MinWidth = 480; MinHeight = 400;
        WindowStartupLocation = WindowStartupLocation.CenterOwner; FontFamily = new FontFamily("Segoe UI");
        DockPanel panel = new DockPanel { Margin = new Thickness(22) }; Content = panel;
        WrapPanel buttons = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 14, 0, 0) };
        // The button row is docked to the bottom before the scroll viewer is added, so the viewer,
        // as the last child, fills the remaining space and the buttons stay visible while the form
        // scrolls.
        DockPanel.SetDock(buttons, Dock.Bottom); panel.Children.Add(buttons);
        Button cancel = new Button { Content = T("Loobu", "Cancel", "Отмена"), Padding = new Thickness(16, 8, 16, 8), Margin = new Thickness(0, 0, 10, 0) };
        // Setting DialogResult closes the window when it was opened with ShowDialog.
        cancel.Click += delegate { DialogResult = false; }; buttons.Children.Add(cancel);
        Button preview = new Button { Name = "PreviewIntake", Content = T("Salvesta ja eelvaade", "Save and preview", "Сохранить и просмотреть"), Padding = new Thickness(16, 8, 16, 8) };
        // Save sets DialogResult only after validation passes; on invalid input the dialog stays
        // open.
        preview.Click += Save; buttons.Children.Add(preview);
        panel.Children.Add(new ScrollViewer { Content = fields, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        fields.Children.Add(new TextBlock { Text = record.Number + "  ·  " + record.Equipment, FontSize = 20, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        fields.Children.Add(new TextBlock { Text = record.Client + "  ·  " + record.Phone, Margin = new Thickness(0, 6, 0, 8), TextWrapping = TextWrapping.Wrap });
        fields.Children.Add(new TextBlock { Text = T("Masina ja kliendi põhiandmed võetakse salvestatud kirjest. Allpool saad täiendada vastuvõtulehte.",
            "Equipment and customer details come from the saved record. Add intake details below.",
            "Основные данные берутся из сохранённой записи. Дополните акт ниже."), TextWrapping = TextWrapping.Wrap });

        email = Row(fields, T("Kliendi e-post", "Customer email", "Эл. почта клиента"), Details.Email);
        // Only the Estonian caption depends on record.Vehicle; the English and Russian captions
        // are the same either way.
        type = Row(fields, T(record.Vehicle ? "Sõiduki liik" : "Masina liik", "Equipment type", "Тип оборудования"), Details.EquipmentType);
        accessories = Row(fields, T("Kaasas olevad tarvikud", "Included accessories", "Переданные принадлежности"), Details.Accessories, true);
        damage = Row(fields, T("Välised kahjustused / puuduvad osad", "Visible damage / missing parts", "Внешние повреждения / отсутствующие детали"), Details.Damage, true);
        later = new CheckBox { Content = T("Kokkuleppel tasumine hiljem arve alusel", "Agreed later payment by invoice", "Согласована оплата позже по счёту"), IsChecked = Details.PayLater, Margin = new Thickness(0, 15, 0, 2) };
        fields.Children.Add(later);
        due = Row(fields, T("Kokkulepitud maksetähtaeg (pp.kk.aaaa)", "Agreed due date (dd.MM.yyyy)", "Согласованный срок (дд.мм.гггг)"), Details.DueDate);
        // The due date box is editable only while later payment is checked, and the Click handler
        // keeps it in step. Text typed before unchecking stays in the box, but Save stores an
        // empty DueDate whenever PayLater is false.
        due.IsEnabled = Details.PayLater;
        later.Click += delegate { due.IsEnabled = later.IsChecked == true; };

        StackPanel profileFields = new StackPanel();
        // The expander opens by itself when no company name is stored yet, because Save refuses an
        // empty company name.
        Expander expander = new Expander { Header = T("Ettevõtte andmed ja vastuvõtutasud", "Company details and intake fees", "Реквизиты компании и плата за приём"), Content = profileFields, IsExpanded = string.IsNullOrWhiteSpace(Profile.Company), Margin = new Thickness(0, 18, 0, 0) };
        fields.Children.Add(expander);
        company = Row(profileFields, T("Ettevõtte nimi", "Company name", "Название компании"), Profile.Company);
        registrationCode = Row(profileFields, T("Registrikood", "Registration number", "Регистрационный номер"), Profile.RegistrationCode);
        vatNumber = Row(profileFields, T("KMKR number (kui on)", "VAT number (if applicable)", "Номер НДС (при наличии)"), Profile.VatNumber);
        address = Row(profileFields, T("Aadress", "Address", "Адрес"), Profile.Address);
        phone = Row(profileFields, T("Telefon", "Phone", "Телефон"), Profile.Phone);
        mail = Row(profileFields, "E-mail", Profile.Email);
        website = Row(profileFields, T("Veebileht", "Website", "Сайт"), Profile.Website);
        // Fees are shown in the current culture, so 25.5 may appear as "25,5"; Price turns commas
        // back into points, so the displayed text still parses.
        diagnosis = Row(profileFields, T("Defekteerimine, lõpphind (€)", "Diagnosis, final price (€)", "Диагностика, итоговая цена (€)"), Profile.DiagnosisFee.ToString(System.Globalization.CultureInfo.CurrentCulture));
        assembly = Row(profileFields, T("Eraldi kokkupanek, lõpphind (€)", "Separate reassembly, final price (€)", "Отдельная сборка, итоговая цена (€)"), Profile.AssemblyFee.ToString(System.Globalization.CultureInfo.CurrentCulture));
        months = Row(profileFields, T("Järeletulemise tähtaeg (kuudes)", "Collection deadline (months)", "Срок получения (месяцы)"), Profile.StorageMonths.ToString());
        profileFields.Children.Add(new TextBlock { Text = T("Ettevõtte andmed ja tasud jäetakse järgmiste vastuvõtulehtede jaoks meelde.",
            "Company details and fees are remembered for future intake forms.", "Реквизиты и цены сохраняются для следующих актов."),
            TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0,10,0,4)});
    }
    /// <summary>
    /// Trims the text, turns commas into points and parses it with the invariant culture, allowing
    /// only a decimal point. Signs and thousands separators make it fail: "12,50" gives 12.50,
    /// while "-3" and "1 000" are rejected. Accepted values lie from 0 to 100000, and null or blank
    /// text fails. JobPriceEditor.Parse differs here: it reads blank as 0 and allows up to 1000000.
    /// </summary>
    static bool Price(string text, out decimal value)
    {
        return decimal.TryParse((text ?? "").Trim().Replace(',', '.'), System.Globalization.NumberStyles.AllowDecimalPoint,
            System.Globalization.CultureInfo.InvariantCulture, out value) && value >= 0 && value <= 100000;
    }
    /// <summary>
    /// The steps run in order: validate the profile, validate the due date, write Details, write
    /// Profile, compute ProfileChanged, then attach a profile copy to Details and close. Nothing is
    /// written until both checks pass.
    /// </summary>
    void Save(object sender, RoutedEventArgs e)
    {
        decimal diagnosisValue, assemblyValue; int monthsValue;
        // The whole profile is validated even when the expander is collapsed, so an empty company
        // name blocks saving the intake details as well.
        if (string.IsNullOrWhiteSpace(company.Text) || !Price(diagnosis.Text, out diagnosisValue) || !Price(assembly.Text, out assemblyValue) || !int.TryParse(months.Text, out monthsValue) || monthsValue < 1 || monthsValue > 120)
        { MessageBox.Show(this, T("Sisesta ettevõtte nimi, korrektsed tasud ja tähtaeg 1–120 kuud.", "Enter a company name, valid fees and a deadline of 1–120 months.", "Укажите компанию, корректные цены и срок 1–120 месяцев.")); return; }
        DateTime parsedDue;
        // The date is checked only when later payment is chosen and the box is not blank, so a
        // blank due date is accepted. The exact dd.MM.yyyy pattern rejects one-digit days or
        // months. The parsed value is discarded, and the trimmed text is what gets stored.
        if (later.IsChecked == true && !string.IsNullOrWhiteSpace(due.Text) && !DateTime.TryParseExact(due.Text.Trim(), "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDue))
        { MessageBox.Show(this, T("Maksetähtaeg peab olema kujul pp.kk.aaaa.", "Use dd.MM.yyyy for the due date.", "Укажите дату в формате дд.мм.гггг.")); return; }
        Details.Email = email.Text.Trim(); Details.EquipmentType = type.Text.Trim(); Details.Accessories = accessories.Text.Trim();
        Details.Damage = damage.Text.Trim(); Details.PayLater = later.IsChecked == true; Details.DueDate = Details.PayLater ? due.Text.Trim() : "";

        Profile.Company = company.Text.Trim(); Profile.RegistrationCode = registrationCode.Text.Trim(); Profile.VatNumber = vatNumber.Text.Trim(); Profile.Address = address.Text.Trim(); Profile.Phone = phone.Text.Trim(); Profile.Email = mail.Text.Trim(); Profile.Website = website.Text.Trim();
        Profile.DiagnosisFee = diagnosisValue; Profile.AssemblyFee = assemblyValue; Profile.StorageMonths = monthsValue;
        // Comparison is field by field with ordinal string equality. Trimming alone can therefore
        // count as a change: a stored " X" saved as "X" sets ProfileChanged.
        ProfileChanged = Profile.RegistrationCode != initialProfile.RegistrationCode || Profile.VatNumber != initialProfile.VatNumber || Profile.Company != initialProfile.Company
            || Profile.Address != initialProfile.Address || Profile.Phone != initialProfile.Phone || Profile.Email != initialProfile.Email || Profile.Website != initialProfile.Website
            || Profile.DiagnosisFee != initialProfile.DiagnosisFee || Profile.AssemblyFee != initialProfile.AssemblyFee || Profile.StorageMonths != initialProfile.StorageMonths;
        // Details.Profile gets its own Copy, taken after all edits, so the intake details keep the
        // profile as it was saved.
        Details.Profile = Profile.Copy(); DialogResult = true;
    }
}

/// <summary>
/// Closes with DialogResult true only after the persist action returns without throwing.
/// </summary>
public sealed class CompanyProfileEditor : Window
{
    /// <summary>
    /// When fees is false the fee boxes are never created and stay null; Save then keeps the
    /// original fee values.
    /// </summary>
    readonly string lang; readonly Action<IntakeProfile> persist; readonly IntakeProfile original; readonly bool fees;
    TextBox company, registration, vat, address, phone, email, website, diagnosis, assembly, months;
    string T(string et, string en, string ru) { return SuitePrinting.T(lang, et, en, ru); }
    /// <summary>
    /// Gives each box a Name, caps it at 240 characters, and shows a null value as empty.
    /// </summary>
    TextBox Field(Panel panel, string name, string label, string value)
    {
        panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(0, 9, 0, 4), TextWrapping = TextWrapping.Wrap });
        TextBox box = new TextBox { Name = name, Text = value ?? "", Padding = new Thickness(8), MaxLength = 240 };
        panel.Children.Add(box); return box;
    }
    public CompanyProfileEditor(IntakeProfile profile, string language, Action<IntakeProfile> save, bool includeFees)
    {
        lang = language; persist = save; fees = includeFees; original = profile == null ? new IntakeProfile() : profile.Copy();
        Title = T("Ettevõtte andmed / A4", "Company details / A4", "Реквизиты компании / A4");
        // MaxHeight is limited to the work area height, so the 800-pixel default cannot push the
        // buttons off a smaller screen.
        Width = 650; Height = 800; MinWidth = 480; MinHeight = 420; MaxHeight = SystemParameters.WorkArea.Height;
        WindowStartupLocation = WindowStartupLocation.CenterOwner; FontFamily = new FontFamily("Segoe UI");
        DockPanel shell = new DockPanel { Margin = new Thickness(22) }; Content = shell;
        WrapPanel footer = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
        DockPanel.SetDock(footer, Dock.Bottom); shell.Children.Add(footer);
        Button cancel = new Button { Content = T("Loobu", "Cancel", "Отмена"), Padding = new Thickness(16, 8, 16, 8), Margin = new Thickness(0, 0, 10, 0) };
        cancel.Click += delegate { DialogResult = false; }; footer.Children.Add(cancel);
        Button saveButton = new Button { Name = "SaveCompanyProfile", Content = T("Salvesta", "Save", "Сохранить"), Padding = new Thickness(16, 8, 16, 8) };
        saveButton.Click += Save; footer.Children.Add(saveButton);
        StackPanel form = new StackPanel(); shell.Children.Add(new ScrollViewer { Content = form, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        // The heading repeats the window Title.
        form.Children.Add(new TextBlock { Text = Title, FontSize = 23, FontWeight = FontWeights.SemiBold });
        form.Children.Add(new TextBlock { Text = T("Andmed salvestatakse selles programmis ning lisatakse uutele A4-lehtedele. Varem salvestatud vastuvõtulehed säilitavad oma andmed ja tasud.", "Details are saved in this program and used on new A4 forms. Previously saved intake forms retain their own details and fees.", "Данные сохраняются в этой программе и используются в новых документах A4. Ранее сохранённые акты сохраняют свои реквизиты и цены."), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 4) });
        company = Field(form, "CompanyName", T("Ettevõtte nimi *", "Company name *", "Название компании *"), original.Company);
        registration = Field(form, "CompanyRegistration", T("Registrikood", "Registration number", "Регистрационный номер"), original.RegistrationCode);
        vat = Field(form, "CompanyVat", T("KMKR number (kui on)", "VAT number (if applicable)", "Номер НДС (при наличии)"), original.VatNumber);
        address = Field(form, "CompanyAddress", T("Aadress", "Address", "Адрес"), original.Address);
        phone = Field(form, "CompanyPhone", T("Telefon", "Phone", "Телефон"), original.Phone);
        email = Field(form, "CompanyEmail", "E-mail", original.Email);
        website = Field(form, "CompanyWebsite", T("Veebileht", "Website", "Сайт"), original.Website);
        // The fee and month boxes exist only in this branch, and Save reads them only when fees is
        // true.
        if (fees)
        {
            diagnosis = Field(form, "DiagnosisFee", T("Defekteerimine, lõpphind (€)", "Diagnosis, final price (€)", "Диагностика, итоговая цена (€)"), original.DiagnosisFee.ToString(System.Globalization.CultureInfo.CurrentCulture));
            assembly = Field(form, "AssemblyFee", T("Eraldi kokkupanek, lõpphind (€)", "Reassembly, final price (€)", "Сборка, итоговая цена (€)"), original.AssemblyFee.ToString(System.Globalization.CultureInfo.CurrentCulture));
            months = Field(form, "StorageMonths", T("Järeletulemise tähtaeg (kuudes)", "Collection deadline (months)", "Срок получения (месяцы)"), original.StorageMonths.ToString());
        }
    }
    void Save(object sender, RoutedEventArgs e)
    {
        // These values are preloaded from original so they survive unchanged when fees is false;
        // the short-circuit in the next condition then never calls Parse.
        decimal diagnosisValue = original.DiagnosisFee, assemblyValue = original.AssemblyFee; int monthsValue = original.StorageMonths;
        // Blank fees are rejected explicitly, because JobPriceEditor.Parse would read them as 0.
        // Fees here may go up to 1000000, against 100000 in the intake dialog, and months must be
        // from 1 to 120.
        if (string.IsNullOrWhiteSpace(company.Text) || (fees && (string.IsNullOrWhiteSpace(diagnosis.Text) || string.IsNullOrWhiteSpace(assembly.Text)
            || !JobPriceEditor.Parse(diagnosis.Text, out diagnosisValue) || !JobPriceEditor.Parse(assembly.Text, out assemblyValue)
            || !int.TryParse(months.Text, out monthsValue) || monthsValue < 1 || monthsValue > 120)))
        { MessageBox.Show(this, T("Sisesta ettevõtte nimi, korrektsed tasud ja tähtaeg 1–120 kuud.", "Enter a company name, valid fees and a deadline of 1–120 months.", "Укажите компанию, корректные цены и срок 1–120 месяцев.")); return; }
        // Starting from a copy of original carries over any IntakeProfile members that this form
        // does not show.
        IntakeProfile updated = original.Copy();
        updated.Company = company.Text.Trim(); updated.RegistrationCode = registration.Text.Trim(); updated.VatNumber = vat.Text.Trim();
        updated.Address = address.Text.Trim(); updated.Phone = phone.Text.Trim(); updated.Email = email.Text.Trim(); updated.Website = website.Text.Trim();
        updated.DiagnosisFee = diagnosisValue; updated.AssemblyFee = assemblyValue; updated.StorageMonths = monthsValue;
        // The persist action runs first, and DialogResult is set only if it succeeds. On an
        // exception its message is shown and the window stays open, so the user can retry or
        // cancel.
        try { persist(updated); DialogResult = true; }
        catch (Exception ex) { MessageBox.Show(this, T("Salvestamine ebaõnnestus.\n", "Saving failed.\n", "Ошибка сохранения.\n") + ex.Message); }
    }
    /// <summary>
    /// Setting Owner lets CenterOwner place the window over the caller. The dialog result is not
    /// returned, so the caller learns about a save only through the save action.
    /// </summary>
    public static void Edit(Window owner, IntakeProfile profile, string language, Action<IntakeProfile> save, bool includeFees)
    {
        CompanyProfileEditor window = new CompanyProfileEditor(profile, language, save, includeFees);
        window.Owner = owner; window.ShowDialog();
    }
}

/// <summary>
/// Wraps a TextBox owned by the caller with a mode checkbox, a caption and a summary line. In
/// automatic mode the box holds labour and the total is labour plus parts; in manual mode the box
/// holds the whole total.
/// </summary>
public sealed class JobPriceEditor : StackPanel
{
    /// <summary>
    /// price is the caller's box and is added to this panel's Children. In WPF an element can have
    /// only one logical parent, so it must not already sit in another panel.
    /// </summary>
    readonly TextBox price; readonly CheckBox automatic;
    readonly TextBlock label; readonly TextBlock summary;
    readonly decimal parts; readonly string lang;
    public bool Automatic { get { return automatic.IsChecked == true; } }
    /// <summary>
    /// Blank text is read as "0", so an empty box counts as a valid zero price. Commas become
    /// points before an invariant parse that allows only a decimal point: "7,5" gives 7.5. Accepted
    /// values lie from 0 to 1000000.
    /// </summary>
    public static bool Parse(string text, out decimal value)
    {
        return decimal.TryParse((string.IsNullOrWhiteSpace(text) ? "0" : text.Trim()).Replace(',', '.'), System.Globalization.NumberStyles.AllowDecimalPoint,
            System.Globalization.CultureInfo.InvariantCulture, out value) && value >= 0 && value <= 1000000;
    }
    public bool TryRead(out decimal value) { return Parse(price.Text, out value); }
    /// <summary>
    /// In manual mode both amounts are shown side by side without being added. In automatic mode
    /// they are summed: amount 40 and parts 15 give "Labour: 40.00 € + parts: 15.00 € = total:
    /// 55.00 €", with N2 separators taken from the current culture.
    /// </summary>
    public static string Summary(decimal amount, decimal usedParts, bool auto, string language)
    {
        Func<decimal, string> m = delegate(decimal v) { return v.ToString("N2", System.Globalization.CultureInfo.CurrentCulture) + " €"; };
        if (!auto)
            return SuitePrinting.T(language, "Käsitsi määratud koguhind: ", "Manual total: ", "Общая цена вручную: ") + m(amount)
                + " · " + SuitePrinting.T(language, "Kasutatud varuosad: ", "Used parts: ", "Использованные запчасти: ") + m(usedParts);
        return SuitePrinting.T(language, "Töö: ", "Labour: ", "Работа: ") + m(amount) + "  +  "
            + SuitePrinting.T(language, "varuosad: ", "parts: ", "запчасти: ") + m(usedParts)
            + "  =  " + SuitePrinting.T(language, "kokku: ", "total: ", "итого: ") + m(amount + usedParts);
    }
    public JobPriceEditor(TextBox input, decimal amount, decimal usedParts, bool auto, string language)
    {
        // The parts amount is fixed when the panel is built; later changes to the job's parts are
        // not reflected in the summary.
        price = input; parts = usedParts; lang = language; Name = "JobPricing"; Margin = new Thickness(0, 12, 0, 8);
        automatic = new CheckBox { Name = "AutomaticJobPrice", Content = SuitePrinting.T(lang, "Arvuta kokku töö hind ja kasutatud varuosad", "Calculate labour plus used parts", "Суммировать работу и использованные запчасти"), IsChecked = auto, Margin = new Thickness(0, 0, 0, 8) };
        Children.Add(automatic);
        label = new TextBlock { Margin = new Thickness(0,0,0,4) }; Children.Add(label); Children.Add(price);
        summary = new TextBlock { Name = "EstimatedTotal", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0,8,0,8), FontWeight = FontWeights.SemiBold };
        Children.Add(summary);
        Children.Add(new TextBlock { Text = SuitePrinting.T(lang,
            "Koguhinda lähevad ainult tööle lisatud kasutatud varuosad. Vanal tööl säilib senine koguhind; arvutusviisi vahetamisel kontrolli töö hinda.",
            "Only used parts added to this job enter the total. Existing jobs retain their manual total; check labour when changing the calculation mode.",
            "В сумму входят только использованные запчасти, добавленные к работе. Старые заказы сохраняют общую цену; проверьте стоимость работы при изменении расчёта."),
            FontSize = 12, TextWrapping = TextWrapping.Wrap });
        // Click fires after IsChecked has toggled, so Automatic already reports the new mode. The
        // conversion keeps the total the same: with total 100 and parts 30, automatic shows 70,
        // and switching back shows 100. A total below the parts is floored, though: 20 with parts
        // 30 becomes 0, then 30 when switched back. Unparsable text is left untouched.
        automatic.Click += delegate {
            // Writing price.Text raises TextChanged, which already refreshes; the explicit Refresh
            // after it also covers the case where the text did not change.
            decimal value; if (Parse(price.Text, out value)) price.Text = (Automatic ? Math.Max(0, value - parts) : value + parts).ToString(System.Globalization.CultureInfo.CurrentCulture);
            Refresh(); };
        // The summary is recalculated on every keystroke.
        price.TextChanged += delegate { Refresh(); };
        // The first Refresh sets the caption and summary before the panel is shown.
        Refresh();
    }
    /// <summary>
    /// The caption follows the current mode, and the summary is replaced by a prompt to check the
    /// price while the box does not parse.
    /// </summary>
    void Refresh()
    {
        label.Text = SuitePrinting.T(lang, Automatic ? "Töö hind € (varuosadeta)" : "Käsitsi määratud koguhind €", Automatic ? "Labour € (excluding parts)" : "Manual total €", Automatic ? "Работа € (без запчастей)" : "Общая цена вручную €");
        decimal value;
        summary.Text = TryRead(out value) ? Summary(value, parts, Automatic, lang) : SuitePrinting.T(lang, "Kontrolli hinda.", "Check the price.", "Проверьте цену.");
    }
}
