/*
 * Event arguments carrying a writable CanProceed flag that starts true, which handlers can read or
 * set.
 */
using System;

namespace SipGsmServiceLib.Activation.Components
{
    [Serializable]
    public class EventArgsCanProceed : EventArgs
    {
        private bool m_CanProceed = true;
        public bool CanProceed 
        { 
            get { return m_CanProceed; } 
            set { m_CanProceed = value; } 
        }
    }
}
