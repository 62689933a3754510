/*
 * WaveProperties reads one wave definition from an XML document into public fields. Each optional
 * element falls back to a private default or a fixed value when it is absent or fails to parse.
 * FromXML returns false without finishing when the difficulty element is missing or the enemy
 * query returns null. Otherwise it parses the enemy list, preloads each enemy's properties through
 * PropertiesManager, and counts instances per enemy name. It then parses an optional UFO section:
 * the UFO model is fetched from ResourcePool and set inactive, and a list of timed behaviour nodes
 * is built. Finally the enemies are sorted by spawn delay; Grid2 and RangeInt are small value
 * pairs used by the parser.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds one parsed wave; the fields are only meaningful after FromXML has returned true, and the
/// default_ fields supply fallbacks for missing or malformed elements.
/// </summary>
public class WaveProperties
{
	/// <summary>
	/// Stays -1 when the id element is missing or not an integer.
	/// </summary>
	public int m_waveId = -1;
	public List<RangeInt> m_difficulty;
	private float default_probability = 1.0f;
	public float m_probability;
    public bool m_exclusive;
    private bool default_exclusive = false;
    public int m_enemy_cap;
    /// <summary>
    /// int.MaxValue as the fallback, so a wave without an enemycap element has a cap no enemy count
    /// can reach.
    /// </summary>
    private int default_enemy_cap = int.MaxValue;
    public ON_WAVE_ENEMY_CAP m_on_enemy_cap;
    private ON_WAVE_ENEMY_CAP default_on_enemy_cap = ON_WAVE_ENEMY_CAP.SKIP;
	public int m_required_clear_rows;
	private int default_required_clear_rows = 0;
	public bool m_is_mandatory;
	private bool default_is_mandatory = false;
	public bool m_ignoreBattleCap = false;
	public bool m_is_persistent= false;
	private bool default_is_persistent = false;

	/// <summary>
	/// FromXML only ever sets this to true, when any parsed enemy's properties report a pickup;
	/// nothing in this class resets it.
	/// </summary>
	public bool m_affectedByLuck = false;
	public bool m_isOnce = false;

	public List<EnemyInstanceProperties> m_enemies;
    public bool m_ufo_enabled;
	
	/// <summary>
	/// Number of instances per enemy base name, so two entries whose IDs share an m_enemy_name add
	/// to one key.
	/// </summary>
	public Dictionary<string,int> m_enemies_count;
    public string m_ufo_model;
    private string default_ufo_model= "Props/UFO";
    public List<UFOBehaviourNode> m_ufo_behaviour;//default none


	public WaveProperties(){}
	

    /// <summary>
    /// Fields are assigned in document order, so a false return leaves the fields parsed before the
    /// failure point set and later ones untouched.
    /// </summary>
    public bool FromXML(XDocument xml)
	{
        // parse wave probability
        XElement element = XMLHelper.GetElement("wave/probability", xml);
        if (element != null)
        {
            // InvariantCulture makes "0.5" parse the same on every device locale; a failed
            // TryParse has already written 0, which is why the default is reassigned.
            if (!float.TryParse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out this.m_probability))
            {
                if (GameManager.DEBUG_ENABLED)
                    EventManager.RaiseOnDebugLog("Could not parse wave probability, using default");

                this.m_probability = default_probability;
            }
        }
        else
        {
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Could not find wave probability node, using default");

            this.m_probability = default_probability;
        }
        //parse wave exclusive
        element = XMLHelper.GetElement("wave/exclusive", xml);
        if (element != null)
        {
            // The comparison is exact and case-sensitive: only "y" or "yes" turn the flag on, so
            // "Yes" or "true" read as false.
            if (element.Value == "y" || element.Value == "yes")
            {
                this.m_exclusive = true;
            }
            else
            {
                this.m_exclusive = false;
            }
        }
        else
        {
            this.m_exclusive = default_exclusive;
        }
        // parse enemy cap
        element = XMLHelper.GetElement("wave/enemycap", xml);
        if (element != null)
        {
            // A value that fails to parse falls back to the same int.MaxValue cap as a missing
            // element.
            if (!int.TryParse(element.Value, out this.m_enemy_cap))
            {
                if (GameManager.DEBUG_ENABLED)
                    EventManager.RaiseOnDebugLog("Could not parse enemy cap value for wave");

                this.m_enemy_cap = default_enemy_cap;
            }
        }
        else
        {
            this.m_enemy_cap = default_enemy_cap;
        }
        // parse action on enemy reaching cap
        element = XMLHelper.GetElement("wave/onenemycap", xml);
        if (element != null)
        {
            // Only the exact lowercase words match; anything else logs and falls back to SKIP, the
            // same as a missing element.
            switch (element.Value)
            {
                case "spawn":
                    this.m_on_enemy_cap = ON_WAVE_ENEMY_CAP.SPAWN;
                    break;
                case "wait":
                    this.m_on_enemy_cap = ON_WAVE_ENEMY_CAP.WAIT;
                    break;
                case "partial":
                    this.m_on_enemy_cap = ON_WAVE_ENEMY_CAP.PARTIAL;
                    break;
                case "skip":
                    this.m_on_enemy_cap = ON_WAVE_ENEMY_CAP.SKIP;
                    break;
                default:
                    if (GameManager.DEBUG_ENABLED)
                        EventManager.RaiseOnDebugLog(" Could not parse on enemy cap action, using default.");

                    this.m_on_enemy_cap = default_on_enemy_cap;
                    break;
            }
        }
        else
        {
            this.m_on_enemy_cap = default_on_enemy_cap;
        }
        //parse rows clear
        element = XMLHelper.GetElement("wave/rowsclear", xml);
        if (element != null)
        {
            // Failed TryParse writes 0, and the default is then reassigned explicitly.
            if (!int.TryParse(element.Value, out this.m_required_clear_rows))
            {
                this.m_required_clear_rows = default_required_clear_rows;
            }
        }
        else
        {
            this.m_required_clear_rows = default_required_clear_rows;
        }
        //parse mandatory wave
        element = XMLHelper.GetElement("wave/mandatory", xml);
        if (element != null)
        {
            if (element.Value == "yes" || element.Value == "y")
            {
                this.m_is_mandatory = true;
            }
            else
            {
                this.m_is_mandatory = false;
            }
        }
        else
        {
            this.m_is_mandatory = default_is_mandatory;
        }
        //parse ignore battlecap
        element = XMLHelper.GetElement("wave/ignore_battle_cap", xml);
        if (element != null)
        {
            if (element.Value == "yes" || element.Value == "y")
            {
                this.m_ignoreBattleCap = true;
            }
            else
            {
                this.m_ignoreBattleCap = false;
            }
        }
        else
        {
            // Absent element means false, not a private default field like the other flags.
            this.m_ignoreBattleCap = false;
        }
		//parse once
		element = XMLHelper.GetElement ("wave/once", xml);
		if (element != null) {
			if (element.Value == "yes" || element.Value == "y") {
				m_isOnce = true;
			} else {
				m_isOnce = false;
			}
		} else {
			m_isOnce = false;
		}
        //parse wave id
        element = XMLHelper.GetElement("wave/id", xml);
        if (element != null)
        {
            // -1 marks a wave with no usable id, both for a missing element and for a non-integer
            // value.
            if (!int.TryParse(element.Value, out this.m_waveId))
            {
                this.m_waveId = -1;
            }
        }
        else
        {
            this.m_waveId = -1;
        }
        // parse wave persistence
        element = XMLHelper.GetElement("wave/persistent", xml);
        if (element != null)
        {
            if (element.Value == "yes" || element.Value == "y")
            {
                this.m_is_persistent = true;
            }
            else
            {
                this.m_is_persistent = false;
            }
        }
        else
        {
            this.m_is_persistent = default_is_persistent;
        }
        // end persistence parsing

        // parse difficulty range
        this.m_difficulty = new List<RangeInt>();

        element = XMLHelper.GetElement("wave/difficulty", xml);
        if (element != null)
        {
            string[] definitions = element.Value.Split(','); // xml defined as difficulty="1,2:3" meaning ranges <1,1> and <2,3>
            // Each comma-separated entry is handled on its own: "1,x,4:6" logs once for "x" and
            // keeps ranges (1,1) and (4,6).
            foreach (string definition in definitions)
            {
                // parse each range definition
                bool parse_success = true;
                int min;
                int max;
                
                string[] range = definition.Split(':');
                // The max check below still runs after a bad min, so both problems are logged
                // before the entry is dropped.
                if (!int.TryParse(range[0], out min))
                {
                    if (GameManager.DEBUG_ENABLED)
                        EventManager.RaiseOnDebugLog("Could not parse minimum value in difficulty range");
                    
                    parse_success = false;
                }
                if (range.Length > 1)
                {
                    if (!int.TryParse(range[1], out max))
                    {
                        if (GameManager.DEBUG_ENABLED)
                            EventManager.RaiseOnDebugLog("Could not parse maximum value in difficulty range");

                        parse_success = false;
                    }
                }
                else
                    max = min;

                if (parse_success)
                {
                    // min and max are stored as given; no ordering check is made.
                    RangeInt diffRange = new RangeInt(min, max);
                    this.m_difficulty.Add(diffRange);
                }
            }
        }
        else
        {
            // The difficulty element is required: without it the wave is rejected and the enemy
            // and UFO sections are not parsed.
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Could not find difficulty range definition for wave");

            return false;
        }

        
        // parse enemy instance list
        IEnumerable<XElement> enemies_element = XMLHelper.GetElements("wave/enemies/enemy", xml);
        if (enemies_element != null)
        {
            // The list and counts are rebuilt on each call, and an enemies element with no valid
            // children still leaves an empty list and continues.
            this.m_enemies = new List<EnemyInstanceProperties>();
			this.m_enemies_count = new Dictionary<string, int>();
            foreach (XElement enemyElement in enemies_element)
            {
                EnemyInstanceProperties instanceProps = new EnemyInstanceProperties();
				// An enemy element that fails to parse is logged and skipped; the wave itself
				// still succeeds.
				if (instanceProps.FromXML(enemyElement))
				{
					m_enemies.Add(instanceProps);
					//we need to preload the properties for this enemy because they may be needed for spawn instancing during levels
					PropertiesManager.LoadEnemyProperties(instanceProps.m_enemyID);

					// Read after LoadEnemyProperties so the lookup finds the entry loaded just
					// above.
					EnemyProperties properties = PropertiesManager.GetEnemyProperties(instanceProps.m_enemyID);
					if(properties != null && properties.m_has_pickup == true)
					{
						m_affectedByLuck = true;
					}

					string enemyBaseTypeName = PropertiesManager.GetEnemyProperties(instanceProps.m_enemyID).m_enemy_name;
					if(enemyBaseTypeName != null)
					{
						// Counting example: instances with names A, B, A give {A:2, B:1}.
						if(m_enemies_count.ContainsKey(enemyBaseTypeName))
						{
							m_enemies_count[enemyBaseTypeName]++;
						}
						else
						{
							m_enemies_count.Add(enemyBaseTypeName, 1);
						}
					}
					else
						if (GameManager.DEBUG_ENABLED)
							Debug.Log("Error in enemy name:"+instanceProps.m_enemyID);
				}
                else
                    if (GameManager.DEBUG_ENABLED)
                        EventManager.RaiseOnDebugLog("Could not load enemy instance properties for " + enemyElement.Name);
            }
        }
        else
        {
            if (GameManager.DEBUG_ENABLED)
                EventManager.RaiseOnDebugLog("Enemy list in wave is empty");

            return false;
        }
        // ufo parsing
        element = XMLHelper.GetElement("wave/ufo", xml);
        if (element != null)
        {
            // Presence of the ufo element alone enables the UFO; the model attribute is optional.
            this.m_ufo_enabled = true;
            if (element.Attribute("model") == null)
            {
                if (GameManager.DEBUG_ENABLED)
                    EventManager.RaiseOnDebugLog("UFO model not defined, using default");

                this.m_ufo_model = default_ufo_model;
            }
            else
            {
                this.m_ufo_model = element.Attribute("model").Value;
            }

            (ResourcePool.GetResource(this.m_ufo_model) as UFOEntity).SetInactive();

            #region behaviour parsing
            // Behaviour nodes keep the order of the action elements, and only nodes that pass
            // every check are added.
            this.m_ufo_behaviour = new List<UFOBehaviourNode>();

            // Actions are read as children of the ufo element itself, not of the whole document.
            IEnumerable<XElement> actions_element = XMLHelper.GetElements("action", element);
            foreach (XElement action in actions_element)
            {
                bool parsed_ok = true;
                UFOBehaviourNode node = new UFOBehaviourNode();
                // A missing type attribute rejects the node; a type value outside the six listed
                // leaves node.type as the new node had it and does not by itself reject the node.
                if (action.Attribute("type") != null)
                {
                    switch (action.Attribute("type").Value)
                    {
                        case "move":
                            node.type = UFOBehaviourType.MOVE;
                            break;
                        case "idle":
                            node.type = UFOBehaviourType.IDLE;
                            break;
                        case "enter":
                            node.type = UFOBehaviourType.ENTER;
                            break;
                        case "exit":
                            node.type = UFOBehaviourType.EXIT;
                            break;
                        case "open":
                            node.type = UFOBehaviourType.OPEN;
                            break;
                        case "close":
                            node.type = UFOBehaviourType.CLOSE;
                            break;
                    }
                }
                else
                {
                    parsed_ok = false;
                }

                // x and y are optional: a missing one keeps the value the new node started with,
                // but one that is present and not an integer rejects the node.
                if (action.Attribute("x") != null)
                {
                    if (!int.TryParse(action.Attribute("x").Value, out node.position.x))
                    {
                        parsed_ok = false;
                    }
                }
                if (action.Attribute("y") != null)
                {
                    if (!int.TryParse(action.Attribute("y").Value, out node.position.y))
                    {
                        parsed_ok = false;
                    }
                }
                // Runs whether or not x and y were given, passing them by reference with a 1x1
                // size, so the stored position is whatever RelativeToCenter writes back.
                NavigationGrid.RelativeToCenter(ref node.position.x, ref node.position.y, new Grid2(1, 1));

                // time is required and parsed with InvariantCulture; missing or malformed time
                // rejects the node.
                if (action.Attribute("time") != null)
                {
                    if (!float.TryParse(action.Attribute("time").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out node.time))
                    {
                        parsed_ok = false;
                    }
                }
                else
                {
                    parsed_ok = false;
                }

                if (parsed_ok)
                    this.m_ufo_behaviour.Add(node);
            }
            #endregion
        }
        else
        {
            this.m_ufo_enabled = false;
        }

		// Only reached after the enemy list was created above, which SortEnemyList relies on.
		SortEnemyList ();

        return true;
	}

	/// <summary>
	/// Sorts ascending by m_spawn_delay and then reverses, giving descending order: delays 0, 2, 1
	/// end up as 2, 1, 0.
	/// </summary>
	private void SortEnemyList()
	{
		m_enemies.Sort (delegate (EnemyInstanceProperties e1, EnemyInstanceProperties e2) {
			return e1.m_spawn_delay.CompareTo(e2.m_spawn_delay);
		});
		m_enemies.Reverse ();
	}
}
/// <summary>
/// Plain integer x/y pair, used here as the grid size passed to RelativeToCenter.
/// </summary>
public struct Grid2
{
	public int x;
	public int y;

	public Grid2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}
/// <summary>
/// Inclusive-looking min/max pair; FromXML builds these directly, while FromString parses the same
/// "min:max" or single-number form.
/// </summary>
public struct RangeInt
{
	public int min;
	public int max;
	
	public RangeInt (int min, int max)
	{
		this.min = min;
		this.max = max;
	}
	
	/// <summary>
	/// Returns false at the first value that fails to parse; a failed TryParse has already
	/// overwritten that field with 0. "7" gives (7,7), "2:5" gives (2,5).
	/// </summary>
	public bool FromString (string src)
	{
		string[] tokens = src.Split(':');
		if( int.TryParse(tokens[0], out this.min) == false ) {
			return false;
		}
		if( tokens.Length > 1 ) {
			if( int.TryParse(tokens[1], out this.max) == false ) {
				return false;
			}
		} else {
			this.max = this.min;
		}
		
		return true;
	}
};
