/*
 * Manages GSM modem gates reported by a native gateway library and decides which run as full gates
 * (started with an IMEI and using a channel) and which run as modem-only gates, within a channel
 * limit. Native callbacks run on the library's threads. They only turn pointers into strings,
 * queue an EventItem under m_lockEvents and signal m_event. One worker thread drains that queue,
 * updates gate state under m_lockGates, and every 30 seconds re-checks the gates and asks the
 * library to check devices. Init must run before any of this, and Dispose stops the worker before
 * freeing the library; when both gate and limit locks are held, m_lockGates is taken first.
 */
namespace SipGsmServiceLib
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Threading;
	using SipGsmServiceLib.Other;

	public class GateManager
	{
		// member functions
		public GateManager()
		{
			// The delegates are kept in fields so they stay reachable for as long as this object
			// lives, since the native library keeps pointers to them after the SetCallback calls.
			m_onDeviceChange = new OnDeviceChangeDelegate (OnDeviceChange);
			m_onGsmStateChanged = new OnGsmStateChangedDelegate (OnGsmStateChanged);
			m_onSipStateChanged = new OnSipStateChangedDelegate (OnSipStateChanged);
			m_onGateStateChanged = new OnGateStateChangedDelegate (OnGateStateChanged);

			m_log = new LogFile ();
			if (CommonSettings.LogEnable) m_log.Create (System.IO.Path.Combine (CommonSettings.BaseLogDir, "Service"), "gt_mngr");
		}

		// functions
		public void Init ()
		{
			try {
				// First we have to convert old configs
				SipGsmConfig.ConvertOldConfigs ();

				// Create worker
				m_stop = false;
				// Clearing the signal before the worker starts keeps a leftover signal from waking
				// it at once. The worker is started before the library and callbacks so that
				// events queued by callbacks already have a consumer.
				m_event.Reset ();
				m_thread = new Thread (new ThreadStart (WorkerThread));
				m_thread.Start ();

				// Initialize the library
				m_log.Write ("LoadSettings -- initializing library...");
				// A failed initialization is only logged: the callbacks are still registered and
				// CheckDevices still runs.
				if (!GatewayHelper.InitLib ()) {
					m_log.Write ("LoadSettings -- ERROR unable to initialize SipGsmLib");
				} else {
					m_log.Write ("LoadSettings -- initialized.");
				}

				// Set callbacks
				GatewayHelper.SetCallback_OnDeviceChange (m_onDeviceChange);
				GatewayHelper.SetCallback_OnGsmStateChanged (m_onGsmStateChanged);
				GatewayHelper.SetCallback_OnSipStateChanged (m_onSipStateChanged);
				GatewayHelper.SetCallback_OnGateStateChanged (m_onGateStateChanged);

				// Start checking modem gates
				GatewayHelper.CheckDevices ();
			} catch (Exception ex) {
				m_log.Write ("LoadSettings -- EXCEPTION:\n" + ex);
			}
		}

		/// <summary>
		/// The worker stops before the library is freed, so it never calls into a freed library.
		/// </summary>
		public void Dispose ()
		{
			try {
				// Stop thread
				m_log.Write ("Dispose -- stopping thread...");
				// The flag is set before the event is signalled, so the woken worker sees it and
				// returns; Join then blocks until it has. CloseLog sits outside the try so the log
				// is closed even when stopping or freeing throws.
				m_stop = true;
				if (m_thread != null) {
					m_event.Set ();
					m_thread.Join ();
					m_thread = null;
				}
				m_log.Write ("Dispose -- stopped.");

				// Close the library
				m_log.Write ("Dispose -- closing library...");
				GatewayHelper.FreeLib ();
				m_log.Write ("Dispose -- closed.");
			} catch (Exception ex) {
				m_log.Write ("Dispose -- EXCEPTION:\n" + ex);
			}
			m_log.CloseLog ();
		}

		public bool SetLimits_Channels (int count)
		{
			// A negative limit is clamped, e.g. -3 becomes 0, which makes the next CheckGates
			// close every full gate.
			if (count < 0) count = 0;

			// An unchanged value does nothing. A changed one is not applied to gates here: a
			// CheckGates item is queued so the worker thread does the closing or starting.
			if ( count != m_maxChannels) {
				lock (m_lockLimits) {
					m_maxChannels = count;
					m_log.Write ("SetChannels -- new value: " + m_maxChannels);
				}

				lock (m_lockEvents) {
					var item = new EventItem ();
					item.Type = EventItem.EventType.CheckGates;
					m_events.Add (item);
					m_event.Set ();
				}
			}

			return true;
		}

		public SipGsmGate[] GetGates ()
		{
			SipGsmGate[] gates = null;

			// Each gate is copied with Clone under the lock, so callers get a snapshot instead of
			// the live objects the worker changes.
			lock (m_lockGates) {
				gates = new SipGsmGate[m_gates.Count];

				int i = 0;
				foreach (SipGsmGate gate in m_gates) {
					gates [i] = gate.Clone ();
					i++;
				}
			}
			return gates;
		}

		public bool SaveConfig (SipGsmConfig cfg)
		{

			// A config without an IMEI is rejected. Saving is serialized across processes by the
			// named mutex; after 10 seconds of waiting the call returns false without saving.
			if (cfg == null || cfg.Imei == null || cfg.Imei.Length == 0) return false;

			bool res = false;
			bool locked = false;
			try {
				if (!m_cfgMutex.WaitOne (10000, false))
					return false;
				locked = true;

				m_log.Write ("SaveConfig -- saving '" + cfg.Imei + "'");
				res = cfg.Save_101029 ();
			} catch (Exception ex) {
				m_log.Write ("SaveConfig -- EXCEPTION:\n" + ex);
			} finally {
				// The mutex is released only when it was acquired, so a timeout or an exception
				// before the wait finished never releases a mutex this thread does not own.
				if (locked) m_cfgMutex.ReleaseMutex ();
			}

			return res;
		}

		public bool ApplyCurrent ()
		{
			m_log.Write ("ApplyCurrent -->");
			// Runs on the caller's thread. It resets the count, stops every gate (StopGate clears
			// FullGate and ModemGate), then walks the list in order. For example, with 3 gates and
			// a limit of 2, the first two start as full gates and the third as a modem gate. A
			// failed full start does not raise the count, so the next gate still gets that
			// channel.
			lock (m_lockGates) {
				lock (m_lockLimits) {
					// Reset channel counter
					m_usedChannels = 0;

					// Stop all started gates
					foreach (SipGsmGate gate in m_gates) {
						StopGate (gate);
					}

					foreach (SipGsmGate gate in m_gates) {

						// start full gates while channels are available
						if (AllowStart (gate)) {
							StartGate (gate);
						}
						// start the rest as modem gates
						else {
							m_log.Write ("ApplyCurrent -- starting modem gate '" + gate.HardwareID + "'...");
							gate.FullGate = false;
							// An empty IMEI starts the gate in modem mode, as everywhere else in
							// this class.
							if (GatewayHelper.StartGate (gate.HardwareID, String.Empty)) {
								m_log.Write ("ApplyCurrent -- started.");
								gate.ModemGate = true;
							} else {
								m_log.Write ("ApplyCurrent -- starting failed!");
								gate.ModemGate = false;
							}
						}
					}
				}
			}
			m_log.Write ("ApplyCurrent <--");

			return true;
		}

		private void OnDeviceChange (bool arrive, IntPtr strParam)
		{
			// The hardware id arrives as UTF-16. An empty id is dropped before anything is queued,
			// and arrival or removal is stored as 1 or 0.
			string hw_id = Marshal.PtrToStringUni (strParam);
			if (hw_id == null || hw_id.Length == 0)
				return;

			lock (m_lockEvents) {
				var item = new EventItem ();
				item.Type = EventItem.EventType.DeviceChange;
				item.Event = arrive ? 1 : 0;
				item.HwID = hw_id;

				m_events.Add (item);
				m_event.Set ();
			}
		}

		private void OnGsmStateChanged (IntPtr hwid, //LPCTSTR hw_id,
		                               EGsmEvent gsmEvent, IntPtr strParam //LPCSTR strParam
		                               )
		{
			string hw_id = Marshal.PtrToStringUni (hwid);
			if (hw_id == null || hw_id.Length == 0)
				return;

			// The parameter is read as ANSI text; a zero pointer gives null.
			string param = Marshal.PtrToStringAnsi (strParam);

			lock (m_lockEvents) {
				var item = new EventItem ();
				item.Type = EventItem.EventType.Gsm;
				item.Event = (int)gsmEvent;
				item.HwID = hw_id;
				item.Param = param;

				m_events.Add (item);
				m_event.Set ();
			}
		}

		private void OnSipStateChanged (IntPtr hwid, //LPCTSTR hw_id,
		                               ESipEvent sipEvent, IntPtr strParam //LPCSTR strParam
		                               )
		{
			string hw_id = Marshal.PtrToStringUni (hwid);
			if (hw_id == null || hw_id.Length == 0)
				return;

			string param = Marshal.PtrToStringAnsi (strParam);

			lock (m_lockEvents) {
				var item = new EventItem ();
				item.Type = EventItem.EventType.Sip;
				item.Event = (int)sipEvent;
				item.HwID = hw_id;
				item.Param = param;

				m_events.Add (item);
				m_event.Set ();
			}
		}

		private void OnGateStateChanged (IntPtr hwid, //LPCTSTR hw_id,
		                                EGateEvent gateEvent, IntPtr strParam //LPCSTR strParam
		                                )
		{
			string hw_id = Marshal.PtrToStringUni (hwid);
			if (hw_id == null || hw_id.Length == 0)
				return;

			string param = Marshal.PtrToStringAnsi (strParam);

			lock (m_lockEvents) {
				var item = new EventItem ();
				item.Type = EventItem.EventType.Gate;
				item.Event = (int)gateEvent;
				item.HwID = hw_id;
				item.Param = param;

				m_events.Add (item);
				m_event.Set ();
			}
		}

		// Private

		private void WorkerThread ()
		{
			DateTime lastCheckGates = DateTime.Now;
			const int checkModemGatesInterval = 30;// in seconds

			// Waits until a callback signals or 30 seconds pass, and checks the stop flag after
			// every wake.
			while (true) {
				// Wait for event
				m_event.WaitOne (checkModemGatesInterval * 1000, false);
				if (m_stop) return;

				// Get copy of events
				var events = new List<EventItem> (32);
				// The queue is copied and cleared, and the signal reset, inside one lock. A
				// callback that queues after the copy therefore signals again and its item is
				// handled in the next pass. Events are processed outside this lock, so callbacks
				// never wait on gate work.
				lock (m_lockEvents) {
					events.AddRange (m_events);
					m_events.Clear ();
					m_event.Reset ();
				}

				// Analyze events
				foreach (EventItem item in events) {

					switch (item.Type) {
					case EventItem.EventType.Gsm:
						OnGsmEvent (item);
						break;

					case EventItem.EventType.Sip:
						OnSipEvent (item);
						break;

					case EventItem.EventType.Gate:
						OnGateEvent (item);
						break;

					case EventItem.EventType.DeviceChange:
						if (item.Event != 0)
							OnDeviceArrived (item.HwID);
						else
							OnDeviceRemoved (item.HwID);
						break;

					case EventItem.EventType.CheckGates:
						CheckGates ();
						// An explicit check restarts the timer. For example, after a check at t=10
						// s the next periodic check needs more than 30 s more, so it runs after
						// t=40 s.
						lastCheckGates = DateTime.Now;
						break;
					}
				}

				var now = DateTime.Now;
				// gates check
				var span = now.Subtract (lastCheckGates);
				if (span.TotalSeconds > checkModemGatesInterval) {
					CheckGates ();
					GatewayHelper.CheckDevices (); // modem gates check
					lastCheckGates = now;
				}
			}
		}

		private void OnDeviceArrived (String hwid)
		{
			m_log.Write ("OnDeviceArrived -- '" + hwid + "'");

			lock (m_lockGates) {
				// Check if not already in list
				bool found = false;
				// A device that is already listed is ignored, so repeated arrival notices create
				// no duplicate gate.
				foreach (SipGsmGate gate in m_gates) {
					if (gate.HardwareID == hwid) {
						found = true;
						break;
					}
				}

				// Add new device in modem mode
				if (!found) {
					m_log.Write ("OnDeviceArrived -- starting modem gate '" + hwid + "'...");
					var gate = new SipGsmGate ();
					// The gate is kept even when the modem start fails. With ModemGate false it
					// counts as idle, and the next CheckGates retries it.
					m_gates.Add (gate);

					gate.HardwareID = hwid;
					gate.FullGate = false;

					if (GatewayHelper.StartGate (hwid, String.Empty)) {
						m_log.Write ("OnDeviceArrived -- started.");
						gate.ModemGate = true;
					} else {
						m_log.Write ("OnDeviceArrived -- starting failed!");
						gate.ModemGate = false;
					}
				}

				m_log.Write ("OnDeviceArrived -- count: " + m_gates.Count);
			}
		}

		private void OnDeviceRemoved (String hwid)
		{
			m_log.Write ("OnDeviceRemoved -- '" + hwid + "'");

			lock (m_lockGates) {
				// Only the first gate with this id is handled. The loop breaks right after Remove,
				// so the changed list is never enumerated further.
				foreach (SipGsmGate gate in m_gates) {
					if (gate.HardwareID != hwid)
						continue;

					// Stop device
					m_log.Write ("OnDeviceRemoved -- stopping '" + hwid + "'...");
					if (GatewayHelper.CloseGate (gate.HardwareID)) {
						m_log.Write ("OnDeviceRemoved -- stopped.");
					} else {
						m_log.Write ("OnDeviceRemoved -- stopping failed!");
					}
					m_gates.Remove (gate);

					// Compute channels count
					if (!gate.FullGate)
						break;
					// Only a full gate held a channel, so only it lowers the count, which is kept
					// at zero or above.
					lock (m_lockLimits) {
						m_usedChannels--;
						if (m_usedChannels < 0)
							m_usedChannels = 0;
					}
					break;
				}

				m_log.Write ("OnDeviceRemoved -- count: " + m_gates.Count);
			}

			// refresh gates
			lock (m_lockEvents) {
				// The queued check lets CheckGates hand a freed channel to a waiting modem gate.
				var item = new EventItem ();
				item.Type = EventItem.EventType.CheckGates;
				m_events.Add (item);
				m_event.Set ();
			}
		}

		private void OnGsmEvent (EventItem item)
		{
			var gsmEvent = (EGsmEvent)item.Event;

			// Find gate by hw id
			lock (m_lockGates) {
				SipGsmGate gate = null;
				foreach (SipGsmGate g in m_gates) {
					if (g.HardwareID != item.HwID)
						continue;
					gate = g;
					break;
				}
				// Events for hardware ids not in the list are dropped.
				if (gate == null)
					return;

				int signal = 0;
				switch (gsmEvent) {
				case EGsmEvent.GSM_IMEI:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tIMEI: '" + item.Param + "'");
					// Only the first non-empty IMEI is taken. It triggers RestartGate, which may
					// promote the modem gate to a full gate.
					if (gate.Imei.Length == 0 && item.Param.Length > 0) {
						gate.Imei = item.Param;
						RestartGate (gate);
					}
					break;

				case EGsmEvent.GSM_SIM_READY:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tSIM_READY: '" + item.Param + "'");
					// The SIM counts as ready only when the parameter is exactly "1".
					gate.SimReady = (item.Param == "1");
					break;

				case EGsmEvent.GSM_SIM_NUMBER:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tSIM_NUMBER: '" + item.Param + "'");
					gate.SimNumber = item.Param;
					break;

				case EGsmEvent.GSM_OPERATOR:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tOPERATOR: '" + item.Param + "'");
					gate.Operator = item.Param;
					break;

				case EGsmEvent.GSM_CSQ:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tCSQ: '" + item.Param + "'");
					// An unparsable signal value keeps the previous Signal.
					if (int.TryParse (item.Param, out signal))
						gate.Signal = signal;
					break;

				case EGsmEvent.GSM_MODEL:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tMODEL: '" + item.Param + "'");
					gate.Model = item.Param;
					break;

				case EGsmEvent.GSM_DOWN_CMD:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tDOWN_CMD: '" + item.Param + "'");
					gate.Down = true;
					break;

				case EGsmEvent.GSM_DOWN_AUD:
					m_log.Write ("OnGsmEvent -- (hwid: '" + item.HwID + "')\tDOWN_AUD: '" + item.Param + "'");
					gate.Down = true;
					break;
				}
			}
		}

		private void OnSipEvent (EventItem item)
		{
			var sipEvent = (ESipEvent)item.Event;

			// Find gate by hw id
			lock (m_lockGates) {
				SipGsmGate gate = null;
				foreach (SipGsmGate g in m_gates) {
					if (g.HardwareID != item.HwID)
						continue;
					gate = g;
					break;
				}
				if (gate == null)
					return;

				switch (sipEvent) {
				case ESipEvent.SIPEVENT_REGISTERED:
					m_log.Write ("OnSipEvent -- (hwid: '" + item.HwID + "')\tREGISTERED: '" + item.Param + "'");
					gate.SipState = SipGsmGate.ESipState.REGISTERED;
					break;

				case ESipEvent.SIPEVENT_UNREGISTERED:
					m_log.Write ("OnSipEvent -- (hwid: '" + item.HwID + "')\tUNREGISTERED: '" + item.Param + "'");
					gate.SipState = SipGsmGate.ESipState.UNREGISTERED;
					break;

				case ESipEvent.SIPEVENT_ERROR:
					m_log.Write ("OnSipEvent -- (hwid: '" + item.HwID + "')\tERROR: '" + item.Param + "'");
					break;
				}
			}
		}

		private void OnGateEvent (EventItem item)
		{
		}

		private void RestartGate (SipGsmGate gate)
		{
			// A gate without a saved config is never started as a full gate.
			if (!gate.HasConfig ()) {
				m_log.Write ("RestartGate -- config not found!");
				return;
			}

			lock (m_lockLimits) {
				bool byIMEI = false;
				// The channel check comes before the stop. For example, with limit 1 and count 0,
				// a modem gate passes, StopGate leaves the count at 0 because the gate is not
				// full, and StartGate raises it to 1.
				if (!AllowStart (gate)) {
					m_log.Write ("RestartGate -- start not allowed!");
					return;
				}
				m_log.Write ("RestartGate -- start allowed by " + (byIMEI ? "imei" : "channel"));

				// Stop Service. It will free a channel
				StopGate (gate);

				// Start service
				StartGate (gate);
			}
		}

		private void StopGate (SipGsmGate gate)
		{
			// Callers hold m_lockLimits, because the channel count is changed here. The runtime
			// fields are reset whether or not the close succeeded.
			m_log.Write ("StopGate -- closing gate (hwid: '" + gate.HardwareID + "', imei: '" + gate.Imei + "') ...");
			if (GatewayHelper.CloseGate (gate.HardwareID)) {
				m_log.Write ("StopGate -- closed.");
			} else {
				m_log.Write ("StopGate -- ERROR closing failed!");
			}
			if (gate.FullGate) {
				m_usedChannels--;
				if (m_usedChannels < 0)
					m_usedChannels = 0;
			}

			gate.GateState = SipGsmGate.EGateState.IDLE;
			gate.Operator = String.Empty;
			gate.Signal = 0;
			gate.SimNumber = String.Empty;
			gate.SimReady = false;
			gate.SipState = SipGsmGate.ESipState.UNREGISTERED;
			gate.Down = false;
			gate.ModemGate = false;
			gate.FullGate = false;
		}

		private void StartGate (SipGsmGate gate)
		{
			m_log.Write ("StartGate -- starting full gate (hwid: '" + gate.HardwareID + "', imei: '" + gate.Imei + "') ...");
			// The IMEI is passed so the library starts a full gate. The count rises only when the
			// start succeeds.
			if (GatewayHelper.StartGate (gate.HardwareID, gate.Imei)) {
				m_log.Write ("StartGate -- started.");
				gate.FullGate = true;
				m_usedChannels++;
			} else {
				m_log.Write ("StartGate -- ERROR starting failed!");
				gate.FullGate = false;
			}
		}

		private void CheckGates ()
		{
			try {
				lock (m_lockGates) {
					lock (m_lockLimits) {
						// The channel count is rebuilt from scratch in list order. For example,
						// with a limit of 2 and three full gates, the third pushes the local count
						// to 3, so it is closed and the count drops back to 2.
						int usedChannels = 0;
						foreach (SipGsmGate gate in m_gates) {
							// gate is ready
							if (gate.FullGate) {
								// close extra gate
								usedChannels++;
								if (usedChannels > m_maxChannels) {
									m_log.Write ("CheckGates -- closing full gate with imei '" + gate.Imei + "'...");
									StopGate (gate);
									usedChannels--;
									m_log.Write ("CheckGates -- closed.");
								}
							}
							// gate is modem
							else if (gate.ModemGate) {
								// modem found
								if (gate.Imei.Length > 0) {
									m_log.Write ("CheckGates -- modem gate with imei '" + gate.Imei + "' detected. Starting full gate...");
									RestartGate (gate);
									// RestartGate can fail or refuse, so the local count only
									// rises if the gate actually became full.
									if (gate.FullGate) usedChannels++;
								}
							}
							// gate is idle
							else {
								// A gate that is neither full nor modem gets its IMEI cleared and
								// is started again as a modem gate.
								m_log.Write ("CheckGates -- starting modem gate '" + gate.HardwareID + "'...");
								gate.Imei = String.Empty;
								if (GatewayHelper.StartGate (gate.HardwareID, gate.Imei)) {
									m_log.Write ("CheckGates -- started.");
									gate.ModemGate = true;
								} else {
									m_log.Write ("CheckGates -- starting failed!");
									gate.ModemGate = false;
								}
							}
						}
						// The stored count is replaced by the recount, which undoes any drift left
						// by earlier increments and decrements.
						m_usedChannels = usedChannels;
					}
				}
			} catch (Exception ex) {
				// Exceptions are logged here so they do not end the worker thread.
				m_log.Write ("CheckGates -- EXCEPTION:\n" + ex);
			}
		}

		private bool AllowStart (SipGsmGate gate)
		{
			// Depends only on the counters: a limit of 0 blocks every full start.
			return (m_usedChannels < m_maxChannels);
		}

		/// <summary>
		/// Queued record passed from callbacks to the worker. Event holds the library enum as an
		/// int, or 1 or 0 for device arrival or removal. Param is set only for GSM, SIP and gate
		/// events, and CheckGates items carry neither.
		/// </summary>
		private struct EventItem
		{
			public enum EventType {
				None,

				Gsm,
				Sip,
				Gate,
				DeviceChange,

				CheckGates
			}

			public int Event;
			public EventType Type;
			public string HwID;
			public string Param;
		}

		/// <summary>
		/// Static named mutex in the Global namespace, so config saves are serialized across
		/// processes and sessions; it is created without being owned.
		/// </summary>
		private static Mutex m_cfgMutex = new Mutex (false, @"Global\SIPGSM config files mutex");
	
		private OnDeviceChangeDelegate m_onDeviceChange;
		private OnGsmStateChangedDelegate m_onGsmStateChanged;
		private OnSipStateChangedDelegate m_onSipStateChanged;
		private OnGateStateChangedDelegate m_onGateStateChanged;

		/// <summary>
		/// Filled by callbacks, SetLimits_Channels and OnDeviceRemoved, and drained by the worker;
		/// it is only touched under m_lockEvents.
		/// </summary>
		private List<EventItem> m_events = new List<EventItem> (32);
		private object m_lockEvents = new object ();

		/// <summary>
		/// Manual reset, so it stays signalled until the worker resets it while copying the queue.
		/// </summary>
		private ManualResetEvent m_event = new ManualResetEvent (false);
		private bool m_stop;
		private Thread m_thread;
		
		private LogFile m_log;

		/// <summary>
		/// Every write to these counters happens under m_lockLimits, including writes made through
		/// StartGate and StopGate.
		/// </summary>
		private volatile int m_maxChannels;
		private volatile int m_usedChannels;

		private object m_lockLimits = new object ();
		private object m_lockGates = new object ();

		/// <summary>
		/// Guarded by m_lockGates. List order decides which gates get channels first in
		/// ApplyCurrent and CheckGates.
		/// </summary>
		private List<SipGsmGate> m_gates = new List<SipGsmGate>(16);
	}
}
