/*
 * Shakes the attached camera briefly whenever the player takes damage. StartShaking saves the
 * current position, and Update then jitters the camera each frame for SHAKE_DURATION seconds
 * before snapping it back. Player death and pausing cut a shake short by restoring the saved
 * position. The event handlers are attached only while the component is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
	private enum State { MENU, IDLE, SHAKING }
	private State m_shakeState = State.IDLE;

	public const float SHAKE_DURATION = 0.5f;
	public const float SHAKE_HEIGHT_START = 0.011f;
	public const float SHAKE_HEIGHT_DELTA = 0.2f;

	/// <summary>
	/// Angular rate in radians per second fed to Mathf.Sin, so 50 gives roughly 8 vertical swings
	/// per second.
	/// </summary>
	public float m_shakeFrequence = 50.0f;

	public float m_xDelta = 0.005f;

	private float m_shakeTimer = 0.0f;
	private float m_frequencyMultiplier = 0.0f;
	private float m_shakeHeight = 0.0f;
	private Vector3 m_originalCameraPos;

    private void OnEnable()
    {
        EventManager.OnPlayerTookDamage += HandleEventManagerOnPlayerTookDamage;
        EventManager.OnPlayerDied += OnPlayerDied;
        EventManager.OnGamePaused += OnGamePaused;
    }

    private void OnDisable()
    {
        EventManager.OnPlayerTookDamage -= HandleEventManagerOnPlayerTookDamage;
        EventManager.OnPlayerDied -= OnPlayerDied;
        EventManager.OnGamePaused -= OnGamePaused;
    }

	void Update () 
	{
		switch(m_shakeState)
		{
			case State.IDLE:
			{

			}break;

			case State.SHAKING:
			{
				UpdateShaking();
			}break;
		}
	}

    public void StartShaking()
	{
		m_originalCameraPos = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);

		ResetShakeValues();

		m_shakeState = State.SHAKING;
	}

	private void UpdateShaking()
	{
		if(m_shakeTimer < SHAKE_DURATION)
		{
			// Translate is relative, so each frame adds a new offset on top of the last: a random
			// x step within plus or minus m_xDelta and a sine-scaled y step. The accumulated drift
			// is undone only by the reset to m_originalCameraPos.
			gameObject.transform.Translate( UnityEngine.Random.Range(-m_xDelta,m_xDelta), m_shakeHeight * Mathf.Sin(m_shakeTimer * m_shakeFrequence), 0.0f);
			m_shakeTimer += Time.deltaTime;
		}
		else
		{
			gameObject.transform.position = m_originalCameraPos;

			m_shakeState = State.IDLE;
		}
	}

	/// <summary>
	/// Runs on every start, so each new shake covers the full duration from the starting height.
	/// </summary>
	private void ResetShakeValues()
	{
		m_shakeTimer = 0.0f;
		m_shakeHeight = SHAKE_HEIGHT_START;
		m_frequencyMultiplier = 0.0f;
	}

    private void HandleEventManagerOnPlayerTookDamage(PlayerWall wall)
    {
        // Hits during a shake are ignored, so the saved original position is never overwritten
        // with a shaken one.
        if (m_shakeState == State.IDLE)
        {
            StartShaking();
        }
    }

    private void OnPlayerDied()
    {
        if (m_shakeState == State.SHAKING)
        {
            gameObject.transform.position = m_originalCameraPos;
        }
        m_shakeState = State.IDLE;
    }

    private void OnGamePaused(bool pause)
    {
        if (m_shakeState == State.SHAKING)
        {
            gameObject.transform.position = m_originalCameraPos;

            m_shakeState = State.IDLE;
        }
    }
}
