using UnityEngine;

public class ScreenMap : MenuScreen
{
    //----------------------------------------------------------------
    // Internal types
    //----------------------------------------------------------------
    private enum State 
    {
        TRANSITION_IN,
        IDLE,
        TRANSITION_OUT
    }
    
    //----------------------------------------------------------------
    // Internals
    //----------------------------------------------------------------
    private ScreenMap.State m_state;
    private const float     TRANSITION_IN_DURATION = 0.5f;
    private const float     TRANSITION_OUT_DURATION = 0.5f;
    private float           m_timer;
    public Transform        m_battlesParent;
    private MapManager      m_mapManager;
    private UISprite        m_overlay;
    private int             m_battleToStart;
    private TopBar          m_topBar;
    private bool            m_buttonTouched;

	public UILabel m_TopBarTiLiLabel2;
	public UISprite m_TopBarTiLiBar;

	public GameObject m_TiLiBuZuGameObject;

    public GameObject m_ShouChongKuang;

    public GameObject m_ShouChongButton;

    public TweenScale m_TS_ShouChongKuang;
    
    //--------------------------------------------------
    // Awake
    //--------------------------------------------------
    public override void Awake()
    {
        base.Awake();        

        // Cache components
        m_topBar     = new TopBar(UnityEx.FindGameObject(transform, "TopBar", false).transform);
        m_mapManager = FindObjectOfType(typeof(MapManager)) as MapManager;
        m_overlay    = UnityEx.FindChild(transform, "Overlay", true).GetComponent<UISprite>();
    }

    public override void Show(string param = null)
    {
        base.Show(param);

        Time.timeScale = 1.0f;

    	m_TiLiBuZuGameObject.SetActiveRecursively(false);
	

        m_ShouChongKuang.SetActiveRecursively(false);

        if (PlayerData.m_CanShouChong == true)
        {
            m_ShouChongButton.SetActiveRecursively(true);
           
        }
        else
        {
            m_ShouChongButton.SetActiveRecursively(false);
        }

        // Show map
        m_mapManager.Show();

        // Update UI.m_topBar
        m_topBar.m_levelLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("LEVEL_SHORT"), PlayerData.m_playerLevel.ToString());
        m_topBar.m_levelProgressSprite.fillAmount = (float)(PlayerData.m_playerTotalXp - ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel)) / (float)(ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel + 1) - ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel));
		m_topBar.m_levelProgressLabel.text = string.Format("{0}/{1}",(string.Format("{0:n0}",PlayerData.m_playerTotalXp)),(string.Format("{0:n0}",ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel + 1))));

        m_topBar.m_buttonBattleNumberLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("ARMORY_BATTLE_NUM"), PlayerData.m_currentBattle);

		m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
		m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);

        
        // Set state
        SetState(State.TRANSITION_IN);
        m_panel.Refresh();
    }

    public override void Hide()
    {
        base.Hide();
        m_mapManager.Hide();
    }


    public void Update()
    {
        base.Update();
        
        // Update timer
        m_timer += Time.deltaTime;

        switch(m_state)
        {
            case State.IDLE:
                // On back
                if (Input.GetKeyDown(KeyCode.Escape) == true)
                {
                    m_menuManager.SetScreen("ScreenMainMenu", string.Empty, true);
                }

                break;

            case State.TRANSITION_IN:
                
                // Update overlay
                m_overlay.alpha = Easing.Apply(1, 0, m_timer, TRANSITION_IN_DURATION, EasingType.LINEAR);

                // Check for transition finished
                if (m_timer >= TRANSITION_IN_DURATION)
                {
                    // Go to idle state
                    SetState(State.IDLE);                    
                }

                break;

            case State.TRANSITION_OUT:
                
                // Update overlay
                m_overlay.alpha = Easing.Apply(0, 1, m_timer, TRANSITION_OUT_DURATION, EasingType.LINEAR);

                // Check for transition finished
                if (m_timer >= TRANSITION_OUT_DURATION)
                {
                    // Go to idle state
                    SetState(State.IDLE);
                    GameManager.instance.EnterGameScene(m_battleToStart);
                }

                break;
        }
    }

    //----------------------------------------------------------------
    // OnEnable
    //----------------------------------------------------------------
    public override void OnEnable()
    {
        EventManager.OnShowBuySuccessOsf += OnShowBuySuccessOsf;
        EventManager.OnShowShouChong +=OnShowShouChong;
		EventManager.OnSendTiLi +=OnSendTiLi;
		OnSendTiLi(PlayerData.m_CurrentTiLi.ToString()+"/"+(PlayerData.m_playerLevel + 11).ToString(),PlayerData.m_CurrentTiLi);
    }

    //----------------------------------------------------------------
    // OnDisable
    //----------------------------------------------------------------
    public override void OnDisable()
    {
        EventManager.OnShowBuySuccessOsf -= OnShowBuySuccessOsf;
        EventManager.OnShowShouChong -= OnShowShouChong;
		EventManager.OnSendTiLi -=OnSendTiLi;
    }

    //----------------------------------------------------------------
    // SetState
    //----------------------------------------------------------------
    private void SetState(ScreenMap.State state)
    {
        m_state = state;

        // Reset timer
        m_timer = 0;

        switch (m_state)
        {
            case State.IDLE:
                
                // Hide shade
                m_overlay.gameObject.SetActive(false);
                m_overlay.alpha = 0;

                break;

            case State.TRANSITION_IN:
                
                // Show overlay
                m_overlay.gameObject.SetActive(true);
                m_overlay.alpha = 1;

                break;

            case State.TRANSITION_OUT:

                // Hide shade
                m_overlay.alpha = 0;
                m_overlay.gameObject.SetActive(true);

                break;
        }

    }

    //----------------------------------------------------------------
    // OnClick
    //----------------------------------------------------------------
    public override void OnClick(GameObject button)
    {
        // Wait for transitions
        if (m_state != State.TRANSITION_OUT)
        {
            base.OnClick(button);

            // ---- BACK ----
            if (button.name == "ButtonBack")
            {
                // return to main meny
                m_menuManager.SetScreen("ScreenMainMenu", string.Empty, true);
            }
            // ---- CRYSTAL STORE ----
            else if (button.name == "TopBarCrystalsButton")
            {
                // go to crystal store
                MenuManager.instance.SetScreen("ScreenArmory", "Crystals", true);
            }
            // ---- GOLD STORE ----
            else if (button.name == "TopBarGoldButton")
            {
                // go to gold store
                MenuManager.instance.SetScreen("ScreenArmory", "Gold", true);
            }
            // ---- HOME ----
            else if (button.name == "ButtonHome")
            {
                // return to main meny
                MenuManager.instance.SetScreen("ScreenMainMenu", string.Empty, true);
            }
            // ---- ARMORY ----
            else if (button.name == "ButtonArmory")
            {
                // go to armory
                MenuManager.instance.SetScreen("ScreenArmory", string.Empty, false);
            }
            // ---- MORE GAMES ----
            else if (button.name == "ButtonMoreGames")
            {
				//--------------------------------------------------
				// Move forward to play haven's more games screen
				//--------------------------------------------------
				EventManager.RaiseOnUIMenuMainMenuButtonMoreGames();
            }
			else if (button.name == "QueDingButton" || button.name == "TopBarTiLiButton")
			{
				//Android buy
				#if(UNITY_ANDROID)
				using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						jo.Call("MainBuy", "com.jalrerix.Romans.crystalpack1");
					}
				}
				#endif
                m_TiLiBuZuGameObject.SetActiveRecursively(false);

			}
			else if (button.name == "CloseTiLiBuZu")
			{
				
				m_TiLiBuZuGameObject.SetActiveRecursively(false);
			}
            else if (button.name == "ButtonShouChong")
            {
               
                m_ShouChongKuang.SetActiveRecursively(true);

                m_TS_ShouChongKuang.Reset();
                m_TS_ShouChongKuang.enabled = true;
            }
            else if (button.name == "CloseShouChongButton")
            {

                m_ShouChongKuang.SetActiveRecursively(false);
            }
            else if (button.name == "ChongZhiButton")
            {
                //Android buy
#if(UNITY_ANDROID)
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        jo.Call("MainBuy", "com.jalrerix.Romans.ShouChong");
                    }
                }
#endif
            }
        }
    }

    //----------------------------------------------------------------
    // OnShowBuySuccessOsf
    //----------------------------------------------------------------
    private void OnShowBuySuccessOsf()
    {
        // Show the purchase success popup
        Purchase.Instance.CreatBuySuccessOsf(transform);
    }

    private void OnShowShouChong()
    {
        PlayerData.m_CanShouChong = false;

        m_ShouChongButton.SetActiveRecursively(false);
        m_ShouChongKuang.SetActiveRecursively(false);
        // Show the purchase success popup
        Purchase.Instance.CreatBuySuccessOsf(transform);
    }

    //----------------------------------------------------------------
    // OnPress
    //----------------------------------------------------------------
    private void OnPress(GameObject button)
    {
        m_buttonTouched = true;
    }

    //----------------------------------------------------------------
    // OnRelease
    //----------------------------------------------------------------
    private void OnRelease(GameObject button)
    {
        m_buttonTouched = false;
    }

    //----------------------------------------------------------------
    // IsButtonPressed
    //----------------------------------------------------------------
    public bool IsButtonPressed()
    {
        return m_buttonTouched;
    }

	//----------------------------------------------------------------
	// OnSendTiLi
	//----------------------------------------------------------------
	private void OnSendTiLi(string tiLiText, int tiLi)
	{
		if(tiLi < 0)
		{
			m_TiLiBuZuGameObject.SetActiveRecursively(true);
			return;
		}
		else
		{

			PlayerData.m_CurrentTiLi = tiLi;
			m_TopBarTiLiLabel2.text = tiLiText;
			m_TopBarTiLiBar.fillAmount = (float)(tiLi) /  (float)(PlayerData.m_playerLevel + 11);
		}


	}

    //----------------------------------------------------------------
    // MoveToGame
    //----------------------------------------------------------------
    public void MoveToGame(int battleIndex)
    {
        // Show overlay
        m_battleToStart = battleIndex;
        m_overlay.alpha = 0;
        m_overlay.gameObject.SetActive(true);

        // Schedule set state after a brief delay
        Invoke("SetTRANSITION_OUT", 1);
    }

    private void SetTRANSITION_OUT()
    {
        SetState(State.TRANSITION_OUT);
    }

    public bool IsTransition()
    {
        if (m_state == State.IDLE)
        {
            return false;
        }

        return true;
    }
}
