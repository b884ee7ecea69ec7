/*
 * Talks to a terms-and-conditions web service over HTTP, with a five-second timeout on each
 * request. It fetches the latest legal documents either for a user or for the client language, and
 * it posts a user's acceptance of one document. Both fetch methods read the whole response as text
 * and pass it to GetLegalDocumentsFromResponse, which walks the XML and builds LegalDocument
 * objects. Network and parse exceptions are caught inside each public method. When one occurs, a
 * fetch returns an empty list and an acceptance returns without any signal.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace KingdomsClient
{
	public class TWASTnCClient : TnCClient
	{
		private const string TOSServerAddress = "http://legal-terms.example/";
		private const Int32 DefaultRequestTimeout = 5000;

		public override void AcceptLegalDocument( string guid, LegalDocument document )
		{
			string acceptServerAddress = TOSServerAddress + "tnc/accept";
			// Escapes the user and document ids with SecurityElement.Escape so that characters
			// such as < or & cannot break the hand-built XML body. The body is then encoded as
			// UTF-8.
			string acceptXMLString = "<request><user_id>" + System.Security.SecurityElement.Escape( guid ) + "</user_id><document_id>" + System.Security.SecurityElement.Escape( document.ID ) + "</document_id><source>twk</source></request>";
			Byte[] acceptXMLBytes = System.Text.Encoding.UTF8.GetBytes( acceptXMLString );
			
			// Adds the certificate validation handler to the process-wide ServicePointManager
			// before sending. The handler stays attached after this method returns, and it is
			// added again on each call.
			ServicePointManager.ServerCertificateValidationCallback += CertificatePolicy.ServerCertificateValidationCallback;
			
			try
			{
				HttpWebRequest request = (HttpWebRequest) System.Net.WebRequest.Create( acceptServerAddress );
				request.Timeout = DefaultRequestTimeout;
				request.ContentType = "application/xml";
				request.Method = "POST";
				request.Accept = "application/xml";
				
				using ( Stream requestStream = request.GetRequestStream() )
				{
					requestStream.Write( acceptXMLBytes, 0, acceptXMLBytes.Length );
					requestStream.Close();
				}
				
				// GetResponse throws on timeouts and on error status codes, and the catch below
				// swallows these, so callers cannot tell whether the acceptance was recorded.
				using ( WebResponse response = request.GetResponse() )
				{
					using ( Stream responseStream = response.GetResponseStream() )
					{
						KingdomsStreamReader reader = new KingdomsStreamReader( responseStream );
						String data = reader.ReadToEnd();
						reader.Close();
					}
				}
			}
			catch ( Exception )
			{
			}
		}
		
		public override List<LegalDocument> GetLatestTnCForUser( String guid )
		{
			List<LegalDocument> documentsToAccept = new List<LegalDocument>();
			
			String serverAddress = TOSServerAddress + "tnc/retrieve/twk/" + guid + "/" + LocalizationHelpers.GetShortClientLanguage();
			// The request is created outside the try, so a URI that WebRequest.Create rejects
			// throws to the caller instead of producing an empty list.
			HttpWebRequest request = (HttpWebRequest) System.Net.WebRequest.Create( serverAddress );
			request.Timeout = DefaultRequestTimeout;
			request.Accept = "text/xml";
			request.UserAgent = "TWD Kingdoms Client";
			request.ContentType = "text/xml";
			
			try
			{
				using ( WebResponse response = request.GetResponse() )
				{
					using ( Stream responseStream = response.GetResponseStream() )
					{
						KingdomsStreamReader reader = new KingdomsStreamReader( responseStream );
						
						String responseString = reader.ReadToEnd();
						reader.Close();

						return GetLegalDocumentsFromResponse( responseString );
					}
				}
			}
			catch ( Exception )
			{
			}
			
			return documentsToAccept;
		}
		
		/// <summary>
		/// Follows the same flow as GetLatestTnCForUser but asks for the latest documents for the
		/// client language, without any user id.
		/// </summary>
		public override List<LegalDocument> GetLatestTnCForClient()
		{
			List<LegalDocument> documentsToAccept = new List<LegalDocument>();
			
			String serverAddress = TOSServerAddress + "tnc/retrieve-latest/twk/" + LocalizationHelpers.GetShortClientLanguage();
			HttpWebRequest request = (HttpWebRequest) System.Net.WebRequest.Create( serverAddress );
			request.Timeout = DefaultRequestTimeout;
			request.Accept = "text/xml";
			request.UserAgent = "TWD Kingdoms Client";
			request.ContentType = "text/xml";
			
			try
			{
				using ( WebResponse response = request.GetResponse() )
				{
					using ( Stream responseStream = response.GetResponseStream() )
					{
						KingdomsStreamReader reader = new KingdomsStreamReader( responseStream );
						
						String responseString = reader.ReadToEnd();
						reader.Close();

						return GetLegalDocumentsFromResponse( responseString );
					}
				}
			}
			catch ( Exception )
			{
			}
			
			return documentsToAccept;
		}
		
		private static List<LegalDocument> GetLegalDocumentsFromResponse ( String xmlContent )
		{
			List<LegalDocument> docs = new List<LegalDocument>();
			LegalDocument document = null;
			string currentNode = string.Empty;
			
			using ( StringReader stringReader = new StringReader( xmlContent ) )
			using ( XmlTextReader reader = new XmlTextReader( stringReader ) )
			{
				// A null resolver stops the reader from fetching external DTDs or entities named
				// in the response.
				reader.XmlResolver = null;
				while ( reader.Read() ) 
				{
					switch (reader.NodeType) 
					{
					case XmlNodeType.Element:
						currentNode = reader.Name;
						switch ( reader.Name ) 
						{
						case "document":
							if ( document != null )
							{
								docs.Add( document );
							}
							document = new LegalDocument();
							break;
						default: 
							break;
						}
						break;
						
					case XmlNodeType.Text: 
						if ( document != null )
						{
							string value = reader.Value;
						
							switch ( currentNode )
							{
							case "document_version":
								document.Version = value;
								break;
							case "document_type":
								document.DocumentType = value;
								break;
							case "document_url":
								document.Url = value;
								break;
							case "document_id":
								document.ID = value;
								break;
							}
						}
						break;
					}
				}
			}
			
			// The last document is added only if it has a non-empty Url, unlike the earlier ones.
			// A response with no document elements yields an empty list.
			if ( document != null && !String.IsNullOrEmpty( document.Url ) )
			{
				if( !docs.Contains( document ) )
					docs.Add( document );
			}
			
			return docs;
		}
	}
}
