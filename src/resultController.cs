/*
 * Drives the results screen. On enable it reads the stored best time for the current scene and
 * formats it as minutes:seconds:hundredths. After 0.4 seconds it stops the game's Everyplay
 * recording, starts pulsing the replay button and shows the particle object.
 */
using UnityEngine;
using Holoville.HOTween;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Security.Cryptography;
using UnityEngine.UI;
using CodeStage.AntiCheat.Detectors;

public class resultController : MonoBehaviour {

    public Text bestTime;
    public Text thisTime;
    public GameObject particle;
    public RectTransform everyplay;

	// Use this for initialization
    void Awake() {
      
    }

    void OnEnable()
    {
        ObscuredFloat bestTimeValue = ObscuredPrefs.GetFloat(Application.loadedLevelName + playerPrefsString.timeRecord);
        bestTime.text = Mathf.Floor(bestTimeValue / 60f).ToString("00") + ":" + Mathf.Floor(bestTimeValue % 60).ToString("00") + ":" + Mathf.Floor((bestTimeValue % 1f) * 100f).ToString("00");

        // Invoke finds the method by its name string, so renaming everyplayEnd breaks this call
        // silently.
        Invoke("everyplayEnd", 0.4f);
    }

    void OnDisable()
    {

    }

	void Start () {
    
	}
	
	void Update () {

    }

    public void setResult(string currentTime)
    {
        thisTime.text = currentTime;
    }

    public void everyplayEnd()
    {
        gameController.myGameController.everyPlayStop();

        // Loops(-1) repeats forever, scaling between the current size and 1.1 times one.
        HOTween.To(everyplay, 1f, new TweenParms().Prop("localScale", Vector3.one * 1.1f).Ease(EaseType.EaseOutBack).Loops(-1, LoopType.Yoyo));
        particle.SetActive(true);
    }

    public void watchReplay()
    {
        if (!Everyplay.IsRecording())
        {
            if (Everyplay.IsRecordingSupported())
            {
                Everyplay.PlayLastRecording();
            }
        }
    }
}
