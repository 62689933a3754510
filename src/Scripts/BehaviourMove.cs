using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public enum MoveTargetType
{
	UNDEFINED,			// x and y are grid cells
	RELATIVE,			// x and y are counted from the cell the enemy starts from
	WALL				// the row in front of the wall; x is counted from the enemy's column
}

public enum BEHAVIOUR_FAIL
{
	NEAREST,			// the target cells are taken or out of reach: go as near as possible and wait there for room
	WAIT,				// stay and try again
	SKIP				// give up: the behaviour is complete
}

// Where a move goes: any cell with x in x.min..x.max and y in y.min..y.max (see MoveTargetType)
public struct MoveTarget
{
	public RangeInt x;
	public RangeInt y;
	public MoveTargetType type;
}

// Walks the enemy cell by cell towards its target cells along NavigationGrid.GetPath, at me.m_speed cells a second.
// The enemy holds the cell it is stepping into (NavigationGrid.OccupyGrid), so enemies never share a cell;
// when the way ahead is taken it finds another path, or does what m_onfail says.
// <behaviour type="move" target="wall|cell|relative" x="-1:1" y="0:0" onfail="nearest|wait|skip"/>
public class BehaviourMove : BaseBehaviour
{
	public MoveTarget m_target;
	public BEHAVIOUR_FAIL m_onfail = BEHAVIOUR_FAIL.NEAREST;
	public bool m_is_moving;

	private const float RETRY_TIME = 0.25f;
	private const float DIAGONAL_STEP = 1.4142f;

	private RangeInt m_area_x;			// the target cells, resolved when the move starts
	private RangeInt m_area_y;
	private Grid2 m_goal;
	private Queue<Grid2> m_path = new Queue<Grid2>();
	private Vector3 m_step_from;
	private Vector3 m_step_to;
	private float m_step_length;
	private float m_step_progress;
	private float m_retry_time;

	public BehaviourMove()
	{
		m_target.type = MoveTargetType.WALL;
	}

	public override void OnStateEnter()
	{
		base.OnStateEnter();

		m_is_moving = false;
		m_path.Clear();
		m_retry_time = 0.0f;
		m_goal = me.m_position;

		ResolveArea();

		if (!IsAtTarget())
		{
			PlayAnimation("walk");
		}
	}

	public override void OnStateUpdate()
	{
		if (m_is_moving)
		{
			UpdateStep();
			return;
		}

		if (IsAtTarget())
		{
			OnStateExit();
			return;
		}

		if (Time.time < m_retry_time)
		{
			return;
		}

		Grid2 next;
		if (FindNextStep(out next))
		{
			StartStep(next);
			return;
		}

		// No way forward for now

		if (m_onfail == BEHAVIOUR_FAIL.SKIP)
		{
			OnStateExit();
			return;
		}

		m_retry_time = Time.time + RETRY_TIME;
		PlayAnimation("idle");
	}

	public override void OnStateDestroy()
	{
		m_is_moving = false;
		m_path.Clear();
	}

	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourMove other = new BehaviourMove();
		other.CopyBaseMembers(this);
		other.m_target = m_target;
		other.m_onfail = m_onfail;
		other.me = instance;
		return other;
	}

	public override bool FromXML(XElement node)
	{
		if (!base.FromXML(node))
			return false;

		switch (XMLHelper.GetAttributeString(node, "target", "wall"))
		{
			case "cell":
				m_target.type = MoveTargetType.UNDEFINED;
				break;
			case "relative":
				m_target.type = MoveTargetType.RELATIVE;
				break;
			case "wall":
				m_target.type = MoveTargetType.WALL;
				break;
			default:
				return false;
		}

		m_target.x = new RangeInt(0, 0);
		m_target.y = new RangeInt(0, 0);
		if (node.Attribute("x") != null && !m_target.x.FromString(node.Attribute("x").Value))
			return false;
		if (node.Attribute("y") != null && !m_target.y.FromString(node.Attribute("y").Value))
			return false;

		switch (XMLHelper.GetAttributeString(node, "onfail", "nearest"))
		{
			case "nearest":
				m_onfail = BEHAVIOUR_FAIL.NEAREST;
				break;
			case "wait":
				m_onfail = BEHAVIOUR_FAIL.WAIT;
				break;
			case "skip":
				m_onfail = BEHAVIOUR_FAIL.SKIP;
				break;
			default:
				return false;
		}

		return true;
	}

	// The target cells on the grid, clamped so the enemy fits

	private void ResolveArea()
	{
		m_area_x = m_target.x;
		m_area_y = m_target.y;

		switch (m_target.type)
		{
			case MoveTargetType.RELATIVE:
				m_area_x.min += me.m_position.x;
				m_area_x.max += me.m_position.x;
				m_area_y.min += me.m_position.y;
				m_area_y.max += me.m_position.y;
				break;
			case MoveTargetType.WALL:
				m_area_x.min += me.m_position.x;
				m_area_x.max += me.m_position.x;
				m_area_y.min = NavigationGrid.m_grid_size.y - me.m_size.y;
				m_area_y.max = m_area_y.min;
				break;
		}

		m_area_x = Clamp(m_area_x, NavigationGrid.m_grid_size.x - me.m_size.x);
		m_area_y = Clamp(m_area_y, NavigationGrid.m_grid_size.y - me.m_size.y);
	}

	private static RangeInt Clamp(RangeInt range, int last)
	{
		if (range.min > range.max)
		{
			int swap = range.min;
			range.min = range.max;
			range.max = swap;
		}
		range.min = Mathf.Clamp(range.min, 0, last);
		range.max = Mathf.Clamp(range.max, 0, last);
		return range;
	}

	private bool IsInArea(Grid2 cell)
	{
		return cell.x >= m_area_x.min && cell.x <= m_area_x.max && cell.y >= m_area_y.min && cell.y <= m_area_y.max;
	}

	private bool IsAtTarget()
	{
		return IsInArea(me.m_position);
	}

	private bool IsFree(Grid2 cell)
	{
		if (cell.x == me.m_position.x && cell.y == me.m_position.y)
			return true;

		if (!NavigationGrid.IsValid(cell, me.m_size))
			return false;

		return NavigationGrid.IsGridEmptyExclusive(cell, me.m_size, me.m_position);
	}

	private static int Distance(Grid2 a, Grid2 b)
	{
		return Mathf.Max(Mathf.Abs(a.x - b.x), Mathf.Abs(a.y - b.y));
	}

	private int DistanceToArea(Grid2 cell)
	{
		int dx = 0;
		if (cell.x < m_area_x.min) dx = m_area_x.min - cell.x;
		if (cell.x > m_area_x.max) dx = cell.x - m_area_x.max;

		int dy = 0;
		if (cell.y < m_area_y.min) dy = m_area_y.min - cell.y;
		if (cell.y > m_area_y.max) dy = cell.y - m_area_y.max;

		return Mathf.Max(dx, dy);
	}

	// Picks the cell to walk to: the nearest free target cell; when there is none, with NEAREST the free cell
	// nearest the target cells. Only cells level with or ahead of the enemy: paths never lead back.

	private bool ChooseGoal()
	{
		Grid2 position = me.m_position;
		bool found = false;
		int best_area = int.MaxValue;
		int best_distance = int.MaxValue;
		Grid2 best = position;

		for (int y = position.y; y <= NavigationGrid.m_grid_size.y - me.m_size.y; y++)
		{
			for (int x = 0; x <= NavigationGrid.m_grid_size.x - me.m_size.x; x++)
			{
				Grid2 cell = new Grid2(x, y);
				int area = DistanceToArea(cell);
				if (area > 0 && m_onfail != BEHAVIOUR_FAIL.NEAREST)
					continue;

				// nearest first, then the one most in line with the enemy's column
				int distance = Distance(cell, position) * 100 + Mathf.Abs(cell.x - position.x);
				if (area > best_area || (area == best_area && distance >= best_distance))
					continue;

				if (!IsFree(cell))
					continue;

				found = true;
				best = cell;
				best_area = area;
				best_distance = distance;
			}
		}

		m_goal = best;
		return found && (best.x != position.x || best.y != position.y);
	}

	private bool FindNextStep(out Grid2 next)
	{
		next = me.m_position;

		if (m_path.Count == 0 || !IsFree(m_path.Peek()) || !IsFree(m_goal))
		{
			m_path.Clear();

			if (!ChooseGoal())
				return false;

			Queue<Grid2> path;
			if (NavigationGrid.GetPath(me.m_position, m_goal, out path, me.m_size))
			{
				m_path = path;
			}
		}

		// The path may repeat the cell the enemy stands on

		while (m_path.Count > 0 && m_path.Peek().x == me.m_position.x && m_path.Peek().y == me.m_position.y)
		{
			m_path.Dequeue();
		}

		if (m_path.Count > 0)
		{
			next = m_path.Peek();
			if (Distance(next, me.m_position) == 1 && IsFree(next))
			{
				m_path.Dequeue();
				return true;
			}
			m_path.Clear();
		}

		return FindDirectStep(out next);
	}

	// No path: a single free step (ahead, aside or diagonally ahead) that brings the enemy nearer its goal

	private bool FindDirectStep(out Grid2 next)
	{
		Grid2 position = me.m_position;
		next = position;
		int best = Distance(position, m_goal);
		bool found = false;

		for (int dy = 0; dy <= 1; dy++)
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				if (dx == 0 && dy == 0)
					continue;

				Grid2 cell = new Grid2(position.x + dx, position.y + dy);
				int distance = Distance(cell, m_goal);
				if (distance < best && IsFree(cell))
				{
					best = distance;
					next = cell;
					found = true;
				}
			}
		}

		return found;
	}

	private void StartStep(Grid2 next)
	{
		NavigationGrid.FreeGrid(me.m_position, me.m_size);
		NavigationGrid.OccupyGrid(next, me.m_size);

		m_step_length = (next.x != me.m_position.x && next.y != me.m_position.y) ? DIAGONAL_STEP : 1.0f;
		me.m_position = next;

		m_step_from = me.transform.position;
		m_step_to = NavigationGrid.GetLocator(next, me.m_size);
		m_step_progress = 0.0f;
		m_is_moving = true;

		PlayAnimation("walk");
	}

	private void UpdateStep()
	{
		m_step_progress += Time.deltaTime * me.m_speed / m_step_length;
		if (m_step_progress >= 1.0f)
		{
			m_step_progress = 1.0f;
			m_is_moving = false;
		}

		me.transform.position = Vector3.Lerp(m_step_from, m_step_to, m_step_progress);

		Vector3 direction = m_step_to - m_step_from;
		direction.y = 0.0f;
		if (direction.sqrMagnitude > 0.0001f)
		{
			me.transform.rotation = Quaternion.RotateTowards(me.transform.rotation, Quaternion.LookRotation(direction), me.m_rotate_speed * Time.deltaTime);
		}
	}

	private void PlayAnimation(string name)
	{
		if (me.m_animation != null)
		{
			me.m_animation.CrossFade(name);
		}
	}
}
