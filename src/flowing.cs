/*
 * Bobs a UI element down by a random 10 to 20 units and back, forever, with each round re-rolled.
 */
using UnityEngine;
using Holoville.HOTween;

public class flowing : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Six yoyo loops of 3 to 5 s end where they began, so completeSix starts the next round
		// from the original position and no drift builds up.
		HOTween.To(transform.GetComponent<RectTransform>(),Random.Range(3f,5f),new TweenParms()
		           .Prop("anchoredPosition",new Vector2(transform.GetComponent<RectTransform>().anchoredPosition.x,transform.GetComponent<RectTransform>().anchoredPosition.y - Random.Range(10f,20f)))
		           .Ease(EaseType.EaseInOutSine)
		           .Loops(6,LoopType.Yoyo)
		           .OnComplete(completeSix));
	}
	
	// Update is called once per frame
	void Update () {
	}

	void completeSix() {
		HOTween.To(transform.GetComponent<RectTransform>(),Random.Range(3f,5f),new TweenParms()
		           .Prop("anchoredPosition",new Vector2(transform.GetComponent<RectTransform>().anchoredPosition.x,transform.GetComponent<RectTransform>().anchoredPosition.y - Random.Range(10f,20f)))
		           .Ease(EaseType.EaseInOutSine)
		           .Loops(6, LoopType.Yoyo)
		           .OnComplete(completeSix));
	}
}
