/*
 * Condition that fires when the chosen currency lies strictly between the two bounds of
 * balance_range: "100-500" fires for 101 to 499 but not for 100 or 500.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

public class BalanceRangePromotionCondition : BasePromotionCondition 
{
	private int m_balanceMin;
	private int m_balanceMax;
	private CurrencyType m_currencyType;

	public override void Init (XElement xml)
	{
		base.Init (xml);

		// Split on '-', so the bounds cannot be negative. Text with no '-' makes the lookup of
		// index 1 throw IndexOutOfRangeException, and a non-numeric part makes Convert.ToInt32
		// throw FormatException.
		string[] balanceRange = XMLHelper.GetAttributeString (xml, "balance_range", string.Empty).Split ('-');

		m_balanceMin = Convert.ToInt32 (balanceRange [0]);
		m_balanceMax = Convert.ToInt32 (balanceRange [1]);

		string currency = XMLHelper.GetAttributeString (xml, "currency", string.Empty);
		
		switch(currency.ToLower())
		{
			case "crystals":
			m_currencyType = CurrencyType.CRYSTALS;
			break;
			
			case "gold":
			m_currencyType = CurrencyType.GOLD;
			break;
		}
	}

	public override bool CheckCondition()
	{
		if (m_state != State.DONE)
		{
			base.CheckCondition ();

			switch(m_currencyType)
			{
				case CurrencyType.GOLD:
				
					if(PlayerData.m_currencyGold > m_balanceMin && PlayerData.m_currencyGold < m_balanceMax)
					{
						RaiseEvent();
						return true;
					}
				
				break;

				case CurrencyType.CRYSTALS:
				
					if(PlayerData.m_currencyCrystals > m_balanceMin && PlayerData.m_currencyCrystals < m_balanceMax)
					{
						RaiseEvent();
						return true;
					}
				
				break;
			}
			
			return false;
		}

		return true;
	}
}
