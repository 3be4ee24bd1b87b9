using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace SipGsmServiceLib.Objects
{
	/// <summary>
	/// Hashes and codings of the licence format. Binary data travels as strings with one char a
	/// byte; MD5 and hex are upper-case hex digits.
	/// </summary>
	public static class Crypt
	{
		public static string GetMD5(string text)
		{
			return ToHex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));
		}

		public static string GetMD5_ASCII(string text)
		{
			return ToHex(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(text)));
		}

		public static string SToHex(string text)
		{
			return ToHex(ToBytes(text));
		}

		public static string HexToS(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return FromBytes(bytes);
		}

		public static string ToUrlB64(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		public static string FromUrlB64(string text)
		{
			string b64 = text.Replace('-', '+').Replace('_', '/');
			return FromB64(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
		}

		public static string FromB64(string text)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(text));
		}

		/// <summary>
		/// Blowfish CBC with a zero IV; the data is padded with zero bytes to whole blocks.
		/// </summary>
		public static string EncryptBFcbc(string data, string key)
		{
			return FromBytes(Blowfish(true, ToBytes(data), key));
		}

		/// <summary>
		/// The zero padding that EncryptBFcbc added is dropped from the result.
		/// </summary>
		public static string DecryptBFcbc(string data, string key)
		{
			return FromBytes(Blowfish(false, ToBytes(data), key)).TrimEnd('\0');
		}

		private static byte[] Blowfish(bool encrypt, byte[] data, string key)
		{
			CbcBlockCipher cipher = new CbcBlockCipher(new BlowfishEngine());
			cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(ToBytes(key)), new byte[8]));
			byte[] buffer = new byte[(data.Length + 7) / 8 * 8];
			Array.Copy(data, buffer, data.Length);
			for (int i = 0; i < buffer.Length; i += 8)
			{
				cipher.ProcessBlock(buffer, i, buffer, i);
			}
			return buffer;
		}

		private static byte[] ToBytes(string text)
		{
			byte[] bytes = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				bytes[i] = (byte)text[i];
			}
			return bytes;
		}

		private static string FromBytes(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder(bytes.Length);
			foreach (byte b in bytes)
			{
				sb.Append((char)b);
			}
			return sb.ToString();
		}

		private static string ToHex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "");
		}
	}
}
