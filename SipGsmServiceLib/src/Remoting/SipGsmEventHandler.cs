/*
 * Handler signature: takes a parameter array, fills an output array and returns a bool.
 */
namespace SipGsmServiceLib.Remoting
{
    public delegate bool SipGsmEventHandler(object[] param, out object[] outparam);
}
