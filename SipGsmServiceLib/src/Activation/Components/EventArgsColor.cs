/*
 * Event arguments carrying a background color that is passed to the constructor and can be changed
 * later; the constructor argument replaces the field's White initializer.
 */
using System;
using System.Drawing;

namespace SipGsmServiceLib.Activation.Components
{
    [Serializable]
    public class EventArgsColor : EventArgs
    {
        public EventArgsColor(Color backcolor)
        {
            m_BackColor = backcolor;
        }

        private Color m_BackColor = Color.White;
        public Color BackColor 
        { 
            get { return m_BackColor; } 
            set { m_BackColor = value; } 
        }
    }
}
