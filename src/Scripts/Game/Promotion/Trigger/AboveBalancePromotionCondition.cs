/*
 * Condition that fires when the player's gold or crystals, chosen by the currency attribute, are
 * strictly above balance: with balance 100, a balance of 100 does not fire and 101 does.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

public class AboveBalancePromotionCondition : BasePromotionCondition 
{
	private int m_balance;
	private CurrencyType m_currencyType;

	public override void Init (XElement xml)
	{
		base.Init (xml);

		m_balance = XMLHelper.GetAttributeInt (xml, "balance", 0);

		string currency = XMLHelper.GetAttributeString (xml, "currency", string.Empty);

		// Matched case-insensitively; any other text leaves m_currencyType unchanged.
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
				
					if(PlayerData.m_currencyGold > m_balance)
					{
						RaiseEvent();
						return true;
					}
				
				break;

				case CurrencyType.CRYSTALS:
				
					if(PlayerData.m_currencyCrystals > m_balance)
					{
						RaiseEvent();
						return true;
					}
				
				break;
			}

			return false;
		}
		
		// An already DONE condition reports true, which stops the loop in
		// Promotion.CheckConditions.
		return true;
	}
}
