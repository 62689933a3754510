/*
 * Turns one enemy's XML document into public fields, with a default for every missing attribute.
 * FromXML is the entry point and fills the fields in a fixed order: base stats, then sounds,
 * effects, die animations, pickups, buff emitter and behaviours. Named effects are grouped into
 * lists, and pickup chances are summed. Behaviours are built as prototype objects by
 * CreateBehaviour, and ReadBehaviours makes sure the spawn, die, default and reach-wall slots are
 * never null. Success depends only on a model being named; a false result still leaves every field
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

// One enemy kind, read from Enemies/<id> (PropertiesManager.LoadEnemyProperties); EnemyEntity.FromProperties copies it.
// <enemy name="Barbarian" model="Enemies/Barbarian" hitpoints="20" speed="1" rotate_speed="360" damage="2"
//        score="10" xp="2" gold="2" mana="10" size="1,1" receive_buff="yes" die_on_wall="no" spawn_effect_time="0.5">
//   <sounds spawn=".." die=".." attack_fire=".." attack_charge=".." jump=".." spawn_chatter=".." death_chatter=".." reach_wall_chatter=".." jump_chatter=".."/>
//   <effects shield=".." fire=".." ice=".."> <effect name="signal" model=".." locator=".." autodestroy="no" timed="no"/> </effects>
//   <animations die="die,die2"/>
//   <pickups> <pickup id="health" probability="0.02"/> ... </pickups>          (ids: health, shield, mana, gold)
//   <buff_emitter radius="4" frequency="1"> <buff type="fire|ice" .../> </buff_emitter>
//   <behaviours>
//     <spawn type="idle"/> <behaviour type="move" target="wall"/> ... <default .../> <reach_wall type="reach_wall"/> <die type="die"/>
//   </behaviours>
// </enemy>
// Behaviour types: idle, move, attack, reach_wall, die. speed is in grid cells a second.
public class EnemyProperties
{
	public string m_enemy_name;
	public string m_model;

	public float m_base_hitpoints;
	public float m_base_speed;
	public float m_base_rotate_speed;
	public int m_base_damage;

	public int m_score;
	public int m_xp;
	public int m_gold;
	public float m_mana;

	public Grid2 m_size;
	/// <summary>
	/// Defaults to true when receive_buff is absent.
	/// </summary>
	public bool m_base_recieve_buff;
	public bool m_die_on_wall;
	public float m_spawnEffectTime;

	// Effects

	public Dictionary<string, List<Effect>> effects;
	public string m_effect_shield;
	public string m_effect_fire;
	public string m_effect_ice;
	/// <summary>
	/// Names of the death animations, trimmed, in file order, from the comma-separated die
	/// attribute.
	/// </summary>
	public string[] m_animation_die;

	// Sounds

	public string m_sound_spawn;
	public string m_sound_die;
	public string m_sound_attack_fire;
	public string m_sound_attack_charge;
	public string m_sound_jump;
	public string m_sound_spawn_chatter;
	public string m_sound_death_chatter;
	public string m_sound_reach_wall_chatter;
	public string m_sound_jump_chatter;

	// Buff and pickups

	public BaseBuffEmitter m_buff_emitter;

	public bool m_has_pickup;
	public Dictionary<string, float> m_pickup_probability;
	/// <summary>
	/// Sum of all kept pickup chances. It is not normalised, so 0.02 for health plus 0.1 for gold
	/// gives 0.12.
	/// </summary>
	public float m_pickup_total_probability;

	// Behaviour

	public List<BaseBehaviour> m_behaviour;
	public BaseBehaviour m_behaviour_spawn;
	public BaseBehaviour m_behaviour_die;
	public BaseBehaviour m_behaviour_default;
	public BaseBehaviour m_behaviour_reach_wall;

	/// <summary>
	/// Stored in every sound field whose attribute is absent.
	/// </summary>
	private const string UNDEFINED_SOUND = "Undefined";

	/// <summary>
	/// Reads every field even when the document is incomplete. The result is true only when the
	/// model attribute exists, so a caller that gets false still finds defaults in place.
	/// </summary>
	public bool FromXML(XDocument doc)
	{
		XElement root = XMLHelper.GetElement("enemy", doc);
		if (root == null)
		{
			if (GameManager.DEBUG_ENABLED)
				Debug.Log("EnemyProperties: no <enemy> element");

			root = new XElement("enemy");
		}

		m_enemy_name		= XMLHelper.GetAttributeString(root, "name", "Enemy");
		m_model				= XMLHelper.GetAttributeString(root, "model", null);

		m_base_hitpoints	= XMLHelper.GetAttributeFloat(root, "hitpoints", 10.0f);
		m_base_speed		= XMLHelper.GetAttributeFloat(root, "speed", 1.0f);
		m_base_rotate_speed	= XMLHelper.GetAttributeFloat(root, "rotate_speed", 360.0f);
		m_base_damage		= XMLHelper.GetAttributeInt(root, "damage", 1);

		m_score				= XMLHelper.GetAttributeInt(root, "score", 0);
		m_xp				= XMLHelper.GetAttributeInt(root, "xp", 0);
		m_gold				= XMLHelper.GetAttributeInt(root, "gold", 0);
		m_mana				= XMLHelper.GetAttributeFloat(root, "mana", 0.0f);

		m_size				= ReadSize(XMLHelper.GetAttributeString(root, "size", "1,1"));
		m_base_recieve_buff	= XMLHelper.GetAttributeBool(root, "receive_buff", true);
		m_die_on_wall		= XMLHelper.GetAttributeBool(root, "die_on_wall", false);
		m_spawnEffectTime	= XMLHelper.GetAttributeFloat(root, "spawn_effect_time", 1.0f);

		ReadSounds(root.Element("sounds"));
		ReadEffects(root.Element("effects"));

		string die = XMLHelper.GetAttributeString(root.Element("animations"), "die", "die");
		// Given "die, die2", this yields "die" and "die2" after the trim below. Empty pieces such
		// as those from "die,," are kept as empty names.
		m_animation_die = die.Split(',');
		for (int i = 0; i < m_animation_die.Length; i++)
		{
			m_animation_die[i] = m_animation_die[i].Trim();
		}

		ReadPickups(root.Element("pickups"));
		ReadBuffEmitter(root.Element("buff_emitter"));
		ReadBehaviours(root.Element("behaviours"));

		// Only the model decides success; missing stats, sounds or behaviours have already been
		// given defaults.
		return m_model != null;
	}

	/// <summary>
	/// Each part is kept only when it parses as a positive integer; otherwise that axis stays 1.
	/// For example, "3" gives 3x1, "0,2" gives 1x2 and "2,x" gives 2x1.
	/// </summary>
	private static Grid2 ReadSize(string text)
	{
		Grid2 size = new Grid2(1, 1);
		string[] tokens = text.Split(',');
		int value;
		if (int.TryParse(tokens[0].Trim(), out value) && value > 0)
			size.x = value;
		if (tokens.Length > 1 && int.TryParse(tokens[1].Trim(), out value) && value > 0)
			size.y = value;
		return size;
	}

	private void ReadSounds(XElement node)
	{
		m_sound_spawn				= XMLHelper.GetAttributeString(node, "spawn", UNDEFINED_SOUND);
		m_sound_die					= XMLHelper.GetAttributeString(node, "die", UNDEFINED_SOUND);
		m_sound_attack_fire			= XMLHelper.GetAttributeString(node, "attack_fire", UNDEFINED_SOUND);
		m_sound_attack_charge		= XMLHelper.GetAttributeString(node, "attack_charge", UNDEFINED_SOUND);
		m_sound_jump				= XMLHelper.GetAttributeString(node, "jump", UNDEFINED_SOUND);
		m_sound_spawn_chatter		= XMLHelper.GetAttributeString(node, "spawn_chatter", UNDEFINED_SOUND);
		m_sound_death_chatter		= XMLHelper.GetAttributeString(node, "death_chatter", UNDEFINED_SOUND);
		m_sound_reach_wall_chatter	= XMLHelper.GetAttributeString(node, "reach_wall_chatter", UNDEFINED_SOUND);
		m_sound_jump_chatter		= XMLHelper.GetAttributeString(node, "jump_chatter", UNDEFINED_SOUND);
	}

	private void ReadEffects(XElement node)
	{
		// A new dictionary on each call, so calling FromXML again does not add to the effects of
		// an earlier read.
		effects = new Dictionary<string, List<Effect>>();

		m_effect_shield	= XMLHelper.GetAttributeString(node, "shield", null);
		m_effect_fire	= XMLHelper.GetAttributeString(node, "fire", null);
		m_effect_ice	= XMLHelper.GetAttributeString(node, "ice", null);

		foreach (XElement element in XMLHelper.GetElements("effect", node))
		{
			string name = XMLHelper.GetAttributeString(element, "name", null);
			Effect effect = new Effect();
			// The short-circuit means effect.FromXML runs only for effects that have a name. A
			// failed effect is dropped, and the other effects are still read.
			if (name == null || !effect.FromXML(element))
			{
				if (GameManager.DEBUG_ENABLED)
					Debug.Log("EnemyProperties: effect without name or model in " + m_enemy_name);

				continue;
			}

			// Several effect elements with the same name gather into one list, in file order.
			if (!effects.ContainsKey(name))
			{
				effects.Add(name, new List<Effect>());
			}
			effects[name].Add(effect);
		}
	}

	private void ReadPickups(XElement node)
	{
		m_pickup_probability = new Dictionary<string, float>();
		m_pickup_total_probability = 0.0f;

		foreach (XElement element in XMLHelper.GetElements("pickup", node))
		{
			string id = XMLHelper.GetAttributeString(element, "id", null);
			float probability = XMLHelper.GetAttributeFloat(element, "probability", 0.0f);
			// An entry without an id, or with a chance of zero or less, adds nothing to either the
			// dictionary or the total.
			if (id == null || probability <= 0.0f)
				continue;

			m_pickup_probability[id] = probability;
			m_pickup_total_probability += probability;
		}

		// True only when at least one pickup entry was kept.
		m_has_pickup = m_pickup_probability.Count > 0;
	}

	private void ReadBuffEmitter(XElement node)
	{
		// Reset first, so a missing node or an unusable buff leaves the enemy with no emitter
		// rather than one from an earlier read.
		m_buff_emitter = null;
		if (node == null)
			return;

		BaseBuff buff = CreateBuff(node.Element("buff"));
		if (buff == null)
			return;

		m_buff_emitter = new BaseBuffEmitter();
		m_buff_emitter.m_buff = buff;
		// With no radius or frequency given, the emitter uses radius 3 and frequency 1.
		m_buff_emitter.m_radius = XMLHelper.GetAttributeFloat(node, "radius", 3.0f);
		m_buff_emitter.m_frequency = XMLHelper.GetAttributeFloat(node, "frequency", 1.0f);
	}

	// <buff type="fire" damage="2" time="2" pulse="0.5"/> or <buff type="ice" slow="0.5" time="2" freeze="0" shatter="0"/>
	public static BaseBuff CreateBuff(XElement node)
	{
		// Returns null for a missing node, an unknown type or a buff that fails its own FromXML,
		// so callers need only a null check.
		if (node == null)
			return null;

		BaseBuff buff;
		switch (XMLHelper.GetAttributeString(node, "type", ""))
		{
			case "fire":
				buff = new BuffFireEffect();
				break;
			case "ice":
				buff = new BuffIceEffect();
				break;
			default:
				if (GameManager.DEBUG_ENABLED)
					Debug.Log("EnemyProperties: unknown buff type");
				return null;
		}

		if (!buff.FromXML(node))
			return null;

		return buff;
	}

	private void ReadBehaviours(XElement node)
	{
		// Only behaviour elements go into this list, in file order. The spawn, die, default and
		// reach_wall elements fill their own slots below and are never added here.
		m_behaviour = new List<BaseBehaviour>();
		foreach (XElement element in XMLHelper.GetElements("behaviour", node))
		{
			BaseBehaviour behaviour = CreateBehaviour(element);
			if (behaviour != null)
				m_behaviour.Add(behaviour);
		}

		m_behaviour_spawn		= CreateBehaviour(XMLHelper.GetElement("spawn", node));
		m_behaviour_die			= CreateBehaviour(XMLHelper.GetElement("die", node));
		m_behaviour_default		= CreateBehaviour(XMLHelper.GetElement("default", node));
		m_behaviour_reach_wall	= CreateBehaviour(XMLHelper.GetElement("reach_wall", node));

		// Every enemy needs these four: fall back to the plain ones

		if (m_behaviour_spawn == null)
			m_behaviour_spawn = new BehaviourIdle();

		// This slot is checked by type, not only for null. A die element whose type is idle, for
		// example, is replaced by a plain BehaviourDie, while the other three slots are replaced
		// only when null.
		if (!(m_behaviour_die is BehaviourDie))
			m_behaviour_die = new BehaviourDie();

		if (m_behaviour_default == null)
			m_behaviour_default = new BehaviourMove();

		if (m_behaviour_reach_wall == null)
			m_behaviour_reach_wall = new BehaviourReachWall();
	}

	/// <summary>
	/// The type attribute picks the behaviour class. An unknown type or a failed read returns null,
	/// which the list skips and the fixed slots replace with their fallbacks.
	/// </summary>
	private BaseBehaviour CreateBehaviour(XElement node)
	{
		if (node == null)
			return null;

		BaseBehaviour behaviour;
		string type = XMLHelper.GetAttributeString(node, "type", "");
		switch (type)
		{
			case "idle":
				behaviour = new BehaviourIdle();
				break;
			case "move":
				behaviour = new BehaviourMove();
				break;
			case "attack":
				behaviour = new BehaviourAttack();
				break;
			case "reach_wall":
				behaviour = new BehaviourReachWall();
				break;
			case "die":
				behaviour = new BehaviourDie();
				break;
			default:
				if (GameManager.DEBUG_ENABLED)
					Debug.Log("EnemyProperties: unknown behaviour type '" + type + "' in " + m_enemy_name);
				return null;
		}

		// Each behaviour reads its own attributes from the node; if that read fails, the behaviour
		// is dropped and not half-configured.
		if (!behaviour.FromXML(node))
		{
			if (GameManager.DEBUG_ENABLED)
				Debug.Log("EnemyProperties: could not read behaviour '" + type + "' in " + m_enemy_name);
			return null;
		}

		// A prototype is never entered, so it has no effects of its own to pass on when cloned
		behaviour.vfx = new Dictionary<string, List<GameEntity>>();

		return behaviour;
	}
}
