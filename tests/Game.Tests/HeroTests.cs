using UnityEngine;
using Xunit;

/// <summary>The hero in a level.</summary>
public class HeroTests : GameTest
{
	[Fact]
	public void HeroStandsInTheLevel()
	{
		Scenes.Level("level1.0");
		Engine.Step(60);
		Player hero = Find<Player>();
		Assert.Equal(WeaponName.Shotgun, hero.WeaponBeingUsed);
		Assert.True(hero.IsIdlingOrRunning());
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
		System.Console.WriteLine(string.Join("\n", Logs));
	}
}
