/*
 * Plays a looping tutorial animation and lets the game start only after one loop has finished.
 * Start schedules the finger slide and starts a separate hand wiggle. Each tween's OnComplete then
 * calls the next step: finger fade, monkey walk, ape and first wall rise, door opening, second
 * wall rise and tick pulse. Then reset schedules the finger again. Meanwhile FixedUpdate counts
 * sec down to show and hide three dots, and clips the wall sprites once the wall is high enough.
 */
using UnityEngine;
using Holoville.HOTween;

public class TutorialOneScript : MonoBehaviour {

	public enum Step
	{
		one,
		two,
		three,
		four,
		five,
		six

	}
	public Step step;

	public tk2dSpriteAnimator monkey;
	
	public tk2dSpriteAnimator sleepMonkey;

	public tk2dSpriteAnimator ape;
	
	public tk2dSpriteAnimator door;

	public GameObject wall;
	
	public tk2dSprite finger;

	public tk2dClippedSprite[] allWall;

	/// <summary>
	/// Captured in Awake so every loop puts the finger, monkey and wall back in their scene layout.
	/// </summary>
	private Vector3 originalFingerPos;
	private Vector3 originalMonkeyPos;
	private Color originalFingerColor;
	private Vector3 originalWallPos;

	private TweenParms handTween;
	private TweenParms tweenOne;
	private TweenParms tweenTwo;
	private TweenParms tweenThree;
	private TweenParms tweenFour;
	private TweenParms tweenFive;
	private TweenParms tweenSix;
	private TweenParms tweenSeven;	

	public GameObject dot1;
	public GameObject dot2;
	public GameObject dot3;
	private float sec = 3f;


	public GameObject tick;

	public GameObject hands;
	// Use this for initialization
	void Awake()
	{
		originalFingerPos = finger.transform.localPosition;
		originalFingerColor = finger.color;
		originalWallPos = wall.transform.localPosition;
		originalMonkeyPos = monkey.transform.localPosition;

		// Six yoyo loops of 0.1 seconds each, after a one second delay, end on a backward leg, so
		// the hands finish where they began and repeated runs do not drift; the +2 target is fixed
		// from the Awake position.
		handTween = new TweenParms().Prop("localPosition",new Vector3(hands.transform.localPosition.x+2,hands.transform.localPosition.y,hands.transform.localPosition.z)).Delay(1).Loops(6, LoopType.Yoyo).Ease(EaseType.Linear).OnComplete(() => moveHandComplete());

		tweenOne = new TweenParms().Prop("localPosition",new Vector3(88,finger.transform.localPosition.y,finger.transform.localPosition.z)).Ease(EaseType.Linear).OnComplete(() => fingerMoveRightComplete());

		tweenTwo = new TweenParms().Prop("color",Color.clear).Ease(EaseType.Linear).OnComplete(() => fingerFadeOutComplete());

		tweenThree = new TweenParms().Prop("localPosition",new Vector3(28,monkey.transform.localPosition.y,monkey.transform.localPosition.z)).Ease(EaseType.Linear).OnComplete(() => monkeyMoveRightCompelte());

		// The ape's walk starts when this tween actually starts, after its half-second delay, not
		// when it is queued.
		tweenFour = new TweenParms().Prop("localPosition",new Vector3(wall.transform.localPosition.x,-24,wall.transform.localPosition.z)).Ease(EaseType.Linear).Delay(0.5f).OnStart(() => apeStartWalk()).OnComplete(() => wallMoveUpStepOneComplete());


		tweenFive = new TweenParms().Prop("localPosition",new Vector3(wall.transform.localPosition.x,112,wall.transform.localPosition.z)).Ease(EaseType.Linear).OnStart(() => apeStartWalk()).OnComplete(() => wallMoveUpStepTwoComplete());

		tweenSix = new TweenParms().Prop("localScale",new Vector3(1.3f,1.3f,1.3f)).Ease(EaseType.Linear).OnComplete(() => tickOneComplete());

		tweenSeven = new TweenParms().Prop("localScale",Vector3.one).Ease(EaseType.Linear);
	}

	void Start () {
		Invoke ("fingerMoveRight", 1);

		moveHands ();
	}

	void moveHands()
	{
		HOTween.To (hands.transform, 0.1f, handTween);
	}

	void moveHandComplete()
	{
		Invoke ("moveHands", Random.Range(1f,2f));
	}
	void fingerMoveRight()
	{
		finger.transform.localPosition = originalFingerPos;
		finger.color = originalFingerColor;
		finger.gameObject.SetActive (true);
		HOTween.To (finger.transform, 2f, tweenOne);
	}

	void fingerMoveRightComplete()
	{
		HOTween.To (finger, 0.5f, tweenTwo);
	}

	void fingerFadeOutComplete()
	{
		monkey.Play ("MonkeyWalk");
		// Restarts the dot countdown for the monkey walk: with sec at 2, the checks below 1.4, 0.9
		// and 0.5 fire about 0.6, 1.1 and 1.5 seconds into the 2 second walk, hiding the dots one
		// by one.
		sec = 2f;
		HOTween.To (monkey.transform, 2f, tweenThree);
	}

	void monkeyMoveRightCompelte()
	{
		monkey.gameObject.SetActive (false);
		sleepMonkey.gameObject.SetActive (false);
		ape.gameObject.SetActive (true);

		HOTween.To (wall.transform, 2, tweenFour);
	}

	void apeStartWalk()
	{
		ape.Play ("ApeWalk");
	}

	void wallMoveUpStepOneComplete()
	{
		ape.Play ("ApeOpen");
		ape.AnimationCompleted = apePlayOpenComplete;
	}

	void apePlayOpenComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip id) {
		ape.Play ("ApeIdle");
		door.Play ("Door2Open");
		door.AnimationCompleted = doorOpenComplete;
	}

	void doorOpenComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip id) {
		// Only raises the wall from its first stop at -24; once the wall is at 112, another
		// completion of the door clip starts nothing.
		if(wall.transform.localPosition.y<0)
		{
			HOTween.To (wall.transform, 2, tweenFive);
		}
	}

	void wallMoveUpStepTwoComplete()
	{
		ape.Play ("ApeIdle");
		door.Play ("Door2Idle");
		tick.gameObject.SetActive (true);
		HOTween.To (tick.transform, 0.4f, tweenSix);
	}

	void tickOneComplete()
	{
		HOTween.To (tick.transform, 0.2f, tweenSeven);
		// Snapping the wall back and resetting every clip rect and height to full view lets the
		// next loop start unclipped.
		wall.transform.localPosition = originalWallPos;
		foreach (tk2dClippedSprite Wall in allWall)
		{
			
			Wall.ClipRect = new Rect(0, 0, 1f, 1f);
		}
		height = 0f;
		Invoke ("reset", 1f);
	}
	float height = 0f;


	void reset()
	{
		tick.gameObject.SetActive (false);
		ape.gameObject.SetActive (false);
		monkey.transform.localPosition = originalMonkeyPos;
		monkey.gameObject.SetActive (true);
		sleepMonkey.gameObject.SetActive (true);
		sec = 3f;
		if(!readyToExit)
		{
			readyToExit = true;
		}

		Invoke ("fingerMoveRight", 1);
	}

	void exit(GameObject controller)
	{
		// Before the first loop ends this does nothing; afterwards the controller gets gameBegin,
		// and deactivating this object triggers OnDisable, which cancels pending Invokes.
		if(readyToExit)
		{
			controller.SendMessage("gameBegin");
			this.gameObject.SetActive(false);
		}
	}



	// Update is called once per frame
	void Update () {

	
	}

	private bool readyToExit = false;

	void FixedUpdate()
	{
		if(sec>0)
		{
			sec-=Time.deltaTime;
			// Dots appear only while the finger is tweening; with sec starting at 3 and the finger
			// sliding one second later, they show about 0.6, 1.1 and 1.5 seconds into its slide.
			if(sec<1.4f && !dot1.activeSelf && HOTween.IsTweening(finger.transform))
			{
				dot1.SetActive(true);
			}
			if(sec<0.9f && !dot2.activeSelf && HOTween.IsTweening(finger.transform))
			{
				dot2.SetActive(true);
			}
			if(sec<0.5f && !dot3.activeSelf && HOTween.IsTweening(finger.transform))
			{
				dot3.SetActive(true);
			}

			if(sec<1.4f && dot1.activeSelf && HOTween.IsTweening(monkey.transform))
			{
				dot1.SetActive(false);
			}
			if(sec<0.9f && dot2.activeSelf && HOTween.IsTweening(monkey.transform))
			{
				dot2.SetActive(false);
			}
			if(sec<0.5f && dot3.activeSelf && HOTween.IsTweening(monkey.transform))
			{
				dot3.SetActive(false);
			}

			if(sec<0)
			{
				sec = 0;
			}
		}

		// Once the wall is at 68 or higher, height falls by 1.1 per second of fixed time until it
		// passes -1, and every wall sprite's clip rect is shifted by it each step.
		if (wall.transform.localPosition.y >= 68) {
			if (height > -1) {
				height -= Time.deltaTime * 1.1f;
			}

			foreach (tk2dClippedSprite Wall in allWall) {

				Wall.ClipRect = new Rect (0, height, 1f, 1f);
			}
		}
	}

	void OnDisable()
	{
		CancelInvoke ();
	}
}
