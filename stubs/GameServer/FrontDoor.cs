// Part of the stand-ins for the game's servers (stubs/GameServer), not their code: the plain HTTP listener
// that the client's HTTP requests reach through the process's proxy setting (see GameServer.cs). It stands
// for the hosts those requests name: the terms server's paths (/tnc/...) go to the terms server stand-in, the
// metrics proxy's (/metricsproxy/...) are taken and dropped, and the rest (/<operation>) to the login box.
namespace KingdomsGameServer
{
	public sealed class FrontDoor : HttpEndpoint
	{
		readonly LoginBox m_loginBox;
		readonly TermsServer m_termsServer;

		public FrontDoor(LoginBox loginBox, TermsServer termsServer) : base(null)
		{
			m_loginBox = loginBox;
			m_termsServer = termsServer;
		}

		protected override void Handle(HttpConnection connection, HttpRequest request)
		{
			if (request.Path.StartsWith("/tnc/"))
			{
				m_termsServer.Handle(connection, request);
			}
			else if (request.Path.StartsWith("/metricsproxy/"))
			{
				GameServer.Log("metrics: " + request.Path);
				connection.Respond(200, "OK", "text/plain", "");
			}
			else
			{
				m_loginBox.Handle(connection, request);
			}
		}
	}
}
