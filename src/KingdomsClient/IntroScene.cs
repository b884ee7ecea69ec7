using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// The Intro scene's script: the intro's film is art, so the intro ends on its first frame;
	/// the player has then seen it (Login goes straight to the realm next time) and goes on to the realm.
	/// </summary>
	public class IntroScene : MonoBehaviour
	{
		public void Update()
		{
			Debug.Log("Intro: seen; on to the realm");
			ClientProfile.SetHasSeenIntro(Client.Instance.UserName);
			Client.Instance.GotoRealm();
			enabled = false;
		}
	}
}
