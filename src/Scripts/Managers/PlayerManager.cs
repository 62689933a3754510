/*
 * Owns the player's three weapons and wall, routes EventManager input to the weapons, applies
 * enemy damage to the wall, runs the current pickup's state each frame and awards mana when
 * enemies are hit critically or killed. FromXML builds the weapons and wall from ResourcePool,
 * configures each from its child element and creates the pickup table, so it must run before
 * input, damage or pickup events reach this object. UpdatePlayer reinitializes the ballista and
 * wall and then resets the player; it runs when the game-over or main-menu screen appears and
 * after any store transaction.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour
{
    #region Sound id constants
    /// <summary>
    /// Sound ids passed to SoundManager.PlaySound; only the wall-hit id is played in this class.
    /// </summary>
    public const string SOUND_ID_WALL_HIT = "WALL_HIT";
    public const string SOUND_ID_WALL_REPAIR = "WALL_REPAIR";
    #endregion

    public WeaponBallista m_weapon_ballista;
    public WeaponGround m_weapon_ground;
    public WeaponLightning m_weapon_lightning;
    public PlayerWall m_player_wall;
    
    /// <summary>
    /// Toggled by the debug god-mode event; when true, damage does not lower wall health.
    /// </summary>
    public bool m_is_invincible = false;
    /// <summary>
    /// When false, the three weapon-fire handlers ignore input, but stopping lightning still runs.
    /// </summary>
    public bool m_input_active = true;
    public bool m_is_tutorial = false;

    /// <summary>
    /// Maps pickup names sent by enemies to one shared pickup object each, so the same instance is
    /// reused every time that pickup drops.
    /// </summary>
    private Dictionary<string, BasePickup> m_pickup_table;
    BasePickup m_active_pickup;

    /// <summary>
    /// Update the current pickup state if we have one, once the state has completed we need to set
    /// the current pickup to null
    /// </summary>
    void Update()
    {
        // The pickup is updated each frame until it reports its state complete; the frame that
        // sees completion clears it and re-enables level pickups instead of updating it again.
        if (m_active_pickup != null)
        {
            if (!m_active_pickup.m_state_complete)
            {
                m_active_pickup.OnStateUpdate();

            }
            else
            {
                m_active_pickup = null;
                EventManager.RaiseOnLevelManagerTogglePickups(true);
            }
        }
    }

    #region monobehaviour events
    void OnEnable()
    {
        EventManager.OnInputOneVector += HandleInputPrimary;
        EventManager.OnInputTwoVector += HandleInputSecondary;
        EventManager.OnInputThreeVector += HandleInputTetriary;
        EventManager.OnInputVoid += HandleInputTetriaryEnd;

        EventManager.OnPlayerTakeDamage += OnTakeDamage;
        EventManager.OnEnemyTookDamage += OnEnemyTookDamage;

        EventManager.OnPlayerUpgradeWall += HandleUpgradeWall;
        EventManager.OnPlayerUpgradeBallista += HandleUpgradeBallista;

        EventManager.OnEnemyPickup += HandleEnemyDroppedPickup;
        EventManager.OnTutorialRefillMana += OnTutorialRefillMana;
        EventManager.OnTutorialRefillLightning += OnTutorialRefillLightning;

        EventManager.OnEnemyTookCriticalDamage += OnEnemyTookCriticalDamage;

        EventManager.OnPlayerLevelUp += CheckUnlockedElementals;

        EventManager.OnDebugGodMode += HandleDebugGodMode;
        EventManager.OnDebugRefillMana += HandleDebugRefillMana;

        // This is so the player can see their upgrades when they come
        // back from the menus between levels
        EventManager.OnUIMenuShown += OnUIMenuShown;

        // Need to update the player wall from any updates we do in transactions
        EventManager.OnStoreItemTransactionComplete += OnStoreItemTransactionComplete;
    }

    void OnDisable()
    {
        EventManager.OnInputOneVector -= HandleInputPrimary;
        EventManager.OnInputTwoVector -= HandleInputSecondary;
        EventManager.OnInputThreeVector -= HandleInputTetriary;
        EventManager.OnInputVoid -= HandleInputTetriaryEnd;

        EventManager.OnPlayerTakeDamage -= OnTakeDamage;
        EventManager.OnEnemyTookDamage -= OnEnemyTookDamage;

        EventManager.OnPlayerUpgradeWall -= HandleUpgradeWall;
        EventManager.OnPlayerUpgradeBallista -= HandleUpgradeBallista;

        EventManager.OnEnemyPickup -= HandleEnemyDroppedPickup;
        EventManager.OnTutorialRefillMana -= OnTutorialRefillMana;
        EventManager.OnTutorialRefillLightning -= OnTutorialRefillLightning;
		
		EventManager.OnEnemyTookCriticalDamage -= OnEnemyTookCriticalDamage;
		
		EventManager.OnPlayerLevelUp -= CheckUnlockedElementals;

        // Debug events
        EventManager.OnDebugGodMode -= HandleDebugGodMode;
        EventManager.OnDebugRefillMana -= HandleDebugRefillMana;

        EventManager.OnUIMenuShown -= OnUIMenuShown;
        EventManager.OnStoreItemTransactionComplete -= OnStoreItemTransactionComplete;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Resets the player and weapons.
    /// </summary>
    public void ResetPlayer()
    {
        // The active pickup's state is exited before the weapons are reset.
        if (m_active_pickup != null)
        {
            m_active_pickup.OnStateExit();
        }

        // Need to empty the ammo out on reset. 
        m_weapon_ground.EmptyAmmo();
        m_weapon_ballista.ResetWeapon();

    }


    //////////////////////////////////////
    // Updates 
    /////////////////////////////////////

    /// <summary>
    /// Update the whole player from the game data.
    /// </summary>
    public void UpdatePlayer()
    {
        // Order matters: the ballista and wall are initialized first, then ResetPlayer exits any
        // pickup, empties ground ammo and resets the ballista.
        m_weapon_ballista.Initialize();
        m_player_wall.Initialize();
        ResetPlayer();
    }
    #endregion

    #region event responses
    void OnTakeDamage(int damage)
    {
        // Damage is ignored once the wall is at 0 or below, so the died event is raised once when
        // health first drops to zero or lower.
        if (m_player_wall.m_currentHealth > 0)
        {
            try
            {
                if (!m_is_invincible)
                {
                    // In the tutorial a wall at exactly 1 health takes no damage, but still plays
                    // the hit sound and raises the took-damage event.
                    if (m_is_tutorial && m_player_wall.m_currentHealth == 1)
                    {
                        // player no die
                    }
                    else
                    {
                        m_player_wall.m_currentHealth -= damage;    
                    }

                    SoundManager.PlaySound(audio, SOUND_ID_WALL_HIT);
                    EventManager.RaiseOnPlayerTookDamage(m_player_wall);
                }
                else if (Console.instance.m_god_state) /* Testing majick */
                {
                    SoundManager.PlaySound(audio, SOUND_ID_WALL_HIT);
                    EventManager.RaiseOnPlayerTookDamage(m_player_wall);
                }
                // Checked after either branch; an exception anywhere in this block is logged and
                // swallowed.
                if (m_player_wall.m_currentHealth <= 0)
                {

                    EventManager.RaiseOnPlayerDied();
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("Player Manager Exception" + e);
            }
        }

    }

    /// <summary>
    /// Matches screens by GameObject name, so renaming those screens stops the refresh on return
    /// from menus.
    /// </summary>
    public void OnUIMenuShown(MenuScreen screen)
    {

        // make sure we cover the case of the player being at 0 health when we come back to them
        // cover the gameover screen && the mainmenu
        if (screen.name == "ScreenGameOver" || screen.name == "ScreenMainMenu")
        {
            UpdatePlayer();
        }
    }

    void HandleEnemyDroppedPickup(string pickup)
    {
        // An unknown name re-enables level pickups at once, since no pickup state will run to do
        // it later.
        if (!m_pickup_table.ContainsKey(pickup))
        {
            if (GameManager.DEBUG_ENABLED)
            {
                EventManager.RaiseOnDebugLog("Undefined pickup - " + pickup);
            }
            EventManager.RaiseOnLevelManagerTogglePickups(true);
            return;
        }
        // A new drop replaces any active pickup without calling OnStateExit on it.
        m_active_pickup = m_pickup_table[pickup];
        m_active_pickup.OnStateEnter();
    }

    /// <summary>
    /// Tells the ballista to try to fire at the target.
    /// </summary>
    /// <param name="target">The point to fire at.</param>
    void HandleInputPrimary(Vector3 target)
    {
        if (m_input_active)
        {
            bool fired = m_weapon_ballista.Fire(target);
        }
    }

    void HandleInputSecondary(Vector3 start, Vector3 end)
    {
        if (m_input_active)
        {
            bool fired = m_weapon_ground.Fire(start, end);
        }
    }

    void HandleInputTetriary(Vector3 target)
    {
        if (m_input_active)
        {
            bool fired = m_weapon_lightning.Fire(target);
        }
    }

    /// <summary>
    /// Not gated by m_input_active, so the lightning stops whenever the long press ends.
    /// </summary>
    void HandleInputTetriaryEnd()
    {
        m_weapon_lightning.StopFire();
    }

    void HandleUpgradeWall()
    {
    }

    void HandleUpgradeBallista(PLAYER_BALLISTA_PARTS part)
    {
    }
    #endregion

    /// <summary>
    /// Each weapon and the wall are fetched from ResourcePool by path, configured from the matching
    /// child element, initialized and parented to this object.
    /// </summary>
    public void FromXML(XElement xml)
    {
        XElement element = XMLHelper.GetElement("ballista", xml);
        m_weapon_ballista = (ResourcePool.GetResource("Weapons/Ballista/WeaponBallista") as WeaponBallista);
        m_weapon_ballista.FromXML(element);
        m_weapon_ballista.Initialize();
        m_weapon_ballista.transform.parent = this.transform;
		
		element = XMLHelper.GetElement("lightning", xml);
        m_weapon_lightning = (ResourcePool.GetResource("Weapons/Lightning/WeaponLightning") as WeaponLightning);
        m_weapon_lightning.FromXML(element);
		m_weapon_lightning.Initialize();
        m_weapon_lightning.transform.parent = this.transform;
		
        element = XMLHelper.GetElement("ground", xml);
        m_weapon_ground = (ResourcePool.GetResource("Weapons/Ground/WeaponGround") as WeaponGround);
        m_weapon_ground.FromXML(element);

        // The ground weapon's power type comes from the elemental the player selected, cast to
        // GROUND_POWER_TYPE.
        m_weapon_ground.Initialize((GROUND_POWER_TYPE)PlayerData.m_selectedElemental);
        m_weapon_ground.transform.parent = this.transform;

        element = XMLHelper.GetElement("wall", xml);
        m_player_wall = (ResourcePool.GetResource("Wall/PlayerWall") as PlayerWall);
        m_player_wall.FromXML(element);
        m_player_wall.Initialize();
        m_player_wall.transform.parent = this.transform;

        // The keys here are the names HandleEnemyDroppedPickup receives; the shield pickup alone
        // reads extra settings from the shield_signal_time element.
        m_pickup_table = new Dictionary<string, BasePickup>();
        m_pickup_table["health"] = new PickupHealth(this);
        m_pickup_table["shield"] = new PickupShield(this);
        m_pickup_table["shield"].FromXML(XMLHelper.GetElement("shield_signal_time", xml));
        m_pickup_table["mana"] = new PickupMana(this);
        m_pickup_table["gold"] = new PickupGold(this);
		
		// Runs last because it reads the ground weapon's elemental properties assigned above.
		CheckUnlockedElementals();
    }


    void OnTutorialRefillMana() {
        m_weapon_ground.Fill();
    }

    void OnTutorialRefillLightning() {
        // Sets the lightning ammo straight to its base amount; the tutorial path broadcasts no bar
        // update, unlike the debug refill below.
        m_weapon_lightning.m_ammo = m_weapon_lightning.m_base_ammo;
    }

    void HandleDebugGodMode()
    {
        m_is_invincible = !m_is_invincible;
    }

    void HandleDebugRefillMana()
    {
        m_weapon_ground.Fill();
        m_weapon_lightning.m_ammo = m_weapon_lightning.m_base_ammo;
        EventManager.RaiseOnPlayerManaValue(m_weapon_ground.ammo);
        EventManager.RaiseOnLightningBarFull(m_weapon_lightning.m_ammo);

    }

    void OnEnemyTookCriticalDamage(EnemyEntity e)
    {
        // Mana gained is the enemy's mana value times the recharge for the player's recharge
        // level; for example a value of 2 at a recharge of 5 adds 10, and if ammo was 95 with a
        // capacity of 100 the resulting 105 exceeds it, so Fill is called.
        m_weapon_ground.ChangeAmmoAmount(e.m_mana_value * m_weapon_ground.m_baseRecharge[PlayerData.m_manaRechargeLevel]);
        if (m_weapon_ground.ammo > m_weapon_ground.m_baseAmmo[ PlayerData.m_manaSizeLevel ])
        {
            m_weapon_ground.Fill();
        }
        // The mana value is broadcast after every critical hit, filled or not.
        EventManager.RaiseOnPlayerManaValue(m_weapon_ground.ammo);
    }

    void OnEnemyTookDamage(EnemyEntity enemy)
    {
        // Mana is awarded only for a kill, and not when the enemy died by reaching the wall.
        if (enemy.m_hitpoints <= 0)
        {
            if (enemy.m_last_damage_type != DamageType.REACH_WALL)
            {
                m_weapon_ground.ChangeAmmoAmount(enemy.m_mana_value * m_weapon_ground.m_baseRecharge[PlayerData.m_manaRechargeLevel]);
            }
        }
    }
	
	/// <summary>
	/// Only ever sets unlock flags to true, never back to false; for example at player level 5 an
	/// element whose minLevel is 5 becomes unlocked. Needs m_weapon_ground set, and is also called
	/// on each level-up.
	/// </summary>
	public void CheckUnlockedElementals(){
		if (PlayerData.m_playerLevel >= m_weapon_ground.WaterProperties.minLevel){
			PlayerData.m_iceUnlocked = true;
		}
		
		if (PlayerData.m_playerLevel >= m_weapon_ground.FireProperties.minLevel){
			PlayerData.m_fireUnlocked = true;
		}
		
		if (PlayerData.m_playerLevel >= m_weapon_ground.EarthProperties.minLevel){
			PlayerData.m_earthUnlocked = true;
		}
	}

    /// <summary>
    /// All transaction details are ignored; any completed store transaction rebuilds the player
    /// from current data.
    /// </summary>
    void OnStoreItemTransactionComplete(string id, string currency, string amount, string itemType, bool receipt, string signature)
    {
        UpdatePlayer();
    }
}
