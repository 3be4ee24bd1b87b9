/*
 * Serializable product record; SubProducts nests further CProductInfo entries, so products can
 * form a tree of any depth.
 */
using System;

namespace SipGsmServiceLib.Activation.Classes
{
	[Serializable]
	public class CProductInfo
	{
		public int ProductCode;
		public int ProductType;
		public CProductInfo[] SubProducts;
		public string ProductName = "";
		public string ProductHint = "";
		public string ProductDescr = "";
	}
}
