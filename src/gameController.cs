/*
 * Runs one level scene: it fits the camera to a tile map, times play, handles pausing, tutorials,
 * zoom and drag scrolling, and scores the finished level. Awake snaps the map-edge markers to
 * tiles, reads the sound settings and picks the music and target time; Start then either schedules
 * a tutorial or calls gameBegin. The mode field gates most input, and Update sets timeScale back
 * to 1 each frame unless mode is pause or help or the exit panel is open. The int field
 * simplePixel is tweened by name through HOTween and copied into the pixelizer every frame, so
 * pauses and scene changes fade through pixelation. Level results are stored per scene name in
 * ObscuredPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using System;
using Holoville.HOTween;

public class gameController : MonoBehaviour
{
   /// <summary>
   /// Set in Awake to this scene's instance, so other scripts can reach the controller without a
   /// lookup.
   /// </summary>
   public static gameController myGameController;
	public LevelScriptableObjectClass myLevelInfo;
	public GoogleAnalyticsV3 googleAnalytics;
	/// <summary>
	/// Filled in Awake from myLevelInfo and keyed by each entry's name. That name must match a
	/// scene name such as "2-7" for the lookups in Awake and endLevel to find it. Dictionary.Add
	/// throws if two entries share a name.
	/// </summary>
	private Dictionary<string, LevelInfo> myLevelDic = new Dictionary<string, LevelInfo>();
	
	/// <summary>
	/// Gates input and timing. Drag, zoom, pause and die act only in begin. Update leaves timeScale
	/// alone in pause and help. In end, Update keeps the character manager disabled.
	/// </summary>
	public enum Mode
	{
		initializing,
		tutorial,
		begin,
		pause,
		help,
		end
	}
	
	/// <summary>
	/// Zoom targets read by Update. one, oneTwoFive and OneFive ease ZoomFactor toward 1, 1.25 and
	/// 1.5. fullMap recentres the camera and then zooms out.
	/// </summary>
	public enum CameraMode
	{
		one,
		oneTwoFive,
		OneFive,
		fullMap
	}
	
	public Mode mode;
	public CameraMode cameraMode;
	tk2dCamera activeCam;
	
	/// <summary>
	/// Marker objects. The map markers are snapped to tile positions in Awake. Update compares the
	/// map and screen markers every frame to derive the scroll limits and to decide whether the map
	/// fits on screen.
	/// </summary>
	public GameObject mapLeftEdge, mapRightEdge, mapTopEdge, mapBottomEdge, screenLeftEdge, screenRightEdge, screenTopEdge, screenBottomEdge;
	
	public tk2dTileMap mapData;
		
	public Text timer;	
	
	public CanvasGroup pauseMenu;
	public CanvasGroup helpMenu;
	
	Vector3 touchPos;
	/// <summary>
	/// These are public, but Update overwrites all four every frame. Inspector values and the
	/// values Awake computes last only until the first Update.
	/// </summary>
	public float maxXScroll, minXScroll, maxYScroll, minYScroll;
	bool moveCamera;
	CharacterMgr characterManager;
	
	public CanvasGroup tutorial;
	public CanvasGroup result;
	public CanvasGroup topBarMenu;
	public Text levelName;
	/// <summary>
	/// HOTween tweens simplePixel by its name string, so renaming that field breaks every
	/// Prop("simplePixel", ...) call. A value of 10 is the fully pixelated look used for pauses and
	/// scene changes, and 1 is the clear view.
	/// </summary>
	public SimplePixelizer simplePixelizer;
	
	//Result prepare
	ObscuredFloat totalTime;
	/// <summary>
	/// totalTime is an anti-cheat ObscuredFloat that counts seconds of active play. allEscape and
	/// beatTimeRecord are set in endLevel, getCollectable by gotTreasure and treasureIsOut by
	/// treasureOut. everyPlayStop and die read these flags.
	/// </summary>
	bool allEscape, getCollectable, beatTimeRecord, treasureIsOut;
	
	//sound
	public AudioSource myFX, myBG;
	public AudioClip inHoleFX, failFX, combineFX, splitFX, confirmFX, cancelFX;
	public AudioClip[] bgMusicGroup;
	
	//Track finger drag
	int fingerDragIndex = -1;
	/// <summary>
	/// fingerDragIndex holds the finger bound to camera dragging and is -1 while no finger is
	/// bound. cameraOriginalPos is the camera position captured when that drag began.
	/// </summary>
	Vector2 cameraOriginalPos;
	
	//Balance
	public int simplePixel = 10;
	
	string goalThreeTime;
	public Text goalLabel;
	
	/// <summary>
	/// Set once adCheck shows an interstitial, so OnApplicationPause does not open the pause menu
	/// when the app returns from the ad.
	/// </summary>
	bool showAd;
	
	public CanvasGroup exitingGamePanel;
	// Use this for initialization
	void Awake ()
	{				
		// Update reads this panel's active state to decide whether to freeze time.
		exitingGamePanel.gameObject.SetActive(false);
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// The analytics component is fetched only on mobile builds, and every later analytics
			// call repeats the same platform check.
			googleAnalytics = GameObject.FindGameObjectWithTag("GameAnalytic").GetComponent<GoogleAnalyticsV3>();
		}
		
		myGameController = this;
		
		// The settings are stored as Boolean text. Parsing gives true or false, and
		// Convert.ToSingle turns that into a volume of 1 or 0. Example: "False" mutes the channel.
		myBG.volume = System.Convert.ToSingle(System.Boolean.Parse(PlayerPrefs.GetString("Music")));
		myFX.volume = System.Convert.ToSingle(System.Boolean.Parse(PlayerPrefs.GetString("FX")));
		
		pauseMenu.gameObject.SetActive(false);
		helpMenu.gameObject.SetActive(false);
		
		int x = 0;
		int y = 0;
		
		activeCam = Camera.main.GetComponent<tk2dCamera>();
		
		// GetTileAtPosition finds the tile under each marker and GetTilePosition gives that tile's
		// world position. Each edge snaps to the grid on its own axis only; the right and top
		// edges are then pushed 3.2 units further out.
		mapData.GetTileAtPosition(mapLeftEdge.transform.position, out x, out y);
		mapLeftEdge.transform.position = new Vector3(mapData.GetTilePosition(x,y).x, mapLeftEdge.transform.position.y, mapLeftEdge.transform.position.z);
		mapData.GetTileAtPosition(mapRightEdge.transform.position, out x, out y);
		mapRightEdge.transform.position = new Vector3(mapData.GetTilePosition(x,y).x + 3.2f, mapRightEdge.transform.position.y, mapRightEdge.transform.position.z);
		mapData.GetTileAtPosition(mapTopEdge.transform.position, out x, out y);
		mapTopEdge.transform.position = new Vector3(mapTopEdge.transform.position.x, mapData.GetTilePosition(x,y).y + 3.2f, mapTopEdge.transform.position.z);
		mapData.GetTileAtPosition(mapBottomEdge.transform.position, out x, out y);
		mapBottomEdge.transform.position = new Vector3(mapBottomEdge.transform.position.x, mapData.GetTilePosition(x,y).y, mapBottomEdge.transform.position.z);
		
		//Decide if map is larger than screen
		if(Mathf.Abs(mapRightEdge.transform.position.x - mapLeftEdge.transform.position.x) > Mathf.Abs(screenLeftEdge.transform.position.x - screenRightEdge.transform.position.x))
		{
			// The initial scroll range is half the map width beyond the screen width, plus 50,
			// symmetric around zero. Example: a map 40 wide and a screen 16 wide give 20 - 8 + 50
			// = 62, so the range is -62 to 62. A map that fits gets zero.
			maxXScroll = Mathf.Abs(mapRightEdge.transform.position.x - mapLeftEdge.transform.position.x)/2 - Mathf.Abs(screenLeftEdge.transform.position.x - screenRightEdge.transform.position.x)/2 + 50;
			minXScroll = maxXScroll * -1;
		}
		else
		{
			maxXScroll = 0;
			minXScroll = 0;
		}
		
		if(Mathf.Abs(mapTopEdge.transform.position.y - mapBottomEdge.transform.position.y) > Mathf.Abs(screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y))
		{
			maxYScroll = Mathf.Abs(mapTopEdge.transform.position.y - mapBottomEdge.transform.position.y)/2 - Mathf.Abs(screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y)/2 + 50;
			minYScroll = maxYScroll * -1;
		}
		else
		{
			maxYScroll = 0;
			minYScroll = 0;
		}
		//Can't Set camera to max and max to 0 (center the map and can't show all map on screen)
		if((Mathf.Abs(mapRightEdge.transform.position.x - mapLeftEdge.transform.position.x) > Mathf.Abs(screenRightEdge.transform.position.x - screenLeftEdge.transform.position.x) && Mathf.Abs(mapRightEdge.transform.position.x - mapLeftEdge.transform.position.x) - Mathf.Abs(screenRightEdge.transform.position.x - screenLeftEdge.transform.position.x) > 5)
			||(Mathf.Abs(mapTopEdge.transform.position.y - mapBottomEdge.transform.position.y) > Mathf.Abs(screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y) && Mathf.Abs(mapTopEdge.transform.position.y - mapBottomEdge.transform.position.y) - Mathf.Abs(screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y) > 5))
		{
			// Reached when the map overflows the screen by more than 5 units on either axis.
			// Otherwise cameraMode keeps its serialized value.
			cameraMode = CameraMode.fullMap;
		}
		
		// Scene names follow the "island-stage" pattern, and the displayed text gets spaces, so
		// "2-7" shows as "2 - 7".
		string levelstage = Application.loadedLevelName;
		
		levelstage = levelstage.Replace("-", " - ");
		levelName.text = levelstage;
		
		// The first character of the scene name selects the music track, so "2-7" plays
		// bgMusicGroup[1]. This assumes a single-digit island number; island 0 plays the first
		// track.
		myBG.clip = bgMusicGroup[Mathf.Max(int.Parse(Application.loadedLevelName.Substring(0,1)) - 1, 0)];
		myBG.Play();
		result.gameObject.SetActive(false);
		
		// The level starts fully pixelated. Start tweens simplePixel down to 1, and Update copies
		// it into the pixelizer.
		simplePixelizer.pixelize = 10;
		
		for(int i = 0; i < myLevelInfo.myLevelInfo.Length; i++)
		{
			myLevelDic.Add(myLevelInfo.myLevelInfo[i].name, myLevelInfo.myLevelInfo[i]);
		}
		
		LevelInfo info;
		myLevelDic.TryGetValue(Application.loadedLevelName, out info);
		
		// Formats the level's bestTime as minutes and seconds. Example: 125 gives "02:05".
		// goalThreePopupPress appends this text to the goal label.
		goalThreeTime = (Mathf.Floor(info.bestTime/60)).ToString("00") + ":" + (Mathf.Floor(info.bestTime%60)).ToString("00");
	}
	
	// Use this for initialization
	void Start ()
	{
		// The tutorial is hidden here and shown only by a tutorial start method after its delay.
		if(tutorial!=null)
		{
			tutorial.gameObject.SetActive(false);
		}
		
		// Logs the level start and the screen view. Both calls need googleAnalytics, which Awake
		// assigns only on these platforms.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			GameAnalytic.startLevel(googleAnalytics,Application.loadedLevelName);
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			googleAnalytics.LogScreen(Application.loadedLevelName);
		}
		
		// An interstitial is requested only while neither of these two keys is stored; adCheck
		// tests the same pair before showing one.
		if(!ObscuredPrefs.HasKey("com.lorravo.jbisland.firstset") && !ObscuredPrefs.HasKey("com.lorravo.jbisland.secondset"))
		{
			AdMob.requestInterstital("YOUR_ADMOB_INTERSTITIAL_ID_1", "YOUR_ADMOB_INTERSTITIAL_ID_2");
		}
		
		// Read in Start, which Unity runs after every Awake in the scene.
		characterManager = CharacterMgr.myCharacterMgr;
		
		// OnDestroy removes this handler, so the static event stops calling the controller once
		// its scene is unloaded.
		Everyplay.ReadyForRecording += OnReadyForRecording;
		
		// A tutorial plays only when the scene is one of these three and the tutorial group is
		// named after the scene. In that case the top bar is locked and the tutorial opens after 2
		// seconds. Any other case starts play at once.
		if(Application.loadedLevelName == "1-1" && tutorial!=null && tutorial.name == Application.loadedLevelName)
		{
			topBarMenu.interactable = false;
			Invoke("FirstTutorialStart",2.0f);
		}
		else if(Application.loadedLevelName == "1-2" && tutorial!=null && tutorial.name == Application.loadedLevelName)
		{
			topBarMenu.interactable = false;
			Invoke("SecondTutorialStart",2.0f);
		}
		else if(Application.loadedLevelName == "1-3" && tutorial!=null && tutorial.name == Application.loadedLevelName)
		{
			topBarMenu.interactable = false;
			Invoke("ThirdTutorialStart",2.0f);
		}
		else
		{
			gameBegin();
		}
		
		// Fades the pixelation from 10 to 1 over half a second as the level opens.
		HOTween.To(this,0.5f, new TweenParms().Prop("simplePixel",1).Ease(EaseType.Linear));
	}
	
	/// <summary>
	/// Freezes play for the tutorial: the character manager stops taking input, time stops, and the
	/// top bar stays locked until exitTutorial.
	/// </summary>
	void ThirdTutorialStart()
	{
		characterManager.enabled = false;
		
		mode = Mode.tutorial;
		
		Time.timeScale = 0;
		
		tutorial.gameObject.SetActive(true);
		
		topBarMenu.interactable = false;
	}
	
	/// <summary>
	/// Same steps as ThirdTutorialStart, reached through Invoke from Start for scene "1-2".
	/// </summary>
	void SecondTutorialStart()
	{
		characterManager.enabled = false;
		
		mode = Mode.tutorial;
		
		Time.timeScale = 0;
		
		tutorial.gameObject.SetActive(true);
		
		topBarMenu.interactable = false;
	}
	
	/// <summary>
	/// Same steps as ThirdTutorialStart, reached through Invoke from Start for scene "1-1".
	/// </summary>
	void FirstTutorialStart()
	{
		characterManager.enabled = false;
		
		mode = Mode.tutorial;
		
		Time.timeScale = 0;
		
		tutorial.gameObject.SetActive(true);
		
		topBarMenu.interactable = false;
	}
	
	/// <summary>
	/// Restarts time, starts an Everyplay recording where supported, and lets the character manager
	/// take input again.
	/// </summary>
	void gameBegin()
	{
		Time.timeScale = 1;
		
		if(Everyplay.IsSupported())
		{
			Everyplay.StartRecording();
		}
		
		mode = Mode.begin;
		characterManager.enabled = true;
	}
	
	
	/// <summary>
	/// Marks that this run took the collectable; endLevel turns it into the second star and uses it
	/// in the record checks.
	/// </summary>
	void gotTreasure()
	{
		getCollectable = true;
	}
	
	/// <summary>
	/// Handler for Everyplay.ReadyForRecording, subscribed in Start. It starts recording once
	/// Everyplay reports that recording is enabled and supported.
	/// </summary>
	public void OnReadyForRecording(bool enabled)
	{
		Debug.Log ("Recording Ready");
		if(enabled && Everyplay.IsRecordingSupported())
		{
			Everyplay.StartRecording();
			Debug.Log ("Recording start");
		}
	}
	
	/// <summary>
	/// Destroys the tutorial, so it cannot reopen in this scene. Scenes "1-1", "1-2", "1-3" and
	/// "1-5" then start play, and "1-1" first shows the finger-move hint.
	/// </summary>
	public void exitTutorial()
	{
		Destroy(tutorial.gameObject);
		
		if(Application.loadedLevelName == "1-1")
		{
			characterManager.showFingerMove();
			gameBegin();
		}
		else if(Application.loadedLevelName == "1-2")
		{
			gameBegin();
		}
		else if(Application.loadedLevelName == "1-3")
		{
			gameBegin();
		}
		else if(Application.loadedLevelName == "1-5")
		{
			gameBegin();
		}
		
		// The top bar stays locked while the exit panel is open; cancelExitgame unlocks it once
		// play is running.
		if(exitingGamePanel.gameObject.activeInHierarchy)
		{
			topBarMenu.interactable = false;
		}
		else
		{
			topBarMenu.interactable = true;
		}
	}
	
	/// <summary>
	/// Toggles pause. During play at full speed it stops time, pauses recording and pixelates the
	/// view. In pause or help it clears the pixelation, and resumeGame restores time and mode when
	/// the tween completes. In any other mode the call does nothing.
	/// </summary>
	public void pauseBtnHit()
	{
		if(mode == Mode.begin)
		{
			if(Time.timeScale == 1)
			{
				if(Everyplay.IsRecordingSupported() && Everyplay.IsRecording())
				{
					Everyplay.PauseRecording();
				}
				
				Time.timeScale = 0;
				
				// TimeScaleIndependentUpdate is needed because timeScale was just set to 0, so a
				// normal tween would not advance.
				HOTween.To(this,0.5f, new TweenParms().Prop("simplePixel",10).Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				mode = Mode.pause;
			}
		}
		else if(mode == Mode.help || mode == Mode.pause)
		{	
			// Mode stays pause or help until the tween ends, so Update keeps time frozen while the
			// view clears.
			HOTween.To(this,0.5f, new TweenParms().Prop("simplePixel",1).Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(resumeGame));
		}
	}
	
	/// <summary>
	/// Unity passes true when the app goes to the background and false when it returns. On return
	/// during play, unless an ad was shown, the game pauses and the pause menu opens. Going to the
	/// background sends queued analytics hits.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
    	if( !pauseStatus && mode == Mode.begin && !showAd)
    	{
			pauseBtnHit();
			pauseMenu.gameObject.SetActive(true);
			topBarMenu.interactable = false;
    	}
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
	    	if(pauseStatus)
	    	{
				googleAnalytics.DispatchHits();
	    	}
		}
	}
	
	/// <summary>
	/// Closes the analytics session and sends any queued hits on mobile builds.
	/// </summary>
	void OnApplicationQuit()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			googleAnalytics.StopSession();
			googleAnalytics.DispatchHits();
		}
	}
	
	/// <summary>
	/// OnComplete target of the unpause tween in pauseBtnHit. It resumes a paused recording and
	/// puts the game back in play.
	/// </summary>
	void resumeGame()
	{
		if(Everyplay.IsSupported() && Everyplay.IsPaused())
		{
			Everyplay.ResumeRecording();
		}
		
		Time.timeScale = 1;
		
		mode = Mode.begin;
	}
	
	/// <summary>
	/// Counts toward an ad, then reloads the scene by build index after a pixelate tween. During
	/// play it first stops the recording; from the result screen it only reloads. In other modes
	/// the call does nothing beyond adCheck.
	/// </summary>
	public void retryBtnHit()
	{
		adCheck();
		
		if(mode == Mode.begin)
		{
			if(Everyplay.IsSupported())
			{
				if(Everyplay.IsRecording() || Everyplay.IsPaused())
				{
					Everyplay.StopRecording();
				}
			}
			
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				GameAnalytic.retryLevel(googleAnalytics,Application.loadedLevelName);
			}
			HOTween.To(this,0.5f, new TweenParms().Prop("simplePixel",10).Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(loadLevel,Application.loadedLevel));
		}
		else if(mode == Mode.end)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				GameAnalytic.retryLevel(googleAnalytics,Application.loadedLevelName);
			}
			HOTween.To(this,0.5f, new TweenParms().Prop("simplePixel",10).Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(loadLevel,Application.loadedLevel));
		}
	}
	
	/// <summary>
	/// Shared OnComplete handler. The tween's extra parameter, parms[0], is the scene build index
	/// to load.
	/// </summary>
	void loadLevel(TweenEvent e)
	{
		if(e.parms!=null)
		{
			Application.LoadLevel((int)e.parms[0]);
		}
	}
	
	/// <summary>
	/// Steps cameraMode one notch, and only during play. Zooming in goes from fullMap to one to
	/// oneTwoFive to OneFive and stops there. Zooming out goes from OneFive to oneTwoFive to one,
	/// and from one to fullMap only while the map is larger than the screen on some axis.
	/// </summary>
	public void zoomIn(bool zoomingIn)
	{
	
		if(zoomingIn)
		{
			if(mode == Mode.begin)
			{
				if(cameraMode == CameraMode.fullMap)
				{
					cameraMode = CameraMode.one;
				}
				else if(cameraMode == CameraMode.one)
				{
					cameraMode = CameraMode.oneTwoFive;
				}
				else if(cameraMode == CameraMode.oneTwoFive)
				{
					cameraMode = CameraMode.OneFive;
				}
			}
		}
		else
		{
			if(mode == Mode.begin)
			{
				if(cameraMode == CameraMode.one)
				{
					if(Mathf.Abs(mapRightEdge.transform.position.x - mapLeftEdge.transform.position.x) > Mathf.Abs(screenRightEdge.transform.position.x - screenLeftEdge.transform.position.x) || Mathf.Abs(mapTopEdge.transform.position.y - mapBottomEdge.transform.position.y) > Mathf.Abs(screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y))
					{
						cameraMode = CameraMode.fullMap;
					}
				}
			
				// The chain below has no fullMap case, so a zoom-out from one moves at most one
				// step per call.
				if(cameraMode == CameraMode.oneTwoFive)
				{
					cameraMode = CameraMode.one;
				}
				else if(cameraMode == CameraMode.OneFive)
				{
					cameraMode = CameraMode.oneTwoFive;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Application.Quit has no effect inside the Editor.
	/// </summary>
	public void exitGame()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Hides the exit panel. The view clears only when no pause or help menu is open, so those
	/// menus keep their pixelated backdrop. The top bar unlocks only during play.
	/// </summary>
	public void cancelExitgame()
	{
		exitingGamePanel.gameObject.SetActive(false);
		if(mode != Mode.pause && mode != Mode.help)
		{
			HOTween.To(this,0.5f, new TweenParms().Prop("simplePixel",1).Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
		
		if(mode == Mode.begin)
		{
			topBarMenu.interactable = true;
		}
	}
	
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed step, so totalTime grows by one step
	/// per physics tick while play runs at full speed.
	/// </summary>
	void FixedUpdate()
	{
		if(mode == Mode.begin && Time.timeScale == 1)
		{
			totalTime += Time.deltaTime;
			
			// The label reads minutes:seconds:hundredths. Example: 83.456 gives "01:23:45". At
			// 6000 seconds or more the label stops updating and keeps its last value.
			if(totalTime<6000)
			{
				timer.text = (Mathf.Floor(totalTime/60)).ToString("00") + ":" + (Mathf.Floor(totalTime%60)).ToString("00") + ":" + (Mathf.Floor(totalTime%1 * 100)).ToString("00");
			}
		}
	}
	// Update is called once per frame
	void Update ()
	{
		//If press escape during game, pop up a window to ask whether to quit.
		if(Input.GetKeyDown(KeyCode.Escape) && !exitingGamePanel.gameObject.activeInHierarchy)
		{
			// Pressing escape opens the exit panel only when it is not already open. It locks the
			// top bar and pixelates the view.
			myFX.PlayOneShot(cancelFX);
			exitingGamePanel.gameObject.SetActive(true);
			
			topBarMenu.interactable = false;
			
			HOTween.To(this,0.5f, new TweenParms().Prop("simplePixel",10).Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
		
		//If the quitting panel is there, pause everything in the game and stop recording.
		if(exitingGamePanel.gameObject.activeInHierarchy)
		{
			if(Everyplay.IsSupported() && Everyplay.IsRecording())
			{
				Everyplay.PauseRecording();
			}

			// Set every frame while the panel is open, so nothing can restart time until the panel
			// closes.
			Time.timeScale = 0;
		}
		else
		{
			if(Everyplay.IsSupported() && Everyplay.IsPaused())
			{
				Everyplay.ResumeRecording();
			}
			
			// Every mode except pause and help runs at full speed here, so pausing has to change
			// mode, not just timeScale.
			if(mode!= Mode.pause && mode != Mode.help)
			{
				Time.timeScale = 1;
			}
		}
		
		// Tweens write only the field; this copy each frame applies the value to the pixelizer.
		simplePixelizer.pixelize = simplePixel;
		
		// Recomputes the scroll limits every frame from the marker positions. If the map lies
		// inside the screen on an axis, both limits on that axis are zero. Otherwise the camera
		// centre may reach half a screen inside each map edge. Example: edges at 20 and -20 with a
		// screen 16 wide give 12 and -12.
		if(mapRightEdge.transform.position.x < screenRightEdge.transform.position.x && mapLeftEdge.transform.position.x > screenLeftEdge.transform.position.x)
		{
			maxXScroll = 0;
			minXScroll = 0;
		}
		else
		{
			maxXScroll = mapRightEdge.transform.position.x - (screenRightEdge.transform.position.x - screenLeftEdge.transform.position.x)/2;
			minXScroll = mapLeftEdge.transform.position.x + (screenRightEdge.transform.position.x - screenLeftEdge.transform.position.x)/2;
		}
		
		if(mapTopEdge.transform.position.y < screenTopEdge.transform.position.y && mapBottomEdge.transform.position.y > screenBottomEdge.transform.position.y)
		{
			maxYScroll = 0;
			minYScroll = 0;
		}
		else
		{
			// The vertical limits use 2.5 and 1.75 of the screen height instead of halves, so the
			// top and bottom margins differ.
			maxYScroll = mapTopEdge.transform.position.y - (screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y)/2.5f;
			minYScroll = mapBottomEdge.transform.position.y + (screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y)/1.75f;
		}
		
		// ZoomFactor eases toward its target. A step of deltaTime × 10 closes about a sixth of the
		// gap per frame at 60 fps.
		if(cameraMode == CameraMode.one)
		{
			activeCam.ZoomFactor = Mathf.Lerp(activeCam.ZoomFactor, 1, Time.deltaTime * 10f);
		}
		else if(cameraMode == CameraMode.oneTwoFive)
		{
			activeCam.ZoomFactor = Mathf.Lerp(activeCam.ZoomFactor, 1.25f, Time.deltaTime * 10f);
		}
		else if(cameraMode == CameraMode.OneFive)
		{
			activeCam.ZoomFactor = Mathf.Lerp(activeCam.ZoomFactor, 1.5f, Time.deltaTime * 10f);
		}
		else if(cameraMode == CameraMode.fullMap)
		{
			// fullMap first slides the camera to the origin at 100 units per second. Targeting
			// Vector3.back * 10 keeps the camera at z -10.
			if(Camera.main.transform.position.x != 0 || Camera.main.transform.position.y != 0)
			{
				Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, (Vector3.back * 10), Time.deltaTime * 100);
			}
			
			// Only once the camera is exactly at the origin does ZoomFactor drop by deltaTime per
			// frame. It keeps dropping while the map still overflows the screen markers on some
			// axis.
			if(Camera.main.transform.position == (Vector3.back * 10))
			{
				if(Mathf.Abs(mapRightEdge.transform.position.x - mapLeftEdge.transform.position.x) > Mathf.Abs(screenRightEdge.transform.position.x - screenLeftEdge.transform.position.x) || Mathf.Abs(mapTopEdge.transform.position.y - mapBottomEdge.transform.position.y) > Mathf.Abs(screenTopEdge.transform.position.y - screenBottomEdge.transform.position.y))
				{
					activeCam.ZoomFactor -= Time.deltaTime;
				}
			}
		}
		
		// A camera past a limit is eased back with a lerp rather than a jump. A limit of zero, or
		// a camera exactly at zero, is skipped; maps that fit are handled by the recentring block
		// below.
		if(Camera.main.transform.position.x < minXScroll && Camera.main.transform.position.x != 0 && minXScroll != 0)
		{
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(minXScroll, Camera.main.transform.position.y, Camera.main.transform.position.z), Time.deltaTime * 5);
		}
		else if(Camera.main.transform.position.x > maxXScroll)
		{
			if(Camera.main.transform.position.x != 0 && maxXScroll != 0)
			{
				Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(maxXScroll, Camera.main.transform.position.y, Camera.main.transform.position.z), Time.deltaTime * 5);
			}
		}
		
		if(Camera.main.transform.position.y < minYScroll && Camera.main.transform.position.y != 0 && minYScroll != 0)
		{
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(Camera.main.transform.position.x, minYScroll, Camera.main.transform.position.z), Time.deltaTime * 5);
		}
		else if(Camera.main.transform.position.y > maxYScroll)
		{
			if(Camera.main.transform.position.y != 0 && maxYScroll != 0)
			{
				Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(Camera.main.transform.position.x, maxYScroll, Camera.main.transform.position.z), Time.deltaTime * 5);
			}
		}
		
		// When the map fits on both axes, the camera eases back to the origin.
		if(mapTopEdge.transform.position.y < screenTopEdge.transform.position.y && mapBottomEdge.transform.position.y > screenBottomEdge.transform.position.y)
		{
			if(mapRightEdge.transform.position.x < screenRightEdge.transform.position.x && mapLeftEdge.transform.position.x > screenLeftEdge.transform.position.x)
			{
				if(Camera.main.transform.position.x != 0 || Camera.main.transform.position.y != 0)
				{
					Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(0,0,Camera.main.transform.position.z), Time.deltaTime * 10);
				}
			}
		}
		
		// Keeps the character manager off for as long as mode is end.
		if(mode == Mode.end && characterManager.enabled)
		{
			characterManager.enabled = false;
		}
	}
	
	/// <summary>
	/// finishSize is compared with the character count. Stars: 1 if every character escaped, plus 1
	/// for the collectable, plus 1 more if the collectable was taken and the time beat the level's
	/// bestTime. Example: with bestTime 45, a 40-second run with the collectable and every
	/// character out gives 3.
	/// </summary>
	public void endLevel(int finishSize)
	{
		myFX.PlayOneShot(inHoleFX);
		
		ObscuredInt finalStar = 1;
		
		if(finishSize < characterManager.allCharacter.Count)
		{
			finalStar = 0;
		}
		
		allEscape = false;
		if(finalStar > 0)
		{
			allEscape = true;
		}
		
		LevelInfo info;
		myLevelDic.TryGetValue(Application.loadedLevelName, out info);
		
		bool beatBestRecord = false;
		// The record star needs the collectable as well as the faster time.
		if(getCollectable && totalTime < info.bestTime)
		{
			beatBestRecord = true;
		}
		
		bool newRecord = false;
		
		// A run where not every character escaped stores 5999 only if no time is stored yet, and
		// it saves no stars.
		if(!allEscape)
		{
			if(!ObscuredPrefs.HasKey(Application.loadedLevelName + ".Time"))
			{
				ObscuredPrefs.SetFloat(Application.loadedLevelName + ".Time", 5999);
			}
		}
		else
		{
			// Stored times rank by tier: collectable with record time, then collectable only, then
			// a plain finish. A faster run replaces a time of the same tier. A higher-tier run
			// replaces any lower-tier time even if slower, and a lower-tier run never replaces a
			// higher one.
			if(!ObscuredPrefs.HasKey(Application.loadedLevelName + ".Time"))
			{
				ObscuredPrefs.SetFloat(Application.loadedLevelName + ".Time", totalTime);
				newRecord = true;
			}
			//Get lower record
			else if(!getCollectable && !ObscuredPrefs.HasKey(Application.loadedLevelName + ".GotTreasure"))
			{
				if(totalTime < ObscuredPrefs.GetFloat(Application.loadedLevelName + ".Time"))
				{
					ObscuredPrefs.SetFloat(Application.loadedLevelName + ".Time", totalTime);
					newRecord = true;
				}
			}
			else if(getCollectable && !beatBestRecord)
			{
				if(!ObscuredPrefs.HasKey(Application.loadedLevelName + ".GotTreasure"))
				{
					ObscuredPrefs.SetFloat(Application.loadedLevelName + ".Time", totalTime);
					newRecord = true;
				}
				else if(!ObscuredPrefs.HasKey(Application.loadedLevelName + ".BeatRecord"))
				{
					if(totalTime < ObscuredPrefs.GetFloat(Application.loadedLevelName + ".Time"))
					{
						ObscuredPrefs.SetFloat(Application.loadedLevelName + ".Time", totalTime);
						newRecord = true;
					}
				}
			}
			else if(getCollectable && beatBestRecord)
			{
				if(!ObscuredPrefs.HasKey(Application.loadedLevelName + ".BeatRecord"))
				{
					ObscuredPrefs.SetFloat(Application.loadedLevelName + ".Time", totalTime);
					newRecord = true;
				}
				//Get better record
				else if(totalTime < ObscuredPrefs.GetFloat(Application.loadedLevelName + ".Time"))
				{
					ObscuredPrefs.SetFloat(Application.loadedLevelName + ".Time", totalTime);
					newRecord = true;
				}
			}
			//Get Collectable
			if(getCollectable)
			{
				ObscuredPrefs.SetBool(Application.loadedLevelName + ".GotTreasure", true);
				finalStar++;
			}
			//get record time
			if(getCollectable && beatBestRecord)
			{
				beatTimeRecord = true;
				ObscuredPrefs.SetBool(Application.loadedLevelName + ".BeatRecord", true);
				finalStar++;
			}
			
			//Star Rating
			if(ObscuredPrefs.HasKey(Application.loadedLevelName + ".StarNum"))
			{
				// StarNum only rises. A rise also counts as a new record and triggers the upload
				// below.
				if(finalStar > ObscuredPrefs.GetInt(Application.loadedLevelName + ".StarNum"))
				{
					newRecord = true;
					ObscuredPrefs.SetInt(Application.loadedLevelName + ".StarNum", finalStar);
				}
			}
			else
			{
				ObscuredPrefs.SetInt(Application.loadedLevelName + ".StarNum", finalStar);
			}
			
			//Publish finish level information
			if(newRecord)
			{
				FacebookScript.instance.uploadCurrentStage(Application.loadedLevelName);
			}
			
			// Finishing a scene whose name contains "16" stores the island number, which is the
			// text before the hyphen. Example: "3-16" stores 3. "-"[0] is the hyphen character.
			if(Application.loadedLevelName.Contains("16"))
			{
				PlayerPrefs.SetInt("finishIsland", int.Parse(Application.loadedLevelName.Split("-"[0])[0]));
			}
		}
		
		// Play stops, and the result screen gets the star count for its Animator and the timer
		// text.
		characterManager.enabled = false;
		
		mode = Mode.end;
		
		result.gameObject.SetActive(true);
		result.transform.Find("Content").GetComponent<Animator>().SetInteger("Star",finalStar);
		result.transform.Find("Content").GetComponent<resultController>().setResult(timer.text);
		
		topBarMenu.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Stops recording and tags the video with the level, the whole seconds played, and a star
	/// count built from the three flags, each counted on its own.
	/// </summary>
	public void everyPlayStop()
	{
		if(Everyplay.IsSupported() && Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
			
			//meta data include level, finish time, Star get in int
			Everyplay.SetMetadata("gameLevel", Application.loadedLevelName);
			Everyplay.SetMetadata("finishTime", Mathf.FloorToInt(totalTime));
			
			int starNum = 0;
			
			if(allEscape)
			{
				starNum++;
			}
			
			if(getCollectable)
			{
				starNum++;
			}
			
			if(beatTimeRecord)
			{
				starNum++;
			}
			
			Everyplay.SetMetadata("gameStar", starNum);
		}
	}
	
	/// <summary>
	/// Drag scrolling works only in play and not in fullMap. The gesture's first finger binds to
	/// the camera when a drag starts with no character sprite selected. Later updates from that
	/// finger move the camera.
	/// </summary>
	void OnDrag(DragGesture gesture)
	{
		if(cameraMode == CameraMode.fullMap)
		{
			return;
		}
		
		if(mode != Mode.begin)
		{
			return;
		}
		
		FingerGestures.Finger finger = gesture.Fingers[0];
		
		if(gesture.Phase == ContinuousGesturePhase.Started && characterManager.selectedSprite == null && !moveCamera)
		{
			moveCamera = true;
			fingerDragIndex = finger.Index;
			cameraOriginalPos.x = Camera.main.transform.position.x;
			cameraOriginalPos.y = Camera.main.transform.position.y;
		}
		else if(finger.Index == fingerDragIndex)
		{
			if(gesture.Phase == ContinuousGesturePhase.Updated && moveCamera && gesture.DeltaMove != Vector2.zero && characterManager.selectedSprite == null)
			{
				// The target is the drag's start position minus the drag distance in world units,
				// clamped to the scroll limits. The camera moves toward it at up to 100 units per
				// second. Example: a start x of 5 and a finger moved 3 units right give a target x
				// of 2.
				Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position,
					new Vector3(Mathf.Clamp(cameraOriginalPos.x - (Camera.main.ScreenToWorldPoint(gesture.Position) - Camera.main.ScreenToWorldPoint(gesture.StartPosition)).x, minXScroll, maxXScroll),
						Mathf.Clamp(cameraOriginalPos.y - (Camera.main.ScreenToWorldPoint(gesture.Position) - Camera.main.ScreenToWorldPoint(gesture.StartPosition)).y, minYScroll, maxYScroll),
						Camera.main.transform.position.z), Time.deltaTime * 100);
			}
			//Release the touch binded to camera movement
			else if(gesture.Phase == ContinuousGesturePhase.Ended)
			{
				// Frees the binding so the next drag can bind any finger.
				moveCamera = false;
				fingerDragIndex = -1;
			}
		}			
	}
	
	void OnGUI()
	{
	}
	
	/// <summary>
	/// Loads the stage numbered one lower on islands 0, 1 and 2, and does nothing on other islands.
	/// Example: "1-4" loads "1-3".
	/// </summary>
	void previousLevel()
	{
		string levelstage = Application.loadedLevelName;
		
		string[] seperatedString = levelstage.Split('-');
		
		if(int.Parse(seperatedString[0]) == 0)
		{
			if(int.Parse(seperatedString[1]) > -1)
			{
				Application.LoadLevel(seperatedString[0]+ "-" + (int.Parse(seperatedString[1]) - 1).ToString());
			}
			else if(int.Parse(seperatedString[1]) == 0)
			{
			}
		}
		else if(int.Parse(seperatedString[0]) > 0 && int.Parse(seperatedString[0]) < 3)
		{
			if(int.Parse(seperatedString[1]) > -1)
			{
				Application.LoadLevel(seperatedString[0]+ "-" + (int.Parse(seperatedString[1]) - 1).ToString());
			}
			else if(int.Parse(seperatedString[1]) == 0)
			{
			}
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Counts calls in the "DisplayAd" key; a missing key is created at 0. Each call while the
	/// count is 0 or 1 adds one. At 2, an ad is shown if one is loaded and both keys are absent,
	/// and the count resets to 0. If no ad can be shown, the count stays at 2 and each later call
	/// tries again.
	/// </summary>
	void adCheck()
	{
		//Show ad check
		if(ObscuredPrefs.HasKey("DisplayAd"))
		{
			if(ObscuredPrefs.GetInt("DisplayAd") > 1)
			{
				if(!ObscuredPrefs.HasKey("com.lorravo.jbisland.firstset") && !ObscuredPrefs.HasKey("com.lorravo.jbisland.secondset"))
				{
					if(AdMob.isInterstitalReady())
					{
						AdMob.displayInterstital();
						
						showAd = true;
						
						ObscuredPrefs.SetInt("DisplayAd", 0);
					}
				}
			}
			else
			{
				ObscuredInt displayAdCount = ObscuredPrefs.GetInt("DisplayAd");
				displayAdCount++;
				ObscuredPrefs.SetInt("DisplayAd", displayAdCount);
			}
		}
		else
		{
			ObscuredPrefs.SetInt("DisplayAd",0);
		}
	}
	
	/// <summary>
	/// Plays the confirm sound, counts toward an ad and logs the finish, then loads the next stage.
	/// Island 0 runs to stage 4 and islands 1 to 3 run to stage 16; past the last stage the island
	/// selection scene loads. Example: "2-5" goes to "2-6" and "2-16" to "IslandSelection".
	/// </summary>
	public void nextLevel()
	{
		playConfirmSound();
		
		adCheck();
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			GameAnalytic.levelFinish(googleAnalytics,Application.loadedLevelName, GameAnalytic.FinishAction.NextLevel);
		}
		
		
		string levelstage = Application.loadedLevelName;
		
		string[] seperatedString = levelstage.Split('-');
		
		if(int.Parse(seperatedString[0]) == 0)
		{
			if(int.Parse(seperatedString[1]) < 4)
			{
				Application.LoadLevel(seperatedString[0]+ "-" + (int.Parse(seperatedString[1]) + 1).ToString());
			}
			else if(int.Parse(seperatedString[1]) >= 4)
			{
				Application.LoadLevel("IslandSelection");
			}
		}
		else if(int.Parse(seperatedString[0]) > 0 && int.Parse(seperatedString[0]) < 4)
		{
			if(int.Parse(seperatedString[1]) < 16)
			{
				Application.LoadLevel(seperatedString[0]+ "-" + (int.Parse(seperatedString[1]) + 1).ToString());
			}
			else if(int.Parse(seperatedString[1]) >= 16)
			{
				Application.LoadLevel("IslandSelection");
			}
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Both help and pause keep time frozen; closing help returns to pause, not to play.
	/// </summary>
	public void openHelpMenu()
	{
		mode = Mode.help;
	}
	
	public void closeHelpMenu()
	{
		mode = Mode.pause;
	}
	
	/// <summary>
	/// Stops any recording and loads the island's selection scene. Example: "2-5" loads
	/// "2_Selection", and island 0 goes to "titleScreen".
	/// </summary>
	public void backToLevelSelection()
	{
		adCheck();
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			GameAnalytic.exitLevel(googleAnalytics,Application.loadedLevelName);
		}
		
		string levelstage = Application.loadedLevelName;
		
		string[] seperatedString = levelstage.Split('-');
		
		if(Everyplay.IsSupported())
		{
			if(Everyplay.IsRecording() || Everyplay.IsPaused())
			{
				Everyplay.StopRecording();
			}
		}
		
		if(int.Parse(seperatedString[0]) == 0)
		{
			Application.LoadLevel("titleScreen");
		}
		else if(int.Parse(seperatedString[0]) > 0 && int.Parse(seperatedString[0]) < 4)
		{
			Application.LoadLevel(int.Parse(seperatedString[0]) + "_Selection");
		}
		
	}
	
	/// <summary>
	/// Runs once per level, since setting end makes later calls skip. It logs the fail, stops
	/// recording, stops the character walking, and tweens the camera to the character clamped to
	/// the scroll limits. playerDie then receives the character and failType as parms[0] and
	/// parms[1].
	/// </summary>
	public void die(GameAnalytic.FailType failType, Transform character)
	{
		if(mode == Mode.begin)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				GameAnalytic.failLevel(googleAnalytics,Application.loadedLevelName, totalTime, failType, treasureIsOut);
			}
			
			mode = Mode.end;
			
			if(Everyplay.IsSupported() && Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			
			//Play die sound
			myFX.PlayOneShot(failFX);
			
			Debug.Log("Game Controller Die " + failType);
			
			//Stop the walking animation
			character.gameObject.SendMessage("stopWalking", SendMessageOptions.DontRequireReceiver);

			//Move Camera to character (Clamp the position to prevent camera zoom into blank area)
			HOTween.To(Camera.main.transform, 0.5f, 
	                       new TweenParms().Prop("position", new Vector3(Mathf.Clamp(character.position.x, minXScroll, maxXScroll), Mathf.Clamp(character.position.y, minYScroll, maxYScroll), Camera.main.transform.position.z))
	                               .Ease(EaseType.Linear)
	                               .OnComplete(playerDie,character,failType));
		}
	}
	
	/// <summary>
	/// Waits 0.5 seconds, pixelates over 0.5 seconds, then reloads the current scene by build
	/// index.
	/// </summary>
	public void playerRestart()
	{                
		HOTween.To(this, 0.5f, 
			              new TweenParms().Prop("simplePixel", 10)
			              .Ease(EaseType.Linear).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(loadLevel, Application.loadedLevel).Delay(0.5f));
	}
	
	/// <summary>
	/// Ghost guards spawn "CFX2_ghost", while CCTV and guards spawn "CFX2_dead", each after sending
	/// "die" to the character. Sleep restarts the level. Other fail types do nothing here.
	/// </summary>
	void playerDie(TweenEvent e)
	{
		if(e.parms != null)
		{
    		switch((GameAnalytic.FailType)e.parms[1])	               
			{
				case GameAnalytic.FailType.GhostGuard:
					(e.parms[0] as Transform).gameObject.SendMessage("die", SendMessageOptions.DontRequireReceiver);
					Instantiate(Resources.Load("CFX2_ghost"),(e.parms[0] as Transform).position, Quaternion.identity);
					break;
				case GameAnalytic.FailType.CCTV:
					(e.parms[0] as Transform).gameObject.SendMessage("die", SendMessageOptions.DontRequireReceiver);
					Instantiate(Resources.Load("CFX2_dead"),(e.parms[0] as Transform).position, Quaternion.identity);
		        	break;
				case GameAnalytic.FailType.Guard:
					(e.parms[0] as Transform).gameObject.SendMessage("die", SendMessageOptions.DontRequireReceiver);
					Instantiate(Resources.Load("CFX2_dead"),(e.parms[0] as Transform).position, Quaternion.identity);
		        	break;
				case GameAnalytic.FailType.Sleep:
					playerRestart();
					break;
			}
		}
	}
	
	/// <summary>
	/// Plays its clip once on the effects source, whose volume Awake set from the FX setting.
	/// </summary>
	public void playCombineSound()
	{
		myFX.PlayOneShot(combineFX);
	}
	
	public void playSplitSound()
	{
		myFX.PlayOneShot(splitFX);
	}
	
	public void playConfirmSound()
	{
		myFX.PlayOneShot(confirmFX);
	}
	
	public void playCancelSound()
	{
		myFX.PlayOneShot(cancelFX);
	}
	
	public void goalThreePopupPress()
	{
		// Appends the time once; repeated presses leave the label as it is.
		if(!goalLabel.text.EndsWith(" " + goalThreeTime))
		goalLabel.text = goalLabel.text + " " + goalThreeTime;
	}
	
	/// <summary>
	/// Lets other scripts play any clip through the same effects source.
	/// </summary>
	public void playFXSound(AudioClip clip)
	{
		myFX.PlayOneShot(clip);
	}
	
	//Check if the treasure is flying
	void treasureOut()
	{
		// die sends this flag with the fail analytics.
		treasureIsOut = true;
	}
	
	/// <summary>
	/// Removes the handler that Start added to the static Everyplay event.
	/// </summary>
	void OnDestroy()
	{
		Everyplay.ReadyForRecording -= OnReadyForRecording;
	}
}
