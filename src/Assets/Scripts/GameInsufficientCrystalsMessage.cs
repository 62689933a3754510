/*
 * Shows a paused-game dialog offering up to m_maxItems gold-currency store items, which are built
 * once in Awake from the "Game/Store" XML. Show stops scaled time and picks the first state from
 * the store manager's state. SetState switches between the item list and a message box, and in
 * REFRESHING it asks the store manager to refresh. Store events, subscribed only while the object
 * is active, move the state on; the starting-transaction handler is the one that calls Purchase.
 * Update uses unscaled real time so the refresh timeout still advances while Time.timeScale is
 * zero.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Linq;
using System.Collections.Generic;

public class GameInsufficientCrystalsMessage : MonoBehaviour 
{
	/// <summary>
	/// Seconds of real time the dialog stays in REFRESHING before Update falls back to
	/// IDLE_NO_CONNECTION.
	/// </summary>
	protected const float TIME_OUT = 3.0f; 
	
	private ScreenGame 			m_game; 
	private ScreenArmory 		m_armory; 
	
	/// <summary>
	/// m_lastUpdate holds realtimeSinceStartup from the last Update or SetState, m_dt is the gap
	/// between frames, and m_timer is the time spent in the current state.
	/// </summary>
	private State               m_state;
    private float               m_timer;
    private float               m_lastUpdate;
    private float               m_dt;

	/// <summary>
	/// Starts as the first created item and is replaced on each OnSendGameObject; the buy button
	/// purchases whichever item this holds.
	/// </summary>
	private StoreItemVisual		m_CurrentItem;
	private UIDraggablePanel 	m_draggablePanel; 
	private UIGrid				m_grid;
	/// <summary>
	/// Filled by CreateStoreItems in XML order; Awake and Show read index 0, so at least one item
	/// must match the filter.
	/// </summary>
	List<StoreItemVisual> 		m_items;
	public GameObject 			m_itemPrefab;

	StoreManagerBase 			m_storeManager = null;
	Transform 					m_storeMessageParent = null;
	UILabel 					m_storeMessageTitle = null;
	UILabel 					m_storeMessageDescription = null;
	UIImageButton 				m_storeMessageButton = null;


	public UILabel 				m_DescriptionLabel = null;
	public UILabel 				m_TitleLabel = null;
	public UILabel 				m_CurrencyLabel = null;


	/// <summary>
	/// Cap on how many matching purchase_gold items become visuals; later matches are skipped.
	/// </summary>
	public int m_maxItems = 5;

	private enum State
	{
		INACTIVE,
		IDLE,
		IDLE_NO_CONNECTION,
		PURCHASING,
		REFRESHING,
		CONNECTION_ERROR, 
		PURCHASE_FAILED, 
	}


	/// <summary>
	/// Buttons are told apart by GameObject name. Close goes back to the list, or to
	/// IDLE_NO_CONNECTION when the store manager is in ERROR, so the list stays hidden without a
	/// store connection.
	/// </summary>
	public void OnClick ( GameObject button )
	{
		if ( button.name == "StoreMessageButtonClose" )
		{
			if (m_storeManager.state != StoreManagerBase.State.ERROR )
			{
				SetState( State.IDLE );
			}
			else
			{
				SetState( State.IDLE_NO_CONNECTION );
			}
		}
		
		if (button.name == "CrystalsBuyButton") 
		{	
			if (GameManager.DEBUG_ENABLED)
			{
				Debug.Log("InsufficientCrystalsDialogue :: Trying to purchase item"); 
			}
			
			// Buys the item last selected through OnSendGameObject, which Show sets to the first
			// item.
			PurchaseState state = m_CurrentItem.Buy(""); 
			if (state == PurchaseState.CANBUY) 
			{
			}
		}
	}
	
	/// <summary>
	/// Restores normal time and sends the unpause event; INACTIVE then deactivates the object,
	/// which runs OnDisable and drops the store event subscriptions.
	/// </summary>
	public void Hide() 
	{
		Time.timeScale = 1.0f;
		EventManager.RaiseOnGamePaused(false);
		SetState( State.INACTIVE );
	}
	
	/// <summary>
	/// Time.timeScale 0 freezes scaled-time gameplay. The object is activated before SetState, so
	/// OnEnable subscribes before any refresh result can arrive. The list stays hidden until the
	/// IDLE state shows it.
	/// </summary>
	public void Show() 
	{
		Time.timeScale = 0.0f;
		EventManager.RaiseOnGamePaused(true);
		gameObject.SetActive(true);
		m_draggablePanel.gameObject.SetActive(false);
		if ( m_storeManager.state == StoreManagerBase.State.REFRESHING ) 
		{
			SetState( State.REFRESHING );
		}
		else if ( m_storeManager.state == StoreManagerBase.State.ERROR ) 
		{
			m_storeManager.Refresh();
			SetState( State.REFRESHING );
		}
		else 
		{
			SetState( State.IDLE );	
		}

		// Selects the first item each time the dialog opens, so the shared title, description and
		// price labels are filled.
		OnSendGameObject(m_items[0].gameObject);
	}
	
	public void Awake()
	{  	
		// Children are found by exact name; CreateStoreItems must run before m_items[0] is read.
		m_draggablePanel = UnityEx.FindChild(transform, "CrystalsPurchaseDraggable", false).GetComponent<UIDraggablePanel>();
		m_grid = UnityEx.FindChild(transform, "CrystalsPurchaseGrid", false).GetComponent<UIGrid>();
		m_items = new List<StoreItemVisual>();
		CreateStoreItems();
		m_CurrentItem = m_items[0];

		m_storeManager = FindObjectOfType(typeof(StoreManagerBase)) as StoreManagerBase;
		m_storeMessageParent  = UnityEx.FindChild(transform, "StoreMessage", false);
		m_storeMessageTitle  = UnityEx.FindChild(m_storeMessageParent, "StoreMessageTitle", false).GetComponent<UILabel>();
		m_storeMessageDescription  = UnityEx.FindChild(m_storeMessageParent, "StoreMessageDescription", false).GetComponent<UILabel>();
		m_storeMessageButton  = UnityEx.FindChild(m_storeMessageParent, "StoreMessageButtonClose", false).GetComponent<UIImageButton>();
		m_game = FindObjectOfType(typeof(ScreenGame)) as ScreenGame; 
	}

	/// <summary>
	/// Hides the dialog right after setup; it reappears only through Show.
	/// </summary>
	public void Start() 
	{
		SetState( State.INACTIVE );
	}
	
	/// <summary>
	/// On resume the reference time is reset, so the time spent paused is not added to m_timer and
	/// cannot push REFRESHING past TIME_OUT at once.
	/// </summary>
	public virtual void OnApplicationPause(bool pause)	
	{
		if (!pause)
		{
			m_lastUpdate = Time.realtimeSinceStartup;
		}  
	}
	
	/// <summary>
	/// Paired with OnDisable, so the handlers only fire while the dialog is active.
	/// </summary>
	public void OnEnable()
	{
		EventManager.OnStoreRefreshComplete += OnStoreRefreshComplete;
		EventManager.OnStoreGoldTransactionComplete += OnStoreGoldTransactionComplete;
		EventManager.OnStoreGoldTransactionCancelled += OnStoreGoldTransactionCancelled;
		EventManager.OnStoreGoldStartingTransaction += OnStoreGoldStartingTransaction;
		EventManager.OnSendGameObject += OnSendGameObject;
	}
	
	public void OnDisable()
	{
		EventManager.OnStoreRefreshComplete -= OnStoreRefreshComplete;
		EventManager.OnStoreGoldTransactionComplete -= OnStoreGoldTransactionComplete;
		EventManager.OnStoreGoldTransactionCancelled -= OnStoreGoldTransactionCancelled;
		EventManager.OnStoreGoldStartingTransaction -= OnStoreGoldStartingTransaction;
		EventManager.OnSendGameObject -= OnSendGameObject;
	}
	
	/// <summary>
	/// Real time is used because Time.deltaTime is zero while Show holds timeScale at 0. For
	/// example, entering REFRESHING at 10.0 s leaves m_timer just above 3.0 at about 13.0 s, and
	/// the dialog switches to IDLE_NO_CONNECTION.
	/// </summary>
	public void Update() 
	{
		m_dt = Time.realtimeSinceStartup - m_lastUpdate; 
        m_lastUpdate = Time.realtimeSinceStartup;
		m_timer += m_dt;
		
		switch (m_state) 
		{
			case State.INACTIVE:
				break;	
			case State.IDLE:
				break;	
			case State.PURCHASING:
				break;		
			case State.CONNECTION_ERROR:
				break;		
			case State.PURCHASE_FAILED:
				break;		
			case State.REFRESHING:
				if ( m_timer > TIME_OUT )
				{
					SetState( State.IDLE_NO_CONNECTION );
				}
				break;		
		}	
	}
	
	/// <summary>
	/// Every transition restarts the timing, so TIME_OUT is counted from the moment a state is
	/// entered.
	/// </summary>
	private void SetState(State state) 
	{
		m_state = state;
		m_timer = 0; 
		m_dt = 0; 
		m_lastUpdate = Time.realtimeSinceStartup; 
		
		switch (m_state) 
		{
			case State.INACTIVE:
			{
				// Deactivating the object also runs OnDisable.
				gameObject.SetActive(false);
				break;
			}	
			case State.IDLE:
				m_storeMessageParent.gameObject.SetActive(false);
				m_draggablePanel.gameObject.SetActive(true);	
				// Prices are refreshed before the grid is laid out, then the game screen
				// reattaches its buttons.
				RefreshCrystalItems(); 
			    Reposition();
				
				m_game.AttachButtons();
					
				break;	
			case State.IDLE_NO_CONNECTION:
				m_storeMessageParent.gameObject.SetActive(false);	
				m_draggablePanel.gameObject.SetActive(false);	
				break;		
			// The close button is hidden, so the dialog can only leave this state through a
			// transaction event.
			case State.PURCHASING:
				{
					m_storeMessageParent.gameObject.SetActive(true);	
					
					m_storeMessageDescription.text = StringManager.Instance.GetString("STORE_MESSAGE_PURCHASING_TEXT");
					I18NManager.instance.LocalizeLabel(m_storeMessageDescription);
					m_storeMessageTitle.text = string.Empty;
					m_storeMessageButton.gameObject.SetActive(false);	
					
					break;	
				}
			case State.CONNECTION_ERROR:
				{
					m_storeMessageParent.gameObject.SetActive(true);	
					m_storeMessageDescription.text = StringManager.Instance.GetString("STORE_MESSAGE_NO_CONNECTION_TEXT");
					m_storeMessageTitle.text = StringManager.Instance.GetString("STORE_MESSAGE_NO_CONNECTION_TITLE");
					
					I18NManager.instance.LocalizeLabel(m_storeMessageDescription);
					I18NManager.instance.LocalizeLabel(m_storeMessageTitle);
					
					// The close button is shown so OnClick can return to the list.
					m_storeMessageButton.gameObject.SetActive(true);	
					
					break;	
				}		
			case State.PURCHASE_FAILED:
				m_storeMessageParent.gameObject.SetActive(true);	
				m_storeMessageDescription.text = StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TEXT");
				m_storeMessageTitle.text = StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TITLE");
				
				I18NManager.instance.LocalizeLabel(m_storeMessageDescription);
				I18NManager.instance.LocalizeLabel(m_storeMessageTitle);
				m_storeMessageButton.gameObject.SetActive(true);	
				
				break;		
			case State.REFRESHING:
				m_storeMessageParent.gameObject.SetActive(true);	
				m_storeMessageDescription.text = StringManager.Instance.GetString("STORE_MESSAGE_CONNECTING_TEXT");
				m_storeMessageTitle.text = string.Empty;
				m_storeMessageButton.gameObject.SetActive(false);	
				// The result arrives through OnStoreRefreshComplete; if no result comes, Update's
				// timeout ends the wait.
				m_storeManager.Refresh();		
				break;		
		}	
	}
	
	/// <summary>
	/// Only the tab whose name is "purchase_gold" (any case) is read. An item is kept when its
	/// level element has reward_currency "gold", its icon is neither of the two excluded names, and
	/// fewer than m_maxItems items have been kept. For example, with m_maxItems 5 and seven
	/// qualifying items, only the first five are created.
	/// </summary>
	private void CreateStoreItems()
	{
		XDocument doc = FileManager.m_instance.GetFile("Game/Store");
		
		IEnumerable<XElement> tabs = XMLHelper.GetElements("store/tab", doc);
		
        foreach (XElement tab in tabs)
		{		
			if (XMLHelper.GetAttributeString(tab, "name", string.Empty).ToLower() == "purchase_gold")
			{	
				IEnumerable<XElement> items = XMLHelper.GetElements("item", tab);
				
				int itemAmount = 0; 
				foreach (XElement item in items)
				{
					string currency = XMLHelper.GetAttributeString(XMLHelper.GetElement("level", item), "reward_currency", string.Empty);
					string icon = XMLHelper.GetAttributeString(XMLHelper.GetElement("level", item), "icon", string.Empty);
					
					if (currency == "gold" && icon != "icons_TuLiBao_small" && icon != "icons_HuoLiBao_small" && itemAmount < m_maxItems)
					{
						StoreItem storeItem = new StoreItem(XMLHelper.GetAttributeString(item, "type", string.Empty), item);
						// Each kept item gets a prefab instance under the grid and is initialised
						// with a StoreItem built from its type attribute.
						GameObject go = NGUITools.AddChild(m_grid.gameObject, m_itemPrefab); 
						StoreItemVisual visual = go.GetComponent<StoreItemVisual>();
						visual.Init(storeItem);
						
						m_items.Add(visual);
						
						itemAmount++;
					}
				}
			}
        }
	}
	
	/// <summary>
	/// Raised through EventManager and also called directly by Show. The title and description are
	/// copied from the item's named child labels, every background is reset, and then only the
	/// chosen item is highlighted.
	/// </summary>
	private void OnSendGameObject ( GameObject m_GameObject )
	{	
		m_CurrentItem = m_GameObject.GetComponent<StoreItemVisual>();
		m_DescriptionLabel.text = UnityEx.FindChild(m_GameObject.transform, "ItemDescriptionLabel", false).GetComponent<UILabel>().text;
		m_TitleLabel.text = UnityEx.FindChild(m_GameObject.transform, "ItemTitleLabel", false).GetComponent<UILabel>().text;
		
		for ( int i = 0; i < m_items.Count; i++ )
		{
			m_items[i].m_itemBackground.spriteName = "store_desplaybox";	
		}
		
		UnityEx.FindChild(m_GameObject.transform, "ItemBackgroundImage", false).GetComponent<UISprite>().spriteName = "store_desplaybox_onpress";	
		
		if ( m_GameObject.GetComponent<StoreItemVisual>().CheckIfMAXED() )
		{
			m_CurrencyLabel.text = "MAXED";	
		}
		else
		{
			// Joins the item's price label text and the currency mark with one space.
			m_CurrencyLabel.text = string.Format("{0} {1}", UnityEx.FindChild(m_GameObject.transform, "ItemPriceLabel", false).GetComponent<UILabel>().text, StringManager.Instance.GetString("ARMORY_CURRENCY_MARK"));	
		}
	}
	
	/// <summary>
	/// Items with no matching store product keep their existing content. Each updated item has all
	/// its child labels passed to I18NManager.
	/// </summary>
	private void RefreshCrystalItems()
	{
		foreach(StoreItemVisual item in m_items)
		{			
			StoreProduct product = m_storeManager.GetProduct(item.GetStoreId());	
			if (product != null)
			{
				if (GameManager.DEBUG_ENABLED)
				{
					Debug.Log(string.Format("Updating Item: ID:{0}, CurrencyCode:{1}, Price:{2}, Description:{3}, Title:{4}", 
											product.productIdentifier, product.currencyCode, product.price, product.description, product.description));
				}
				
				if (product != null)
				{
					item.UpdateItemFromProductInfo(product);
					item.Refresh();
					I18NManager.instance.LocalizeLabels(item.GetComponentsInChildren<UILabel>());
				}
			}
		}
	}
	
	private void OnStoreRefreshComplete(bool result, string message)
	{
		if ( result )
		{
			SetState( State.IDLE );
		}
		else 
		{
			SetState( State.CONNECTION_ERROR );
		}
	}
	
	/// <summary>
	/// Lays out the grid first and then resets the draggable panel to its starting position.
	/// </summary>
	private void Reposition()
    {
        m_grid.Reposition();
        m_draggablePanel.ResetPosition();
    }
	

	
	/// <summary>
	/// Success goes back to the list, which refreshes prices; failure shows the message with a
	/// close button.
	/// </summary>
	private void OnStoreGoldTransactionComplete(string productIdentifier, string productTitle, float price, string currencyCode, bool success, string msg, string source)
	{
		if (success)
		{
			SetState( State.IDLE );
		}
		else
		{
			SetState( State.PURCHASE_FAILED );
		}
	}
	
	private void OnStoreGoldTransactionCancelled(string productIdentifier, string productTitle, string price, string currencyCode)
	{
		SetState( State.IDLE );
	}
	
	/// <summary>
	/// PURCHASING is entered first so the waiting message shows, and the purchase source is set
	/// before Purchase is called. The outcome arrives through the complete or cancelled handler.
	/// </summary>
	private void OnStoreGoldStartingTransaction(string id)
	{
		SetState(State.PURCHASING);
		if (GameManager.DEBUG_ENABLED)
		{
			Debug.Log("Trying to purchase crystals");  
		}
		
		m_storeManager.source = "LightningDialogue"; 
		m_storeManager.Purchase(id);
	}
}
