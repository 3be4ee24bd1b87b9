/*
 * Serializable state of a single gateway: identity, SIM and signal data, SIP and gate state.
 * HasConfig checks for a per-gateway file named by Imei in the shared config directory, and Clone
 * copies every field into a new instance.
 */
using System;
using System.IO;

using SipGsmServiceLib;
using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Other;

using Microsoft.Win32;


namespace SipGsmServiceLib
{
	/// <summary>
	///  Класс, содержащий данные по отдельному шлюзу.
	/// </summary>
	[Serializable]
	public class SipGsmGate
	{
		//  ------------------- Перечисления  -------------------
		public enum ESimState
		{
			INVALID_OR_PIN		= 0,
			VALID				= 1,
			INVALID_CS			= 2,
			INVALID_PS			= 3,
			INVALID_CS_PS		= 4,			
			NOT_EXISTENT		= 255
		}

		public enum EGateState
		{
			IDLE				= 0
		}

		public enum ESipState
		{
			REGISTERED			= 0,
			UNREGISTERED		= 1
		}


		//  ------------------- Поля  -------------------
		public bool ModemGate;
		public bool FullGate;

		public string HardwareID = String.Empty;
		public string Imei = String.Empty;
		public string Operator	= String.Empty;
		public string SimNumber	= String.Empty;
		public string Model	= String.Empty;
		
		public int Signal	= 0;

		public bool SimReady;
		
		/// <summary>
		/// Set explicitly because the enum default, 0, would be REGISTERED; GateState instead takes
		/// its 0 default, IDLE.
		/// </summary>
		public ESipState SipState	= ESipState.UNREGISTERED;
		public EGateState GateState;
		public bool Down;


		//  ------------------- Методы  -------------------
		public bool HasConfig()
		{
			// With an empty Imei the combined path is the directory itself, and FileInfo.Exists is
			// false for a directory.
			System.IO.FileInfo info = new System.IO.FileInfo(System.IO.Path.Combine(CommonSettings.BaseCfgDir, Imei));
			return info.Exists;
		}


		public SipGsmGate Clone()
		{
			// Copies all twelve fields, so a field added to the class must be added here too;
			// string references are shared, which keeps copies independent because strings are
			// immutable.
			SipGsmGate g = new SipGsmGate();	

			g.FullGate		= FullGate;
			g.GateState		= GateState;
			g.HardwareID		= HardwareID;
			g.Imei			= Imei;
			g.Model			= Model;
			g.ModemGate		= ModemGate;
			g.Operator		= Operator;
			g.Signal		= Signal;
			g.SimNumber		= SimNumber;
			g.SimReady		= SimReady;
			g.SipState		= SipState;
			g.Down			= Down;
			return g;
		}

	}
}
