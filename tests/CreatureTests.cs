/*
 * Drives creatures in tiny levels with simulated touches and checks how they move and change. A
 * drag records a direction list and a row of dot children, and the walk follows it one tile at a
 * time, clearing the dots. A tap cuts the walk short, a double tap splits a creature, and walking
 * onto another creature merges the two. Each test builds its level through Level and Play, feeds
 * input through Host or Engine, and advances simulated time. It then asserts on the creature's
 * fields, its tile, the last FX played and Engine.Errors.
 */
using UnityEngine;
using Xunit;

public class CreatureTests : LevelTest
{
	// A monkey at (2, 3) in a room whose column 6 is wall.
	static void Room()
	{
		Level("1-4", map => {
			// Rows 1 to 6 are the inside of the default 8-row map, so together with the border
			// this column is wall from bottom to top.
			for(int y = 1; y < 7; y++) Wall(map, 6, y);
			Scenes.Put(loadResource.monkey, 2, 3);
		});
		Play("1-4");
	}

	[Fact]
	public void DragDrawsDotsUndoesGoingBackAndStopsAtWall()
	{
		Room();
		NewCharacter monkey = Creature(0);
		// The path goes right three times to (5, 3) and steps back to (4, 3), which takes the last
		// right off again. It then goes up to (4, 4), leaving right, right, up.
		Host.Drag(Scenes.Tile(2, 3), Scenes.Tile(3, 3), Scenes.Tile(4, 3), Scenes.Tile(5, 3), Scenes.Tile(4, 3), Scenes.Tile(4, 4));
		Assert.Equal(new[] { NewCharacter.Direction.right, NewCharacter.Direction.right, NewCharacter.Direction.up }, monkey.directionList);
		Assert.Equal(5, monkey.dotParent.transform.childCount);
		Assert.Equal(NewCharacter.Action.walk, monkey.action);
		Assert.True(Host.RunUntil(() => monkey.action == NewCharacter.Action.idle, 3));
		// (2, 3) plus two rights and one up gives (4, 4), and every dot is gone once the creature
		// is idle.
		Assert.Equal((4, 4), TileOf(monkey));
		Assert.Equal(0, monkey.dotParent.transform.childCount);

		Engine.Run(0.6f);
		// A finger that jumps past the wall and is held there draws up to the wall once.
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(4, 4)), true);
		Engine.Step(2);
		// (8, 4) lies past the wall in column 6, so only the step to (5, 4) is taken, and five
		// held frames add nothing more.
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(8, 4)), true);
		Engine.Step(5);
		Assert.Equal(new[] { NewCharacter.Direction.right }, monkey.directionList);
		// Going back onto the start tile takes that step off, so the release below has no walk to
		// start.
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(4, 4)), true);
		Engine.Step();
		Assert.Empty(monkey.directionList);
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(4, 4)), false);
		Engine.Run(0.6f);

		// Row(4, 4, 8) drags along row 4 from x 4 to x 8, the same jump made as a drag, and it
		// also stops at (5, 4).
		Host.Drag(Host.Row(4, 4, 8));
		Assert.Equal(new[] { NewCharacter.Direction.right }, monkey.directionList);
		Assert.True(Host.RunUntil(() => monkey.action == NewCharacter.Action.idle, 3));
		Assert.Equal((5, 4), TileOf(monkey));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WalkGoesTileByTileClearingReachedDots()
	{
		Room();
		NewCharacter monkey = Creature(0);
		Host.Drag(Host.Row(3, 2, 5));
		Engine.Run(0.2f);
		// After 0.2 s the creature is past the half-tile mark on its way to (3, 3), yet step still
		// counts the first tile. Meanwhile y stays on the row.
		Assert.Equal(0, monkey.step);
		Assert.InRange(monkey.transform.position.x, Scenes.Tile(2, 3).x + 0.5f, Scenes.Tile(3, 3).x);
		Assert.Equal(Scenes.Tile(3, 3).y, monkey.transform.position.y, 3);
		Assert.True(Host.RunUntil(() => monkey.step == 1, 1));
		// Reaching (3, 3) removes that tile's dot, and the three dots for the tiles still ahead
		// remain.
		Assert.Equal(new[] { "Dot2", "Dot3", "Dot4" }, Names(monkey.dotParent.transform));
		Assert.True(Host.RunUntil(() => monkey.action == NewCharacter.Action.idle, 2));
		// The walk ends exactly on the centre of (5, 3), with z kept from the creature's own
		// position.
		Assert.Equal(Scenes.Tile(5, 3, monkey.transform.position.z), monkey.transform.position);
	}

	[Fact]
	public void TapOnWalkingCreatureStopsItAtTheNextTile()
	{
		Room();
		NewCharacter monkey = Creature(0);
		Host.Drag(Host.Row(3, 2, 5));
		Engine.Run(0.1f);
		// The tap lands on the creature while it is between (2, 3) and (3, 3).
		Host.Tap(monkey.transform.position);
		Engine.Step();
		// Only the step already under way is kept and every dot goes, so the creature stops at (3,
		// 3) instead of (5, 3).
		Assert.Single(monkey.directionList);
		Assert.Equal(0, monkey.dotParent.transform.childCount);
		Assert.True(Host.RunUntil(() => monkey.action == NewCharacter.Action.idle, 2));
		Assert.Equal((3, 3), TileOf(monkey));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DoubleTapSplitsApeIntoTwoMonkeysOnNeighbouringTiles()
	{
		Level("1-4", map => Scenes.Put(loadResource.ape, 4, 3));
		Play("1-4");
		NewCharacter ape = Creature(0);
		DoubleTap(ape.transform.position);
		Engine.Run(0.3f);
		Assert.Equal(2, Scenes.characters.allCharacter.Count);
		NewCharacter other = Creature(1);
		// Both halves are size 1. The ape keeps its tile and takes the monkey animation library,
		// while the new creature stands one tile away.
		Assert.Equal(1, ape.size);
		Assert.Equal(1, other.size);
		Assert.Same(Scenes.monkeyAnimation, ape.GetComponent<tk2dSpriteAnimator>().Library);
		Assert.Equal(Scenes.TileSize, Vector3.Distance(ape.transform.position, other.transform.position), 3);
		Assert.Equal((4, 3), TileOf(ape));
		// Both halves may merge again, nothing stays selected, and the split sound played.
		Assert.True(ape.canCombine && other.canCombine);
		Assert.Null(Scenes.characters.selectedSprite);
		Assert.Equal("split", Game.myFX.lastOneShot.name);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SplitKeepsTheLargerHalfAndSpawnsTheRest()
	{
		Level("1-4", map => {
			Scenes.Put(loadResource.apeMan, 2, 3);
			Scenes.Put(loadResource.DR, 8, 3);
		});
		Play("1-4");
		NewCharacter apeMan = Creature(0), dr = Creature(1);
		DoubleTap(apeMan.transform.position);
		Engine.Run(0.6f);
		DoubleTap(dr.transform.position);
		Engine.Run(0.3f);
		// Each split appends one creature after the two placed ones, in split order: apeMan's new
		// half is index 2 and the Dr's is index 3.
		Assert.Equal(4, Scenes.characters.allCharacter.Count);
		// ApeMan keeps 2 and gives off a size-1 monkey. Dr splits 2 and 2 and keeps the ape
		// animation library.
		Assert.Equal(2, apeMan.size);
		Assert.Equal(1, Creature(2).size);
		Assert.Equal(loadResource.monkey + "(Clone)", Creature(2).name);
		Assert.Equal(2, dr.size);
		Assert.Equal(2, Creature(3).size);
		Assert.Same(Scenes.apeAnimation, dr.GetComponent<tk2dSpriteAnimator>().Library);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SplitFindsNoSpacePastWallDoorCreatureAndTreasure()
	{
		Level("1-4", map => {
			Wall(map, 3, 3);
			Scenes.Door(5, 3, 1);
			Scenes.Put(loadResource.monkey, 4, 4);
			Chest(4, 2);
			// The ape at (4, 3) has wall to its left, a door to its right, a monkey above and a
			// chest below. It is placed last, so it is Creature(1).
			Scenes.Put(loadResource.ape, 4, 3);
		});
		Play("1-4");
		NewCharacter ape = Creature(1);
		DoubleTap(ape.transform.position);
		Engine.Run(0.3f);
		// No creature is added, the size stays 2, and "No Space" is logged instead.
		Assert.Equal(2, Scenes.characters.allCharacter.Count);
		Assert.Equal(2, ape.size);
		Assert.Null(Scenes.characters.selectedSprite);
		Assert.Contains("No Space", Engine.Log);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WalkingOntoAnotherMergesIntoApeCarryingTheKey()
	{
		Level("1-4", map => {
			Scenes.Put(loadResource.monkey, 2, 3);
			Scenes.Put(loadResource.monkey, 4, 3);
		});
		Play("1-4");
		// KeyGen gives the monkey at (4, 3) a key, so the test can see it pass to the merged
		// creature.
		Creature(1).SendMessage("KeyGen");
		Host.Drag(Host.Row(3, 2, 4));
		Assert.True(Host.RunUntil(() => Scenes.characters.allCharacter.Count == 1 && Creature(0).size == 2, 3));
		NewCharacter ape = Creature(0);
		Assert.Equal(loadResource.ape + "(Clone)", ape.name);
		// The merged ape stands on the tile walked onto and carries the key as a child 3.5 units
		// above.
		Assert.Equal((4, 3), TileOf(ape));
		Assert.NotNull(ape.transform.Find("Key"));
		Assert.Equal(Vector3.up * 3.5f, ape.transform.Find("Key").localPosition);
		Assert.Equal("combine", Game.myFX.lastOneShot.name);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MergedSizeChoosesTheCreatureAndOverFourStaysApart()
	{
		Level("1-4", map => { });
		Play("1-4");
		string[] pairs = { "Ape Monkey", "ApeMan Monkey", "Ape Ape", "ApeMan Ape" };
		for(int i = 0; i < pairs.Length; i++)
		{
			// Pair i goes on tile (2 + 2i, 3), so both parts of a pair share one tile. Five steps
			// let each pair resolve before the next is placed.
			foreach(string part in pairs[i].Split(' ')) Scenes.Put(part, 2 + 2 * i, 3);
			Engine.Step(5);
		}
		var made = new System.Collections.Generic.List<string>();
		// Entries read like "(2, 3) ApeMan(Clone)", and sorting makes the check independent of
		// allCharacter order.
		foreach(GameObject c in Scenes.characters.allCharacter) made.Add(TileOf(c.transform) + " " + c.name);
		made.Sort();
		// Take the sizes the split tests imply: Monkey 1, Ape 2, ApeMan 3 and Dr 4. The pairs then
		// sum to 3, 4, 4 and 5. The first three become the creature of that size, and the last is
		// over four, so both creatures stay at (8, 3).
		Assert.Equal(new[] { "(2, 3) ApeMan(Clone)", "(4, 3) Dr(Clone)", "(6, 3) Dr(Clone)", "(8, 3) Ape(Clone)", "(8, 3) ApeMan(Clone)" }, made);
		Assert.Empty(Engine.Errors);
	}

	static string[] Names(Transform t)
	{
		string[] names = new string[t.childCount];
		for(int i = 0; i < names.Length; i++) names[i] = t.GetChild(i).name;
		return names;
	}
}
