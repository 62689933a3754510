/*
 * Declares int-backed enumerations for purchase results, store rewards and items, relative
 * directions, sound categories, UFO behaviour stages, upgrade stats and wave states; none sets
 * explicit values, so each member equals its zero-based position.
 */
using UnityEngine;

/// <summary>
/// An unassigned field of this type reads as IDLE, the value 0.
/// </summary>
public enum PurchaseState
{
    IDLE,
    MAXLEVEL,
    MAXTILI,
    GOLD_NOTENOUGH,
    CRYSTAL_NOTENOUGH,
    CANBUY
};

public enum RealMoneyStoreRewardType
{
    GOLD,
    CRYSTALS,
    COIN_DOUBLER
};

public enum RelativeDirection
{
    FORWARD,
    BACKWARD,
    LEFT,
    RIGHT,
    FORWARD_LEFT,
    FORWARD_RIGHT,
    BACKWARD_LEFT,
    BACKWARD_RIGHT
};

public enum SoundClipType 
{
    SOUND,
    MUSIC
};

/// <summary>
/// Members are numbered by order, with WALL as 4, so inserting or reordering shifts every later
/// value, and integers saved earlier would then map to other members.
/// </summary>
public enum StoreItemType 
{
    BALLISTA_ARROW_RADIUS, 
    BALLISTA_ARROW_SPEED, 
    BALLISTA_RATE_OF_FIRE, 
    BALLISTA_CRITICAL,
    WALL,

    ELEMENTAL_EARTH_NUM_OF_BOULDERS,
    ELEMENTAL_EARTH_BOULDER_STAY,

    ELEMENTAL_ICE_SLOW,
    ELEMENTAL_ICE_FREEZE,

    ELEMENTAL_FIRE_TRAP_TIME,
    ELEMENTAL_FIRE_BURN_TIME,

    MANA_SIZE,
    MANA_RECHARGE,
    
    PICKUP_HEALTH,
    PICKUP_SHIELD,
    PICKUP_GOLD,
    PICKUP_MANA,

    LUCK, 
    SCAVENGE, 

    CRYSTAL_PACK,
    GOLD_PACK,
    COIN_DOUBLER,

    OFFER_WALL_TRIALPAY,
    OFFER_WALL_SUPERSONIC

};

public enum UFOBehaviourType
{
    ENTER,
    OPEN,
    CLOSE,
    MOVE,
    IDLE,
    EXIT
};

public enum UpgradeStat 
{
    HEALTH_PICKUP,
    SHIELD_PICKUP,
    LUCK,
    SCAVENGE,
};

public enum WAVE_STATE 
{
    /// <summary>
    /// ENQUEUED is 0, so it is also the default value.
    /// </summary>
    ENQUEUED, // Initial state
    SPAWNING, // Spawning is started
    WAITING_FINISHED, // Waiting for the sub wavestates to be cleared
    FINISHED_SPAWNING // Finished
};
