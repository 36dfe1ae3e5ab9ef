/*
 * Decides if an automatic backup is due. It is not due when disabled or less than a minute after
 * the last attempt. It is due with no prior success, with a clock set back before that success, or
 * once IntervalMinutes have elapsed.
 */
using System;

namespace WorkshopLiteWpf
{
    public static class BackupTiming
    {
        public static bool Due(UsbBackupSettings settings, DateTime nowUtc, DateTime lastAttemptUtc)
        {
            if (!settings.Enabled) return false;
            if (lastAttemptUtc != DateTime.MinValue && nowUtc >= lastAttemptUtc &&
                nowUtc - lastAttemptUtc < TimeSpan.FromMinutes(1))
                return false;
            return settings.LastSuccessUtc == DateTime.MinValue ||
                   nowUtc < settings.LastSuccessUtc ||
                   nowUtc - settings.LastSuccessUtc >= TimeSpan.FromMinutes(settings.IntervalMinutes);
        }
    }
}
