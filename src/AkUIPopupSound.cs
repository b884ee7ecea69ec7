/*
 * Triggers a UI sound each time the object is enabled. The event name is resolved to an ID on the
 * first enable and cached.
 */
using UnityEngine;

public class AkUIPopupSound : MonoBehaviour 
{	
								public string soundEvent;

								public uint mSoundEventID = 0;
								
								void OnEnable()
								{
																if( mSoundEventID == 0 )
																{
																								mSoundEventID = AkSoundEngine.GetIDFromString( soundEvent );
																}
																
																SoundEngine.TriggerUISound( mSoundEventID );
								}
}
