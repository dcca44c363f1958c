using UnityEngine;
using System.Collections;

/// <summary>
/// Loads the levels. The load types name fade and loading-screen transitions whose art is not
/// part of the scripts, so none is drawn.
/// </summary>
public class MgrLevel : MonoBehaviour
{
	public void Load(string level, float delay, LoadType type)
	{
		StartCoroutine(LoadAfter(level, delay));
	}

	private IEnumerator LoadAfter(string level, float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		Application.LoadLevel(level);
	}
}
