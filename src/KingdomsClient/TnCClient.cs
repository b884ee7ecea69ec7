/*
 * Abstract terms-and-conditions client whose Create method always returns a TWASTnCClient, so
 * callers depend only on the three abstract operations.
 */
using System;
using System.Collections.Generic;

namespace KingdomsClient
{
	public abstract class TnCClient
	{
		protected TnCClient() {}
		
		public static TnCClient Create()
		{
			return new TWASTnCClient();
		}
		
		public abstract void AcceptLegalDocument( string guid, LegalDocument document );
		public abstract List<LegalDocument> GetLatestTnCForUser( String guid );
		public abstract List<LegalDocument> GetLatestTnCForClient();
	}
}
