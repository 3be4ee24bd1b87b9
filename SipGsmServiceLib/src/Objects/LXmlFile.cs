/*
 * Turns an encrypted, hardware-bound license file into registration and license objects and
 * renders them as HTML or plain text. LoadFromFile or LoadFromArray pass the bytes to DecryptInfo,
 * first with the caller's code and then with hardware codes from WMI. The decrypted XML goes to
 * FillObjects, which builds an LRegistration and a sorted LLicenseCollection and calls
 * FillLicenseParams for each license's nested parameter XML. FillCurrent then sums the limits of
 * active licenses into CurrentParams, which GetLicenseHtmlDescription reads, so it must run after
 * FillObjects. LLicenseCollection keeps licenses in an ordered list plus a hash keyed by Id.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Drawing=System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Management;
using Microsoft.Win32;

namespace SipGsmServiceLib.Objects
{
	using System;

	using SipGsmServiceLib.Other;
	
	#region XmlFile

	/// <summary>
	/// Holds the state of one loaded license file. Licenses and CurrentParams stay null until a
	/// load succeeds, and Registration stays null until then unless InitStartupProductRegistration
	/// creates it.
	/// </summary>
	[Serializable()] 
	public class LXmlFile
	{
		/// <summary>
		/// Decrypted license XML, set only at the end of a successful LoadFromArray, so it keeps
		/// its old value after any failed load.
		/// </summary>
		string m_XmlText				=	"";

		LRegistration
			m_Registration				=	null;

		LLicenseCollection
			m_Licenses					=	null;

		LLicensedParams
			m_CurrentParams				=	null;
		IDateObtainer
			m_DbDateLink;
		bool
			usedemo;

		public LRegistration Registration
		{
			get{return m_Registration;}
		}

		public LLicenseCollection Licenses
		{
			get{return m_Licenses;}
		}

		public LLicensedParams CurrentParams
		{
			get{return m_CurrentParams;}
		}

	
		public string XmlText
		{
			get{return m_XmlText;}
		}

		public void SetDB(IDateObtainer db)
		{
			m_DbDateLink=db;
		}

		/// <summary>
		/// Creates a registration only when none exists, so it never overwrites loaded data.
		/// FillObjects later replaces m_Registration with a new object, so these values last only
		/// until a license is loaded.
		/// </summary>
		public void InitStartupProductRegistration(int productid,int producttype,string productname)
		{
			if(m_Registration==null)
			{
				m_Registration						=	new LRegistration();
				m_Registration.GeneralProductCode	=	productid;
				m_Registration.GeneralProductType	=	producttype;
				m_Registration.GeneralProductName	=	productname;
			}
		}

		/// <summary>
		/// Builds the HTML by appending localized lines, each ended by pgh. Mode 0 adds the license
		/// list and mode 1 the summed current limits; mode 2 adds the activation code, the limits
		/// and a titled list. Any other value gives only the registration part. Any exception, for
		/// example a null registration, or a null CurrentParams before FillCurrent has run, is
		/// logged and yields the text EMPTY!!!.
		/// </summary>
		public string GetLicenseHtmlDescription(int mode)
		{
			DateTime
				dtcur=DateTime.Now;
			try
			{
				string
					result="",
					licenseheader="activation.licenseinfo.",
					pgh="<br>\r\n",
					line=""
					;
			
					//====================================================================
					LRegistration
						reg		=	m_Registration;
					bool
						activeenbles=true;

					line=LangHash.Get(licenseheader+"regnum","Регистрационный номер: {0}");
					line=String.Format(line,reg.Serial);
					result+=line+pgh;

					if(mode==2)
					{
						// Upper-cases the code and strips dashes and spaces, then walks from the
						// end so that each insertion does not shift the positions still to be
						// checked. Example: an 18-character code gets dashes at 12 and then 6,
						// giving three groups of six; a 20-character code gives groups of 6, 6 and
						// 8.
						string
							acode=reg.ActivationCode.ToUpper().Replace("-","").Replace(" ","");
						for(int i=acode.Length-3;i>=3;i--)
							if(i%6==0)
							acode=acode.Insert(i,"-");

						line=LangHash.Get(licenseheader+"acode","Активационный код: {0}");
						line=String.Format(line,acode);
						result+=line+pgh;
					}


					// Deleted takes precedence over blocked. Either one replaces the hardware
					// binding line and, through activeenbles, hides all limits and licenses.
					if(reg.IsDeleted)
					{
						line=LangHash.Get(licenseheader+"regdeleted","Регистрация удалена. Обратитесь к менеджеру.");
						result+=line+pgh;
						activeenbles=false;
					}
					else if(reg.IsBlocked)
					{
						line=LangHash.Get(licenseheader+"regblocked","Регистрация заблокирована. Обратитесь к менеджеру.");
						result+=line+pgh;
						activeenbles=false;
					}
					else
					{
						// HWType 11 selects the dongle wording, including the number when
						// DongleId9 is non-empty; every other value gets the computer binding
						// line.
						switch(reg.HWType)
						{
							case 11:
								if(reg.DongleId9!="")
								{
									line=LangHash.Get(licenseheader+"hwbase_dongle","Привязка к ключу защиты №{0}");
									line=String.Format(line,reg.DongleId9);
								}
								else
								{
									line=LangHash.Get(licenseheader+"hwbase_dongleinstead","Привязка к компьютеру, но фактически к текущему ключу защиты");
									line=String.Format(line,reg.DongleId9);
								}
								result+=line+pgh;
								break;
							default:
								line		=	LangHash.Get(licenseheader+"hwbase_computer","Привязка к компьютеру");
								result+=line+pgh;
								break;
						}
					}

					line=LangHash.Get(licenseheader+"companyname","Зарегистрировано на «{0}»");
					line=String.Format(line,reg.CompanyName);
					result+=line+pgh;

			
					// City, phone and email are joined with commas into one indented line,
					// skipping empty ones; if all three are empty, the line is left out.
					string
						subline="";

					if(reg.CompanyCity!="")
					{
						if(subline!="")
							subline+=", ";


						line	=	LangHash.Get(licenseheader+"companycity","г. {0}");
						line=String.Format(line,reg.CompanyCity);
						subline+=line;
					}				
			
					if(reg.CompanyPhone!="")
					{
						if(subline!="")
							subline+=", ";
						
						line	=	LangHash.Get(licenseheader+"companyphone","тел. {0}");
						line=String.Format(line,reg.CompanyPhone);
						subline+=line;
					}
			
					if(reg.CompanyEmail!="")
					{
						if(subline!="")
							subline+=", ";
						
						line	=	LangHash.Get(licenseheader+"companyemail","{0}");
						line=String.Format(line,reg.CompanyEmail);
						subline+=line;
					}
			
					if(subline!="")
						result+="&nbsp;&nbsp;&nbsp; "+subline+pgh;


					if(activeenbles)
					{
						if(mode==1 || mode==2)
						{
							result+=pgh;

							line=LangHash.Get(licenseheader+"license_currentlimit","Текущие ограничения:");
							result+=line+pgh;

							result+="<font style=\"color:#888888\">";

							subline="&nbsp;&nbsp;&nbsp;  — &nbsp; ";
							line=LangHash.Get(licenseheader+"license_linecount","Количество каналов: {0}");
							// Shows the total that FillCurrent summed over all active licenses,
							// not the value of any single license.
							line=String.Format(line,CurrentParams.LineCount);
							result+=subline+line+pgh;

							result+="</font>";
						}
				
						if(mode==0 || mode==2)
						{
							result+=pgh;
					
							if(mode==2)
							{
								line=LangHash.Get(licenseheader+"license_alllist","Список всех лицензий:");
								result+=line+pgh;
							}
				
							for(int i=0;i<m_Licenses.Count;i++)
							{
								LLicense
									lic=m_Licenses[i];

								// Deleted licenses are skipped entirely; blocked ones get a
								// different colour and a blocked note instead of parameters.
								if(!lic.IsDeleted)
								{
									if(lic.IsBlocked)
										result+="<font style=\"color:#AF440A\">";
									else 
										result+="<font style=\"color:#000000\">";

									result+=lic.ProductName;
									result+="::";
						
									// Each type id maps to a localization key, with two ids
									// sharing a key except 121. An unknown id looks up
									// licname.<id> with an empty fallback, so an unmapped type
									// prints no type name.
									switch(lic.TypeId)
									{
										case 111:
										case 131:
											line=LangHash.Get(licenseheader+"licname.general","Основная");
											break;
										case 112:
										case 132:
											line=LangHash.Get(licenseheader+"licname.extended","Дополнительная");
											break;
										case 113:
										case 133:
											line=LangHash.Get(licenseheader+"licname.temporarily","Временная");
											break;
										case 114:
										case 134:
											line=LangHash.Get(licenseheader+"licname.update","Абонемент обновлений");
											break;
										case 121:
											line=LangHash.Get(licenseheader+"licname.test","Тестовая");
											break;
										default:
											string
												defidkey=lic.TypeId.ToString();
											line=LangHash.Get(licenseheader+"licname."+defidkey,"");
											break;
									}

									result+=line+"  ";
									result+=lic.Name;
									result+="&nbsp;&nbsp; ";
									result+=pgh;

									if(lic.IsBlocked)
									{
										subline="&nbsp;&nbsp;&nbsp; ";
										line=LangHash.Get(licenseheader+"licenseblocked","Лицензия заблокирована.");
										result+=subline+line+pgh;
									}
									else if(!lic.LicenseParams._SuccessFilled)
									{
										// Reached when the parameter XML was empty or failed to
										// parse, because FillLicenseParams then leaves
										// _SuccessFilled false.
										subline="&nbsp;&nbsp;&nbsp; ";
										line=LangHash.Get(licenseheader+"licenseerror","Лицензия имеет ошибочный формат.");
										result+=subline+line+pgh;
									}
									else
									{
										result+="</font><font style=\"color:#888888\">";

										subline="&nbsp;&nbsp;&nbsp;  — &nbsp; ";
										// The line count is printed for main licenses even when it
										// is zero, and for other licenses only when it is
										// positive. The period line can appear only inside this
										// branch.
										if(lic.TypeIsMain ||
											lic.LicenseParams.LineCount>0)
										{
											line=LangHash.Get(licenseheader+"license_linecount","Количество каналов: {0}");
											line=String.Format(line,lic.LicenseParams.LineCount);
											result+=subline+line+pgh;

											if(lic.LicenseParams.Periodical)
											{
												string
													dtformat=LangHash.Get(licenseheader+"dateformat","dd.MM.yyyy");
												line=LangHash.Get(licenseheader+"license_period","Ограничение по времени: {0} - {1}");
												// Dates use the localized dateformat pattern,
												// falling back to dd.MM.yyyy.
												line=String.Format(line,lic.LicenseParams.PeriodStart.ToString(dtformat),lic.LicenseParams.PeriodStop.ToString(dtformat));
												result+=subline+line+pgh;
											}
										}
									}
							
									if(lic.IsBlocked)
										result+="</font>";
							
									result+=pgh;
								}
							}	
						}
					}





				return result;
			}
			catch(Exception ex)
			{
				Log.Write("LXmlFile",ex.ToString());
			}
			return "EMPTY!!!";
		}

		/// <summary>
		/// true renders mode 1 (current limits) and false renders mode 0 (license list).
		/// </summary>
		public string GetLicenseHtmlDescription(bool current)
		{
			return GetLicenseHtmlDescription(current?1:0);
		}

		/// <summary>
		/// Parses the given XML directly, without decryption, and replaces the loaded registration
		/// and licenses before rendering. It returns ERROR! when parsing fails, and the previous
		/// state is kept.
		/// </summary>
		public string GetLicenseHtmlDescription(string licensexml, bool current)
		{
			if(!FillObjects(licensexml))
				return "ERROR!";
			else
			{
				FillCurrent();

				return GetLicenseHtmlDescription(current);
			}			
		}

		/// <summary>
		/// Full description, mode 2.
		/// </summary>
		public string GetLicenseHtmlDescription()
		{
			return GetLicenseHtmlDescription(2);
		}



		/// <summary>
		/// Each text variant renders the matching HTML and strips it with FromXmlToText, so error
		/// strings such as EMPTY!!! pass through unchanged.
		/// </summary>
		public string GetLicenseTextDescription(bool current)
		{
			string licensehtml=GetLicenseHtmlDescription(current);
			return FromXmlToText(licensehtml);
		}

		public string GetLicenseTextDescription(string licensexml, bool current)
		{
			string licensehtml=GetLicenseHtmlDescription(licensexml, current);
			return FromXmlToText(licensehtml);
		}

		public string GetLicenseTextDescription()
		{
			string licensehtml=GetLicenseHtmlDescription();
			return FromXmlToText(licensehtml);
		}


		/// <summary>
		/// Replaces non-breaking space entities with spaces and the indented dash marker with a
		/// plain dash, then removes every tag. The regex matches one or more '&lt;', the tag body,
		/// and one or more '&gt;'. Example: "a&lt;br&gt;\r\nb" becomes "a\r\nb", so line breaks
		/// survive only through the CR LF that follows each br.
		/// </summary>
		string FromXmlToText(string html)
		{
			html=html.Replace("&nbsp;"," ");
			html=html.Replace("  —"," -");
			string pat=@"(<+[^>]+)(>)+";
			html=System.Text.RegularExpressions.Regex.Replace(html,pat,"");
			return html;
		}


		/// <summary>
		/// Reason for the last DecryptInfo failure: 3 for an outer MD5 mismatch, 4 for an inner MD5
		/// mismatch, 5 for any exception, and 0 while the method runs. LoadFromArray returns it
		/// when every key fails.
		/// </summary>
		int
			decrypterrormode=0;
		/// <summary>
		/// Decodes base64 into a UTF-8 string and moves its last three characters to the front. It
		/// checks the first 16 characters, passed through Crypt.SToHex, against Crypt.GetMD5 of the
		/// rest. The rest is decrypted with Crypt.DecryptBFcbc, keyed by the MD5 of hwcode, then
		/// its hex form is unmasked and checked again before a final decryption keyed by hwcode
		/// itself. result is written only after both checks pass.
		/// </summary>
		public bool DecryptInfo(string cryptcontent, string hwcode, ref string result)
		{
			this.decrypterrormode=0;
			try
			{
				string
					rawcontent				=	Encoding.UTF8.GetString(Convert.FromBase64String(cryptcontent));
				
				// Rotation example: if the decoded text ends in "ABC", those three characters
				// become its first three, and the 16-character check block is read from the start
				// of the rotated text.
				string
					project_part0			=	(rawcontent.Substring(rawcontent.Length-3,3)+rawcontent.Remove(rawcontent.Length-3,3)),
					datablock				=	Crypt.SToHex(project_part0.Substring(0,16));

				rawcontent					=	project_part0.Remove(0,16);
				string
					rawmd5					=	Crypt.GetMD5(rawcontent);

				if(rawmd5!=datablock)
				{
					this.decrypterrormode=3;
					return false;
				}

				string
					hw_part1				=	Crypt.GetMD5(hwcode),
					base_part2				=	Crypt.DecryptBFcbc(rawcontent,hw_part1);


				// The first 8 hex digits form a repeating key, and each following digit is XORed
				// with key digit i%8. Both digits are 0 to 15, so each XOR yields exactly one hex
				// digit and the output is as long as base_part1. Example: digit A (10) with key
				// digit 3 gives 9.
				string
					base_hex				=	Crypt.SToHex(base_part2),
					base_part0				=	base_hex.Substring(0,8),
					base_part1				=	base_hex.Remove(0,8);

				StringBuilder
					sb_part2				=	new StringBuilder();

				int
					hexByteNum1				=	0,
					hexByteNum2				=	0;

				for(int i=0;i<base_part1.Length;i++)
				{
					hexByteNum1				=	Int32.Parse(base_part1.Substring(i,1),System.Globalization.NumberStyles.HexNumber);
					hexByteNum2				=	Int32.Parse(base_part0.Substring(i%base_part0.Length,1),System.Globalization.NumberStyles.HexNumber);

					int
						outInt				=	hexByteNum1 ^ hexByteNum2;

					sb_part2.Append(outInt.ToString("X"));
				}

				// The unmasked text starts with 32 characters that must equal Crypt.GetMD5 of the
				// remainder after Crypt.HexToS; a mismatch means the key or the data does not fit.
				string
					rawfindmd5				=	sb_part2.ToString(),
					md5result				=	rawfindmd5.Substring(0,32),
					rawbase					=	rawfindmd5.Remove(0,32),
					realbase				=	Crypt.HexToS(rawbase),
					realmd5					=	Crypt.GetMD5(realbase);

				if(realmd5!=md5result)
				{
					this.decrypterrormode=4;
					return false;
				}

				string
					finalresult				=	Crypt.DecryptBFcbc(realbase,hwcode);

				result						=	finalresult;
				return true;
			}
			catch
			{
				// Bad base64, strings too short for Substring or Remove, and exceptions from Crypt
				// all end here as mode 5.
				this.decrypterrormode=5;
				return false;
			}
		}

		/// <summary>
		/// Streams the XML once, collecting every pr element as a prefixed key and a value decoded
		/// by Crypt.FromB64, then maps the keys to fields in a second pass. Nothing is assigned to
		/// m_Registration or m_Licenses until both passes succeed. A bad number, date or Guid
		/// therefore logs, returns false and leaves the previous objects intact.
		/// </summary>
		private bool FillObjects(string licensexml)
		{
			XmlTextReader
				tr=null;

			Hashtable
				prlist=new Hashtable();

			ArrayList
				pr=new ArrayList();

			try
			{
				MemoryStream
					ms=new MemoryStream(Encoding.UTF8.GetBytes(licensexml));
				if(ms==null)
					return false;
			
				
				double
					lmf_version		=	0;

				tr				=	new XmlTextReader(ms);
				tr.WhitespaceHandling=WhitespaceHandling.None;

				int
					deeplevel=0;

				ArrayList
					partlist		=	new ArrayList();

				string
					prefix			=	"";


				// partlist is a stack of open non-empty elements, so an end tag can tell which
				// element closes and clear the prefix that registration or license set.
				while(!tr.EOF)
				{
					bool
						session=tr.Read();
					XmlNodeType
						xmlnt=tr.NodeType;

					switch(xmlnt)
					{
						case XmlNodeType.Element:
						{
							string
								nextpart=tr.Name;
							switch (nextpart) 
							{
								case "licensefile":
									string
										vsr=tr.GetAttribute("version");
									if(vsr!=null)
										Double.TryParse(vsr,System.Globalization.NumberStyles.Any,null,out lmf_version);
									break;

								case "registration":
									prefix="reg.";
									break;

								// A license with index 2 gives the prefix "lic.2."; without an
								// index the prefix is "lic.", and its keys then lack a numeric
								// part, so the second pass ignores them.
								case "license":
									string
										tmpindex = tr.GetAttribute("index");
									if(tmpindex==null)
										tmpindex="";
									else
										tmpindex+=".";

									prefix="lic."+tmpindex;
									break;

								case "pr":
									string
										pr_key	= tr.GetAttribute("key");
									string	
										pr_val	= tr.GetAttribute("value");
									if(pr_val!=null)
									{
										pr_val=Crypt.FromB64(pr_val);

										// pr keeps every pair in document order, so a repeated key
										// is applied again later and the last value wins.
										prlist[prefix+pr_key]=pr_val;
										pr.Add(new object[2]{prefix+pr_key,pr_val});
									}
									break;
							}

							// Self-closing elements produce no EndElement node, so only non-empty
							// ones are pushed; otherwise the stack would grow without a matching
							// pop.
							if(!tr.IsEmptyElement)
							{
								deeplevel++;
								partlist.Add(nextpart);
							}
						}
						break;

						case XmlNodeType.EndElement:
						{
							string
								lastpart=(string)(partlist[partlist.Count-1]);
							switch (lastpart) 
							{
								case "registration":
									prefix="";
									break;

								case "license":
									prefix="";
									break;
							}
							partlist.RemoveAt(partlist.Count-1);
							deeplevel--;
						}
						break;
					}


				}



				LRegistration
					reg			=	new LRegistration();
				Hashtable
					licensehash	=	new Hashtable();
				

				for(int i=0;i<pr.Count;i++)
				{
					object[]
						prpair	=	(pr[i] as object[]);

					string
						prkey	=	(string)prpair[0];
					string
						prval	=	(string)prpair[1];

					// Splits at the first dot: "reg.companyname" gives "reg" and "companyname",
					// while "lic.2.name" gives "lic" and "2.name", which is split again into index
					// 2 and field "name". Keys without a dot, or with any other head, are skipped.
					int
						tmpmedian=prkey.IndexOf(".");

					if(tmpmedian>=0)
					{
						string
							prl1=prkey.Substring(0,tmpmedian),
							prl2=prkey.Remove(0,tmpmedian+1);
						
						int
							licindex=-1;

						switch(prl1)
						{
							case "reg":
								switch(prl2)
								{
									case "regcode":
										reg.Serial=Int32.Parse(prval);
										break;

									case "activationcode":
										reg.ActivationCode=prval;
										break;

									case "startperiod":
										// Period dates must be yyMMdd, while activation and
										// creation dates need dd.MM.yyyy HH:mm:ss; a value in
										// another format throws and fails the whole parse.
										reg.StartPeriod=DateTime.ParseExact(prval,"yyMMdd",null);
										break;

									case "stopperiod":
										reg.StopPeriod=DateTime.ParseExact(prval,"yyMMdd",null);
										break;

									case "activationdate":
										reg.ActivationDate=DateTime.ParseExact(prval,"dd.MM.yyyy HH:mm:ss",null);
										break;

									case "creationdate":
										reg.CreationDate=DateTime.ParseExact(prval,"dd.MM.yyyy HH:mm:ss",null);
										break;

									case "hwtype":
										reg.HWType=Int32.Parse(prval);
										break;

									case "regdongle":
										reg.DongleId9=prval;
										break;

									case "companyname":
										reg.CompanyName=prval;
										break;

									case "companyemail":
										reg.CompanyEmail=prval;
										break;

									case "companyphone":
										reg.CompanyPhone=prval;
										break;

									case "companycity":
										reg.CompanyCity=prval;
										break;

									case "istrial":
										// Flags are true only for the exact string "1".
										reg.CompanyTrial=prval=="1";
										break;

									case "isblocked":
										reg.IsBlocked=prval=="1";
										break;

									case "isdeleted":
										reg.IsDeleted=prval=="1";
										break;
								}
								break;

							case "lic":
								tmpmedian=prl2.IndexOf(".");
								if(tmpmedian>=0)
								{
									string
										licind	=	prl2.Substring(0,tmpmedian),
										licprl	=	prl2.Remove(0,tmpmedian+1);

									licindex=Int32.Parse(licind);

									// A license is created on the first key seen for its index and
									// reused for later keys with the same index.
									LLicense
										lic=(LLicense)licensehash[licindex];
									if(lic==null)
									{
										lic=new LLicense();
										lic.Index=licindex;
										licensehash[licindex]=lic;
									}


									switch(licprl)
									{
										case "id":
											lic.Id=new Guid(prval);
											break;

										case "name":
											lic.Name=prval;
											break;

										case "publicstring":
											lic.PublicString=prval;
											break;

										case "typeid":
											lic.TypeId=Int32.Parse(prval);
											break;

										case "typeismain":
											lic.TypeIsMain=prval=="1";
											break;

										case "creationdate":
											lic.CreationDate=DateTime.ParseExact(prval,"dd.MM.yyyy HH:mm:ss",null);
											break;

										case "productid":
											lic.ProductId=Int32.Parse(prval);
											break;

										case "productname":
											lic.ProductName=prval;
											break;

										case "isblocked":
											lic.IsBlocked=prval=="1";
											break;

										case "isdeleted":
											lic.IsDeleted=prval=="1";
											break;

										case "params":
											lic.XmlParamsValue=prval;
											break;
									}
								}
								break;
						}

					}
				}

				LLicenseCollection
					lics	=	new LLicenseCollection();

				// Hashtable order is not defined, hence the Sort afterwards, which orders by
				// ProductId, TypeId and CreationDate through LLicense.CompareTo.
				foreach(DictionaryEntry de in licensehash)
				{
					int
						licindex=(int)de.Key;
					LLicense
						lic=(LLicense)de.Value;

					FillLicenseParams(lic);
					lics.Add(lic);
				}

				lics.Sort();

				m_Registration	=	reg;
				m_Licenses		=	lics;


				return true;
			}
			catch(Exception ex)
			{
				Log.Write("LXmlFile",ex.ToString());
				return false;
			}
			finally
			{
				if(tr!=null)
					tr.Close();
			}
		}

		/// <summary>
		/// Reads the license's nested parameter XML and accepts both licence and license as the
		/// root name. A variable with key linecount sets LineCount from current; key period sets
		/// Periodical and the start and stop dates from current1 and current2, each tried against
		/// the listed formats. _SuccessFilled becomes true only when the whole read finishes. An
		/// empty value returns early, and any exception is swallowed; both leave it false, and the
		/// second keeps any values already set.
		/// </summary>
		private void FillLicenseParams(LLicense license)
		{
			if(license.XmlParamsValue==null ||
				license.XmlParamsValue=="")
				return;

			string[]
				formats=new string[]{"dd.MM.yyyy HH:mm:ss","dd.MM.yyyy","ddMMyyyy","ddMMyy","yyMMdd"};
			XmlTextReader
				tr=null;
			try
			{
				MemoryStream
					ms=new MemoryStream(Encoding.UTF8.GetBytes(license.XmlParamsValue));
				if(ms==null)
					return;

				double
					lmf_version=0;

				tr=new XmlTextReader(ms);
				tr.WhitespaceHandling=WhitespaceHandling.None;

				while(!tr.EOF)
				{
					bool
						session=tr.Read();
					XmlNodeType
						xmlnt=tr.NodeType;

					switch(xmlnt)
					{
						case XmlNodeType.Element:
						{
							string
								nextpart=tr.Name;
							switch (nextpart) 
							{
								case "licence":
								case "license":
									string
										vsr=tr.GetAttribute("version");
									if(vsr!=null)
									{
										Double.TryParse(vsr,System.Globalization.NumberStyles.Any,null,out lmf_version);
									}
									break;

								case "variable":
									string
										variablekey=tr.GetAttribute("key"),
										variabletype=tr.GetAttribute("type"),
										variablecurrent=tr.GetAttribute("current"),
										variablecurrent1=tr.GetAttribute("current1"),
										variablecurrent2=tr.GetAttribute("current2"),
										variabledefault=tr.GetAttribute("default"),
										variableinfinity=tr.GetAttribute("infinity");

									switch(variablekey)
									{
										case "linecount":
											if(license!=null)
												license.LicenseParams.LineCount=Int32.Parse(variablecurrent);
											break;

										case "period":
											if(license!=null)
											{
												license.LicenseParams.Periodical=true;
												license.LicenseParams.PeriodStart=DateTime.ParseExact(variablecurrent1,formats,null,System.Globalization.DateTimeStyles.AllowWhiteSpaces);
												license.LicenseParams.PeriodStop=DateTime.ParseExact(variablecurrent2,formats,null,System.Globalization.DateTimeStyles.AllowWhiteSpaces);
											}
											break;
									}
									break;
							}
						}
						break;
					}
				}
				license.LicenseParams._SuccessFilled=true;
			}
			catch
			{
			}
			finally
			{
				if(tr!=null)
					tr.Close();
			}
		}

		/// <summary>
		/// Rebuilds CurrentParams from scratch on each call, and a blocked or deleted registration
		/// leaves every limit at zero. LineCount is summed over licenses that are neither blocked
		/// nor deleted: licenses with 4 and 2 channels give 6. The first main license met while
		/// GeneralProductCode is 0 supplies the period and product. ProductId 104 sets type 1 and
		/// 105 sets type 2; any other id resets the code and name, so a later main license can take
		/// over.
		/// </summary>
		private void FillCurrent()
		{
			DateTime
				dtcur=DateTime.Now;

			m_CurrentParams=new LLicensedParams();

			if(m_Registration.IsBlocked ||
				m_Registration.IsDeleted)
				return;


			for(int i=0;i<m_Licenses.Count;i++)
			{
				LLicense
					lic=m_Licenses[i];

				if(
					!lic.IsBlocked &&
					!lic.IsDeleted)
				{
					m_CurrentParams.LineCount+=lic.LicenseParams.LineCount;

					if(lic.TypeIsMain)
					{
						if(m_Registration.GeneralProductCode==0)
						{
							m_CurrentParams.Periodical=lic.LicenseParams.Periodical;
							m_CurrentParams.PeriodStart=lic.LicenseParams.PeriodStart;
							m_CurrentParams.PeriodStop=lic.LicenseParams.PeriodStop;

							m_Registration.GeneralProductCode=lic.ProductId;
							m_Registration.GeneralProductName=lic.ProductName;

							if(lic.ProductId==104)
								m_Registration.GeneralProductType=1;
							else if(lic.ProductId==105)
								m_Registration.GeneralProductType=2;
							else
							{
								m_Registration.GeneralProductCode=0;
								m_Registration.GeneralProductName="";
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 on success, 1 when the file does not exist, 2 when reading or loading throws,
		/// and otherwise the code from LoadFromArray.
		/// </summary>
		public int LoadFromFile(string path, string code)
		{
			if(!File.Exists(path))
				return 1;
			
			try
			{
				Activation.Classes.CFileData
					fd=Activation.Classes.FileOperator.GetFileFromPath(path);
				return LoadFromArray(fd.Bytes,code);
			}
			catch
			{
				return 2;
			}
		}

		/// <summary>
		/// Tries the caller's code first. On failure it walks WMI modes 1 to 6, and within each
		/// mode increasing start indexes until GetHWCodeSimple returns an empty string. Each
		/// attempt uses Crypt.GetMD5_ASCII of the first 24 characters as the key, and the search
		/// stops at the first key that decrypts. Returns the last decrypterrormode when none works,
		/// 6 when the XML cannot be parsed, and 0 once CurrentParams and XmlText are set.
		/// </summary>
		public int LoadFromArray(byte[] bytes, string code)
		{
			string
				decrypted="";

			string
				datastring=Encoding.UTF8.GetString(bytes);

			bool
				success=DecryptInfo(datastring,code,ref decrypted);

			if(!success)
			{
				success=false;
				for(int mode=1;mode<=6 &&!success;mode++)
				{
					string
						allHWCode="startnonempty";
					int
						startindex=0;

					while(allHWCode!="" && !success)
					{
						allHWCode=WMI.GetHWCodeSimple(mode,startindex);


						if(allHWCode!="")
						{
							// A hardware code shorter than 24 characters throws here and is not
							// caught in this method; when called through LoadFromFile, it becomes
							// result 2.
							string
								md5_part1=allHWCode.Substring(0,24);

							string
								codemd5=Crypt.GetMD5_ASCII(md5_part1);


							success=DecryptInfo(datastring,codemd5,ref decrypted);
						}

						startindex++;
					}
				}


				if(!success)
					return decrypterrormode;
			}

			success=FillObjects(decrypted);
			if(!success)
				return 6;


			FillCurrent();
			this.m_XmlText=decrypted;

			return 0;
		}
	}
	#endregion


	#region Registration
	[Serializable()] 
	public class LRegInfo
	{
		public
			string				
			CompanyName		=	"",
			CompanyCity		=	"",
			CompanyPhone	=	"",
			CompanyEmail	=	"";

		public
			int				
			Serial			=	0,
			Dongle			=	0,
			HWMode			=	0,

			ProductCode		=	0,
			ProductType		=	0;
	}

	/// <summary>
	/// Filled by FillObjects from reg.* keys. Dates missing from the file stay DateTime.MinValue,
	/// and missing strings stay empty, which the HTML builder uses to skip absent contact fields.
	/// </summary>
	[Serializable()] 
	public class LRegistration
	{
		/// <summary>
		/// The GeneralProduct fields are not read from the file; FillCurrent or
		/// InitStartupProductRegistration sets them, and a code of 0 means no product has been
		/// chosen yet.
		/// </summary>
		public int
			Serial					=	0,
			GeneralProductCode		=	0,
			GeneralProductType		=	0,
			HWType					=	0;

		public bool
			CompanyTrial			=	false,
			IsBlocked				=	false,
			IsDeleted				=	false;


		public string
			ActivationCode			=	"",
			RegInfo					=	"",
			DongleId9				=	"",
			CompanyName				=	"",
			CompanyCity				=	"",
			CompanyPhone			=	"",
			CompanyEmail			=	"";

		public DateTime
			StartPeriod				=	DateTime.MinValue,
			StopPeriod				=	DateTime.MinValue,
			ActivationDate			=	DateTime.MinValue,
			CreationDate			=	DateTime.MinValue;

		public string
			GeneralProductName		=	"";
	}
	#endregion


	#region License
	/// <summary>
	/// Index comes from the XML index attribute and is -1 otherwise; LicenseParams holds what
	/// FillLicenseParams parsed from XmlParamsValue.
	/// </summary>
	[Serializable()] 
	public class LLicense:IComparable
	{
		public int
			Index					=	-1,
			ProductId				=	0,
			TypeId					=	0;

		public Guid
			Id						=	Guid.Empty;
		
		public string
			ProductName				=	"",
			Name					=	"",
			PublicString			=	"";

		public string
			XmlParamsValue			=	"";

		public bool
			TypeIsMain				=	false,
			IsBlocked				=	false,
			IsDeleted				=	false;


		public DateTime
			CreationDate			=	DateTime.MinValue;

		public int
			SortCategory
		{
			get
			{
				return this.TypeId;
			}
		}

		public DateTime
			SortDate
		{
			get
			{
				return CreationDate;
			}
		}

		/// <summary>
		/// Orders by ProductId, then TypeId, then CreationDate, all ascending. An argument that is
		/// not an LLicense returns -1, which places this instance first.
		/// </summary>
		public int
			CompareTo(object obj)
		{
			LLicense
				other=obj as LLicense;

			if(other!=null)
			{
				if(this.ProductId!=other.ProductId)
					return this.ProductId.CompareTo(other.ProductId);

				if(this.SortCategory!=other.SortCategory)
					return this.SortCategory.CompareTo(other.SortCategory);
				
				return SortDate.CompareTo(other.SortDate);
			}
			return -1;
		}

		public LLicensedParams
			LicenseParams	=	new LLicensedParams();
	}

	/// <summary>
	/// Limits of one license, or their sum in CurrentParams. _SuccessFilled marks a fully parsed
	/// parameter block; FillCurrent never sets it, so it stays false on the CurrentParams instance.
	/// </summary>
	[Serializable()] 
	public class LLicensedParams
	{
		public int
			LineCount				=	0;

		public bool
			Periodical				=	false,
			_SuccessFilled			=	false;

		public DateTime
			PeriodStart				=	DateTime.MinValue,
			PeriodStop				=	DateTime.MinValue;
	}

	/// <summary>
	/// Keeps licenses in an ArrayList for order and index access, and in a Hashtable keyed by Id
	/// for GetById and Contains(Guid). Licenses that share an Id all stay in the list, but only the
	/// last one added remains in the hash.
	/// </summary>
	[Serializable()] 
	public class LLicenseCollection:IList
	{
		private ArrayList
			list;
		private Hashtable
			hash;

		public LLicenseCollection()
			{
				list = new ArrayList();
				hash = new Hashtable();
			}
			public int Add(LLicense value)
			{
				if (value == null)
					throw new ArgumentNullException();

				hash[value.Id]=value;
				return list.Add(value);
			}

			/// <summary>
			/// Appends c, then adds only the newly appended items, from the old count onward, to
			/// the hash.
			/// </summary>
			public void AddRange(ICollection c) 
			{
				int
					n=list.Count;

				list.AddRange(c);
				for(int i=n;i<list.Count;i++)
				{
					LLicense
						lic=list[i] as LLicense;
					hash[lic.Id]=lic;
				}
			}

			public void Insert(int index, LLicense value)
			{
				if (value == null)
					throw new ArgumentNullException();

				list.Insert(index, value);
				hash[value.Id]=value;
			}

			public void Remove(LLicense value)
			{
				if (value == null)
					throw new ArgumentNullException();

				list.Remove(value);
				hash.Remove(value.Id);
			}

			/// <summary>
			/// Reads the license at the index before removing it, so that its Id can also be
			/// dropped from the hash.
			/// </summary>
			public void RemoveAt(int index)
			{
				LLicense
					del=(LLicense)list[index];

				hash.Remove(del.Id);
				list.RemoveAt(index);
			}

			public bool Contains(LLicense value)
			{
				if (value == null)
					return false;
				return list.Contains(value);
			}

			public bool Contains(Guid Id)
			{
				return hash.Contains(Id);
			}

			public LLicense GetById(Guid Id)
			{
				return (LLicense)hash[Id];
			}

			public int IndexOf(LLicense value)
			{
				if (value == null)
					return -1;
				return list.IndexOf(value);
			}

			/// <summary>
			/// Reorders only the list, using LLicense.CompareTo; the hash is keyed by Id and needs
			/// no change.
			/// </summary>
			public void Sort()
			{
				list.Sort();
			}

			public void Sort(IComparer comparer)
			{
				list.Sort(comparer);
			}


		public LLicense this[int index]
		{
			get
			{
				return (LLicense)list[index];
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();

				list[index] = value;
				hash[value.Id]=value;
			}
		}

		public void Clear()
			{
				list.Clear();
				hash.Clear();
			}

			public bool IsSynchronized
			{
				get
				{
					return list.IsSynchronized;
				}
			}

			public int Count
			{
				get
				{
					return list.Count;
				}
			}

			public void CopyTo(Array array, int index)
			{
				list.CopyTo(array, index);
			}

			public object SyncRoot
			{
				get
				{
					return list.SyncRoot;
				}
			}

			public IEnumerator GetEnumerator()
			{
				return list.GetEnumerator();
			}

			public bool IsReadOnly
			{
				get
				{
					return false;
				}
			}

			/// <summary>
			/// The non-generic IList members check that the object is an LLicense and delegate to
			/// the typed members. For null, lookups return false or -1, and writes throw
			/// ArgumentNullException, except Add, where null fails the type test and throws
			/// ArgumentException.
			/// </summary>
			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					if (value == null)
						throw new ArgumentNullException();
					if (!(value is LLicense))
						throw new ArgumentException();

					this[index] = (LLicense)value;
				}
			}

			void IList.Insert(int index, object value)
			{
				if (value == null)
					throw new ArgumentNullException();
				if (!(value is LLicense))
					throw new ArgumentException();

				Insert(index, (LLicense)value);
			}

			void IList.Remove(object value)
			{
				if (value == null)
					throw new ArgumentNullException();
				if (!(value is LLicense))
					throw new ArgumentException();

				Remove((LLicense)value);
			}

			bool IList.Contains(object value)
			{
				if (value == null)
					return false;
				if (!(value is LLicense))
					throw new ArgumentException();

				return Contains((LLicense)value);
			}

			int IList.IndexOf(object value)
			{
				if (value == null)
					return -1;
				if (!(value is LLicense))
					throw new ArgumentException();

				return IndexOf((LLicense)value);
			}

			int IList.Add(object value)
			{
				if (!(value is LLicense))
					throw new ArgumentException();

				return Add((LLicense)value);
			}

			public bool IsFixedSize
			{
				get
				{
					return false;
				}
			}

	}

	#endregion

}
