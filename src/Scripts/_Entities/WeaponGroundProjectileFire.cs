/*
 * Fire variant that spawns coals and applies a burn buff to enemy-tagged colliders while they
 * overlap its trigger. FromProperties builds the buff from fire properties and upgrade levels,
 * then runs Initialize.
 */
using UnityEngine;

public class WeaponGroundProjectileFire : WeaponGroundProjectile
{
	private const string SOUND_ID_FIRE_RELEASE = "FIRE_POWER_RELEASE";
	private const string SOUND_ID_FIRE_HIT = "FIRE_POWER_HIT";

	private BuffFireEffect m_buff;

    private readonly string[] ICICLE_IDS = {  "VFX/Coal1",
                                      "VFX/Coal2" };

    public override void Initialize()
    {
        base.Initialize();
        m_icicleIds =  ICICLE_IDS;
        SOUND_ID_PROJECTILE_RELEASE = SOUND_ID_FIRE_RELEASE;
        SOUND_ID_PROJECTILE_HIT = SOUND_ID_FIRE_HIT;
    }

	public override void FromProperties(GroundProjectileProperties props, Vector3 position)
	{
        base.FromProperties(props, position);

		// Set FIRE Buff
		GroundProjectileFireProperties fireProps = props as GroundProjectileFireProperties;

		// A new buff object is created on each call, with values read from props as
		// GroundProjectileFireProperties.
		m_buff = new BuffFireEffect ();
		m_buff.m_fireDamage = fireProps.effectDamage;
        // Burn duration and trap linger time are each chosen by their own upgrade level.
        m_buff.m_fireLinger = fireProps.effectTime[PlayerData.m_fireBurnDurationLevel];
		m_buff.m_firePulse = fireProps.effectPulse;
		m_lingerDuration = props.time[PlayerData.m_fireTrapDurationLevel];

		Initialize();
	}

    void OnTriggerEnter(Collider other) 
    {
		if(other.tag == "EnemyEntity") 
		{
			EnemyEntity enemy = other.GetComponent<EnemyEntity>();
			enemy.ApplyBuff(m_buff);
			// Entering plays the hit sound unless one is already playing. OnTriggerStay reapplies
			// the same buff every physics step, without sound.
			if (!audio.isPlaying) SoundManager.PlaySound(audio, SOUND_ID_PROJECTILE_HIT, false, false);
		}
    }

    void OnTriggerStay(Collider other) 
    {
		if(other.tag == "EnemyEntity") 
		{
            EnemyEntity enemy = other.GetComponent<EnemyEntity>();
            enemy.ApplyBuff(m_buff);
		}
    }
}
