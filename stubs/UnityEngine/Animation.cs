// Stand-in for UnityEngine.Animation and AnimationState (Unity engine): nothing moves, but the playing state is kept.
// Each clip the Animation holds (its m_clips list, as prefab XML gives it, plus the default clip m_clip) gets a state; a
// playing state runs in game time at its speed: isPlaying is true until the clip's length has passed (a looping clip
// plays on; a 0-length placeholder ends at once).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		private AnimationClip m_clip;
		private AnimationClip[] m_clips = new AnimationClip[0];
		private bool m_playAutomatically = true;
		private WrapMode m_wrapMode = WrapMode.Default;
		[NonSerialized]
		private List<AnimationState> m_states;

		public AnimationClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public bool playAutomatically
		{
			get { return m_playAutomatically; }
			set { m_playAutomatically = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}

		private List<AnimationState> States()
		{
			if (m_states == null)
			{
				m_states = new List<AnimationState>();
				if (m_clips != null)
				{
					foreach (AnimationClip c in m_clips)
					{
						if (c != null)
						{
							AddClip(c, c.name);
						}
					}
				}
				if (m_clip != null && Find(m_clip.name) == null)
				{
					AddClip(m_clip, m_clip.name);
				}
			}
			return m_states;
		}

		private AnimationState Find(string name)
		{
			foreach (AnimationState s in m_states)
			{
				if (s.m_name == name)
				{
					return s;
				}
			}
			return null;
		}

		public AnimationState this[string name]
		{
			get
			{
				States();
				return Find(name);
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			States();
			AnimationState old = Find(newName);
			if (old != null)
			{
				m_states.Remove(old);
			}
			m_states.Add(new AnimationState(this, clip, newName));
		}

		public IEnumerator GetEnumerator()
		{
			return States().ToArray().GetEnumerator();
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States())
				{
					if (s.IsRunning())
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Play()
		{
			if (m_clip == null)
			{
				return false;
			}
			return Play(m_clip.name);
		}

		// stops the others and plays this one from the start
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in m_states)
			{
				if (s != state)
				{
					s.m_playing = false;
				}
			}
			state.Start();
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in States())
			{
				s.m_playing = false;
			}
		}

		internal override void EngineAwake()
		{
			if (m_playAutomatically && m_clip != null)
			{
				Play();
			}
		}
	}

	public class AnimationState
	{
		private Animation m_animation;
		private AnimationClip m_clip;
		internal string m_name;
		internal bool m_playing;
		private float m_speed = 1f;
		private float m_baseTime;
		private float m_since;
		private WrapMode m_wrapMode;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_animation = animation;
			m_clip = clip;
			m_name = name;
			m_wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : animation.wrapMode;
		}

		public float length
		{
			get { return m_clip.length; }
		}

		// changing the speed keeps the time reached so far
		public float speed
		{
			get { return m_speed; }
			set
			{
				m_baseTime = time;
				m_since = Time.time;
				m_speed = value;
			}
		}

		public float time
		{
			get { return m_playing ? m_baseTime + (Time.time - m_since) * m_speed : m_baseTime; }
			set
			{
				m_baseTime = value;
				m_since = Time.time;
			}
		}

		internal void Start()
		{
			m_playing = true;
			m_baseTime = m_speed < 0f ? length : 0f;
			m_since = Time.time;
		}

		internal bool IsRunning()
		{
			if (!m_playing)
			{
				return false;
			}
			if (m_wrapMode == WrapMode.Loop || m_wrapMode == WrapMode.PingPong || m_wrapMode == WrapMode.ClampForever)
			{
				return true;
			}
			float t = time;
			if (m_speed >= 0f ? t < length : t > 0f)
			{
				return true;
			}
			m_playing = false;
			return false;
		}
	}
}
