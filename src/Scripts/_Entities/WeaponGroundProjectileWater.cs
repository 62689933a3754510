/*
 * Water variant that spawns icicles and applies a slow-and-freeze buff to enemy-tagged colliders.
 * The buff is applied on trigger entry, trigger stay and physical collision. The hit sound plays
 * on entry and collision only when the audio source is idle.
 */
using UnityEngine;

public class WeaponGroundProjectileWater : WeaponGroundProjectile 
{
    private const string SOUND_ID_ICE_RELEASE = "ICE_POWER_RELEASE";
    private const string SOUND_ID_ICE_HIT = "ICE_POWER_HIT";

	private BuffIceEffect m_buff;

    private string[] m_iceIciclesIds = { "VFX/Icicle1", 
                                         "VFX/Icicle2" };

    public override void Initialize()
    {
        base.Initialize();
        m_icicleIds = m_iceIciclesIds;
        SOUND_ID_PROJECTILE_RELEASE = SOUND_ID_ICE_RELEASE;
        SOUND_ID_PROJECTILE_HIT = SOUND_ID_ICE_HIT;
    }

	public override void FromProperties(GroundProjectileProperties props, Vector3 position)
	{
        base.FromProperties(props, position);

		// Set ICE Buff
		GroundProjectileWaterProperties waterProps = props as GroundProjectileWaterProperties;
		
		m_buff = new BuffIceEffect();
		m_buff.m_speed_factor = waterProps.effectSlow;
        // Slow duration and freeze chance follow upgrade levels, while the slow factor and shatter
        // chance are flat values.
        m_buff.m_ice_linger = waterProps.effectTime[PlayerData.m_iceSlowDurationLevel];
        m_buff.m_freeze_chance = waterProps.effectFreeze[PlayerData.m_iceFreezeChanceLevel];
		m_buff.m_shatter_chance = waterProps.effectShatter;
		// Linger always uses the first entry of props.time, with no upgrade index.
		m_lingerDuration = props.time[ 0 ];

		Initialize();
	}

    void OnTriggerEnter(Collider other) 
    {
		if(other.tag == "EnemyEntity") 
		{
			EnemyEntity enemy = other.GetComponent<EnemyEntity>();
			enemy.ApplyBuff(m_buff);
            if (!audio.isPlaying) SoundManager.PlaySound(audio, SOUND_ID_PROJECTILE_HIT, false, false);
		}
    }
    
    /// <summary>
    /// Covers contact with a non-trigger collider, which the trigger callbacks do not report.
    /// </summary>
    void OnCollisionEnter(Collision col) 
    {
        if (col.collider.tag == "EnemyEntity")
        {
            EnemyEntity enemy = col.collider.GetComponent<EnemyEntity>();
            enemy.ApplyBuff(m_buff);
            if (!audio.isPlaying) SoundManager.PlaySound(audio, SOUND_ID_PROJECTILE_HIT, false, false);
        }
    }

	void OnTriggerStay(Collider other) 
	{
		if(other.tag == "EnemyEntity") 
		{
            EnemyEntity enemy = other.GetComponent<EnemyEntity>();
            // Reapplied every physics step while the enemy stays inside.
            enemy.ApplyBuff(m_buff);
		}
	}
}
