// The engine's part of the game: what the Unity editor's scenes and prefabs would hold, built in code.
// Scenes.Register() registers the scene builders ("titleScreen", "1_Selection", "1-1") and the
// prefabs the game loads through Resources. Nothing here is drawn; sprites and clips are named
// placeholders, so the game's logic reads back ids, names and positions.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Besides the builders, the class holds static references to what the last scene build created
/// (title, selection, game, characters, canvas). Each load overwrites them, and Program reads them
/// after loading.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// A tile's centre is MapOrigin + (index + 0.5) * TileSize on each axis; see Tile.
	/// </summary>
	public const float TileSize = 3.2f;
	// Lower-left corner of every level's tile map.
	public static readonly Vector3 MapOrigin = new Vector3(-19.2f, -12.8f, 0);

	/// <summary>
	/// Prefabs are made before any scene is registered, because level builders instantiate
	/// creatures from them through Resources.Load. The 1-1 lambda defers building a 12 x 8 map
	/// until the scene loads.
	/// </summary>
	public static void Register()
	{
		Prefabs();
		Engine.RegisterScene("titleScreen", TitleScreen);
		Engine.RegisterScene("1_Selection", Selection);
		Engine.RegisterScene("1-1", () => Level("1-1", 12, 8, Level11));
	}

	// ---- small builders ----

	public static GameObject Go(string name, Transform parent, Vector3 localPos)
	{
		GameObject go = new GameObject(name);
		// With no parent the object sits at the root, so localPosition is its world position.
		if(parent != null) go.transform.parent = parent;
		go.transform.localPosition = localPos;
		return go;
	}

	public static GameObject Ui(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if(parent != null) go.transform.parent = parent;
		return go;
	}

	public static Text Label(string name, Transform parent, string text = "")
	{
		Text t = Ui(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Button Btn(string name, Transform parent, Action onClick)
	{
		Button b = Ui(name, parent).AddComponent<Button>();
		// The listener is wrapped so a null action is allowed and gives a button with no listener.
		if(onClick != null) b.onClick.AddListener(() => onClick());
		return b;
	}

	public static CanvasGroup Group(string name, Transform parent)
	{
		return Ui(name, parent).AddComponent<CanvasGroup>();
	}

	public static AudioClip Clip(string name)
	{
		AudioClip c = new AudioClip();
		c.name = name;
		return c;
	}

	public static Sprite Art(string name)
	{
		Sprite s = new Sprite();
		s.name = name;
		return s;
	}

	public static tk2dSpriteAnimationClip Anim(string name, tk2dSpriteAnimationClip.WrapMode wrap, params int[] frames)
	{
		// Every clip built here plays at 10 frames per second.
		return new tk2dSpriteAnimationClip(name, 10, wrap, frames);
	}

	// A clip library on an asset object, as the editor keeps sprite animation data.
	public static tk2dSpriteAnimation Library(string name, params tk2dSpriteAnimationClip[] clips)
	{
		GameObject holder = Engine.Prefab(name, go => go.AddComponent<tk2dSpriteAnimation>().clips = clips);
		return holder.GetComponent<tk2dSpriteAnimation>();
	}

	public static Vector3 Tile(int x, int y, float z = 0)
	{
		// Worked example: Tile(2, 3) = (-19.2 + 6.4 + 1.6, -12.8 + 9.6 + 1.6) = (-11.2, -1.6), and
		// Tile(9, 3).x = 11.2.
		return new Vector3(MapOrigin.x + x * TileSize + TileSize / 2, MapOrigin.y + y * TileSize + TileSize / 2, z);
	}

	// The screen pixel over a world point, for the level camera at rest (0, 0, zoom 1).
	public static Vector2 Screen(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}

	public static Services services;

	// The objects the editor keeps across scenes: analytics and the Facebook link.
	public class Services
	{
		public GameObject root;
		public GoogleAnalyticsV3 analytics;
		public FacebookScript facebook;
	}

	static void KeepServices()
	{
		// The services are built once. They are rebuilt only if their root object has been
		// destroyed; otherwise DontDestroyOnLoad keeps the same set through every later scene.
		if(services != null && services.root != null) return;
		services = new Services();
		services.root = new GameObject("Services");
		services.root.tag = "GameAnalytic";
		services.analytics = services.root.AddComponent<GoogleAnalyticsV3>();
		services.facebook = services.root.AddComponent<FacebookScript>();
		UnityEngine.Object.DontDestroyOnLoad(services.root);
	}

	static Camera MainCamera(out SimplePixelizer pixelizer)
	{
		GameObject cam = Go("Main Camera", null, new Vector3(0, 0, -10));
		// Camera.main finds the camera by this tag, and Screen and Level both go through
		// Camera.main.
		cam.tag = "MainCamera";
		Camera c = cam.AddComponent<Camera>();
		pixelizer = cam.AddComponent<SimplePixelizer>();
		return c;
	}

	// What every scene starts with: the kept services, the main camera and the canvas.
	static GameObject SceneStart(out SimplePixelizer pixelizer)
	{
		// Scenes.canvas is replaced by each new scene's canvas, which is why Host.Click resolves
		// paths in the scene currently loaded.
		KeepServices();
		MainCamera(out pixelizer);
		GameObject canvas = Ui("Canvas", null);
		Scenes.canvas = canvas.transform;
		return canvas;
	}

	// ---- prefabs (Resources) ----

	public static tk2dSpriteAnimation monkeyAnimation, apeAnimation, apeManAnimation, drAnimation;

	/// <summary>
	/// Each creature uses sixteen frame ids, first through first + 15. With starts of 100, 200, 300
	/// and 400 the blocks never overlap; for example, Monkey's idle is 100 to 101 and its open is
	/// 113 to 115.
	/// </summary>
	static tk2dSpriteAnimation CreatureClips(string name, int first)
	{
		var once = tk2dSpriteAnimationClip.WrapMode.Once;
		var loop = tk2dSpriteAnimationClip.WrapMode.Loop;
		return Library(name + "Animation",
			Anim(animationName.idle, loop, first, first + 1),
			Anim(animationName.frontWalk, loop, first + 2, first + 3),
			Anim(animationName.sleep, loop, first + 4),
			Anim(animationName.Dead, once, first + 5, first + 6),
			Anim(animationName.noCombineIdle, loop, first + 7),
			Anim(animationName.noCombineFrontWalk, loop, first + 8, first + 9),
			Anim(animationName.noCombineSleep, loop, first + 10),
			Anim(animationName.noCombineDead, once, first + 11, first + 12),
			Anim(animationName.open, once, first + 13, first + 14, first + 15));
	}

	/// <summary>
	/// Size runs 1 to 4 across the four prefabs. The body colliders are 2.4 units, smaller than a
	/// 3.2 tile. The child "Touch" circle of radius 1.6 (half a tile) sits on the characterControl
	/// layer, the only layer the CharacterMgr's recognizer selects.
	/// </summary>
	static void Creature(string name, int size, tk2dSpriteAnimation clips)
	{
		Engine.Prefab(name, go => {
			go.tag = "character";
			go.AddComponent<tk2dSprite>();
			go.AddComponent<tk2dSpriteAnimator>().Library = clips;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(2.4f, 2.4f);
			box.isTrigger = true;
			go.AddComponent<BoxCollider>().size = new Vector3(2.4f, 2.4f, 2.4f);
			go.AddComponent<NewCharacter>().size = size;
			GameObject touch = Go("Touch", go.transform, Vector3.zero);
			touch.layer = LayerMask.NameToLayer("characterControl");
			CircleCollider2D circle = touch.AddComponent<CircleCollider2D>();
			circle.radius = 1.6f;
			circle.isTrigger = true;
		});
	}

	static void Effect(string name)
	{
		Engine.Prefab(name, go => {
			go.AddComponent<ParticleSystem>();
			go.AddComponent<SmokeScript>();
		});
	}

	static void Prefabs()
	{
		monkeyAnimation = CreatureClips("Monkey", 100);
		apeAnimation = CreatureClips("Ape", 200);
		apeManAnimation = CreatureClips("ApeMan", 300);
		drAnimation = CreatureClips("Dr", 400);
		Creature(loadResource.monkey, 1, monkeyAnimation);
		Creature(loadResource.ape, 2, apeAnimation);
		Creature(loadResource.apeMan, 3, apeManAnimation);
		Creature(loadResource.DR, 4, drAnimation);
		Engine.Prefab(loadResource.dot, go => go.AddComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.5f));
		Engine.Prefab(loadResource.endMark, go => go.AddComponent<tk2dSprite>());
		Effect(loadResource.fusion);
		Effect(loadResource.smoke);
		Effect("CFX2_ghost");
		Effect("CFX2_dead");
		Engine.Prefab("Fing", go => {
			go.transform.position = new Vector3(0, 0, -5);
			go.AddComponent<tk2dSprite>();
		});
		Engine.Prefab("Key", go => {
			TreasureKeySign sign = go.AddComponent<TreasureKeySign>();
			sign.bg = Go("bg", go.transform, Vector3.zero).transform;
			sign.bar = Go("bar", go.transform, Vector3.zero).transform;
		});
		Engine.Prefab("TreasureArrow", go => go.AddComponent<SpriteRenderer>());
		// The picture PrintBoard reports is this texture's name, registered under the same key.
		Texture icon = new Texture();
		icon.name = "leaderboardIcon";
		Engine.RegisterResource("leaderboardIcon", icon);
	}

	// ---- title screen ----

	public static titleScreenController title;

	static void TitleScreen()
	{
		SimplePixelizer pixelizer;
		GameObject canvas = SceneStart(out pixelizer);

		// The title animation parts are placed in pixel-like offsets, with the left and right
		// points at ±640.
		GameObject anim = Go("TitleAnimation", null, Vector3.zero);
		titleScreenAnimationController a = anim.AddComponent<titleScreenAnimationController>();
		a.monkey = Go("monkey", anim.transform, new Vector3(-300, -100, 0)).transform;
		a.ape = Go("ape", anim.transform, new Vector3(-100, -100, 0)).transform;
		a.apeMan = Go("apeMan", anim.transform, new Vector3(100, -100, 0)).transform;
		a.human = Go("human", anim.transform, new Vector3(300, -100, 0)).transform;
		a.wave1 = Go("wave1", anim.transform, new Vector3(-400, -300, 0)).transform;
		a.wave2 = Go("wave2", anim.transform, new Vector3(-150, -300, 0)).transform;
		a.wave3 = Go("wave3", anim.transform, new Vector3(150, -300, 0)).transform;
		a.wave4 = Go("wave4", anim.transform, new Vector3(400, -300, 0)).transform;
		a.titleLight = Go("titleLight", anim.transform, new Vector3(0, 100, 0)).transform;
		a.leftTopCloud = Go("leftTopCloud", anim.transform, new Vector3(-400, 300, 0)).transform;
		a.rightTopCloud = Go("rightTopCloud", anim.transform, new Vector3(400, 250, 0)).transform;
		a.leftPoint = Go("leftPoint", anim.transform, new Vector3(-640, 0, 0)).transform;
		a.rightPoint = Go("rightPoint", anim.transform, new Vector3(640, 0, 0)).transform;
		a.middleCloud = Go("middleCloud", anim.transform, new Vector3(0, 200, 0)).transform;
		a.middleLeftCloud = Go("middleLeftCloud", anim.transform, new Vector3(-250, 180, 0)).transform;
		a.middleRightCloud = Go("middleRightCloud", anim.transform, new Vector3(250, 180, 0)).transform;

		GameObject controller = Go("TitleScreen", null, Vector3.zero);
		titleScreenController t = controller.AddComponent<titleScreenController>();
		title = t;
		t.simplePixelizer = pixelizer;
		t.bgMusic = controller.AddComponent<AudioSource>();
		t.fx = controller.AddComponent<AudioSource>();
		t.confirmBtnFX = Clip("confirm");
		t.cancelBtnFX = Clip("cancel");

		t.titleGroup = Group("TitleGroup", canvas.transform);
		Btn("Start", t.titleGroup.transform, t.StartGame);
		Btn("FacebookPage", t.titleGroup.transform, t.pressFBBtn);
		Btn("Everyplay", t.titleGroup.transform, t.pressEveryplayBtn);
		t.settingGroup = Group("SettingGroup", canvas.transform);
		t.musicToggleBtn = Ui("Music", t.settingGroup.transform).AddComponent<Toggle>();
		// The toggles ignore the new value and call the controller's toggle methods.
		t.musicToggleBtn.onValueChanged.AddListener(on => t.musicToggle());
		t.fxToggleBtn = Ui("FX", t.settingGroup.transform).AddComponent<Toggle>();
		t.fxToggleBtn.onValueChanged.AddListener(on => t.fxToggle());
		Btn("Reset", t.settingGroup.transform, t.confirmReset);
		// The connect button covers the title with its panel until Facebook answers (facebookDone).
		t.facebookConnectBtn = Btn("Connect", t.settingGroup.transform, () => { t.panel.SetActive(true); t.titleGroup.interactable = false; t.connectToFacebook(); });
		t.inviteFdBtn = Btn("Invite", t.settingGroup.transform, t.inviteFriends);
		// The connect panel starts hidden; only the Connect button's lambda shows it.
		t.panel = Ui("ConnectPanel", canvas.transform);
		t.panel.SetActive(false);

		t.exitingGamePanel = Ui("ExitPanel", canvas.transform);
		Btn("Exit", t.exitingGamePanel.transform, t.exitGame);
		Btn("Cancel", t.exitingGamePanel.transform, t.cancelExitgame);
	}

	// ---- level selection with leaderboard ----

	public static levelSelection selection;

	static void Selection()
	{
		SimplePixelizer pixelizer;
		GameObject canvas = SceneStart(out pixelizer);
		GameObject controller = Go("LevelSelection", null, Vector3.zero);
		levelSelection s = controller.AddComponent<levelSelection>();
		selection = s;
		s.bgMusic = controller.AddComponent<AudioSource>();
		s.fx = controller.AddComponent<AudioSource>();
		s.confirmBtnFX = Clip("confirm");
		s.cancelBtnFX = Clip("cancel");
		s.levelNext = Art("levelNext");
		s.levelFinish = Art("levelFinish");
		s.levelLock = Art("levelLock");
		s.levelStar = new Sprite[] { Art("star1"), Art("star2"), Art("star3") };
		s.fullStar = Art("fullStar");
		s.emptyStar = Art("emptyStar");

		s.gateGroup = Group("Gates", canvas.transform);
		s.gateParent = s.gateGroup.transform;
		// Sixteen gates named "0" to "15", matching the sixteen LevelInfo entries built in Level
		// and the Find(i.ToString()) in PrintGates. Every gate shares the same GateSelect
		// listener.
		for(int i = 0; i < 16; i++)
		{
			GameObject gate = Ui(i.ToString(), s.gateParent);
			gate.AddComponent<Image>();
			gate.AddComponent<Button>().onClick.AddListener(s.GateSelect);
			Ui("Star", gate.transform).AddComponent<Image>();
		}
		Btn("Back", canvas.transform, s.backBtnHit);

		s.confirmPanel = Group("Details", canvas.transform);
		s.confirmPanel.gameObject.AddComponent<Animator>();
		Transform details = s.confirmPanel.transform;
		s.allEscapeStar = Ui("AllEscapeStar", details).AddComponent<Image>();
		s.treasureStar = Ui("TreasureStar", details).AddComponent<Image>();
		s.bestTimeStar = Ui("BestTimeStar", details).AddComponent<Image>();
		s.levelLabel = Label("LevelLabel", details);
		s.bestTimeLabel = Label("BestTimeLabel", details);
		Btn("Play", details, s.confirmHit);

		// The leaderboard is a child of the details panel and starts with an empty level name.
		leaderboardController board = Ui("Leaderboard", details).AddComponent<leaderboardController>();
		s.myLeaderboard = board;
		board.levelName = string.Empty;
		board.myGroup = board.gameObject.AddComponent<CanvasGroup>();
		board.titleLabel = Label("Title", board.transform);
		board.globalBtn = Btn("Global", board.transform, board.getGlobalList);
		board.friendsBtn = Btn("Friends", board.transform, board.getFriendsList);
		board.gridTranform = Ui("Grid", board.transform).transform;
		// Five rows, so getLeaderboard's Take(childCount) keeps at most five players. Star carries
		// an Image while its Text sits on the child Count, which GetComponentInChildren<Text>
		// finds.
		for(int i = 0; i < 5; i++)
		{
			GameObject row = Ui(i.ToString(), board.gridTranform);
			GameObject rank = Ui("Rank", row.transform);
			Label("Name", Ui("NameHolder", rank.transform).transform);
			Ui("Picture", rank.transform).AddComponent<RawImage>();
			Label("Count", Ui("Star", row.transform).transform);
			row.transform.Find("Star").gameObject.AddComponent<Image>();
			Label("Time", row.transform);
		}
		board.warningPanel = Ui("Warning", board.transform);
		board.warningText = Label("WarningText", board.warningPanel.transform);
		board.retryBtn = Btn("Retry", board.transform, board.retryBtnPress).gameObject;

		s.exitingGamePanel = Ui("ExitPanel", canvas.transform);
		Btn("Exit", s.exitingGamePanel.transform, s.exitGame);
		Btn("Cancel", s.exitingGamePanel.transform, s.cancelExitgame);
	}

	// ---- a level ----

	public static gameController game;
	public static CharacterMgr characters;
	public static Transform levelCanvas;
	// The current scene's canvas, which holds its buttons.
	public static Transform canvas;

	// Builds a level of width x height tiles with walls all round; content places the rest.
	public static void Level(string name, int width, int height, Action<tk2dTileMap> content)
	{
		SimplePixelizer pixelizer;
		GameObject canvas = SceneStart(out pixelizer);
		Camera cam = Camera.main;
		// The tk2dCamera is added only in levels; ScreenEdges reads its ZoomFactor.
		cam.gameObject.AddComponent<tk2dCamera>();
		levelCanvas = canvas.transform;

		// The map sits at MapOrigin, so its tile (x, y) lines up with Tile(x, y).
		GameObject mapObj = Go("Map", null, MapOrigin);
		mapObj.tag = tagMgr.map;
		tk2dTileMap map = mapObj.AddComponent<tk2dTileMap>();
		map.width = width;
		map.height = height;
		// Border tiles get 1 and the interior gets -1. For 12 x 8 the walls are the columns x = 0
		// and 11 and the rows y = 0 and 7. Level11 also uses 1 for its inner wall.
		for(int x = 0; x < width; x++)
			for(int y = 0; y < height; y++)
				map.SetTile(x, y, 0, (x == 0 || y == 0 || x == width - 1 || y == height - 1) ? 1 : -1);

		GameObject gc = Go("GameController", null, Vector3.zero);
		gc.tag = tagMgr.gameContoller;
		// This recognizer selects no layers, while the CharacterMgr's selects only
		// characterControl.
		gc.AddComponent<GestureRecognizer>().selectionLayers = 0;
		gameController g = gc.AddComponent<gameController>();
		game = g;
		g.mapData = map;
		g.simplePixelizer = pixelizer;
		LevelScriptableObjectClass levels = ScriptableObject.CreateInstance<LevelScriptableObjectClass>();
		levels.myLevelInfo = new LevelInfo[16];
		// The levels are "1-1" to "1-16", with bestTime 20 + 5i, so 1-1 gets 20 and 1-16 gets 95.
		for(int i = 0; i < 16; i++)
		{
			levels.myLevelInfo[i] = new LevelInfo();
			levels.myLevelInfo[i].name = "1-" + (i + 1);
			levels.myLevelInfo[i].bestTime = 20 + 5 * i;
		}
		g.myLevelInfo = levels;

		// Each map edge marker sits 0.1 inside its side, at the midpoint. For 12 x 8 the right
		// edge is at x = -19.2 + 38.4 - 0.1 = 19.1 and the top edge at y = -12.8 + 25.6 - 0.1 =
		// 12.7.
		g.mapLeftEdge = Go("mapLeftEdge", null, MapOrigin + new Vector3(0.1f, height * TileSize / 2, 0));
		g.mapRightEdge = Go("mapRightEdge", null, MapOrigin + new Vector3(width * TileSize - 0.1f, height * TileSize / 2, 0));
		g.mapTopEdge = Go("mapTopEdge", null, MapOrigin + new Vector3(width * TileSize / 2, height * TileSize - 0.1f, 0));
		g.mapBottomEdge = Go("mapBottomEdge", null, MapOrigin + new Vector3(width * TileSize / 2, 0.1f, 0));
		// These are half the screen in world units at zoom 1. The markers are children of the
		// camera at z 10, which is the z = 0 plane because the camera sits at z -10.
		float halfW = Engine.ScreenWidth / 2 / Engine.PixelsPerUnit, halfH = Engine.ScreenHeight / 2 / Engine.PixelsPerUnit;
		g.screenLeftEdge = Go("screenLeftEdge", cam.transform, new Vector3(-halfW, 0, 10));
		g.screenRightEdge = Go("screenRightEdge", cam.transform, new Vector3(halfW, 0, 10));
		g.screenTopEdge = Go("screenTopEdge", cam.transform, new Vector3(0, halfH, 10));
		g.screenBottomEdge = Go("screenBottomEdge", cam.transform, new Vector3(0, -halfH, 10));
		cam.gameObject.AddComponent<ScreenEdges>().game = g;

		g.myFX = gc.AddComponent<AudioSource>();
		g.myBG = gc.AddComponent<AudioSource>();
		g.inHoleFX = Clip("inHole");
		g.failFX = Clip("fail");
		g.combineFX = Clip("combine");
		g.splitFX = Clip("split");
		g.confirmFX = Clip("confirm");
		g.cancelFX = Clip("cancel");
		g.bgMusicGroup = new AudioClip[] { Clip("island1"), Clip("island2"), Clip("island3") };

		g.topBarMenu = Group("TopBar", canvas.transform);
		Transform top = g.topBarMenu.transform;
		g.timer = Label("Timer", top, "00:00:00");
		g.levelName = Label("LevelName", top);
		g.goalLabel = Label("Goal", top, "GOAL");
		// Pause and Resume each call pauseBtnHit, and each also shows or hides the menu and flips
		// the top bar's interactable, so the two stay paired.
		Btn("Pause", top, () => { g.pauseBtnHit(); g.pauseMenu.gameObject.SetActive(true); g.topBarMenu.interactable = false; });
		Btn("Retry", top, g.retryBtnHit);
		Btn("ZoomIn", top, () => g.zoomIn(true));
		Btn("ZoomOut", top, () => g.zoomIn(false));
		Btn("GoalPopup", top, g.goalThreePopupPress);

		g.pauseMenu = Group("PauseMenu", canvas.transform);
		Btn("Resume", g.pauseMenu.transform, () => { g.pauseBtnHit(); g.pauseMenu.gameObject.SetActive(false); g.topBarMenu.interactable = true; });
		Btn("Back", g.pauseMenu.transform, g.backToLevelSelection);
		Btn("Help", g.pauseMenu.transform, () => { g.openHelpMenu(); g.helpMenu.gameObject.SetActive(true); });
		g.helpMenu = Group("HelpMenu", canvas.transform);
		Btn("Close", g.helpMenu.transform, () => { g.closeHelpMenu(); g.helpMenu.gameObject.SetActive(false); });

		g.result = Group("Result", canvas.transform);
		GameObject content2 = Ui("Content", g.result.transform);
		content2.AddComponent<Animator>();
		resultController r = content2.AddComponent<resultController>();
		r.bestTime = Label("BestTime", content2.transform);
		r.thisTime = Label("ThisTime", content2.transform);
		r.particle = Go("Particle", content2.transform, Vector3.zero);
		r.particle.SetActive(false);
		r.everyplay = Btn("Replay", content2.transform, r.watchReplay).GetComponent<RectTransform>();
		Btn("Next", content2.transform, g.nextLevel);
		Btn("Retry", content2.transform, g.retryBtnHit);
		Btn("Back", content2.transform, g.backToLevelSelection);
		// Saved hidden, as in the editor: shown only by endLevel, so its OnEnable does not stop the recording at load.
		g.result.gameObject.SetActive(false);

		g.exitingGamePanel = Group("ExitPanel", canvas.transform);
		ExitGamePanel exitPanel = g.exitingGamePanel.gameObject.AddComponent<ExitGamePanel>();
		Btn("Exit", g.exitingGamePanel.transform, exitPanel.exitGamePress);
		Btn("Cancel", g.exitingGamePanel.transform, exitPanel.cancelExitGamePress);

		GameObject mgr = Go("CharacterMgr", null, Vector3.zero);
		mgr.tag = tagMgr.characterMgr;
		// This mask holds only the characterControl bit, the layer of the creatures' Touch
		// circles.
		mgr.AddComponent<GestureRecognizer>().selectionLayers = 1 << LayerMask.NameToLayer("characterControl");
		CharacterMgr m = mgr.AddComponent<CharacterMgr>();
		characters = m;
		m.monkeyAnimation = monkeyAnimation;
		m.apeAnimation = apeAnimation;
		m.apeManAnimation = apeManAnimation;
		m.drAnimation = drAnimation;
		m.newComponent = new List<GameObject>();

		// The content builder runs last, once game, characters and levelCanvas are set, because
		// Level11 uses them.
		content(map);
	}

	// The editor's camera anchors: the four screen-edge markers stay on the visible edges as the zoom changes.
	public class ScreenEdges : MonoBehaviour
	{
		public gameController game;

		void LateUpdate()
		{
			float zoom = GetComponent<tk2dCamera>().ZoomFactor;
			float halfW = Engine.ScreenWidth / 2 / Engine.PixelsPerUnit / zoom, halfH = Engine.ScreenHeight / 2 / Engine.PixelsPerUnit / zoom;
			game.screenLeftEdge.transform.localPosition = new Vector3(-halfW, 0, 10);
			game.screenRightEdge.transform.localPosition = new Vector3(halfW, 0, 10);
			game.screenTopEdge.transform.localPosition = new Vector3(0, halfH, 10);
			game.screenBottomEdge.transform.localPosition = new Vector3(0, -halfH, 10);
		}
	}

	// Puts a creature from its prefab on a tile, under the level's "Characters" parent.
	public static NewCharacter Put(string prefab, int x, int y)
	{
		// The "Characters" parent is found by tag and made only on the first Put, so later
		// creatures share it. Creatures are placed at z -1.
		GameObject parent = GameObject.FindGameObjectWithTag(tagMgr.characterParent);
		if(parent == null)
		{
			parent = new GameObject("Characters");
			parent.tag = tagMgr.characterParent;
		}
		GameObject c = UnityEngine.Object.Instantiate(Resources.Load(prefab), Tile(x, y, -1), Quaternion.identity) as GameObject;
		c.transform.parent = parent.transform;
		return c.GetComponent<NewCharacter>();
	}

	public static door Door(int x, int y, int allowSize)
	{
		var once = tk2dSpriteAnimationClip.WrapMode.Once;
		var loop = tk2dSpriteAnimationClip.WrapMode.Loop;
		// The door sits on a tile, tagged and placed on the NotEffectByLight layer, with a
		// one-tile trigger box.
		GameObject d = Go("Door", null, Tile(x, y));
		d.tag = tagMgr.door;
		d.layer = LayerMask.NameToLayer("NotEffectByLight");
		d.AddComponent<tk2dSprite>();
		d.AddComponent<tk2dSpriteAnimator>().Library = Library("DoorAnimation",
			Anim(animationName.doorIdle, loop, 1),
			Anim(animationName.doorHighlight, loop, 2, 3),
			Anim(animationName.doorOpen, once, 4, 5, 6),
			Anim(animationName.doorOpenIdle, loop, 6),
			Anim(animationName.doorClose, once, 6, 5, 4));
		BoxCollider2D box = d.AddComponent<BoxCollider2D>();
		// The trigger covers the full 3.2 tile, larger than the creatures' 2.4 boxes.
		box.size = new Vector2(TileSize, TileSize);
		box.isTrigger = true;
		door script = d.AddComponent<door>();
		script.allowSize = allowSize;
		script.openFX = Clip("doorOpen");
		script.closeFX = Clip("doorClose");
		return script;
	}

	public static ExitScript Exit(int x, int y)
	{
		// The exit is a one-tile trigger with an "ExitCover" child at its centre.
		GameObject e = Go("Exit", null, Tile(x, y));
		Go("ExitCover", e.transform, Vector3.zero);
		BoxCollider2D box = e.AddComponent<BoxCollider2D>();
		box.size = new Vector2(TileSize, TileSize);
		box.isTrigger = true;
		return e.AddComponent<ExitScript>();
	}

	// The first tutorial's looping animation, on the tutorial panel named after its level.
	public static TutorialOneScript TutorialOne(Transform parent)
	{
		var once = tk2dSpriteAnimationClip.WrapMode.Once;
		var loop = tk2dSpriteAnimationClip.WrapMode.Loop;
		GameObject root = Go("TutorialOne", parent, Vector3.zero);
		// The root stays inactive while it is wired, so OnEnable on the script runs only after
		// every field is set, when the root is activated at the end.
		root.SetActive(false);
		TutorialOneScript t = root.AddComponent<TutorialOneScript>();
		tk2dSpriteAnimation clips = Library("TutorialOneAnimation",
			Anim("MonkeyWalk", loop, 1, 2), Anim("ApeWalk", loop, 3, 4), Anim("ApeOpen", once, 5, 6),
			Anim("ApeIdle", loop, 7), Anim("Door2Open", once, 8, 9), Anim("Door2Idle", loop, 10));
		t.monkey = Animated("monkey", root.transform, new Vector3(-40, 0, 0), clips);
		t.sleepMonkey = Animated("sleepMonkey", root.transform, new Vector3(28, 0, 0), clips);
		// The ape takes the sleeping monkey's spot and starts hidden.
		t.ape = Animated("ape", root.transform, new Vector3(28, 0, 0), clips);
		t.ape.gameObject.SetActive(false);
		t.door = Animated("door", root.transform, new Vector3(60, 0, 0), clips);
		t.wall = Go("wall", root.transform, new Vector3(60, -60, 0));
		t.allWall = new tk2dClippedSprite[] { Go("wallSprite", t.wall.transform, Vector3.zero).AddComponent<tk2dClippedSprite>() };
		t.finger = Go("finger", root.transform, new Vector3(-40, -10, 0)).AddComponent<tk2dSprite>();
		t.dot1 = Go("dot1", root.transform, new Vector3(-20, 0, 0));
		t.dot2 = Go("dot2", root.transform, new Vector3(0, 0, 0));
		t.dot3 = Go("dot3", root.transform, new Vector3(20, 0, 0));
		t.dot1.SetActive(false);
		t.dot2.SetActive(false);
		t.dot3.SetActive(false);
		t.tick = Go("tick", root.transform, new Vector3(0, 40, 0));
		t.tick.SetActive(false);
		t.hands = Go("hands", root.transform, new Vector3(0, -40, 0));
		root.SetActive(true);
		return t;
	}

	static tk2dSpriteAnimator Animated(string name, Transform parent, Vector3 pos, tk2dSpriteAnimation clips)
	{
		GameObject go = Go(name, parent, pos);
		go.AddComponent<tk2dSprite>();
		tk2dSpriteAnimator a = go.AddComponent<tk2dSpriteAnimator>();
		a.Library = clips;
		return a;
	}

	// Level 1-1: two monkeys, a wall with a size-2 door, the exit behind it.
	static void Level11(tk2dTileMap map)
	{
		for(int y = 1; y < map.height - 1; y++)
			if(y != 3) map.SetTile(6, y, 0, 1);
		// The tutorial group is named after the level so Host.Click("1-1/Close") can reach it
		// under the level canvas.
		CanvasGroup tutorial = Group("1-1", levelCanvas);
		game.tutorial = tutorial;
		TutorialOne(tutorial.transform);
		Btn("Close", tutorial.transform, game.exitTutorial);
		Put(loadResource.monkey, 2, 3);
		Put(loadResource.monkey, 4, 3);
		Door(6, 3, 2);
		Exit(9, 3);
	}
}
