/*
 * Base for realm subsystems; it holds the RealmState given at construction, which cannot be
 * replaced afterwards.
 */
namespace KingdomsRealm
{
	public abstract class SystemManager
	{
		protected SystemManager(RealmState realmState)
		{
			RealmState = realmState;
		}

		public RealmState RealmState { get; private set; }
	}
}
