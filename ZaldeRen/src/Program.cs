using System;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace ZaldeRen
{
    /// <summary>
    /// Entry point that allows one running copy per Windows user and reopens the main window when
    /// the language changes.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The user SID is part of the mutex name, so each Windows user gets a separate
            // single-instance lock.
            string sid = WindowsIdentity.GetCurrent().User.Value;
            using (Mutex guard = new Mutex(false, @"Local\JaldaNor.TelriVel.Freeware." + sid))
            {
                bool owned;
                // An abandoned mutex means the previous owner exited without releasing it, so this
                // process now owns it.
                try { owned = guard.WaitOne(0); }
                catch (AbandonedMutexException) { owned = true; }
                if (!owned)
                {
                    MessageBox.Show("TelriVel is already open. / TelriVel on juba avatud. / TelriVel уже открыт.", "TelriVel");
                    return;
                }
                try { Run(); }
                finally { guard.ReleaseMutex(); }
            }
        }

        private static void Run()
        {
            Store.EnsureFolders();
            Application application = new Application();
            // Closing a window must not end the application, because the loop below may open a new
            // controller after a language change.
            application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            CrashLogger.Install(application);
            Store.Load();
            StartupLanguage.Apply();
            while (true)
            {
                try
                {
                    AppController controller = new AppController();
                    controller.ShowDialog();
                    if (!controller.LanguageChangeRequested) break;
                }
                catch (Exception startupError)
                {
                    string path = CrashLogger.Write("AppController.Startup", startupError);
                    // A language other than Estonian that fails to load falls back to "et" once;
                    // if Estonian itself fails, the program gives up.
                    if (L.Code != "et")
                    {
                        string message = L.F("Valitud keele laadimine ebaõnnestus. Programm taastab eesti keele.\n\nVealogi:\n{0}", path);
                        Store.Data.Language = "et";
                        try { Store.Save(); } catch { }
                        MessageBox.Show(message, "TelriVel", MessageBoxButton.OK, MessageBoxImage.Warning);
                        continue;
                    }
                    MessageBox.Show(L.F("Programmi käivitamine ebaõnnestus.\n\nVealogi:\n{0}", path), "TelriVel", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }
            }
            application.Shutdown();
        }
    }
}
