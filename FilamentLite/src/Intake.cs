/*
 * Provides the WPF pieces behind A4 intake forms. IntakeEditor is a modal dialog that edits copies
 * of a record's intake details and of the shared company profile. Only after validation does it
 * write them back to its public fields and set DialogResult, leaving the caller to read Details,
 * Profile and ProfileChanged. CompanyProfileEditor edits the profile alone and hands the result to
 * a caller-supplied save callback, and it closes only if that callback does not throw.
 * JobPriceEditor wraps a caller's price box and switches between a labour-only figure and a manual
 * total, and CompanyProfileEditor reuses its Parse for fee input.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
    /// <summary>A4 intake/repair details edited before saving.</summary>
    public sealed class IntakeEditor : Window {
        /// <summary>
        /// Profile and Details are the results of the dialog and are meaningful to the caller only
        /// after DialogResult is true.
        /// </summary>
        public IntakeProfile Profile;
        public IntakeDetails Details;
        public bool ProfileChanged;
        /// <summary>
        /// Snapshot taken at construction, used by Save to decide ProfileChanged.
        /// </summary>
        private readonly IntakeProfile initialProfile;
        private readonly string lang;
        private TextBox email, type, accessories, damage, due, company, registrationCode, vatNumber, address, phone, mail, website, diagnosis, assembly, months;
        private CheckBox later;
        /// <summary>
        /// Passes the Estonian, English and Russian wording together with the chosen language to
        /// SuitePrinting.T.
        /// </summary>
        private string T(string et,string en,string ru){return SuitePrinting.T(lang,et,en,ru);}
        /// <summary>
        /// Adds a bold caption and then a text box, and returns the box so Save can read it.
        /// Multi-line boxes accept Enter, allow 10000 characters and start taller, while
        /// single-line boxes are capped at 240.
        /// </summary>
        private TextBox Row(Panel parent,string title,string value,bool multi=false){
            parent.Children.Add(new TextBlock{Text=title,Margin=new Thickness(0,9,0,4),FontWeight=FontWeights.SemiBold});
            var b=new TextBox{Text=value??"",Padding=new Thickness(8),MinHeight=32,AcceptsReturn=multi,TextWrapping=TextWrapping.Wrap,MaxLength=multi?10000:240};
            if(multi)b.MinHeight=55;parent.Children.Add(b);return b;
        }
        private readonly StackPanel fields=new StackPanel();
        public IntakeEditor(IntakeRecord record,IntakeProfile profile,string language) {
            // Both the profile and the details are copied, so cancelling leaves the caller's
            // objects untouched. A null profile or null details start from new instances, but
            // record itself is dereferenced and must not be null.
            lang = language;Profile=(profile??new IntakeProfile()).Copy();Details=(record.Details??new IntakeDetails()).Copy();initialProfile=Profile.Copy();
            Title = T("A4-vastuvõtuleht", "A4 intake form", "Акт приёма A4"); Width = 720; Height = 850; MinWidth = 480; MinHeight = 400; WindowStartupLocation = WindowStartupLocation.CenterOwner; FontFamily = new FontFamily("Segoe UI");
            var root=new DockPanel{Margin=new Thickness(22)};Content=root;var buttons=new WrapPanel{HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,14,0,0)};DockPanel.SetDock(buttons,Dock.Bottom);root.Children.Add(buttons);
            var cancel=new Button{Content=T("Loobu","Cancel","Отмена"),Padding=new Thickness(16,8,16,8),Margin=new Thickness(0,0,10,0)};cancel.Click+=delegate{DialogResult=false;};buttons.Children.Add(cancel);
            var save=new Button{Name="PreviewIntake",Content=T("Salvesta ja eelvaade","Save and preview","Сохранить и просмотреть"),Padding=new Thickness(16,8,16,8)};save.Click+=Save;buttons.Children.Add(save);
            root.Children.Add(new ScrollViewer{Content=fields,VerticalScrollBarVisibility=ScrollBarVisibility.Auto});
            fields.Children.Add(new TextBlock{Text=record.Number+"  ·  "+record.Equipment,FontSize=20,FontWeight=FontWeights.SemiBold,TextWrapping=TextWrapping.Wrap});
            fields.Children.Add(new TextBlock{Text=record.Client+"  ·  "+record.Phone,Margin=new Thickness(0,6,0,8),TextWrapping=TextWrapping.Wrap});
            fields.Children.Add(new TextBlock{Text=T("Masina ja kliendi põhiandmed võetakse salvestatud kirjest. Allpool saad täiendada vastuvõtulehte.", "Equipment and customer details come from the saved record. Add intake details below.", "Основные данные берутся из сохранённой записи. Дополните акт ниже."),TextWrapping=TextWrapping.Wrap});
            email=Row(fields,T("Kliendi e-post","Customer email","Эл. почта клиента"),Details.Email);type=Row(fields,T(record.Vehicle?"Sõiduki liik":"Masina liik","Equipment type","Тип оборудования"),Details.EquipmentType);accessories=Row(fields,T("Kaasas olevad tarvikud","Included accessories","Переданные принадлежности"),Details.Accessories,true);damage=Row(fields,T("Välised kahjustused / puuduvad osad","Visible damage / missing parts","Внешние повреждения / отсутствующие детали"),Details.Damage,true);
            // The due-date box is usable only while pay-later is ticked, and the Click handler
            // keeps the two in step.
            later=new CheckBox{Content=T("Kokkuleppel tasumine hiljem arve alusel","Agreed later payment by invoice","Согласована оплата позже по счёту"),IsChecked=Details.PayLater,Margin=new Thickness(0,15,0,2)};fields.Children.Add(later);due=Row(fields,T("Kokkulepitud maksetähtaeg (pp.kk.aaaa)","Agreed due date (dd.MM.yyyy)","Согласованный срок (дд.мм.гггг)"),Details.DueDate);due.IsEnabled=Details.PayLater;later.Click+=delegate{due.IsEnabled=later.IsChecked==true;};
            // The company section opens by default when no company name is stored yet, because
            // Save rejects a blank name.
            var advanced=new StackPanel();var panel=new Expander{Header=T("Ettevõtte andmed ja vastuvõtutasud","Company details and intake fees","Реквизиты компании и плата за приём"),Content=advanced,IsExpanded=string.IsNullOrWhiteSpace(Profile.Company),Margin=new Thickness(0,18,0,0)};fields.Children.Add(panel);
            company=Row(advanced,T("Ettevõtte nimi","Company name","Название компании"),Profile.Company);registrationCode=Row(advanced,T("Registrikood","Registration number","Регистрационный номер"),Profile.RegistrationCode);vatNumber=Row(advanced,T("KMKR number (kui on)","VAT number (if applicable)","Номер НДС (при наличии)"),Profile.VatNumber);address=Row(advanced,T("Aadress","Address","Адрес"),Profile.Address);phone=Row(advanced,T("Telefon","Phone","Телефон"),Profile.Phone);mail=Row(advanced,"E-mail",Profile.Email);website=Row(advanced,T("Veebileht","Website","Сайт"),Profile.Website);
            // Fees are shown in the current culture. Price accepts either a comma or a dot, so a
            // comma-decimal culture round-trips.
            diagnosis=Row(advanced,T("Defekteerimine, lõpphind (€)","Diagnosis, final price (€)","Диагностика, итоговая цена (€)"),Profile.DiagnosisFee.ToString(CultureInfo.CurrentCulture));
            assembly=Row(advanced,T("Eraldi kokkupanek, lõpphind (€)","Separate reassembly, final price (€)","Отдельная сборка, итоговая цена (€)"),Profile.AssemblyFee.ToString(CultureInfo.CurrentCulture));months=Row(advanced,T("Järeletulemise tähtaeg (kuudes)","Collection deadline (months)","Срок получения (месяцы)"),Profile.StorageMonths.ToString());
            advanced.Children.Add(new TextBlock{Text=T("Ettevõtte andmed ja tasud jäetakse järgmiste vastuvõtulehtede jaoks meelde.","Company details and fees are remembered for future intake forms.","Реквизиты и цены сохраняются для следующих актов."),TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,10,0,4)});
        }
        /// <summary>
        /// Turns commas into dots and parses with the invariant culture, allowing only a decimal
        /// point. Signs, grouping separators and inner spaces fail. "12,50" gives 12.50, while
        /// "-5", "1 000" and an empty box are rejected, as is anything above 100000.
        /// </summary>
        private static bool Price(string text,out decimal value){return decimal.TryParse((text??"").Trim().Replace(',','.'),NumberStyles.AllowDecimalPoint,CultureInfo.InvariantCulture,out value)&&value>=0m&&value<=100000m;}
        private void Save(object sender,RoutedEventArgs e){
            decimal fee,exam;int storage;
            // Nothing is written back until every check passes. The company name is required, both
            // fees must parse, and the collection period must be a whole number of months from 1
            // to 120.
            if(string.IsNullOrWhiteSpace(company.Text)||!Price(diagnosis.Text,out fee)||!Price(assembly.Text,out exam)||!int.TryParse(months.Text,out storage)||storage<1||storage>120){
                MessageBox.Show(this,T("Sisesta ettevõtte nimi, korrektsed tasud ja tähtaeg 1–120 kuud.","Enter a company name, valid fees and a deadline of 1–120 months.","Укажите компанию, корректные цены и срок 1–120 месяцев."));return;}
            DateTime parsed;
            // A blank due date is allowed even with pay-later ticked. Otherwise the date must
            // match dd.MM.yyyy exactly, with a two-digit day and month and a four-digit year, so a
            // single-digit day is rejected.
            if(later.IsChecked==true&&!string.IsNullOrWhiteSpace(due.Text)&&!DateTime.TryParseExact(due.Text.Trim(),"dd.MM.yyyy",CultureInfo.InvariantCulture,DateTimeStyles.None,out parsed)){MessageBox.Show(this,T("Maksetähtaeg peab olema kujul pp.kk.aaaa.","Use dd.MM.yyyy for the due date.","Укажите дату в формате дд.мм.гггг."));return;}
            // The due date is cleared when pay-later is off, so a date typed earlier is not kept.
            Details.Email=email.Text.Trim();Details.EquipmentType=type.Text.Trim();Details.Accessories=accessories.Text.Trim();Details.Damage=damage.Text.Trim();Details.PayLater=later.IsChecked==true;Details.DueDate=Details.PayLater?due.Text.Trim():"";
            Profile.Company=company.Text.Trim();Profile.RegistrationCode=registrationCode.Text.Trim();Profile.VatNumber=vatNumber.Text.Trim();Profile.Address=address.Text.Trim();Profile.Phone=phone.Text.Trim();Profile.Email=mail.Text.Trim();Profile.Website=website.Text.Trim();Profile.DiagnosisFee=fee;Profile.AssemblyFee=exam;Profile.StorageMonths=storage;
            // Compares each profile field against the snapshot, so the caller knows whether the
            // shared profile needs saving even when only the form details changed.
            ProfileChanged=Profile.RegistrationCode!=initialProfile.RegistrationCode||Profile.VatNumber!=initialProfile.VatNumber||Profile.Company!=initialProfile.Company||Profile.Address!=initialProfile.Address||Profile.Phone!=initialProfile.Phone||Profile.Email!=initialProfile.Email||Profile.Website!=initialProfile.Website||Profile.DiagnosisFee!=initialProfile.DiagnosisFee||Profile.AssemblyFee!=initialProfile.AssemblyFee||Profile.StorageMonths!=initialProfile.StorageMonths;
            // Details receives its own copy of the profile, so the saved form keeps the company
            // data and fees in effect at this moment. Setting DialogResult closes the modal
            // window.
            Details.Profile=Profile.Copy();DialogResult=true;
        }
    }
    /// <summary>Dedicated company/fee editor for A4 forms.</summary>
    public sealed class CompanyProfileEditor : Window {
        /// <summary>
        /// persist receives the edited profile, original is a private copy of the input, and fees
        /// decides whether the fee and month fields exist at all.
        /// </summary>
        private readonly string lang;private readonly Action<IntakeProfile> persist;private readonly IntakeProfile original;private readonly bool fees;
        private TextBox company,registration,vat,address,phone,email,website,diagnosis,assembly,months;
        private string T(string et,string en,string ru){return SuitePrinting.T(lang,et,en,ru);}
        private TextBox Field(Panel panel,string name,string label,string value){panel.Children.Add(new TextBlock{Text=label,Margin=new Thickness(0,9,0,4),TextWrapping=TextWrapping.Wrap});var input=new TextBox{Name=name,Text=value??"",Padding=new Thickness(8),MaxLength=240};panel.Children.Add(input);return input;}
        public CompanyProfileEditor(IntakeProfile profile,string language,Action<IntakeProfile> save,bool includeFees){
            lang=language;persist=save;fees=includeFees;original=(profile??new IntakeProfile()).Copy();
            // The height is capped at the screen work area, so the window and its bottom buttons
            // fit on smaller displays.
            Title=T("Ettevõtte andmed / A4","Company details / A4","Реквизиты компании / A4");Width=650;Height=800;MinWidth=480;MinHeight=420;MaxHeight=SystemParameters.WorkArea.Height;WindowStartupLocation=WindowStartupLocation.CenterOwner;FontFamily=new FontFamily("Segoe UI");
            var root=new DockPanel{Margin=new Thickness(22)};Content=root;var buttons=new WrapPanel{HorizontalAlignment=HorizontalAlignment.Right,Margin=new Thickness(0,16,0,0)};DockPanel.SetDock(buttons,Dock.Bottom);root.Children.Add(buttons);
            var cancel=new Button{Content=T("Loobu","Cancel","Отмена"),Padding=new Thickness(16,8,16,8),Margin=new Thickness(0,0,10,0)};cancel.Click+=delegate{DialogResult=false;};buttons.Children.Add(cancel);
            var saveButton=new Button{Name="SaveCompanyProfile",Content=T("Salvesta","Save","Сохранить"),Padding=new Thickness(16,8,16,8)};saveButton.Click+=Save;buttons.Children.Add(saveButton);
            var fields=new StackPanel();root.Children.Add(new ScrollViewer{Content=fields,VerticalScrollBarVisibility=ScrollBarVisibility.Auto});
            fields.Children.Add(new TextBlock{Text=Title,FontSize=23,FontWeight=FontWeights.SemiBold});fields.Children.Add(new TextBlock{Text=T("Andmed salvestatakse selles programmis ning lisatakse uutele A4-lehtedele. Varem salvestatud vastuvõtulehed säilitavad oma andmed ja tasud.","Details are saved in this program and used on new A4 forms. Previously saved intake forms retain their own details and fees.","Данные сохраняются в этой программе и используются в новых документах A4. Ранее сохранённые акты сохраняют свои реквизиты и цены."),TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,10,0,4)});
            company=Field(fields,"CompanyName",T("Ettevõtte nimi *","Company name *","Название компании *"),original.Company);registration=Field(fields,"CompanyRegistration",T("Registrikood","Registration number","Регистрационный номер"),original.RegistrationCode);vat=Field(fields,"CompanyVat",T("KMKR number (kui on)","VAT number (if applicable)","Номер НДС (при наличии)"),original.VatNumber);address=Field(fields,"CompanyAddress",T("Aadress","Address","Адрес"),original.Address);phone=Field(fields,"CompanyPhone",T("Telefon","Phone","Телефон"),original.Phone);email=Field(fields,"CompanyEmail","E-mail",original.Email);website=Field(fields,"CompanyWebsite",T("Veebileht","Website","Сайт"),original.Website);
            // Without fees, diagnosis, assembly and months stay null. Save reaches them only
            // through the fees check.
            if(fees){diagnosis=Field(fields,"DiagnosisFee",T("Defekteerimine, lõpphind (€)","Diagnosis, final price (€)","Диагностика, итоговая цена (€)"),original.DiagnosisFee.ToString(CultureInfo.CurrentCulture));assembly=Field(fields,"AssemblyFee",T("Eraldi kokkupanek, lõpphind (€)","Reassembly, final price (€)","Сборка, итоговая цена (€)"),original.AssemblyFee.ToString(CultureInfo.CurrentCulture));months=Field(fields,"StorageMonths",T("Järeletulemise tähtaeg (kuudes)","Collection deadline (months)","Срок получения (месяцы)"),original.StorageMonths.ToString());}
        }
        private void Save(object sender,RoutedEventArgs e){
            // These default to the stored values, so when the fee fields are hidden the existing
            // fees and months pass through unchanged.
            decimal fee=original.DiagnosisFee,exam=original.AssemblyFee;int storage=original.StorageMonths;
            // JobPriceEditor.Parse reads a blank box as 0, so blank fees are rejected explicitly
            // before parsing. This parser allows up to 1000000, where IntakeEditor stops at
            // 100000.
            if(string.IsNullOrWhiteSpace(company.Text)||(fees&&(string.IsNullOrWhiteSpace(diagnosis.Text)||string.IsNullOrWhiteSpace(assembly.Text)||!JobPriceEditor.Parse(diagnosis.Text,out fee)||!JobPriceEditor.Parse(assembly.Text,out exam)||!int.TryParse(months.Text,out storage)||storage<1||storage>120))){MessageBox.Show(this,T("Sisesta ettevõtte nimi, korrektsed tasud ja tähtaeg 1–120 kuud.","Enter a company name, valid fees and a deadline of 1–120 months.","Укажите компанию, корректные цены и срок 1–120 месяцев."));return;}
            // Starting from a copy of original keeps any profile members not shown on this form.
            var updated=original.Copy();updated.Company=company.Text.Trim();updated.RegistrationCode=registration.Text.Trim();updated.VatNumber=vat.Text.Trim();updated.Address=address.Text.Trim();updated.Phone=phone.Text.Trim();updated.Email=email.Text.Trim();updated.Website=website.Text.Trim();updated.DiagnosisFee=fee;updated.AssemblyFee=exam;updated.StorageMonths=storage;
            // If persist throws, the message is shown and the dialog stays open with the user's
            // input. DialogResult is set only after a successful save.
            try{persist(updated);DialogResult=true;}catch(Exception ex){MessageBox.Show(this,T("Salvestamine ebaõnnestus.\n","Saving failed.\n","Ошибка сохранения.\n")+ex.Message);}
        }
        /// <summary>
        /// Blocks until the dialog closes and returns nothing, so any change reaches the caller
        /// only through the save callback.
        /// </summary>
        public static void Edit(Window owner,IntakeProfile profile,string language,Action<IntakeProfile> save,bool includeFees){new CompanyProfileEditor(profile,language,save,includeFees){Owner=owner}.ShowDialog();}
    }
    /// <summary>A4 price controls. In automatic mode the total is labour plus used parts.</summary>
    public sealed class JobPriceEditor : StackPanel {
        /// <summary>
        /// price is the caller's text box, and it becomes a child of this panel. Under WPF it must
        /// not already sit in another panel.
        /// </summary>
        private readonly TextBox price; private readonly CheckBox automatic; private readonly TextBlock label,summary; private readonly decimal parts; private readonly string lang;
        public bool Automatic { get { return automatic.IsChecked==true; } }
        /// <summary>
        /// A blank box counts as 0, and commas become dots before an invariant parse with no sign
        /// or grouping. "7,5" gives 7.5, and the value must lie between 0 and 1000000.
        /// </summary>
        public static bool Parse(string text,out decimal value){return decimal.TryParse((string.IsNullOrWhiteSpace(text)?"0":text.Trim()).Replace(',','.'),NumberStyles.AllowDecimalPoint,CultureInfo.InvariantCulture,out value)&&value>=0&&value<=1000000m;}
        public bool TryRead(out decimal value){return Parse(price.Text,out value);}
        /// <summary>
        /// In manual mode the amount is the whole total and parts are shown beside it. In automatic
        /// mode the amount is labour: 40 with 15 in parts reads as 40.00 € + 15.00 € = 55.00 €,
        /// with the N2 format following the current culture.
        /// </summary>
        public static string Summary(decimal amount,decimal usedParts,bool auto,string language){
            Func<decimal,string> format=new Func<decimal,string>(delegate(decimal v){return v.ToString("N2",CultureInfo.CurrentCulture)+" €";});
            if(!auto)return SuitePrinting.T(language,"Käsitsi määratud koguhind: ","Manual total: ","Общая цена вручную: ")+format(amount)+" · "+SuitePrinting.T(language,"Kasutatud varuosad: ","Used parts: ","Использованные запчасти: ")+format(usedParts);
            return SuitePrinting.T(language,"Töö: ","Labour: ","Работа: ")+format(amount)+"  +  "+SuitePrinting.T(language,"varuosad: ","parts: ","запчасти: ")+format(usedParts)+"  =  "+SuitePrinting.T(language,"kokku: ","total: ","итого: ")+format(amount+usedParts);
        }
        public JobPriceEditor(TextBox input,decimal amount,decimal usedParts,bool auto,string language){
            price=input;parts=usedParts;lang=language;Name="JobPricing";Margin=new Thickness(0,12,0,8);
            automatic=new CheckBox{Name="AutomaticJobPrice",Content=SuitePrinting.T(lang,"Arvuta kokku töö hind ja kasutatud varuosad","Calculate labour plus used parts","Суммировать работу и использованные запчасти"),IsChecked=auto,Margin=new Thickness(0,0,0,8)};Children.Add(automatic);
            label=new TextBlock{Margin=new Thickness(0,0,0,4)};Children.Add(label);Children.Add(price);
            summary=new TextBlock{Name="EstimatedTotal",TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,8,0,8),FontWeight=FontWeights.SemiBold};Children.Add(summary);
            Children.Add(new TextBlock{Text=SuitePrinting.T(lang,"Koguhinda lähevad ainult tööle lisatud kasutatud varuosad. Vanal tööl säilib senine koguhind; arvutusviisi vahetamisel kontrolli töö hinda.","Only used parts added to this job enter the total. Existing jobs retain their manual total; check labour when changing the calculation mode.","В сумму входят только использованные запчасти, добавленные к работе. Старые заказы сохраняют общую цену; проверьте стоимость работы при изменении расчёта."),FontSize=12,TextWrapping=TextWrapping.Wrap});
            // Rewrites the typed figure so the total survives a mode switch. Click fires after the
            // check state changes, so Automatic already holds the new mode. Switching a total of
            // 55 to automatic with 15 in parts leaves 40, and switching back gives 55 again. A
            // total below the parts clamps to 0, so 10 becomes 0 and then 15 after switching back.
            // Unparseable text is left alone.
            automatic.Click+=delegate{decimal x;if(Parse(price.Text,out x)) price.Text=(Automatic?Math.Max(0m,x-parts):x+parts).ToString(CultureInfo.CurrentCulture);Refresh();};
            price.TextChanged+=delegate{Refresh();};Refresh();
        }
        /// <summary>
        /// Updates the caption for the current mode and recomputes the summary. If the box does not
        /// parse, the summary asks the user to check the price instead.
        /// </summary>
        private void Refresh(){label.Text=SuitePrinting.T(lang,Automatic?"Töö hind € (varuosadeta)":"Käsitsi määratud koguhind €",Automatic?"Labour € (excluding parts)":"Manual total €",Automatic?"Работа € (без запчастей)":"Общая цена вручную €");decimal x;summary.Text=TryRead(out x)?Summary(x,parts,Automatic,lang):SuitePrinting.T(lang,"Kontrolli hinda.","Check the price.","Проверьте цену.");}
    }
