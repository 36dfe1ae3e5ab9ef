/*
 * Holds a fixed three-language table of interface texts and returns the one for the current
 * language on each call. It also supplies a restore guide that carries all three languages in one
 * string. Get picks the column from L.Code at the moment of the call, so switching the language
 * changes later lookups without rebuilding anything. The table is private and only read in this
 * class. RestoreInstructions does not consult L.Code at all. SettingsWindow uses the "settings"
 * entry for both its title and its top heading.
 */
using System.Collections.Generic;

namespace WorkshopLiteWpf
{
    /// <summary>
    /// Texts of the USB backup code, looked up by a short key rather than by the Estonian text,
    /// since several of them are long help paragraphs. Each entry is Estonian, English, Russian.
    /// </summary>
    public static class Texts
    {
        /// <summary>
        /// The dictionary uses its default case-sensitive comparer, so a lookup of "Settings"
        /// misses the "settings" entry and comes back as the key. Each array must keep at least
        /// three items in the order Get indexes: Estonian, English, Russian. The ranges named in
        /// intervalError, keep and retentionError are wording only; nothing in this class checks a
        /// value against them.
        /// </summary>
        static readonly Dictionary<string, string[]> values = new Dictionary<string, string[]>
        {
            { "settings", new[] { "Seaded", "Settings", "Настройки" } },
            { "heading", new[] { "Varukoopia USB-kettale või teisele kettale", "Backup to a USB drive or another drive", "Резервная копия на USB-накопитель или другой диск" } },
            { "folder", new[] { "Varukoopiate kaust", "Backup folder", "Папка резервных копий" } },
            { "browse", new[] { "Vali kaust…", "Choose folder…", "Выбрать папку…" } },
            { "enable", new[] { "Tee varukoopia automaatselt", "Back up automatically", "Создавать копию автоматически" } },
            { "minutes", new[] { "minutit", "minutes", "минут" } },
            { "hours", new[] { "tundi", "hours", "часов" } },
            { "days", new[] { "päeva", "days", "дней" } },
            { "onClose", new[] { "Tee varukoopia ka programmi sulgemisel", "Also back up when the program closes", "Также создавать копию при закрытии программы" } },
            { "scheduleHelp", new[] { "Varukoopia tehakse, kui programm on avatud ja valitud ketas on ühendatud. Kui ketast pole, proovitakse uuesti minuti pärast.", "A backup is made while the program is open and the chosen drive is connected. If the drive is missing, it is tried again a minute later.", "Копия создаётся, когда программа открыта и выбранный диск подключён. Если диска нет, попытка повторяется через минуту." } },
            { "keep", new[] { "Säilitatavate koopiate arv (1–100)", "Number of copies to keep (1–100)", "Сколько копий хранить (1–100)" } },
            { "contents", new[] { "Koopias on andmefail, pildid, programm ise, litsentsitekstid ja RESTORE.txt. Iga faili kontrollitakse pärast kopeerimist.", "A copy holds the data file, pictures, the program itself, the licence texts and RESTORE.txt. Every file is checked after copying.", "Копия содержит файл данных, изображения, саму программу, тексты лицензии и RESTORE.txt. Каждый файл проверяется после копирования." } },
            { "privacy", new[] { "Koopias on kliendiandmed. Hoia ketast turvaliselt; andmeid ei saadeta kuhugi mujale.", "The copy holds customer data. Keep the drive safe; the data is not sent anywhere else.", "Копия содержит данные клиентов. Храните диск в безопасности; данные никуда не отправляются." } },
            { "more", new[] { "Mida koopia sisaldab", "What a copy contains", "Что содержит копия" } },
            { "status", new[] { "Olek", "Status", "Состояние" } },
            { "now", new[] { "Tee varukoopia kohe", "Back up now", "Создать копию сейчас" } },
            { "last", new[] { "Viimane varukoopia:", "Last backup:", "Последняя копия:" } },
            { "lastSuccess", new[] { "Viimane õnnestunud varukoopia:", "Last successful backup:", "Последняя успешная копия:" } },
            { "next", new[] { "Järgmine varukoopia:", "Next backup:", "Следующая копия:" } },
            { "intervalError", new[] { "Vahemik peab olema 1 minut kuni 7 päeva.", "The interval must be 1 minute to 7 days.", "Интервал должен быть от 1 минуты до 7 дней." } },
            { "retentionError", new[] { "Koopiate arv peab olema 1–100.", "The number of copies must be 1–100.", "Количество копий должно быть 1–100." } },
            { "folderError", new[] { "Kausta tee ei sobi.", "The folder path is not valid.", "Недопустимый путь к папке." } },
            { "chooseFirst", new[] { "Vali kõigepealt varukoopiate kaust.", "Choose the backup folder first.", "Сначала выберите папку резервных копий." } },
            { "settingsReadError", new[] { "USB-varunduse seadeid ei saanud lugeda; kasutatakse vaikeseadeid.", "The USB backup settings could not be read; defaults are used.", "Не удалось прочитать настройки USB-копирования; используются значения по умолчанию." } },
            { "volumeError", new[] { "Ketta tunnust ei saanud lugeda.", "The drive's identity could not be read.", "Не удалось определить диск." } },
            { "driveError", new[] { "Vali USB-ketas või muu kohalik ketas, mis on valmis.", "Choose a USB drive or another local drive that is ready.", "Выберите USB-накопитель или другой готовый локальный диск." } },
            { "differentDrive", new[] { "Vali teine ketas: varukoopia samal kettal kaoks koos andmetega.", "Choose another drive: a backup on the same drive would be lost with the data.", "Выберите другой диск: копия на том же диске пропадёт вместе с данными." } },
            { "driveMissing", new[] { "Valitud varukoopiate ketast ei leitud. Ühenda ketas.", "The chosen backup drive was not found. Connect the drive.", "Выбранный диск для копий не найден. Подключите диск." } },
            { "linksError", new[] { "Kaustas on link või ühenduspunkt; varukoopiat sinna ei tehta.", "The folder contains a link or junction; no backup is made there.", "Папка содержит ссылку или точку соединения; копия туда не создаётся." } },
            { "sourceChanged", new[] { "Fail muutus varukoopia tegemise ajal. Proovi uuesti.", "A file changed while the backup was made. Try again.", "Файл изменился во время копирования. Повторите попытку." } },
            { "invalidBackup", new[] { "Varukoopia on vigane või puudulik.", "The backup is damaged or incomplete.", "Резервная копия повреждена или неполна." } },
            { "cleanupError", new[] { "Varukoopia tehti, kuid vanu koopiaid ei saanud eemaldada.", "The backup was made, but old copies could not be removed.", "Копия создана, но старые копии удалить не удалось." } },
            { "closingTitle", new[] { "Varukoopia enne sulgemist", "Backup before closing", "Копия перед закрытием" } },
            { "closingHelp", new[] { "Varukoopiat tehakse. Programm suletakse, kui see on valmis.", "The backup is being made. The program closes when it is done.", "Создаётся копия. Программа закроется после её завершения." } },
            { "closeFailed", new[] { "Varukoopia ebaõnnestus.", "The backup failed.", "Создать копию не удалось." } },
            { "retry", new[] { "Proovi uuesti", "Try again", "Повторить" } },
            { "without", new[] { "Sulge ilma varukoopiata", "Close without backup", "Закрыть без копии" } },
            { "back", new[] { "Tagasi programmi", "Back to the program", "Вернуться в программу" } },
            { "off", new[] { "USB-varundus on välja lülitatud.", "USB backup is off.", "USB-копирование выключено." } },
            { "waiting", new[] { "USB-varundus on sees.", "USB backup is on.", "USB-копирование включено." } },
            { "running", new[] { "Varukoopiat tehakse…", "Backing up…", "Создаётся копия…" } },
        };

        /// <summary>
        /// An unknown key comes back unchanged, as L.T does with a missing translation.
        /// </summary>
        public static string Get(string key)
        {
            string[] text;
            // A miss returns the key itself, so a mistyped key shows on screen as the raw key
            // instead of throwing. A null key is not covered: TryGetValue throws
            // ArgumentNullException for it.
            if (!values.TryGetValue(key, out text)) return key;
            // Any code other than "en" or "ru" falls to the Estonian text. For example,
            // Get("retry") gives "Try again" under "en", "Повторить" under "ru", and "Proovi
            // uuesti" under "et" or any other code.
            return L.Code == "en" ? text[1] : L.Code == "ru" ? text[2] : text[0];
        }

        /// <summary>
        /// The text is rebuilt on every read and is the same whatever the language, because all
        /// three versions sit in one string.
        /// </summary>
        public static string RestoreInstructions
        {
            get
            {
                // Lines are joined with \r\n, the Windows line ending. The file names, folder
                // names and the ".partial" rule are fixed text here, not taken from any constant,
                // so a change to the backup layout needs a matching edit to this wording.
                return "Workshop Lite – varukoopia / backup / резервная копия\r\n\r\n" +
                    "ET: See kaust on Workshop Lite'i täielik varukoopia: workshop_data.xml (andmed), images ja machine_images (pildid), WorkshopLite.exe, legal (litsentsitekstid) ja backup_manifest.xml (failide kontrollsummad).\r\n" +
                    "Taastamiseks ava Workshop Lite, vali Seaded → Taasta ja vali see kaust. Kaust, mille nimi lõpeb \".partial\", on poolik ja seda ei saa taastada.\r\n\r\n" +
                    "EN: This folder is a full Workshop Lite backup: workshop_data.xml (data), images and machine_images (pictures), WorkshopLite.exe, legal (licence texts) and backup_manifest.xml (file checksums).\r\n" +
                    "To restore, open Workshop Lite, choose Settings → Restore and select this folder. A folder whose name ends in \".partial\" is incomplete and cannot be restored.\r\n\r\n" +
                    "RU: Эта папка — полная резервная копия Workshop Lite: workshop_data.xml (данные), images и machine_images (изображения), WorkshopLite.exe, legal (тексты лицензии) и backup_manifest.xml (контрольные суммы).\r\n" +
                    "Для восстановления откройте Workshop Lite, выберите Настройки → Восстановить и укажите эту папку. Папка с именем на \".partial\" неполная, её восстановить нельзя.\r\n";
            }
        }
    }
}
