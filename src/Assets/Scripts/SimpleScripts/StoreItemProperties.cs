/*
 * StoreItemProperties builds one store entry from an XML node's attributes, using 0, false or an
 * empty string where an attribute is absent. The currency_type attribute selects the currency.
 * Only REAL_MONEY additionally reads the reward amount, reward currency and promo text. After
 * construction the values are exposed through read-only properties with no setters.
 */
using UnityEngine;
using System.Xml.Linq;

public class StoreItemProperties 
{
	private CurrencyType m_currencyType;
	private int m_requiredLevel;
	private float m_price;
	private string m_icon;
	private string m_title;
	private string m_description;
	string m_buttonText;
	string m_androidStoreId;
	string m_amazonStoreId;
	string m_iosStoreId;
	string m_wp8StoreId;
	string m_win8StoreId;
	bool m_newTier;
	int m_realMoneyReward;
	RealMoneyStoreRewardType m_realMoneyRewardType;
	private string m_promoText=string.Empty;
	public StoreItemProperties(XElement node)
	{
		FromXML (node);
	}
	
	private void FromXML(XElement node)
	{
		m_requiredLevel=XMLHelper.GetAttributeInt (node,"requirement_level",0);
		
		string currencyString= XMLHelper.GetAttributeString (node, "currency_type", string.Empty);
		// Matching is exact and case-sensitive; a missing or unknown value hits default and leaves
		// m_currencyType at the enum's default value.
		switch (currencyString) {
		case "GOLD":		
			m_currencyType=CurrencyType.GOLD;
			break;
		case "CRYSTALS":
			m_currencyType=CurrencyType.CRYSTALS;
			break;
		case "REAL_MONEY":
			m_currencyType=CurrencyType.REAL_MONEY;
			// Reward amount and type are only read here, so items priced in other currencies keep
			// 0 and the enum default for them.
			m_realMoneyReward=XMLHelper.GetAttributeInt(node,"reward_amount",0);
			string rewardCurrencyStr=XMLHelper.GetAttributeString(node,"reward_currency",string.Empty);
			// Compared after ToLower, so "Gold" or "GOLD" match; an unrecognized value leaves the
			// reward type unchanged.
			if(rewardCurrencyStr.ToLower()=="gold")
				m_realMoneyRewardType=RealMoneyStoreRewardType.GOLD;
			else if(rewardCurrencyStr.ToLower()=="crystal")
				m_realMoneyRewardType=RealMoneyStoreRewardType.CRYSTALS;
			else if(rewardCurrencyStr.ToLower()=="coin_doubler")
				m_realMoneyRewardType=RealMoneyStoreRewardType.COIN_DOUBLER;

			// Items that are not REAL_MONEY keep the string.Empty set by the field initializer.
			m_promoText=XMLHelper.GetAttributeString(node,"promo_text",string.Empty);
				
			break;
		case "FREE":
			m_currencyType=CurrencyType.FREE;
			break;
		default:
			break;
		}
		
		// Price is read through GetAttributeInt and stored in a float field, so it only carries
		// whole values.
		m_price = XMLHelper.GetAttributeInt(node, "price", 0); 
		m_icon = XMLHelper.GetAttributeString(node, "icon", string.Empty); 
		m_title = XMLHelper.GetAttributeString(node, "title", string.Empty); 
		m_description = XMLHelper.GetAttributeString(node, "description", string.Empty); 
		m_buttonText=XMLHelper.GetAttributeString(node,"button_text",string.Empty);
		m_androidStoreId=XMLHelper.GetAttributeString(node,"android_store_id",string.Empty);
		m_amazonStoreId=XMLHelper.GetAttributeString(node,"amazon_store_id",string.Empty);
		m_iosStoreId=XMLHelper.GetAttributeString(node,"ios_store_id",string.Empty);
		m_wp8StoreId=XMLHelper.GetAttributeString(node,"wp8_store_id",string.Empty);
		m_win8StoreId=XMLHelper.GetAttributeString(node,"win8_store_id",string.Empty);
		m_newTier=XMLHelper.GetAttributeBool(node,"new_tier",false);
	}
	public string description { get { return m_description; } }
	public string icon { get { return m_icon; } }
	public float price { get { return m_price; } }
	public int requiredLevel { get { return m_requiredLevel; } }
	public string title { get { return m_title; } }
	public CurrencyType currencyType { get { return m_currencyType; } }
	public string buttonText { get{ return m_buttonText; }}
	public string androidStoreId { get {return m_androidStoreId; }}
	public string iosStoreId { get {return m_iosStoreId; }}
	public string wp8StoreId { get {return m_wp8StoreId; }}
	public string win8StoreId { get {return m_win8StoreId; }}
	public bool newTier { get { return m_newTier; }}
	public int realMoneyReward { get {return m_realMoneyReward; }}
	public RealMoneyStoreRewardType realMoneyRewardType { get {return m_realMoneyRewardType; }}
	public string promoText { get { return m_promoText; }}
	public string amazonStoreId { get {return m_amazonStoreId; }}
}
