/*
 * Main menu screen that shows play, armory, options, achievements and more-games buttons, plus
 * debug buttons gated by GameManager.DEBUG_ENABLED. Awake caches every child reference by name, so
 * it must run before Show, SetState or Update touch them. Show resets the layout through
 * SetState(NORMAL), which puts each animated element at index 0 of its location pair, hides the
 * overlay and plays menu music. Play, zoo level and simulation buttons enter TRANSITION_TO_GAME,
 * where Update fades the overlay in and eases elements toward index 1, then switches to ScreenMap
 * once the duration is reached. Clicks are handled only in NORMAL.
 */
using System;
using UnityEngine;

public class ScreenMainMenu : MenuScreen
{
    //----------------------------------------------------------------
    // Internal types
    //----------------------------------------------------------------
    private enum State 
    {
        /// <summary>
        /// Resting state: elements sit at their index 0 positions and Escape switches to
        /// ScreenQuitApplication.
        /// </summary>
        NORMAL,
        /// <summary>
        /// Timed slide-out before leaving for the map; OnClick handles no button names while in
        /// this state.
        /// </summary>
        TRANSITION_TO_GAME
    }

    //----------------------------------------------------------------
    // Internals
    //----------------------------------------------------------------
    private ScreenMainMenu.State m_state;
    /// <summary>
    /// Length of the slide-out in seconds; Update compares m_timer against it both for easing and
    /// for deciding when to change screen.
    /// </summary>
    private float                TRANSITION_TO_GAME_DURATION = 1.0f;
    /// <summary>
    /// Seconds spent in TRANSITION_TO_GAME; zeroed by SetState on entering that state and advanced
    /// by Time.deltaTime in Update.
    /// </summary>
    private float                m_timer;

    /// <summary>
    /// Each location pair holds the resting position at index 0, applied by SetState(NORMAL), and
    /// the end position at index 1, reached in Update when the timer hits the duration; the play
    /// button drops from y -247.2 to y -462.
    /// </summary>
    private static readonly Vector3[] PLAY_BUTTON_LOC = {new Vector3(0, -247.2f, 0), new Vector3(0, -462f, 0)};

    private static readonly Vector3[] OPTIONS_BUTTON_LOC = { new Vector3(275f, -253f, 0f), new Vector3(275f, -800.8f, 0f) };

    private static readonly Vector3[] ARMORY_BUTTON_LOC = { new Vector3(-275.4f, -241.2f, 0), new Vector3(-275.4f, -800f, 0) };

    /// <summary>
    /// The logo moves up from y 118 to y 593.69 while z stays at 100 at both ends.
    /// </summary>
    private static readonly Vector3[] LOGO_LOC = { new Vector3(0, 118f, 100f), new Vector3(0, 593.69f, 100) };

    //----------------------------------------------------------------
    // Social Networks
    //----------------------------------------------------------------
    private MusicManager  m_musicManager;    
    /// <summary>
    /// Found by scene search in Awake; SetState(NORMAL) asks it to check available items across all
    /// tabs.
    /// </summary>
    private ScreenArmory  m_armory;

    /// <summary>
    /// Container for the Facebook login button and bonus area; Show deactivates it when social
    /// networks are disabled.
    /// </summary>
    private Transform     m_facebookParent;
    private UIImageButton m_facebookLoginButton;
    private Transform     m_facebookBonusArea;
    private UILabel       m_facebookBonusLabel;
    /// <summary>
    /// Both entries are equal, so the easing in Update leaves the Facebook area in place; the
    /// Twitter and Google pairs are likewise equal.
    /// </summary>
    private static readonly Vector3[] FACEBOOK_LOC = { new Vector3(-400.27f, 0f, 0f), new Vector3(-400.27f, 0f, 0f) };

    private Transform     m_twitterParent;
    private UIImageButton m_twitterLoginButton;
    private Transform     m_twitterBonusArea;
    private UILabel       m_twitterBonusLabel;
    private static readonly Vector3[] TWITTER_LOC = { new Vector3(-237.27f, 0f, 0f), new Vector3(-237.27f, 0f, 0f) };

    private Transform     m_googleParent;
    private UIImageButton m_googleLoginButton;
    private Transform     m_googleBonusArea;
    private UILabel       m_googleBonusLabel;
    private static readonly Vector3[] GOOGLE_LOC = { new Vector3(-237.27f, 0f, 0f), new Vector3(-237.27f, 0f, 0f) };

    private UIImageButton m_achievementsButton;
    /// <summary>
    /// The achievements and more-games buttons both drop to y -1500 during the transition.
    /// </summary>
    private static readonly Vector3[] ACHIEVEMENTS_LOC = { new Vector3(508.0f, -192f, 0), new Vector3(508.0f, -1500f, 0) };

    private UIImageButton m_moreGamesButton;
    private static readonly Vector3[] MORE_GAMES_LOC = { new Vector3(-508.0f, -189.5f, 0), new Vector3(-508.0f, -1500f, 0) }; 

    //----------------------------------------------------------------
    // Overlay
    //----------------------------------------------------------------
    private UITexture           m_logoImage;
    /// <summary>
    /// Play, options and armory buttons are moved during the transition using the location pairs
    /// above.
    /// </summary>
    private UIImageButton       m_playButton;
    private UIImageButton       m_optionsButton;
    private UIImageButton       m_armoryButton;
    /// <summary>
    /// Full-screen shade faded from alpha 0 to 1 while leaving for the map; inactive in NORMAL.
    /// </summary>
    private UISprite            m_overlay;
    private UIImageButton       m_zooLevelButton;   
    private UIImageButton       m_resetProfileLevelButton;   
    private UIImageButton       m_simulationButton;   
    //--------------------------
    // Debug buttons for app
    //--------------------------
    private UIImageButton       m_debugButton;


    /// <summary>
    /// Public panel reference that must be set before Show runs, as Show deactivates it; the
    /// more-games and close-about buttons toggle it.
    /// </summary>
    public GameObject GuanYuPanel;

    //--------------------------------------------------
    // Awake
    //--------------------------------------------------
    public override void Awake()
    {
        // Base setup runs first; every child named below must exist, because Show, SetState and
        // Update use the cached references without null checks.
        base.Awake();

        //--------------------
        // Cache components
        //--------------------
        m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;

        //--------------------------
        // Find references
        //--------------------------
        m_playButton = UnityEx.FindChild(transform, "ButtonPlay", true).GetComponent<UIImageButton>();

        m_optionsButton = UnityEx.FindChild(transform,  "ButtonOptions", true).GetComponent<UIImageButton>();

        m_armoryButton = UnityEx.FindChild(transform,   "ButtonArmory", true).GetComponent<UIImageButton>();

        m_logoImage = UnityEx.FindChild(transform,      "Logo", true).GetComponent<UITexture>();

        m_achievementsButton = UnityEx.FindChild(transform, "ButtonAchievements", true).GetComponent<UIImageButton>();

        m_moreGamesButton = UnityEx.FindChild(transform,    "ButtonMoreGames", true).GetComponent<UIImageButton>();

        // Each social network has a parent area that Update moves, a login button, and a bonus
        // area whose first UILabel is cached.
        m_facebookParent = UnityEx.FindChild(transform, "FacebookArea", true);
        m_facebookLoginButton = UnityEx.FindChild(transform, "ButtonFacebookLogin", true).GetComponent<UIImageButton>();
        m_facebookBonusArea = UnityEx.FindChild(transform, "FacebookBonusArea", true);
        m_facebookBonusLabel = m_facebookBonusArea.GetComponentInChildren<UILabel>();

        m_twitterParent = UnityEx.FindChild(transform, "TwitterArea", true);
        m_twitterLoginButton = UnityEx.FindChild(transform, "ButtonTwitterLogin", true).GetComponent<UIImageButton>();
        m_twitterBonusArea = UnityEx.FindChild(transform, "TwitterBonusArea", true);
        m_twitterBonusLabel = m_twitterBonusArea.GetComponentInChildren<UILabel>();

        m_googleParent = UnityEx.FindChild(transform,      "GoogleArea", true);
        m_googleLoginButton = UnityEx.FindChild(transform, "ButtonGoogleLogin", true).GetComponent<UIImageButton>();
        m_googleBonusArea = UnityEx.FindChild(transform,      "GoogleBonusArea", true);
        m_googleBonusLabel  = m_googleBonusArea.GetComponentInChildren<UILabel>();

        // The overlay sprite is the shade that SetState shows and Update fades.
        m_overlay = UnityEx.FindChild(transform, "Overlay", true).GetComponent<UISprite>();

        // Debug-only buttons; their visibility follows GameManager.DEBUG_ENABLED in Show and after
        // the debug toggle.
        m_debugButton = UnityEx.FindChild(transform, "ButtonDebug", true).GetComponent<UIImageButton>();

        m_resetProfileLevelButton = UnityEx.FindChild(transform, "ButtonResetProfile", true).GetComponent<UIImageButton>();

        m_simulationButton = UnityEx.FindChild(transform, "ButtonSimulation", true).GetComponent<UIImageButton>();

        m_zooLevelButton = UnityEx.FindChild(transform, "ButtonZooLevel", true).GetComponent<UIImageButton>();

    }

    //----------------------------------------------------------------
    // Show
    //----------------------------------------------------------------
    public override void Show(string param = null)
    {
        // Runs each time the menu is entered and ends with SetState(NORMAL), so the layout always
        // starts from the resting positions.
        base.Show(param);

        // Social networks
        bool showBonusCallout = false;
        // When social networks are disabled all three areas are hidden; when enabled nothing
        // changes here, and the Show*Button methods set the login buttons and bonus areas.
        if (PlayerData.m_socialNetworksEnabled == false)
        {
            NGUITools.SetActive(m_facebookParent.gameObject, false);
            NGUITools.SetActive(m_twitterParent.gameObject,  false);
            NGUITools.SetActive(m_googleParent.gameObject,   false);
        }
        else
        {
        }

        // Debug buttons
        NGUITools.SetActive(m_debugButton.gameObject,         GameManager.DEBUG_ENABLED);
        // The three other debug buttons are shown or hidden together with the debug button; the
        // debug toggle in OnClick updates the same three.
        NGUITools.SetActive(m_zooLevelButton.gameObject,      GameManager.DEBUG_ENABLED);
        NGUITools.SetActive(m_resetProfileLevelButton.gameObject,      GameManager.DEBUG_ENABLED);
        NGUITools.SetActive(m_simulationButton.gameObject,      GameManager.DEBUG_ENABLED);

        // The about panel starts closed each time the menu is shown.
        GuanYuPanel.SetActiveRecursively(false);

        // Resets the time scale to normal, since the transition timer in Update advances by
        // Time.deltaTime; at scale 0 it would never reach the duration.
        Time.timeScale = 1.0f;

        // The more-games button is shown only when GameSettings.m_playHavenEnabled is true.
        NGUITools.SetActive(m_moreGamesButton.gameObject, GameSettings.m_playHavenEnabled);
        

        SetState(State.NORMAL);
    }
    
    //----------------------------------------------------------------
    // Update
    //----------------------------------------------------------------
    public override void Update()
    {
        base.Update();

        switch (m_state)
        {
            case State.NORMAL:
                // On back
                if (Input.GetKeyDown(KeyCode.Escape) == true)
                {
                    // Escape, which Unity also reports for the Android back key, switches to
                    // ScreenQuitApplication but only in the resting state.
                    m_menuManager.SetScreen("ScreenQuitApplication");
                }

                break;

            // With the linear fade, halfway through (m_timer 0.5 of 1.0) the overlay alpha is
            // about 0.5, and every element is eased with the same timer and duration.
            case State.TRANSITION_TO_GAME:
                
                // Update timer
                m_timer += Time.deltaTime;

                // Update shade
                m_overlay.alpha = Easing.Apply(0, 1f, m_timer, TRANSITION_TO_GAME_DURATION, EasingType.LINEAR);

                // Update buttons
                m_playButton.transform.localPosition    = Easing.Apply(PLAY_BUTTON_LOC[0], PLAY_BUTTON_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_optionsButton.transform.localPosition = Easing.Apply(OPTIONS_BUTTON_LOC[0], OPTIONS_BUTTON_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_armoryButton.transform.localPosition  = Easing.Apply(ARMORY_BUTTON_LOC[0], ARMORY_BUTTON_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
               
                // Update logo
                m_logoImage.transform.localPosition = Easing.Apply(LOGO_LOC[0], LOGO_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_BACK_SMALL);

                // Update social networks
                m_facebookParent.localPosition    = Easing.Apply(FACEBOOK_LOC[0], FACEBOOK_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_twitterParent.localPosition     = Easing.Apply(TWITTER_LOC[0], TWITTER_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_googleParent.localPosition      = Easing.Apply(GOOGLE_LOC[0], GOOGLE_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                // Achievements and more-games buttons follow the same quadratic-in easing as the
                // main buttons.
                m_achievementsButton.transform.localPosition = Easing.Apply(ACHIEVEMENTS_LOC[0], ACHIEVEMENTS_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);
                m_moreGamesButton.transform.localPosition = Easing.Apply(MORE_GAMES_LOC[0], MORE_GAMES_LOC[1], m_timer, TRANSITION_TO_GAME_DURATION, EasingType.IN_QUADRATIC);

                // If finished
                if (m_timer >= TRANSITION_TO_GAME_DURATION)
                {
                    // Move forward to game
                    m_menuManager.SetScreen("ScreenMap");
                }

                // The state stays TRANSITION_TO_GAME after ScreenMap is requested; the next Show
                // returns it to NORMAL.
                break;
        }
    }    

    //----------------------------------------------------------------
    // SetState
    //----------------------------------------------------------------
    private void SetState(ScreenMainMenu.State state)
    {
        // The state is stored first, then its entry actions run; Update and OnClick read m_state
        // to decide what to do.
        m_state = state;

        switch (m_state)
        {
            // Entering NORMAL snaps every animated element back to index 0 of its pair, undoing
            // any positions left by an earlier transition.
            case State.NORMAL:
                
                // Hide shade
                m_overlay.gameObject.SetActive(false);

                // Reset button positions
                m_playButton.transform.localPosition    = PLAY_BUTTON_LOC[0];
                m_optionsButton.transform.localPosition = OPTIONS_BUTTON_LOC[0];
                m_armoryButton.transform.localPosition  = ARMORY_BUTTON_LOC[0];

                // Reset logo position
                m_logoImage.transform.localPosition = LOGO_LOC[0];
                
                // Reset social network positions
                m_facebookParent.localPosition    = FACEBOOK_LOC[0];
                m_twitterParent.localPosition     = TWITTER_LOC[0];
                m_googleParent.localPosition      = GOOGLE_LOC[0];
                m_achievementsButton.transform.localPosition = ACHIEVEMENTS_LOC[0];
                m_moreGamesButton.transform.localPosition    = MORE_GAMES_LOC[0];


                // Check available armory items
                int availableItemsCount = m_armory.CheckAvailableItems(ScreenArmory.Tabs.ALL);                

                // Play menu music
                GameManager.instance.m_music.Play(MusicManager.Track.MENU);

                break;

            // Entering the transition shows the overlay, fully transparent, and zeroes the timer
            // that Update then advances.
            case State.TRANSITION_TO_GAME:
                
                // Show overlay
                m_overlay.gameObject.SetActive(true);                

                // Alpha starts at 0 so the first frame matches the start value of the fade instead
                // of keeping alpha 1 from a finished transition.
                m_overlay.alpha = 0;

                // Reset timer
                m_timer = 0;                

                break;
        }
    }

    //----------------------------------------------------------------
    // OnClick
    //----------------------------------------------------------------
    public override void OnClick(GameObject button)
    {
        //---------------------------------------------
        // Handle button events
        //---------------------------------------------
        if (m_state == State.NORMAL)
       {
            // Buttons are told apart by GameObject name, so a renamed button in the scene is no
            // longer handled.
            if (button.name == "ButtonPlay")
           {
                //------------------------------------------
                // Move forward to game...
                //------------------------------------------
               Console.instance.ZooLevel = false;
                // Play only starts the slide-out; the switch to ScreenMap happens in Update once
                // the timer reaches the duration.
                SetState(State.TRANSITION_TO_GAME); 
           }
            else if (button.name == "ButtonArmory")
            {
                //-----------------------------------
                // Show armory, then return here
                //-----------------------------------
                m_menuManager.SetScreen("ScreenArmory", typeof(ScreenMainMenu).ToString());

                //----------------------------------------------
                // Log event
                //----------------------------------------------
                EventManager.RaiseOnOpenedStore(GetType().ToString());
            }
            else if (button.name == "ButtonOptions")
            {
                //------------------------------------------
                // Move forward to options menu
                //------------------------------------------
                m_menuManager.SetScreen("ScreenOptions");
            }
            else if (button.name == "ButtonMoreGames")
            {
                //--------------------------------------------------
                // Show the about panel
                //--------------------------------------------------
                GuanYuPanel.SetActiveRecursively(true);
            }
            else if (button.name == "ButtonAchievements")
            {
                //------------------------------------------
                // Move forward to about menu
                //------------------------------------------
                m_menuManager.SetScreen("ScreenAbout");
            }
            else if (button.name == "ButtonCloseAbout")
            {
                //------------------------------------------
                // Close the about panel
                //------------------------------------------
                GuanYuPanel.SetActiveRecursively(false);
            } 
            else if (button.name == "ButtonGoogleLogin")
            {
                //---------------------------------------------------
                // Attempt to log in to social network(s)
                //---------------------------------------------------
                GameManager.instance.m_achievements.Show();
            }
            else if (button.name == "ButtonDebug")
            {
                //-----------------------------------
                // Enable debug display
                //-----------------------------------
                GameManager.DEBUG_ENABLED = !GameManager.DEBUG_ENABLED;
                // The console is started when debug is switched on; switching debug off does not
                // stop it.
                if(GameManager.DEBUG_ENABLED)
                {
                    Console.instance.Start();
                }
                // The debug button itself stays visible; only these three buttons follow the new
                // flag.
                NGUITools.SetActive(m_zooLevelButton.gameObject,      GameManager.DEBUG_ENABLED);
                NGUITools.SetActive(m_resetProfileLevelButton.gameObject,      GameManager.DEBUG_ENABLED);
                NGUITools.SetActive(m_simulationButton.gameObject,      GameManager.DEBUG_ENABLED);
            }
        
        // These checks are separate ifs still inside the NORMAL branch; each name differs from the
        // others, so a click matches at most one handler.
        if (button.name == "ButtonResetProfile")
        {
            // Reset the player data
            PlayerData.CreateDefault();
        }
        if (button.name == "ButtonZooLevel")
        {
            //------------------------------------------
            // Move forward to game...
            //------------------------------------------
            Console.instance.ZooLevel = false;
            // Resets the current battle to 0 before the same transition that Play starts.
            PlayerData.m_currentBattle = 0;
            SetState(State.TRANSITION_TO_GAME);               
        }
        if (button.name == "ButtonSimulation")
        {
            // An AISimulation must exist in the scene, since its result is used without a null
            // check.
            AISimulation aiSimulation = FindObjectOfType(typeof(AISimulation)) as AISimulation;
            aiSimulation.simulating = true;
            // Raises the god-mode debug event, then starts the same transition as Play.
            EventManager.RaiseOnDebugGodMode();
            SetState(State.TRANSITION_TO_GAME);      
        }

        if (button.name == "ButtonCrystals")
        {
            // Each click on this button adds 500 crystals.
            PlayerData.m_currencyCrystals += 500;
        }
        }

        // The base handler runs for every click, including clicks made during the transition.
        base.OnClick(button);
    }

    //----------------------------------------------------------------
    // ShowFacebookButton
    // Toggle whether the Facebook login button is shown/hidden
    //----------------------------------------------------------------
    public void ShowFacebookButton(bool show)
    {
        NGUITools.SetActive(m_facebookLoginButton.gameObject, show);
        // The bonus area is shown only when the button is shown and the Facebook bonus has not
        // been received: show false always hides it, and show true with the bonus already received
        // hides it too.
        NGUITools.SetActive(m_facebookBonusArea.gameObject, (show == true && PlayerData.m_receivedFacebookBonus == false));
    }

    //----------------------------------------------------------------
    // ShowTwitterButton
    // Toggle whether the Twitter login button is shown/hidden
    //----------------------------------------------------------------
    public void ShowTwitterButton(bool show)
    {
        NGUITools.SetActive(m_twitterLoginButton.gameObject, show);
        // The bonus area follows the same rule, using the Twitter bonus flag.
        NGUITools.SetActive(m_twitterBonusArea.gameObject, (show == true && PlayerData.m_receivedTwitterBonus == false));
    }

    //----------------------------------------------------------------
    // ShowGoogleButton
    // Toggle whether the Google login button is shown/hidden
    //----------------------------------------------------------------
    public void ShowGoogleButton(bool show)
    {
        // The log is written only while debug is enabled.
        if (GameManager.DEBUG_ENABLED == true)
        {
            Debug.Log("MainMenuScreen :: Show google button = " + show.ToString());
        }

        NGUITools.SetActive(m_googleLoginButton.gameObject, show);
        NGUITools.SetActive(m_googleBonusArea.gameObject, (show == true && PlayerData.m_receivedGoogleBonus == false));
        // The achievements button does the opposite of the Google login button: it is hidden while
        // login is shown and shown when login is hidden.
        NGUITools.SetActive(m_achievementsButton.gameObject, !show);
    }
}
