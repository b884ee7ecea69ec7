/*
 * Keeps a start and stop event pair in step with the object's state. Update posts the start event
 * once while the object is active and enabled, and Stop posts the stop event only after a start.
 */
using UnityEngine;

public class AkLoopingSound : MonoBehaviour {
	
	public string startEvent;
	public string stopEvent;
	
	uint mStartEventID;
	uint mStopEventID;
	
	/// <summary>
	/// Prevents duplicate start or stop posts.
	/// </summary>
	bool mIsPlaying = false;

	void Start()
	{
		mStartEventID = AkSoundEngine.GetIDFromString(startEvent);
		mStopEventID  = AkSoundEngine.GetIDFromString(stopEvent);
	}
	
	void Update( )
	{
		if (gameObject.activeInHierarchy && enabled)
		{
			if (!mIsPlaying)
			{
				AkSoundEngine.PostEvent(mStartEventID, gameObject);
				mIsPlaying = true;
			}
		}
		else
		{
			Stop();
		}
	}
	
	void OnDisable()
	{
		Stop();
	}
	
	void OnDestroy()
	{
		Stop();
	}
	
	void Stop()
	{
		if (mIsPlaying)
		{
			AkSoundEngine.PostEvent(mStopEventID, gameObject);
			mIsPlaying = false;
		}
	}
}
