/*
 * Keeps a static occupancy grid for placing units in the scene. FromXML reads the grid size and
 * plane values, finds four corner locators and calls InitializeGrid, which allocates every grid
 * array and so must run before the grid queries. Units mark cells with OccupyGrid and FreeGrid,
 * and queries such as IsGridEmpty, GetNearestFree and GetPath read m_grid. Multi-cell sizes go
 * through the shared scratch array m_bfs_map: DiluteBFSMap marks as -1 each anchor cell where a
 * unit of that size would overlap an occupied cell or leave the grid, so a read of m_bfs_map
 * reflects the size given to the last dilution. GetPath turns that map into distances to the
 * target and walks down them one cell at a time, breaking ties at random.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;

/// <summary>
/// Navigation grid handles units positioning, rotation, estimating grid positions,
/// collapse checks, and path finding. In big and bloated way. 
/// </summary>
public static class NavigationGrid
{
	/// <summary>
	/// Indices into m_gridBounds, filled by FromXML from the four corner locators.
	/// </summary>
	public enum BOUNDS
	{
		TOP_LEFT = 0,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT
	}

	public static Grid2 m_grid_size;
	/// <summary>
	/// World position of each cell, indexed [x, y] and computed in InitializeGrid.
	/// </summary>
	public static Vector3[,] m_grid_locators;
	/// <summary>
	/// Filled only when GameManager.DEBUG_ENABLED; otherwise the entries stay null, and
	/// DebugDrawGridState reads them.
	/// </summary>
	public static Renderer[,] m_debug_locator_renderers;
	public static float m_plane_wall_z;
	public static float m_plane_ground_y;

	/// <summary>
	/// True means the cell is occupied.
	/// </summary>
	private static bool[,] m_grid;
	/// <summary>
	/// Scratch values: -1 for a blocked anchor, 0 for free, 1 for a cell already visited by the
	/// nearest-free searches, and in GetPath Chebyshev distances with short.MaxValue for blocked or
	/// visited cells.
	/// </summary>
	private static short[,] m_bfs_map;
	public static Vector3[] m_gridBounds = new Vector3[]{ Vector3.one, Vector3.one, Vector3.one, Vector3.one };
	/// <summary>
	/// Reused by the nearest-free searches and by GetDFSStep.
	/// </summary>
	private static Queue<Grid2> m_bfs_nodes = new Queue<Grid2>();
	/// <summary>
	/// Caps how many steps GetPath enqueues.
	/// </summary>
	private static int m_path_iteration_limit = 15;
			
	/// <summary>
	/// Initializes the grid. Reads locator information, creates both big and simple grids.
	/// This method have to be manually called somewhere in the beginning of the game.
	/// </summary>
	public static void FromXML(XElement xml)
	{
		//read grid x*y size from XML
		XElement x = XMLHelper.GetElement("grid/sizex", xml);
		m_grid_size.x = int.Parse(x.Value);
		
		x = XMLHelper.GetElement("grid/sizey", xml);
		m_grid_size.y = int.Parse(x.Value);
		
		x = XMLHelper.GetElement("planes/ground", xml);
		m_plane_ground_y = float.Parse(x.Value, CultureInfo.InvariantCulture);
		
		x = XMLHelper.GetElement("planes/wall", xml);
		m_plane_wall_z = float.Parse(x.Value, CultureInfo.InvariantCulture);
		
		//find locator objects in scene
		Vector3 far_left = GameObject.Find("locator_Back_L").transform.position;
		Vector3 far_right = GameObject.Find("locator_Back_R").transform.position;
		Vector3 near_left = GameObject.Find("locator_Front_L").transform.position;
		Vector3 near_right = GameObject.Find("locator_Front_R").transform.position;

		m_gridBounds[(int)BOUNDS.TOP_LEFT] = far_left;
		m_gridBounds[(int)BOUNDS.TOP_RIGHT] = far_right;
		m_gridBounds[(int)BOUNDS.BOTTOM_LEFT] = near_left;
		m_gridBounds[(int)BOUNDS.BOTTOM_RIGHT] = near_right;

		InitializeGrid(m_grid_size, far_left, far_right, near_left, near_right, m_plane_ground_y, m_plane_wall_z);
	}

	public static void InitializeGrid(Grid2 size, Vector3 far_left, Vector3 far_right, Vector3 near_left, Vector3 near_right, float ground_plane, float wall_plane)
	{
		m_grid_size.x = size.x;
		m_grid_size.y = size.y;
		m_plane_ground_y = ground_plane;
		m_plane_wall_z = wall_plane;

		//traversing matrices allocation
		m_grid = new bool[size.x, size.y];
		m_grid_locators = new Vector3[size.x, size.y];
		m_bfs_map = new short[size.x, size.y];
		GameObject all = new GameObject ("Locators");
		m_debug_locator_renderers = new Renderer[size.x, size.y];

		//locator position calculation based on four corners definition and grid size
		Vector3 now, row;
		Vector3 xspan = far_right - far_left;
		Vector3 yspan = near_right - near_left;
		// Dividing by size - 1 puts index 0 on one corner and index size - 1 on the other; with an
		// x size of 5, xfactor is 0.25 and index 4 lands on far_right.
		float yfactor = (1.0f / (m_grid_size.y - 1));
		float xfactor = (1.0f / (m_grid_size.x - 1));

		m_grid_locators = new Vector3[m_grid_size.x, m_grid_size.y];

		for (int row_id = 0; row_id < m_grid_size.x; row_id ++) 
		{
			// Both edges are stepped with xfactor: row moves along the far edge and now along the
			// near edge, so each x index gets a matching pair of points.
			row = far_left + xspan * xfactor * row_id;
			now = near_left + yspan * xfactor * row_id;

			for (int i = 0; i < m_grid_size.y; i ++)
			{
				// Interpolates from the far edge at i = 0 to the near edge at i = size.y - 1.
				m_grid_locators [row_id, i] = row - (row - now) * i * yfactor;
					
				if (GameManager.DEBUG_ENABLED)
				{
					GameObject locator = (GameObject)GameObject.Instantiate(ResourceManager.GetResource("Debug/Locator"));
					locator.transform.position = m_grid_locators [row_id, i];
					locator.transform.parent = all.transform;
						
					Renderer rend = locator.renderer;
					// Debug locators start hidden; DebugDrawGridState only recolours them.
					rend.enabled = false;
					
					m_debug_locator_renderers[row_id, i] = rend;
				}
			}
		}
	}

	/// <summary>
	/// Removes locators from scene. Will be called in level end.
	/// </summary>
	public static void RemoveLocators()
	{
		// Destroying the "Locators" parent made in InitializeGrid also removes every locator under
		// it.
		UnityEngine.GameObject.Destroy(GameObject.Find("Locators"));
	}

	/// <summary>
	/// Checks y indices 0 to rows - 1 across the whole width one cell at a time, so only m_grid is
	/// read; rows is capped at the grid height, and a rows value of 0 or less returns true.
	/// </summary>
	public static bool AreRowsClear(int rows)
	{
		if (rows > m_grid_size.y)
			rows = m_grid_size.y;
		
		Grid2 zero = new Grid2(0, 0);
		Grid2 one = new Grid2(1, 1);
		
		for (int i = 0; i < rows; i ++)	
		{
			zero.y = i;
			
			for (int j = 0; j < m_grid_size.x; j ++)
			{
				zero.x = j;
				
				if (IsGridEmpty(zero, one) == false)
					return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Gets position from locator data in specified "grid position", if size is specified, it will return central position for entire grid object.
	/// </summary>
	public static Vector3 GetLocator(Grid2 pos, Grid2 size)
	{
		// Averages the locators of every covered cell, skipping cells past the grid edge; a 2x2
		// unit at (3,4) averages (3,4), (4,4), (3,5) and (4,5).
		if (size.x > 1 || size.y > 1)
		{
			Vector3 v = Vector3.zero;
			int count = 0;
			for (int i = 0; i < size.x && pos.x + i < m_grid_size.x; i ++)
			{
				for (int j = 0; j < size.y && pos.y + j < m_grid_size.y; j ++)
				{
					v += m_grid_locators[pos.x + i, pos.y + j];
					count ++;
				}
			}
			
			return v / count;
		}

		return m_grid_locators [pos.x, pos.y];
	}

	/// <summary>
	/// Checks whether grid position is empty or not is size is specified it will return true only if all specific four corners are free.
	/// </summary>
	public static bool IsGridEmpty (Grid2 pos, Grid2 size)
	{
		// For a multi-cell size this rebuilds m_bfs_map for that size, overwriting whatever a
		// search left there, so every cell the unit would cover is checked, not only pos.
		if (size.x > 1 || size.y > 1)
		{
			DiluteBFSMap(size);
			if (m_bfs_map[pos.x, pos.y] >= 0)
				return true;
			else
				return false;
		}

		return m_grid[pos.x, pos.y] == false;
	}
	
	/// <summary>
	/// Cheks if grid pos empty using constant space BFS map. 
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="size">Size.</param>
	private static bool IsGridEmptyFast (Grid2 pos, Grid2 size)
	{
		// Reads m_bfs_map without rebuilding it, so the caller must have diluted it for the same
		// size first; multi-cell sizes accept only 0, so cells marked -1 or 1 count as taken.
		if (size.x > 1 || size.y > 1)
		{
			if (m_bfs_map[pos.x, pos.y] == 0)
				return true;
		
		} else if (m_grid[pos.x, pos.y] == false)
				return true;
		
		return false;
	}

	/// <summary>
	/// Same as IsGridEmpty in terms of checking positions, however it will not include specified unit as valid grid position.
	/// </summary>
	public static bool IsGridEmptyExclusive(Grid2 pos, Grid2 size, Grid2 my_position)
	{
		// The unit's own cells are freed during dilution so it does not block itself, and occupied
		// again before the answer is read.
		if (size.x > 1 || size.y > 1)
		{
			FreeGrid(my_position, size);
			DiluteBFSMap(size);
			OccupyGrid(my_position, size);

			if (m_bfs_map[pos.x, pos.y] >= 0)
				return true;
			else
				return false;
		}
		
		return m_grid[pos.x, pos.y] == false;
	}

	/// <summary>
	/// Sets certain state to grid to occupied state. 
	/// </summary>
	public static void OccupyGrid (Grid2 pos, Grid2 size)
	{
		// pos is always marked, even when size is zero; the loops cover size.x by size.y cells and
		// stop at the grid edge.
		m_grid[pos.x, pos.y] = true;

		if (size.x != 0 || size.y != 0)
			for (int i = 0; i < size.x && pos.x + i < m_grid_size.x; i ++)
				for (int j = 0; j < size.y && pos.y + j < m_grid_size.y; j ++)
					m_grid[pos.x + i, pos.y + j] = true;
	}

	/// <summary>
	/// Sets state of space on grid to free. 
	/// </summary>
	public static void FreeGrid (Grid2 pos, Grid2 size)
	{
		// Mirror of OccupyGrid; a size given here that differs from the one used to occupy leaves
		// cells marked or clears cells of other units.
		m_grid[pos.x, pos.y] = false;
		
		if (size.x != 0 || size.y != 0)
			for (int i = 0; i < size.x && pos.x + i < m_grid_size.x; i ++)
				for (int j = 0; j < size.y && pos.y + j < m_grid_size.y; j ++)
					m_grid[pos.x + i, pos.y + j] = false;
	}

	/// <summary>
	/// Searches nearest free space starting from specified position.
	/// </summary>
	/// <returns><c>true</c>, if free was found, <c>false</c> otherwise.</returns>
	public static bool GetNearestFree (ref Grid2 pos, Grid2 size)
	{
		// For a multi-cell size IsGridEmpty has just diluted m_bfs_map and the search reads it;
		// for a single cell the map is zeroed and only m_grid decides. The search spreads through
		// occupied cells in the four straight directions, so the result is the nearest free cell,
		// not one reachable by walking; when none is found pos is left unchanged and false is
		// returned.
		if (IsGridEmpty (pos, size))
			return true;

		if (size.x <= 1 && size.y <= 1)
			ClearBFSMap();

		m_bfs_nodes = new Queue<Grid2> ();
		m_bfs_nodes.Enqueue (pos);
		
		while (m_bfs_nodes.Count > 0)
		{
			Grid2 point = m_bfs_nodes.Dequeue ();
			
			if (IsGridEmptyFast (point, size))
			{
				pos = point;
				return true;
			}
			
			// Marking happens on dequeue, so a cell can sit in the queue more than once; later
			// copies are rechecked and expanded again.
			m_bfs_map[point.x, point.y] = 1; //not available for bfs again
			
			if (point.x > 0 && m_bfs_map[point.x - 1, point.y] != 1)
				m_bfs_nodes.Enqueue (new Grid2 (point.x - 1, point.y));
			
			if (point.x < m_grid_size.x - 1 && m_bfs_map[point.x + 1, point.y] != 1)
				m_bfs_nodes.Enqueue (new Grid2 (point.x + 1, point.y));

			if (point.y > 0 && m_bfs_map[point.x, point.y - 1] != 1)
				m_bfs_nodes.Enqueue (new Grid2 (point.x, point.y - 1));
			
			if (point.y < m_grid_size.y - 1 && m_bfs_map[point.x, point.y + 1] != 1)
				m_bfs_nodes.Enqueue (new Grid2 (point.x, point.y + 1));
		}
		
		return false;
	}
	
	/// <summary>
	/// Gets nearest free position in specified direction of specified units size from pos .
	/// </summary>
	/// <returns><c>true</c>, if nearest free position was found, <c>false</c> otherwise.</returns>
	public static bool GetNearestFreeDirection (RelativeDirection direction, ref Grid2 pos, Grid2 size)
	{
		// Same search as GetNearestFree, but never expands toward the given direction: LEFT blocks
		// x - 1, RIGHT blocks x + 1, FORWARD blocks y - 1 and BACKWARD blocks y + 1.
		if (IsGridEmpty(pos, size))
			return true;

		if (size.x <= 1 && size.y <= 1)
			ClearBFSMap();

		m_bfs_nodes = new Queue<Grid2> ();
		m_bfs_nodes.Enqueue (pos);
		
		while (m_bfs_nodes.Count > 0)
		{
			Grid2 point = m_bfs_nodes.Dequeue ();
			
			if (IsGridEmptyFast(point, size))
			{
				pos = point;
					
				return true;
			}
			
			m_bfs_map[point.x, point.y] = 1; //not available for bfs again
			
			if (point.x > 0 && direction != RelativeDirection.LEFT && m_bfs_map[point.x - 1, point.y] != 1)
				m_bfs_nodes.Enqueue(new Grid2(point.x - 1, point.y));
			
			if (point.x < m_grid_size.x - 1 && direction != RelativeDirection.RIGHT && m_bfs_map[point.x + 1, point.y] != 1)
				m_bfs_nodes.Enqueue(new Grid2(point.x + 1, point.y));
			
			if (point.y > 0 && direction != RelativeDirection.FORWARD && m_bfs_map[point.x, point.y - 1] != 1)
				m_bfs_nodes.Enqueue(new Grid2(point.x, point.y - 1));
			
			if (point.y < m_grid_size.y - 1 && direction != RelativeDirection.BACKWARD && m_bfs_map[point.x, point.y + 1] != 1)
				m_bfs_nodes.Enqueue(new Grid2(point.x, point.y + 1));
		}
		
		return false;
	}
	
	/// <summary>
	/// Scans in a straight line: FORWARD is +y, BACKWARD -y, LEFT +x and RIGHT -x. pos is left on
	/// the last cell checked even when false is returned, and a pos already at the edge in that
	/// direction returns false without moving.
	/// </summary>
	public static bool GetNextFree (RelativeDirection direction, ref Grid2 pos, Grid2 size)
	{
		if (IsGridEmpty(pos, size))
			return true;
		
		if (direction == RelativeDirection.FORWARD && pos.y < m_grid_size.y - 1)
		{
			pos.y += 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		if (direction == RelativeDirection.BACKWARD && pos.y > 0)
		{
			pos.y -= 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		if (direction == RelativeDirection.LEFT && pos.x < m_grid_size.x - 1)
		{
			pos.x += 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		if (direction == RelativeDirection.RIGHT && pos.x > 0)
		{
			pos.x -= 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		return false;
	}
	
	private static bool GetNextFreeStep (RelativeDirection direction, ref Grid2 pos, Grid2 size)
	{
		// Relies on the dilution done by GetNextFree's IsGridEmpty call for multi-cell sizes.
		if (IsGridEmptyFast(pos, size))
			return true;
		
		if (direction == RelativeDirection.FORWARD && pos.y < m_grid_size.y - 1)
		{
			pos.y += 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		if (direction == RelativeDirection.BACKWARD && pos.y > 0)
		{
			pos.y -= 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		if (direction == RelativeDirection.LEFT && pos.x < m_grid_size.x - 1)
		{
			pos.x += 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		if (direction == RelativeDirection.RIGHT && pos.x > 0)
		{
			pos.x -= 1;
			return GetNextFreeStep(direction, ref pos, size);
		}
		
		return false;
	}

	/// <summary>
	/// Gets the naive path. (True line between two grid points).
	/// </summary>
	public static bool GetPathNaive(Grid2 start, Grid2 end, out Queue<Grid2> path, Grid2 size)
	{
		// x and y each move one cell per loop, so the path runs diagonally first and then
		// straight; from (0,0) to (3,1) it is (1,1), (2,1), (3,1). Only bounds are checked, not
		// occupancy, and start equal to end yields a path holding just end.
		path = new Queue<Grid2>();
		
		Grid2 now = start;
		
		while (now.x != end.x || now.y != end.y)
		{
			if (now.x < end.x) 
				now.x++;
			
			if (now.x > end.x)
				now.x--;
			
			if (now.y < end.y)
				now.y++;
			
			if (now.y > end.y)
				now.y--;
			
			if (IsValid(now, size) == false)
				return false;
			
			path.Enqueue(now);
		}
		
		if (path.Count == 0)
			path.Enqueue(end);
		
		return true;
	}

	/// <summary>
	/// Gets the path using iterative "general" BFS/DFS.
	/// </summary>
	public static bool GetPath (Grid2 start, Grid2 end, out Queue<Grid2> path, Grid2 size)
	{
		path = new Queue<Grid2>();
		
		// An occupied target returns false with an empty path.
		if (m_grid[end.x, end.y])
			return false;
		
		FreeGrid(start, size);

		//path finding
		DiluteBFSMap (size);

		OccupyGrid(start, size);

		// Turns blocked cells into short.MaxValue and free ones into Chebyshev distance to end, so
		// the walk below goes downhill toward it.
		AnnotateBFSMap (end);

		Grid2 step = start; 

		// The walk stops at end because its value 0 has no smaller or equal neighbour, or after
		// m_path_iteration_limit steps.
		for (int i = 0; GetDFSStep(ref step, size) && i < m_path_iteration_limit; i ++)
			path.Enqueue(step);
		
		// The first step is dropped if it equals start.
		if (path.Count > 0)
		{
			Grid2 peek = path.Peek();
			if (peek.x == start.x && peek.y == start.y)
				path.Dequeue();
		}
		
		if (path.Count > 0)
			return true;
		else
			return false;
	}
	
	private static bool GetDFSStep(ref Grid2 step, Grid2 size)
	{
		// The cell being left is set to short.MaxValue so the walk never returns to it, which
		// keeps sideways moves through equal values from looping.
		short current_step = m_bfs_map[step.x, step.y];
		m_bfs_map [step.x, step.y] = short.MaxValue;
		
		m_bfs_nodes.Clear ();
		
		// Only five neighbours are examined, the three at y + 1 and the two at the same y, so the
		// walk never moves toward lower y.
		if (IsValid (new Grid2 (step.x, step.y + 1), size) && m_bfs_map [step.x, step.y + 1] < current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x, step.y + 1));
		
		if (IsValid (new Grid2 (step.x + 1, step.y + 1), size) && m_bfs_map [step.x + 1, step.y + 1] < current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x + 1, step.y + 1));
		
		if (IsValid (new Grid2 (step.x - 1, step.y + 1), size) && m_bfs_map [step.x - 1, step.y + 1] < current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x - 1, step.y + 1));
		
		if (IsValid (new Grid2 (step.x + 1, step.y), size) && m_bfs_map [step.x + 1, step.y] < current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x + 1, step.y));
		
		if (IsValid (new Grid2 (step.x - 1, step.y), size) && m_bfs_map [step.x - 1, step.y] < current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x - 1, step.y));
		
		if (m_bfs_nodes.Count > 0)
		{
			// Random.Range with ints excludes the upper bound; dequeuing random_node items and
			// then one more gives an even pick among the candidates.
			int random_node = UnityEngine.Random.Range (0, m_bfs_nodes.Count);
			
			for (int i = 0; i < random_node; i ++)
				step = m_bfs_nodes.Dequeue ();
			
			step = m_bfs_nodes.Dequeue ();
			
			return true;
		}
		
		// When no neighbour is strictly lower, a neighbour with an equal value is accepted so the
		// walk can go around a blocked cell.
		if (IsValid (new Grid2 (step.x, step.y + 1), size) && m_bfs_map [step.x, step.y + 1] == current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x, step.y + 1));
		
		if (IsValid (new Grid2 (step.x + 1, step.y + 1), size) && m_bfs_map [step.x + 1, step.y + 1] == current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x + 1, step.y + 1));
		
		if (IsValid (new Grid2 (step.x - 1, step.y + 1), size) && m_bfs_map [step.x - 1, step.y + 1] == current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x - 1, step.y + 1));
		
		if (IsValid (new Grid2 (step.x + 1, step.y), size) && m_bfs_map [step.x + 1, step.y] == current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x + 1, step.y));
		
		if (IsValid (new Grid2 (step.x - 1, step.y), size) && m_bfs_map [step.x - 1, step.y] == current_step)
			m_bfs_nodes.Enqueue (new Grid2 (step.x - 1, step.y));
		
		if (m_bfs_nodes.Count > 0)
		{
			
			int random_node = UnityEngine.Random.Range (0, m_bfs_nodes.Count);
			
			for (int i = 0; i < random_node; i ++)
				step = m_bfs_nodes.Dequeue ();
			
			step = m_bfs_nodes.Dequeue ();
			return true;
		}
		
		return false;
	}

	private static void GetValidNeighbours(Grid2 point, ref List<Grid2> neighbours, Grid2 size)
	{
		// Collects up to eight neighbours whose value is not -1 and strictly below this cell's;
		// the +x checks stop at m_grid_size.x - size.x.
		if (point.y - 1 >= 0 && m_bfs_map [point.x, point.y - 1] != -1 && m_bfs_map [point.x, point.y - 1] < m_bfs_map [point.x, point.y])  
			neighbours.Add(new Grid2(point.x, point.y - 1));  //up
		
		if (point.x + 1 < m_grid_size.x - size.x && point.y - 1 >= 0 && m_bfs_map [point.x + 1, point.y - 1] != -1 && m_bfs_map [point.x + 1, point.y - 1] < m_bfs_map [point.x, point.y]) 
			neighbours.Add(new Grid2(point.x + 1, point.y - 1));  //right up diag
		
		if (point.x - 1 >= 0 && point.y - 1 >= 0 && m_bfs_map [point.x - 1, point.y - 1] != -1 && m_bfs_map [point.x - 1, point.y - 1] < m_bfs_map [point.x, point.y]) 
			neighbours.Add(new Grid2(point.x - 1, point.y - 1));  //left up diag
		
		if (point.x + 1 < m_grid_size.x - size.x && m_bfs_map [point.x + 1, point.y] != -1 && m_bfs_map [point.x + 1, point.y] < m_bfs_map [point.x, point.y])  
			neighbours.Add(new Grid2(point.x + 1, point.y));  //right
		
		if (point.x - 1 >= 0 && m_bfs_map [point.x - 1, point.y] != -1 && m_bfs_map [point.x - 1, point.y] < m_bfs_map [point.x, point.y])  
			neighbours.Add(new Grid2(point.x - 1, point.y));  //left
		
		if (point.y + 1 < m_grid_size.y && m_bfs_map [point.x, point.y + 1] != -1 && m_bfs_map [point.x, point.y + 1] < m_bfs_map [point.x, point.y]) 
			neighbours.Add(new Grid2(point.x, point.y + 1));  //down
		
		if (point.x + 1 < m_grid_size.x - size.x && point.y + 1 < m_grid_size.y && m_bfs_map [point.x + 1, point.y + 1] != -1 && m_bfs_map [point.x + 1, point.y + 1] < m_bfs_map [point.x, point.y])  
			neighbours.Add(new Grid2(point.x + 1, point.y + 1));  //right down diag 
		
		if (point.x - 1 >= 0 && point.y + 1 < m_grid_size.y && m_bfs_map [point.x - 1, point.y + 1] != -1 && m_bfs_map [point.x - 1, point.y + 1] < m_bfs_map [point.x, point.y])  
			neighbours.Add(new Grid2(point.x - 1, point.y + 1));  //left down diag
	}

	/// <summary>
	/// Translates relative coordinates to center of grid coordinates.
	/// </summary>
	public static bool RelativeToCenter (ref int x, ref int y, Grid2 size)
	{
		// Shifts x so that 0 maps to the anchor that centres a unit of width size.x; with a width
		// of 10 and a size of 2, center is 4 and x = -1 becomes 3. y is passed on unchanged.
		int center = m_grid_size.x / 2;
		center -= size.x / 2;
		
		x = x + center;
		
		return ClampToGrid (ref x, ref y, size);
	}
	
	public static bool ClampToGrid (ref int x, ref int y, Grid2 size)
	{
		bool in_bounds = true;
		
		// Upper limits are applied before lower ones, so a size wider than the grid ends at 0;
		// returns false if any coordinate had to be changed.
		if (x + size.x - 1 >= m_grid_size.x) { x = m_grid_size.x - size.x; in_bounds = false; }
		if (x < 0) { x = 0; in_bounds = false; }
		
		if (y + size.y - 1 >= m_grid_size.y) { y = m_grid_size.y - size.y; in_bounds = false; }
		if (y < 0) { y = 0; in_bounds = false; }
		
		return in_bounds;
	}
	
	public static bool IsValid (Grid2 pos, Grid2 size)
	{
		// True only when the whole size.x by size.y footprint anchored at pos lies inside the
		// grid.
		if (pos.x + size.x - 1 >= m_grid_size.x)
			return false;
		
		if (pos.x < 0)
			return false;
		
		if (pos.y + size.y - 1 >= m_grid_size.y)
			return false;
		
		if (pos.y < 0)
			return false;
		
		return true;
	}

	private static void RebuildPathFromBFSMap(ref Stack<Grid2> path, Grid2 node)
	{
		// Pushes cells from node back toward the cell holding 1, which is not pushed, trying
		// diagonals first and moving to any neighbour whose value is smaller and positive; it
		// stops early when no such neighbour exists.
		if (m_bfs_map [node.x, node.y] == 1) //root
			return;
		
		path.Push(node);
		
		if (node.x > 0 && node.y > 0 && m_bfs_map [node.x - 1, node.y - 1] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x - 1, node.y - 1] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x - 1, node.y - 1));
			return;
		}
		
		if (node.x < m_grid_size.x - 1 && node.y < m_grid_size.y - 1 && m_bfs_map [node.x + 1, node.y + 1] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x + 1, node.y + 1] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x + 1, node.y + 1));
			return;
		}
		
		if (node.x > 0 && node.y < m_grid_size.y - 1 && m_bfs_map [node.x - 1, node.y + 1] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x - 1, node.y + 1] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x - 1, node.y + 1));
			return;
		}
		
		if (node.x < m_grid_size.x - 1 && node.y > 0 && m_bfs_map [node.x + 1, node.y - 1] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x + 1, node.y - 1] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x + 1, node.y - 1));
			return;
		}
		
		if (node.x > 0 && m_bfs_map [node.x - 1, node.y] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x - 1, node.y] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x - 1, node.y));
			return;
		}
		
		if (node.x < m_grid_size.x - 1 && m_bfs_map [node.x + 1, node.y] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x + 1, node.y] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x + 1, node.y));
			return;
		}
		
		if (node.y > 0 && m_bfs_map [node.x, node.y - 1] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x, node.y - 1] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x, node.y - 1));
			return;
		}
		
		if (node.y < m_grid_size.y - 1 && m_bfs_map [node.x, node.y + 1] < m_bfs_map [node.x, node.y] && m_bfs_map [node.x, node.y + 1] > 0)
		{
			RebuildPathFromBFSMap(ref path, new Grid2(node.x, node.y + 1));
			return;
		}
	}
	
	private static void ClearBFSMap()
	{
		// Clears visited marks left by earlier searches before a single-cell search.
		for (int i = 0; i < m_grid_size.x; i ++)
			for (int j = 0; j < m_grid_size.y; j ++)
				m_bfs_map[i, j] = 0;
	}
	
	private static void DiluteBFSMap(Grid2 kernel)
	{
		for (int i = 0; i < m_grid_size.x; i ++)
		{
			for (int j = 0; j < m_grid_size.y; j ++)
			{
				if (m_grid[i, j] == true)
				{
					// A unit anchored at (i - k, j - l) would cover (i, j), so those anchors are
					// blocked; a 2x2 size with (3,3) occupied blocks (3,3), (2,3), (3,2) and
					// (2,2). These anchors sit at indices the loops have already passed, so a
					// later 0 never overwrites them.
					for (int k = 0; k < kernel.x && i - k >= 0; k ++)
						for (int l = 0; l < kernel.y && j - l >= 0; l ++)
							m_bfs_map[i - k, j - l] = -1;
				} else if (i > m_grid_size.x - kernel.x || j > m_grid_size.y - kernel.y)
					m_bfs_map[i, j] = -1;	//unit would stand out of the grid
				else
					m_bfs_map[i, j] = 0;
			}
		}
	}

	private static void AnnotateBFSMap (Grid2 origin)
	{
		for (int i = 0; i < m_grid_size.x; i ++)
		{
			for (int j = 0; j < m_grid_size.y; j ++)
			{
				if (m_bfs_map[i, j] == -1)
					m_bfs_map[i, j] = short.MaxValue;
				
				if (m_bfs_map[i, j] == 0)
				{
					int distance_x = Mathf.Abs(origin.x - i);
					int distance_y = Mathf.Abs(origin.y - j);
					
					// Chebyshev distance matches the diagonal steps the walk can take; with origin
					// (5,5), cell (2,4) gets max(3, 1) = 3.
					m_bfs_map[i, j] = (short)Mathf.Max(distance_x, distance_y);
				}
			}
		}
	}

	/// <summary>
	/// Called in game updates (when debug enabled). Will draw current grid state.
	/// </summary>
	public static void DebugDrawGridState()
	{
		for (int i = 0; i < m_grid_size.x; i ++)
		{
			for (int j = 0; j < m_grid_size.y; j ++)
			{
				// Green marks a free cell and red an occupied one; this needs the renderers made
				// in InitializeGrid with debugging on.
				m_debug_locator_renderers[i, j].material.color = 
					m_grid [i, j] == false ? UnityEngine.Color.green : UnityEngine.Color.red;
			}
		}
	}
}
