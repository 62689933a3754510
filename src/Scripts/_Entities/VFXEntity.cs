/*
 * Effect entity that deactivates itself once it is alive and its animation has stopped, unless
 * autoDestroy is turned off. It also deactivates on battle won, level game over and battle over
 * events.
 */
using UnityEngine;

public class VFXEntity : GameEntity
{
	// Private Variables
	private bool m_autoDestroy = true;
	
	// Update is called once per frame
	void Update () 
	{
		// With autoDestroy false the entity stays alive after its animation ends until an event or
		// a caller deactivates it.
		if(m_is_alive && m_autoDestroy && !m_animation.isPlaying)
		{
			SetInactive();
		}
	}

    private void OnEnable()
    {
		EventManager.OnBattleWon += OnDayEnd;
        EventManager.OnLevelGameOver += OnDayEnd;
		EventManager.OnBattleOver += OnBattleOver;
    }

    private void OnDisable()
    {
		EventManager.OnBattleWon -= OnDayEnd;
        EventManager.OnLevelGameOver -= OnDayEnd;
        EventManager.OnBattleOver -= OnBattleOver;
    }

	// Properties
	public bool autoDestroy
	{
		get{ return m_autoDestroy; }
		set{ m_autoDestroy = value; }
	}

    void OnDayEnd(BattleManager level)
    {
        SetInactive();
    }

	void OnBattleOver(BattleManager battle)
	{
		SetInactive();
	}
}
