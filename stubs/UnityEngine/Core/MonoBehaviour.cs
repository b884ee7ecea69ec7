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

		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = PlayerLoop.CallMethod(this, methodName, value) as IEnumerator;
			return routine != null ? PlayerLoop.StartCoroutine(this, routine, methodName) : null;
		}
		[Obsolete("StartCoroutine_Auto has been deprecated. Use StartCoroutine instead")]
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, c => c.m_routine == routine); }
		public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, c => c.m_methodName == methodName); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
