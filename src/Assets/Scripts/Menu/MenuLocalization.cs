/*
 * Treats a UILabel's starting text as a string key and at Start swaps in its translation, or the
 * key in brackets when none exists.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class MenuLocalization : MonoBehaviour 
{
	private UILabel m_label;

	public void Start () 
	{
		m_label = GetComponent<UILabel>();
        if (m_label && m_label.text != string.Empty)
        {
            string translation = StringManager.Instance.GetString(m_label.text);
            m_label.text = (translation != null) ? translation : string.Format("[{0}]", m_label.text);
        }
	}
}
