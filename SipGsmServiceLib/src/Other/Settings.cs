/*
 * Holds process-wide configuration for the service and its GUI in one static class. File and
 * directory paths are fixed once at type initialization, relative to the executable's folder.
 * Built-in defaults for networking, refresh periods, logging and modem reopen limits can be
 * replaced from one HKLM registry key by LoadSettings, and LoadLanguages picks the active UI
 * language through a fallback chain using LangHash. Both loaders write static fields that the
 * properties return directly, so callers see defaults or empty strings until the matching loader
 * has run.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace SipGsmServiceLib.Other
{
    public static class Settings
    {
        #region Public Objects

        // GUI Form Caption

        private const string GUI_FORM_CAPTION = "Настройка Lanvaria SIP-GSM Manager";

        // SIP server definitions

        private const string SIP_INTERFACE = "sip:*:5070";

        // Rpc behavior

        private const string SERVER_HOST = "127.0.0.1";
        /// <summary>
        /// Port defaults used until LoadSettings finds Conn_SrvPort or Conn_SrvPortRange in the
        /// registry; neither registry value is range-checked when loaded.
        /// </summary>
        private const Int32 SERVER_PORT = 2000;
        private const Int32 SERVER_PORTS_RANGE = 5;
        private const Int32 CONNECTION_TIMEOUT = 30000;

        // Refresh periods

        private const Int32 CLIENT_REFRESH_MODEM_PERIOD = 5000;
        private const Int32 SERVER_REFRESH_MODEM_PERIOD = 5000;
        /// <summary>
        /// Unlike the two modem periods, the license period has no registry override, and
        /// ServerRefreshLicPeriod returns this constant directly.
        /// </summary>
        private const Int32 SERVER_REFRESH_LICENSE_PERIOD = 60000;

        // Logging info

        public const Int32 LOG_VERHELPER = 1;
        /// <summary>
        /// Together with LOG_VERHELPER these are distinct powers of two, so they can be OR-ed as
        /// bit flags; for example LOG_VERHELPER | LOG_LANG is 5, and each bit can still be tested
        /// on its own.
        /// </summary>
        public const Int32 LOG_FORM = 2;
        public const Int32 LOG_LANG = 4;

        //  Modem behavior
        
        private const Int32 MAX_MODEM_REOPEN = 10;

        #endregion

        #region Private Objects
        // Paths

        private static String m_StartUpPath = "";
        /// <summary>
        /// Filled by the static constructor, which runs before the first use of any static field,
        /// property or method of this class.
        /// </summary>
        private static String m_BaseLogDir = "";
        private static String m_BaseCfgDir = "";
        private static String m_LangDir = "";

        // Languages

        private static String m_Language = "";
        /// <summary>
        /// m_OSLanguage and m_CfgLanguage record the two inputs to the language choice, while
        /// m_Language holds the outcome, which can differ from both when fallbacks are taken.
        /// </summary>
        private static String m_OSLanguage = "";
        private static String m_CfgLanguage = "";

        // Network behavior

        private static int m_ServerPort = SERVER_PORT;
        /// <summary>
        /// These start at the constants and are replaced only by LoadSettings.
        /// </summary>
        private static int m_ServerPortRange = SERVER_PORTS_RANGE;
        private static int m_ConnectionTimeout = CONNECTION_TIMEOUT;

        // Licensing info

        private const String LICINFO_FILENAME = "licinfo.xml";
        private const String LIC_FILENAME = "lanvaria.lic";
        private static String m_LicInfoFilepath = "";
        private static String m_LicFilepath = "";

        // Auto Refresh Behavior

        private static int m_MdmCliRefresh = CLIENT_REFRESH_MODEM_PERIOD;
        private static int m_MdmSrvRefresh = SERVER_REFRESH_MODEM_PERIOD;

        // Logging info

        private static bool m_bLogEnable = true;
        /// <summary>
        /// Logging starts enabled, with lock and timing logging off, until LoadSettings reads the
        /// matching registry values.
        /// </summary>
        private static bool m_bLogLocks = false;
        private static bool m_bLogTimings = false;

        private const String BASE_LOG_DIR = "Log";
        private const String BASE_CFG_DIR = "Cfg";
        private const String LANG_DIR = "Lang";

        /// <summary>
        /// Mdm_MaxReopen in the registry can replace this with any int, including zero or a
        /// negative number, since LoadSettings applies no bounds.
        /// </summary>
        private static Int32 m_MdmMaxReopen = MAX_MODEM_REOPEN;

        #endregion
        #region Constructors

        /// <summary>
        /// Builds every path from Application.StartupPath, the folder of the executable that
        /// started the process, so the paths do not depend on the current working directory.
        /// </summary>
        static Settings()
        {
            m_StartUpPath = Application.StartupPath;
            m_LicInfoFilepath = Path.Combine(m_StartUpPath, Settings.LICINFO_FILENAME);
            m_LicFilepath = Path.Combine(m_StartUpPath, Settings.LIC_FILENAME);

            m_BaseLogDir = Path.Combine(m_StartUpPath, BASE_LOG_DIR);
            m_BaseCfgDir = Path.Combine(m_StartUpPath, BASE_CFG_DIR);
            m_LangDir = Path.Combine(m_StartUpPath, LANG_DIR);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Tries, in order, the registry-configured language, the OS culture's three-letter ISO
        /// name (such as "eng"), then Eng and Rus, stopping at the first LangHash.Reload that
        /// returns true. The result of the Rus attempt is ignored, and m_Language is copied from
        /// LangHash.CurrentLanguageCode, so it reflects what LangHash holds after the attempts
        /// rather than the name that was requested. Example: no registry value and an OS culture of
        /// "deu" that fails to load leads to the Eng attempt.
        /// </summary>
        public static void LoadLanguages()
        {
            // Determine OS language

            m_OSLanguage = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;

            // Fetch current language to configure from registry
            ReadConfigLanguage();

            // Determine language
            bool bFetch = false;
            // ReadConfigLanguage leaves this empty when no usable value was found, so an empty
            // string skips straight to the fallbacks.
            if (m_CfgLanguage.Length > 0)
            {
                if (!LangHash.Reload(m_CfgLanguage))
                {
                    bFetch = true; // Failed to load
                }
            }
            else
            {
                bFetch = true; // Language information was not retrieved
            }

            if (bFetch)
            {
                if (!LangHash.Reload(m_OSLanguage))
                {
                    // ELanguage.Eng.ToString() yields the enum member name "Eng", which Reload
                    // receives just as it would a stored code.
                    if (!LangHash.Reload(LangHash.ELanguage.Eng.ToString()))
                    {
                        LangHash.Reload(LangHash.ELanguage.Rus.ToString());
                    }
                }
            }
            m_Language = LangHash.CurrentLanguageCode;
        }

        /// <summary>
        /// Clears m_CfgLanguage first, so a missing key, a missing value or a failed read all leave
        /// it empty, which LoadLanguages treats as not configured. With a null default,
        /// Registry.GetValue returns null both when the key is absent and when the value is absent.
        /// </summary>
        private static void ReadConfigLanguage()
        {
            m_CfgLanguage = "";

            try
            {
                object result = Registry.GetValue(
                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\SipGsmGateway",
                    "Language",
                    null);

                if (result != null)
                {
                    // A non-string registry value, such as a DWORD, makes this cast throw
                    // InvalidCastException; ExceptionHelper.ProcessOne then reports it and
                    // m_CfgLanguage stays empty.
                    m_CfgLanguage = (String)result;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ProcessOne(ex.ToString());
            }
        }

        #endregion

        #region Public Properties

        public static String StartUpPath
        {
            get { return Settings.m_StartUpPath; }
        }

        public static String BaseLogDir
        {
            get { return Settings.m_BaseLogDir; }
        }

        public static String BaseCfgDir
        {
            get { return Settings.m_BaseCfgDir; }
        }

        public static String LangDirectory
        {
            get { return Settings.m_LangDir; }
        }

        /// <summary>
        /// CurrentLanguage, WindowsLanguage and ConfigLanguage return empty strings until
        /// LoadLanguages has run.
        /// </summary>
        public static String CurrentLanguage
        {
            get { return m_Language; }
        }

        public static String WindowsLanguage
        {
            get { return m_OSLanguage; }
        }

        public static String ConfigLanguage
        {
            get { return m_CfgLanguage; }
        }

        public static String GuiFormCaption
        {
            get { return Settings.GUI_FORM_CAPTION; }
        }

        public static String ServerHost
        {
            get { return Settings.SERVER_HOST; }
        }

        public static int ServerPort
        {
            get { return Settings.m_ServerPort; }
        }

        public static int ServerPortsRange
        {
            get { return Settings.m_ServerPortRange; }
        }

        public static int ConnectionTimeout
        {
            get { return Settings.m_ConnectionTimeout; }
        }

        public static String SipInterface
        {
            get { return Settings.SIP_INTERFACE; }
        }

        public static String LicInfoFilepath
        {
            get { return m_LicInfoFilepath; }
        }

        /// <summary>
        /// Bare file name only; LicInfoFilepath is the same name combined with the startup folder.
        /// </summary>
        public static String LicInfoFilename
        {
            get { return Settings.LICINFO_FILENAME; }
        }

        public static String LicFilepath
        {
            get { return m_LicFilepath; }
        }

        public static String LicFilename
        {
            get { return Settings.LIC_FILENAME; }
        }

        public static int ClientRefreshModemPeriod
        {
            get { return Settings.m_MdmCliRefresh; }
        }

        /// <summary>
        /// Only this property has a setter; a value assigned here is overwritten if LoadSettings
        /// runs later and finds Mdm_SrvRefresh.
        /// </summary>
        public static int ServerRefreshModemPeriod
        {
            get
            {
                return Settings.m_MdmSrvRefresh;
            }
            set
            {
                Settings.m_MdmSrvRefresh = value;
            }
        }

        public static int ServerRefreshLicPeriod
        {
            get { return Settings.SERVER_REFRESH_LICENSE_PERIOD; }
        }

        // Logging Info

        public static bool LogEnable
        {
            get { return Settings.m_bLogEnable; }
        }

        public static bool LogLocks
        {
            get { return Settings.m_bLogLocks; }
        }

        public static bool LogTimings
        {
            get { return Settings.m_bLogTimings; }
        }

        // Modem

        public static int MaxModemReopen
        {
            get { return Settings.m_MdmMaxReopen; }
        }

        #endregion

        #region Auxiliary Methods

        /// <summary>
        /// Replaces each default only when its value is present and stored as a 32-bit integer,
        /// since a REG_DWORD is returned boxed as int. String, REG_QWORD (returned as long) or
        /// absent values keep the current setting. Nothing is range-checked, and callers must run
        /// this before reading the properties to see registry values.
        /// </summary>
        public static void LoadSettings()
        {
            string configKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\SipGsmGateway";

            // Any exception, such as a SecurityException when the key cannot be read, is
            // swallowed; fields assigned before the failure keep their new values and the rest
            // keep their defaults.
            try
            {
                object result = null;

                result = Registry.GetValue(configKey, "Conn_SrvPort", null);
                if (result != null && result is int)
                {
                    m_ServerPort = (int)result;
                }

                result = Registry.GetValue(configKey, "Conn_SrvPortRange", null);
                if (result != null && result is int)
                {
                    m_ServerPortRange = (int)result;
                }

                result = Registry.GetValue(configKey, "Conn_Timeout", null);
                if (result != null && result is int)
                {
                    m_ConnectionTimeout = (int)result;
                }

                result = Registry.GetValue(configKey, "Mdm_CliRefresh", null);
                if (result != null && result is int)
                {
                    m_MdmCliRefresh = (int)result;
                }

                result = Registry.GetValue(configKey, "Mdm_SrvRefresh", null);
                if (result != null && result is int)
                {
                    m_MdmSrvRefresh = (int)result;
                }

                result = Registry.GetValue(configKey, "Mdm_MaxReopen", null);
                if (result != null && result is int)
                {
                    m_MdmMaxReopen = (int)result;
                }

                // Logging Info

                result = Registry.GetValue(configKey, "Log_Enable", null);
                if (result != null && result is int)
                {
                    // Any nonzero DWORD means true, so 2 enables logging just as 1 does, and only
                    // 0 disables it.
                    m_bLogEnable = ((int)result != 0);
                }

                result = Registry.GetValue(configKey, "Log_Locks", null);
                if (result != null && result is int)
                {
                    m_bLogLocks = ((int)result != 0);
                }

                result = Registry.GetValue(configKey, "Log_Timings", null);
                if (result != null && result is int)
                {
                    m_bLogTimings = ((int)result != 0);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
