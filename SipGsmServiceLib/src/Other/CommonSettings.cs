/*
 * Holds process-wide gateway settings: fixed constants, paths under the application start-up
 * folder and values that the registry can override. The static constructor builds the file and
 * directory paths once. LoadSettings must then be called to read registry overrides and choose a
 * UI language; until then the properties return compiled defaults and CurrentLanguage stays empty.
 * Exceptions during loading are written to an exception log in the start-up Log folder instead of
 * being thrown. The exception caption and the three activation server values are the only
 * properties with setters.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

using Microsoft.Win32;

namespace SipGsmServiceLib.Other
{
	public static class CommonSettings
	{
#region Constants

        /// <summary>
        /// A named pipe path in the Windows local form, fixed at compile time.
        /// </summary>
        public const string NAMED_PIPE = "\\\\.\\pipe\\EC46AA05-BF95-460C-85E6-36F0B3D5D079";

        /// <summary>
        /// Defaults for the activation server; the registry values ActivationServerDomain,
        /// ActivationServerPort and ActivationServerPage replace them when present.
        /// </summary>
        public const string ACTIVATION_SERVER_DOMAIN = "activate.gateway.example";
        public const string ACTIVATION_SERVER_PORT   = "80";
        public const string ACTIVATION_SERVER_PAGE =
            "http://activate.gateway.example/gate";

        private const string LICINFO_FILENAME       = "licinfo.xml";          // Файл cо свойствами лицензии
        private const string LIC_FILENAME           = "lanvaria.lic";           // Файл с лицензионным ключом
        private const string BASE_LOG_DIR           = "Log";                  // Каталог с логами
        private const string BASE_CFG_DIR           = "Cfg";                  // Каталог с конфигами
        private const string LANG_DIR               = "Lang";                 // Каталог с языками
 
        public  const string AssemblyVersion        = "1.2.3.9";
        public  const string VersionDate            = "13.07.11";

        /// <summary>
        /// SIP_INTERFACE and SERVER_HOST are returned unchanged by SipInterface and ServerHost,
        /// with no registry override.
        /// </summary>
        private const string SIP_INTERFACE          = "sip:*:5070";
        private const string SERVER_HOST            = "127.0.0.1";
        private const int    SERVER_PORT            = 2000;

        /// <summary>
        /// The defaults for ServerPortsRange and ConnectionTimeout, replaced by Conn_SrvPortRange
        /// and Conn_Timeout when the registry has them.
        /// </summary>
        private const int    SERVER_PORTS_RANGE     = 5;
        private const int    CONNECTION_TIMEOUT     = 30000;
        private const int    CLIENT_REFRESH_MODEM_PERIOD = 1000;               // Период обновления статуса модемов со стороны Клиента
        private const int    SERVER_REFRESH_MODEM_PERIOD = 5000;               // Период обновления статуса рабочих модемов со стороны сервера
        private const int    SERVER_REFRESH_LICENSE_PERIOD = 60000;            // Период обновления статуса лицензии (кол-во превышения лицензии).

        /// <summary>
        /// Default for MaxModemReopen, overridable through the Mdm_MaxReopen registry value.
        /// </summary>
        private const int    MAX_MODEM_REOPEN       = 10;                      // Кол-во попыток переоткрытия модема после отвала

        /// <summary>
        /// Default for LogMaxDays; a registry value below 1 is raised to 1.
        /// </summary>
        private const int    LOG_MAX_DAYS           = 3;                          // наибольший срок хранения файлов логов (старее удаляются).

        public const string FILE_MUTEX_NAME = "Global\\SIPGSM config files mutex"; // имя мутекса для синхронизации через него доступа к конфигурационным файлам и файлам логов
        public const int FILE_MUTEX_TIMEOUT = 10 * 1000;                        // таймаут удержсания мутекса доступа к конф.файлам и файлу лога, мс
        
#endregion Constants

#region Properties

        /// <summary>
        /// The path fields start empty and the static constructor fills them.
        /// </summary>
        private static string m_StartUpPath                 = "";
        private static string m_BaseLogDir                  = "";
        private static string m_BaseCfgDir                  = "";
        private static int    m_LogMaxDays                  = LOG_MAX_DAYS;
        private static string m_LangDir                     = "";
        /// <summary>
        /// m_Language and m_OSLanguage stay empty until LoadSettings runs.
        /// </summary>
        private static string m_Language                    = "";
        private static string m_OSLanguage                  = "";
		/// <summary>
		/// Language code read from the registry; when it is empty, LoadLanguages does not try a
		/// configured language.
		/// </summary>
		private static string m_CfgLanguage                 = "";

		private static string m_ExceptionCaption            = "Lanvaria SIP-GSM gateway";
        private static int    m_ServerPort                  = SERVER_PORT;
        private static int    m_ServerPortRange             = SERVER_PORTS_RANGE;
        private static int    m_ConnectionTimeout           = CONNECTION_TIMEOUT;

		private static string m_LicInfoFilepath             = "";
		private static string m_LicFilepath                 = "";

        private static int    m_MdmCliRefresh       = CLIENT_REFRESH_MODEM_PERIOD;         // Статистика для модемов
        private static bool   m_bLogEnable          = true;
		private static bool   m_logVoice            = false;
        private static bool   m_bLogRemoting        = false;
        private static bool   m_logNet              = false;        // настрока из реестра: логфиксировать передачу интернет-данных модулем отправки смс-сообщений
        private static int    m_MdmMaxReopen        = MAX_MODEM_REOPEN;

        private static string m_activationServerDomain = ACTIVATION_SERVER_DOMAIN;
        private static string m_activationServerPort   = ACTIVATION_SERVER_PORT;
        private static string m_activationServerPage   = ACTIVATION_SERVER_PAGE;

#endregion Properties

#region Constructors

        static CommonSettings()
        {
			// Application.StartupPath is the executable's folder, so every path below follows the
			// program's location rather than the current directory.
			m_StartUpPath   = System.Windows.Forms.Application.StartupPath;

            m_LicInfoFilepath = Path.Combine(m_StartUpPath, LICINFO_FILENAME);
            m_LicFilepath = Path.Combine(m_StartUpPath, LIC_FILENAME);
            m_BaseLogDir = Path.Combine(m_StartUpPath, BASE_LOG_DIR);
            m_BaseCfgDir = Path.Combine(m_StartUpPath, BASE_CFG_DIR);
            m_LangDir = Path.Combine(m_StartUpPath, LANG_DIR);
        }
        
#endregion Constructors

#region Methods

        public static void LoadSettings()
        {
            try
            {
                // Registry values are read first so that m_CfgLanguage is known when LoadLanguages
                // picks a language, and only then is the chosen code read back from LangHash.
                LoadRegistrySettings();
                LoadLanguages();
                m_Language = LangHash.CurrentLanguageCode;
            }
			catch(Exception ex) 
			{ 
				// The log path is built from Application.StartupPath directly, which gives the
				// same folder as m_BaseLogDir.
				LogFile logFile = new LogFile();
				logFile.Create(Path.Combine(Application.StartupPath, BASE_LOG_DIR), "exception");
				logFile.Write("LoadSettings -- EXCEPTION:\n" + ex.ToString());
			}
        }

        private static void LoadRegistrySettings()
        {
            // Each value is read on its own. A missing value, or one of the wrong registry type
            // such as a string where a DWORD is expected, leaves the compiled default in place.
            string registryPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\SipGsmGateway";

            object ret = null;
            ret = Registry.GetValue( registryPath, "Language", null);
            if( ret != null && ret is string )
				m_CfgLanguage = (string)ret;

            ret = Registry.GetValue( registryPath, "Conn_SrvPort", null);
            if( ret != null && ret is int )
                m_ServerPort = (int)ret;

            ret = Registry.GetValue( registryPath, "Conn_SrvPortRange", null);
            if( ret != null && ret is int )
                m_ServerPortRange = (int)ret;

            ret = Registry.GetValue( registryPath, "Conn_Timeout", null);
            if( ret != null && ret is int )
                m_ConnectionTimeout = (int)ret;

			ret = Registry.GetValue( registryPath, "Mdm_CliRefresh", null);
			if( ret != null && ret is int )
				m_MdmCliRefresh = (int)ret;

			ret = Registry.GetValue( registryPath, "Mdm_MaxReopen", null);
			if( ret != null && ret is int)
				m_MdmMaxReopen = (int)ret;

			ret = Registry.GetValue( registryPath, "Log_Enable", null);
			// The flags are DWORDs: 0 means off and any other number means on.
			if( ret != null && ret is int )
				m_bLogEnable = (int)ret != 0;

			ret = Registry.GetValue( registryPath, "Log_Voice", null);
			if( ret != null && ret is int )
				m_logVoice = (int)ret != 0;

			ret = Registry.GetValue( registryPath, "Log_Net", null);
			if( ret != null && ret is int )
				m_logNet    = (int)ret != 0;

            ret = Registry.GetValue( registryPath, "Log_Remoting", null);
            if( ret != null && ret is int )
                m_bLogRemoting = (int)ret != 0;

            ret = Registry.GetValue( registryPath, "Log_MaxDays", null);
            if( ret != null && ret is int )
            {
                m_LogMaxDays = (int)ret;
                // Clamped to at least 1, so a stored 0 or -5 becomes 1.
                if( m_LogMaxDays < 1 )
                    m_LogMaxDays = 1;
            }

            ret = Registry.GetValue(registryPath, "ActivationServerDomain", null);
            if (ret != null && ret is string)
                m_activationServerDomain = (string)ret;

            ret = Registry.GetValue(registryPath, "ActivationServerPort", null);
            if (ret != null && ret is string)
                m_activationServerPort = (string)ret;

            ret = Registry.GetValue(registryPath, "ActivationServerPage", null);
            if (ret != null && ret is string)
                m_activationServerPage = (string)ret;
        }

        private static void LoadLanguages()
        {
            // The current culture's three-letter ISO code, for example "eng" or "rus".
            m_OSLanguage = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;

            // Если в конфигурации не задан язык или его хеш не может получиться, то выбираем язык ОС, после англ и затем русский.
            bool tryAllLanguages = false;
            if (m_CfgLanguage.Length > 0)
            {
                // A false return from Reload is the only failure signal checked here.
                if (!LangHash.Reload(m_CfgLanguage))
                    tryAllLanguages = true;
            }
            else
                tryAllLanguages = true;

            if (tryAllLanguages)
            {
                if (LangHash.Reload(m_OSLanguage))
                    return;

                // ELanguage members are passed to Reload as their names through ToString().
                if (LangHash.Reload(LangHash.ELanguage.Eng.ToString()))
                    return;

                // The result of this last attempt is not checked, so on failure LangHash keeps
                // whatever state Reload leaves it in.
                LangHash.Reload(LangHash.ELanguage.Rus.ToString());
            }
        }
        
#endregion Methods

#region Static Properties

        public static string     StartUpPath            { get { return m_StartUpPath; } }
        public static string     BaseLogDir             { get { return m_BaseLogDir;  } }
        public static string     BaseCfgDir             { get { return m_BaseCfgDir;  } }
        public static int        LogMaxDays             { get { return m_LogMaxDays;  } }
        public static string     LangDirectory          { get { return m_LangDir;     } }
        /// <summary>
        /// Filled from LangHash.CurrentLanguageCode only if LoadSettings gets that far without an
        /// exception.
        /// </summary>
        public static string     CurrentLanguage        { get { return m_Language;    } }
        public static string     WindowsLanguage        { get { return m_OSLanguage;  } }
        public static string     ConfigLanguage         { get { return m_CfgLanguage; } }
        
		public static string    ExceptionCaption        { get { return m_ExceptionCaption; } set { m_ExceptionCaption = value; }  }
        public static string    ServerHost              { get { return SERVER_HOST; } }
        public static int       ServerPort              { get { return m_ServerPort; } }
        public static int       ServerPortsRange        { get { return m_ServerPortRange; } }
        public static int       ConnectionTimeout       { get { return m_ConnectionTimeout; } }
        public static string    SipInterface            { get { return SIP_INTERFACE; } }

		/// <summary>
		/// The path DB uses both to read and to overwrite the licence-info XML.
		/// </summary>
		public static string    LicInfoFilepath         { get { return m_LicInfoFilepath; } }
		public static string    LicInfoFilename         { get { return LICINFO_FILENAME; } }

		public static string    LicFilepath             { get { return m_LicFilepath; } } 
		public static string    LicFilename             { get { return LIC_FILENAME;  } } 

        /// <summary>
        /// Client-side modem refresh period, overridable through Mdm_CliRefresh; the server licence
        /// period below is fixed.
        /// </summary>
        public static int       ClientRefreshModemPeriod { get { return m_MdmCliRefresh; } }
        public static int       ServerRefreshLicPeriod   { get { return SERVER_REFRESH_LICENSE_PERIOD; } }

        public static bool      LogEnable               { get { return m_bLogEnable;    } }
		public static bool      LogVoice                { get { return m_logVoice;      } }
        public static bool      LogRemoting             { get { return m_bLogRemoting; } }

        public static bool      LogNet                  { get { return m_logNet;        } }

        public static int       MaxModemReopen          { get { return m_MdmMaxReopen;  } }

        public static string    ActivationServerDomain  { get { return m_activationServerDomain; } set { m_activationServerDomain = value; } }
        public static string    ActivationServerPort    { get { return m_activationServerPort;   } set { m_activationServerPort = value; }   }
        public static string    ActivationServerPage    { get { return m_activationServerPage;   } set { m_activationServerPage = value; }   }

		#endregion Static Properties

		#region Log

        /// <summary>
        /// The values are powers of two so they can be combined with bitwise OR; for example,
        /// LOG_FORM | LOG_LANG gives 6.
        /// </summary>
        public const int LOG_VERHELPER = 1;
        public const int LOG_FORM      = 2;
        public const int LOG_LANG      = 4;     // логи языка

#endregion Log
    }
}
