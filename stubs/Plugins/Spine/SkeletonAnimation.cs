// Stand-in for the Spine runtime: SkeletonRenderer and SkeletonAnimation hold an animation state
// per track and a skeleton with a skin. Nothing is drawn; a run reads the current animation and
// the queue of each track.
using System.Collections.Generic;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
	public Spine.Skeleton skeleton = new Spine.Skeleton();
}

public class SkeletonAnimation : SkeletonRenderer
{
	public Spine.AnimationState state = new Spine.AnimationState();
	public float timeScale = 1f;
}

namespace Spine
{
	public class TrackEntry
	{
		public string Animation { get; internal set; }
	}

	public class AnimationState
	{
		readonly Dictionary<int, TrackEntry> m_Current = new Dictionary<int, TrackEntry>();
		readonly Dictionary<int, List<TrackEntry>> m_Queue = new Dictionary<int, List<TrackEntry>>();

		/// <summary>Replaces the track's current entry and clears what was queued after it.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry { Animation = animationName };
			m_Current[trackIndex] = entry;
			GetQueue(trackIndex).Clear();
			return entry;
		}

		/// <summary>Queues an entry to follow the track's current one.</summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = new TrackEntry { Animation = animationName };
			if (!m_Current.ContainsKey(trackIndex)) m_Current[trackIndex] = entry;
			else GetQueue(trackIndex).Add(entry);
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			return m_Current.TryGetValue(trackIndex, out entry) ? entry : null;
		}

		public List<TrackEntry> GetQueue(int trackIndex)
		{
			List<TrackEntry> queue;
			if (!m_Queue.TryGetValue(trackIndex, out queue)) m_Queue[trackIndex] = queue = new List<TrackEntry>();
			return queue;
		}
	}

	public class Skeleton
	{
		public string Skin { get; private set; }
		public void SetSkin(string skinName) { Skin = skinName; }
	}
}
