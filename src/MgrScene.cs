using UnityEngine;

/// <summary>
/// Base of a scene's manager: when the scene starts it is locked or unlocked by the full-version
/// state, and it is the scene that a purchase unlocks.
/// </summary>
public class MgrScene : MonoBehaviour
{
	public static MgrScene _instance;

	void Awake()
	{
		_instance = this;
		if (AppStore.IsBought(MgrUnlock.FullVersion))
			Unlock();
		else
			Lock();
	}

	public virtual void Lock()
	{
	}

	public virtual void Unlock()
	{
	}
}
