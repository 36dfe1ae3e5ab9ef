using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace ZaldeRen
{
    /// <summary>
    /// Writes crash_&lt;time&gt;.txt into Store.LogDir (Diagnostics counts them). The handlers are
    /// named methods, not lambdas, so Write stays free of WPF types and can be tested on its own.
    /// </summary>
    public static class CrashLogger
    {
        public static void Install(Application application)
        {
            application.DispatcherUnhandledException += OnDispatcher;
            AppDomain.CurrentDomain.UnhandledException += OnDomain;
        }

        /// <summary>
        /// A UI-thread error is logged, shown and marked handled, so the program stays up and
        /// Program's start-failure path sees only start failures.
        /// </summary>
        static void OnDispatcher(object sender, DispatcherUnhandledExceptionEventArgs e) { Show(Write("Dispatcher", e.Exception)); e.Handled = true; }
        static void OnDomain(object sender, UnhandledExceptionEventArgs e) { Show(Write("AppDomain", e.ExceptionObject as Exception)); }

        static void Show(string path)
        {
            try { MessageBox.Show(L.F("TelriVel'is tekkis ootamatu viga.\n\nCrash-log salvestati siia:\n{0}\n\nProgrammi võib uuesti käivitada. Kui viga kordub, saada see logifail arendajale.", path), L.T("TelriVel – viga"), MessageBoxButton.OK, MessageBoxImage.Error); }
            catch { }
        }

        /// <summary>
        /// Never throws: a logger that fails inside an error handler would hide the first error.
        /// Returns the file's path, or "" when nothing could be written.
        /// </summary>
        public static string Write(string source, Exception exception)
        {
            try
            {
                Directory.CreateDirectory(Store.LogDir);
                string path = Path.Combine(Store.LogDir, "crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt");
                string size;
                try { size = File.Exists(Store.DataFile) ? new FileInfo(Store.DataFile).Length + " " + L.T("baiti") : "-"; }
                catch { size = L.T("(ei saanud lugeda)"); }
                var text = new StringBuilder();
                text.AppendLine(L.T("TelriVel crash log"));
                text.AppendLine(L.T("Aeg") + ": " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                text.AppendLine(L.T("Allikas") + ": " + source);
                text.AppendLine(L.T("Versioon") + ": " + SuiteSupport.ModuleVersion);
                text.AppendLine(L.T("64-bit protsess") + ": " + L.T(Environment.Is64BitProcess ? "Jah" : "Ei"));
                text.AppendLine(L.T("Arvuti") + ": " + Environment.MachineName);
                text.AppendLine(L.T("Kasutaja") + ": " + Environment.UserName);
                text.AppendLine(L.T("Andmefail olemas") + ": " + L.T(File.Exists(Store.DataFile) ? "Jah" : "Ei"));
                text.AppendLine(L.T("Andmefaili suurus") + ": " + size);
                text.AppendLine();
                text.AppendLine(exception == null ? L.T("(exception puudub)") : exception.ToString());
                File.WriteAllText(path, text.ToString(), Encoding.UTF8);
                return path;
            }
            catch { return ""; }
        }
    }
}
