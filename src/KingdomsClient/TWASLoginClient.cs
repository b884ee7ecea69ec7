using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace KingdomsClient
{
	/// <summary>
	/// LoginClient over the login box's HTTP interface. Each call posts a form to
	/// http://&lt;login box&gt;/&lt;OperationType&gt; on a pool thread; the reply, lines of
	/// KEY=value, is queued and handed out by Update, one result a call. ERROR=&lt;code&gt; lines,
	/// or a request that fails, give a failed result carrying the matching localized error IDs.
	/// </summary>
	internal class TWASLoginClient : LoginClient
	{
		private const Int32 DefaultRequestTimeout = 15000;
		private const string TokenKey = "TOKEN";
		private const string RefreshTokenKey = "REFRESH_TOKEN";
		private const string TokenExpiryKey = "TOKEN_EXPIRY";
		private const string GuidKey = "GUID";
		private const string ErrorKey = "ERROR";

		/// <summary>
		/// A result with what Update must still do once it is handed out.
		/// </summary>
		private class TWASCallResult : LoginCallResult
		{
			/// <summary>
			/// Key whose value becomes ReturnValue; null hands out the whole reply.
			/// </summary>
			public string ReturnKey;
			/// <summary>
			/// Store the reply's tokens in the profile.
			/// </summary>
			public bool SaveCredentials;
			/// <summary>
			/// Session to link the account to once this login or registration succeeds.
			/// </summary>
			public string LinkSession;
		}

		private readonly string m_loginBoxAddress;
		private readonly Queue<TWASCallResult> m_results = new Queue<TWASCallResult>();
		private readonly object m_resultsLock = new object();

		public TWASLoginClient( string loginBoxAddress )
		{
			m_loginBoxAddress = loginBoxAddress;
		}

		/// <summary>
		/// Hands out the oldest finished call, or null. A success stores the tokens it asked to
		/// save and starts the Link that a LoginAndLink or RegisterAndLink call waits for.
		/// </summary>
		public override LoginCallResult Update()
		{
			TWASCallResult result;
			lock ( m_resultsLock )
			{
				if ( m_results.Count == 0 )
				{
					return null;
				}
				result = m_results.Dequeue();
			}

			if ( result.Result == ReturnCode.Success )
			{
				if ( result.SaveCredentials )
				{
					ClientProfile.AuthUserToken = GetValue( result.RawOutputValue, TokenKey );
					ClientProfile.AuthRefreshToken = GetValue( result.RawOutputValue, RefreshTokenKey );
					int expiry;
					ClientProfile.AuthRefreshTokenExpiry = Int32.TryParse( GetValue( result.RawOutputValue, TokenExpiryKey ), out expiry ) ? expiry : 0;
				}

				if ( result.LinkSession != null )
				{
					Link( result.LinkSession, GetValue( result.RawOutputValue, TokenKey ), GetValue( result.RawOutputValue, GuidKey ) );
				}
			}

			return result;
		}

		public override void StartTrial()
		{
			Post( OperationType.StartTrial, NewResult( OperationType.StartTrial, null ) );
		}

		public override void ContinueTrial( string token )
		{
			Post( OperationType.ContinueTrial, NewResult( OperationType.ContinueTrial, null ), "trial", token );
		}

		public override void Register( AccountDetails account )
		{
			Post( OperationType.Register, NewResult( OperationType.Register, GuidKey ), "email", account.Email, "password", account.Password, "marketing", account.AcceptsMarketing ? "1" : "0" );
		}

		public override void RefreshToken( string refreshToken )
		{
			TWASCallResult result = NewResult( OperationType.RefreshToken, TokenKey );
			result.SaveCredentials = true;
			Post( OperationType.RefreshToken, result, "refresh_token", refreshToken );
		}

		public override void Login( AccountDetails account, bool disableCredentialSave = false )
		{
			TWASCallResult result = NewResult( OperationType.Login, TokenKey );
			result.SaveCredentials = !disableCredentialSave;
			Post( OperationType.Login, result, "email", account.Email, "password", account.Password );
		}

		public override void Validate( string token, string session = "" )
		{
			Post( OperationType.Validate, NewResult( OperationType.Validate, null ), "token", token, "session", session );
		}

		public override void GetRealmServerAddress( string session )
		{
			Post( OperationType.GetRealmServerAddress, NewResult( OperationType.GetRealmServerAddress, null ), "session", session );
		}

		public override void GetBattleServerAddress( string session )
		{
			Post( OperationType.GetBattleServerAddress, NewResult( OperationType.GetBattleServerAddress, null ), "session", session );
		}

		public override void Link( string session, string token, string guid )
		{
			Post( OperationType.Link, NewResult( OperationType.Link, GuidKey ), "session", session, "token", token, "guid", guid );
		}

		public override void RefreshSession( string session )
		{
			Post( OperationType.RefreshSession, NewResult( OperationType.RefreshSession, null ), "session", session );
		}

		public override void ResendActivationEmail( string email )
		{
			Post( OperationType.ResendActivationEmail, NewResult( OperationType.ResendActivationEmail, null ), "email", email );
		}

		/// <summary>
		/// Logs in; its result is reported as operation, and a success is followed by a Link of
		/// the account to session.
		/// </summary>
		public override void LoginAndLink( OperationType operation, string session, string email, string password, bool acceptsMarketing = false )
		{
			TWASCallResult result = NewResult( operation, TokenKey );
			result.LinkSession = session;
			Post( OperationType.Login, result, "email", email, "password", password );
		}

		/// <summary>
		/// Registers; its result is reported as operation, and a success is followed by a Link of
		/// the new account to session.
		/// </summary>
		public override void RegisterAndLink( OperationType operation, string session, string email, string password, bool acceptsMarketing = false )
		{
			TWASCallResult result = NewResult( operation, GuidKey );
			result.LinkSession = session;
			Post( OperationType.Register, result, "email", email, "password", password, "marketing", acceptsMarketing ? "1" : "0" );
		}

		private static TWASCallResult NewResult( OperationType operation, string returnKey )
		{
			TWASCallResult result = new TWASCallResult();
			result.LastOperation = operation;
			result.ReturnKey = returnKey;
			return result;
		}

		/// <summary>
		/// Sends the fields, given as name, value, name, value..., form-encoded to the path named
		/// after the operation, and queues the result when the reply or the failure comes.
		/// </summary>
		private void Post( OperationType operation, TWASCallResult result, params string[] fields )
		{
			StringBuilder form = new StringBuilder();
			for ( int i = 0; i + 1 < fields.Length; i += 2 )
			{
				if ( form.Length > 0 )
				{
					form.Append( '&' );
				}
				form.Append( fields[i] ).Append( '=' ).Append( Uri.EscapeDataString( fields[i + 1] ?? string.Empty ) );
			}

			string url = "http://" + m_loginBoxAddress + "/" + operation;
			byte[] formBytes = Encoding.UTF8.GetBytes( form.ToString() );
			ThreadPool.QueueUserWorkItem( state => Execute( url, formBytes, result ) );
		}

		private void Execute( string url, byte[] formBytes, TWASCallResult result )
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest) System.Net.WebRequest.Create( url );
				request.Timeout = DefaultRequestTimeout;
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				request.Accept = "text/plain";
				request.UserAgent = "TWD Kingdoms Client";

				using ( Stream requestStream = request.GetRequestStream() )
				{
					requestStream.Write( formBytes, 0, formBytes.Length );
				}

				using ( WebResponse response = request.GetResponse() )
				{
					ReadReply( response, result );
				}
			}
			catch ( WebException exception )
			{
				if ( exception.Response != null )
				{
					// An error status: its ERROR lines tell why, or the reason is unknown.
					using ( WebResponse response = exception.Response )
					{
						ReadReply( response, result );
					}
					if ( result.Result == ReturnCode.Success )
					{
						AddError( result, LocalizedStringID.Login_Message_UnknownError );
					}
				}
				else
				{
					AddError( result, exception.Status == WebExceptionStatus.Timeout ? LocalizedStringID.General_Message_Timeout : LocalizedStringID.General_Message_Disconnected );
				}
			}
			catch ( Exception )
			{
				AddError( result, LocalizedStringID.General_Message_Disconnected );
			}

			lock ( m_resultsLock )
			{
				m_results.Enqueue( result );
			}
		}

		/// <summary>
		/// Keeps the reply as RawOutputValue and sets ReturnValue; each ERROR line adds an error,
		/// and the first error decides the ReturnCode.
		/// </summary>
		private static void ReadReply( WebResponse response, TWASCallResult result )
		{
			using ( Stream responseStream = response.GetResponseStream() )
			{
				KingdomsStreamReader reader = new KingdomsStreamReader( responseStream );
				result.RawOutputValue = reader.ReadToEnd();
				reader.Close();
			}

			using ( StringReader lines = new StringReader( result.RawOutputValue ) )
			{
				string line;
				while ( ( line = lines.ReadLine() ) != null )
				{
					if ( line.StartsWith( ErrorKey + "=" ) )
					{
						AddError( result, GetErrorStringID( line.Substring( ErrorKey.Length + 1 ).Trim() ) );
					}
				}
			}

			result.ReturnValue = result.ReturnKey != null ? GetValue( result.RawOutputValue, result.ReturnKey ) : result.RawOutputValue;
		}

		private static void AddError( TWASCallResult result, LocalizedStringID error )
		{
			if ( result.GetFirstError() == LocalizedStringID.None )
			{
				result.Result = GetReturnCode( error );
			}
			result.AddErrorID( error );
		}

		/// <summary>
		/// An error code names its string with or without the "Login_Message_Resp_" prefix, e.g.
		/// "BadCredentials" or "General_Message_Timeout"; other codes are an unknown error.
		/// </summary>
		private static LocalizedStringID GetErrorStringID( string code )
		{
			foreach ( string name in new string[] { "Login_Message_Resp_" + code, code } )
			{
				if ( Enum.IsDefined( typeof( LocalizedStringID ), name ) )
				{
					return (LocalizedStringID) Enum.Parse( typeof( LocalizedStringID ), name );
				}
			}
			return LocalizedStringID.Login_Message_UnknownError;
		}

		private static ReturnCode GetReturnCode( LocalizedStringID error )
		{
			switch ( error )
			{
			case LocalizedStringID.Login_Message_Resp_BadCredentials:
			case LocalizedStringID.Login_Message_Resp_INVALID_PASSWORD:
			case LocalizedStringID.Login_Message_Resp_unauthorized:
				return ReturnCode.BadCredentials;
			case LocalizedStringID.Login_Message_Resp_UserIsDisabled:
			case LocalizedStringID.Login_Message_Resp_not_active:
				return ReturnCode.UserIsDisabled;
			case LocalizedStringID.Login_Message_Resp_UserAccountIsLocked:
			case LocalizedStringID.Login_Message_Resp_too_many_attempts:
				return ReturnCode.AccountIsLocked;
			case LocalizedStringID.Login_Message_Resp_UserAlreadyExists:
			case LocalizedStringID.Login_Message_Resp_user_exists:
				return ReturnCode.AccountAlreadyExists;
			case LocalizedStringID.Login_Message_Resp_HAS_REALM:
				return ReturnCode.AccountAlreadyHasRealm;
			case LocalizedStringID.Login_Message_Resp_password__invalid:
				return ReturnCode.PasswordNotComplexEnough;
			case LocalizedStringID.General_Message_Timeout:
				return ReturnCode.TimeOut;
			default:
				return ReturnCode.Unknown;
			}
		}

		/// <summary>
		/// The value of the first KEY=value line with this key, or an empty string.
		/// </summary>
		private static string GetValue( string reply, string key )
		{
			using ( StringReader lines = new StringReader( reply ?? string.Empty ) )
			{
				string line;
				while ( ( line = lines.ReadLine() ) != null )
				{
					if ( line.StartsWith( key + "=" ) )
					{
						return line.Substring( key.Length + 1 ).Trim();
					}
				}
			}
			return string.Empty;
		}
	}
}
