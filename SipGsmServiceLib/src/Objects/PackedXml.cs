/*
 * Keeps a flat, case-insensitive table of string settings whose dotted keys map to nested node and
 * item elements in an XML file. LoadFile decrypts the file, checks that XML came out, and walks
 * the tree with ReadNode and ReadItem, joining node names into keys such as a.b.c. SaveFile sorts
 * the keys, rebuilds the same tree, pads the text with '@' and passes it through
 * Crypt.EncryptBFcbc. Both directions build the password from the same fixed start plus the values
 * HddSerial.GetHDDProperties returns, in order. FilePath must be set before either call.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace SipGsmServiceLib.Objects 
{
	/// <summary>
	/// Класс обеспечивает чтение/сохранение информации из запакованной xml структуры.
	/// Укороченные настройки. Период действия
	/// </summary>
	public class PackedXml
	{
		private string m_FilePath = "";
		/// <summary>
		/// Keys are always stored lowercased, and values are strings only, since SetValue removes
		/// an entry instead of storing null.
		/// </summary>
		private Hashtable m_ParamHash = null;
		private System.Collections.IComparer m_Comparer;
		
		public string FilePath
		{
			get { return m_FilePath; }
			set { m_FilePath = value; }
		}
		
		public PackedXml()
		{
			m_ParamHash = new Hashtable();
			m_Comparer = new KeyComparer();
		}
		
		private int GetVersion() 
		{
			// Written as the version attribute of the root element on save; on load, that
			// attribute is read back into the table under the key version.
			int version = 90527;
			return version;
		}

		public void LoadFile()
		{
			// A missing file leaves the table unchanged.
			if(!File.Exists(m_FilePath)) return;
			string xmlcode = "";
			StreamReader reader = null;
			try
			{
				// Reads at most 50000 characters in one Read call; each character is narrowed to
				// its low byte, and the bytes are decoded again as UTF-8 before decryption.
				char[] buffer = new char[50000];
				reader = new StreamReader(m_FilePath, Encoding.UTF8);
				int size = reader.Read(buffer, 0, buffer.Length);
				byte[] data = new byte[size];
				for(int i = 0; i < data.Length; ++i)
				{
					data[i] = (byte)buffer[i];
				}
				xmlcode = Encoding.UTF8.GetString(data, 0, size);
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
			}
			ArrayList hddProps = HddSerial.GetHDDProperties();
			string pass = "8191"; // Чтобы нормально работало

			string assembly = "";
			
			for(int i=0; i<hddProps.Count; i++) 
			{
				pass += "#####" + hddProps[i];
				assembly += (hddProps[i] as string) + ". ";
			}

			// The '@' characters trimmed here are the padding SaveFile adds before encrypting.
			string passed_xml = Crypt.DecryptBFcbc(xmlcode, pass);
			string xml = passed_xml.TrimEnd('@');
			// Checks that "xml" occurs within the first 11 characters, as in an XML declaration
			// (<?xml puts it at index 2). Otherwise the load stops before Clear, so the old table
			// stays as it was.
			int start = xml.IndexOf("xml");
			if(start<0 || start>10) 
			{
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(xml);

			MemoryStream stream = new MemoryStream(bytes);
			m_ParamHash.Clear();
			try
			{
				XmlTextReader nodereader = new XmlTextReader(stream);
				nodereader.DtdProcessing = DtdProcessing.Ignore;
				nodereader.XmlResolver = null;
				nodereader.WhitespaceHandling = WhitespaceHandling.None;
				nodereader.Read();
				bool has_node = false;
				// Skips to the first element, records the version of a packedfile root, and stops
				// on the first node or item so ReadNode starts exactly there.
				while( !nodereader.EOF && !has_node )
				{
					while( !nodereader.EOF && nodereader.NodeType != XmlNodeType.Element ) nodereader.Read();
					if(nodereader.EOF) break;
					switch(nodereader.Name.ToLower())
					{
						case "packedfile":
							string version = nodereader.GetAttribute("version");
							m_ParamHash["version"] = version;
							nodereader.Read();
							break;
						case "node":
						case "item":
							has_node = true;
							break;
						default:
							nodereader.Read();
							break;
					}
				}

				ReadNode(nodereader, "");

				nodereader.Close();
			}
			catch(Exception ex)
			{
				// On a parse failure, the disk property list and the decrypted text are written to
				// the common log; entries read before the failure stay in the table.
				Log.Write("PackedXml", ex.ToString());
				CommonLog.Write("lic", assembly);
				CommonLog.Write("lic", xml);
			}
		}

		private void ReadNode(XmlTextReader reader, string prefix)
		{
			// Recursive descent: each node adds its name to the prefix, e.g. node a holding node b
			// holding item c gives the key a.b.c; the end tag of a node returns to the caller.
			while(!reader.EOF) 
			{
				while( !reader.EOF && (reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement) ) reader.Read();
				if(reader.EOF) return;
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						switch(reader.Name.ToLower())
						{
							case "node":
								string targ = reader.GetAttribute("name");
								// A node without a name adds an empty segment, so its items get
								// keys like a..c.
								if(targ == null) targ = "";
								string natt = targ;
								if(prefix != string.Empty)
								{
									natt = prefix + "." + targ;
								}
								reader.Read();
								ReadNode(reader, natt);
								break;
							case "item":
								ReadItem(reader, prefix);
								break;
							default:
								break;
						}
						break;
					case XmlNodeType.EndElement:
						switch(reader.Name.ToLower())
						{
							case "node":
								reader.Read();
								return;
							case "item":
								reader.Read();
								break;
							default:
								reader.Read();
								break;
						}
						break;
					default:
						break;
				}
			}
		}

		private void ReadItem(XmlTextReader reader, string prefix)
		{
			// Items with a missing or empty key are skipped.
			string key = reader.GetAttribute("key");
			if(key == null || key == string.Empty)
			{
				reader.Read();
				return;
			}
			string val = reader.GetAttribute("value");
			// The value attribute is the default, and a CDATA section inside the item replaces it.
			// The reader is still on the item start tag, so it scans forward to the first CDATA or
			// end tag.
			if(!reader.IsEmptyElement)
			{
				XmlNodeType nodeType = reader.MoveToContent();
				if(nodeType == XmlNodeType.CDATA)
				{
					val = reader.Value;
				}
				else if(nodeType == XmlNodeType.Element)
				{
					while(reader.NodeType != XmlNodeType.CDATA && reader.NodeType != XmlNodeType.EndElement) reader.Read();
					if(reader.NodeType == XmlNodeType.CDATA)
					{
						val = reader.Value;
					}
				}
			}
			string item_name = prefix=="" ? key : prefix + "." + key;
			// The full dotted key is stored lowercased, so a later item with the same key
			// overwrites an earlier one.
			m_ParamHash[item_name.ToLower()] = val;

			reader.Read();
		}




		public void SaveFile()
		{
			ArrayList list = new ArrayList();
			foreach(DictionaryEntry entry in m_ParamHash) 
			{
				string key = entry.Key as string;
				string val = entry.Value as string;
				list.Add(new string[]{key, val});
			}
			// Case-insensitive sorting puts keys that share a dotted path next to each other, so
			// the loop can open and close node elements by comparing each key's parent path with
			// the previous one.
			list.Sort(m_Comparer);

			MemoryStream stream = new MemoryStream();
			XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("packedfile");
			writer.WriteAttributeString("version", GetVersion().ToString());

			string last_node = "";
			int opened_nodes = 0;
			for(int i=0; i<list.Count; i++) 
			{
				string key = (list[i] as string[])[0];
				string val = (list[i] as string[])[1];
				string pkey = key;
				// A key without a dot is written at root level after closing every node opened for
				// the previous path.
				int last_ch = key.LastIndexOf(".");
				if(last_ch < 0)
				{
					if(last_node != "")
					{
						string[] l_nodes = last_node.Split('.');
						for(int j=0; j<l_nodes.Length; j++) 
						{
							writer.WriteEndElement();
							opened_nodes--;
						}
					}
					last_node = "";
				}
				else
				{
					string key_node = key.Substring(0, last_ch);
					pkey = key.Remove(0, last_ch + 1);

					if(key_node.ToLower() != last_node.ToLower())
					{
						// Example with sorted keys a.b.x, a.c.y, z: a.b.x opens nodes a and b;
						// a.c.y shares only a, so the last branch closes b and opens c; z then
						// closes both remaining nodes.
						if(last_node == "" || key_node.StartsWith(last_node + "."))
						{
							// такой же узел, но есть продолжение на следующей строчке
							string tail = key_node.Remove(0, last_node.Length);
							tail = tail.TrimStart('.');
							string[] nodes = tail.Split('.');
							for(int j=0; j<nodes.Length; j++) 
							{
								writer.WriteStartElement("node");
								writer.WriteAttributeString("name", nodes[j]);
								opened_nodes++;
							}
							last_node = key_node;
						}
						else if(last_node.StartsWith(key_node + "."))
						{
							// строчка принадлежит родительскому узлу
							string tail = last_node.Remove(0, key_node.Length);
							tail = tail.TrimStart('.');
							if(last_node != "")
							{
								string[] nodes = tail.Split('.');
								for(int j=0; j<nodes.Length; j++) 
								{
									writer.WriteEndElement();
									opened_nodes--;
								}
							}
							last_node = key_node;
						}
						else
						{
							// строчка принадлежит другому узлу
							string[] ln_split = last_node.Split('.');
							string[] cn_split = key_node.Split('.');
							int dif_ind = 0;
							// dif_ind ends as the number of leading path segments both paths
							// share, compared case-insensitively.
							for(; ln_split.Length > dif_ind && cn_split.Length > dif_ind && ln_split[dif_ind].ToLower() == cn_split[dif_ind].ToLower(); dif_ind++);

							if(last_node != "")
							{
								//закрываем старые
								for(int j=dif_ind; j<ln_split.Length; j++) 
								{
									writer.WriteEndElement();
									opened_nodes--;
								}
							}
							if(key_node != "")
							{
								//открываем новые
								for(int j=dif_ind; j<cn_split.Length; j++) 
								{
									writer.WriteStartElement("node");
									writer.WriteAttributeString("name", cn_split[j]);
									opened_nodes++;
								}
							}
							last_node = key_node;
						}
					}
				}
				writer.WriteStartElement("item");
				writer.WriteAttributeString("key", pkey);
				writer.WriteCData(val);
				writer.WriteEndElement();
			}
			// Closes whatever nodes remain open before the root element is closed.
			while(opened_nodes > 0)
			{
				writer.WriteEndElement();
				opened_nodes--;
			}

			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();

			byte[] bytes = stream.ToArray();
			string buff = Encoding.UTF8.GetString(bytes);
			// Pads to at least 20000 characters, e.g. 1500 characters of XML get 18500 '@'; longer
			// text is not padded, and LoadFile trims this padding.
			buff += new string('@', Math.Max(0, 20000-buff.Length));

			ArrayList hddProps = HddSerial.GetHDDProperties();
			string pass = "8191"; // Чтобы нормально работало
			for(int i=0; i<hddProps.Count; i++) 
			{
				pass += "#####" + hddProps[i];
			}

			string encrypt_code = Crypt.EncryptBFcbc(buff, pass);

			// Пишем в файл
			StreamWriter writer2 = null;
			try
			{
				writer2 = new StreamWriter(m_FilePath, false, Encoding.UTF8);
				writer2.Write(encrypt_code);
				writer2.Flush();
			}
			finally
			{
				if(writer2 != null)
				{
					writer2.Close();
				}
			}
		}

		/// <summary>
		/// A null key is ignored, and a null value removes the key instead of storing null.
		/// </summary>
		public void SetValue(string key, string val)
		{
			if(key == null) return;
			if(val != null)
			{
				m_ParamHash[key.ToLower()] = val;
			}
			else
			{
				m_ParamHash.Remove(key.ToLower());
			}
		}

		/// <summary>
		/// Lookup lowercases the key, so it matches whatever casing was used to store it; def is
		/// returned when the key is absent.
		/// </summary>
		public string Get(string key, string def)
		{
			string val = m_ParamHash[key.ToLower()] as string;
			if(val == null) val = def;
			return val;
		}

		public string Get(string key)
		{
			return m_ParamHash[key.ToLower()] as string;
		}
	

		public class KeyComparer : IComparer 
		{
			/// <summary>
			/// Compares the key element of two key/value pairs with CaseInsensitiveComparer,
			/// matching the lowercased keys held in the table.
			/// </summary>
			int IComparer.Compare(Object x, Object y)
			{
				string xx = (x as string[])[0];
				string yy = (y as string[])[0];
				return (new CaseInsensitiveComparer()).Compare(xx, yy);
			}
		}
	}
}
