/*
 * Condition that fires once PlayerData.m_currentSession reaches the min attribute, inclusive: min
 * 3 fires on session 3 and every later one.
 */
using UnityEngine;
using System.Xml.Linq;

public class MinSessionCountPromotionCondition : BasePromotionCondition 
{
	private int m_minSession;

	public override void Init (XElement xml)
	{
		base.Init (xml);

		m_minSession = XMLHelper.GetAttributeInt (xml, "min", 0);
	}

	public override bool CheckCondition()
	{
		if (m_state != State.DONE)
		{
			base.CheckCondition ();

			if(PlayerData.m_currentSession >= m_minSession)
			{
				RaiseEvent();
				return true;
			}
			
			return false;
		}
		
		return true;
	}
}
