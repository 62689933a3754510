/*
 * Runs one enemy. FromProperties copies configured values and clones behaviours, then calls
 * Initialize, which resets the live stats and enters the spawn behaviour. Each Update removes an
 * expired damage flash, starts dying at zero hitpoints and ticks buffs. It then either advances
 * the current behaviour or picks the next one: the reach-wall behaviour when the enemy sits on the
 * last rows, else the next listed behaviour, else the default. Projectile hits and buffs arrive as
 * broadcast events, filtered by position and by the airborne, invincible and buff flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;

public class EnemyEntity : GameEntity
{
    // General properties

    public string			m_name;
    public Grid2			m_position;
    public Grid2			m_size;

    /// <summary>
    /// The m_base_ fields hold configured values. Initialize copies them into the live fields, so
    /// changes to live values last only until the next Initialize.
    /// </summary>
    public float            m_base_hitpoints;
    public float			m_base_speed;
    public float            m_base_rotate_speed;
	public float			m_hitpoints;
    public float			m_speed;
    public float			m_rotate_speed;
	public float			m_damage_time;

	public int				m_base_damage;
	public int				m_base_score;
	public int				m_base_xp;
	public int				m_base_gold;

	public int				m_damage;
	public int				m_score;
	public int				m_xp;
	public int				m_gold;

    public float            m_mana_value;

    public bool				m_is_invincible;
	public bool				m_is_dying;
    public bool             m_is_airborne;
    public bool             m_is_immobilized;
    public bool             m_die_on_wall;

	public DamageType       m_last_damage_type;
	
	// Effects

	private Dictionary<string, List<Effect>>	m_effects = null;
	public Dictionary<string, List<Effect>> effects { get { return m_effects; } }

    public string				m_effect_shield;
	public string				m_effect_fire;
	public string				m_effect_ice;
	public string[]				m_animation_die;
    public string				m_effectBackFireJetpack;
    public string				m_effectBackFireEquite;
    public string				m_effectSignal;
	public string				m_effectShoot;
	public float				m_spawnEffectTime = 1.0f;

    // Sounds

    public string   m_sound_spawn;
    public string   m_sound_die;
    public string   m_sound_attack_fire;
    public string   m_sound_attack_charge;
    public string   m_sound_jump;

    public string   m_sound_spawn_chatter;
    public string   m_sound_death_chatter;
    public string   m_sound_reach_wall_chatter;
    public string   m_sound_jump_chatter;

    public AudioSource m_chatterAudioSource;

    // Control flags

	public bool             m_move_interrupted;
	/// <summary>
	/// TakeDamage sets this for every damage type except ELEMENTAL_FIRE; this class never clears
	/// it.
	/// </summary>
	public bool             m_attack_interrupted;
    public bool             m_recieve_buff;
    public bool             m_base_recieve_buff = true;
	
	// Behaviour

	protected List<BaseBehaviour>				m_behaviours;		
	protected BaseBehaviour						m_current_behaviour;
	protected int								m_current_behaviour_index;
	protected BaseBehaviour						m_spawn_behaviour;
	protected BaseBehaviour						m_die_behaviour;
	protected BaseBehaviour						m_default_behaviour;
    protected BaseBehaviour                     m_reach_wall_behaviour;

	// Buffs

    protected Dictionary<string, BaseBuff>		m_active_buffs;
    protected List<string>                      m_expired_buffs;
	public	BaseBuffEmitter						m_buff_emitter;
	
    // Material
  
    protected Dictionary<Renderer, Material>    m_node_materials;
    protected Material                          m_damage_highlight_material;
    protected float                             m_damage_highlight_start;
    protected float                             m_damage_highlight_linger;
    protected bool                              m_damage_highlight_active;

    // Pickups

    public bool                         m_has_pickup;
    public Dictionary<string, float>    m_pickup_probability;
    /// <summary>
    /// The type's total probability plus the player's luck modifier, set in FromProperties.
    /// </summary>
    public float                        m_pickup_total_probability;
    public Dictionary<string, GameEntity>   m_behaviourAnimations;

	//
	// Methods
	//

	private void Start()
    {
		m_active_buffs = new Dictionary<string, BaseBuff>();
        m_expired_buffs = new List<string>();

        m_damage_highlight_linger = 0.1f;
        m_damage_highlight_material = ResourceManager.GetResource("Materials/Red") as Material;

        m_node_materials = new Dictionary<Renderer, Material>();

        // Passing true includes inactive children. Only renderers whose shared material uses the
        // named unlit shader are recorded, so only those flash red.
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        foreach (Renderer renderer in renderers)
        {
            if (renderer.sharedMaterial != null && renderer.sharedMaterial.shader.name == "Mobile/Unlit (Supports Lightmap)")
            {
                m_node_materials.Add(renderer, renderer.sharedMaterial);
            }
        }
	}

	/// <summary>
	/// Resets per-spawn state from the base values, restarts the behaviour list at 0, and enters
	/// the spawn behaviour. FromProperties must have created m_spawn_behaviour before this runs.
	/// Every animation state's speed is reset to 1.
	/// </summary>
	public override void Initialize()
	{		
        base.Initialize();

        m_is_dying          = false;
        m_is_airborne       = false;
        m_is_invincible     = false;
        m_is_immobilized    = false;

        m_hitpoints         = m_base_hitpoints;
        m_speed             = m_base_speed;
        
        m_score				= m_base_score;
        m_xp				= m_base_xp;
        m_gold				= m_base_gold;
        m_damage            = m_base_damage;

        m_rotate_speed      = m_base_rotate_speed;
		        
        m_recieve_buff		= m_base_recieve_buff;

        m_current_behaviour_index = 0;
        m_current_behaviour = m_spawn_behaviour;
        m_current_behaviour.OnStateEnter();

        EventManager.RaiseOnEnemySpawn(this);

        foreach (AnimationState state in m_animation)
        {
            state.speed = 1.0f;
        }
    }

    private void Update()
    {	
        // This check sits above the alive test, so a flash started just before deactivation is
        // still undone.
        if (m_damage_highlight_active && Time.time > m_damage_highlight_start + m_damage_highlight_linger)
        {
            RemoveMaterialEffect();
        }

        // All of the following methods require the enemy entity to be alive

        if (m_is_alive == false)
        {
            return;
        }

        // Die...

        if (m_is_dying == false && m_hitpoints <= 0)
        {
            Die();
            return;
        }

        // No buff connected to enemy - no need to parse buffs etc...

        if (m_buff_emitter != null)
        {
            m_buff_emitter.Update();
        }

        // Go through buff and check see which ones needs to be removed due to time

        foreach (BaseBuff buff in m_active_buffs.Values)
        {
            buff.OnStateUpdate();
            if (buff.m_stateComplete == true)
            {
                m_expired_buffs.Add(buff.m_buffId);
            }
        }

        // Remove buffs that are no longer active

        if (m_expired_buffs.Count > 0)
        {
            foreach (string buff_id in m_expired_buffs)
            {
                m_active_buffs.Remove(buff_id);
            }
            m_expired_buffs.Clear();
        }

        // If the entity is currently immobilized it will not parse it's behaviour

        if (m_is_immobilized == true)
        {
            return;
        }

        // If the current state is not yet done - then push it to the next state

        if (m_current_behaviour.m_state_complete == false)
        {
            m_current_behaviour.OnStateUpdate();
            return;
        }

        // Special behaviour, the entity has ones y-position reach the floor - stop running around.

        if (m_position.y == NavigationGrid.m_grid_size.y - m_size.y)
        {
            m_current_behaviour = m_reach_wall_behaviour;
            m_current_behaviour.OnStateEnter();
            return;
        }

        // If there are still behaviours left, continue

        if (m_behaviours.Count > m_current_behaviour_index)
        {
            m_current_behaviour = m_behaviours[m_current_behaviour_index];
            ++m_current_behaviour_index;
        }
        else
        {
            m_current_behaviour = m_default_behaviour;
        }

        m_current_behaviour.OnStateEnter();
    }

    /// <summary>
    /// Looks up the type's EnemyProperties by instance id and copies its values into the base
    /// fields. Behaviours are cloned with this entity, so each enemy gets its own behaviour state.
    /// Effects, pickup table and buff definition are shared references. It ends by calling
    /// Initialize, so the enemy is ready as soon as this returns.
    /// </summary>
    public void FromProperties(EnemyInstanceProperties instance, Grid2 position)
	{
        EnemyProperties enemy = PropertiesManager.GetEnemyProperties(instance.m_enemyID);

        // Enemy properties

        m_name              = enemy.m_enemy_name;
        m_base_hitpoints    = enemy.m_base_hitpoints;
        m_base_speed        = enemy.m_base_speed;
        m_base_rotate_speed = enemy.m_base_rotate_speed;

        m_base_score        = enemy.m_score;
        m_base_xp           = enemy.m_xp;
        m_base_damage       = enemy.m_base_damage;
        m_mana_value        = enemy.m_mana;
        m_base_gold        = enemy.m_gold;

        m_base_recieve_buff = enemy.m_base_recieve_buff;

        m_effects = enemy.effects;

		m_effect_shield	= enemy.m_effect_shield;
		m_effect_fire	= enemy.m_effect_fire;
		m_effect_ice	= enemy.m_effect_ice;

		m_animation_die = enemy.m_animation_die;

        m_spawnEffectTime = enemy.m_spawnEffectTime;

        // Sounds

        m_sound_spawn   = enemy.m_sound_spawn;
        m_sound_die     = enemy.m_sound_die;

        m_sound_attack_fire     = enemy.m_sound_attack_fire;
        m_sound_attack_charge   = enemy.m_sound_attack_charge;
        m_sound_jump            = enemy.m_sound_jump;

        m_sound_spawn_chatter       = enemy.m_sound_spawn_chatter;
        m_sound_death_chatter       = enemy.m_sound_death_chatter;
        m_sound_reach_wall_chatter  = enemy.m_sound_reach_wall_chatter;
        m_sound_jump_chatter        = enemy.m_sound_jump_chatter;

        // Buff

        if (enemy.m_buff_emitter != null)
        {
            // Each enemy gets a fresh emitter that copies the buff, radius and frequency, with
            // this enemy as the emission origin.
            m_buff_emitter = new BaseBuffEmitter();
            m_buff_emitter.m_buff = enemy.m_buff_emitter.m_buff;
            m_buff_emitter.m_radius = enemy.m_buff_emitter.m_radius;
            m_buff_emitter.m_frequency = enemy.m_buff_emitter.m_frequency;
            m_buff_emitter.m_emissionOrigin = this;
        }
        else
        {
            m_buff_emitter = null;
        }

        // Pickup

        if (enemy.m_has_pickup == true)
        {
            m_has_pickup                = true;
            m_pickup_probability        = enemy.m_pickup_probability;
			// The luck modifier for the player's current luck level is added to the configured
			// total.
			m_pickup_total_probability	= enemy.m_pickup_total_probability + PropertiesManager.m_permanent.GetProperty("luck").GetModifier(PlayerData.m_luckLevel);
        }
        else
        {
            m_has_pickup = false;
        }
		
		// Behaviour

        m_behaviours = new List<BaseBehaviour>();
		
		if (enemy.m_behaviour.Count > 0)
		{
			foreach (BaseBehaviour behaviour in enemy.m_behaviour)
			{
				m_behaviours.Add(behaviour.Clone(this));
			}
		}
		
		m_spawn_behaviour	= enemy.m_behaviour_spawn.Clone(this);
		m_die_behaviour		= enemy.m_behaviour_die.Clone(this);
		m_default_behaviour	= enemy.m_behaviour_default.Clone(this);
        m_reach_wall_behaviour = enemy.m_behaviour_reach_wall.Clone(this);

        m_die_on_wall       = enemy.m_die_on_wall;

        // Navigation
		
		m_size	 = enemy.m_size;
		// m_position is the grid cell used by the reach-wall test in Update and freed in
		// OnBattleOver.
		m_position = position;

        // Initialize

        Initialize();
    }

	/// <summary>
	/// Damage passes through filters in order: already dead, airborne, invincible. For example, an
	/// airborne enemy hit by ELEMENTAL_FIRE is stopped at the airborne check even though fire would
	/// pass the invincibility check.
	/// </summary>
	public virtual void TakeDamage(float damage, DamageType damageType)
    {
        // If the enemy has no hitpoints left - ignore

        if (m_hitpoints <= 0)
        {
            return;
        }

        // If the enemy is flying and the damage is not from lightning/reach wall/super then it will evade

		if (m_is_airborne && (damageType != DamageType.LIGHTNING && damageType != DamageType.REACH_WALL && damageType != DamageType.SUPER))
		{
			return;
		}

        // The enemy will ignore damage is they are invincible and the damage is not fire/ice/earth

        if (m_is_invincible && (damageType != DamageType.REACH_WALL && damageType != DamageType.SUPER && damageType != DamageType.ELEMENTAL_FIRE && damageType != DamageType.ELEMENTAL_GROUND && damageType != DamageType.ELEMENTAL_ICE))
        {
            return;
        }

        // Even though non destructive spells ignores damage they might still do something - so don't always interupt the enemy

        if (damageType != DamageType.ELEMENTAL_FIRE)
		{
			m_attack_interrupted = true;
		}

        // Take damage...
		
		m_hitpoints -= damage;
		m_last_damage_type = damageType;

	    // Call event to handle displaying of numbers

	    EventManager.RaiseOnEnemyTookDamage(this);

	    // If the damage was critical - then call event

        if (damageType == DamageType.ARROW_CRITICAL)
	    {
	        EventManager.RaiseOnEnemyTookCriticalDamage(this);
	    }

        // Add material highlight

        if (m_hitpoints > 0)
        {
            ApplyMaterialEffect(m_damage_highlight_material);
        }
    }

    /// <summary>
    /// Picks the death type from active buff ids, then from the last damage type. Within one buff
    /// whose id contains both FIRE and ICE, ICE wins because it is checked second. Across buffs,
    /// the last match in enumeration order wins. ELEMENTAL_GROUND as the last damage overrides
    /// both. All buffs are then exited and cleared, the current behaviour is destroyed, and the die
    /// behaviour is entered.
    /// </summary>
    private void Die()
    {
        m_is_dying = true;
		
		BehaviourDie.DeathType death_type = BehaviourDie.DeathType.REGULAR;
		
		foreach (BaseBuff buff in m_active_buffs.Values)
		{
            if (buff.m_buffId.Contains("FIRE"))
			{
				death_type = BehaviourDie.DeathType.FIRE;
            }

            if (buff.m_buffId.Contains("ICE"))
            {
                death_type = BehaviourDie.DeathType.ICE;
            }

            buff.OnStateExit();
		}

        if (m_last_damage_type == DamageType.ELEMENTAL_GROUND)
        {
            death_type = BehaviourDie.DeathType.EARTH;
        }

        m_active_buffs.Clear();

        if (m_current_behaviour != null)
        {
            m_current_behaviour.OnStateDestroy();
        }
		
        m_current_behaviour = m_die_behaviour;
		(m_die_behaviour as BehaviourDie).m_deathType = death_type;
		m_current_behaviour.me = this;
        m_current_behaviour.OnStateEnter();
    }

    public void RemoveBuffs()
    {
        foreach (BaseBuff buff in m_active_buffs.Values)
        {
            buff.OnStateExit();
        }
        m_active_buffs.Clear();
    }

    // Eventhandler

    private void OnEnable()
    {
        EventManager.OnPlayerProjectileHit += HandleProjectileHit;
        EventManager.OnEnemyBuff += HandleBuff;
        EventManager.OnKillAllEnemies += OnKillAllEnemies;
        EventManager.OnBattleOver += OnBattleOver;
    }

    private void OnDisable()
    {
        EventManager.OnPlayerProjectileHit -= HandleProjectileHit;
        EventManager.OnEnemyBuff -= HandleBuff;
        EventManager.OnKillAllEnemies -= OnKillAllEnemies;
        EventManager.OnBattleOver -= OnBattleOver;
    }

    private void HandleProjectileHit(Vector3 point, float radius, float damage, DamageType type)
    {
		Debug.Log("damage is :        "+damage);
        // Every enemy receives every projectile hit event and filters by position. The test is on
        // the x/z plane, with the z radius scaled by Constants.zDepthCompensation.
        if (MathEx.PointInEllipse(transform.position.x, transform.position.z, point.x, point.z, radius, radius * Constants.zDepthCompensation))
        {
            TakeDamage(damage, type);
        }
    }

    private void HandleBuff(Vector3 point, float radius, BaseBuff buff)
    {
        // Can not affect if in the air, does not recieve buff and is not mandatory...
        
        if (m_is_airborne)
        {
            return;
        }
		
        // Not affected by buffs...

        if (m_recieve_buff == false && (buff.m_mandatory == false || m_hitpoints <= 0))
        {
            return;
        }

        // If the enemy emits this buff itself then abort
		
		if (m_buff_emitter != null)
        {
			// An enemy never receives the buff id its own emitter spreads.
			if (m_buff_emitter.m_buff.m_buffId == buff.m_buffId)
			{
				return;
			}
        }

        // Active buffs are null...

        if (m_active_buffs == null)
        {
            return;
        }

        if (MathEx.PointInEllipse(transform.position.x, transform.position.z, point.x, point.z, radius, radius * Constants.zDepthCompensation))
        {
			// Does the entity have this particular buff already?
			
            if (m_active_buffs.ContainsKey(buff.m_buffId))
            {
				m_active_buffs[buff.m_buffId].OnStateRefresh();
            }
            else
            {
				BaseBuff new_buff = buff.Clone(this);
				new_buff.OnStateEnter();
				m_active_buffs.Add(new_buff.m_buffId, new_buff);
            }
        }
    }

    public override void SetInactive()
    {
        // Buffs are exited before the base deactivation so their effects are undone while the
        // entity is still active.
        if (m_active_buffs != null)
        {
            foreach (BaseBuff buff in m_active_buffs.Values)
            {
                buff.OnStateExit();
            }

            m_active_buffs.Clear();
        }

	    base.SetInactive();
    }

    /// <summary>
    /// Applies a buff with no airborne, flag or range checks. The dictionary is created here if
    /// Start has not created it yet.
    /// </summary>
    public void ApplyBuff(BaseBuff buff)
    {
        if (m_active_buffs == null)
        {
            m_active_buffs = new Dictionary<string, BaseBuff>();
        }

        if (m_active_buffs.ContainsKey(buff.m_buffId))
        {
            m_active_buffs[buff.m_buffId].OnStateRefresh();
        }
        else
        {
            BaseBuff new_buff = buff.Clone(this);
            new_buff.OnStateEnter();
            m_active_buffs.Add(new_buff.m_buffId, new_buff);
        }
    }

    private void ApplyMaterialEffect(Material material)
    {
        // Before Start has recorded renderers there is nothing to highlight. Update undoes the
        // highlight once m_damage_highlight_linger (0.1 s) has passed since
        // m_damage_highlight_start.
        if (m_node_materials == null)
        {
            return;
        }

        m_damage_highlight_active = true;
        m_damage_highlight_start = Time.time;

        foreach (KeyValuePair<Renderer, Material> kvp in m_node_materials)
        {
            kvp.Key.material = material;
        }
    }

    private void RemoveMaterialEffect()
    {      
        m_damage_highlight_active = false;

        foreach (KeyValuePair<Renderer, Material> kvp in m_node_materials)
        {
            // Assigning the saved shared material back through .material ends the red highlight on
            // that renderer.
            kvp.Key.material = kvp.Value;
        }
    }
	
    private void OnBattleOver(BattleManager battle)
    {
        // The occupied cells are freed before deactivation. The current behaviour is destroyed and
        // nulled so Die won't destroy it a second time.
        NavigationGrid.FreeGrid(m_position, m_size);
        if (m_current_behaviour != null)
        {
            m_current_behaviour.OnStateDestroy();
            m_current_behaviour = null;
        }
        SetInactive();       
    }
	
    private void OnKillAllEnemies()
    {
        // SUPER damage passes the airborne and invincibility filters. An enemy with more than 1000
        // hitpoints survives.
        TakeDamage(1000.0f, DamageType.SUPER);
    }
}
