using System;
using System.IO;
using System.Net;

namespace KingdomsClient
{
	/// <summary>
	/// One terms-of-service document as the terms server lists it. The text itself is fetched
	/// from Url the first time Content is read.
	/// </summary>
	public class LegalDocument
	{
		private const Int32 DefaultRequestTimeout = 5000;

		private string m_content;

		public string ID;
		public string Url;
		public string Version;
		public string DocumentType;

		/// <summary>
		/// The panel tab the document belongs to, from its document_type named as the tab
		/// ("TermsOfService", "EndUserLicenseAgreement", "PrivacyPolicy"); any other type is
		/// Unknown.
		/// </summary>
		public TermsOfServicePanel.TermsOfServiceSelectionType Type
		{
			get
			{
				TermsOfServicePanel.TermsOfServiceSelectionType type;
				if ( Enum.TryParse( DocumentType, true, out type ) )
				{
					return type;
				}
				return TermsOfServicePanel.TermsOfServiceSelectionType.Unknown;
			}
		}

		/// <summary>
		/// The document text; empty when it cannot be fetched, and fetched again on the next read.
		/// </summary>
		public string Content
		{
			get
			{
				if ( m_content == null && !String.IsNullOrEmpty( Url ) )
				{
					try
					{
						HttpWebRequest request = (HttpWebRequest) System.Net.WebRequest.Create( Url );
						request.Timeout = DefaultRequestTimeout;
						request.UserAgent = "TWD Kingdoms Client";

						using ( WebResponse response = request.GetResponse() )
						using ( Stream responseStream = response.GetResponseStream() )
						{
							KingdomsStreamReader reader = new KingdomsStreamReader( responseStream );
							m_content = reader.ReadToEnd();
							reader.Close();
						}
					}
					catch ( Exception )
					{
					}
				}
				return m_content ?? string.Empty;
			}
		}
	}
}
