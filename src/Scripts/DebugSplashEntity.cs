/*
 * A pooled entity that returns itself to the pool once m_linger_time seconds have passed since
 * Initialize stamped its spawn time.
 */
using UnityEngine;

public class DebugSplashEntity : GameEntity {

	public float m_linger_time;
	public float m_spawn_time;

	public override void Initialize() {
		base.Initialize();
		m_spawn_time = Time.time;
	}

	void Update() {
		if ( Time.time > m_spawn_time + m_linger_time ) {
			SetInactive();
		}
	}
}
