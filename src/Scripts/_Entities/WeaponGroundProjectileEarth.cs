/*
 * Earth variant that spawns boulders. Its linger time and boulder count come from the player's
 * earth upgrade levels, and its trigger handlers apply no buff.
 */
using UnityEngine;

public class WeaponGroundProjectileEarth : WeaponGroundProjectile
{
    private const string SOUND_ID_EARTH_RELEASE = "EARTH_POWER_RELEASE";
    private const string SOUND_ID_EARTH_HIT = "EARTH_POWER_HIT";

    private readonly string[] ICICLE_IDS = { "VFX/Boulder1" };

	public override void Initialize()
    {
        base.Initialize();
        // Sets the spawn ids and sound keys that ReleaseProjectile and ReleaseIcicle read.
        m_icicleIds = ICICLE_IDS;
        SOUND_ID_PROJECTILE_RELEASE = SOUND_ID_EARTH_RELEASE;
        SOUND_ID_PROJECTILE_HIT = SOUND_ID_EARTH_HIT;
    }

    public override void FromProperties(GroundProjectileProperties props, Vector3 position)
    {
        base.FromProperties(props, position);
        // Upgrade levels index the per-level arrays. Base density changes here, so the array sized
        // by base.FromProperties is rebuilt.
        m_lingerDuration = props.time[PlayerData.m_earthDurationLevel];
        m_baseIciclesDensity = props.baseIciclesDensity[PlayerData.m_earthNumOfBouldersLevel];
        m_icicles = new GameEntity[m_iciclesDensity + m_baseIciclesDensity];

        Initialize();
    }

    void OnTriggerEnter(Collider other)
    {
    }

	// Damage mechanisms managed by Weapon
    void OnTriggerStay(Collider other)
    {
    }
}
