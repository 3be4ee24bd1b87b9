using System;
using System.Collections.Specialized;
using System.Collections;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SipGsmServiceLib.Tcp
{
	/// <summary>
	/// Класс инкапсулирует функции по логическому подключению по TCP-протоколу к удаленному узлу c поддержкой протокола HTTP.
	/// </summary>
	public class TcpConnection
	{
		// Блокирующие объекты
		private ManualResetEvent m_StopEvent;
		private object m_LockObject = new object();
		// Делегат, для закрытия сокета из другого потока
		public delegate void ShutdownSocketInvoker(Socket sock);
		
		public TcpConnection()
		{
			m_StopEvent = new ManualResetEvent(false);
		}

		~TcpConnection()
		{
			// Same release as Dispose, so the event handle is closed even when Dispose is never
			// called.
			lock(m_LockObject)
			{
				if(m_StopEvent != null)
				{
					m_StopEvent.Close();
				}
				m_StopEvent = null;
			}
		}

		public void Dispose()
		{
			lock(m_LockObject)
			{
				if(m_StopEvent != null)
				{
					m_StopEvent.Close();
				}
				m_StopEvent = null;
			}
		}

		public EHttpConnectionResult PrepareConnection(CHttpConnectionInfo conn)
		{
			// Opens a TCP link to the target, either directly or through an HTTP CONNECT or SOCKS5
			// proxy, and leaves the open socket in conn.sockActive. conn.Timeout is one budget for
			// the whole sequence, not a limit per step. Each stage gets only what is left of it,
			// and a stage whose share is spent is handed a timeout of 0.
			uint starttick = (uint)Environment.TickCount;
			// Elapsed time is taken as an unsigned tick difference, so it stays correct when
			// Environment.TickCount wraps past int.MaxValue. Example: Timeout 10000 and 3500 ms
			// spent leaves 6500 for the next step.
			uint work = 0;
			int timeout = 0;

			IPAddress addr = null;
			IPEndPoint iep = null;

			IAsyncResult iar = null;
			IAsyncResult iaw = null;
			EHttpConnectionResult result;
			WaitHandle[] waiters = null;
			int waiterIndex = 0;
			Socket sock = null;

			StringCollection headers = new StringCollection();
			byte[] content = null;

			switch(conn.ProxyMode)
			{
				case CHttpConnectionInfo.EProxyMode.None:
					// Наметка соединения
					iar = Dns.BeginResolve(conn.HostDomain,null,null);
					work = (uint)Environment.TickCount - starttick;
					timeout = Math.Max(0,conn.Timeout - (int)work);
					// m_StopEvent is the second handle, so WaitAny returns 1 when StopConnect is
					// called. Nothing shown resets the event, so once it is set every later wait
					// on this instance returns Aborted.
					waiters = new WaitHandle[2]{iar.AsyncWaitHandle,m_StopEvent};
					waiterIndex = WaitHandle.WaitAny(waiters, timeout, false);
					switch(waiterIndex)
					{
						case 0: // Событие разрешения доменного имени
							IPHostEntry host = null;
							try
							{host = Dns.EndResolve(iar);}catch{}
							if(host != null)
							{
								if(host.AddressList != null)
								{
									if(host.AddressList.Length > 0)
									{
										// Only the first resolved address is tried. The socket is
										// always created as InterNetwork, so the connect fails if
										// that first address is IPv6.
										addr = host.AddressList[0];
									}
								}
							}
							if(addr == null)
							{
								return EHttpConnectionResult.ResolveDomainError;
							}
							break;

						case 1: // Остановка ожидания
							return EHttpConnectionResult.Aborted;

						case WaitHandle.WaitTimeout: // Время вышло
							return EHttpConnectionResult.ResolveDomainTimeout;
					}
					iep = new IPEndPoint(addr,conn.HostPort);
					sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp); //"tcp" protocol
					// The socket is published before the connect starts, so another thread can
					// reach it and close it while the connect is still pending.
					conn.sockActive = sock;
					iaw = sock.BeginConnect(iep,null,null);

					work = (uint)Environment.TickCount - starttick;
					timeout = Math.Max(0,conn.Timeout - (int)work);
					waiters = new WaitHandle[2]{iaw.AsyncWaitHandle,m_StopEvent};
					waiterIndex = WaitHandle.WaitAny(waiters, timeout, false);
					switch(waiterIndex)
					{
						case 0: // Событие открытия сокета
							try
							{ 
								sock.EndConnect(iaw);
								conn.epLocal = sock.LocalEndPoint;
								conn.epRemote = sock.RemoteEndPoint;
							}
							catch
							{
								// Every failed or cancelled step closes the socket before
								// returning. A caller that gets anything other than Success does
								// not own an open socket.
								sock.Close();
								return EHttpConnectionResult.SockConnectError;
							}
							break;

						case 1: // Остановка ожидания
							sock.Close();
							return EHttpConnectionResult.Aborted;

						case WaitHandle.WaitTimeout: // Время вышло
							sock.Close();
							return EHttpConnectionResult.SockConnectTimeout;
					}
					break;

				case CHttpConnectionInfo.EProxyMode.UseHttp:
				case CHttpConnectionInfo.EProxyMode.UseHttpBaseAuth:
				case CHttpConnectionInfo.EProxyMode.UseSocks5:
				case CHttpConnectionInfo.EProxyMode.UseSocks5BaseAuth:
					// Наметка соединения к Прокси
					iar = Dns.BeginResolve(conn.ProxyDomain,null,null);
					work = (uint)Environment.TickCount - starttick;
					timeout = Math.Max(0,conn.Timeout - (int)work);
					waiters = new WaitHandle[2]{iar.AsyncWaitHandle,m_StopEvent};
					waiterIndex = WaitHandle.WaitAny(waiters, timeout, false);
					switch(waiterIndex)
					{
						case 0: // Событие разрешения доменного имени
							IPHostEntry host = null;
							try
							{host = Dns.EndResolve(iar);}catch{}
							if(host != null)
							{
								if(host.AddressList != null)
								{
									if(host.AddressList.Length > 0)
									{
										addr = host.AddressList[0];
									}
								}
							}
							if(addr == null)
							{
								return EHttpConnectionResult.ResolveDomainError;
							}
							break;

						case 1: // Остановка ожидания
							return EHttpConnectionResult.Aborted;

						case WaitHandle.WaitTimeout: // Время вышло
							return EHttpConnectionResult.ResolveDomainTimeout;
					}
					iep = new IPEndPoint(addr,conn.ProxyPort);
					sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp); //"tcp" protocol
					conn.sockActive = sock;
					iaw = sock.BeginConnect(iep,null,null);

					work = (uint)Environment.TickCount - starttick;
					timeout = Math.Max(0,conn.Timeout - (int)work);
					waiters = new WaitHandle[2]{iaw.AsyncWaitHandle,m_StopEvent};
					waiterIndex = WaitHandle.WaitAny(waiters, timeout, false);
					switch(waiterIndex)
					{
						case 0: // Событие открытия сокета
							try
							{ 
								sock.EndConnect(iaw);
								conn.epLocal = sock.LocalEndPoint;
								conn.epRemote = sock.RemoteEndPoint;
							}
							catch
							{
								sock.Close();
								return EHttpConnectionResult.SockConnectError;
							}
							break;

						case 1: // Остановка ожидания
							sock.Close();
							return EHttpConnectionResult.Aborted;

						case WaitHandle.WaitTimeout: // Время вышло
							sock.Close();
							return EHttpConnectionResult.SockConnectTimeout;
					}

					byte[] response = null;
					byte[] authdata = null;
					bool headerResultSucceeded = false;
					
					switch(conn.ProxyMode)
					{
						case CHttpConnectionInfo.EProxyMode.UseHttp:
						case CHttpConnectionInfo.EProxyMode.UseHttpBaseAuth:
							// Запрос
							headers.Add(string.Format("CONNECT {0}:{1} HTTP/1.0",conn.HostDomain,conn.HostPort));
							if(conn.ProxyMode == CHttpConnectionInfo.EProxyMode.UseHttpBaseAuth)
							{
								// Basic credentials are "login:password" in UTF-8, then Base64.
								// For example "a:b" becomes "YTpi".
								string ah = string.Format("{0}:{1}",conn.ProxyLogin, conn.ProxyPass);
								string ahr = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ah));
								headers.Add(string.Format("Proxy-Authorization: Basic {0}",ahr));
							}
							headers.Add("Pragma: no-cache");

							work = (uint)Environment.TickCount - starttick;
							timeout = Math.Max(0,conn.Timeout - (int)work);
							result = Sock_WriteHttpDataAsync(sock, headers, null, timeout);
							switch(result)
							{
								case EHttpConnectionResult.SendTimeout:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxySendTimeout;

								case EHttpConnectionResult.SendError:
								default:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxySendError;
								case EHttpConnectionResult.Success: break;
							}
							// Ответ
							work = (uint)Environment.TickCount - starttick;
							timeout = Math.Max(0,conn.Timeout - (int)work);
							response = null;
							result = Sock_ReadHttpDataAsync(sock, timeout, ref headers, ref response);
							switch(result)
							{
								case EHttpConnectionResult.Aborted:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.Aborted;

								case EHttpConnectionResult.SockWasClosed:
									SocketGracefulClosing2(sock);
									return EHttpConnectionResult.SockWasClosed;

								case EHttpConnectionResult.ReceiveTimeout:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxyReceiveTimeout;

								case EHttpConnectionResult.ReceiveError:
								default:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxyReceiveError;

								case EHttpConnectionResult.Success:
									// Откидываем остаток входных данных
									Sock_ReadToEnd(sock);
									// Проверяем ответ
									headerResultSucceeded = CheckResult(headers,http_200OK);
									if(!headerResultSucceeded)
									{
										if(response != null)
										{
											string responseStr = System.Text.Encoding.UTF8.GetString(response);
											TcpLog.Write("Read content: " + responseStr);
											TcpLog.Write("PROXY CONNECTION ERROR");
										}
										SocketClosingProxy(sock);
										return EHttpConnectionResult.ProxyConnectionError;
									}
									break;
							}
							break;

						case CHttpConnectionInfo.EProxyMode.UseSocks5:
						case CHttpConnectionInfo.EProxyMode.UseSocks5BaseAuth:
							// SOCKS5 Авторизация
							/*
							 * 	VER 	NMETHODS 	METHODS
							 * 	1 		1 			1 to 255
							 */
							authdata = null;
							switch(conn.ProxyMode)
							{
								case CHttpConnectionInfo.EProxyMode.UseSocks5:
									// SOCKS5 greeting: version 5, one method, method 0 (no
									// authentication).
									authdata = new byte[]{5,1,0};
									break;
								case CHttpConnectionInfo.EProxyMode.UseSocks5BaseAuth:
									// Version 5 with two methods offered, 0 (no authentication)
									// and 2 (username/password). The proxy picks one of them.
									authdata = new byte[]{5,2,0,2};
									break;
							}

							work = (uint)Environment.TickCount - starttick;
							timeout = Math.Max(0,conn.Timeout - (int)work);
							result = Sock_WriteContentAsync(sock,authdata,timeout);
							switch(result)
							{
								case EHttpConnectionResult.SendTimeout:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxySendTimeout;

								case EHttpConnectionResult.SendError:
								default:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxySendError;
								case EHttpConnectionResult.Success:
									break;
							}

							/*
							 * 	VER 	METHOD 
							 * 	1  		1
							 * 	X'00' 		No Authentication Required
							 * 	X'01' 		GssApi
							 * 	X'02' 		Username/Password
							 * 	X'80' 	to X'FE' 	Reserved for Private Methods
							 * 	X'FF'	No Acceptable Methods
							 */
							work = (uint)Environment.TickCount - starttick;
							timeout = Math.Max(0,conn.Timeout - (int)work);
							response = null;
							// The method reply is exactly two bytes, version and chosen method. A
							// Success result here guarantees at least two bytes, so indexing
							// response[1] is in range.
							result = Sock_ReadContentAsync(sock, 2 /*size*/, true, timeout, ref response);
							switch(result)
							{
								case EHttpConnectionResult.Aborted:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.Aborted;

								case EHttpConnectionResult.SockWasClosed:
									SocketGracefulClosing2(sock);
									return EHttpConnectionResult.SockWasClosed;

								case EHttpConnectionResult.ReceiveTimeout:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxyReceiveTimeout;

								case EHttpConnectionResult.ReceiveError:
								default:
									SocketClosingProxy(sock);
									return EHttpConnectionResult.ProxyReceiveError;

								case EHttpConnectionResult.Success:
									// Откидываем остаток входных данных
									Sock_ReadToEnd(sock);

									if(response[0] != 5)
									{
										SocketClosingProxy(sock);
										return EHttpConnectionResult.ProxySocks_NonSocks5;
									}
									// Only method 2 and the refusal 255 are handled. Method 0 and
									// any other value go straight on to the CONNECT request.
									switch(response[1])
									{
										case 2: // Authentic by Username/Password
											// Username/password sub-negotiation: version 1, login
											// length, login, password length, password. For login
											// "ab" and password "xyz" that is 3+2+3 = 8 bytes.
											// Each length is cast to a byte, so only values up to
											// 255 are carried as is.
											byte[] logindata = System.Text.Encoding.Default.GetBytes(conn.ProxyLogin);
											byte[] passwdata = System.Text.Encoding.Default.GetBytes(conn.ProxyPass);
											authdata = new byte[3 + logindata.Length + passwdata.Length];
											int p = 0;
											authdata[p++] = 1;
											authdata[p++] = (byte)logindata.Length;
											logindata.CopyTo(authdata,p);
											p += logindata.Length;
											authdata[p++] = (byte)passwdata.Length;
											passwdata.CopyTo(authdata,p);
											p += passwdata.Length;

											work = (uint)Environment.TickCount - starttick;
											timeout = Math.Max(0,conn.Timeout - (int)work);
											result = Sock_WriteContentAsync(sock,authdata,timeout);
											switch(result)
											{
												case EHttpConnectionResult.SendTimeout:
													SocketClosingProxy(sock);
													return EHttpConnectionResult.ProxySendTimeout;

												case EHttpConnectionResult.SendError:
												default:
													SocketClosingProxy(sock);
													return EHttpConnectionResult.ProxySendError;
												case EHttpConnectionResult.Success:
													break;
											}
											work = (uint)Environment.TickCount - starttick;
											timeout = Math.Max(0,conn.Timeout - (int)work);
											response = null;
											result = Sock_ReadContentAsync(sock, 2 /*size*/, true, timeout, ref response);
											switch(result)
											{
												case EHttpConnectionResult.Aborted:
													SocketClosingProxy(sock);
													return EHttpConnectionResult.Aborted;

												case EHttpConnectionResult.SockWasClosed:
													SocketGracefulClosing2(sock);
													return EHttpConnectionResult.SockWasClosed;

												case EHttpConnectionResult.ReceiveTimeout:
													SocketClosingProxy(sock);
													return EHttpConnectionResult.ProxyReceiveTimeout;

												case EHttpConnectionResult.ReceiveError:
												default:
													SocketClosingProxy(sock);
													return EHttpConnectionResult.ProxyReceiveError;

												case EHttpConnectionResult.Success:
													// Откидываем остаток входных данных
													Sock_ReadToEnd(sock);
													// The second reply byte is the status, and 0 means
													// accepted. The first byte is not checked here.
													if(response[1] != 0)
													{
														SocketClosingProxy(sock);
														return EHttpConnectionResult.ProxyAuthError;
													}
													break;
											}
											break;
										case 255: // No acceptable methods
											SocketClosingProxy(sock);
											return EHttpConnectionResult.ProxySocks_NotSupportMethods;
									}

									// SOCKS5 Соединение с конечным узлом
									/*
                                        VER CMD RSV ATYP DST.ADDR DST.PORT

                                        1   1   1   1    ---      2        ver -- SOCKS5 protocol version. The value here MUST be 5;
                                        cmd -- Command code: 1 for "CONNECT" request. and 0x00 for destination unreachable (so many others defined in rfc1928).
                                        RSV -- 0x00, one octet of reserved space.
                                        atyp-- Address type. 0x01 for IPv4, 0x03 for domain name, and 0x04 for IPv6
                                        dst.addr -- depending on atyp. In this version, we support 0x01, 0x03 and 0x04. For 0x03, the first octet specified length of domain, and the rest is the domain name without NUL terminating.
                                        dst.port -- Destination port in network byte order. 2 bytes.
									 */
									IPAddress hostip = null;
									try
									{
										// A literal IP is sent as an address (type 1 for IPv4, 4
										// for IPv6). Any other string that fails to parse is sent
										// as a domain name (type 3), and the proxy resolves it.
										hostip = IPAddress.Parse(conn.HostDomain);
									}catch{}

									// The port bytes come out in machine order. The loop further
									// down writes them reversed, which gives network order on a
									// little-endian host.
									byte[] hostport = BitConverter.GetBytes(conn.HostPort);
									if(hostip != null)
									{
										switch(hostip.AddressFamily)
										{
											case AddressFamily.InterNetwork:
												byte[] ipaddrv4 = hostip.GetAddressBytes();
												// IPv4 request is 4 header bytes, 4 address bytes
												// and the port bytes. With a two-byte port that is
												// 10 bytes.
												authdata = new byte[4 + ipaddrv4.Length + hostport.Length];
												authdata[0] = 5;
												authdata[1] = 1;
												authdata[2] = 0;
												authdata[3] = 1;
												ipaddrv4.CopyTo(authdata, 4);
												break;

											case AddressFamily.InterNetworkV6:
												byte[] ipaddrv6 = hostip.GetAddressBytes();
												authdata = new byte[4 + ipaddrv6.Length + hostport.Length];
												authdata[0] = 5;
												authdata[1] = 1;
												authdata[2] = 0;
												authdata[3] = 4;
												ipaddrv6.CopyTo(authdata, 4);
												break;
										}
									}
									else
									{
										byte[] addrdomain = System.Text.Encoding.Default.GetBytes(conn.HostDomain);
										// The domain form has one extra length byte before the
										// name, so the name starts at offset 5.
										authdata = new byte[5 + addrdomain.Length + hostport.Length];
										authdata[0] = 5;
										authdata[1] = 1;
										authdata[2] = 0;
										authdata[3] = 3;
										// The length byte is taken from the character count, while
										// the copied name is the encoded byte count. The two agree
										// only when each character encodes to one byte.
										authdata[4] = (byte)conn.HostDomain.Length;
										addrdomain.CopyTo(authdata, 5);
									}
									// Записываем порт в Big-endian
									int ip = authdata.Length - hostport.Length;
									for(int j = hostport.Length - 1; j >= 0; j--)
									{
										authdata[ip++] = hostport[j];
									}

									work = (uint)Environment.TickCount - starttick;
									timeout = Math.Max(0,conn.Timeout - (int)work);
									result = Sock_WriteContentAsync(sock,authdata,timeout);
									switch(result)
									{
										case EHttpConnectionResult.SendTimeout:
											SocketClosingProxy(sock);
											return EHttpConnectionResult.ProxySendTimeout;

										case EHttpConnectionResult.SendError:
										default:
											SocketClosingProxy(sock);
											return EHttpConnectionResult.ProxySendError;
										case EHttpConnectionResult.Success:
											break;
									}

									/*
                                        VER REP RSV ATYP BND.ADDR BND.PORT
                                        1   1   1   1    ---      2

                                        "BND.ADDR" and "BND.PORT" is the actual address and port that the SOCKS5 server binds to talk to destination address. And the "atyp" follows the same way as above described.

                                        "REP" separately defines if the request succeed. 0x00 for request at a success. Others are generally for failures, such as general SOCKS connection failure, blocked destination, etc.

									 */
									work = (uint)Environment.TickCount - starttick;
									timeout = Math.Max(0,conn.Timeout - (int)work);
									response = null;
									// Length 0 reads until the line goes quiet rather than a fixed
									// count, because the reply length depends on the bound address
									// type.
									result = Sock_ReadContentAsync(sock, 0 /*auto-defined*/, true, timeout, ref response);
									switch(result)
									{
										case EHttpConnectionResult.Aborted:
											SocketClosingProxy(sock);
											return EHttpConnectionResult.Aborted;

										case EHttpConnectionResult.SockWasClosed:
											SocketGracefulClosing2(sock);
											return EHttpConnectionResult.SockWasClosed;

										case EHttpConnectionResult.ReceiveTimeout:
											SocketClosingProxy(sock);
											return EHttpConnectionResult.ProxyReceiveTimeout;

										case EHttpConnectionResult.ReceiveError:
										default:
											SocketClosingProxy(sock);
											return EHttpConnectionResult.ProxyReceiveError;

										case EHttpConnectionResult.Success:
											// Откидываем остаток входных данных
											Sock_ReadToEnd(sock);

											if(response[0] != 5)
											{
												SocketClosingProxy(sock);
												return EHttpConnectionResult.ProxySocks_NonSocks5;
											}
											// The reply codes 1 to 8 map one to one onto the
											// ProxySocks5 error results, and any other non-zero
											// code gives ProxySocks5_ErrorOther.
											switch(response[1])
											{
												case 0: break; // Успешно
												default: 
													SocketClosingProxy(sock);
													switch(response[1])
													{
														case 1: return EHttpConnectionResult.ProxySocks5_ErrorProxy;
														case 2: return EHttpConnectionResult.ProxySocks5_ErrorRulesRestricted;
														case 3: return EHttpConnectionResult.ProxySocks5_ErrorNetNotAvailable;
														case 4: return EHttpConnectionResult.ProxySocks5_ErrorHostNotAvailable;
														case 5: return EHttpConnectionResult.ProxySocks5_ErrorConnectionRestricted;
														case 6: return EHttpConnectionResult.ProxySocks5_ErrorTTLTimeout;
														case 7: return EHttpConnectionResult.ProxySocks5_ErrorCommandNotAvailable;
														case 8: return EHttpConnectionResult.ProxySocks5_ErrorAddressTypeNotAvailable;
														default: return EHttpConnectionResult.ProxySocks5_ErrorOther;
													}
											}
											break;
									}
									break;
							}
							break;
					}
					break;
			}
			return EHttpConnectionResult.Success;
		}

		public void StopConnect()
		{
			lock(m_LockObject)
			{
				if(m_StopEvent != null)
				{
					// The lock keeps StopConnect from setting an event that Dispose or the
					// finalizer has already closed.
					m_StopEvent.Set();
				}
			}
		}

		/// <summary>
		/// Проверяет в заголовках ответ
		/// </summary>
		/// <param name="headers">Заголовки</param>
		/// <param name="resultstr">Строка проверки</param>
		/// <returns>True если ответ положительный, иначе false</returns>
		public bool CheckResult(StringCollection headers, string resultstr)
		{
			// The expected text is cut just after its first space, so "200 OK" is matched as "200
			// ". The trailing space keeps "2000" from matching. The comparison ignores case.
			string result = resultstr.ToLower();
			int pos = result.IndexOf(" ");
			if(pos > 0)
			{
				result = result.Substring(0,pos+1);
			}
			/*
			 
			 HTTP/1.1 404 Not Found - - Страница не найдена - 
			HTTP/1.1 401 OK - - Нет авторизации - 
			HTTP/1.1 400 - - Неправильный запрос - 
			HTTP/1.1 500 - - Ошибка сервера - 
			HTTP/1.1 301 - - Контент переехал на другой сайт, т.е. на другой сервер и другой урл (адрес). 
			HTTP/1.1 302 - - контент временно тут, но навсегда там. 
			HTTP/1.1 403 - - доступ к контенту запрещен - 
			
			HTTP/1.1 200 OK - - Вот она, страница - 
			*/
			for(int i = 0; i < headers.Count; i++)
			{
				// Every header line is checked, not only the first one. A line counts only if it
				// also contains "HTTP/".
				if(headers[i].ToLower().IndexOf(http_.ToLower()) >= 0 && headers[i].ToLower().IndexOf(result) >= 0)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Чтение ответа по протоколу HTTP в заголовках и последующем контенте.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="headers">Коллекция, в которую записываются заголовки</param>
		/// <returns>Возвращает контент ответа. Может быть null.</returns>
		public byte[] Sock_ReadHttpDataSync(Socket sock, ref StringCollection headers)
		{
			byte[] content = null;
			// The synchronous forms wait up to 600000 ms (10 minutes) and discard the result code.
			// A null return may mean an error as well as empty content.
			Sock_ReadHttpDataAsync(sock, 600000, ref headers, ref content);
			return content;
		}
		
		/// <summary>
		/// Чтение ответа по протоколу HTTP в заголовках и последующем контенте.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <returns>Возвращает контент ответа. Может быть null.</returns>
		public byte[] Sock_ReadHttpDataSync(Socket sock)
		{
			StringCollection headers = new StringCollection();
			return Sock_ReadHttpDataSync(sock, ref headers);
		}

		/// <summary>
		/// Чтение ответа по протоколу HTTP в заголовках и последующем контенте.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="timeout">Таймаут</param>
		/// <param name="headers">Коллекция, в которую записываются заголовки</param>
		/// <param name="content">Контент ответа</param>
		/// <returns>Возвращает результат операции чтения</returns>
		public EHttpConnectionResult Sock_ReadHttpDataAsync(Socket sock, int timeout, ref StringCollection headers, ref byte[] content)
		{
			uint starttick = (uint)Environment.TickCount;
			// The caller's collection is cleared and refilled. A null collection is replaced by a
			// new one, which is why it is passed by ref.
			if(headers == null)
				headers = new StringCollection();
			else
				headers.Clear();

			string headerline = null;
			content = null;

			// Длина контента
			string compare = "content-length:";
			int contentlength = 0;
			do
			{
				uint dt = (uint)Environment.TickCount - starttick;
				int newtimeout = Math.Max(0,timeout - (int)dt);

				// Читаем цельную строку
				EHttpConnectionResult result = Sock_ReadStringAsync(sock,newtimeout, ref headerline);
				if(result != EHttpConnectionResult.Success)
				{
					return result;
				}

				// Дошли до конца
				if(headerline == null)
				{
					// Sock_ReadStringAsync never returns Success with a null line, so in practice
					// the loop ends only at the empty line.
					return EHttpConnectionResult.ReceiveError;
				}
				else if(headerline == "")
				{
					break;
				}
				// Добавляем в заголовки
				headers.Add(headerline);
				// Проверяем на длину каонтента
				int indexcompare = headerline.ToLower().IndexOf(compare);
				if(indexcompare >= 0)
				{
					// Вычленяем длину контента
					string lenstr = headerline.Remove(indexcompare, compare.Length).Trim();
					// Int32.Parse throws on a malformed value rather than returning an error
					// result. A negative length is rejected as ReceiveError.
					contentlength = Int32.Parse(lenstr);
					if(contentlength < 0)
					{
						return EHttpConnectionResult.ReceiveError;
					}
				}
			} while(headerline != null);

			// Save headers read
			StringBuilder allstr = new StringBuilder();
			for(int i = 0; i < headers.Count; i++)
			{
				allstr.Append("\n\t");
				allstr.Append(headers[i]);
			}
			TcpLog.Write(string.Format("Read header: {0}",allstr.ToString()));

			// Читаем контент
			if(contentlength > 0 || sock.Available > 0)
			{
				TcpLog.Write("----> Reading content...");
				uint dt = (uint)Environment.TickCount - starttick;
				int newtimeout = Math.Max(0,timeout - (int)dt);
				EHttpConnectionResult result = Sock_ReadContentAsync(sock,contentlength,false, newtimeout, ref content);
				if(result != EHttpConnectionResult.Success)
				{
					return result;
				}
			}
			TcpLog.Write("----> Read finished!");
			return EHttpConnectionResult.Success;
		}

		/// <summary>
		/// Чтение одной строки ответа.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		public string Sock_ReadStringSync(Socket sock)
		{
			string headerline = null;
			Sock_ReadStringAsync(sock,600000, ref headerline);
			return headerline;
		}
		
		/// <summary>
		/// Чтение одной строки ответа.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="timeout">Таймаут</param>
		/// <param name="headerline">Строка</param>
		/// <returns>Возвращает результат операции чтения</returns>
		public EHttpConnectionResult Sock_ReadStringAsync(Socket sock, int timeout, ref string headerline)
		{
			// Reads one byte per call so that nothing after the line terminator is taken off the
			// socket. The bytes that follow stay there for the content read.
			uint starttick = (uint)Environment.TickCount;
			int lreaded = 0;
			int overalllreaded = 0;
			byte[] overallbuffer = new byte[5000];
			WaitHandle[] waiters = null;
			int waiterIndex = 0;
			do
			{
				// Если данные есть - сразу читаем их
				if(sock.Available > 0)
				{
					lreaded = sock.Receive(overallbuffer,overalllreaded,1,SocketFlags.None);
				}
				else // Иначе ждем
				{
					IAsyncResult iar = sock.BeginReceive(overallbuffer,overalllreaded,1,SocketFlags.None,null,null);

					uint dt = (uint)Environment.TickCount - starttick;
					int newtimeout = Math.Max(0,timeout - (int)dt);
					waiters = new WaitHandle[2]{iar.AsyncWaitHandle,m_StopEvent};
					waiterIndex = WaitHandle.WaitAny(waiters, newtimeout, false);
					switch(waiterIndex)
					{
						case 0: // Событие приема данных
							lreaded = sock.EndReceive(iar);
							if(lreaded == 0 || lreaded == -1)
							{
								return EHttpConnectionResult.SockWasClosed;
							}
							break;

						case 1: // Остановка ожидания
							return EHttpConnectionResult.Aborted;

						case WaitHandle.WaitTimeout: // Время вышло
							return EHttpConnectionResult.ReceiveTimeout;
					}
				}

				// Проверяем, не достигли ли мы конца строки
				overalllreaded += lreaded;

				// Если прочитано более 1 символа
				if(overalllreaded >= 2)
				{
					// Если символы 0 или 1 конец на \n или \r символа
					byte lastbyte = overallbuffer[overalllreaded-2];
					byte curbyte = overallbuffer[overalllreaded-1];
					if(lastbyte == '\r' || lastbyte == '\n')
					{
						if(curbyte == '\r' || curbyte == '\n')
						{
							// Отсекаем \r и \n
							overallbuffer[overalllreaded-2] = 0;
							overallbuffer[overalllreaded-1] = 0;
							headerline = System.Text.Encoding.UTF8.GetString(overallbuffer,0,overalllreaded-2);
							return EHttpConnectionResult.Success;
						}
					}
				}
				// Выходим если данных больше некуда записывать
			}while(lreaded > 0 && overalllreaded < overallbuffer.Length);
			return EHttpConnectionResult.SockWasClosed;
		}

		/// <summary>
		/// Чтение указанного количество байт.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="length">Количество байт, которое необходимо перечитать.</param>
		/// <param name="oneread">Читать только один раз</param>
		/// <returns>Возвращает прочитанный контент. Может быть null</returns>
		public byte[] Sock_ReadContentSync(Socket sock, int length, bool oneread)
		{
			byte[] content = null;
			Sock_ReadContentAsync(sock, length, oneread, 600000, ref content);
			return content;
		}
		
		/// <summary>
		/// Чтение указанного количество байт.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="length">Количество байт, которое необходимо перечитать.</param>
		/// <param name="oneread">Читать только один раз</param>
		/// <param name="timeout">Таймаут</param>
		/// <param name="content">Контент</param>
		/// <returns>Возвращает результат операции чтения</returns>
		public EHttpConnectionResult Sock_ReadContentAsync(Socket sock, int length, bool oneread, int timeout, ref byte[] content)
		{
			uint starttick = (uint)Environment.TickCount;

			bool show = false;
			int readed = 0;
			int allreaded = 0;
			EHttpConnectionResult result = EHttpConnectionResult.Success;
			// Length 0 means the size is not known. The method waits up to 1500 ms for the first
			// data, then only 200 ms between chunks, and treats a quiet gap as the end.
			// Socket.Select takes microseconds, hence the *1000.
			if(length == 0)
			{
				ArrayList bufs = new ArrayList();
				byte[] buffer = null;
				ArrayList arrayError = null;

				while(true)
				{
					readed = 0;
					result = EHttpConnectionResult.Success;

					uint dt = (uint)Environment.TickCount - starttick;
					int newtimeout = Math.Max(0, timeout - (int)dt);

					int waittime = allreaded > 0 ? 200 : 1500;

					waittime = Math.Min(waittime,newtimeout);
					// Polling Mode
					ArrayList arrayController = new ArrayList();
					arrayController.Add(sock);

					arrayError = new ArrayList();
					arrayError.Add(sock);

					// Select removes the socket from a list unless the socket is ready, so
					// Contains is used to test readiness and errors.
					Socket.Select(arrayController, null, arrayError, waittime * 1000);

					if(!arrayController.Contains(sock))
					{
						break;
					}
					buffer = new byte[sock.Available];
					if(buffer.Length == 0)
					{
						buffer = new byte[1000];
					}
					readed = sock.Receive(buffer);
					if(readed == 0)
					{
                        TcpLog.Write("Received 0 from remote. Closing sockets");
						result = EHttpConnectionResult.SockWasClosed;
						break;
					}
					else
					{
						if(show)
						{
							string str = System.Text.Encoding.UTF8.GetString(buffer,0,readed);
							TcpLog.Write(string.Format("Received: {0} bytes. Data= {1}",readed,str));
						}
						else
						{
							TcpLog.Write(string.Format("Received: {0} bytes",readed)); 
						}
					}
					bufs.Add(new object[]{buffer, readed});
					allreaded += readed;
					result = EHttpConnectionResult.Success;
				}
				// Polling Mode
				if(result != EHttpConnectionResult.SockWasClosed && arrayError.Contains(sock))
				{
					TcpLog.Write("SocketError on selecting");
					result = EHttpConnectionResult.ReceiveError;
				}

				// Ошибка
				if(allreaded == 0)
				{
					return EHttpConnectionResult.ReceiveError;
				}

				// Склеиваем
				content = new byte[allreaded];
				int icontent = 0;
				for(int i = 0; i < bufs.Count; i++)
				{
					object[] nextbuf = (object[])bufs[i];
					buffer = (byte[])nextbuf[0];
					int nextreaded = (int)nextbuf[1];

					Array.Copy(buffer,0,content,icontent,nextreaded);
					icontent += nextreaded;
				}

				// Мы были остановлены
				if(m_StopEvent.WaitOne(0,false))
				{
					return EHttpConnectionResult.Aborted;
				}
				return result;
			}
			else
			{
				if(length < 0)
				{
					return EHttpConnectionResult.ReceiveError;
				}
				// Буфер растет по мере поступления данных, но не больше указанной длины
				byte[] buffer = new byte[Math.Min(length, 0x10000)];

				while(true)
				{
					readed = 0;
					result = EHttpConnectionResult.Success;

					uint dt = (uint)Environment.TickCount - starttick;
					int newtimeout = Math.Max(0, timeout - (int)dt);
					// Polling Mode
					ArrayList arrayController = new ArrayList();
					arrayController.Add(sock);
					ArrayList arrayError = new ArrayList();
					arrayError.Add(sock);

					dt = (uint)Environment.TickCount - starttick;

					int waittime = Math.Min(1000, Math.Max(0, timeout - (int)dt));

					Socket.Select(arrayController, null, arrayError, waittime * 1000);

					if(arrayController.Contains(sock))
					{
						byte[] pbuffer = new byte[sock.Available];
						if(pbuffer.Length == 0)
						{
							pbuffer = new byte[1000];
						}
						readed = sock.Receive(pbuffer);
						if(readed == 0)
						{
							// На всякий случай запишем данные, если начали чтение
							if(allreaded > 0)
							{
								content = new byte[allreaded];
								Array.Copy(buffer,0,content,0,allreaded);
							}
                            TcpLog.Write("Received 0 from remote. Closing sockets");
							result = EHttpConnectionResult.SockWasClosed;
							break;
						}
						else
						{
							if(show)
							{
								string str = System.Text.Encoding.UTF8.GetString(pbuffer,0,readed);
								TcpLog.Write(string.Format("Received: {0} bytes. Data= {1}",readed,str));
							}
							else
							{
								TcpLog.Write(string.Format("Received: {0} bytes",readed));
							}
						}
						// Only the bytes that fit within length are stored. allreaded still counts
						// every byte received, so any excess is dropped but counted.
						int writeoffset = Math.Max(0, Math.Min(readed,length - allreaded));
						if(allreaded + writeoffset > buffer.Length)
						{
							// Growth doubles the buffer but never past length. Example: length
							// 200000, buffer 65536, 70000 stored bytes needed, so the new size is
							// min(200000, max(131072, 70000)) = 131072.
							byte[] grown = new byte[(int)Math.Min(length, Math.Max((long)buffer.Length * 2, (long)(allreaded + writeoffset)))];
							Array.Copy(buffer,0,grown,0,allreaded);
							buffer = grown;
						}
						Array.Copy(pbuffer,0,buffer,allreaded,writeoffset);
						allreaded += readed;
						result = EHttpConnectionResult.Success;
					}
					else if(arrayError.Contains(sock))
					{
						result = EHttpConnectionResult.ReceiveError;
						break;
					}
					else
					{
						dt = (uint)Environment.TickCount - starttick;
						// The timeout and stop event are checked only when Select reports no data.
						// A steady stream is never cut off by them.
						if(dt >= timeout)
						{
							result = EHttpConnectionResult.ReceiveTimeout;
							break;
						}

						if(m_StopEvent.WaitOne(0,false))
						{
							result = EHttpConnectionResult.Aborted;
							break;
						}
					}
					// oneread stops after the first batch once nothing more is waiting. The length
					// check after the loop still requires at least length bytes.
					if(oneread)
					{
						if(allreaded <= 0)
						{
							continue;
						}
						else
						{
							if(sock.Available == 0)
							{
								break;
							}
						}
					}
					else
					{
						if(allreaded >= length)
						{
							break;
						}
					}
				}
				if(allreaded >= length)
				{
					// When allreaded reaches length the buffer is exactly length bytes, because it
					// grows to no more than length.
					content = buffer;
					return result;
				}
				else
				{
					// На всякий случай запишем данные, если начали чтение
					if(allreaded > 0)
					{
						content = new byte[allreaded];
						Array.Copy(buffer,0,content,0,allreaded);
					}
					return EHttpConnectionResult.ReceiveError;
				}
			}
		}
		
		/// <summary>
		/// Чтение всего контента, оставленного на сокете, без ожидания
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <returns>Возвращает прочитанный контент. Может быть null</returns>
		public byte[] Sock_ReadToEnd(Socket sock)
		{
			ArrayList bufs = new ArrayList();
			int allreaded = 0;
			// Reads only bytes already waiting and never blocks. Returns null when there is
			// nothing to read.
			while(sock.Available > 0)
			{
				byte[] buffer = new byte[1000];
				int readed = sock.Receive(buffer);
				allreaded += readed;
				bufs.Add(new object[]{buffer, readed});
			}
			// Ошибка
			if(allreaded == 0)
			{
				return null;
			}

			// Склеиваем
			byte[] content = new byte[allreaded];
			int icontent = 0;
			for(int i = 0; i < bufs.Count; i++)
			{
				object[] nextbuf = (object[])bufs[i];
				byte[] buffer = (byte[])nextbuf[0];
				int nextreaded = (int)nextbuf[1];

				Array.Copy(buffer,0,content,icontent,nextreaded);
				icontent += nextreaded;
			}
			return content;
		}

		/// <summary>
		/// Запись HTTP-запроса в сокет
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="headers">Начальные заголовки. Необходимые дополняются.</param>
		/// <param name="content">Контент запроса</param>
		public void Sock_WriteHttpDataSync(Socket sock, StringCollection headers, byte[] content)
		{
			Sock_WriteHttpDataAsync(sock,headers,content,600000);
		}
		
		/// <summary>
		/// Запись HTTP-запроса в сокет
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="headers">Начальные заголовки. Необходимые дополняются.</param>
		/// <param name="content">Контент запроса</param>
		/// <param name="timeout">Таймаут</param>
		/// <returns>Возвращает результат операции записи</returns>
		public EHttpConnectionResult Sock_WriteHttpDataAsync(Socket sock, StringCollection headers, byte[] content, int timeout)
		{
			string contenttype = "application/x-www-form-urlencoded";
			return Sock_WriteHttpDataAsync(sock,headers,contenttype,content, timeout);
		}
		
		/// <summary>
		/// Запись HTTP-запроса в сокет
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="headers">Начальные заголовки. Необходимые дополняются.</param>
		/// <param name="contenttype">Тип содержимого "application/x-www-form-urlencoded"</param>
		/// <param name="content">Контент запроса</param>
		/// <param name="timeout">Таймаут</param>
		/// <returns>Возвращает результат операции записи</returns>
		public EHttpConnectionResult Sock_WriteHttpDataAsync(Socket sock, StringCollection headers, string contenttype, byte[] content, int timeout)
		{
			uint starttick = (uint)Environment.TickCount;
			// Дополняем заголовки
			if(content != null && contenttype != null && contenttype != "")
			{
				bool iscontenttype = false;
				bool iscontentlength = false;
				for(int i = 0; i < headers.Count; i++)
				{
					string h = headers[i].ToLower();
					if(h.StartsWith("content-type"))
					{
						iscontenttype = true;
					}
					if(h.StartsWith("content-length"))
					{
						iscontentlength = true;
					}
				}
				if(!iscontenttype)
				{
					headers.Add(string.Format("Content-Type: {0}",contenttype));
				}
				if(!iscontentlength)
				{
					headers.Add(string.Format("Content-Length: {0}",content.Length));
				}
			}
			StringBuilder resstr = new StringBuilder();
			for(int i = 0; i < headers.Count; i++)
			{
				resstr.Append(headers[i]);
				resstr.Append("\r\n");
			}

			string resStr = resstr.ToString();
			// The extra CRLF is the blank line that ends the header block.
			byte[] resultdata = System.Text.Encoding.UTF8.GetBytes(resStr + "\r\n");
			
			// Записываем контент
			if(content != null && content.Length > 0)
			{
				byte[] datasep = System.Text.Encoding.UTF8.GetBytes("\r\n");
				byte[] overalldata = new byte[resultdata.Length + content.Length + datasep.Length];
				Array.Copy(resultdata,0,overalldata,0,resultdata.Length);
				Array.Copy(content,0,overalldata,resultdata.Length,content.Length);
				// The content is followed by one more CRLF, which Content-Length does not count.
				Array.Copy(datasep,0,overalldata,resultdata.Length + content.Length,datasep.Length);

				uint dt = (uint)Environment.TickCount - starttick;
				int newtimeout = Math.Max(0,timeout - (int)dt);
				EHttpConnectionResult result = Sock_WriteContentAsync(sock,overalldata,newtimeout);
				if(result != EHttpConnectionResult.Success)
				{
					return result;
				}
				// Save headers sended
				StringBuilder allstr = new StringBuilder();
				for(int i = 0; i < headers.Count; i++)
				{
					allstr.Append("\n\t");
					allstr.Append(HideSecretHeader(headers[i]));
				}
				TcpLog.Write(string.Format("Write header: {0}",allstr.ToString()));
			}
			else
			{
				uint dt = (uint)Environment.TickCount - starttick;
				int newtimeout = Math.Max(0,timeout - (int)dt);
				// With no content the header text is sent without a body. Sock_WriteStringAsync
				// adds the final CRLF, so the block still ends with a blank line.
				EHttpConnectionResult result = Sock_WriteStringAsync(sock, resStr, timeout);
				if(result != EHttpConnectionResult.Success)
				{
					return result;
				}
				// Save headers sended
				StringBuilder allstr = new StringBuilder();
				for(int i = 0; i < headers.Count; i++)
				{
					allstr.Append("\n\t");
					allstr.Append(HideSecretHeader(headers[i]));
				}
				TcpLog.Write(string.Format("Write header: {0}",allstr.ToString()));
			}
			return EHttpConnectionResult.Success;
		}

		/// <summary>
		/// Скрывает учетные данные в заголовке для записи в журнал
		/// </summary>
		/// <param name="header">Заголовок</param>
		private static string HideSecretHeader(string header)
		{
			if(header == null)
			{
				return header;
			}
			string h = header.ToLower();
			if(h.StartsWith("proxy-authorization") || h.StartsWith("authorization"))
			{
				// Keeps the header name and colon and masks the value. A line with no colon
				// becomes " ***".
				return header.Substring(0, header.IndexOf(':') + 1) + " ***";
			}
			return header;
		}

		/// <summary>
		/// Запись строки в сокет
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="str">Строка</param>
		public int Sock_WriteStringSync(Socket sock, string str)
		{
			byte[] resultdata = System.Text.Encoding.UTF8.GetBytes(str + "\r\n");
			if(resultdata.Length > 0)
			{
				// Send may return fewer bytes than given, and the count is handed back to the
				// caller.
				return sock.Send(resultdata);
			}
			return 0;
		}

		/// <summary>
		/// Запись строки в сокет
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="str">Строка</param>
		/// <param name="timeout">Таймаут</param>
		/// <returns>Возвращает результат операции записи</returns>
		public EHttpConnectionResult Sock_WriteStringAsync(Socket sock, string str, int timeout)
		{
			WaitHandle[] waiters = null;
			int waiterIndex = 0;

			byte[] resultdata = System.Text.Encoding.UTF8.GetBytes(str + "\r\n");

			IAsyncResult iar = sock.BeginSend(resultdata,0,resultdata.Length,SocketFlags.None, null, null);
			// Ожидаем завершения
			waiters = new WaitHandle[2]{iar.AsyncWaitHandle,m_StopEvent};
			waiterIndex = WaitHandle.WaitAny(waiters, timeout, false);
			switch(waiterIndex)
			{
				case 0: // Событие записи данных
					// EndSend rethrows a send failure as an exception, so a SendError result is
					// never returned from here.
					sock.EndSend(iar);
					return EHttpConnectionResult.Success;
				case 1: // Остановка ожидания
					return EHttpConnectionResult.Aborted;
				case WaitHandle.WaitTimeout: // Время вышло
				default:
					return EHttpConnectionResult.SendTimeout;
			}
		}

		/// <summary>
		/// Запись контента в сокет
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="content">Контент</param>
		public int Sock_WriteContentSync(Socket sock, byte[] content)
		{
			if(content.Length > 0)
			{
				return sock.Send(content);
			}
			return 0;
		}
		
		/// <summary>
		/// Запись контента в сокет
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="content">Контент</param>
		/// <param name="timeout">Таймаут</param>
		/// <returns>Возвращает результат операции записи</returns>
		public EHttpConnectionResult Sock_WriteContentAsync(Socket sock, byte[] content, int timeout)
		{
			WaitHandle[] waiters = null;
			int waiterIndex = 0;

			// Ждем отправки
			IAsyncResult iar = sock.BeginSend(content,0,content.Length,SocketFlags.None, null, null);
			// Ожидаем завершения
			waiters = new WaitHandle[2]{iar.AsyncWaitHandle,m_StopEvent};
			waiterIndex = WaitHandle.WaitAny(waiters, timeout, false);
			switch(waiterIndex)
			{
				case 0: // Событие записи данных
					sock.EndSend(iar);
					return EHttpConnectionResult.Success;
				case 1: // Остановка ожидания
					return EHttpConnectionResult.Aborted;
				case WaitHandle.WaitTimeout: // Время вышло
				default: 
					return EHttpConnectionResult.SendTimeout;
			}
		}
		
		/// <summary>
		/// Правильное закрытие соединения с сервером
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		public void SocketClosing(Socket sock)
		{
			try
			{
				sock.Close();
                TcpLog.Write("TCP sock closed");
            }
			catch(Exception ex)
			{
                Log.Write("TcpConnection",ex.ToString());
                TcpLog.Write("TCP closing error: " + ex.Message);
			}
		}
        public void SocketClosingProxy(Socket sock)
        {
            SocketClosing(sock);
        }
		/// <summary>
		/// Правильное закрытие соединения с сервером.
		/// Корректный разрыв соединений, когда данные уже отправлены, но еще не приняты.
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		public void SocketGracefulClosing1(Socket sock)
		{
            try
            {
                try
                {
                    sock.Shutdown(SocketShutdown.Send);
                    TcpLog.Write("TCP sock shutdown sent");

                    TcpLog.Write("Wait for closing...");
                    // Wait for the host to close
                    byte[] buffer = new byte[1];
                    int returnValue = sock.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                    // Blocks until the peer closes or sends a byte, with no timeout, so the peer
                    // sees the send shutdown before the socket is closed.
                    TcpLog.Write(string.Format("TCP sock read last {0} bytes", returnValue));

                }
                finally
                {
                    sock.Close();
                    TcpLog.Write("TCP sock closed");
                }
            }
            catch (Exception ex)
            {
                Log.Write("TcpConnetion", ex.ToString());
                TcpLog.Write("TCP closing error: " + ex.Message);
            }
        }

        public void SocketGracefulClosing2(Socket sock)
        {
            try
            {
                // Shuts down the send side and closes right away without waiting for the peer.
                // Close runs even if Shutdown throws.
                try
                {
                    sock.Shutdown(SocketShutdown.Send);
                    TcpLog.Write("TCP sock shutdown sent");
                }
                finally
                {
                    sock.Close();
                    TcpLog.Write("TCP sock closed");
                }
            }
            catch (Exception ex)
            {
                Log.Write("TcpConnetion", ex.ToString());
                TcpLog.Write("TCP closing error: " + ex.Message);
            }
        }
		/// <summary>
		/// Завершить передачу данных
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		public void SendShutdown(Socket sock)
		{
			try
			{
                // Waits 100 ms before shutting down the send side, which gives queued sends time
                // to go out first.
                Thread.Sleep(0x64);
				sock.Shutdown(SocketShutdown.Send);
				TcpLog.Write("TCP sock shutdown");
			}
			catch(Exception ex)
			{
                Log.Write("TcpConnetion", ex.ToString());
                TcpLog.Write("TCP shutdown error: " + ex.Message);
			}
		}

		/// <summary>
		/// Ответ HTTP клиенту
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="response">Ответ</param>
		public bool Sock_HttpSendResponse(Socket sock, string response)
		{
			return Sock_HttpSendResponse(sock, response, null, null);
		}
		
		/// <summary>
		/// Ответ HTTP клиенту
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="response">Ответ</param>
		/// <param name="content">Контент</param>
		public bool Sock_HttpSendResponse(Socket sock, string response, byte[] content)
		{
			return Sock_HttpSendResponse(sock, response, null, content);
		}
		
		/// <summary>
		/// Ответ HTTP клиенту
		/// </summary>
		/// <param name="sock">Экземпляр сокета</param>
		/// <param name="response">Ответ</param>
		/// <param name="subheaders">Дополнительные заголовки</param>
		/// <param name="content">Контент</param>
		public bool Sock_HttpSendResponse(Socket sock, string response, StringCollection subheaders, byte[] content)
		{
			StringCollection headers = new StringCollection();
			// Ставим заголовки
			headers.Add(string.Format("HTTP/1.1 {0}",response));
			headers.Add(string.Format("Server: {0}","Lanvaria LS"));
			headers.Add(string.Format("Date: {0}",DateTime.Now.ToString()));
			headers.Add("Cache-control: no-cache");
			if(subheaders != null)
			{
				for(int i = 0; i < subheaders.Count; i++)
				{
					headers.Add(subheaders[i]);
				}
			}

			// A failed send closes the socket here, so after a false return the caller must not
			// use it.
			EHttpConnectionResult result = Sock_WriteHttpDataAsync(sock,headers,content, 20000);
			if(result != EHttpConnectionResult.Success)
			{
                Log.Write("TcpConnetion", "Send Error. Closing");
				SocketClosing(sock);
				return false;
			}
			return true;
		}

		// constants

		public static string http_ = "HTTP/";
		public static string http_200OK = "200 OK";
		public static string http_200Connected = "200 Connected";
		public static string http_400BadRequest = "400 Bad Request";
		public static string http_401Unauthorized = "401 Unauthorized";
		public static string http_403Forbidden = "403 Forbidden";
        public static string http_404NotFound = "404 NotFound";
        public static string http_405NotAllowed = "405 Method Not Allowed";
		public static string http_500InternalError = "500 Internal Server Error";
		

	}
}
