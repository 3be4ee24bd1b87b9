namespace melveTo
{
    partial class GWTrialConfirmControl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.lbl = new melveTo.GWHTMLLabel();
            this.SuspendLayout();
            // 
            // lbl
            // 
            this.lbl.AutoHeight = true;
            this.lbl.BackColor = System.Drawing.Color.FromArgb(240, 241, 245);
            this.lbl.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.lbl.ForeColor = System.Drawing.Color.FromArgb(77, 85, 88);
            this.lbl.LinkColor = System.Drawing.Color.DarkBlue;
            this.lbl.Location = new System.Drawing.Point(33, 20);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(574, 135);
            this.lbl.TabIndex = 2;
            this.lbl.TabStop = false;
            this.lbl.Text = "text";
            // 
            // GWTrialConfirmControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(240, 241, 245);
            this.Controls.Add(this.lbl);
            this.Name = "GWTrialConfirmControl";
            this.Size = new System.Drawing.Size(640, 800);
            this.ResumeLayout(false);
        }

        private GWHTMLLabel lbl;
    }
}
