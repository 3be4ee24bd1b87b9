/*
 * Reads and writes the licence-info XML file at CommonSettings.LicInfoFilepath as a flat set of
 * elements under one licinfo root. Saving turns each Hashtable entry into a child element named by
 * the key, with the value written as CDATA. Loading walks the root's children back into a
 * Hashtable supplied by the caller, parsing three known keys as integers and keeping the rest as
 * strings.
 */
using System.IO;
using System.Collections;
using System.Xml;

using SipGsmServiceLib;

namespace SipGsmServiceLib
{
	public static class DB
    {
		#region Settings
		/// <summary>
		/// Функция записи любых значений в конфигурационной файл. Пишет отразу в файл.
		/// hash - ключи/значения 
		/// 
		/// Эта функция не мержит значения со старыми из файла, а просто перезаписывает файл.
		/// </summary>
		public static void  Settings_SaveSeveralDirect(Hashtable hash )
        {
			XmlTextWriter writer = null;
            try
            {
                // A null encoding makes XmlTextWriter write UTF-8.
                writer = new XmlTextWriter(SipGsmServiceLib.Other.CommonSettings.LicInfoFilepath, null);
				writer.Formatting = System.Xml.Formatting.Indented;

				// Write the XML declaration.
				writer.WriteStartDocument();

				// Write the root element (doc).
				writer.WriteStartElement( "licinfo" );

				string key;
				string value;
                foreach (DictionaryEntry o in hash)
                {
                    key = o.Key.ToString();
                    value = o.Value.ToString();

                    // Keys become element names, so each key has to be a valid XML name; CDATA
                    // lets values hold markup characters without escaping.
                    writer.WriteStartElement(key);
                    writer.WriteCData(value);
                    writer.WriteEndElement();
                }

				writer.WriteEndElement();

				// Write the XML to file and close the writer.
				writer.WriteEndDocument();
            }
			finally
			{
				// Close in finally flushes and releases the file even if writing stops partway.
				if (writer != null)
					writer.Close();
			}
        }

		public static void  Settings_LoadSeveralDirect(Hashtable hash)
        {
            // With no file, the hash is left exactly as the caller passed it.
            if (!File.Exists(SipGsmServiceLib.Other.CommonSettings.LicInfoFilepath))
                return;
         
            // Open the document.
            XmlDocument doc = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load( SipGsmServiceLib.Other.CommonSettings.LicInfoFilepath );
            
            if (doc.ChildNodes == null)
                return;
            // A bare name matches only a top-level licinfo element.
            XmlNode rootNode = doc.SelectSingleNode("licinfo");

            if (rootNode == null)
                return;

            for (int i = 0; i < rootNode.ChildNodes.Count; i++)
            {
                XmlNode n = rootNode.ChildNodes[i];
                if (n != null)
                {
                    int intResult = 0;
                    switch (n.Name)
                    {
                        case "HWAProductCode":
                        case "HWAProductType":
                        case "HWARegistration":
                            // A missing or non-numeric value stores 0, because TryParse zeroes its
                            // output on failure. For example, "abc" gives 0 and "12" gives 12.
                            int.TryParse(n.InnerText, out intResult);
                            hash[n.Name] = intResult;
                            break;
                        default:
                            // Other elements keep their text as strings, and a repeated element
                            // name overwrites the earlier value in the hash.
                            hash[n.Name] = n.InnerText;
                            break;
                    }
                    
                }
            }
        }
		#endregion
    }
}
