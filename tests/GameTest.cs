using System;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a fresh engine with the example's scenes and prefabs registered.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		Scenes.Register();
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	// Opens a scene as the player reaches it, and lets it start.
	protected static void Open(string scene)
	{
		Engine.LoadScene(scene);
		Engine.Step(2);
	}
}
