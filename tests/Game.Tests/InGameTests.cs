/*
 * Checks the in-game HUD, the pause and death menus, and the dialog and message boxes by building
 * a level root, setting HUD fields before it wakes, then tapping buttons and stepping game time.
 * Results are read from what the player would see: label text found by container tag, bar fill
 * amounts, panel alpha, Time.timeScale, and which menus are active. Tap refuses objects that are
 * inactive or whose collider is off, so a test also fails if a menu leaves a button it taps
 * unreachable. The box tests build their boxes alone, without a level.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>In the level: the HUD, the pause and death menus, the dialog and message boxes.</summary>
public class InGameTests : GameTest
{
	/// <summary>A level with its in-game GUI; setup sets the HUD's scene fields before the scene wakes.</summary>
	static InGameGUIViewController StartLevel(string level = "level1.0", Action<InGameGUIViewController> setup = null)
	{
		GameObject root = Scenes.LevelRoot(level);
		// The true argument finds the controller although its object is still inactive.
		InGameGUIViewController hud = root.GetComponentsInChildren<InGameGUIViewController>(true)[0];
		if (setup != null)
		{
			setup(hud);
		}
		// Activating only after setup means the HUD's own wake-up code sees the changed fields.
		Scenes.Activate(root);
		Engine.Step();
		return hud;
	}

	static float Bar(string tag)
	{
		return GameObject.FindWithTag(tag).GetComponent<UIFilledSprite>().fillAmount;
	}

	[Fact]
	public void HudRollsTheScoreCountsTimeAndShowsMultiplierAndDistance()
	{
		InGameGUIViewController hud = StartLevel("level1.0", h =>
		{
			// Timer and flag on, 65 s shown as 1:05, level end at x = 40.
			h.ShowTimer = h.ShowFlag = true;
			h.LevelTime = 65;
			h.EndX = 40f;
		});
		Assert.Equal("00000000", Label("ScoreContainer"));
		Assert.Equal("1:05", Label("TimerContainer"));
		hud.AddToMultiplier();
		// A multiplier of 2 applied to 150 points: 300 in all.
		hud.AddScore(150);
		Engine.Run(0.1f);
		// The score rolls up: after 0.1 s the label shows 100, not yet 300.
		Assert.Equal("00000100", Label("ScoreContainer"));
		Engine.Run(1f);
		Assert.Equal("00000300", Label("ScoreContainer"));
		Assert.Equal("x2", GameObject.FindWithTag("MultiplierContainer").GetComponentInChildren<UILabel>().text);
		// After 1.1 s one whole second has gone: 1:04.
		Assert.Equal("1:04", Label("TimerContainer"));
		// The distance left to x = 40, times 2.5, cut to an int and shown in four digits as yards;
		// a hero at x = 0 would give 0100 yd.
		Assert.Equal(((int)((40f - Find<Player>().Position.x) * 2.5f)).ToString("D4") + " yd.", Label("FlagContainer"));
		AssertNoErrors();
	}

	[Fact]
	public void PlayerSettersDriveTheBarsAndLevelUpPopsUpText()
	{
		InGameGUIViewController hud = StartLevel();
		Player player = Find<Player>();
		DataManager data = DataManager.Instance;
		player.Hit2Event(25);
		// 25 damage: the fill is the energy left over the maximum, and the temp bar matches right
		// away.
		Assert.Equal((data.PlayerMaxEnergy - 25f) / data.PlayerMaxEnergy, Bar("EnergyBar"), 3);
		Assert.Equal(Bar("EnergyBar"), Bar("TempEnergyBar"));
		player.XP = 10;
		// 10 XP fills a quarter of the bar.
		Assert.Equal(0.25f, Bar("XPBar"));
		int points = data.XPPointsAvailable;
		player.XP = 45;
		// 45 XP passes the level mark: the bar empties, one point is added and "LEVEL UP!"
		// appears.
		Assert.Equal(0f, Bar("XPBar"));
		Assert.Equal(points + 1, data.XPPointsAvailable);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(HUDText)), t => ((HUDText)t).list.Exists(e => e.text == "LEVEL UP!"));
		hud.ShowBossHealth();
		Assert.True(GameObject.FindWithTag("BossHealthBarContainer").animation.IsPlaying("BossHealthShow"));
		AssertNoErrors();
	}
	[Fact]
	public void PauseButtonStopsTheGameAndResumeGoesOn()
	{
		InGameGUIViewController hud = StartLevel("level1.0", h =>
		{
			h.ShowTimer = true;
			h.LevelTime = 65;
		});
		GameObject pauseButton = GameObject.FindWithTag("PauseButton");
		PauseMenuViewController menu = hud.PauseMenu.GetComponent<PauseMenuViewController>();
		Tap(pauseButton);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(hud.PauseMenu.activeSelf);
		// While paused, the pause button's collider is off so it cannot be tapped again.
		Assert.False(pauseButton.collider.enabled);
		Engine.Step(90);
		Assert.Equal(1f, menu.GetComponent<FadeScreen>().FadeSprite.GetComponent<tk2dSprite>().color.a);
		// Ninety frames at time scale 0 bring the fade sprite to full alpha while the timer stays
		// at 1:05.
		Assert.Equal("1:05", Label("TimerContainer"));
		Tap(menu.ResumeButton);
		Engine.Step(90);
		Assert.False(hud.PauseMenu.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(pauseButton.collider.enabled);
		Engine.Run(1f);
		// After resuming, a second of play takes the timer to 1:04.
		Assert.Equal("1:04", Label("TimerContainer"));
		AssertNoErrors();
	}

	[Fact]
	public void ComingBackToThePausedAppShowsThePauseMenu()
	{
		InGameGUIViewController hud = StartLevel();
		Engine.SendToAll("OnApplicationPause", true);
		Assert.False(hud.PauseMenu.activeSelf);
		Engine.SendToAll("OnApplicationPause", false);
		// Going into the background shows nothing; coming back shows the pause menu and stops
		// time.
		Assert.True(hud.PauseMenu.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		AssertNoErrors();
	}

	[Fact]
	public void PauseIsRefusedOnceTheHeroIsDeadOrALoadIsAboutToBegin()
	{
		InGameGUIViewController hud = StartLevel();
		hud.LoadingAboutToBegin();
		Click(GameObject.FindWithTag("PauseButton"));
		// Once a load is about to begin, pause is refused.
		Assert.False(hud.PauseMenu.activeSelf);
		// The same data folder, a fresh engine state and a new level for the second case.
		Engine.Reset(DataDir);
		hud = StartLevel();
		Find<Player>().Hit2Event(1000);
		Click(GameObject.FindWithTag("PauseButton"));
		Assert.False(hud.PauseMenu.activeSelf);
		// A dead hero cannot pause, and time keeps running.
		Assert.Equal(1f, Time.timeScale);
		AssertNoErrors();
	}

	[Fact]
	public void PauseMenuRestartPutsTheLevelBackAsItBegan()
	{
		InGameGUIViewController hud = StartLevel("level1.0", h =>
		{
			h.ShowTimer = true;
			h.LevelTime = 65;
		});
		Player player = Find<Player>();
		DataManager.Instance.Score = 700;
		player.Hit2Event(30);
		Engine.Run(2.1f);
		// Score, energy and time are all spent: 2.1 s leaves 1:03.
		Assert.Equal("1:03", Label("TimerContainer"));
		Tap(GameObject.FindWithTag("PauseButton"));
		Engine.Step(60);
		Tap(hud.PauseMenu.GetComponent<PauseMenuViewController>().RestartButton);
		Engine.Step(90);
		Assert.False(hud.PauseMenu.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		// Restart puts score, energy and timer back to their starting values.
		Assert.Equal(0, DataManager.Instance.Score);
		Assert.Equal("00000000", Label("ScoreContainer"));
		Assert.Equal(DataManager.Instance.PlayerMaxEnergy, player.Energy);
		Assert.Equal("1:05", Label("TimerContainer"));
		AssertNoErrors();
	}

	[Fact]
	public void TimeOutWearsTheHeroDownAndContinueGoesBackToTheLastCheckpoint()
	{
		InGameGUIViewController hud = StartLevel("level1.0", h =>
		{
			h.ShowTimer = true;
			// 2 s of level time.
			h.LevelTime = 2;
		});
		Player player = Find<Player>();
		float full = player.Energy;
		Engine.Run(2.4f);
		Assert.Equal("0:00", Label("TimerContainer"));
		// At 0:00 the hero loses 10 energy at once; his energy keeps falling until the death menu
		// shows.
		Assert.Equal(full - 10f, player.Energy);
		RunUntil(() => hud.DeathMenu.activeSelf, 30f);
		Assert.Equal(0f, player.Energy);
		DeathMenuViewController menu = hud.DeathMenu.GetComponent<DeathMenuViewController>();
		Engine.Run(2.5f);
		Tap(menu.ContinueButton);
		Engine.Run(0.5f);
		Assert.Equal(full, player.Energy);
		// Continue gives back full energy and the timer's 2 s.
		Assert.Equal("0:02", Label("TimerContainer"));
		Engine.Run(2f);
		Assert.False(hud.DeathMenu.activeSelf);
		// The attack button can be tapped again.
		Assert.True(GameObject.FindWithTag("AttackButton").collider.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void DeathMenuRestartPutsTheLevelBackAsItBegan()
	{
		InGameGUIViewController hud = StartLevel();
		Player player = Find<Player>();
		DataManager.Instance.Score = 700;
		player.Hit2Event(1000);
		RunUntil(() => hud.DeathMenu.activeSelf);
		Engine.Run(2.5f);
		Tap(hud.DeathMenu.GetComponent<DeathMenuViewController>().RestartButton);
		Engine.Run(3f);
		Assert.False(hud.DeathMenu.activeSelf);
		Assert.Equal(0, DataManager.Instance.Score);
		Assert.Equal(DataManager.Instance.PlayerMaxEnergy, player.Energy);
		AssertNoErrors();
	}

	[Theory]
	[InlineData("PauseMenu", "Replay", "level3.0")]
	[InlineData("PauseMenu", "Quit", "MainMenu")]
	[InlineData("DeathMenu", "Replay", "level3.0")]
	[InlineData("DeathMenu", "Quit", "MainMenu")]
	public void ReplayAndQuitSaveAndLoadTheirLevelThroughTheLoader(string menuTag, string button, string level)
	{
		// The loader only records names, so no scene is really loaded.
		Engine.SceneLoader = LevelsLoaded.Add;
		InGameGUIViewController hud = StartLevel();
		DataManager data = DataManager.Instance;
		// With last level 3, Replay is expected to ask for level3.0.
		data.LastLevelPlayed = 3;
		if (menuTag == "DeathMenu")
		{
			Find<Player>().Hit2Event(1000);
			RunUntil(() => hud.DeathMenu.activeSelf);
		}
		else
		{
			Tap(GameObject.FindWithTag("PauseButton"));
		}
		GameObject menu = GameObject.FindWithTag(menuTag);
		Engine.Step(60);
		Tap(menu.transform.Find("Buttons/" + button).gameObject);
		// After any button is tapped, Quit's collider is off, so a second tap cannot start another
		// load.
		Assert.False(menu.transform.Find("Buttons/Quit").collider.enabled);
		// Waits for a load or an error, so a script exception is reported by the check below
		// rather than as a timeout.
		RunUntil(() => LevelsLoaded.Count > 0 || Engine.Errors.Count > 0, 5f);
		AssertNoErrors();
		Assert.Equal("levelLoader", LevelsLoaded[0]);
		Assert.Equal(level, data.LevelToLoad);
		// Every choice goes through levelLoader first; the level to load next is kept in
		// DataManager and in encrypted prefs under LTL.
		Assert.Equal(level, EncryptedPlayerPrefs.GetString("LTL"));
		// Time runs again, even after the pause menu stopped it.
		Assert.Equal(1f, Time.timeScale);
		AssertNoErrors();
	}

	[Fact]
	public void DeathMenuDropsTheButtonsItDoesNotUseAndStacksTheRest()
	{
		// Replay is turned off before the scene wakes.
		InGameGUIViewController hud = StartLevel("level1.0", h => h.transform.root.Find("Death menu").GetComponent<DeathMenuViewController>().ActivateReplayLevel = false);
		DeathMenuViewController menu = hud.DeathMenu.GetComponent<DeathMenuViewController>();
		// The unused button is destroyed, so Unity's == reports it as null.
		Assert.True(menu.ReplayLevelButton == null);
		Assert.Equal(0f, menu.ButtonsPanel.localPosition.y);
		Assert.Equal(100f, menu.ContinueButton.transform.localPosition.y);
		Assert.Equal(0f, menu.RestartButton.transform.localPosition.y);
		// The three remaining buttons are spaced 100 apart around 0.
		Assert.Equal(-100f, menu.QuitButton.transform.localPosition.y);
		AssertNoErrors();
	}

	[Fact]
	public void SurvivalDeathMenuRecordsTheHighscoreAndTurnsTimeIntoCoins()
	{
		InGameGUIViewController hud = StartLevel("slevel1.0");
		DataManager data = DataManager.Instance;
		data.LastLevelPlayed = 1;
		data.Score = 5000;
		int coins = data.NumberOfCoins;
		Engine.Run(25.5f);
		// 25.5 s of play shows 0:25.
		Assert.Equal("0:25", Label("TimerContainer"));
		Find<Player>().Hit2Event(1000);
		RunUntil(() => hud.DeathMenu.activeSelf);
		DeathMenuSurvivalViewController menu = hud.DeathMenu.GetComponent<DeathMenuSurvivalViewController>();
		Assert.Equal("NEW HIGHSCORE!", menu.ScoreLabelLabel.text);
		Assert.Equal("00005000", menu.ScoreLabel.text);
		// 5000 is a new highscore, and 12 coins for the time alive are paid when the menu shows.
		Assert.Equal(coins + 12, data.NumberOfCoins);
		Engine.Run(2.5f);
		Assert.Equal("0012", menu.TimeCoinsLabel.text);
		Assert.Equal(0, hud.LevelTime);
		Tap(menu.RestartButton);
		Engine.Run(3f);
		Assert.False(hud.DeathMenu.activeSelf);
		// Restart neither pays the coins again nor takes them back.
		Assert.Equal(coins + 12, data.NumberOfCoins);
		data.Score = 100;
		Find<Player>().Hit2Event(1000);
		RunUntil(() => hud.DeathMenu.activeSelf);
		Assert.Equal("SCORE", menu.ScoreLabelLabel.text);
		// The lower score shows SCORE and the stored 5000 as the highscore.
		Assert.Equal("00005000", menu.HighscoreLabel.text);
		Assert.True(menu.HighscoreContainer.activeSelf);
		AssertNoErrors();
	}

	[Fact]
	public void MultiplierScalesScoreAndFallsBackToOneAfterItsTimeOut()
	{
		InGameGUIViewController hud = StartLevel();
		UILabel label = GameObject.FindWithTag("MultiplierContainer").GetComponentInChildren<UILabel>();
		hud.AddToMultiplier();
		hud.AddToMultiplier();
		hud.AddScore(10);
		Assert.Equal(30, DataManager.Instance.Score);
		// Two raises make x3, so 10 points score 30.
		Assert.Equal("x3", label.text);
		Engine.Step();
		Assert.True(GameObject.FindWithTag("MultiplierContainer").animation.IsPlaying("Multiplier1DigitIn"));
		Engine.Run(EnemyManagementSystem.Instance.GetMultiplierTimeOut() + 0.5f);
		// Half a second past GetMultiplierTimeOut the multiplier is still 3; it drops back to 1
		// only later.
		Assert.Equal(3, EnemyManagementSystem.Instance.EnemyMultiplier);
		RunUntil(() => EnemyManagementSystem.Instance.EnemyMultiplier == 1, 10f);
		Assert.False(label.enabled);
		Assert.True(GameObject.FindWithTag("MultiplierContainer").animation.IsPlaying("Multiplier1DigitOut"));
		AssertNoErrors();
	}

	static DialogBoxMessage Page(string text, string talker)
	{
		return new DialogBoxMessage { Text = text, TalkerSpriteName = talker };
	}

	[Fact]
	public void DialogBoxTypesPagesAdvancesOnClickAndSkipCloses()
	{
		DialogBox box = Scenes.DialogBox(null, Page("Hello there", "kid"), Page("Bye now", "cop"));
		bool closed = false;
		box.RegisterExitCallback(() => closed = true);
		UILabel label = box.MBLabel.GetComponent<UILabel>();
		box.Show();
		Engine.Step(3);
		// After three frames only part of the page is typed.
		Assert.Equal("Hell", label.text);
		Click(box.gameObject);
		Engine.Step();
		// The first click finishes the page at once.
		Assert.Equal("Hello there", label.text);
		Click(box.gameObject);
		Engine.Run(1f);
		Assert.Equal("Bye now", label.text);
		// The next click moves to the next page and its talker's sprite.
		Assert.Equal("cop", box.TalkerSprite.spriteName);
		Click(box.SkipButton);
		Engine.Run(1f);
		// Skip closes the box: the exit callback runs, the panel fades out and the collider turns
		// off.
		Assert.True(closed);
		Assert.Equal(0f, box.GetComponent<UIPanel>().alpha);
		Assert.False(box.collider.enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MessageBoxShowsTapHintAfterThreeSecondsAndClosesAfterLastLine()
	{
		MessageBox box = Scenes.MessageBox(null, "Run!", "Jump!");
		int taps = 0, exits = 0;
		box.RegisterTapCallback(() => taps++);
		box.RegisterExitCallback(() => exits++);
		box.Show();
		UILabel label = box.MBLabel.GetComponent<UILabel>();
		Engine.Run(2.9f);
		Assert.Equal("Run!", label.text);
		Assert.False(box.TapIconContainer.activeSelf);
		Engine.Run(1f);
		// The tap hint appears between 2.9 s and 3.9 s, fully visible.
		Assert.True(box.TapIconContainer.activeSelf);
		Assert.Equal(1f, box.TapIcon.GetComponent<UIPanel>().alpha);
		Click(box.gameObject);
		Engine.Run(1f);
		Assert.Equal("Jump!", label.text);
		// The new line hides the hint again.
		Assert.Equal(0f, box.TapIcon.GetComponent<UIPanel>().alpha);
		Click(box.gameObject);
		Click(box.gameObject);
		Engine.Run(1f);
		Assert.Equal(2, taps);
		// Two clicks on the last line both count as taps, but the box closes only once.
		Assert.Equal(1, exits);
		Assert.Equal(0f, box.GetComponent<UIPanel>().alpha);
		Assert.False(box.collider.enabled);
		Assert.Empty(Engine.Errors);
	}
}
