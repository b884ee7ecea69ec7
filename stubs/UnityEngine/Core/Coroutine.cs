// Stand-in for UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, CustomYieldInstruction and AsyncOperation (Unity engine): what a coroutine can
// yield; the PlayerLoop resumes it when the wait is over.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal object m_wait;
		internal float m_resumeTime = -1f;
		internal int m_lastFrame;
		internal bool m_endOfFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_isDone ? 1f : 0f; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
