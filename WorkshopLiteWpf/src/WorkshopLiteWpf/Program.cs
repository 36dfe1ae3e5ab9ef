/*
 * Starts the application once per Windows user: a named mutex keyed by the user's SID refuses a
 * second instance. Run then sets up storage, crash logging, language and the backup scheduler
 * before showing the main window in a loop that rebuilds it on a language change. A startup
 * failure in a language other than Estonian falls back to Estonian and retries. The scheduler is
 * stopped and the application shut down only after the loop ends.
 */
using System;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace WorkshopLiteWpf
{
    public static class Program
    {
        public static BackupScheduler Backups;

        [STAThread]
        public static void Main()
        {
            string sid = WindowsIdentity.GetCurrent().User.Value;
            using (Mutex guard = new Mutex(false, @"Local\ToolRepair.WorkshopLite.Freeware." + sid))
            using (new Mutex(false, @"Local\ToolRepair.WorkshopLite.App"))
            {
                bool owned;
                // AbandonedMutexException means the previous holder exited without releasing; the
                // wait still grants ownership, so it counts as owned.
                try { owned = guard.WaitOne(0); }
                catch (AbandonedMutexException) { owned = true; }
                if (!owned)
                {
                    MessageBox.Show("Workshop Lite is already open. / Workshop Lite on juba avatud. / Workshop Lite уже открыт.", "Workshop Lite");
                    return;
                }
                try
                {
                    Run();
                }
                finally
                {
                    guard.ReleaseMutex();
                }
            }
        }

        private static void Run()
        {
            Store.EnsureFolders();
            Application application = new Application();
            // Explicit shutdown keeps the application alive between dialogs, since the main window
            // is closed and reopened on a language change.
            application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            CrashLogger.Install(application);
            Store.Load();
            StartupLanguage.Apply();
            Backups = new BackupScheduler();
            Backups.Start();
            while (true)
            {
                try
                {
                    AppController controller = new AppController();
                    EventHandler refresh = delegate { controller.RefreshBackupStatus(); };
                    Backups.Changed += refresh;
                    try { controller.ShowDialog(); }
                    finally { Backups.Changed -= refresh; }
                    if (!controller.LanguageChangeRequested) break;
                }
                catch (Exception startupError)
                {
                    string path = CrashLogger.Write("AppController.Startup", startupError);
                    // Only a language other than et is reset and retried; once et itself fails,
                    // the loop ends, which rules out endless retries.
                    if (L.Code != "et")
                    {
                        string message = L.F("Valitud keele laadimine ebaõnnestus. Programm taastab eesti keele.\n\nVealogi:\n{0}", path);
                        Store.Data.Language = "et";
                        try { Store.Save(); } catch { }
                        MessageBox.Show(message, "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Warning);
                        continue;
                    }
                    MessageBox.Show(L.F("Programmi käivitamine ebaõnnestus.\n\nVealogi:\n{0}", path), "Workshop Lite", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }
            }
            Backups.Stop();
            application.Shutdown();
        }
    }
}
