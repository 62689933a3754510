using UnityEngine;

using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Base of an enemy state: OnStateEnter, then OnStateUpdate each frame, then OnStateExit, which
/// either re-enters for a repeat or sets m_state_complete.
/// </summary>
public class BaseBehaviour {
	public EnemyEntity me;
	public float m_state_start_time;

	public bool m_state_complete;

	public int m_repeat_count;
	public int m_repeat_count_iterator;

	protected Dictionary<string, List<GameEntity>> m_vfx;
	protected List<string> m_vfxNames;

	public Dictionary<string, List<GameEntity>> vfx {
		get { return m_vfx; }
		set { m_vfx = value; }
	}

	public List<string> vfxNames {
		get { return m_vfxNames; }
		set { m_vfxNames = value; }
	}

	public BaseBehaviour() {
		m_repeat_count = 0;
		m_repeat_count_iterator = 0;
		m_vfx = new Dictionary<string, List<GameEntity>>();
		m_vfxNames = new List<string>();
	}

	public virtual void OnStateEnter() {
		m_state_start_time = Time.time;
		m_state_complete = false;
		InitEffects();
	}

	public virtual void OnStateUpdate() {

	}

	public virtual void OnStateExit() {
		// A negative m_repeat_count repeats without end. Otherwise m_repeat_count more entries
		// follow the first. m_repeat_count_iterator is set to zero only in the constructor.
		if ( m_repeat_count_iterator < m_repeat_count || m_repeat_count < 0 ) {
			m_repeat_count_iterator++;
			OnStateEnter();
		}
		else {
			m_state_complete = true;
		}
	}

	public virtual void OnStateDestroy() {

	}

	/// <summary>
	/// Clone copies the repeat count but not the iterator, so the copy starts its repeats from
	/// zero. The effect lists are shared with the source until InitEffects rebuilds m_vfx on enter.
	/// </summary>
	public virtual BaseBehaviour Clone(EnemyEntity instance) {

		BaseBehaviour result = new BaseBehaviour();
		result.CopyBaseMembers ( this );
		result.vfx = new Dictionary<string, List<GameEntity>>();
		foreach ( KeyValuePair<string, List<GameEntity>> kv in vfx ) {
			result.vfx.Add ( kv.Key, kv.Value );
		}
		result.vfxNames = new List<string>();
		foreach ( string s in m_vfxNames ) {
			result.vfxNames.Add( s );
		}
		result.me = instance;

		return result;
	}

	public void CopyBaseMembers ( BaseBehaviour other ) {
		m_repeat_count = other.m_repeat_count;
	}

	/// <summary>
	/// Needs me to be set. Runs on every entry, so each repeat spawns a fresh set of effects. Names
	/// with no entry in me.effects get no key in m_vfx.
	/// </summary>
	protected virtual void InitEffects() {
		m_vfx = new Dictionary<string, List<GameEntity>>();

		// For each effect name, look for it in the Enemy
		// For each effect found, instantiate the prefab and store it in m_vfx list
		foreach ( string s in m_vfxNames ) {
			if ( me.effects.ContainsKey( s ) ) {
				foreach ( Effect e in me.effects[ s ] ) {
					GameEntity go = ResourcePool.GetResource( e.model );

					// Initialize vfx object (AttachToPool...)
					go.Initialize();


					// If a locator with this specific name exists, attach the effect to the locator
					Transform t = null;
					// With a locator the effect sits at that child with zero local offset and
					// rotation.
					if ( e.locator != null ) {
						t = UnityEx.FindChild( me.transform, e.locator, false ).transform;
					}
					
					if ( t != null ) {
						go.transform.parent = t;
						go.transform.position = Vector3.zero;
						go.transform.localPosition = Vector3.zero;
						go.transform.localRotation = Quaternion.identity;
					}
					else {
						// World position is set before parenting, so the effect keeps the enemy's
						// position under the new parent.
						go.transform.position = me.transform.position;
						go.transform.parent = me.transform;
					}
					if ( e.autoDestroy ) {
						(go as VFXEntity).autoDestroy = true;
					}
					else {
						(go as VFXEntity).autoDestroy = false;
					}
					// Activate/hide 
					if ( e.timed ) {
						(go as TimedGameEntity).Initialize();
						(go as TimedGameEntity).SetActive();
					}
					else {
						go.Hide ();
					}
					
					// Several effects can share one name; they build up in a single list.
					if ( !m_vfx.ContainsKey( s ) ) {
						m_vfx.Add ( s, new List<GameEntity>() );
					}

					m_vfx[ s ].Add( go );
				}
			}
		}
	}

	// This function activates all effects by vfxName !!! Note that more than one effect may have the same vfxName
	protected void ActivateEffects( string vfxName ) {
		// A name with no spawned effects activates nothing.
		foreach ( KeyValuePair<string, List<GameEntity>> kv in m_vfx ) {
			if ( vfxName == kv.Key ) {
				foreach ( GameEntity g in kv.Value ) {
					g.SetActive();
					g.m_animation.Play();
				}
			}
		}
	}

	// This function deactivates all effects, whatever their vfxName
	protected void DeactivateEffects( string vfxName ) {
		foreach ( KeyValuePair<string, List<GameEntity>> kv in m_vfx ) {
				foreach ( GameEntity g in kv.Value ) {
					g.SetInactive();
					g.m_animation.Stop();
				}
		}
	}

	/// <summary>
	/// A missing "repeat" attribute keeps the current count and returns true. Only an unparsable
	/// value returns false. repeat="3" gives m_repeat_count 2, so the entry runs three times. "0"
	/// and "1" both give 0 and run once. "-1" gives -2, which repeats without end.
	/// </summary>
	public virtual bool FromXML( XElement node ) {

		if (node.Attribute ("repeat") != null) {
			int result;
			if (int.TryParse (node.Attribute ("repeat").Value, out result)) {
				if (result != 0) {
					result--;			//Because result = 1 ~> we want the entry method to run 2 times.
				}							//result = 0 ~> we want the entry only to run 1 time
				m_repeat_count = result;
				return true;
			}
			else {
				return false;
			}
		}
		return true;
	}

}
