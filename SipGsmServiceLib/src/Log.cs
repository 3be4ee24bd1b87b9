/*
 * Writes timestamped text lines to daily log files and prunes old ones. LogFile holds one
 * StreamWriter behind a lock, and every Write ends in Write(formatted, args). On the first call,
 * or when the date changes, that method closes the old writer, opens (appending) a file named from
 * the prefix plus the current date, and writes a start banner. Opening a file can also start an
 * asynchronous sweep that deletes old files and empty directories under the common log directory.
 * CommonLog, Log and TcpLog are static front ends that each lazily create their own LogFile with a
 * different file prefix in the same base directory.
 */
using System;
using System.IO;
using System.Text;

namespace SipGsmServiceLib 
{
	#region Log implementation

	/// <summary>
	/// Класс для записи лога в файл
	/// </summary>
	public class LogFile
	{
		/// <summary>
		/// Объект для записи в созданный лог
		/// </summary>
		private StreamWriter m_LogWriter;
		/// <summary>
		/// Дата и время создания лога
		/// </summary>
		private DateTime m_LogDateTime = DateTime.MinValue;
		/// <summary>
		/// Объект для синхронизации потоков
		/// </summary>
		private object m_LockObject = new object();

		/// <summary>
		/// Базовая директория для сохранения логов
		/// </summary>
		private string m_BaseRoot = "";
		/// <summary>
		/// Базовая поддиректория для сохранения логов
		/// </summary>
		private string m_FileName = "";

		/// <summary>
		/// Записывать ли id потоков
		/// </summary>
		private bool m_WriteThreads = true;
		/// <summary>
		/// When true, each line carries the thread id column; it is read on every write, so a
		/// change applies from the next line.
		/// </summary>
		public bool WriteThreads
		{
			get { return m_WriteThreads; }
			set { m_WriteThreads = value; }
		}

		/// <summary>
		/// Чистить ли логи
		/// </summary>
		private bool m_ClearOnOpen = true;
		/// <summary>
		/// When true, every new file opened (the first write and each date change) also starts the
		/// cleanup sweep.
		/// </summary>
		public bool ClearOnOpen
		{
			get { return m_ClearOnOpen; }
			set { m_ClearOnOpen = value; }
		}

		/// <summary>
		/// Деллегат для очистки директории
		/// </summary>
		private MethodInvokerSimple h_Clear;

		public LogFile()
		{
			// Wrapped in a delegate so OpenLog can run the sweep with BeginInvoke on a thread-pool
			// thread instead of inside the caller's lock.
			h_Clear = new MethodInvokerSimple(Log_OnClear);
		}

		/// <summary>
		/// Only records the directory and name prefix; no file is opened until the first write. If
		/// this is never called, both stay empty, the open inside Write fails, its exception is
		/// swallowed, and nothing is written.
		/// </summary>
		public void Create(string dir, string name)
		{
			m_BaseRoot = dir;
			m_FileName = name;
		}

		private void Log_OnClear()
		{
			ClearLogs();
		}
		/// <summary>
		/// Очистка логов
		/// </summary>
		private void ClearLogs()
		{
			// Sweeps the shared base directory from settings, not this instance's m_BaseRoot, so
			// every log prefix in that tree is pruned by the same day limit.
			string path = SipGsmServiceLib.Other.CommonSettings.BaseLogDir;
			ClearRecursive(path, SipGsmServiceLib.Other.CommonSettings.LogMaxDays);
		}
		/// <summary>
		/// Рекурсивная очистка лог. файлов и директорий
		/// </summary>
		/// <param name="path"></param>
		private void ClearRecursive(string path, int storedays)
		{
			try
			{
				if(!System.IO.Directory.Exists(path))
				{
					return;
				}

				string[] files = System.IO.Directory.GetFiles(path);

				// Проверяем файлы
				for(int i=0; i<files.Length; i++) 
				{
					try
					{
						DateTime w_time = System.IO.File.GetLastWriteTime(files[i]);
						// Age is measured from the last write time: with storedays 7, a file last
						// written 7.5 days ago is deleted and one written 6.9 days ago is kept.
						if((DateTime.Now-w_time).TotalDays >= storedays)
						{
							System.IO.File.Delete(files[i]);
						}
					}
					catch(Exception ex)
					{
						// A failure on one file is logged and the loop goes on with the next file.
						Write(ex.ToString());
					}
				}

				string[] directories = System.IO.Directory.GetDirectories(path);

				// Проверяем директории
				for(int i=0; i<directories.Length; i++) 
				{
					try
					{						
						ClearRecursive(directories[i], storedays);
					}
					catch(Exception ex)
					{
						Write(ex.ToString());
					}
				}

				// Если в директории не осталось файлос/директорий, то удаляем ее
				{
					// Counts are taken again after the deletions and the recursion, so a directory
					// emptied by this pass is removed in the same pass; this also applies to the
					// starting directory itself.
					int files_count = System.IO.Directory.GetFiles(path).Length;
					int dirs_count = System.IO.Directory.GetDirectories(path).Length;

					if(files_count+dirs_count <= 0)
					{
						try
						{
							System.IO.Directory.Delete(path, true);
						}
						catch(Exception ex)
						{
							Write(ex.ToString());
						}
					}
				}
			}
			catch(Exception ex) 
			{
				Write(ex.ToString());
			}
		}


		/// <summary>
		/// Открытие лога
		/// </summary>
		/// <returns></returns>
		public StreamWriter OpenLog()
		{
			// Takes the same lock as Write and CloseLog; Monitor locks are reentrant, so the
			// nested call from Write's locked block does not deadlock.
			lock(m_LockObject)
			{
				DateTime dt = DateTime.Now;
				// Returns a new writer only while no writer is held; Write calls CloseLog first,
				// which clears m_LogWriter, so this branch is taken there.
				if(m_LogWriter == null)
				{
					//Директория логов

					if(m_ClearOnOpen) 
					{
						int async = 7;

						if(async>0) 
						{
							// The local is positive, so the sweep always goes through BeginInvoke
							// and the open does not wait for it to finish.
							h_Clear.BeginInvoke(null, null);
						}
						else 
						{
							h_Clear.Invoke();
						}
					}

					System.IO.Directory.CreateDirectory(m_BaseRoot);
						
					// Appends to the file for the current day (prefix, the date as year-month-day,
					// then .log), so reopening on the same day continues the same file.
					StreamWriter sw = new StreamWriter(Path.Combine(m_BaseRoot, m_FileName+dt.ToString("yyyy-MM-dd")+".log"), true, Encoding.Default);
					return sw;
				}
				else return null;
			}
		}

		/// <summary>
		/// Закрытие лога
		/// </summary>
		public void CloseLog()
		{
			lock(m_LockObject)
			{
				// Writes the end banner, then flushes and closes. Clearing the field is what lets
				// OpenLog create a new writer later, and a second call does nothing.
				if(m_LogWriter != null)
				{
					m_LogWriter.WriteLine("--------------------------------------------------------------------------------------------");
					m_LogWriter.WriteLine("-------------- End log ---------------------------------------------------------------------");
					m_LogWriter.WriteLine("--------------------------------------------------------------------------------------------");

					m_LogWriter.Flush();
					m_LogWriter.Close();
					m_LogWriter = null;
				}
			}
		}


		/// <summary>
		/// Запись в лог от отправителя
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="Message"></param>
		public void Write(string Sender, string Message)
		{
			try
			{
				// The thread id is left-padded with spaces to 7 characters, e.g. 1234 becomes
				// three spaces then 1234, so columns line up; longer ids are kept whole.
				string thrid = AppDomain.GetCurrentThreadId().ToString();
				if(thrid.Length < 7) thrid = new string(' ', 7-thrid.Length) + thrid;
				string t = DateTime.Now.ToString("HH:mm:ss:fff");
				string format = "";
				object[] arr = null;

				if(m_WriteThreads)
				{
					format = "{0} {1}   {2} - {3}";
					arr = new object[]{t, thrid, Sender, Message};
				}
				else
				{
					format = "{0}   {1} - {2}";
					arr = new object[]{t, Sender, Message};
				}
				// Message is passed as an argument, not as part of the format, so braces inside it
				// are written literally.
				Write(format, arr);
			}
			catch { }
                        
		}

		
		/// <summary>
		/// Запись в лог
		/// </summary>
		/// <param name="Message"></param>
		public void Write(string Message)
		{
			try
			{
						
				string thrid = AppDomain.GetCurrentThreadId().ToString();
				if(thrid.Length < 7) thrid = new string(' ', 7-thrid.Length) + thrid;
				string t = DateTime.Now.ToString("HH:mm:ss:fff");

				string format = "";
				object[] arr = null;

				if(m_WriteThreads)
				{
					format = "{0} {1}   {2}";
					arr = new object[]{t, thrid, Message};
				}
				else
				{
					format = "{0}   {1}";
					arr = new object[]{t, Message};
				}
				Write(format, arr);
			}
			catch { }
		}
		
		
		/// <summary>
		/// Запись в лог
		/// </summary>
		/// <param name="formatted"></param>
		/// <param name="args"></param>
		public void Write(string formatted, object[] args)
		{
			try
			{
				DateTime now = DateTime.Now;
				DateTime logdatetime = m_LogDateTime.Date;
				// Double-checked: the unlocked test lets most writes skip this lock. The test is
				// repeated inside the lock so that two threads crossing a date change reopen the
				// file only once.
				if(logdatetime.CompareTo(now.Date)!=0 || m_LogWriter==null)
				{
					lock(m_LockObject)
					{
                        			logdatetime = m_LogDateTime.Date;
                        			if(logdatetime.CompareTo(now.Date)!=0 || m_LogWriter==null)
						{
							// Close comes before open because OpenLog returns a writer only when
							// m_LogWriter is null. The stored time becomes the date that later
							// writes compare against.
							CloseLog();
							m_LogWriter = OpenLog();
							m_LogDateTime = now;
							m_LogWriter.WriteLine("--------------------------------------------------------------------------------------------");
							m_LogWriter.WriteLine("-------------- Start log -------------------------------------------------------------------");
							m_LogWriter.WriteLine("--------------------------------------------------------------------------------------------");

							m_LogWriter.Flush();
						}
					}
				}
		
				// Writes take the open and close lock too, so a reopen at a day change never
				// closes the writer under a write.
				lock(m_LockObject)
				{
					// Any exception here, including a null writer after a failed open, is
					// swallowed by the outer catch, so logging does not throw to the caller.
					m_LogWriter.WriteLine(formatted, args);
					m_LogWriter.Flush();                
				}
                        

			}
			catch { }
		}
	}

	/// <summary>
	/// Общий лог
	/// </summary>
	public class CommonLog
	{
		private static LogFile m_Log;
		private static object m_LockObject = new object();
		private static string m_BaseRoot = "Log";
		private static string m_BaseSubDir = "Common";
		private static string m_BasePrefix = "cmn_";
		private static string m_ConfigRoot = "LOG_root";
		private static string m_ConfigSubDir = "LOG_common";
		private static string m_ConfigPrefix = "LOGpref_common";

		private CommonLog()
		{
		}

		public static void Write(string Sender, string Message)
		{
			// The static lock serializes lazy creation and writes for this log; the LogFile's own
			// lock still guards the date-change reopen.
			lock(m_LockObject)
			{
				if(m_Log == null)
				{
					m_Log = new LogFile();
					// When logging is disabled, Create is skipped, leaving the directory empty, so
					// writes fail inside LogFile and are dropped.
					if(SipGsmServiceLib.Other.CommonSettings.LogEnable)
					{
						m_Log.Create(SipGsmServiceLib.Other.CommonSettings.BaseLogDir, m_BasePrefix);
					}
				}
				m_Log.Write(Sender, Message);
			}
		}

		public static void CloseLog()
		{
			lock(m_LockObject)
			{
				if(m_Log != null)
				{
					// Dropping the instance makes the next Write create a new LogFile and read
					// LogEnable and BaseLogDir again.
					m_Log.CloseLog();
					m_Log = null;
				}
			}
		}
	}

	/// <summary>
	/// Лог исключений
	/// </summary>
	public class Log
	{
		private static LogFile m_Log;
		private static object m_LockObject = new object();
		private static string m_BaseRoot = "Log";
		private static string m_BaseSubDir = "Exception";
		private static string m_BasePrefix = "exc_";
		private static string m_ConfigRoot = "LOG_root";
		private static string m_ConfigSubDir = "LOG_common";
		private static string m_ConfigPrefix = "LOGpref_common";

		private Log()
		{
		}

		/// <summary>
		/// Same pattern as CommonLog, with its own lock and instance and the exc_ prefix.
		/// </summary>
		public static void Write(string Sender, string Message)
		{
			lock(m_LockObject)
			{
				if(m_Log == null)
				{
					m_Log = new LogFile();
					if(SipGsmServiceLib.Other.CommonSettings.LogEnable)
					{
						m_Log.Create(SipGsmServiceLib.Other.CommonSettings.BaseLogDir, m_BasePrefix);
					}
				}
				m_Log.Write(Sender, Message);
			}
		}

		public static void CloseLog()
		{
			lock(m_LockObject)
			{
				if(m_Log != null)
				{
					m_Log.CloseLog();
					m_Log = null;
				}
			}
		}
	}

	/// <summary>
	/// Лог tcp
	/// </summary>
	public class TcpLog
	{
		private static LogFile m_Log;
		private static object m_LockObject = new object();
		private static string m_BaseRoot = "Log";
		private static string m_BaseSubDir = "Tcp";
		private static string m_BasePrefix = "tcp_";
		private static string m_ConfigRoot = "LOG_root";
		private static string m_ConfigSubDir = "LOG_tcp";
		private static string m_ConfigPrefix = "LOGpref_tcp";

		private TcpLog()
		{
		}

		/// <summary>
		/// Same pattern, but it writes through the single-argument Write, so lines have no sender
		/// column.
		/// </summary>
		public static void Write(string Message)
		{
			lock(m_LockObject)
			{
				if(m_Log == null)
				{
					m_Log = new LogFile();
					if(SipGsmServiceLib.Other.CommonSettings.LogEnable)
					{
						m_Log.Create(SipGsmServiceLib.Other.CommonSettings.BaseLogDir, m_BasePrefix);
					}
				}
				m_Log.Write(Message);
			}
		}

		public static void CloseLog()
		{
			lock(m_LockObject)
			{
				if(m_Log != null)
				{
					m_Log.CloseLog();
					m_Log = null;
				}
			}
		}
	}

	#endregion



}
