using UnityEngine;

/// <summary>
/// Scene references for one capsule of the mana bar.
/// </summary>
public class ManaCapsule
{
	public Transform parent; 
	public UIFilledSprite fill;
	public UISprite background; 
	public UISprite overlay; 
	public UISprite redOverlay; 
	
	public ManaCapsule(Transform parent, UIFilledSprite fill, UISprite background, UISprite overlay, UISprite redOverlay)
	{
		this.parent = parent; 
		this.fill = fill; 
		this.background = background;
		this.overlay = overlay; 
		this.redOverlay = redOverlay; 
	}
}

/// <summary>
/// Not a MonoBehaviour, so its owner must call Update each frame. Shows up to five capsules, each
/// worth one weapon cost of ammo.
/// </summary>
public class ManaBar 
{
	private ScreenGame m_screenGame;
	
	private float m_overlayLowestAlpha = 0; 
	private float m_overlayPulseDuration = 0.5f; 
	private float m_overlayHighestAlpha = 0.8f; 

	private float m_animationOveralTimer = 0; 
	
	private BattleManager m_session;
	
	private State m_state;
    private Transform m_parent;
    private float m_timer;
	
	private const float FULL_OPACITY_DURATION = 0.2f;
	private const float RED_GLOW_DURATION 	  = 0.2f; 
	
	private const string SOUND_ID_MANA_FULL = "MANA_FULL";
	
	private enum State
	{	
		INACTIVE,		
		IDLE, 
		START_ANIMATION, 
		FULL_OPACITY, 
		INCREASING, 
		DECREASING, 
		ERROR,
		END_ANIMATION
	}
	
	private ManaCapsule[] m_manaCapsules;
	private UIGrid m_manaGrid; 
	private UIFilledSprite m_manaCapsulesBackground; 
	
	private float m_previousUpdateManaFill; 
	
	private bool m_manaChanged = true; // This is to check if there is a need to update the inux, used in IDLE state
	
	public ManaBar(Transform overallParent)
	{
		m_parent = overallParent;
		m_manaGrid = UnityEx.FindChild(m_parent, "ManaCapsulesGrid", false).GetComponent<UIGrid>();
		m_manaCapsulesBackground = UnityEx.FindChild(m_parent, "ManaBackground", false).GetComponent<UIFilledSprite>();
		
		// Fixed at five, so the scene needs children ManaBar1 to ManaBar5.
		m_manaCapsules = new ManaCapsule[5];
		for ( int i = 0; i < m_manaCapsules.Length; i++ )
		{	
			Transform capsuleParent = UnityEx.FindChild(m_parent, "ManaBar" + (i + 1).ToString(), false);
			
			UIFilledSprite fill = UnityEx.FindChild(capsuleParent, "ManaFill", false).GetComponent<UIFilledSprite>();	
			UISprite background = UnityEx.FindChild(capsuleParent, "ManaForeground", false).GetComponent<UISprite>();	
			UISprite overlay = UnityEx.FindChild(capsuleParent, "ManaBarOverlay", false).GetComponent<UISprite>();	
			UISprite redOverlay = UnityEx.FindChild(capsuleParent, "ManaBarRedOverlay", false).GetComponent<UISprite>();	
			
			m_manaCapsules[i] = new ManaCapsule(capsuleParent, fill, background, overlay, redOverlay); 
		} 
		
		m_screenGame = overallParent.GetComponent<ScreenGame>();
		EventManager.OnPlayerManaValue += OnPlayerManaValue;
		EventManager.OnNotEnoughMana += OnNotEnoughMana;
	}
	
	public void Update()
	{	
		// The visible capsule count is the base ammo at the current size level divided by the
		// cost, truncated. For example, 50 / 20 gives 2. m_session is set in Show, which must run
		// first.
		int manaSize = (int)(m_session.m_player.m_weapon_ground.m_baseAmmo[PlayerData.m_manaSizeLevel] / m_session.m_player.m_weapon_ground.m_cost);
		float mana = m_session.m_player.m_weapon_ground.ammo; 
		
		switch (m_state) 
		{
			case State.INACTIVE:
				break;	
				
			case State.INCREASING:
				m_previousUpdateManaFill = mana; 
				
				for ( int i = 0; i < m_manaCapsules.Length; i++ )
				{	
					// Only capsules that are completely full pulse. With ammo 45 and cost 20,
					// capsules 0 and 1 pulse.
					if ( i < (int)(m_previousUpdateManaFill /  m_session.m_player.m_weapon_ground.m_cost))
					{
						m_manaCapsules[i].overlay.alpha = Easing.Apply(m_overlayLowestAlpha, m_overlayHighestAlpha, m_timer, m_overlayPulseDuration, EasingType.OUT_QUADRATIC);						
					}
					else
					{
						m_manaCapsules[i].overlay.alpha = 0; 
					}
					
					// The fill amount of a current capsule should be set to the mana left divided by the cost
					m_manaCapsules[i].fill.fillAmount = mana /  m_session.m_player.m_weapon_ground.m_cost;
					
					//  If there is enough mana to FULLY fill the current capsule, the mana left after filling has to be removed from the overall mana pool
					mana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost; 
				}
				
				UpdateTimers(); 
				
				// The pulse ends once no capsule is completely full.
				if ( (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost)  <= 0)
				{
					SetState( State.END_ANIMATION ); 
				}
				
				break;
			
			case State.DECREASING:
				m_previousUpdateManaFill = mana; 
				
				for ( int i = 0; i < m_manaCapsules.Length; i++ ) 
				{	
					if ( i < (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost))
					{
						m_manaCapsules[i].overlay.alpha = Easing.Apply(m_overlayHighestAlpha, m_overlayLowestAlpha, m_timer, m_overlayPulseDuration, EasingType.IN_QUADRATIC);						
					}
					else
					{
						m_manaCapsules[i].overlay.alpha = 0; 
					}
					
					// The fill amount of a current capsule should be set to the mana left divided by the cost
					m_manaCapsules[i].fill.fillAmount = mana /  m_session.m_player.m_weapon_ground.m_cost;
					
					//  If there is enough mana to FULLY fill the current capsule, the mana left after filling has to be removed from the overall mana pool
					mana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost; 
				}
				
				UpdateTimers(); 
				
				if ( (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost)  <= 0)
				{
					SetState( State.END_ANIMATION ); 
				}
				
				break;

			case State.IDLE: // This is when there is no animation whatsoever
				if ( m_manaChanged )
				{
					// The charge animation starts only when the number of whole capsules rises. A
					// partial refill or a drop only redraws.
					if ( (int)(mana /  m_session.m_player.m_weapon_ground.m_cost) > (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost) ) // If the current mana is higher than the one there was before then play charging animation
					{
						SetState( State.START_ANIMATION ); 
					} // If not do nothing 
					
					// Baseline for the next comparison and for FULL_OPACITY.
					m_previousUpdateManaFill = mana; 	
					
					// Update the visuals
					for ( int i = 0; i < m_manaCapsules.Length; i++ )
					{	
						if ( i < manaSize )
						{
							// The fill amount of a current capsule should be set to the mana left divided by the cost
							m_manaCapsules[i].fill.fillAmount = mana /  m_session.m_player.m_weapon_ground.m_cost;
							
							//  If there is enough mana to FULLY fill the current capsule, the mana left after filling has to be removed from the overall mana pool
							mana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost; 
						}
					}
				}
				
				break;
			
			case State.FULL_OPACITY: // This state is getting started every time there is a charge up. It is used to confer the feeling of filling up
				// Scaled delta time, so this state freezes while the game is paused.
				m_timer += Time.deltaTime;
				
				if ( m_timer >= FULL_OPACITY_DURATION )
				{
					SetState( State.DECREASING );
				}
				break;
				
			case State.ERROR:
				m_timer += Time.deltaTime; 
				
				if ( m_timer >= FULL_OPACITY_DURATION ) // Fade the red blinking overlay
				{
					SetState( State.IDLE );
				}
			
				break;
				
			case State.START_ANIMATION:
				// START_ANIMATION lasts a single frame. Its overlay setup happens in SetState.
				SetState(State.FULL_OPACITY); // Get into the full opacity mode to confer the feeling of charge up
			
				break;

			case State.END_ANIMATION:
				SetState(State.IDLE); // Reset the overlays
			
				break;
		} 
		// Cleared every frame, so IDLE redraws only after an OnPlayerManaValue event. It starts
		// true so the first IDLE frame draws.
		m_manaChanged = false; 
	}
	
	public void Show()
	{		
		// The session is looked up on every Show. Update and SetState both dereference it.
		m_session = UnityEngine.Object.FindObjectOfType(typeof(BattleManager)) as BattleManager;
		SetState( State.IDLE );
	}
	
	public void Hide()
	{
		SetState( State.INACTIVE );
	}
	
	private void SetState(State state)
	{
		m_state = state;  
		m_timer = 0; 
		
		int manaSize = (int)(m_session.m_player.m_weapon_ground.m_baseAmmo[PlayerData.m_manaSizeLevel] / m_session.m_player.m_weapon_ground.m_cost);
		float mana = m_session.m_player.m_weapon_ground.ammo; 
		
		switch( m_state )
		{
			case State.IDLE:
				m_parent.gameObject.SetActive(true);

				// The subtraction works because fillAmount holds only 0..1. With ammo 45 and cost
				// 20, the capsules get 1, 1, 0.25, then 0.
				for ( int i = 0; i < m_manaCapsules.Length; i++ )
				{	
					if ( i < manaSize )
					{
						m_manaCapsules[i].parent.gameObject.SetActive(true);
						m_manaCapsules[i].overlay.gameObject.SetActive(false);
						m_manaCapsules[i].redOverlay.gameObject.SetActive(false);
						
						// The fill amount of a current capsule should be set to the mana left divided by the cost
						m_manaCapsules[i].fill.fillAmount = mana /  m_session.m_player.m_weapon_ground.m_cost;
						
						//  If there is enough mana to FULLY fill the current capsule, the mana left after filling has to be removed from the overall mana pool
						mana -= m_manaCapsules[i].fill.fillAmount * m_session.m_player.m_weapon_ground.m_cost; 
					}
					else
					{
						m_manaCapsules[i].parent.gameObject.SetActive(false);
					}
				}
				
				// Example: with three capsules, (3 + 0.2) / 5 = 0.64.
				m_manaCapsulesBackground.fillAmount = (manaSize * 1 + 0.2f) / m_manaCapsules.Length; // This will ensure that when there is overspill, the background will be higher than all its children
				
				break; 
				
			case State.INACTIVE:
				m_parent.gameObject.SetActive(false);
				break; 
				
			case State.INCREASING: 
				break;
				
			case State.DECREASING:
				break; 
				
			case State.START_ANIMATION:
				m_animationOveralTimer = 0; 
				
				for ( int i = 0; i < m_manaCapsules.Length; i++ )
				{	
					if ( i < manaSize )
					{
						m_manaCapsules[i].overlay.alpha = 0; 
						NGUITools.SetActive(m_manaCapsules[i].overlay.gameObject, true);
						NGUITools.SetActive(m_manaCapsules[i].redOverlay.gameObject, false);
					}
				}
				
				SoundManager.PlayStatic(SOUND_ID_MANA_FULL, Vector3.zero);
				break; 
				
			case State.FULL_OPACITY:
				m_screenGame.EnableOverlays("mana");
				
				for ( int i = 0; i < m_manaCapsules.Length; i++ )
				{	
					// Full opacity goes only to capsules that were whole at the last IDLE redraw.
					if ( i < (int)(m_previousUpdateManaFill / m_session.m_player.m_weapon_ground.m_cost))
					{
						m_manaCapsules[i].overlay.alpha = 1; 
					}
				}
				break; 
				
			case State.ERROR:				
				for ( int i = 0; i < m_manaCapsules.Length; i++ )
				{	
					// All five red overlays are switched on. Entering IDLE switches them off again
					// for the visible capsules.
					m_manaCapsules[i].redOverlay.gameObject.SetActive(true);
				}
				break; 
				
			case State.END_ANIMATION:		
				for ( int i = 0; i < m_manaCapsules.Length; i++ )
				{			
					if ( i < manaSize )
					{
						m_manaCapsules[i].overlay.alpha = 0; 
						NGUITools.SetActive(m_manaCapsules[i].overlay.gameObject, false);
					}
				}
				break;  
		}
	}
	
	public void UpdateTimers()
	{
		m_timer += Time.deltaTime;
		m_animationOveralTimer += Time.deltaTime; 
		// INCREASING and DECREASING swap every m_overlayPulseDuration (0.5 s) until the
		// full-capsule check ends the pulse.
		if ( m_timer > m_overlayPulseDuration )
		{
			switch( m_state )
			{
				case State.INCREASING:
					SetState( State.DECREASING );
					break; 
				case State.DECREASING:
					SetState( State.INCREASING );
					break; 
			}
		}
	}
	
	public void OnPlayerManaValue(float mana)
	{	
		// Only flags a redraw. Update reads the current ammo itself.
		m_manaChanged = true; 
	}
	
	public void OnNotEnoughMana(float mana)
	{
		// Any shortage shows red for FULL_OPACITY_DURATION, interrupting a running pulse, then
		// returns to IDLE.
		SetState( State.ERROR );
	}
}
