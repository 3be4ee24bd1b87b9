/*
 * Implements a PictureBox whose left-button drag, when CanDragForm is true, releases the mouse
 * capture, finds the enclosing form and sends that form's handle a window message with fixed
 * arguments. The constructor gives it a pixel font sized from CGraphicA.DefaultFontSize.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SipGsmServiceLib.Activation.Components
{
	public class PictureBoxMovingForm : PictureBox
	{
		[DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
		private static extern uint SendMessage(IntPtr handle, uint uMsg, uint wParam, uint lParam);

		[DllImportAttribute("user32.dll")]
		public static extern bool ReleaseCapture();


		private bool m_CanDragForm = true;

		public PictureBoxMovingForm() : base()
		{
			float fSize = CGraphicA.DefaultFontSize;
			string fName = "Microsoft Sans Serif";
			// Converts points to pixels at 96 per inch; a size of 9 gives 12 pixels.
			this.Font = new Font(fName, fSize * 96 / 72, GraphicsUnit.Pixel);
		}

		public bool CanDragForm
		{
			get { return m_CanDragForm; }
			set { m_CanDragForm = value; }
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Cursor = Cursors.Default;
			if ((e.Button & MouseButtons.Left) != 0)
			{
				if (!m_CanDragForm) return;
				// Mouse capture is released before the message is sent to the form.
				Capture = false;
				Control c = this;
				// Walks up the parent chain to the first Form; a ContainerControl ancestor jumps
				// straight to its ParentForm.
				do
				{
					if (c is ContainerControl)
					{
						c = (c as ContainerControl).ParentForm;
						break;
					}
					c = c.Parent;
				}
				while (!(c is Form) && (c.Parent != null));
				SendMessage(c.Handle, 161, 2, 0);
			}
			base.OnMouseMove(e);
		}
	}
}
