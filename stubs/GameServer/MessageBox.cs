// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: what the realm box and
// battle box stand-ins share. The client sends GET /?send.c&compression=1&session=<id>&order=<order>, where an
// order is "Msg <n>\n<message>", "Ack <n>" or a bare word ("ping", "getcrestsetup"). Replies go back on the
// same connection as the chunks of one open chunked response, a message a chunk: "Ack <n>", "Msg <n>\n
// <message>", or a bare reply; with compression=1 a long one is sent as "Z|" and its zlib deflate with the
// dictionary the client inflates with (ZLIBW). Each session numbers and acknowledges its messages with the
// project's AckSendReceive, as the client does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Ionic.Zlib;

namespace KingdomsGameServer
{
	public abstract class MessageBox : HttpEndpoint
	{
		/// <summary>Messages longer than this go compressed when the client allows it.</summary>
		const int CompressAbove = 2048;
		const float ResendSeconds = 10f;

		/// <summary>The preset dictionary ZLIBW inflates the client's "Z|" replies with.</summary>
		static readonly byte[] ms_dictionary = Encoding.ASCII.GetBytes("Grazer\0Grazing\0Mobile\0Church\0Mansions\0Market\0WaitingToCallIdle\0Sheep\0BlackSmith\0Collector\0Silver\0CreatingWorker\0Houses\0WorkerLifeTime\0SkilledWorkerLifetime\0Barren\0Producing\0Food\0Sand\0TownBuilding\0Single\0Crop\0Sea\0Slope\0Path\0OuterWall\0Recurring\0True\0Constructable\0Structure\0Perimeter\0None\0Riverbed\0Grass\0DecidForest\0Wood\0PineForest\0Producer\0999\0Structure\0Common\0StatesEnd\0False\03\02\01\010\0999\0Cell\0\t\t\0{\0}\00\0");

		/// <summary>A client's session on this box: its message numbering and the connection its
		/// replies currently go to.</summary>
		protected sealed class Session
		{
			public string Id;
			public Account Account;
			public AckSendReceive Messages;
			public HttpConnection Connection;
			public bool Compress;
			public Stopwatch SinceUpdate = Stopwatch.StartNew();
			/// <summary>What the box keeps for this session.</summary>
			public object State;
		}

		readonly Dictionary<string, Session> m_sessions = new Dictionary<string, Session>();
		readonly string m_name;

		protected MessageBox(string name, X509Certificate2 certificate) : base(certificate)
		{
			m_name = name;
		}

		/// <summary>The login box, to find the player of a session.</summary>
		public LoginBox LoginBox { get; set; }

		/// <summary>A message the client sent (the text after the "Msg n" line).</summary>
		protected abstract void OnMessage(Session session, string message);

		/// <summary>True for the client's first message to the box ("Msg 0" and its Connect).</summary>
		protected abstract bool IsConnectMessage(string order);

		/// <summary>A bare order ("ping", "getcrestsetup"...); true when handled.</summary>
		protected virtual bool OnBareOrder(Session session, string order) { return order == "ping"; }

		protected override void Handle(HttpConnection connection, HttpRequest request)
		{
			string order = request.Field("order");
			if (Environment.GetEnvironmentVariable("GAMESERVER_TRACE") != null) GameServer.Log(m_name + " <- " + (order ?? request.Path).Replace("\n", "\\n"));
			if (request.Field("send.c") == null || order == null)
			{
				connection.Respond(404, "Not Found", "text/plain", "");
				return;
			}
			Session session = GetSession(request.Field("session") ?? "");
			lock (session)
			{
				if (session.Account == null && LoginBox != null) session.Account = LoginBox.FindBySession(session.Id);
				// A Connect on a new connection starts the numbering again; one resent on the same
				// connection is a repeat, acknowledged again only.
				if (IsConnectMessage(order) && session.Connection != connection) session.Messages = NewMessages(session);
				session.Connection = connection;
				session.Compress = request.Field("compression") == "1";
				session.Messages.Update((float)session.SinceUpdate.Elapsed.TotalSeconds);
				session.SinceUpdate.Restart();
				if (order.StartsWith("Msg ") || order.StartsWith("Ack "))
				{
					string message = session.Messages.ReceiveMessage(order);
					if (message != null)
					{
						try
						{
							OnMessage(session, message);
						}
						catch (Exception e)
						{
							GameServer.Log(m_name + ": could not answer \"" + FirstLine(message) + "\": " + e);
						}
					}
				}
				else if (!OnBareOrder(session, order))
				{
					GameServer.Log(m_name + ": unknown order " + order);
				}
			}
		}

		/// <summary>Sends a message to the session's client, numbered, kept until acknowledged.</summary>
		protected void Send(Session session, string message)
		{
			int id;
			session.Messages.SendMessage(message, out id);
		}

		/// <summary>Sends a bare reply (not numbered) to the session's client.</summary>
		protected void SendBare(Session session, string reply)
		{
			Transmit(session, reply);
		}

		/// <summary>The session of this id, or null when the box has none.</summary>
		protected Session FindSession(string id)
		{
			lock (m_sessions)
			{
				Session session;
				return id != null && m_sessions.TryGetValue(id, out session) ? session : null;
			}
		}

		Session GetSession(string id)
		{
			lock (m_sessions)
			{
				Session session;
				if (!m_sessions.TryGetValue(id, out session))
				{
					session = new Session { Id = id };
					session.Messages = NewMessages(session);
					m_sessions.Add(id, session);
				}
				return session;
			}
		}

		AckSendReceive NewMessages(Session session)
		{
			return new AckSendReceive(0, ResendSeconds, 0, 0, (channel, package) => Transmit(session, package));
		}

		void Transmit(Session session, string package)
		{
			HttpConnection connection = session.Connection;
			if (connection == null) return;
			byte[] bytes = Encoding.ASCII.GetBytes(package);
			if (session.Compress && bytes.Length > CompressAbove)
			{
				byte[] compressed = Deflate(bytes);
				bytes = new byte[compressed.Length + 2];
				bytes[0] = (byte)'Z';
				bytes[1] = (byte)'|';
				Buffer.BlockCopy(compressed, 0, bytes, 2, compressed.Length);
			}
			if (Environment.GetEnvironmentVariable("GAMESERVER_TRACE") != null) GameServer.Log(m_name + " -> " + FirstLine(package) + " (" + bytes.Length + " bytes)");
			connection.SendChunk(bytes);
		}

		/// <summary>zlib deflate with the client's preset dictionary.</summary>
		public static byte[] Deflate(byte[] input)
		{
			ZlibCodec codec = new ZlibCodec();
			codec.InitializeDeflate(CompressionLevel.BestCompression);
			codec.SetDictionary(ms_dictionary);
			byte[] output = new byte[input.Length + input.Length / 10 + 64];
			codec.InputBuffer = input;
			codec.NextIn = 0;
			codec.AvailableBytesIn = input.Length;
			codec.OutputBuffer = output;
			codec.NextOut = 0;
			codec.AvailableBytesOut = output.Length;
			int result = codec.Deflate(FlushType.Finish);
			if (result != ZlibConstants.Z_STREAM_END) throw new IOException("deflate: " + result);
			codec.EndDeflate();
			byte[] compressed = new byte[codec.TotalBytesOut];
			Buffer.BlockCopy(output, 0, compressed, 0, compressed.Length);
			return compressed;
		}

		protected static string FirstLine(string message)
		{
			int end = message.IndexOf('\n');
			return end < 0 ? message : message.Substring(0, end);
		}
	}
}
