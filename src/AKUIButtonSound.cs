/*
 * Plays UI sounds through SoundEngine.TriggerUISound when the object receives an OnClick message
 * or an OnHover(true) message. Event names are turned into IDs on first use and cached in the
 * public ID fields. CanTriggerSound blocks playback while a UIButton on the same object is
 * disabled.
 */
using UnityEngine;

public class AKUIButtonSound : MonoBehaviour
{
								public string soundEventClick;	
								public string soundEventMouseOver;
								
								/// <summary>
								/// Zero means the ID is not resolved yet; a nonzero value set in
								/// the inspector skips the name lookup.
								/// </summary>
								public uint mSoundEventClickID = 0;
								public uint mSoundEventMouseOverID = 0;

								public bool CanTriggerSound()
								{
																UIButton button = gameObject.GetComponent< UIButton >();
																
																// Objects without a UIButton always allow sound.
																return button == null || button.isEnabled;
								}

								void OnClick()
								{
																if( mSoundEventClickID == 0 )
																{
																								// With an empty name the ID stays zero and nothing
																								// plays, so this check runs again on every click.
																								if( soundEventClick.Length > 0 )
																								{
																																mSoundEventClickID = AkSoundEngine.GetIDFromString( soundEventClick );
																								}
																								else
																								{
																																return;
																								}
																}

																if( CanTriggerSound() )
																{
																								SoundEngine.TriggerUISound( mSoundEventClickID );
																}
								}

								void OnHover( bool isOver )
								{
																if( isOver )
																{
																								if( mSoundEventMouseOverID == 0 )
																								{
																																if( soundEventMouseOver.Length > 0 )
																																{
																																								mSoundEventMouseOverID = AkSoundEngine.GetIDFromString( soundEventMouseOver );
																																}
																																else
																																{
																																								return;
																																}
																								}

																								if( CanTriggerSound() )
																								{
																																SoundEngine.TriggerUISound( mSoundEventMouseOverID );
																								}
																}
								}
}
