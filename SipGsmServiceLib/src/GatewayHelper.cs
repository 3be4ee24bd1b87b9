using System.Runtime.InteropServices;

namespace SipGsmServiceLib
{
    /// <summary>
    /// The native engine's gate calls. Hardware ids and IMEIs go as UTF-16 strings; the callbacks
    /// are kept alive by their owner for as long as the library may call them.
    /// </summary>
    public static class GatewayHelper
    {
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_InitLib")]
        public static extern bool InitLib();
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_FreeLib")]
        public static extern void FreeLib();

        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_SetCallback_OnDeviceChange")]
        public static extern void SetCallback_OnDeviceChange(OnDeviceChangeDelegate callback);
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_SetCallback_OnGsmStateChanged")]
        public static extern void SetCallback_OnGsmStateChanged(OnGsmStateChangedDelegate callback);
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_SetCallback_OnSipStateChanged")]
        public static extern void SetCallback_OnSipStateChanged(OnSipStateChangedDelegate callback);
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_SetCallback_OnGateStateChanged")]
        public static extern void SetCallback_OnGateStateChanged(OnGateStateChangedDelegate callback);

        /// <summary>
        /// Reports arrived and removed modems through the device-change callback.
        /// </summary>
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_CheckDevices")]
        public static extern void CheckDevices();

        /// <summary>
        /// An empty imei starts a modem gate, a non-empty one a full gate with SIP.
        /// </summary>
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_StartGate")]
        public static extern bool StartGate(string hwid, string imei);
        [DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode, EntryPoint = "SIPGSM_CloseGate")]
        public static extern bool CloseGate(string hwid);
    }
}
