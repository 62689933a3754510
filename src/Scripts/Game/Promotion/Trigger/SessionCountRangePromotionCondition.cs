/*
 * Condition that fires when PlayerData.m_currentSession lies in the range attribute, with both
 * bounds included: "2-4" fires on sessions 2, 3 and 4.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

public class SessionCountRangePromotionCondition : BasePromotionCondition 
{
	private int m_minSessionIndex;
	private int m_maxSessionIndex;

	public override void Init (XElement xml)
	{
		base.Init (xml);

		// The first part is the minimum and the second the maximum; a missing second part throws.
		string[] rangeSession = XMLHelper.GetAttributeString (xml, "range", string.Empty).Split ('-');

		m_minSessionIndex = Convert.ToInt32 (rangeSession [0]);
		m_maxSessionIndex = Convert.ToInt32 (rangeSession [1]);
	}

	public override bool CheckCondition()
	{
		if (m_state != State.DONE)
		{
			base.CheckCondition ();

			if(PlayerData.m_currentSession >= m_minSessionIndex && PlayerData.m_currentSession <= m_maxSessionIndex)
			{
				RaiseEvent();
				return true;
			}
			
			return false;
		}
		
		return true;
	}
}
