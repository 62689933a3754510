using UnityEngine;

// A battle's place on the map: one locator under MapManager.m_battlesLocators. MapManager puts a battle
// object (MapObjectBattle) where it stands, for battle m_battleIndex (1 = the first battle); the battle
// shows on the map once the player's current battle has reached m_visibleIndex.
public class MapBattleData : MonoBehaviour
{
	public int m_battleIndex = 1;
	public int m_visibleIndex = 1;
}
