using System;
using UnityEngine;
using Xunit;

// Tiny custom levels, registered as level scenes of their own and played as the title screen leaves them.
public abstract class LevelTest : GameTest
{
	protected static gameController Game { get { return Scenes.game; } }

	// Registers (or replaces) the level "name": w x h tiles walled round, then the content.
	// Names off island 1 take over the level table's first entry, so the level finds its info.
	protected static void Level(string name, Action<tk2dTileMap> content, int w = 12, int h = 8)
	{
		Engine.RegisterScene(name, () => Scenes.Level(name, w, h, map => {
			if(!name.StartsWith("1-")) Scenes.game.myLevelInfo.myLevelInfo[0].name = name;
			content(map);
		}));
	}

	protected static void Play(string name)
	{
		PlayerPrefs.SetString("Music", "True");
		PlayerPrefs.SetString("FX", "True");
		Open(name);
	}

	// Plays "name" once: a monkey walks from (2, 3) to the exit at (5, 3), after waiting; others stay
	// behind; the prize is taken first if treasure. Returns the result screen's stars.
	protected static int Finish(string name, int monkeys = 1, bool treasure = false, float wait = 0)
	{
		Level(name, map => {
			Game.myLevelInfo.myLevelInfo[3].bestTime = 3;
			for(int i = 0; i < monkeys; i++) Scenes.Put(loadResource.monkey, 2, 3 + 2 * i);
			Scenes.Exit(5, 3);
		});
		Play(name);
		if(treasure) Game.SendMessage("gotTreasure");
		Engine.Run(wait);
		Host.Drag(Host.Row(3, 2, 5));
		Assert.True(Host.RunUntil(() => Game.mode == gameController.Mode.end, 3));
		Engine.Run(0.5f);
		return Game.result.transform.Find("Content").GetComponent<Animator>().GetInteger("Star");
	}

	protected static void Wall(tk2dTileMap map, int x, int y)
	{
		map.SetTile(x, y, 0, 1);
	}

	// A chest on a tile, as the treasure prefab has it.
	protected static Treasure Chest(int x, int y)
	{
		GameObject go = Scenes.Go("Treasure", null, Scenes.Tile(x, y));
		go.AddComponent<tk2dSpriteAnimator>();
		Treasure t = go.AddComponent<Treasure>();
		t.treasureItem = Scenes.Go("Item", go.transform, Vector3.zero);
		t.key = Scenes.Go("Key", go.transform, Vector3.zero);
		return t;
	}

	protected static void DoubleTap(Vector3 world)
	{
		Host.Tap(world);
		Host.Tap(world);
	}

	protected static NewCharacter Creature(int i)
	{
		return Scenes.characters.allCharacter[i].GetComponent<NewCharacter>();
	}

	protected static (int, int) TileOf(Component c)
	{
		int x, y;
		Game.mapData.GetTileAtPosition(c.transform.position, out x, out y);
		return (x, y);
	}

	protected static string Hits()
	{
		return string.Join("|", Scenes.services.analytics.hits);
	}
}
