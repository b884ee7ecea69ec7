// Stand-in for Prime31's GoogleCloudMessaging (push notifications plugin): not its code.
// There is no push service here: registering always fails, and no notification ever arrives.
namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		public static void register(string gcmSenderId)
		{
			GoogleCloudMessagingManager.RaiseRegistrationFailed("No push service here");
		}

		public static void checkForNotifications()
		{
		}
	}
}
