// Stand-in for UnityEngine.Touch (Unity engine): one finger on the screen; the host builds these and feeds them to Input.
namespace UnityEngine
{
	public struct Touch
	{
		private int m_FingerId;
		private Vector2 m_Position;
		private Vector2 m_PositionDelta;
		private float m_TimeDelta;
		private int m_TapCount;
		private TouchPhase m_Phase;

		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			m_FingerId = fingerId;
			m_Position = position;
			m_PositionDelta = Vector2.zero;
			m_TimeDelta = 0f;
			m_TapCount = 1;
			m_Phase = phase;
		}

		public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
		public Vector2 position { get { return m_Position; } set { m_Position = value; } }
		public Vector2 deltaPosition { get { return m_PositionDelta; } set { m_PositionDelta = value; } }
		public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
	}
}
