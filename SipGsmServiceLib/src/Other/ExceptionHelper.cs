using System.IO;

namespace SipGsmServiceLib.Other
{
	public static class ExceptionHelper
	{
		/// <summary>
		/// Writes one exception text to the exception log.
		/// </summary>
		public static void ProcessOne(string text)
		{
			LogFile logFile = new LogFile();
			logFile.Create(Path.Combine(CommonSettings.StartUpPath, "Log"), "exception");
			logFile.Write("EXCEPTION:\n" + text);
			logFile.CloseLog();
		}
	}
}
