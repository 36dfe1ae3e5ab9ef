/*
 * Translates the program's Estonian interface text into English or Russian while it runs, with
 * Estonian itself serving as the lookup key. The static constructor fills two ordinal dictionaries
 * once, both keyed by the Estonian string. Every call reads the active language again from
 * Store.Data.Language and normalizes it to "et", "en" or "ru". T and F translate single strings
 * and format strings, and Xaml rewrites quoted attribute values inside a markup string. Whenever
 * no entry exists, the Estonian text passes through unchanged, so an untranslated string still
 * shows up in the interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZaldeRen
{
    /// <summary>
    /// All state lives in the two static tables. The current language is never cached, so a change
    /// to the stored language takes effect on the next call without any reset.
    /// </summary>
    public static class L
    {
        /// <summary>
        /// Maps Estonian source text to English. Keys use ordinal comparison, so case and every
        /// character must match exactly. For example, "EI" and "Ei" are separate entries with
        /// separate translations.
        /// </summary>
        private static readonly Dictionary<string, string> English = new Dictionary<string, string>(StringComparer.Ordinal);
        /// <summary>
        /// Maps the same Estonian keys to Russian. Add writes both tables together, so the two
        /// tables always hold the same key set.
        /// </summary>
        private static readonly Dictionary<string, string> Russian = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Runs once, before the first use of any member of L. Add assigns through the indexer, so
        /// a repeated Estonian key does not throw; the pair registered later replaces the earlier
        /// one. For example, "Pilt" ends up as "Photo"/"Фото" rather than "Image"/"Изображение".
        /// </summary>
        static L()
        {
            Add("Prindi vastuvõtuleht A4", "Print intake form A4", "Акт приёма A4");
            Add("Väljasta kliendile", "Release to customer", "Выдать клиенту");
            Add("Väljastatud masinad", "Released equipment", "Выданная техника");
            Add("Väljastatud sõidukid", "Released vehicles", "Выданные автомобили");
            // The {0} and {1} placeholders must appear in every language, because F fills the same
            // argument list whichever translation is chosen.
            Add("Kogu lao väärtus · sisseost: {0} · müük: {1}", "Total stock value · purchase: {0} · sale: {1}", "Стоимость всего склада · закупка: {0} · продажа: {1}");
            Add("Kõik kustutamata varuosad: laojääk × ühikuhind. Otsingu- ja kategooriafiltrid kogusummat ei muuda.", "All non-deleted parts: stock × unit price. Search and category filters do not change the total.", "Все неудалённые запчасти: остаток × цена. Фильтры не изменяют общую сумму.");
            Add("Võlglased", "Debtors", "Должники");
            Add("Firma nimi", "Company name", "Название компании");
            Add("Lisa klient", "Add customer", "Добавить клиента");
            Add("Eemalda nimekirjast", "Remove from list", "Удалить из списка");
            Add("Lisatud", "Added", "Добавлен");
            Add("Otsi:", "Search:", "Поиск:");
            Add("Võlg tasumata", "Outstanding debt", "Долг не погашен");
            Add("Võlg tasutud (ajalugu)", "Debt paid (history)", "Долг погашен (история)");
            Add("Probleemne klient", "Problem customer", "Проблемный клиент");
            Add("Võlglased ja probleemsed kliendid. Kontroll toimub telefoni või firma nime järgi, ka tasutud võla korral.", "Debtors and problem customers. Phone or company matches trigger a warning, including paid debts.", "Должники и проблемные клиенты. Проверка по телефону или компании, в том числе при погашенном долге.");
            Add("Hoiatus: klient on võlglaste nimekirjas.", "Warning: customer is on the debtors list.", "Внимание: клиент в списке должников.");
            Add("Kas soovid masina siiski salvestada?", "Do you still want to save this machine?", "Всё равно сохранить технику?");
            Add("Kliendi hoiatus", "Customer warning", "Предупреждение о клиенте");
            Add("Vali klient nimekirjast.", "Select a customer from the list.", "Выберите клиента из списка.");
            Add("Kas eemaldada klient nimekirjast? Selle kirje hoiatusi enam ei näidata.", "Remove this customer from the list? Warnings for this entry will no longer appear.", "Удалить клиента из списка? Предупреждения по этой записи больше не будут появляться.");
            Add("Võlglased – kliendi andmed", "Debtors – customer details", "Должники — данные клиента");
            Add("Sisesta telefon või firma nimi, mille järgi klienti kontrollida.", "Enter a phone number or company name to check when receiving a machine.", "Введите телефон или название компании для проверки при приёме техники.");
            // The seven-digit minimum appears only in the message text. This table enforces no
            // such rule.
            Add("Sisesta vähemalt korrektne telefoninumber (vähemalt 7 numbrit) või firma nimi.", "Enter a valid phone number (at least 7 digits) or a company name.", "Введите корректный телефон (не менее 7 цифр) или название компании.");
            Add("Telefoninumbris peab olema vähemalt 7 numbrit.", "The phone number must contain at least 7 digits.", "Телефон должен содержать не менее 7 цифр.");
            Add("Litsents ei kehti. Sisesta uus litsentsikood.", "License is not valid. Enter a new license key.", "Лицензия недействительна. Введите новый ключ.");
            Add("Litsents kuni {0}", "License until {0}", "Лицензия до {0}");
            Add("Litsents: eluaegne", "License: lifetime", "Лицензия: бессрочная");
            Add("Vabavara", "Freeware", "Бесплатно");
            Add("Proovi 7 päeva", "Try for 7 days", "Попробовать 7 дней");
            Add("Jätka prooviversiooni", "Continue trial", "Продолжить пробный период");
            Add("Proovi kõiki võimalusi tasuta 7 ööpäeva. Prooviaeg algab nupule vajutamisel ja seda saab kasutada ühe korra.", "Try all features free for 7 days. The trial starts when you press the button and is available once.", "Попробуйте все функции бесплатно в течение 7 суток. Пробный период начинается при нажатии кнопки и доступен один раз.");
            Add("Prooviversioon kuni {0}", "Trial until {0}", "Пробный период до {0}");
            Add("Prooviaeg on lõppenud. Sisesta litsentsikood.", "Your trial has ended. Enter a license key.", "Пробный период завершён. Введите лицензионный ключ.");
            Add("Prooviaega ei saa kontrollida. Kontrolli arvuti kuupäeva ja salvestusõigusi või sisesta litsentsikood.", "The trial cannot be verified. Check the computer date and write permissions, or enter a license key.", "Не удалось проверить пробный период. Проверьте дату на компьютере и права записи или введите лицензионный ключ.");
            Add("Aktiveeri litsents", "Activate license", "Активировать лицензию");
            Add("QR-kleepsu printimine", "Print QR label", "Печать наклейки с QR-кодом");
            Add("Prindi", "Print", "Печать");
            Add("Paber", "Paper", "Бумага");
            Add("A4 tavaprinter", "A4 regular printer", "Обычный принтер A4");
            Add("Kleepsuprinter", "Label printer", "Принтер этикеток");
            Add("Kleepsu mõõt", "Label size", "Размер наклейки");
            Add("Kleepsude arv (1–100)", "Number of labels (1–100)", "Количество наклеек (1–100)");
            Add("Alguskoht A4 lehel", "Starting position on A4 sheet", "Начальная позиция на листе A4");
            Add("QR-koodi ja kleepsu andmed", "QR code and label fields", "Данные QR-кода и наклейки");
            Add("Töönumber on alati kaasas.", "The job number is always included.", "Номер заказа включается всегда.");
            // "Sisse" is registered again further down with the Russian "Принято". Because the
            // later call wins, the "Приём" given here is replaced in the Russian table.
            Add("Sisse", "Received", "Приём");
            Add("Lõikejooned (A4)", "Cutting guides (A4)", "Линии разреза (A4)");
            Add("Eelvaate leht", "Preview page", "Страница предпросмотра");
            Add("QR-kood sisaldab valitud andmeid tekstina. A4 lehel loetakse kohti vasakult paremale, ülevalt alla. Prindi tegelikus suuruses (100%).", "The QR code contains the selected fields as text. A4 positions run left to right, top to bottom. Print at actual size (100%).", "QR-код содержит выбранные данные в виде текста. Позиции A4 считаются слева направо, сверху вниз. Печатайте в масштабе 100%.");
            Add("Sisesta kleepsude arv vahemikus 1–100.", "Enter a label count from 1 to 100.", "Введите количество наклеек от 1 до 100.");
            Add("Alguskoht peab olema 1–{0}.", "Starting position must be from 1 to {0}.", "Начальная позиция должна быть от 1 до {0}.");
            Add("Masinal puudub töönumber.", "The machine has no job number.", "У техники отсутствует номер заказа.");
            Add("QR-kood on selle mõõdu jaoks liiga tihe. Vali suurem kleeps või vähem andmevälju.", "The QR code is too dense for this size. Choose a larger label or fewer fields.", "QR-код слишком плотный для этого размера. Выберите наклейку большего размера или меньше полей.");
            Add("Tekst ei mahu kleepsule. Vali suurem mõõt või vähem andmevälju.", "The text does not fit. Choose a larger label or fewer fields.", "Текст не помещается. Выберите размер больше или меньше полей.");
            Add("QR-koodi jaoks on liiga palju teksti. Vali vähem andmevälju.", "There is too much text for a QR code. Select fewer fields.", "Слишком много текста для QR-кода. Выберите меньше полей.");
            Add("Printeri paberimõõt ei vasta eelvaatele. Vali printeris sama paberimõõt ja püstpaigutus.", "The printer paper size does not match the preview. Select the same paper size and portrait orientation.", "Размер бумаги принтера не совпадает с предпросмотром. Выберите тот же размер бумаги и книжную ориентацию.");
            Add("Kleeps jääb printeri prindialast välja. Vali teine mõõt või muuda printeri veeriseid.", "The label falls outside the printable area. Choose another size or adjust printer margins.", "Наклейка выходит за пределы области печати. Выберите другой размер или измените поля принтера.");
            Add("Keel:", "Language:", "Язык:");
            Add("Loobu", "Cancel", "Отмена");
            Add("Salvesta", "Save", "Сохранить");
            Add("Sulge", "Close", "Закрыть");
            Add("Kustuta", "Delete", "Удалить");
            Add("Muuda", "Edit", "Изменить");
            Add("Kinnita", "Confirm", "Подтверждение");
            Add("Taasta", "Restore", "Восстановить");
            Add("Pildid", "Photos", "Фотографии");
            // Differs from the "EI" key below only in case. Under ordinal comparison the two are
            // distinct, so each keeps its own translation ("No" versus "NO").
            Add("Jah", "Yes", "Да");
            Add("Ei", "No", "Нет");
            Add("EI", "NO", "НЕТ");
            Add("puudub", "none", "нет");
            Add("PUUDUB", "MISSING", "ОТСУТСТВУЕТ");
            Add("TelriVel – aktiveerimine", "TelriVel – Activation", "TelriVel — Активация");
            Add("Programmi aktiveerimine", "Program activation", "Активация программы");
            Add("Saada allolev Machine ID müüjale ja kleebi saadud litsentsikood alla.", "Send the Machine ID below to the seller and paste the license key you receive below.", "Отправьте указанный ниже Machine ID продавцу и вставьте полученный лицензионный ключ ниже.");
            Add("Kopeeri Machine ID", "Copy Machine ID", "Копировать Machine ID");
            Add("Machine ID kopeeritud.", "Machine ID copied.", "Machine ID скопирован.");
            Add("Litsentsikood", "License key", "Лицензионный ключ");
            Add("Litsents on seotud selle arvutiga.", "The license is tied to this computer.", "Лицензия привязана к этому компьютеру.");
            Add("Aktiveeri", "Activate", "Активировать");
            Add("Litsentsikood ei sobi sellele arvutile.", "This license key is not valid for this computer.", "Этот лицензионный ключ не подходит для данного компьютера.");
            Add("Põhiandmefail ei avanenud. Taastasin automaatselt viimase .bak faili.", "The main data file could not be opened. The latest .bak file was restored automatically.", "Не удалось открыть основной файл данных. Последний файл .bak восстановлен автоматически.");
            Add("Põhiandmefail ja .bak ei avanenud. Taastasin automaatselt viimase töötava auto-backup'i.", "Neither the main data file nor the .bak file could be opened. The latest working automatic backup was restored.", "Не удалось открыть основной файл данных и файл .bak. Последняя рабочая автоматическая копия восстановлена.");
            // The embedded "\n\n" line breaks and the {0} slot are part of the key, so callers
            // must pass exactly this text, line breaks included, for the lookup to succeed.
            Add("Andmefaili avamine ebaõnnestus{0}\n\nVigast faili ei kirjutatud üle. Proovi varukoopiast taastamist.", "Failed to open the data file{0}\n\nThe damaged file was not overwritten. Try restoring a backup.", "Не удалось открыть файл данных{0}\n\nПовреждённый файл не был перезаписан. Попробуйте восстановить резервную копию.");
            Add("Valitud kaustas puudub workshop_data.xml.", "The selected folder does not contain workshop_data.xml.", "В выбранной папке отсутствует workshop_data.xml.");
            // The key contains an apostrophe. Xaml's pattern excludes apostrophes from attribute
            // values, so this entry can only be reached through T or F, never from markup.
            Add("TelriVel'is tekkis ootamatu viga.\n\nCrash-log salvestati siia:\n{0}\n\nProgrammi võib uuesti käivitada. Kui viga kordub, saada see logifail arendajale.", "TelriVel encountered an unexpected error.\n\nThe crash log was saved here:\n{0}\n\nYou can restart the program. If the error occurs again, send this log file to the developer.", "В TelriVel произошла непредвиденная ошибка.\n\nЖурнал сбоя сохранён здесь:\n{0}\n\nПрограмму можно запустить снова. Если ошибка повторится, отправьте этот файл журнала разработчику.");
            Add("TelriVel – viga", "TelriVel – Error", "TelriVel — Ошибка");
            Add("Valitud keele laadimine ebaõnnestus. Programm taastab eesti keele.\n\nVealogi:\n{0}", "The selected language could not be loaded. The program will restore Estonian.\n\nError log:\n{0}", "Не удалось загрузить выбранный язык. Программа восстановит эстонский язык.\n\nЖурнал ошибки:\n{0}");
            Add("Programmi käivitamine ebaõnnestus.\n\nVealogi:\n{0}", "The program failed to start.\n\nError log:\n{0}", "Не удалось запустить программу.\n\nЖурнал ошибки:\n{0}");
            Add("Uus masin – {0}", "New machine – {0}", "Новое оборудование — {0}");
            Add("Muuda – {0}", "Edit – {0}", "Изменить — {0}");
            Add("Sissetuleku kuupäev", "Date received", "Дата приёма");
            Add("Klient / kes tõi", "Customer / brought in by", "Клиент / кто принёс");
            Add("Telefon", "Phone", "Телефон");
            Add("Tootja", "Manufacturer", "Производитель");
            Add("Mudel", "Model", "Модель");
            // Replaced later by the second "Pilt" entry, so the English table finally holds
            // "Photo" for this key, not "Image".
            Add("Pilt", "Image", "Изображение");
            Add("Pildi tüüp", "Picture type", "Тип изображения");
            Add("Muu masin", "Other equipment", "Другая техника");
            Add("Trell", "Drill", "Дрель");
            Add("Generaator", "Generator", "Генератор");
            Add("Muruniiduk", "Lawn mower", "Газонокосилка");
            Add("Kettsaag", "Chainsaw", "Бензопила");
            Add("Trimmer", "Trimmer", "Триммер");
            Add("Kompressor", "Compressor", "Компрессор");
            Add("Survepesur", "Pressure washer", "Мойка высокого давления");
            Add("Ketassaag", "Circular saw", "Дисковая пила");
            Add("Auto", "Car", "Автомобиль");
            Add("Mootorratas", "Motorcycle", "Мотоцикл");
            Add("Kaubik", "Van", "Фургон");
            Add("Veoauto", "Truck", "Грузовик");
            Add("Traktor", "Tractor", "Трактор");
            Add("Seaded", "Settings", "Настройки");
            Add("Remont ja hooldus ühes kohas", "Repairs and service in one place", "Ремонт и обслуживание в одном месте");
            // Identical in all three languages. T returns the same text either way, and Xaml,
            // seeing no change, leaves the original attribute untouched.
            Add("VIN", "VIN", "VIN");
            Add("Registrinumber", "Registration", "Госномер");
            Add("Väljalaskeaasta", "Year", "Год выпуска");
            Add("Läbisõit (km)", "Mileage (km)", "Пробег (км)");
            Add("Mootor", "Engine", "Двигатель");
            Add("Kütus", "Fuel", "Топливо");
            Add("Kontrolli läbisõitu.", "Check mileage.", "Проверьте пробег.");
            Add("Kontrolli aastaarvu.", "Check year.", "Проверьте год.");
            Add("VIN ei ole tavapärane 17 märgiga VIN. Kas salvestada siiski?", "VIN is not a standard 17-character VIN. Save anyway?", "VIN не соответствует стандарту из 17 символов. Сохранить?");
            Add("VIN", "VIN", "VIN");
            Add("Vea kirjeldus", "Fault description", "Описание неисправности");
            Add("Tehtud töö", "Work performed", "Выполненные работы");
            Add("Märkused", "Notes", "Примечания");
            Add("Staatus", "Status", "Статус");
            Add("Eeldatav hind €", "Estimated price €", "Предполагаемая цена, €");
            Add("Ootab", "Waiting", "Ожидает");
            Add("Diagnostika", "Diagnostics", "Диагностика");
            Add("Remondis", "In repair", "В ремонте");
            Add("Ootel varuosa", "Waiting for part", "Ожидание запчасти");
            Add("Valmis", "Ready", "Готово");
            Add("Väljastatud", "Released", "Выдано");
            Add("Varuosa", "Spare part", "Запчасть");
            Add("Varuosa nimetus", "Part name", "Наименование запчасти");
            Add("Kategooria", "Category", "Категория");
            Add("Varuosa kood", "Part code", "Код запчасти");
            Add("Lao asukoht", "Storage location", "Место хранения");
            Add("Tarnija", "Supplier", "Поставщик");
            Add("Millele sobib", "Compatible with", "Совместимость");
            Add("Lao jääk", "Stock quantity", "Остаток на складе");
            Add("Sisseostuhind €", "Purchase price €", "Закупочная цена, €");
            Add("Müügihind €", "Sale price €", "Цена продажи, €");
            Add("Minimaalne jääk", "Minimum stock", "Минимальный остаток");
            Add("Masin välja – {0}", "Release machine – {0}", "Выдать оборудование — {0}");
            Add("Makse – {0}", "Payment – {0}", "Оплата — {0}");
            Add("Klient on maksnud", "Customer has paid", "Клиент оплатил");
            Add("Sularaha", "Cash", "Наличные");
            Add("Ülekanne", "Bank transfer", "Банковский перевод");
            Add("Kaart", "Card", "Карта");
            Add("Muu", "Other", "Другое");
            Add("Väljaandmise kuupäev", "Release date", "Дата выдачи");
            Add("Lõpphind €", "Final price €", "Итоговая цена, €");
            Add("Makstud", "Paid", "Оплачено");
            Add("Makseviis", "Payment method", "Способ оплаты");
            Add("Masin välja", "Release machine", "Выдать оборудование");
            Add("Kasutatud varuosad – {0}", "Used parts – {0}", "Использованные запчасти — {0}");
            Add("+ Lisa tööle", "+ Add to job", "+ Добавить к заказу");
            Add("Kood", "Code", "Код");
            Add("Kogus", "Quantity", "Количество");
            Add("Ühiku hind", "Unit price", "Цена за единицу");
            Add("Kokku", "Total", "Итого");
            Add("Eemalda valitud", "Remove selected", "Удалить выбранное");
            // The leading space and the separator belong to the key. This text is meant to be
            // appended to another label, and only an exact match including the space translates.
            Add(" | laos {0}", " | in stock {0}", " | в наличии: {0}");
            Add("Laos pole piisavalt.", "Not enough in stock.", "Недостаточно на складе.");
            Add("Töö pildid – {0}", "Job photos – {0}", "Фотографии заказа — {0}");
            Add("+ Lisa pilt", "+ Add photo", "+ Добавить фото");
            Add("★ Määra põhipildiks", "★ Set as primary", "★ Сделать главным");
            Add("✎ Muuda märkust", "✎ Edit note", "✎ Изменить примечание");
            Add("Kustuta pilt", "Delete photo", "Удалить фото");
            Add("Pilt", "Photo", "Фото");
            Add("Selle töö juurde pole veel pilte lisatud.", "No photos have been added to this job yet.", "К этому заказу ещё не добавлены фотографии.");
            // The trailing newline is part of the key, so callers must build text that ends in
            // "\n" before looking it up.
            Add("★ Põhipilt\n", "★ Primary photo\n", "★ Главное фото\n");
            Add("Märkus puudub.", "No note.", "Примечание отсутствует.");
            // Starts with a newline so the text can be appended below a note. The {0} slot
            // receives a date or another value formatted by F.
            Add("\nLisatud: {0}", "\nAdded: {0}", "\nДобавлено: {0}");
            // A file-dialog filter made of "description|pattern" pairs. Only the descriptions
            // change between languages; the extension patterns must stay identical so the dialog
            // filters the same files.
            Add("Pildid|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Kõik failid|*.*", "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files|*.*", "Изображения|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Все файлы|*.*");
            Add("Pildi märkus", "Photo note", "Примечание к фото");
            Add("Muuda pildi märkust", "Edit photo note", "Изменить примечание к фото");
            Add("Kas kustutada valitud pilt?", "Delete the selected photo?", "Удалить выбранную фотографию?");
            Add("Prügikast", "Recycle Bin", "Корзина");
            Add("Tüüp", "Type", "Тип");
            Add("Nimetus / TR", "Name / TR", "Наименование / TR");
            Add("Info", "Info", "Информация");
            Add("Kustutatud", "Deleted", "Удалено");
            Add("↶ Taasta", "↶ Restore", "↶ Восстановить");
            Add("Kustuta jäädavalt", "Delete permanently", "Удалить навсегда");
            Add("Masin", "Machine", "Оборудование");
            Add("Kas kustutada valitud kirje jäädavalt?\n\nSeda tegevust ei saa tagasi võtta.", "Permanently delete the selected record?\n\nThis action cannot be undone.", "Удалить выбранную запись навсегда?\n\nЭто действие нельзя отменить.");
            Add("Kinnita jäädav kustutamine", "Confirm permanent deletion", "Подтвердите окончательное удаление");
            Add("TelriVel - Töökoja haldus", "TelriVel – Workshop Management", "TelriVel — Управление мастерской");
            Add("Lihtne töökoja haldus • lokaalne ja kiire", "Simple workshop management • local and fast", "Простое управление мастерской • локально и быстро");
            Add("SEES", "IN WORKSHOP", "В МАСТЕРСКОЙ");
            Add("MAKSMATA", "UNPAID", "НЕ ОПЛАЧЕНО");
            Add("TELLIDA", "TO ORDER", "ЗАКАЗАТЬ");
            Add("Masinad sees", "Machines in workshop", "Оборудование в мастерской");
            Add("Lisa masin", "Add machine", "Добавить оборудование");
            Add("Kasutatud varuosad", "Used parts", "Использованные запчасти");
            Add("Hooldusajalugu", "Service history", "История обслуживания");
            Add("Kliendi ajalugu", "Customer history", "История клиента");
            Add("Prindi kleeps", "Print label", "Печать наклейки");
            Add("TR nr", "TR no.", "№ TR");
            // Second registration of "Sisse". Its Russian value "Принято" is the one that remains
            // in the table.
            Add("Sisse", "Received", "Принято");
            Add("Klient", "Customer", "Клиент");
            Add("VIN", "VIN", "VIN");
            Add("Eeldatav hind", "Estimated price", "Предполагаемая цена");
            Add("Ladu", "Inventory", "Склад");
            Add("Lisa varuosa", "Add part", "Добавить запчасть");
            Add("Lisa / muuda pilt", "Add / change image", "Добавить / изменить фото");
            Add("Lao muutus", "Stock adjustment", "Изменение остатка");
            Add("Ostunimekiri", "Purchase list", "Список закупок");
            Add("Kategooriad", "Categories", "Категории");
            Add("Otsi laost:", "Search inventory:", "Поиск на складе:");
            Add("Kategooria:", "Category:", "Категория:");
            Add("Näita ainult tellitavaid", "Show items to order only", "Только позиции к заказу");
            Add("Asukoht", "Location", "Место");
            Add("Sobivus", "Compatibility", "Совместимость");
            Add("Jääk", "Stock", "Остаток");
            Add("Sisseost", "Purchase price", "Закупка");
            Add("Müük", "Sale price", "Продажа");
            Add("Min", "Min.", "Мин.");
            Add("Seis", "Status", "Состояние");
            Add("Varuosa eelvaade", "Part preview", "Просмотр запчасти");
            Add("Vali nimekirjast varuosa.", "Select a part from the list.", "Выберите запчасть из списка.");
            Add("Kõik kategooriad", "All categories", "Все категории");
            Add("Laos", "In stock", "В наличии");
            Add("Masinad välja läinud", "Released machines", "Выданное оборудование");
            Add("Muuda makset", "Edit payment", "Изменить оплату");
            Add("Tagasi masinad sees", "Return to workshop", "Вернуть в мастерскую");
            Add("Näita ainult maksmata", "Show unpaid only", "Только неоплаченные");
            Add("Välja", "Released", "Выдано");
            Add("Lõpphind", "Final price", "Итоговая цена");
            Add("Üldotsing", "Global search", "Общий поиск");
            Add("Otsi:", "Search:", "Поиск:");
            Add("Otsi", "Search", "Найти");
            Add("TR / kood", "TR / code", "TR / код");
            Add("Klient / nimetus", "Customer / name", "Клиент / наименование");
            Add("Masin / sobivus", "Machine / compatibility", "Оборудование / совместимость");
            Add("Viga", "Fault", "Неисправность");
            Add("Töö", "Work", "Работа");
            Add("Väljas / makstud", "Released / paid", "Выдано / оплачено");
            Add("Väljas / MAKSMATA", "Released / UNPAID", "Выдано / НЕ ОПЛАЧЕНО");
            Add("Andmed: lokaalsed", "Data: local", "Данные: локальные");
            Add("Teema:", "Theme:", "Тема:");
            // The key is already English, so the English lookup returns the same text and only
            // Russian changes it.
            Add("Classic Light", "Classic Light", "Классическая светлая");
            Add("Blue Grey", "Blue Grey", "Сине-серая");
            Add("Graphite", "Graphite", "Графит");
            Add("Midnight", "Midnight", "Полночь");
            Add("Teave", "About", "О программе");
            Add("Varukoopia", "Backup", "Резервная копия");
            // Three placeholders: the backup copy limit, the machine count and the part count, in
            // that order. Every translation keeps this order of arguments.
            Add("Vabavara  •  Auto-backup: kuni {0} koopiat  •  Masinaid sees: {1}  •  Varuosi: {2}", "Freeware  •  Auto-backup: up to {0} copies  •  Machines in workshop: {1}  •  Parts: {2}", "Бесплатно  •  Автокопии: до {0}  •  Оборудование в мастерской: {1}  •  Запчасти: {2}");
            Add("Lao kategooriad", "Inventory categories", "Категории склада");
            Add("+ Lisa kategooria", "+ Add category", "+ Добавить категорию");
            Add("Muuda nime", "Rename", "Переименовать");
            Add("Uus kategooria nimi", "New category name", "Новое название категории");
            Add("Muuda kategooriat", "Edit category", "Изменить категорию");
            Add("Kas kustutada kategooria „{0}”?\n\nVaruosad jäävad alles, nende kategooria muutub tühjaks.", "Delete category “{0}”?\n\nThe parts will remain, but their category will be cleared.", "Удалить категорию «{0}»?\n\nЗапчасти останутся, но их категория будет очищена.");
            Add("Masin lisatud.\n\nTöö number: {0}", "Machine added.\n\nJob number: {0}", "Оборудование добавлено.\n\nНомер заказа: {0}");
            Add("Vali masin.", "Select a machine.", "Выберите оборудование.");
            Add("Vali masin, mille annad välja.", "Select the machine to release.", "Выберите оборудование для выдачи.");
            Add("Vali kustutatav masin.", "Select the machine to delete.", "Выберите оборудование для удаления.");
            Add("Kas viia töö {0} prügikasti?\n\nKirje jääb taastatavaks. Lao koguseid praegu ei muudeta.", "Move job {0} to the Recycle Bin?\n\nThe record can be restored. Stock quantities will not be changed now.", "Переместить заказ {0} в корзину?\n\nЗапись можно будет восстановить. Остатки на складе пока не изменятся.");
            Add("Vali masin, mille tahad tagasi töökoja nimekirja viia.", "Select the machine to return to the workshop list.", "Выберите оборудование, которое нужно вернуть в список мастерской.");
            Add("Kas viia {0} tagasi „Masinad sees” alla?\n\nKasutatud varuosade lao liikumist ei muudeta.", "Return {0} to “Machines in workshop”?\n\nUsed-part stock movements will not be changed.", "Вернуть {0} в раздел «Оборудование в мастерской»?\n\nДвижение использованных запчастей по складу не изменится.");
            Add("Tagasi töökojas", "Return to workshop", "Возврат в мастерскую");
            Add("Vali kustutatav väljastatud masin.", "Select the released machine to delete.", "Выберите выданное оборудование для удаления.");
            Add("Kas viia väljastatud töö {0} prügikasti?\n\nKirje jääb taastatavaks.", "Move released job {0} to the Recycle Bin?\n\nThe record can be restored.", "Переместить выданный заказ {0} в корзину?\n\nЗапись можно будет восстановить.");
            Add("Kliendi ajalugu – {0}", "Customer history – {0}", "История клиента — {0}");
            Add("Hooldusajalugu – {0}", "Service history – {0}", "История обслуживания — {0}");
            Add("Sellel masinal pole tehase seerianumbrit.", "This machine has no manufacturer serial number.", "У этого оборудования нет серийного номера производителя.");
            Add("S/N", "S/N", "Серийный №");
            Add("Tehtud", "Work performed", "Выполнено");
            Add("Hind", "Price", "Цена");
            Add("Vali varuosa.", "Select a part.", "Выберите запчасть.");
            Add("Vali väljastatud masin.", "Select a released machine.", "Выберите выданное оборудование.");
            Add("Muudatus (+ sisse / - välja)", "Adjustment (+ in / − out)", "Изменение (+ приход / − расход)");
            Add("Lao muutus – {0}", "Stock adjustment – {0}", "Изменение остатка — {0}");
            Add("Kas viia varuosa „{0}” prügikasti?\n\nVaruosa jääb taastatavaks.", "Move part “{0}” to the Recycle Bin?\n\nThe part can be restored.", "Переместить запчасть «{0}» в корзину?\n\nЗапчасть можно будет восстановить.");
            // Uses twelve placeholders, {0} to {11}. A call through F with fewer arguments throws
            // a FormatException from string.Format.
            Add("{0}\n\nKategooria: {1}\nTootja: {2}\nAsukoht: {3}\nTarnija: {4}\nKood: {5}\nSobivus: {6}\nLao jääk: {7} tk\nSisseost: {8}\nMüük: {9}\nMinimaalne jääk: {10}\n\n{11}", "{0}\n\nCategory: {1}\nManufacturer: {2}\nLocation: {3}\nSupplier: {4}\nCode: {5}\nCompatibility: {6}\nStock: {7} pcs.\nPurchase price: {8}\nSale price: {9}\nMinimum stock: {10}\n\n{11}", "{0}\n\nКатегория: {1}\nПроизводитель: {2}\nМесто: {3}\nПоставщик: {4}\nКод: {5}\nСовместимость: {6}\nОстаток: {7} шт.\nЗакупочная цена: {8}\nЦена продажи: {9}\nМинимальный остаток: {10}\n\n{11}");
            Add("S/N: {0} • Viga: {1} • Töö: {2}", "S/N: {0} • Fault: {1} • Work: {2}", "Серийный №: {0} • Неисправность: {1} • Работа: {2}");
            Add("Tootja: {0} • Asukoht: {1} • Tarnija: {2} • Jääk: {3} • Sisseost: {4}", "Manufacturer: {0} • Location: {1} • Supplier: {2} • Stock: {3} • Purchase price: {4}", "Производитель: {0} • Место: {1} • Поставщик: {2} • Остаток: {3} • Закупка: {4}");
            // The "\n" line breaks are part of the key, so the caller's text must match character
            // for character.
            Add("TelriVel\n{0}\nS/N: {1}\nSisse: {2}\nKlient: {3}", "TelriVel\n{0}\nS/N: {1}\nReceived: {2}\nCustomer: {3}", "TelriVel\n{0}\nСерийный №: {1}\nПринято: {2}\nКлиент: {3}");
            Add("Töökleebis {0}", "Job label {0}", "Наклейка заказа {0}");
            Add("Printimine ebaõnnestus.\n{0}", "Printing failed.\n{0}", "Не удалось выполнить печать.\n{0}");
            Add("Varukoopia tehtud:\n{0}", "Backup created:\n{0}", "Резервная копия создана:\n{0}");
            Add("Varukoopia tegemine ebaõnnestus.\n{0}", "Failed to create backup.\n{0}", "Не удалось создать резервную копию.\n{0}");
            Add("Vali TelriVel varukoopia kaust", "Select the TelriVel backup folder", "Выберите папку резервной копии TelriVel");
            Add("Taastamine asendab praegused andmed.\nKas jätkata?", "Restoring will replace the current data.\nContinue?", "Восстановление заменит текущие данные.\nПродолжить?");
            Add("Varukoopia taastatud.\n\nEnne taastamist tehti praegusest seisust automaatselt turvakoopia.", "Backup restored.\n\nA safety backup of the current data was created automatically before restoring.", "Резервная копия восстановлена.\n\nПеред восстановлением автоматически создана страховая копия текущих данных.");
            Add("Taastamine ebaõnnestus.\n{0}", "Restore failed.\n{0}", "Не удалось восстановить данные.\n{0}");
            Add("Andmekataloog", "Data folder", "Папка данных");
            Add("Andmefail", "Data file", "Файл данных");
            Add("Viimane auto-backup", "Latest automatic backup", "Последняя автоматическая копия");
            Add("Crash-logisid", "Crash logs", "Журналов сбоев");
            Add("Crash-logid", "Crash logs", "Журналы сбоев");
            Add("TelriVel – Diagnostika", "TelriVel – Diagnostics", "TelriVel — Диагностика");
            Add("TelriVel – Teave", "TelriVel – About", "TelriVel — О программе");
            Add("TelriVel crash log", "TelriVel crash log", "Журнал сбоя TelriVel");
            Add("Aeg", "Time", "Время");
            Add("Allikas", "Source", "Источник");
            Add("Versioon", "Version", "Версия");
            Add("64-bit protsess", "64-bit process", "64-разрядный процесс");
            Add("Arvuti", "Computer", "Компьютер");
            Add("Kasutaja", "User", "Пользователь");
            Add("Andmefail olemas", "Data file exists", "Файл данных существует");
            Add("Andmefaili suurus", "Data file size", "Размер файла данных");
            Add("baiti", "bytes", "байт");
            Add("(exception puudub)", "(no exception)", "(исключение отсутствует)");
            Add("Kliendid", "Customers", "Клиенты");
            Add("Töid", "Jobs", "Заказы");
            Add("Tasumata", "Unpaid", "Не оплачено");
            Add("Vajalikud varuosad", "Required parts", "Необходимые запчасти");
            Add("Vajalik", "Required", "Требуется");
            Add("Ainult sobivad varuosad", "Compatible parts only", "Только совместимые запчасти");
            Add("+ Uus varuosa", "+ New part", "+ Новая запчасть");
            Add("Lisa pilt", "Add image", "Добавить изображение");
            Add("Sobivad masinad", "Compatible machines", "Совместимые устройства");
            Add("Sisesta varuosa nimetus.", "Enter the part name.", "Введите название запчасти.");
            // Repeats an earlier key with the same values, so the overwrite changes nothing.
            Add("Hooldusajalugu", "Service history", "История обслуживания");
            Add("Varuosad", "Parts", "Запчасти");
            Add("Seerianumber", "Serial number / VIN", "Серийный номер / VIN");
            Add("Viga", "Fault", "Неисправность");
            Add("Hind", "Price", "Цена");
            // Last entry. Any key registered earlier that also appears here would be replaced by
            // these values.
            Add("(ei saanud lugeda)", "(could not read)", "(не удалось прочитать)");
        }

        /// <summary>
        /// Writes both tables in one step, which keeps the English and Russian key sets in line. A
        /// repeated key overwrites the previous values without raising an error.
        /// </summary>
        private static void Add(string et, string en, string ru)
        {
            English[et] = en;
            Russian[et] = ru;
        }

        /// <summary>
        /// Maps any input onto one of the three supported codes. For example, " EN " becomes "en",
        /// while null, "" or "de" become "et". Callers therefore never see an unsupported code.
        /// </summary>
        public static string Normalize(string code)
        {
            // A null code becomes "" before trimming. Lowercasing with the invariant culture makes
            // case irrelevant, whatever the machine's locale.
            string value = (code ?? "").Trim().ToLowerInvariant();
            // Anything other than exactly "en" or "ru" after trimming falls back to "et", the
            // language the keys are written in.
            return value == "en" || value == "ru" ? value : "et";
        }

        /// <summary>
        /// Recomputed on every read. If Store.Data is null, Normalize receives null and the result
        /// is "et", so translation works before any data is loaded.
        /// </summary>
        public static string Code { get { return Normalize(Store.Data == null ? null : Store.Data.Language); } }
        /// <summary>
        /// Converts the current code into a position: "et" gives 0, "en" gives 1 and "ru" gives 2.
        /// CodeAt performs the reverse mapping.
        /// </summary>
        public static int LanguageIndex { get { return Code == "en" ? 1 : Code == "ru" ? 2 : 0; } }
        /// <summary>
        /// Inverse of LanguageIndex. Index 1 gives "en", index 2 gives "ru", and every other value,
        /// including -1 or 5, gives "et".
        /// </summary>
        public static string CodeAt(int index) { return index == 2 ? "ru" : index == 1 ? "en" : "et"; }
        /// <summary>
        /// Returns the translation of an Estonian string in the current language. Null or empty
        /// input comes back as it was, so T(null) is null.
        /// </summary>
        public static string T(string et)
        {
            // In Estonian no table is needed, because the key is already the displayed text. The
            // original string is returned as is.
            if (string.IsNullOrEmpty(et) || Code == "et") return et;
            // Only "ru" and "en" can reach this point, so any code that is not "ru" selects the
            // English table.
            Dictionary<string, string> table = Code == "ru" ? Russian : English;
            string value;
            // A missing key falls back to the Estonian input. For example, an unregistered "Uus
            // tekst" shows up untranslated instead of empty.
            return table.TryGetValue(et, out value) ? value : et;
        }
        /// <summary>
        /// Translates the format string first and fills its placeholders afterwards. The
        /// translations must therefore keep the same numbered slots as the Estonian key.
        /// </summary>
        public static string F(string etFormat, params object[] args)
        {
            // Uses the current culture for numbers and dates, whichever interface language is
            // active. As the string.Format contract specifies, a null format (from a null
            // etFormat) throws ArgumentNullException, and too few args throw FormatException.
            return string.Format(CultureInfo.CurrentCulture, T(etFormat), args);
        }

        /// <summary>
        /// Translates Title, Text, Content and Header attribute values inside a markup string
        /// before it is parsed. In Estonian the markup is returned untouched.
        /// </summary>
        public static string Xaml(string xaml)
        {
            // Returning early leaves Estonian markup exactly as written, including its own
            // escaping. In any other language, Regex.Replace throws ArgumentNullException on null
            // input.
            if (Code == "et") return xaml;
            // Picked once per call, and then used by every match the replacement callback
            // processes.
            Dictionary<string, string> table = Code == "ru" ? Russian : English;
            // Only single-quoted values match, and the value may not contain an apostrophe. The
            // word boundary stops a longer name that merely ends in one of the four words from
            // matching; for example, "HeaderText" is skipped because no boundary falls before
            // "Text".
            return Regex.Replace(xaml, "(?<attribute>\\b(?:Title|Text|Content|Header))='(?<value>[^']*)'",
                match =>
                {
                    // The value is looked up as it is written in the markup, with no unescaping,
                    // so an entity such as &amp; inside it must also appear literally in the key
                    // for an exact match.
                    string value = match.Groups["value"].Value;
                    // Receives the result of either the exact lookup or the suffix search below.
                    string translated;
                    // Tries an exact match first. Most attribute values are plain labels that
                    // equal a key.
                    if (!table.TryGetValue(value, out translated))
                    {
                        // Starts from the untranslated value, so if the suffix search also fails,
                        // the later equality check leaves the attribute alone.
                        translated = value;
                        // Tries keys from longest to shortest. When a longer key and a shorter key
                        // both end the value, the longer phrase is translated whole. The table is
                        // sorted again for every value that misses the exact lookup.
                        foreach (KeyValuePair<string, string> pair in table.OrderByDescending(x => x.Key.Length))
                        {
                            // Only keys that form the tail of the value are considered. Anything
                            // in front of the key is kept as the prefix.
                            if (!value.EndsWith(pair.Key, StringComparison.Ordinal)) continue;
                            // The number of characters in front of the matching key. For example,
                            // with "+ Lisa masin" and the key "Lisa masin", 12 − 10 gives 2.
                            int prefixLength = value.Length - pair.Key.Length;
                            // The key must begin at a word boundary: the character before it must
                            // not be a letter or digit. In "+ Lisa masin" the character before the
                            // key is a space, so the key is accepted. In "MaLadu" the key "Ladu"
                            // follows "a" and is skipped. A prefix length of 0 would mean the
                            // whole value matched, which the exact lookup already handled.
                            if (prefixLength <= 0 || !char.IsLetterOrDigit(value[prefixLength - 1]))
                            {
                                // Keeps the prefix and appends the translation. For example, "+
                                // Lisa masin" becomes "+ Add machine" in English.
                                translated = value.Substring(0, prefixLength) + pair.Value;
                                // Stops at the first, longest acceptable key, so no shorter key
                                // can overwrite the result.
                                break;
                            }
                        }
                    }
                    // An unchanged value, whether there was no match or the translation is
                    // identical (as with "VIN"), returns the original matched text. The markup
                    // then keeps its original quoting and entities.
                    if (translated == value) return match.Value;
                    // Rebuilds the attribute with single quotes. The escape step is required
                    // because a translation can contain "&", "<", ">" or an apostrophe, any of
                    // which would otherwise end the value early or break the markup.
                    return match.Groups["attribute"].Value + "='" + XmlEscape(translated) + "'";
                });
        }

        /// <summary>
        /// Escapes text for use inside a single-quoted markup attribute. Null becomes an empty
        /// string.
        /// </summary>
        private static string XmlEscape(string value)
        {
            // "&" is replaced first so the ampersands in "&lt;", "&gt;" and "&apos;" are not
            // escaped a second time. For example, "A&B's" becomes "A&amp;B&apos;s".
            return (value ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;");
        }
    }
}
