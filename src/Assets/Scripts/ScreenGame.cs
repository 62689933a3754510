/*
 * Runs the in-battle HUD as a state machine held in m_state. SetState does each state's entry work
 * and Update does its per-frame work: sliding the HUD in, refreshing health, currency, lightning,
 * mana, day progress and kill streaks while IDLE, and fading out to the game-over menu.
 * EventManager events, subscribed in OnEnable, feed pickups, damage flashes, battle end and
 * purchase results into that state. OnClick routes buttons by name; paid items freeze time, enter
 * PURCHASE and call the Android activity, and the result handlers restore time and m_lastState.
 * ShiFangDaZhao fires the charged special through effects and the KillAllEnemy coroutine.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class ScreenGame : MenuScreen
{
    /// <summary>
    /// Each *_LOC pair holds two localPositions for one HUD group. TRANSITION_IN places the group
    /// at index 1 and eases it toward index 0, and INITIAL snaps it to index 0, so index 0 is the
    /// resting layout. For example, TOP_LEFT_LOC slides from x -323.4 to x 13.18, while HEARTH_LOC
    /// moves in y instead.
    /// </summary>
    private static readonly Vector3[] HEARTH_LOC = {
        new Vector3(176.4f, -13.4f, 0),
        new Vector3(176.4f, -171.42f, 0)
    };

    private static readonly Vector3[] TOP_LEFT_LOC = {
        new Vector3(13.18353f, -24.7782f, 0),
        new Vector3(-323.4f, -24.7782f, 0)
    };

    private static readonly Vector3[] TOP_RIGHT_LOC = {
        new Vector3(0, 0, 0),
        new Vector3(350.72f, 0, 0)
    };

    private static readonly Vector3[] ICE_LOC = {
        new Vector3(50, -141, 0),
        new Vector3(-21.45331f, -141, 0)
    };

    private static readonly Vector3[] EARTH_LOC = {
        new Vector3(50, -222, 0),
        new Vector3(-67.93927f, -222, 0)
    };

    private static readonly Vector3[] FIRE_LOC = {
        new Vector3(50, -305, 0),
        new Vector3(-117.1149f, -305, 0)
    };
    
    /// <summary>
    /// The values double as indices into m_elementalButtons. The literal 0, 1 and 2 used elsewhere
    /// rely on ICE=0, FIRE=1 and EARTH=2, and ICE pairs with GROUND_POWER_TYPE.WATER.
    /// </summary>
    private enum ElementalButtonName {
		ICE=0,
		FIRE,
		EARTH
	}
    
    /// <summary>
    /// Two-state machine for the kill-streak display, stepped once per idle frame by
    /// UpdateKillStreaks.
    /// </summary>
    public enum KillstreakState
    {
        HIDDEN,
        SHOWN
    }

    /// <summary>
    /// Seconds an overlay flash stays up after the last EnableOverlays call, counted by UpdateIdle
    /// in scaled delta time.
    /// </summary>
    public const float FLASH_TIME = 0.2f;
    public const int PICKUP_GOLD_VALUE = 500;

    private const string SOUND_ID_REVIVE = "REVIVE";
    private const string SOUND_ID_NO_MONEY = "NO_MONEY";
    private const string SOUND_ID_LIGHTNING_RECHARGE = "LIGHTNING_RECHARGE";
    private const string SOUND_ID_MANA_RECHARGE = "MANA_RECHARGE";
    private const float TRANSITION_IN_DURATION = 0.5f;

    public BattleManager m_session;
	
    /// <summary>
    /// Entry work for each state happens in SetState and per-frame work in Update. PAUSE, PURCHASE
    /// and the two end states do nothing per frame, while REVIVE pins Time.timeScale at 0.
    /// </summary>
    public enum State
    {
		INITIAL,
		IDLE,
		PAUSE,
		TRANSITION_IN,
		TRANSITION_OUT,
		IDLE_BEFORE_END_WIN,
        REVIVE,
		IDLE_BEFORE_END_LOSE,
		RESULT,
        PURCHASE
    };

    public State m_state;
    /// <summary>
    /// State to return to after an interruption. PauseGame and the store button save it.
    /// OnGamePaused, the unlock, refill and recharge handlers and the crystals dialog close restore
    /// it by plain assignment, without re-running SetState entry work.
    /// </summary>
    public State m_lastState;
    private const float TRANSITION_OVERLAY_TIME = 0.5f;
    private float m_currentFlashTime;
    private bool m_overlayActive;
    private UISprite m_screenOverlay;
    /// <summary>
    /// Realtime stamp of the previous TRANSITION_OUT frame, used to measure the fade in unscaled
    /// seconds.
    /// </summary>
    private float m_lastUpdate;
    /// <summary>
    /// Shared clock for IDLE and both transitions. SetState zeroes it on entering TRANSITION_IN or
    /// TRANSITION_OUT but not on entering IDLE, so IDLE keeps counting from whatever the slide-in
    /// left.
    /// </summary>
    private float m_timer;

    public TweenPosition m_Tp_3DCamera;
    /// <summary>
    /// Static, so it holds the latest effect instance spawned by ShiFangDaZhao across all
    /// ScreenGame instances; each instance is destroyed two seconds after it is spawned.
    /// </summary>
    public static GameObject m_ShanDian;
    public Camera m_GUICamera;

    private UISprite m_manaIcons;
    private UIFilledSprite m_lightningBar;
    private UIFilledSprite m_lightningBarRed;
    private UISprite m_lightningSpirte;
    public float m_barFillrate;

    private UISprite m_dayProgressFront;
    private Transform m_dayProgressStart;
    private Transform m_dayProgressEnd;

    private float m_dayProgressTarget;
    /// <summary>
    /// Speed of the day-progress marker in world x units per second, set by OnLevelDayStart.
    /// </summary>
    private float m_dayProgressDelta;

    private KillstreakState m_killstreakState;
    private GameObject m_killstreakLabels;
    private UILabel m_killstreakCountFront;
    private UILabel m_killstreakTitle;
    private UISprite m_killstreakImage;

    private UISprite m_healthOverlay;
    private UISprite m_healthRedOverlay;
    private UISprite m_lightningOverlay;
    private UISprite m_manaOverlay;
    private UISprite m_manaRedOverlay;
    private UISprite m_lightningBarOverlay;
    private UILabel m_fillLightningPriceLabel;

    private UILabel m_healthLabel;
    private UILabel m_totalGoldLabel;
    private UILabel m_totalCrystalsLabel;

    private ElementalButton[] m_elementalButtons;
    private Transform m_elementalButtonsOffPos;
    private Transform m_elementalButtonsOnPos;

    private ManaBar m_mana;


    public Object[] m_osfPrefabs;
    /// <summary>
    /// One instantiated Osf per entry in m_osfPrefabs, keyed by the prefab's name. Lookups such as
    /// "BattleStartOsf" or "CriticalHitOsf" throw KeyNotFoundException if no prefab of that name
    /// was assigned.
    /// </summary>
    private Dictionary<string, Osf> m_osfs;

    private AISimulation m_sim;


    private Transform m_hearthParent;
    private Transform m_topLeftParent;
    private Transform m_topRightParent;

    private GameInsufficientCrystalsMessage m_crystalsMessage;


    int m_nextBattleIndex;

    public GameObject m_ManaAreaPanel;
    public GameObject m_RevivePanel;

    public TweenScale m_TS_BigLightningButton;
    public UISprite m_BigLightningButtonSprite;

    /// <summary>
    /// True for three seconds after ShiFangDaZhao starts, until ChongZhiDaZhao clears it. Both
    /// big-button click paths return early while it is set, so a second press cannot fire over a
    /// running special.
    /// </summary>
    private bool m_ZaiFangDaZhao = false;
    public UILabel m_DaZhaoShuLabel;
    public TweenPosition m_TP_ShouZhiDongHua;
    public GameObject m_GrayLightningIcon;

    /// <summary>
    /// Set by the unlimited events and cleared on each Show. While either flag is set,
    /// UpdateLightningAndMana keeps topping up the matching weapon every idle frame.
    /// </summary>
    private bool m_IsLightningUnLimited = false;
    private bool m_IsManaUnLimited = false;

    public TweenScale m_TS_ChongNeng;
    public TweenAlpha m_TA_ChongNeng;
    public GameObject m_ShouZhiJiaoXue;
    public TweenAlpha m_TA_DaZhaoFaGuang;

    /// <summary>
    /// Looks up every HUD child by its exact object name, so the names used here must match the
    /// screen's hierarchy.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_screenOverlay = UnityEx.FindChild(base.transform, "Overlay", false).GetComponent<UISprite>();

        m_lightningBar = UnityEx.FindChild(base.transform, "LightningFill", false).GetComponent<UIFilledSprite>();
        m_lightningBarRed = UnityEx.FindChild(base.transform, "LightningFillRed", false).GetComponent<UIFilledSprite>();
        m_lightningSpirte = UnityEx.FindChild(base.transform, "LightningSprite", false).GetComponent<UISprite>();
        m_dayProgressFront = UnityEx.FindChild(base.transform, "DayProgressFront", false).GetComponent<UISprite>();
        m_dayProgressStart = UnityEx.FindChild(base.transform, "DayProgressStart", false);
        m_dayProgressEnd = UnityEx.FindChild(base.transform, "DayProgressEnd", false);

        m_dayProgressTarget = 0;
        m_dayProgressDelta = 0;

        

        m_killstreakImage = UnityEx.FindChild(base.transform, "BackdropStreak", false).GetComponent<UISprite>();
        m_killstreakLabels = UnityEx.FindChild(base.transform, "KillStreakLabels", false).parent.gameObject;
        m_killstreakCountFront = UnityEx.FindChild(base.transform, "LabelStreakCountFront", false).GetComponent<UILabel>();

        m_manaIcons = UnityEx.FindChild(base.transform, "ManaIcons", false).GetComponent<UISprite>();

        m_healthOverlay = UnityEx.FindChild(base.transform, "HealthOverlay", false).GetComponent<UISprite>();
        m_healthRedOverlay = UnityEx.FindChild(base.transform, "HealthRedOverlay", false).GetComponent<UISprite>();
        m_lightningOverlay = UnityEx.FindChild(base.transform, "LightningOverlay", false).GetComponent<UISprite>();
        m_manaOverlay = UnityEx.FindChild(base.transform, "ManaOverlay", false).GetComponent<UISprite>();
        m_manaRedOverlay = UnityEx.FindChild(base.transform, "ManaRedOverlay", false).GetComponent<UISprite>();
        m_lightningBarOverlay = UnityEx.FindChild(base.transform, "LightningBarOverlay", false).GetComponent<UISprite>();

        m_healthLabel = UnityEx.FindChild(base.transform, "LabelHealth", false).GetComponent<UILabel>();
        m_totalGoldLabel = UnityEx.FindChild(base.transform, "LabelGold", false).GetComponent<UILabel>();
        m_totalCrystalsLabel = UnityEx.FindChild(base.transform, "LabelCrystals", false).GetComponent<UILabel>();

        // Slots follow ElementalButtonName. Each button wraps its area transform, its lock sprite,
        // its Frontground sprite and its image button, in that constructor order.
        m_elementalButtons = new ElementalButton[3];

        Transform tr = UnityEx.FindChild(base.transform, "IceElementalArea", false);
        m_elementalButtons[(int)ElementalButtonName.ICE] = new ElementalButton(tr,
            UnityEx.FindChild(tr,"IceLock", false).GetComponent<UISprite>(),
            UnityEx.FindChild(tr, "Frontground", false).GetComponent<UISprite>(),
            UnityEx.FindChild(tr, "IceElementalButton", false).GetComponent<UIImageButton>());

        tr = UnityEx.FindChild(base.transform, "FireElementalArea", false);
        m_elementalButtons[(int)ElementalButtonName.FIRE] = new ElementalButton(tr,
            UnityEx.FindChild(tr, "FireLock", false).GetComponent<UISprite>(),
            UnityEx.FindChild(tr, "Frontground", false).GetComponent<UISprite>(),
            UnityEx.FindChild(tr, "FireElementalButton", false).GetComponent<UIImageButton>());

        tr = UnityEx.FindChild(base.transform, "EarthElementalArea", false);
        m_elementalButtons[(int)ElementalButtonName.EARTH] = new ElementalButton(tr,
            UnityEx.FindChild(tr, "EarthLock", false).GetComponent<UISprite>(),
            UnityEx.FindChild(tr, "Frontground", false).GetComponent<UISprite>(),
            UnityEx.FindChild(tr, "EarthElementalButton", false).GetComponent<UIImageButton>());

        m_elementalButtonsOnPos = UnityEx.FindChild(base.transform, "ElementalButtonOnLocator", false);
        m_elementalButtonsOffPos = UnityEx.FindChild(base.transform, "ElementalButtonOffLocator", false);

        m_mana = new ManaBar(base.transform);

        // Each prefab is instantiated under this screen and hidden. Reparenting keeps the world
        // position, so the prefab's own localPosition is copied back to keep its authored layout.
        // Two prefabs with the same name would make Dictionary.Add throw.
        m_osfs = new Dictionary<string, Osf>();
        foreach (Object res in m_osfPrefabs)
        {
            m_osfs.Add(res.name, ((GameObject)Object.Instantiate(res)).GetComponent<Osf>());
            m_osfs[res.name].transform.parent = base.transform;
            m_osfs[res.name].transform.localScale = Vector3.one;
            m_osfs[res.name].transform.localPosition = ((GameObject)res).transform.localPosition;
            m_osfs[res.name].Hide();
        }

        m_hearthParent = UnityEx.FindChild(base.transform, "HealthArea", false);
        m_topLeftParent = UnityEx.FindChild(base.transform, "TopLeftArea", false);
        m_topRightParent = UnityEx.FindChild(base.transform, "TopRightArea", false);

        m_crystalsMessage = UnityEx.FindChild(base.transform, "CrystalsPurchaseMessage", true).GetComponent<GameInsufficientCrystalsMessage>();
    }

    /// <summary>
    /// Subscriptions are paired one-for-one with OnDisable, so a disabled screen receives no game
    /// events. Removal with a freshly built delegate works because C# delegates compare equal when
    /// their target and method match.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        EventManager.OnLevelDayStart += new EventManager.LevelDayStartEventHandler(OnLevelDayStart);
        EventManager.OnBattleOver += new EventManager.BattleOverEventHandler(OnBattleOver);
        EventManager.OnEnemyPickup += new EventManager.EnemyPickupEventHandler(OnEnemyPickup);
        EventManager.OnGamePaused += new EventManager.GamePausedEventHandler(OnGamePaused);
        EventManager.OnEnemyTookCriticalDamage += new EventManager.EnemyTookCriticalDamageEventHandler(OnEnemyTookCriticalDamage);
        EventManager.OnPlayerTookDamage += new EventManager.PlayerTookDamageEventHandler(OnPlayerTookDamage);
        EventManager.OnStoreCrystalsTransactionComplete += new EventManager.StoreCrystalsTransactionCompleteEventHandler(OnStoreCrystalsTransactionComplete);

        EventManager.OnShowBuySuccessOsf += new EventManager.ShowBuySuccessOsfEventHandler(OnShowBuySuccessOsf);
        EventManager.OnFillLightning += new EventManager.ShowFillLightningEventHandler(OnFillLightning);
        EventManager.OnRevive += new EventManager.ShowReviveEventHandler(OnRevive);
        EventManager.OnLightningUnlimited += new EventManager.ShowLightningUnlimitedEventHandler(OnLightningUnlimited);
        EventManager.OnManaUnlimited += new EventManager.ShowManaUnlimitedEventHandler(OnManaUnlimited);
        EventManager.OnFireUnlocked += new EventManager.ShowFireUnlockedEventHandler(OnFireUnlocked);
        EventManager.OnEarthUnlocked += new EventManager.ShowEarthUnlockedEventHandler(OnEarthUnlocked);
        EventManager.OnChongNeng += new EventManager.ShowChongNengEventHandler(DaZhaoChongNeng);
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // Stops the big-button scale tween and rewinds it, so the next press in
        // BigLightningButtonOnClick or OnClick replays it from the start.
        m_TS_BigLightningButton.Reset();
        m_TS_BigLightningButton.enabled = false;

        EventManager.OnLevelDayStart -= new EventManager.LevelDayStartEventHandler(OnLevelDayStart);
        EventManager.OnBattleOver -= new EventManager.BattleOverEventHandler(OnBattleOver);
        EventManager.OnEnemyPickup -= new EventManager.EnemyPickupEventHandler(OnEnemyPickup);
        EventManager.OnGamePaused -= new EventManager.GamePausedEventHandler(OnGamePaused);
        EventManager.OnEnemyTookCriticalDamage -= new EventManager.EnemyTookCriticalDamageEventHandler(OnEnemyTookCriticalDamage);
        EventManager.OnPlayerTookDamage -= new EventManager.PlayerTookDamageEventHandler(OnPlayerTookDamage);
        EventManager.OnStoreCrystalsTransactionComplete -= new EventManager.StoreCrystalsTransactionCompleteEventHandler(OnStoreCrystalsTransactionComplete);
        EventManager.OnShowBuySuccessOsf -= new EventManager.ShowBuySuccessOsfEventHandler(OnShowBuySuccessOsf);
        EventManager.OnFillLightning -= new EventManager.ShowFillLightningEventHandler(OnFillLightning);
        EventManager.OnRevive -= new EventManager.ShowReviveEventHandler(OnRevive);
        EventManager.OnLightningUnlimited -= new EventManager.ShowLightningUnlimitedEventHandler(OnLightningUnlimited);
        EventManager.OnManaUnlimited -= new EventManager.ShowManaUnlimitedEventHandler(OnManaUnlimited);
        EventManager.OnFireUnlocked -= new EventManager.ShowFireUnlockedEventHandler(OnFireUnlocked);
        EventManager.OnEarthUnlocked -= new EventManager.ShowEarthUnlockedEventHandler(OnEarthUnlocked);
        EventManager.OnChongNeng -= new EventManager.ShowChongNengEventHandler(DaZhaoChongNeng);
    }

    /// <summary>
    /// Unity calls this with true when the app is sent to the background. PURCHASE and REVIVE are
    /// excluded so that PauseGame does not overwrite the m_lastState those flows rely on with
    /// PURCHASE or REVIVE.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (m_state != State.PURCHASE && m_state != State.REVIVE)
            {
                PauseGame();
            }
        }
    }

    /// <summary>
    /// Called whenever the menu system shows this screen, both at battle start and on return from
    /// ScreenPause. It finds the BattleManager on first use, resets the HUD and the special-attack
    /// button, then routes on param and on the battle's state.
    /// </summary>
    public override void Show(string param = null)
    {
        if (m_session == null)
        {
            m_session = FindObjectOfType(typeof(BattleManager)) as BattleManager;
        }
        base.Show(param);
        Debug.Log("dang qian guan shi" + PlayerData.m_currentBattle);
        // m_state still holds the state from before this showing, so a screen re-shown during
        // REVIVE keeps its revive panel visible.
        if (m_state == State.REVIVE)
        {
            m_RevivePanel.SetActiveRecursively(true);
        }
        else
        {
            m_RevivePanel.SetActiveRecursively(false);
        }

        ResetScreen();
        // Enables the special-attack purchase prompt from battle 6 onward; this code never sets
        // the flag back to false.
        if (PlayerData.m_currentBattle > 5 && !PlayerData.m_CanUseDaZhao)
        {
            PlayerData.m_CanUseDaZhao = true;
        }
        m_ZaiFangDaZhao = false;
        m_DaZhaoShuLabel.text = PlayerData.m_DaZhaoGeShu.ToString();
        // With no charges left, the button shows the inactive sprite, the glow is hidden, and the
        // m_TP_ShouZhiDongHua hint appears once m_CanUseDaZhao holds. With charges, the button
        // shows the active sprite and the glow instead.
        if (PlayerData.m_DaZhaoGeShu <= 0)
        {
            m_BigLightningButtonSprite.spriteName = "Big_Lightning_Button_Inactive";
            if (PlayerData.m_CanUseDaZhao)
            {
                m_TP_ShouZhiDongHua.gameObject.SetActive(true);
            }
            else
            {
                m_TP_ShouZhiDongHua.gameObject.SetActive(false);
            }
            m_TA_DaZhaoFaGuang.gameObject.SetActive(false);
        }
        else
        {
            m_BigLightningButtonSprite.spriteName = "Big_LightningButton";
            m_TP_ShouZhiDongHua.gameObject.SetActive(false);
            m_TA_DaZhaoFaGuang.gameObject.SetActive(true);
        }
        m_ShouZhiJiaoXue.SetActive(false);
        m_TS_ChongNeng.enabled = false;
        m_TS_ChongNeng.Reset();
        m_TA_ChongNeng.enabled = false;
        m_TA_ChongNeng.Reset();
        m_TS_ChongNeng.gameObject.SetActiveRecursively(false);
        m_IsLightningUnLimited = false;
        m_IsManaUnLimited = false;
        // Uses the same threshold as UpdateLightningBar: at an ammo of 1 or less, the gray icon is
        // shown.
        if (m_session.m_player.m_weapon_lightning.m_ammo <= 1)
        {
            m_GrayLightningIcon.SetActive(true);
        }
        else
        {
            m_GrayLightningIcon.SetActive(false);
        }
        // A param of "pause" marks a return from ScreenPause, so input and game music come back
        // here, undoing SetState(PAUSE). A param containing "Battle" must carry the index after
        // the first comma; for example, "Battle,3" gives m_nextBattleIndex 3 for ChangeArena and
        // the later StartGame. Without a comma or a number, Split or int.Parse throws.
        if (param == "pause")
        {
            m_session.m_player.m_input_active = true;
            GameManager.instance.m_music.Play(MusicManager.Track.GAME);
        }
        else if (param != null && param.Contains("Battle"))
        {
            m_nextBattleIndex = int.Parse(param.Split(',')[1]);
            m_session.ChangeArena(m_nextBattleIndex);
        }

        // An idle battle means a fresh start: the day marker returns to its start, time runs again
        // and the HUD slides in. Any other battle state means play is under way, so the screen
        // goes straight to IDLE.
        if (m_session.State == BattleManager.BattleState.IDLE)
        {
            m_dayProgressFront.transform.position = m_dayProgressStart.transform.position;
        }
        if (m_session.State != BattleManager.BattleState.IDLE)
        {
            SetState(State.IDLE);
        }
        else
        {
            Time.timeScale = 1;

            SetState(State.TRANSITION_IN);
        }
    }

    /// <summary>
    /// The PAUSE guard keeps m_lastState from being overwritten with PAUSE on a repeated call,
    /// which would make OnGamePaused(false) restore PAUSE. Pausing never happens during the
    /// tutorial.
    /// </summary>
    private void PauseGame()
    {
        if (!m_session.m_tutorial && m_state != State.PAUSE)
        {
            m_lastState = m_state;
            SetState(State.PAUSE);
        }
    }

    /// <summary>
    /// Also hides every Osf created in Awake, so none stays visible after the screen is hidden.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        foreach (KeyValuePair<string, Osf> pair in m_osfs)
        {
            pair.Value.Hide();
        }
    }


    public override void Update()
    {
        base.Update();
        // Outside the tutorial, Escape mirrors the pause button except in PURCHASE and REVIVE. In
        // the tutorial it acts as the OK button. In PURCHASE it closes the crystals dialog and
        // returns to IDLE rather than to m_lastState. In REVIVE outside the tutorial it does
        // nothing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!m_session.m_tutorial && m_state != State.PURCHASE && m_state != State.REVIVE)
            {
                PauseGame();
            }
            else if (m_session.m_tutorial)
            {
                EventManager.RaiseOnTutorialOkPressed();
            }
            else if (m_state == State.PURCHASE)
            {
                m_crystalsMessage.Hide();
                SetState(State.IDLE);
            }
        }
        switch (m_state)
        {
            // INITIAL waits, frame by frame, for the BattleManager to report ACTIVE after
            // StartGame before the HUD starts its idle updates.
            case State.INITIAL:
                if (m_session.State == BattleManager.BattleState.ACTIVE)
                {
                    SetState(State.IDLE);
                    m_lastState = State.INITIAL;
                }
                break;
            case State.IDLE:
				m_timer += Time.deltaTime;
                UpdateIdle();
                break;
            case State.PAUSE:
                break;
            case State.TRANSITION_OUT:
                // The fade uses realtimeSinceStartup rather than Time.deltaTime, so it finishes
                // after 0.5 real seconds even when Time.timeScale is 0. Overlay alpha runs from 0
                // to 1. GameOver sets INITIAL, so the ending block below runs once.
                float deltaTime = Time.realtimeSinceStartup - m_lastUpdate;
                m_lastUpdate = Time.realtimeSinceStartup;
                m_timer += deltaTime;
                m_screenOverlay.alpha = Easing.Apply(0, 1, m_timer, TRANSITION_OVERLAY_TIME, EasingType.LINEAR);
                if (m_timer >= TRANSITION_OVERLAY_TIME)
                {
                    m_screenOverlay.gameObject.SetActive(false);
                    GameOver();
                    m_mana.Hide();
                }
                break;
            case State.TRANSITION_IN:
                // TRANSITION_IN uses scaled time, which is why Show sets Time.timeScale to 1
                // first. Every HUD group is eased from its index-1 to its index-0 location over
                // TRANSITION_OVERLAY_TIME (0.5 s); m_elementalButtons[0], [1] and [2] are ice,
                // fire and earth.
                m_timer += Time.deltaTime;

                m_topLeftParent.localPosition = Easing.Apply(TOP_LEFT_LOC[1], TOP_LEFT_LOC[0], m_timer, TRANSITION_OVERLAY_TIME, EasingType.IN_QUADRATIC);
                m_topRightParent.localPosition = Easing.Apply(TOP_RIGHT_LOC[1], TOP_RIGHT_LOC[0], m_timer, TRANSITION_OVERLAY_TIME, EasingType.IN_QUADRATIC);
                m_hearthParent.localPosition = Easing.Apply(HEARTH_LOC[1], HEARTH_LOC[0], m_timer, TRANSITION_OVERLAY_TIME, EasingType.IN_QUADRATIC);
                m_elementalButtons[0].parent.localPosition =
                    Easing.Apply(ICE_LOC[1], ICE_LOC[0], m_timer, TRANSITION_OVERLAY_TIME, EasingType.IN_QUADRATIC);
                m_elementalButtons[2].parent.localPosition =
                    Easing.Apply(EARTH_LOC[1], EARTH_LOC[0], m_timer, TRANSITION_OVERLAY_TIME, EasingType.IN_QUADRATIC);
                m_elementalButtons[1].parent.localPosition =
                    Easing.Apply(FIRE_LOC[1], FIRE_LOC[0], m_timer, TRANSITION_OVERLAY_TIME, EasingType.IN_QUADRATIC);
                
                // After 0.5 s the battle starts with the index parsed in Show. INITIAL then snaps
                // every group to its exact resting place, so the end position does not depend on
                // where the last eased frame stopped.
                if (m_timer >= TRANSITION_OVERLAY_TIME)
                {
                    m_session.StartGame(m_nextBattleIndex);
                    SetState(State.INITIAL);
                }

                break;
            case State.PURCHASE:
                break;
			case State.IDLE_BEFORE_END_WIN:
				break;
			case State.REVIVE:
				// Re-applied every frame, so a timeScale set elsewhere while the state is still
				// REVIVE lasts at most one frame.
				Time.timeScale = 0;
				break;
			case State.IDLE_BEFORE_END_LOSE:
				break;
        }
    }

    /// <summary>
    /// Assigns the state, then runs its one-time entry work. Several callers assign m_state
    /// directly instead, which skips this work; the purchase paths do this when they only want the
    /// state flag and not the crystals dialog.
    /// </summary>
    public void SetState(State state)
    {
        m_state = state;

        switch (m_state)
        {
            case State.INITIAL:
                ResetScreen();
                // INITIAL shows the battle-start Osf, snaps the HUD to rest and refreshes only the
                // selected-element highlight, not the lock sprites.
                m_osfs["BattleStartOsf"].Show(m_session);

                m_topLeftParent.localPosition = TOP_LEFT_LOC[0];
                m_topRightParent.localPosition = TOP_RIGHT_LOC[0];
                m_hearthParent.localPosition = HEARTH_LOC[0];
                m_elementalButtons[0].parent.localPosition = ICE_LOC[0];
                m_elementalButtons[2].parent.localPosition = EARTH_LOC[0];
                m_elementalButtons[1].parent.localPosition = FIRE_LOC[0];
                UpdateElementalButtons(false, true);
                break;
            case State.IDLE:
                break;
            case State.PAUSE:
                // Input and music are stopped here and restored in Show when ScreenPause hands
                // back with the param "pause".
                m_session.m_player.m_input_active = false;
                GameManager.instance.m_music.Pause();
                m_menuManager.SetScreen("ScreenPause", "pause", false);
                break;
            case State.TRANSITION_OUT:
                // Entering TRANSITION_OUT activates the screen overlay and starts the
                // unscaled-time clock that Update reads.
                m_screenOverlay.gameObject.SetActive(true);
                m_timer = 0;
                m_lastUpdate = Time.realtimeSinceStartup;
                break;
            case State.TRANSITION_IN:
                // TRANSITION_IN places the HUD at its start locations, then refreshes mana,
                // lightning (with its overlays cleared), the idle displays and the element lock
                // sprites before the slide-in begins, so the panels enter already showing current
                // values.
                m_topLeftParent.localPosition = TOP_LEFT_LOC[1];
                m_topRightParent.localPosition = TOP_RIGHT_LOC[1];
                m_hearthParent.localPosition = HEARTH_LOC[1];
                m_elementalButtons[0].parent.localPosition = ICE_LOC[1];
                m_elementalButtons[2].parent.localPosition = EARTH_LOC[1];
                m_elementalButtons[1].parent.localPosition = FIRE_LOC[1];
                m_timer = 0;
                m_mana.Show();
                UpdateLightningBar(true);
                UpdateIdle();
                UpdateElementalButtons(true, false);
                break;
            case State.PURCHASE:
                m_crystalsMessage.Show();
                break;
            case State.IDLE_BEFORE_END_WIN:
				
				// The victory Osf is loaded from Resources on each win. Its sprite animations are
				// rewound and its sprites sized pixel-perfect, then it is placed at the screen
				// centre and destroyed after 2 seconds.
				GameObject wonOsf = Instantiate(Resources.Load("Menus/OSFS/BattleEndVictoryOsf(new)")) as GameObject;

                UISpriteAnimation[] wonAnimations = wonOsf.transform.GetComponentsInChildren<UISpriteAnimation>();
                for (int i = 0; i < wonAnimations.Length; i++)
                {
                    wonAnimations[i].Reset();
                }

                UISprite[] wonSprites = wonOsf.transform.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < wonSprites.Length; i++)
                {
                    wonSprites[i].MakePixelPerfect();
                }

				wonOsf.transform.parent = base.transform;
				wonOsf.transform.localPosition = Vector3.zero;
				wonOsf.transform.localScale = Vector3.one;
				Destroy(wonOsf, 2);

				break;
            case State.REVIVE:

                // REVIVE only shows the panel and a health label of 0. Update then holds
                // Time.timeScale at 0 until OnRevive or the close button leaves the state.
                m_healthLabel.text = "0";

                m_RevivePanel.SetActiveRecursively(true);
                break;
			case State.IDLE_BEFORE_END_LOSE:
				// Defeat mirrors the victory entry but places the Osf 200 units up at double size.
				m_healthLabel.text = "0";

                GameObject lostOsf = Instantiate(Resources.Load("Menus/OSFS/BattleEndDefeatOsf(new)")) as GameObject;

                UISpriteAnimation[] lostAnimations = lostOsf.transform.GetComponentsInChildren<UISpriteAnimation>();
                for (int i = 0; i < lostAnimations.Length; i++)
                {
                    lostAnimations[i].Reset();
                }
                UISprite[] lostSprites = lostOsf.transform.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < lostSprites.Length; i++)
                {
                    lostSprites[i].MakePixelPerfect();
                }
				lostOsf.transform.parent = base.transform;
				lostOsf.transform.localPosition = new Vector3(0, 200, 0);
				lostOsf.transform.localScale = new Vector3(2, 2, 1);
				Destroy(lostOsf, 2.0f);
				break;

        }
    }

    /// <summary>
    /// Handles the result of the fire unlock purchase started by FireLockEvent. State and time are
    /// restored in every case, and the lock image is hidden only on success. FireLockEvent does not
    /// save m_lastState, so the restored state is whatever an earlier pause or store press stored
    /// there.
    /// </summary>
    private void OnFireUnlocked(bool IsUnlocked)
    {
        m_state = m_lastState;
        Time.timeScale = 1;

        if (IsUnlocked)
        {
            m_elementalButtons[1].image.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Earth counterpart of OnFireUnlocked, hiding the earth lock image on success.
    /// </summary>
    private void OnEarthUnlocked(bool IsUnlocked)
    {
        m_state = m_lastState;
        Time.timeScale = 1;

        if (IsUnlocked)
        {
            m_elementalButtons[2].image.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the HUD in a neutral look: kill-streak labels off, the red lightning trail matched to
    /// the main bar so no drain animation carries over, all flash overlays off and labels current.
    /// </summary>
    private void ResetScreen()
    {
        NGUITools.SetActive(m_killstreakLabels.gameObject, false);
        m_lightningBarRed.fillAmount = m_lightningBar.fillAmount;

        DisableOverlays();
        UpdateLabels();
    }

    /// <summary>
    /// Per-frame HUD refresh while IDLE, also run once on entering TRANSITION_IN. A flash stays up
    /// until FLASH_TIME (0.2 s) of scaled time has passed since the last EnableOverlays, which
    /// zeroes m_currentFlashTime; at 60 fps that is about 12 frames.
    /// </summary>
    private void UpdateIdle()
    {

		m_mana.Update();
        UpdateLightningBar();
        UpdateLevelProgress();
        UpdateLightningAndMana();
        UpdateLabels();
        UpdateKillStreaks();


        if (m_overlayActive)
        {
            if (m_currentFlashTime < FLASH_TIME)
            {
                m_currentFlashTime += Time.deltaTime;
            }
            else
            {
                DisableOverlays();
            }
        }
    }

    /// <summary>
    /// Unlimited lightning refills as soon as ammo falls to 3 or less, with the same sound and
    /// event as a bought refill. Unlimited mana refills whenever the ground weapon drops below 100.
    /// </summary>
    private void UpdateLightningAndMana()
    {
        if (m_IsLightningUnLimited && m_session.m_player.m_weapon_lightning.m_ammo <= 3)
        {
            m_session.m_player.m_weapon_lightning.Fill();
            SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_LIGHTNING_RECHARGE);
            EventManager.RaiseOnLightningFilled();
        }
        if (m_IsManaUnLimited && m_session.m_player.m_weapon_ground.ammo < 100)
        {
            m_session.m_player.m_weapon_ground.Fill();
        }

    }
    private void OnLightningUnlimited()
    {
        m_IsLightningUnLimited = true;
    }
    /// <summary>
    /// Besides enabling unlimited mana, it hides the fire and earth lock images and leaves ice's
    /// untouched.
    /// </summary>
    private void OnManaUnlimited()
    {
        m_IsManaUnLimited = true;
        m_elementalButtons[1].image.gameObject.SetActive(false);
        m_elementalButtons[2].image.gameObject.SetActive(false);
    }
    /// <summary>
    /// The {0:n0} format groups thousands by the current culture, so 12345 shows as 12,345 in
    /// English. Negative wall health is shown as 0.
    /// </summary>
    private void UpdateLabels()
    {
        m_totalCrystalsLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);
        m_totalGoldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
        m_healthLabel.text = string.Format("{0}", m_session.m_player.m_player_wall.m_currentHealth >= 0 ? m_session.m_player.m_player_wall.m_currentHealth : 0);
    }

    /// <summary>
    /// The main fill is ammo over base ammo. When the bar is not full, the red trail drains at 0.12
    /// per second until it meets the main fill; a drop from 1.0 to 0.4 leaves a 0.6 trail that
    /// closes in about 5 seconds. If the main fill rises above the trail, the trail jumps to it. At
    /// full, the lightning sprite shows and the trail is left alone.
    /// </summary>
    private void UpdateLightningBar(bool reset = false)
    {
        if (reset)
        {
            m_lightningOverlay.gameObject.SetActive(false);
            m_lightningBarOverlay.gameObject.SetActive(false);
        }
        m_lightningBar.fillAmount = m_session.m_player.m_weapon_lightning.m_ammo / m_session.m_player.m_weapon_lightning.m_base_ammo;

        if (m_session.m_player.m_weapon_lightning.m_ammo <= 1)
        {
            m_GrayLightningIcon.SetActive(true);
        }
        else
        {
            m_GrayLightningIcon.SetActive(false);
        }

        if (m_lightningBar.fillAmount == 1)
        {
            m_lightningSpirte.gameObject.SetActive(true);
        }
        else
        {
            m_lightningSpirte.gameObject.SetActive(false);
            if (m_lightningBarRed.fillAmount > m_lightningBar.fillAmount)
            {
                m_lightningBarRed.fillAmount -= 0.12f*Time.deltaTime;
            }
            else
            {
                m_lightningBarRed.fillAmount = m_lightningBar.fillAmount;
            }
        }
    }

    /// <summary>
    /// Moves the marker right by m_dayProgressDelta per second of scaled time and stops once its x
    /// reaches the end locator. The check comes before the move, so the last step can pass the end
    /// by up to one frame's travel.
    /// </summary>
    public void UpdateLevelProgress()
    {
        if (m_dayProgressFront.transform.position.x < m_dayProgressEnd.transform.position.x)
        {
            m_dayProgressFront.transform.Translate(Time.deltaTime * m_dayProgressDelta, 0, 0);
        }
    }

    /// <summary>
    /// With reset, the lock sprites are re-synced with PlayerData, and a locked fire or earth
    /// selection falls back to water, raising OnElementalChanged. With resetPosition, every
    /// Frontground is shown except the selected element's, and the mana panel and icon move to that
    /// element; FIRE, for example, puts the panel at y -651.
    /// </summary>
    public void UpdateElementalButtons(bool reset = false, bool resetPosition = true)
    {
        if (reset)
        {
            if ((m_session.m_player.m_weapon_ground.currentType == GROUND_POWER_TYPE.FIRE && !PlayerData.m_fireUnlocked) ||
                (m_session.m_player.m_weapon_ground.currentType == GROUND_POWER_TYPE.EARTH && !PlayerData.m_earthUnlocked))
            {
                m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.WATER;
                EventManager.RaiseOnElementalChanged();
            }

            if (PlayerData.m_iceUnlocked)
            {
                m_elementalButtons[0].image.gameObject.SetActive(false);
            }
            else
            {
                m_elementalButtons[0].image.gameObject.SetActive(true);
            }
            if (PlayerData.m_fireUnlocked)
            {
                m_elementalButtons[1].image.gameObject.SetActive(false);
            }
            else
            {
                m_elementalButtons[1].image.gameObject.SetActive(true);
            }
            if (PlayerData.m_earthUnlocked)
            {
                m_elementalButtons[2].image.gameObject.SetActive(false);
            }
            else
            {
                m_elementalButtons[2].image.gameObject.SetActive(true);
            }
        }

        if (resetPosition)
        {
			foreach (ElementalButton button in m_elementalButtons)
			{
				button.frontground.gameObject.SetActive(true);
			}
		
			switch (m_session.m_player.m_weapon_ground.currentType)
            {
                case GROUND_POWER_TYPE.WATER:
					m_manaIcons.spriteName="mana_ice_small";
					m_ManaAreaPanel.transform.localPosition = new Vector3(522, -489, 0);
					m_elementalButtons[0].frontground.gameObject.SetActive(false);
                    break;
                case GROUND_POWER_TYPE.FIRE:
					m_manaIcons.spriteName="mana_fire_small";
					m_ManaAreaPanel.transform.localPosition = new Vector3(522, -651, 0);
					m_elementalButtons[1].frontground.gameObject.SetActive(false);
                    break;
                case GROUND_POWER_TYPE.EARTH:
					m_manaIcons.spriteName="mana_earth_small";
					m_ManaAreaPanel.transform.localPosition = new Vector3(522, -569, 0);
					m_elementalButtons[2].frontground.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Shows a pre-instantiated Osf at its current position; an unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    public void ShowOsf(string osfName)
    {
        m_osfs[osfName].Show();
    }

    /// <summary>
    /// Maps a world point into this screen's local space: the main camera turns it into screen
    /// pixels, the GUI camera turns those back into world space, and the result is divided by the
    /// scale of the GUI camera's parent. With a parent scale of 0.0025, a GUI world x of 0.5
    /// becomes a local x of 200.
    /// </summary>
    public void ShowOsfAtPosition(string osfName, Vector3 position)
    {
        Vector3 osfPosition = Camera.main.WorldToScreenPoint(position);
        osfPosition = m_GUICamera.ScreenToWorldPoint(osfPosition);
        osfPosition.x /= m_GUICamera.transform.parent.localScale.x;
        osfPosition.y /= m_GUICamera.transform.parent.localScale.y;
        m_osfs[osfName].transform.localPosition = osfPosition;
        m_osfs[osfName].Show();
    }

    /// <summary>
    /// HIDDEN turns SHOWN once the session streak reaches m_showKillStreakMin, and a minimum of 0
    /// or less keeps the display hidden. SHOWN turns HIDDEN when the streak falls to 0. Each switch
    /// changes only the state and the labels follow on the next call, so the display lags by one
    /// idle frame. While SHOWN, the label group is activated whenever the backdrop sprite is
    /// inactive, and the count text is refreshed on every call.
    /// </summary>
    public void UpdateKillStreaks()
    {
        switch (m_killstreakState)
        {
            case KillstreakState.HIDDEN:
                if (m_session.m_killstreak >= m_session.m_showKillStreakMin && m_session.m_showKillStreakMin > 0)
                {
                    m_killstreakState = KillstreakState.SHOWN;
                }
                else
                {
                    if (m_killstreakLabels.active)
                        NGUITools.SetActive(m_killstreakLabels.gameObject, false);
                }
                break;
            case KillstreakState.SHOWN:
                if (m_session.m_killstreak <= 0)
                {
                    m_killstreakState = KillstreakState.HIDDEN;
                }
                else
                {
                    if (!m_killstreakImage.active)
                        NGUITools.SetActive(m_killstreakLabels.gameObject, true);
                    
                    m_killstreakCountFront.text = m_session.m_killstreak.ToString();
                }
                break;
        }
    }

    /// <summary>
    /// Only overlays whose sprite component is enabled are deactivated; the screen-wide overlay is
    /// always deactivated.
    /// </summary>
    private void DisableOverlays()
    {
        if (m_healthOverlay.enabled)
        {
            NGUITools.SetActive(m_healthOverlay.gameObject, false);
        }
        if (m_healthRedOverlay.enabled)
        {
            NGUITools.SetActive(m_healthRedOverlay.gameObject, false);
        }

        if (m_lightningOverlay.enabled)
        {
            NGUITools.SetActive(m_lightningOverlay.gameObject, false);
        }

        if (m_manaOverlay.enabled)
        {
            NGUITools.SetActive(m_manaOverlay.gameObject, false);
        }

        if (m_manaRedOverlay.enabled)
        {
            NGUITools.SetActive(m_manaRedOverlay.gameObject, false);
        }
        NGUITools.SetActive(m_screenOverlay.gameObject, false);
    }

    /// <summary>
    /// Refreshes the currency labels before the purchase-success Osf is created under this screen's
    /// transform, so the new balances show with it.
    /// </summary>
    public void OnShowBuySuccessOsf()
    {
        UpdateLabels();
        Purchase.Instance.CreatBuySuccessOsf(this.transform);
    }

    /// <summary>
    /// Freezes time and sets PURCHASE directly, skipping SetState, so the crystals dialog does not
    /// open. The purchase itself starts by calling MainBuy on the current Android activity with a
    /// product id. When raised, OnFireUnlocked restores time and state.
    /// </summary>
    public void FireLockEvent()
    {
        Time.timeScale = 0;
        m_state = State.PURCHASE;
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("MainBuy", "com.jalrerix.Romans.HuoLiBao");
            }
        }
    }

    /// <summary>
    /// Same flow as FireLockEvent but for earth; when raised, OnEarthUnlocked restores time and
    /// state.
    /// </summary>
    public void EarthLockEvent()
    {
        Time.timeScale = 0;
        m_state = State.PURCHASE;
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("MainBuy", "com.jalrerix.Romans.TuLiBao");
            }
        }
    }


    /// <summary>
    /// Handles the result of a lightning refill purchase. Time and m_lastState are restored either
    /// way. On success, the success Osf shows and the weapon is filled with the normal recharge
    /// sound and event.
    /// </summary>
    public void OnFillLightning(bool isFillLightning)
    {
        m_state = m_lastState;
        Time.timeScale = 1;
        if (isFillLightning)
        {
            OnShowBuySuccessOsf();
            m_session.m_player.m_weapon_lightning.Fill();
            SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_LIGHTNING_RECHARGE);
            EventManager.RaiseOnLightningFilled();
        }
    }

    /// <summary>
    /// A successful revive resumes the battle: time runs, input returns, the BattleManager goes
    /// back to its saved m_LastState, the wall is healed to full and the ground weapon filled. It
    /// then fires the special through ShiFangDaZhao without spending a charge. A failed revive
    /// changes nothing, so the screen stays in REVIVE with time frozen until the close button is
    /// used.
    /// </summary>
    public void OnRevive(bool isRevive)
    {
        if (isRevive)
        {
            Time.timeScale = 1;
            OnShowBuySuccessOsf();
            m_state = State.IDLE;
            m_session.m_player.m_input_active = true;
            m_session.State = m_session.m_LastState;
            m_RevivePanel.SetActiveRecursively(false);
            
            m_session.m_player.m_player_wall.m_currentHealth = m_session.m_player.m_player_wall.m_maxHealth;
            m_session.m_player.m_weapon_ground.Fill();
            UpdateLabels();

            ShiFangDaZhao();
        }
        else
        {
        }
    }

    /// <summary>
    /// Adding 3 and then capping at 3 sets the count to 3 from any count of 0 or more; for example,
    /// 1 becomes 4 and is capped to 3. The recharge tweens, the glow and the active sprite are
    /// switched on, and the hint is hidden.
    /// </summary>
    public void DaZhaoChongNeng(bool IsChongNeng = true)
    {
        m_state = m_lastState;
        Time.timeScale = 1;

        if (IsChongNeng)
        {
            PlayerData.m_DaZhaoGeShu += 3;
            PlayerData.m_DaZhaoGeShu = PlayerData.m_DaZhaoGeShu > 3 ? 3 : PlayerData.m_DaZhaoGeShu;
            m_TS_ChongNeng.gameObject.SetActiveRecursively(true);
            m_TS_ChongNeng.enabled = true;
            m_TA_ChongNeng.enabled = true;
            m_TA_DaZhaoFaGuang.gameObject.SetActive(true);
            m_BigLightningButtonSprite.spriteName = "Big_Lightning_Button";
            m_TP_ShouZhiDongHua.gameObject.SetActive(false);
            
            m_DaZhaoShuLabel.text = PlayerData.m_DaZhaoGeShu.ToString();
        }
    }

    /// <summary>
    /// Returns the recharge tweens to the stopped, rewound and hidden state that Show sets.
    /// </summary>
    private void ChongNengTeXiaoHuiFu()
    {
        m_TS_ChongNeng.enabled = false;
        m_TS_ChongNeng.Reset();
        m_TA_ChongNeng.enabled = false;
        m_TA_ChongNeng.Reset();
        m_TS_ChongNeng.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Marks the special as running for 3 seconds, spawns the lightning effect for 2 seconds,
    /// replays the TweenPosition on the parent of the object named "Main Camera", and starts
    /// KillAllEnemy with a 2-second budget. Invoke and WaitForSeconds use scaled time, so these
    /// timers stand still while Time.timeScale is 0.
    /// </summary>
    public void ShiFangDaZhao()
    {
        m_ZaiFangDaZhao = true;
        Invoke("ChongZhiDaZhao", 3);
        m_ShanDian = Instantiate(Resources.Load("FX/JN-qp01/Prefab/JN-shandian")) as GameObject;
        m_ShanDian.transform.localPosition = Vector3.zero;
        Destroy(m_ShanDian, 2);
        m_Tp_3DCamera = GameObject.Find("Main Camera").transform.parent.GetComponent<TweenPosition>();
        m_Tp_3DCamera.Reset();
        m_Tp_3DCamera.enabled = true;
        StartCoroutine("KillAllEnemy", 2.0f);
    }
    /// <summary>
    /// Clears the running flag. With no charges left, it switches the button to its inactive look
    /// and shows the hint, as Show does.
    /// </summary>
    private void ChongZhiDaZhao()
    {
        m_ZaiFangDaZhao = false;
        if (PlayerData.m_DaZhaoGeShu <= 0)
        {
            m_BigLightningButtonSprite.spriteName = "Big_Lightning_Button_Inactive";
            m_TP_ShouZhiDongHua.gameObject.SetActive(true);
            m_TA_DaZhaoFaGuang.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With no charges, it freezes time and starts the recharge purchase, and DaZhaoChongNeng later
    /// restores time and state. Otherwise one charge is spent, the sprite turns active at 0.3 s and
    /// back at 2.5 s, and the button tween replays before the special fires. Unlike the
    /// "BigLightningButton" path in OnClick, this path does not check m_CanUseDaZhao.
    /// </summary>
    public void BigLightningButtonOnClick()
    {
        if (m_ZaiFangDaZhao)
        {
            return;
        }
        if (PlayerData.m_DaZhaoGeShu <= 0)
        {
            Time.timeScale = 0;
            m_state = State.PURCHASE;

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("MainBuy", "com.jalrerix.Romans.ChongNeng");
                }
            }
        }
        else
        {
            PlayerData.m_DaZhaoGeShu--;
            m_DaZhaoShuLabel.text = PlayerData.m_DaZhaoGeShu.ToString();
            Invoke("SetBigLightningSpriteActive", 0.3f);
            Invoke("SetBigLightningSpriteInActive", 2.5f);
            m_TS_BigLightningButton.Reset();
            m_TS_BigLightningButton.enabled = true;
            
            ShiFangDaZhao();
        }
    }

    public void SetBigLightningSpriteActive()
    {
        m_BigLightningButtonSprite.spriteName = "Big_LightningButton_Active";
    }

    public void SetBigLightningSpriteInActive()
    {
        m_BigLightningButtonSprite.spriteName = "Big_Lightning_Button";
    }

    /// <summary>
    /// Routes presses by GameObject name. Outside the tutorial and outside PURCHASE, every listed
    /// button works. In PURCHASE, clicks go to the crystals dialog, except its close button, which
    /// restores m_lastState. In the tutorial, only the tutorial OK button and the three element
    /// buttons respond.
    /// </summary>
    public override void OnClick(GameObject button)
    {
        base.OnClick(button);
        if (!m_session.m_tutorial)
        {
            if (m_state != State.PURCHASE)
            {
                if (button.name == "PauseButton")
                {
                    PauseGame();
                }
                else if (button.name == "ButtonEndGame")
                {
                    SetState(State.TRANSITION_OUT);
                }

                else if (button.name == "BuyLightningButton")
                {
                    
                    // A full bar ignores the press. DoTransaction is given the "fill_lightning"
                    // price. On success, the weapon fills and the spend is reported to the Android
                    // activity as a comma-joined string ending in the gold left after the
                    // transaction. On failure, the no-money sound plays and the paid refill
                    // purchase starts with time frozen, and OnFillLightning later restores time
                    // and state.
                    if (!m_session.m_player.m_weapon_lightning.IsFull())
                    {

                        if (PlayerData.DoTransaction(PriceData.GetPrice("fill_lightning", 0)))
                        {
                            m_session.m_player.m_weapon_lightning.Fill();

                            SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_LIGHTNING_RECHARGE);
                            EventManager.RaiseOnLightningFilled();
                            string itemId = "FillLightning" + ",10000," + PlayerData.m_currencyGold;
                            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                            {
                                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                                {
                                    jo.Call("UsedGold", itemId);
                                }
                            }
                        }
                        else
                        {
                            SoundManager.PlaySound(GameManager.instance.audio, SOUND_ID_NO_MONEY);

                            Time.timeScale = 0;
                            m_state = State.PURCHASE;
                            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                            {
                                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                                {
                                    jo.Call("MainBuy", "com.jalrerix.Romans.Lightning");
                                }
                            }
                        }
                    }
                }
                else if (button.name == "IceElementalButton")
                {
                    // Element buttons set the ground weapon type, notify listeners and refresh
                    // only the highlight and the mana panel; locks are not checked on this path.
                    m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.WATER;
                    EventManager.RaiseOnElementalChanged();

                    UpdateElementalButtons(false, true);
                }
                else if (button.name == "FireElementalButton")
                {
                    m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.FIRE;
                    EventManager.RaiseOnElementalChanged();
                    UpdateElementalButtons(false, true);
                }
                else if (button.name == "EarthElementalButton")
                {
                    m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.EARTH;
                    EventManager.RaiseOnElementalChanged();
                    UpdateElementalButtons(false, true);
                }
                else if (button.name == "ButtonClose")
                {
                    // Closing the revive offer accepts the loss: time runs again, the panel hides,
                    // the session is marked lost, this screen and the BattleManager both enter the
                    // lose state, and the failure is reported with the battle number, as in
                    // "fail,4".
                    Time.timeScale = 1;
                    m_RevivePanel.SetActiveRecursively(false);
					m_session.m_isLost = true;
                    SetState(State.IDLE_BEFORE_END_LOSE);
                    m_session.SetState(BattleManager.BattleState.IDLE_BEFORE_END_LOSE);
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            jo.Call("DCLevelCount", "fail," + m_session.m_currentBattle);
                        }
                    }
                }
                else if (button.name == "ButtonRevive")
                {
                    // Starts the revive purchase, whose result OnRevive handles. The state stays
                    // REVIVE in the meantime, so time remains frozen.
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            jo.Call("MainBuy", "com.jalrerix.Romans.Revive");
                        }
                    }
                }
                else if (button.name == "StoreButton")
                {
                    // The store goes through SetState so the crystals dialog opens; m_lastState is
                    // saved first for the dialog's close button.
                    m_lastState = m_state;
                    SetState(ScreenGame.State.PURCHASE);
                }

                else if (button.name == "BigLightningButton")
                {
                    if (m_ZaiFangDaZhao)
                    {
                        return;
                    }
                    // With no charges, the purchase prompt is offered only once m_CanUseDaZhao is
                    // true, which Show sets from battle 6 onward; otherwise the press does
                    // nothing.
                    if (PlayerData.m_DaZhaoGeShu <= 0)
                    {
                        if (!PlayerData.m_CanUseDaZhao)
                        {
                            return;
                        }
                        Time.timeScale = 0;
                        m_state = State.PURCHASE;
                        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        {
                            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                            {
                                jo.Call("MainBuy", "com.jalrerix.Romans.ChongNeng");
                            }
                        }
                    }
                    else
                    {
                        PlayerData.m_DaZhaoGeShu--;
                        m_DaZhaoShuLabel.text = PlayerData.m_DaZhaoGeShu.ToString();
                        Invoke("SetBigLightningSpriteActive", 0.3f);
                        Invoke("SetBigLightningSpriteInActive", 2.5f);
                        m_TS_BigLightningButton.Reset();
                        m_TS_BigLightningButton.enabled = true;
                        
                        ShiFangDaZhao();
                    }
                }
            }
            else
            {
                if (m_state == State.PURCHASE)
                {
                    if (GameManager.DEBUG_ENABLED) UnityEngine.Debug.Log("ScreenGame :: Passing button to insufficient funds dialogue :: Button = " + button.name);

                    if (button.name == "CrystalsPurchaseButtonClose")
                    {
                        m_crystalsMessage.Hide();
                        m_state = m_lastState;
                    }
                    else
                    {
                        m_crystalsMessage.OnClick(button);
                    }
                }
                
            }
        }
        else
        {
            if (button.name == "TutorialButton")
            {
                EventManager.RaiseOnTutorialOkPressed();
            }
            else if (button.name == "IceElementalButton")
            {
                m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.WATER;
                EventManager.RaiseOnElementalChanged();

                UpdateElementalButtons(false, true);
            }
            else if (button.name == "FireElementalButton")
            {
                m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.FIRE;
                EventManager.RaiseOnElementalChanged();
                UpdateElementalButtons(false, true);
            }
            else if (button.name == "EarthElementalButton")
            {
                m_session.m_player.m_weapon_ground.currentType = GROUND_POWER_TYPE.EARTH;
                EventManager.RaiseOnElementalChanged();
                UpdateElementalButtons(false, true);
            }
        }
    }

    /// <summary>
    /// Spends a time budget hitting enemies one by one with 50 lightning damage, waiting 0.05 s of
    /// scaled time after each hit and charging that wait to the budget. After a full pass, or when
    /// there are no enemies, it restarts itself with what is left, so later spawns are hit too. A
    /// 2.0 s budget gives about 40 hits or waits; once the budget is under 0.05, it yields one
    /// frame and ends.
    /// </summary>
    private IEnumerator KillAllEnemy(float timer)
    {
        if (timer < 0.05f)
        {
            yield return null;
            yield break;
        }
        // The enemy count is re-read on each step, so enemies added or removed between waits
        // change how far the pass goes.
        if (m_session.m_spawner.m_enemies.Count > 0)
        {  
            for (int i = 0; i < m_session.m_spawner.m_enemies.Count; i++)
            {
                m_session.m_spawner.m_enemies[i].TakeDamage(50, DamageType.LIGHTNING);

                yield return new WaitForSeconds(0.05f);

                timer -= 0.05f;

                // Breaking out still falls through to the restart below, which ends at once
                // because the budget is then under 0.05.
                if (timer <= 0)
                {
                    break;
                }
            }
        }
        else
        {
            yield return new WaitForSeconds(0.05f);

            timer -= 0.05f;
        }
        StartCoroutine("KillAllEnemy", timer);
    }

    /// <summary>
    /// Sets the marker speed so it crosses from start to end in one battle; a start x of -1, an end
    /// x of 2 and an m_battleDuration of 60 give 3 / 60 = 0.05 units per second. Also matches the
    /// mana icon to the current ground element.
    /// </summary>
    private void OnLevelDayStart(BattleManager level)
    {
        m_dayProgressDelta = (m_dayProgressEnd.transform.position.x - m_dayProgressStart.transform.position.x) / GameSettings.m_battleDuration;
        m_dayProgressTarget = m_dayProgressStart.transform.position.x;

        switch (level.m_player.m_weapon_ground.currentType)
        {
            case GROUND_POWER_TYPE.WATER:
                m_manaIcons.spriteName = "mana_ice_small";
                break;
            case GROUND_POWER_TYPE.FIRE:
                m_manaIcons.spriteName = "mana_fire_small";
                break;
            case GROUND_POWER_TYPE.EARTH:
                m_manaIcons.spriteName = "mana_earth_small";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ending the battle starts the 0.5 s fade that leads to GameOver.
    /// </summary>
    private void OnBattleOver(BattleManager level)
    {
        SetState(State.TRANSITION_OUT);
    }

    /// <summary>
    /// Any pickup name is also passed to EnableOverlays, and names without a matching overlay still
    /// restart the flash timer.
    /// </summary>
    private void OnEnemyPickup(string pickup)
    {
        if (pickup == "gold")
        {
            m_osfs["PickUpGoldTextOsf"].Show();
        }
        EnableOverlays(pickup);
    }

    /// <summary>
    /// Turns on the overlay named by the string, such as "health_red" for wall damage, and restarts
    /// the flash timer that UpdateIdle uses to switch it off after FLASH_TIME.
    /// </summary>
    public void EnableOverlays(string overlay)
    {
        if (overlay == "mana")
        {
            NGUITools.SetActive(m_manaOverlay.gameObject, true);
        }
        else if (overlay == "mana_red")
        {
            NGUITools.SetActive(m_manaRedOverlay.gameObject, true);
        }
        else if (overlay == "lightning")
        {
            NGUITools.SetActive(m_lightningOverlay.gameObject, true);
        }
        else if (overlay == "health")
        {
            NGUITools.SetActive(m_healthOverlay.gameObject, true);
        }
        else if (overlay == "health_red")
        {
            NGUITools.SetActive(m_healthRedOverlay.gameObject, true);
        }

        m_currentFlashTime = 0;
        m_overlayActive = true;
    }

    /// <summary>
    /// Handles only the unpause. The state saved by PauseGame is restored by assignment, and the
    /// revive panel is shown again only when that state is REVIVE.
    /// </summary>
    private void OnGamePaused(bool pause)
    {
        if (!pause)
        {
            m_state = m_lastState;
            if (m_state == State.REVIVE)
            {
                m_RevivePanel.SetActiveRecursively(true);
            }
            else
            {
                m_RevivePanel.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Restores normal time, submits the session score to the LeaderboardsManager found in the
    /// scene, resets to INITIAL so the TRANSITION_OUT branch stops, and enters the game-over menu.
    /// </summary>
    private void GameOver()
    {
        Time.timeScale = 1;
        (FindObjectOfType(typeof(LeaderboardsManager)) as LeaderboardsManager).SubmitScore(m_session.m_score);
        SetState(State.INITIAL);
        GameManager.instance.EnterMenuScene("ScreenGameOver", string.Empty);
    }

    /// <summary>
    /// A win plays the victory Osf and reports "complete," with the battle number. A loss does not
    /// end the battle yet but opens the revive offer, which ends in OnRevive or the close button.
    /// </summary>
    public void ShowIdleBeforeEnd(bool won)
    {
        if (won)
        {
            SetState(State.IDLE_BEFORE_END_WIN);
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("DCLevelCount", "complete," + m_session.m_currentBattle);
                }
            }
        }
        else
        {
            SetState(State.REVIVE);
        }
    }

    /// <summary>
    /// The critical-hit text appears 2 units right and 1 unit up from the enemy in world space
    /// before it is mapped onto the HUD.
    /// </summary>
    private void OnEnemyTookCriticalDamage(EnemyEntity entity)
    {
        ShowOsfAtPosition("CriticalHitOsf", entity.transform.position + new Vector3(2f, 1f, 0));
    }

    private void OnPlayerTookDamage(PlayerWall wall)
    {
        EnableOverlays("health_red");
    }

    /// <summary>
    /// Only the crystals label changes, and only when the store reports success.
    /// </summary>
    public void OnStoreCrystalsTransactionComplete(string id, string title, float price, string currency, bool result, string message, string source)
    {
        if (result)
        {
            m_totalCrystalsLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);
        }
    }
}
