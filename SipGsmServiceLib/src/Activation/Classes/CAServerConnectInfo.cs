/*
 * Serializable record of one activation server exchange: server error code and text, two
 * connection outcomes that start as Aborted with their texts, received Content, License text, and
 * IsUnpacked and TotalSuccess flags.
 */
using System;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Tcp;

namespace SipGsmServiceLib.Activation.Classes
{
	[Serializable]
	public class CAServerConnectInfo
	{
		public EActivationServerError srvError;
		public EHttpConnectionResult resGoogle = EHttpConnectionResult.Aborted;
		public string resGoogleStr = "";
		public EHttpConnectionResult resLanvaria = EHttpConnectionResult.Aborted;
		public string resLanvariaStr = "";
		
		public byte[] Content;
		public bool IsUnpacked;
		public bool TotalSuccess;
		public string srvErrorStr="";
		public string License = "";
	}
}
