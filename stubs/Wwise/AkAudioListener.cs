// Stand-in for the Wwise integration's AkAudioListener (marks the object that hears the sounds):
// not its code. It holds nothing: no sound is heard here.
using UnityEngine;

public class AkAudioListener : MonoBehaviour
{
}
