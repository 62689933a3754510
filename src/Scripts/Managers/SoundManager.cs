using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Plays the game's sound effects by id on the AudioSource the caller gives.
// A sound id names its clip under Resources/Sounds/<id>; a clip is loaded once and kept.
// Sound can be turned off (options screen): nothing is played then.
public static class SoundManager
{
	private const string SOUNDS_PATH = "Sounds/";

	private static Dictionary<string, AudioClip> m_clips = new Dictionary<string, AudioClip>();
	// Sources that played a sound through here, so that turning the sound off can silence them
	private static List<AudioSource> m_sources = new List<AudioSource>();
	private static bool m_enabled = true;
	// Counts the plays and stops asked of each source, so that a delayed play knows it was overtaken
	private static Dictionary<AudioSource, int> m_requests = new Dictionary<AudioSource, int>();

	public static void Load()
	{
		m_clips.Clear();
		m_sources.Clear();
		m_requests.Clear();
		m_enabled = PlayerData.sound;
	}

	private static AudioClip GetClip(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}

		AudioClip clip;
		if (!m_clips.TryGetValue(id, out clip) || clip == null)
		{
			clip = Resources.Load(SOUNDS_PATH + id, typeof(AudioClip)) as AudioClip;
			m_clips[id] = clip;

			if (clip == null && GameManager.DEBUG_ENABLED)
			{
				Debug.LogWarning("SoundManager: no clip for sound '" + id + "'");
			}
		}
		return clip;
	}

	public static void PlaySound(AudioSource source, string id)
	{
		PlaySound(source, id, false, false, 0.0f);
	}

	public static void PlaySound(AudioSource source, string id, bool loop, bool oneShot)
	{
		PlaySound(source, id, loop, oneShot, 0.0f);
	}

	// loop: the clip repeats until stopped; oneShot: played over what the source already plays;
	// delay: seconds before it starts
	public static void PlaySound(AudioSource source, string id, bool loop, bool oneShot, float delay)
	{
		if (!m_enabled || source == null)
		{
			return;
		}

		AudioClip clip = GetClip(id);
		if (clip == null)
		{
			return;
		}

		if (!m_sources.Contains(source))
		{
			m_sources.Add(source);
		}
		int request = NextRequest(source);

		if (oneShot)
		{
			source.PlayOneShot(clip);
			return;
		}

		source.clip = clip;
		source.loop = loop;
		if (delay > 0.0f && GameManager.instance != null)
		{
			GameManager.instance.StartCoroutine(PlayLater(source, request, delay));
		}
		else
		{
			source.Play();
		}
	}

	private static IEnumerator PlayLater(AudioSource source, int request, float delay)
	{
		yield return new WaitForSeconds(delay);

		// Still wanted: nothing else was played or stopped on the source meanwhile
		int last;
		if (m_enabled && source != null && m_requests.TryGetValue(source, out last) && last == request)
		{
			source.Play();
		}
	}

	private static int NextRequest(AudioSource source)
	{
		int request;
		m_requests.TryGetValue(source, out request);
		request++;
		m_requests[source] = request;
		return request;
	}

	// A sound with no source of its own, heard at a position
	public static void PlayStatic(string id, Vector3 position)
	{
		if (!m_enabled)
		{
			return;
		}

		AudioClip clip = GetClip(id);
		if (clip != null)
		{
			// A short-lived source of its own, gone when the clip ends
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			Object.Destroy(go, clip.length);
		}
	}

	public static void StopSound(AudioSource source)
	{
		if (source != null)
		{
			NextRequest(source);
			source.Stop();
		}
	}

	// Turns the sound effects on or off; stopPlaying also silences the sounds playing now
	public static void TurnSound(bool on, bool stopPlaying)
	{
		m_enabled = on;

		if (!on && stopPlaying)
		{
			foreach (AudioSource source in m_sources)
			{
				if (source != null)
				{
					NextRequest(source);
					source.Stop();
				}
			}
		}
		m_sources.RemoveAll(delegate(AudioSource source) { return source == null; });
	}
}
