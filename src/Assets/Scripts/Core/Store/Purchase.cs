using UnityEngine;

// Where a billing answer comes back into the game. The Android activity's MainBuy(productId) takes the payment and
// answers with UnityPlayer.UnitySendMessage("Purchase", "OnBuyResult", "<productId>,<code>"), code PAID or not.
// A product the store manager asked for goes back to it; the products the game sells directly through MainBuy
// raise the event that waits for them, with whether they were paid.
// It sits on the scene object named "Purchase" (OBJECT_NAME) and shows the "bought" pop-up (CreatBuySuccessOsf).
public class Purchase : MonoBehaviour
{
	public const string OBJECT_NAME = "Purchase";
	public const string ANSWER_METHOD = "OnBuyResult";
	public const string PAID = "1";
	public const string NOT_PAID = "0";

	// the products bought through MainBuy
	public const string PRODUCT_REVIVE = "com.jalrerix.Romans.Revive";			// revive after losing (ScreenGame)
	public const string PRODUCT_LIGHTNING = "com.jalrerix.Romans.Lightning";		// refill the lightning (ScreenGame)
	public const string PRODUCT_CHONG_NENG = "com.jalrerix.Romans.ChongNeng";	// big lightning charges (ScreenGame)
	public const string PRODUCT_HUO_LI_BAO = "com.jalrerix.Romans.HuoLiBao";		// fire gift pack
	public const string PRODUCT_TU_LI_BAO = "com.jalrerix.Romans.TuLiBao";		// earth gift pack
	public const string PRODUCT_SHOU_CHONG = "com.jalrerix.Romans.ShouChong";	// first top-up (ScreenMap)
	public const string PRODUCT_TI_LI = "com.jalrerix.Romans.crystalpack1";		// stamina refill (ScreenMap, armory)

	private const string BUY_SUCCESS_OSF = "Menus/OSFS/BuySuccessOsf";
	private const float BUY_SUCCESS_OSF_DURATION = 2.0f;

	private static Purchase m_instance;

	public static Purchase Instance
	{
		get { return m_instance; }
	}

	public void Awake()
	{
		if (m_instance != null && m_instance != this)
		{
			Destroy(gameObject);
			return;
		}
		m_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	//----------------------------------------------------------------
	// OnBuyResult: the billing answer, "<productId>,<code>"
	//----------------------------------------------------------------
	public void OnBuyResult(string result)
	{
		if (string.IsNullOrEmpty(result))
		{
			return;
		}

		int comma = result.LastIndexOf(',');
		string id = (comma >= 0) ? result.Substring(0, comma) : result;
		bool paid = (comma >= 0) && result.Substring(comma + 1).Trim() == PAID;

		Debug.Log("Purchase: " + id + (paid ? " paid" : " not paid"));

		StoreManagerBase store = StoreManagerBase.instance;
		if (store != null)
		{
			store.OnPurchaseAnswer(id, paid);
		}

		switch (id)
		{
			case PRODUCT_REVIVE:
				EventManager.RaiseOnRevive(paid);
				break;

			case PRODUCT_LIGHTNING:
				EventManager.RaiseOnFillLightning(paid);
				break;

			case PRODUCT_CHONG_NENG:
				EventManager.RaiseOnChongNeng(paid);
				break;

			case PRODUCT_HUO_LI_BAO:
				if (paid)
				{
					PlayerData.m_fireUnlocked = true;
					GiveReward(id);
				}
				EventManager.RaiseOnFireUnlocked(paid);
				if (paid)
				{
					EventManager.RaiseOnShowBuySuccessOsf();
				}
				break;

			case PRODUCT_TU_LI_BAO:
				if (paid)
				{
					PlayerData.m_earthUnlocked = true;
					GiveReward(id);
				}
				EventManager.RaiseOnEarthUnlocked(paid);
				if (paid)
				{
					EventManager.RaiseOnShowBuySuccessOsf();
				}
				break;

			case PRODUCT_SHOU_CHONG:
				if (paid)
				{
					PlayerData.m_CanShouChong = false;
					GiveReward(id);
					EventManager.RaiseOnShowShouChong();
				}
				break;

			case PRODUCT_TI_LI:
				if (paid)
				{
					// stamina back to full
					int maxTiLi = PlayerData.m_playerLevel + 11;
					PlayerData.m_CurrentTiLi = maxTiLi;
					PlayerData.Save();
					EventManager.RaiseOnSendTiLi(string.Format("{0}/{1}", maxTiLi, maxTiLi), maxTiLi);
					EventManager.RaiseOnShowBuySuccessOsf();
				}
				break;
		}
	}

	// what the store catalogue gives for the product, if it sells it; saved
	private void GiveReward(string id)
	{
		if (StoreManagerBase.instance != null)
		{
			StoreManagerBase.instance.GiveReward(id);
		}
		PlayerData.Save();
	}

	//----------------------------------------------------------------
	// CreatBuySuccessOsf: the "bought" pop-up over a screen, for a moment
	//----------------------------------------------------------------
	public void CreatBuySuccessOsf(Transform parent)
	{
		Object prefab = Resources.Load(BUY_SUCCESS_OSF);
		if (prefab == null)
		{
			return;
		}

		GameObject osf = Instantiate(prefab) as GameObject;

		UISprite[] sprites = osf.GetComponentsInChildren<UISprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].MakePixelPerfect();
		}
		osf.transform.parent = parent;
		osf.transform.localPosition = new Vector3(0, 200, 0);
		osf.transform.localScale = Vector3.one;
		Destroy(osf, BUY_SUCCESS_OSF_DURATION);
	}
}
