/*
 * Shows a single HTML label filled with Lang.HTML_Trial, keeps it as wide as the control minus
 * equal side margins, and starts a process for any link clicked in it.
 */
using System;
using System.Windows.Forms;

namespace melveTo
{
    public partial class GWTrialConfirmControl : UserControl
    {
        public GWTrialConfirmControl()
        {
            InitializeComponent();
            lbl.Text = Lang.HTML_Trial;
            this.Resize += new EventHandler(GWRecordControl_Resize);
            lbl.Resize += new EventHandler(lbl_Resize);
            lbl.Width = this.Width - 2 * lbl.Left;
            lbl.LinkClick += new melveTo.GWHTMLLabel.LinkClickHandler(lbl_LinkClick);
        }

        private void lbl_LinkClick(object sender, GWHTMLLabel.LinkEventArgs e)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo = new System.Diagnostics.ProcessStartInfo(e.Href);
            p.Start();
        }
        private void GWRecordControl_Resize(object sender, EventArgs e)
        {
            lbl.Width = this.Width - 2 * lbl.Left;
        }
        private void lbl_Resize(object sender, EventArgs e)
        {
            // The control's height follows the label, adding the label's top offset again below it
            // as a bottom margin.
            this.Height = lbl.Height + lbl.Top * 2;
        }
    }
}
