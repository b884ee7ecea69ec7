// Stand-in for the Wwise integration's AkBankManager (loads banks by name, counting users): not
// its code. A bank loaded n times unloads on the n-th UnloadBank.
using System;
using System.Collections.Generic;

public static class AkBankManager
{
	private static readonly Dictionary<string, int> ms_users = new Dictionary<string, int>();

	public static void LoadBank(string name)
	{
		int users;
		ms_users.TryGetValue(name, out users);
		if (users == 0)
		{
			uint bankID;
			AkSoundEngine.LoadBank(name, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankID);
		}
		ms_users[name] = users + 1;
	}

	public static void UnloadBank(string name)
	{
		int users;
		if (!ms_users.TryGetValue(name, out users))
		{
			return;
		}
		if (users > 1)
		{
			ms_users[name] = users - 1;
			return;
		}
		ms_users.Remove(name);
		AkSoundEngine.UnloadBank(AkSoundEngine.BankID(name), IntPtr.Zero, null, null);
	}
}
