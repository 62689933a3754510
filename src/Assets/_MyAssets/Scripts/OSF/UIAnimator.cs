using UnityEngine;

/// <summary>
/// Animates one NGUI widget of an on-screen feedback (OSF): its alpha (Fade), its scale (Scale)
/// and its rotation about the screen axis (Rotate). BaseOSF finds these by GameObject name.
/// Each kind runs on its own channel; a new call of the same kind replaces the running one.
/// Arguments: from, to, duration, delay, easing, then the number of plays (0 = forever),
/// whether every other play runs back (ping-pong), and whether it runs on real time (ignores Time.timeScale).
/// </summary>
public class UIAnimator : MonoBehaviour
{
	public Vector3 m_start_scale;
	public UIWidget m_widget;

	private class Channel
	{
		public bool m_running;
		public Vector3 m_from;
		public Vector3 m_to;
		public float m_duration;
		public float m_delay;
		public EasingType m_easing;
		public int m_loops;
		public bool m_pingPong;
		public bool m_realTime;
		public float m_elapsed;
	}

	private Channel m_fade = new Channel();
	private Channel m_scale = new Channel();
	private Channel m_rotate = new Channel();
	private float m_lastRealTime;
	private bool m_started = false;

	public void Awake()
	{
		if (m_widget == null)
		{
			m_widget = GetComponent<UIWidget>();
		}
		if (!m_started)
		{
			m_start_scale = transform.localScale;
			m_started = true;
		}
		m_lastRealTime = Time.realtimeSinceStartup;
	}

	public void Update()
	{
		float realDelta = Time.realtimeSinceStartup - m_lastRealTime;
		m_lastRealTime = Time.realtimeSinceStartup;

		Vector3 value;
		if (Step(m_fade, realDelta, out value))
		{
			SetAlpha(value.x);
		}
		if (Step(m_scale, realDelta, out value))
		{
			transform.localScale = value;
		}
		if (Step(m_rotate, realDelta, out value))
		{
			transform.localRotation = Quaternion.Euler(0.0f, 0.0f, value.x);
		}
	}

	public void Fade(float from, float to, float time, float delay, EasingType easing, int loops = 1, bool pingPong = false, bool realTime = false)
	{
		Begin(m_fade, new Vector3(from, 0.0f, 0.0f), new Vector3(to, 0.0f, 0.0f), time, delay, easing, loops, pingPong, realTime);
		SetAlpha(from);
	}

	public void Scale(Vector3 from, Vector3 to, float time, float delay, EasingType easing, int loops = 1, bool pingPong = false, bool realTime = false)
	{
		Begin(m_scale, from, to, time, delay, easing, loops, pingPong, realTime);
		transform.localScale = from;
	}

	public void Rotate(float from, float to, float time, float delay, EasingType easing, int loops = 1, bool pingPong = false, bool realTime = false)
	{
		Begin(m_rotate, new Vector3(from, 0.0f, 0.0f), new Vector3(to, 0.0f, 0.0f), time, delay, easing, loops, pingPong, realTime);
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, from);
	}

	// Stops every animation and takes the widget off the screen
	public void Hide()
	{
		m_fade.m_running = false;
		m_scale.m_running = false;
		m_rotate.m_running = false;
		SetAlpha(0.0f);
		gameObject.SetActive(false);
	}

	private void Begin(Channel channel, Vector3 from, Vector3 to, float time, float delay, EasingType easing, int loops, bool pingPong, bool realTime)
	{
		if (!m_started)
		{
			Awake();
		}
		channel.m_from = from;
		channel.m_to = to;
		channel.m_duration = time;
		channel.m_delay = delay;
		channel.m_easing = easing;
		channel.m_loops = loops;
		channel.m_pingPong = pingPong;
		channel.m_realTime = realTime;
		channel.m_elapsed = 0.0f;
		channel.m_running = true;

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			m_lastRealTime = Time.realtimeSinceStartup;
		}
	}

	// Advances a channel; returns true and the value to apply while it runs (and on its last frame)
	private bool Step(Channel channel, float realDelta, out Vector3 value)
	{
		value = Vector3.zero;
		if (!channel.m_running)
		{
			return false;
		}

		channel.m_elapsed += channel.m_realTime ? realDelta : Time.deltaTime;
		float t = channel.m_elapsed - channel.m_delay;
		if (t < 0.0f)
		{
			value = channel.m_from;
			return true;
		}

		if (channel.m_duration <= 0.0f)
		{
			value = channel.m_to;
			channel.m_running = false;
			return true;
		}

		int play = (int)(t / channel.m_duration);
		if (channel.m_loops > 0 && play >= channel.m_loops)
		{
			// finished: rest at the end of the last play
			bool lastBackwards = channel.m_pingPong && ((channel.m_loops - 1) % 2 == 1);
			value = lastBackwards ? channel.m_from : channel.m_to;
			channel.m_running = false;
			return true;
		}

		float inPlay = t - play * channel.m_duration;
		bool backwards = channel.m_pingPong && (play % 2 == 1);
		Vector3 from = backwards ? channel.m_to : channel.m_from;
		Vector3 to = backwards ? channel.m_from : channel.m_to;
		value = new Vector3(
			Easing.Apply(from.x, to.x, inPlay, channel.m_duration, channel.m_easing),
			Easing.Apply(from.y, to.y, inPlay, channel.m_duration, channel.m_easing),
			Easing.Apply(from.z, to.z, inPlay, channel.m_duration, channel.m_easing));
		return true;
	}

	private void SetAlpha(float alpha)
	{
		if (m_widget != null)
		{
			m_widget.alpha = alpha;
		}
	}
}
