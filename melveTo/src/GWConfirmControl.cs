/*
 * Shows the localized confirmation text in an auto-height HTML label and sizes itself around it.
 * Its own width sets the label's width, and the label's new height sets its own height, so the
 * label's left and top offsets serve as margins on both sides. Clicking a link starts a process
 * from the link's Href.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace melveTo
{
    public class GWConfirmControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private GWHTMLLabel lbl;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.lbl = new GWHTMLLabel();
            this.SuspendLayout();
            
            this.lbl.AutoHeight = true;
            this.lbl.BackColor = Color.FromArgb(240, 241, 245);
            this.lbl.Font = new Font("Tahoma", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(204)));
            this.lbl.ForeColor = Color.FromArgb(77, 85, 88);
            this.lbl.LinkColor = Color.DarkBlue;
            this.lbl.Location = new System.Drawing.Point(33, 20);
            this.lbl.Name = "lbl";
            this.lbl.Size = new Size(574, 16);
            this.lbl.TabIndex = 2;
            this.lbl.TabStop = false;
            this.lbl.Text = "text";
            
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 241, 245);
            this.Controls.Add(this.lbl);
            this.Name = "GWConfirmControl";
            this.Size = new Size(640, 800);
            this.ResumeLayout(false);

        }

        public GWConfirmControl()
            : base()
        {
            InitializeComponent();
            lbl.Text = Lang.HTML_Confirm;
            this.Resize += new EventHandler(GWRecordControl_Resize);
            lbl.Resize += new EventHandler(lbl_Resize);
            // With Left 33 and the 640 default width, this gives 574, the designer width.
            lbl.Width = this.Width - 2 * lbl.Left;
            lbl.LinkClick += new GWHTMLLabel.LinkClickHandler(lbl_LinkClick);
            lbl.Text = Lang.HTML_Confirm;
        }

        void lbl_LinkClick(object sender, GWHTMLLabel.LinkEventArgs e)
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(e.Href);
            p.Start();
            p.Dispose();
        }

        void GWRecordControl_Resize(object sender, EventArgs e)
        {
            lbl.Width = this.Width - 2 * lbl.Left;
        }
        void lbl_Resize(object sender, EventArgs e)
        {
            // With Top 20, the control's height is the label's height plus 40.
            this.Height = lbl.Height + lbl.Top * 2;
        }
    }
}
