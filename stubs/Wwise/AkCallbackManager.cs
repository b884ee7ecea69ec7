// Stand-in for the Wwise integration's AkCallbackManager (delivers the sound engine's callbacks
// on the game's thread): not its code. AkSoundEngine queues the callbacks; PostCallbacks runs them.
using System;
using System.Collections.Generic;

public static class AkCallbackManager
{
	public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo);
	public delegate void BankCallback(uint in_bankID, IntPtr in_InMemoryBankPtr, AKRESULT in_eLoadResult, uint in_memPoolId, object in_Cookie);

	private static readonly List<KeyValuePair<object, Action>> ms_pending = new List<KeyValuePair<object, Action>>();

	/// <summary>Runs every queued callback, in the order they were queued.</summary>
	public static void PostCallbacks()
	{
		List<KeyValuePair<object, Action>> callbacks = new List<KeyValuePair<object, Action>>(ms_pending);
		ms_pending.Clear();
		foreach (KeyValuePair<object, Action> callback in callbacks)
		{
			callback.Value();
		}
	}

	internal static void Queue(object cookie, Action callback)
	{
		ms_pending.Add(new KeyValuePair<object, Action>(cookie, callback));
	}

	internal static void Cancel(object cookie)
	{
		ms_pending.RemoveAll(c => c.Key == cookie);
	}
}
