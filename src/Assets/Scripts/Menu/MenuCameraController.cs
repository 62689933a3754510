/*
 * Drives the menu camera rig: the object carrying this script is a parent that tilts with the
 * device accelerometer while menus are shown, and the child main camera holds fixed menu or game
 * poses. Screen-shown events from EventManager pick the state: main menu and game over give MENU,
 * the game screen gives GAME, and the map turns both cameras off. SetState applies each state's
 * pose once and resets m_timer; Update then either integrates tilt input in MENU or eases from the
 * menu pose to the game pose in TRANSITION_TO_GAME.
 */
using UnityEngine;

public class MenuCameraController : MonoBehaviour 
{
	private enum State
	{
		INITIAL,
		MENU,
		GAME,
		TRANSITION_TO_GAME
	};

	private const float DEBUG_INPUT_ROTATION_DELTA = 0.04f;
	
	/// <summary>
	/// Poses of the child main camera; the game pose sits further back and is pitched further down
	/// than the menu pose.
	/// </summary>
	private static readonly Vector3 GAME_ROTATION = new Vector3 (14.0f, 0.0f, 0.0f);
	private static readonly Vector3 MENU_ROTATION = new Vector3 (8.0f, 0.0f, 0.0f);
	private static readonly Vector3 GAME_PISITION = new Vector3 (0.0f, 15.37279f, -24.67482f);
	private static readonly Vector3 MENU_POSITION = new Vector3 (0.0f, 15.37279f, -22.0f);
	private static readonly Vector3 PARENT_DEFAULT_ROTATION = new Vector3 (0.0f, 0.0f, 0.0f);

	private const float TRANSITION_DURATION = 2.0f;

	private State m_state;
	private float m_timer;
	private Camera m_mainCamera;
	private Camera m_backdropCamera;
	private Vector3 m_parentRotationBeforeAnimation;
	private bool m_accelerometerEnabled = true;
	/// <summary>
	/// Bias added to the filtered tilt before clamping; on x it shifts the neutral pose, e.g. a
	/// device reading of y = -0.5 cancels it to 0.
	/// </summary>
	public static readonly Vector3 ACCELEROMETER_AXIS = new Vector3(-0.5f, 0.0f, 0.0f);
	/// <summary>
	/// Tilt limits in degrees for the parent's x and y rotation, plus the angles past which tilt
	/// speed starts to shrink; these are shared static fields, so changing one affects every
	/// instance.
	/// </summary>
	public static float MAX_X = 1.25f;
	public static float THRESHOLD_X = 0.5f;
	public static float MAX_Y = 1.25f;
	public static float THRESHOLD_Y = 0.5f;
	public static float ACCELEROMETER_SPEED  = 10f;
	private Vector3 m_accelerometerInputLowPass = Vector3.zero;
	/// <summary>
	/// Weight of the newest sample in the exponential low-pass; 0.5 gives the new reading and the
	/// running value equal weight.
	/// </summary>
	private float m_accelerometerLowPassFilterFactor = 0.5f;

	public void Awake()
	{
		m_mainCamera = GameObject.Find ("Main Camera").camera;
		m_backdropCamera = GameObject.Find ("Backdrop Camera").camera;
		SetState (State.INITIAL);
		
		// Tilt, and with it the debug arrow keys, is turned off on screens wider than 16:10, e.g.
		// 1920x1080 gives 1.78 > 1.6.
		float maxAspect = 16.0f / 10.0f;
		float currentAspect = (float)Screen.width/(float)Screen.height;
		
		if(currentAspect > maxAspect)
		{
			m_accelerometerEnabled = false;
		}
	}

	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;

		switch (m_state)
		{
		// INITIAL only forwards to MENU, so the rig starts in the menu pose.
		case State.INITIAL:
			SetState(State.MENU);
			break;
			
		case State.MENU:
			m_mainCamera.transform.localRotation = Quaternion.Euler(MENU_ROTATION);
			m_mainCamera.transform.localPosition = MENU_POSITION;
			break;

		case State.GAME:
			m_mainCamera.transform.localRotation = Quaternion.Euler (GAME_ROTATION);
			m_mainCamera.transform.localPosition = GAME_PISITION;

			// init parent
			transform.localRotation = Quaternion.Euler (PARENT_DEFAULT_ROTATION);
			break;

		case State.TRANSITION_TO_GAME:
			// eulerAngles come back in 0..360, so angles just under 360 are made negative (359
			// becomes -1) and the easing in Update runs the short way to zero instead of sweeping
			// almost a full turn.
			m_parentRotationBeforeAnimation = transform.localRotation.eulerAngles;
			if (m_parentRotationBeforeAnimation.y > MAX_Y)
			{
				m_parentRotationBeforeAnimation.y -= 360.0f;
			}
			else if (m_parentRotationBeforeAnimation.y < -MAX_Y)
			{
				m_parentRotationBeforeAnimation.y += 360.0f;
			}
			
			
			if (m_parentRotationBeforeAnimation.x > MAX_X)
			{
				m_parentRotationBeforeAnimation.x -= 360.0f;
			}
			else if (m_parentRotationBeforeAnimation.x < -MAX_X)
			{
				m_parentRotationBeforeAnimation.x += 360.0f;
			}
			break;
		}
	}
	
	public void OnEnable()
	{
		// Subscriptions are paired with OnDisable so a disabled rig gets no menu events.
		EventManager.OnUIMenuButton += OnUiMenuButton;
		EventManager.OnUIMenuShown += OnUIMenuShown;
	}
	
	public void OnDisable()
	{
		EventManager.OnUIMenuButton -= OnUiMenuButton;
		EventManager.OnUIMenuShown -= OnUIMenuShown;
	}
	
	public void Update()
	{
		m_timer += Time.deltaTime;
		
		switch (m_state)
		{
		case State.MENU:
		{
			// Same wrap as the transition, but only downward since eulerAngles are never negative:
			// x = 358.9 becomes -1.1, which the limit checks below expect.
			Vector3 eulerAngles = transform.localRotation.eulerAngles;
			if (eulerAngles.y > MAX_Y)
			{
				eulerAngles.y -= 360.0f;
			}
			if (eulerAngles.x > MAX_X)
			{
				eulerAngles.x -= 360.0f;
			}

			if(m_accelerometerEnabled)
			{
				// The tilt result goes to the transform, but eulerAngles keeps the pre-tilt value
				// that the debug keys below start from.
				transform.localRotation = Quaternion.Euler(HandleAccelerometerInput(eulerAngles));
			}

			if(GameManager.DEBUG_ENABLED == true && Input.anyKey && m_accelerometerEnabled)
			{
				// Only one arrow is handled per frame, and a step that would reach the limit is
				// ignored; a debug step overwrites this frame's accelerometer rotation because it
				// starts from the pre-tilt angles.
				if(Input.GetKey(KeyCode.RightArrow))
				{
					if(eulerAngles.y + DEBUG_INPUT_ROTATION_DELTA < MAX_Y)
					{
						eulerAngles.y += DEBUG_INPUT_ROTATION_DELTA;
						transform.localRotation = Quaternion.Euler(eulerAngles);
					}
				}
				else if(Input.GetKey(KeyCode.LeftArrow))
				{
					if(eulerAngles.y - DEBUG_INPUT_ROTATION_DELTA > -MAX_Y)
					{
						eulerAngles.y -= DEBUG_INPUT_ROTATION_DELTA;
						transform.localRotation = Quaternion.Euler(eulerAngles);
					}
				}
				else if(Input.GetKey(KeyCode.UpArrow))
				{
					if(eulerAngles.x + DEBUG_INPUT_ROTATION_DELTA < MAX_X)
					{
						eulerAngles.x += DEBUG_INPUT_ROTATION_DELTA;
						transform.localRotation = Quaternion.Euler(eulerAngles);
					}
				}
				else if (Input.GetKey (KeyCode.DownArrow))
				{
					if(eulerAngles.x - DEBUG_INPUT_ROTATION_DELTA > -MAX_X)
					{
						eulerAngles.x -= DEBUG_INPUT_ROTATION_DELTA;
						transform.localRotation = Quaternion.Euler(eulerAngles);
					}
				}
			}
		}
			break;
			
		case State.GAME:
			break;

		case State.TRANSITION_TO_GAME:
			// Camera pose and parent tilt are eased over TRANSITION_DURATION with the same curve,
			// so they arrive together.
			m_mainCamera.transform.localRotation = Quaternion.Euler(Easing.Apply (MENU_ROTATION, GAME_ROTATION, m_timer, TRANSITION_DURATION, EasingType.IN_OUT_CUBIC));
			m_mainCamera.transform.localPosition = Easing.Apply (MENU_POSITION, GAME_PISITION, m_timer, TRANSITION_DURATION, EasingType.IN_OUT_CUBIC);

			transform.localRotation = Quaternion.Euler(Easing.Apply(m_parentRotationBeforeAnimation, PARENT_DEFAULT_ROTATION, m_timer, TRANSITION_DURATION, EasingType.IN_OUT_CUBIC));

			// GAME then snaps the exact end values and zeroes the parent rotation, whatever the
			// last eased frame produced.
			if(m_timer >= TRANSITION_DURATION)
			{
				SetState(State.GAME);
			}
			break;
		}
	}


	/// <summary>
	/// Returns the rotation advanced by one frame of tilt: raw acceleration is low-pass filtered,
	/// device y drives rotation x and device x drives rotation y, the vector is clamped to length 1
	/// and scaled to at most MAX * ACCELEROMETER_SPEED degrees per second, 12.5 with the defaults.
	/// </summary>
	public Vector3 HandleAccelerometerInput(Vector3 previousRotation)
	{
		// low Pass
		m_accelerometerInputLowPass = Input.acceleration * m_accelerometerLowPassFilterFactor + (m_accelerometerInputLowPass) * (1.0f - m_accelerometerLowPassFilterFactor);
		
		// Limit acceleration
		Vector3 accelerationVector = ACCELEROMETER_AXIS;
		accelerationVector.x += -m_accelerometerInputLowPass.y;
		accelerationVector.y += m_accelerometerInputLowPass.x;
		
		if(accelerationVector.sqrMagnitude > 1.0f)
		{
			accelerationVector.Normalize();
		}

		// Smart decrease speed when near limit
		accelerationVector.x *= MAX_X * ACCELEROMETER_SPEED;
		accelerationVector.y *= MAX_Y * ACCELEROMETER_SPEED;
		accelerationVector *= Time.deltaTime;
		
		// Past the threshold the step shrinks in proportion: at x = 1.0 with threshold 0.5 it is
		// halved; at 0 the division gives infinity and Min keeps the factor at 1.
		accelerationVector.x *= Mathf.Min(1.0f, Mathf.Abs(THRESHOLD_X / previousRotation.x));
		accelerationVector.y *= Mathf.Min(1.0f, Mathf.Abs(THRESHOLD_Y / previousRotation.y));
		
		// Apply acceleration
		if(previousRotation.y + accelerationVector.y > MAX_Y)
		{
		}
		else if(accelerationVector.y > 0.0f)
		{
			previousRotation.y += accelerationVector.y;
		}

		if(previousRotation.y + accelerationVector.y < -MAX_Y)
		{
		}
		else if(accelerationVector.y < 0.0f)
		{
			previousRotation.y += accelerationVector.y;
		}

		if(previousRotation.x + accelerationVector.x > MAX_X)
		{
		}
		else if(accelerationVector.x > 0.0f)
		{
			previousRotation.x += accelerationVector.x;
		}
		
		if(previousRotation.x + accelerationVector.x < -MAX_X)
		{
		}
		else if(accelerationVector.x < 0.0f)
		{
			previousRotation.x += accelerationVector.x;
		}
		
		return previousRotation;
	}

	public void OnUiMenuButton(MenuScreen screen, string button)
	{
		if (button == "ButtonPlay" || button == "ButtonZooLevel" || button == "ButtonSimulation")
		{
		}
		else if(button == "ButtonToBattle")
		{
		}
	}

	/// <summary>
	/// Other screens leave state and cameras unchanged; ScreenMap disables both cameras without
	/// changing state, and the next MENU or GAME screen turns them back on.
	/// </summary>
	public void OnUIMenuShown(MenuScreen screen)
	{
		if (screen.name == "ScreenGameOver" || screen.name == "ScreenMainMenu")
		{
			SetState(State.MENU);
			m_mainCamera.gameObject.SetActive(true);
			m_backdropCamera.gameObject.SetActive(true);
		}
		else if (screen.name == "ScreenGame")
		{
			SetState(State.GAME);
			m_mainCamera.gameObject.SetActive(true);
			m_backdropCamera.gameObject.SetActive(true);
		}
		else if (screen.name == "ScreenMap")
		{
			m_mainCamera.gameObject.SetActive(false);
			m_backdropCamera.gameObject.SetActive(false);
		}
	}
}
