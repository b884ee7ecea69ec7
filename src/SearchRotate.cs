/*
 * Shows a spinner sprite only while the realm has an active opponent search. While visible, it
 * turns the sprite once every RotateTime seconds with a falling z angle.
 */
using UnityEngine;

public class SearchRotate : MonoBehaviour {
	
	private KingdomsClient.ClientRealm m_clientRealm;
	public float RotateTime = 2.0f;

	void Start() {
		m_clientRealm = Camera.main.GetComponent<KingdomsClient.ClientRealm>();
	}

	void Update() {
		if ( m_clientRealm != null && m_clientRealm.ClientRealmState != null) {
			bool isActiveOpponentSearch = m_clientRealm.ClientRealmState.HasActiveOpponentSearch;
			GetComponent<UISprite>().enabled = isActiveOpponentSearch;
			if (isActiveOpponentSearch) {
			    // Example: RotateTime 2 at time 0.5 gives fraction 0.25 and an angle of 270. A
			    // RotateTime of zero or less holds the rotation at zero.
			    transform.localRotation = new Quaternion() {eulerAngles = RotateTime > 0.0f ? new Vector3(0.0f, 0.0f, 360.0f-360.0f * (Time.time % RotateTime / RotateTime)) : Vector3.zero};
			}
		}
	}
}
