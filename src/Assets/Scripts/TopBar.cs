/*
 * Wraps a top-bar UI built from NGUI widgets. The constructor runs once, finds named objects under
 * one root transform and stores their labels, sprite and area transforms in public fields, so
 * other code can set the level, progress, gold, crystal and battle-number displays directly.
 */
using UnityEngine;

public class TopBar
{
	/// <summary>
	/// The root transform given to the constructor, which every lookup searches from.
	/// </summary>
	public Transform m_parent;
	public Transform m_levelParent;
	public Transform m_battleNumberParent;

	public UILabel m_levelLabel;
	public UILabel m_levelProgressLabel;
	public UISprite m_levelProgressSprite;

	public UILabel m_totalGoldLabel;
	public UILabel m_totalCrystalLabel;
	public UILabel m_buttonBattleNumberLabel;

	public TopBar( Transform transform )
	{
		m_parent = transform;

		// The names passed here must match the object names in the hierarchy under the root.
		m_levelLabel = UnityEx.FindGameObject( transform, "TopBarLevelLabel", false ).GetComponent<UILabel>();
		m_levelProgressLabel = UnityEx.FindGameObject( transform, "TopBarXPLabel", false ).GetComponent<UILabel>();
		m_totalGoldLabel = UnityEx.FindGameObject( transform, "TopBarGoldLabel", false ).GetComponent<UILabel>();
		m_totalCrystalLabel = UnityEx.FindGameObject( transform, "TopBarCrystalsLabel", false ).GetComponent<UILabel>();
		m_levelProgressSprite = UnityEx.FindGameObject( transform, "TopBarLevelBar", false ).GetComponent<UISprite>();
		m_levelParent = UnityEx.FindGameObject( transform, "TopBarLevelArea", false ).transform;
		m_battleNumberParent = UnityEx.FindGameObject( transform, "TopBarBattleArea", false ).transform;
		m_buttonBattleNumberLabel = UnityEx.FindGameObject( transform, "TopBarBattleNumLabel", false ).GetComponent<UILabel>();
	}

}
