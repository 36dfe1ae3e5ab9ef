/*
 * Keeps debtor records and matches new contact details against them by normalized phone or company
 * text, and picks the startup language. DebtorCheck normalizes values so differently written
 * entries compare equal, searches Store.Data.Debtors, and Describe formats the matches as text.
 * StartupLanguage maps installer locale codes to language codes, preferring a command-line
 * argument and reading the registry only when neither the data file nor its backup exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace WorkshopLiteWpf
{
    [Serializable]
    public class Debtor
    {
        public string Id { get; set; }
        public string Client { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }
        public string Kind { get; set; }
        public string Notes { get; set; }
        public string AddedAt { get; set; }
        public Debtor()
        {
            Id = Guid.NewGuid().ToString("N");
            Client = Phone = Company = Notes = "";
            // Kind holds the untranslated text, and State passes it through L.T for display.
            Kind = "Võlg tasumata";
            AddedAt = DateTime.Now.ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// Computed from Kind, so it is left out of saved XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string State { get { return L.T(Kind); } }
    }

    public static class DebtorCheck
    {
        public static string PhoneKey(string value)
        {
            var raw = (value ?? "").Trim();
            var digits = Regex.Replace(raw, "[^0-9]", "");
            // Decided before stripping, so a leading + or 00 is remembered. For example, "+44 20
            // 7946 0000" gives "+442079460000".
            var international = raw.StartsWith("+") || digits.StartsWith("00");
            if (digits.StartsWith("00")) digits = digits.Substring(2);
            // Estonian numbers lose their country code, so "+372 5123 4567" becomes "51234567" and
            // matches a local entry. Results under 7 digits become "", which Find treats as no
            // phone.
            if (digits.StartsWith("372") && digits.Length >= 10 && digits.Length <= 11) digits = digits.Substring(3);
            else if (international)
            {
                if (digits.Length < 7) return "";
                return "+" + digits;
            }
            return digits.Length < 7 ? "" : digits;
        }
        /// <summary>
        /// FormKC, whitespace collapsing and upper-casing make "acme  ltd" and "ACME Ltd" the same
        /// key.
        /// </summary>
        public static string CompanyKey(string value) { return Regex.Replace((value ?? "").Normalize(NormalizationForm.FormKC).Trim(), @"\s+", " ").ToUpperInvariant(); }
        public static List<Debtor> Find(string phone, string company, string client)
        {
            var p = PhoneKey(phone);
            var c = CompanyKey(company);
            // The client name is also compared with stored company keys. Stored entries with an
            // empty company never match by company, so blank input cannot match them all.
            var oldClient = CompanyKey(client);
            return (Store.Data.Debtors ?? new List<Debtor>()).Where(x => x != null && (
                (!string.IsNullOrEmpty(p) && PhoneKey(x.Phone) == p) ||
                (!string.IsNullOrEmpty(CompanyKey(x.Company)) && (CompanyKey(x.Company) == c || CompanyKey(x.Company) == oldClient)))).ToList();
        }
        public static string Describe(IEnumerable<Debtor> entries) { return string.Join("\n\n", entries.Select(x => string.Join(" • ", new[] { x.Client, x.Company, x.Phone }.Where(v => !string.IsNullOrWhiteSpace(v))) + "\n" + L.T(x.Kind) + (string.IsNullOrWhiteSpace(x.Notes) ? "" : " — " + x.Notes))); }
    }

    public static class StartupLanguage
    {
        public static string FromInstaller(string value)
        {
            if (value == "1033") return "en";
            if (value == "1049") return "ru";
            if (value == "1061") return "et";
            return null;
        }
        public static void Apply()
        {
            foreach (var argument in Environment.GetCommandLineArgs().Skip(1))
                if (argument.StartsWith("/language=", StringComparison.OrdinalIgnoreCase))
                {
                    // Skips the 10-character "/language=" prefix, and the first recognized value
                    // wins.
                    var requested = FromInstaller(argument.Substring(10));
                    if (requested != null) { Store.Data.Language = requested; return; }
                }
            // A language already saved in existing data is never replaced by the installer choice.
            if (!File.Exists(Store.DataFile) && !File.Exists(Store.DataBakFile))
                try
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Workshop Lite"))
                    {
                        var requested = FromInstaller(key == null ? null : Convert.ToString(key.GetValue("InstallerLanguage"), CultureInfo.InvariantCulture));
                        if (requested != null) Store.Data.Language = requested;
                    }
                }
                catch (System.Security.SecurityException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
