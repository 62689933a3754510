/*
 * Condition that fires when exactly time whole days have passed since the date recorded in the
 * player's history for promotion_id; without a history entry it never fires.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

public class TimeFromOtherPromotionCondition : BasePromotionCondition 
{
	private string m_otherPromotionID;
	private int m_time;

	public override void Init (XElement xml)
	{
		base.Init (xml);
				
		m_otherPromotionID = XMLHelper.GetAttributeString (xml, "promotion_id", string.Empty);
		m_time = XMLHelper.GetAttributeInt (xml, "time", 0);
	}

	public override bool CheckCondition()
	{
		if (m_state != State.DONE)
		{
			base.CheckCondition ();

			if(PlayerData.m_promotionsHistory.ContainsKey(m_otherPromotionID))
			{
				PromotionHistory promotionHistory = PlayerData.m_promotionsHistory[m_otherPromotionID];
				DateTime now = DateTime.Now;

				// The stored date is cut to midnight before subtracting: recorded at 18:00 and
				// checked at 09:00 two days later gives 2 days 9 hours, so Days is 2 and time 2
				// fires; a day later it no longer matches.
				if(now.Subtract(DateTime.Parse(promotionHistory.date).Date).Days == m_time)
				{
					RaiseEvent();
					return true;
				}
			}
			
			return false;
		}
		
		return true;
	}
}
