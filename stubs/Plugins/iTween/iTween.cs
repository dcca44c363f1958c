// Stand-in for iTween: MoveBy moves the object by the hashed x and y over the hashed time, along
// the named ease, a step each update.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutQuad, easeInCubic }

	Vector3 m_Amount;
	float m_Time;
	EaseType m_Ease;
	float m_Elapsed;
	float m_Done;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_Amount = new Vector3(Get(args, "x", 0f), Get(args, "y", 0f), Get(args, "z", 0f));
		tween.m_Time = Get(args, "time", 1f);
		tween.m_Ease = (EaseType)args["easeType"];
	}

	static float Get(Hashtable args, string key, float fallback)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	void Update()
	{
		m_Elapsed += Time.deltaTime;
		float t = m_Time > 0f ? Mathf.Clamp01(m_Elapsed / m_Time) : 1f;
		float done = m_Ease == EaseType.easeOutQuad ? -t * (t - 2f) : t * t * t;
		transform.Translate(m_Amount * (done - m_Done), Space.Self);
		m_Done = done;
		if (t >= 1f) Destroy(this);
	}
}
