/*
 * Enumerations for DTMF mode, SIP codec, and the GSM, SIP and gate event kinds. The explicit
 * numeric values are what the callback delegates in SipGsmHandles carry alongside an IntPtr
 * hardware id, so changing a number changes what an incoming event means.
 */
namespace SipGsmServiceLib
{
    public enum EDtmfType
    {
        EDtmfType_RFC2833 = 0x0,
        EDtmfType_SipInfo = 0x1,
        EDtmfType_Inband = 0x2
    }

    public enum ESipCodec
    {
        ESipCodec_None = 0,
        ESipCodec_G711A = 1,  //PCMA/8000
        ESipCodec_G711U = 2,  //PCMU/8000
        ESipCodec_G729 = 3,   //G729/8000
        ESipCodec_GSM610 = 4  //GSM/8000
    }

    public enum EGsmEvent : int
    {
        /// <summary>
        /// GSM events run contiguously from 0 to 7.
        /// </summary>
        GSM_IMEI = 0,
        GSM_SIM_READY = 1,
        GSM_SIM_NUMBER = 2,
        GSM_OPERATOR = 3,
        GSM_CSQ = 4,
        GSM_MODEL = 5,
        GSM_DOWN_CMD = 6,
        GSM_DOWN_AUD = 7,
    }

    public enum ESipEvent : int
    {
        SIPEVENT_REGISTERED = 0,
        SIPEVENT_UNREGISTERED = 1,
        SIPEVENT_ERROR = 2
    }
}

namespace SipGsmServiceLib
{
    /// <summary>
    /// Explicit numbers match those passed through OnGateStateChangedDelegate.
    /// </summary>
    public enum EGateEvent : int
    {
        GATE_STARTED = 0,
        GATE_STOPPED = 1,
        GATE_ERROR = 2
    }
}
