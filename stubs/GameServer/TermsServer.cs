// Stand-in for the game's terms server (the legal documents service TWASTnCClient talks to), not its code.
// It has two documents of its own, terms of service and a privacy policy. GET /tnc/retrieve/<source>/<user>/
// <lang> lists, as XML <document> elements, those the user hasn't accepted; /tnc/retrieve-latest/<source>/
// <lang> lists both; POST /tnc/accept (<request><user_id/><document_id/>...) records an acceptance; a
// document's own URL, /tnc/document/<id>, gives its text. Acceptances last as long as the stand-in runs.
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;

namespace KingdomsGameServer
{
	public sealed class TermsServer
	{
		sealed class Document
		{
			public string Id, Type, Version, Text;
		}

		static readonly Document[] ms_documents =
		{
			new Document { Id = "tos-1", Type = "TermsOfService", Version = "1", Text = "Terms of service of the stand-in servers: play nicely." },
			new Document { Id = "privacy-1", Type = "PrivacyPolicy", Version = "1", Text = "Privacy policy of the stand-in servers: nothing leaves this machine." },
		};

		readonly HashSet<string> m_accepted = new HashSet<string>();

		internal void Handle(HttpConnection connection, HttpRequest request)
		{
			string[] parts = request.Path.Trim('/').Split('/');
			// tnc/retrieve/<source>/<user>/<lang>, tnc/retrieve-latest/<source>/<lang>, tnc/accept, tnc/document/<id>
			if (parts.Length == 5 && parts[1] == "retrieve")
			{
				GameServer.Log("terms server: documents for " + parts[3]);
				connection.Respond(200, "OK", "text/xml", List(request.Host, parts[3]));
			}
			else if (parts.Length == 4 && parts[1] == "retrieve-latest")
			{
				connection.Respond(200, "OK", "text/xml", List(request.Host, null));
			}
			else if (parts.Length == 2 && parts[1] == "accept" && request.Method == "POST")
			{
				Accept(connection, request.BodyText);
			}
			else if (parts.Length == 3 && parts[1] == "document" && Find(parts[2]) != null)
			{
				connection.Respond(200, "OK", "text/plain", Find(parts[2]).Text);
			}
			else
			{
				connection.Respond(404, "Not Found", "text/plain", "");
			}
		}

		string List(string host, string userId)
		{
			StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<documents>\n");
			foreach (Document document in ms_documents)
			{
				lock (m_accepted)
				{
					if (userId != null && m_accepted.Contains(userId + "/" + document.Id)) continue;
				}
				xml.Append("<document><document_id>").Append(document.Id).Append("</document_id>")
					.Append("<document_type>").Append(document.Type).Append("</document_type>")
					.Append("<document_version>").Append(document.Version).Append("</document_version>")
					.Append("<document_url>http://").Append(SecurityElement.Escape(host)).Append("/tnc/document/").Append(document.Id).Append("</document_url></document>\n");
			}
			return xml.Append("</documents>\n").ToString();
		}

		void Accept(HttpConnection connection, string body)
		{
			string userId = null, documentId = null;
			try
			{
				XmlDocument xml = new XmlDocument { XmlResolver = null };
				xml.LoadXml(body);
				userId = xml.SelectSingleNode("/request/user_id")?.InnerText;
				documentId = xml.SelectSingleNode("/request/document_id")?.InnerText;
			}
			catch (XmlException)
			{
			}
			if (string.IsNullOrEmpty(userId) || Find(documentId) == null)
			{
				connection.Respond(400, "Bad Request", "application/xml", "<response><status>error</status></response>");
				return;
			}
			lock (m_accepted) m_accepted.Add(userId + "/" + documentId);
			GameServer.Log("terms server: " + userId + " accepted " + documentId);
			connection.Respond(200, "OK", "application/xml", "<response><status>ok</status></response>");
		}

		static Document Find(string id)
		{
			foreach (Document document in ms_documents)
				if (document.Id == id) return document;
			return null;
		}
	}
}
