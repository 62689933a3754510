/*
 * Startup splash sequence drawn with immediate-mode GUI: it loads the player profile and shows
 * three timed images. It then shows a story image with a loading bar while the Menu and Game
 * scenes load additively, and destroys itself once both have loaded and at least six seconds have
 * passed. Start picks the corrupted-profile path or begins the sequence, and EventManager handlers
 * start the Menu load or switch to the update-required state. Update advances the display and
 * loading states, and OnGUI draws the matching image and bar, scaled from a 1366 by 768 layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopUpMessage
{
    public string title;
    public string message;
    public string buttonText;

    public PopUpMessage(string title, string message, string buttonText)
    {
        this.title = title;
        this.message = message;
        this.buttonText = buttonText;
    }
}

public class ScreenSplash : MonoBehaviour
{
    /// <summary>
    /// Loading phases in order; their ordinal values index LOADING_PROGRESS_WEIGHT, so
    /// DATA_LOADING, MENU_SCENE_LOADING and GAME_SCENE_LOADING must stay first and in this order.
    /// </summary>
    private enum LoadingState
    {
        DATA_LOADING,
        MENU_SCENE_LOADING,
        GAME_SCENE_LOADING,
        WAITING_FINISH
    }

    public enum State
    {
        CORRUPTED_PROFILE,
        DY,
        G3,
        LOGO,
        STORY,
        ENDED,
        REQUIRE_UPDATE
    }

    /// <summary>
    /// Indexed by state in OnGUI: 0 for DY, 1 for G3, 2 for LOGO and REQUIRE_UPDATE, and 3 for
    /// STORY; element 1 also sets the draw width for all of them.
    /// </summary>
    public Texture2D[] m_images;
    public Texture2D m_blankBackground;
    public Texture2D m_loadingText;
    public Texture2D m_loadingDot;
    public Texture2D m_frontLoadingBar;
    public Texture2D m_backLoadingBar;

    /// <summary>
    /// Seconds since DY began; only entering DY resets it, so the thresholds below are cumulative
    /// across DY, G3, LOGO and STORY.
    /// </summary>
    private float m_displayDuration;
    private DateTime m_startTime;
    /// <summary>
    /// Cumulative exit times: DY shows for 1.5 s, G3 for 1.0 s and LOGO for 1.5 s, and STORY lasts
    /// until at least 6.0 s in total.
    /// </summary>
    private static readonly float[] DISPLAY_DURATIONS = { 1.5f, 2.5f, 4.0f, 6.0f };
    public State m_state = State.LOGO;

    private AsyncOperation m_asyncMenuState;
    private AsyncOperation m_asyncGameState;

    private static int MAX_VISIBLE_DOTS = 3;
    private static Vector2 LOADING_TEXT_POS = new Vector2(930, 655);
    private static Vector2 LOADING_DOT_POS = new Vector2(1118f, 674);
    private static Vector2 LOADING_BAR_FRONT_POS = new Vector2(933, 691);
    private static Vector2 LOADING_BAR_BACK_POS = new Vector2(930, 688);
    private static float LOADING_DOT_DELTA = 10;

    private LoadingState m_loadingState;
    private float m_loadingProgress;
    private float m_baseLoadingProgress;
    /// <summary>
    /// Shares of the bar given to data loading, the Menu scene and the Game scene; together they
    /// add up to 1.
    /// </summary>
    private static readonly float[] LOADING_PROGRESS_WEIGHT = { 0.30f, 0.35f, 0.35f };

    private static readonly Dictionary<SystemLanguage, PopUpMessage> MANDATORY_UPDATE_MESSAGES = new Dictionary<SystemLanguage, PopUpMessage>() {
		{ SystemLanguage.English, new PopUpMessage("Update Required","Please update the application","OK") }
	};

    private static readonly Dictionary<SystemLanguage, PopUpMessage> CORRUPTED_SAVE_MESSAGES = new Dictionary<SystemLanguage, PopUpMessage>() {
        { SystemLanguage.English, new PopUpMessage("Save Game Corrupted","Unfortunately your save game is corrupted, reset is required to continue","Reset") }
    };

    public void Awake()
    {
        
    }

    public void OnEnable()
    {
        // The handlers are removed again in OnDisable, which also runs when ENDED destroys this
        // object, so no callbacks reach it afterwards.
        EventManager.OnFileManagerReady += new EventManager.FileManagerReadyEventHandler(OnFileManagerReady);
        EventManager.OnMandatoryUpdate += new EventManager.MandatoryUpdateEventHandler(OnMandatoryUpdate);
    }

    public void OnDisable()
    {
        EventManager.OnFileManagerReady -= OnFileManagerReady;
        EventManager.OnMandatoryUpdate -= OnMandatoryUpdate;
    }

    public void Start()
    {
        Application.targetFrameRate = 30;
        m_startTime = DateTime.Now;

        // On a failed profile load, m_loadingState keeps its default DATA_LOADING, and
        // StartLoading is not called until ResetProfile re-enters DY.
        if (!PlayerData.Load())
        {
            SetState(State.CORRUPTED_PROFILE);
        }
        else
        {
            m_loadingState = LoadingState.DATA_LOADING;
            SetState(State.DY);
        }
    }

    public void Update()
    {
        m_displayDuration += Time.deltaTime;

        switch (m_state)
        {
            case State.DY:
                if (m_displayDuration >= DISPLAY_DURATIONS[0])
                {
                    SetState(State.G3);
                }
                break;
            case State.G3:
                if (m_displayDuration >= DISPLAY_DURATIONS[1])
                {
                    SetState(State.LOGO);
                }
                break;
            case State.LOGO:
                if (m_displayDuration >= DISPLAY_DURATIONS[2])
                {
                    SetState(State.STORY);
                }
                break;
            case State.STORY:
                {
                    // Scene-load steps advance only while STORY is showing: the Game scene starts
                    // loading once the Menu load reports progress 1, and WAITING_FINISH follows
                    // once the Game load does.
                    if ((m_asyncMenuState != null) &&
                        (m_loadingState == LoadingState.MENU_SCENE_LOADING) &&
                        (m_asyncMenuState.progress == 1f))
                    {
                        m_asyncGameState = Application.LoadLevelAdditiveAsync("Game");
                        m_loadingState = LoadingState.GAME_SCENE_LOADING;
                    }
                    else if ((m_asyncGameState != null) &&
                        (m_loadingState == LoadingState.GAME_SCENE_LOADING) &&
                        (m_asyncGameState.progress == 1f))
                    {
                        m_loadingState = LoadingState.WAITING_FINISH;
                    }

                    // When reached the max duration of the state, check if the 'loading' inside that state has also finished.
                    if (m_displayDuration >= DISPLAY_DURATIONS[3] &&
                        m_loadingState == LoadingState.WAITING_FINISH)
                    {
                        // Destroy takes effect at the end of the frame, so the event and
                        // ManualStart below still run.
                        SetState(State.ENDED);

                        EventManager.RaiseOnGameLoaded();
                        GameManager.instance.m_menu.ManualStart();
                    }
                }
                break;
        }

        switch (m_loadingState)
        {
            case LoadingState.DATA_LOADING:
                {
                    // Data loading has no measurable progress, so the bar creeps with time
                    // instead: at 4 s the value is 0.30 × 0.4 = 0.12.
                    m_loadingProgress = LOADING_PROGRESS_WEIGHT[(int)m_loadingState] * (m_displayDuration / 10);
                }
                break;
            case LoadingState.MENU_SCENE_LOADING:
                {
                    m_loadingProgress = LOADING_PROGRESS_WEIGHT[0] +
                        (LOADING_PROGRESS_WEIGHT[(int)m_loadingState] * m_asyncMenuState.progress);
                }
                break;
            case LoadingState.GAME_SCENE_LOADING:
                {
                    m_loadingProgress = LOADING_PROGRESS_WEIGHT[0] + LOADING_PROGRESS_WEIGHT[1] +
                        (LOADING_PROGRESS_WEIGHT[(int)m_loadingState] * m_asyncGameState.progress);
                }
                break;
            case LoadingState.WAITING_FINISH:
                {
                    m_loadingProgress = 1f;
                }
                break;
        }

        // Scaling by elapsed time over 6.0 s keeps the bar from filling before STORY can end: in
        // GAME_SCENE_LOADING at 3 s with scene progress 0.5, the result is (0.65 + 0.175) × 0.5 =
        // 0.4125. Past 6 s the factor exceeds 1, and OnGUI clamps the result.
        m_loadingProgress *= (m_displayDuration / DISPLAY_DURATIONS[3]);
    }

    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (m_state == State.REQUIRE_UPDATE)
            {

            }
        }
    }

    public void OnGUI()
    {
        // Width of the image when fitted to screen height, keeping the aspect of m_images[1]; the
        // int operands divide before conversion, so 1366 × 1080 / 768 gives 1920.
        float realWidth = (m_images[1].width * Screen.height) / m_images[1].height;
        // Centres the image; on a 1024 by 768 screen, a 1366-wide image gets an offset of -171 and
        // is cropped equally on both sides.
        float leftOffset = (Screen.width - realWidth) / 2;

        // Layout constants are in 1366 by 768 units: x positions scale by scaleW, while y
        // positions and both sizes of each widget scale by scaleH to keep the widget's
        // proportions.
        float scaleW = realWidth / 1366f;
        float scaleH = Screen.height / 768f;

        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_blankBackground);

        switch (m_state)
        {
            case State.DY:
                {
                    GUI.DrawTexture(new Rect(leftOffset, 0, realWidth, Screen.height), m_images[0]);
                }
                break;
            case State.G3:
                {
                    GUI.DrawTexture(new Rect(leftOffset, 0, realWidth, Screen.height), m_images[1]);
                }
                break;
            case State.LOGO:
                {
                    GUI.DrawTexture(new Rect(leftOffset, 0, realWidth, Screen.height), m_images[2]);
                }
                break;
            case State.STORY:

                GUI.DrawTexture(new Rect(leftOffset, 0, realWidth, Screen.height), m_images[3]);

                GUI.DrawTexture(new Rect(leftOffset + (LOADING_BAR_BACK_POS.x * scaleW), LOADING_BAR_BACK_POS.y * scaleH,
                    m_backLoadingBar.width * scaleH, m_backLoadingBar.height * scaleH), m_backLoadingBar);
                // Clamps the progress stored by Update, which can exceed 1 after six seconds.
                m_loadingProgress = Mathf.Min(m_loadingProgress, 1f);
                GUI.DrawTexture(new Rect(leftOffset + (LOADING_BAR_FRONT_POS.x * scaleW), LOADING_BAR_FRONT_POS.y * scaleH,
                    m_frontLoadingBar.width * scaleH * m_loadingProgress, m_frontLoadingBar.height * scaleH), m_frontLoadingBar);

                GUI.DrawTexture(new Rect(leftOffset + (LOADING_TEXT_POS.x * scaleW), LOADING_TEXT_POS.y * scaleH,
                    m_loadingText.width * scaleH, m_loadingText.height * scaleH), m_loadingText);

                // Draws three dots at reference x 1068, 1078 and 1088.
                for(int i = 0; i < MAX_VISIBLE_DOTS; i++)
                {
                    GUI.DrawTexture(new Rect(leftOffset + ((LOADING_DOT_POS.x + (i * LOADING_DOT_DELTA) - 50) * scaleW), LOADING_DOT_POS.y * scaleH,
                        m_loadingDot.width * scaleH, m_loadingDot.height * scaleH), m_loadingDot);
                }
                break;
            case State.REQUIRE_UPDATE:
                GUI.DrawTexture(new Rect(leftOffset, 0, realWidth, Screen.height), m_images[2]);
                break;
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        switch (m_state)
        {
            case State.REQUIRE_UPDATE:
                {
                    ShowUpdateRequired();
                }
                break;
            case State.CORRUPTED_PROFILE:
                {
                    ShowCorruptedMessage();
                }
                break;
            case State.DY:
                {
                    // Entering DY starts file loading and restarts the display timer; ResetProfile
                    // relies on this to begin the sequence after a reset.
                    FileManager.m_instance.StartLoading();
                    m_displayDuration = 0;
                }break;
            case State.G3:{}break;
            case State.STORY:
                {

                }
                break;
            case State.ENDED:
                {
                    Destroy(gameObject);
                }
                break;
        }
    }

    private void ShowUpdateRequired()
    {
        // Every system language falls back to the English entry, the only one in the dictionary.
        PopUpMessage msg = MANDATORY_UPDATE_MESSAGES[SystemLanguage.English];
        switch (Application.systemLanguage) 
		{
            default:
                msg = MANDATORY_UPDATE_MESSAGES[SystemLanguage.English];
                break;
		}
    }

    private void ShowCorruptedMessage()
    {
        PopUpMessage msg = CORRUPTED_SAVE_MESSAGES[SystemLanguage.English];
        switch (Application.systemLanguage)
        {
            default:
                msg = CORRUPTED_SAVE_MESSAGES[SystemLanguage.English];
                break;
        }

        if (GameManager.DEBUG_ENABLED)
        {
            // In debug builds the message is replaced by the stored exception text; the
            // PopUpMessage is the shared dictionary instance, so the change persists for later
            // lookups.
            msg.message = PlayerData.m_exception;
        }
    }

    private void ResetProfile()
    {
        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log("Corrupted save game - Performing save game reset");
        }

        // Replaces the corrupted profile with defaults and restarts the normal sequence from DY.
        PlayerData.CreateDefault();
        SetState(State.DY);
    }

    #region AndroidAlerts

    private void OnAndroidUpdateMessageButtonClicked(string obj)
    {
        
    }

    private void OnAndroidUpdateMessageAlertCancelled()
    {

    }

    private void OnAndroidCorruptedSaveMessageButtonClicked(string obj)
    {
        // Both the button and cancelling the corrupted-save alert reset the profile, so the game
        // cannot continue with the corrupted save.
        ResetProfile();
    }

    private void OnAndroidCorruptedSaveMessageAlertCancelled()
    {
        ResetProfile();
    }

    #endregion

    #region Events

    private void OnFileManagerReady(bool online, float transferTime, float filesLoadingTime, string transferError)
    {
        // The Menu scene loads additively beside this one, and the STORY branch of Update then
        // chains the Game scene load.
        m_asyncMenuState = Application.LoadLevelAdditiveAsync("Menu");
        m_loadingState = LoadingState.MENU_SCENE_LOADING;
    }

    private void OnMandatoryUpdate()
    {
        // REQUIRE_UPDATE halts the timed sequence because Update has no case for it, and OnGUI
        // draws the logo image instead.
        SetState(State.REQUIRE_UPDATE);
    }

    #endregion

    public Texture2D[] images
    {
        get { return m_images; }
    }
}
