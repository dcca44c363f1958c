using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the clips under Resources/Audio by name, each name on a source of its own.
/// </summary>
public class MgrAudio : MonoBehaviour
{
	private Dictionary<string, List<AudioSource>> m_Sources = new Dictionary<string, List<AudioSource>>();

	/// <summary>
	/// Plays the named clip on its own source, restarting it if it already plays, and returns the
	/// source so that the caller can change its volume or stop it.
	/// </summary>
	public AudioSource Play(string name, bool loop = false, float volume = 1f, float pitch = 1f)
	{
		AudioSource source = GetSources(name)[0];
		Play(source, loop, volume, pitch);
		return source;
	}

	/// <summary>
	/// Plays the named clip again on top of any copy of it that is still playing.
	/// </summary>
	public void MultPlay(string name, float volume = 1f, float pitch = 1f)
	{
		List<AudioSource> sources = GetSources(name);
		AudioSource source = sources.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = NewSource(name);
			sources.Add(source);
		}
		Play(source, false, volume, pitch);
	}

	public void RandomPlay(string[] names, bool loop = false)
	{
		Play(names[Random.Range(0, names.Length)], loop);
	}

	/// <summary>
	/// Stops every copy of the named clip.
	/// </summary>
	public void Stop(string name)
	{
		List<AudioSource> sources;
		if (m_Sources.TryGetValue(name, out sources))
		{
			foreach (AudioSource source in sources)
			{
				source.Stop();
			}
		}
	}

	private List<AudioSource> GetSources(string name)
	{
		List<AudioSource> sources;
		if (!m_Sources.TryGetValue(name, out sources))
		{
			sources = new List<AudioSource> { NewSource(name) };
			m_Sources[name] = sources;
		}
		return sources;
	}

	private AudioSource NewSource(string name)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>("Audio/" + name);
		return source;
	}

	private void Play(AudioSource source, bool loop, float volume, float pitch)
	{
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
	}
}
