// Stand-in for UnityEngine.WWW: a real HTTP request, a GET, or a POST of a WWWForm's fields (or a file:// read,
// as the image cache does). It starts at once on a worker thread; reading isDone (or any result) waits for the
// answer, so a request never seems to time out only because frames run faster than the network. error is null on
// success, else the HTTP status ("404 Not Found") or the failure's message.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		// How long a request may take, in real seconds, before it fails.
		const int TimeoutMilliseconds = 60000;

		readonly string m_Url;
		readonly ManualResetEvent m_Done = new ManualResetEvent(false);
		byte[] m_Bytes;
		string m_Error;
		Texture2D m_Texture;
		WebRequest m_Request;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			m_Url = url;
			byte[] body = form != null ? form.data : null;
			ThreadPool.QueueUserWorkItem(delegate { Fetch(body); });
		}

		public bool isDone { get { return m_Done.WaitOne(TimeoutMilliseconds); } }

		public string error { get { Wait(); return m_Error; } }

		public byte[] bytes { get { Wait(); return m_Bytes ?? new byte[0]; } }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) m_Texture = Texture2D.FromImage(bytes);
				return m_Texture;
			}
		}

		public void Dispose()
		{
			WebRequest request = m_Request;
			if (request != null && !m_Done.WaitOne(0)) request.Abort();
		}

		// Escapes a string for a URL or a form field: letters, digits and -_. stay, a space becomes '+', any
		// other character its UTF-8 bytes as %XX.
		public static string EscapeURL(string s)
		{
			StringBuilder escaped = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.')
					escaped.Append(c);
				else if (c == ' ')
					escaped.Append('+');
				else
					escaped.Append('%').Append(b.ToString("X2"));
			}
			return escaped.ToString();
		}

		void Wait()
		{
			if (!isDone && m_Error == null) m_Error = "timed out";
		}

		void Fetch(byte[] body)
		{
			try
			{
				m_Request = WebRequest.Create(m_Url);
				m_Request.Timeout = TimeoutMilliseconds;
				HttpWebRequest http = m_Request as HttpWebRequest;
				if (http != null)
				{
					http.Proxy = null;
					http.ServicePoint.Expect100Continue = false;
				}
				if (body != null)
				{
					m_Request.Method = "POST";
					m_Request.ContentType = "application/x-www-form-urlencoded";
					m_Request.ContentLength = body.Length;
					using (Stream stream = m_Request.GetRequestStream()) stream.Write(body, 0, body.Length);
				}
				using (WebResponse response = m_Request.GetResponse())
					m_Bytes = ReadAll(response);
			}
			catch (WebException e)
			{
				HttpWebResponse response = e.Response as HttpWebResponse;
				if (response != null)
				{
					using (response)
					{
						m_Error = (int)response.StatusCode + " " + response.StatusDescription;
						m_Bytes = ReadAll(response);
					}
				}
				else
				{
					m_Error = e.Message;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			finally
			{
				m_Done.Set();
			}
		}

		static byte[] ReadAll(WebResponse response)
		{
			using (Stream stream = response.GetResponseStream())
			using (MemoryStream memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}
	}
}
