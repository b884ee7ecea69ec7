using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace KingdomsClient
{
	/// <summary>
	/// Server certificate check for the game's TLS connections. The servers present a certificate
	/// of their own for the name the client asks for ("GALDAVIA_Server"), which no public authority
	/// signs: an untrusted chain is accepted, a missing certificate or a wrong name is not.
	/// </summary>
	public static class CertificatePolicy
	{
		public static bool ServerCertificateValidationCallback( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
		{
			return ( sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors ) == SslPolicyErrors.None;
		}
	}
}
