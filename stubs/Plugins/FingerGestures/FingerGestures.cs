// Stand-in for FingerGestures: the fingers the host puts down, and the events its detectors send
// (OnFingerDown / OnFingerUp with a FingerEvent, OnDrag with a DragGesture), which the host sends
// itself here.
using System.Collections.Generic;
using UnityEngine;

public static class FingerGestures
{
	public class Finger
	{
		public bool IsDown;
		public Vector2 Position;
	}

	static readonly Finger[] s_Fingers = new Finger[10];

	/// <summary>The fingers that are down.</summary>
	public static List<Finger> Touches
	{
		get
		{
			List<Finger> down = new List<Finger>();
			for (int i = 0; i < s_Fingers.Length; i++)
				if (GetFinger(i).IsDown) down.Add(s_Fingers[i]);
			return down;
		}
	}

	public static Finger GetFinger(int index)
	{
		return s_Fingers[index] ?? (s_Fingers[index] = new Finger());
	}
}

public class FingerEvent
{
	public Vector2 Position;
	public FingerEvent(Vector2 position) { Position = position; }
}

public class DragGesture
{
	public ContinuousGesturePhase Phase;
	public Vector2 DeltaMove;
}
