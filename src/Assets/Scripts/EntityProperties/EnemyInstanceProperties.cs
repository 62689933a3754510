using UnityEngine;
using System.Xml.Linq;

// One enemy of a wave (<wave><enemies><enemy id="Barbarian" delay="0.5" x="-2" y="0"/>):
// which enemy (Enemies/<id>), how long after the wave starts it comes, and where.
// x is a column counted from the middle of the arena (absent: any column), y the row counted from the back.
public class EnemyInstanceProperties
{
	public string m_enemyID;
	public float m_spawn_delay;

	public bool m_has_column;
	public int m_column;
	public int m_row;

	public bool FromXML(XElement node)
	{
		m_enemyID = XMLHelper.GetAttributeString(node, "id", null);
		if (string.IsNullOrEmpty(m_enemyID))
		{
			if (GameManager.DEBUG_ENABLED)
				EventManager.RaiseOnDebugLog("Enemy instance without id");

			return false;
		}

		m_spawn_delay = XMLHelper.GetAttributeFloat(node, "delay", 0.0f);

		m_has_column = node.Attribute("x") != null;
		m_column = XMLHelper.GetAttributeInt(node, "x", 0);
		m_row = XMLHelper.GetAttributeInt(node, "y", 0);

		return true;
	}
}
