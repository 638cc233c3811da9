/*
 * Drives an island's level-selection screen. OnEnable reads the sound settings, then reads each
 * gate's saved star count under keys like 3-1.StarNum to show the gate as finished, next or
 * locked. A gate press either opens a confirm panel filled with that level's treasure, record and
 * best-time data, or loads the level at once; confirmHit then loads the level named on the panel.
 * The loadedLevel flag stops a second load and Escape opens an exit panel. On iOS and Android,
 * analytics are logged, flushed on pause and closed on quit.
 */
using UnityEngine;
using Holoville.HOTween;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;

public class levelSelection : MonoBehaviour {

	public CanvasGroup confirmPanel;
	public Transform gateParent;

	public AudioSource bgMusic;
	public AudioSource fx;
	public AudioClip confirmBtnFX;
	public AudioClip cancelBtnFX;

	public Image allEscapeStar;
	public Image treasureStar;
	public Image bestTimeStar;

	public Text levelLabel;
	public Text bestTimeLabel;

	private bool loadedLevel = false;
	private bool debug = false;//test mode open all level

	public GoogleAnalyticsV3 googleAnalytics;
	public GameObject exitingGamePanel;

	public Sprite levelNext;
	public Sprite levelFinish;
	public Sprite levelLock;
	public Sprite[] levelStar;
	public Sprite fullStar;
	public Sprite emptyStar;

	public CanvasGroup gateGroup;

	public leaderboardController myLeaderboard;
	void Awake()
	{
		exitingGamePanel.gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start () {

		if (Application.platform == RuntimePlatform.IPhonePlayer||Application.platform == RuntimePlatform.Android) {
			googleAnalytics = GameObject.FindGameObjectWithTag("GameAnalytic").GetComponent<GoogleAnalyticsV3>();		}

		if (Application.platform == RuntimePlatform.IPhonePlayer||Application.platform == RuntimePlatform.Android) {
			googleAnalytics.LogScreen(Application.loadedLevelName);
		}

	}

	void OnEnable () 
	{
		// Settings are stored as bool strings; True gives a volume of 1 and False mutes.
		bgMusic.volume =  System.Convert.ToSingle(bool.Parse(PlayerPrefs.GetString("Music")));
		fx.volume =  System.Convert.ToSingle(bool.Parse(PlayerPrefs.GetString("FX")));

		Time.timeScale = 1;

		// The island number is the scene name before the first underscore, so a scene named
		// 3_Gates reads keys for island 3.
		string[] levelNameArray = Application.loadedLevelName.Split('_'); 
		int islandHead = int.Parse (levelNameArray[0]);
		int nextLevel = -1;
		if(!debug)
		{
			// Gates are found by child names 0, 1, 2 and so on, and gate i stands for level i+1.
			for (int i = 0; i < gateParent.childCount; i++) {

				if(i==0)
				{
					if(!ObscuredPrefs.HasKey(islandHead.ToString() + "-" + (i + 1).ToString() + ".StarNum"))
					{
						gateParent.Find(i.ToString()).GetComponent<Image>().sprite = levelNext;
						gateParent.Find(i.ToString()).Find("Star").gameObject.SetActive(false);
						nextLevel = i;
					}
					else
					{
						gateParent.Find(i.ToString()).GetComponent<Image>().sprite = levelFinish;
						gateParent.Find(i.ToString()).Find("Star").gameObject.SetActive(true);
						
						// The star sprite is picked by count minus one, so 3 stars shows
						// levelStar[2].
						gateParent.Find(i.ToString()).Find("Star").GetComponent<Image>().sprite = levelStar[ObscuredPrefs.GetInt(islandHead.ToString() + "-" + (i + 1).ToString() + ".StarNum")-1];

					}
				}
				else
				{
					if(ObscuredPrefs.HasKey(islandHead.ToString() + "-" + (i + 1).ToString() + ".StarNum"))
					{
						gateParent.Find(i.ToString()).GetComponent<Image>().sprite = levelFinish;
						gateParent.Find(i.ToString()).Find("Star").gameObject.SetActive(true);
						gateParent.Find(i.ToString()).Find("Star").GetComponent<Image>().sprite = levelStar[ObscuredPrefs.GetInt(islandHead.ToString() + "-" + (i + 1).ToString() + ".StarNum")-1];
					}
					else
					{
						// The first gate without a record becomes next; unrecorded gates after it
						// are locked and made non-interactive. With levels 1 and 2 recorded, gate
						// 2 is next and gates 3 onward lock. A recorded gate after the next one
						// still shows as finished.
						if(nextLevel==-1)
						{
							gateParent.Find(i.ToString()).GetComponent<Image>().sprite = levelNext;
							gateParent.Find(i.ToString()).Find("Star").gameObject.SetActive(false);
							nextLevel = i;
						}

						if(i>nextLevel)
						{
							gateParent.Find(i.ToString()).GetComponent<Image>().sprite = levelLock;
							gateParent.Find(i.ToString()).Find("Star").gameObject.SetActive(false);
							gateParent.Find(i.ToString()).GetComponent<Button>().interactable = false;
						}
					}
				}

			}
		}
	}

	// Update is called once per frame
	void Update () {
		// Checking that the panel is not already showing keeps repeated presses from replaying the
		// cancel sound.
		if(Input.GetKeyDown(KeyCode.Escape)&&!exitingGamePanel.activeInHierarchy)
		{
			fx.PlayOneShot(cancelBtnFX);
			exitingGamePanel.gameObject.SetActive(true);
		}
	}

	public void exitGame()
	{

		Application.Quit();
	}

	public void cancelExitgame()
	{
		exitingGamePanel.SetActive(false);
	}
	
	public void confirmHit()
	{
		if (loadedLevel)
		{
			return;
		}
		loadedLevel = true;


		// GateSelect stores the chosen level name in the panel's transform name, which this reads
		// back.
		Application.LoadLevel (confirmPanel.transform.name);
		return;
	}

	public void GateSelect()
	{

		if (loadedLevel)
		{
			return;
		}
		string[] levelNameArray = Application.loadedLevelName.Split('_'); 
		int islandHead = int.Parse (levelNameArray[0]);
		// The pressed button's name is its gate index; gate 4 gives level 5.
		int levelTail = int.Parse(EventSystem.current.currentSelectedGameObject.name)+1;

		if(ObscuredPrefs.HasKey(islandHead.ToString() + "-" + levelTail.ToString()+".StarNum"))
		{

			// Only a level with a saved count above zero gets the confirm panel; any other falls
			// through and loads directly.
			if(ObscuredPrefs.GetInt(islandHead.ToString() + "-" + levelTail.ToString() + ".StarNum")>0)
			{
				myLeaderboard.levelName = islandHead.ToString()+"-"+levelTail.ToString();
				confirmPanel.transform.name = islandHead.ToString()+"-"+levelTail.ToString();
				confirmPanel.GetComponent<Animator>().SetTrigger("Open");

				gateGroup.interactable = false;

				if(ObscuredPrefs.HasKey(islandHead.ToString() + "-" + levelTail.ToString()+".GotTreasure"))
				{
					treasureStar.sprite = fullStar;
				}
				else
				{
					treasureStar.sprite = emptyStar;
				}

				if(ObscuredPrefs.HasKey(islandHead.ToString() + "-" + levelTail.ToString()+".BeatRecord"))
				{
					bestTimeStar.sprite = fullStar;
				}
				else
				{
					bestTimeStar.sprite = emptyStar;
				}

				levelLabel.text = "LEVEL "+islandHead.ToString () + "-" + levelTail.ToString();

				ObscuredFloat highestRecord = ObscuredPrefs.GetFloat (islandHead.ToString () + "-" + levelTail.ToString () + ".Time");
				
				// Formats seconds as minutes, seconds and hundredths: 125.5 gives 02:05:50.
				bestTimeLabel.text = Mathf.Floor (highestRecord / 60).ToString ("00") + ":" + Mathf.Floor (highestRecord % 60).ToString ("00") + ":" + (Mathf.Floor ((highestRecord % 1) * 100).ToString ("00"));
				
				return;
			}
		
		}

		
		loadedLevel = true;
		
		Application.LoadLevel (islandHead.ToString () + "-" + levelTail.ToString());
	}

	void loadStage (TweenEvent e)
	{
		if (e.parms != null) {
			Debug.Log ("Load Level " + ((string)e.parms [0]));
		}
	}
	public void backBtnHit()
	{
		Application.LoadLevel ("IslandSelection");
	}

	void OnDisable()
	{

	}
	
	void OnApplicationPause(bool pauseStatus) {

		// Hits are dispatched only when the app is pausing, not when it resumes.
		if (Application.platform == RuntimePlatform.IPhonePlayer||Application.platform == RuntimePlatform.Android) {
			if(pauseStatus)
				googleAnalytics.DispatchHits();
		}
	}
	
	void OnApplicationQuit()
	{
		// Quitting ends the analytics session before dispatching what remains.
		if (Application.platform == RuntimePlatform.IPhonePlayer||Application.platform == RuntimePlatform.Android) {
			googleAnalytics.StopSession();
			googleAnalytics.DispatchHits();
		}
	}
	
}
