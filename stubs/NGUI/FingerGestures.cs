// Stand-in for FingerGestures (2.x, global class): a behaviour that reads UnityEngine.Input touches (or the mouse as
// finger 0 when there are no touches) each Update and raises finger down / move / up / tap / long press events.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerLongPressEventHandler(int fingerIndex, Vector2 fingerPos);

	public const int MaxFingers = 5;

	// a touch that goes down where this returns false is ignored until it lifts
	public static GlobalTouchFilterDelegate GlobalTouchFilter;

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerLongPressEventHandler OnFingerLongPress;

	// gesture settings (seconds, screen pixels)
	public float tapMaxDuration = 0.5f;
	public float longPressDuration = 1f;
	public float moveTolerance = 5f;

	public class Finger
	{
		int m_index;
		internal bool m_down;
		internal bool m_ignored;
		internal bool m_moved;
		internal bool m_longPressSent;
		internal float m_startRealTime;
		internal Vector2 m_position;
		internal Vector2 m_previousPosition;
		internal Vector2 m_startPosition;
		internal float m_startTime;

		public Finger(int index)
		{
			m_index = index;
		}

		public int Index { get { return m_index; } }
		public Vector2 Position { get { return m_position; } }
		public Vector2 StartPosition { get { return m_startPosition; } }
		// Time.time when the finger went down (FingerGestures' own spelling)
		public float StarTime { get { return m_startTime; } }
		public float DistanceFromStart { get { return (m_position - m_startPosition).magnitude; } }
	}

	static FingerGestures m_instance;
	static Finger[] m_fingers = NewFingers();

	static Finger[] NewFingers()
	{
		Finger[] fingers = new Finger[MaxFingers];
		for (int i = 0; i < MaxFingers; i++)
		{
			fingers[i] = new Finger(i);
		}
		return fingers;
	}

	public static Finger GetFinger(int index)
	{
		if (index < 0 || index >= MaxFingers)
		{
			return null;
		}
		return m_fingers[index];
	}

	void Awake()
	{
		m_instance = this;
		m_fingers = NewFingers();
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	void Update()
	{
		bool[] down = new bool[MaxFingers];
		bool[] seen = new bool[MaxFingers];
		Vector2[] pos = new Vector2[MaxFingers];
		int count = Input.touchCount;
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
			{
				Touch touch = Input.GetTouch(i);
				int id = touch.fingerId;
				if (id < 0 || id >= MaxFingers)
				{
					continue;
				}
				seen[id] = true;
				pos[id] = touch.position;
				down[id] = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
			}
		}
		else if (Input.GetMouseButton(0) || m_fingers[0].m_down)
		{
			seen[0] = true;
			pos[0] = Input.mousePosition;
			down[0] = Input.GetMouseButton(0);
		}
		for (int i = 0; i < MaxFingers; i++)
		{
			Finger f = m_fingers[i];
			if (!f.m_down && down[i])
			{
				Begin(f, pos[i]);
			}
			else if (f.m_down)
			{
				// a touch that is gone lifts where it last was
				Vector2 p = seen[i] ? pos[i] : f.m_position;
				Track(f, p);
				if (!down[i])
				{
					End(f);
				}
			}
		}
	}

	void Begin(Finger f, Vector2 position)
	{
		f.m_down = true;
		f.m_moved = false;
		f.m_longPressSent = false;
		f.m_position = position;
		f.m_previousPosition = position;
		f.m_startPosition = position;
		f.m_startTime = Time.time;
		f.m_startRealTime = Time.realtimeSinceStartup;
		f.m_ignored = !PassesFilter(f.Index, position);
		if (!f.m_ignored && OnFingerDown != null)
		{
			OnFingerDown(f.Index, position);
		}
	}

	void Track(Finger f, Vector2 position)
	{
		f.m_previousPosition = f.m_position;
		f.m_position = position;
		if (f.m_ignored)
		{
			return;
		}
		if (f.DistanceFromStart > moveTolerance)
		{
			f.m_moved = true;
		}
		if (position != f.m_previousPosition && OnFingerMove != null)
		{
			OnFingerMove(f.Index, position);
		}
		if (!f.m_moved && !f.m_longPressSent && Time.realtimeSinceStartup - f.m_startRealTime >= longPressDuration)
		{
			f.m_longPressSent = true;
			if (OnFingerLongPress != null)
			{
				OnFingerLongPress(f.Index, position);
			}
		}
	}

	void End(Finger f)
	{
		f.m_down = false;
		if (f.m_ignored)
		{
			f.m_ignored = false;
			return;
		}
		float held = Time.realtimeSinceStartup - f.m_startRealTime;
		if (OnFingerUp != null)
		{
			OnFingerUp(f.Index, f.m_position, held);
		}
		if (!f.m_moved && !f.m_longPressSent && held <= tapMaxDuration && OnFingerTap != null)
		{
			OnFingerTap(f.Index, f.m_position);
		}
	}

	// a filter left behind by a destroyed behaviour is not asked
	static bool PassesFilter(int index, Vector2 position)
	{
		if (GlobalTouchFilter == null)
		{
			return true;
		}
		Object owner = GlobalTouchFilter.Target as Object;
		if (GlobalTouchFilter.Target is Object && owner == null)
		{
			return true;
		}
		return GlobalTouchFilter(index, position);
	}
}
