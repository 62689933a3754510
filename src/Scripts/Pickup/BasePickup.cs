/*
 * Base for pickups applied to the player. OnStateEnter stamps the start time, clears the complete
 * flag and plays the sound whose id a subclass constructor stores in SOUND_ID_PICKUP. OnStateExit
 * marks the pickup complete.
 */
using UnityEngine;
using System.Xml.Linq;

public class BasePickup
{
    public PlayerManager       me;
    public float            m_state_start_time;
    public bool             m_state_complete;
    
    protected string SOUND_ID_PICKUP;
    
    //
    // Public
    //

    public BasePickup(PlayerManager player)
    {
        me = player;
    }

    public virtual void OnStateEnter()
    {
        m_state_start_time = Time.time;
        m_state_complete = false;
        SoundManager.PlaySound(me.audio, SOUND_ID_PICKUP, false, false, 0.0f);
    }

    public virtual void OnStateUpdate()
    {
    }

    public virtual void OnStateExit()
    {
        m_state_complete = true;
    }

    public virtual bool FromXML(XElement xml)
    {
        return true;
    }
}
