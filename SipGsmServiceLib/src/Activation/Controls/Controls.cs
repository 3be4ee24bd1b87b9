/*
 * Delegate signatures for text notifications with an int type, control recolouring, an
 * int-returning check, and a byte-array check returning a string.
 */
using System.Drawing;
using System.Windows.Forms;
using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Activation.Controls
{
    public delegate void NotifyInvoker(string text, int type);
    public delegate void ChangeColorInvoker(Control ctrl, Color color);
    public delegate int CheckDongleInvoker();
    public delegate string CheckFileInvoker(byte[] bytes);
}
