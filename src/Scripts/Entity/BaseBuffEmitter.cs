using UnityEngine;

// Gives its buff to the enemies around its enemy: every m_frequency seconds it raises EventManager.OnEnemyBuff
// at the enemy's position with m_radius (each EnemyEntity checks whether it is inside; the emitter's own enemy is not).
public class BaseBuffEmitter
{
	public BaseBuff m_buff;
	public float m_radius;
	public float m_frequency;
	public EnemyEntity m_emissionOrigin;

	private float m_lastEmission;
	private bool m_emitted;

	public void Update()
	{
		if (m_buff == null || m_emissionOrigin == null || m_emissionOrigin.m_hitpoints <= 0.0f)
			return;

		if (m_emitted && Time.time < m_lastEmission + m_frequency)
			return;

		m_emitted = true;
		m_lastEmission = Time.time;
		EventManager.RaiseOnEnemyBuff(m_emissionOrigin.transform.position, m_radius, m_buff);
	}
}
