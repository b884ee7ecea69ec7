// Stand-in for UnityEngine.MonoBehaviour (Unity engine): a script component. Its messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy, ...) are found by reflection and sent by PlayerLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_onEnableSent;
		internal bool m_started;
	}
}
