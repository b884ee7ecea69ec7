// Part of the stand-ins for the game's servers (stubs/GameServer): the HTTP/1.1 plumbing they share, not the
// game's server code. A listener on the loopback address only; each connection (TLS when a certificate is
// given) reads requests one after another (keep-alive) and hands each to the endpoint's handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace KingdomsGameServer
{
	/// <summary>One HTTP request: method, path, query fields, host and body.</summary>
	public sealed class HttpRequest
	{
		public string Method;
		/// <summary>The path without the query; an absolute URI (a request through a proxy) is cut to its path.</summary>
		public string Path;
		public string Host;
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];

		public string BodyText { get { return Encoding.UTF8.GetString(Body); } }

		/// <summary>The query field, or null. A field without '=' ("send.c") has an empty value.</summary>
		public string Field(string name)
		{
			string value;
			return Query.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>The body's form fields (name=value&amp;...), unescaped.</summary>
		public Dictionary<string, string> Form()
		{
			return ParseFields(BodyText);
		}

		internal static Dictionary<string, string> ParseFields(string text)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string name = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				fields[name] = value;
			}
			return fields;
		}
	}

	/// <summary>A client connection: writes whole responses, or one chunked response that stays open
	/// and carries one message a chunk (the boxes' message stream).</summary>
	public sealed class HttpConnection
	{
		readonly Stream m_stream;
		readonly object m_writeLock = new object();
		bool m_chunkedStarted;

		internal HttpConnection(Stream stream) { m_stream = stream; }

		public bool Closed { get; private set; }

		public void Respond(int code, string reason, string contentType, string body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
			string head = "HTTP/1.1 " + code + " " + reason + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + bytes.Length +
				"\r\nConnection: keep-alive\r\n\r\n";
			Write(Concat(Encoding.ASCII.GetBytes(head), bytes));
		}

		/// <summary>Sends one message as one chunk of the connection's open chunked response (its
		/// header goes out before the first chunk). Header, data and the chunk's end go out in one write.</summary>
		public void SendChunk(byte[] data)
		{
			lock (m_writeLock)
			{
				byte[] head = new byte[0];
				if (!m_chunkedStarted)
				{
					head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nTransfer-Encoding: chunked\r\nConnection: keep-alive\r\n\r\n");
					m_chunkedStarted = true;
				}
				byte[] size = Encoding.ASCII.GetBytes(data.Length.ToString("x") + "\r\n");
				Write(Concat(head, size, data, Encoding.ASCII.GetBytes("\r\n")));
			}
		}

		void Write(byte[] bytes)
		{
			lock (m_writeLock)
			{
				if (Closed) return;
				try
				{
					m_stream.Write(bytes, 0, bytes.Length);
					m_stream.Flush();
				}
				catch (Exception)
				{
					Closed = true;
				}
			}
		}

		internal void Close()
		{
			Closed = true;
			try { m_stream.Dispose(); }
			catch (Exception) { }
		}

		static byte[] Concat(params byte[][] parts)
		{
			MemoryStream all = new MemoryStream();
			foreach (byte[] part in parts) all.Write(part, 0, part.Length);
			return all.ToArray();
		}
	}

	/// <summary>A listener on 127.0.0.1 at a port the system picks; Address is "localhost:port".</summary>
	public abstract class HttpEndpoint
	{
		readonly X509Certificate2 m_certificate;
		TcpListener m_listener;

		protected HttpEndpoint(X509Certificate2 certificate) { m_certificate = certificate; }

		public int Port { get; private set; }
		public string Address { get { return "localhost:" + Port; } }

		/// <summary>Answers one request on its connection.</summary>
		protected abstract void Handle(HttpConnection connection, HttpRequest request);

		/// <summary>The connection closed (the client went away).</summary>
		protected virtual void Closed(HttpConnection connection) { }

		public void Start()
		{
			m_listener = new TcpListener(IPAddress.Loopback, 0);
			m_listener.Start();
			Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			Thread accept = new Thread(AcceptLoop) { IsBackground = true, Name = GetType().Name };
			accept.Start();
		}

		void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try { client = m_listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				Thread serve = new Thread(() => Serve(client)) { IsBackground = true, Name = GetType().Name + " connection" };
				serve.Start();
			}
		}

		void Serve(TcpClient client)
		{
			HttpConnection connection = null;
			try
			{
				Stream stream = client.GetStream();
				if (m_certificate != null)
				{
					// RemoteHTTPRequest offers TLS 1.0 to 1.2.
					SslStream ssl = new SslStream(stream, false);
					ssl.AuthenticateAsServer(m_certificate, false, SslProtocols.Tls12 | SslProtocols.Tls13, false);
					stream = ssl;
				}
				connection = new HttpConnection(stream);
				BufferedStream input = new BufferedStream(stream);
				while (!connection.Closed)
				{
					HttpRequest request = ReadRequest(input);
					if (request == null) break;
					Handle(connection, request);
				}
			}
			catch (Exception e)
			{
				GameServer.Log(GetType().Name + ": connection ended: " + e.Message);
			}
			finally
			{
				if (connection != null)
				{
					connection.Close();
					Closed(connection);
				}
				client.Close();
			}
		}

		static HttpRequest ReadRequest(Stream input)
		{
			string line = ReadLine(input);
			while (line != null && line.Length == 0) line = ReadLine(input);
			if (line == null) return null;
			string[] parts = line.Split(' ');
			if (parts.Length < 2) throw new InvalidDataException("bad request line: " + line);
			HttpRequest request = new HttpRequest { Method = parts[0] };
			for (string header = ReadLine(input); !string.IsNullOrEmpty(header); header = ReadLine(input))
			{
				int colon = header.IndexOf(':');
				if (colon > 0) request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
			}
			string target = parts[1];
			if (target.StartsWith("http://") || target.StartsWith("https://"))
			{
				Uri uri = new Uri(target);
				request.Host = uri.Authority;
				target = uri.PathAndQuery;
			}
			string host;
			if (request.Host == null && request.Headers.TryGetValue("Host", out host)) request.Host = host;
			int question = target.IndexOf('?');
			request.Path = question < 0 ? target : target.Substring(0, question);
			if (question >= 0) request.Query = HttpRequest.ParseFields(target.Substring(question + 1));
			string length;
			if (request.Headers.TryGetValue("Content-Length", out length))
			{
				int count = int.Parse(length);
				request.Body = new byte[count];
				int read = 0;
				while (read < count)
				{
					int n = input.Read(request.Body, read, count - read);
					if (n <= 0) throw new EndOfStreamException();
					read += n;
				}
			}
			return request;
		}

		static string ReadLine(Stream input)
		{
			StringBuilder line = new StringBuilder();
			while (true)
			{
				int b = input.ReadByte();
				if (b < 0) return line.Length > 0 ? line.ToString() : null;
				if (b == '\n') break;
				if (b != '\r') line.Append((char)b);
			}
			return line.ToString();
		}
	}
}
