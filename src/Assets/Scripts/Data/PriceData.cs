/*
 * Parses price tags written as a currency letter and a cost joined by a colon, such as G:250 for
 * 250 gold or c:40 for 40 crystals, and keeps a static table of them. PriceData.Load reads
 * Game/Prices through FileManager and stores one list of tags per price element, one tag per tier.
 * GetPrice, GetPriceString and IsAffordable look prices up by element name and tier, so Load must
 * run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class PriceTag
{
    public PriceTag()
    {
        m_cost = 0;
        m_currency = CurrencyType.GOLD;
    }

    public PriceTag(int cost, CurrencyType currency)
    {
        m_cost = cost;
        m_currency = currency;
    }

    /// <summary>
    /// A string with no colon returns early, leaving m_cost at 0 and m_currency at the enum's
    /// default value, not the GOLD set by the parameterless constructor. An unknown letter only
    /// logs, and the cost is still parsed.
    /// </summary>
    public PriceTag(string s)
    {
        // Only the first two parts are read, so G:10:5 costs 10.
        string[] substrings = s.Split(':');

        if (substrings.Length < 2)
        {
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Could not parse price tag: " + s);
            return;
        }

        switch (substrings[0])
        {
            case "C":
            case "c":
                m_currency = CurrencyType.CRYSTALS;
                break;
            case "G":
            case "g":
                m_currency = CurrencyType.GOLD;
                break;
            default:
                if (GameManager.DEBUG_ENABLED)
                    EventManager.RaiseOnDebugLog("Could not determine currency type for: " + s);
                break;
        }

        if (!int.TryParse(substrings[1], out m_cost))
        {
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Could not parse cost value for: " + s);
        }
    }

    /// <summary>
    /// Parses the same way as the string constructor but reports success. It returns false at the
    /// first failure, by which point m_currency may already have been overwritten, as with G:abc.
    /// </summary>
    public bool FromString(string s)
    {
        string[] substrings = s.Split(':');

        if (substrings.Length < 2)
        {
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Could not parse price tag: " + s);
            return false;
        }

        // Letters are matched exactly, so a tag with a space before its letter is rejected.
        switch (substrings[0])
        {
            case "C":
            case "c":
                m_currency = CurrencyType.CRYSTALS;
                break;
            case "G":
            case "g":
                m_currency = CurrencyType.GOLD;
                break;
            default:
                if (GameManager.DEBUG_ENABLED)
                    EventManager.RaiseOnDebugLog("Could not determine currency type for: " + s);
                return false;
        }

        if (!int.TryParse(substrings[1], out m_cost))
        {
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Could not parse cost value for: " + s);
            return false;
        }
        return true;
    }

    public int m_cost;
    public CurrencyType m_currency;
}

public static class PriceData
{
    /// <summary>
    /// Builds a fresh table on each call, keyed by the local name of each child of prices.
    /// </summary>
    public static void Load()
    {
        m_price_table = new Dictionary<string, List<PriceTag>>();

        XDocument priceDoc = FileManager.m_instance.GetFile("Game/Prices");

        IEnumerable<XElement> priceElements = XMLHelper.GetElements("prices/*", priceDoc);

        foreach (XElement priceElement in priceElements)
        {
            // The first element with a given name wins, and later duplicates are logged and
            // skipped.
            if (m_price_table.ContainsKey(priceElement.Name.LocalName))
            {
                if (GameManager.DEBUG_ENABLED)
                    EventManager.RaiseOnDebugLog("Duplicate price entry found for - " + priceElement.Name);
                continue;
            }

            List<PriceTag> priceTags = new List<PriceTag>();

            // One tag per tier, in order. Tags that fail to parse are dropped, which moves later
            // tags down a tier: G:100,X:5,C:3 gives tier 0 G:100 and tier 1 C:3.
            string[] substrings = priceElement.Value.Split(',');
            
            foreach (string substring in substrings)
            {
                PriceTag priceTag = new PriceTag();
                if(priceTag.FromString(substring))
                    priceTags.Add(priceTag);
            }

            // Elements without a single valid tag are left out, so GetPrice reports them as
            // missing.
            if(priceTags.Count > 0)
                m_price_table[priceElement.Name.LocalName] = priceTags;

        }
    }

    /// <summary>
    /// Tier is a 0-based index into the element's list. An unknown id, or a tier at or past the
    /// list length, logs and returns null.
    /// </summary>
    public static PriceTag GetPrice(string id, int tier)
    {
        if (m_price_table.ContainsKey(id))
        {
            if (tier < m_price_table[id].Count)
            {
                return m_price_table[id][tier];
            }
            else
            {
                if (GameManager.DEBUG_ENABLED)
                    EventManager.RaiseOnDebugLog("Could not find tier entry " + tier + " for item - " + id);
                return null;
            }
        }
        else
        {
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Could not find price entry for id - " + id);
            return null;
        }
    }

    /// <summary>
    /// Formats a tag as the cost plus a currency name, such as 250 Gold. A missing price gives
    /// Unavailable.
    /// </summary>
    public static string GetPriceString(string id, int tier)
    {
        string priceString = "Unavailable";
        
        PriceTag priceTag = GetPrice(id, tier);

        if (priceTag != null)
        {
            string currencyString = string.Empty;
            switch (priceTag.m_currency)
            {
                case CurrencyType.CRYSTALS:
                    currencyString = "Crystals";
                    break;
                case CurrencyType.GOLD:
                    currencyString = "Gold";
                    break;
                
            }
            priceString = priceTag.m_cost.ToString() + " " + currencyString;
        }

        return priceString;
    }

    /// <summary>
    /// Compares the price with the PlayerData balance without deducting. A missing price, or a
    /// currency other than crystals or gold, returns false.
    /// </summary>
    public static bool IsAffordable(string id, int tier)
    {
        PriceTag priceTag = GetPrice(id, tier);

        if (priceTag == null)
            return false;

        switch (priceTag.m_currency)
        {
            case CurrencyType.CRYSTALS:
                if (PlayerData.m_currencyCrystals >= priceTag.m_cost)
                    return true;
                break;
            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold >= priceTag.m_cost)
                    return true;
                break;
        }
        return false;
    }

    public static bool IsAffordable(PriceTag pricetag)
    {
        if (pricetag == null)
            return false;

        switch (pricetag.m_currency)
        {
            case CurrencyType.CRYSTALS:
                if (PlayerData.m_currencyCrystals >= pricetag.m_cost)
                    return true;
                break;
            case CurrencyType.GOLD:
                if (PlayerData.m_currencyGold >= pricetag.m_cost)
                    return true;
                break;
        }
        return false;
    }

    private static Dictionary<string, List<PriceTag>> m_price_table;
}
