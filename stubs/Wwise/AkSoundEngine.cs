// Stand-in for Wwise's AkSoundEngine (the sound engine's calls): not its code. No sound is
// played: a posted event ends at once (its end-of-event callback waits for
// AkCallbackManager.PostCallbacks), and the posted events, the global RTPC values and the
// loaded banks are kept in the lists below.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class AkSoundEngine
{
	public const uint AK_INVALID_UNIQUE_ID = 0;
	public const int AK_DEFAULT_POOL_ID = -1;

	/// <summary>Every posted event by name (or by ID when the name was never seen), with its object.</summary>
	public static readonly List<KeyValuePair<string, GameObject>> PostedEvents = new List<KeyValuePair<string, GameObject>>();
	/// <summary>Each RTPC's global value (set by name with no game object: the volumes, say).</summary>
	public static readonly Dictionary<string, float> RTPCValues = new Dictionary<string, float>();
	/// <summary>Loaded bank IDs to bank names.</summary>
	public static readonly Dictionary<uint, string> LoadedBanks = new Dictionary<uint, string>();

	private static readonly Dictionary<uint, string> ms_names = new Dictionary<uint, string>();
	private static uint ms_lastPlayingID;

	/// <summary>The ID Wwise gives a name: the 32-bit FNV-1 hash of the lower-case name.</summary>
	public static uint GetIDFromString(string in_pszString)
	{
		uint hash = 2166136261;
		foreach (byte b in Encoding.UTF8.GetBytes(in_pszString.ToLowerInvariant()))
		{
			hash = unchecked(hash * 16777619) ^ b;
		}
		ms_names[hash] = in_pszString;
		return hash;
	}

	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
	{
		return PostEvent(GetIDFromString(in_pszEventName), in_gameObjectID, 0, null, null);
	}

	public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
	{
		return PostEvent(in_eventID, in_gameObjectID, 0, null, null);
	}

	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
	{
		return PostEvent(GetIDFromString(in_pszEventName), in_gameObjectID, in_uFlags, in_pfnCallback, in_pCookie);
	}

	public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
	{
		string name;
		PostedEvents.Add(new KeyValuePair<string, GameObject>(ms_names.TryGetValue(in_eventID, out name) ? name : in_eventID.ToString(), in_gameObjectID));
		if (in_pfnCallback != null && (in_uFlags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
		{
			AkCallbackManager.Queue(in_pCookie, () => in_pfnCallback(in_pCookie, AkCallbackType.AK_EndOfEvent, null));
		}
		return ++ms_lastPlayingID;
	}

	/// <summary>Drops the queued callbacks that carry this cookie.</summary>
	public static void CancelEventCallbackCookie(object in_cookie)
	{
		AkCallbackManager.Cancel(in_cookie);
	}

	public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value)
	{
		return SetRTPCValue(in_pszRtpcName, in_value, null, 0);
	}

	public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID)
	{
		return SetRTPCValue(in_pszRtpcName, in_value, in_gameObjectID, 0);
	}

	public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID, int in_uValueChangeDuration)
	{
		if (in_gameObjectID == null) RTPCValues[in_pszRtpcName] = in_value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value, GameObject in_gameObjectID, int in_uValueChangeDuration)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetState(string in_pszStateGroup, string in_pszState)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetCurrentLanguage(string in_pszLanguageName)
	{
		return AKRESULT.AK_Success;
	}

	/// <summary>Every bank loads: its ID is the ID of its name without the extension.</summary>
	public static AKRESULT LoadBank(string in_pszString, int in_memPoolId, out uint out_bankID)
	{
		out_bankID = BankID(in_pszString);
		LoadedBanks[out_bankID] = in_pszString;
		return AKRESULT.AK_Success;
	}

	internal static uint BankID(string bankName)
	{
		return GetIDFromString(bankName.EndsWith(".bnk", StringComparison.OrdinalIgnoreCase) ? bankName.Substring(0, bankName.Length - 4) : bankName);
	}

	/// <summary>Unloads at once; the callback, told whether the bank was loaded, waits for PostCallbacks.</summary>
	public static AKRESULT UnloadBank(uint in_bankID, IntPtr in_pInMemoryBankPtr, AkCallbackManager.BankCallback in_pfnBankCallback, object in_pCookie)
	{
		AKRESULT result = LoadedBanks.Remove(in_bankID) ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
		if (in_pfnBankCallback != null)
		{
			AkCallbackManager.Queue(in_pCookie, () => in_pfnBankCallback(in_bankID, in_pInMemoryBankPtr, result, unchecked((uint)AK_DEFAULT_POOL_ID), in_pCookie));
		}
		return AKRESULT.AK_Success;
	}
}
