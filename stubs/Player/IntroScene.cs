// The host's stand-in for the Intro scene's own script, which is not in the source (gaps/client.md §1.1:
// nothing calls ClientProfile.SetHasSeenIntro). The intro's film is art and plays nothing here; at its end
// the player has seen it and goes on to the realm, which is all this does, on its first frame.
using KingdomsClient;
using UnityEngine;

namespace KingdomsPlayer
{
	public class IntroScene : MonoBehaviour
	{
		void Update()
		{
			Debug.Log("Intro: seen; on to the realm");
			ClientProfile.SetHasSeenIntro(Client.Instance.UserName);
			Client.Instance.GotoRealm();
			enabled = false;
		}
	}
}
