/*
 * Runs the title screen menu. Awake restores the music and FX settings from PlayerPrefs, and
 * Update pushes num into the pixelizer each frame, opens the exit panel on Escape and swaps the
 * Facebook connect and invite buttons by login state. StartGame tweens num up to 10, then loads
 * the island selection level. While the exit panel is open, most button handlers return early.
 * confirmReset wipes ObscuredPrefs but keeps two progress flags.
 */
using System;
using Holoville.HOTween;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using Facebook;
using KiiCorp.Cloud.Storage;

public class titleScreenController : MonoBehaviour {
	public GoogleAnalyticsV3 googleAnalytics;
	public SimplePixelizer simplePixelizer;
	public GameObject exitingGamePanel;
	public AudioSource bgMusic;
	public AudioSource fx;
	public AudioClip confirmBtnFX;
	public AudioClip cancelBtnFX;

	public Toggle musicToggleBtn;
	public Toggle fxToggleBtn;

	public CanvasGroup titleGroup;
	public CanvasGroup settingGroup;
	public Button facebookConnectBtn;
	public Button inviteFdBtn;

	public GameObject panel;

	/// <summary>
	/// Pixelization level fed to simplePixelizer every frame; StartGame tweens it to 10.
	/// </summary>
	public int num = 1;

	void Awake(){
		exitingGamePanel.gameObject.SetActive(false);

		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
		// googleAnalytics is only looked up on Android and iPhone, so every analytics call below
		// checks the same platforms.
		googleAnalytics = GameObject.FindGameObjectWithTag("GameAnalytic").GetComponent<GoogleAnalyticsV3>();
		}

		setMusicSetting ();

	}

	/// <summary>
	/// Settings are stored as bool.ToString strings ("True"/"False"), and a missing key defaults to
	/// on. Each toggle is shown on when its sound is off, and volume becomes 1 or 0.
	/// </summary>
	void setMusicSetting(){
		if(!PlayerPrefs.HasKey("Music")){
			PlayerPrefs.SetString("Music",true.ToString());
		}
		
		musicToggleBtn.isOn =!Convert.ToBoolean(PlayerPrefs.GetString("Music"));
		bgMusic.volume = Convert.ToSingle(Convert.ToBoolean(PlayerPrefs.GetString("Music")));
		
		if(!PlayerPrefs.HasKey("FX")){
			PlayerPrefs.SetString("FX", true.ToString());
		}
		
		fxToggleBtn.isOn = !Convert.ToBoolean(PlayerPrefs.GetString("FX"));
		fx.volume = Convert.ToSingle(Convert.ToBoolean(PlayerPrefs.GetString("FX")));
	}

	void Start () {
		bgMusic.Play();

		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			googleAnalytics.LogScreen(Application.loadedLevelName);
		}

	    if(!ObscuredPrefs.HasKey("SaveVer")){
			ObscuredPrefs.SetString("SaveVer", "1.0");

		}


		if(FacebookScript.instance != null && !FB.IsLoggedIn && PlayerPrefs.HasKey("Connected")){
				FacebookScript.instance.FBLogin(this);
		}
	
	}

	void Update () {
		simplePixelizer.pixelize = num;

		// The activeInHierarchy check stops repeated Escape presses from replaying the cancel
		// sound.
		if(Input.GetKeyDown(KeyCode.Escape) && !exitingGamePanel.activeInHierarchy){
			fx.PlayOneShot(cancelBtnFX);
			exitingGamePanel.gameObject.SetActive(true);
		}

		// Checked every frame, so the buttons follow Facebook and Kii login changes without
		// callbacks. Both logins are needed before invites are enabled.
		if(FB.IsLoggedIn && KiiUser.CurrentUser != null){
			facebookConnectBtn.interactable= false;
			inviteFdBtn.interactable = true;
		}else{
			facebookConnectBtn.interactable = true;
			inviteFdBtn.interactable = false;
		}

	}


	public void connectToFacebook(){
		FacebookScript.instance.FBLogin(this);
	}

	public void inviteFriends(){
		FacebookScript.instance.sendRequest("invite");
	}

	/// <summary>
	/// Flips the stored flag, so "True" becomes "False" and the volume drops to 0.
	/// </summary>
	public void musicToggle(){
		if(exitingGamePanel.activeInHierarchy){ return; }
		
		if(Convert.ToBoolean(PlayerPrefs.GetString("Music"))){
			PlayerPrefs.SetString("Music",false.ToString());
		}else{
			PlayerPrefs.SetString("Music",true.ToString());
		}	
		
		bgMusic.volume = Convert.ToSingle(Convert.ToBoolean(PlayerPrefs.GetString("Music")));
	}

	public void exitGame(){
		fx.PlayOneShot(cancelBtnFX);
		Application.Quit();
	}

	public void cancelExitgame(){
		exitingGamePanel.SetActive(false);
	}


	public void fxToggle(){
		if(exitingGamePanel.activeInHierarchy){ return; }

		if(Convert.ToBoolean(PlayerPrefs.GetString("FX"))){
			PlayerPrefs.SetString("FX", false.ToString());
		}else{
			PlayerPrefs.SetString("FX", true.ToString());
		}
		
		fx.volume = Convert.ToSingle(Convert.ToBoolean(PlayerPrefs.GetString("FX")));
	}

	public void StartGame(){
		if(exitingGamePanel.activeInHierarchy){ return; }

		// HOTween finds the field by the string "num", so renaming num breaks the tween. For
		// example, 1 rises linearly to 10 over 0.5 seconds before complete loads the level.
		HOTween.To(this, 0.5f, new TweenParms().Prop("num", 10).Ease(EaseType.Linear)
		            .OnComplete(complete));
	}

	private void complete(){
		Application.LoadLevel("IslandSelection");
	}

	public void confirmReset(){
		if(exitingGamePanel.activeInHierarchy){ return; }

		if(FacebookScript.instance != null){
			if(FB.IsLoggedIn){
				FB.Logout();
				
			}
			
			if(KiiUser.CurrentUser != null){
				KiiUser.LogOut();
			}
		}


		// Both flags are read before DeleteAll erases them and are written back afterwards. A flag
		// that was absent stays absent.
		ObscuredBool firstSetPassed = false;
		ObscuredBool secondSetPassed = false;

		if(ObscuredPrefs.HasKey("com.lorravo.jbisland.firstset")){
			firstSetPassed = true;
		}

		if(ObscuredPrefs.HasKey("com.lorravo.jbisland.secondset")){
			secondSetPassed = true;
		}

		ObscuredPrefs.DeleteAll();

		if(firstSetPassed){
			ObscuredPrefs.SetBool("com.lorravo.jbisland.firstset", firstSetPassed);
		}


		if(secondSetPassed){
			ObscuredPrefs.SetBool("com.lorravo.jbisland.secondset", secondSetPassed);
		}

		// Recreates missing Music and FX keys as on and resyncs the toggles and volumes.
		setMusicSetting();

		PlayerPrefs.SetInt("playIntro",1);
       
        // Removing Connected stops Start from logging in to Facebook automatically next time.
        if(PlayerPrefs.HasKey("Connected")){
              PlayerPrefs.DeleteKey("Connected");
        }

	}

	public void pressFBBtn(){
		if(exitingGamePanel.activeInHierarchy){ return; }

		Application.OpenURL("https://www.facebook.com/examplegamepage");
	
	}
	

    public void pressEveryplayBtn(){
		if(exitingGamePanel.activeInHierarchy){ return; }

		Everyplay.ShowWithPath(string.Empty);
	}

	void OnApplicationQuit(){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			googleAnalytics.StopSession();
			googleAnalytics.DispatchHits();
		}
	}

	void OnApplicationPause(bool pauseStatus){
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
		if(pauseStatus){
			// Queued hits are sent each time the app is paused.
			googleAnalytics.DispatchHits();
		}
	}
	}

	public void facebookDone(){
			panel.SetActive(false);
			titleGroup.interactable = true;
	}

}
