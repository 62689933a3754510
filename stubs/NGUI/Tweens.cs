// Stand-in for the NGUI 2.x tweens (UITweener, TweenAlpha, TweenPosition, TweenScale): behaviours that move a value
// from -> to over duration in Update (game time, or real time when ignoreTimeScale), with NGUI's styles and curves.
using UnityEngine;

/// <summary>
/// Each Update waits out the delay, adds amountPerDelta times the frame's delta to m_factor, wraps
/// or mirrors it for Loop and PingPong, and passes it through Sample's curve to the subclass's
/// OnUpdate; Play and Reset choose the direction by the sign of m_amountPerDelta.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public bool steeperCurves = false;

	bool m_started = false;
	float m_startTime = 0f;
	float m_duration = 0f;
	float m_amountPerDelta = 1000f;
	float m_factor = 0f;

	// real time bookkeeping (NGUI's IgnoreTimeScale)
	bool m_timeStarted = false;
	float m_realTime = 0f;
	float m_lastRealTime = 0f;

	public float amountPerDelta
	{
		get
		{
			if (m_duration != duration)
			{
				m_duration = duration;
				m_amountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(m_amountPerDelta);
			}
			return m_amountPerDelta;
		}
	}

	protected virtual void OnEnable()
	{
		m_timeStarted = false;
	}

	float UpdateRealTimeDelta()
	{
		m_realTime = Time.realtimeSinceStartup;
		float delta = 0f;
		if (m_timeStarted)
		{
			delta = Mathf.Max(0f, m_realTime - m_lastRealTime);
		}
		m_timeStarted = true;
		m_lastRealTime = m_realTime;
		return delta;
	}

	protected virtual void Start()
	{
		Update();
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		float time = ignoreTimeScale ? m_realTime : Time.time;
		if (!m_started)
		{
			m_started = true;
			m_startTime = time + delay;
		}
		if (time < m_startTime)
		{
			return;
		}
		m_factor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (m_factor > 1f)
			{
				m_factor -= Mathf.Floor(m_factor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (m_factor > 1f)
			{
				m_factor = 1f - (m_factor - Mathf.Floor(m_factor));
				m_amountPerDelta = -m_amountPerDelta;
			}
			else if (m_factor < 0f)
			{
				m_factor = -m_factor;
				m_factor -= Mathf.Floor(m_factor);
				m_amountPerDelta = -m_amountPerDelta;
			}
		}
		if (style == Style.Once && (m_factor > 1f || m_factor < 0f))
		{
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			// A finished Once tween only disables itself in this stub; NGUI's UITweener also calls
			// its onFinished delegate and sends the callWhenFinished message to eventReceiver at
			// this point.
			if ((m_factor == 1f && m_amountPerDelta > 0f) || (m_factor == 0f && m_amountPerDelta < 0f))
			{
				enabled = false;
			}
		}
		else
		{
			Sample(m_factor, false);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
			if (steeperCurves)
			{
				val *= val;
			}
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);
			if (steeperCurves)
			{
				val = 1f - val;
				val = 1f - val * val;
			}
		}
		else if (method == Method.EaseInOut)
		{
			float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
			if (steeperCurves)
			{
				val = val * 2f - 1f;
				float sign = Mathf.Sign(val);
				val = 1f - Mathf.Abs(val);
				val = 1f - val * val;
				val = sign * val * 0.5f + 0.5f;
			}
		}
		else if (method == Method.BounceIn)
		{
			val = BounceLogic(val);
		}
		else if (method == Method.BounceOut)
		{
			val = 1f - BounceLogic(1f - val);
		}
		OnUpdate(val, isFinished);
	}

	static float BounceLogic(float val)
	{
		if (val < 0.363636f)
		{
			val = 7.5685f * val * val;
		}
		else if (val < 0.727272f)
		{
			val -= 0.545454f;
			val = 7.5625f * val * val + 0.75f;
		}
		else if (val < 0.90909f)
		{
			val -= 0.818181f;
			val = 7.5625f * val * val + 0.9375f;
		}
		else
		{
			val -= 0.9545454f;
			val = 7.5625f * val * val + 0.984375f;
		}
		return val;
	}

	public void Play(bool forward)
	{
		m_amountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
		{
			m_amountPerDelta = -m_amountPerDelta;
		}
		enabled = true;
	}

	// back to the start of its current direction; plays again from there (after the delay) while enabled
	public void Reset()
	{
		m_started = false;
		m_factor = m_amountPerDelta < 0f ? 1f : 0f;
		Sample(m_factor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget m_widget;
	UIPanel m_panel;

	void Awake()
	{
		Cache();
	}

	void Cache()
	{
		if (m_panel == null && m_widget == null)
		{
			m_panel = GetComponent<UIPanel>();
			if (m_panel == null)
			{
				m_widget = GetComponentInChildren<UIWidget>();
			}
		}
	}

	public float alpha
	{
		get
		{
			Cache();
			if (m_widget != null)
			{
				return m_widget.alpha;
			}
			if (m_panel != null)
			{
				return m_panel.alpha;
			}
			return 0f;
		}
		set
		{
			Cache();
			if (m_widget != null)
			{
				m_widget.alpha = value;
			}
			else if (m_panel != null)
			{
				m_panel.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}
