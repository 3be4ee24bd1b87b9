/*
 * Wraps one named-pipe handle for overlapped I/O on either end. A server calls CreateServer, then
 * WaitForClient, exchanges data with Read and Write, and calls DisconnectClient; a client calls
 * ConnectToServer and then uses Read and Write. A zero handle means not open, and the create
 * methods refuse to run while a handle is set. Read and Write each reuse their own event and
 * overlapped structure, so each direction allows one operation at a time.
 */
using SipGsmServiceLib.Win32;
using System;
using System.Threading;
namespace SipGsmServiceLib.Remoting
{
	public class NamedPipe
	{
		/// <summary>
		/// Zero until a create call succeeds; an invalid-handle result of -1 is stored as zero.
		/// </summary>
		private IntPtr m_handle = IntPtr.Zero;
		private NativeOverlapped m_overlappedRead;
		private NativeOverlapped m_overlappedWrite;
		private ManualResetEvent m_evRead = new ManualResetEvent(false);
		private ManualResetEvent m_evWrite = new ManualResetEvent(false);
		/// <summary>
		/// Binds each event into its overlapped structure so completed reads and writes signal the
		/// event that Read and Write wait on.
		/// </summary>
		public NamedPipe()
		{
			this.m_overlappedRead.EventHandle = this.m_evRead.SafeWaitHandle.DangerousGetHandle();
			this.m_overlappedWrite.EventHandle = this.m_evWrite.SafeWaitHandle.DangerousGetHandle();
		}
		~NamedPipe()
		{
			this.m_evRead.Close();
			this.m_evWrite.Close();
		}
		/// <summary>
		/// Allows one pipe instance with 131072-byte buffers in each direction; returns false if
		/// this object already holds a handle.
		/// </summary>
		public bool CreateServer(string name)
		{
			if (this.m_handle != IntPtr.Zero)
			{
				return false;
			}
			uint dwOpenMode = 1073741827u;
			uint dwPipeMode = 6u;
			uint nMaxInstances = 1u;
			uint nOutBufferSize = 131072u;
			uint nInBufferSize = 131072u;
			uint nDefaultTimeOut = 0u;
			IntPtr lpSecurityAttributes = IntPtr.Zero;
			this.m_handle = NativeImport.CreateNamedPipe(name, dwOpenMode, dwPipeMode, nMaxInstances, nOutBufferSize, nInBufferSize, nDefaultTimeOut, lpSecurityAttributes);
			uint lastError = NativeImport.GetLastError();
			if (this.m_handle.ToInt32() == -1)
				this.m_handle = IntPtr.Zero;
			return this.m_handle != IntPtr.Zero;
		}
		public bool ConnectToServer(string name)
		{
			if (this.m_handle != IntPtr.Zero)
			{
				return false;
			}
			uint dwDesiredAccess = 3221225472u;
			uint dwShareMode = 0u;
			IntPtr lpSecurityAttributes = IntPtr.Zero;
			uint dwCreationDisposition = 3u;
			uint dwFlagsAndAttributes = 1073741824u;
			IntPtr hTemplateFile = IntPtr.Zero;
			this.m_handle = NativeImport.CreateFile(name, dwDesiredAccess, dwShareMode, lpSecurityAttributes, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
			uint lastError = NativeImport.GetLastError();
			if (this.m_handle.ToInt32() == -1)
				this.m_handle = IntPtr.Zero;
			return this.m_handle != IntPtr.Zero;
		}
		public bool WaitForClient()
		{
			if (this.m_handle == IntPtr.Zero)
			{
				return false;
			}
			// A separate local event, so the connect wait shares neither m_evRead nor m_evWrite.
			ManualResetEvent manualResetEvent = new ManualResetEvent(false);
			NativeOverlapped lpOverlapped = default(NativeOverlapped);
			lpOverlapped.EventHandle = manualResetEvent.SafeWaitHandle.DangerousGetHandle();
			bool result = NativeImport.ConnectNamedPipe(this.m_handle, ref lpOverlapped);
			// A client that connected before the call gives 535, and the event is never signalled.
			if (!result && NativeImport.GetLastError() == 535u)
			{
				return true;
			}
			// Only error 997 goes on to the wait below; any other error returns false.
			if (!result && NativeImport.GetLastError() != 997u)
			{
				return false;
			}
			uint transferred = 0u;
			int waitResult = WaitHandle.WaitAny(new WaitHandle[]
			{
				manualResetEvent
			}, -1, false);
			switch (waitResult)
			{
			case 0:
				// Once the event is signalled, the final connect status comes from
				// GetOverlappedResult without waiting further.
				result = NativeImport.GetOverlappedResult(this.m_handle, ref lpOverlapped, ref transferred, false);
				break;
			case 1:
				result = false;
				break;
			default:
				if (waitResult == WaitHandle.WaitTimeout)
				{
					result = false;
				}
				break;
			}
			return result;
		}
		public bool DisconnectClient()
		{
			return this.m_handle != IntPtr.Zero && NativeImport.DisconnectNamedPipe(this.m_handle);
		}
		public void Close()
		{
			if (this.m_handle != IntPtr.Zero)
			{
				NativeImport.CloseHandle(this.m_handle);
			}
		}
		public bool Read(byte[] buffer, int len, out int read)
		{
			return this.Read(buffer, len, out read, -1);
		}
		/// <summary>
		/// A timeout of -1 waits without limit. An immediate success returns the count at once. A
		/// wait that times out cancels pending I/O on the handle and returns false with read set to
		/// 0.
		/// </summary>
		public bool Read(byte[] buffer, int len, out int read, int timeout)
		{
			read = 0;
			if (this.m_handle == IntPtr.Zero)
			{
				return false;
			}
			uint nNumberOfBytesToRead = (uint)len;
			uint bytesRead = 0u;
			uint error = 0u;
			// Cleared before the call so a signal left from an earlier operation cannot end this
			// wait early.
			this.m_evRead.Reset();
			bool flag = NativeImport.ReadFile(this.m_handle, buffer, nNumberOfBytesToRead, ref bytesRead, ref this.m_overlappedRead);
			if (flag)
			{
				read = (int)bytesRead;
				return true;
			}
			error = NativeImport.GetLastError();
			// Only error 997 leads to waiting on the event; any other error cancels I/O and fails.
			if (error != 997u)
			{
				NativeImport.CancelIo(this.m_handle);
				return false;
			}
			if (this.m_evRead.WaitOne(timeout, false))
			{
				flag = NativeImport.GetOverlappedResult(this.m_handle, ref this.m_overlappedRead, ref bytesRead, true);
				error = NativeImport.GetLastError();
				this.m_evRead.Reset();
				read = (int)bytesRead;
			}
			else
			{
				NativeImport.CancelIo(this.m_handle);
				read = 0;
				flag = false;
			}
			return flag;
		}
		public bool Write(byte[] buffer, int len, out int written)
		{
			return this.Write(buffer, len, out written, -1);
		}
		/// <summary>
		/// Mirrors the timed Read: same event reset, the same 997 check, and on timeout pending I/O
		/// is cancelled and written is set to 0.
		/// </summary>
		public bool Write(byte[] buffer, int len, out int written, int timeout)
		{
			written = 0;
			if (this.m_handle == IntPtr.Zero)
			{
				return false;
			}
			uint nNumberOfBytesToWrite = (uint)len;
			uint bytesWritten = 0u;
			uint error = 0u;
			this.m_evWrite.Reset();
			bool flag = NativeImport.WriteFile(this.m_handle, buffer, nNumberOfBytesToWrite, ref bytesWritten, ref this.m_overlappedWrite);
			if (flag)
			{
				written = (int)bytesWritten;
				return true;
			}
			error = NativeImport.GetLastError();
			if (error != 997u)
			{
				NativeImport.CancelIo(this.m_handle);
				return false;
			}
			if (this.m_evWrite.WaitOne(timeout, false))
			{
				flag = NativeImport.GetOverlappedResult(this.m_handle, ref this.m_overlappedWrite, ref bytesWritten, true);
				error = NativeImport.GetLastError();
				written = (int)bytesWritten;
				this.m_evWrite.Reset();
			}
			else
			{
				NativeImport.CancelIo(this.m_handle);
				written = 0;
				flag = false;
			}
			return flag;
		}
	}
}
