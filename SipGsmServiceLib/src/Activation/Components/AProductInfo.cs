/*
 * Serializable product description with a numeric code and type that start at zero, and name,
 * hint, description and concept-name texts that start empty.
 */
using System;

namespace SipGsmServiceLib.Activation.Components
{
    [Serializable]
    public class AProductInfo
    {
        public int Code = 0;
        public int Type = 0;

        public string Name = "";
        public string Hint = "";
        public string Descr = "";
        public string ConceptName = "";

        public AProductInfo()
        {
        }
    }
}
