// Stand-in for NGUI's tweens (UITweener and the position, rotation, scale, alpha and colour
// tweens): each update after the delay moves the factor over the duration and samples the value
// through the named curve; a finished Once tween disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	float m_Factor;
	float m_Direction = 1f;
	bool m_Started;
	float m_StartTime;

	/// <summary>Gets or adds the tween on <paramref name="go"/> and plays it once from the start.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.method = Method.Linear;
		tween.style = Style.Once;
		tween.m_Factor = 0f;
		tween.m_Direction = 1f;
		tween.m_Started = false;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.deltaTime : Time.deltaTime * Time.timeScale;
		if (!m_Started)
		{
			m_Started = true;
			m_StartTime = Time.time + delay;
		}
		if (Time.time < m_StartTime) return;
		m_Factor += (duration > 0f ? delta / duration : 1f) * m_Direction;
		if (style == Style.Loop && m_Factor > 1f) m_Factor -= Mathf.Floor(m_Factor);
		else if (style == Style.PingPong && (m_Factor > 1f || m_Factor < 0f))
		{
			m_Factor = m_Factor > 1f ? 2f - m_Factor : -m_Factor;
			m_Direction = -m_Direction;
		}
		bool finished = style == Style.Once && (m_Factor >= 1f || m_Factor <= 0f);
		m_Factor = Mathf.Clamp01(m_Factor);
		Sample(m_Factor, finished);
		// A finished Once tween only switches itself off here. In this stub nothing else happens,
		// whereas NGUI's UITweener also runs its onFinished delegates at this point.
		if (finished) enabled = false;
	}

	public void Sample(float factor, bool isFinished)
	{
		// The eased factor goes straight to OnUpdate in this stub. NGUI's UITweener also passes it
		// through its animationCurve, which this stub does not have, so a curve set on a real
		// tween has no effect here.
		OnUpdate(Ease(Mathf.Clamp01(factor)), isFinished);
	}

	float Ease(float t)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case Method.EaseOut: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case Method.EaseInOut: return (1f - Mathf.Cos(t * Mathf.PI)) * 0.5f;
			case Method.BounceIn: return 1f - Bounce(1f - t);
			case Method.BounceOut: return Bounce(t);
			default: return t;
		}
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	public void PlayForward() { Play(1f); }
	public void PlayReverse() { Play(-1f); }

	void Play(float direction)
	{
		m_Direction = direction;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		m_Started = false;
		m_Factor = m_Direction < 0f ? 1f : 0f;
		Sample(m_Factor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, false);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.worldSpace = worldSpace;
		tween.from = tween.value;
		tween.to = pos;
		if (duration <= 0f) { tween.Sample(1f, true); tween.enabled = false; }
		return tween;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	/// <summary>The euler angles are interpolated, so 0 to 359 turns nearly a full circle.</summary>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(from * (1f - factor) + to * factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation>(go, duration);
		tween.from = tween.value.eulerAngles;
		tween.to = rot.eulerAngles;
		if (duration <= 0f) { tween.Sample(1f, true); tween.enabled = false; }
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = tween.value;
		tween.to = scale;
		if (duration <= 0f) { tween.Sample(1f, true); tween.enabled = false; }
		return tween;
	}
}

/// <summary>Acts on the alpha of the object's SpriteRenderer colour.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float m_Alpha = 1f;

	public float value
	{
		get { SpriteRenderer sr = GetComponent<SpriteRenderer>(); return sr ? sr.color.a : m_Alpha; }
		set
		{
			m_Alpha = value;
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr) { Color c = sr.color; c.a = value; sr.color = c; }
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		if (duration <= 0f) { tween.Sample(1f, true); tween.enabled = false; }
		return tween;
	}
}

/// <summary>Acts on the object's SpriteRenderer colour.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Color m_Color = Color.white;

	public Color value
	{
		get { SpriteRenderer sr = GetComponent<SpriteRenderer>(); return sr ? sr.color : m_Color; }
		set { m_Color = value; SpriteRenderer sr = GetComponent<SpriteRenderer>(); if (sr) sr.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.value;
		tween.to = color;
		if (duration <= 0f) { tween.Sample(1f, true); tween.enabled = false; }
		return tween;
	}
}
