/*
 * Builds the armory screen and runs its purchases. On Awake, each item of the store data becomes a
 * StoreItemVisual child of the grid, filed in m_items by its tab. Button clicks are filtered by
 * m_state: PURCHASING ignores everything, MESSAGE accepts only the close button, and IDLE handles
 * back, tabs and buy buttons. Upgrades are paid at once in BuyItem. Real-money packs go out
 * through the store events, so OnStoreStartingTransaction enters PURCHASING and only the complete
 * or cancelled callbacks leave it. Show records the screen it was opened from before calling
 * base.Show, so GoBack can pick the way out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

// The armory: the store between battles. Its tabs are the tabs of the Game/Store data: permanent upgrades
// (bought with gold or crystals), crystal packs and gold packs (bought for real money through the store manager).
// Each item is a StoreItemVisual entry in the list; its buy button (named after the item's button_name) buys
// through StoreItemVisual and StoreItem. Not enough gold or crystals spends nothing and says so.
// Shown with the tab to open ("Upgrades", "Gold", "Crystals"); any other parameter opens the upgrades.
public class ScreenArmory : MenuScreen
{
	//----------------------------------------------------------------
	// Internal types
	//----------------------------------------------------------------
	public enum Tabs
	{
		/// <summary>
		/// ALL doubles as the "no tab / every tab" value. The lookups below return it when nothing
		/// matches, and it fills index 0 of every per-tab array.
		/// </summary>
		ALL,
		UPGRADES,
		CRYSTALS,
		GOLD
	}

	private enum State
	{
		IDLE,
		PURCHASING,		// waiting for the store's answer
		MESSAGE			// a message with a close button
	}

	// per tab, in Tabs order: the tab's name in the store data, the Show parameter and the tab button
	private static readonly string[] TAB_DATA_NAMES = new string[] { "", "upgrades", "purchase_crystals", "purchase_gold" };
	/// <summary>
	/// These arrays and m_items are indexed by (int)Tabs, so they must keep the same length and the
	/// Tabs order, with the empty slot at 0.
	/// </summary>
	private static readonly string[] TAB_PARAMS = new string[] { "", "Upgrades", "Crystals", "Gold" };
	private static readonly string[] TAB_BUTTONS = new string[] { "", "TabUpgrades", "TabCrystals", "TabGold" };

	private const string TAB_SPRITE_ON = "store_tab_on";
	private const string TAB_SPRITE_OFF = "store_tab_off";
	private const string PURCHASE_SOURCE = "Armory";

	//----------------------------------------------------------------
	// Inspector
	//----------------------------------------------------------------
	public GameObject m_itemPrefab;
	public string m_notEnoughGoldText;
	public string m_notEnoughCrystalsText;
	public string m_staminaFullText;

	//----------------------------------------------------------------
	// Internals
	//----------------------------------------------------------------
	private State m_state;
	/// <summary>
	/// Buy buttons are matched only against this tab's items, so it must follow whatever ShowTab
	/// last displayed.
	/// </summary>
	private Tabs m_currentTab = Tabs.UPGRADES;
	private List<StoreItemVisual>[] m_items;
	private UIDraggablePanel m_draggablePanel;
	private UIGrid m_grid;
	private TopBar m_topBar;
	private Transform m_messageParent;
	private UILabel m_messageTitle;
	private UILabel m_messageText;
	private GameObject m_messageButton;
	/// <summary>
	/// Stays null until the armory is first shown from another screen, and is kept when the armory
	/// is shown over itself.
	/// </summary>
	private string m_previousScreen;

	//--------------------------------------------------
	// Awake
	//--------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		m_draggablePanel = UnityEx.FindChild(transform, "ScreenArmoryDraggable", true).GetComponent<UIDraggablePanel>();
		m_grid = UnityEx.FindChild(transform, "ScreenArmoryGrid", true).GetComponent<UIGrid>();
		m_topBar = new TopBar(UnityEx.FindGameObject(transform, "TopBar", true).transform);

		m_messageParent = UnityEx.FindChild(transform, "ArmoryMessage", true);
		m_messageTitle = UnityEx.FindChild(m_messageParent, "ArmoryMessageTitle", true).GetComponent<UILabel>();
		m_messageText = UnityEx.FindChild(m_messageParent, "ArmoryMessageText", true).GetComponent<UILabel>();
		m_messageButton = UnityEx.FindGameObject(m_messageParent, "ArmoryMessageButtonClose", true);

		// Needs m_grid from above, because every created item is parented under the grid.
		CreateStoreItems();

		// the items' buy buttons report to this screen too
		AttachButtons();
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// Each subscription here is removed in OnDisable, so a hidden armory no longer reacts to
		// store events.
		EventManager.OnStoreGoldStartingTransaction += OnStoreStartingTransaction;
		EventManager.OnStoreCrystalsStartingTransaction += OnStoreStartingTransaction;
		EventManager.OnStoreCoinDoublerStartingTransaction += OnStoreStartingTransaction;
		EventManager.OnStoreGoldTransactionComplete += OnStoreTransactionComplete;
		EventManager.OnStoreCrystalsTransactionComplete += OnStoreTransactionComplete;
		EventManager.OnStoreGoldTransactionCancelled += OnStoreTransactionCancelled;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		EventManager.OnStoreGoldStartingTransaction -= OnStoreStartingTransaction;
		EventManager.OnStoreCrystalsStartingTransaction -= OnStoreStartingTransaction;
		EventManager.OnStoreCoinDoublerStartingTransaction -= OnStoreStartingTransaction;
		EventManager.OnStoreGoldTransactionComplete -= OnStoreTransactionComplete;
		EventManager.OnStoreCrystalsTransactionComplete -= OnStoreTransactionComplete;
		EventManager.OnStoreGoldTransactionCancelled -= OnStoreTransactionCancelled;
	}

	public override void Show(string param = null)
	{
		// the screen this one was opened from (the top of the navigation until it is pushed)
		MenuScreen previous = m_menuManager.GetCurrentScreen();
		// The check against this keeps a re-show of the armory from overwriting where it was
		// opened from.
		if (previous != null && previous != this)
		{
			m_previousScreen = previous.name;
		}

		base.Show(param);

		// the tab asked for; opened from elsewhere (the main menu, the map's armory button), the upgrades
		Tabs tab = TabFromParam(param);
		// For example, "Crystals" gives CRYSTALS, while null or any unknown text gives ALL and so
		// opens UPGRADES.
		m_currentTab = (tab != Tabs.ALL) ? tab : Tabs.UPGRADES;

		// Hides any message left over from the last visit.
		SetState(State.IDLE);
		ShowTab(m_currentTab);
		UpdateTopBar();
	}

	public override void Update()
	{
		base.Update();

		if (Input.GetKeyDown(KeyCode.Escape) == true)
		{
			// Escape leaves the screen only when idle and dismisses a message, but does nothing
			// while waiting for the store.
			if (m_state == State.IDLE)
			{
				GoBack();
			}
			else if (m_state == State.MESSAGE)
			{
				SetState(State.IDLE);
			}
		}
	}

	//----------------------------------------------------------------
	// OnClick
	//----------------------------------------------------------------
	public override void OnClick(GameObject button)
	{
		base.OnClick(button);

		// wait for the store
		if (m_state == State.PURCHASING)
		{
			return;
		}

		// Handled before the IDLE check below, because the close button must work while in the
		// MESSAGE state.
		if (button.name == "ArmoryMessageButtonClose")
		{
			SetState(State.IDLE);
			return;
		}

		if (m_state != State.IDLE)
		{
			return;
		}

		if (button.name == "ButtonBack")
		{
			GoBack();
		}
		else if (button.name == "TopBarGoldButton")
		{
			ShowTab(Tabs.GOLD);
		}
		else if (button.name == "TopBarCrystalsButton")
		{
			ShowTab(Tabs.CRYSTALS);
		}
		else if (TabFromButton(button.name) != Tabs.ALL)
		{
			ShowTab(TabFromButton(button.name));
		}
		else
		{
			// Only the visible tab is searched, so a button name from a hidden tab matches nothing
			// and the click is ignored.
			StoreItemVisual item = FindItemByButton(m_currentTab, button.name);
			if (item != null)
			{
				BuyItem(item);
			}
		}
	}

	//----------------------------------------------------------------
	// Public calls
	//----------------------------------------------------------------

	// How many items of the tab (all tabs: ALL) the player can buy now
	public int CheckAvailableItems(Tabs tab)
	{
		int count = 0;
		// Refresh is called before each test so counts reflect the current currency and level.
		// Passing ALL walks a fresh list of all three tabs.
		foreach (StoreItemVisual item in GetItems(tab))
		{
			item.Refresh();
			if (item.CheckIfCanBuy())
			{
				count++;
			}
		}
		return count;
	}

	// How many items of the tab (all tabs: ALL) the player's level has unlocked
	public int CheckUnlockedItems(Tabs tab)
	{
		int count = 0;
		foreach (StoreItemVisual item in GetItems(tab))
		{
			item.Refresh();
			if (item.CheckIfUnlocked())
			{
				count++;
			}
		}
		return count;
	}

	// Buys the real-money item sold as this store id (a promotion's offer)
	public void BuyRealMoneyItem(string id)
	{
		// Starts after the empty ALL slot, and the first item with a matching id is bought. The
		// tab is switched first so the purchase happens on the shown tab.
		for (int t = (int)Tabs.UPGRADES; t < m_items.Length; t++)
		{
			foreach (StoreItemVisual item in m_items[t])
			{
				if (item.GetStoreId() == id)
				{
					ShowTab((Tabs)t);
					BuyItem(item);
					return;
				}
			}
		}
		Debug.LogWarning("ScreenArmory: no item sold as " + id);
	}

	//----------------------------------------------------------------
	// Items
	//----------------------------------------------------------------
	private void CreateStoreItems()
	{
		// One list per Tabs value, including the ALL slot, which stays empty.
		m_items = new List<StoreItemVisual>[TAB_DATA_NAMES.Length];
		for (int t = 0; t < m_items.Length; t++)
		{
			m_items[t] = new List<StoreItemVisual>();
		}

		XDocument doc = FileManager.m_instance.GetFile("Game/Store");
		foreach (XElement tab in XMLHelper.GetElements("store/tab", doc))
		{
			// The name is compared lower-cased, so "Upgrades" maps to UPGRADES. Tabs with unknown
			// or missing names give ALL and all their items are skipped.
			Tabs tabId = TabFromDataName(XMLHelper.GetAttributeString(tab, "name", string.Empty));
			if (tabId == Tabs.ALL)
			{
				continue;
			}

			foreach (XElement item in XMLHelper.GetElements("item", tab))
			{
				StoreItem storeItem = new StoreItem(XMLHelper.GetAttributeString(item, "type", string.Empty), item);
				GameObject go = NGUITools.AddChild(m_grid.gameObject, m_itemPrefab);
				go.name = "Item" + storeItem.buttonName;
				StoreItemVisual visual = go.GetComponent<StoreItemVisual>();
				visual.Init(storeItem);

				m_items[(int)tabId].Add(visual);
			}
		}
	}

	private List<StoreItemVisual> GetItems(Tabs tab)
	{
		if (tab != Tabs.ALL)
		{
			return m_items[(int)tab];
		}

		// ALL returns a new list, so changes to it never reach m_items.
		List<StoreItemVisual> all = new List<StoreItemVisual>();
		for (int t = (int)Tabs.UPGRADES; t < m_items.Length; t++)
		{
			all.AddRange(m_items[t]);
		}
		return all;
	}

	private StoreItemVisual FindItemByButton(Tabs tab, string buttonName)
	{
		foreach (StoreItemVisual item in GetItems(tab))
		{
			if (item.GetButtonName() == buttonName)
			{
				return item;
			}
		}
		return null;
	}

	private void BuyItem(StoreItemVisual item)
	{
		// The offer-wall check runs on the same button name before the buy is attempted.
		item.CheckIfOfferWallPressed(item.GetButtonName());

		PurchaseState result = item.Buy(item.GetButtonName());
		switch (result)
		{
			case PurchaseState.CANBUY:
				// an upgrade is paid and raised now; a pack waits for the store's answer
				if (item.StoreItemLogical.type != StoreItemType.CRYSTAL_PACK &&
					item.StoreItemLogical.type != StoreItemType.GOLD_PACK &&
					item.StoreItemLogical.type != StoreItemType.COIN_DOUBLER)
				{
					PlayerData.Save();
				}
				// Refreshes the gold and crystal labels after the spend.
				UpdateTopBar();
				break;

			case PurchaseState.GOLD_NOTENOUGH:
				ShowMessage(string.Empty, m_notEnoughGoldText);
				break;

			case PurchaseState.CRYSTAL_NOTENOUGH:
				ShowMessage(string.Empty, m_notEnoughCrystalsText);
				break;

			// A buy refused for full stamina shows its own message. Results not listed here show
			// nothing.
			case PurchaseState.MAXTILI:
				ShowMessage(string.Empty, m_staminaFullText);
				break;
		}
	}

	//----------------------------------------------------------------
	// Tabs
	//----------------------------------------------------------------
	private void ShowTab(Tabs tab)
	{
		m_currentTab = tab;

		for (int t = (int)Tabs.UPGRADES; t < m_items.Length; t++)
		{
			foreach (StoreItemVisual item in m_items[t])
			{
				// Only the shown tab's items are active and refreshed; every other item is hidden.
				item.gameObject.SetActive(t == (int)tab);
				if (t == (int)tab)
				{
					item.Refresh();
				}
			}

			GameObject tabButton = UnityEx.FindGameObject(transform, TAB_BUTTONS[t], true);
			if (tabButton != null)
			{
				UIImageButton image = tabButton.GetComponent<UIImageButton>();
				// All three sprite states get the same sprite, so the on or off look does not
				// change on hover or press. A tab button not found is skipped.
				string sprite = (t == (int)tab) ? TAB_SPRITE_ON : TAB_SPRITE_OFF;
				image.normalSprite = sprite;
				image.hoverSprite = sprite;
				image.pressedSprite = sprite;
				if (image.target != null)
				{
					image.target.spriteName = sprite;
				}
			}
		}

		// Re-lays out the grid after the items' active states change, then returns the scroll
		// panel to its start.
		m_grid.Reposition();
		m_draggablePanel.ResetPosition();
	}

	private static Tabs TabFromParam(string param)
	{
		for (int t = (int)Tabs.UPGRADES; t < TAB_PARAMS.Length; t++)
		{
			if (param == TAB_PARAMS[t])
			{
				return (Tabs)t;
			}
		}
		return Tabs.ALL;
	}

	private static Tabs TabFromButton(string buttonName)
	{
		for (int t = (int)Tabs.UPGRADES; t < TAB_BUTTONS.Length; t++)
		{
			if (buttonName == TAB_BUTTONS[t])
			{
				return (Tabs)t;
			}
		}
		return Tabs.ALL;
	}

	private static Tabs TabFromDataName(string name)
	{
		for (int t = (int)Tabs.UPGRADES; t < TAB_DATA_NAMES.Length; t++)
		{
			if (name.ToLower() == TAB_DATA_NAMES[t])
			{
				return (Tabs)t;
			}
		}
		return Tabs.ALL;
	}

	//----------------------------------------------------------------
	// State and messages
	//----------------------------------------------------------------
	private void SetState(State state)
	{
		m_state = state;

		// Only PURCHASING hides the close button, so the waiting message cannot be dismissed; it
		// ends only through a store callback.
		switch (m_state)
		{
			case State.IDLE:
				NGUITools.SetActive(m_messageParent.gameObject, false);
				break;

			case State.PURCHASING:
				NGUITools.SetActive(m_messageParent.gameObject, true);
				m_messageTitle.text = string.Empty;
				m_messageText.text = StringManager.Instance.GetString("STORE_MESSAGE_PURCHASING_TEXT");
				NGUITools.SetActive(m_messageButton, false);
				break;

			case State.MESSAGE:
				NGUITools.SetActive(m_messageParent.gameObject, true);
				NGUITools.SetActive(m_messageButton, true);
				break;
		}
	}

	/// <summary>
	/// SetState(MESSAGE) leaves the labels untouched, so the title and text are written after it.
	/// </summary>
	private void ShowMessage(string title, string text)
	{
		SetState(State.MESSAGE);
		m_messageTitle.text = title;
		m_messageText.text = text;
	}

	private void UpdateTopBar()
	{
		m_topBar.m_levelLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("LEVEL_SHORT"), PlayerData.m_playerLevel.ToString());
		// Fills the bar with the share of XP earned within the current level. For example, with
		// level 3 at 1000 XP, level 4 at 1500 and a total of 1200, the fill is
		// (1200-1000)/(1500-1000) = 0.4.
		m_topBar.m_levelProgressSprite.fillAmount = (float)(PlayerData.m_playerTotalXp - ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel)) / (float)(ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel + 1) - ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel));
		// Shows total XP against the next level's threshold, for example "1,200/1,500".
		m_topBar.m_levelProgressLabel.text = string.Format("{0}/{1}", string.Format("{0:n0}", PlayerData.m_playerTotalXp), string.Format("{0:n0}", ExperienceManager.GetXpForLevel(PlayerData.m_playerLevel + 1)));
		m_topBar.m_buttonBattleNumberLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString("ARMORY_BATTLE_NUM"), PlayerData.m_currentBattle);
		m_topBar.m_totalGoldLabel.text = string.Format("{0:n0}", PlayerData.m_currencyGold);
		m_topBar.m_totalCrystalLabel.text = string.Format("{0:n0}", PlayerData.m_currencyCrystals);
	}

	// Back to where the armory was opened from: the main menu or the options stay under it; from the map,
	// the end of a battle or a promotion the way back is the map
	private void GoBack()
	{
		if (m_previousScreen == "ScreenMainMenu" || m_previousScreen == "ScreenOptions")
		{
			m_menuManager.Back();
		}
		else
		{
			m_menuManager.SetScreen("ScreenMap", string.Empty, true);
		}
	}

	//----------------------------------------------------------------
	// Store callbacks
	//----------------------------------------------------------------
	private void OnStoreStartingTransaction(string id)
	{
		StoreManagerBase store = StoreManagerBase.instance;
		// Without a store instance the purchase never starts, and a no-connection message with a
		// close button is shown instead of the waiting state.
		if (store == null)
		{
			ShowMessage(StringManager.Instance.GetString("STORE_MESSAGE_NO_CONNECTION_TITLE"), StringManager.Instance.GetString("STORE_MESSAGE_NO_CONNECTION_TEXT"));
			return;
		}

		SetState(State.PURCHASING);
		// The source is set before Purchase so the transaction is tagged as coming from the
		// armory.
		store.source = PURCHASE_SOURCE;
		store.Purchase(id);
	}

	private void OnStoreTransactionComplete(string id, string title, float price, string currency, bool success, string message, string source)
	{
		if (success)
		{
			// On success the current tab is re-shown so its items refresh against the new
			// balances, and the top bar shows the new totals.
			SetState(State.IDLE);
			ShowTab(m_currentTab);
			UpdateTopBar();
		}
		else
		{
			// A failed purchase leaves the waiting state for a dismissible message.
			ShowMessage(StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TITLE"), StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TEXT"));
		}
	}

	private void OnStoreTransactionCancelled(string id, string title, string price, string currency)
	{
		// A cancelled purchase just drops the waiting message and returns to idle.
		SetState(State.IDLE);
	}
}
