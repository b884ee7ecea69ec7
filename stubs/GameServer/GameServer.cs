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
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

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
			AllowClientTls();
			X509Certificate2 certificate = MakeCertificate();
			TermsServer termsServer = new TermsServer();
			RealmBox realmBox = new RealmBox(certificate);
			BattleBox battleBox = new BattleBox(certificate);
			LoginBox loginBox = new LoginBox(realmBox, battleBox);
			realmBox.LoginBox = loginBox;
			realmBox.BattleBox = battleBox;
			battleBox.LoginBox = loginBox;
			if (!ClientTlsWorks(certificate))
				Log("TLS 1.0, which the client asks the realm and battle boxes for, does not work in this process (OpenSSL was set up before the stand-ins started?)");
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

		[DllImport("libc", EntryPoint = "setenv")]
		static extern int SetNativeEnvironment(string name, string value, int overwrite);

		/// <summary>
		/// RemoteHTTPRequest asks for TLS 1.0 only. OpenSSL 3 (the TLS stack on Linux) allows it only at
		/// security level 0, so unless OPENSSL_CONF is already set, this process's OpenSSL gets a config
		/// that allows it. OpenSSL reads it once, when first used, so this runs before anything else here
		/// uses TLS or cryptography; a check handshake then tells whether it took.
		/// </summary>
		static void AllowClientTls()
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("OPENSSL_CONF")))
			{
				string config = Path.Combine(Path.GetTempPath(), "kingdoms-gameserver-openssl.cnf");
				// Written whole under another name and moved into place: Players started side by side (the
				// flow tests) must never read it half written.
				string written = config + "." + Environment.ProcessId;
				File.WriteAllText(written,
					"openssl_conf = openssl_init\n[openssl_init]\nssl_conf = ssl_sect\n[ssl_sect]\nsystem_default = system_default_sect\n" +
					"[system_default_sect]\nMinProtocol = TLSv1\nCipherString = DEFAULT@SECLEVEL=0\n");
				File.Move(written, config, true);
				Environment.SetEnvironmentVariable("OPENSSL_CONF", config);
				SetNativeEnvironment("OPENSSL_CONF", config, 1);
			}
		}

		/// <summary>True when a TLS 1.0 handshake, as the client makes it, works in this process.</summary>
		public static bool ClientTlsWorks(X509Certificate2 certificate)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				int port = ((IPEndPoint)listener.LocalEndpoint).Port;
				Task server = Task.Run(() =>
				{
					using (TcpClient accepted = listener.AcceptTcpClient())
					using (SslStream ssl = new SslStream(accepted.GetStream()))
						ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls | SslProtocols.Tls12 | SslProtocols.Tls13, false);
				});
				using (TcpClient client = new TcpClient("localhost", port))
				using (SslStream ssl = new SslStream(client.GetStream(), false, KingdomsClient.CertificatePolicy.ServerCertificateValidationCallback))
				{
					ssl.AuthenticateAsClient(CertificateName, null, SslProtocols.Tls, false);
				}
				server.Wait(5000);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
