/*
 * Moves the map's orthographic camera from touch and mouse input. Each Update picks one branch:
 * pinch or scroll-wheel zoom, drag start, drag follow, release into the spring state, or coasting
 * on leftover momentum. It then advances a timer that shrinks the spring margins while in SPRING.
 * SetAnimationState resets the timer and the margins on every state change. ClampPosition and
 * ClampZoom let the camera overshoot its limits by m_currentSprintDelta and
 * m_currentSprintDeltaZoom, so shrinking those margins pulls the camera back inside. Start must
 * find a ScreenMap, and both bound objects must be assigned.
 */
using UnityEngine;

public class MapCameraController : MonoBehaviour 
{
	/// <summary>
	/// These values are orthographic sizes, so ZOOM_MIN (280) is the widest view and ZOOM_MAX (102)
	/// the closest; the zoom range is 280 - 102 = 178.
	/// </summary>
	public const float ZOOM_MIN = 280f;
	public const float ZOOM_MAX = 102f;
	public const float ZOOM_STRENGTH = 5f;
	public const float PINCH_MAX_DISTANCE = 100.0f;
	public const float SPRING_DELTA = 40f;
	public const float SPRING_DURATION = 0.1f;
	public const float SPRING_DELTA_ZOOM = 10f;

	/// <summary>
	/// ClampPosition starts from this vector, so the camera's z is always written as 0.
	/// </summary>
	private static Vector3 INITIAL_POS = Vector3.zero;

	private const float PAN_MOMENTUM_SMOOTHING_FACTOR = 0.1f;
	private const float MIN_DRAG_DISTANCE = 10f;

	private enum State
	{
		IDLE,
		SPRING,
		DRAG,
		PINCH
	}

	private State m_state = State.IDLE;
	private float m_animTimer = 0f;

	private float m_currentZoom = ZOOM_MIN;
	/// <summary>
	/// These are the overshoot margins for position and zoom; IDLE sets them to 0, while DRAG,
	/// PINCH and SPRING restore the full values.
	/// </summary>
	private float m_currentSprintDelta = SPRING_DELTA;
	private float m_currentSprintDeltaZoom = SPRING_DELTA_ZOOM;
	
	private Vector3 m_dragStartPoint;
	private Vector3 m_posBeforeDrag;
	private Vector3 m_dragLastPoint;
	private Vector3 m_dragMomentum;
	private Vector3 m_dragMomentumSmoothing;

	private Vector3 m_pinchEnd;
	private Vector3 m_pinchStart;
	private float m_pinchStartZoom;

	public GameObject m_topLeftBound;
	public GameObject m_bottomRightBound;
	
	private ScreenMap m_mapScreen;

	public void Start()
	{
		m_mapScreen = FindObjectOfType(typeof(ScreenMap)) as ScreenMap;
	}

	public void Update()
	{
		// While a screen button is held, no input branch runs, but the timer and spring code below
		// still run.
		if( m_mapScreen.IsButtonPressed() )
		{
			
		}
		else if( Input.touches.Length == 2 || Input.GetAxis("Mouse ScrollWheel") != 0 )
		{
			if(m_state != State.PINCH)
			{
				SetAnimationState(State.PINCH);
			}
			
			HandlePinch();
		}
		else if( (Input.GetMouseButtonDown(0) || Input.touches.Length == 1) && m_state != State.DRAG )
		{
			SetAnimationState(State.DRAG);
			
			StartDrag();
		}
		else if( (Input.GetMouseButton(0) || Input.touches.Length == 1) && m_state == State.DRAG )
		{
			UpdateDrag();
		}
		else if( !Input.GetMouseButton(0) && Input.touches.Length == 0 && (m_state == State.DRAG || m_state == State.PINCH) )
		{
			SetAnimationState(State.SPRING);
			
			EndDrag();
		}
		else
		{
			// Momentum from the last drag decays toward zero with a 0.1 s smoothing time, and the
			// clamps run every frame so the shrinking spring margins push the camera back in
			// bounds.
			m_dragMomentum = Vector3.SmoothDamp (m_dragMomentum, Vector3.zero, ref m_dragMomentumSmoothing, PAN_MOMENTUM_SMOOTHING_FACTOR);
			
			Vector3 tempPos;
			transform.position = tempPos = (transform.position + m_dragMomentum * Time.deltaTime);
			
			ClampZoom();
			ClampPosition(tempPos);
		}
		
		
		// The timer advances in every state, but only SPRING reads it.
		m_animTimer += Time.deltaTime;

		switch(m_state)
		{
		case State.SPRING:
			
			// After 0.1 s the camera goes IDLE, which sets both margins to 0, so the final clamp
			// is exact.
			if( m_animTimer > SPRING_DURATION )
			{
				SetAnimationState(State.IDLE);
			}
			else
			{
				// Easing.Apply is called with SPRING_DELTA and 0 as end values, plus the timer and
				// SPRING_DURATION.
				m_currentSprintDelta = Easing.Apply(SPRING_DELTA, 0f, m_animTimer, SPRING_DURATION, EasingType.IN_CUBIC);
				m_currentSprintDeltaZoom = Easing.Apply(SPRING_DELTA_ZOOM, 0f, m_animTimer, SPRING_DURATION, EasingType.IN_CUBIC);
			}
			
			break;

		default:
			break;
		}
	}

	public void HandlePinch()
	{
		if( Input.touches.Length == 2 )
		{
			// store both touches.
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			
			// find the position in the previous frame of each touch.
			Vector3 touchDeltaMag1 = camera.ScreenToWorldPoint(new Vector3( touch0.position.x, touch0.position.y, 0f )) - camera.ScreenToWorldPoint(new Vector3(touch1.position.x, touch1.position.y, 0f));
			Vector3 touchDeltaMag2 = camera.ScreenToWorldPoint(new Vector3( touch0.position.x - touch0.deltaPosition.x, touch0.position.y - touch0.deltaPosition.y, 0f)) - camera.ScreenToWorldPoint(new Vector3(touch1.position.x - touch1.deltaPosition.x, touch1.position.y - touch1.deltaPosition.y, 0f));
			
			// get offset value
			float deltaMagnitudeDiff = touchDeltaMag1.magnitude - touchDeltaMag2.magnitude;
			
			// change the orthographic size based on the change in distance between the touches.
			ClampZoom( -deltaMagnitudeDiff );
			// The position moves from the pinch start toward the pinch point by the share of the
			// zoom range covered so far. For example, starting at 280 and now at 191 gives |191 -
			// 280| / 178 = 0.5, which is halfway.
			transform.position = Easing.Apply(m_pinchStart, m_pinchEnd, Mathf.Abs(m_currentZoom - m_pinchStartZoom) / (ZOOM_MIN-ZOOM_MAX), 1f, EasingType.LINEAR);
		
			
			ClampPosition( transform.position );
		}
		else if( Input.GetAxis("Mouse ScrollWheel") != 0 )
		{
			// Scrolling up gives a positive axis value, so the negated delta zooms in, just as
			// spreading the fingers does.
			float deltaMagnitudeDiff = Input.GetAxis("Mouse ScrollWheel");
		
			ClampZoom( -deltaMagnitudeDiff );
			transform.position = Easing.Apply(m_pinchStart, m_pinchEnd, Mathf.Abs(m_currentZoom - m_pinchStartZoom) / (ZOOM_MIN-ZOOM_MAX), 1f, EasingType.LINEAR);
			
			ClampPosition( transform.position );
		}
	}

	public void StartDrag()
	{
		// Records the world point under the finger or cursor; UpdateDrag keeps that point under
		// the input.
		m_dragStartPoint = camera.ScreenToWorldPoint(GetInputPosition());
		m_posBeforeDrag = transform.position;
	}
	
	public void UpdateDrag()
	{
		m_dragLastPoint = transform.position;
		
		// Offsetting by the difference between the start point and the current world input point
		// keeps the grabbed map point under the finger.
		Vector3 newPos = transform.position - camera.ScreenToWorldPoint(GetInputPosition()) + m_dragStartPoint;
		ClampPosition(newPos);
		ClampZoom();
		
		// Velocity in world units per second, measured after clamping; the coasting branch in
		// Update uses it once the input is released.
		m_dragMomentum = (transform.position - m_dragLastPoint) / Time.deltaTime;
		m_dragMomentumSmoothing = Vector3.one;
	}
	
	public void EndDrag()
	{
		m_state = State.SPRING;
		m_animTimer = 0f;
	}

	private Vector3 FindPointBetween2Vectors(Vector3 p1, Vector3 p2)
	{
		return p1 + 0.5f * (p2 - p1);
	}

	private void SetAnimationState(State state)
	{
		m_animTimer = 0f;
		m_state = state;
		
		switch(state)
		{
		case State.IDLE:
			
			m_currentSprintDelta = 0.0f;
			m_currentSprintDeltaZoom = 0f;
			
			break;
		case State.DRAG:
			
			m_currentSprintDelta = SPRING_DELTA;
			m_currentSprintDeltaZoom = SPRING_DELTA_ZOOM;
			break;
			
		case State.PINCH:
			
			m_currentSprintDelta = SPRING_DELTA;
			m_currentSprintDeltaZoom = SPRING_DELTA_ZOOM;
		
			if( Input.touches.Length == 2 )
			{
				// The pinch point is the world position of the midpoint between the two touches,
				// or the cursor's world position when the scroll wheel is used.
				m_pinchEnd = camera.ScreenToWorldPoint( FindPointBetween2Vectors(new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 0f), new Vector3(Input.touches[1].position.x, Input.touches[1].position.y, 0f) ));
			}
			else
			{
				m_pinchEnd = camera.ScreenToWorldPoint(Input.mousePosition);
			}
			
			// The start position and start size are what HandlePinch interpolates from on every
			// frame of this pinch.
			m_pinchStart = transform.position;
			m_pinchStartZoom = camera.orthographicSize;
			break;
			
		case State.SPRING:
			
			m_currentSprintDelta = SPRING_DELTA;
			m_currentSprintDeltaZoom = SPRING_DELTA_ZOOM;

			break;
			
		default:
			break;
		}
	}

	private Vector3 GetInputPosition()
	{
		// The first touch takes priority; zero is returned when neither a touch nor the left mouse
		// button is down.
		if(Input.touches.Length > 0)
		{
			return new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0f);
		}
		else if(Input.GetMouseButton(0))
		{
			return Input.mousePosition;
		}
		else
		{
			return Vector3.zero;
		}
	}

	private void ClampPosition(Vector3 newPos)
	{
		Vector3 pos = INITIAL_POS;
		// Visible height and width in world units at the current zoom.
		float orthographicSizeY = 2f * camera.orthographicSize;
		float orthographicSizeX = orthographicSizeY * camera.aspect;
		// This is the view width at orthographic size 560, per the trailing comment.
		float correctAspectOrthoX = 560f * camera.aspect; // zoom y 560

		// y is held so that half the visible height stays within the two bounds, give or take the
		// spring margin.
		pos.y = Mathf.Clamp(newPos.y, m_bottomRightBound.transform.position.y +
		                         camera.orthographicSize - m_currentSprintDelta, m_topLeftBound.transform.position.y -
		                         camera.orthographicSize + m_currentSprintDelta);
		// Half the gap between the 560 reference width and the current width widens the x range as
		// the camera zooms in. For example, with aspect 1.5, bounds at -500 and 500 and a margin
		// of 40: at size 280 the range is -540 to 540, and at size 102 the gap is 840 - 306 = 534,
		// giving -807 to 807. Mathf.Abs forces the minimum negative and the maximum positive.
		float minOrthoX = Mathf.Abs(m_topLeftBound.transform.position.x - (correctAspectOrthoX - orthographicSizeX) / 2f - m_currentSprintDelta) * -1;
		float maxOrthoX = Mathf.Abs(m_bottomRightBound.transform.position.x + (correctAspectOrthoX - orthographicSizeX) / 2f + m_currentSprintDelta);
		                         
		pos.x = Mathf.Clamp(newPos.x, minOrthoX, maxOrthoX);

		transform.position = pos;
	}

	private void ClampZoom( float delta = 0)
	{
		// The step is scaled by an Easing factor whose ratio climbs as the camera zooms in. With a
		// zoom margin of 10 and size 280, the ratio is 92/270 ≈ 0.34, and it reaches 1 at size
		// 102.
		m_currentZoom += Easing.Apply(0f, ZOOM_STRENGTH, (ZOOM_MAX - m_currentSprintDeltaZoom) / (camera.orthographicSize - m_currentSprintDeltaZoom), 1f, EasingType.LINEAR) * delta;
		// The allowed size is 102 to 280, widened by the zoom margin, so a drag or pinch can
		// overshoot by 10 before the spring pulls it back.
		camera.orthographicSize = Mathf.Clamp(m_currentZoom, ZOOM_MAX - m_currentSprintDeltaZoom, ZOOM_MIN + m_currentSprintDeltaZoom);
		
		// Re-syncing to the clamped size keeps repeated deltas from piling up past the limits.
		m_currentZoom = camera.orthographicSize;
	}

	public void CenterOnPos(Vector3 pos)
	{
		// Only the target is set here; the camera size changes the next time ClampZoom runs, such
		// as in Update's coasting branch, where the position is also clamped.
		m_currentZoom = ZOOM_MAX;
		
		transform.position = pos;
	}

	public void Reset()
	{
		m_currentZoom = ZOOM_MIN;
		
		transform.position = Vector3.zero;
		ClampPosition(transform.position);
		// A zero delta applies ZOOM_MIN straight away without any scaled step.
		ClampZoom(0f);
	}

	public bool IsDragging()
	{
	    // The distance is measured from the position saved in StartDrag.
	    float deltaPos = (transform.position - m_posBeforeDrag).magnitude;
		// Movement of 10 world units or less during a drag still counts as a tap, so battle
		// buttons can still be clicked.
		if( m_state == State.DRAG && deltaPos > MIN_DRAG_DISTANCE )
			return true;
		
		return false;
	}
}
