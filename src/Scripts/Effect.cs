using System.Xml.Linq;

// An effect an enemy shows during a behaviour (EnemyProperties.effects, by effect name):
// <effect name="signal" model="VFX/Enemies/Signal" locator="loc_Head" autodestroy="yes" timed="no"/>
// model is a pooled VFXEntity (TimedGameEntity when timed), locator a child of the enemy to hang it on.
public class Effect
{
	public string model;
	public string locator;
	public bool autoDestroy;
	public bool timed;

	public bool FromXML(XElement node)
	{
		model = XMLHelper.GetAttributeString(node, "model", null);
		locator = XMLHelper.GetAttributeString(node, "locator", null);
		autoDestroy = XMLHelper.GetAttributeBool(node, "autodestroy", false);
		timed = XMLHelper.GetAttributeBool(node, "timed", false);

		return !string.IsNullOrEmpty(model);
	}
}
