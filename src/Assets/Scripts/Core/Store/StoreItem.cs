/*
 * Represents one store entry whose per-level data comes from XML, and runs the purchase flow
 * against the static PlayerData balances and upgrade levels. The constructor maps a type string to
 * StoreItemType and parses each level node. Buy checks the level cap, deducts crystals or gold,
 * and then either raises the matching upgrade level or starts a pack transaction through
 * EventManager before it advances m_currentLevel. Refresh copies the stored PlayerData level back
 * in. The remaining getters read the entry at m_currentLevel, so that index must stay below the
 * number of level nodes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Upgrade items keep m_currentLevel in step with a PlayerData level. Crystal packs, gold packs and
/// the coin doubler are never advanced by Buy or Refresh, so they always sell from level entry 0.
/// </summary>
public class StoreItem : BaseStoreItem
{
    protected StoreItemType m_type;
    /// <summary>
    /// Index into m_levelProperties for the entry being offered. It starts at 0, and for upgrade
    /// items it counts the levels bought.
    /// </summary>
    private int m_currentLevel;
    /// <summary>
    /// Read from the button_name attribute with string.Empty as the fallback, and passed unchanged
    /// into every StoreItemVisualProperties built below.
    /// </summary>
    private string m_buttonName;

    public StoreItem(string type, XElement node)
    {
        // The match is exact and case-sensitive. A type string that matches no case leaves m_type
        // at the enum's default value.
        switch(type)
        {
            case "BALLISTA_ARROW_RADIUS":
                m_type = StoreItemType.BALLISTA_ARROW_RADIUS;
                break;
            case "BALLISTA_ARROW_SPEED":
                m_type = StoreItemType.BALLISTA_ARROW_SPEED;
                break;
            case "BALLISTA_RATE_OF_FIRE":
                m_type = StoreItemType.BALLISTA_RATE_OF_FIRE;
                break;
            case "BALLISTA_CRITICAL":
                m_type = StoreItemType.BALLISTA_CRITICAL;
                break;
            case "WALL":
                m_type = StoreItemType.WALL;
                break;
            case "ELEMENTAL_EARTH_NUM_OF_BOULDERS":
                m_type = StoreItemType.ELEMENTAL_EARTH_NUM_OF_BOULDERS;
                break;
            case "ELEMENTAL_EARTH_BOULDER_STAY":
                m_type = StoreItemType.ELEMENTAL_EARTH_BOULDER_STAY;
                break;
            case "ELEMENTAL_ICE_SLOW":
                m_type = StoreItemType.ELEMENTAL_ICE_SLOW;
                break;
            case "ELEMENTAL_ICE_FREEZE":
                m_type = StoreItemType.ELEMENTAL_ICE_FREEZE;
                break;
            case "ELEMENTAL_FIRE_TRAP_TIME":
                m_type = StoreItemType.ELEMENTAL_FIRE_TRAP_TIME;
                break;
            case "ELEMENTAL_FIRE_BURN_TIME":
                m_type = StoreItemType.ELEMENTAL_FIRE_BURN_TIME;
                break;
            case "MANA_SIZE":
                m_type = StoreItemType.MANA_SIZE;
                break;
            case "MANA_RECHARGE":
                m_type = StoreItemType.MANA_RECHARGE;
                break;
            case "PICKUP_HEALTH":
                m_type = StoreItemType.PICKUP_HEALTH;
                break;
            case "PICKUP_SHIELD":
                m_type = StoreItemType.PICKUP_SHIELD;
                break;
            case "PICKUP_GOLD":
                m_type = StoreItemType.PICKUP_GOLD;
                break;
            case "PICKUP_MANA":
                m_type = StoreItemType.PICKUP_MANA;
                break;
            case "LUCK":
                m_type = StoreItemType.LUCK;
                break;
            case "SCAVENGE":
                m_type = StoreItemType.SCAVENGE;
                break;
            case "CRYSTAL_PACK":
                m_type = StoreItemType.CRYSTAL_PACK;
                break;
            case "GOLD_PACK":
                m_type = StoreItemType.GOLD_PACK;
                break;
            case "COIN_DOUBLER":
                m_type = StoreItemType.COIN_DOUBLER;
                break;
            case "OFFER_WALL_TRIALPAY":
                m_type = StoreItemType.OFFER_WALL_TRIALPAY;
                break;
            case "OFFER_WALL_SUPERSONIC":
                m_type = StoreItemType.OFFER_WALL_SUPERSONIC;
                break;
        }
        m_buttonName = XMLHelper.GetAttributeString(node, "button_name", string.Empty);
        Init(node);
    }

    protected override void Init(XElement node)
    {
        // The list is rebuilt on each call, so calling Init again replaces the level data rather
        // than appending to it.
        m_levelProperties = new List<StoreItemProperties>();

        //- Get all Level Elements inside Item Node
        IEnumerable<XElement> levelNodes = XMLHelper.GetElements("level", node);

        // Level nodes are added in document order, so the first level node becomes entry 0, which
        // is the entry m_currentLevel starts on.
        foreach (XElement levelNode in levelNodes)
        {
            StoreItemProperties tempItemLevelProperties = new StoreItemProperties(levelNode);
            m_levelProperties.Add(tempItemLevelProperties);
        }
    }


    /// <summary>
    /// Returns MAXLEVEL before touching any balance. CRYSTAL_NOTENOUGH and GOLD_NOTENOUGH leave all
    /// state unchanged, and CANBUY comes back after the charge and the upgrade. The cap treats the
    /// last level node as the ceiling: with 4 level nodes, purchases go through at levels 0, 1 and
    /// 2, and level 3 returns MAXLEVEL.
    /// </summary>
    public override PurchaseState Buy()
    {
        //- Check if the item was already maxed out - EXCEPT FOR CRYSTAL pack, gold pack and coin doubler
        if (m_currentLevel >= m_levelProperties.Count-1 &&
            m_type != StoreItemType.CRYSTAL_PACK &&
            m_type != StoreItemType.GOLD_PACK &&
            m_type != StoreItemType.COIN_DOUBLER)
            return PurchaseState.MAXLEVEL; 

        // Stays 0 for REAL_MONEY entries, since no balance is charged there.
        int balanceBefore = 0;

        switch (m_levelProperties[m_currentLevel].currencyType)
        {
            case CurrencyType.CRYSTALS:
                // Uses the current level's price and currency, and a balance exactly equal to the
                // price is enough.
                if (PlayerData.m_currencyCrystals >= m_levelProperties[m_currentLevel].price)
                {  
                    PlayerData.m_currencyCrystals -= (int)m_levelProperties[m_currentLevel].price;
                    // Rebuilds the pre-purchase balance by adding the price back. With 500
                    // crystals and a price of 120, 380 remain and balanceBefore becomes 500.
                    balanceBefore = PlayerData.m_currencyCrystals + (int)m_levelProperties[m_currentLevel].price;
                }
                else
                    return PurchaseState.CRYSTAL_NOTENOUGH;
                break;

            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold >= m_levelProperties[m_currentLevel].price)
                {
                    PlayerData.m_currencyGold -= (int)m_levelProperties[m_currentLevel].price;
                    balanceBefore = PlayerData.m_currencyGold + (int)m_levelProperties[m_currentLevel].price;

                    // Builds a comma-separated record: the translated title with the 1-based
                    // level, then the price and the remaining gold. At m_currentLevel 0 the level
                    // part reads Lv.1.
                    string logTemp = StringManager.Instance.GetString(m_levelProperties[m_currentLevel].title) + "Lv." + (m_currentLevel + 1) + "," 
                        + m_levelProperties[m_currentLevel].price.ToString() + "," + PlayerData.m_currencyGold.ToString();

                    // Passes the record to the current Android activity's UsedGold method through
                    // Unity's AndroidJavaClass bridge. The using blocks dispose both Java
                    // references once the call returns.
                    using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    using (AndroidJavaObject javaObject = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        javaObject.Call("UsedGold", logTemp);
                    }
                }
                else
                    return PurchaseState.GOLD_NOTENOUGH;
                break;

            // No balance is checked or deducted for this currency or for any currency not listed,
            // and the code goes straight on to apply the item.
            case CurrencyType.REAL_MONEY:
                break;
        }

        // Each upgrade type raises its PlayerData level by one, and the elemental types also raise
        // OnPlayerElementalUpgradeSuccess. The offer wall types have no case here and change no
        // PlayerData value.
        switch (m_type)
        {

            case StoreItemType.BALLISTA_ARROW_RADIUS:
                PlayerData.m_ballistaArrowRadiusLevel++;
                
                break;
            case StoreItemType.BALLISTA_ARROW_SPEED:
                PlayerData.m_ballistaArrowSpeedLevel++;
                
                break;
            case StoreItemType.BALLISTA_RATE_OF_FIRE:
                PlayerData.m_ballistaRateOfFireLevel++;
                
                break;
            case StoreItemType.BALLISTA_CRITICAL:
                PlayerData.m_ballistaCriticalLevel++;
               
                break;
            case StoreItemType.WALL:
                PlayerData.m_wallHealthLevel++;
             
                break;
            case StoreItemType.ELEMENTAL_EARTH_NUM_OF_BOULDERS:
                PlayerData.m_earthNumOfBouldersLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
               
                break;
            case StoreItemType.ELEMENTAL_EARTH_BOULDER_STAY:
                PlayerData.m_earthDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
               
                break;
            case StoreItemType.ELEMENTAL_ICE_SLOW:
                PlayerData.m_iceSlowDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
               
                break;
            case StoreItemType.ELEMENTAL_ICE_FREEZE:
                PlayerData.m_iceFreezeChanceLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
               
                break;
            case StoreItemType.ELEMENTAL_FIRE_TRAP_TIME:
                PlayerData.m_fireTrapDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
               
                break;
            case StoreItemType.ELEMENTAL_FIRE_BURN_TIME:
                PlayerData.m_fireBurnDurationLevel++;
                EventManager.RaiseOnPlayerElementalUpgradeSuccess();
               
                break;
            case StoreItemType.MANA_SIZE:
                PlayerData.m_manaSizeLevel++;
               
                break;
            case StoreItemType.MANA_RECHARGE:
                PlayerData.m_manaRechargeLevel++;
               
                break;
            case StoreItemType.PICKUP_HEALTH:
                PlayerData.m_pickupHealthLevel++;
               
                break;
            case StoreItemType.PICKUP_SHIELD:
                PlayerData.m_pickupShieldLevel++;
               
                break;
            case StoreItemType.PICKUP_GOLD:
                PlayerData.m_pickupGoldLevel++;
              
                break;
            case StoreItemType.PICKUP_MANA:
                PlayerData.m_pickupManaLevel++;
              
                break;
            case StoreItemType.LUCK:
                PlayerData.m_luckLevel++;
               
                break;
            case StoreItemType.SCAVENGE:
                PlayerData.m_scavengeLevel++;
                
                break;
            case StoreItemType.CRYSTAL_PACK:
                // Pack-style items only raise a starting-transaction event carrying the current
                // level's androidStoreId. No PlayerData field is changed for them in this method.
                EventManager.RaiseOnStoreCrystalsStartingTransaction(m_levelProperties[m_currentLevel].androidStoreId);
                               
                break;
            case StoreItemType.GOLD_PACK:
                EventManager.RaiseOnStoreGoldStartingTransaction(m_levelProperties[m_currentLevel].androidStoreId);
                
                break;
            case StoreItemType.COIN_DOUBLER:
                EventManager.RaiseOnStoreCoinDoublerStartingTransaction(m_levelProperties[m_currentLevel].androidStoreId);
                break;
        }

        //- SKIP currentLevel increment if the item is Crystal or Gold or Coin doubler because these items can have infinite purchases
        if (m_type != StoreItemType.CRYSTAL_PACK &&
            m_type != StoreItemType.GOLD_PACK &&
            m_type != StoreItemType.COIN_DOUBLER)
        {
            // Moves past the entry just paid for. That is why the analytics event reads price and
            // currency at m_currentLevel - 1 and reports the new level: buying at level 2 reports
            // entry 2's price and level 3.
            m_currentLevel++;

            //Analytics -> si todo el proceso salio bien (comprado u otorgado)
            EventManager.RaiseOnStoreItemTransactionComplete(m_type.ToString(),
                                                                m_levelProperties[m_currentLevel - 1].price.ToString(),
                                                                m_levelProperties[m_currentLevel - 1].currencyType.ToString(),
                                                                balanceBefore.ToString(),
                                                                false,
                                                                m_currentLevel.ToString());
        }

        // CANBUY here means the purchase went through, not that another purchase is possible.
        return PurchaseState.CANBUY;
    }


    /// <summary>
    /// Reloads m_currentLevel from the matching PlayerData level, overwriting the local count. Pack
    /// types and offer wall types have nothing to copy, so they keep their current index.
    /// </summary>
    public override void Refresh()
    {
        switch(m_type)
        {

            case StoreItemType.BALLISTA_ARROW_RADIUS:
                m_currentLevel = PlayerData.m_ballistaArrowRadiusLevel;
                break;
            case StoreItemType.BALLISTA_ARROW_SPEED:
                m_currentLevel = PlayerData.m_ballistaArrowSpeedLevel;
                break;
            case StoreItemType.BALLISTA_RATE_OF_FIRE:
                m_currentLevel = PlayerData.m_ballistaRateOfFireLevel;
                break;
            case StoreItemType.BALLISTA_CRITICAL:
                m_currentLevel = PlayerData.m_ballistaCriticalLevel;
                break;
            case StoreItemType.WALL:
                m_currentLevel = PlayerData.m_wallHealthLevel;
                break;
            case StoreItemType.ELEMENTAL_EARTH_NUM_OF_BOULDERS:
                m_currentLevel = PlayerData.m_earthNumOfBouldersLevel;
                break;
            case StoreItemType.ELEMENTAL_EARTH_BOULDER_STAY:
                m_currentLevel = PlayerData.m_earthDurationLevel;
                break;
            case StoreItemType.ELEMENTAL_ICE_SLOW:
                m_currentLevel = PlayerData.m_iceSlowDurationLevel;
                break;
            case StoreItemType.ELEMENTAL_ICE_FREEZE:
                m_currentLevel = PlayerData.m_iceFreezeChanceLevel;
                break;
            case StoreItemType.ELEMENTAL_FIRE_TRAP_TIME:
                m_currentLevel = PlayerData.m_fireTrapDurationLevel;
                break;
            case StoreItemType.ELEMENTAL_FIRE_BURN_TIME:
                m_currentLevel = PlayerData.m_fireBurnDurationLevel;
                break;
            case StoreItemType.MANA_SIZE:
                m_currentLevel = PlayerData.m_manaSizeLevel;
                break;
            case StoreItemType.MANA_RECHARGE:
                m_currentLevel = PlayerData.m_manaRechargeLevel;
                break;
            case StoreItemType.PICKUP_HEALTH:
                m_currentLevel = PlayerData.m_pickupHealthLevel;
                break;
            case StoreItemType.PICKUP_SHIELD:
                m_currentLevel = PlayerData.m_pickupShieldLevel;
                break;
            case StoreItemType.PICKUP_GOLD:
                m_currentLevel = PlayerData.m_pickupGoldLevel;
                break;
            case StoreItemType.PICKUP_MANA:
                m_currentLevel = PlayerData.m_pickupManaLevel;
                break;
            case StoreItemType.LUCK:
                m_currentLevel = PlayerData.m_luckLevel;
                break;
            case StoreItemType.SCAVENGE:
                m_currentLevel = PlayerData.m_scavengeLevel;
                break;
            case StoreItemType.CRYSTAL_PACK:
                break;
            case StoreItemType.GOLD_PACK:
                break;
            case StoreItemType.COIN_DOUBLER:
                break;
        }
    }

    /// <summary>
    /// Packs always pass true and false as the two flags. The coin doubler passes the inverse of
    /// PlayerData.m_coinDoublerEnabled and then the flag itself, so enabling it flips both. A maxed
    /// upgrade shows entry m_currentLevel - 1, the last level bought: with 4 nodes at level 3, it
    /// shows entry 2.
    /// </summary>
    public StoreItemVisualProperties GetVisualLevelProperties()
    {
        if (m_type == StoreItemType.CRYSTAL_PACK || m_type == StoreItemType.GOLD_PACK)
            return new StoreItemVisualProperties(true, m_levelProperties[m_currentLevel], m_type, false, m_buttonName);

        //Coin Doubler is not infinite purchase
        if (m_type == StoreItemType.COIN_DOUBLER)
            return new StoreItemVisualProperties(!PlayerData.m_coinDoublerEnabled, m_levelProperties[m_currentLevel], m_type, PlayerData.m_coinDoublerEnabled, m_buttonName);

        if (m_type == StoreItemType.OFFER_WALL_TRIALPAY)
            return new StoreItemVisualProperties(true, m_levelProperties[m_currentLevel], m_type, false, m_buttonName);

        if (m_type == StoreItemType.OFFER_WALL_SUPERSONIC)
        {
            // The Supersonic offer wall always passes false and true as the two flags.
            bool temp = false;
            return new StoreItemVisualProperties(temp , m_levelProperties[m_currentLevel], m_type, !temp, m_buttonName);
        }
            

        //If the current level == item's max level
        if (m_currentLevel >= m_levelProperties.Count - 1)
            return new StoreItemVisualProperties(false, m_levelProperties[m_currentLevel - 1], m_type, true , m_buttonName);
        else
        {
            //Check if player can upgrade this item
            if (PlayerData.m_playerLevel >= m_levelProperties[m_currentLevel].requiredLevel)
                return new StoreItemVisualProperties(true, m_levelProperties[m_currentLevel], m_type, false , m_buttonName);
            else
                return new StoreItemVisualProperties(true, m_levelProperties[m_currentLevel], m_type, false , m_buttonName);
        }
    }

    /// <summary>
    /// Same value as the lower-case currentLevel property at the end of the class.
    /// </summary>
    public int CurrentLevel
    {
        get { return m_currentLevel; }
    }
    
    /// <summary>
    /// Checks only the balance for the current entry, not the level cap or requiredLevel.
    /// REAL_MONEY or any other currency returns false.
    /// </summary>
    public bool CheckIfCanBuy()
    {
        //check if player has enough currency
        switch (m_levelProperties[m_currentLevel].currencyType)
        {
            case CurrencyType.CRYSTALS:
                if (PlayerData.m_currencyCrystals >= m_levelProperties[m_currentLevel].price)
                    return true;
                break;
            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold >= m_levelProperties[m_currentLevel].price)
                    return true;
                break;
        }

        return false;
    }

    public void ShowOfferWall()
    {
        switch (m_type)
        {
            case StoreItemType.OFFER_WALL_TRIALPAY:
                break;
            case StoreItemType.OFFER_WALL_SUPERSONIC:
                break;
        }
    }

    /// <summary>
    /// True when PlayerData.m_playerLevel reaches the current entry's requiredLevel, and an equal
    /// level counts as unlocked.
    /// </summary>
    public bool CheckIfUnlocked()
    {
        //check if user's level is high enough
        if (PlayerData.m_playerLevel >= m_levelProperties[m_currentLevel].requiredLevel)
            return true;

        return false;
    }

    /// <summary>
    /// GetStoreId, IsNewTier and GetIconName read the current entry without a bounds check. A maxed
    /// upgrade sits at the last valid index, but a PlayerData level copied in by Refresh is not
    /// clamped.
    /// </summary>
    public string GetStoreId()
    {
        return m_levelProperties[m_currentLevel].androidStoreId;
    }

    public bool IsNewTier()
    {
        return m_levelProperties[m_currentLevel].newTier;
    }

    public string GetIconName()
    {
        return m_levelProperties[m_currentLevel].icon;
    }
       
    public int currentLevel { get { return this.m_currentLevel; } }

    public string buttonName { get { return m_buttonName; } }

    public StoreItemType type { get { return m_type; } }
}
