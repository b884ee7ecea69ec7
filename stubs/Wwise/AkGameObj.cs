// Stand-in for the Wwise integration's AkGameObj (registers an object's position with the sound
// engine): not its code. The stand-in engine places no sound, so there is nothing to send.
using UnityEngine;

public class AkGameObj : MonoBehaviour
{
	public void Update()
	{
	}
}
