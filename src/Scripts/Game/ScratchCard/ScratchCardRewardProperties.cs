/*
 * Reads one scratch-card reward from XML: its probability weight and, for type "currency" in any
 * case, its gold and crystal amounts.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

public class ScratchCardRewardProperties 
{
	public enum Type
	{
		CURRENCY, 
	}
	
	private Type m_type;
	private int m_goldBonus;
	private int m_crystalBonus;
	private float m_probability;

	public ScratchCardRewardProperties(XElement node)
	{
		m_goldBonus = 0;
		m_crystalBonus = 0;
		FromXML(node);
	}

	public void FromXML(XElement node)
	{
		string type = XMLHelper.GetAttributeString (node, "type", string.Empty);
		m_probability = XMLHelper.GetAttributeFloat (node, "probability", 0);

		// Any other type keeps both bonuses at the constructor's 0 and m_type at CURRENCY, but its
		// probability still counts in the weighted draw.
		switch (type.ToLower()) 
		{
			case "currency":
				m_type = Type.CURRENCY;
				m_goldBonus = XMLHelper.GetAttributeInt(node, "gold", 0);
				m_crystalBonus = XMLHelper.GetAttributeInt(node, "crystal", 0);
			break;		
		}
	}

	public int crystalBonus
	{
		get{return m_crystalBonus;}
	}

	public int goldBonus
	{
		get{return m_goldBonus;}
	}

	public float probability
	{
		get{return m_probability;}
	}

	public Type rewardType
	{
		get{return m_type;}
	}
}
