using UnityEngine;

// One product the app store sells for real money, as the store manager knows it:
// its id on the store (the item's android_store_id), what it shows and costs, and what it gives.
public class StoreProduct
{
	public string productIdentifier;
	public string title;
	public string description;
	public float price;
	public string currencyCode;
	public string currencySymbol;

	// what a paid purchase gives the player
	public RealMoneyStoreRewardType rewardType;
	public int rewardAmount;

	public StoreProduct(string id, string title, string description, float price, string currencyCode, string currencySymbol, RealMoneyStoreRewardType rewardType, int rewardAmount)
	{
		this.productIdentifier = id;
		this.title = title;
		this.description = description;
		this.price = price;
		this.currencyCode = currencyCode;
		this.currencySymbol = currencySymbol;
		this.rewardType = rewardType;
		this.rewardAmount = rewardAmount;
	}
}
