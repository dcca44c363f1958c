using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The full-version purchase check: the store decides whether the full version is bought.
/// </summary>
public class MgrUnlock : MonoBehaviour
{
	public const string FullVersion = "full_version";

	/// <summary>
	/// True when the full version is bought. Otherwise the purchase is asked of the store and
	/// false returned; onUnlocked and the scene's Unlock run only if the store reports it paid.
	/// </summary>
	public bool CheckUnlock(Action onUnlocked)
	{
		if (AppStore.IsBought(FullVersion))
			return true;
		StartCoroutine(Purchase(onUnlocked));
		return false;
	}

	private IEnumerator Purchase(Action onUnlocked)
	{
		// The store answers the request on a later frame, after the caller has locked.
		yield return null;
		if (!AppStore.Purchase(FullVersion))
			yield break;
		if (onUnlocked != null)
			onUnlocked();
		if (MgrScene._instance)
			MgrScene._instance.Unlock();
	}
}
