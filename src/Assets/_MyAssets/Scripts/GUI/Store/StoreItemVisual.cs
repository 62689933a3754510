/*
 * Drives one store entry's NGUI widgets from a StoreItem supplied through Init. Refresh asks the
 * logical item to recompute, reads its current StoreItemVisualProperties and picks one of three
 * display states. SetState then sets the price, currency icon, promo area, level pips and texts,
 * and chooses whether the buy button or the disabled button is shown. It also records the state
 * that Buy, CheckIfCanBuy and CheckIfMAXED read later. Purchases go through the logical item's
 * Buy, with a sound and a Refresh on success, and completed gold or crystal transactions play a
 * sound only when their id matches this item's store id.
 */
using UnityEngine;
using System;

public class StoreItemVisual : MonoBehaviour 
{
	#region Enums

	/// <summary>
	/// Display state chosen by Refresh; AVAILABLE shows the buy button, the other two show the
	/// disabled button, and MAXED also hides the price and fills every level pip.
	/// </summary>
	private enum State
	{
		AVAILABLE,
		NOT_AVAILABLE,
		MAXED
	}
	#endregion
	
	/// <summary>
	/// Number of level pip sprites; Awake looks up children named ItemLevel1 through ItemLevel4, so
	/// the prefab must have children with exactly those names.
	/// </summary>
	const int LEVELS = 4;
	const string REQUIREMENT_STRING_ID = "REQUIREMENT_LABEL";
	const string SUCCESS_SOUND_ID = "BUY_UPGRADE";
	const string FAILURE_SOUND_ID = "";
		
	/// <summary>
	/// Last state passed to SetState; as the first enum value, AVAILABLE is what it holds until the
	/// first Refresh.
	/// </summary>
	private State 			m_state;
	/// <summary>
	/// Set only by Init; most public methods and both transaction callbacks dereference it, so Init
	/// must run before Refresh, Buy or any of those calls.
	/// </summary>
	private StoreItem 		m_storeItemLogical;
	
	// Constant display
	private UISprite 	    m_currencyImage;
	
	// Level display
	private UISprite[] 	    m_levelImages;
	
	// Data display
	public UISprite  		m_itemBackground;
	/// <summary>
	/// Like m_itemBackground above, this public field is reassigned by the child lookup in Awake,
	/// so any value set beforehand is replaced.
	/// </summary>
	public UISprite  		m_itemIcon;
	private UILabel  		m_itemTitleLabel;
	private UILabel  		m_itemDescriptionLabel;
	private UILabel  		m_itemPriceLabel;
	private UIImageButton  	m_buyButton;
	private Transform  		m_disabledButtonParent;
	private UISprite  		m_disabledButtonImage;
	private UILabel  		m_disabledButtonLabel;
	private UILabel  		m_buttonLabel;
	private Transform  		m_promoParent;
	private UILabel  		m_promoLabel;
	
	#region Properties

	public StoreItem StoreItemLogical
	{
		get
		{
			return m_storeItemLogical;
		}
	}

	#endregion
		
	#region Unity Loop
	public void Awake()
	{
		// Every widget is found by child name under this transform, except m_promoLabel, which is
		// searched under the promo area instead of the root.
		m_currencyImage = UnityEx.FindChild(transform, "ItemCurrencyImage").GetComponent<UISprite>();
		
        m_levelImages = new UISprite[LEVELS];
        for( int i = 0; i < LEVELS; i++ )
        {
            // Child names are 1-based, so index 0 maps to ItemLevel1 and index 3 to ItemLevel4.
            m_levelImages[i] = UnityEx.FindChild(transform, "ItemLevel" + (i+1).ToString()).GetComponent<UISprite>();
            
        }

		m_itemBackground 			= UnityEx.FindChild(transform, "ItemBackgroundImage").GetComponent<UISprite>();
		m_itemIcon 					= UnityEx.FindChild(transform, "ItemIconImage").GetComponent<UISprite>();
		m_itemTitleLabel 			= UnityEx.FindChild(transform, "ItemTitleLabel").GetComponent<UILabel>();
		m_itemDescriptionLabel 		= UnityEx.FindChild(transform, "ItemDescriptionLabel").GetComponent<UILabel>();
		m_itemPriceLabel 			= UnityEx.FindChild(transform, "ItemPriceLabel").GetComponent<UILabel>();
		m_buyButton 				= UnityEx.FindChild(transform, "ItemBuyButton").GetComponent<UIImageButton>();

		m_disabledButtonImage		= UnityEx.FindChild(transform, "ItemDisabledButtonImage").GetComponent<UISprite>();
		m_disabledButtonLabel		= UnityEx.FindChild(transform, "ItemDisabledButtonLabel").GetComponent<UILabel>();
		m_disabledButtonParent		= UnityEx.FindChild(transform, "ItemDisabledButton");
		m_promoParent               = UnityEx.FindChild(transform, "ItemPromoArea");
		m_promoLabel                = UnityEx.FindChild(m_promoParent, "ItemPromoAreaLabel").GetComponent<UILabel>();
	}

	public void Start()
	{
	}

    public void OnEnable()
    {
        // Subscribed here and removed in OnDisable with the same handlers, so a disabled item
        // plays no sounds and repeated enable cycles add no extra subscriptions.
        EventManager.OnStoreGoldTransactionComplete += OnStoreGoldTransactionComplete;
        EventManager.OnStoreCrystalsTransactionComplete += OnStoreCrystalsTransactionComplete;
    }

    public void OnDisable()
    {
        EventManager.OnStoreGoldTransactionComplete -= OnStoreGoldTransactionComplete;
        EventManager.OnStoreCrystalsTransactionComplete -= OnStoreCrystalsTransactionComplete;
    }

	public void Update()
	{
	}
	#endregion

	#region Internal
	/// <summary>
	/// Applies one display state from the given properties. m_state is stored first because
	/// SetUpgradeLevels, called from each branch, reads it to decide whether all pips are filled.
	/// </summary>
	private void SetState( State state, StoreItemVisualProperties visual )
	{
		m_state = state;

		// Three spaces go before the number in the price label; e.g. a price of 1500 formats as
		// "1,500" in an English culture and is shown as "   1,500".
		string currencySeparator = "   ";
		string price = "";

		// Show Currency Icon and Price (a MAXED or FREE level hides them)
		NGUITools.SetActive(m_itemPriceLabel.gameObject, true);
		NGUITools.SetActive(m_currencyImage.gameObject, true);
		// Together with the two activations above, this undoes what MAXED did to the price label
		// and currency icon, so a later AVAILABLE or NOT_AVAILABLE refresh shows them again; FREE
		// disables them again below.
		m_itemPriceLabel.enabled = true;

		switch( m_state )
		{
		    case State.AVAILABLE:
		        // The {0:n0} format uses the current culture, rounds to whole units and inserts
		        // group separators.
		        price = string.Format("{0:n0}", visual.m_properties.price);
			
                if( visual.m_properties.currencyType == CurrencyType.CRYSTALS )
                {
                    m_currencyImage.enabled = true;
                    m_currencyImage.spriteName = "crystal_small";
                    
                    // Update Graphic
                    m_itemPriceLabel.text = currencySeparator + price;
                }
                else if( visual.m_properties.currencyType == CurrencyType.GOLD )
                {
                    m_currencyImage.enabled = true;
                    m_currencyImage.spriteName = "Romans_HUD_gold";

                    m_itemPriceLabel.text = currencySeparator + price;
                }
                else if( visual.m_properties.currencyType == CurrencyType.FREE )
                { 
                    m_itemPriceLabel.enabled       = false;
                    m_currencyImage.enabled     = false;
                }
                else
                {
                    // Currency types other than CRYSTALS, GOLD and FREE show the bare formatted
                    // price, with no icon and no leading spaces.
                    m_itemPriceLabel.text = price.ToString();
                    m_currencyImage.enabled  = false;
                }
                
               
                // A non-empty promoText is a string id resolved through StringManager; an empty
                // one hides the whole promo area.
                if ( visual.m_properties.promoText != string.Empty )
                {
                    NGUITools.SetActive(m_promoParent.gameObject, true);
                    m_promoLabel.text = StringManager.Instance.GetString( visual.m_properties.promoText );
                }
                else
                {
                    NGUITools.SetActive(m_promoParent.gameObject, false);
                }
			
                SetUpgradeLevels();
                m_itemBackground.enabled = true;
                // Calling MakePixelPerfect after changing spriteName resizes the widget to the new
                // sprite's native size.
                m_itemIcon.spriteName = visual.m_properties.icon;
                m_itemIcon.MakePixelPerfect(); 
                m_itemTitleLabel.text = StringManager.Instance.GetString( visual.m_properties.title );
                m_itemDescriptionLabel.text = StringManager.Instance.GetString( visual.m_properties.description );

                // Only this state shows the buy button and renames its GameObject to
                // visual.m_buttonName, the name CheckIfOfferWallPressed compares against.
                NGUITools.SetActive(m_buyButton.gameObject, true);
                NGUITools.SetActive(m_disabledButtonParent.gameObject, false);
                
                // Interaction
                m_buyButton.name = visual.m_buttonName;
                    
            break;
		    
			case State.NOT_AVAILABLE:
                price = string.Format("{0:n0}", visual.m_properties.price);
			
                if( visual.m_properties.currencyType == CurrencyType.CRYSTALS )
                {
                    m_currencyImage.enabled = true;
                    m_currencyImage.spriteName = "crystal_small";
                    
                    // Update Graphic
                    m_itemPriceLabel.text = currencySeparator + price;
                }
                else if( visual.m_properties.currencyType == CurrencyType.GOLD )
                {
                    m_currencyImage.enabled = true;
                    // In this state the gold icon uses the Gold_coin sprite, not the sprite set in
                    // the AVAILABLE case.
                    m_currencyImage.spriteName = "Gold_coin";

                    m_itemPriceLabel.text = currencySeparator + price;
                }
                else if( visual.m_properties.currencyType == CurrencyType.FREE )
                { 
                    m_itemPriceLabel.enabled       = false;
                    m_currencyImage.enabled     = false;
                }
                else
                {
                	m_currencyImage.enabled  = false;
                }
                
                if ( visual.m_properties.promoText != string.Empty )
                {
                    NGUITools.SetActive(m_promoParent.gameObject, true);
                    m_promoLabel.text = StringManager.Instance.GetString( visual.m_properties.promoText );
                }
                else
                {
                    NGUITools.SetActive(m_promoParent.gameObject, false);
                }

			    SetUpgradeLevels();
			    m_itemBackground.enabled = true;
			    m_itemIcon.spriteName = visual.m_properties.icon;
                m_itemIcon.MakePixelPerfect(); 
			    m_itemTitleLabel.text = StringManager.Instance.GetString(visual.m_properties.title);
			    m_itemDescriptionLabel.text = StringManager.Instance.GetString(visual.m_properties.description); 
				
				// Unavailable items show the disabled button in place of the buy button.
				NGUITools.SetActive(m_buyButton.gameObject, false);
				NGUITools.SetActive(m_disabledButtonParent.gameObject, true);
			
				break;
				
			case State.MAXED:
				// Hide Currency Icon and Price
                m_currencyImage.enabled                 = false;
                m_itemPriceLabel.enabled                = false;
                
                // Items with Promo
                if ( visual.m_properties.promoText != string.Empty )
                {
                    NGUITools.SetActive(m_promoParent.gameObject, true);
                    m_promoLabel.text = StringManager.Instance.GetString( visual.m_properties.promoText );
                }
                else
                {
                    NGUITools.SetActive(m_promoParent.gameObject, false);
                }

                SetUpgradeLevels();
                m_itemBackground.enabled = true;
                m_itemIcon.spriteName = visual.m_properties.icon;
                m_itemIcon.MakePixelPerfect(); 
                m_itemTitleLabel.text = StringManager.Instance.GetString( visual.m_properties.title );
                m_itemDescriptionLabel.text = StringManager.Instance.GetString( visual.m_properties.description ); 

                // Hide Buy Button
                NGUITools.SetActive(m_buyButton.gameObject, false);
                // Show Disabled Button
                NGUITools.SetActive(m_itemPriceLabel.gameObject  ,false);
                // The price label and currency icon are both disabled and deactivated; the top of
                // SetState reverses this on the next call.
                NGUITools.SetActive(m_currencyImage.gameObject   ,false); 
                NGUITools.SetActive(m_disabledButtonParent.gameObject, true);
                
                // The disabled button's text depends on currency: localized BUTTON_MAX for
                // CRYSTALS or GOLD, the literal OWNED for REAL_MONEY and localized
                // BUTTON_NO_OFFERS for FREE. Any other type keeps the label's previous text.
                if( visual.m_properties.currencyType == CurrencyType.CRYSTALS ||
                    visual.m_properties.currencyType == CurrencyType.GOLD )
                {
                    m_disabledButtonLabel.text = StringManager.Instance.GetString("BUTTON_MAX"); 
                }
                else if( visual.m_properties.currencyType == CurrencyType.REAL_MONEY )
                {
                    m_disabledButtonLabel.text = "OWNED";
                }
                else if( visual.m_properties.currencyType == CurrencyType.FREE )
                {
                    m_disabledButtonLabel.text = StringManager.Instance.GetString("BUTTON_NO_OFFERS");
                }

			break;
		}
		
		// Runs after SetUpgradeLevels in every branch, so for packs, the coin doubler and offer
		// walls it hides the pips that were just set.
		if( visual.m_type == StoreItemType.CRYSTAL_PACK || visual.m_type == StoreItemType.GOLD_PACK || visual.m_type == StoreItemType.COIN_DOUBLER
		    || visual.m_type == StoreItemType.OFFER_WALL_TRIALPAY || visual.m_type == StoreItemType.OFFER_WALL_SUPERSONIC )
		{
			for (int i = 0; i < LEVELS; i++)
			{
				m_levelImages[i].enabled = false;
			}
		}
	}
	#endregion

	#region External
	/// <summary>
	/// Only stores the reference; nothing is drawn until Refresh is called.
	/// </summary>
	public void Init( StoreItem storeItemLogical )
	{
		m_storeItemLogical = storeItemLogical;
	}
	
	/// <summary>
	/// Refreshes the logical item first so GetVisualLevelProperties reflects its current level.
	/// m_enabled takes priority over m_maxed: enabled gives AVAILABLE, a disabled item that is not
	/// maxed gives NOT_AVAILABLE, and only a disabled, maxed item gives MAXED.
	/// </summary>
	public void Refresh()
	{
		// Update logical values
		m_storeItemLogical.Refresh();
		
		// Update local properties
		StoreItemVisualProperties	properties = m_storeItemLogical.GetVisualLevelProperties();

		// Update visual state
		if( properties.m_enabled )
		{
            SetState( State.AVAILABLE, properties );
		}
		else if( !properties.m_maxed )
		{
			SetState( State.NOT_AVAILABLE, properties );
		}
		else
		{
			SetState( State.MAXED, properties );
		}
	}
    
    
    
	/// <summary>
	/// The checks run in order, the MAXTILI limit first and then the state; any state other than
	/// AVAILABLE returns IDLE without touching the logical item. The limit applies only when the
	/// icon sprite is icons_crystal1_small and PlayerData.m_CurrentTiLi is at least the player
	/// level plus 11; e.g. at level 5, a value of 16 returns MAXTILI.
	/// </summary>
	public PurchaseState Buy( string buttonName )
	{				
		if( GameManager.DEBUG_ENABLED )
        {
			Debug.Log( string.Format("StoreItem :: Trying to purchase item :: State = {0}", m_state.ToString() ) );
        }
		if( m_itemIcon.spriteName == "icons_crystal1_small" && PlayerData.m_CurrentTiLi >= PlayerData.m_playerLevel + 11 )
		{
			return PurchaseState.MAXTILI;
		}
		
		PurchaseState newState = PurchaseState.IDLE;
        if( m_state == State.AVAILABLE )
		{
			newState = m_storeItemLogical.Buy( );
			if( newState == PurchaseState.CANBUY ) 
			{ 
                // Crystal packs, gold packs and the coin doubler get no success sound here; the
                // gold and crystal transaction callbacks play one when a completed transaction's
                // id matches this item.
                if( m_storeItemLogical.type != StoreItemType.CRYSTAL_PACK &&
                    m_storeItemLogical.type != StoreItemType.GOLD_PACK &&
                    m_storeItemLogical.type != StoreItemType.COIN_DOUBLER )
                {
                    SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false, false, 0.0f);
                }

                // Redraws from the logical item so any change in level, price or availability
                // caused by the purchase shows at once.
                Refresh();
            }
			else
			{
				// A failed purchase plays a sound with an empty id.
				SoundManager.PlaySound(GameManager.instance.audio, "", false, false, 0.0f);
				if( GameManager.DEBUG_ENABLED )
                {
					Debug.Log("Couldn't buy the item");
                }
			}
		}
		return newState;
	}

	/// <summary>
	/// Unlike Buy(string), this skips the MAXTILI and state checks and plays the success sound for
	/// every item type.
	/// </summary>
	public void Buy()
	{
		PurchaseState status = m_storeItemLogical.Buy( );
		if( status == PurchaseState.CANBUY ) 
		{ 
			SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false, false, 0.0f);
			Refresh();
		}
		else
		{
			SoundManager.PlaySound(GameManager.instance.audio, "", false, false, 0.0f);
			if( GameManager.DEBUG_ENABLED )
            {
				Debug.Log("Couldn't buy the item");
            }
		}
	}
	
	/// <summary>
	/// Overwrites price, description and title with the platform store product's data; the price
	/// text is the currency symbol followed by the product price's ToString output. A later Refresh
	/// replaces the title and description with localized strings again.
	/// </summary>
	public void UpdateItemFromProductInfo( StoreProduct productInfo )
	{
		if( !productInfo.productIdentifier.ToLower().Contains("gold") )
		{
			m_itemPriceLabel.text = productInfo.currencySymbol + string.Format("{0:n0}", productInfo.price.ToString());
			m_itemDescriptionLabel.text = productInfo.description;
			m_itemTitleLabel.text = productInfo.title;
		}
		else
		{
			m_itemPriceLabel.text = productInfo.currencySymbol + string.Format("{0:n0}", productInfo.price.ToString());
            m_itemDescriptionLabel.text = productInfo.description;
            m_itemTitleLabel.text = productInfo.title;
		}
		

	}
	
	// Logical States
	public bool CheckIfCanBuy( )
	{
		// Unavailable and maxed items report false without asking the logical item.
		if( m_state == State.AVAILABLE )
		{
			return m_storeItemLogical.CheckIfCanBuy();
		}
		return false;
	}
	
	public bool CheckIfUnlocked( )
	{
			return m_storeItemLogical.CheckIfUnlocked();
	}
	
	/// <summary>
	/// Matches only against the name SetState gave the buy button in AVAILABLE; on a match, the
	/// logical item shows its offer wall.
	/// </summary>
	public void CheckIfOfferWallPressed( string button )
	{
		if( m_buyButton.name == button )
		{
			m_storeItemLogical.ShowOfferWall();
		}
	}
	public string GetStoreId()
	{
		return m_storeItemLogical.GetStoreId( );
	}	
	
	
	public string GetButtonName()
	{
		return m_storeItemLogical.buttonName;
	}
	
	/// <summary>
	/// True only when the last SetState call used MAXED.
	/// </summary>
	public bool CheckIfMAXED()
	{
		if( m_state == State.MAXED )
			return true;
		else
			return false;
		
	}
	
	/// <summary>
	/// Returns true for GOLD or CRYSTALS and changes no widget; it re-reads the properties from the
	/// logical item instead of using the last drawn state.
	/// </summary>
	public bool SetCurrencyImageActive()
	{
        StoreItemVisualProperties properties = m_storeItemLogical.GetVisualLevelProperties();
        if( properties.m_properties.currencyType == CurrencyType.GOLD || 
           properties.m_properties.currencyType == CurrencyType.CRYSTALS )
		{
			return true;
		}
		return false;
	}
	
    public CurrencyType GetCurrencyType()
    {
        StoreItemVisualProperties    properties = m_storeItemLogical.GetVisualLevelProperties();
       
        return properties.m_properties.currencyType;
    }
    
    public StoreItemVisualProperties GetItemProperties(  )
    {
        return m_storeItemLogical.GetVisualLevelProperties();
    }
	
	
	/// <summary>
	/// First resets every pip to the empty look (upgrade_level2, with upgrade_level3 on the last),
	/// then fills pips with spell_level: all four when MAXED, otherwise the first currentLevel %
	/// LEVELS. E.g. currentLevel 6 fills 2 pips, while 4 or 8 fill none.
	/// </summary>
	public void SetUpgradeLevels()
	{
		// low level
	    for( int i = 0; i < LEVELS; i++ )
        {
			if( i == LEVELS -1)
			{
	            m_levelImages[i].spriteName = "upgrade_level3";
			}
			else
			{
				m_levelImages[i].spriteName = "upgrade_level2";			
			}
            m_levelImages[i].MakePixelPerfect();
        }
            
		if(m_state == State.MAXED)
		{      
			for( int i = 0; i < LEVELS; i++ )
	        {
	            m_levelImages[i].spriteName = "spell_level";
	            m_levelImages[i].MakePixelPerfect();
	        }
		}
		else
		{
			for( int i = 0; i < m_storeItemLogical.currentLevel % LEVELS; i ++)
			{
	            m_levelImages[i].spriteName = "spell_level";
	            m_levelImages[i].MakePixelPerfect();
			}
		}            
	}
	
	public bool CheckNewTierUnlock()
	{
		return m_storeItemLogical.IsNewTier();
	}
	
	public string GetIconName()
	{
		return m_storeItemLogical.GetIconName();
	}
	
	/// <summary>
	/// Returns the label text: the localized title after Refresh, or the store product title after
	/// UpdateItemFromProductInfo, whichever ran last.
	/// </summary>
	public string GetItemTitle()
	{
		return m_itemTitleLabel.text;
	}
	#endregion
	
    #region Callbacks

    private void OnStoreCrystalsTransactionComplete(   string       id,
                                                       string       title,
                                                       float        price,
                                                       string       currency,
                                                       bool         success,
                                                       string       message,
                                                       string       source )
    {
        // Each enabled store item receives this event, and the id check lets only the matching one
        // play the sound. The log line below runs for every event, whatever the id or success.
        if( success == true && id == GetStoreId() )
        {
            SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false, false, 0.0f);
        }

        Debug.Log("show complete!!!!");

    }

    private void OnStoreGoldTransactionComplete(   string       id,
        string       title,
        float        price,
        string       currency,
        bool         success,
        string       message,
        string       source )
    {
        // Same success and id filter as the crystal callback, without the log line.
        if( success == true && id == GetStoreId() )
        {
            SoundManager.PlaySound(GameManager.instance.audio, SUCCESS_SOUND_ID, false, false, 0.0f);
		}
    }

    #endregion
}
