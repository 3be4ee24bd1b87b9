namespace SipGsmServiceLib.Activation.Components
{
	/// <summary>
	/// The wizard's name for the manager's HTML label; one class serves both.
	/// </summary>
	public class OLabelHtml : melveTo.GWHTMLLabel
	{
	}

	/// <summary>
	/// The wizard's name for the manager's scroll bar; one class serves both.
	/// </summary>
	public class OScroll : melveTo.GWScroll
	{
	}
}
