/*
 * Bundles a StoreItemProperties with its display state: enabled and maxed flags, item type and
 * button name, all set once by the constructor.
 */
using UnityEngine;

public class StoreItemVisualProperties {
	public bool m_enabled;
	public bool m_maxed;
	public StoreItemProperties m_properties;
	public StoreItemType m_type;
	public string m_buttonName;
	public StoreItemVisualProperties(bool enabled, StoreItemProperties properties, StoreItemType type, bool maxed, string buttonName)
	{
		m_enabled = enabled;
		m_properties = properties;
		m_type = type;
		m_maxed = maxed;
		m_buttonName = buttonName;
	}
}
