/*
 * Builds level pieces by hand for tests. Each builder puts a GameObject on a map tile with a
 * sprite and an animator whose library holds the given clips, plus a trigger collider when a box
 * is given. It then adds and fills the piece's script as scene data would. Play registers and
 * loads a 12 by 8 level named 1-5 whose content callback places these pieces. TileOf, Reaches and
 * ClipOf read position and animation state back for assertions.
 */
using System;
using System.Linq;
using UnityEngine;

// Test-only builders for the level pieces the example's kit lacks, wired as the editor would,
// and a custom level "1-5" (no tutorial) to put them in.
public static class Pieces
{
	/// <summary>
	/// One tile square, the trigger size of every one-tile piece.
	/// </summary>
	static readonly Vector2 TileBox = new Vector2(Scenes.TileSize, Scenes.TileSize);
	const tk2dSpriteAnimationClip.WrapMode Once = tk2dSpriteAnimationClip.WrapMode.Once, Loop = tk2dSpriteAnimationClip.WrapMode.Loop;

	// Opens content as level "1-5" with music and FX saved on, as the title screen leaves them.
	public static void Play(Action<tk2dTileMap> content)
	{
		PlayerPrefs.SetString("Music", "True");
		PlayerPrefs.SetString("FX", "True");
		// Registering again before each load lets every call replace the content of 1-5; the two
		// frames let the loaded scene start up before the test goes on.
		Engine.RegisterScene("1-5", () => Scenes.Level("1-5", 12, 8, content));
		Engine.LoadScene("1-5");
		Engine.Step(2);
	}

	// Wall tiles in column x at rows ys.
	public static void Wall(tk2dTileMap map, int x, params int[] ys)
	{
		// Writes tile 1 on layer 0 for each listed row.
		foreach(int y in ys) map.SetTile(x, y, 0, 1);
	}

	public static (int, int) TileOf(Component c)
	{
		int x, y;
		Scenes.game.mapData.GetTileAtPosition(c.transform.position, out x, out y);
		return (x, y);
	}

	// Steps until the creature stands on (x, y) and no longer walks; true if it did in time.
	public static bool Reaches(NewCharacter c, int x, int y, float seconds = 5)
	{
		// Both conditions are needed: a walking creature passes through tiles, so being on (x, y)
		// alone would end the wait mid-route.
		return Host.RunUntil(() => TileOf(c) == (x, y) && c.action != NewCharacter.Action.walk, seconds);
	}

	public static string ClipOf(Component c)
	{
		tk2dSpriteAnimationClip clip = c.GetComponent<tk2dSpriteAnimator>().CurrentClip;
		// Null when nothing is playing, so assertions can compare names without a separate null
		// check.
		return clip == null ? null : clip.name;
	}

	static tk2dSpriteAnimationClip Clip(string name, tk2dSpriteAnimationClip.WrapMode wrap, params int[] frames)
	{
		return Scenes.Anim(name, wrap, frames);
	}

	static GameObject Piece(string name, Transform parent, Vector3 pos, Vector2 box, params tk2dSpriteAnimationClip[] clips)
	{
		GameObject go = Scenes.Go(name, parent, pos);
		go.AddComponent<tk2dSprite>();
		go.AddComponent<tk2dSpriteAnimator>().Library = Scenes.Library(name + "Animation", clips);
		// A zero box means no collider, for parts such as heads and tutorial figures that only
		// animate.
		if(box != Vector2.zero)
		{
			BoxCollider2D b = go.AddComponent<BoxCollider2D>();
			b.size = box;
			b.isTrigger = true;
		}
		return go;
	}

	public static oneTimeDoor OneTimeDoor(int x, int y)
	{
		GameObject d = Piece("OneTimeDoor", null, Scenes.Tile(x, y), TileBox, Clip("Close", Once, 6, 5, 4));
		d.tag = tagMgr.door;
		oneTimeDoor s = d.AddComponent<oneTimeDoor>();
		s.closeFX = Scenes.Clip("doorClose");
		return s;
	}

	public static directionalDoor Belt(int x, int y, directionalDoor.DoorDirection direction)
	{
		GameObject b = Piece("Belt", null, Scenes.Tile(x, y), TileBox,
			Clip("Up", Loop, 1, 2), Clip("Down", Loop, 3, 4), Clip("Left", Loop, 5, 6), Clip("Right", Loop, 7, 8));
		directionalDoor s = b.AddComponent<directionalDoor>();
		s.direction = direction;
		s.beltFX = Scenes.Clip("belt");
		return s;
	}

	public static oppsiteDirectionalDoorTrigger Switch(int x, int y, params directionalDoor[] belts)
	{
		GameObject w = Piece("Switch", null, Scenes.Tile(x, y), TileBox, Clip("Trigger", Once, 1, 2), Clip("Reset", Once, 2, 1));
		oppsiteDirectionalDoorTrigger s = w.AddComponent<oppsiteDirectionalDoorTrigger>();
		s.directionalDoors = belts.Select(b => b.gameObject).ToArray();
		s.swtichFX = Scenes.Clip("switch");
		return s;
	}

	// One door of an AB set; the doors of a set share the parent group.
	public static ABSetDoor ABDoor(Transform group, int x, int y, int id)
	{
		// The position is passed relative to the group, so subtracting the group's position puts
		// the door on tile (x, y) wherever the group sits.
		GameObject d = Piece("ABSetDoor", group, Scenes.Tile(x, y) - group.position, TileBox,
			Clip("openIndle", Loop, 1), Clip("closeIndle", Loop, 4), Clip("open", Once, 4, 3, 2, 1), Clip("close", Once, 1, 2, 3, 4));
		d.tag = tagMgr.door;
		ABSetDoor s = d.AddComponent<ABSetDoor>();
		s.id = id;
		s.fx = Scenes.Clip("abDoor");
		return s;
	}

	// The chest on (x, y) with its prize and key sign, and its floor key on (keyX, keyY). The chest
	// opens over 4 s, as long as the key must be held.
	public static Treasure Treasure(int keyX, int keyY, int x, int y)
	{
		// The middle argument of these two clips reads as the frame rate: 1 over four frames gives
		// the 4 s opening, and 10 gives a 0.4 s close.
		GameObject chest = Piece("Treasure", null, Scenes.Tile(x, y), TileBox, Clip("TreasureIdle", Loop, 1),
			new tk2dSpriteAnimationClip("TreasureOpen", 1, Once, 1, 2, 3, 4), new tk2dSpriteAnimationClip("TreasureClose", 10, Once, 4, 3, 2, 1));
		Treasure t = chest.AddComponent<Treasure>();
		t.myClip = Scenes.Clip("chest");
		// The key sign floats two units above the chest; the prize and its inactive sparkle sit on
		// the chest's own tile.
		t.key = Scenes.Go("Key", chest.transform, Vector3.up * 2);
		t.treasureItem = Scenes.Go("TreasureItem", chest.transform, Vector3.zero);
		BoxCollider2D box = t.treasureItem.AddComponent<BoxCollider2D>();
		box.size = TileBox;
		box.isTrigger = true;
		t.treasureItem.AddComponent<TreasureItem>().myClip = Scenes.Clip("prize");
		Scenes.Go("Sparkle", t.treasureItem.transform, Vector3.zero).SetActive(false);

		GameObject key = Piece("TreasureKey", null, Scenes.Tile(keyX, keyY), TileBox);
		// The floor key's three sprite names are the idle, pressed and finished states the tests
		// read back.
		key.GetComponent<tk2dSprite>().Collection = new tk2dSpriteCollectionData("key_btn", "key_btn_press", "key_btn_finish");
		t.myKey = key.AddComponent<TreasureKey>();
		t.myKey.myTreasure = t;
		t.myKey.myClip = Scenes.Clip("key");
		return t;
	}

	// Head sprites "1".."8" (down, then clockwise) sit at the raw ids the guards switch on.
	static readonly int[] HeadIds = { 1, 9, 8, 2, 11, 4, 7, 5 };

	public static string HeadName(tk2dSprite head)
	{
		return head.Collection.spriteNames[head.spriteId];
	}

	// A guard body off the Default layer (so its sight ray starts clear), a turning head and a
	// scan cone of the given reach, pointing down at angle 0.
	static GameObject Guard(string name, int x, int y, float reach, out tk2dSpriteAnimator head, out GameObject scan, params tk2dSpriteAnimationClip[] clips)
	{
		GameObject g = Piece(name, null, Scenes.Tile(x, y), new Vector2(2.4f, 2.4f), clips);
		g.layer = LayerMask.NameToLayer("Enemy");
		// Twelve slots cover raw ids 0 to 11. Each id in HeadIds gets its sprite name, for example
		// names[9] = "2" and names[11] = "5", and the unused ids stay null.
		string[] names = new string[12];
		for(int i = 0; i < 8; i++) names[HeadIds[i]] = (i + 1).ToString();
		// The anticlockwise frames walk HeadIds backwards from index 0. f = 0 gives HeadIds[0] =
		// 1, f = 1 gives HeadIds[7] = 5, f = 2 gives HeadIds[6] = 7, and f = 8 wraps back to
		// HeadIds[0], so the nine frames are 1,5,7,4,11,2,8,9,1.
		int[] anti = Enumerable.Range(0, 9).Select(f => HeadIds[(16 - f) % 8]).ToArray();
		GameObject h = Piece("Head", g.transform, Vector3.zero, Vector2.zero,
			new tk2dSpriteAnimationClip("clockwise", 10, Loop, HeadIds), new tk2dSpriteAnimationClip("antiClockwise", 10, Loop, anti));
		h.GetComponent<tk2dSprite>().Collection = new tk2dSpriteCollectionData(names);
		// Starting on id 1 shows sprite "1", the down-facing head.
		h.GetComponent<tk2dSprite>().spriteId = HeadIds[0];
		head = h.GetComponent<tk2dSpriteAnimator>();
		scan = Scenes.Go("Scan", g.transform, Vector3.zero);
		BoxCollider cone = scan.AddComponent<BoxCollider>();
		// The cone is 2 wide, reach long and 10 deep. Centring it at -reach/2 makes it run from
		// the body down to reach: for reach 6 the centre sits at y -3 and the cone spans 0 to -6.
		cone.size = new Vector3(2, reach, 10);
		cone.center = new Vector3(0, -reach / 2, 0);
		cone.isTrigger = true;
		scan.AddComponent<enemyScanScript>();
		Scenes.Go("Light", scan.transform, Vector3.zero);
		return g;
	}

	public static Guard1Script Guard1(int x, int y, float reach, Guard1Script.LookType look, params Guard1Script.MovingDirection[] path)
	{
		tk2dSpriteAnimator head;
		GameObject scan;
		Guard1Script s = Guard("Guard1", x, y, reach, out head, out scan, Clip("walking", Loop, 1, 2)).AddComponent<Guard1Script>();
		s.head = head;
		s.scan = scan;
		s.lookType = look;
		// ToList gives the guard its own list rather than the caller's params array.
		s.path = path.ToList();
		return s;
	}

	public static Guard2Script Guard2(int x, int y, int stepBeforeTrack, params Guard2Script.MovingDirection[] path)
	{
		tk2dSpriteAnimator head;
		GameObject scan;
		// Guard2 always gets reach 6, repeat look and right at A; only its tile, steps before
		// tracking and path vary.
		Guard2Script s = Guard("Guard2", x, y, 6, out head, out scan, Clip("walking", Loop, 1, 2)).AddComponent<Guard2Script>();
		s.head = head;
		s.scan = scan;
		s.lookType = Guard2Script.LookType.repeat;
		s.lookDirectionAtA = Guard2Script.LookDirectionAtA.right;
		s.stepBeforeTrack = stepBeforeTrack;
		s.path = path.ToList();
		return s;
	}

	public static GhostGuard Ghost(int x, int y, params GhostGuard.MovingDirection[] path)
	{
		GameObject g = Piece("Ghost", null, Scenes.Tile(x, y), new Vector2(2.4f, 2.4f), Clip("FrontWalk", Loop, 1, 2), Clip("BackWalk", Loop, 3, 4));
		g.layer = LayerMask.NameToLayer("Enemy");
		GhostGuard s = g.AddComponent<GhostGuard>();
		s.selfSprite = g.GetComponent<tk2dSprite>();
		s.lookType = GhostGuard.LookType.repeat;
		s.path = path.ToList();
		return s;
	}

	// The second tutorial's looping animation (ape opens, monkey splits off and opens a door).
	public static TutorialTwoScript TutorialTwo(Transform parent)
	{
		GameObject root = Scenes.Go("TutorialTwo", parent, Vector3.zero);
		// Building under an inactive root holds back Awake on the added scripts until the
		// SetActive(true) at the end, so every field below is set before the tutorial script first
		// runs.
		root.SetActive(false);
		TutorialTwoScript t = root.AddComponent<TutorialTwoScript>();
		tk2dSpriteAnimationClip[] clips = { Clip("ApeWalk", Loop, 1, 2), Clip("ApeIdle", Loop, 3), Clip("MonkeyWalk", Loop, 4, 5),
			Clip("MonkeyIdle", Loop, 6), Clip("MonkeyOpen", Once, 7, 8), Clip("Door1Open", Once, 9, 10), Clip("Door1Idle", Loop, 11) };
		t.ape = Piece("ape", root.transform, new Vector3(-20, 0, 0), Vector2.zero, clips).GetComponent<tk2dSpriteAnimator>();
		t.monkey = Piece("monkey", root.transform, new Vector3(-20, 0, 0), Vector2.zero, clips).GetComponent<tk2dSpriteAnimator>();
		// The monkey, outMonkey, finger and tick start hidden; the ape, door, wall and hands show
		// as soon as the root turns on.
		t.monkey.gameObject.SetActive(false);
		GameObject outMonkey = Scenes.Go("outMonkey", root.transform, new Vector3(-20, 0, 0));
		outMonkey.AddComponent<tk2dClippedSprite>();
		t.outMonkey = outMonkey.AddComponent<tk2dSpriteAnimator>();
		// outMonkey shares the ape's library, so it can play the same seven clips.
		t.outMonkey.Library = t.ape.Library;
		outMonkey.SetActive(false);
		t.door = Piece("door", root.transform, new Vector3(16, 0, 0), Vector2.zero, clips).GetComponent<tk2dSpriteAnimator>();
		t.wall = Scenes.Go("wall", root.transform, new Vector3(16, -60, 0));
		t.allWall = new tk2dClippedSprite[] { Scenes.Go("wallSprite", t.wall.transform, Vector3.zero).AddComponent<tk2dClippedSprite>() };
		t.finger = Scenes.Go("finger", root.transform, new Vector3(-20, -10, 0)).AddComponent<tk2dSprite>();
		t.finger.gameObject.SetActive(false);
		t.tick = Scenes.Go("tick", root.transform, new Vector3(0, 40, 0));
		t.tick.SetActive(false);
		t.hands = Scenes.Go("hands", root.transform, new Vector3(0, -40, 0));
		root.SetActive(true);
		return t;
	}
}
