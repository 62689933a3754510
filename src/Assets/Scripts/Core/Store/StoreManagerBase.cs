using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

// The game's side of the app store. It knows the products sold for real money (the REAL_MONEY rows of Game/Store:
// android_store_id, price, reward), buys them through the platform billing service (the Android activity's MainBuy)
// and takes the answer, which comes back through Purchase: a paid product gives its reward and is saved.
// The store screens hear the outcome through the store events (OnStoreRefreshComplete, OnStore*TransactionComplete).
// It sits under the GameManager (GameManager.m_storeManager).
public class StoreManagerBase : MonoBehaviour
{
	public enum State
	{
		IDLE,			// not refreshed yet
		REFRESHING,
		READY,
		PURCHASING,
		ERROR			// the products could not be read
	}

	// the game sells through the China carrier billing, in yuan
	private const string CURRENCY_CODE = "CNY";
	private const string CURRENCY_SYMBOL = "¥";
	private const string NOT_PAID_MESSAGE = "not paid";

	public State state = State.IDLE;

	// who asked for the current purchase (e.g. "LightningDialogue"), passed on with its outcome
	public string source = string.Empty;

	private static StoreManagerBase m_instance;

	private Dictionary<string, StoreProduct> m_products = new Dictionary<string, StoreProduct>();
	private string m_pendingProduct = null;

	public static StoreManagerBase instance
	{
		get { return m_instance; }
	}

	public void Awake()
	{
		m_instance = this;
	}

	public void Start()
	{
		Refresh();
	}

	public void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	//----------------------------------------------------------------
	// Refresh: reads the products. The carrier billing has no product list to ask for: the game's store
	// data is the catalogue.
	//----------------------------------------------------------------
	public void Refresh()
	{
		state = State.REFRESHING;

		XDocument doc = (FileManager.m_instance != null) ? FileManager.m_instance.GetFile("Game/Store") : null;
		if (doc == null)
		{
			state = State.ERROR;
			EventManager.RaiseOnStoreRefreshComplete(false, "no store data");
			return;
		}

		m_products.Clear();
		foreach (XElement tab in XMLHelper.GetElements("store/tab", doc))
		{
			foreach (XElement item in XMLHelper.GetElements("item", tab))
			{
				foreach (XElement level in XMLHelper.GetElements("level", item))
				{
					StoreItemProperties properties = new StoreItemProperties(level);
					if (properties.currencyType != CurrencyType.REAL_MONEY || properties.androidStoreId == string.Empty)
					{
						continue;
					}

					StoreProduct product = new StoreProduct(properties.androidStoreId,
															StringManager.Instance.GetString(properties.title),
															StringManager.Instance.GetString(properties.description),
															properties.price, CURRENCY_CODE, CURRENCY_SYMBOL,
															properties.realMoneyRewardType, properties.realMoneyReward);
					m_products[product.productIdentifier] = product;
				}
			}
		}

		state = State.READY;
		EventManager.RaiseOnStoreRefreshComplete(true, string.Empty);
	}

	public StoreProduct GetProduct(string id)
	{
		StoreProduct product;
		if (id != null && m_products.TryGetValue(id, out product))
		{
			return product;
		}
		return null;
	}

	//----------------------------------------------------------------
	// Purchase: asks the billing service for the product; the answer comes to OnPurchaseAnswer
	//----------------------------------------------------------------
	public void Purchase(string id)
	{
		StoreProduct product = GetProduct(id);
		if (product == null)
		{
			Debug.LogWarning("StoreManager: no product " + id);
			RaiseTransactionComplete(id, null, false, "unknown product");
			return;
		}

		m_pendingProduct = id;
		state = State.PURCHASING;

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("MainBuy", id);
			}
		}
	}

	// Every purchase is consumed when paid (crystals, gold) or kept in the profile (coin doubler):
	// there is nothing on the billing side to restore, so this only reads the products again.
	public void Restore()
	{
		Refresh();
	}

	// The billing answer for a product (from Purchase). False when this store did not ask for it.
	public bool OnPurchaseAnswer(string id, bool paid)
	{
		if (state != State.PURCHASING || m_pendingProduct != id)
		{
			return false;
		}

		m_pendingProduct = null;
		state = State.READY;

		StoreProduct product = GetProduct(id);
		if (paid)
		{
			GiveReward(id);
			PlayerData.m_realMoneyPurchasesCount++;
			PlayerData.m_realMoneyPurchasesAmount += product.price;
			PlayerData.Save();
		}

		RaiseTransactionComplete(id, product, paid, paid ? string.Empty : NOT_PAID_MESSAGE);
		return true;
	}

	// Gives what a paid product rewards; false when the product is not in the catalogue
	public bool GiveReward(string id)
	{
		StoreProduct product = GetProduct(id);
		if (product == null)
		{
			return false;
		}

		switch (product.rewardType)
		{
			case RealMoneyStoreRewardType.GOLD:
				PlayerData.m_currencyGold += product.rewardAmount;
				break;
			case RealMoneyStoreRewardType.CRYSTALS:
				PlayerData.m_currencyCrystals += product.rewardAmount;
				break;
			case RealMoneyStoreRewardType.COIN_DOUBLER:
				PlayerData.m_coinDoublerEnabled = true;
				break;
		}
		return true;
	}

	private void RaiseTransactionComplete(string id, StoreProduct product, bool success, string message)
	{
		string title = (product != null) ? product.title : string.Empty;
		float price = (product != null) ? product.price : 0f;

		if (product != null && product.rewardType == RealMoneyStoreRewardType.CRYSTALS)
		{
			EventManager.RaiseOnStoreCrystalsTransactionComplete(id, title, price, CURRENCY_CODE, success, message, source);
		}
		else
		{
			EventManager.RaiseOnStoreGoldTransactionComplete(id, title, price, CURRENCY_CODE, success, message, source);
		}
	}
}
