/*
 * Parses the TiLiXiaoHao element into a ScoreProperties and returns the tiLi value from
 * GuanQiaXiaoHao for a 1-based battle, so Init must run first.
 */
using System.Xml.Linq;
using UnityEngine;

public class TiLiManager
{

    public static ScoreProperties m_properties;

    public TiLiManager()
    {

    }

    public static void Init(XDocument doc)
    {
        XElement node = XMLHelper.GetElement("TiLiXiaoHao", doc);
        m_properties = new ScoreProperties(node);
    }

    public static int TiLiXiaoHaoFromBattle(int battle)
    {
        return m_properties.GuanQiaXiaoHao[battle - 1].tiLi;
    }
    
}
