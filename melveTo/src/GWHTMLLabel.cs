/*
 * Renders HTML-formatted text through a LinkText instance and caches the result in a bitmap. The
 * bitmap is redrawn only when it is missing or its size no longer matches the control. Each setter
 * that changes text, font, colors or link color passes the value to LinkText, drops the cache and
 * invalidates. Mouse moves ask LinkText whether the point is on a link, to switch the cursor and
 * tooltip, and clicks raise LinkClick with the link's Href and title. With AutoHeight on, painting
 * resizes the control to the text height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace melveTo
{
    public class GWHTMLLabel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.ToolTip hint;

        public event LinkClickHandler LinkClick;

        /// <summary>
        /// Holds the text, font, colors and layout rectangle; its Graphics is set only while
        /// drawing into the cache bitmap.
        /// </summary>
        private LinkText lt = new LinkText();

        public delegate void LinkClickHandler(object sender, LinkEventArgs e);
        private string hintTitle = "";

        /// <summary>
        /// Filled in OnClick with the click's client coordinates and the link's Href and title.
        /// </summary>
        public class LinkEventArgs
        {
            public int X;
            public int Y;
            public string Href = "";
            public string Title = "";
        }

        public GWHTMLLabel()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.TabStop = false;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
  
            lt.HTMLOnly = true;
            lt.Font = this.Font;

            // hint is created in InitializeComponent, so this line must follow that call; the
            // delay is in milliseconds.
            hint.InitialDelay= 50;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
                // Releases the cached bitmap together with the container.
                ResetCache();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.hint = new System.Windows.Forms.ToolTip(this.components);
            // 
            // lanvariaHTMLLabel
            // 
            this.Name = "lanvariaHTMLLabel";
            this.Size = new System.Drawing.Size(272, 96);
        }
        #endregion
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override string Text {
            get { 
                return base.Text;
            }
            // The cache must be dropped here, because OnTextChanged only invalidates, which would
            // repaint the old bitmap.
            set {
                base.Text=value;
                lt.Text = value;
                ResetCache();
                Invalidate();
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override Font Font {
            get { 
                return base.Font;
            }
            set {
                base.Font=value;
                lt.Font=base.Font;
                ResetCache();
                Invalidate();
            }
        }
        private bool m_AutoHeight=false;
        public bool AutoHeight {
            get {
                return m_AutoHeight;
            }
            set {
                if (m_AutoHeight==value) {
                    return;
                }
                m_AutoHeight=value;
                // Turning this on drops the cache and schedules a repaint, and the height is
                // applied during the next paint. Turning it off keeps the current height.
                if (m_AutoHeight) {
                    ResetCache();
                    Invalidate();
                }
            }
        }
        public override Color ForeColor {
            get { 
                return base.ForeColor;
            }
            set {
                base.ForeColor=value;
                lt.ColorDefaultText=value;
                ResetCache();
                Invalidate();
            }
        }
        [Category("Appearance")]
        public Color LinkColor {
            get { 
                return lt.ColorDefaultLink;
            }
            set {
                lt.ColorDefaultLink=value;
                ResetCache();
                Invalidate();
            }
        }
        /// <summary>
        /// Rounds the text height up, while OnPaint's AutoHeight path truncates it: a height of
        /// 37.4 gives 38 here and 37 there.
        /// </summary>
        public int RealHeight {
            get {
                return (int)Math.Ceiling(lt.TextHeight());
            }
        }
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Leaves a one-pixel border: at 272x96 the text area is (1,1,270,94).
            lt.Rectangle=new Rectangle(1,1, Width-2, Height-2);
        }
        private Bitmap LastBitmap;
        private void ResetCache() {
            if (LastBitmap!=null) {
                LastBitmap.Dispose();
                LastBitmap=null;
            }
        }
        protected override void OnBackColorChanged(EventArgs e) {
            ResetCache();
            base.OnBackColorChanged(e);
        }
        protected override void OnPaint(PaintEventArgs e) {
            // A resize forces a redraw without any ResetCache call, because the cached size no
            // longer matches the control.
            if (LastBitmap==null || LastBitmap.Size!=Size) {
                if (LastBitmap!=null) {
                    LastBitmap.Dispose();
                }
                LastBitmap=new Bitmap(Width, Height);
                Graphics g=Graphics.FromImage(LastBitmap);
                lt.Graphics=g;
                lt.BackColor=BackColor;

                // The bitmap has already been created at the old size, so a changed height leaves
                // a mismatch and the next paint renders again at the new size. Setting Height here
                // also raises Resize, which GWConfirmControl handles to resize itself.
                if (m_AutoHeight)
                    Height = (int)lt.TextHeight();

                try {
                    lt.Draw();
                } catch {
                }
                // Detaches the graphics before disposing it, so LinkText is not left holding a
                // disposed object.
                lt.Graphics=null;
                g.Dispose();
            }
            e.Graphics.DrawImage(LastBitmap, 0,0, LastBitmap.Width, LastBitmap.Height);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            string href="";
            string title="";
            if (lt.IsLink(e.X,e.Y, ref href, ref title)) {
                // The tooltip is reset only when a non-empty title differs from the last one.
                // Clearing hintTitle when the pointer leaves a link lets the same title show again
                // on the next entry.
                if (title != "" && hintTitle!=title) {
                    hintTitle=title;
                    hint.SetToolTip(this, title);
                    hint.Active=true;
                }
                Cursor=Cursors.Hand;
            } else {
                hintTitle = "";
                hint.Active=false;
                Cursor=Cursors.Default;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick (e);
            string href="";
            string title="";
            // Click events carry no coordinates, so the current cursor position is converted to
            // client coordinates.
            Point p=PointToClient(Cursor.Position);
            
            if (lt.IsLink(p.X,p.Y, ref href, ref title)) {
                hintTitle="";
                hint.Active=false;
                // LinkClick fires only for clicks on a link, and only when it has subscribers.
                if (LinkClick!=null) {
                    LinkEventArgs a=new LinkEventArgs();
                    a.X=p.X;
                    a.Y=p.Y;
                    a.Href=href;
                    a.Title=title;
                    LinkClick(this, a);
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged (e);
        }
    }
}
