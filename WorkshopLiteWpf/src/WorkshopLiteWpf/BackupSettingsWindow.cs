/*
 * Two WPF windows work over one shared BackupScheduler. The settings window edits a copy of the
 * scheduler's settings and hands validated values back through scheduler.Apply. It listens to
 * scheduler.Changed to refresh its busy state and status text, and it stops listening when it
 * closes. The close window starts a backup as soon as it loads and reports the outcome through
 * DialogResult: true lets closing go on, false goes back to the app.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace WorkshopLiteWpf {
    public class BackupSettingsWindow : System.Windows.Window {
        private readonly BackupScheduler scheduler;
        /// <summary>
        /// Working copy taken from Settings.Copy(). The scheduler's own settings change only
        /// through Apply, but a folder picked with Browse is written into this copy at once.
        /// </summary>
        private UsbBackupSettings edited;
        private readonly CheckBox enabled = new CheckBox();
        private readonly CheckBox onClose = new CheckBox();
        private readonly TextBox folder = Ui.Box();
        private readonly TextBox interval = Ui.Box();
        private readonly TextBox copies = Ui.Box();
        private readonly ComboBox unit = new ComboBox { Width = 130, Margin = new Thickness(8,0,0,0), Padding = new Thickness(6) };
        private readonly TextBlock status = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 13, Foreground = Ui.Navy };
        private readonly TextBlock feedback = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = Brushes.Firebrick };
        private readonly Button save = Ui.Button("Salvesta", true);
        private readonly Button now = Ui.Button(Texts.Get("now"), false);
        private readonly Button browse = Ui.Button(Texts.Get("browse"), false);

        public BackupSettingsWindow(BackupScheduler service) {
            scheduler = service;
            edited = service.Settings.Copy();
            Title = "Workshop Lite – " + Texts.Get("settings");
            Width = 790; Height = 700; MinWidth = 520; MaxHeight = System.Windows.SystemParameters.WorkArea.Height; Background = Ui.Bg;
            FontFamily = new System.Windows.Media.FontFamily("Segoe UI"); WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = Texts.Get("heading"), FontSize = 24, FontWeight = FontWeights.Bold, Foreground = Ui.Navy, TextWrapping = TextWrapping.Wrap });
            Label(panel, Texts.Get("folder"));
            DockPanel folderRow = new DockPanel(); DockPanel.SetDock(browse, Dock.Right); folderRow.Children.Add(browse);
            folder.IsReadOnly = true; folder.Text = edited.DisplayPath; folderRow.Children.Add(folder); panel.Children.Add(folderRow);
            enabled.Content = Texts.Get("enable"); enabled.IsChecked = edited.Enabled; enabled.Margin = new Thickness(0,18,0,8); panel.Children.Add(enabled);
            StackPanel intervalRow = new StackPanel { Orientation = Orientation.Horizontal };
            interval.MinWidth = 0; interval.Width = 100; intervalRow.Children.Add(interval);
            unit.Items.Add(Texts.Get("minutes")); unit.Items.Add(Texts.Get("hours")); unit.Items.Add(Texts.Get("days"));
            // Picks the largest unit that divides the stored minutes evenly: 2880 gives days, 120
            // gives hours, 90 gives minutes. This must run before the next line because Factor
            // reads SelectedIndex.
            unit.SelectedIndex = edited.IntervalMinutes % 1440 == 0 ? 2 : (edited.IntervalMinutes % 60 == 0 ? 1 : 0);
            // The division is exact because of the unit chosen above, so 2880 minutes shows as 2
            // days.
            interval.Text = (edited.IntervalMinutes / Factor()).ToString(CultureInfo.InvariantCulture);
            intervalRow.Children.Add(unit); panel.Children.Add(intervalRow);
            onClose.Content = new TextBlock { Text = Texts.Get("onClose"), TextWrapping = TextWrapping.Wrap }; onClose.IsChecked = edited.BackupOnClose; onClose.Margin = new Thickness(0,18,0,0); panel.Children.Add(onClose);
            panel.Children.Add(new TextBlock { Text = Texts.Get("scheduleHelp"), TextWrapping = TextWrapping.Wrap, FontSize = 13, Foreground = Ui.Muted, Margin = new Thickness(0,10,0,0) });
            Label(panel, Texts.Get("keep")); copies.Text = edited.KeepCopies.ToString(CultureInfo.InvariantCulture); copies.MinWidth = 0; copies.Width = 100; copies.HorizontalAlignment = HorizontalAlignment.Left; panel.Children.Add(copies);
            StackPanel details = new StackPanel();
            foreach (string key in new string[] { "contents", "privacy" }) { details.Children.Add(new TextBlock { Text = Texts.Get(key), TextWrapping = TextWrapping.Wrap, FontSize = 13, Foreground = Ui.Muted, Margin = new Thickness(0,12,0,0) }); }
            panel.Children.Add(new Expander { Header = Texts.Get("more"), Content = details, Margin = new Thickness(0,14,0,0) });
            Label(panel, Texts.Get("status")); panel.Children.Add(status); panel.Children.Add(feedback);
            WrapPanel actions = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0,18,0,0) };
            Button cancel = Ui.Button("Sulge", false); cancel.Click += (sender, args) => { Close(); };
            actions.Children.Add(cancel); actions.Children.Add(now); actions.Children.Add(save);
            panel.Children.Add(actions);
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = new Border { Background = System.Windows.Media.Brushes.White, Margin = new Thickness(16), Padding = new Thickness(22), CornerRadius = new CornerRadius(10), Child = panel } };
            // If UsbVolumes.Select throws, its message goes to feedback and the folder text keeps
            // the previous path.
            browse.Click += (sender, args) => { using (Forms.FolderBrowserDialog dialog = new Forms.FolderBrowserDialog { Description = Texts.Get("folder"), ShowNewFolderButton = true }) { if (dialog.ShowDialog() != Forms.DialogResult.OK) return; try { UsbVolumes.Select(edited, dialog.SelectedPath); folder.Text = edited.DisplayPath; feedback.Text = ""; } catch (Exception ex) { feedback.Text = ex.Message; } } };
            // Save applies the settings first, then calls Tick with the current UTC time so the
            // scheduler can act on them before the window closes. If validation fails, the window
            // stays open and shows the error.
            save.Click += (sender, args) => { if (Apply()) { scheduler.Tick(DateTime.UtcNow); Close(); } };
            // Applies first, so a manual run uses the values now on screen.
            now.Click += (sender, args) => { if (Apply()) scheduler.RunNow(); };
            // Unsubscribing on Closed stops the scheduler from calling Refresh on a window that is
            // already closed.
            scheduler.Changed += OnChanged; Closed += (sender, args) => scheduler.Changed -= OnChanged;
            enabled.Checked += (sender, args) => Refresh(); enabled.Unchecked += (sender, args) => Refresh(); Refresh();
        }

        /// <summary>
        /// Minutes in one selected unit: 1, 60 or 1440.
        /// </summary>
        private int Factor() { return unit.SelectedIndex == 2 ? 1440 : (unit.SelectedIndex == 1 ? 60 : 1); }
        private static void Label(StackPanel panel, string text) { panel.Children.Add(new TextBlock { Text = text, FontWeight = FontWeights.SemiBold, Foreground = Ui.Navy, Margin = new Thickness(0,12,0,6), TextWrapping = TextWrapping.Wrap }); }
        /// <summary>
        /// Validates the inputs, writes them into the edited copy and passes it to scheduler.Apply.
        /// Any exception, including one thrown by scheduler.Apply, ends up as the feedback text and
        /// a false result.
        /// </summary>
        private bool Apply() {
            try {
                int minutes = 0;
                // The interval is checked only when scheduling is on. NumberStyles.None rejects
                // signs, spaces and separators. The upper bound is one week in the chosen unit:
                // 10080 minutes, 168 hours or 7 days.
                if (enabled.IsChecked == true && (!int.TryParse(interval.Text, NumberStyles.None, CultureInfo.InvariantCulture, out minutes) || minutes < 1 || minutes > 10080 / Factor())) throw new IOException(Texts.Get("intervalError"));
                int keep;
                // The retention count is always checked, whether scheduling is on or off, and must
                // be between 1 and 100.
                if (!int.TryParse(copies.Text, NumberStyles.None, CultureInfo.InvariantCulture, out keep) || keep < 1 || keep > 100) throw new IOException(Texts.Get("retentionError"));
                edited.Enabled = enabled.IsChecked == true; edited.BackupOnClose = onClose.IsChecked == true;
                // When scheduling is off, minutes stays 0, so the stored interval is left
                // unchanged.
                if (edited.Enabled) edited.IntervalMinutes = minutes * Factor();
                edited.KeepCopies = keep;
                // When the destination is unchanged, the scheduler's current last-success values
                // replace the ones copied when the window opened, because a backup may have run
                // since then. For a new destination the copy's values are kept.
                if (edited.VolumeId == scheduler.Settings.VolumeId && edited.RelativeFolder == scheduler.Settings.RelativeFolder) { edited.LastSuccessUtc = scheduler.Settings.LastSuccessUtc; edited.LastBackup = scheduler.Settings.LastBackup; }
                scheduler.Apply(edited);
                feedback.Text = ""; return true;
            } catch (Exception ex) { feedback.Text = ex.Message; return false; }
        }
        private void OnChanged(object sender, EventArgs args) { Refresh(); }
        private void Refresh() {
            // While the scheduler is busy, every input and action button is disabled except Close.
            save.IsEnabled = now.IsEnabled = browse.IsEnabled = enabled.IsEnabled = onClose.IsEnabled = copies.IsEnabled = !scheduler.Busy;
            // Interval and unit are enabled only when the scheduler is idle and scheduling is
            // checked.
            interval.IsEnabled = unit.IsEnabled = scheduler.Busy ? false : (enabled.IsChecked == true);
            status.Text = scheduler.Detail;
            // DateTime.MinValue means no successful backup has been recorded, so the last and next
            // lines are left out.
            if (scheduler.Settings.LastSuccessUtc != DateTime.MinValue) {
                // Adds the last-success time only if Detail does not already mention it, so it is
                // not shown twice.
                if (!status.Text.Contains(Texts.Get("lastSuccess"))) status.Text += "\n" + Texts.Get("last") + " " + scheduler.Settings.LastSuccessUtc.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                // The next run is the last success plus the interval. For example, a last success
                // at 10:00 with 1440 minutes gives 10:00 the following day.
                if (scheduler.Settings.Enabled) status.Text += "\n" + Texts.Get("next") + " " + scheduler.Settings.LastSuccessUtc.AddMinutes(scheduler.Settings.IntervalMinutes).ToLocalTime().ToString("dd.MM.yyyy HH:mm");
            }
        }
    }

    /// <summary>
    /// Modal window shown while the app is closing. Its DialogResult tells the caller whether to
    /// finish closing.
    /// </summary>
    public class CloseBackupWindow : System.Windows.Window {
        private readonly BackupScheduler scheduler;
        private readonly TextBlock status = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 14, Margin = new Thickness(0,12,0,16) };
        private readonly Button retry = Ui.Button(Texts.Get("retry"), true);
        private readonly Button skip = Ui.Button(Texts.Get("without"), false);
        public CloseBackupWindow(BackupScheduler service) {
            scheduler = service;
            Title = Texts.Get("closingTitle");
            Width = 660; Height = 350; MinWidth = 420; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Background = Ui.Bg;
            FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
            StackPanel panel = new StackPanel { Margin = new Thickness(24) };
            panel.Children.Add(new TextBlock { Text = Texts.Get("closingTitle"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Ui.Navy });
            status.Foreground = Ui.Navy;
            panel.Children.Add(status);
            WrapPanel actions = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right };
            // Back cancels the pending close and returns false. Setting DialogResult also closes
            // the window.
            Button back = Ui.Button(Texts.Get("back"), false); back.Click += (sender, args) => { scheduler.CancelClose(); DialogResult = false; };
            retry.Click += (sender, args) => BeginBackup();
            // Skip returns true without a successful backup.
            skip.Click += (sender, args) => DialogResult = true;
            actions.Children.Add(back); actions.Children.Add(skip); actions.Children.Add(retry);
            panel.Children.Add(actions);
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = panel };
            // The backup starts once the window has loaded. CancelClose runs on every close,
            // including after a success or a skip.
            Loaded += (sender, args) => BeginBackup(); Closed += (sender, args) => scheduler.CancelClose();
        }
        private void BeginBackup() {
            // Retry and skip are hidden while a run is in progress, so only Back stays available.
            retry.Visibility = Visibility.Collapsed; skip.Visibility = Visibility.Collapsed;
            status.Text = Texts.Get("closingHelp");
            // The callback closes the window with true on success. On failure it shows the error
            // and reveals retry and skip.
            scheduler.PrepareClose((success, error) => {
                if (success) { DialogResult = true; return; }
                status.Text = Texts.Get("closeFailed") + "\n\n" + error;
                retry.Visibility = Visibility.Visible; skip.Visibility = Visibility.Visible;
            });
        }
    }
}
