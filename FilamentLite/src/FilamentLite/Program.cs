using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace FilamentLite
{
    /// <summary>
    /// Start: one running copy, the data file (or a chosen backup when it will not load), the
    /// requested or saved language, then the main window.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The installer and LiteSuite pass /language=1061|1033|1049; the first known one wins.
        /// </summary>
        static string RequestedLanguage()
        {
            foreach (var argument in Environment.GetCommandLineArgs().Skip(1))
                if (argument.StartsWith("/language=", StringComparison.OrdinalIgnoreCase))
                {
                    string value = argument.Substring(10);
                    if (value == "1033") return "en"; if (value == "1049") return "ru"; if (value == "1061") return "et";
                }
            return null;
        }

        [STAThread]
        public static void Main()
        {
            string requested = RequestedLanguage();
            if (requested != null) L.Code = requested;
            using (var guard = new Mutex(false, @"Local\JaldaNor.FilamentLite.App"))
            {
                bool owned;
                try { owned = guard.WaitOne(0); }
                catch (AbandonedMutexException) { owned = true; }
                if (!owned) { MessageBox.Show(L.T("Filament Lite on juba avatud."), "Filament Lite"); return; }
                try { Run(requested); }
                finally { guard.ReleaseMutex(); }
            }
        }

        static void Run(string requested)
        {
            var application = new Application();
            try { Store.Load(); }
            catch (Exception)
            {
                // The damaged file stays where it is; the chosen backup is only read into memory,
                // and the first save keeps the old file among the automatic backups.
                MessageBox.Show(L.T("Andmefaili ei saanud avada. Vali taastamiseks varukoopia. Algset faili ei kirjutata üle."), "Filament Lite", MessageBoxButton.OK, MessageBoxImage.Warning);
                var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Filament Lite (*.xml)|*.xml", InitialDirectory = Path.Combine(Store.Root, "backups") };
                while (true)
                {
                    if (dialog.ShowDialog() != true) return;
                    try { Store.Data = Store.Read(dialog.FileName); break; }
                    catch (Exception ex) { MessageBox.Show(ex.Message, L.T("Viga"), MessageBoxButton.OK, MessageBoxImage.Error); }
                }
            }
            L.Code = requested ?? Store.Data.Language;
            Store.Data.Language = L.Code;
            application.Run(new MainWindow(false));
        }
    }
}
