// Stand-in for Prime31's GoogleCloudMessagingManager (the push plugin's events): not its code.
using System;

namespace Prime31
{
	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;

		internal static void RaiseRegistrationFailed(string error)
		{
			if (registrationFailedEvent != null) registrationFailedEvent(error);
		}
	}
}
