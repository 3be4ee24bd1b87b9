/*
 * String tokens for the remoting text exchange. There are markers for the start, split and end of
 * a message, a modem separator, ok/failed status words, a greeting identifier, and command names.
 * The CL_ and SV_ prefixes divide the commands into two groups. Both sides must use identical
 * text, because C# string equality is case-sensitive and exact.
 */
namespace SipGsmServiceLib.Remoting
{
    public static class Protocol
    {
        public const string MSG_BEGIN = "msg_begin";
        /// <summary>
        /// The split is the two characters CR and LF.
        /// </summary>
        public const string MSG_SPLIT = "\r\n";
        public const string MSG_END = "msg_end";

        public const string MODEM_SPLITTER = "modem_splitter";

        public const string OK = "ok";
        public const string FAILED = "failed";

        public const string GREETING = "sip_gsm_gateway";

        public const string CL_SET_CONFIG = "set_cfg";
        public const string CL_GET_CONFIG = "get_cfg";
        public const string CL_GET_MODEMS = "get_modems";
        public const string CL_SAVE_PROFILE = "save_profile";
        public const string CL_APPLY = "apply_current";
        public const string CL_NEEDSHOW = "need_show";
        public const string CL_TERMINATE = "terminate_process";

        /// <summary>
        /// These command values use mixed case, unlike the lower-case ones above, and must be
        /// matched exactly.
        /// </summary>
        public const string CL_LICENSE_GETINFOFROMDB = "License_GetInfoFromDB";
        public const string CL_SYSTEM_PRODUCT_GETINFO = "System_Product_GetInfo";
        public const string CL_LICENSE_GETINFOFULL = "License_GetInfoFull";
        public const string CL_SYSTEM_CHECKDONGLE = "System_CheckDongle";
        public const string CL_SYSTEM_GETACTIVATION = "System_GetActivation";
        public const string CL_SYSTEM_OPENLICFILE = "System_OpenLicFile";
        public const string CL_SYSTEM_SAVELICENSE = "System_SaveLicense";
        public const string CL_SYSTEM_TRYCONNECTASERVER = "System_TryConnectAServer";

        public const string SV_SHUTDOWN = "shutdown";
        public const string SV_LIC_EXPIRED = "lic_expire";
        public const string SV_GET_INFO = "get_info";
        public const string SV_GET_PROFILE = "get_profile";
    }
}
