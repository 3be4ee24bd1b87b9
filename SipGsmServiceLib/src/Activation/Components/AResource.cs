/*
 * Enumerations and delegate types for the activation screens and the custom message box. StyleType
 * and IconStyleType are read by MsgBox.Draw to choose which buttons and which icon appear. EAMode
 * numbers its members L01 to L13 after None.
 */
namespace SipGsmServiceLib.Activation.Components
{
    public enum EAMode
    {
        None,
        L01_Product,
        L02_AttachMode,
        L03_OperationMode,
        L04_ActivationMode,
        L05_AutoFields,
        L06_AutoConnectionMode,
        L07_AutoWait,
        L08_AutoInetError,
        L09_AutoSrvError,
        L10_ManualFields,
        L11_ManualError,
        L12_Exception,
        L13_Success,
    }

    public enum EAActivationType
    {
        None,
        Auto,
        Manual,
    }

    public enum EARegType
    {
        None,
        Dongle,
        Computer,
    }

    public enum EAProxyMode
    {
        None = 0,
        /// <summary>
        /// The tens digit groups the proxy kind (1x HTTP, 2x SOCKS5), and a units digit of 2 marks
        /// the BaseAuth variant of each.
        /// </summary>
        UseHttp = 11,
        UseHttpBaseAuth = 12,
        UseSocks5 = 21,
        UseSocks5BaseAuth = 22,
    }

    public enum EBevelType
    {
        LineTop,
        LineBottom,
        LineRight,
        LineLeft
    }

    public delegate void ConnectAServerInvoker(AAsyncStateObject asObj);
    public delegate void LinkClickInvoker(string url);

    /// <summary>
    /// Draw derives the visible buttons and their count from this value. With mbsNone no buttons
    /// appear, and MsgBox refuses to close unless CanClose is true.
    /// </summary>
    public enum StyleType
    {
        mbsNone,
        mbsOk,
        mbsOkCancel,
        mbsYesNo,
        mbsYesNoCancel,
        mbsAccept,
        mbsInput,
        mbsOther,
        mbsOtherInput,
        mbsLocalServer,
        mbsLocalServerCancel,
    }
    /// <summary>
    /// With mbisNone, Draw hides the icon and widens the message across the form.
    /// </summary>
    public enum IconStyleType
    {
        mbisNone,
        mbisError,
        mbisQuestion,
        mbisInfo,
        mbisAlert,
        mbisCoffee,
    }
}
