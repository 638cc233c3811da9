/*
 * Runs scenes in stepped game time and checks animated pieces: tutorials that loop and can only be
 * left after a full cycle, merge smoke that removes itself, drifting décor and a treasure key sign
 * that fills and then goes. One shared helper drives both tutorials through the same sequence of
 * exit messages and tick-visibility checks.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Takes the tutorial's message that play may begin.
public class BeginProbe : MonoBehaviour
{
	/// <summary>
	/// Counts gameBegin messages; the tutorial helper expects 0 until the final exit and exactly 1
	/// after it.
	/// </summary>
	public int begun;

	/// <summary>
	/// Private and called nowhere in this code, so only dispatch by name, such as SendMessage, can
	/// reach it.
	/// </summary>
	void gameBegin()
	{
		begun++;
	}
}

public class AnimationTests : GameTest
{
	/// <summary>
	/// build creates the tutorial under a "Panel" object and tick returns the tutorial's tick
	/// object. The checks: an exit before the tick shows is ignored, an exit while the first tick
	/// shows is also ignored, and only after the tick hides and shows again does exit close the
	/// tutorial and begin play.
	/// </summary>
	static void LoopsAndExitsOnlyAfterAFullCycle(Func<Transform, MonoBehaviour> build, Func<MonoBehaviour, GameObject> tick)
	{
		MonoBehaviour tutorial = null;
		BeginProbe controller = null;
		// The factory fills the captured locals, so they are set only once Open has run it.
		Engine.RegisterScene("Tutorial", () => {
			controller = new GameObject("Controller").AddComponent<BeginProbe>();
			tutorial = build(Scenes.Go("Panel", null, Vector3.zero).transform);
		});
		Open("Tutorial");
		Engine.Run(2);
		tutorial.SendMessage("exit", controller.gameObject);
		Assert.True(tutorial.gameObject.activeSelf);
		Assert.True(Host.RunUntil(() => tick(tutorial).activeSelf, 15));
		tutorial.SendMessage("exit", controller.gameObject);
		Assert.True(tutorial.gameObject.activeSelf);
		// The tick must go off and come back, which completes one full cycle, before the next exit
		// counts.
		Assert.True(Host.RunUntil(() => !tick(tutorial).activeSelf, 2));
		Assert.True(Host.RunUntil(() => tick(tutorial).activeSelf, 15));
		Assert.Equal(0, controller.begun);
		tutorial.SendMessage("exit", controller.gameObject);
		Assert.False(tutorial.gameObject.activeSelf);
		Assert.Equal(1, controller.begun);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TutorialOneLoopsAndExitsOnlyAfterAFullCycle()
	{
		LoopsAndExitsOnlyAfterAFullCycle(Scenes.TutorialOne, t => ((TutorialOneScript)t).tick);
	}

	[Fact]
	public void TutorialTwoLoopsAndExitsOnlyAfterAFullCycle()
	{
		LoopsAndExitsOnlyAfterAFullCycle(Pieces.TutorialTwo, t => ((TutorialTwoScript)t).tick);
	}

	[Fact]
	public void MergeSmokeRemovesItselfWhenItsParticlesStop()
	{
		Pieces.Play(map => {
			Scenes.Put(loadResource.monkey, 2, 3);
			Scenes.Put(loadResource.monkey, 4, 3);
		});
		// Drags along row 3 between the monkeys at columns 2 and 4.
		Host.Drag(Host.Row(3, 2, 4));
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<SmokeScript>() != null, 3));
		// Still present 0.8 after it appeared but gone 0.3 later, which brackets when its
		// particles stop.
		Engine.Run(0.8f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<SmokeScript>());
		Engine.Run(0.3f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<SmokeScript>());
	}

	[Fact]
	public void FlowingAndWaveKeepDrifting()
	{
		// A fixed seed makes the random drift repeat from run to run.
		Engine.SetSeed(3);
		RectTransform cloud = null;
		Transform wave = null;
		Engine.RegisterScene("Decor", () => {
			cloud = Scenes.Ui("Cloud", null).GetComponent<RectTransform>();
			cloud.gameObject.AddComponent<flowing>();
			wave = Scenes.Go("Wave", null, Vector3.zero).transform;
			wave.gameObject.AddComponent<levelSelectionWave>();
		});
		Open("Decor");
		// Per 30 s window: how far the cloud drifted down, the wave's largest x scale, its rise span and top.
		var spans = Enumerable.Range(0, 3).Select(w => {
			// low starts at 0, so it records how far the cloud sank below the start; scale starts
			// at 1, so only growth counts.
			float low = 0, scale = 1, waveLow = float.MaxValue, waveHigh = float.MinValue;
			// Per the 30 s window above, 1500 steps means 0.02 s a step.
			for(int i = 0; i < 1500; i++)
			{
				Engine.Step();
				low = Math.Min(low, cloud.anchoredPosition.y);
				scale = Math.Max(scale, wave.localScale.x);
				waveLow = Math.Min(waveLow, wave.position.y);
				waveHigh = Math.Max(waveHigh, wave.position.y);
			}
			return (low, scale, rise: waveHigh - waveLow, high: waveHigh);
		}).ToArray();
		Assert.InRange(spans[0].low, -20f, -10f);
		Assert.InRange(spans[0].scale, 1.1f, 1.4f);
		// The third window drifts as far as the first, so the drift keeps repeating instead of
		// stopping.
		Assert.InRange(spans[2].low, -20f, -10f);
		Assert.True(spans[0].rise >= 10f);
		// An odd loop count ends a phase raised; the next still rises from the start height.
		Assert.True(spans[2].rise > 1f && spans[2].high <= 20f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TreasureKeySignFillsInFourSecondsThenGoes()
	{
		NewCharacter monkey = null;
		Pieces.Play(map => {
			monkey = Scenes.Put(loadResource.monkey, 2, 3);
			Pieces.Treasure(4, 3, 6, 3);
		});
		Host.Drag(Host.Row(3, 2, 4));
		Assert.True(Host.RunUntil(() => monkey.transform.Find("Key") != null, 3));
		TreasureKeySign sign = monkey.transform.Find("Key").GetComponent<TreasureKeySign>();
		Engine.Run(2);
		Assert.InRange(sign.bar.localScale.x, 0.45f, 0.55f);
		Engine.Run(2.1f);
		// A destroyed Unity object compares equal to null through Unity's == overload, while
		// Assert.Null would check the raw reference.
		Assert.True(sign == null);
		Assert.Null(monkey.transform.Find("Key"));
	}
}
