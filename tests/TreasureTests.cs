/*
 * Plays the chest on level 1-5. The monkey walks onto the floor key and must stay on it about 4 s
 * for the chest to open and show its prize. Walking on through the chest to the exit then ends the
 * level with the treasure flag saved. Stepping off early closes the chest and restarts the count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class TreasureTests : GameTest
{
	NewCharacter monkey;
	Treasure chest;

	void OpenLevel()
	{
		// Monkey at (2, 3), key at (4, 3), chest at (6, 3) and exit at (9, 3), all on row 3, so
		// the walk to the exit crosses the chest's tile.
		Pieces.Play(map => {
			monkey = Scenes.Put(loadResource.monkey, 2, 3);
			chest = Pieces.Treasure(4, 3, 6, 3);
			Scenes.Exit(9, 3);
		});
	}

	string KeySprite()
	{
		tk2dSprite key = chest.myKey.GetComponent<tk2dSprite>();
		return key.Collection.spriteNames[key.spriteId];
	}

	[Fact]
	public void HoldingTheKeyOpensTheChestAndThePrizeSetsTheTreasureFlag()
	{
		OpenLevel();
		GameObject prize = chest.treasureItem;
		Host.Drag(Host.Row(3, 2, 4));
		Assert.True(Pieces.Reaches(monkey, 4, 3));
		// At 3.5 s on the key the prize is still hidden; by 4.5 s it shows.
		Engine.Run(3.5f);
		Assert.False(prize.activeSelf);
		Assert.True(chest.key.activeSelf);
		Engine.Run(1);
		Assert.True(prize.activeSelf);
		Assert.Equal("key_btn_finish", KeySprite());
		Host.Drag(Host.Row(3, 4, 9));
		Assert.True(Host.RunUntil(() => Scenes.game.mode == gameController.Mode.end, 5));
		Assert.True(chest == null);
		Assert.True(prize == null);
		Assert.True(ObscuredPrefs.GetBool("1-5.GotTreasure"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SteppingOffTheKeyEarlyClosesTheChestAndRestartsTheCount()
	{
		OpenLevel();
		Host.Drag(Host.Row(3, 2, 4));
		Assert.True(Pieces.Reaches(monkey, 4, 3));
		Engine.Run(2);
		Assert.Equal("TreasureOpen", Pieces.ClipOf(chest));
		Assert.NotNull(monkey.transform.Find("Key"));
		Host.Drag(Host.Row(3, 4, 3));
		Assert.True(Pieces.Reaches(monkey, 3, 3));
		Engine.Run(0.5f);
		Assert.Equal("TreasureIdle", Pieces.ClipOf(chest));
		Assert.False(chest.key.activeSelf);
		Assert.Null(monkey.transform.Find("Key"));
		Assert.Equal("key_btn", KeySprite());
		Host.Drag(Host.Row(3, 3, 4));
		Assert.True(Pieces.Reaches(monkey, 4, 3));
		Engine.Run(3);
		Assert.Equal("key_btn_press", KeySprite());
		Assert.False(chest.treasureItem.activeSelf);
		Engine.Run(1.5f);
		Assert.Equal("key_btn_finish", KeySprite());
		Assert.True(chest.treasureItem.activeSelf);
		Assert.Empty(Engine.Errors);
	}
}
