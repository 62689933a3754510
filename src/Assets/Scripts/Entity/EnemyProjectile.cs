/*
 * Moves a launched projectile along a gravity arc and damages the player when it passes the wall
 * plane. ReleaseProjectile aims at a target and sets the launch velocity. Update then advances
 * position and velocity each frame, but only while the entity is alive and released. Once the
 * projectile's z drops below NavigationGrid.m_plane_wall_z it raises player damage and
 * deactivates. The battle-over event also stops and deactivates it.
 */
using UnityEngine;

public class EnemyProjectile : GameEntity
{
    private Vector3             m_velocity;
    private bool                m_released;

    public float                 m_speed = 100;
    public int                   m_damage = 1;

    public override void Initialize()
	{		
        base.Initialize();
    }

    public void ReleaseProjectile(Vector3 target)
    {
        Quaternion rotation;
        // The aim comes from the start position, the target and m_speed. The resulting rotation is
        // used both to orient the model and, on the next lines, to derive the launch velocity.
        MathEx.CalculateRotationToHit(transform.position, target, m_speed, false, out rotation);

        transform.rotation  = rotation;
        // This reads back the rotation set on the line above, so the two lines must stay in this
        // order. The pitch is passed negated.
        m_velocity = MathEx.CalculateVelocityFromRotation(-transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, m_speed);
        m_released = true;
    }

    private void Update()
	{
        if (m_is_alive == false || m_released == false)
        {
            return;
        }

        transform.position += m_velocity * Time.deltaTime;
        // Position is advanced before gravity is added, so each frame moves with the previous
        // frame's velocity.
        m_velocity += Vector3.up * (MathEx.fGravity * Time.deltaTime);

        if (transform.position.z < NavigationGrid.m_plane_wall_z)
        {
            // Clearing m_released makes every later Update return early, so the damage event is
            // raised only once per release.
            m_released = false;
            EventManager.RaiseOnPlayerTakeDamage(m_damage);

            SetInactive();
            return;
        }
    }

    private void OnEnable()
    {
        EventManager.OnBattleOver += OnBattleOver;
    }

    private void OnDisable()
    {
        EventManager.OnBattleOver -= OnBattleOver;
    }

    private void OnBattleOver(BattleManager battle)
    {
        m_released = false;
		m_is_alive = false;
        
        SetInactive();
    }
}
