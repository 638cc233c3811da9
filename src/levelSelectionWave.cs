using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Decorative wave. Each phase yoyo-loops 2 to 5 times, since the int Random.Range maximum is
/// exclusive. Each phase then chains into another, so it never stops.
/// </summary>
public class levelSelectionWave : MonoBehaviour {

	float startY;

	// Use this for initialization
	void Start () {
		startY = this.transform.position.y;
		HOTween.To (this.transform, Random.Range(3f, 5f), new TweenParms().Prop ("localScale", new Vector3 (1f*Random.Range(1.1f, 1.4f), 1f*Random.Range(1.1f, 1.3f), 1f)).Loops (Random.Range(2,6),LoopType.Yoyo).Ease(EaseType.EaseInOutSine).OnComplete(() => completeOnePhase()));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void completeOnePhase()
	{
		// The rise target is measured from the starting height, so a phase that ends raised does
		// not lift the next one further.
		HOTween.To (this.transform, Random.Range(3f, 5f), new TweenParms().Prop ("position", new Vector3 (this.transform.position.x, startY+Random.Range(10f, 20f), this.transform.position.z)).Prop ("localScale", new Vector3 (1f*Random.Range(1.1f, 1.2f), 1f, 1f)).Loops (Random.Range(2,6),LoopType.Yoyo).Ease(EaseType.EaseInOutSine).OnComplete(() => completeOnePhase()));
	}
}
