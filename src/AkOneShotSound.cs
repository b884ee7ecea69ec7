/*
 * Posts the assigned event on the next Update, then clears it so it posts once. When the engine
 * reports end of event, the object destroys itself.
 */
using UnityEngine;

public class AkOneShotSound : MonoBehaviour {

	public uint soundEvent;

	void Update() 
	{
		if (soundEvent != AkSoundEngine.AK_INVALID_UNIQUE_ID)
		{
			AkSoundEngine.PostEvent(soundEvent, gameObject, (uint)(AkCallbackType.AK_EndOfEvent), eventCallback, this);
			soundEvent = AkSoundEngine.AK_INVALID_UNIQUE_ID;
		}
	}	

	void OnDestroy()
	{
		// Drops pending callbacks that carry this component as their cookie.
		AkSoundEngine.CancelEventCallbackCookie( this );
	}
	
	private static void eventCallback(object in_cookie, AkCallbackType in_type, object in_callbackInfo)
	{
		AkOneShotSound sound = (AkOneShotSound)in_cookie;
		
		if (sound != null)
		{
			Object.Destroy(sound.gameObject);
		}
	}
}
