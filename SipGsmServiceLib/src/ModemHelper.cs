/*
 * Enumerates GSM modems through a native library and describes each one as a SipGsmDevice, which
 * also holds SIP settings and saves them as an XML profile file named by the modem's IMEI.
 * GetModems has the native side build a modem list, queries every index for model, IMEI, ports,
 * SIM and PIN state, operator, number and signal, then destroys the list in a finally block.
 * SipGsmDevice splits its fields into Cfg_ settings and State_ runtime values, and its copy
 * helpers move either half or both. SaveProfile writes a profile element with sip and modem
 * children, every value in CDATA. ReadProfile parses the same tree back and keeps class defaults
 * for missing elements.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

// Enumeration modems
namespace SipGsmServiceLib
{
	public static class ModemHelper
	{
		/// <summary>
		/// Capacity of the shared StringBuilder, also passed as the length argument to each native
		/// string getter, so the native side is told the real buffer size.
		/// </summary>
		private const int BUFF_LEN = 4096;

		/// <summary>
		/// The index-based getters are only called between SIPGSM_EEnumerateModems and
		/// SIPGSM_EDestroyModemList. GetModems treats a false return from any getter as "no value"
		/// and leaves that field at its default.
		/// </summary>
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern int		SIPGSM_EEnumerateModems(bool all);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern void		SIPGSM_EDestroyModemList();

		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetModemModel(int index, ref int pEModel);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetIMEI(int index, StringBuilder sb, int len);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetCommandPort(int index, ref int pPort);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetAudioPort(int index, ref int pPort);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetSimState(int index, ref int pSimState);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetPinState(int index, ref int pPinState);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetOperator(int index, StringBuilder sb, int len);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetSimNumber(int index, StringBuilder sb, int len);
		[DllImport("SipGsmLib.dll", CharSet = CharSet.Unicode)]
		private static extern bool		SIPGSM_EGetSignal(int index, ref int pdwSignalStrengh);

		/// <summary>
		/// A device reaches the result only if the model, IMEI and SIM-state queries all return
		/// true; a failure in any later getter just leaves that field at its default. Exceptions
		/// from native calls propagate to the caller after the finally block releases the native
		/// list.
		/// </summary>
		public static SipGsmDevice[]	GetModems()
		{
			// One builder serves every string query. It is emptied before each call so a shorter
			// result cannot carry characters left over from the previous one.
			StringBuilder								sb = new StringBuilder(BUFF_LEN);
			List<SipGsmDevice>							devices = null;
			SipGsmDevice[]								retDevices = new SipGsmDevice[0];

			try
			{
				// The returned count drives the loop. A negative count makes the List constructor
				// throw, and the finally block still destroys the native list.
				int		modems = SIPGSM_EEnumerateModems(true);

				devices = new List<SipGsmDevice>(modems);

				for (int i = 0; i < modems; ++i)
				{
					var dev = new SipGsmDevice();
					// This local is reused as the ref output for every later int query. Each field
					// is assigned only when its call returns true, so a failed call never copies
					// the previous query's value into the wrong field.
					int model = 0;
					if (SIPGSM_EGetModemModel(i, ref model))
					{
						var mdl = (EModemModel)model;
						// Only the one known model sets a display name and State_Model. Any other
						// nonzero code keeps the defaults (None, empty name) but is still queried
						// and can still be added.
						switch (mdl)
						{
							case EModemModel.EModemModel_HuaweiE1550:
							{
								dev.State_Name = "Huawei E1550";
								dev.State_Model = EModemModel.EModemModel_HuaweiE1550;
								break;
							}
						}
						// This break leaves the for loop, not the switch, so a None model ends
						// enumeration and no later index is queried.
						if (mdl == EModemModel.EModemModel_None)
							break;

						sb.Remove(0, sb.Length);
						if (SIPGSM_EGetIMEI(i, sb, BUFF_LEN))
						{
							dev.State_IMEI = sb.ToString();

							if (SIPGSM_EGetCommandPort(i, ref model))
								dev.State_ComPort = model;

							if (SIPGSM_EGetAudioPort(i, ref model))
								dev.State_AudPort = model;

							// A device whose SIM-state query fails is dropped, together with the
							// IMEI and ports already gathered for it.
							if (SIPGSM_EGetSimState(i, ref model))
							{
								dev.State_SimState = (ESimState)model;
								if (SIPGSM_EGetPinState(i, ref model))
									dev.State_PinState = (EPinState)model;

								sb.Remove(0, sb.Length);
								if (SIPGSM_EGetOperator(i, sb, BUFF_LEN))
								{
									string oper = sb.ToString();
									// A few known operator code strings are replaced by display
									// names; any other string is stored exactly as the native call
									// returned it.
									switch (oper)
									{
										case "25001": oper = "MTS-RUS"; break;
										case "25002": oper = "MegaFon"; break;
										case "25099": oper = "Beeline"; break;
									}
									dev.State_Operator = oper;
								}
								sb.Remove(0, sb.Length);
								if (SIPGSM_EGetSimNumber(i, sb, BUFF_LEN))
									dev.State_SimNumber = sb.ToString();
								if (SIPGSM_EGetSignal(i, ref model))
									dev.State_Signal = model;

								devices.Add(dev);
							}
						}


					}
				}
				// Copied into an array sized to the devices actually added, which can be fewer
				// than the native count.
				retDevices = new SipGsmDevice[devices.Count];
				devices.CopyTo(retDevices);
			}
			finally
			{
				// Runs even when a native call throws, so the native modem list is always released
				// before GetModems exits.
				SIPGSM_EDestroyModemList();
			}

			return retDevices;
		}

		// Returning a modems name by a model
		public static string GetModemName(EModemModel model)
		{
			string			ret = "";
			switch (model)
			{
				case EModemModel.EModemModel_HuaweiE1550:
				{
					ret = "Huawei E1550";
					break;
				}
			}

			return ret;
		}
	}

	// SIP/GSM Module
	[Serializable]
	public class SipGsmDevice
	{
		/// <summary>
		/// Cfg_ fields are the settings moved by CopySettings, SaveProfile and ReadProfile. The
		/// initial values here are what ReadProfile leaves when an element is absent from the file.
		/// </summary>
		public bool									Cfg_SipRegistration = true;
		public bool									Cfg_IsRouter = true;
		public string								Cfg_SipDomain = "";
		/// <summary>
		/// Kept as a string. SaveProfile turns an empty value back into "5060" before writing it.
		/// </summary>
		public string								Cfg_SipDomainPort = "5060"; // def value
		/// <summary>
		/// When empty at save time, SaveProfile replaces it with Cfg_SipDomain, and the proxy port
		/// with the domain port.
		/// </summary>
		public string								Cfg_SipProxy = "";
		public string								Cfg_SipProxyPort = "";
		public int									Cfg_SipLocalPort = 5070;
		public string								Cfg_SipUserName = "";
		public string								Cfg_SipUserID = "";
		public string								Cfg_SipPassword = "";
		public string								Cfg_SipDefaultNumber = "";
		public string								Cfg_GsmDefaultNumber = "";
		/// <summary>
		/// Four codec slots in order. ReadProfile falls back to G711A for any slot it cannot parse,
		/// not to these per-slot defaults.
		/// </summary>
		public ESipCodec							Cfg_SipCodec1 = ESipCodec.ESipCodec_G711A;
		public ESipCodec							Cfg_SipCodec2 = ESipCodec.ESipCodec_G711U;
		public ESipCodec							Cfg_SipCodec3 = ESipCodec.ESipCodec_G729;
		public ESipCodec							Cfg_SipCodec4 = ESipCodec.ESipCodec_GSM610;
		public bool									Cfg_SimAsCallerId = false;
		public bool									Cfg_SipCommutateImmediately = true;
		public EDtmfType							Cfg_SipDtmfType = EDtmfType.EDtmfType_RFC2833;
		public int									Cfg_SipRegistrationInterval = 0;
		public int									Cfg_SipKeepAliveInterval = 0;

		// State
		public EModemModel							State_Model = EModemModel.EModemModel_None;
		/// <summary>
		/// State_ values are filled by GetModems or ReadProfile. Running, Down, Available, SipState
		/// and the error texts are only copied by this file's code, never saved or loaded.
		/// </summary>
		public string								State_Name = "";
		public int									State_ComPort = 0;
		public int									State_AudPort = 0;
		public int									State_Signal = 0;
		public ESimState							State_SimState = ESimState.ESim_InvalidOrPin;
		public EPinState							State_PinState = EPinState.EPin_Unready;
		public string								State_SimNumber = "";
		public bool									State_Running = false;
		public bool									State_Down = false;
		public bool									State_Available = false;
		/// <summary>
		/// The IMEI is the profile key: SaveProfile and ReadProfile use it as the file name under
		/// Other.Settings.BaseCfgDir.
		/// </summary>
		public string								State_IMEI = "";
		public ESipState							State_SipState = ESipState.ESip_Unregistered;
		public string								State_SipErrorText = "";
		public string								State_GsmErrorText = "";
		public string								State_Operator = "";

		/// <summary>
		/// Only this method checks for null. CopyState and CopySettings dereference both arguments
		/// directly, and since the two field sets are disjoint, the call order does not matter.
		/// </summary>
		public static void CopyFull(SipGsmDevice from, SipGsmDevice to)
		{
			if (from == null || to == null)
				return;
			CopyState(from, to);
			CopySettings(from, to);
		}

		// Copy only settings to
		public static void CopySettings(SipGsmDevice from, SipGsmDevice to)
		{
			// Copies all 21 Cfg_ fields. A new Cfg_ field must be added here, or copies silently
			// keep the old value.
			to.Cfg_GsmDefaultNumber = from.Cfg_GsmDefaultNumber;
			to.Cfg_IsRouter = from.Cfg_IsRouter;
			to.Cfg_SimAsCallerId = from.Cfg_SimAsCallerId;
			to.Cfg_SipCodec1 = from.Cfg_SipCodec1;
			to.Cfg_SipCodec2 = from.Cfg_SipCodec2;
			to.Cfg_SipCodec3 = from.Cfg_SipCodec3;
			to.Cfg_SipCodec4 = from.Cfg_SipCodec4;
			to.Cfg_SipCommutateImmediately = from.Cfg_SipCommutateImmediately;
			to.Cfg_SipDefaultNumber = from.Cfg_SipDefaultNumber;
			to.Cfg_SipDomain = from.Cfg_SipDomain;
			to.Cfg_SipDomainPort = from.Cfg_SipDomainPort;
			to.Cfg_SipDtmfType = from.Cfg_SipDtmfType;
			to.Cfg_SipKeepAliveInterval = from.Cfg_SipKeepAliveInterval;
			to.Cfg_SipLocalPort = from.Cfg_SipLocalPort;
			to.Cfg_SipPassword = from.Cfg_SipPassword;
			to.Cfg_SipProxy = from.Cfg_SipProxy;
			to.Cfg_SipProxyPort = from.Cfg_SipProxyPort;
			to.Cfg_SipRegistration = from.Cfg_SipRegistration;
			to.Cfg_SipRegistrationInterval = from.Cfg_SipRegistrationInterval;
			to.Cfg_SipUserID = from.Cfg_SipUserID;
			to.Cfg_SipUserName = from.Cfg_SipUserName;
		}

		// Copy only state to
		public static void CopyState(SipGsmDevice from, SipGsmDevice to)
		{
			// Copies all 16 State_ fields. A new State_ field must be added here for CopyFull and
			// CopyState to carry it.
			to.State_AudPort = from.State_AudPort;
			to.State_Available = from.State_Available;
			to.State_ComPort = from.State_ComPort;
			to.State_Down = from.State_Down;
			to.State_GsmErrorText = from.State_GsmErrorText;
			to.State_IMEI = from.State_IMEI;
			to.State_Model = from.State_Model;
			to.State_Name = from.State_Name;
			to.State_Operator = from.State_Operator;
			to.State_PinState = from.State_PinState;
			to.State_Running = from.State_Running;
			to.State_Signal = from.State_Signal;
			to.State_SimNumber = from.State_SimNumber;
			to.State_SimState = from.State_SimState;
			to.State_SipErrorText = from.State_SipErrorText;
			to.State_SipState = from.State_SipState;
		}

		// Saving a profile
		public static bool		SaveProfile(SipGsmDevice profile)
		{
			// Returns false without touching disk when there is no IMEI. Otherwise it writes
			// BaseCfgDir/IMEI, and true comes back only after the whole document has been written.
			if(profile == null)
				return false;
			if (profile.State_IMEI == null || profile.State_IMEI.Length == 0) // no data
				return false;

			bool						ret = false;
			string						path = System.IO.Path.Combine(Other.Settings.BaseCfgDir, profile.State_IMEI);
			// Created before the try, so if opening the file throws there is no writer for the
			// finally block to close.
			System.Xml.XmlTextWriter	xmlWriter = new System.Xml.XmlTextWriter(path, Encoding.UTF8);

			try
			{
				//Set the Formatting Property to Indented, to enforce the XML Hierarchy being Clear. 
				//Setting the Formatting Property to None, will channel almost all the information to print in one line.
				xmlWriter.Formatting = System.Xml.Formatting.Indented;

				//Write the XML Prolog
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("profile");

				// SIP
				xmlWriter.WriteStartElement("sip");

				xmlWriter.WriteStartElement("registration_need");
				// Booleans are stored as "1" or "0". ReadProfile treats only the exact text "1" as
				// true.
				xmlWriter.WriteCData(profile.Cfg_SipRegistration ? "1" : "0");
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("registration_interval");
				xmlWriter.WriteCData(profile.Cfg_SipRegistrationInterval.ToString());
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("keep_alive_interval");
				xmlWriter.WriteCData(profile.Cfg_SipKeepAliveInterval.ToString());
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("is_router");
				xmlWriter.WriteCData(profile.Cfg_IsRouter ? "1" : "0");
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("sim_as_callerid");
				xmlWriter.WriteCData(profile.Cfg_SimAsCallerId ? "1" : "0");
				xmlWriter.WriteEndElement();

				// This changes the caller's profile object itself, not just the file output, so
				// after saving, an empty domain port reads "5060".
				if(profile.Cfg_SipDomainPort.Length == 0)
					profile.Cfg_SipDomainPort = "5060";

				xmlWriter.WriteStartElement("domain");
				xmlWriter.WriteCData(profile.Cfg_SipDomain);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("domain_port");
				xmlWriter.WriteCData(profile.Cfg_SipDomainPort);
				xmlWriter.WriteEndElement();

				// The proxy fallbacks run after the domain-port default, so both empty ports
				// become "5060". Example: domain "sip.local", ports empty, proxy empty gives proxy
				// "sip.local" and proxy_port "5060".
				if (profile.Cfg_SipProxy.Length == 0)
					profile.Cfg_SipProxy = profile.Cfg_SipDomain;

				if (profile.Cfg_SipProxyPort.Length == 0)
					profile.Cfg_SipProxyPort = profile.Cfg_SipDomainPort;

				xmlWriter.WriteStartElement("proxy");
				xmlWriter.WriteCData(profile.Cfg_SipProxy);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("proxy_port");
				xmlWriter.WriteCData(profile.Cfg_SipProxyPort);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("local_port");
				xmlWriter.WriteCData(profile.Cfg_SipLocalPort.ToString());
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("user_name");
				xmlWriter.WriteCData(profile.Cfg_SipUserName);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("user_id");
				xmlWriter.WriteCData(profile.Cfg_SipUserID);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("password");
				xmlWriter.WriteCData(profile.Cfg_SipPassword);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("sip_default_number");
				xmlWriter.WriteCData(profile.Cfg_SipDefaultNumber);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("modem_default_number");
				xmlWriter.WriteCData(profile.Cfg_GsmDefaultNumber);
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("commutate_immediately");
				xmlWriter.WriteCData(profile.Cfg_SipCommutateImmediately ? "1" : "0");
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("dtmf_type");
				// Enums are written by name through Enum.GetName, matching the Enum.Parse calls in
				// ReadProfile.
				xmlWriter.WriteCData(Enum.GetName(typeof(EDtmfType), profile.Cfg_SipDtmfType));
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("codec1");
				xmlWriter.WriteCData(Enum.GetName(typeof(ESipCodec), profile.Cfg_SipCodec1));
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("codec2");
				xmlWriter.WriteCData(Enum.GetName(typeof(ESipCodec), profile.Cfg_SipCodec2));
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("codec3");
				xmlWriter.WriteCData(Enum.GetName(typeof(ESipCodec), profile.Cfg_SipCodec3));
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("codec4");
				xmlWriter.WriteCData(Enum.GetName(typeof(ESipCodec), profile.Cfg_SipCodec4));
				xmlWriter.WriteEndElement();
				// Closes the sip element; the modem element that follows is its sibling under
				// profile.
				xmlWriter.WriteEndElement();

				// MODEM
				xmlWriter.WriteStartElement("modem");

				// Always written as "1"; ReadProfile does not read this element.
				xmlWriter.WriteStartElement("write_modem_audio");
				xmlWriter.WriteCData("1");
				xmlWriter.WriteEndElement();

				xmlWriter.WriteStartElement("model");
				xmlWriter.WriteCData(Enum.GetName(typeof(EModemModel), profile.State_Model));
				xmlWriter.WriteEndElement();

				// Ports, operator, SIM number and IMEI are written only for the known model. For
				// None, the modem element holds just the audio flag and the model name, and
				// ReadProfile reads these fields under the same condition.
				switch(profile.State_Model)
				{
					case EModemModel.EModemModel_HuaweiE1550:
					{
						xmlWriter.WriteStartElement("cmd_port");
						xmlWriter.WriteCData(profile.State_ComPort.ToString());
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement("aud_port");
						xmlWriter.WriteCData(profile.State_AudPort.ToString());
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement("operator");
						xmlWriter.WriteCData(profile.State_Operator);
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement("sim_number");
						xmlWriter.WriteCData(profile.State_SimNumber);
						xmlWriter.WriteEndElement();

						xmlWriter.WriteStartElement("imei");
						xmlWriter.WriteCData(profile.State_IMEI);
						xmlWriter.WriteEndElement();
						break;
					}
				}
				// The first call closes modem; the next closes profile before the document end.
				xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();

				ret = true;
			}
			finally
			{
				// Closes the file whether or not writing threw, so the handle is released and
				// buffered output flushed.
				xmlWriter.Close();
			}

			return ret;
		}

		// Read a profile
		public static bool		ReadProfile(string imei, out SipGsmDevice outProfile)
		{
			// outProfile stays null on every false return. A missing file, or a missing profile,
			// sip or modem element, gives false; a malformed file makes Load throw to the caller.
			outProfile = null;
			if (imei == null || imei.Length == 0)
				return false;

			bool						ret = false;
			string						path = System.IO.Path.Combine(Other.Settings.BaseCfgDir, imei);
			if(!System.IO.File.Exists(path))
				return false;

			System.Xml.XmlDocument		xmlDoc = null;

			xmlDoc = new System.Xml.XmlDocument();
			// A null resolver stops Load from fetching any external DTD or entity the file refers
			// to.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(path);
				
			// Run on the document, this path matches only a root element named profile.
			System.Xml.XmlNode			profile = xmlDoc.SelectSingleNode("profile");
			if(profile == null)
				return false;

			// Starts from class defaults, so each absent element leaves its default in place.
			var			dev = new SipGsmDevice();

			System.Xml.XmlNode			sip = profile.SelectSingleNode("sip");
			if (sip == null)
				return false;

			System.Xml.XmlNode			modem = profile.SelectSingleNode("modem");
			if (modem == null)
				return false;

			System.Xml.XmlNode		node = null;

			//
			// SIP
			//
			node = sip.SelectSingleNode("registration_need");
			if(node != null)
			{
				bool		val = false;
				// An element node's own Value is null, so the text is taken from its first child,
				// the CDATA section SaveProfile writes. Every read below uses this same two-branch
				// pattern.
				if (node.Value == null)
					val = node.FirstChild.Value == "1";
				else
					val = node.Value == "1";
				dev.Cfg_SipRegistration = val;
			}

			node = sip.SelectSingleNode("registration_interval");
			if(node != null)
			{
				// int.TryParse sets the output to 0 on failure, so unparsable text gives 0 rather
				// than the class default.
				int			val = 0;
				if (node.Value == null)
					int.TryParse(node.FirstChild.Value, out val);
				else
					int.TryParse(node.Value, out val);
				dev.Cfg_SipRegistrationInterval = val;
			}

			node = sip.SelectSingleNode("keep_alive_interval");
			if (node != null)
			{
				int val = 0;
				if (node.Value == null)
					int.TryParse(node.FirstChild.Value, out val);
				else
					int.TryParse(node.Value, out val);
				dev.Cfg_SipKeepAliveInterval = val;
			}

			node = sip.SelectSingleNode("is_router");
			if (node != null)
			{
				bool val = false;
				if (node.Value == null)
					val = node.FirstChild.Value == "1";
				else
					val = node.Value == "1";
				dev.Cfg_IsRouter = val;
			}

			node = sip.SelectSingleNode("sim_as_callerid");
			if (node != null)
			{
				bool val = false;
				if (node.Value == null)
					val = node.FirstChild.Value == "1";
				else
					val = node.Value == "1";
				dev.Cfg_SimAsCallerId = val;
			}

			node = sip.SelectSingleNode("domain");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipDomain = val;
			}

			node = sip.SelectSingleNode("domain_port");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipDomainPort = val;
			}

			node = sip.SelectSingleNode("proxy");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipProxy = val;
			}

			node = sip.SelectSingleNode("proxy_port");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipProxyPort = val;
			}

			node = sip.SelectSingleNode("local_port");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				// Parses straight into the field: on failure the field becomes 0, not the default
				// 5070. Example: "abc" gives Cfg_SipLocalPort 0.
				int.TryParse(val, out dev.Cfg_SipLocalPort);
			}

			node = sip.SelectSingleNode("user_id");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipUserID = val;
			}

			node = sip.SelectSingleNode("password");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipPassword = val;
			}

			node = sip.SelectSingleNode("user_name");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipUserName = val;
			}

			node = sip.SelectSingleNode("sip_default_number");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_SipDefaultNumber = val;
			}

			node = sip.SelectSingleNode("modem_default_number");
			if (node != null)
			{
				string val = "";
				if (node.Value == null)
					val = node.FirstChild.Value;
				else
					val = node.Value;
				dev.Cfg_GsmDefaultNumber = val;
			}

			node = sip.SelectSingleNode("commutate_immediately");
			if (node != null)
			{
				// Both branches overwrite this initial true, so any text other than "1" gives
				// false.
				bool val = true;
				if (node.Value == null)
					val = node.FirstChild.Value == "1";
				else
					val = node.Value == "1";
				dev.Cfg_SipCommutateImmediately = val;
			}

			node = sip.SelectSingleNode("dtmf_type");
			if (node != null)
			{
				// An unknown name makes Enum.Parse throw; the empty catch keeps RFC2833.
				var val = EDtmfType.EDtmfType_RFC2833;
				try
				{
					if (node.Value == null)
						val = (EDtmfType)Enum.Parse(typeof(EDtmfType), node.FirstChild.Value);
					else
						val = (EDtmfType)Enum.Parse(typeof(EDtmfType), node.Value);
				}
				catch { }
				dev.Cfg_SipDtmfType = val;
			}

			node = sip.SelectSingleNode("codec1");
			if (node != null)
			{
				// Each codec slot falls back to G711A on a parse failure. Example: codec3 holding
				// an unknown name becomes G711A, not the class default G729.
				var val = ESipCodec.ESipCodec_G711A;
				try
				{
					if (node.Value == null)
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
					else
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
				}
				catch { }
				dev.Cfg_SipCodec1 = val;
			}

			node = sip.SelectSingleNode("codec2");
			if (node != null)
			{
				var val = ESipCodec.ESipCodec_G711A;
				try
				{
					if (node.Value == null)
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
					else
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
				}
				catch { }
				dev.Cfg_SipCodec2 = val;
			}

			node = sip.SelectSingleNode("codec3");
			if (node != null)
			{
				var val = ESipCodec.ESipCodec_G711A;
				try
				{
					if (node.Value == null)
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
					else
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
				}
				catch { }
				dev.Cfg_SipCodec3 = val;
			}

			node = sip.SelectSingleNode("codec4");
			if (node != null)
			{
				var val = ESipCodec.ESipCodec_G711A;
				try
				{
					if (node.Value == null)
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.FirstChild.Value);
					else
						val = (ESipCodec)Enum.Parse(typeof(ESipCodec), node.Value);
				}
				catch { }
				dev.Cfg_SipCodec4 = val;
			}

			//
			// MODEM
			//
			node = modem.SelectSingleNode("model");
			if (node != null)
			{
				// An unparsable model stays None, so the switch below skips the ports, operator,
				// number and IMEI.
				var val = EModemModel.EModemModel_None;
				try
				{
					if (node.Value == null)
						val = (EModemModel)Enum.Parse(typeof(EModemModel), node.FirstChild.Value);
					else
						val = (EModemModel)Enum.Parse(typeof(EModemModel), node.Value);
				}
				catch { }
				dev.State_Model = val;
			}
			// The display name is rebuilt from the model rather than read from the file.
			dev.State_Name = ModemHelper.GetModemName(dev.State_Model);

			switch (dev.State_Model)
			{
				case EModemModel.EModemModel_HuaweiE1550:
				{
					node = modem.SelectSingleNode("cmd_port");
					if (node != null)
					{
						int val = 0;
						if (node.Value == null)
							int.TryParse(node.FirstChild.Value, out val);
						else
							int.TryParse(node.Value, out val);
						dev.State_ComPort = val;
					}

					node = modem.SelectSingleNode("aud_port");
					if (node != null)
					{
						int val = 0;
						if (node.Value == null)
							int.TryParse(node.FirstChild.Value, out val);
						else
							int.TryParse(node.Value, out val);
						dev.State_AudPort = val;
					}

					node = modem.SelectSingleNode("operator");
					if (node != null)
					{
						string val = "";
						if (node.Value == null)
							val = node.FirstChild.Value;
						else
							val = node.Value;
						dev.State_Operator = val;
					}

					node = modem.SelectSingleNode("sim_number");
					if (node != null)
					{
						string val = "";
						if (node.Value == null)
							val = node.FirstChild.Value;
						else
							val = node.Value;
						dev.State_SimNumber = val;
					}

					// The IMEI stored in the file replaces the imei argument used to find it, if
					// the two differ.
					node = modem.SelectSingleNode("imei");
					if (node != null)
					{
						string val = "";
						if (node.Value == null)
							val = node.FirstChild.Value;
						else
							val = node.Value;
						dev.State_IMEI = val;
					}
					break;
				}
			}

			outProfile = dev;
			ret = true;

			return ret;
		}
	}

	// Model of GSM-Modem
	public enum EModemModel
	{
		/// <summary>
		/// These numbers are the codes SIPGSM_EGetModemModel returns and GetModems casts. None also
		/// stops enumeration there.
		/// </summary>
		EModemModel_None				= 0,	// Not defined
		EModemModel_HuaweiE1550			= 1,	// Huawei E1550
	};

	// State of PIN
	public enum EPinState
	{
		/// <summary>
		/// Cast directly from the native PIN-state integer in GetModems.
		/// </summary>
		EPin_Ready						= 0,
		EPin_Unready					= 1,
	};

	// SIP module state
	public enum ESipState
	{
		/// <summary>
		/// Only the default Unregistered and CopyState touch this state in the code shown.
		/// </summary>
		ESip_Registered					= 0,
		ESip_Unregistered				= 1,
		ESip_Error						= 2,
	}

	// State of SIM
	public enum ESimState
	{
		// invalid SIM or PIN not entered;
		ESim_InvalidOrPin				= 0,

		// SIM valid;
		ESim_Valid						= 1,

		// Invalid SIM (CS service);
		ESim_InvalidCS					= 2,

		// Invalid SIM (PS service);
		ESim_InvalidPS					= 3,

		// Invalid SIM (CS&PS service);
		ESim_InvalidCSPS				= 4,

		// SIM not existent;
		ESim_NotExistent				= 255,
	};
}
