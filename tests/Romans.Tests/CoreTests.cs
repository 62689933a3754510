/*
 * Tests the navigation grid built from the arena element of Battles1.xml, and the menu screen
 * stack, calling the game's own classes directly instead of playing. MakeArena resets the engine,
 * places four corner locators and only then builds the grid, so each grid test starts from an
 * empty grid. The path, nearest-free and fitting tests occupy and free cells by hand, then check
 * what the grid reports. The screen-stack test builds a bare MenuManager with two screens and
 * steps through set, back and unknown names. The shared Game collection keeps these from running
 * alongside the battle tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// The navigation grid and the menu screen stack, through the game's own code.
[Collection("Game")]
public class CoreTests
{
	private static XElement Arena()
	{
		XDocument battles = XDocument.Load(Path.Combine(GameHost.FindAssets(), "Resources/Schemas/Battles/Battles1.xml"));
		return battles.Root.Element("arena");
	}

	private static void MakeArena()
	{
		EngineHost.Reset();
		// The four corners sit at x -4 and 4, z 2 and 20, and are placed before the grid is built
		// from the arena element.
		new GameObject("locator_Back_L").transform.position = new Vector3(-4, 0, 20);
		new GameObject("locator_Back_R").transform.position = new Vector3(4, 0, 20);
		new GameObject("locator_Front_L").transform.position = new Vector3(-4, 0, 2);
		new GameObject("locator_Front_R").transform.position = new Vector3(4, 0, 2);
		NavigationGrid.FromXML(Arena());
	}

	[Fact]
	public void PathFindingWalksAroundABlockedRow()
	{
		MakeArena();
		// A unit size of one cell.
		Grid2 one = new Grid2(1, 1);
		int last = NavigationGrid.m_grid_size.y - 1;
		// a row blocked but for one gap
		for (int x = 0; x < NavigationGrid.m_grid_size.x; x++)
		{
			// Column 6 is the only gap through row 5.
			if (x != 6)
			{
				NavigationGrid.OccupyGrid(new Grid2(x, 5), one);
			}
		}
		Grid2 start = new Grid2(1, 0);
		// The start cell is occupied as the walking unit itself.
		NavigationGrid.OccupyGrid(start, one);
		Grid2 at = start;
		// At most 10 legs; each step must be one cell from the one before (diagonals allowed) and
		// free apart from the cell just left.
		for (int leg = 0; leg < 10 && at.y != last; leg++)
		{
			Queue<Grid2> path;
			Assert.True(NavigationGrid.GetPath(at, new Grid2(1, last), out path, one));
			foreach (Grid2 step in path)
			{
				Assert.True(System.Math.Abs(step.x - at.x) <= 1 && System.Math.Abs(step.y - at.y) <= 1);
				Assert.True(NavigationGrid.IsGridEmptyExclusive(step, one, at));
				at = step;
			}
		}
		// The walk ends in the last row, in column 1 where it was aimed.
		Assert.Equal(new Grid2(1, last).y, at.y);
		Assert.Equal(1, at.x);
	}

	[Fact]
	public void PathToAnOccupiedCellIsRefused()
	{
		MakeArena();
		Grid2 one = new Grid2(1, 1);
		NavigationGrid.OccupyGrid(new Grid2(3, 9), one);
		Queue<Grid2> path;
		// The goal (3,9) is occupied, so no path is given.
		Assert.False(NavigationGrid.GetPath(new Grid2(3, 0), new Grid2(3, 9), out path, one));
	}

	[Fact]
	public void NearestFreeCellIsFoundOnEverySearch()
	{
		MakeArena();
		Grid2 one = new Grid2(1, 1);
		NavigationGrid.OccupyGrid(new Grid2(3, 3), one);
		Grid2 pos = new Grid2(3, 3);
		// From the occupied (3,3) the nearest free cell is found at x 2.
		Assert.True(NavigationGrid.GetNearestFree(ref pos, one));
		Assert.Equal(2, pos.x);

		// the cell searched from before is free again and next to the new start
		NavigationGrid.FreeGrid(new Grid2(3, 3), one);
		NavigationGrid.OccupyGrid(new Grid2(4, 3), one);
		pos = new Grid2(4, 3);
		Assert.True(NavigationGrid.GetNearestFree(ref pos, one));
		Assert.Equal(3, pos.x);

		NavigationGrid.FreeGrid(new Grid2(4, 3), one);
		NavigationGrid.OccupyGrid(new Grid2(5, 3), one);
		pos = new Grid2(5, 3);
		// The directional search from (5,3) also lands one column lower, at x 4, and again at x 5
		// from (6,3).
		Assert.True(NavigationGrid.GetNearestFreeDirection(RelativeDirection.FORWARD, ref pos, one));
		Assert.Equal(4, pos.x);
		NavigationGrid.FreeGrid(new Grid2(5, 3), one);
		NavigationGrid.OccupyGrid(new Grid2(6, 3), one);
		pos = new Grid2(6, 3);
		Assert.True(NavigationGrid.GetNearestFreeDirection(RelativeDirection.FORWARD, ref pos, one));
		Assert.Equal(5, pos.x);
	}

	[Fact]
	public void AWideUnitFitsOnlyWhereAllItsCellsAreFree()
	{
		MakeArena();
		// A unit two cells wide and two cells deep.
		Grid2 two = new Grid2(2, 2);
		int last = NavigationGrid.m_grid_size.x - 1;
		Assert.True(NavigationGrid.IsGridEmpty(new Grid2(last - 1, 4), two));
		// a unit in the last column takes the place beside it; past the last column there is no room
		NavigationGrid.OccupyGrid(new Grid2(last, 5), new Grid2(1, 1));
		// As the asserts expect, the unit at (last,5) falls inside a 2x2 anchored at (last-1,4)
		// but not inside one anchored at (last-2,4).
		Assert.False(NavigationGrid.IsGridEmpty(new Grid2(last - 1, 4), two));
		Assert.False(NavigationGrid.IsGridEmpty(new Grid2(last, 2), two));
		Assert.True(NavigationGrid.IsGridEmpty(new Grid2(last - 2, 4), two));
	}

	private static MenuScreen AddScreen(string name)
	{
		GameObject go = new GameObject(name);
		return go.AddComponent<MenuScreen>();
	}

	[Fact]
	public void ScreenStackShowsOneScreenAndGoesBack()
	{
		EngineHost.Reset();
		// Clears the static instance a previous test may have left.
		MenuManager.instance = null;
		MenuManager menu = new GameObject("MenuManager").AddComponent<MenuManager>();
		MenuScreen first = AddScreen("First");
		MenuScreen second = AddScreen("Second");
		// One engine step lets the new components run their start-up before the stack is used.
		EngineHost.Step(0.03f);

		menu.SetScreen("First");
		menu.SetScreen("Second");
		Assert.Same(second, menu.GetCurrentScreen());
		Assert.Equal("First", menu.GetPreviousScreenName());
		Assert.False(first.gameObject.activeSelf);
		// Only the current screen is active.
		Assert.True(second.gameObject.activeSelf);

		menu.Back();
		Assert.Same(first, menu.GetCurrentScreen());
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);

		// back with the history reset keeps the screen it goes back to
		menu.SetScreen("Second");
		menu.Back(null, true);
		Assert.Same(first, menu.GetCurrentScreen());

		// an unknown screen changes nothing, and the last screen is not popped
		menu.SetScreen("Nowhere");
		menu.Back();
		Assert.Same(first, menu.GetCurrentScreen());
	}
}
