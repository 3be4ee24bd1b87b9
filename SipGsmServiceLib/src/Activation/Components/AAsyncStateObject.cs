/*
 * Serializable holder that pairs an operation id with its result, both starting empty.
 */
using System;

namespace SipGsmServiceLib.Activation.Components
{
    [Serializable]
    public class AAsyncStateObject
    {
        public Guid IdOperation = Guid.Empty;
        public object Result = "";
    }
}
