/*
 * Runs a looping tutorial animation made of HOTween tweens and tk2d animation callbacks. The hands
 * bob on their own random timer. The main chain raises the wall, has a finger tap the ape, swaps
 * the ape for a monkey that leaves, opens a door, lifts the wall further and pops a tick. Each
 * step starts the next from an OnComplete, OnStart or AnimationCompleted callback, so those links
 * fix the order. tickOneComplete and reset restore positions, clipping and visibility, then
 * restart the chain. exit acts only after reset has run once.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class TutorialTwoScript : MonoBehaviour
{
	#region Public Variables
	public tk2dSpriteAnimator ape;
	public tk2dSpriteAnimator outMonkey;
	public tk2dSpriteAnimator monkey;
	public tk2dSpriteAnimator door;
	public GameObject hands;
	public tk2dClippedSprite[] allWall;
	public GameObject wall;
	public tk2dSprite finger;
	public GameObject tick;
	#endregion
	#region Private Variables
	/// <summary>
	/// The hand tween waits 1s, then runs 6 yoyo loops of 0.1s each, moving the hands 2 units right
	/// and back three times before moveHandComplete fires.
	/// </summary>
	private TweenParms handTween;
	private TweenParms tweenOne;
	private TweenParms tweenTwo;
	private TweenParms tweenThree;
	private TweenParms tweenFour;
	private TweenParms tweenFive;
	private TweenParms tweenSix;
	private TweenParms tweenSeven;
	private TweenParms tweenEight;
	private TweenParms tweenNine;
	private TweenParms tweenTen;
	private TweenParms tweenEleven;
	private TweenParms tweenTwelve;
	private TweenParms tweenThirteen;
	/// <summary>
	/// Vertical ClipRect offset for the wall sprites. It starts at 0, FixedUpdate lowers it toward
	/// -1, and tickOneComplete sets it back to 0.
	/// </summary>
	private float height = 0f;
	/// <summary>
	/// Same role as height, but for the outMonkey sprite's ClipRect.
	/// </summary>
	private float outMonkeyHeight = 0f;
	private Vector3 wallOriginalPos;
	private Vector3 fingerOriginalPos;
	private Vector3 outMonkeyOriginalPos;
	/// <summary>
	/// Becomes true in reset, after the first full pass, and is never cleared here.
	/// </summary>
	private bool readyToExit = false;
	#endregion

	#region Class Init
	/// <summary>
	/// Tween targets are built once from the starting transforms, so the original positions must be
	/// captured here before anything moves. Those same originals are restored on every pass.
	/// </summary>
	private void Awake()
	{
		wallOriginalPos = wall.transform.localPosition;
		fingerOriginalPos = finger.transform.localPosition;
		outMonkeyOriginalPos = outMonkey.transform.localPosition;
		// move hand one
		handTween = new TweenParms()
			.Prop("localPosition", new Vector3(hands.transform.localPosition.x + 2f, hands.transform.localPosition.y, hands.transform.localPosition.z))
				.Delay(1f)
				.Loops(6, LoopType.Yoyo)
				.Ease(EaseType.Linear)
				.OnComplete(moveHandComplete);
		// wall move up
		tweenOne = new TweenParms()
			.Prop("localPosition", new Vector3(wall.transform.localPosition.x, -24f, wall.transform.localPosition.z))
				.Ease(EaseType.Linear)
				.OnComplete(wallMoveUpStepOneComplete);
		// tween finger move in
		tweenTwo = new TweenParms()
			.Prop("localPosition", new Vector3(finger.transform.localPosition.x, 1.9f, finger.transform.localPosition.z))
				.Ease(EaseType.Linear)
				.OnComplete(fingerMoveInComplete);
		// finger appear
		tweenThree = new TweenParms()
			.Prop("color", Color.clear)
				.Ease(EaseType.Linear);
		// finger click
		tweenFour = new TweenParms()
			.Prop("localPosition", new Vector3(finger.transform.localPosition.x, 13.8f, finger.transform.localPosition.z))
				.Loops(4, LoopType.Yoyo)
				.Ease(EaseType.Linear)
				.OnComplete(fingerClickComplete);
		// ape click
		tweenFive = new TweenParms()
			.Prop("localScale", new Vector3(1.1f, 1.1f, 1.1f))
				.Loops(4, LoopType.Yoyo)
				.Ease(EaseType.Linear)
				.Delay(0.24f)
				.OnComplete(apeScaleFinish);
		// finger fade out
		tweenSix = new TweenParms()
			.Prop("color", Color.clear)
				.Ease(EaseType.Linear)
				.OnComplete(fingerFadeOutComplete);
		// out monkey skip along
		tweenSeven = new TweenParms()
			.Prop("localPosition", new Vector3(16f, outMonkey.transform.localPosition.y, outMonkey.transform.localPosition.z))
				.Ease(EaseType.Linear)
				.OnComplete(outMonkeyComplete);
		// finger move
		tweenEight = new TweenParms()
			.Prop("localPosition", new Vector3(fingerOriginalPos.x, fingerOriginalPos.y - 30f, fingerOriginalPos.z))
				.Ease(EaseType.Linear)
				.Delay(0.25f);
		// finger disappear
		tweenNine = new TweenParms()
			.Prop("color", Color.clear)
				.Ease(EaseType.Linear)
				.Delay(0.25f)
				.OnComplete(fingerFadeOutCompleteTwo);
		// monkey show
		tweenTen = new TweenParms()
			.Prop("localPosition", new Vector3(wall.transform.localPosition.x, 112f, wall.transform.localPosition.z))
				.Ease(EaseType.Linear)
				.OnStart(monkeyStartWalk)
				.OnComplete(wallMoveUpStepTwoComplete);
		// out monkey move away
		tweenEleven = new TweenParms()
			.Prop("localPosition", new Vector3(16f, 112f, outMonkey.transform.localPosition.z))
				.Ease(EaseType.Linear);
		// tick complete
		tweenTwelve = new TweenParms()
			.Prop("localScale", new Vector3(1.3f, 1.3f, 1.3f))
				.Ease(EaseType.Linear)
				.OnComplete(tickOneComplete);
		// tick disappear
		tweenThirteen = new TweenParms()
			.Prop("localScale", Vector3.one)
				.Ease(EaseType.Linear);
	}
	#endregion

	#region Play Tutorial
	private void Start()
	{
		moveHands();
		// The wall chain starts 1s after the hand loop and runs alongside it.
		Invoke("wallMoveUpOne", 1f);
	}
	#endregion

	#region Hand Move
	private void moveHands()
	{
		HOTween.To(hands.transform, 0.1f, handTween);
	}
	
	private void moveHandComplete()
	{
		// Rescheduling moveHands after a random 1–2s keeps the hand loop going on its own,
		// independent of the main chain.
		Invoke("moveHands", UnityEngine.Random.Range(1.0f, 2.0f));
	}
	#endregion

	#region Wall Move Tween
	private void wallMoveUpOne()
	{
		ape.Play("ApeWalk");
		// tweenOne lifts the wall to y -24 over 2s. Its completion stops the ape and brings in the
		// finger.
		HOTween.To(wall.transform, 2f, tweenOne);
	}
	
	private void wallMoveUpStepOneComplete()
	{
		// ape stop
		ape.Play("ApeIdle");
		// finger go in then stop
		finger.gameObject.SetActive(true);
		HOTween.To(finger.transform, 0.5f, tweenTwo);	
		// HOTween.From animates from Color.clear to the finger's current color, so the finger
		// fades in while it slides to y 1.9.
		HOTween.From(finger, 0.5f, tweenThree);
	}
	#endregion
	
	#region Finger Move Click
	/// <summary>
	/// Finger: 4 yoyo loops of 0.25s give two taps in 1s. Ape: after a 0.24s delay, 4 loops of
	/// 0.24s pulse it to 1.1 scale twice. The two completions run separately.
	/// </summary>
	private void fingerMoveInComplete()
	{
		// finger click
		HOTween.To(finger.transform, 0.25f, tweenFour);
		// ape react to click
		HOTween.To(ape.transform, 0.24f, tweenFive);
	}
	#endregion
	
	#region Complete Finger, Monkey Swtich
	private void fingerClickComplete()
	{
		// finger goes away
		HOTween.To(finger, 0.5f, tweenSix);
	}
	
	private void fingerFadeOutComplete()
	{
		finger.gameObject.SetActive(false);
		// The color goes back to white because the next fade-in is a From toward the current
		// color. Left clear, the finger would stay invisible.
		finger.color = Color.white;
	}
	
	/// <summary>
	/// The ape is swapped for the monkey, and outMonkey slides to x 16 over 1s.
	/// </summary>
	private void apeScaleFinish()
	{
		// monkey is available
		ape.gameObject.SetActive(false);
		monkey.gameObject.SetActive(true);
		outMonkey.gameObject.SetActive(true);
		// tween monkey move away
		HOTween.To(outMonkey.transform, 1f, tweenSeven);
	}
	#endregion
	
	#region Monkey Move Away
	private void outMonkeyComplete()
	{
		// The finger drops 30 units below its original spot over 0.5s. After a 0.25s delay it
		// fades over 1s, then fingerFadeOutCompleteTwo runs.
		outMonkey.Play("MonkeyIdle");
		// finger appears
		finger.gameObject.SetActive(true);
		// finger move
		HOTween.To(finger.transform, 0.5f, tweenEight);
		// finger fadeout
		HOTween.To(finger, 1f, tweenNine);
	}
	
	private void fingerFadeOutCompleteTwo()
	{
		monkey.Play("MonkeyOpen");
		// Assigning this replaces any earlier handler, so MonkeyOpen ending leads into the door
		// step.
		monkey.AnimationCompleted = monkeyDoorOpenComplete;
		// reset finger
		finger.transform.localPosition = fingerOriginalPos;
		// finger disappear
		finger.gameObject.SetActive(false);
		// Restores full color so the finger's next From fade-in has a visible target.
		finger.color = Color.white;
	}
	#endregion
	
	#region Monkey Door Open
	private void monkeyDoorOpenComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip id)
	{
		monkey.Play("MonkeyIdle");
		door.Play("Door1Open");
		// When Door1Open finishes, doorOpenComplete raises the wall again.
		door.AnimationCompleted = doorOpenComplete;
	}
	#endregion
	
	#region Monkey Walk Away
	private void doorOpenComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip id)
	{
		// The wall is raised only while it sits below y 0, as it does at -24 after tweenOne. Once
		// tweenTen has lifted it to 112, a repeat callback does nothing.
		if (wall.transform.localPosition.y < 0) 
		{
			// tweenTen's OnStart sets the monkey walking during the 2s rise to y 112. outMonkey
			// moves to (16, 112) over 1s.
			HOTween.To(wall.transform, 2f, tweenTen);
			HOTween.To(outMonkey.transform, 1f, tweenEleven);
		}
	}
	
	private void monkeyStartWalk()
	{
		monkey.Play("MonkeyWalk");
	}
	
	private void wallMoveUpStepTwoComplete()
	{
		// monkey stop
		monkey.Play("MonkeyIdle");
		door.Play("Door1Idle");
		// tick
		tick.gameObject.SetActive(true);
		// Tick grows to 1.3 over 0.4s, then tweenThirteen shrinks it back to 1 over 0.2s.
		HOTween.To(tick.transform, 0.4f, tweenTwelve);
	}
	#endregion
	
	#region Complete
	/// <summary>
	/// The tick shrinks while everything else resets. Full ClipRects and zeroed heights let
	/// FixedUpdate clip from scratch on the next pass.
	/// </summary>
	private void tickOneComplete()
	{
		HOTween.To(tick.transform, 0.2f, tweenThirteen);
		// reset wall
		wall.transform.localPosition = wallOriginalPos;
		foreach (tk2dClippedSprite wallSprite in allWall) {
			wallSprite.ClipRect = new Rect(0f, 0f, 1f, 1f);
		}
		height = 0f;
		// reset outMonkey
		outMonkey.transform.localPosition = outMonkeyOriginalPos;
		outMonkey.gameObject.SetActive(false);
		outMonkey.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0f, 0f, 1f, 1f);
		outMonkeyHeight = 0f;
		// The visuals reset after 1s, and the wall chain restarts 1s after that.
		Invoke("reset", 1f);
	}
	#endregion
	
	#region Reset
	private void reset()
	{
		tick.gameObject.SetActive(false);
		ape.gameObject.SetActive(true);
		monkey.gameObject.SetActive(false);
		if (!readyToExit) readyToExit = true;
		Invoke("wallMoveUpOne", 1f);
	}
	#endregion

	#region Exit Function
	private void exit(GameObject controller)
	{
		// Before the first reset this does nothing. Afterwards SendMessage calls gameBegin on the
		// controller, and this tutorial is hidden.
		if (readyToExit)
		{
			controller.SendMessage("gameBegin");
			gameObject.SetActive(false);
		}
	}
	#endregion

	#region Clip By Y coordinates
	private void Update()
	{}
	
	private void FixedUpdate()
	{
		// Once the wall passes y 68 on its way to 112, height falls by 1.1 per second until it is
		// no longer above -1. At a 0.02s step that takes 46 steps, ending near -1.012, because the
		// check comes before the subtraction.
		if (wall.transform.localPosition.y >= 68) {
			if (height > -1) height -= Time.deltaTime * 1.1f;
			foreach (tk2dClippedSprite wallSprite in allWall) {
				wallSprite.ClipRect = new Rect(0f, height, 1f, 1f);
			}
		}

		// outMonkey reaches y 65 while tweenEleven carries it up to 112, and is clipped the same
		// way.
		if (outMonkey.transform.localPosition.y >= 65) 
		{
			if (outMonkeyHeight > -1) outMonkeyHeight -= Time.deltaTime * 1.1f;
			outMonkey.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0f, outMonkeyHeight, 1f, 1f);
		}
	}
	#endregion
	
	#region On Disable
	private void OnDisable()
	{
		// Cancelling pending Invoke calls stops a disabled tutorial from restarting its wall chain
		// or hand loop.
		CancelInvoke();
	}
	#endregion
}
