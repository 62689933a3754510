/*
 * Damages the first enemy that enters its trigger, plays an explosion, then tracks when the
 * explosion animation ends. Only the IDLE state accepts a hit. A hit moves to ANIMATING, Update
 * moves to DONE once the animation stops, and SetActive resets to IDLE so a pooled boulder can
 * fire again.
 */
using System;
using UnityEngine;

public class Boulder : GameEntity
{
    enum State 
    {
        IDLE,
        ANIMATING,
        DONE
    };

    State m_state = State.IDLE;
    private const string SOUND_ID = "BOULDER_EXPLODE_SOUND";

    public override void SetActive()
    {
        m_state = State.IDLE;
        base.SetActive();
    }

    public void OnTriggerEnter(Collider other)
    {
        // Any trigger entry after the first hit is ignored, so a boulder damages at most one enemy
        // per activation.
        if (m_state != State.IDLE)
        {
            return;
        }

        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log("ENTER" + other.name);
        }

        if (other.tag.Equals("EnemyEntity"))
        {
            EnemyEntity e = other.GetComponent<EnemyEntity>();
            // ELEMENTAL_GROUND damage passes EnemyEntity's invincibility filter. As the last
            // damage type taken, it also turns that enemy's death into an EARTH death.
            e.TakeDamage(30, DamageType.ELEMENTAL_GROUND);
            SoundManager.PlaySound(audio, SOUND_ID, false, false, 0.0f);
            m_animation.Play("explosion");
            m_state = State.ANIMATING;
        }
    }

    public void Update()
    {
        if (m_state == State.ANIMATING && !m_animation.isPlaying)
        {
            m_state = State.DONE;
        }
    }

}
