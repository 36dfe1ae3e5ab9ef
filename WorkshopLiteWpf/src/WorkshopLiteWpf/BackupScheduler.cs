using System;
using System.Threading;
using System.Windows.Threading;

namespace WorkshopLiteWpf
{
    /// <summary>
    /// Runs USB backups on a schedule, on request and before closing. Every state change and the
    /// Changed event happen on the UI thread; the copying itself runs on a worker thread. The class
    /// uses WindowsBase only (no PresentationFramework type), and posts with
    /// BeginInvoke(DispatcherPriority, Delegate), the overload that Mono also provides.
    /// </summary>
    public class BackupScheduler
    {
        public UsbBackupSettings Settings;
        public bool Busy { get; private set; }
        public string Detail { get; private set; }
        public event EventHandler Changed;
        /// <summary>
        /// Finds the backup folder on the chosen volume; a test points it at a plain folder.
        /// </summary>
        public Func<UsbBackupSettings, string> Resolver = UsbVolumes.Resolve;

        readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        DispatcherTimer timer;
        CancellationTokenSource cancel;
        DateTime lastAttemptUtc = DateTime.MinValue;
        Action<bool, string> closeDone;

        public BackupScheduler()
        {
            string error;
            Settings = UsbBackupSettings.Load(out error);
            // A settings file that did not load stays visible in the status until the user saves
            // new settings.
            Detail = error != "" ? error : Idle();
        }

        string Idle()
        {
            if (Settings.LastSuccessUtc != DateTime.MinValue) return Success(Settings.LastSuccessUtc, Settings.LastBackup);
            return Texts.Get(Settings.Enabled ? "waiting" : "off");
        }

        /// <summary>
        /// The line BackupSettingsWindow looks for: the lastSuccess text, the local time and the
        /// backup folder.
        /// </summary>
        static string Success(DateTime utc, string folder)
        {
            return Texts.Get("lastSuccess") + " " + utc.ToLocalTime().ToString("dd.MM.yyyy HH:mm") + (folder != "" ? "\n" + folder : "");
        }

        public void Start()
        {
            timer = new DispatcherTimer(DispatcherPriority.Background, dispatcher) { Interval = TimeSpan.FromMinutes(1) };
            timer.Tick += delegate { Tick(DateTime.UtcNow); };
            timer.Start();
        }

        public void Stop()
        {
            if (timer != null) timer.Stop();
            if (cancel != null) cancel.Cancel();
        }

        public void Tick(DateTime nowUtc)
        {
            if (Busy || !BackupTiming.Due(Settings, nowUtc, lastAttemptUtc)) return;
            lastAttemptUtc = nowUtc;
            Begin();
        }

        public void RunNow()
        {
            if (Busy) return;
            lastAttemptUtc = DateTime.UtcNow;
            Begin();
        }

        /// <summary>
        /// Saves first, so invalid settings are refused and nothing changes; the scheduler then
        /// keeps its own copy, since the settings window goes on editing the object it passed.
        /// </summary>
        public void Apply(UsbBackupSettings settings)
        {
            settings.Save();
            Settings = settings.Copy();
            if (!Busy) Detail = Idle();
            OnChanged();
        }

        /// <summary>
        /// Starts a backup for closing, or waits for the one already running, and then reports
        /// through done on the UI thread.
        /// </summary>
        public void PrepareClose(Action<bool, string> done)
        {
            closeDone = done;
            if (!Busy) Begin();
        }

        public void CancelClose() { closeDone = null; }

        void Begin()
        {
            UsbBackupSettings copy = Settings.Copy();
            BackupSnapshot snapshot;
            DateTime now = DateTime.UtcNow;
            // The snapshot saves the store, so it is taken here on the UI thread.
            try { snapshot = BackupSnapshot.Capture(); }
            catch (Exception error) { Completed(copy, now, null, error); return; }
            Busy = true; Detail = Texts.Get("running"); OnChanged();
            cancel = new CancellationTokenSource();
            CancellationToken token = cancel.Token;
            Func<UsbBackupSettings, string> resolve = Resolver;
            Thread worker = new Thread(delegate()
            {
                BackupResult result = null; Exception failure = null;
                try { result = UsbBackupEngine.Create(copy, snapshot, now, resolve, token); }
                catch (Exception error) { failure = error; }
                dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate { Completed(copy, now, result, failure); });
            });
            worker.IsBackground = true;
            worker.Start();
        }

        void Completed(UsbBackupSettings used, DateTime now, BackupResult result, Exception failure)
        {
            Busy = false; cancel = null;
            string error = null;
            if (failure == null)
            {
                // A target changed in the meantime keeps its own history.
                if (Settings.VolumeId == used.VolumeId && Settings.RelativeFolder == used.RelativeFolder)
                {
                    Settings.LastSuccessUtc = now; Settings.LastBackup = result.Folder;
                    try { Settings.Save(); } catch (Exception saveError) { result.CleanupWarning = (result.CleanupWarning + " " + saveError.Message).Trim(); }
                }
                Detail = Success(now, result.Folder) + (result.CleanupWarning != "" ? "\n" + result.CleanupWarning : "");
            }
            else
            {
                error = failure.Message;
                Detail = Texts.Get("closeFailed") + " " + error;
            }
            OnChanged();
            Action<bool, string> done = closeDone;
            closeDone = null;
            if (done != null) done(failure == null, error);
        }

        void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
