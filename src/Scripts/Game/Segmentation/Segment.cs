/*
 * Describes a player segment read from XML and tests the player against it. CheckSegment returns
 * false at the first criterion the PlayerData values fail (purchase count, purchase total, days
 * since install, average session length, days since last opening) and returns true when all of
 * them pass. Missing minimum attributes default to 0.
 */
using UnityEngine;
using System.Xml.Linq;
using System;

public class Segment 
{
	private string m_id;
	private int m_minPurchaseCount;
	private float m_minPurchaseTotalSum;
	private int m_minSeniority;
	private float m_minAverageSessionDuration;
	private int m_minTimeSinceLastSession;
	private int m_maxTimeSinceLastSession;
	private string[] m_itemsBoughtIdsAndroid;
	private string[] m_itemsBoughtIdsIOS;

	public Segment(XElement node)
	{
		FromXml (node);		
	}

	public void FromXml(XElement node)
	{
		m_id = XMLHelper.GetAttributeString (node, "id", string.Empty);
		m_minPurchaseCount = XMLHelper.GetAttributeInt (node, "min_purchase_count", 0);
		m_minPurchaseTotalSum = XMLHelper.GetAttributeFloat (node, "min_purchase_total_sum", 0);
		m_minSeniority = XMLHelper.GetAttributeInt (node, "min_seniority", 0);
		m_minAverageSessionDuration = XMLHelper.GetAttributeFloat(node, "min_average_session_time", 0);
		// A day range written as min-max; when the attribute is absent it defaults to 0 to
		// int.MaxValue, so the last-session test passes for any non-negative gap.
		string[] timeFromLastSession = XMLHelper.GetAttributeString (node, "time_from_last_session_range", "0-" + int.MaxValue).Split ('-');
		m_minTimeSinceLastSession = Convert.ToInt32 (timeFromLastSession [0]);
		m_maxTimeSinceLastSession = Convert.ToInt32 (timeFromLastSession [1]);
		m_itemsBoughtIdsAndroid = XMLHelper.GetAttributeString (node, "item_bought_ids_android", string.Empty).Split (',');
		m_itemsBoughtIdsIOS = XMLHelper.GetAttributeString (node, "item_bought_ids_ios", string.Empty).Split (',');
	}

	/// <summary>
	/// The dates are parsed with DateTime.Parse and compared in whole days, truncated, so 1 day 23
	/// hours counts as 1.
	/// </summary>
	public bool CheckSegment()
	{
		// Number of previous purchases.
		if(PlayerData.m_realMoneyPurchasesCount < m_minPurchaseCount)
			return false;

		// Total value in dollars (or any other hard currency valid) of previous purchases 
		if(PlayerData.m_realMoneyPurchasesAmount < m_minPurchaseTotalSum)
			return false;

		// Days from the the first login.
		if(DateTime.Now.Subtract(DateTime.Parse(PlayerData.m_installDate)).Days < m_minSeniority)
			return false;

		// Average session duration
		if(PlayerData.m_averageSessionDuration < m_minAverageSessionDuration)
			return false;

		// Time after the last login.
		int daysSinceLastSession = DateTime.Now.Subtract(DateTime.Parse(PlayerData.m_lastOpeningDate)).Days;

		// Both ends are inclusive: with range 3-7, a gap of 3 or 7 days passes and a gap of 8
		// fails.
		if((daysSinceLastSession < m_minTimeSinceLastSession || daysSinceLastSession>m_maxTimeSinceLastSession))
			return false;

		// Items bought
		string[] itemBoughtIds = m_itemsBoughtIdsAndroid;

		return true;
	}

	public string id
	{
		get{ return m_id;}
	}
}
