/*
 * Runs the idle animations of the title screen with HOTween. Characters bob, waves bob and
 * stretch, middle clouds drift, and the title light pulses in scale while Update turns it. Each
 * bobbing tween runs six yoyo loops; its OnComplete callback then builds a new tween with fresh
 * random values from the transform's current state. The two top clouds cross the screen in the
 * direction stored in leftRight, and on arrival they are placed at a random edge and sent off
 * again.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;

public class titleScreenAnimationController : MonoBehaviour {

    public Transform monkey;
    public Transform ape;
    public Transform apeMan;
    public Transform human;
    public Transform wave1;
    public Transform wave2;
    public Transform wave3;
    public Transform wave4;
    public Transform titleLight;
    public Transform leftTopCloud;
    public Transform rightTopCloud;
    public Transform leftPoint;
    public Transform rightPoint;
    public Transform middleCloud;
    public Transform middleLeftCloud;
    public Transform middleRightCloud;

    /// <summary>
    /// Start overwrites this with 0 or 1, because the integer Random.Range excludes its maximum.
    /// With 0 the top clouds move toward positive x, and with 1 they move toward negative x.
    /// </summary>
    public int leftRight = -1;

    // Use this for initialization
    void Start () {
        tweenCharacter(monkey);
        tweenCharacter(ape);
        tweenCharacter(apeMan);
        tweenCharacter(human);

        tweenWave(wave1);
        tweenWave(wave2);
        tweenWave(wave3);
        tweenWave(wave4);

        tweenMiddleCloud(middleCloud);
        tweenMiddleCloud(middleLeftCloud);
        tweenMiddleCloud(middleRightCloud);

        HOTween.To(titleLight, 3f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.1f, 1.1f)).Ease(EaseType.Linear).Loops(-1, LoopType.Yoyo));

        // The start x is random across the ±640 travel span, and y is jittered by up to 20 units
        // from its current value.
        leftTopCloud.transform.position = new Vector3(Random.Range(-640f, 640f), leftTopCloud.position.y + Random.Range(-20f, 20f), leftTopCloud.position.z);
        leftRight = Random.Range(0, 2);
        switch (leftRight)
        {
            case 0:
                // With SpeedBased, HOTween reads the first number as speed, in units per second,
                // instead of duration. The crossing time therefore depends on how far the cloud
                // starts from its target.
                HOTween.To(leftTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(640f, leftTopCloud.transform.position.y, leftTopCloud.transform.position.z)).SpeedBased().OnComplete(leftCloudTravelFinished));
                break;
            case 1:
                HOTween.To(leftTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(-640f, leftTopCloud.transform.position.y, leftTopCloud.transform.position.z)).SpeedBased().OnComplete(leftCloudTravelFinished));
                break;
        }

        rightTopCloud.transform.position = new Vector3(Random.Range(-600f, 600f), rightTopCloud.position.y + Random.Range(-20f, 20f), rightTopCloud.position.z);
        // The right cloud reuses the leftRight value drawn for the left cloud, so both clouds
        // travel the same way.
        switch (leftRight)
        {
            case 0:
                HOTween.To(rightTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(600f, rightTopCloud.transform.position.y, rightTopCloud.transform.position.z)).SpeedBased().OnComplete(rightCloudTravelFinished));
                break;
            case 1:
                HOTween.To(rightTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(-600f, rightTopCloud.transform.position.y, rightTopCloud.transform.position.z)).SpeedBased().OnComplete(rightCloudTravelFinished));
                break;
        }
    }

    void tweenMiddleCloud(Transform thisObj)
    {
        // With six yoyo loops the cloud ends back where it started. The next call then measures
        // its 10–15 unit rise from the same base instead of drifting upward.
        HOTween.To(thisObj, Random.Range(3f, 5f), new TweenParms().Prop("position", new Vector3(thisObj.position.x, thisObj.position.y + Random.Range(10f, 15f), thisObj.position.z)).SpeedBased().Ease(EaseType.EaseInOutSine).Loops(6, LoopType.Yoyo).OnComplete(tweenMiddleCloudFinish, thisObj));
    }

    void tweenMiddleCloudFinish(TweenEvent e)
    {
        // e.parms carries the transform handed to OnComplete, so one callback serves all three
        // middle clouds.
        if (e.parms != null)
        {
            tweenMiddleCloud(e.parms[0] as Transform);
        }
    }

    void rightCloudTravelFinished()
    {
        switch (Random.Range(0, 2))
        {
            case 0:
                // The new y is offset from the current y, so each restart can move the cloud by up
                // to 20 more units vertically.
                rightTopCloud.transform.position = new Vector3(-600f, rightTopCloud.position.y + Random.Range(-20f, 20f), rightTopCloud.position.z);
                break;
            case 1:
                rightTopCloud.transform.position = new Vector3(600f, rightTopCloud.position.y + Random.Range(-20f, 20f), rightTopCloud.position.z);
                break;
        }

        switch (leftRight)
        {
            case 0:
                HOTween.To(rightTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(600f, rightTopCloud.transform.position.y, rightTopCloud.transform.position.z)).SpeedBased().OnComplete(rightCloudTravelFinished));
                break;
            case 1:
                HOTween.To(rightTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(-600f, rightTopCloud.transform.position.y, rightTopCloud.transform.position.z)).SpeedBased().OnComplete(rightCloudTravelFinished));
                break;
        }
    }

    void leftCloudTravelFinished()
    {
        switch (Random.Range(0, 2))
        {
            case 0:
                leftTopCloud.transform.position = new Vector3(-640f, leftTopCloud.position.y + Random.Range(-20f, 20f), leftTopCloud.position.z);
                break;
            case 1:
                leftTopCloud.transform.position = new Vector3(640f, leftTopCloud.position.y + Random.Range(-20f, 20f), leftTopCloud.position.z);
                break;
        }

        switch (leftRight)
        {
            case 0:
                HOTween.To(leftTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(640f, leftTopCloud.transform.position.y, leftTopCloud.transform.position.z)).SpeedBased().OnComplete(leftCloudTravelFinished));
                break;
            case 1:
                HOTween.To(leftTopCloud.transform, Random.Range(7f, 15f), new TweenParms().Prop("position", new Vector3(-640f, leftTopCloud.transform.position.y, leftTopCloud.transform.position.z)).SpeedBased().OnComplete(leftCloudTravelFinished));
                break;
        }
    }

	// Update is called once per frame
	void Update () {
        // Rotate takes degrees, so this turns the light about its z axis by 1 degree per second.
        titleLight.Rotate(Vector3.forward * Time.deltaTime);
    }

    void tweenWave(Transform thisWave)
    {
        // The scale target multiplies the current localScale by 1–1.5 on each axis. Because six
        // yoyo loops end at the start values, position and scale return to their base before
        // waveCompleteSix draws new targets.
        HOTween.To(thisWave, Random.Range(3f, 5f), new TweenParms().Prop("localPosition", new Vector3(thisWave.localPosition.x + Random.Range(-10f, 10f), thisWave.localPosition.y - Random.Range(10f, 20f), thisWave.localPosition.z)).Prop("localScale", Vector3.Scale(thisWave.localScale, new Vector3(Random.Range(1f, 1.5f), Random.Range(1f, 1.5f), Random.Range(1f, 1.5f)))).Ease(EaseType.EaseInOutSine).Loops(6, LoopType.Yoyo).OnComplete(waveCompleteSix, thisWave));
    }

    void tweenCharacter(Transform thisObj)
    {
        HOTween.To(thisObj, Random.Range(3f, 5f), new TweenParms().Prop("localPosition", new Vector3(thisObj.localPosition.x, thisObj.localPosition.y - Random.Range(10f, 20f), thisObj.localPosition.z)).Ease(EaseType.EaseInOutSine).Loops(6, LoopType.Yoyo).OnComplete(completeSix, thisObj));
    }

    void waveCompleteSix(TweenEvent e)
    {
        if (e.parms != null)
        {
            // This rebuilds the same tween as tweenWave for the transform carried in e.parms, and
            // it chains to itself again when finished.
            HOTween.To(e.parms[0] as Transform, Random.Range(3f, 5f), new TweenParms().Prop("localPosition", new Vector3((e.parms[0] as Transform).localPosition.x + Random.Range(-10f, 10f), (e.parms[0] as Transform).localPosition.y - Random.Range(10f, 20f), (e.parms[0] as Transform).localPosition.z)).Prop("localScale", Vector3.Scale((e.parms[0] as Transform).localScale, new Vector3(Random.Range(1f, 1.5f), Random.Range(1f, 1.5f), Random.Range(1f, 1.5f))))
                .Ease(EaseType.EaseInOutSine).Loops(6, LoopType.Yoyo)
                .OnComplete(waveCompleteSix, e.parms[0] as Transform));
        }
    }

    void completeSix(TweenEvent e)
    {
        if (e.parms != null)
        {
            // This rebuilds tweenCharacter's vertical bob, 10–20 units down from the current local
            // position, and it chains to itself again when finished.
            HOTween.To(e.parms[0] as Transform, Random.Range(3f, 5f), new TweenParms().Prop("localPosition", new Vector3((e.parms[0] as Transform).localPosition.x, (e.parms[0] as Transform).localPosition.y - Random.Range(10f, 20f), (e.parms[0] as Transform).localPosition.z))
                .Ease(EaseType.EaseInOutSine).Loops(6, LoopType.Yoyo)
                .OnComplete(completeSix, e.parms[0] as Transform));
        }
    }
}
