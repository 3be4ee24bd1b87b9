using System;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

using SipGsmServiceLib;

namespace SipGsmService
{
	/// <summary>
	/// The gateway service's start: runs the service until Ctrl+C (SIGINT) or Enter.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			ManualResetEvent stop = new ManualResetEvent(false);
			SipGsmServiceObject.StartService();

			Thread signal = new Thread(delegate()
			{
				UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT) });
				stop.Set();
			});
			signal.IsBackground = true;
			signal.Start();

			// A closed standard input reads as null and does not stop the service.
			Thread input = new Thread(delegate()
			{
				if (Console.In.ReadLine() != null)
				{
					stop.Set();
				}
			});
			input.IsBackground = true;
			input.Start();

			stop.WaitOne();
			SipGsmServiceObject.StopService();
		}
	}
}
