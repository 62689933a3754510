/*
 * Condition that fires when the player's level is within level_range, with both ends included:
 * "5-10" fires at 5 and at 10 but not at 4 or 11.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

public class PlayerLevelRangePromotionCondition : BasePromotionCondition 
{
	private int m_minLevel;
	private int m_maxLevel;

	public override void Init (XElement xml)
	{
		base.Init (xml);
		
		// Text without '-' splits to one element, so reading index 1 throws.
		string[] levelRange = XMLHelper.GetAttributeString (xml, "level_range", string.Empty).Split ('-');
		
		m_minLevel = Convert.ToInt32 (levelRange [0]);
		m_maxLevel = Convert.ToInt32 (levelRange [1]);

	}
	
	public override bool CheckCondition()
	{
		if (m_state != State.DONE)
		{
			base.CheckCondition ();

			if(PlayerData.m_playerLevel >= m_minLevel && PlayerData.m_playerLevel <= m_maxLevel)
			{
				RaiseEvent();
				return true;
			}
			
			return false; 
		}

		return true;
	}
}
