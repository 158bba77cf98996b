/*
 * Runs Intro until MainMenu loads, then checks the prefs file and its Version key, and after five
 * more frames that the first GUI is active, the second is not, and no errors were logged.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Boot: splash, save, main menu.</summary>
public class BootTests : GameTest
{
	[Fact]
	public void IntroShowsSplashSavesAndLoadsMainMenu()
	{
		Scenes.Load("Intro");
		RunUntil(() => Application.loadedLevelName == "MainMenu");
		Assert.True(File.Exists(Path.Combine(DataDir, "playerprefs.json")));
		Assert.True(EncryptedPlayerPrefs.HasKey("Version"));
		Engine.Step(5);
		Assert.True(GUIManager.Instance.GUIs[0].activeInHierarchy);
		Assert.False(GUIManager.Instance.GUIs[1].activeInHierarchy);
		Assert.Empty(Engine.Errors);
	}
}
