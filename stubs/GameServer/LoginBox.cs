// Stand-in for the game's login box (the account service TWASLoginClient talks to), not its code: each call
// is a form posted to /<operation>, answered with KEY=value lines, or ERROR=<code> lines on failure. It
// knows trial players: a new trial, a trial continued by its saved name, a session refreshed, and the
// realm and battle box addresses for a session. Unknown trials and sessions are taken as new ones of that
// name (this stand-in forgets everyone when it stops). An e-mail and password registered (Register) are kept
// with a token for the run; Link ties them to the trial of a session, and Login with them, then Validate of
// the token, leads to that trial's realm. A wrong e-mail or password gets BadCredentials.
using System.Collections.Generic;
using System.Text;

namespace KingdomsGameServer
{
	public sealed class LoginBox
	{
		readonly RealmBox m_realmBox;
		readonly BattleBox m_battleBox;
		readonly Dictionary<string, Account> m_bySession = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> m_byTrialName = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> m_byEmail = new Dictionary<string, Account>();

		public LoginBox(RealmBox realmBox, BattleBox battleBox)
		{
			m_realmBox = realmBox;
			m_battleBox = battleBox;
		}

		/// <summary>The player with this session, or null.</summary>
		public Account FindBySession(string session)
		{
			lock (m_bySession)
			{
				Account account;
				return session != null && m_bySession.TryGetValue(session, out account) ? account : null;
			}
		}

		/// <summary>Every player the login box knows.</summary>
		public List<Account> Accounts()
		{
			lock (m_bySession) return new List<Account>(m_bySession.Values);
		}

		internal void Handle(HttpConnection connection, HttpRequest request)
		{
			string operation = request.Path.TrimStart('/');
			Dictionary<string, string> form = request.Form();
			GameServer.Log("login box: " + operation);
			string reply;
			switch (operation)
			{
				case "StartTrial":
					reply = LoggedIn(Add(Account.Create(null, null)), true);
					break;
				case "ContinueTrial":
					reply = LoggedIn(FindOrAddTrial(Value(form, "trial")), true);
					break;
				case "RefreshSession":
					// The realm refreshes its session to reconnect and reads the realm box's address (the login reads
					// it too, and asks for the crest).
					reply = LoggedIn(FindOrAddSession(Value(form, "session")), false).Replace("SERVICE_BOX=", "REALM_BOX=");
					break;
				case "GetRealmServerAddress":
					FindOrAddSession(Value(form, "session"));
					reply = "REALM_BOX=" + m_realmBox.Address + "\n";
					break;
				case "GetBattleServerAddress":
					FindOrAddSession(Value(form, "session"));
					reply = "BATTLE_BOX=" + m_battleBox.Address + "\n";
					break;
				case "Register":
					reply = Register(Value(form, "email"), Value(form, "password"));
					break;
				case "Link":
					reply = Link(FindOrAddSession(Value(form, "session")), FindByToken(Value(form, "token")));
					if (reply == null) connection.Respond(401, "Unauthorized", "text/plain", "ERROR=unauthorized\n");
					break;
				case "Login":
					reply = Login(Value(form, "email"), Value(form, "password"));
					if (reply == null) connection.Respond(401, "Unauthorized", "text/plain", "ERROR=BadCredentials\n");
					break;
				case "Validate":
					Account validated = FindByToken(Value(form, "token"));
					reply = validated != null ? LoggedIn(validated, false) : null;
					if (reply == null) connection.Respond(401, "Unauthorized", "text/plain", "ERROR=unauthorized\n");
					break;
				default:
					reply = null;
					connection.Respond(400, "Bad Request", "text/plain", "ERROR=UnknownError\n");
					break;
			}
			if (reply != null) connection.Respond(200, "OK", "text/plain", reply);
		}

		/// <summary>The session and the service box, which lead the client to ask for the realm box;
		/// the TWAS id and the realm id, which lead it to the terms.</summary>
		string LoggedIn(Account account, bool saveTrialName)
		{
			StringBuilder reply = new StringBuilder();
			reply.Append("SESSION=").Append(account.Session).Append('\n');
			reply.Append("SERVICE_BOX=").Append(m_realmBox.Address).Append('\n');
			if (saveTrialName) reply.Append("SAVE_TRIAL_USERNAME=").Append(account.TrialName).Append('\n');
			reply.Append("GUID=").Append(account.Guid).Append('\n');
			reply.Append("REALMID=").Append(account.RealmId).Append('\n');
			return reply.ToString();
		}

		/// <summary>A new account of this e-mail and password, with a token (the client links it to its
		/// trial at once).</summary>
		string Register(string email, string password)
		{
			Account account = Account.Create(null, null);
			account.Email = email;
			account.Password = password;
			account.Token = "token-" + account.Guid;
			lock (m_bySession) m_byEmail[email ?? ""] = account;
			GameServer.Log("login box: registered " + email);
			return "GUID=" + account.Guid + "\nTOKEN=" + account.Token + "\n";
		}

		/// <summary>The registered account (by its token) takes the trial's realm: the trial's account
		/// keeps the e-mail, password and token from now on.</summary>
		string Link(Account trial, Account registered)
		{
			if (registered == null) return null;
			lock (m_bySession)
			{
				trial.Email = registered.Email;
				trial.Password = registered.Password;
				trial.Token = registered.Token;
				m_byEmail[trial.Email] = trial;
			}
			GameServer.Log("login box: " + trial.Email + " linked to trial " + trial.TrialName);
			return "GUID=" + trial.Guid + "\n";
		}

		/// <summary>The token to validate, kept by the client as its refresh token too; null for a wrong
		/// e-mail or password.</summary>
		string Login(string email, string password)
		{
			Account account;
			lock (m_bySession)
			{
				if (email == null || !m_byEmail.TryGetValue(email, out account) || account.Password != password) return null;
			}
			return "TOKEN=" + account.Token + "\nREFRESH_TOKEN=" + account.Token + "\nTOKEN_EXPIRY=0\nGUID=" + account.Guid + "\n";
		}

		Account FindByToken(string token)
		{
			lock (m_bySession)
			{
				foreach (Account account in m_byEmail.Values)
					if (account.Token == token) return account;
			}
			return null;
		}

		Account Add(Account account)
		{
			lock (m_bySession)
			{
				m_bySession[account.Session] = account;
				m_byTrialName[account.TrialName] = account;
			}
			GameServer.Log("login box: trial " + account.TrialName + ", session " + account.Session);
			return account;
		}

		Account FindOrAddTrial(string trialName)
		{
			lock (m_bySession)
			{
				Account account;
				if (trialName != null && m_byTrialName.TryGetValue(trialName, out account)) return account;
			}
			return Add(Account.Create(trialName, null));
		}

		Account FindOrAddSession(string session)
		{
			return FindBySession(session) ?? Add(Account.Create(null, session));
		}

		static string Value(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) && value.Length > 0 ? value : null;
		}
	}
}
