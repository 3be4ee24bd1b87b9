/*
 * Holds the application's localized strings in one process-wide synchronized Hashtable whose keys
 * are lowercased dotted paths. Reload chooses a language file in CommonSettings.LangDirectory and
 * falls back to Eng.xml and then to Rus.xml. ReloadFromFile streams that file with XmlTextReader.
 * Inside it, ReadNode walks nested node elements to build the key prefix, and ReadItem stores each
 * item's text. On first use with nothing loaded, Get loads Russian, then returns the stored text
 * or the caller's default. m_Lock serializes reloads and the first load, while the table's
 * SyncRoot keeps readers out during a rebuild.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace SipGsmServiceLib.Other
{
    /// <summary>
    /// Класс, содержащий локализованный текст приложения, создаваемый в процессе
    /// исполнения. Кеширующий способ опроса языковых файлов.
    /// </summary>
    public static class LangHash
    {
        /// <summary>
        /// Текущий язык локализованного текста.
        /// </summary>
        public enum ELanguage { Undefined=0, Rus=1, Eng=2, Cz=3, Custom=100 };
        /// <summary>
        /// Текущее состояние HASH-таблицы текста.
        /// </summary>
        public enum ELoadResult { Success= 1, Exception=2, FileNotFound=3 };

        
        /// <summary>
        /// Starts as Rus; only ReloadFromFile (once the file exists) and the Hashtable overload of
        /// Reload change it.
        /// </summary>
        private static ELanguage m_CurrentLanguage = ELanguage.Rus;
        /// <summary>
        /// Stays "" until a reload reports success; after a fallback it holds the fallback name,
        /// such as "Eng", not the requested code.
        /// </summary>
        private static string m_CurrentLanguageCode = "";
        /// <summary>
        /// Item keys are stored lowercased as "prefix.key"; the root attributes go under the plain
        /// keys "version", "lang" and "language".
        /// </summary>
        private static Hashtable m_CurrentText = Hashtable.Synchronized(new Hashtable());
        
        /// <summary>
        /// Read without a lock in Get; it is false during a reload, so a concurrent Get enters Load
        /// and waits on m_Lock until the reload ends.
        /// </summary>
        private static bool m_IsLoaded = false;
        private static object m_Lock = new object();
        #region Public-свойства
        /// <summary>
        /// Получить перечисление загруженного языка (Rus/Eng).
        /// </summary>
        public static ELanguage CurrentLanguage
        {
            get { return m_CurrentLanguage; }
        }
        /// <summary>
        /// Код текущего языка в строковом формате.
        /// </summary>
        public static string CurrentLanguageCode
        {
            get { return m_CurrentLanguageCode; }
        }
        /// <summary>
        /// Получить копию текущей локализации объекта.
        /// </summary>
        public static Hashtable GetCurrentData()
        {
            // Returns a copy, so callers can iterate or change the result without touching the
            // live table; it can be passed back to Reload(slang, data).
            return (m_CurrentText.Clone() as Hashtable);
        }
        #endregion
        #region Служебные методы
        /// <summary>
        /// Null or empty input gives Rus, "1"/"rus" gives Rus, "2"/"eng" gives Eng
        /// (case-insensitive), and anything else gives Custom. No input maps to Cz, so "cz" is
        /// Custom and loads "cz.xml".
        /// </summary>
        private static ELanguage GetLanguageByCode(string slang)
        {
            ELanguage l = ELanguage.Undefined;
            if (slang==null || slang==string.Empty)
            {
                l = ELanguage.Rus;
            }
            else
            {
                switch (slang.ToLower())
                {
                    case "1":
                    case "rus": l = ELanguage.Rus; break;
                    case "2":
                    case "eng": l = ELanguage.Eng; break;
                    default :l = ELanguage.Custom; break;
                }
            }
            return l;
        }
    
        #endregion
        #region Публичные методы
        /// <summary>
        /// Сменить локализацию приложения.
        /// </summary>
        /// <param name="slang">Код языка.</param>
        /// <returns>Признак переключения языка.</returns>
        public static bool Reload(string slang)
        {
            // Load calls this while already holding m_Lock; Monitor locks are re-entrant, so the
            // nested lock does not block.
            lock (m_Lock)
            {
                m_IsLoaded = false;
                ELanguage lang = GetLanguageByCode(slang);
                string path = "";
                if (lang == ELanguage.Custom)
                {
                    // A Custom code is used as the file name exactly as passed, for example "De"
                    // gives "De.xml". Known codes use the enum name, so "1" and "rus" both give
                    // "Rus.xml".
                    path = Path.Combine(CommonSettings.LangDirectory, slang.ToString() + ".xml");
                }
                else
                {
                    path = Path.Combine(CommonSettings.LangDirectory, lang.ToString() + ".xml");
                }

                // The fallback order is the requested file, then Eng.xml, then Rus.xml. For
                // example, Reload("fr") with no fr.xml loads Eng.xml and records the code as
                // "Eng".
                if (File.Exists(path) == false)
                {
                    path = Path.Combine(CommonSettings.LangDirectory, ELanguage.Eng.ToString() + ".xml");
                    lang = ELanguage.Eng;
                    slang = lang.ToString();
                }
                if (File.Exists(path) == false)
                {
                    path = Path.Combine(CommonSettings.LangDirectory, ELanguage.Rus.ToString() + ".xml");
                    lang = ELanguage.Rus;
                    slang = lang.ToString();
                }

                ELoadResult res = LangHash.ReloadFromFile(lang, path);
                // A parse exception still counts as switched, even though the table was cleared
                // and may be partly filled. Only FileNotFound, which happens when even Rus.xml is
                // missing, returns false. In that case the table and both language fields keep
                // their previous values.
                bool lres = (res == ELoadResult.Success || res == ELoadResult.Exception);//при ошибке, будем считать, что язык переключен
                if (lres == true)
                {
                    m_CurrentLanguageCode = slang;
                }

                // Set even after a failure, so Get does not retry Load; lookups then fall back to
                // the callers' defaults for missing keys.
                m_IsLoaded = true;
                return lres;
            }
        }
        /// <summary>
        /// Перезагрузить текущую локализацию, используя переданный HASH-данных.
        /// </summary>
        /// <param name="slang">Код языка.</param>
        /// <param name="data">Данные локализации.</param>
        /// <returns>Всегда true.</returns>
        public static bool Reload(string slang, Hashtable data)
        {
            lock (m_Lock)
            {
                m_IsLoaded = false;
                ELanguage lang = GetLanguageByCode(slang);
                // The whole replacement happens under SyncRoot, so Get never sees the table
                // cleared but not yet refilled.
                lock (m_CurrentText.SyncRoot)
                {
                    m_CurrentText.Clear();
                    // Keys are copied as given, and Get looks up lowercased keys, so only
                    // lowercase keys in data can be found; a null data throws here.
                    foreach (DictionaryEntry de in data)
                    {
                        m_CurrentText[de.Key] = de.Value;
                    }
                }
                m_CurrentLanguage = lang;
                m_CurrentLanguageCode = slang;
                m_IsLoaded = true;

                return true;
            }
        }
        /// <summary>
        /// Методом перезагружает указанную локализацию.
        /// </summary>
        /// <param name="lang">Тип языка.</param>
        /// <param name="filepath">Путь к файлу локализации.</param>
        /// <returns>Результат перезагрузки.</returns>
        private static ELoadResult ReloadFromFile(ELanguage lang, string filepath)
        {
            // Checked again because the file can vanish after Reload's own check; FileNotFound
            // leaves the table untouched.
            if (File.Exists(filepath) == false)
            {
                return ELoadResult.FileNotFound;
            }

            XmlTextReader reader = null;
            try
            {
                string version, qlang, qlanguage;
                bool mFirstFound = false;

                reader = new XmlTextReader(filepath);
                // With no resolver, the reader fetches no external DTDs or entities referenced by
                // the file.
                reader.XmlResolver = null;
                // Clearing and parsing run under SyncRoot, so Get calls wait for the new table
                // instead of reading a half-built one.
                lock (m_CurrentText.SyncRoot)
                {
                    m_CurrentLanguage = lang;
                    m_CurrentText.Clear();
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    reader.Read();

                    //в теории, может быть конец XML-файла, этого нужно избежать.
                    while (reader.EOF == false && mFirstFound == false)
                    {
                        // This header scan skips non-element nodes and stores the root element's
                        // attributes, stopping at the first node or item element.
                        while (reader.EOF == false && reader.NodeType != XmlNodeType.Element)
                        {
                            reader.Read();
                        }
                        if (reader.EOF == true)
                        {
                            break;
                        }
                        switch (reader.Name.ToLower())
                        {
                            case "languagefile":
                                version = reader.GetAttribute("version");
                                qlang = reader.GetAttribute("lang");
                                qlanguage = reader.GetAttribute("language");
                                // These header values use keys without dots, so they cannot clash
                                // with item keys, which always contain a dot.
                                m_CurrentText["version"] = version;
                                m_CurrentText["lang"] = qlang;
                                m_CurrentText["language"] = qlanguage;
                                reader.Read();
                                break;
                            case "node":
                            case "item":
                                mFirstFound = true;
                                break;
                            default: reader.Read(); break;
                        }
                    }
                    // Starts with an empty prefix at the first node or item; the reader is already
                    // positioned on that element.
                    ReadNode(reader, "");
                }
                return ELoadResult.Success;
            }
            catch
            {
                // Any parse error ends up here; entries read before the error stay in the table.
                return ELoadResult.Exception;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Чтение узла локализации в HASH-таблицу.
        /// </summary>
        private static void ReadNode(XmlTextReader reader, string prefix)
        {
            // Recursive descent: each node element adds its name to the prefix and recurses, and
            // the matching node end tag returns to the caller. For example, nodes activation >
            // label > l03 holding item "header" produce the key "activation.label.l03.header".
            while (reader.EOF == false)
            {
                while (reader.EOF == false && (reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement))
                {
                    reader.Read();
                }
                if (reader.EOF == true)
                {
                    return;
                }
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name.ToLower())
                        {
                            case "node":
                                // A node without a name attribute adds an empty segment. At top
                                // level it keeps the prefix empty, and below that it adds a
                                // trailing dot.
                                string nodename = reader.GetAttribute("name");
                                if (nodename == null)
                                {
                                    nodename = "";
                                }
                                string newprefix = nodename;
                                if (prefix != string.Empty)
                                {
                                    newprefix = prefix + "." + nodename;
                                }
                                reader.Read();
                                ReadNode(reader, newprefix);
                                break;
                            case "item":
                                ReadItem(reader, prefix);
                                break;
                            default:
                                reader.Read();
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // An item end tag is reached here after ReadItem stops on a CDATA section,
                        // or after an item with an empty key was skipped; it is passed over.
                        switch (reader.Name.ToLower())
                        {
                            case "node":
                                reader.Read();
                                return;
                            case "item":
                                reader.Read();
                                break;
                            default:
                                reader.Read();
                                break;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Чтение узла item локализационного файла.
        /// </summary>
        private static void ReadItem(XmlTextReader reader, string prefix)
        {
            // Items with a missing or empty key are skipped; their contents are then walked by
            // ReadNode, which passes over the text and end tag.
            string ckey = reader.GetAttribute("key");
            if (ckey == null || ckey == string.Empty)
            {
                reader.Read();
                return; //игнорируем строки вне зависимости от их содержания
            }
            string cval = reader.GetAttribute("value");
            if (reader.IsEmptyElement == false)
            {
                // A CDATA section inside the item overrides the value attribute. Other text
                // content is skipped, and the attribute value (or null) is kept.
                XmlNodeType xmlType = reader.MoveToContent();
                if (xmlType == XmlNodeType.CDATA)
                {
                    cval = reader.Value;
                }
                else if (xmlType == XmlNodeType.Element)
                {
                    while (reader.NodeType != XmlNodeType.CDATA && reader.NodeType != XmlNodeType.EndElement)
                    {
                        reader.Read();
                    }
                    if (reader.NodeType == XmlNodeType.CDATA)
                    {
                        cval = reader.Value;
                    }
                }
            }

            // A top-level item, whose prefix is empty, is stored as ".key" with a leading dot.
            string val = prefix + "." + ckey;
            if (cval != null)
            {
                // The four-character sequence #\n# in the file becomes a real line break, which
                // allows multi-line texts such as the description on the operation-mode page.
                cval = cval.Replace("#\\n#", "\n");
            }
            m_CurrentText[val.ToLower()] = cval;

            // Moves past the element or CDATA section where reading stopped, so ReadNode continues
            // from the next node.
            reader.Read();
        }
        #endregion
        #region Внешний доступ
        /// <summary>
        /// Загрузка локализации.
        /// </summary>
        private static void Load()
        {
            // Double-checked under m_Lock: a thread that waited while another thread loaded sees
            // m_IsLoaded true and returns without loading again.
            string s;
            lock (m_Lock)
            {
                if (m_IsLoaded == true)
                {
                    return;
                }

                s = "Rus";
                // The first load always requests Russian; Reload itself sets m_IsLoaded, and the
                // next line sets it again.
                LangHash.Reload(s);
                m_IsLoaded = true;
            }
        }
        /// <summary>
        /// Методом возвращает текст по его ключу. Если ключ не найден, возвращает
        /// значение по умолчанию.
        /// </summary>
        /// <param name="key">Ключ текста.</param>
        /// <param name="def">Значение по умолчанию.</param>
        /// <returns>Локализованный текст.</returns>
        public static string Get(string key, string def)
        {
            // The unlocked check keeps later calls cheap; a null key throws on ToLower below.
            if (m_IsLoaded == false)
            {
                Load();
            }

            string val;
            // Reload clears and refills the table under SyncRoot, so the read waits for it.
            lock (m_CurrentText.SyncRoot)
                val = m_CurrentText[key.ToLower()] as string;
            // A missing key, or a key whose stored value is null, returns def.
            if (val == null)
            {
                return def;
            }
            return val;
        }
        #endregion
    }
}
