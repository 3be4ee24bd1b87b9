/*
 * Callback delegate types: device arrival or removal, and state changes for GSM, SIP and gate
 * events keyed by an IntPtr hwid, each with an IntPtr parameter, plus a parameterless invoker.
 */
using System;

namespace SipGsmServiceLib
{
    public delegate void OnDeviceChangeDelegate(bool arrive, IntPtr strParam);
    public delegate void OnGsmStateChangedDelegate(IntPtr hwid, EGsmEvent gsmEvent, IntPtr strParam);
    public delegate void OnSipStateChangedDelegate(IntPtr hwid, ESipEvent sipEvent, IntPtr strParam);
    public delegate void OnGateStateChangedDelegate(IntPtr hwid, EGateEvent gateEvent, IntPtr strParam);
    public delegate void MethodInvokerSimple();
}
