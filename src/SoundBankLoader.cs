/*
 * Loads sound banks by name and remembers the IDs of those that loaded, so Release can unload them
 * all together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundBankLoader
{
	readonly List<uint> mBankIDs = new List<uint>();

	public SoundBankLoader ()
	{
	}
	
	public void AddBank(string bankName)
	{
		// Pending engine callbacks are dispatched before each load.
		AkCallbackManager.PostCallbacks();
		
		uint bankID;
		AKRESULT result = AkSoundEngine.LoadBank(bankName, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankID);
		// A failed load is dropped silently and not tracked for unloading.
		if (result != AKRESULT.AK_Success)
		{
			return;
		}
		
		mBankIDs.Add(bankID);
	}
	
	public void UnloadCallback(uint in_bankID, IntPtr in_InMemoryBankPtr, AKRESULT in_eLoadResult, uint in_memPoolId, object in_Cookie)
	{
	}
	
	public void Release()
	{
		foreach (uint bankID in mBankIDs)
		{
			AkSoundEngine.UnloadBank(bankID, IntPtr.Zero, new AkCallbackManager.BankCallback(UnloadCallback), null);	
		}
		mBankIDs.Clear();
	}
}
