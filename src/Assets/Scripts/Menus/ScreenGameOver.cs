/*
 * Runs the end-of-battle results screen as a timed state machine. Show resets it to INITIAL, and
 * that state's setup applies the battle's XP, level, gold and crystal rewards to PlayerData,
 * saves, and raises the battle-over events. After that, each Update adds frame time to m_timer and
 * calls SetState once the current state's time has passed. The later states only animate rewards
 * that were already granted: the XP bar fills (repeating the ray and glow states once per level
 * gained), bonus labels count up, coin and crystal sprites fly into the top bar, and newly
 * unlocked items pop in. Three stat labels count up each frame through parallel lists, independent
 * of the state. OnClick and the Escape key can leave for the promotion or armory screen at any
 * point, and event handlers and public tweens manage the pop-up panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overrides Awake, Start, Show, Update and OnClick from MenuScreen, and each override calls its
/// base version first.
/// </summary>
public class ScreenGameOver : MenuScreen
{
    /// <summary>
    /// Read only in INITIAL setup, after a won battle that leaves m_currentBattle at 2. There the
    /// top-up lifts total gold to this value plus a small random extra.
    /// </summary>
    private const int BATTLE_1_MIN_GOLD = 500;                  // Battle 1 is meant to be easy... You need at least this much gold

    /// <summary>
    /// If we get a random gold bonus on game over, but you don't have BATTLE_1_MIN_GOLD gold, then
    ///  we give you somewhere between 1 and this value gold...
    /// </summary>
    private const int BATTLE_EXPLICIT_GOLD_MIN = 1;
    /// <summary>
    /// Random.Range with ints excludes its upper bound, so with these values the extra above
    /// BATTLE_1_MIN_GOLD is 1 to 32 gold.
    /// </summary>
    private const int BATTLE_EXPLICIT_GOLD_MAX = 33;

    private const int TITLE_MIN_SCALE = 2;
    /// <summary>
    /// During TITLE_APPEARS the title sprite's parent starts at ten times unit scale and eases down
    /// to the scale captured in m_titleMinScale.
    /// </summary>
    private const int TITLE_MAX_SCALE = 10;

    /// <summary>
    /// Used as absolute uniform localScale for the level label: 50 to 70 in LEVEL_UP_GLOW_APPEAR,
    /// then back to 50 in LEVEL_UP_TEXT_GLOW_DISAPPEAR. After any level-up the label is left at 50,
    /// whatever scale it had before.
    /// </summary>
    private const int CURRENT_LEVEL_MIN_SCALE = 50;
    private const int CURRENT_LEVEL_MAX_SCALE = 70;

    private const int LEVEL_UP_MIN_SCALE = 69;
    private const int LEVEL_UP_MAX_SCALE = 103;

    /// <summary>
    /// The rays grow from 20 to 600 uniform scale while appearing and shrink back while
    /// disappearing, both with OUT_QUADRATIC easing.
    /// </summary>
    private const int RAY_MAX_SCALE = 600;
    private const int RAY_MIN_SCALE = 20;

    /// <summary>
    /// Degrees passed to Transform.Rotate once per frame, not scaled by frame time, so spin speed
    /// follows the frame rate. Ray one turns positively at the fast rate and ray two the other way
    /// at the slow rate.
    /// </summary>
    private const float RAY_MAX_ROTATION_FAST = 0.5f;
    private const float RAY_MIN_ROTATION_FAST = 0.125f;

    private const float RAY_MAX_ROTATION_SLOW = 0.125f;
    private const float RAY_MIN_ROTATION_SLOW = 0.04f;

    /// <summary>
    /// Number of coin clones made in Start. It also sets how long the top-bar gold count takes,
    /// since that tween lasts COIN_FLIGHT_DURATION + count × COIN_SPAWN_TIME, which is 0.5 + 10 ×
    /// 0.125 = 1.75 s.
    /// </summary>
    private const int GOLD_COINS_COUNT = 10;
    private const int CRYSTALS_COUNT = 1;

    /// <summary>
    /// The unlocked-items panel eases from scale 2 down to 1 with OUT_CUBIC during ITEMS_UNLOCKED.
    /// </summary>
    private const int ITEMS_UNLOCKED_MAX_SCALE = 2;
    private const float ITEMS_UNLOCKED_DURATION = 0.5f;

    /// <summary>
    /// This is a list of the time durations for each of this screen's states, and 0 for those
    ///  those states that don't have a time duration because they're meant to be instantaneous
    ///  and then move onto the next state.
    /// </summary>
    private static readonly float[] STATE_DURATION = new float[]
    {
        0.0f,       // INITIAL
        1.0f,       // TRANSITION_IN
        0.0f,       // TRANSITION_IN_DELAY
        0.5f,       // TITLE_APPEARS
        0.4f,       // TITLE_APPEARS_DELAY
        1.0f,       // BAR_FILLING
        0.0f,       // BAR_FILLING_DELAY
        0.3f,       // LEVEL_UP_RAYS_APPEAR
        0.0f,       // LEVEL_UP_RAYS_APPEAR_DELAY
        0.4f,       // LEVEL_UP_RAYS_SHOWING
        0.0f,       // LEVEL_UP_RAYS_SHOWING_DELAY
        0.4f,       // LEVEL_UP_RAYS_DISAPPEAR
        0.1f,       // LEVEL_UP_RAYS_DISAPPEAR_DELAY
        0.1f,       // LEVEL_UP_GLOW_APPEAR
        0.0f,       // LEVEL_UP_GLOW_APPEAR_DELAY
        0.1f,       // LEVEL_UP_TEXT_GLOW_DISAPPEAR
        0.2f,       // LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY
        0.5f,       // LEVEL_DELAY_BEFORE_BONUSES
        0.4f,       // LEVEL_UP_UPDATE_BONUSES
        0.2f,       // LEVEL_UP_UPDATE_BONUSES_DELAY
        0.0f,       // LEVEL_UP_BAR_GLOW_DISAPPEAR
        0.0f,       // LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY
        1.0f,       // COINS_MOVE
        0.1f,       // COINS_MOVE_DELAY
        1.0f,       // CRYSTALS_MOVE
        0.0f,       // CRYSTALS_MOVE_DELAY
        0.5f,       // ITEMS_UNLOCKED
        0.0f,       // ITEMS_UNLOCKED_DELAY
        0.0f,       // DONE
    };

    /// <summary>
    /// Each State is cast to int to index STATE_DURATION, so adding, removing or reordering a
    /// member needs the same change in that table; both hold 29 entries in matching order.
    /// Declaration order is not run order: after LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY the machine
    /// jumps to LEVEL_UP_BAR_GLOW_DISAPPEAR and back to BAR_FILLING, and LEVEL_DELAY_BEFORE_BONUSES
    /// is reached only from BAR_FILLING_DELAY when no further level is due.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Its setup in SetState does all of the reward bookkeeping. Its duration is 0, so Update
        /// leaves it on the first frame after Show.
        /// </summary>
        INITIAL,
        TRANSITION_IN,
        TRANSITION_IN_DELAY,
        TITLE_APPEARS,
        TITLE_APPEARS_DELAY,
        /// <summary>
        /// The only state timed by m_barFillDuration instead of its table entry. It is entered
        /// again after each level-up sequence.
        /// </summary>
        BAR_FILLING,
        BAR_FILLING_DELAY,
        LEVEL_UP_RAYS_APPEAR,
        LEVEL_UP_RAYS_APPEAR_DELAY,
        LEVEL_UP_RAYS_SHOWING,
        LEVEL_UP_RAYS_SHOWING_DELAY,
        LEVEL_UP_RAYS_DISAPPEAR,
        LEVEL_UP_RAYS_DISAPPEAR_DELAY,
        LEVEL_UP_GLOW_APPEAR,
        LEVEL_UP_GLOW_APPEAR_DELAY,
        LEVEL_UP_TEXT_GLOW_DISAPPEAR,
        LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY,
        LEVEL_DELAY_BEFORE_BONUSES,
        LEVEL_UP_UPDATE_BONUSES,
        LEVEL_UP_UPDATE_BONUSES_DELAY,
        LEVEL_UP_BAR_GLOW_DISAPPEAR,
        LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY,
        /// <summary>
        /// Ends when every flyer has been launched and has landed, not after a table duration; this
        /// state's Update code never reads STATE_DURATION.
        /// </summary>
        COINS_MOVE,
        COINS_MOVE_DELAY,
        CRYSTALS_MOVE,
        CRYSTALS_MOVE_DELAY,
        ITEMS_UNLOCKED,
        ITEMS_UNLOCKED_DELAY,
        /// <summary>
        /// Terminal state: Update does nothing here, and only a new Show starts the sequence again.
        /// </summary>
        DONE,
    }

    /// <summary>
    /// Seconds since the last SetState. It is reset to 0 on every transition, and most states use
    /// it as the easing time.
    /// </summary>
    private float m_timer;
    private State m_state;

    /// <summary>
    /// Looked up again on each Show, so it refers to the BattleManager present when the screen
    /// opens. It supplies the score, kills, XP, battle number and the loss flag.
    /// </summary>
    private BattleManager m_battle;
    /// <summary>
    /// Looked up once in Awake. Its unlocked-item count is sampled in INITIAL and again in
    /// ITEMS_UNLOCKED.
    /// </summary>
    private ScreenArmory m_armory;
    /// <summary>
    /// Unlocked-item counts taken before the rewards are applied and after the coin and crystal
    /// states. The panel appears only when the later count is higher.
    /// </summary>
    private int m_itemsBefore;
    private int m_itemsAfter;
    private int m_availableItems;

    /// <summary>
    /// Wraps the top bar's child objects. Its gold and crystal labels are the targets the flyers
    /// travel to, and they show the totals that count up.
    /// </summary>
    private TopBar m_topBar;

    /// <summary>
    /// Full-screen sprite. It is made opaque before every screen change and on Show, fades from
    /// alpha 1 to 0 during TRANSITION_IN, and is then hidden.
    /// </summary>
    private UISprite m_overlay;

    // Title stuff
    private UILabel m_titleLabel; private float m_titleMinScale = -1.0f;
    /// <summary>
    /// TITLE_APPEARS scales this sprite's parent, not the sprite. m_titleMinScale starts at -1 to
    /// mark "not captured yet" and then keeps the parent's first seen y scale.
    /// </summary>
    private UISprite m_titleSprite;

    // Battle results stuff
    private UILabel m_scoreLabel;
    private UILabel m_enemiesKilledLabel;
    private UILabel m_killStreakLabel;
    private UILabel m_goldBonusLabel;
    private UILabel m_crystalBonusLabel;

    // XP bar stuff
    private UISprite m_levelBar;
    private UISprite m_levelBarOverlay;
    private UILabel m_levelLabel;
    private UILabel m_levelXpLabel;

    // Level up rays stuff
    private UISprite m_rayOne;
    private UISprite m_rayTwo;

    // Gold & crystals stuff
    private UISprite m_goldCoin;
    private UISprite m_crystal;
    /// <summary>
    /// Clones of m_goldCoin and m_crystal, made once in Start and reused on every Show. A landed
    /// flyer is moved back to its template's local position and hidden.
    /// </summary>
    private UISprite[] m_coins;
    private UISprite[] m_crystals;
    /// <summary>
    /// Each flyer travels for 0.5 s and a new one starts every 0.125 s. Its alpha fades from 1 to 0
    /// over the last 0.25 s of flight.
    /// </summary>
    private float COIN_FLIGHT_DURATION = 0.5f;
    private float COIN_SPAWN_TIME = 0.125f;
    private float COIN_FADE_START_TIME = 0.25f;

    /// <summary>
    /// Flyers in the air for the current COINS_MOVE or CRYSTALS_MOVE state. Each of those states
    /// replaces it with a new list on entry.
    /// </summary>
    private List<AnimatingCoin> m_activeCoins;

    // X new items unlocked stuff
    private UISprite m_storeUpdates;
    private UILabel m_storeUpdatesLabel;
    private Transform m_itemsUnlocked;

    // Share buttons stuff
    private UIImageButton m_facebookShare;
    private UIImageButton m_twitterShare;
    private UIImageButton m_everyplayShare;
    private UIImageButton m_reportButton;

    // XP bar stuff
    private bool m_leveledUp;
    /// <summary>
    /// Fractions of the current level's span: the start is (m_oldXp − level start) / span, and the
    /// end is 1 or the player's final XP as a fraction.
    /// </summary>
    private float m_startFill;
    private float m_endFill;
    private int m_oldXp;
    private int m_earnedXp;
    /// <summary>
    /// The level the bar is showing. It starts at the pre-battle level and goes up by one on each
    /// pass through LEVEL_UP_BAR_GLOW_DISAPPEAR until it equals PlayerData.m_playerLevel.
    /// </summary>
    private int m_currentLevel;
    /// <summary>
    /// The pre-battle level, kept fixed so the level-up event and the level bonuses can be worked
    /// out against it.
    /// </summary>
    private int m_firstLevel;
    /// <summary>
    /// One second scaled by the part of the bar to fill. For example, filling from 0.5 to 0.8 takes
    /// 0.3 s.
    /// </summary>
    private float m_barFillDuration;
    /// <summary>
    /// Captured on entry to LEVEL_UP_GLOW_APPEAR, so the label can blend to white and then back to
    /// this colour.
    /// </summary>
    private Color m_levelLabelOrigColor;

    // Gold and crystal bonuses stuff
    private int m_currentCoin;
    private float m_coinsTimer;
    /// <summary>
    /// The starting values are overwritten in INITIAL before anything reads them. The m_current
    /// values are what the labels show, and the others are the targets LEVEL_UP_UPDATE_BONUSES
    /// counts toward.
    /// </summary>
    private int m_currentGoldBonus = 1000;
    private int m_currentCrystalBonus = 10;
    private int m_goldBonus = 1000;
    private int m_crystalBonus = 10;
    /// <summary>
    /// Gold and crystal totals from before this battle's rewards. The top-bar labels count up from
    /// these.
    /// </summary>
    private int m_currentGold;
    private int m_currentCrystals;

    /// <summary>
    /// Keys passed to SoundManager.PlaySound on this screen's audio source. The XP and rising
    /// sounds are stopped by SoundManager.StopSound in the delay state that follows them.
    /// </summary>
    private string TITLE_STAMP_SOUND_ID = "GAME_OVER_TITLE_STAMP";
    private string LEVELUP_STAMP_SOUND_ID = "GAME_OVER_LEVELUP_STAMP";
    private string XP_RAISING_SOUND_ID = "GAME_OVER_XP_RAISING_SOUND";
    private string GOLD_RISING_EFFECT_SOUND_ID = "GAME_OVER_GOLD_RISING";
    private string CRYSTAL_RISING_EFFECT_SOUND_ID = "GAME_OVER_GOLD_RISING";
    private string GOLD_PULSE_EFFECT_SOUND_ID = "GAME_OVER_GOLD_PULSE";
    private string CRYSTAL_PULSE_EFFECT_SOUND_ID = "GAME_OVER_GOLD_PULSE";

    /// <summary>
    /// Tweens for pop-up panels. Enabling one plays it, and OnDisable and the close buttons disable
    /// it and call Reset.
    /// </summary>
    public TweenPosition m_TP_QiangHuaTiShi;
    public TweenPosition m_TP_HuoLiBaoTiShi;
    public TweenPosition m_TP_TuLiBaoTiShi;

    /// <summary>
    /// Shared offer panel. Every Show hides it first, and it is shown again only under the battle 4
    /// or battle 5 conditions.
    /// </summary>
    public GameObject m_LiBaoGameObject;

    /// <summary>
    /// Parallel lists with one entry per running count-up started by GunDong. Index i refers to the
    /// same label in every list, so entries must be added and removed together. m_GunDongTimer
    /// counts down, and m_GunDongTimer2 keeps the full duration.
    /// </summary>
    private List<int> m_FromNumList = new List<int>();
    private List<int> m_ToNumList = new List<int>();
    private List<float> m_GunDongTimer = new List<float>();
    private List<float> m_GunDongTimer2 = new List<float>();
    private List<UILabel> m_GunDongObj = new List<UILabel>();


    public ScreenGameOver() { }
    /// <summary>
    /// Finds children of this transform by name, once. Each name here must match an object in the
    /// screen's hierarchy.
    /// </summary>
    public override void Awake() {
        base.Awake();

        // Get overlay, don't like how this has to be hacked in for a brief single-frame
        //  overlay...
        m_overlay = UnityEx.FindGameObject(transform, "Overlay").GetComponent<UISprite>();

        // Get title stuff
        m_titleSprite = UnityEx.FindGameObject(transform, "BattleWonSprite").GetComponent<UISprite>();
        m_titleLabel = UnityEx.FindGameObject(transform, "BattleTitleLabel").GetComponent<UILabel>();

        // Get XP bar stuff
        m_levelBar = UnityEx.FindGameObject(transform, "LevelBar").GetComponent<UISprite>();
        m_levelBarOverlay = UnityEx.FindGameObject(transform, "LevelBarOverlay").GetComponent<UISprite>();
        m_levelLabel = UnityEx.FindGameObject(transform, "CurrentLevelLabel").GetComponent<UILabel>();
        m_levelXpLabel = UnityEx.FindGameObject(transform, "LevelXPLabel").GetComponent<UILabel>();

        // Get Gold & crystals bonus stuff
        m_goldBonusLabel = UnityEx.FindGameObject(transform, "GoldBonusLabel").GetComponent<UILabel>();
        m_crystalBonusLabel = UnityEx.FindGameObject(transform, "CrystalBonusLabel").GetComponent<UILabel>();

        // Get level up ray objects
        m_rayOne = UnityEx.FindGameObject(transform, "RayOne").GetComponent<UISprite>();
        m_rayTwo = UnityEx.FindGameObject(transform, "RayTwo").GetComponent<UISprite>();

        // Get battle stats stuff
        m_scoreLabel = UnityEx.FindGameObject(transform, "ScoreResultLabel").GetComponent<UILabel>();
        m_enemiesKilledLabel = UnityEx.FindGameObject(transform, "EnemiesKilledResultLabel").GetComponent<UILabel>();
        m_killStreakLabel = UnityEx.FindGameObject(transform, "KillStreakResultLabel").GetComponent<UILabel>();

        // Get gold & crystal sprites
        m_goldCoin = UnityEx.FindGameObject(transform, "GoldCoin").GetComponent<UISprite>();
        m_crystal = UnityEx.FindGameObject(transform, "Crystal").GetComponent<UISprite>();

        m_storeUpdates = UnityEx.FindGameObject(transform, "StoreUpdatesImage").GetComponent<UISprite>();
        m_storeUpdatesLabel = UnityEx.FindGameObject(transform, "StoreUpdatesLabel").GetComponent<UILabel>();

        m_itemsUnlocked = UnityEx.FindGameObject(transform, "ItemsUnlocked").transform;

        // Get share buttons
        m_facebookShare = UnityEx.FindGameObject(transform, "ButtonFacebookShare").GetComponent<UIImageButton>();
        m_twitterShare = UnityEx.FindGameObject(transform, "ButtonTwitterShare").GetComponent<UIImageButton>();
        m_everyplayShare = UnityEx.FindGameObject(transform, "ButtonEveryplay").GetComponent<UIImageButton>();
        m_reportButton = UnityEx.FindGameObject(transform, "ButtonReport").GetComponent<UIImageButton>();

        // Get top bar object
        m_topBar = new TopBar(UnityEx.FindGameObject(transform, "TopBar").transform);

        // Get hacker-friendly & caching-friendly pointer to ScreenArmory
        m_armory = FindObjectOfType(typeof(ScreenArmory)) as ScreenArmory;
    }
    /// <summary>
    /// Makes 10 coin clones and 1 crystal clone from the template sprites, parents them to this
    /// screen, places them on their template at its scale, and hides them. They are the flyers for
    /// COINS_MOVE and CRYSTALS_MOVE.
    /// </summary>
    public override void Start() {
        base.Start();

        m_coins = new UISprite[GOLD_COINS_COUNT];
        m_crystals = new UISprite[CRYSTALS_COUNT];

        for (int i = 0; i < m_coins.Length; i++) {
            m_coins[i] = Instantiate(m_goldCoin) as UISprite;
            m_coins[i].transform.parent = transform;
            m_coins[i].transform.position = m_goldCoin.transform.position;
            m_coins[i].transform.localScale = m_goldCoin.transform.localScale;
            NGUITools.SetActive(m_coins[i].gameObject, false);
        }
        for (int i = 0; i < m_crystals.Length; i++) {
            m_crystals[i] = Instantiate(m_crystal) as UISprite;
            m_crystals[i].transform.parent = transform;
            m_crystals[i].transform.position = m_crystal.transform.position;
            m_crystals[i].transform.localScale = m_crystal.transform.localScale;
            NGUITools.SetActive(m_crystals[i].gameObject, false);
        }
    }
    /// <summary>
    /// Subscribes to three EventManager events while the screen is enabled. OnDisable removes the
    /// same three handlers, so a disabled screen receives none of them.
    /// </summary>
    void OnEnable() {
        EventManager.OnShowBuySuccessOsf += OnShowBuySuccessOsf;
        EventManager.OnFireUnlocked += OnFireUnLocked;
        EventManager.OnEarthUnlocked += OnEarthUnlocked;
    }
    /// <summary>
    /// Besides unsubscribing, stops and resets all three tweens so each plays from its start the
    /// next time it is enabled.
    /// </summary>
    void OnDisable() {
        EventManager.OnShowBuySuccessOsf -= OnShowBuySuccessOsf;
        EventManager.OnFireUnlocked -= OnFireUnLocked;
        EventManager.OnEarthUnlocked -= OnEarthUnlocked;

        m_TP_QiangHuaTiShi.enabled = false;
        m_TP_QiangHuaTiShi.Reset();

        m_TP_TuLiBaoTiShi.enabled = false;
        m_TP_TuLiBaoTiShi.Reset();

        m_TP_HuoLiBaoTiShi.enabled = false;
        m_TP_HuoLiBaoTiShi.Reset();
    }
    /// <summary>
    /// Adds a purchase-success effect under this screen and refreshes the top-bar gold total from
    /// PlayerData, because the purchase changed it outside this screen's own count-up.
    /// </summary>
    public void OnShowBuySuccessOsf() {
        Purchase.Instance.CreatBuySuccessOsf(transform);
        m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
    }
    /// <summary>
    /// Acts only when the flag is true, and the flag defaults to true. It then stops and resets the
    /// m_TP_HuoLiBaoTiShi tween and hides the shared offer panel.
    /// </summary>
    public void OnFireUnLocked(bool IsUnlocked = true) {
        if (IsUnlocked) {
            m_TP_HuoLiBaoTiShi.enabled = false;
            m_TP_HuoLiBaoTiShi.Reset();
            m_LiBaoGameObject.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Same as OnFireUnLocked, but for the m_TP_TuLiBaoTiShi tween.
    /// </summary>
    public void OnEarthUnlocked(bool IsUnlocked = true) {
        if (IsUnlocked) {
            m_TP_TuLiBaoTiShi.enabled = false;
            m_TP_TuLiBaoTiShi.Reset();
            m_LiBaoGameObject.SetActiveRecursively(false);
        }
    }
    /// <summary>
    /// Finds the current BattleManager, hides the offer panel, then shows at most one offer (battle
    /// 4 and battle 5 exclude each other) before restarting the state machine at INITIAL.
    /// </summary>
    public override void Show(string param = null) {
        base.Show(param);

        // Get hacker-friendly & caching-friendly pointer to BattleManager
        m_battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;
        m_LiBaoGameObject.SetActiveRecursively(false);
        // Shown only after a won battle when m_currentBattle is 4, m_ShowEarthLiBao is set and
        // earth is still locked. Clearing the flag stops it from showing on later Shows.
        if (!m_battle.m_isLost && PlayerData.m_currentBattle == 4 && PlayerData.m_ShowEarthLiBao && !PlayerData.m_earthUnlocked) {   //徒手大礼包
            m_LiBaoGameObject.SetActiveRecursively(true);
            m_TP_TuLiBaoTiShi.enabled = true;
            PlayerData.m_ShowEarthLiBao = false;
        }
        // Same rule for the m_TP_HuoLiBaoTiShi tween, with m_currentBattle 5 and the fire flags.
        if (!m_battle.m_isLost && PlayerData.m_currentBattle == 5 && PlayerData.m_ShowFireLiBao && !PlayerData.m_fireUnlocked) {  //火枪大礼包
            m_LiBaoGameObject.SetActiveRecursively(true);
            m_TP_HuoLiBaoTiShi.enabled = true;
            PlayerData.m_ShowFireLiBao = false;
        }
        SetState(State.INITIAL);
    }
    /// <summary>
    /// Each frame, first advances the stat count-ups, then checks Escape, then runs the current
    /// state.
    /// </summary>
    public override void Update() {
        base.Update();
        Update_GunDongCtrl();
        // Escape leaves at any state. It opens the promotion screen if the promotions manager has
        // one, otherwise the armory's "Crystals" tab, making the overlay opaque first. Rewards
        // were already applied in INITIAL, so leaving early loses none of them.
        if (Input.GetKeyDown(KeyCode.Escape) == true) {
            if (GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null) {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenPromotion");
            }
            else {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenArmory", "Crystals");
                EventManager.RaiseOnOpenedStore(GetType().ToString());
            }
        }


        m_timer += Time.deltaTime;

        // Each case eases its visuals with m_timer and calls SetState once the state's time has
        // passed. SetState resets m_timer, so normally one transition happens per frame.
        switch (m_state) {
            case State.INITIAL:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.TRANSITION_IN); }
                break;

            case State.TRANSITION_IN:
                // Logic for fading out the overlay
                m_overlay.alpha = Easing.Apply(1.0f, 0.0f, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);

                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.TRANSITION_IN_DELAY); }
                break;

            case State.TRANSITION_IN_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.TITLE_APPEARS); }
                break;

            case State.TITLE_APPEARS:
                // Logic for the title label & sprite appearing/scaling
                m_titleSprite.transform.parent.localScale = Vector3.one * Easing.Apply(TITLE_MAX_SCALE, m_titleMinScale, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_CUBIC);

                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.TITLE_APPEARS_DELAY); }
                break;

            case State.TITLE_APPEARS_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.BAR_FILLING); }
                break;

            case State.BAR_FILLING:
                // Logic for filling the bar with yellow
                m_levelBar.fillAmount = Easing.Apply(m_startFill, m_endFill, m_timer, m_barFillDuration, EasingType.LINEAR);
                int xpLven =(ExperienceManager.GetXpForLevel(m_currentLevel+1) - ExperienceManager.GetXpForLevel(m_currentLevel));
                m_levelXpLabel.text = string.Format("{0}/{1}", string.Format("{0:n0}", Mathf.Floor(ExperienceManager.GetXpForLevel(m_currentLevel) + m_levelBar.fillAmount * xpLven)), string.Format("{0:n0}", (xpLven + ExperienceManager.GetXpForLevel(m_currentLevel))));

                // When the fill ends, a final pass shows the player's real total XP, while a
                // level-up pass shows the level's end value on both sides of the slash.
                if (m_timer >= m_barFillDuration) {
                    if (!m_leveledUp) {
                        m_levelXpLabel.text = string.Format("{0}/{1}", string.Format("{0:n0}", PlayerData.m_playerTotalXp), string.Format("{0:n0}", (xpLven + ExperienceManager.GetXpForLevel(m_currentLevel))));
                    }
                    else {
                        m_levelXpLabel.text = string.Format("{0}/{1}", string.Format("{0:n0}", string.Format("{0:n0}", (xpLven + ExperienceManager.GetXpForLevel(m_currentLevel)))), string.Format("{0:n0}", (xpLven + ExperienceManager.GetXpForLevel(m_currentLevel))));                    
                    }
                    SetState(State.BAR_FILLING_DELAY); 
                }
                break;

            case State.BAR_FILLING_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) {
                    // A gained level goes through the ray, glow and bar-reset states, which lead
                    // back to BAR_FILLING. Otherwise the machine continues to the bonuses.
                    if (m_leveledUp) { SetState(State.LEVEL_UP_RAYS_APPEAR); }
                    else { SetState(State.LEVEL_DELAY_BEFORE_BONUSES); }
                }
                break;

            case State.LEVEL_UP_RAYS_APPEAR:
                // Logic for the level up rays coming out
                m_rayOne.alpha = Easing.Apply(0.0f, 0.5f, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_rayTwo.alpha = Easing.Apply(0.0f, 0.5f, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_rayOne.transform.localScale = Vector3.one * Easing.Apply(RAY_MIN_SCALE, RAY_MAX_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_QUADRATIC);
                m_rayTwo.transform.localScale = Vector3.one * Easing.Apply(RAY_MIN_SCALE, RAY_MAX_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_QUADRATIC);
                float fastRotation = Easing.Apply(RAY_MIN_ROTATION_FAST, RAY_MAX_ROTATION_FAST, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                float slowRotation = Easing.Apply(RAY_MIN_ROTATION_SLOW, RAY_MAX_ROTATION_SLOW, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_rayOne.transform.Rotate(new Vector3(0, 0, fastRotation));
                m_rayTwo.transform.Rotate(new Vector3(0, 0, -slowRotation));

                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_RAYS_APPEAR_DELAY); }
                break;

            case State.LEVEL_UP_RAYS_APPEAR_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_RAYS_SHOWING); }
                break;

            case State.LEVEL_UP_RAYS_SHOWING:
                // Logic for constant rotation of these level up rays
                m_rayOne.transform.Rotate(new Vector3(0, 0, RAY_MAX_ROTATION_FAST));
                m_rayTwo.transform.Rotate(new Vector3(0, 0, -RAY_MAX_ROTATION_SLOW));

                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_RAYS_SHOWING_DELAY); }
                break;

            case State.LEVEL_UP_RAYS_SHOWING_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_RAYS_DISAPPEAR); }
                break;

            case State.LEVEL_UP_RAYS_DISAPPEAR:
                // Logic for the level up rays going away
                m_rayOne.alpha = Easing.Apply(0.5f, 0.0f, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_QUADRATIC);
                m_rayTwo.alpha = Easing.Apply(0.5f, 0.0f, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_QUADRATIC);
                m_rayOne.transform.localScale = Vector3.one * Easing.Apply(RAY_MAX_SCALE, RAY_MIN_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_QUADRATIC);
                m_rayTwo.transform.localScale = Vector3.one * Easing.Apply(RAY_MAX_SCALE, RAY_MIN_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_QUADRATIC);
                fastRotation = Easing.Apply(RAY_MAX_ROTATION_FAST, RAY_MIN_ROTATION_FAST, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                slowRotation = Easing.Apply(RAY_MAX_ROTATION_SLOW, RAY_MIN_ROTATION_SLOW, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_rayOne.transform.Rotate(new Vector3(0, 0, fastRotation));
                m_rayTwo.transform.Rotate(new Vector3(0, 0, -slowRotation));

                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_RAYS_DISAPPEAR_DELAY); }
                break;

            case State.LEVEL_UP_RAYS_DISAPPEAR_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) {
                    // Rays are hidden only after the disappear delay. LEVEL_UP_RAYS_APPEAR shows
                    // them again on the next level-up.
                    NGUITools.SetActive(m_rayOne.gameObject, false);
                    NGUITools.SetActive(m_rayTwo.gameObject, false);
                    SetState(State.LEVEL_UP_GLOW_APPEAR);
                }
                break;

            case State.LEVEL_UP_GLOW_APPEAR:
                // Over 0.1 s the level label grows from scale 50 to 70 and blends from its
                // captured colour to white.
                m_levelLabel.transform.localScale = Vector3.one * Easing.Apply(CURRENT_LEVEL_MIN_SCALE, CURRENT_LEVEL_MAX_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_levelLabel.color = Easing.Apply(m_levelLabelOrigColor, Color.white, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);


                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_GLOW_APPEAR_DELAY); }
                break;

            case State.LEVEL_UP_GLOW_APPEAR_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_TEXT_GLOW_DISAPPEAR); }
                break;

            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR:
                // The label shrinks back to 50 and returns to its captured colour. Its text was
                // already changed to the next level when this state began.
                m_levelLabel.transform.localScale = Vector3.one * Easing.Apply(CURRENT_LEVEL_MAX_SCALE, CURRENT_LEVEL_MIN_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_levelLabel.color = Easing.Apply(Color.white, m_levelLabelOrigColor, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY); }
                break;

            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_BAR_GLOW_DISAPPEAR); }
                break;

            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR:
                // Logic for the bar getting its glow removed
                m_levelBar.fillAmount = Easing.Apply(1.0f, 0.0f, m_timer, STATE_DURATION[(int)m_state], EasingType.IN_OUT_QUADRATIC);

                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY); }
                break;

            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY:
                // Going back to BAR_FILLING repeats its setup, which checks m_leveledUp against
                // the now higher m_currentLevel. This loop runs the level-up sequence once per
                // level gained.
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.BAR_FILLING); }
                break;

            case State.LEVEL_DELAY_BEFORE_BONUSES:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.LEVEL_UP_UPDATE_BONUSES); }
                break;

            case State.LEVEL_UP_UPDATE_BONUSES:
                // Logic for if we leveled up more than once...
                m_crystalBonusLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentCrystalBonus, m_crystalBonus, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR));
                m_goldBonusLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentGoldBonus, m_goldBonus, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR));

                if (m_timer >= STATE_DURATION[(int)m_state]) {
                    m_currentGoldBonus = m_goldBonus;
                    m_currentCrystalBonus = m_crystalBonus;
                    SetState(State.LEVEL_UP_UPDATE_BONUSES_DELAY);
                }
                break;

            case State.LEVEL_UP_UPDATE_BONUSES_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.COINS_MOVE); }
                break;

            case State.COINS_MOVE:
                // Logic for making the coins fly into the gold area...
                if (m_goldBonus > 0) {
                    m_coinsTimer += Time.deltaTime;


                    m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentGold, m_currentGold + m_goldBonus, m_timer, COIN_FLIGHT_DURATION + m_coins.Length * COIN_SPAWN_TIME, EasingType.LINEAR)); 

                    // Leaves once every coin has been launched and none is still in flight.
                    // Otherwise it launches the next coin each time m_coinsTimer passes 0.125 s,
                    // so the first coin leaves 0.125 s after the state starts.
                    if (m_currentCoin >= m_coins.Length && m_activeCoins.Count <= 0) { SetState(State.COINS_MOVE_DELAY); }
                    else if (m_coinsTimer >= COIN_SPAWN_TIME && m_currentCoin < m_coins.Length) {
                        NGUITools.SetActive(m_coins[m_currentCoin].gameObject, true);
                        m_coins[m_currentCoin].alpha = 1.0f;
                        m_activeCoins.Add(new AnimatingCoin(m_coins[m_currentCoin], 0.0f));
                        m_currentCoin += 1;
                        m_coinsTimer = 0.0f;
                    }

                    // Landed flyers are collected and removed after the loop, because a List
                    // cannot be changed while foreach is going through it.
                    List<AnimatingCoin> removalList = new List<AnimatingCoin>();

                    foreach (AnimatingCoin coin in m_activeCoins) {
                        // A landed coin goes back to the template's local position and is hidden,
                        // ready for the next Show.
                        if (coin.time >= COIN_FLIGHT_DURATION) {
                            coin.coin.transform.localPosition = m_goldCoin.transform.localPosition;
                            NGUITools.SetActive(coin.coin.gameObject, false);
                            removalList.Add(coin);
                        }
                        else {
                            // Position eases from the template to the gold label over 0.5 s. Alpha
                            // fades once the coin is past 0.25 s; at 0.375 s it is halfway through
                            // the fade, so alpha is 0.5.
                            coin.time += Time.deltaTime;
                            coin.coin.transform.position = Easing.Apply(m_goldCoin.transform.position, m_topBar.m_totalGoldLabel.transform.position, coin.time, COIN_FLIGHT_DURATION, EasingType.IN_OUT_QUADRATIC);
                            if (coin.time >= COIN_FADE_START_TIME) {
                                coin.coin.alpha = Easing.Apply(1.0f, 0.0f, coin.time - COIN_FADE_START_TIME, COIN_FLIGHT_DURATION - COIN_FADE_START_TIME, EasingType.LINEAR);
                            }
                        }
                    }
                    foreach (AnimatingCoin coin in removalList) {
                        m_activeCoins.Remove(coin);
                    }
                }
                else SetState(State.COINS_MOVE_DELAY);

                break;

            case State.COINS_MOVE_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.CRYSTALS_MOVE); }
                break;

            case State.CRYSTALS_MOVE:
                // Logic for making crystals fly into the bank
                if (m_crystalBonus > 0) {
                    m_coinsTimer += Time.deltaTime;
                    m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", Easing.Apply(m_currentCrystals, m_currentCrystals + m_crystalBonus, m_timer, COIN_FLIGHT_DURATION + m_crystals.Length * COIN_SPAWN_TIME, EasingType.LINEAR));
                    if (m_currentCoin >= m_crystals.Length && m_activeCoins.Count <= 0) { SetState(State.CRYSTALS_MOVE_DELAY); }
                    else if (m_coinsTimer >= COIN_SPAWN_TIME && m_currentCoin < m_crystals.Length) {
                        NGUITools.SetActive(m_crystals[m_currentCoin].gameObject, true);
                        m_crystals[m_currentCoin].alpha = 1.0f;
                        m_activeCoins.Add(new AnimatingCoin(m_crystals[m_currentCoin], 0.0f));
                        m_currentCoin += 1;
                        m_coinsTimer = 0.0f;
                    }

                    List<AnimatingCoin> removalList = new List<AnimatingCoin>();

                    foreach (AnimatingCoin coin in m_activeCoins) {
                        if (coin.time >= COIN_FLIGHT_DURATION) {
                            coin.coin.transform.localPosition = m_crystal.transform.localPosition;
                            NGUITools.SetActive(coin.coin.gameObject, false);
                            removalList.Add(coin);
                        }
                        else {
                            coin.time += Time.deltaTime;
                            coin.coin.transform.position = Easing.Apply(m_crystal.transform.position, m_topBar.m_totalCrystalLabel.transform.position, coin.time, COIN_FLIGHT_DURATION, EasingType.IN_OUT_QUADRATIC);
                            if (coin.time >= COIN_FADE_START_TIME) {
                                coin.coin.alpha = Easing.Apply(1.0f, 0.0f, coin.time - COIN_FADE_START_TIME, COIN_FLIGHT_DURATION - COIN_FADE_START_TIME, EasingType.LINEAR);
                            }
                        }
                    }
                    foreach (AnimatingCoin coin in removalList) {
                        m_activeCoins.Remove(coin);
                    }
                }
                else SetState(State.CRYSTALS_MOVE_DELAY);
                break;

            case State.CRYSTALS_MOVE_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.ITEMS_UNLOCKED); }
                break;

            case State.ITEMS_UNLOCKED:
                // Logic for newly unlocked items appearing
                if (m_itemsUnlocked.gameObject.activeSelf) {
                    m_itemsUnlocked.localScale = Vector3.one * Easing.Apply(ITEMS_UNLOCKED_MAX_SCALE, 1.0f, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_CUBIC);
                }
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.ITEMS_UNLOCKED_DELAY); }
                break;

            case State.ITEMS_UNLOCKED_DELAY:
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.DONE); }
                break;

            case State.DONE:
                break;
        }
    }

    /// <summary>
    /// Records the new state, resets m_timer, then runs that state's one-time setup. The setups for
    /// ITEMS_UNLOCKED and ITEMS_UNLOCKED_DELAY can call SetState again, so one call can chain on to
    /// DONE.
    /// </summary>
    private void SetState(State state) {
        m_state = state;
        m_timer = 0.0f;

        switch (m_state) {
            case State.INITIAL:
                // Stops any sound still playing from a previous Show before the screen is reset.
                SoundManager.StopSound(audio);

                // Hide everything that should be hidden at first
                NGUITools.SetActive(m_titleSprite.gameObject, false);
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;


                NGUITools.SetActive(m_levelBarOverlay.gameObject, false);
                NGUITools.SetActive(m_rayOne.gameObject, false);
                NGUITools.SetActive(m_rayTwo.gameObject, false);
                NGUITools.SetActive(m_itemsUnlocked.gameObject, false);
                NGUITools.SetActive(m_facebookShare.gameObject, false);
                NGUITools.SetActive(m_twitterShare.gameObject, false);
                NGUITools.SetActive(m_everyplayShare.gameObject, false);
                // The report button is visible only when GameManager.DEBUG_ENABLED is set.
                NGUITools.SetActive(m_reportButton.gameObject, GameManager.DEBUG_ENABLED);

                NGUITools.SetActive(m_topBar.m_levelParent.gameObject, false);
                NGUITools.SetActive(m_topBar.m_battleNumberParent.gameObject, false);
                m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
                m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);

                // Setup stat values
                GunDong(0, m_battle.m_battleScore, 2, m_scoreLabel);
                GunDong(0, m_battle.m_battleKillCount, 2, m_enemiesKilledLabel);
                GunDong(0, m_battle.m_battleKillStreakMax, 2, m_killStreakLabel);
                // Battle number shown in the title: m_currentBattle after a loss, m_currentBattle
                // − 1 after a win. The review prompt, the stats event and the share text use the
                // same rule.
                string title = string.Format("{0} {1}", StringManager.Instance.GetString("GAME_OVER_TITLE"), (m_battle.m_isLost ? m_battle.m_currentBattle.ToString() : (m_battle.m_currentBattle - 1).ToString()));
                    
                // The coroutine is started by name, so this string must match the GuanQiaPlay
                // method name.
                StartCoroutine("GuanQiaPlay", title);

                // Check unlocks
                m_itemsBefore = m_armory.CheckUnlockedItems(ScreenArmory.Tabs.ALL);
                m_availableItems = m_armory.CheckAvailableItems(ScreenArmory.Tabs.ALL);
                NGUITools.SetActive(m_storeUpdates.gameObject, false);
                NGUITools.SetActive(m_storeUpdatesLabel.gameObject, false);

                // Setup XP bar and give player level & XP for battle
                m_oldXp = PlayerData.m_playerTotalXp;
                m_currentLevel = PlayerData.m_playerLevel;
                m_firstLevel = PlayerData.m_playerLevel;

                m_earnedXp = m_battle.m_battleXp;
                // The level becomes the level for the new total XP, and Mathf.Max never lets it
                // drop. Both values are then capped at level 100 and its XP. For example, if level
                // 5 has 1,500 XP and earns 700, the level for 2,200 XP becomes the new level.
                PlayerData.m_playerLevel = Mathf.Max(ExperienceManager.GetLevelForXp(PlayerData.m_playerTotalXp + m_earnedXp), PlayerData.m_playerLevel);
                PlayerData.m_playerTotalXp += m_earnedXp;                
                if (PlayerData.m_playerLevel >= 100) {
                    PlayerData.m_playerLevel = 100;
                }
                if (PlayerData.m_playerTotalXp >= ExperienceManager.GetXpForLevel(100)) {
                    PlayerData.m_playerTotalXp = ExperienceManager.GetXpForLevel(100);
                }

                m_levelLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("LEVEL"), m_currentLevel.ToString());
                I18NManager.instance.LocalizeLabel(m_levelLabel);
                // The bar starts at the pre-battle fraction of the current level. For example,
                // 1,500 XP with level 5 at 1,000 and level 6 at 2,000 gives 0.5.
                m_levelBar.fillAmount = (float)(m_oldXp - ExperienceManager.GetXpForLevel(m_currentLevel)) / (float)(ExperienceManager.GetXpForLevel(m_currentLevel + 1) - ExperienceManager.GetXpForLevel(m_currentLevel));
                m_levelXpLabel.text = string.Format("{0}/{1}", string.Format("{0:n0}", m_oldXp), string.Format("{0:n0}", ExperienceManager.GetXpForLevel(m_currentLevel + 1)));

                // Setup gold & crystal bonus stuff...
                m_currentGold = PlayerData.m_currencyGold;
                m_currentCrystals = PlayerData.m_currencyCrystals;

                // Set values for level up bonus labels
                
                if (m_battle.m_isLost) {
                    m_goldBonus = 0;
                }
                else if (!m_battle.m_battleIncremented && m_battle.m_currentBattle - 1 != 100) { // Current battle bonus            
                    m_goldBonus = PlayerData.m_TongJiGold + PlayerData.m_LianShaGold;
                }
                else {                                                                                          // Next battle bonus
                    m_goldBonus = PlayerData.m_TongJiGold + PlayerData.m_LianShaGold + ScoreManager.GetGoldBonusForBattle(m_battle.m_currentBattle - 2);
                }
                // Crystals follow the same condition as the gold battle bonus. They are 0 unless
                // that battle bonus also applies.
                m_crystalBonus = (m_battle.m_isLost || (!m_battle.m_battleIncremented && m_battle.m_currentBattle - 1 != 100)) ? 0 : ScoreManager.GetCrystalsBonusForBattle(m_battle.m_currentBattle - 2);
                
                // Give gold and crystal bonuses for battle
                PlayerData.m_currencyGold += m_goldBonus;
                PlayerData.m_currencyCrystals += m_crystalBonus;

                // Sends "Reward,<bonus>,<new total>" to the current Android activity's EarnedGold
                // method through the Unity player class.
                string reward = "Reward," + m_goldBonus.ToString() + "," + PlayerData.m_currencyGold.ToString();
                using (AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var jo = jc2.GetStatic<AndroidJavaObject>("currentActivity")) {
                    jo.Call("EarnedGold", reward);
                }

                // Look for level up bonuses
                for (int i = m_currentLevel; i < PlayerData.m_playerLevel; i++) {
                    PlayerData.m_currencyGold += ScoreManager.GetGoldBonusForLevel(i);
                    PlayerData.m_currencyCrystals += ScoreManager.GetCrystalsBonusForLevel(i);
                }

                // Battle 1's rewards are meant to be too low, so look for the NEW battle that you're about to fight...
                if (!m_battle.m_isLost && m_battle.m_currentBattle == 2 && PlayerData.m_currencyGold < BATTLE_1_MIN_GOLD) {
                    // For example, gold of 120 gives 500 − 120 + r = 380 + r, so the total ends at
                    // 500 + r. Adding it to m_goldBonus puts it in the label and the count-up.
                    int additionalGold = BATTLE_1_MIN_GOLD - PlayerData.m_currencyGold + Random.Range(BATTLE_EXPLICIT_GOLD_MIN, BATTLE_EXPLICIT_GOLD_MAX);
                    PlayerData.m_currencyGold += additionalGold;
                    m_goldBonus += additionalGold;
                }

                // Save and update stats...
                PlayerData.Save();
                if (m_firstLevel != PlayerData.m_playerLevel) {
                    EventManager.RaiseOnPlayerLevelUp();
                }
                EventManager.RaiseOnBattleOverStatsUpdated(m_battle, m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1, !m_battle.m_isLost, !(m_firstLevel == PlayerData.m_playerLevel));

                // The current and target bonuses are equal here, so LEVEL_UP_UPDATE_BONUSES moves
                // the labels only if level bonuses are added.
                m_currentGoldBonus = m_goldBonus;
                m_currentCrystalBonus = m_crystalBonus;
                
                 m_goldBonusLabel.text = string.Format("{0:n0}", m_goldBonus);
                 m_crystalBonusLabel.text = string.Format("{0:n0}", m_crystalBonus);
                

                // Hide gold & crystal coins
                foreach (UISprite coin in m_coins) {
                    NGUITools.SetActive(coin.gameObject, false);
                }
                foreach (UISprite crystal in m_crystals) {
                    NGUITools.SetActive(crystal.gameObject, false);
                }
                break;

            case State.TRANSITION_IN:
                // No real setup to do for this state at the moment
                break;

            case State.TRANSITION_IN_DELAY:
                // Hide the overlay, because we're done with the transition in state
                NGUITools.SetActive(m_overlay.gameObject, false);
                break;

            case State.TITLE_APPEARS:
                // Setup title label and sprite
                m_titleSprite.spriteName = m_battle.m_isLost ? "fail_sprite" : "victory_sprite";
                m_titleSprite.MakePixelPerfect();
                if (m_titleMinScale == -1.0f) {
                    m_titleMinScale = m_titleSprite.transform.parent.localScale.y;
                }
                NGUITools.SetActive(m_titleSprite.gameObject, true);
                SoundManager.PlaySound(audio, TITLE_STAMP_SOUND_ID, false, false);
                break;

            case State.TITLE_APPEARS_DELAY:
                // Asks ReviewManager about a review prompt with the battle number and a won flag,
                // once the title has landed.
                ReviewManager.ShowReviewPrompt(m_battle.m_isLost ? m_battle.m_currentBattle : m_battle.m_currentBattle - 1, !m_battle.m_isLost);
                break;

            case State.BAR_FILLING:
                // A further level is still due, so the bar fills to the end. On the final pass the
                // end is the real total XP as a fraction of the current level.
                if (PlayerData.m_playerLevel > m_currentLevel) {
                    m_leveledUp = true;
                    m_endFill = 1.0f;
                }
                else {
                    m_leveledUp = false;
                    m_endFill = (float)(PlayerData.m_playerTotalXp - ExperienceManager.GetXpForLevel(m_currentLevel)) / (float)(ExperienceManager.GetXpForLevel(m_currentLevel + 1) - ExperienceManager.GetXpForLevel(m_currentLevel));
                }
                m_startFill = (float)(m_oldXp - ExperienceManager.GetXpForLevel(m_currentLevel)) / (float)(ExperienceManager.GetXpForLevel(m_currentLevel + 1) - ExperienceManager.GetXpForLevel(m_currentLevel));
                // Scales the 1 s table entry by the part of the bar to fill, so fill speed stays
                // the same across passes.
                m_barFillDuration = STATE_DURATION[(int)m_state] * (m_endFill - m_startFill);
                SoundManager.PlaySound(audio, XP_RAISING_SOUND_ID, true, false);
                break;

            case State.BAR_FILLING_DELAY:
                SoundManager.StopSound(audio);
                break;

            case State.LEVEL_UP_RAYS_APPEAR:
                NGUITools.SetActive(m_rayOne.gameObject, true);
                NGUITools.SetActive(m_rayTwo.gameObject, true);
                m_rayOne.alpha = 0.0f;
                m_rayTwo.alpha = 0.0f;
                // Sets m_CurrentTiLi to the final player level + 11 on every level-up pass. For
                // example, final level 6 gives 17.
                PlayerData.m_CurrentTiLi = PlayerData.m_playerLevel + 11;		//升级加体力

                // Loads the effect prefab from Resources, resets its sprite animations and makes
                // its sprites pixel perfect. It is then placed at this screen's origin at unit
                // scale and destroyed after 2 s.
                GameObject tiao = Instantiate(Resources.Load("Menus/OSFS/LevelUpOsf")) as GameObject;
                UISpriteAnimation[] animations = tiao.transform.GetComponentsInChildren<UISpriteAnimation>();
                for (int i = 0; i < animations.Length; i++) {
                    animations[i].Reset();
                }
                UISprite[] sprites = tiao.transform.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprites.Length; i++) {
                    sprites[i].MakePixelPerfect();
                }
                tiao.transform.parent = transform;
                tiao.transform.localPosition = new Vector3(0, 0, 0);
                tiao.transform.localScale = new Vector3(1, 1, 1);
                Destroy(tiao, 2f);
                
                // Passes the final player level, as a string, to the current Android activity's
                // SetPlayerData method.
                using (AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var jo = jc2.GetStatic<AndroidJavaObject>("currentActivity")) {
                    jo.Call("SetPlayerData", PlayerData.m_playerLevel.ToString());
                }

                SoundManager.PlaySound(audio, LEVELUP_STAMP_SOUND_ID, false, false);
                break;

            case State.LEVEL_UP_RAYS_APPEAR_DELAY:
                //停一会
                break;

            case State.LEVEL_UP_RAYS_SHOWING:
                // Rays stay at half alpha while they spin at constant speed.
                m_rayOne.alpha = 0.5f;
                m_rayTwo.alpha = 0.5f;
                break;

            case State.LEVEL_UP_RAYS_SHOWING_DELAY:
                break;

            case State.LEVEL_UP_RAYS_DISAPPEAR:
                break;

            case State.LEVEL_UP_RAYS_DISAPPEAR_DELAY:
                break;

            case State.LEVEL_UP_GLOW_APPEAR:
                // Copies the label's current colour so the glow states can return to it.
                m_levelLabelOrigColor = new Color(m_levelLabel.color.r, m_levelLabel.color.g, m_levelLabel.color.b, m_levelLabel.color.a);
                break;

            case State.LEVEL_UP_GLOW_APPEAR_DELAY:
                break;

            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR:
                // The text switches to the next level at the start of the shrink-back, while the
                // label is still white and enlarged.
                m_levelLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("LEVEL"), (m_currentLevel + 1).ToString());
                I18NManager.instance.LocalizeLabel(m_levelLabel);
                break;

            case State.LEVEL_UP_TEXT_GLOW_DISAPPEAR_DELAY:
                break;

            case State.LEVEL_UP_UPDATE_BONUSES:
                // Look for level up bonuses
                for (int i = m_firstLevel; i < PlayerData.m_playerLevel; i++) {
                    m_goldBonus += ScoreManager.GetGoldBonusForLevel(i);
                    m_crystalBonus += ScoreManager.GetCrystalsBonusForLevel(i);
                }
                if (PlayerData.m_playerLevel > m_firstLevel) {
                    SoundManager.PlaySound(audio, GOLD_PULSE_EFFECT_SOUND_ID, false, false);
                }
                break;

            case State.LEVEL_UP_UPDATE_BONUSES_DELAY:
                break;

            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR:
                // Moves the displayed level up one and sets m_oldXp to that level's start XP, so
                // the next BAR_FILLING starts from an empty bar.
                m_currentLevel++;
                m_oldXp = ExperienceManager.GetXpForLevel(m_currentLevel);
                m_levelXpLabel.text = string.Format("{0}/{1}", string.Format("{0:n0}", 0), string.Format("{0:n0}", ExperienceManager.GetXpForLevel(m_currentLevel + 1)));
               
                break;

            case State.LEVEL_UP_BAR_GLOW_DISAPPEAR_DELAY:
                break;

            case State.COINS_MOVE:
                // Setup gold coins flyin
                m_coinsTimer = 0.0f;
                m_currentCoin = 0;
                
                m_activeCoins = new List<AnimatingCoin>();
                if (m_goldBonus > 0) {
                    SoundManager.PlaySound(audio, GOLD_RISING_EFFECT_SOUND_ID, true, false);
                }
                break;

            case State.COINS_MOVE_DELAY:
                SoundManager.StopSound(audio);
                break;

            case State.CRYSTALS_MOVE:
                // Setup crystal coins flyin
                m_coinsTimer = 0.0f;
                m_currentCoin = 0;
                m_activeCoins = new List<AnimatingCoin>();
                if (m_crystalBonus > 0) {
                    SoundManager.PlaySound(audio, CRYSTAL_RISING_EFFECT_SOUND_ID, true, false);
                }
                break;

            case State.CRYSTALS_MOVE_DELAY:
                SoundManager.StopSound(audio);
                break;

            case State.ITEMS_UNLOCKED:
                // After a loss, enables the m_TP_QiangHuaTiShi tween here, once the coin and
                // crystal states are over.
                if (m_battle.m_isLost) { m_TP_QiangHuaTiShi.enabled = true; }

                // Logic for figuring out # of newly unlocked items and displaying those...
                m_itemsAfter = m_armory.CheckUnlockedItems(ScreenArmory.Tabs.ALL);
                m_availableItems = m_armory.CheckAvailableItems(ScreenArmory.Tabs.ALL);
                NGUITools.SetActive(m_storeUpdates.gameObject, false);
                NGUITools.SetActive(m_storeUpdatesLabel.gameObject, false);
                // The unlock panel shows only when more items are unlocked than before the
                // rewards. Otherwise the machine skips straight to DONE.
                if (m_itemsAfter > m_itemsBefore) { 
                    NGUITools.SetActive(m_itemsUnlocked.gameObject, true); 
                }
                else {
                    SetState(State.DONE);
                }
                break;

            case State.ITEMS_UNLOCKED_DELAY:
                // With this state's 0 duration and m_timer just reset to 0, the check passes at
                // once and DONE is entered inside this setup.
                if (m_timer >= STATE_DURATION[(int)m_state]) { SetState(State.DONE); }
                break;

            case State.DONE:
                // Show all the correct stuff once done with this screen
                NGUITools.SetActive(m_facebookShare.gameObject, !m_battle.m_isLost && PlayerData.m_socialNetworksEnabled);
                break;
        }
    }

    /// <summary>
    /// Clears the label, then appends one character every 0.15 s. A 10-character title takes 1.5 s
    /// to appear in full.
    /// </summary>
    private IEnumerator GuanQiaPlay(string title) {
        m_titleLabel.text = null;
        for (int i = 0; i < title.Length; i++) {
            m_titleLabel.text += title[i];
            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Dispatches on the clicked object's name, so scene button names must match these strings.
    /// </summary>
    public override void OnClick(GameObject button) {
        base.OnClick(button);

        // Continue and QueDingQiangHuaButton both leave the screen, and the second first stops its
        // tween. The target is the promotion screen if one is available, otherwise the armory's
        // "Upgrades" tab with a store-opened event.
        if (button.name == "ButtonContinue" || button.name == "QueDingQiangHuaButton") {
            if (button.name == "QueDingQiangHuaButton") {
                m_TP_QiangHuaTiShi.enabled = false;
                m_TP_QiangHuaTiShi.Reset();
            }
            if (GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null) {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenPromotion");
            }
            else {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenArmory", "Upgrades");
                EventManager.RaiseOnOpenedStore(GetType().ToString());
            }
        }
        else if (button.name == "CloseTiShi") {
            // Closes the m_TP_QiangHuaTiShi panel by stopping and resetting its tween.
            m_TP_QiangHuaTiShi.enabled = false;
            m_TP_QiangHuaTiShi.Reset();
        }
        else if (button.name == "CloseTuLiBao") {
            // Closes that offer by stopping and resetting its tween and hiding the shared offer
            // panel.
            m_TP_TuLiBaoTiShi.enabled = false;
            m_TP_TuLiBaoTiShi.Reset();
            m_LiBaoGameObject.SetActiveRecursively(false);
        }
        else if (button.name == "CloseHuoLiBao") {
            m_TP_HuoLiBaoTiShi.enabled = false;
            m_TP_HuoLiBaoTiShi.Reset();
            m_LiBaoGameObject.SetActiveRecursively(false);
        }
        else if (button.name == "MaiHuoLiBaoButton") {
            // Starts a purchase through the current Android activity's MainBuy method, passing a
            // product identifier string.
            using (AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var jo = jc2.GetStatic<AndroidJavaObject>("currentActivity")) {
                jo.Call("MainBuy", "com.jalrerix.Romans.HuoLiBao");
            }
        }
        else if (button.name == "MaiTuLiBaoButton") {
            using (AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var jo = jc2.GetStatic<AndroidJavaObject>("currentActivity")) {
                jo.Call("MainBuy", "com.jalrerix.Romans.TuLiBao");
            }
        }
        //TopBarCrystalsButton , TopBarGoldButton
        else if (button.name == "TopBarCrystalsButton" || button.name == "TopBarGoldButton") {
            // The top-bar currency buttons leave the same way as continue, but open the armory's
            // "Gold" tab.
            if (GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null) {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenPromotion");
            }
            else {
                NGUITools.SetActive(m_overlay.gameObject, true);
                m_overlay.alpha = 1.0f;
                m_menuManager.SetScreen("ScreenArmory", "Gold");
                EventManager.RaiseOnOpenedStore(GetType().ToString());
            }
        }
        else if (button.name == "ButtonReport") {
            (FindObjectOfType(typeof(UserReport)) as UserReport).SendEmail();
        }
        else if (button.name == "ButtonFacebookShare") {
            string caption = StringManager.Instance.GetString("FACEBOOK_MESSAGE_TITLE");
            string description = StringManager.Instance.GetString("FACEBOOK_MESSAGE_BODY");
            description = description.Replace("{battle_num}", m_battle.m_isLost ? m_battle.m_currentBattle.ToString() : (m_battle.m_currentBattle - 1).ToString());
            description = description.Replace("{score}", m_scoreLabel.text);
            string link = StringManager.Instance.GetString("FACEBOOK_MESSAGE_LINK");
            string imageURL = StringManager.Instance.GetString("FACEBOOK_MESSAGE_IMAGE");
        }
        else if (button.name == "ButtonTwitterShare") {
            string text = StringManager.Instance.GetString("TWITTER_MESSAGE_TEXT");
            text = text.Replace("{battle_num}", m_battle.m_isLost ? m_battle.m_currentBattle.ToString() : (m_battle.m_currentBattle - 1).ToString());
            text = text.Replace("{score}", m_scoreLabel.text);
            string imageURL = StringManager.Instance.GetString("TWITTER_MESSAGE_IMAGE");
        }
        else if(button.name == "ButtonEveryplay") {
        }
    }


    /// <summary>
    /// Pairs a flyer sprite with its elapsed flight time. As a class, its time field can be changed
    /// inside the foreach loops in Update, and the change persists.
    /// </summary>
    public class AnimatingCoin {
        public UISprite coin;
        public float time;
        public AnimatingCoin(UISprite coin, float time){
            this.coin = coin;
            this.time = time;
        }
    };


    /// <summary>
    /// 滚动函数
    /// </summary>
    /// <param name="fromNum">起始数字</param>
    /// <param name="toNum">输出数字</param>
    /// <param name="useTime">滚动使用的时间 (秒)</param>
    /// <param name="obj">要被滚动的文字对象</param>
    private void GunDong(int fromNum,int toNum,float useTime,UILabel obj) {
        // Queues a count-up: the label goes from fromNum to toNum over useTime seconds. useTime is
        // the divisor in Update_GunDongCtrl, so it should be above zero.
        m_FromNumList.Add(fromNum);
        m_ToNumList.Add(toNum);
        m_GunDongTimer.Add(useTime);
        m_GunDongTimer2.Add(useTime);
        m_GunDongObj.Add(obj);
    }
    /// <summary>
    /// Counts each entry's timer down, clamps it at 0, and writes the interpolated value to its
    /// label with thousands separators.
    /// </summary>
    void Update_GunDongCtrl() {
        for (int i = 0; i < m_GunDongTimer.Count; i++) {
            m_GunDongTimer[i] -= Time.deltaTime;
            m_GunDongTimer[i] = m_GunDongTimer[i] < 0 ? 0 : m_GunDongTimer[i];
            // The fraction is the elapsed part of the full duration. For example, 0 to 1,234 over
            // 2 s, after 0.5 s, gives (2 − 1.5) / 2 = 0.25, so Lerp returns 308.5 and the cast
            // shows 308.
            int m_Num = (int)Mathf.Lerp(m_FromNumList[i], m_ToNumList[i], (m_GunDongTimer2[i] - m_GunDongTimer[i]) / m_GunDongTimer2[i]);
            m_GunDongObj[i].text = string.Format("{0:n0}", m_Num);
            // At 0 the label has just shown exactly toNum. The entry is then removed from all five
            // lists, and i-- re-checks the index that the next entry has moved into.
            if (m_GunDongTimer[i] == 0) {
                m_FromNumList.RemoveAt(i);
                m_ToNumList.RemoveAt(i);
                m_GunDongTimer.RemoveAt(i);
                m_GunDongTimer2.RemoveAt(i);
                m_GunDongObj.RemoveAt(i);
                i--;
            }
        }

    }
}
