/*
 * Serializable registration record holding a number and password plus the registrant's name,
 * phone, city and email, all empty by default.
 */
using System;

namespace SipGsmServiceLib.Activation.Components
{
    [Serializable]
    public class ARegInfo
    {
        public string RegNum = "";
        public string RegPassword = "";

        public string Name = "";
        public string Phone = "";
        public string City = "";
        public string Email = "";
    }
}
