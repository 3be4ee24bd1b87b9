/*
 * Shows a block of HTML text in a GWHTMLLabel with a 33-pixel side margin and a 20-pixel top
 * margin. The label's width follows the control's width, and the control's height follows the
 * label's height, so the control grows to fit its text. Clicking a link starts its href as a
 * process. The two subclasses differ only in which Lang text they pass in.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace melveTo
{
	public class GWRoutingControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private GWHTMLLabel lbl;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbl = new melveTo.GWHTMLLabel();
			this.SuspendLayout();
			// 
			// lbl
			// 
			this.lbl.AutoHeight = true;
			this.lbl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(241)), ((System.Byte)(245)));
			this.lbl.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(204)));
			this.lbl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(77)), ((System.Byte)(85)), ((System.Byte)(88)));
			this.lbl.LinkColor = System.Drawing.Color.DarkBlue;
			this.lbl.Location = new System.Drawing.Point(33, 20);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(574, 287);
			this.lbl.TabIndex = 2;
			this.lbl.TabStop = false;
			this.lbl.Text = "text";
			// 
			// GWRoutingControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(241)), ((System.Byte)(245)));
			this.Controls.Add(this.lbl);
			this.Name = "GWRoutingControl";
			this.Size = new System.Drawing.Size(640, 800);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// With no argument, the control shows the routing text.
		/// </summary>
		public GWRoutingControl() : this(Lang.HTML_Routing)
		{
		}

		/// <summary>
		/// The same page with another text.
		/// </summary>
		public GWRoutingControl(string html)
		{
			InitializeComponent();
			lbl.Text = html;

			this.Resize += new EventHandler(GWRecordControl_Resize);
			lbl.Resize += new EventHandler(lbl_Resize);
			// With the designer size of 640, this gives 640 - 2*33 = 574, the same as the designer
			// width.
			lbl.Width = this.Width - 2*lbl.Left;
			lbl.LinkClick += new GWHTMLLabel.LinkClickHandler(lbl_LinkClick);
		}

		private void lbl_LinkClick(object sender, GWHTMLLabel.LinkEventArgs e)
		{
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			// The link's href is started as a process.
			p.StartInfo =  new System.Diagnostics.ProcessStartInfo(e.Href);
			p.Start();
			p.Dispose();
		}

		private void GWRecordControl_Resize(object sender, EventArgs e)
		{
			lbl.Width = this.Width - 2*lbl.Left;
		}

		private void lbl_Resize(object sender, EventArgs e)
		{
			// Sets the control's height to the label's height plus the top margin twice. For
			// example, 287 + 2*20 = 327.
			this.Height = lbl.Height + lbl.Top*2;
		}
	}

	/// <summary>
	/// The IVR page's text.
	/// </summary>
	public class GWIVRControl : GWRoutingControl
	{
		public GWIVRControl() : base(Lang.HTML_IVR)
		{
		}
	}

	/// <summary>
	/// The statistics page's text.
	/// </summary>
	public class GWStatControl : GWRoutingControl
	{
		public GWStatControl() : base(Lang.HTML_Stat)
		{
		}
	}
}
