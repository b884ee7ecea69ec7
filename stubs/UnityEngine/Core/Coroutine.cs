// Stand-in for UnityEngine.YieldInstruction, Coroutine and AsyncOperation (Unity engine): what a coroutine
// can yield; the PlayerLoop resumes it when the wait is over.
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
		internal int m_lastFrame;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		public bool isDone { get { return m_isDone; } }
	}
}
