/*
 * Turns any serializable object into Base64 text through one shared BinaryFormatter, and turns
 * such text back into the object. A null object becomes an empty string, and blank text becomes
 * null, so those cases round-trip.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
namespace SipGsmServiceLib.Other
{
	public static class Serializer
	{
		private static BinaryFormatter m_BinaryFormatter = new BinaryFormatter();
		public static string Serialize(object obj)
		{
			if (obj == null)
			{
				return "";
			}
			MemoryStream memoryStream = new MemoryStream();
			string result;
			try
			{
				Serializer.m_BinaryFormatter.Serialize(memoryStream, obj);
				result = Convert.ToBase64String(memoryStream.ToArray());
			}
			finally
			{
				memoryStream.Close();
				memoryStream.Dispose();
			}
			return result;
		}
		public static object Deserialize(string str)
		{
			// Blank or whitespace-only text returns null before decoding; text that is not valid
			// Base64 throws from FromBase64String.
			if (str == null || str.Length == 0 || str.Trim().Length == 0)
			{
				return null;
			}
			object result = null;
			MemoryStream memoryStream = null;
			try
			{
				byte[] buffer = Convert.FromBase64String(str);
				memoryStream = new MemoryStream(buffer);
				result = Serializer.m_BinaryFormatter.Deserialize(memoryStream);
			}
			finally
			{
				if (memoryStream != null)
				{
					memoryStream.Close();
					memoryStream.Dispose();
				}
			}
			return result;
		}
	}
}
