/*
 * Translates user-interface text from Estonian into English or Russian, using the Estonian wording
 * itself as the lookup key. The static constructor registers every phrase once through Add, which
 * fills two ordinal dictionaries with identical key sets. T, F and Xaml each read Code, which
 * normalises Store.Data.Language on every call, so a change of that setting takes effect on the
 * next lookup without reloading anything. In Estonian mode, or when a phrase has no entry, the
 * Estonian text is returned as given, so an unregistered string still appears, just untranslated.
 * F formats a translated pattern, and Xaml rewrites quoted attribute values inside markup text,
 * falling back to translating only the end of a value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace WorkshopLiteWpf
{
    /// <summary>
    /// Holds only static state; the runtime runs the static constructor before any member is first
    /// used, so every lookup sees the finished tables.
    /// </summary>
    public static class L
    {
        /// <summary>
        /// Maps each Estonian phrase to English. The ordinal comparer makes keys exact and
        /// case-sensitive, so "Ei" and "EI", or "puudub" and "PUUDUB", are separate entries, and a
        /// stray space, line break, dash style or quote mark in the requested text is enough to
        /// miss.
        /// </summary>
        private static readonly Dictionary<string,string> English =
            new Dictionary<string,string>(StringComparer.Ordinal);
        /// <summary>
        /// Maps the same Estonian phrases to Russian; because Add writes both tables in one call,
        /// the two always hold the same keys.
        /// </summary>
        private static readonly Dictionary<string,string> Russian =
            new Dictionary<string,string>(StringComparer.Ordinal);

        /// <summary>
        /// Registers every phrase as Estonian, English, Russian. Keys may embed \n breaks, format
        /// placeholders and typographic quotes, all of which belong to the key and must be
        /// reproduced exactly by the text that is looked up.
        /// </summary>
        static L()
        {
            // Registration order does not affect lookups, which go straight to the key; it only
            // matters where the same key is added twice, as the later Add overwrites the earlier
            // one.
            Add("Üldpilt","Default illustration","Стандартная иллюстрация");
            Add("Kasuta üldpilti","Use default illustration","Использовать стандартную иллюстрацию");
            Add("Oma foto on eelistatud. Üldpilt on illustratiivne.","Your photo takes priority. Default images are illustrative.","Ваше фото имеет приоритет. Стандартные изображения условные.");
            Add("Sisesta varuosa nimetus.","Enter the part name.","Введите название запчасти.");
            // A placeholder keeps the same index in all three languages, so F can pass one
            // argument list whatever language is active.
            Add("Kontrolli arvulist väärtust: {0}","Check the numeric value: {0}","Проверьте числовое значение: {0}");
            Add("Sisesta korrektne kogus.","Enter a valid quantity.","Введите корректное количество.");
            Add("Väljastusviis","Delivery method","Способ выдачи");
            Add("Väljastusandmed","Delivery details","Данные выдачи");
            Add("Töökoja pakiautomaat","Workshop parcel locker","Постамат мастерской");
            Add("Postiga / kulleriga","Post / courier","Почта / курьер");
            Add("Käest kätte","Handed to customer","Лично в руки");
            Add("Saadetise triipkood / jälgimisnumber","Shipment barcode / tracking number","Штрихкод / трек-номер");
            Add("Kirjuta, kleebi või skanni saadetise number.","Type, paste or scan the tracking number.","Введите, вставьте или отсканируйте трек-номер.");
            Add("Vali väljastusviis.","Select a delivery method.","Выберите способ выдачи.");
            Add("Remondijuhised","Repair guides","Инструкции по ремонту");
            Add("Remondijuhis","Repair instructions","Инструкция по ремонту");
            Add("Lisa remondijuhis","Add repair guide","Добавить инструкцию");
            Add("Muuda juhist","Edit guide","Изменить инструкцию");
            Add("Lisa pildid","Add photos","Добавить фотографии");
            Add("Juhise pealkiri","Guide title","Название инструкции");
            Add("Tootja / mudel / märksõnad","Manufacturer / model / keywords","Производитель / модель / ключевые слова");
            Add("Otsi mudeli, vea või juhise teksti järgi","Search model, fault or instructions","Поиск по модели, неисправности или тексту");
            Add("Sinu remondijuhiste kogu. Lisa esimene juhis või muuda otsingut.","Your repair library. Add your first guide or change the search.","Ваша база инструкций. Добавьте первую инструкцию или измените поиск.");
            Add("Muudetud","Updated","Изменено");
            Add("Ava suurelt","View full image","Увеличить");
            Add("Pilti ei saa avada.","Unable to open image.","Не удалось открыть изображение.");
            Add("Eemalda juhisest","Remove from guide","Убрать из инструкции");
            Add("Jätta muudatused salvestamata?","Discard unsaved changes?","Не сохранять изменения?");
            Add("Sisesta juhise pealkiri.","Enter a guide title.","Введите название инструкции.");
            Add("Salvestamine ebaõnnestus","Save failed","Не удалось сохранить");
            Add("Prindi vastuvõtuleht A4","Print intake form A4","Акт приёма A4");
            Add("Väljasta kliendile","Release to customer","Выдать клиенту");
            Add("Väljastatud masinad","Released equipment","Выданная техника");
            Add("Väljastatud sõidukid","Released vehicles","Выданные автомобили");
            Add("Kogu lao väärtus · sisseost: {0} · müük: {1}","Total stock value · purchase: {0} · sale: {1}","Стоимость всего склада · закупка: {0} · продажа: {1}");
            Add("Kõik kustutamata varuosad: laojääk × ühikuhind. Otsingu- ja kategooriafiltrid kogusummat ei muuda.","All non-deleted parts: stock × unit price. Search and category filters do not change the total.","Все неудалённые запчасти: остаток × цена. Фильтры не изменяют общую сумму.");
            // "Seaded" is added again further down with the same values; since Add assigns through
            // the indexer, the second call just overwrites this one instead of throwing.
            Add("Seaded","Settings","Настройки");
            Add("Andmefail on vigane. Taasta esmalt varukoopia.","The data file is damaged. Restore a backup first.","Файл данных повреждён. Сначала восстановите копию.");
            Add("Pooleliolevat varukoopiat ei saa taastada.","An incomplete backup cannot be restored.","Нельзя восстановить незавершённую копию.");
            Add("Võlglased","Debtors","Должники");
            Add("Firma nimi","Company name","Название компании");
            Add("Lisa klient","Add customer","Добавить клиента");
            Add("Eemalda nimekirjast","Remove from list","Удалить из списка");
            Add("Lisatud","Added","Добавлен");
            Add("Otsi:","Search:","Поиск:");
            Add("Võlg tasumata","Outstanding debt","Долг не погашен");
            Add("Võlg tasutud (ajalugu)","Debt paid (history)","Долг погашен (история)");
            Add("Probleemne klient","Problem customer","Проблемный клиент");
            Add("Võlglased ja probleemsed kliendid. Kontroll toimub telefoni või firma nime järgi, ka tasutud võla korral.","Debtors and problem customers. Phone or company matches trigger a warning, including paid debts.","Должники и проблемные клиенты. Проверка по телефону или компании, в том числе при погашенном долге.");
            Add("Hoiatus: klient on võlglaste nimekirjas.","Warning: customer is on the debtors list.","Внимание: клиент в списке должников.");
            Add("Kas soovid masina siiski salvestada?","Do you still want to save this machine?","Всё равно сохранить технику?");
            Add("Kliendi hoiatus","Customer warning","Предупреждение о клиенте");
            Add("Vali klient nimekirjast.","Select a customer from the list.","Выберите клиента из списка.");
            Add("Kas eemaldada klient nimekirjast? Selle kirje hoiatusi enam ei näidata.","Remove this customer from the list? Warnings for this entry will no longer appear.","Удалить клиента из списка? Предупреждения по этой записи больше не будут появляться.");
            Add("Võlglased – kliendi andmed","Debtors – customer details","Должники — данные клиента");
            Add("Sisesta telefon või firma nimi, mille järgi klienti kontrollida.","Enter a phone number or company name to check when receiving a machine.","Введите телефон или название компании для проверки при приёме техники.");
            Add("Sisesta vähemalt korrektne telefoninumber (vähemalt 7 numbrit) või firma nimi.","Enter a valid phone number (at least 7 digits) or a company name.","Введите корректный телефон (не менее 7 цифр) или название компании.");
            Add("Telefoninumbris peab olema vähemalt 7 numbrit.","The phone number must contain at least 7 digits.","Телефон должен содержать не менее 7 цифр.");
            Add("Keel:","Language:","Язык:");
            Add("Loobu","Cancel","Отмена");
            Add("Salvesta","Save","Сохранить");
            Add("Sulge","Close","Закрыть");
            Add("Kustuta","Delete","Удалить");
            Add("Muuda","Edit","Изменить");
            Add("Kinnita","Confirm","Подтверждение");
            Add("Taasta","Restore","Восстановить");
            Add("Pildid","Photos","Фотографии");
            Add("Jah","Yes","Да");
            Add("Ei","No","Нет");
            // The upper-case forms are registered separately from "Ei" and "puudub" because
            // ordinal keys do not fold case; without these entries "EI" would come back in
            // Estonian.
            Add("EI","NO","НЕТ");
            Add("puudub","none","нет");
            Add("PUUDUB","MISSING","ОТСУТСТВУЕТ");

            Add("Põhiandmefail ei avanenud. Taastasin automaatselt viimase .bak faili.",
                "The main data file could not be opened. The latest .bak file was restored automatically.",
                "Не удалось открыть основной файл данных. Последний файл .bak восстановлен автоматически.");
            Add("Põhiandmefail ja .bak ei avanenud. Taastasin automaatselt viimase töötava auto-backup'i.",
                "Neither the main data file nor the .bak file could be opened. The latest working automatic backup was restored.",
                "Не удалось открыть основной файл данных и файл .bak. Последняя рабочая автоматическая копия восстановлена.");
            // The {0} sits directly after the word with no space, so whatever is formatted in
            // supplies its own separator, or nothing when it is empty.
            Add("Andmefaili avamine ebaõnnestus{0}\n\nVigast faili ei kirjutatud üle. Proovi varukoopiast taastamist.",
                "Failed to open the data file{0}\n\nThe damaged file was not overwritten. Try restoring a backup.",
                "Не удалось открыть файл данных{0}\n\nПовреждённый файл не был перезаписан. Попробуйте восстановить резервную копию.");
            Add("Valitud kaustas puudub workshop_data.xml.",
                "The selected folder does not contain workshop_data.xml.",
                "В выбранной папке отсутствует workshop_data.xml.");
            // Keys containing \n\n must be requested with the same line breaks; F then fills {0}
            // in the translated text.
            Add("Workshop Lite'is tekkis ootamatu viga.\n\nCrash-log salvestati siia:\n{0}\n\nProgrammi võib uuesti käivitada. Kui viga kordub, saada see logifail arendajale.",
                "Workshop Lite encountered an unexpected error.\n\nThe crash log was saved here:\n{0}\n\nYou can restart the program. If the error occurs again, send this log file to the developer.",
                "В Workshop Lite произошла непредвиденная ошибка.\n\nЖурнал сбоя сохранён здесь:\n{0}\n\nПрограмму можно запустить снова. Если ошибка повторится, отправьте этот файл журнала разработчику.");
            Add("Workshop Lite – viga","Workshop Lite – Error","Workshop Lite — Ошибка");
            Add("Valitud keele laadimine ebaõnnestus. Programm taastab eesti keele.\n\nVealogi:\n{0}",
                "The selected language could not be loaded. The program will restore Estonian.\n\nError log:\n{0}",
                "Не удалось загрузить выбранный язык. Программа восстановит эстонский язык.\n\nЖурнал ошибки:\n{0}");
            Add("Programmi käivitamine ebaõnnestus.\n\nVealogi:\n{0}",
                "The program failed to start.\n\nError log:\n{0}",
                "Не удалось запустить программу.\n\nЖурнал ошибки:\n{0}");
            // Picture-type names for machines and vehicles; "Trimmer" maps to itself in English
            // but still needs its entry so the Russian table gets a value.
            Add("Pildi tüüp","Picture type","Тип изображения");
            Add("Muu masin","Other equipment","Другая техника");
            Add("Trell","Drill","Дрель");
            Add("Generaator","Generator","Генератор");
            Add("Muruniiduk","Lawn mower","Газонокосилка");
            Add("Kettsaag","Chainsaw","Бензопила");
            Add("Trimmer","Trimmer","Триммер");
            Add("Kompressor","Compressor","Компрессор");
            Add("Survepesur","Pressure washer","Мойка высокого давления");
            Add("Ketassaag","Circular saw","Дисковая пила");
            Add("Auto","Car","Автомобиль");
            Add("Mootorratas","Motorcycle","Мотоцикл");
            Add("Kaubik","Van","Фургон");
            Add("Veoauto","Truck","Грузовик");
            Add("Traktor","Tractor","Трактор");
            // Second registration of "Seaded"; the values are identical, so the overwrite changes
            // nothing.
            Add("Seaded","Settings","Настройки");
            Add("Remont ja hooldus ühes kohas","Repairs and service in one place","Ремонт и обслуживание в одном месте");
            Add("Ookean","Ocean","Океан");
            Add("Uus masin – {0}","New machine – {0}","Новое оборудование — {0}");
            Add("Muuda – {0}","Edit – {0}","Изменить — {0}");
            Add("Sissetuleku kuupäev","Date received","Дата приёма");
            Add("Klient / kes tõi","Customer / brought in by","Клиент / кто принёс");
            Add("Telefon","Phone","Телефон");
            Add("Tootja","Manufacturer","Производитель");
            Add("Mudel","Model","Модель");
            Add("Tehase seerianumber","Manufacturer serial number","Серийный номер производителя");
            Add("Vea kirjeldus","Fault description","Описание неисправности");
            Add("Tehtud töö","Work performed","Выполненные работы");
            Add("Märkused","Notes","Примечания");
            Add("Staatus","Status","Статус");
            Add("Eeldatav hind €","Estimated price €","Предполагаемая цена, €");
            Add("Ootab","Waiting","Ожидает");
            Add("Diagnostika","Diagnostics","Диагностика");
            Add("Remondis","In repair","В ремонте");
            Add("Ootel varuosa","Waiting for part","Ожидание запчасти");
            Add("Valmis","Ready","Готово");
            Add("Väljastatud","Released","Выдано");
            Add("Varuosa","Spare part","Запчасть");
            Add("Varuosa nimetus","Part name","Наименование запчасти");
            Add("Kategooria","Category","Категория");
            Add("Varuosa kood","Part code","Код запчасти");
            Add("Lao asukoht","Storage location","Место хранения");
            Add("Tarnija","Supplier","Поставщик");
            Add("Millele sobib","Compatible with","Совместимость");
            Add("Lao jääk","Stock quantity","Остаток на складе");
            Add("Sisseostuhind €","Purchase price €","Закупочная цена, €");
            Add("Müügihind €","Sale price €","Цена продажи, €");
            Add("Minimaalne jääk","Minimum stock","Минимальный остаток");
            Add("Masin välja – {0}","Release machine – {0}","Выдать оборудование — {0}");
            Add("Makse – {0}","Payment – {0}","Оплата — {0}");
            Add("Klient on maksnud","Customer has paid","Клиент оплатил");
            Add("Sularaha","Cash","Наличные");
            Add("Ülekanne","Bank transfer","Банковский перевод");
            Add("Kaart","Card","Карта");
            Add("Muu","Other","Другое");
            Add("Väljaandmise kuupäev","Release date","Дата выдачи");
            Add("Lõpphind €","Final price €","Итоговая цена, €");
            Add("Makstud","Paid","Оплачено");
            Add("Makseviis","Payment method","Способ оплаты");
            Add("Masin välja","Release machine","Выдать оборудование");
            Add("Kasutatud varuosad – {0}","Used parts – {0}","Использованные запчасти — {0}");
            Add("+ Lisa tööle","+ Add to job","+ Добавить к заказу");
            Add("Kood","Code","Код");
            Add("Kogus","Quantity","Количество");
            Add("Ühiku hind","Unit price","Цена за единицу");
            Add("Kokku","Total","Итого");
            Add("Eemalda valitud","Remove selected","Удалить выбранное");
            // The leading space and the pipe are part of the key, so the fragment is translated as
            // a unit and the result can be appended to other text as it is.
            Add(" | laos {0}"," | in stock {0}"," | в наличии: {0}");
            Add("Laos pole piisavalt.","Not enough in stock.","Недостаточно на складе.");
            Add("Töö pildid – {0}","Job photos – {0}","Фотографии заказа — {0}");
            Add("+ Lisa pilt","+ Add photo","+ Добавить фото");
            Add("★ Määra põhipildiks","★ Set as primary","★ Сделать главным");
            Add("✎ Muuda märkust","✎ Edit note","✎ Изменить примечание");
            Add("Kustuta pilt","Delete photo","Удалить фото");
            Add("Pilt","Photo","Фото");
            Add("Selle töö juurde pole veel pilte lisatud.","No photos have been added to this job yet.","К этому заказу ещё не добавлены фотографии.");
            // The trailing \n is part of the key and kept in every translation, so the following
            // text still starts on a new line; the same holds for the leading \n two entries
            // below.
            Add("★ Põhipilt\n","★ Primary photo\n","★ Главное фото\n");
            Add("Märkus puudub.","No note.","Примечание отсутствует.");
            Add("\nLisatud: {0}","\nAdded: {0}","\nДобавлено: {0}");
            // A file-dialog filter made of pipe-separated label and pattern pairs. Only the labels
            // differ between languages; the patterns and the number of pipes stay the same, so the
            // pairs still line up.
            Add("Pildid|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Kõik failid|*.*","Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files|*.*","Изображения|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Все файлы|*.*");
            Add("Pildi märkus","Photo note","Примечание к фото");
            Add("Muuda pildi märkust","Edit photo note","Изменить примечание к фото");
            Add("Kas kustutada valitud pilt?","Delete the selected photo?","Удалить выбранную фотографию?");
            Add("Prügikast","Recycle Bin","Корзина");
            Add("Tüüp","Type","Тип");
            Add("Nimetus / TR","Name / TR","Наименование / TR");
            Add("Info","Info","Информация");
            Add("Kustutatud","Deleted","Удалено");
            Add("↶ Taasta","↶ Restore","↶ Восстановить");
            Add("Kustuta jäädavalt","Delete permanently","Удалить навсегда");
            Add("Masin","Machine","Оборудование");
            Add("Kas kustutada valitud kirje jäädavalt?\n\nSeda tegevust ei saa tagasi võtta.","Permanently delete the selected record?\n\nThis action cannot be undone.","Удалить выбранную запись навсегда?\n\nЭто действие нельзя отменить.");
            Add("Kinnita jäädav kustutamine","Confirm permanent deletion","Подтвердите окончательное удаление");
            // The key uses a plain hyphen while the translations use a dash; text looked up must
            // contain the hyphen to match.
            Add("Workshop Lite - Töökoja haldus","Workshop Lite – Workshop Management","Workshop Lite — Управление мастерской");
            Add("Lihtne töökoja haldus • lokaalne ja kiire","Simple workshop management • local and fast","Простое управление мастерской • локально и быстро");
            Add("SEES","IN WORKSHOP","В МАСТЕРСКОЙ");
            Add("MAKSMATA","UNPAID","НЕ ОПЛАЧЕНО");
            Add("TELLIDA","TO ORDER","ЗАКАЗАТЬ");
            Add("Masinad sees","Machines in workshop","Оборудование в мастерской");
            Add("Lisa masin","Add machine","Добавить оборудование");
            Add("Kasutatud varuosad","Used parts","Использованные запчасти");
            Add("Hooldusajalugu","Service history","История обслуживания");
            Add("Kliendi ajalugu","Customer history","История клиента");
            Add("Prindi kleeps","Print label","Печать наклейки");
            Add("TR nr","TR no.","№ TR");
            Add("Sisse","Received","Принято");
            Add("Klient","Customer","Клиент");
            Add("Tehase S/N","Manufacturer S/N","Серийный №");
            Add("Eeldatav hind","Estimated price","Предполагаемая цена");
            Add("Ladu","Inventory","Склад");
            Add("Lisa varuosa","Add part","Добавить запчасть");
            Add("Lisa / muuda pilt","Add / change image","Добавить / изменить фото");
            Add("Lao muutus","Stock adjustment","Изменение остатка");
            Add("Ostunimekiri","Purchase list","Список закупок");
            Add("Kategooriad","Categories","Категории");
            Add("Otsi laost:","Search inventory:","Поиск на складе:");
            Add("Kategooria:","Category:","Категория:");
            Add("Näita ainult tellitavaid","Show items to order only","Только позиции к заказу");
            Add("Asukoht","Location","Место");
            Add("Sobivus","Compatibility","Совместимость");
            Add("Jääk","Stock","Остаток");
            Add("Sisseost","Purchase price","Закупка");
            Add("Müük","Sale price","Продажа");
            Add("Min","Min.","Мин.");
            Add("Seis","Status","Состояние");
            Add("Varuosa eelvaade","Part preview","Просмотр запчасти");
            Add("Vali nimekirjast varuosa.","Select a part from the list.","Выберите запчасть из списка.");
            Add("Kõik kategooriad","All categories","Все категории");
            Add("Laos","In stock","В наличии");
            Add("Masinad välja läinud","Released machines","Выданное оборудование");
            Add("Muuda makset","Edit payment","Изменить оплату");
            Add("Tagasi masinad sees","Return to workshop","Вернуть в мастерскую");
            Add("Näita ainult maksmata","Show unpaid only","Только неоплаченные");
            Add("Välja","Released","Выдано");
            Add("Lõpphind","Final price","Итоговая цена");
            Add("Üldotsing","Global search","Общий поиск");
            // Repeats the "Otsi:" entry registered earlier; the later call overwrites it with the
            // same values.
            Add("Otsi:","Search:","Поиск:");
            Add("Otsi","Search","Найти");
            Add("TR / kood","TR / code","TR / код");
            Add("Klient / nimetus","Customer / name","Клиент / наименование");
            Add("Masin / sobivus","Machine / compatibility","Оборудование / совместимость");
            Add("Viga","Fault","Неисправность");
            Add("Töö","Work","Работа");
            Add("Väljas / makstud","Released / paid","Выдано / оплачено");
            Add("Väljas / MAKSMATA","Released / UNPAID","Выдано / НЕ ОПЛАЧЕНО");
            Add("Andmed: lokaalsed","Data: local","Данные: локальные");
            Add("Teema:","Theme:","Тема:");
            // Theme names stay unchanged in English; Xaml then returns such a match as it was,
            // because the translated value equals the original.
            Add("Classic Light","Classic Light","Классическая светлая");
            Add("Blue Grey","Blue Grey","Сине-серая");
            Add("Graphite","Graphite","Графит");
            Add("Midnight","Midnight","Полночь");
            Add("Teave","About","О программе");
            Add("Varukoopia","Backup","Резервная копия");
            // The double spaces around each bullet belong to the key, and the three placeholders
            // are filled in the order backups, machines, parts.
            Add("Vabavara  •  Kohalikke varukoopiaid: kuni {0}  •  Masinaid: {1}  •  Varuosi: {2}","Freeware  •  Local backups: up to {0}  •  Machines: {1}  •  Parts: {2}","Бесплатно  •  Локальных копий: до {0}  •  Техники: {1}  •  Запчастей: {2}");
            Add("Lao kategooriad","Inventory categories","Категории склада");
            Add("+ Lisa kategooria","+ Add category","+ Добавить категорию");
            Add("Muuda nime","Rename","Переименовать");
            Add("Uus kategooria nimi","New category name","Новое название категории");
            Add("Muuda kategooriat","Edit category","Изменить категорию");
            // The Estonian key uses „ and ” quotes; the English and Russian values use their own
            // quote marks, but lookup depends only on the Estonian form.
            Add("Kas kustutada kategooria „{0}”?\n\nVaruosad jäävad alles, nende kategooria muutub tühjaks.","Delete category “{0}”?\n\nThe parts will remain, but their category will be cleared.","Удалить категорию «{0}»?\n\nЗапчасти останутся, но их категория будет очищена.");
            Add("Masin lisatud.\n\nTöö number: {0}","Machine added.\n\nJob number: {0}","Оборудование добавлено.\n\nНомер заказа: {0}");
            Add("Vali masin.","Select a machine.","Выберите оборудование.");
            Add("Vali masin, mille annad välja.","Select the machine to release.","Выберите оборудование для выдачи.");
            Add("Vali kustutatav masin.","Select the machine to delete.","Выберите оборудование для удаления.");
            Add("Kas viia töö {0} prügikasti?\n\nKirje jääb taastatavaks. Lao koguseid praegu ei muudeta.","Move job {0} to the Recycle Bin?\n\nThe record can be restored. Stock quantities will not be changed now.","Переместить заказ {0} в корзину?\n\nЗапись можно будет восстановить. Остатки на складе пока не изменятся.");
            Add("Vali masin, mille tahad tagasi töökoja nimekirja viia.","Select the machine to return to the workshop list.","Выберите оборудование, которое нужно вернуть в список мастерской.");
            Add("Kas viia {0} tagasi „Masinad sees” alla?\n\nKasutatud varuosade lao liikumist ei muudeta.","Return {0} to “Machines in workshop”?\n\nUsed-part stock movements will not be changed.","Вернуть {0} в раздел «Оборудование в мастерской»?\n\nДвижение использованных запчастей по складу не изменится.");
            Add("Tagasi töökojas","Return to workshop","Возврат в мастерскую");
            Add("Vali kustutatav väljastatud masin.","Select the released machine to delete.","Выберите выданное оборудование для удаления.");
            Add("Kas viia väljastatud töö {0} prügikasti?\n\nKirje jääb taastatavaks.","Move released job {0} to the Recycle Bin?\n\nThe record can be restored.","Переместить выданный заказ {0} в корзину?\n\nЗапись можно будет восстановить.");
            Add("Kliendi ajalugu – {0}","Customer history – {0}","История клиента — {0}");
            Add("Hooldusajalugu – {0}","Service history – {0}","История обслуживания — {0}");
            Add("Sellel masinal pole tehase seerianumbrit.","This machine has no manufacturer serial number.","У этого оборудования нет серийного номера производителя.");
            Add("SN","S/N","Серийный №");
            Add("Tehtud","Work performed","Выполнено");
            Add("Hind","Price","Цена");
            Add("Vali varuosa.","Select a part.","Выберите запчасть.");
            Add("Vali väljastatud masin.","Select a released machine.","Выберите выданное оборудование.");
            Add("Muudatus (+ sisse / - välja)","Adjustment (+ in / − out)","Изменение (+ приход / − расход)");
            Add("Lao muutus – {0}","Stock adjustment – {0}","Изменение остатка — {0}");
            Add("Kas viia varuosa „{0}” prügikasti?\n\nVaruosa jääb taastatavaks.","Move part “{0}” to the Recycle Bin?\n\nThe part can be restored.","Переместить запчасть «{0}» в корзину?\n\nЗапчасть можно будет восстановить.");
            // Twelve placeholders, {0} to {11}, appear once each in every language, so a call
            // through F needs at least twelve arguments; fewer make string.Format throw a
            // FormatException.
            Add("{0}\n\nKategooria: {1}\nTootja: {2}\nAsukoht: {3}\nTarnija: {4}\nKood: {5}\nSobivus: {6}\nLao jääk: {7} tk\nSisseost: {8}\nMüük: {9}\nMinimaalne jääk: {10}\n\n{11}",
                "{0}\n\nCategory: {1}\nManufacturer: {2}\nLocation: {3}\nSupplier: {4}\nCode: {5}\nCompatibility: {6}\nStock: {7} pcs.\nPurchase price: {8}\nSale price: {9}\nMinimum stock: {10}\n\n{11}",
                "{0}\n\nКатегория: {1}\nПроизводитель: {2}\nМесто: {3}\nПоставщик: {4}\nКод: {5}\nСовместимость: {6}\nОстаток: {7} шт.\nЗакупочная цена: {8}\nЦена продажи: {9}\nМинимальный остаток: {10}\n\n{11}");
            Add("S/N: {0} • Viga: {1} • Töö: {2}","S/N: {0} • Fault: {1} • Work: {2}","Серийный №: {0} • Неисправность: {1} • Работа: {2}");
            Add("Tootja: {0} • Asukoht: {1} • Tarnija: {2} • Jääk: {3} • Sisseost: {4}","Manufacturer: {0} • Location: {1} • Supplier: {2} • Stock: {3} • Purchase price: {4}","Производитель: {0} • Место: {1} • Поставщик: {2} • Остаток: {3} • Закупка: {4}");
            Add("Workshop Lite\n{0}\nS/N: {1}\nSisse: {2}\nKlient: {3}","Workshop Lite\n{0}\nS/N: {1}\nReceived: {2}\nCustomer: {3}","Workshop Lite\n{0}\nСерийный №: {1}\nПринято: {2}\nКлиент: {3}");
            Add("Töökleebis {0}","Job label {0}","Наклейка заказа {0}");
            Add("Printimine ebaõnnestus.\n{0}","Printing failed.\n{0}","Не удалось выполнить печать.\n{0}");
            Add("Varukoopia tehtud:\n{0}","Backup created:\n{0}","Резервная копия создана:\n{0}");
            Add("Varukoopia tegemine ebaõnnestus.\n{0}","Failed to create backup.\n{0}","Не удалось создать резервную копию.\n{0}");
            Add("Vali Workshop Lite varukoopia kaust","Select the Workshop Lite backup folder","Выберите папку резервной копии Workshop Lite");
            Add("Taastamine asendab praegused andmed.\nKas jätkata?","Restoring will replace the current data.\nContinue?","Восстановление заменит текущие данные.\nПродолжить?");
            Add("Varukoopia taastatud.\n\nEnne taastamist tehti praegusest seisust automaatselt turvakoopia.","Backup restored.\n\nA safety backup of the current data was created automatically before restoring.","Резервная копия восстановлена.\n\nПеред восстановлением автоматически создана страховая копия текущих данных.");
            Add("Taastamine ebaõnnestus.\n{0}","Restore failed.\n{0}","Не удалось восстановить данные.\n{0}");
            Add("Andmekataloog","Data folder","Папка данных");
            Add("Andmefail","Data file","Файл данных");
            Add("Viimane auto-backup","Latest automatic backup","Последняя автоматическая копия");
            // This key and the next differ only in their endings; ordinal lookup treats them as
            // different phrases, and both translate to the same English words.
            Add("Crash-logisid","Crash logs","Журналов сбоев");
            Add("Crash-logid","Crash logs","Журналы сбоев");
            Add("Workshop Lite – Diagnostika","Workshop Lite – Diagnostics","Workshop Lite — Диагностика");
            Add("Workshop Lite – Teave","Workshop Lite – About","Workshop Lite — О программе");
            Add("Workshop Lite crash log","Workshop Lite crash log","Журнал сбоя Workshop Lite");
            Add("Aeg","Time","Время");
            Add("Allikas","Source","Источник");
            Add("Versioon","Version","Версия");
            Add("64-bit protsess","64-bit process","64-разрядный процесс");
            Add("Arvuti","Computer","Компьютер");
            Add("Kasutaja","User","Пользователь");
            Add("Andmefail olemas","Data file exists","Файл данных существует");
            Add("Andmefaili suurus","Data file size","Размер файла данных");
            Add("baiti","bytes","байт");
            Add("(exception puudub)","(no exception)","(исключение отсутствует)");
            Add("(ei saanud lugeda)","(could not read)","(не удалось прочитать)");
        }

        /// <summary>
        /// Registers one phrase in both tables. Indexer assignment means a repeated Estonian key
        /// replaces the earlier translations rather than raising an error, while a null key makes
        /// the dictionary throw.
        /// </summary>
        private static void Add(string et,string en,string ru)
        {
            English[et]=en; Russian[et]=ru;
        }

        /// <summary>
        /// Reduces any stored language value to "et", "en" or "ru". Null becomes an empty string
        /// first; surrounding spaces and case are ignored, so " EN " gives "en", while "de", "" or
        /// null all give "et".
        /// </summary>
        public static string Normalize(string code)
        {
            var c=(code ?? "").Trim().ToLowerInvariant();
            return (c=="en" || c=="ru") ? c : "et";
        }
        /// <summary>
        /// Reads the current language on each access; when Store.Data is null, the null passed to
        /// Normalize yields "et", so text stays Estonian until data is available.
        /// </summary>
        public static string Code { get { return Normalize(Store.Data==null ? null : Store.Data.Language); } }
        /// <summary>
        /// Position of the current language in a three-item list ordered Estonian, English,
        /// Russian; CodeAt is its inverse, so CodeAt(LanguageIndex) equals Code.
        /// </summary>
        public static int LanguageIndex
        {
            // For "ru" the first comparison fails and the second returns 2; any other code, which
            // after Normalize can only be "et", gives 0.
            get { return Code=="en" ? 1 : Code=="ru" ? 2 : 0; }
        }
        /// <summary>
        /// Turns a list position back into a language code: 1 is "en", 2 is "ru", and 0, -1 or any
        /// out-of-range index fall to "et", so a missing selection still yields a valid code.
        /// </summary>
        public static string CodeAt(int index)
        {
            switch(index)
            {
                case 1: return "en";
                case 2: return "ru";
                default: return "et";
            }
        }

        /// <summary>
        /// Looks up the Estonian text in the table of the active language. Example: with Code "en",
        /// T("Salvesta") gives "Save", but T("Salvesta ") with a trailing space gives "Salvesta "
        /// unchanged because that key is not registered.
        /// </summary>
        public static string T(string et)
        {
            // Null or empty input is returned without reading Code; in Estonian mode the input is
            // already the display text.
            if (string.IsNullOrEmpty(et) || Code=="et") return et;
            // Any code other than "ru" selects English here; after the "et" check above, that can
            // only be "en".
            var tr=Code=="ru"?Russian:English;
            string value;
            // A phrase with no entry comes back in Estonian rather than as null or an error.
            return tr.TryGetValue(et,out value)?value:et;
        }
        /// <summary>
        /// Translates the Estonian pattern first and only then fills in the arguments, so the
        /// lookup key is the pattern with its placeholders, never the finished text. Example: with
        /// Code "en", F("Masin lisatud.\n\nTöö number: {0}", 42) yields "Machine added.\n\nJob
        /// number: 42".
        /// </summary>
        public static string F(string etFormat, params object[] args)
        {
            // Numbers and dates in args are formatted with the current thread culture, not the UI
            // language chosen in this class.
            return string.Format(CultureInfo.CurrentCulture,T(etFormat),args);
        }

        /// <summary>
        /// Translates the values of Title, Text, Content and Header attributes in XAML text.
        /// A value without an exact match gets its longest translatable ending replaced.
        /// </summary>
        public static string Xaml(string xaml)
        {
            // Estonian mode returns the markup unchanged, even null; in the other languages the
            // text goes to Regex.Replace, which rejects null.
            if (Code=="et") return xaml;
            var table=Code=="ru"?Russian:English;

            // Matches only single-quoted values whose attribute name is exactly Title, Text,
            // Content or Header, with no spaces around the equals sign; \b needs a non-word
            // character before the name, so WindowTitle='...' is not matched, and double-quoted
            // values are left alone. Each value runs up to the next apostrophe.
            return Regex.Replace(xaml,@"(?<attribute>\b(?:Title|Text|Content|Header))='(?<value>[^']*)'",
                match=>{
                    // The value is looked up in its raw markup form, so an entity such as &amp; is
                    // compared as those characters, not as the character it stands for.
                    var value=match.Groups["value"].Value;
                    string translated;
                    // With no exact entry, the value is searched for a translatable ending, so a
                    // label carrying a prefix such as a symbol or number can still be translated.
                    if (!table.TryGetValue(value,out translated))
                    {
                        translated=value;
                        // Keys are tried longest first, so the widest matching ending wins: for
                        // "1. ↶ Taasta" the key "↶ Taasta" is found before "Taasta", giving "1. ↶
                        // Restore". The table is sorted again for every value that needs this
                        // search.
                        foreach(var pair in table.OrderByDescending(x=>x.Key.Length))
                        {
                            if (!value.EndsWith(pair.Key,StringComparison.Ordinal)) continue;
                            // Number of characters left in front of the matched key; 0 cannot
                            // occur here, since it would have been an exact match found above.
                            int prefix=value.Length-pair.Key.Length;
                            // The character just before the key must not be a letter or digit, so
                            // a key matches only as a whole word: in "2Min" the key "Min" is
                            // skipped because '2' is a digit, and the loop goes on to shorter
                            // keys.
                            if (prefix>0 && char.IsLetterOrDigit(value[prefix-1])) continue;
                            // Keeps the untranslated prefix as written and appends the translation
                            // of the ending; "★ Seaded" becomes "★ Settings", because ★ is neither
                            // a letter nor a digit.
                            translated=value.Substring(0,prefix)+pair.Value;
                            break;
                        }
                    }
                    // When nothing changed, including entries whose translation equals the key,
                    // the original match text is returned untouched, so it is never escaped a
                    // second time.
                    if (translated==value) return match.Value;
                    // Rebuilds the attribute with the same name and single quotes, escaping the
                    // new text so characters such as & or an apostrophe in a translation do not
                    // break the markup.
                    return match.Groups["attribute"].Value+"='"+XmlEscape(translated)+"'";
                });
        }

        /// <summary>
        /// Escapes text for a single-quoted XML attribute. &amp; is replaced first so the
        /// ampersands of the entities added after it are not escaped again; double quotes stay as
        /// they are because the value is delimited by apostrophes. Null becomes an empty string.
        /// </summary>
        private static string XmlEscape(string value)
        {
            return (value ?? "")
                .Replace("&","&amp;")
                .Replace("<","&lt;")
                .Replace(">","&gt;")
                .Replace("'","&apos;");
        }
    }
}
