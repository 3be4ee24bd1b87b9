/*
 * Panel that paints a translucent background and draws its Text on one line as a shadowed link,
 * raising OnLinkClick on a left click. OnPaint measures the text at a fixed offset and stores that
 * rectangle in Link. The mouse handlers hit-test Link, so clicks and cursor changes follow the
 * last paint. A click counts only when the left button goes down and comes back up inside Link.
 * The brushes and string format live as long as the control, are replaced or recolored when colors
 * change, and are released in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SipGsmServiceLib.Activation.Components
{
    public class OPanel : Panel
    {
        public event EventHandler OnLinkClick;
        /// <summary>
        /// Black brush at Statics.ShadowAlpha, used to draw the text one pixel down and right,
        /// behind the foreground text.
        /// </summary>
        private SolidBrush gBrushShadow = new SolidBrush(Color.FromArgb(Statics.ShadowAlpha, 0, 0, 0));
        private SolidBrush gBrushBack;
        private SolidBrush gBrushFore;
        private StringFormat gSFTrimming = new StringFormat();

        private Rectangle Link;
        private bool linkdown;

        public OPanel()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
			    ControlStyles.DoubleBuffer, true);
                
            // Color.FromArgb swaps in Statics.Alpha as the alpha, so the fill stays translucent
            // whatever BackColor is.
            gBrushBack = new SolidBrush(Color.FromArgb(Statics.Alpha, this.BackColor));
            gBrushFore = new SolidBrush(this.ForeColor);
            // The font is underlined by default, and OnMouseMove shows the hand cursor only while
            // the font is underlined.
            base.Font = new Font("Tahoma", 17.0F, FontStyle.Underline, GraphicsUnit.Pixel);
            // Text stays on one line and ends in an ellipsis when it is wider than its rectangle.
            gSFTrimming.FormatFlags = StringFormatFlags.NoWrap;
            gSFTrimming.Trimming = StringTrimming.EllipsisCharacter;
        }

        protected override void Dispose(bool disposing)
        {
            // Each field is set to null after disposal, so a second Dispose call skips it.
            if (gBrushShadow != null) gBrushShadow.Dispose();
            gBrushShadow = null;

            if (gSFTrimming != null) gSFTrimming.Dispose();
            gSFTrimming = null;

            if (gBrushBack != null) gBrushBack.Dispose();
            gBrushBack = null;

            if (gBrushFore != null) gBrushFore.Dispose();
            gBrushFore = null;

            base.Dispose(disposing);
        }

        [Category("Appearance")]
        public bool FillBackColor
        {
            get
            {
                return m_FillBackColor;
            }
            set
            {
                if (m_FillBackColor != value)
                {
                    m_FillBackColor = value;
                    this.Invalidate();
                }
            }
        }
        private bool m_FillBackColor = true;

        protected override void OnPaint(PaintEventArgs e)
        {            
            if (m_FillBackColor)
            {
                e.Graphics.FillRectangle(gBrushBack, this.ClientRectangle);
            }

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            const int x = 12;
            const int y = 8;

            // Link is rebuilt on every paint from the measured text at (12, 8). For example, text
            // measuring 100.3 by 20.1 gives a 101 by 21 rectangle, because both sizes are rounded
            // up.
            SizeF size = e.Graphics.MeasureString(this.Text, this.Font, this.Width - x);
            this.Link = new Rectangle(x, y, 
                (int)Math.Ceiling(size.Width),
                (int)Math.Ceiling(size.Height));

            // The shadow is drawn first so the foreground text covers it, leaving only the
            // one-pixel offset visible.
            Rectangle shadow = new Rectangle(x + 1, y + 1, Link.Width, Link.Height);
            e.Graphics.DrawString(this.Text, this.Font, gBrushShadow, shadow, gSFTrimming);
            e.Graphics.DrawString(this.Text, this.Font, gBrushFore, Link, gSFTrimming);

            base.OnPaint(e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            // A new translucent brush replaces the old one, which is disposed if it exists.
            if (gBrushBack != null) gBrushBack.Dispose();
            gBrushBack = new SolidBrush(Color.FromArgb(Statics.Alpha, this.BackColor));
            this.Invalidate();

            base.OnBackColorChanged(e);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            // The fore brush is recolored in place; nothing happens until the brush exists.
            if (gBrushFore != null)
            {
                gBrushFore.Color = this.ForeColor;
                this.Invalidate();
            }

            base.OnForeColorChanged(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            this.Invalidate();
            base.OnLocationChanged(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only a left press inside the last painted Link arms linkdown.
            if (e.Button == MouseButtons.Left)
            {
                if (this.Link.Contains(e.X, e.Y))
                {
                    this.linkdown = true;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {            
            // Any left release clears linkdown, but OnLinkClick fires only if the release is still
            // inside Link and a handler is attached, so dragging off the text cancels the click.
            if (e.Button == MouseButtons.Left && this.linkdown)
            {
                this.linkdown = false;

                if (this.Link.Contains(e.X, e.Y) && OnLinkClick != null)
                {
                    OnLinkClick(this, e);
                }
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The hand cursor appears only over the text and only while the font is underlined;
            // everywhere else the default cursor is restored.
            if (this.Link.Contains(e.X, e.Y) && (this.Font.Style & FontStyle.Underline) != 0)
            {
                this.Cursor = Cursors.Hand;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Text is shown and serialized by the designer, and every set repaints the panel because
        /// the drawing and Link depend on it.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                this.Invalidate();
            }
        }
    }
}
