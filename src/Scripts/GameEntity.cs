/*
 * Base for pooled scene objects: it tracks whether each is alive and switches its whole hierarchy
 * on or off. SetInactive also parks the object far off-screen and, unless m_attachToParent is
 * cleared, hands it back to the pool's parent.
 */
using UnityEngine;

public class GameEntity : MonoBehaviour {

    public bool m_is_alive;
    public float m_die_time;
    public bool m_dontDelete = false;
	public Animation m_animation = null;
	public bool m_attachToParent = true;

	public virtual void Initialize() {

	}

    /// <summary>
    /// Must run before anything uses m_animation, which starts null; it takes the first Animation
    /// found on this object or its children.
    /// </summary>
    public void ResolveReferences() {
		m_animation = GetComponentInChildren<Animation>();
	}

	public virtual void SetActive() {
        m_is_alive = true;
        transform.gameObject.SetActiveRecursively(true);
    }

    public virtual void SetInactive() {
        m_is_alive = false;
        m_die_time = Time.time;
        transform.position = new Vector3( -999, -999, -999);
        transform.gameObject.SetActiveRecursively(false);
		if (m_attachToParent) {
			ResourcePool.AttachToPoolParent(this);
		} else if ( GameManager.DEBUG_ENABLED ) {
			Debug.Log("GameEntity :: Not attached to parent :: " + this);
		}
	}

    public virtual void Hide() {
        transform.gameObject.SetActiveRecursively(false);
    }
}
