/*
 * Plays a timed pickup overlay built from up to five optional named child animators: Icon,
 * Backdrop, Rays, Rays2 and Vignette. Show stamps the start time and runs ShowEnter. Update then
 * polls Time.time against offsets from that one timestamp and steps through ENTER, ENTER_LATE,
 * IDLE and EXIT, each step starting new fades, scales or rotations, until ShowFinish hides
 * everything and resets both state fields to NONE. Hide and Signal only restamp the time and
 * change the sequence, and Update advances only the SHOW sequence. Battle start and end, and the
 * base class's main menu handler, cut the overlay off through HideImmidiately.
 */
using UnityEngine;

/// <summary>
/// Base Pickup Overlay State Functionality
/// This is the base class for any other OSF animator
/// </summary>
public class BasePickupOSF : BaseOSF
{
	/// <summary>
	/// Which request is active; Update animates only SHOW.
	/// </summary>
	public enum PickupOSFSequence
    {
        NONE,
        SHOW,
        SIGNAL,
        HIDE
    }

	/// <summary>
	/// Steps of the SHOW sequence in the order Update walks them; NONE means idle or finished.
	/// </summary>
	public enum PickupOSFState
    {
        NONE,
        ENTER,
        ENTER_LATE,
        IDLE,
        EXIT
    }
    
    #region Properties

    /// <summary>
    /// Shared origin for all thresholds; each step is tested against start time plus an absolute
    /// offset, not against when the previous step began.
    /// </summary>
    protected float m_sequence_start_time;
    public PickupOSFSequence m_sequence;
    public PickupOSFState m_state;
    
    /// <summary>
    /// Offsets from m_sequence_start_time: the enter settle starts at 0.23 s, ShowExit at 1.5 s and
    /// ShowFinish at 2.5 s. IDLE is reached at 0.33 s, because ENTER_LATE waits SHOW_ENTER_TIME
    /// plus 0.1 s.
    /// </summary>
    private const float SHOW_ENTER_TIME     = 0.23f;
    private const float SHOW_IDLE_TIME      = 1.5f;
    private const float SHOW_EXIT_TIME      = 2.5f;

    /// <summary>
    /// Going by the constants passed in each position, animator calls here and below take start,
    /// end, duration, delay, easing and loop count, followed by two booleans.
    /// </summary>
    private const float ICON_SHOW_ALPHA_START  = 0f;
    private const float ICON_SHOW_ALPHA_END    = 1f;
    private const float ICON_SHOW_ALPHA_TIME   = 0.2f;
    private const EasingType ICON_SHOW_ALPHA_EASING = EasingType.LINEAR;

    private const float ALL_SHOW_SCALE_TIME   = 0.23f;
    private const EasingType ALL_SHOW_SCALE_EASING = EasingType.LINEAR;

    private const float RAYS_SHOW_ROTATE_START = 0f;
    private const float RAYS_SHOW_ROTATE_END   = -90f;
    private const int   RAYS_SHOW_ROTATE_LOOPS = 1;
    private const float RAYS_SHOW_ROTATE_TIME  = 3.4f;
    private const EasingType RAYS_SHOW_ROTATE_EASING = EasingType.LINEAR;

    private const float VIGNETTE_SHOW_ALPHA_DELAY = 0.1f;
    private const float VIGNETTE_SHOW_ALPHA_START = 0.0f;
    private const float VIGNETTE_SHOW_ALPA_END    = 0.5f;
    private const float VIGNETTE_SHOW_ALPHA_TIME  = 0.2f;
    private const EasingType VIGNETTE_SHOW_ALPHA_EASING = EasingType.LINEAR;

    private const float VIGNETTE_IDLE_SCALE       = 1.1f;
    private const float VIGNETTE_IDLE_SCALE_TIME  = 0.25f;
    private const int   VIGNETTE_IDLE_LOOPS       = 1;
    private const EasingType VIGNETTE_IDLE_EASING = EasingType.LINEAR;

    private const float ICON_HIDE_ALPHA_DELAY    = 0.1f;
    
    private const float ALL_HIDE_ALPHA_TIME      = 0.25f;
    private const EasingType ALL_HIDE_ALPHA_EASING = EasingType.LINEAR;
    #endregion

    #region Unity Loop

    /// <summary>
    /// May be called again mid-sequence; it restamps the time and reruns ShowEnter, restarting from
    /// ENTER.
    /// </summary>
    public override void Show()
    {
        base.Show();
        m_sequence_start_time = Time.time;
        m_sequence = PickupOSFSequence.SHOW;
        ShowEnter();
    }

    /// <summary>
    /// Battle and pause events stay subscribed for the object's whole lifetime, not just while it
    /// is enabled, so a battle hides the overlay even when it is disabled; the base class handles
    /// the OSF events in OnEnable and OnDisable.
    /// </summary>
    public  void Awake()
    {
        // Register for events
        EventManager.OnBattleStarted            += OnBattleStarted;
        EventManager.OnBattleOver               += OnBattleOver;
        EventManager.OnGamePaused               += OnGamePaused;
    }

    public void OnDestroy()
    {
        // De-register for events
        EventManager.OnBattleStarted -= OnBattleStarted;
        EventManager.OnBattleOver -= OnBattleOver;
        EventManager.OnGamePaused -= OnGamePaused;
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Only restamps the time and sets HIDE; because Update ignores any sequence but SHOW, no
    /// further step of a running show executes, including the hide in ShowFinish.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        m_sequence_start_time = Time.time;
        m_sequence = PickupOSFSequence.HIDE;
    }

    /// <summary>
    /// Same as Hide but sets SIGNAL; this class adds no signal animation.
    /// </summary>
    public override void Signal()
    {
        base.Signal();
        m_sequence_start_time = Time.time;
        m_sequence = PickupOSFSequence.SIGNAL;
    }

    public override void Update()
    {
        // Each frame moves at most one step, and only once the elapsed time passes that step's
        // offset.
        if (m_sequence == PickupOSFSequence.SHOW)
        {
            switch( m_state )
            {
                case PickupOSFState.ENTER:
                    // At 0.23 s the icon's grow from zero to 1.1x has finished, so it now settles
                    // from 1.1x to 0.9x over 0.1 s.
                    if( Time.time > m_sequence_start_time + SHOW_ENTER_TIME)
                    {
                        if( m_osf_components.ContainsKey("Icon") )
                        {
                            m_osf_components["Icon"].Scale( 
                                                            m_osf_components["Icon"].m_start_scale * 1.1f,
                                                            m_osf_components["Icon"].m_start_scale * 0.9f, 
                                                            0.1f, 
                                                            0f, 
                                                            EasingType.LINEAR, 
                                                            1,
                                                            false, 
                                                            false);
                        }
                        // Switching to ENTER_LATE immediately stops the settle from being
                        // restarted on later frames.
                        m_state = PickupOSFState.ENTER_LATE;
                    }
                    break;
                case PickupOSFState.ENTER_LATE:
                    // 0.23 + 0.1 = 0.33 s, the end of the settle animation.
                    if( Time.time > m_sequence_start_time + SHOW_ENTER_TIME + 0.1f )
                    {
                        ShowIdle();
                    }
                    break;
                case PickupOSFState.IDLE:
                    // Compared against the sequence start, so exit begins 1.5 s after Show, about
                    // 1.17 s after IDLE began.
                    if( Time.time > m_sequence_start_time + SHOW_IDLE_TIME)
                    {
                        ShowExit();
                    }
                    break;
                case PickupOSFState.EXIT:
                    // By 2.5 s, the exit fades (0.25 s, the icon's delayed by 0.1 s) and the 0.5 s
                    // scales started at 1.5 s have had time to end.
                    if( Time.time > m_sequence_start_time + SHOW_EXIT_TIME)
                    {
                        ShowFinish();
                    }
                    break;
            }
        }
    }

    #endregion

    #region Internal

    /// <summary>
    /// Starts every enter animation at once and sets ENTER; components missing from the dictionary
    /// are skipped, so a prefab may omit any of them.
    /// </summary>
    protected virtual void ShowEnter()
    {
        if( m_osf_components.ContainsKey("Icon") )
        {
            // The icon grows from nothing to 1.1x its start scale in 0.23 s while fading in over
            // 0.2 s, overshooting so Update can settle it back.
            m_osf_components["Icon"].Scale( Vector3.zero, 
                                            m_osf_components["Icon"].m_start_scale * 1.1f, 
                                            ALL_SHOW_SCALE_TIME, 
                                            0f, 
                                            EasingType.LINEAR, 
                                            1,
                                            false, 
                                            false);
            m_osf_components["Icon"].Fade(  ICON_SHOW_ALPHA_START,     
                    ICON_SHOW_ALPHA_END,     
                    ICON_SHOW_ALPHA_TIME, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
        }
        
        if( m_osf_components.ContainsKey("Backdrop") )
        {
            // The backdrop grows only to 0.8x its start scale.
            m_osf_components["Backdrop"].Scale( Vector3.zero, 
                                                m_osf_components["Backdrop"].m_start_scale * 0.8f, 
                                                ALL_SHOW_SCALE_TIME, 
                                                0f, 
                                                EasingType.LINEAR, 
                                                1,
                                                false, 
                                                false);
            m_osf_components["Backdrop"].Fade(  0f,     
                    1f,     
                    0.2f, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
        }
        
        if( m_osf_components.ContainsKey("Rays") )
        {
            // Rays expand from 0.6x to 1.2x over 2 s, fade in only to half alpha and turn a
            // quarter turn, 0 to -90 degrees, over 3.4 s.
            m_osf_components["Rays"].Scale(     m_osf_components["Rays"].m_start_scale * 0.6f,
                                                m_osf_components["Rays"].m_start_scale * 1.2f, 
                                                2f, 
                                                0f, 
                                                EasingType.LINEAR, 
                                                1,
                                                false, 
                                                false);

            m_osf_components["Rays"].Fade(  0f,     
                    0.5f,     
                    0.2f, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
            
            m_osf_components["Rays"].Rotate(   RAYS_SHOW_ROTATE_START,     
                    RAYS_SHOW_ROTATE_END,     
                     RAYS_SHOW_ROTATE_TIME, 
                    0f,         
                    EasingType.LINEAR, 
                    RAYS_SHOW_ROTATE_LOOPS,      
                    false, 
                    false);
        }

        if( m_osf_components.ContainsKey("Rays2") )
        {
            // Rays2 repeats the Rays scale and fade but takes 6 s for the same quarter turn, so
            // the two layers turn at different speeds.
            m_osf_components["Rays2"].Scale(    m_osf_components["Rays2"].m_start_scale * 0.6f,
                                                m_osf_components["Rays2"].m_start_scale * 1.2f,
                                                2f, 
                                                0f, 
                                                EasingType.LINEAR, 
                                                1,
                                                false, 
                                                false);
            
            m_osf_components["Rays2"].Fade(  0f,     
                    0.5f,     
                    0.2f, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
            
            m_osf_components["Rays2"].Rotate(  0f,     
                    -90f,     
                    6f, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
        }
        
        if( m_osf_components.ContainsKey("Vignette") )
        {
            // The vignette fades to half alpha after a 0.1 s delay and finishes at 0.3 s, just
            // before ShowIdle fades it out.
            m_osf_components["Vignette"].Fade(  VIGNETTE_SHOW_ALPHA_START,     
                    VIGNETTE_SHOW_ALPA_END,     
                    VIGNETTE_SHOW_ALPHA_TIME, 
                    VIGNETTE_SHOW_ALPHA_DELAY,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
        }
        m_state = PickupOSFState.ENTER;
    }

    /// <summary>
    /// Called at 0.33 s; fades the vignette from 0.5 back to 0 over 0.4 s.
    /// </summary>
    protected virtual void ShowIdle()
    {
        if( m_osf_components.ContainsKey("Vignette") )
        {
            m_osf_components["Vignette"].Fade(  0.5f,     
                    0f,     
                    0.4f, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
        }
        
        m_state = PickupOSFState.IDLE;
    }

    /// <summary>
    /// Called at 1.5 s. Each fade starts from the alpha the enter step ended on (1 for the icon and
    /// backdrop, 0.5 for the rays), so there is no jump.
    /// </summary>
    protected virtual void ShowExit()
    {
        if( m_osf_components.ContainsKey("Icon") )
        {
            m_osf_components["Icon"].Fade(  1f,     
                                                0f,     
                                                ALL_HIDE_ALPHA_TIME, 
                                                ICON_HIDE_ALPHA_DELAY,         
                                                EasingType.LINEAR, 
                                                1,      
                                                false, 
                                                false);
            // The icon shrinks from 0.9x, where the settle ended, to 0.5x.
            m_osf_components["Icon"].Scale(     m_osf_components["Icon"].m_start_scale * 0.9f, 
                                                m_osf_components["Icon"].m_start_scale * 0.5f,
                                                0.5f,
                                                0f,
                                                EasingType.LINEAR,
                                                1,
                                                false,
                                                false);
        }

        if( m_osf_components.ContainsKey("Backdrop") )
        {
            m_osf_components["Backdrop"].Fade(  1f,     
                                                0f,     
                                                ALL_HIDE_ALPHA_TIME, 
                                                0f,         
                                                EasingType.LINEAR, 
                                                1,      
                                                false, 
                                                false);
            // The backdrop shrinks from its current local scale, not its stored start scale, to
            // half of that value.
            m_osf_components["Backdrop"].Scale( m_osf_components["Backdrop"].transform.localScale, 
                                                m_osf_components["Backdrop"].transform.localScale * 0.5f,
                                                0.5f,
                                                0f,
                                                EasingType.LINEAR,
                                                1,
                                                false,
                                                false);
        }
        
        if( m_osf_components.ContainsKey("Rays") )
        {
            m_osf_components["Rays"].Fade(  0.5f,     
                    0f,     
                    ALL_HIDE_ALPHA_TIME, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
        }
        
        if( m_osf_components.ContainsKey("Rays2") )
        {
            m_osf_components["Rays2"].Fade(  0.5f,     
                    0f,     
                    ALL_HIDE_ALPHA_TIME, 
                    0f,         
                    EasingType.LINEAR, 
                    1,      
                    false, 
                    false);
        }
        m_state = PickupOSFState.EXIT;
    }

    /// <summary>
    /// Hides every component present and resets both fields, which stops Update until the next
    /// Show.
    /// </summary>
    protected virtual void ShowFinish()
    {
        if( m_osf_components.ContainsKey("Icon") )
        {
            m_osf_components["Icon"].Hide();
        }

        if( m_osf_components.ContainsKey("Backdrop") )
        {
            m_osf_components["Backdrop"].Hide();
        }

        if( m_osf_components.ContainsKey("Rays") )
        {
            m_osf_components["Rays"].Hide();
        }

        if( m_osf_components.ContainsKey("Rays2") )
        {
            m_osf_components["Rays2"].Hide();
        }

        if( m_osf_components.ContainsKey("Vignette") )
        {
            m_osf_components["Vignette"].Hide();
        }
        m_state = PickupOSFState.NONE;
        m_sequence = PickupOSFSequence.NONE;
    }

    /// <summary>
    /// Same hide and reset as ShowFinish, but usable at any step; it relies on the dictionary built
    /// in base Start.
    /// </summary>
    public override void HideImmidiately()
    {
        base.HideImmidiately();
        if( m_osf_components.ContainsKey("Icon") )
        {
            m_osf_components["Icon"].Hide();
        }
        
        if( m_osf_components.ContainsKey("Backdrop") )
        {
            m_osf_components["Backdrop"].Hide();
        }
        
        if( m_osf_components.ContainsKey("Rays") )
        {
            m_osf_components["Rays"].Hide();
        }
        
        if( m_osf_components.ContainsKey("Rays2") )
        {
            m_osf_components["Rays2"].Hide();
        }
        
        if( m_osf_components.ContainsKey("Vignette") )
        {
            m_osf_components["Vignette"].Hide();
        }
        m_state = PickupOSFState.NONE;
        m_sequence = PickupOSFSequence.NONE;
    }
    #endregion

    #region Private Internal

    /// <summary>
    /// Toggles each present component's GameObject active flag directly, instead of going through
    /// the animators' Hide.
    /// </summary>
    private void EnableVisuals( bool enable )
    {
        if( m_osf_components.ContainsKey("Icon") )
        {
            m_osf_components["Icon"].gameObject.SetActive(enable);
        }
        if( m_osf_components.ContainsKey("Backdrop") )
        {
            m_osf_components["Backdrop"].gameObject.SetActive(enable);
        }
        if( m_osf_components.ContainsKey("Rays") )
        {
            m_osf_components["Rays"].gameObject.SetActive(enable);
        }
        if( m_osf_components.ContainsKey("Rays2") )
        {
            m_osf_components["Rays2"].gameObject.SetActive(enable);
        }
        if( m_osf_components.ContainsKey("Vignette") )
        {
            m_osf_components["Vignette"].gameObject.SetActive(enable);
        }
    }

    #endregion

    #region Callbacks

    private void OnBattleStarted( BattleManager b )
    {
        HideImmidiately();
    }
    
    private void OnBattleOver( BattleManager b )
    {
        HideImmidiately();
    }
    
    private void OnGamePaused( bool pause )
    {
    }

    #endregion
}
