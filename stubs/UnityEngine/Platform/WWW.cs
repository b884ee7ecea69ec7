// Stand-in for UnityEngine.WWW (Unity engine's legacy web request): URL escaping as Unity does (UTF-8,
// '%XX' escapes, space as '+'); a request made with it fetches the URL over HTTP in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		Task<HttpResponseMessage> m_task;
		byte[] m_bytes;
		string m_error;
		bool m_done;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			try { m_task = s_client.SendAsync(request); }
			catch (Exception e) { m_error = e.Message; m_done = true; m_bytes = new byte[0]; }
		}

		public string url { get; private set; }
		public bool isDone
		{
			get
			{
				if (!m_done && m_task != null && m_task.IsCompleted)
				{
					try
					{
						HttpResponseMessage response = m_task.Result;
						m_bytes = response.Content.ReadAsByteArrayAsync().Result;
						if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
					catch (Exception e)
					{
						m_error = (e.InnerException ?? e).Message;
						m_bytes = new byte[0];
					}
					m_done = true;
				}
				return m_done;
			}
		}
		public override bool keepWaiting { get { return !isDone; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public void Dispose() { }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s == "") return "";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if (c == ' ') sb.Append('+');
				else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '!' || c == '*' || c == '\'' || c == '(' || c == ')')
					sb.Append(c);
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
				else bytes.AddRange(e.GetBytes(c.ToString()));
			}
			return e.GetString(bytes.ToArray());
		}
	}

	public sealed class WWWForm
	{
		StringBuilder m_body = new StringBuilder();
		public void AddField(string fieldName, string value)
		{
			if (m_body.Length > 0) m_body.Append('&');
			m_body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(m_body.ToString()); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}
}
