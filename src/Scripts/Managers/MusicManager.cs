using UnityEngine;

// Plays the background music: one looping track for the menus and one for the battles,
// on the AudioSource of its GameObject, while the player has music on (PlayerData.music).
[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
	public enum Track
	{
		MENU,
		GAME
	}

	// One clip per Track, in the enum's order
	public AudioClip[] m_tracks;

	private AudioSource m_source;
	private Track m_track;
	private bool m_hasTrack = false;

	public void Awake()
	{
		m_source = audio;
		if (m_source == null)
		{
			m_source = gameObject.AddComponent<AudioSource>();
		}
		m_source.playOnAwake = false;
		m_source.loop = true;
	}

	public void Play(Track track)
	{
		// The same track going on: leave it
		if (m_hasTrack && m_track == track && m_source.isPlaying)
		{
			return;
		}

		m_track = track;
		m_hasTrack = true;

		m_source.Stop();
		m_source.clip = GetClip(track);
		m_source.loop = true;

		if (PlayerData.music)
		{
			m_source.Play();
		}
	}

	public void Pause()
	{
		m_source.Pause();
	}

	public void Stop()
	{
		m_source.Stop();
	}

	public bool IsPlaying()
	{
		return m_source.isPlaying;
	}

	// Follows PlayerData.music after it changed: off stops the music; on starts the current track again when play is set
	public void TurnMusic(bool play)
	{
		if (!PlayerData.music)
		{
			m_source.Stop();
		}
		else if (play && m_hasTrack && !m_source.isPlaying)
		{
			m_source.clip = GetClip(m_track);
			m_source.loop = true;
			m_source.Play();
		}
	}

	private AudioClip GetClip(Track track)
	{
		int index = (int)track;
		if (m_tracks == null || index >= m_tracks.Length)
		{
			return null;
		}
		return m_tracks[index];
	}
}
