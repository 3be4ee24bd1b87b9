/*
 * Keeps one device's SIP, GSM and gateway settings and stores them as an XML file named after its
 * Imei in CommonSettings.BaseCfgDir. The constructor and Load both start from LoadDefaults. Load
 * then tries the versioned "config" layout through Load_101029 and falls back to the older
 * "profile" layout through LoadOld, while Save_101029 writes only the versioned layout.
 * ConvertOldConfigs joins the two paths by reading each old file with LoadOld and writing it back
 * with Save_101029. Copy, Clone and CopyTo move every setting except Imei between instances. The
 * loaders overwrite fields one element at a time, so an element missing from a file leaves its
 * field at whatever value it already held.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib
{
    /// <summary>
    /// Every setting is a public field, so the loaders can hand fields straight to TryParse as out
    /// arguments and callers can read and write them directly. A new field survives a save and
    /// reload only if it is added in four places: LoadDefaults, Copy, Save_101029 and Load_101029.
    /// The element name must also be identical in the last two, as it is now for every existing
    /// field.
    /// </summary>
    [Serializable]
    public class SipGsmConfig
    {
        /// <summary>
        /// Files store the member name, not the number, through Enum.GetName and Enum.Parse.
        /// Reordering members therefore leaves existing files readable, but renaming a member makes
        /// those entries fall back to SIPCID_FROM on load.
        /// </summary>
        public enum ESIP_CID_WHERE
        {
            SIPCID_DISPLAYNAME,
            SIPCID_FROM
        }

        /// <summary>
        /// Saved and read by member name like the other enums here. The old format has no such
        /// element; there the sim_as_callerid flag chooses GSMCID_SIM when it is "1" and GSMCID_CID
        /// otherwise. GSMCID_CID is also the default and the fallback for unreadable text.
        /// </summary>
        public enum EGSM_CID_FROM
        {
            GSMCID_SIM,
            GSMCID_CID
        }
        
        /// <summary>
        /// Load_101029 parses this by name and falls back to SIP_DTMF_RFC2833 when the text matches
        /// no member. LoadOld reaches SIP_DTMF_SIPINFO and SIP_DTMF_INBOUND only through its switch
        /// on the old DTMF enum.
        /// </summary>
        public enum SIP_DTMF_TYPE
        {
            SIP_DTMF_RFC2833,
            SIP_DTMF_SIPINFO,
            SIP_DTMF_INBOUND
        }

        /// <summary>
        /// The explicit numbers match the static RTP payload types of these codecs, for example 8
        /// for G.711 A-law and 18 for G.729. SIP_CODEC_MAX, -1, is what both loaders store when a
        /// codec entry is present but cannot be parsed or mapped. Files hold the member name, so
        /// "SIP_CODEC_G729" is parsed back to the member whose value is 18.
        /// </summary>
        public enum SIP_CODEC
        {
            SIP_CODEC_G711A = 8,
            SIP_CODEC_G711U = 0,
            SIP_CODEC_GSM = 3,
            SIP_CODEC_G729 = 18,
            SIP_CODEC_MAX = -1
        };

        /// <summary>
        /// Saved by name under gate/work_mode. Unknown text read back leaves ROUTER, because
        /// Load_101029 assigns ROUTER before it attempts the parse.
        /// </summary>
        public enum EGateMode
        {
            ROUTER,
            GATE
        }

        /// <summary>
        /// Names the configuration file: Load and Save_101029 combine it with
        /// CommonSettings.BaseCfgDir. Both loaders reset it from the file name without its
        /// extension, so reading "abc.xml" sets Imei to "abc". It is never written into the XML,
        /// and Copy does not transfer it.
        /// </summary>
        public string Imei = string.Empty;

        //SIP
        public bool SIP_Registration = true;
        /// <summary>
        /// Has no initializer, because the constructor's call to LoadDefaults sets it to 3600.
        /// Every scalar initializer in this class is likewise overwritten by LoadDefaults before
        /// the constructor returns.
        /// </summary>
        public int SIP_RegistrationInterval;
        public bool SIP_KeepAlive = false;
        /// <summary>
        /// Old-format files store only this interval. LoadOld derives SIP_KeepAlive from it being
        /// greater than zero. The new format saves the flag and the interval as separate elements.
        /// </summary>
        public int SIP_KeepAliveInterval = 0;
        public string SIP_Domain = string.Empty;
        /// <summary>
        /// 5060 is the standard SIP port. A non-numeric domain_port in a file becomes 0, not 5060,
        /// because Int32.TryParse writes 0 into its out field when parsing fails.
        /// </summary>
        public int SIP_DomainPort = 5060;
        public string SIP_Proxy = string.Empty;
        public int SIP_ProxyPort = 5060;
        public int SIP_LocalPort = 5070;
        public string SIP_UserName = string.Empty;
        /// <summary>
        /// Old-format files keep this value under user_id, while their user_name feeds
        /// SIP_UserName. The new format uses login and user_name.
        /// </summary>
        public string SIP_Login = string.Empty;
        public string SIP_Password = string.Empty;
        //codecs
        public SIP_CODEC SIP_Codec1 = SIP_CODEC.SIP_CODEC_G711A;
        /// <summary>
        /// Without an initializer this would hold SIP_CODEC_G711U, the member whose value is 0.
        /// LoadDefaults assigns that same value explicitly.
        /// </summary>
        public SIP_CODEC SIP_Codec2;
        public SIP_CODEC SIP_Codec3 = SIP_CODEC.SIP_CODEC_G729;
        public SIP_CODEC SIP_Codec4 = SIP_CODEC.SIP_CODEC_GSM;
        /// <summary>
        /// Starts as SIP_DTMF_RFC2833, the member at position zero, and LoadDefaults assigns the
        /// same value.
        /// </summary>
        public SIP_DTMF_TYPE SIP_DtmfType;
        public ESIP_CID_WHERE SIP_CidWhere = ESIP_CID_WHERE.SIPCID_FROM;
        /// <summary>
        /// 480 is the SIP status code Temporarily Unavailable. The value is saved and read as a
        /// plain integer, so any code can be configured.
        /// </summary>
        public int SIP_RejectionCode = 480;

        //GSM
        public bool GSM_RecordIncoming = false;
        public bool GSM_RecordOutcoming = false;
        public bool GSM_RecordSip = false;
        public EGSM_CID_FROM GSM_CidFrom = EGSM_CID_FROM.GSMCID_CID;
        public int GSM_JitterMax = 4;//max speech samples in buffer
        public int GSM_JitterHalf = 2;//"half" - fill status
        public bool GSM_JitterFill = false;//fill buffer if it is empty
        /// <summary>
        /// The gains are written with two decimals, so 1.0f becomes "1.00", and read back with
        /// float.TryParse. Both steps use the current culture. Text that does not parse stores 0.
        /// </summary>
        public float GSM_RxGain = 1.0f;
        public float GSM_TxGain = 1.0f;
        public bool GSM_Only2G = false;
        /// <summary>
        /// Both four-element arrays have to be allocated here. LoadDefaults, Copy and Load_101029
        /// all write into indexes 0 to 3 of the existing array and never replace it. LoadDefaults
        /// fills in the standard DTMF tones: 697, 770, 852 and 941 for rows, and 1209, 1336, 1477
        /// and 1633 for columns.
        /// </summary>
        public float[] GSM_dtmf_row = new float[4];//DTMF Точные частоты строки DTMF
        public float[] GSM_dtmf_col = new float[4];//DTMF Точные частоты колонки DTMF
        public int GSM_atd_response_timeout = 1000;//ATD response timeout

        //GATE
        public EGateMode GATE_WorkMode = EGateMode.ROUTER;
        /// <summary>
        /// In old-format files both gate numbers sit inside the sip element, as sip_default_number
        /// and modem_default_number.
        /// </summary>
        public string GATE_SipDefaultNumber = string.Empty;
        public string GATE_GsmDefaultNumber = string.Empty;
        public int GATE_GsmDialingTimeout = 10000;
        public bool GATE_Sip2GsmCommutate = true;
        public bool GATE_SendProgress = true;
        public int GATE_DialWaitTimeout = 30000;
        /// <summary>
        /// A single character. It is saved as a one-character string and read back as the first
        /// character of the element text, so "*#" would load as '*' and empty text keeps the
        /// current symbol.
        /// </summary>
        public char GATE_DialEndSymbol = '#';
        public int GATE_DialEndTimeout = 5000;
        public bool GATE_CheckSipPrefix = true;
        public bool GATE_sip2gsm_only_default_number = false;

        /// <summary>
        /// Every new instance, including the one Clone builds, gets its scalar values from
        /// LoadDefaults and not from the initializers above.
        /// </summary>
        public SipGsmConfig() 
        {
            LoadDefaults();
        }

        /// <summary>
        /// Overwrites every setting of to with the value from from, one field at a time. Imei is
        /// the only field left alone, so the target keeps its own file name. Both arguments must be
        /// non-null. No field is derived from another, so the order of the assignments does not
        /// matter.
        /// </summary>
        static public void Copy(SipGsmConfig from, SipGsmConfig to)
        {
            to.GATE_CheckSipPrefix = from.GATE_CheckSipPrefix;
            to.GATE_sip2gsm_only_default_number = from.GATE_sip2gsm_only_default_number;
            to.GATE_DialEndSymbol = from.GATE_DialEndSymbol;
            to.GATE_DialEndTimeout = from.GATE_DialEndTimeout;
            to.GATE_DialWaitTimeout = from.GATE_DialWaitTimeout;
            to.GATE_GsmDefaultNumber = from.GATE_GsmDefaultNumber;
            to.GATE_GsmDialingTimeout = from.GATE_GsmDialingTimeout;
            to.GATE_Sip2GsmCommutate = from.GATE_Sip2GsmCommutate;
            to.GATE_SendProgress = from.GATE_SendProgress;
            to.GATE_SipDefaultNumber = from.GATE_SipDefaultNumber;
            to.GATE_WorkMode = from.GATE_WorkMode;
            to.GSM_CidFrom = from.GSM_CidFrom;
            to.GSM_RecordIncoming = from.GSM_RecordIncoming;
            to.GSM_RecordOutcoming = from.GSM_RecordOutcoming;
            to.GSM_RecordSip = from.GSM_RecordSip;
            to.GSM_atd_response_timeout = from.GSM_atd_response_timeout;
            to.GSM_JitterFill = from.GSM_JitterFill;
            to.GSM_JitterHalf = from.GSM_JitterHalf;
            to.GSM_JitterMax = from.GSM_JitterMax;
            to.GSM_RxGain = from.GSM_RxGain;
            to.GSM_TxGain = from.GSM_TxGain;
            to.GSM_Only2G = from.GSM_Only2G;
            // DTMF frequencies are copied element by element into the target's own arrays, so the
            // two objects never share an array and later edits to one don't show in the other.
            // Both arrays must hold at least four entries. The field initializers ensure this
            // unless a caller has replaced an array.
            to.GSM_dtmf_row[0] = from.GSM_dtmf_row[0];
            to.GSM_dtmf_row[1] = from.GSM_dtmf_row[1];
            to.GSM_dtmf_row[2] = from.GSM_dtmf_row[2];
            to.GSM_dtmf_row[3] = from.GSM_dtmf_row[3];
            to.GSM_dtmf_col[0] = from.GSM_dtmf_col[0];
            to.GSM_dtmf_col[1] = from.GSM_dtmf_col[1];
            to.GSM_dtmf_col[2] = from.GSM_dtmf_col[2];
            to.GSM_dtmf_col[3] = from.GSM_dtmf_col[3];
            to.SIP_CidWhere = from.SIP_CidWhere;
            to.SIP_Codec1 = from.SIP_Codec1;
            to.SIP_Codec2 = from.SIP_Codec2;
            to.SIP_Codec3 = from.SIP_Codec3;
            to.SIP_Codec4 = from.SIP_Codec4;
            to.SIP_Domain = from.SIP_Domain;
            to.SIP_DomainPort = from.SIP_DomainPort;
            to.SIP_DtmfType = from.SIP_DtmfType;
            to.SIP_KeepAlive = from.SIP_KeepAlive;
            to.SIP_KeepAliveInterval = from.SIP_KeepAliveInterval;
            to.SIP_LocalPort = from.SIP_LocalPort;
            to.SIP_Login = from.SIP_Login;
            to.SIP_Password = from.SIP_Password;
            to.SIP_Proxy = from.SIP_Proxy;
            to.SIP_ProxyPort = from.SIP_ProxyPort;
            to.SIP_Registration = from.SIP_Registration;
            to.SIP_RegistrationInterval = from.SIP_RegistrationInterval;
            to.SIP_UserName = from.SIP_UserName;
            to.SIP_RejectionCode = from.SIP_RejectionCode;
        }

        /// <summary>
        /// The new instance keeps the empty Imei its constructor set, so a caller must assign Imei
        /// before the clone can be saved to or loaded from a device's file.
        /// </summary>
        public SipGsmConfig Clone()
        {
            SipGsmConfig config = new SipGsmConfig();
            SipGsmConfig.Copy(this, config);
            return config;
        }

        /// <summary>
        /// Same as Copy(this, to). The target keeps its Imei, and this instance is only read.
        /// </summary>
        public void CopyTo(SipGsmConfig to)
        {
            SipGsmConfig.Copy(this, to);
        }
        
        /// <summary>
        /// Writes the whole configuration as indented UTF-8 XML: a config root with version
        /// "101029" and sip, gsm and gate sections, holding one CDATA element per field. Returns
        /// true only when the document was finished. An exception raised while writing is swallowed
        /// and gives false, and the finally block closes the writer either way.
        /// </summary>
        public bool Save_101029()
        {
            bool result = false;
            // No extension is added. This is how ConvertOldConfigs tells a converted file "x"
            // apart from its source "x.xml".
            string path = System.IO.Path.Combine(CommonSettings.BaseCfgDir, Imei);
            // Opening the writer by path creates the file, or truncates one that already exists.
            // WriteStartDocument declares the same UTF-8 encoding in the XML header.
            XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
            try
            {
                writer.Formatting = Formatting.Indented;//makes structured text file
                writer.WriteStartDocument();
                writer.WriteStartElement("config");
                // Load_101029 accepts a file only if this is the first attribute of the root and
                // its value is exactly "101029". Writing any attribute before it would make the
                // file unreadable by that loader.
                writer.WriteAttributeString("version", "101029");

                writer.WriteStartElement("sip");
                    writer.WriteStartElement("registration");
                    // Booleans are stored as "1" or "0", and the loaders treat only "1" as true.
                    // Every value goes into a CDATA section, so even an empty string leaves a
                    // child node that the loader reads through FirstChild.
                    writer.WriteCData(SIP_Registration?"1":"0");
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("registration_interval");
                    writer.WriteCData(SIP_RegistrationInterval.ToString());
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("domain");
                    writer.WriteCData(SIP_Domain);
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("domain_port");
                    writer.WriteCData(SIP_DomainPort.ToString());
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("proxy");
                    writer.WriteCData(SIP_Proxy);
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("proxy_port");
                    writer.WriteCData(SIP_ProxyPort.ToString());
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("local_port");
                    writer.WriteCData(SIP_LocalPort.ToString());
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("user_name");
                    writer.WriteCData(SIP_UserName);
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("login");
                    writer.WriteCData(SIP_Login);
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("password");
                    writer.WriteCData(SIP_Password);
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("keepalive");
                    writer.WriteCData(SIP_KeepAlive?"1":"0");
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("keepalive_interval");
                    writer.WriteCData(SIP_KeepAliveInterval.ToString());
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("dtmf_type");
                    // Enum fields are written by member name, for example "SIP_DTMF_RFC2833". The
                    // loader reverses this with Enum.Parse on the same type.
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.SIP_DTMF_TYPE), SIP_DtmfType));
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("codec1");
                    // The member name, such as "SIP_CODEC_G711A", is written, not its numeric
                    // value 8.
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.SIP_CODEC), SIP_Codec1));
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("codec2");
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.SIP_CODEC), SIP_Codec2));
                    writer.WriteEndElement();

                    writer.WriteStartElement("codec3");
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.SIP_CODEC), SIP_Codec3));
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("codec4");
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.SIP_CODEC), SIP_Codec4));
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("cid_where");
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.ESIP_CID_WHERE), SIP_CidWhere));
                    writer.WriteEndElement();

                    writer.WriteStartElement("rejection_code");
                    writer.WriteCData(SIP_RejectionCode.ToString());
                    writer.WriteEndElement();
                // Closes the sip section. The loaders look up sip, gsm and gate as direct children
                // of config and each field as a direct child of its section, so this nesting has
                // to stay as written.
                writer.WriteEndElement();

                writer.WriteStartElement("gsm");
                    writer.WriteStartElement("record_in");
                    writer.WriteCData(GSM_RecordIncoming?"1":"0");
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("record_out");
                    writer.WriteCData(GSM_RecordOutcoming ? "1" : "0");
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("record_sip");
                    writer.WriteCData(GSM_RecordSip ? "1" : "0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("cid_from");
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.EGSM_CID_FROM), GSM_CidFrom));
                    writer.WriteEndElement();

                    writer.WriteStartElement("jitter_max");
                    writer.WriteCData(GSM_JitterMax.ToString());
                    writer.WriteEndElement();

                    writer.WriteStartElement("jitter_half");
                    writer.WriteCData(GSM_JitterHalf.ToString());
                    writer.WriteEndElement();

                    writer.WriteStartElement("jitter_fill_if_empty");
                    writer.WriteCData(GSM_JitterFill?"1":"0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("audio_rxgain");
                    // Two decimals only, so a gain of 0.333f is written as "0.33" and any finer
                    // precision is lost when the file is reloaded.
                    writer.WriteCData(GSM_RxGain.ToString("F02"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("audio_txgain");
                    writer.WriteCData(GSM_TxGain.ToString("F02"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("only_2G");
                    writer.WriteCData(GSM_Only2G?"1":"0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("dtmf_row_0");
                    // Frequencies keep one decimal, so 697.0f is written as "697.0" and 1209.04f
                    // would come back as 1209.0.
                    writer.WriteCData(GSM_dtmf_row[0].ToString("F01"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("dtmf_row_1");
                    writer.WriteCData(GSM_dtmf_row[1].ToString("F01"));
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("dtmf_row_2");
                    writer.WriteCData(GSM_dtmf_row[2].ToString("F01"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("dtmf_row_3");
                    writer.WriteCData(GSM_dtmf_row[3].ToString("F01"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("dtmf_col_0");
                    writer.WriteCData(GSM_dtmf_col[0].ToString("F01"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("dtmf_col_1");
                    writer.WriteCData(GSM_dtmf_col[1].ToString("F01"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("dtmf_col_2");
                    writer.WriteCData(GSM_dtmf_col[2].ToString("F01"));
                    writer.WriteEndElement();

                    writer.WriteStartElement("dtmf_col_3");
                    writer.WriteCData(GSM_dtmf_col[3].ToString("F01"));
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("atd_response_timeout");
                    writer.WriteCData(GSM_atd_response_timeout.ToString());
                    writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("gate");
                    writer.WriteStartElement("work_mode");
                    // Written by name, "ROUTER" or "GATE". Load_101029 falls back to ROUTER for
                    // anything else.
                    writer.WriteCData(Enum.GetName(typeof(SipGsmConfig.EGateMode), GATE_WorkMode));
                    writer.WriteEndElement();
                    
                    writer.WriteStartElement("sip_default_number");
                    writer.WriteCData(GATE_SipDefaultNumber);
                    writer.WriteEndElement();

                    writer.WriteStartElement("gsm_default_number");
                    writer.WriteCData(GATE_GsmDefaultNumber);
                    writer.WriteEndElement();

                    writer.WriteStartElement("gsm_dialing_timeout");
                    writer.WriteCData(GATE_GsmDialingTimeout.ToString());
                    writer.WriteEndElement();

                    writer.WriteStartElement("sip_gsm_commutate");
                    writer.WriteCData(GATE_Sip2GsmCommutate?"1":"0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("send_progress");
                    writer.WriteCData(GATE_SendProgress?"1":"0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("dial_wait_timeout");
                    writer.WriteCData(GATE_DialWaitTimeout.ToString());
                    writer.WriteEndElement();

                    writer.WriteStartElement("dial_end_symbol");
                    // char.ToString() gives a one-character string such as "#"; Load_101029 takes
                    // its first character.
                    writer.WriteCData(GATE_DialEndSymbol.ToString());
                    writer.WriteEndElement();

                    writer.WriteStartElement("dial_end_timeout");
                    writer.WriteCData(GATE_DialEndTimeout.ToString());
                    writer.WriteEndElement();

                    writer.WriteStartElement("check_sip_prefix");
                    writer.WriteCData(GATE_CheckSipPrefix?"1":"0");
                    writer.WriteEndElement();

                    writer.WriteStartElement("sip2gsm_only_default_number");
                    writer.WriteCData(GATE_sip2gsm_only_default_number ? "1" : "0");
                    writer.WriteEndElement();

                writer.WriteEndElement();

                // Closes the config root after the gate section. WriteEndDocument then closes
                // anything still open and completes the document.
                writer.WriteEndElement();
                writer.WriteEndDocument();
                // Reached only after the whole document has been written. The finally block below
                // then closes the file.
                result = true;
            }
            catch { }
            finally
            {
                writer.Close();
            }
            return result;
        }

        /// <summary>
        /// Every file in the config directory is tried. Only files with a "profile" root that has
        /// both "sip" and "modem" children pass LoadOld, so files already in the new format are
        /// skipped. Each converted file is rewritten under its name without extension, so a file
        /// named "x.xml" produces a new file "x" and the old one stays; it is not converted again
        /// once "x" exists, so later changes to "x" are kept.
        /// </summary>
        static public void ConvertOldConfigs()
        {
            // A fresh instance is made for each file, so every conversion starts from defaults.
            // Settings that an old file lacks are therefore saved with default values, not with
            // values left over from the previous file.
            string[] files = Directory.GetFiles(CommonSettings.BaseCfgDir);
            for (int i = 0; i < files.Length; i++)
            {
                SipGsmConfig config = new SipGsmConfig();
                // A file without an extension is converted whenever it holds the old layout. Its
                // Imei equals its own name, so Save_101029 replaces it in place with the new
                // layout.
                if (config.LoadOld(files[i]) && !(Path.HasExtension(files[i])
                    && File.Exists(Path.Combine(CommonSettings.BaseCfgDir, config.Imei))))
                {
                    config.Save_101029();
                }
            }
        }

        /// <summary>
        /// Resets every field to its default before anything else, so nothing from an earlier load
        /// survives. When the imei is empty or the file is missing, the method returns false and
        /// the instance holds pure defaults with an empty Imei.
        /// </summary>
        public bool Load(string imei)
        {
            LoadDefaults();
            if (imei == null || imei.Length == 0)
            {
                return false;
            }
            // The argument is used only to build the path. The loaders then set Imei from that
            // path's file name.
            string path = System.IO.Path.Combine(CommonSettings.BaseCfgDir, imei);
            if (File.Exists(path) == false)
            {
                return false;
            }
            // The versioned layout is tried first. For a profile file, Load_101029 fails at the
            // root check before assigning anything but Imei, so LoadOld starts from clean
            // defaults. An old file loaded this way is not rewritten in the new layout.
            if (Load_101029(path))
            {
                return true;
            }
            if (LoadOld(path))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads a version-101029 file from any path, not only the configuration directory. It
        /// fills only the fields whose elements are present and leaves missing sections or elements
        /// untouched. Returns false for a wrong root, a missing or different version attribute, or
        /// any exception, which the outer catch swallows.
        /// </summary>
        public bool Load_101029(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no XmlResolver, external DTDs or entities named in the file are not fetched
                // while it loads.
                doc.XmlResolver = null;
                doc.Load(path);
                // Set before the format checks, so Imei follows this path's file name even when
                // the method returns false. For example, "dir/123.xml" yields "123".
                Imei = Path.GetFileNameWithoutExtension(path);

                // On the document, this matches only a root element named config. A profile root,
                // as read by LoadOld, yields null here.
                XmlNode config = doc.SelectSingleNode("config");
                if (config == null)
                {
                    return false;
                }
                if (config.Attributes.Count == 0)
                {
                    return false;
                }
                // Only the first attribute is checked, so a root such as config with attributes
                // a="x" and then version="101029" is rejected.
                XmlAttribute xa = config.Attributes[0];
                if (xa.Name != "version")
                {
                    return false;
                }
                if (xa.Value != "101029")
                {
                    return false;
                }


                // One variable is reused for every element lookup, and each block assigns it
                // afresh before testing it for null.
                XmlNode node = null;

                XmlNode sip = config.SelectSingleNode("sip");
                if (sip != null)
                {
                    node = sip.SelectSingleNode("registration");
                    if (node != null)
                    {
                        // An XmlElement's Value is null, so the text comes from its first child,
                        // the CDATA section that Save_101029 writes. Only "1" means true, so
                        // "true" or "yes" reads as false.
                        if (node.Value != null)
                        {
                            SIP_Registration = node.Value == "1";
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            SIP_Registration = node.FirstChild.Value == "1";
                        }
                    }

                    node = sip.SelectSingleNode("registration_interval");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            // Int32.TryParse writes straight into the field and stores 0 when the
                            // text isn't an integer. "1h" therefore sets the interval to 0 rather
                            // than keeping 3600, and the same holds for every integer and float
                            // read below.
                            Int32.TryParse(node.Value, out SIP_RegistrationInterval);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out SIP_RegistrationInterval);
                        }
                    }

                    node = sip.SelectSingleNode("domain");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            // String values are taken exactly as written, without trimming, so
                            // whitespace inside the CDATA becomes part of the domain.
                            SIP_Domain = node.Value;
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            SIP_Domain = node.FirstChild.Value;
                        }
                    }

                    node = sip.SelectSingleNode("domain_port");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out SIP_DomainPort);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out SIP_DomainPort);
                        }
                    }

                    node = sip.SelectSingleNode("proxy");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            SIP_Proxy = node.Value;
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            SIP_Proxy = node.FirstChild.Value;
                        }
                    }

                    node = sip.SelectSingleNode("proxy_port");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out SIP_ProxyPort);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out SIP_ProxyPort);
                        }
                    }

                    node = sip.SelectSingleNode("local_port");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out SIP_LocalPort);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out SIP_LocalPort);
                        }
                    }

                    node = sip.SelectSingleNode("user_name");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            SIP_UserName = node.Value;
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            SIP_UserName = node.FirstChild.Value;
                        }
                    }

                    node = sip.SelectSingleNode("login");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            SIP_Login = node.Value;
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            SIP_Login = node.FirstChild.Value;
                        }
                    }

                    node = sip.SelectSingleNode("password");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            SIP_Password = node.Value;
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            SIP_Password = node.FirstChild.Value;
                        }
                    }

                    node = sip.SelectSingleNode("keepalive");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            SIP_KeepAlive = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            SIP_KeepAlive = (node.FirstChild.Value == "1");
                        }
                    }

                    node = sip.SelectSingleNode("keepalive_interval");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out SIP_KeepAliveInterval);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out SIP_KeepAliveInterval);
                        }
                    }

                    node = sip.SelectSingleNode("dtmf_type");
                    if (node != null)
                    {
                        // The fallback is assigned before parsing, so unknown text leaves
                        // SIP_DTMF_RFC2833 rather than the earlier value. Enum.Parse here is
                        // case-sensitive, and it also accepts a numeric string: "1" gives
                        // SIP_DTMF_SIPINFO.
                        SIP_DtmfType = SIP_DTMF_TYPE.SIP_DTMF_RFC2833;
                        try
                        {
                            if (node.Value != null)
                            {
                                SIP_DtmfType = (SipGsmConfig.SIP_DTMF_TYPE)Enum.Parse(typeof(SipGsmConfig.SIP_DTMF_TYPE), node.Value);
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                SIP_DtmfType = (SipGsmConfig.SIP_DTMF_TYPE)Enum.Parse(typeof(SipGsmConfig.SIP_DTMF_TYPE), node.FirstChild.Value);
                            }
                        }
                        catch { }
                    }

                    node = sip.SelectSingleNode("codec1");
                    if (node != null)
                    {
                        // An entry that is present but can't be parsed ends as SIP_CODEC_MAX (-1),
                        // not the default codec, because this value is stored before the parse and
                        // the exception is swallowed. Numeric text is accepted too, so "18" gives
                        // SIP_CODEC_G729, and a number that matches no member is stored as it is.
                        SIP_Codec1 = SIP_CODEC.SIP_CODEC_MAX;
                        try
                        {
                            if (node.Value != null)
                            {
                                SIP_Codec1 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.Value);
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                SIP_Codec1 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.FirstChild.Value);
                            }
                        }
                        catch { }
                    }

                    node = sip.SelectSingleNode("codec2");
                    if (node != null)
                    {
                        // Same rule as codec1: text that isn't a member name or number leaves
                        // SIP_CODEC_MAX in place of the G711U default.
                        SIP_Codec2 = SIP_CODEC.SIP_CODEC_MAX;
                        try
                        {
                            if (node.Value != null)
                            {
                                SIP_Codec2 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.Value);
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                SIP_Codec2 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.FirstChild.Value);
                            }
                        }
                        catch { }
                    }

                    node = sip.SelectSingleNode("codec3");
                    if (node != null)
                    {
                        // Same rule as codec1, applied to the third codec slot.
                        SIP_Codec3 = SIP_CODEC.SIP_CODEC_MAX;
                        try
                        {
                            if (node.Value != null)
                            {
                                SIP_Codec3 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.Value);
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                SIP_Codec3 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.FirstChild.Value);
                            }
                        }
                        catch { }
                    }

                    node = sip.SelectSingleNode("codec4");
                    if (node != null)
                    {
                        // Same rule as codec1, applied to the fourth codec slot.
                        SIP_Codec4 = SIP_CODEC.SIP_CODEC_MAX;
                        try
                        {
                            if (node.Value != null)
                            {
                                SIP_Codec4 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.Value);
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                SIP_Codec4 = (SipGsmConfig.SIP_CODEC)Enum.Parse(typeof(SipGsmConfig.SIP_CODEC), node.FirstChild.Value);
                            }
                        }
                        catch{ }
                    }

                    node = sip.SelectSingleNode("cid_where");
                    if (node != null)
                    {
                        // Unknown text falls back to SIPCID_FROM, which is also the default.
                        SIP_CidWhere = ESIP_CID_WHERE.SIPCID_FROM;
                        try
                        {
                            if (node.Value != null)
                            {
                                SIP_CidWhere = (SipGsmConfig.ESIP_CID_WHERE)Enum.Parse(typeof(SipGsmConfig.ESIP_CID_WHERE), node.Value);
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                SIP_CidWhere = (SipGsmConfig.ESIP_CID_WHERE)Enum.Parse(typeof(SipGsmConfig.ESIP_CID_WHERE), node.FirstChild.Value);
                            }
                        }
                        catch{ }
                    }

                    node = sip.SelectSingleNode("rejection_code");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            // Any integer is taken as it is, and "abc" yields 0.
                            Int32.TryParse(node.Value, out SIP_RejectionCode);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out SIP_RejectionCode);
                        }
                    }
                }

                // Each section is optional. A file with only a sip section leaves every GSM and
                // gate field at its prior value, which after Load means the defaults.
                XmlNode gsm = config.SelectSingleNode("gsm");
                if (gsm != null)
                {

                    node = gsm.SelectSingleNode("record_in");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GSM_RecordIncoming = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GSM_RecordIncoming = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gsm.SelectSingleNode("record_out");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GSM_RecordOutcoming = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GSM_RecordOutcoming = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gsm.SelectSingleNode("record_sip");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GSM_RecordSip = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GSM_RecordSip = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gsm.SelectSingleNode("cid_from");
                    if (node != null)
                    {
                        // Unknown text falls back to GSMCID_CID, the default.
                        GSM_CidFrom = EGSM_CID_FROM.GSMCID_CID;
                        try
                        {
                            if (node.Value != null)
                            {
                                GSM_CidFrom = ((SipGsmConfig.EGSM_CID_FROM)Enum.Parse(typeof(SipGsmConfig.EGSM_CID_FROM),
                                               node.Value));
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                GSM_CidFrom = ((SipGsmConfig.EGSM_CID_FROM)Enum.Parse(typeof(SipGsmConfig.EGSM_CID_FROM),
                                               node.FirstChild.Value));
                            }
                        }
                        catch { }
                    }

                    // The defaults of 4 and 2 come back unchanged after a save, while text such as
                    // "four" becomes 0.
                    node = gsm.SelectSingleNode("jitter_max");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out GSM_JitterMax);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out GSM_JitterMax);
                        }
                    }

                    node = gsm.SelectSingleNode("jitter_half");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out GSM_JitterHalf);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out GSM_JitterHalf);
                        }
                    }

                    node = gsm.SelectSingleNode("jitter_fill_if_empty");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GSM_JitterFill = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GSM_JitterFill = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gsm.SelectSingleNode("audio_rxgain");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            // float.TryParse uses the current culture, the same one
                            // ToString("F02") used when saving, so "1.00" comes back as 1.0f. Text
                            // that doesn't parse stores 0.
                            float.TryParse(node.Value, out GSM_RxGain);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_RxGain);
                        }
                    }

                    node = gsm.SelectSingleNode("audio_txgain");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_TxGain);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_TxGain);
                        }
                    }
                    
                    node = gsm.SelectSingleNode("only_2G");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GSM_Only2G = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GSM_Only2G = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_row_0");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            // Each frequency is parsed straight into its array slot, so the array
                            // must already have four elements, and bad text stores 0 in that slot
                            // only.
                            float.TryParse(node.Value, out GSM_dtmf_row[0]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_row[0]);
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_row_1");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_dtmf_row[1]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_row[1]);
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_row_2");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_dtmf_row[2]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_row[2]);
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_row_3");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_dtmf_row[3]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_row[3]);
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_col_0");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_dtmf_col[0]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_col[0]);
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_col_1");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_dtmf_col[1]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_col[1]);
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_col_2");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_dtmf_col[2]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_col[2]);
                        }
                    }

                    node = gsm.SelectSingleNode("dtmf_col_3");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            float.TryParse(node.Value, out GSM_dtmf_col[3]);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            float.TryParse(node.FirstChild.Value, out GSM_dtmf_col[3]);
                        }
                    }

                    node = gsm.SelectSingleNode("atd_response_timeout");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out GSM_atd_response_timeout);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out GSM_atd_response_timeout);
                        }
                    }
                }

                // Gate settings follow the same pattern: enums by name with a fallback, flags as
                // "1", and numbers through TryParse.
                XmlNode gate = config.SelectSingleNode("gate");
                if (gate != null)
                {
                    node = gate.SelectSingleNode("work_mode");
                    if (node != null)
                    {
                        // The fallback is set before parsing, so unknown text gives ROUTER.
                        GATE_WorkMode = EGateMode.ROUTER;
                        try
                        {
                            if (node.Value != null)
                            {
                                GATE_WorkMode = (SipGsmConfig.EGateMode)Enum.Parse(typeof(SipGsmConfig.EGateMode), node.Value);
                            }
                            else if (node.FirstChild.Value != null)
                            {
                                GATE_WorkMode = (SipGsmConfig.EGateMode)Enum.Parse(typeof(SipGsmConfig.EGateMode), node.FirstChild.Value);
                            }
                        }
                        catch { }
                    }

                    node = gate.SelectSingleNode("sip_default_number");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GATE_SipDefaultNumber = node.Value;
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GATE_SipDefaultNumber = node.FirstChild.Value;
                        }
                    }

                    node = gate.SelectSingleNode("gsm_default_number");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GATE_GsmDefaultNumber = node.Value;
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GATE_GsmDefaultNumber = node.FirstChild.Value;
                        }
                    }

                    // Stored and read as a plain integer with no unit conversion, so whatever
                    // number is saved comes back unchanged.
                    node = gate.SelectSingleNode("gsm_dialing_timeout");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out GATE_GsmDialingTimeout);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out GATE_GsmDialingTimeout);
                        }
                    }

                    node = gate.SelectSingleNode("sip_gsm_commutate");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GATE_Sip2GsmCommutate = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GATE_Sip2GsmCommutate = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gate.SelectSingleNode("send_progress");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GATE_SendProgress = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GATE_SendProgress = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gate.SelectSingleNode("dial_wait_timeout");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out GATE_DialWaitTimeout);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out GATE_DialWaitTimeout);
                        }
                    }

                    node = gate.SelectSingleNode("dial_end_symbol");
                    if (node != null)
                    {
                        // Both branches need non-empty text. Empty text leaves the current symbol,
                        // and longer text contributes only its first character.
                        if (node.Value != null && node.Value.Length > 0)
                        {
                            GATE_DialEndSymbol = node.Value[0];
                        }
                        else if (node.FirstChild.Value != null && node.FirstChild.Value.Length > 0)
                        {
                            GATE_DialEndSymbol = node.FirstChild.Value[0];
                        }
                    }

                    node = gate.SelectSingleNode("dial_end_timeout");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            Int32.TryParse(node.Value, out GATE_DialEndTimeout);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            Int32.TryParse(node.FirstChild.Value, out GATE_DialEndTimeout);
                        }
                    }

                    node = gate.SelectSingleNode("check_sip_prefix");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GATE_CheckSipPrefix = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GATE_CheckSipPrefix = (node.FirstChild.Value == "1");
                        }
                    }

                    node = gate.SelectSingleNode("sip2gsm_only_default_number");
                    if (node != null)
                    {
                        if (node.Value != null)
                        {
                            GATE_sip2gsm_only_default_number = (node.Value == "1");
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            GATE_sip2gsm_only_default_number = (node.FirstChild.Value == "1");
                        }
                    }
                }

                // Reached once the root checks pass and no exception escapes. Unparsable values
                // inside the sections do not make the result false.
                return true;
            }
            catch { }
            // Any exception, such as a missing file or malformed XML, ends here as false. Fields
            // assigned before the exception keep their new values.
            return false;
        }

        /// <summary>
        /// Reads the older layout: a profile root whose sip element holds nearly every setting,
        /// with old names and old enum types mapped onto the current fields. Only settings that
        /// existed in that layout are touched. Rejection code, recording, jitter, gain, DTMF
        /// frequencies and most gate timing fields keep their prior values. Returns false for a
        /// different root, a missing sip or modem child, or any exception.
        /// </summary>
        public bool LoadOld(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                // Set before the format checks, so the name of a rejected file still becomes Imei.
                // ConvertOldConfigs relies on this value when a conversion succeeds.
                Imei = Path.GetFileNameWithoutExtension(path);

                XmlNode profile = doc.SelectSingleNode("profile");
                if (profile == null)
                {
                    return false;
                }
                XmlNode sip = profile.SelectSingleNode("sip");
                if (sip == null)
                {
                    return false;
                }
                // The modem element has to be present for the file to be accepted, but no value
                // below is read from it.
                XmlNode modem = profile.SelectSingleNode("modem");
                if (modem == null)
                {
                    return false;
                }

                XmlNode node = null;

                // The old name for SIP_Registration. As with every flag here, only "1" is true.
                node = sip.SelectSingleNode("registration_need");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.SIP_Registration = (node.Value == "1");
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.SIP_Registration = (node.FirstChild.Value == "1");
                    }
                }

                node = sip.SelectSingleNode("registration_interval");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        Int32.TryParse(node.Value, out this.SIP_RegistrationInterval);
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        Int32.TryParse(node.FirstChild.Value, out this.SIP_RegistrationInterval);
                    }
                }

                node = sip.SelectSingleNode("keep_alive_interval");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        Int32.TryParse(node.Value, out this.SIP_KeepAliveInterval);
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        Int32.TryParse(node.FirstChild.Value, out this.SIP_KeepAliveInterval);
                    }
                    // The flag is derived, not stored: "30" turns keep-alive on, while "0" or
                    // unparsable text turns it off because the interval becomes 0.
                    this.SIP_KeepAlive = (this.SIP_KeepAliveInterval > 0);
                }

                //Is_router, if not we are the gate!
                node = sip.SelectSingleNode("is_router");
                if (node != null)
                {
                    bool bres = false;
                    if (node.Value != null)
                    {
                        bres = (node.Value == "1");
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        bres = (node.FirstChild.Value == "1");
                    }

                    if (bres)
                    {
                        this.GATE_WorkMode = EGateMode.ROUTER;
                    }
                    else//we are the gate
                    {
                        this.GATE_WorkMode = EGateMode.GATE;
                    }
                }

                //CallerId used if there is no callerid
                node = sip.SelectSingleNode("sim_as_callerid");
                // Text other than "1" selects GSMCID_CID, and a missing element leaves the current
                // value.
                if (node != null)
                {
                    bool bres = false;
                    if (node.Value != null)
                    {
                        bres = (node.Value == "1");
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        bres = (node.FirstChild.Value == "1");
                    }

                    if (bres)
                    {
                        this.GSM_CidFrom = EGSM_CID_FROM.GSMCID_SIM;
                    }
                    else
                    {
                        this.GSM_CidFrom = EGSM_CID_FROM.GSMCID_CID;
                    }
                }

                //Get CallerId From FROM, by default was DisplayName
                node = sip.SelectSingleNode("callerid_at_from");
                if (node != null)
                {
                    bool bres = false;
                    if (node.Value != null)
                    {
                        bres = (node.Value == "1");
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        bres = (node.FirstChild.Value == "1");
                    }

                    // Present with text other than "1", the element switches to
                    // SIPCID_DISPLAYNAME. A missing element keeps the current value.
                    if (bres)
                    {
                        this.SIP_CidWhere = ESIP_CID_WHERE.SIPCID_FROM;
                    }
                    else
                    {
                        this.SIP_CidWhere = ESIP_CID_WHERE.SIPCID_DISPLAYNAME;
                    }
                }

                //Register Domain
                node = sip.SelectSingleNode("domain");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.SIP_Domain = node.Value;
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.SIP_Domain = node.FirstChild.Value;
                    }
                }

                //Register Domain Port
                node = sip.SelectSingleNode("domain_port");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        Int32.TryParse(node.Value, out this.SIP_DomainPort);
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        Int32.TryParse(node.FirstChild.Value, out this.SIP_DomainPort);
                    }
                }

                //Proxy
                node = sip.SelectSingleNode("proxy");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.SIP_Proxy = node.Value;
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.SIP_Proxy = node.FirstChild.Value;
                    }
                }

                //Proxy Port
                node = sip.SelectSingleNode("proxy_port");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        Int32.TryParse(node.Value, out this.SIP_ProxyPort);
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        Int32.TryParse(node.FirstChild.Value, out this.SIP_ProxyPort);
                    }
                }

                //Local Port
                node = sip.SelectSingleNode("local_port");
                if (node != null)
                {
                    // With this reset, an element that yields no text in either branch still ends
                    // at 0 rather than the previous port.
                    this.SIP_LocalPort = 0;//temporary fix for empty SIP port
                    if (node.Value != null)
                    {
                        Int32.TryParse(node.Value, out this.SIP_LocalPort);
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        Int32.TryParse(node.FirstChild.Value, out this.SIP_LocalPort);
                    }
                }

                //UserId
                node = sip.SelectSingleNode("user_id");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.SIP_Login = node.Value;
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.SIP_Login = node.FirstChild.Value;
                    }
                }

                //Password
                node = sip.SelectSingleNode("password");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.SIP_Password = node.Value;
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.SIP_Password = node.FirstChild.Value;
                    }
                }

                node = sip.SelectSingleNode("user_name");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.SIP_UserName = node.Value;
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.SIP_UserName = node.FirstChild.Value;
                    }
                }

                // In this layout the gate numbers sit inside sip, and modem_default_number below
                // becomes GATE_GsmDefaultNumber.
                node = sip.SelectSingleNode("sip_default_number");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.GATE_SipDefaultNumber = node.Value;
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.GATE_SipDefaultNumber = node.FirstChild.Value;
                    }
                }

                node = sip.SelectSingleNode("modem_default_number");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.GATE_GsmDefaultNumber = node.Value;
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.GATE_GsmDefaultNumber = node.FirstChild.Value;
                    }
                }

                // The old name for GATE_Sip2GsmCommutate; only "1" turns it on.
                node = sip.SelectSingleNode("commutate_immediately");
                if (node != null)
                {
                    if (node.Value != null)
                    {
                        this.GATE_Sip2GsmCommutate = (node.Value == "1");
                    }
                    else if (node.FirstChild.Value != null)
                    {
                        this.GATE_Sip2GsmCommutate = (node.FirstChild.Value == "1");
                    }
                }

                //DTMF Type
                node = sip.SelectSingleNode("dtmf_type");
                if (node != null)
                {
                    // Parsed into the old enum first, then translated. Only EDtmfType_SipInfo and
                    // EDtmfType_Inband change SIP_DtmfType. Any other member, and text that fails
                    // to parse, leaves the current value, which after LoadDefaults is
                    // SIP_DTMF_RFC2833.
                    EDtmfType dtmfType = EDtmfType.EDtmfType_RFC2833;
                    try
                    {
                        if (node.Value != null)
                        {
                            dtmfType = (EDtmfType)Enum.Parse(typeof(EDtmfType), node.Value);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            dtmfType = (EDtmfType)Enum.Parse(typeof(EDtmfType), node.FirstChild.Value);
                        }
                    }
                    catch { }
                    switch (dtmfType)
                    {
                        case EDtmfType.EDtmfType_SipInfo: this.SIP_DtmfType = SIP_DTMF_TYPE.SIP_DTMF_SIPINFO; break;//SIP INFO
                        case EDtmfType.EDtmfType_Inband: this.SIP_DtmfType = SIP_DTMF_TYPE.SIP_DTMF_INBOUND; break;//INBOUND RTP
                    }
                }

                //Codec1
                node = sip.SelectSingleNode("codec1");
                if (node != null)
                {
                    ESipCodec codec = ESipCodec.ESipCodec_None;
                    try
                    {
                        if (node.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
                        }
                    }
                    catch { }

                    // The old name, for example "ESipCodec_GSM610", is parsed into the old enum
                    // and mapped to SIP_CODEC_GSM (3). Text that fails to parse stays
                    // ESipCodec_None, matches no case and leaves SIP_CODEC_MAX. So does any old
                    // member not listed in the switch.
                    this.SIP_Codec1 = SIP_CODEC.SIP_CODEC_MAX;
                    switch (codec)
                    {
                        case ESipCodec.ESipCodec_G711A: this.SIP_Codec1 = SIP_CODEC.SIP_CODEC_G711A; break;//G711a
                        case ESipCodec.ESipCodec_G711U: this.SIP_Codec1 = SIP_CODEC.SIP_CODEC_G711U; break;//G711u
                        case ESipCodec.ESipCodec_G729: this.SIP_Codec1 = SIP_CODEC.SIP_CODEC_G729; break;//G729
                        case ESipCodec.ESipCodec_GSM610: this.SIP_Codec1 = SIP_CODEC.SIP_CODEC_GSM; break;//GSM
                    }
                }

                //Codec2
                node = sip.SelectSingleNode("codec2");
                if (node != null)
                {
                    ESipCodec codec = ESipCodec.ESipCodec_None;
                    try
                    {
                        if (node.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
                        }
                    }
                    catch { }

                    // Same translation as codec1, applied to the second slot.
                    this.SIP_Codec2 = SIP_CODEC.SIP_CODEC_MAX;
                    switch (codec)
                    {
                        case ESipCodec.ESipCodec_G711A: this.SIP_Codec2 = SIP_CODEC.SIP_CODEC_G711A; break;//G711a
                        case ESipCodec.ESipCodec_G711U: this.SIP_Codec2 = SIP_CODEC.SIP_CODEC_G711U; break;//G711u
                        case ESipCodec.ESipCodec_G729: this.SIP_Codec2 = SIP_CODEC.SIP_CODEC_G729; break;//G729
                        case ESipCodec.ESipCodec_GSM610: this.SIP_Codec2 = SIP_CODEC.SIP_CODEC_GSM; break;//GSM
                    }
                }

                //Codec3
                node = sip.SelectSingleNode("codec3");
                if (node != null)
                {
                    ESipCodec codec = ESipCodec.ESipCodec_None;
                    try
                    {
                        if (node.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
                        }
                    }
                    catch { }

                    // Same translation as codec1, applied to the third slot.
                    this.SIP_Codec3 = SIP_CODEC.SIP_CODEC_MAX;
                    switch (codec)
                    {
                        case ESipCodec.ESipCodec_G711A: this.SIP_Codec3 = SIP_CODEC.SIP_CODEC_G711A; break;//G711a
                        case ESipCodec.ESipCodec_G711U: this.SIP_Codec3 = SIP_CODEC.SIP_CODEC_G711U; break;//G711u
                        case ESipCodec.ESipCodec_G729: this.SIP_Codec3 = SIP_CODEC.SIP_CODEC_G729; break;//G729
                        case ESipCodec.ESipCodec_GSM610: this.SIP_Codec3 = SIP_CODEC.SIP_CODEC_GSM; break;//GSM
                    }
                }

                //Codec4
                node = sip.SelectSingleNode("codec4");
                if (node != null)
                {
                    ESipCodec codec = ESipCodec.ESipCodec_None;
                    try
                    {
                        if (node.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
                        }
                        else if (node.FirstChild.Value != null)
                        {
                            codec = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
                        }
                    }
                    catch { }

                    // Same translation as codec1, applied to the fourth slot.
                    this.SIP_Codec4 = SIP_CODEC.SIP_CODEC_MAX;
                    switch (codec)
                    {
                        case ESipCodec.ESipCodec_G711A: this.SIP_Codec4 = SIP_CODEC.SIP_CODEC_G711A; break;//G711a
                        case ESipCodec.ESipCodec_G711U: this.SIP_Codec4 = SIP_CODEC.SIP_CODEC_G711U; break;//G711u
                        case ESipCodec.ESipCodec_G729: this.SIP_Codec4 = SIP_CODEC.SIP_CODEC_G729; break;//G729
                        case ESipCodec.ESipCodec_GSM610: this.SIP_Codec4 = SIP_CODEC.SIP_CODEC_GSM; break;//GSM
                    }
                }
                // Returned once the profile, sip and modem checks pass and no exception occurs,
                // whether or not any setting element was found.
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Resets every field, Imei included, to its default. The constructor and Load both depend
        /// on it. The DTMF values are written into the existing arrays, which must already hold
        /// four elements.
        /// </summary>
        private void LoadDefaults()
        {
            this.Imei = string.Empty;

            //SIP
            this.SIP_Registration = true;
            this.SIP_RegistrationInterval = 3600;
            this.SIP_Domain = string.Empty;
            this.SIP_DomainPort = 5060;
            this.SIP_Proxy = string.Empty;
            this.SIP_ProxyPort = 5060;
            this.SIP_LocalPort = 5070;
            this.SIP_UserName = string.Empty;
            this.SIP_Login = string.Empty;
            this.SIP_Password = string.Empty;
            this.SIP_KeepAlive = false;
            this.SIP_KeepAliveInterval = 0;
            //codecs
            this.SIP_DtmfType = SIP_DTMF_TYPE.SIP_DTMF_RFC2833;
            this.SIP_Codec1 = SIP_CODEC.SIP_CODEC_G711A;
            this.SIP_Codec2 = SIP_CODEC.SIP_CODEC_G711U;
            this.SIP_Codec3 = SIP_CODEC.SIP_CODEC_G729;
            this.SIP_Codec4 = SIP_CODEC.SIP_CODEC_GSM;
            this.SIP_CidWhere = ESIP_CID_WHERE.SIPCID_FROM;
            this.SIP_RejectionCode = 480;

            //GSM
            this.GSM_RecordIncoming = false;
            this.GSM_RecordOutcoming = false;
            this.GSM_RecordSip = false;
            this.GSM_CidFrom = EGSM_CID_FROM.GSMCID_CID;
            this.GSM_JitterMax = 4;//max speech samples in buffer
            this.GSM_JitterHalf = 2;//"half" - fill status
            this.GSM_JitterFill = false;//fill buffer if it is empty
            this.GSM_RxGain = 1.0f;
            this.GSM_TxGain = 1.0f;
            this.GSM_Only2G = false;
            // dtmf rows
            this.GSM_dtmf_row[0] = 697.0f;//DTMF Точные частоты строки DTMF
            this.GSM_dtmf_row[1] = 770.0f;//DTMF Точные частоты строки DTMF
            this.GSM_dtmf_row[2] = 852.0f;//DTMF Точные частоты строки DTMF
            this.GSM_dtmf_row[3] = 941.0f;//DTMF Точные частоты строки DTMF
            // dtmf cols
            this.GSM_dtmf_col[0] = 1209.0f;//DTMF Точные частоты колонки DTMF
            this.GSM_dtmf_col[1] = 1336.0f;//DTMF Точные частоты колонки DTMF 
            this.GSM_dtmf_col[2] = 1477.0f;//DTMF Точные частоты колонки DTMF
            this.GSM_dtmf_col[3] = 1633.0f;//DTMF Точные частоты колонки DTMF
            this.GSM_atd_response_timeout = 1000;//ATD response timeout
            
            //GATE
            this.GATE_WorkMode = EGateMode.ROUTER;
            this.GATE_SipDefaultNumber = string.Empty;
            this.GATE_GsmDefaultNumber = string.Empty;
            this.GATE_GsmDialingTimeout = 10000;
            this.GATE_Sip2GsmCommutate = true;
            this.GATE_SendProgress = true;
            this.GATE_DialWaitTimeout = 30000;
            this.GATE_DialEndSymbol = '#';
            this.GATE_DialEndTimeout = 5000;
            this.GATE_CheckSipPrefix = true;
            this.GATE_sip2gsm_only_default_number = false;
        }
    }
}
