using UnityEngine;

public class ExplosionVFX : VFXEntity
{
	// Update is called once per frame
	void Update () 
	{
		// Deactivates only after both the animation and its audio have stopped playing.
		if(m_is_alive && !m_animation.isPlaying && !audio.isPlaying)
		{
			SetInactive();
		}
	}
}
