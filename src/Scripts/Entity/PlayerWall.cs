/*
 * Builds the player's wall for the current wall level. FromXML loads a health value and a model
 * name per level. Initialize sets full health for the level from PlayerData.m_wallHealthLevel,
 * swaps in that level's model from the resource pool under this transform, and moves the wall to
 * the scene's locator. A debug event raises the level and reinitializes.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class PlayerWall : GameEntity
{
    public List<string> m_models;
    public GameEntity   m_modelObject;

    public int          m_currentHealth;
    public int          m_maxHealth;

    public List<int>    m_healthLevels;


    public override void Initialize()
    {
        // The level indexes both lists, so each needs an entry for it. FromXML adds one of each
        // per level element, which keeps them the same length. Health resets to full: levels [100,
        // 150] at level 1 give 150 of 150.
        m_currentHealth = m_healthLevels[PlayerData.m_wallHealthLevel];
        m_maxHealth = m_healthLevels[PlayerData.m_wallHealthLevel];

        // The previous model is deactivated before a new one is taken, so repeated Initialize
        // calls don't leave two models attached.
        if (m_modelObject != null)
        {
            m_modelObject.SetInactive();
        }

        m_modelObject = ResourcePool.GetResource(m_models[PlayerData.m_wallHealthLevel]);
        m_modelObject.transform.parent = transform;
        m_modelObject.transform.localPosition = Vector3.zero;

        // GameObject.Find returns null when no active object has this name, and the next line
        // would then throw.
        var obj = GameObject.Find("locator_wall");
        var trans = obj.transform;

        this.transform.position = trans.position;
        this.transform.rotation = trans.rotation;
    }

    public bool FromXML(XElement xml)
    {
        m_healthLevels = new List<int>();
        m_models = new List<string>();

        XElement xmlLevels = XMLHelper.GetElement("levels", xml);
		
		// A level without attributes adds health 0 and an empty model name; the method returns
		// true whatever it reads.
		foreach	(XElement xmlLevel in XMLHelper.GetElements("level", xmlLevels))
        {
            m_healthLevels.Add	(XMLHelper.GetAttributeInt(xmlLevel, "health", 0));
            m_models.Add		(XMLHelper.GetAttributeString(xmlLevel, "model", string.Empty));          
        }

        return true;
    }

    private void OnEnable()
    {
        EventManager.OnDebugUpgradeWall += OnDebugUpgradeWall;
    }

    private void OnDisable()
    {
        EventManager.OnDebugUpgradeWall -= OnDebugUpgradeWall;
    }
	
	private void OnDebugUpgradeWall()
	{
		// Stops at level 16, which needs 17 entries in each list.
		if (PlayerData.m_wallHealthLevel < 16)
		{
			PlayerData.m_wallHealthLevel++;
			Initialize();
		}
	}
}
