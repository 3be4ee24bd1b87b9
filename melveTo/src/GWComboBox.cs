using System;
using System.Drawing;
using System.Windows.Forms;

namespace melveTo
{
	/// <summary>
	/// A drop-down list to pick from, inside a one-pixel border of BorderColor.
	/// </summary>
	public class GWComboBox : Control
	{
		ComboBox cmb = new ComboBox();
		Pen m_BorderPen = new Pen(Color.Black, 1);

		public event EventHandler SelectedIndexChanged;

		public GWComboBox()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			BackColor = Color.White;
			cmb.DropDownStyle = ComboBoxStyle.DropDownList;
			cmb.FlatStyle = FlatStyle.Flat;
			cmb.Font = new Font("Tahoma", 11, GraphicsUnit.Pixel);
			cmb.SelectedIndexChanged += cmb_SelectedIndexChanged;
			cmb.Parent = this;
		}

		void cmb_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedIndexChanged != null) SelectedIndexChanged(this, e);
		}

		public ComboBox.ObjectCollection Items
		{
			get { return cmb.Items; }
		}

		public int SelectedIndex
		{
			get { return cmb.SelectedIndex; }
			set { cmb.SelectedIndex = value; }
		}

		public Color BorderColor
		{
			get { return m_BorderPen.Color; }
			set { m_BorderPen.Color = value; Invalidate(); }
		}

		protected override void OnResize(EventArgs e)
		{
			cmb.Bounds = new Rectangle(1, 1, Width - 2, Height - 2);
			Invalidate();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			e.Graphics.DrawRectangle(m_BorderPen, 0, 0, Width - 1, Height - 1);
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) m_BorderPen.Dispose();
			base.Dispose(disposing);
		}
	}
}
