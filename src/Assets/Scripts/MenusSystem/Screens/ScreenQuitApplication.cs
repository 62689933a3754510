/*
 * Quit-application confirmation screen driven by a three-step state machine: IDLE accepts input,
 * QUITTING disables every button and waits a short delay, and INACTIVE calls Application.Quit.
 * Awake caches both the PlayHaven and the regular button groups, and Show always displays the
 * PlayHaven group and returns to IDLE. Quitting starts from the quit button or from Escape while
 * idle, and resume goes back to the previous screen.
 */
using UnityEngine;

public class ScreenQuitApplication : MenuScreen
{
    private enum State
    {
        IDLE,
        QUITTING,
        INACTIVE
    }

	/// <summary>
	/// Delay in seconds spent in QUITTING before the application quits.
	/// </summary>
	private const float	QUIT_DURATION   = 0.1f;

    private Transform   m_playHavenButtons;
    private Transform   m_normalButtons;
    private UIImageButton m_quitButtonNormal;
    private UIImageButton m_resumeButtonNormal;
    private UIImageButton m_quitButtonPH;
    private UIImageButton m_resumeButtonPH;
    private UIImageButton m_moreGamesButtonPH;

	/// <summary>
	/// Seconds since the last SetState call; it grows by scaled Time.deltaTime, so it stops
	/// advancing while Time.timeScale is zero.
	/// </summary>
	private float   m_timer;
	private State   m_state;

    public ScreenQuitApplication() : base() { }

    public override void Show(string param = null)
    {
        base.Show(param);

        m_playHavenButtons.gameObject.SetActive(true);
        m_normalButtons.gameObject.SetActive(false);

        SetState(State.IDLE);
    }

    public override void Awake()
    {
        base.Awake();

        m_playHavenButtons = UnityEx.FindChild(transform, "PlayhavenButtons", true);
        m_normalButtons = UnityEx.FindChild(transform, "RegularButtons", true);

        // Buttons of both groups are cached so SetState can switch all five colliders at once,
        // whichever group is visible.
        m_quitButtonNormal = UnityEx.FindChild(m_normalButtons, "ButtonQuit", true).GetComponent<UIImageButton>();
        m_resumeButtonNormal = UnityEx.FindChild(m_normalButtons, "ButtonResume", true).GetComponent<UIImageButton>();
        m_quitButtonPH = UnityEx.FindChild(m_playHavenButtons, "ButtonQuit", true).GetComponent<UIImageButton>();
        m_resumeButtonPH = UnityEx.FindChild(m_playHavenButtons, "ButtonResume", true).GetComponent<UIImageButton>();
        m_moreGamesButtonPH = UnityEx.FindChild(m_playHavenButtons, "ButtonMoreGames", true).GetComponent<UIImageButton>();
    }

    private void SetState(State state)
    {
        m_state = state;
        // Resetting the timer here makes each state measure its time from its own entry.
        m_timer = 0;

        switch (m_state)
        {
            case State.IDLE:
                {
                    m_quitButtonNormal.collider.enabled = true;
                    m_resumeButtonNormal.collider.enabled = true;
                    m_quitButtonPH.collider.enabled = true;
                    m_resumeButtonPH.collider.enabled = true;
                    m_moreGamesButtonPH.collider.enabled = true;
                }
                break;
            case State.QUITTING:
                {
                    // Disabling the colliders stops further clicks during the quit delay, so quit
                    // or resume cannot be pressed again.
                    m_quitButtonNormal.collider.enabled = false;
                    m_resumeButtonNormal.collider.enabled = false;
                    m_quitButtonPH.collider.enabled = false;
                    m_resumeButtonPH.collider.enabled = false;
                    m_moreGamesButtonPH.collider.enabled = false;
                }
                break;
            case State.INACTIVE:
                {
                    Application.Quit();
                }
                break;
        }
    }

    public override void Update()
    {
        base.Update();

        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.IDLE:
                {
                    // Escape starts quitting only while idle; presses during QUITTING are ignored.
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        SetState(State.QUITTING);
                    }
                }
                break;

            case State.QUITTING:
                {
                    // At about 33 ms per frame, the 0.1 s delay reaches INACTIVE on roughly the
                    // third frame after quitting starts.
                    if (m_timer >= QUIT_DURATION)
                    {
                        SetState(State.INACTIVE);
                    }
                }
                break;
        }
    }

    public override void OnClick(GameObject button)
    {
        base.OnClick(button);

	    if (button.name == "ButtonQuit")
	    {
            SetState(State.QUITTING);
	    }
	    else if (button.name == "ButtonResume")
	    {
            m_menuManager.Back();
        }
	    else if (button.name == "ButtonMoreGames")
        {
            EventManager.RaiseOnUIMenuMainMenuButtonMoreGames();
	    }
    }
}
