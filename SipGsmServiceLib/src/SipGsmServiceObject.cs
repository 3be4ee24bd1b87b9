/*
 * Runs a background service: it starts its parts asynchronously, checks the license on a worker
 * thread, and answers requests from a remote client. Startup loads settings, opens the log,
 * creates the gate manager and the worker thread, then wires the remote-client events. Each
 * startup step is skipped once a stop has been requested. Stop waits for startup to end, then
 * tears down the remote client, the worker thread, the gate manager and the log, in that order.
 * The gate manager is reached only under one lock, and ClientProvider only under another.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Management;

using SipGsmServiceLib.Objects;
using SipGsmServiceLib.Other;
using SipGsmServiceLib.Remoting;

using SipGsmServiceLib.Activation;
using SipGsmServiceLib.Activation.Classes;

namespace SipGsmServiceLib
{
	public static class SipGsmServiceObject
	{
		// инициализирован в статическом конструкторе
		private static LogFile m_log;
		/// <summary>
		/// Created at startup and set to null on stop; the event handlers reach the client through
		/// this field.
		/// </summary>
		private static RemoteClient m_remote_client;
		/// <summary>
		/// Every read and write of this field in this class takes m_lock_gtmng.
		/// </summary>
		private static GateManager m_gate_manager;
		private static object m_lock_gtmng;
		
		/// <summary>
		/// True from StartService until StartService_internal returns; StopService_internal spins
		/// on it so teardown never overlaps startup.
		/// </summary>
		private static volatile bool m_starting;
		/// <summary>
		/// Set for the length of StopService; startup checks it before each step, and the worker
		/// loop checks it after each wait.
		/// </summary>
		private static volatile bool m_stopping;

		/// <summary>
		/// Starts true, so a client that asks before the first license check is told activation is
		/// needed. CheckLic clears it only for a present, in-date license.
		/// </summary>
		private static volatile bool m_NeedShow;
		
		/// <summary>
		/// Serializes every ClientProvider call, whether it comes from the worker's CheckLic or
		/// from a remote-client handler.
		/// </summary>
		private static object m_lockClientProvider;
		/// <summary>
		/// Stored in m_reg_serial when no license could be read, so a later readable serial that
		/// differs from it gets logged.
		/// </summary>
		private const int UNKNOWN_REG_SERIAL = -1;
		
		// thread
		private static Thread m_worker_thread;
		/// <summary>
		/// Set by stop and by a saved license to end the worker's wait early.
		/// </summary>
		private static ManualResetEvent m_worker_event;

		/// <summary>
		/// Last license serial seen by CheckLic; used only to log the serial once each time it
		/// changes.
		/// </summary>
		private static int m_reg_serial;

		/// <summary>
		/// Sets defaults before any member runs and hooks the domain's unhandled-exception event,
		/// so a crash on any thread is logged once a log exists.
		/// </summary>
		static SipGsmServiceObject()
		{
			m_log = null;
			m_remote_client = null;
			m_gate_manager = null;
			m_lock_gtmng = new object();

			m_starting = false;
			m_stopping = false;

			m_NeedShow = true;

			m_lockClientProvider = new object();

			m_worker_thread = null;
			m_worker_event = null;
			m_reg_serial = UNKNOWN_REG_SERIAL;

			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
		}
		
		/// <summary>
		/// The empty catch keeps a logging failure from throwing inside the unhandled-exception
		/// handler.
		/// </summary>
		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				if (m_log != null)
				{
					m_log.Write("UnhandledException -- EXCEPTION:\n" + e.ExceptionObject.ToString());
				}
			}
			catch
			{

			}
		}


		/// <summary>
		/// Returns at once: BeginInvoke queues StartService_internal on a thread-pool thread.
		/// m_starting is set before queuing, so a StopService called right after still waits for
		/// startup to finish.
		/// </summary>
		public static void StartService()
		{
			m_starting = true;
			MethodInvoker startmethod = new MethodInvoker(StartService_internal);
			startmethod.BeginInvoke(null, null);
		}

		/// <summary>
		/// Runs teardown on the caller's thread. m_stopping is cleared afterward, so a later start
		/// can run all its steps.
		/// </summary>
		public static void StopService()
		{
			m_stopping = true;
			StopService_internal();
			m_stopping = false;
		}

		/// <summary>
		/// If a stop arrives partway through, the remaining steps are skipped, and
		/// StopService_internal, which waits on m_starting, tears down whatever was created. An
		/// exception is logged and ends startup early; m_starting is cleared either way.
		/// </summary>
		private static void StartService_internal()
		{
			try
			{
				if ( false == m_stopping )
				{
					CommonSettings.LoadSettings();
				}

				if ( false == m_stopping )
				{
					// The log object is always constructed; only the Create call, given a Service
					// folder under BaseLogDir, depends on LogEnable.
					m_log = new LogFile();

					if (CommonSettings.LogEnable)
					{
						m_log.Create(Path.Combine(CommonSettings.BaseLogDir, "Service"), "Service");
						m_log.Write("Start -- Service starting. Version: 1.2.3.9 (13.07.11)");
						m_log.Write("Start -- OS version: " + System.Environment.OSVersion);
						m_log.Write("Start -- OS info: " + Get_OS_Info());
						m_log.Write("Start -- CPU info: " + Get_CPU_Info());
					}
				}

				if ( false == m_stopping )
				{
					if (!Directory.Exists(CommonSettings.BaseCfgDir))
					{
						Directory.CreateDirectory(CommonSettings.BaseCfgDir);
					}
				}

				if ( false == m_stopping )
				{
					// Built and initialized inside the lock, so a handler that takes the lock sees
					// either null or a manager on which Init has already run.
					lock (m_lock_gtmng)
					{
						m_gate_manager = new GateManager();
						m_gate_manager.Init();
					}
				}

				if ( false == m_stopping )
				{
					// The event starts unsignalled, so the worker's first wait lasts a full
					// refresh period unless a stop or a saved license sets it.
					m_worker_event = new ManualResetEvent(false);
					m_worker_thread = new Thread(WorkerThread);
					m_worker_thread.Start();
				}

				if ( false == m_stopping )
				{
					// Every handler is attached before StartWaitConnection is called.
					m_remote_client = new RemoteClient();
					m_remote_client.OnTerminate += new SipGsmEventHandler(m_RemoteClient_OnTerminate);
					m_remote_client.OnConnected += new EventHandler(m_RemoteClient_OnConnected);
					m_remote_client.OnDisconnected += new EventHandler(m_RemoteClient_OnDisconnected);

					m_remote_client.OnGetModems += new SipGsmEventHandler(m_RemoteClient_OnGetModems);
					m_remote_client.OnSaveProfile += new SipGsmEventHandler(m_RemoteClient_OnSaveProfile);
					m_remote_client.OnApplyCurrent += new SipGsmEventHandler(m_RemoteClient_OnApplyCurrent);
					m_remote_client.OnNeedActivation += new SipGsmEventHandler(m_RemoteClient_OnNeedActivation);

					m_remote_client.OnLicenseGetInfoFromDB += new SipGsmEventHandler(m_RemoteClient_OnLicenseGetInfoFromDB);
					m_remote_client.OnLicenseGetInfoFull += new SipGsmEventHandler(m_RemoteClient_OnLicenseGetInfoFull);
					m_remote_client.OnSystemCheckDongle += new SipGsmEventHandler(m_RemoteClient_OnSystemCheckDongle);
					m_remote_client.OnSystemGetActivation += new SipGsmEventHandler(m_RemoteClient_OnSystemGetActivation);
					m_remote_client.OnSystemOpenLicFile += new SipGsmEventHandler(m_RemoteClient_OnSystemOpenLicFile);
					m_remote_client.OnSystemProductGetInfo += new SipGsmEventHandler(m_RemoteClient_OnSystemProductGetInfo);
					m_remote_client.OnSystemSaveLicense += new SipGsmEventHandler(m_RemoteClient_OnSystemSaveLicense);
					m_remote_client.OnSystemTryConnectAServer += new SipGsmEventHandler(m_RemoteClient_OnSystemTryConnectAServer);

					m_remote_client.StartWaitConnection();

					if (CommonSettings.LogRemoting)
					{
						m_remote_client.CreateLog("srv_remoting");
					}
				}

				if ( false == m_stopping )
				{
					m_log.Write("Start -- Service started");
				}
			}
			catch (System.Exception e)
			{
				if (m_log != null)
				{
					m_log.Write("Start -- EXCEPTION:\n" + e.ToString());
				}
			}

			m_starting = false;
		}

		/// <summary>
		/// Waits in 10 ms steps for startup to finish. The client is shut down first, then the
		/// worker is joined so CheckLic stops touching the manager, then the manager is disposed.
		/// The log is closed last so every step can still write to it.
		/// </summary>
		private static void StopService_internal()
		{
			while (m_starting)
			{
				System.Threading.Thread.Sleep(10);
			}
			
			try
			{
				if (m_log != null)
				{
					m_log.Write("Stop -- service stopping...");
				}
				
				if (m_remote_client != null)
				{
					if (m_log != null)
					{
						m_log.Write("Stop -- disconnecting from client...");
					}
					// The client is sent a shutdown and disconnected before listening stops.
					m_remote_client.SendShutdown();
					m_remote_client.Disconnect();
					if (m_log != null)
					{
						m_log.Write("Stop -- disconnected.");
					}
					
					if (m_log != null)
					{
						m_log.Write("Stop -- closing connection...");
					}
					m_remote_client.StopWaitConnection();
					if (m_log != null)
					{
						m_log.Write("Stop -- closed.");
					}

					m_remote_client = null;
				}

				if (m_worker_thread != null)
				{
					if (m_log != null)
					{
						m_log.Write("Stop -- stopping thread...");
					}
					// Set wakes the worker; m_stopping is already true, so its loop breaks and
					// Join returns. The event is closed only after Join.
					m_worker_event.Set();
					m_worker_thread.Join();
					m_worker_thread = null;
					m_worker_event.Close();
					m_worker_event = null;
					if (m_log != null)
					{
						m_log.Write("Stop -- stopped.");
					}
				}
		
				// Taking the lock lets a handler already using the manager finish before disposal,
				// and any later handler sees null.
				lock (m_lock_gtmng)
				{
					if (m_gate_manager != null)
					{
						if (m_log != null)
						{
							m_log.Write("Stop -- stopping manager...");
						}
						
						m_gate_manager.Dispose();
						m_gate_manager = null;
						
						if (m_log != null)
						{
							m_log.Write("Stop -- stopped.");
						}
					}
				}

				if (m_log != null)
				{
					m_log.Write("Stop -- service stopped");
				}
				if (m_log != null)
				{
					m_log.CloseLog();
					m_log = null;
				}
			}
			catch (System.Exception e)
			{
				if (m_log != null)
				{
					m_log.Write("Stop -- EXCEPTION:\n" + e.ToString());
				}
			}
		}


		/// <summary>
		/// Reads the full license under the provider lock. A missing license, or a periodical one
		/// whose period excludes now, cuts the channel limit to 0, sets m_NeedShow and sends the
		/// client a shutdown. Otherwise the limit becomes LineCount and m_NeedShow is cleared. An
		/// exception is logged and leaves the limit and flag unchanged.
		/// </summary>
		private static void CheckLic()
		{
			try
			{
				bool b_need_stop = true;
				
				LXmlFile lic_node = null;
				lock (m_lockClientProvider)
				{
					lic_node = ClientProvider.License_GetInfoFull();
				}

				if (lic_node == null)
				{
					b_need_stop = true;
					m_reg_serial = UNKNOWN_REG_SERIAL;
					m_log.Write("CheckLic -- NULL");
				}
				else
				{
					// Logs the serial only when it differs from the last one seen, so a steady
					// license does not repeat in the log each period.
					if (m_reg_serial != lic_node.Registration.Serial)
					{
						m_reg_serial = lic_node.Registration.Serial;
						m_log.Write("CheckLic -- " + m_reg_serial);
					}
					
					bool datecorrect = true;
					// A non-periodical license is always in date. For a period of 1 to 31 January,
					// a check on 1 February is after PeriodStop, so datecorrect is false. Both
					// bounds are inclusive: now equal to PeriodStop still passes.
					if (lic_node.CurrentParams.Periodical == true)
					{
						DateTime dt_now = DateTime.Now;
						if (dt_now < lic_node.CurrentParams.PeriodStart 
							|| dt_now > lic_node.CurrentParams.PeriodStop)
						{
							datecorrect = false;
						}
						else
						{
							datecorrect = true;
						}
					}
					else
					{
						datecorrect = true;
					}

					if (datecorrect == true)
					{
						b_need_stop = false;
					}
					else
					{
						b_need_stop = true;
						m_log.Write("CheckLic -- DATE");
						// The out-of-date license file is deleted through the provider under its
						// lock; a failed delete is only logged.
						lock (m_lockClientProvider)
						{
							if (ClientProvider.System_DeleteLicFile() == false)
							{
								m_log.Write("CheckLic -- ERROR DeleteFile() failed!");
							}
						}
					}

				}
				
				if (b_need_stop == false)
				{
					lock (m_lock_gtmng)
					{
						m_gate_manager.SetLimits_Channels(lic_node.CurrentParams.LineCount);
					}

					m_NeedShow = false;
				}
				else
				{
					lock (m_lock_gtmng)
					{
						m_gate_manager.SetLimits_Channels(0);
					}
					
					m_NeedShow = true;
					if (m_remote_client != null)
					{
						m_remote_client.SendShutdown();
					}
				}
			}
			catch (Exception ex)
			{
				m_log.Write("CheckLic -- EXCEPTION:\n" + ex.ToString());
			}
		}
		
		/// <summary>
		/// Checks the license, then waits up to ServerRefreshLicPeriod. A signalled event is Reset
		/// so the next wait blocks again. m_stopping is checked only after the wait, so a stop is
		/// seen when Set wakes the thread or the period ends. Exceptions are logged and the loop
		/// goes on.
		/// </summary>
		private static void WorkerThread()
		{
			while (true)
			{
				try
				{
					CheckLic();
					if (m_worker_event.WaitOne(CommonSettings.ServerRefreshLicPeriod, false))
					{
						m_worker_event.Reset();
					}
					if (m_stopping)
					{
						break;
					}
				}
				catch (System.Exception e)
				{
					m_log.Write("WorkerThread -- EXCEPTION:\n" + e.ToString());
				}
			}
		}

		/// <summary>
		/// Formats only the first Win32_Processor instance from WMI, for example "&lt;Name&gt;
		/// 2400MHz (64bit)". Returns an empty string if there is no row or the query fails, or
		/// partial text if reading a property throws midway.
		/// </summary>
		private static string Get_CPU_Info()
		{
			string strCPU = "";
			try
			{
				WqlObjectQuery q = new WqlObjectQuery("Select * from Win32_Processor");
				ManagementObjectSearcher s = new ManagementObjectSearcher(q);
				ManagementObjectCollection c = s.Get();
				foreach (ManagementObject mobj in c)
				{
					strCPU = strCPU + mobj["Name"].ToString();
					strCPU = strCPU + " " + mobj["CurrentClockSpeed"].ToString() + "MHz";
					strCPU = strCPU + " (" + mobj["AddressWidth"].ToString() + "bit)";
					mobj.Dispose();
					break;
				}
				c.Dispose();
				s.Dispose();
			}
			catch (Exception e)
			{
				m_log.Write("Get_CPU_Info -- EXCEPTION:\n" + e.ToString());
			}
			return strCPU;
		}

		/// <summary>
		/// Same pattern as Get_CPU_Info for the first Win32_OperatingSystem row: caption, code set
		/// and total visible memory in KB, for example "&lt;Caption&gt; CodeSet:1252
		/// RAM:4194304KB".
		/// </summary>
		private static string Get_OS_Info()
		{
			string strOS = "";
			try
			{
				WqlObjectQuery q = new WqlObjectQuery("Select * from Win32_OperatingSystem");
				ManagementObjectSearcher s = new ManagementObjectSearcher(q);
				ManagementObjectCollection c = s.Get();
				foreach (ManagementObject mobj in c)
				{
					strOS = strOS + mobj["Caption"].ToString();
					strOS = strOS + " CodeSet:" + mobj["CodeSet"].ToString();
					strOS = strOS + " RAM:" + mobj["TotalVisibleMemorySize"].ToString() + "KB";
					mobj.Dispose();
					break;
				}
				c.Dispose();
				s.Dispose();
			}
			catch (Exception e)
			{
				m_log.Write("Get_OS_Info -- EXCEPTION:\n" + e.ToString());
			}
			return strOS;
		}

		/// <summary>
		/// Timer callback: logs, then kills the current process outright, without running
		/// StopService.
		/// </summary>
		private static void TerminateProc(object sender, EventArgs e)
		{
			m_log.Write("TerminateProc --");
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		private static void m_RemoteClient_OnConnected(object sender, EventArgs e)
		{
			m_log.Write("OnConnected --");
		}

		/// <summary>
		/// Listening is restarted after each disconnect so another client can connect.
		/// </summary>
		private static void m_RemoteClient_OnDisconnected(object sender, EventArgs e)
		{
			m_log.Write("OnDisconnected --");
			m_remote_client.StartWaitConnection();
		}

		/// <summary>
		/// Replies true right away and schedules the kill on a 1000 ms timer, so the reply can go
		/// back before the process ends.
		/// </summary>
		private static bool m_RemoteClient_OnTerminate(object[] param, out object[] outparam)
		{
			outparam = null;
			m_log.Write("OnTerminate --");
			System.Timers.Timer tmr_Terminate = new System.Timers.Timer();
			tmr_Terminate.Elapsed += new System.Timers.ElapsedEventHandler(TerminateProc);
			tmr_Terminate.Interval = 1000;
			tmr_Terminate.Start();
			return true;
		}

		/// <summary>
		/// Starts from an empty array, so the client gets a zero-length array rather than null when
		/// there is no manager. The gates array itself is returned as outparam.
		/// </summary>
		private static bool m_RemoteClient_OnGetModems(object[] param, out object[] outparam)
		{
			SipGsmGate[] gates = new SipGsmGate[0];
			lock (m_lock_gtmng)
			{
				if (m_gate_manager != null)
				{
					gates = m_gate_manager.GetGates();
				}
			}
			if (CommonSettings.LogRemoting)
			{
				m_log.Write("OnGetGates -- " + gates.Length);
			}

			outparam = gates;
			return true;
		}
		
		/// <summary>
		/// Returns false if there is no manager, no first argument, or a first argument that is not
		/// a SipGsmConfig. Otherwise it returns what SaveConfig returns.
		/// </summary>
		private static bool m_RemoteClient_OnSaveProfile(object[] param, out object[] outparam)
		{
			outparam = null;
			lock (m_lock_gtmng)
			{
				if (m_gate_manager != null)
				{
					if (param.Length < 1)
					{
						return false;
					}
					
					SipGsmConfig config = param[0] as SipGsmConfig;
					if(config == null)
					{
						return false;
					}
					
					m_log.Write("OnSaveConfig -- '" + config.Imei + "'");
					
					bool ret = m_gate_manager.SaveConfig(config);

					return ret;
				}
			}
			return false;
		}

		/// <summary>
		/// ApplyCurrent runs inside the lock, so it cannot overlap disposal or a SaveConfig.
		/// </summary>
		private static bool m_RemoteClient_OnApplyCurrent(object[] param, out object[] outparam)
		{
			outparam = null;
			bool ret = false;
			lock (m_lock_gtmng)
			{
				if (m_gate_manager == null)
				{
					return false;
				}

				m_log.Write("OnApplyCurrent --");

				ret = m_gate_manager.ApplyCurrent();
			}

			return ret;
		}

		/// <summary>
		/// Reports the flag last set by CheckLic (or the initial true) as the only element.
		/// </summary>
		private static bool m_RemoteClient_OnNeedActivation(object[] param, out object[] outparam)
		{
			if (CommonSettings.LogRemoting)
			{
				m_log.Write("OnNeedActivation -- " + m_NeedShow);
			}

			object[] ret = new object[1];
			ret[0] = m_NeedShow;
			outparam = ret;
			return true;
		}


		/// <summary>
		/// Pattern shared by the provider handlers: call under the provider lock, wrap the result
		/// in a one-element array and return true. On an exception the error is logged and false is
		/// returned with outparam null.
		/// </summary>
		private static bool m_RemoteClient_OnLicenseGetInfoFromDB(object[] param, out object[] outparam)
		{
			outparam = null;
			try
			{
				LRegInfo info = null;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("OnGetInfoDB --");
					}

					info = ClientProvider.License_GetInfoFromDB();
				}
			
				object[] ret = new object[1];
				ret[0] = info;
				outparam = ret;
				return true;
			}
			catch (System.Exception e)
			{
				m_log.Write("OnLicenseGetInfoFromDB -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

		private static bool m_RemoteClient_OnLicenseGetInfoFull(object[] param, out object[] outparam)
		{
			outparam = null;
			try
			{
				LXmlFile lic = null;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("OnGetInfoFull --");
					}

					lic = ClientProvider.License_GetInfoFull();
				}
			
				object[] ret = new object[1];
				ret[0] = lic;
				outparam = ret;
				return true;
			}
			catch (System.Exception e)
			{
				m_log.Write("OnLicenseGetInfoFull -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

		/// <summary>
		/// Expects a customer Hashtable at index 0 and a product Hashtable at index 1. A wrong type
		/// throws InvalidCastException, which is caught, logged and returns false.
		/// </summary>
		private static bool m_RemoteClient_OnSystemTryConnectAServer(object[] param, out object[] outparam)
		{
			outparam = null;
			if (param == null)
			{
				return false;
			}
			if (param.Length < 2)
			{
				return false;
			}
			
			try
			{
				Hashtable hash_cust = (Hashtable)param[0];
				Hashtable hash_prod = (Hashtable)param[1];

				CAServerConnectInfo result_info = null;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("TryConnectAServer --");
					}

					result_info = ClientProvider.System_TryConnectAServer(hash_cust, hash_prod);					
				}
			
				object[] ret = new object[1];
				ret[0] = result_info;
				outparam = ret;
				return true;				
			}
			catch (System.Exception e)
			{
				m_log.Write("OnSystemTryConnectAServer -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

		/// <summary>
		/// Expects a CFileData at index 0; the save's bool result is returned in outparam.
		/// </summary>
		private static bool m_RemoteClient_OnSystemSaveLicense(object[] param, out object[] outparam)
		{
			outparam = null;
			if (param == null)
			{
				return false;
			}
			if (param.Length < 1)
			{
				return false;
			}
			
			try
			{
				CFileData zipfile_data = (CFileData)param[0];

				bool result = false;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("OnSystemSaveL --");
					}

					result = ClientProvider.System_SaveLicense(zipfile_data);
				}
			
				object[] ret = new object[1];
				ret[0] = result;
				outparam = ret;

				// Wakes the worker so CheckLic applies the new license at once instead of after
				// the rest of the refresh period.
				m_worker_event.Set();
				return true;				
			}
			catch (System.Exception e)
			{
				m_log.Write("OnSystemSaveL -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

		private static bool m_RemoteClient_OnSystemProductGetInfo(object[] param, out object[] outparam)
		{
			outparam = null;
			try
			{
				CProductInfo info = null;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("OnSystemProductGetInfo --");
					}

					info = ClientProvider.System_Product_GetInfo();
				}
			
				object[] ret = new object[1];
				ret[0] = info;
				outparam = ret;
				return true;
			}
			catch (System.Exception e)
			{
				m_log.Write("OnSystemProductGetInfo -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

		/// <summary>
		/// Returns the provider's error string as the one element, which may be null.
		/// </summary>
		private static bool m_RemoteClient_OnSystemOpenLicFile(object[] param, out object[] outparam)
		{
			outparam = null;
			if (param == null)
			{
				return false;
			}
			if (param.Length < 1)
			{
				return false;
			}
			
			try
			{
				CFileData zipfile_data = (CFileData)param[0];

				string error = null;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("OnSystemOpenLF --");
					}
				
					error = ClientProvider.System_OpenLicFile(zipfile_data);
				}

				object[] ret = new object[1];
				ret[0] = error;
				outparam = ret;
				return true;
			}
			catch (System.Exception e)
			{
				m_log.Write("OnSystemOpenL -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

		/// <summary>
		/// Index 0 and 1 must be boxed ints, since unboxing with (int) fails for any other boxed
		/// type, and index 2 must be an object array.
		/// </summary>
		private static bool m_RemoteClient_OnSystemGetActivation(object[] param, out object[] outparam)
		{
			outparam = null;
			if (param == null)
			{
				return false;
			}
			if (param.Length < 3)
			{
				return false;
			}
			
			try
			{
				int flag = (int)param[0];
				int auto = (int)param[1];
				object[] needed_params = (object[])param[2];


				string error = null;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("OnSystemGetA --");
					}
					error = ClientProvider.System_GetActivation(flag, auto, needed_params);
				}

				object[] ret = new object[1];
				ret[0] = error;
				outparam = ret;
				return true;
			}
			catch (System.Exception e)
			{
				m_log.Write("OnSystemGetA -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

		/// <summary>
		/// The provider's int result is returned unchanged as the only element.
		/// </summary>
		private static bool m_RemoteClient_OnSystemCheckDongle(object[] param, out object[] outparam)
		{
			outparam = null;
			try
			{
				int result = 0;
				lock (m_lockClientProvider)
				{
					if (CommonSettings.LogRemoting)
					{
						m_log.Write("OnSystemCheckDongle --");
					}

					result = ClientProvider.System_CheckDongle();
				}
			
				object[] ret = new object[1];
				ret[0] = result;
				outparam = ret;
				return true;
			}
			catch (System.Exception e)
			{
				m_log.Write("OnSystemCheckDongle -- EXCEPTION:\n" + e.ToString());
			}			
			return false;
		}

	}
}
