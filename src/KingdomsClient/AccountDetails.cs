using System;

namespace KingdomsClient
{
	/// <summary>
	/// The e-mail and password a registered player signs in or registers with, and whether they
	/// accept marketing e-mails.
	/// </summary>
	public class AccountDetails
	{
		public string Email { get; private set; }
		public string Password { get; private set; }
		public bool AcceptsMarketing { get; private set; }

		public AccountDetails( string email, string password, bool acceptsMarketing )
		{
			Email = email;
			Password = password;
			AcceptsMarketing = acceptsMarketing;
		}
	}
}
