/*
 * Turns Estonian UI text into English or Russian and formats it with a culture that matches the
 * chosen language. A static constructor fills one table keyed by the exact Estonian string. Each
 * entry holds the English text at index 0 and the Russian at index 1. Setting Code picks the
 * language and switches the current thread's culture, which F then uses for numbers and dates. T
 * returns the Estonian key whenever a text has no entry, so unregistered text still shows, only
 * untranslated.
 */
using System.Collections.Generic;

namespace FilamentLite
{
/* Estonian is the source language of the UI. English and Russian texts are looked up by the
   Estonian text, and the same format arguments are used for every language. */
public static class L
{
    /// <summary>
    /// Starts as Estonian, but the thread culture is left alone until Code is assigned. Until then,
    /// F formats with whatever culture the thread already had.
    /// </summary>
    private static string code = "et";

    /// <summary>
    /// Reading Code triggers the static constructor like any other member. Only the setter touches
    /// the thread culture.
    /// </summary>
    public static string Code
    {
        get { return code; }
        set
        {
            // Any value other than exactly "en" or "ru" becomes "et", including null, empty or
            // "EN". So Code always holds one of three codes, and T's index is always 0 or 1.
            code = value == "en" ? "en" : value == "ru" ? "ru" : "et";
            // Maps "et" to et-EE, "ru" to ru-RU and everything else, which here can only be "en",
            // to en-GB. English therefore uses British day-first dates and comma thousands
            // separators.
            string culture = code == "et" ? "et-EE" : code == "ru" ? "ru-RU" : "en-GB";
            // Only the calling thread changes, and CurrentUICulture is not touched. F running on
            // another thread formats with that thread's own culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(culture);
        }
    }

    /// <summary>
    /// Uses the default ordinal, case-sensitive comparer. A caller's text must match a key
    /// character for character, including punctuation, line breaks and dashes.
    /// </summary>
    private static readonly Dictionary<string, string[]> words =
        new Dictionary<string, string[]>();

    /// <summary>
    /// Indexer assignment means a repeated Estonian key silently replaces the earlier pair instead
    /// of throwing as Add would.
    /// </summary>
    private static void A(string et, string en, string ru)
    {
        words[et] = new string[] { en, ru };
    }

    /// <summary>
    /// Resolves in three steps. Null gives "". Estonian returns the key unchanged without
    /// consulting the table. Otherwise it returns slot 1 for Russian or slot 0 for English.
    /// Example: with Code "ru", T("Salvesta") gives "Сохранить", while T("Unknown") gives
    /// "Unknown".
    /// </summary>
    public static string T(string key)
    {
        if (key == null) return "";
        if (Code == "et") return key;
        string[] r;
        return words.TryGetValue(key, out r) ? r[Code == "ru" ? 1 : 0] : key;
    }

    /// <summary>
    /// Translates first, then formats, so placeholders are read from the translated text. Each
    /// language's text must use only indexes below args.Length, or string.Format throws
    /// FormatException. Example: with Code "en", F("Kokku: {0} pooli · {1:N2} €", 3, 59.7) gives
    /// "Total: 3 spools · €59.70", and with "et" the same call gives "Kokku: 3 pooli · 59,70 €".
    /// </summary>
    public static string F(string key, params object[] args)
    {
        // CurrentCulture is read at call time, so the separators follow whatever Code last set on
        // this thread.
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, T(key), args);
    }

    // Estonian UI labels with their English and Russian texts
    static L()
    {
        // Static field initializers run before this body, so words exists by the first A call. The
        // whole table is built once, on first use of any member of L.
        A("Kogu lao väärtus", "Total stock value", "Стоимость всего склада");
        A("Laoaruanne A4", "Inventory report A4", "Отчёт склада A4");
        // Keys are whole sentences including the final period. A caller that drops or changes
        // punctuation gets the Estonian text back.
        A("Kogu aktiivne laojääk ostuhinnas. Filtrid koguväärtust ei muuda.", "All active stock at purchase cost. Filters do not change the total.", "Весь активный остаток по закупочной цене. Фильтры не меняют итог.");
        A("Seaded", "Settings", "Настройки"); A("Kujundus", "Appearance", "Оформление"); A("Ookean", "Ocean", "Океан");
        A("Mets", "Forest", "Лес"); A("Ploom", "Plum", "Слива");
        A("Kujundus jäetakse järgmiseks avamiseks meelde.", "Your appearance choice is saved for next time.", "Выбранное оформление сохраняется для следующего запуска.");
        A("Andmed ja varukoopiad", "Data and backups", "Данные и резервные копии");
        A("CSV-faili lähevad laotabelis filtreeritud read.", "CSV exports the currently filtered inventory rows.", "В CSV экспортируются строки склада с учётом фильтров.");
        A("Kustuta", "Delete", "Удалить"); A("Kustutatud", "Deleted", "Удалено");
        A("Pool on kustutatud.", "This spool has been deleted.", "Катушка удалена.");
        A("Rull", "Spool", "Катушка");
        A("Pool eemaldati laost. Ajalugu säilib.", "Spool removed from inventory. History is retained.", "Катушка удалена со склада. История сохранена.");
        // Each language uses placeholders {0} to {4}. {0} to {3} are inserted as given. {4:N0}
        // rounds grams to a whole number with culture grouping, so 1234.6 shows as "1,235" in
        // en-GB. The embedded \n breaks are part of the key and must appear in the caller's text
        // too.
        A("Kustutada pool {0} ({1} {2}, {3})?\nLaost eemaldatakse {4:N0} g. Liikumiste ajalugu säilib.\nEnne kustutamist tehakse automaatne varukoopia.", "Delete spool {0} ({1} {2}, {3})?\nThis removes {4:N0} g from inventory. History is retained.\nAn automatic backup is made before deletion.", "Удалить катушку {0} ({1} {2}, {3})?\nСо склада будет удалено {4:N0} г. История сохранится.\nПеред удалением создаётся резервная копия.");
        A("6 kuu litsents", "6-month license", "Лицензия на 6 месяцев");
        A("1 aasta litsents", "1-year license", "Лицензия на 1 год");
        A("Eluaegne litsents", "Lifetime license", "Бессрочная лицензия");
        A("Aktiivne", "Active", "Активна");
        A("Aegunud", "Expired", "Истекла");
        A("Pole veel alanud", "Not yet started", "Ещё не началась");
        A("Ei aegu", "Does not expire", "Без срока действия");
        A("Lõppkuupäev puudub. Litsents ei aegu.", "No end date. This license does not expire.", "Конечной даты нет. Лицензия бессрочная.");
        // The character between {0} and {1} is an en dash, not a hyphen. A caller using a hyphen
        // would miss this entry.
        A("Kehtib {0}–{1} (kaasa arvatud).", "Valid {0}–{1} (inclusive).", "Действует {0}–{1} (включительно).");
        A("Litsents algab {0}.", "License starts on {0}.", "Лицензия начнётся {0}.");
        A("Litsents aegus {0}.", "License expired on {0}.", "Лицензия истекла {0}.");
        A("Jätkamiseks sisesta uus litsentsikood.", "Enter a new license key to continue.", "Для продолжения введите новый ключ.");
        A("Litsents vajab kontrolli", "License needs verification", "Требуется проверка лицензии");
        A("Kontrolli arvuti kuupäeva ja salvestusõigusi või sisesta uus kood.", "Check the computer date and write permissions, or enter a new key.", "Проверьте дату компьютера и права записи или введите новый ключ.");
        // The wording does not vary with the count. {0} goes into the same text for one day or
        // many.
        A("Alles {0} kalendripäeva (koos tänasega).", "{0} calendar days left (including today).", "Осталось {0} календарных дней (включая сегодня).");
        A("Kuni {0} · alles {1} päeva", "Until {0} · {1} days left", "До {0} · осталось {1} дней");
        A("7-päevane prooviversioon", "7-day trial", "Пробная версия на 7 дней");
        A("Prooviversioon", "Trial", "Пробная версия"); A("Prooviversioon on lõppenud", "Trial has ended", "Пробный период завершён");
        A("Prooviversiooni ei saa kontrollida", "Cannot verify trial", "Не удалось проверить пробный период");
        A("Alla 1 tunni", "Less than 1 hour", "Менее 1 часа");
        // Both placeholders are inserted unformatted, so the caller decides how the day and hour
        // counts look.
        A("Alles {0} päeva ja {1} tundi", "{0} days and {1} hours left", "Осталось {0} дней и {1} часов");
        A("Prooviversioon lõpeb {0}.", "Trial ends on {0}.", "Пробный период закончится {0}.");
        A("Aktiveeri / uuenda litsentsi", "Activate / renew license", "Активировать / продлить лицензию");
        A("Filamentide ladu", "Filament inventory", "Склад филамента");
        A("Poolid, värvid ja materjalid ühes kohas", "Spools, colors and materials in one place", "Катушки, цвета и материалы в одном месте");
        A("Ladu", "Inventory", "Склад"); A("Liikumised", "History", "Движения");
        A("Lisa filamenti", "Add filament", "Добавить филамент"); A("Kanna kulusse", "Record usage", "Списать расход");
        A("Kaalu / paranda jääki", "Weigh / adjust balance", "Взвесить / изменить остаток");
        A("Muuda", "Edit", "Изменить"); A("Lisa samasugune", "Add similar", "Добавить похожую");
        A("QR-kleeps", "QR label", "QR-этикетка"); A("Arhiveeri / taasta", "Archive / restore", "Архив / восстановление");
        A("Laos poole", "Spools in stock", "Катушек в наличии"); A("Filamenti kokku", "Total filament", "Всего филамента");
        A("Lao väärtus", "Stock value", "Стоимость остатков"); A("Vähe alles", "Running low", "Мало осталось");
        // The key ends with the single ellipsis character, not three dots. Text ending in "..."
        // would not find this entry.
        A("Otsi tootjat, värvi, ID-d või asukohta…", "Search brand, color, ID or location…", "Поиск бренда, цвета, ID или места…");
        A("Kõik materjalid", "All materials", "Все материалы");
        A("Kõik värvid", "All colors", "Все цвета"); A("Kõik tootjad", "All brands", "Все производители");
        A("Kõik aktiivsed", "All active", "Все активные"); A("Ainult laos", "In stock only", "Только в наличии");
        A("Tühjad poolid", "Empty spools", "Пустые катушки");
        A("Arhiiv", "Archive", "Архив"); A("Puhasta filtrid", "Clear filters", "Сбросить фильтры");
        A("Tootja", "Brand", "Производитель"); A("Materjal", "Material", "Материал");
        A("Variant", "Variant", "Вариант");
        A("Värv", "Color", "Цвет"); A("Asukoht", "Location", "Место");
        A("Jääk (g)", "Remaining (g)", "Остаток (г)"); A("Algkaal (g)", "Initial weight (g)", "Начальный вес (г)");
        A("Ostuhind / pool (€)", "Purchase / spool (€)", "Цена за катушку (€)");
        A("Jäägi väärtus (€)", "Remaining value (€)", "Стоимость остатка (€)");
        A("Olek", "Status", "Статус"); A("Laos", "In stock", "В наличии");
        A("Tühi", "Empty", "Пустая"); A("Arhiveeritud", "Archived", "В архиве");
        A("Taastatud", "Restored", "Восстановлено"); A("Uus filament", "New filament", "Новый филамент");
        A("Pooli andmed", "Spool details", "Данные катушки");
        A("Vali loendist või kirjuta oma nimetus.", "Choose from the list or enter your own name.", "Выберите из списка или введите своё название.");
        A("Lisavalikud: jääk, läbimõõt, kaal ja ostuandmed", "More options: balance, diameter, weight and purchase details", "Дополнительно: остаток, диаметр, вес и покупка");
        A("Näiteks Matte, Silk, Basic või värvi tootjakood", "For example Matte, Silk, Basic or the brand color code", "Например Matte, Silk, Basic или код цвета производителя");
        A("Värvikood (#RRGGBB)", "Color code (#RRGGBB)", "Код цвета (#RRGGBB)"); A("Läbimõõt (mm)", "Diameter (mm)", "Диаметр (мм)");
        A("Tühja pooli kaal (g)", "Empty spool weight (g)", "Вес пустой катушки (г)"); A("Hoiatus alla (g)", "Low-stock threshold (g)", "Порог предупреждения (г)");
        A("Poolide arv", "Number of spools", "Число катушек"); A("Ostukuupäev", "Purchase date", "Дата покупки");
        A("Tarnija", "Supplier", "Поставщик"); A("Märkused", "Notes", "Примечания");
        A("Salvesta", "Save", "Сохранить"); A("Loobu", "Cancel", "Отмена"); A("Sulge", "Close", "Закрыть");
        A("Sisesta ühe pooli kaal ja hind. Iga pool saab oma ID.", "Enter the weight and price of one spool. Each spool gets its own ID.", "Введите вес и цену одной катушки. Каждая получит свой ID.");
        // Currency placement differs by language: Estonian and Russian put € after the amount,
        // English before it. {1:N2} always shows two decimals, with the culture's own decimal
        // mark.
        A("Kokku: {0} pooli · {1:N2} €", "Total: {0} spools · €{1:N2}", "Итого: {0} катушек · {1:N2} €");
        A("Täida tootja, materjal ja värv.", "Enter brand, material and color.", "Укажите производителя, материал и цвет.");
        A("Kontrolli kaalu, jääki ja hinda.", "Check the weight, balance and price.", "Проверьте вес, остаток и цену.");
        A("Värvikood peab olema kujul #RRGGBB.", "Use a color code in #RRGGBB format.", "Код цвета должен быть в формате #RRGGBB.");
        A("Poolide arv peab olema 1–100.", "Spool count must be 1–100.", "Число катушек должно быть от 1 до 100.");
        A("Sisesta arv: {0}", "Enter a number: {0}", "Введите число: {0}"); A("Kulunud filament (g)", "Filament used (g)", "Израсходовано (г)");
        A("Uus netojääk (g)", "New net balance (g)", "Новый вес нетто (г)");
        A("Kaal koos pooliga (g)", "Gross weight with spool (g)", "Вес вместе с катушкой (г)");
        A("Lahuta tühja pooli kaal", "Subtract empty spool weight", "Вычесть вес пустой катушки");
        A("Prinditöö või selgitus", "Print job or explanation", "Задание печати или пояснение");
        // Both weights use N0, so fractional grams are rounded to whole numbers in every language.
        A("Praegu {0:N0} g · tühi pool {1:N0} g", "Currently {0:N0} g · empty spool {1:N0} g", "Сейчас {0:N0} г · пустая катушка {1:N0} г");
        A("Kontrolli kogust.", "Check the quantity.", "Проверьте количество.");
        A("Jääk peab olema 0 ja algkaalu vahel.", "Balance must be between 0 and the initial weight.", "Остаток должен быть от 0 до начального веса.");
        A("Muuda jääki kaalumise kaudu.", "Use weighing to change the balance.", "Для изменения остатка используйте взвешивание.");
        A("Arhiveerida saab ainult tühja pooli.", "Only empty spools can be archived.", "Архивировать можно только пустые катушки.");
        A("Vali kõigepealt pool.", "Select a spool first.", "Сначала выберите катушку.");
        A("Sissetulek", "Stock received", "Приход"); A("Kasutamine", "Usage", "Расход");
        A("Kaalumine / parandus", "Weighing / adjustment", "Взвешивание / корректировка");
        A("Andmete muutmine", "Details changed", "Изменение данных"); A("Aeg", "Time", "Время");
        A("Pool / filament", "Spool / filament", "Катушка / филамент");
        A("Toiming", "Action", "Действие"); A("Muutus (g)", "Change (g)", "Изменение (г)");
        A("Selgitus", "Explanation", "Пояснение");
        A("Otsi liikumist või pooli ID-d…", "Search history or spool ID…", "Поиск движения или ID катушки…");
        A("CSV eksport", "Export CSV", "Экспорт CSV"); A("Varukoopia", "Backup", "Резервная копия");
        A("Taasta varukoopia", "Restore backup", "Восстановить копию"); A("Teave / litsents", "About / license", "О программе / лицензия");
        A("Fail salvestatud.", "File saved.", "Файл сохранён."); A("Salvestatud", "Saved", "Сохранено");
        A("Viga", "Error", "Ошибка"); A("Vigane varukoopia.", "Invalid backup.", "Некорректная резервная копия.");
        A("Asendada praegune ladu valitud varukoopiaga? Praegusest laost jääb automaatne varukoopia.", "Replace the current inventory with this backup? An automatic backup of the current inventory will be kept.", "Заменить текущий склад выбранной копией? Текущий склад будет автоматически сохранён.");
        A("Andmefaili ei saanud avada. Vali taastamiseks varukoopia. Algset faili ei kirjutata üle.", "Could not open the data file. Select a backup to restore. The original file will not be overwritten.", "Не удалось открыть данные. Выберите резервную копию. Исходный файл не будет перезаписан.");
        // {1:N3} shows kilograms to three decimals. For example, 2.5 shows as "2.500" in English
        // and "2,500" in Estonian or Russian. {2:N2} keeps two decimals for euros.
        A("Näha {0} pooli · {1:N3} kg · {2:N2} €", "Showing {0} spools · {1:N3} kg · €{2:N2}", "Показано {0} катушек · {1:N3} кг · {2:N2} €");
        // The key contains Estonian „ “ quotes, and the Russian text uses « ». The caller's string
        // must use the same Estonian quote characters.
        A("Ladu on tühi. Alusta nupust „Lisa filamenti“.", "Inventory is empty. Start with Add filament.", "Склад пуст. Нажмите «Добавить филамент».");
        A("Filtritele vastavaid poole ei leitud.", "No spools match these filters.", "По заданным фильтрам катушки не найдены.");
        A("Üks pool on üks laorida. Jääk ja lao väärtus vähenevad kasutamisel.", "Each spool has its own row. Usage reduces its balance and stock value.", "Каждая катушка — отдельная строка. Расход уменьшает остаток и стоимость.");
        A("Aktiveeri litsents", "Activate license", "Активировать лицензию");
        A("Aktiveeri", "Activate", "Активировать"); A("Kopeeri Machine ID", "Copy Machine ID", "Копировать Machine ID");
        A("Litsentsikood", "License key", "Лицензионный ключ"); A("Saada Machine ID müüjale ja sisesta saadud kood.", "Send your Machine ID to the seller and enter the key you receive.", "Отправьте Machine ID продавцу и введите полученный ключ.");
        A("Kood ei kehti, on aegunud või arvuti kuupäev on vale.", "Key is invalid, expired or the computer date is incorrect.", "Ключ недействителен, истёк или дата компьютера неверна.");
        A("Proovi 7 päeva", "Try for 7 days", "Попробовать 7 дней");
        A("Jätka prooviversiooni", "Continue trial", "Продолжить пробный период");
        A("Prooviaeg algab nupule vajutamisel.", "The trial starts when you press the button.", "Пробный период начнётся после нажатия кнопки.");
        A("Litsents kuni {0}", "License until {0}", "Лицензия до {0}");
        A("Litsents: eluaegne", "License: lifetime", "Лицензия: бессрочная");
        A("Litsents ei kehti. Sisesta uus litsentsikood.", "License is not valid. Enter a new key.", "Лицензия недействительна. Введите новый ключ.");
        A("Prooviversioon kuni {0}", "Trial until {0}", "Пробный период до {0}");
        A("Prooviaeg on lõppenud. Sisesta litsentsikood.", "Trial ended. Enter a license key.", "Пробный период завершён. Введите ключ.");
        A("Prooviaega ei saa kontrollida. Kontrolli arvuti kuupäeva ja salvestusõigusi.", "Cannot verify trial. Check the computer date and write permissions.", "Не удалось проверить пробный период. Проверьте дату и права записи.");
        // Several pairs on one line are registered left to right, exactly as separate A calls
        // would be.
        A("Filament Lite on juba avatud.", "Filament Lite is already running.", "Filament Lite уже запущен."); A("Prindi", "Print", "Печать"); A("Prindieelvaade", "Print preview", "Предпросмотр печати");
        A("QR sisaldab pooli ID-d ja püsivaid andmeid. Hetkejääki vaata programmist.", "QR contains the spool ID and fixed details. Check the current balance in the app.", "QR содержит ID и постоянные данные. Текущий остаток смотрите в программе.");
        A("Leht: 100 × 50 mm. Vali printeris sama paberimõõt.", "Page: 100 × 50 mm. Select the same paper size in the printer.", "Страница: 100 × 50 мм. Выберите такой же размер бумаги в принтере.");
        // Colour names are registered like any label, so T translates them too. A colour name
        // without an entry stays Estonian in every language.
        A("Must", "Black", "Чёрный"); A("Valge", "White", "Белый"); A("Hall", "Grey", "Серый");
        A("Hõbedane", "Silver", "Серебристый"); A("Punane", "Red", "Красный"); A("Oranž", "Orange", "Оранжевый");
        A("Kollane", "Yellow", "Жёлтый"); A("Roheline", "Green", "Зелёный"); A("Sinine", "Blue", "Синий");
        A("Lilla", "Purple", "Фиолетовый"); A("Roosa", "Pink", "Розовый"); A("Pruun", "Brown", "Коричневый");
        A("Beež", "Beige", "Бежевый"); A("Kuldne", "Gold", "Золотой"); A("Läbipaistev", "Transparent", "Прозрачный");
        A("Mitmevärviline", "Multicolor", "Многоцветный");
    }
}
}
