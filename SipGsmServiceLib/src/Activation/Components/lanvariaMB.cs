/*
 * Static helpers that build a MsgBox with a chosen button style and icon, show it modally and
 * return its DialogResult. Each call first stores the new box in currentMB, so CloseDialog acts on
 * the most recently shown one. The two accept-style dialogs are also kept in a shared list while
 * open, which lets CloseReserveDlgAll close them from elsewhere. Input-style calls leave the typed
 * text in the static NewValue, read back through TextValue, so the value is shared by all callers
 * and the last call wins.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SipGsmServiceLib.Activation.Components;


namespace SipGsmServiceLib.Activation.Components
{
	public class lanvariaMB
	{
		/// <summary>
		/// Written by ShowCoffee, both Show overloads and the one- and two-argument ShowInput; the
		/// other methods leave the previous value in place.
		/// </summary>
		public static string NewValue = "";

		public static string TextValue
		{
			get { return NewValue; }
		}

		/// <summary>
		/// Until the first Show call this holds a box created at type initialisation that none of
		/// these methods has shown.
		/// </summary>
		private static MsgBox currentMB = new MsgBox();

		public static void CloseDialog()
		{
			currentMB.CanClose = true;
			currentMB.Close();
		}

		/// <summary>
		/// Callers still lock SyncRoot, because the synchronized wrapper guards only single calls,
		/// not the Count-then-index loop in CloseReserveDlgAll.
		/// </summary>
		private static ArrayList shownReserveDlg = ArrayList.Synchronized(new ArrayList());
		public static void CloseReserveDlgAll()
		{
			lock (shownReserveDlg.SyncRoot)
			{
				// Walks backwards so RemoveAt does not shift entries still to be visited; e.g.
				// with three entries it removes index 2, then 1, then 0.
				for (int i = shownReserveDlg.Count - 1; i >= 0; i--)
				{
					MsgBox mb = shownReserveDlg[i] as MsgBox;

					//JOpt4: Обнаружилась блокировка диалога при обращении свойства Handle
					IntPtr h = mb.Handle;

					// Удаляем его из списка отображаемых. 
					shownReserveDlg.RemoveAt(i);

					// CanClose is raised before Close here and in CloseDialog, the two places that
					// close a box from code.
					mb.CanClose = true;
					mb.Close();
				}
			}
		}

		public static DialogResult ShowAlert(string Text)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsOk;
			mb.IconStyle = IconStyleType.mbisAlert;
			mb.Message = Text;
			currentMB = mb;
			mb.ShowDialog();
			return mb.DialogResult;
		}

		public static DialogResult ShowError(string Text)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsOk;
			mb.IconStyle = IconStyleType.mbisError;
			mb.Message = Text;
			currentMB = mb;
			mb.ShowDialog();
			return mb.DialogResult;
		}

		public static DialogResult ShowInfo(string Text)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsOk;
			mb.IconStyle = IconStyleType.mbisInfo;
			mb.Message = Text;
			currentMB = mb;
			mb.ShowDialog();
			return mb.DialogResult;
		}

		public static DialogResult ShowQuestion(string Text, StyleType Type)
		{
			MsgBox mb = new MsgBox();
			mb.Style = Type;
			mb.IconStyle = IconStyleType.mbisQuestion;
			mb.Message = Text;
			currentMB = mb;
			mb.ShowDialog();
			return mb.DialogResult;
		}

		// Overload - default StyleType is YesNo
		public static DialogResult ShowQuestion(string Text)
		{
			return lanvariaMB.ShowQuestion(Text, StyleType.mbsYesNo);
		}

		public static DialogResult ShowCoffee(string Text)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsInput;
			mb.IconStyle = IconStyleType.mbisCoffee;
			mb.Message = Text;
			currentMB = mb;
			mb.ShowDialog();
			NewValue = mb.Value;
			return mb.DialogResult;
		}

		/// <summary>
		/// Unlike the other input overloads, this one hands the text back through ReturnValue and
		/// does not update NewValue.
		/// </summary>
		public static DialogResult ShowInput(string Text, string Default, ref string ReturnValue)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsInput;
			mb.IconStyle = IconStyleType.mbisQuestion;
			mb.Message = Text;
			mb.DefaultValue = Default;
			currentMB = mb;
			mb.ShowDialog();
			ReturnValue = mb.Value;
			return mb.DialogResult;
		}

		public static DialogResult ShowInput(string Text, string Default)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsInput;
			mb.IconStyle = IconStyleType.mbisQuestion;
			mb.Message = Text;
			mb.DefaultValue = Default;
			currentMB = mb;
			mb.ShowDialog();
			NewValue = mb.Value;
			return mb.DialogResult;
		}

		public static DialogResult ShowInput(string Text)
		{
			return lanvariaMB.ShowInput(Text, "");
		}

		public static DialogResult ShowAcceptCall(string Text)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsAccept;
			mb.IconStyle = IconStyleType.mbisAlert;
			mb.Message = Text;
			currentMB = mb;

			//JOpt4: Обнаружилась блокировка диалога при обращении свойства Handle
			IntPtr h = mb.Handle;
			// Reading Handle just above forces the window handle to be created on this thread
			// before the box becomes reachable through the shared list.
			lock (shownReserveDlg.SyncRoot)
			{
				// Добавляем в массив отображаемых диалогов
				shownReserveDlg.Add(mb);
			}

			// Отображаем в модальном режиме
			mb.ShowDialog();

			// ShowDialog returns once the box closes; if CloseReserveDlgAll already removed it,
			// ArrayList.Remove finds nothing and does nothing.
			lock (shownReserveDlg.SyncRoot)
			{
				// Удаляем из массива отображаемых диалогов
				shownReserveDlg.Remove(mb);
			}

			// Отдаем результат отображения
			return mb.DialogResult;
		}

		public static DialogResult ShowAcceptNone(string Text)
		{
			MsgBox mb = new MsgBox();
			mb.Style = StyleType.mbsNone;
			mb.IconStyle = IconStyleType.mbisAlert;
			mb.Message = Text;
			currentMB = mb;

			//JOpt4: Обнаружилась блокировка диалога при обращении свойства Handle
			IntPtr h = mb.Handle;
			// Registered the same way as in ShowAcceptCall, so CloseReserveDlgAll can close this
			// box too.
			lock (shownReserveDlg.SyncRoot)
			{
				// Добавляем в массив отображаемых диалогов
				shownReserveDlg.Add(mb);
			}

			// Отображаем в модальном режиме
			mb.ShowDialog();

			lock (shownReserveDlg.SyncRoot)
			{
				// Удаляем из массива отображаемых диалогов
				shownReserveDlg.Remove(mb);
			}

			// Отдаем результат отображения
			return mb.DialogResult;
		}

		public static DialogResult Show(string Text, StyleType Type, IconStyleType IconType, string Default)
		{
			MsgBox mb = new MsgBox();
			mb.Style = Type;
			mb.IconStyle = IconType;
			mb.Message = Text;
			mb.DefaultValue = Default;
			currentMB = mb;
			mb.ShowDialog();
			NewValue = mb.Value;
			return mb.DialogResult;
		}

		public static DialogResult Show(string Text, StyleType Type, IconStyleType IconType)
		{
			return lanvariaMB.Show(Text, Type, IconType, "");
		}
	}
}
