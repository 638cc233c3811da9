/*
 * Checks door pieces against walking creatures. Size doors open only for a matching size, and a
 * one-time door shuts after one creature. A belt carries a creature in its direction and is
 * reversed by a switch, and two AB set doors unlock in turn. Each test builds its map in
 * Pieces.Play, drags a path with Host, and waits with Pieces.Reaches for the creature to arrive.
 */
using UnityEngine;
using Xunit;

public class DoorTests : GameTest
{
	[Fact]
	public void SizeDoorHighlightsOpensForItsSizeAndClosesBehind()
	{
		NewCharacter monkey = null;
		door small = null, large = null;
		Pieces.Play(map => {
			// Column 6 is walled except rows 3 and 5, where the two doors go, so any path right
			// must pass a door.
			Pieces.Wall(map, 6, 1, 2, 4, 6);
			monkey = Scenes.Put(loadResource.monkey, 2, 3);
			// The last argument is the size a door opens for: 1 for the monkey's door and 2 for
			// the other.
			small = Scenes.Door(6, 3, 1);
			large = Scenes.Door(6, 5, 2);
		});
		// Holding the pointer on the monkey highlights only the door for its size.
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(2, 3)), true);
		Engine.Step(2);
		Assert.Equal("Highlight", Pieces.ClipOf(small));
		Assert.Equal("Idle", Pieces.ClipOf(large));
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(2, 3)), false);
		Host.Drag(Host.Row(3, 2, 9));
		// The size-1 door opens for the monkey and lets it through to (9, 3). It then closes
		// behind it and ends on the NotEffectByLight layer.
		Assert.True(Host.RunUntil(() => small.action == door.Action.openIdle, 3));
		Assert.True(Pieces.Reaches(monkey, 9, 3));
		Assert.True(Host.RunUntil(() => small.action == door.Action.idle, 1));
		Assert.Equal(LayerMask.NameToLayer("NotEffectByLight"), small.gameObject.layer);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SizeDoorStopsAndIgnoresOtherSizes()
	{
		NewCharacter ape = null;
		door small = null, large = null;
		Pieces.Play(map => {
			Pieces.Wall(map, 6, 1, 2, 4, 6);
			ape = Scenes.Put(loadResource.ape, 2, 3);
			small = Scenes.Door(6, 3, 1);
			large = Scenes.Door(6, 5, 2);
		});
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(2, 3)), true);
		Engine.Step(2);
		Assert.Equal("Idle", Pieces.ClipOf(small));
		Assert.Equal("Highlight", Pieces.ClipOf(large));
		Engine.SetPointer(Scenes.Screen(Scenes.Tile(2, 3)), false);
		Host.Drag(Host.Row(3, 2, 9));
		// The ape halts at (5, 3), before the size-1 door. Its remaining path is dropped, and that
		// door never leaves idle.
		Assert.True(Pieces.Reaches(ape, 5, 3));
		Engine.Run(1);
		Assert.Equal((5, 3), Pieces.TileOf(ape));
		Assert.Equal(door.Action.idle, small.action);
		Assert.Empty(ape.directionList);
	}

	[Fact]
	public void OneTimeDoorClosesForGoodAfterOneCreature()
	{
		NewCharacter first = null, second = null;
		oneTimeDoor gate = null;
		Pieces.Play(map => {
			// Only row 3 of column 6 stays open, through the gate.
			Pieces.Wall(map, 6, 1, 2, 4, 5, 6);
			first = Scenes.Put(loadResource.monkey, 5, 3);
			second = Scenes.Put(loadResource.monkey, 2, 3);
			gate = Pieces.OneTimeDoor(6, 3);
		});
		Assert.False(gate.close);
		Host.Drag(Host.Row(3, 5, 9));
		Assert.True(Pieces.Reaches(first, 9, 3));
		// The gate closes after the first monkey passes. The second monkey then stops before it at
		// (5, 3), and the gate stays closed on layer 0.
		Assert.True(Host.RunUntil(() => gate.close, 1));
		Host.Drag(Host.Row(3, 2, 8));
		Assert.True(Pieces.Reaches(second, 5, 3));
		Engine.Run(1);
		Assert.Equal((5, 3), Pieces.TileOf(second));
		Assert.True(gate.close);
		Assert.Equal(0, gate.gameObject.layer);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BeltCarriesACreatureAndTheSwitchReversesIt()
	{
		NewCharacter monkey = null;
		directionalDoor belt = null;
		Pieces.Play(map => {
			monkey = Scenes.Put(loadResource.monkey, 2, 3);
			belt = Pieces.Belt(4, 3, directionalDoor.DoorDirection.Up);
			Pieces.Switch(3, 5, belt);
		});
		// Walking onto the belt at (4, 3) carries the monkey one tile up, to (4, 4).
		Host.Drag(Host.Row(3, 2, 4));
		Assert.True(Pieces.Reaches(monkey, 4, 4));
		// This path crosses the switch at (3, 5), which turns the belt to Down.
		Host.Drag(Scenes.Tile(4, 4), Scenes.Tile(4, 5), Scenes.Tile(3, 5), Scenes.Tile(2, 5));
		Assert.True(Pieces.Reaches(monkey, 2, 5));
		Assert.Equal(directionalDoor.DoorDirection.Down, belt.direction);
		Assert.Equal("Down", Pieces.ClipOf(belt));
		// Walking back onto the belt now carries the monkey one tile down, to (4, 2).
		Host.Drag(Scenes.Tile(2, 5), Scenes.Tile(2, 3), Scenes.Tile(4, 3));
		Assert.True(Pieces.Reaches(monkey, 4, 2));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABSetDoorsOpenOneAtATimeAndWrapToTheFirst()
	{
		NewCharacter first = null, second = null;
		ABSetDoor a = null, b = null;
		Pieces.Play(map => {
			Pieces.Wall(map, 6, 1, 2, 4, 6);
			first = Scenes.Put(loadResource.monkey, 5, 3);
			second = Scenes.Put(loadResource.monkey, 2, 3);
			// Both doors are children of one ABSet object, which groups them as a set.
			Transform group = Scenes.Go("ABSet", null, Vector3.zero).transform;
			a = Pieces.ABDoor(group, 6, 3, 1);
			b = Pieces.ABDoor(group, 6, 5, 2);
		});
		Assert.False(a.locked);
		Assert.True(b.locked);
		Host.Drag(Host.Row(3, 5, 9));
		Assert.True(Pieces.Reaches(first, 9, 3));
		// After a creature passes door a, a locks and b unlocks.
		Assert.True(a.locked);
		Assert.False(b.locked);
		Host.Drag(Host.Row(3, 2, 8));
		Assert.True(Pieces.Reaches(second, 5, 3));
		// The second monkey goes through b at (6, 5), after which the lock passes back to a.
		Host.Drag(Scenes.Tile(5, 3), Scenes.Tile(5, 5), Scenes.Tile(8, 5));
		Assert.True(Pieces.Reaches(second, 8, 5));
		Assert.False(a.locked);
		Assert.True(b.locked);
		Assert.Empty(Engine.Errors);
	}
}
