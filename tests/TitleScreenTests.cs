using UnityEngine;
using Xunit;

public class TitleScreenTests : GameTest
{
	[Fact]
	public void StartGamePixelatesThenLoadsIslandSelection()
	{
		Open("titleScreen");
		Host.Click("TitleGroup/Start");
		Engine.Run(0.26f);
		int midway = Scenes.title.simplePixelizer.pixelize;
		Assert.InRange(midway, 4, 7);
		Engine.Run(0.3f);
		Assert.Equal("IslandSelection", Application.loadedLevelName);
	}
}
