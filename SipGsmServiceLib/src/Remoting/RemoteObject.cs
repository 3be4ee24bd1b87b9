using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using SipGsmServiceLib.Other;

namespace SipGsmServiceLib.Remoting
{
	//базовый объект для C(S)MService и C(S)MServiceManager
	//в смысле обмена сообщениями между сервисом и менеджером
	abstract public class RemoteObject
	{
		//класс сообщения передаваемого между сервисом и менеджером
		//т.е. запроса и ответа
		protected class Message
		{
			~Message()
			{
				if (Event != null) { Event = null; }
			}
			public Guid                 ID    = Guid.Empty;
			public string               Text  = null;
			public ManualResetEvent     Event = null;
		}

		private Thread              m_ReadThread  = null;
		private Socket              m_Socket      = null;
		private Hashtable           m_Messages    = new Hashtable(32);
		private ManualResetEvent    m_StopEvent   = new ManualResetEvent(false);
		private string              m_RecvString  = "";
		private LogFile             m_log         = new LogFile();
		private bool                m_logCreated  = false;

		public event EventHandler OnDisconnected;

		~RemoteObject()
		{
			Disconnect();
			m_StopEvent.Close();
		}

		//закрывает коннект
		public void Disconnect()
		{
			if (m_Socket == null) return;

			m_StopEvent.Set();
			m_ReadThread.Join();
			m_ReadThread = null;
		}

		public void CreateLog(string filename)
		{
			m_logCreated = true;
			m_log.Create(Path.Combine(CommonSettings.BaseLogDir, "Service"), filename);
		}

		//открывает коннект
		public void BindSocket(Socket sock)
		{
			m_Socket     = sock;

			m_ReadThread = new Thread(new ThreadStart(ReceiveProc));
			m_ReadThread.Start();
		}

		//получает ответ по отправленному запросу

		//здесь организован следующий механизм
		//каждое сообщение имеет свой идентификатор. В результате вызова этой функции
		//появляется запрос, который отправляется на сторону сервиса
		//сама функция ждет на ивенте идентификатора отправленного запроса
		//когда получает ответное сообщение, распознает, что его ждет эта функция (по ID)
		//устанавливает ивент и ивент прерывает задержку в этой функции
		//если по истечении таймаута ивент не установился, то соответственно
		//функция заканчивает свою работу с ошибкой

		protected bool Request(string request, out string response)
		{
			response = null;
			if (request == null) { WriteLog("Request -- ERROR empty request"); return false; }
			if (request.Length == 0) { WriteLog("Request -- ERROR empty request"); return false; }
			if (m_Socket == null) { WriteLog("Request -- ERROR null socket"); return false; }
			if (m_Socket.Connected == false) { WriteLog("Request -- ERROR socket not connected"); return false; }

			bool bRes = false;

			//formatting request
			Message msg = new Message();
			msg.ID      = Guid.NewGuid();
			msg.Text    = request;
			msg.Event   = EventPool.GetEvent(false);
			m_Messages[msg.ID] = msg;

			string reqstr   = "msg_begin" + msg.ID.ToString() + "\r\n" + msg.Text + "\r\nmsg_end";
			WriteLog("Request -- request:\n" + reqstr + "\n");

			byte[] sndbuff = Encoding.UTF8.GetBytes(reqstr);

			try
			{
				IAsyncResult sndres = m_Socket.BeginSend(sndbuff, 0, sndbuff.Length, SocketFlags.None, null, null);
				if (sndres.AsyncWaitHandle.WaitOne(CommonSettings.ConnectionTimeout, false))
				{
					m_Socket.EndSend(sndres);
					bRes = true;
				}
			}
			catch (Exception e) { WriteLog("Request -- EXCEPTION on Sock.BeginSend:\n" + e.ToString()); }

			if (bRes == false)
			{
				lock (m_Messages) { m_Messages.Remove(msg.ID); }
				EventPool.ReleaseEvent(msg.Event); msg.Event = null;
                return false;
			}
            
			bRes = false;
            //waiting for response message
            if (msg.Event.WaitOne(CommonSettings.ConnectionTimeout, false))
			{
				response = msg.Text;
				bRes = true;
			}
            else WriteLog("Request -- waiting for response timed out");

			lock (m_Messages) { m_Messages.Remove(msg.ID); }
			EventPool.ReleaseEvent(msg.Event); msg.Event = null;
			return bRes;
		}

		protected bool Send(Message msg)
		{
			bool       bRes   = false;
			string     sndstr = "msg_begin" + msg.ID.ToString() + "\r\n" + msg.Text + "\r\nmsg_end";
			WriteLog("Send -- text:\n" + sndstr + "\n");

			byte[] sndbuff    = Encoding.UTF8.GetBytes(sndstr);

			try
			{
				IAsyncResult sndres = m_Socket.BeginSend(sndbuff, 0, sndbuff.Length, SocketFlags.None, null, null);
				if (sndres.AsyncWaitHandle.WaitOne(CommonSettings.ConnectionTimeout, false))
				{
					m_Socket.EndSend(sndres);
					bRes = true;
				}
			}
			catch (Exception e) { WriteLog("Send -- EXCEPTION on Sock.BeginSend:\n" + e.ToString()); }
			
			return bRes;
		}

		abstract protected void ProcessRemoteRequest(Message msg);

		private void ReceiveProc()
		{
			WriteLog("ReceiveProc -- started");
			byte[]       rcvbuff  = new byte[4096];
			// One decoder for the whole stream keeps a character split between two receives.
			Decoder      decoder  = Encoding.UTF8.GetDecoder();
			IAsyncResult rcvres   = null;
			int          bytesRcv = -1;

			while (true)
			{
				bytesRcv = -1;

				try
				{
					rcvres          = m_Socket.BeginReceive(rcvbuff, 0, rcvbuff.Length, SocketFlags.None, null, null);
					WaitHandle[] evs = new WaitHandle[]{rcvres.AsyncWaitHandle, m_StopEvent};
					bytesRcv        = WaitHandle.WaitAny(evs);
				}
				catch (Exception e) { WriteLog("ReceiveProc -- EXCEPTION on Sock.BeginReceive\n" + e.ToString()); }

				//если событие не сигнальное, значит теперь надо выйти
				if (bytesRcv != 0) { m_StopEvent.Reset(); break; }

				//по идее результат всегда имеет положительное значение
				bytesRcv  = 0;
				try { bytesRcv = m_Socket.EndReceive(rcvres); }
				catch (Exception e) { WriteLog("ReceiveProc -- EXCEPTION on Sock.EndReceive\n" + e.ToString()); }

                if (bytesRcv <= 0) { WriteLog("ReceiveProc -- ERROR received " + bytesRcv + " bytes. closing socket"); break; }
                else
                {
                    if (bytesRcv > 0)
                    {
                        WriteLog("ReceiveProc -- received " + bytesRcv + " bytes");
                        char[] chars = new char[decoder.GetCharCount(rcvbuff, 0, bytesRcv)];
                        string text = new string(chars, 0, decoder.GetChars(rcvbuff, 0, bytesRcv, chars, 0));
                        ProcessReceived(text);
                    }
                }
			}
			
			try { m_Socket.Shutdown(SocketShutdown.Both); }
			catch (Exception e) { WriteLog("ReceiveProc -- EXCEPTION on Sock.Shutdown\n" + e.ToString()); }
			
			try { m_Socket.Close(); }
			catch (Exception e) { WriteLog("ReceiveProc -- EXCEPTION on Sock.Close\n" + e.ToString()); }
			
			m_Socket      = null;
			if (OnDisconnected != null) { OnDisconnected(this, null); }
		}

		private void ProcessReceived(string text)
		{
			if (text == null) return;
			if (text.Length == 0) return;

			Message[] arrMessages = GetMessagesFromString(text);
			if (arrMessages.Length == 0) return;

			for (int i = 0; i < arrMessages.Length; i++)
			{
				Message msg = arrMessages[i];
				ProcessMessage(msg);
			}
		}

		//основная функция анализа протокола обмена сообщениями
		private Message[] GetMessagesFromString(string text)
		{
			Message[]    arrRes    = new Message[0];
			List<Message> resMsgs   = new List<Message>(16);
			
			if (text == null) return arrRes;

			//если в локальной строке что-то было, тогда надо дополнить текущую строку
			//и постараться определить границы сообщения
			if (m_RecvString.Length > 0)
			{
				//находим конец полученного текста, если середина - выходим,
				//если конец - собранные текста передаем функции которая формирует
				//экземпляр сообщения и все это добавляем в очередь распознанных сообщений
				// The end marker can be split between two pieces, so the buffered tail that could
				// hold its start is moved to the front of this piece.
				int back = Math.Min(m_RecvString.Length, "msg_end".Length - 1);
				text = m_RecvString.Substring(m_RecvString.Length - back) + text;
				m_RecvString = m_RecvString.Remove(m_RecvString.Length - back);
				int eidx = text.IndexOf("msg_end");
				if (eidx == -1)
				{
					//если в этом куске середина сообщения, то вообще его добавляем
					//в глобальную строку и уходим
					m_RecvString += text;
					return arrRes; //выход
				}

				//иначе добавляем в глобальную строку ту часть куска, которая описывает текущее сообщение
				m_RecvString += text.Substring(0, eidx + "msg_end".Length);
				//и пытаемся распознать сообщение
				Message msgParsed = ParseMessage(m_RecvString);
				if (msgParsed != null) { resMsgs.Add(msgParsed); }

				//очищаем глобальную строку и удаляем из текста кусок который включен в начало данного сообщения
				m_RecvString = "";
				text         = text.Remove(0, eidx + "msg_end".Length);
			}

			//теперь обрабатываем новый текст
			int begidx = -1, endidx = -1;

			while(true)
			{
				begidx = text.IndexOf("msg_begin");
				endidx = text.IndexOf("msg_end");

				if (begidx < 0) { break; }
				if (endidx <= begidx) { break; }

				string msgtext = text.Substring(begidx, endidx + "msg_end".Length - begidx);
				text = text.Remove(begidx, (endidx + "msg_end".Length - begidx));

                WriteLog("Received --\n" + msgtext + "\n");

				Message msgParsed = ParseMessage(msgtext);
				if (msgParsed != null) { resMsgs.Add(msgParsed); }
			}

			//если что-то осталось - то это добавляем в глобальную строку
			if (text.Length > 0) { m_RecvString += text; }

			//если получили хоть одно сообщение добавим в результат функции
			if (resMsgs.Count > 0)
			{
				arrRes = new Message[resMsgs.Count];
				resMsgs.CopyTo(arrRes);
				resMsgs.Clear();
			}
			
			return arrRes;
		}

		//разбирает строку и записывает ее части в структуру
		//составной части сообщения
		private Message ParseMessage(string str)
		{
			Message res = null;

			//проверяем формат сообщения
			if (str.StartsWith("msg_begin") == false) return res;
			if (str.EndsWith("msg_end") == false) return res;

			//удаляем начало строка "msg_begin" и конец "msg_end"
			str = str.Replace("msg_begin", "");
			str = str.Replace("msg_end", "");

			//ищем unique_id
			int idx = str.IndexOf("\r\n");
			if (idx < 1) { return res; }
			string tmp = str.Substring(0, idx);

			//если парсинг идентификатора прошел успешно формируем наше сообщение
			Guid guidUniqueId = Guid.Empty;
			try { guidUniqueId = new Guid(tmp); } catch { }
			if (guidUniqueId != Guid.Empty)
			{
				res    = new Message();
				res.ID = guidUniqueId;
				res.Text = str.Substring(idx + "\r\n".Length);

				idx = res.Text.LastIndexOf("\r\n");
				//если в конце есть сочетание "\r\n", удаляем его
				if (idx > 0) { res.Text = res.Text.Remove(idx); }
			}
			
			return res;
		}

		//обработка собранных сообщений
		private void ProcessMessage(Message msg)
		{
		    if (msg == null) return;
		    
			Message      msgFind  = null;
			bool         bRemote  = false;

			//check if other side waits answer for request
			lock (m_Messages)
			{
				//если обработанная функция содержит такой ID запроса, то эта функция
				//есть ответ на текущий запрос (нам придет текст ответа и мы установим событие)
				if (m_Messages.ContainsKey(msg.ID))
				{
					msgFind = m_Messages[msg.ID] as Message;
					//записываем ответ обрабатывающей функции
					msgFind.Text = msg.Text;
					msgFind.Event.Set();
				}
				else bRemote = true;
			}
			//если обработанная функция не содержит заранее запрошенного ИД, значит
			//это запрос (т.е. нужно отправить ответ на этот запрос)
			if (bRemote)
			{
				ProcessRemoteRequest(msg);
			}
		}
		
		protected void WriteLog(string message)
		{
		    if (m_logCreated)
                m_log.Write(message);
		}
	}
}
