using System;
using System.Text;
using SipGsmServiceLib.Objects;

namespace SipGsmServiceLib.Activation
{
	/// <summary>
	/// Builds the registration (activation) code that the licence server binds a licence to.
	/// </summary>
	public class ActivationCode
	{
		/// <summary>
		/// The product type of System_Product_GetInfo: the base product, full and trial.
		/// </summary>
		public enum ERegMode
		{
			Base = 0,
			Full = 1,
			Trial = 2
		}

		private const int GROUP_LENGTH = 6;

		/// <summary>
		/// The code is the MD5 of the mode, hardware code, product and hardware source, read as
		/// five groups of six characters; grouped puts dashes between them.
		/// </summary>
		public string GenerateRegCode(ERegMode mode, string hwinfo, int productCode, int hwbase, bool grouped)
		{
			string hash = Crypt.GetMD5((int)mode + "#" + hwinfo + "#" + productCode + "#" + hwbase).Substring(0, 5 * GROUP_LENGTH);
			StringBuilder code = new StringBuilder();
			for (int i = 0; i < hash.Length; i += GROUP_LENGTH)
			{
				if (grouped && i > 0)
				{
					code.Append('-');
				}
				code.Append(hash, i, GROUP_LENGTH);
			}
			return code.ToString();
		}
	}
}
