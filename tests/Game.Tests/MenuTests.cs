/*
 * Drives the main menu scene frame by frame: a scene is loaded and stepped, buttons are tapped,
 * and the engine runs long enough for the GUIManager's fade-and-swap between screens. MenuTest
 * gives the shared steps, which are loading, tapping with a 0.8-second wait, and finding a
 * GUIManager screen by name. The tests then check active flags, collider states, sprite names,
 * DataManager fields and Logs. DataManager.Instance carries choices across screens, and a reset on
 * DataDir reloads what the last save kept. Every test ends by asserting that Engine.Errors is
 * empty.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The main menu scene put in, and taps that reach only what NGUI's raycast would hit.</summary>
public abstract class MenuTest : GameTest
{
	/// <summary>Puts in the main menu scene and runs its first frames.</summary>
	protected static void LoadMainMenu()
	{
		Scenes.Load("MainMenu");
		// Two frames let the scene's startup run before any tap; a test that must set a
		// DataManager flag between load and startup loads and steps by hand instead.
		Engine.Step(2);
	}

	/// <summary>Taps, then runs the GUIManager's exchange (fade out, swap, fade in, controls on).</summary>
	protected static void TapAndWait(GameObject button)
	{
		Tap(button);
		// The fade is opaque by 0.2 s and gone by 0.75 s (0.2 + 0.55 in the first test), so 0.8 s
		// ends with the new screen's controls on.
		Engine.Run(0.8f);
	}

	/// <summary>The GUIManager's screen of that name.</summary>
	protected static GameObject Gui(string name)
	{
		// Array.Find gives null when no screen has that name, so a wrong name fails at the
		// caller's member access.
		return Array.Find(GUIManager.Instance.GUIs, g => g.name == name);
	}
}

/// <summary>Main menu, settings, credits, level map, the GUI fades and the loading screen.</summary>
public class MenuTests : MenuTest
{
	[Fact]
	public void MainMenuButtonsOpenEachScreenAndBackReturns()
	{
		Scenes.Load("MainMenu");
		// Taken right after the load, because FindWithTag finds only active objects and the fade
		// is later switched off.
		GameObject fade = GameObject.FindWithTag("Fade");
		Engine.Step(2);
		MainMenuViewController menu = Find<MainMenuViewController>();
		MapViewController map = Gui("Map GUI").GetComponent<MapViewController>();
		Tap(menu.CampaignButton);
		// Once one menu button is tapped, the other buttons' colliders are off, so a second tap
		// cannot start another exchange during the fade.
		Assert.False(menu.SurvivalButton.GetComponent<Collider>().enabled);
		Engine.Run(0.2f);
		// At 0.2 s the fade is fully opaque and the screens have already been swapped under it.
		Assert.Equal(1f, fade.GetComponent<tk2dSprite>().color.a);
		Assert.True(map.gameObject.activeSelf);
		Assert.False(Gui("Main menu").activeSelf);
		Engine.Run(0.55f);
		Assert.False(fade.activeSelf);
		Assert.True(map.BackButton.GetComponent<Collider>().enabled);
		Assert.False(DataManager.Instance.SelectedSurvival);
		Assert.Equal("Campaign title", map.MapTitle.spriteName);
		TapAndWait(map.BackButton);
		TapAndWait(menu.SurvivalButton);
		Assert.True(DataManager.Instance.SelectedSurvival);
		Assert.Equal("Survival title", map.MapTitle.spriteName);
		TapAndWait(map.BackButton);

		TapAndWait(menu.OptionsButton);
		Assert.True(Gui("Settings GUI").activeSelf);
		TapAndWait(Gui("Settings GUI").GetComponent<SettingsViewController>().BackButton);
		TapAndWait(menu.CreditsButton);
		CreditsViewController credits = Find<CreditsViewController>();
		Assert.Equal("Foot", credits.ARDust.transform.parent.name);
		Assert.False(Gui("Main menu").activeSelf);
		TapAndWait(credits.BackButton);
		Assert.False(Gui("Credits").activeSelf);
		Assert.True(Gui("Main menu").activeSelf);

		// These two buttons open no screen, so there is no wait; each one only leaves a Social
		// line in Logs.
		Tap(menu.LeaderboardButton);
		Tap(menu.AchievementsButton);
		Assert.Contains("Social: leaderboard UI shown", Logs);
		Assert.Contains("Social: achievements UI shown", Logs);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MenuLightningStrikesWhileTheMenuIsUpOnly()
	{
		LoadMainMenu();
		MainMenuLightningControl lightning = Find<MainMenuLightningControl>();
		GameObject sprite = lightning.LightningSprite.gameObject;
		Assert.False(sprite.activeSelf);
		// The first strike is expected within 5.1 s; the sprite then runs from Lightning00 to
		// Lightning02 and the screen flashes before the sprite hides.
		RunUntil(() => sprite.activeSelf, 5.1f);
		Assert.Equal("Lightning00", lightning.LightningSprite.spriteName);
		RunUntil(() => lightning.LightningScreen.activeSelf, 0.1f);
		RunUntil(() => lightning.LightningSprite.spriteName == "Lightning02", 0.2f);
		RunUntil(() => !sprite.activeSelf, 0.1f);
		TapAndWait(Find<MainMenuViewController>().CampaignButton);
		// The blank name is a marker: if no strike comes in 6 s (longer than the 5.1 s first wait)
		// after leaving the menu, it stays blank.
		lightning.LightningSprite.spriteName = "";
		Engine.Run(6f);
		Assert.Equal("", lightning.LightningSprite.spriteName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SettingsCheckboxesChangeWhatTheNextSaveKeeps()
	{
		LoadMainMenu();
		TapAndWait(Find<MainMenuViewController>().OptionsButton);
		SettingsViewController settings = Find<SettingsViewController>();
		GameObject[] boxes = { settings.MusicCheckbox, settings.SoundCheckbox, settings.IntroCheckbox, settings.CloudCheckbox, settings.WeaponCheckbox };
		Assert.All(boxes, b => Assert.True(b.GetComponent<UICheckbox>().isChecked));
		// On the first run only the menu music is playing.
		Assert.Single(AudioController.GetPlayingAudioObjects());
		foreach (GameObject box in boxes)
		{
			Tap(box);
		}
		Engine.Step();
		DataManager data = DataManager.Instance;
		// Tapping all five checked boxes turns every setting off in DataManager after one frame.
		Assert.False(data.MusicOn || data.SoundOn || data.PlayIntro || data.CloudSync || data.AutoWeapon);
		Assert.Empty(AudioController.GetPlayingAudioObjects());
		Assert.Equal(0f, AudioController.GetCategory("Weapons").Volume);

		// The quit message saves, and the reset on the same DataDir starts again as the next
		// launch would, reading that save.
		Engine.SendToAll("OnApplicationQuit");
		Engine.Reset(DataDir);
		LoadMainMenu();
		data = DataManager.Instance;
		Assert.False(data.MusicOn || data.SoundOn || data.PlayIntro || data.CloudSync || data.AutoWeapon);
		Assert.Empty(AudioController.GetPlayingAudioObjects());
		TapAndWait(Find<MainMenuViewController>().OptionsButton);
		settings = Find<SettingsViewController>();
		Assert.False(settings.MusicCheckbox.GetComponent<UICheckbox>().isChecked);
		Tap(settings.MusicCheckbox);
		Assert.True(DataManager.Instance.MusicOn);
		Assert.Single(AudioController.GetPlayingAudioObjects());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MapPicksAnUnlockedLevelNotALockedOne()
	{
		LoadMainMenu();
		// This is set before the map opens so that the map reads two as the highest unlocked
		// level.
		DataManager.Instance.MaxLevelUnlocked = 2;
		Tap(Find<MainMenuViewController>().CampaignButton);
		MapViewController map = Gui("Map GUI").GetComponent<MapViewController>();
		RunUntil(() => map.gameObject.activeSelf);
		Engine.Step(3);
		UILabel title = map.LevelName.GetComponent<UILabel>();
		// The argument order asserts that "VAMPTASIA" starts with the label's text; together with
		// NotEqual, this means the name is still being typed out.
		Assert.StartsWith(title.text, "VAMPTASIA");
		Assert.NotEqual("VAMPTASIA", title.text);
		Engine.Run(1f);
		Assert.Equal("VAMPTASIA", title.text);
		Assert.Equal(2, DataManager.Instance.LastLevelPlayed);
		Assert.Equal(0f, map.LevelLocks[2].GetComponent<UIPanel>().alpha);
		Assert.Equal(1f, map.LevelLocks[3].GetComponent<UIPanel>().alpha);

		Tap(map.LevelSelectors[1]);
		Engine.Run(1f);
		Assert.Equal(1, DataManager.Instance.LastLevelPlayed);
		Assert.Equal("DOWNTOWN", title.text);
		Assert.Equal(1f, map.LevelSelectors[1].GetComponentInChildren<UIPanel>().alpha);
		Assert.Equal(0f, map.LevelSelectors[2].GetComponentInChildren<UIPanel>().alpha);

		// Level 5 is locked: its lock shakes, and both the chosen level and the title stay as they
		// were.
		Tap(map.LevelSelectors[5]);
		Assert.True(map.LevelLocks[5].GetComponentInChildren<Animation>().IsPlaying("Lock shake"));
		Engine.Run(1f);
		Assert.Equal(1, DataManager.Instance.LastLevelPlayed);
		Assert.Equal("DOWNTOWN", title.text);

		TapAndWait(map.ForwardButton);
		Assert.False(map.gameObject.activeSelf);
		Tap(Find<NewWarehouseViewController>().BackButton);
		Engine.Run(0.8f);
		Assert.True(map.gameObject.activeSelf);
		// After going back, the warehouse's Go button is left with its collider off.
		Assert.False(Find<NewWarehouseViewController>().GoButton.GetComponent<Collider>().enabled);
		TapAndWait(map.BackButton);
		Assert.True(Gui("Main menu").activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SubGuiStarterOpensTheMapWhenALevelSentThePlayerBack()
	{
		Scenes.Load("MainMenu");
		// This is set after the load but before the first frames, so the menu's startup opens the
		// map and clears the flag.
		DataManager.Instance.StartMainMenuInMap = true;
		Engine.Step(2);
		Assert.True(Gui("Map GUI").activeSelf);
		Assert.False(Gui("Main menu").activeSelf);
		Assert.False(DataManager.Instance.StartMainMenuInMap);
		Tap(Find<MapViewController>().LevelSelectors[0]);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MenuButtonGlowsWhilePressedAndThePanelGoesStaticAfter()
	{
		LoadMainMenu();
		GameObject button = Find<MainMenuViewController>().CampaignButton;
		UIFadeButton fade = button.GetComponent<UIFadeButton>();
		UIPanel panel = Gui("Main menu").GetComponent<UIPanel>();
		Assert.False(fade.tweenTarget.activeSelf);
		// OnPress is sent directly, pressing without a release, so the glow's state can be checked
		// while it is held.
		button.SendMessage("OnPress", true);
		Engine.Step();
		Assert.True(fade.tweenTarget.activeSelf);
		Assert.False(panel.widgetsAreStatic);
		Engine.Run(0.3f);
		Assert.Equal(1f, fade.tweenTarget.GetComponent<UIWidget>().alpha);
		// When the 0.3 s glow tween ends, the panel is made static again; each press or release
		// makes it non-static until the tween finishes.
		Assert.True(panel.widgetsAreStatic);
		button.SendMessage("OnPress", false);
		Engine.Step();
		Assert.False(panel.widgetsAreStatic);
		Engine.Run(0.3f);
		Assert.False(fade.tweenTarget.activeSelf);
		Assert.True(panel.widgetsAreStatic);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GoLoadsTheChosenLevelThroughTheLoadingScreen()
	{
		LoadMainMenu();
		TapAndWait(Find<MainMenuViewController>().CampaignButton);
		TapAndWait(Find<MapViewController>().ForwardButton);
		NewWarehouseViewController warehouse = Find<NewWarehouseViewController>();
		Tap(warehouse.GoButton);
		Assert.True(warehouse.LoadingUIIn.activeSelf);
		Assert.False(warehouse.BackButton.GetComponent<Collider>().enabled);
		// The loading scene loads first, then the level whose name was saved under LTL; the tip
		// shown there comes from DataManager.Tips.
		RunUntil(() => LevelsLoaded.Count == 1);
		Assert.Equal("levelLoader", LevelsLoaded[0]);
		Assert.Equal("level0.0", EncryptedPlayerPrefs.GetString("LTL"));
		UILabel tip = Find<LevelLoader>().TipText;
		string[] tips = DataManager.Instance.Tips;
		RunUntil(() => LevelsLoaded.Count == 2);
		Assert.Equal("level0.0", LevelsLoaded[1]);
		Assert.Contains(tip.text, tips);
		Assert.Contains("Successfully reported score", Logs);
		Assert.Empty(Engine.Errors);
	}
}
