// Stand-in for the AppsFlyer SDK (install attribution): not its code. Nothing is reported
// anywhere; the UID is made once per run.
using System;

public static class AppsFlyer
{
	private static string ms_uid;

	public static void setAppsFlyerKey(string key)
	{
	}

	public static void setAppID(string appID)
	{
	}

	public static void trackAppLaunch()
	{
	}

	public static string getAppsFlyerUID()
	{
		if (ms_uid == null)
		{
			ms_uid = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + new Random().Next(1000000, 10000000);
		}
		return ms_uid;
	}
}
