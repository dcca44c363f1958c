using UnityEngine;

/// <summary>
/// Entry to the managers: each is made on first use as a component of one "App" object that
/// survives level loads.
/// </summary>
public static class App
{
	private static GameObject m_Root;

	public static MgrAudio MgrAudio { get { return Get<MgrAudio>(); } }
	public static MgrTool MgrTool { get { return Get<MgrTool>(); } }
	public static MgrLevel MgrLevel { get { return Get<MgrLevel>(); } }
	public static MgrUnlock MgrUnlock { get { return Get<MgrUnlock>(); } }

	private static T Get<T>() where T : Component
	{
		if (!m_Root)
		{
			m_Root = new GameObject("App");
			Object.DontDestroyOnLoad(m_Root);
		}
		T mgr = m_Root.GetComponent<T>();
		return mgr ? mgr : m_Root.AddComponent<T>();
	}
}
