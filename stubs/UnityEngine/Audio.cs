// Stand-in for UnityEngine.AudioSource and AudioListener (Unity engine): no sound is made. A source keeps its clip and
// settings and plays in real time (Time.realtimeSinceStartup): isPlaying is true after Play until Stop or until the
// clip's length has passed (a looping clip plays on; a 0-length placeholder clip ends at once unless looping).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private AudioClip m_clip;
		private float m_pitch = 1f;
		private bool m_loop;
		private bool m_playOnAwake = true;
		[System.NonSerialized]
		private bool m_playing;
		[System.NonSerialized]
		private bool m_paused;
		[System.NonSerialized]
		private float m_startReal;
		[System.NonSerialized]
		private float m_pausedAt;
		[System.NonSerialized]
		private float m_oneShotEnd = -1f;

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public float pitch
		{
			get { return m_pitch; }
			set { m_pitch = value; }
		}

		public bool loop
		{
			get { return m_loop; }
			set { m_loop = value; }
		}

		public bool playOnAwake
		{
			get { return m_playOnAwake; }
			set { m_playOnAwake = value; }
		}

		private float Elapsed()
		{
			float e = m_paused ? m_pausedAt : Time.realtimeSinceStartup - m_startReal;
			return e * System.Math.Abs(m_pitch);
		}

		public bool isPlaying
		{
			get
			{
				if (Time.realtimeSinceStartup < m_oneShotEnd)
				{
					return true;
				}
				if (!m_playing || m_paused || m_clip == null)
				{
					return false;
				}
				return m_loop || Elapsed() < m_clip.length;
			}
		}

		// the position in the clip, in seconds
		public float time
		{
			get
			{
				if (!m_playing || m_clip == null)
				{
					return 0f;
				}
				float e = Elapsed();
				if (m_loop && m_clip.length > 0f)
				{
					return e % m_clip.length;
				}
				return System.Math.Min(e, m_clip.length);
			}
			set
			{
				m_startReal = Time.realtimeSinceStartup - value;
				m_pausedAt = value;
			}
		}

		public void Play()
		{
			if (m_clip == null)
			{
				return;
			}
			m_playing = true;
			m_paused = false;
			m_startReal = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_oneShotEnd = -1f;
		}

		public void Pause()
		{
			if (m_playing && !m_paused)
			{
				m_pausedAt = Time.realtimeSinceStartup - m_startReal;
				m_paused = true;
			}
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
			{
				m_oneShotEnd = System.Math.Max(m_oneShotEnd, Time.realtimeSinceStartup + clip.length);
			}
		}

		internal override void EngineAwake()
		{
			if (m_playOnAwake && m_clip != null)
			{
				Play();
			}
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
