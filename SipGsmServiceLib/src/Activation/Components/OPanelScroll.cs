using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Collections; //for controls hashtable

namespace SipGsmServiceLib.Activation.Components
{
	/// <summary>
	/// Панель с параметром прокрутки.
	/// </summary>
	public class OPanelScroll : OPanel
	{
		/// <summary>
		/// Scroll offset is stored as a non-positive PageTop; children sit at their unscrolled top
		/// plus PageTop.
		/// </summary>
		OScroll scroll = new OScroll();
		EventHandler h_VisibleChanged;
		EventHandler h_LocationChanged;
		EventHandler h_SizeChanged;
		/// <summary>
		/// Maps each child control to its bounds in unscrolled page coordinates, so scrolling can
		/// recompute positions without drift.
		/// </summary>
		Hashtable BoundsHash = new Hashtable();
		/// <summary>
		/// Bottom of the lowest visible child in page coordinates; the scroll bar shows only when
		/// this exceeds the panel height.
		/// </summary>
		int pageHeight;
		/// <summary>
		/// Set while MoveControls repositions children so their own Location and Size events do not
		/// overwrite the stored page bounds.
		/// </summary>
		bool eventLock;

		#region ctors

		/// <summary>
		/// Создает экземпляр класса <see cref="OPanelScroll"/>.
		/// </summary>
		public OPanelScroll()
		{
			// Selectable lets the panel take focus, which it needs to receive mouse wheel
			// messages.
			this.SetStyle(ControlStyles.UserMouse | ControlStyles.Selectable, true);
			h_VisibleChanged = new EventHandler(Control_VisibleChanged);
			h_LocationChanged = new EventHandler(Control_LocationChanged);
			h_SizeChanged = new EventHandler(Control_SizeChanged);
			scroll.OnScroll += new OScroll.ScrollHandler(scroll_OnScroll);

			scroll.Parent = this;

			UpdateScroll();

		}

		#endregion ctors

		/// <summary>
		/// Обрабатывает событие, возникающее при изменении размера элемента управления.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			// The scroll bar is a child docked by hand to the right edge at full height.
			this.scroll.Bounds = new Rectangle(this.Width - scroll.Width, 0, scroll.Width, this.Height);
			UpdateScroll();

			base.OnResize(e);
		}

		/// <summary>
		/// Обрабатывает событие, возникающее при удалении элемента управления из коллекции.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			// The scroll bar itself is never tracked or scrolled.
			if (e.Control != scroll)
			{
				e.Control.VisibleChanged -= h_VisibleChanged;
				e.Control.LocationChanged -= h_LocationChanged;
				e.Control.SizeChanged -= h_SizeChanged;

				this.BoundsHash.Remove(e.Control);
				// Recomputes the page height from the children that are left.
				Control_VisibleChanged(this, EventArgs.Empty);
			}

			base.OnControlRemoved(e);
		}

		/// <summary>
		/// Обрабатывает событие, возникающее при добавлении элемента управления в коллекцию.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			if (e.Control != scroll)
			{
				if (e.Control.Visible)
				{
					// Page height only grows here; a child added above the current bottom leaves
					// it unchanged.
					int newHeight = Math.Max(pageHeight, e.Control.Bottom - scroll.PageTop);
					if (pageHeight != newHeight)
					{
						pageHeight = newHeight;
						UpdateScroll();
					}
				}

				// Subtracting PageTop converts the on-screen top to page coordinates, e.g. screen
				// top 40 with PageTop -30 stores 70.
				BoundsHash[e.Control] = new Rectangle(e.Control.Left, e.Control.Top - scroll.PageTop, e.Control.Width, e.Control.Height);

				e.Control.VisibleChanged += h_VisibleChanged;
				e.Control.LocationChanged += h_LocationChanged;
				e.Control.SizeChanged += h_SizeChanged;
			}

			base.OnControlAdded(e);
		}

		/// <summary>
		/// Обрабатывает событие, возникающее при обработке операции прокрутки мыши.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{

			if (scroll.Visible)
			{
				int newTop = scroll.PageTop;
				if (e.Delta > 0)
				{
					newTop += 10;
				}
				else
				{
					newTop -= 10;
				}

				// Lowest allowed PageTop, e.g. height 200 and page 500 gives -300; PageTop is then
				// kept in [-300, 0].
				int minTop = (this.Height - pageHeight);
				int calcTop = Math.Min(0, Math.Max(minTop, newTop));


				if (scroll.PageTop != calcTop)
				{
					scroll.PageTop = calcTop;
					scroll_OnScroll();
				}

			}
			// Each wheel notch moves 10 pixels regardless of Delta magnitude.
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Сбрасывает позицию полосы прокрутки.
		/// </summary>
		public void ResetScroll()
		{
			scroll.PageTop = 0;
			MoveControls();
		}

		/// <summary>
		/// Обновляет размер и позицию полосы прокрутки.
		/// </summary>
		private void UpdateScroll()
		{
			if (pageHeight <= this.Height)
			{
				// без прокрутки

				scroll.Visible = false;

				int fitTop = 0;
				if (scroll.PageTop != fitTop)
				{
					scroll.PageTop = fitTop;
					MoveControls();
				}

			}
			else
			{
				// со скроллом

				// ограничиваем по конечной точке
				// этот вариант хорошо работает, когда в textbox'е отображается конец а потом уменьшаем его размеры
				int minTop = (this.Height - pageHeight);
				// Pulls the view back when the page shrinks so no empty space shows below the last
				// control.
				int newTop = Math.Max(scroll.PageTop, minTop);
				if (scroll.PageTop != newTop)
				{
					scroll.PageTop = newTop;
					MoveControls();
				}

				scroll.PageHeight = pageHeight;
				scroll.ScreenHeight = this.Height;

				scroll.Visible = true;

			}
		}

		/// <summary>
		/// Перемещает контролы соответственно положению полосы прокрутки.
		/// </summary>
		private void MoveControls()
		{
			eventLock = true;
			this.SuspendLayout();
			for (int i = 0; i < this.Controls.Count; i++)
			{
				Control control = this.Controls[i];
				if (control != scroll)
				{
					// Every non-scroll child must be in BoundsHash; an untracked child would fail
					// this unboxing cast.
					Rectangle bound = (Rectangle)BoundsHash[control];
					control.Bounds = new Rectangle(
						bound.Left,
						bound.Top + scroll.PageTop,
						bound.Width,
						bound.Height);
				}
			}
			this.ResumeLayout();
			eventLock = false;
		}

		/// <summary>
		/// Обработчик события прокрута. Перемещает контролы.
		/// </summary>
		private void scroll_OnScroll()
		{
			MoveControls();
		}

		/// <summary>
		/// Обработчик события отображения контрола.
		/// </summary>
		private void Control_VisibleChanged(object sender, EventArgs e)
		{
			if (eventLock)
			{
				return;
			}

			// Starting at int.MinValue and clamping to 0 makes the page height 0 when no child is
			// visible.
			int newHeight = int.MinValue;
			for (int i = 0; i < this.Controls.Count; i++)
			{
				Control control = this.Controls[i];
				if (BoundsHash.Contains(control))
				{
					Rectangle bound = (Rectangle)BoundsHash[control];

					if (control.Visible)
					{
						newHeight = Math.Max(newHeight, bound.Bottom);
					}
				}
			}
			newHeight = Math.Max(0, newHeight);

			if (pageHeight != newHeight)
			{
				pageHeight = newHeight;
				UpdateScroll();
			}
		}

		/// <summary>
		/// Обработчик события смены местоположения контрола.
		/// </summary>
		private void Control_LocationChanged(object sender, EventArgs e)
		{
			if (eventLock)
			{
				return;
			}

			Control changed = sender as Control;
			// Stores the new bounds even for hidden children, but only visible ones change the
			// page height.
			BoundsHash[changed] = new Rectangle(changed.Left, changed.Top - scroll.PageTop, changed.Width, changed.Height);

			if (changed.Visible)
			{

				int newHeight = int.MinValue;

				for (int i = 0; i < this.Controls.Count; i++)
				{
					Control control = this.Controls[i];
					if (BoundsHash.Contains(control))
					{
						Rectangle bound = (Rectangle)BoundsHash[control];

						if (control.Visible)
						{
							newHeight = Math.Max(newHeight, bound.Bottom);
						}
					}
				}
				newHeight = Math.Max(0, newHeight);

				if (pageHeight != newHeight)
				{
					pageHeight = newHeight;
					UpdateScroll();
				}
			}
		}

		/// <summary>
		/// Обработчик события смены размеров контрола.
		/// </summary>
		private void Control_SizeChanged(object sender, EventArgs e)
		{
			if (eventLock)
			{
				return;
			}

			// Size changes are handled exactly like location changes.
			Control changed = sender as Control;
			BoundsHash[changed] = new Rectangle(changed.Left, changed.Top - scroll.PageTop, changed.Width, changed.Height);

			if (changed.Visible)
			{
				int newHeight = int.MinValue;

				for (int i = 0; i < this.Controls.Count; i++)
				{
					Control control = this.Controls[i];
					if (BoundsHash.Contains(control))
					{
						Rectangle bound = (Rectangle)BoundsHash[control];

						if (control.Visible)
						{
							newHeight = Math.Max(newHeight, bound.Bottom);
						}
					}
				}
				newHeight = Math.Max(0, newHeight);

				if (pageHeight != newHeight)
				{
					pageHeight = newHeight;
					UpdateScroll();
				}
			}
		}
	}
}
