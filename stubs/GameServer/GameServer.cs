// Stand-in for the game's servers (not their code): starts the login box, terms server, realm box and battle
// box stand-ins on this machine, listening on the loopback address only, and points the client at them.
//
// The setting that points the client's host names here is the process's HTTP proxy: the login box and the
// terms server are reached over plain HTTP by host name (TWASLoginClient, TWASTnCClient, LegalDocument), and
// with the proxy set to the front door below those requests come here whatever host they name. The realm
// and battle box addresses are handed out by the login box stand-in (REALM_BOX, BATTLE_BOX) as localhost
// with their ports; RemoteHTTPRequest connects to them with TLS, checked by CertificatePolicy, against a
// self-signed certificate for the name the client asks for, made at start.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace KingdomsGameServer
{
	public static class GameServer
	{
		/// <summary>The name RemoteHTTPRequest asks the boxes' certificate for.</summary>
		public const string CertificateName = "GALDAVIA_Server";

		/// <summary>Where the stand-ins log: Debug.Log of the engine stand-in.</summary>
		internal static void Log(string message)
		{
			UnityEngine.Debug.Log("[GameServer] " + message);
		}

		/// <summary>Starts the four stand-ins and points this process's HTTP requests at them.</summary>
		public static void Start()
		{
			X509Certificate2 certificate = MakeCertificate();
			TermsServer termsServer = new TermsServer();
			RealmBox realmBox = new RealmBox(certificate);
			BattleBox battleBox = new BattleBox(certificate);
			LoginBox loginBox = new LoginBox(realmBox, battleBox);
			realmBox.LoginBox = loginBox;
			realmBox.BattleBox = battleBox;
			battleBox.LoginBox = loginBox;
			FrontDoor frontDoor = new FrontDoor(loginBox, termsServer);
			realmBox.Start();
			battleBox.Start();
			frontDoor.Start();

			WebProxy proxy = new WebProxy("http://" + frontDoor.Address);
			HttpClient.DefaultProxy = proxy;
#pragma warning disable SYSLIB0014
			WebRequest.DefaultWebProxy = proxy;
#pragma warning restore SYSLIB0014
			Log("login box and terms server at " + frontDoor.Address + " (the HTTP proxy), realm box at " +
				realmBox.Address + ", battle box at " + battleBox.Address);
		}

		static X509Certificate2 MakeCertificate()
		{
			using (RSA rsa = RSA.Create(2048))
			{
				CertificateRequest request = new CertificateRequest("CN=" + CertificateName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
				{
					// Reloaded from PKCS#12 so the private key can be used by the TLS stack.
					return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
				}
			}
		}
	}
}
