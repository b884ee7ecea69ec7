// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled or disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && (object)m_gameObject != null) PlayerLoop.RefreshBehaviour(mb);
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && (object)m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}
}
