/*
 * Checks the guards. Touching a Guard1 or being seen by it ends the run and plays the dead clip,
 * and a wall between blocks its sight. Its yoyo and repeat patrols visit tiles in a set order and
 * timing. A Guard2 turns its head as it steps, and a ghost guard stays invisible until the run
 * ends. Patrols samples every guard once per frame and records each tile centre it arrives at,
 * with the elapsed time, so routes and timings can be compared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Move1 = Guard1Script.MovingDirection;
using Move2 = Guard2Script.MovingDirection;

public class GuardTests : GameTest
{
	// Steps the given time; per guard, the tiles whose centre it reached, in order, with the time
	// each was first reached.
	static List<(int, int, float)>[] Patrols(float seconds, params Component[] guards)
	{
		// One list of visits is kept per guard, in the order the guards were given.
		var visits = guards.Select(g => new List<(int, int, float)>()).ToArray();
		for(float t = 0; t < seconds; t += Engine.FrameTime)
		{
			for(int i = 0; i < guards.Length; i++)
			{
				var (x, y) = Pieces.TileOf(guards[i]);
				// A guard counts as at a centre when within 0.15 units of it. t is the loop's own
				// clock, advanced by one frame per step.
				bool atCentre = Vector2.Distance(guards[i].transform.position, Scenes.Tile(x, y)) < 0.15f;
				// A tile is added only when it differs from the last one listed, so standing still
				// gives one entry while coming back later gives another.
				if(atCentre && (visits[i].Count == 0 || visits[i][^1].Item1 != x || visits[i][^1].Item2 != y))
					visits[i].Add((x, y, t));
			}
			Engine.Step();
		}
		return visits;
	}

	static (int, int)[] Tiles(List<(int, int, float)> visits)
	{
		return visits.Select(v => (v.Item1, v.Item2)).ToArray();
	}

	static bool Dead(NewCharacter c)
	{
		return Pieces.ClipOf(c) == animationName.Dead;
	}

	[Fact]
	public void Guard1EndsTheRunWhenACreatureTouchesIt()
	{
		NewCharacter monkey = null;
		Pieces.Play(map => {
			monkey = Scenes.Put(loadResource.monkey, 2, 3);
			Guard1Script g = Pieces.Guard1(8, 3, 6, Guard1Script.LookType.Yoyo, Move1.right);
			g.lookDirectionAtA = Guard1Script.LookDirectionAtA.right;
		});
		Host.Drag(Host.Row(3, 2, 9));
		// The monkey walks toward the guard at (8, 3), and the run ends with it on (7, 3), the
		// tile before.
		Assert.True(Host.RunUntil(() => Scenes.game.mode == gameController.Mode.end, 4));
		Assert.Equal((7, 3), Pieces.TileOf(monkey));
		Assert.True(Host.RunUntil(() => Dead(monkey), 1));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Guard1SightEndsTheRunOnlyWithNoWallBetween()
	{
		NewCharacter hidden = null, seen = null;
		Pieces.Play(map => {
			// Wall at (5, 2) and (5, 3) stands between the hidden monkey's target tile and the
			// guard at (7, 2), which looks left.
			Pieces.Wall(map, 5, 2, 3);
			hidden = Scenes.Put(loadResource.monkey, 4, 4);
			seen = Scenes.Put(loadResource.monkey, 6, 5);
			Guard1Script g = Pieces.Guard1(7, 2, 10, Guard1Script.LookType.Yoyo, Move1.right);
			g.lookDirectionAtA = Guard1Script.LookDirectionAtA.left;
		});
		Host.Drag(Scenes.Tile(4, 4), Scenes.Tile(4, 2));
		Assert.True(Pieces.Reaches(hidden, 4, 2));
		Engine.Run(0.5f);
		Assert.Equal(gameController.Mode.begin, Scenes.game.mode);
		// The second monkey comes down column 6 with nothing between it and the guard, so the run
		// ends and only this monkey dies.
		Host.Drag(Scenes.Tile(6, 5), Scenes.Tile(6, 2));
		Assert.True(Host.RunUntil(() => Scenes.game.mode == gameController.Mode.end, 2));
		Assert.True(Host.RunUntil(() => Dead(seen), 1));
		Assert.False(Dead(hidden));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Guard1PatrolsYoyoWithLookoutsAndRepeatsItsLoop()
	{
		Guard1Script yoyo = null, loop = null;
		Pieces.Play(map => {
			yoyo = Pieces.Guard1(2, 5, 2, Guard1Script.LookType.Yoyo, Move1.right, Move1.right, Move1.right);
			loop = Pieces.Guard1(2, 2, 2, Guard1Script.LookType.repeat, Move1.right, Move1.up, Move1.left, Move1.down);
		});
		var visits = Patrols(16.5f, yoyo, loop);
		// The yoyo guard walks its three rights to (5, 5) and comes back. Both its first step and
		// its turn at the far end take about 6 s.
		Assert.Equal(new[] { (2, 5), (3, 5), (4, 5), (5, 5), (4, 5), (3, 5), (2, 5) }, Tiles(visits[0]));
		Assert.InRange(visits[0][1].Item3, 5.5f, 6.5f);
		Assert.InRange(visits[0][4].Item3 - visits[0][3].Item3, 5.5f, 6.5f);
		// The repeat guard goes round its square and starts it again, taking about a second for
		// its first step.
		Assert.Equal(new[] { (2, 2), (3, 2), (3, 3), (2, 3), (2, 2), (3, 2), (3, 3) }, Tiles(visits[1]).Take(7));
		Assert.InRange(visits[1][1].Item3, 0.8f, 1.1f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Guard2SweepsItsHeadEveryStepBeforeTrackTiles()
	{
		Guard2Script guard = null;
		Pieces.Play(map => guard = Pieces.Guard2(2, 4, 2, Move2.right, Move2.right, Move2.right, Move2.right));
		tk2dSprite head = guard.head.GetComponent<tk2dSprite>();
		var looks = new Dictionary<(int, int), List<string>>();
		for(float t = 0; t < 5; t += Engine.FrameTime)
		{
			var tile = Pieces.TileOf(guard);
			// Head names are read only while the guard stands at a tile centre, and only a change
			// adds one.
			if(Vector2.Distance(guard.transform.position, Scenes.Tile(tile.Item1, tile.Item2)) < 0.15f)
			{
				if(!looks.ContainsKey(tile)) looks[tile] = new List<string>();
				string name = Pieces.HeadName(head);
				if(looks[tile].Count == 0 || looks[tile][^1] != name) looks[tile].Add(name);
			}
			Engine.Step();
		}
		// The count is of the next waypoint's index, so the first sweep comes one tile out.
		Assert.Equal(new[] { "7", "6", "5", "6", "7", "8", "1", "8", "7" }, looks[(3, 4)]);
		Assert.Equal(new[] { "7" }, looks[(4, 4)]);
		Assert.Contains("1", looks[(5, 4)]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GhostGuardIsHiddenAndItsTouchEndsTheRun()
	{
		NewCharacter monkey = null;
		GhostGuard ghost = null;
		Pieces.Play(map => {
			monkey = Scenes.Put(loadResource.monkey, 2, 3);
			ghost = Pieces.Ghost(8, 3, GhostGuard.MovingDirection.left, GhostGuard.MovingDirection.right);
		});
		// The ghost's sprite starts fully transparent.
		Assert.Equal(Color.clear, ghost.selfSprite.color);
		Host.Drag(Host.Row(3, 2, 9));
		Assert.True(Host.RunUntil(() => Scenes.game.mode == gameController.Mode.end, 4));
		Engine.Run(0.6f);
		// Once the monkey meets the ghost and the run ends, the ghost shows in white and the
		// monkey is dead.
		Assert.Equal(Color.white, ghost.selfSprite.color);
		Assert.True(Dead(monkey));
		Assert.Empty(Engine.Errors);
	}
}
