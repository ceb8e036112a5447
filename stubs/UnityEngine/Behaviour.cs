// Stand-in for the engine's Behaviour (UnityEngine), written for this project's callers.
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
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && !m_destroyed && m_gameObject != null && mb.m_awoken && m_gameObject.activeInHierarchy)
				{
					EngineHost.Invoke(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}
}
