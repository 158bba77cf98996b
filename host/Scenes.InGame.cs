// The scenes the start puts in and the tests use (see Scenes.cs): the in-level GUI parts, the
// pause and death menus, the dialog and message boxes, the HUD containers.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Completes the in-game GUI of a level that LevelRoot made (root still inactive): the pause and
	/// death menus, moved beside the Ingame GUI (pausing turns off every control in it, and Show
	/// turns back on only Resume and Quit), with the loading screen they end with; the pause menu's
	/// fade-out ends the pause; the flag, vampire counter and boss bar; the multiplier's animation.
	/// A survival level ("slevel...") gets the survival death menu and a timer that counts up. The
	/// enemy system's list of enemy types is at least empty, as a scene's array field always is.
	/// </summary>
	static GameObject InGame(GameObject root)
	{
		Transform gui = root.transform.Find("Ingame GUI");
		GameObject loading = LoadingScreen(root.transform);
		PauseMenuViewController pause = gui.GetComponentsInChildren<PauseMenuViewController>(true)[0];
		pause.LoadingUIIn = loading;
		pause.GetComponent<FadeScreen>().SetTimeScale = true;
		pause.transform.parent = root.transform;
		GameObject death = gui.Find("Death menu").gameObject;
		death.transform.parent = root.transform;
		death.GetComponent<DeathMenuViewController>().LoadingUIIn = loading;
		if (root.name.StartsWith("s"))
		{
			SurvivalDeathMenu(death, loading);
			InGameGUIViewController hud = gui.GetComponentsInChildren<InGameGUIViewController>(true)[0];
			hud.CountTimeUpwards = true;
			hud.LevelTime = 0;
		}
		Chooser(Make("Flag", gui, "FlagContainer"));
		Chooser(Make("Vamps", gui, "VampsContainer"));
		Make("Boss health bar", Make("Boss health", gui, "BossHealthBarContainer", typeof(Animation)).transform, "BossHealthBar", typeof(UIFilledSprite));
		gui.Find("Multiplier").gameObject.AddComponent<Animation>();
		EnemyManagementSystem ems = root.GetComponentsInChildren<EnemyManagementSystem>(true)[0];
		ems.Enemies = ems.Enemies ?? new ManagedEnemyType[0];
		return root;
	}

	/// <summary>Turns the campaign death menu into the survival one: Restart and Quit, the score, kills, gold, time coins (and their sound) and highscore.</summary>
	static void SurvivalDeathMenu(GameObject death, GameObject loading)
	{
		DeathMenuViewController campaign = death.GetComponent<DeathMenuViewController>();
		DeathMenuSurvivalViewController menu = death.AddComponent<DeathMenuSurvivalViewController>();
		menu.ButtonsPanel = campaign.ButtonsPanel;
		menu.RestartButton = campaign.RestartButton;
		menu.QuitButton = campaign.QuitButton;
		UnityEngine.Object.DestroyImmediate(campaign.ContinueButton);
		UnityEngine.Object.DestroyImmediate(campaign.ReplayLevelButton);
		UnityEngine.Object.DestroyImmediate(campaign);
		menu.LoadingUIIn = loading;
		menu.ScoreLabelContainer = Chooser(Make("Score title", death.transform));
		menu.ScoreContainer = Chooser(Make("Score", death.transform));
		menu.KillsContainer = Chooser(Make("Kills", death.transform));
		menu.GoldContainer = Chooser(Make("Gold", death.transform));
		menu.TimeCoinsContainer = Chooser(Make("Time coins", death.transform));
		menu.HighscoreContainer = Chooser(Make("Highscore", death.transform));
		menu.HighscoreLabelContainer = Make("Highscore title", death.transform, null, typeof(UILabel));
		menu.YellowSparksPrefab = Prefab("Yellow sparks", typeof(ParticleSystem));
		menu.BlueSparksPrefab = Prefab("Blue sparks", typeof(ParticleSystem));
		AddSound("GUI/TimeCoin", false);
	}

	/// <summary>
	/// A dialog box as a cut-scene holds it: a clickable panel with the text label, the talker's
	/// sprite, the tap hint and Skip. Made inactive first so its Awake finds its parts.
	/// </summary>
	public static DialogBox DialogBox(Transform parent, params DialogBoxMessage[] messages)
	{
		GameObject go = Inactive("Dialog box", parent, "DialogBox", typeof(UIPanel), typeof(BoxCollider));
		DialogBox box = go.AddComponent<DialogBox>();
		box.MBLabel = Make("Label", go.transform, null, typeof(UILabel));
		box.TalkerSprite = Make("Talker", go.transform, null, typeof(UISprite)).GetComponent<UISprite>();
		box.TapIconPanel = Make("Tap icon", go.transform, null, typeof(UIPanel));
		box.SkipButton = Button("Skip", go.transform);
		box.Messages = messages;
		go.SetActive(true);
		return box;
	}

	/// <summary>A message box: a clickable panel with the text label and the tap hint in its container.</summary>
	public static MessageBox MessageBox(Transform parent, params string[] text)
	{
		GameObject go = Inactive("Message box", parent, "DialogBox", typeof(UIPanel), typeof(BoxCollider));
		MessageBox box = go.AddComponent<MessageBox>();
		box.ViewControllerTag = "InGameGUIViewController";
		box.MBLabel = Make("Label", go.transform, null, typeof(UILabel));
		box.TapIconContainer = Make("Tap icon container", go.transform);
		box.TapIcon = Make("Tap icon", box.TapIconContainer.transform, null, typeof(UIPanel), typeof(UISprite));
		box.Text = text;
		go.SetActive(true);
		return box;
	}

	/// <summary>A message box that a cut-scene shows when its time comes: awake, then put away.</summary>
	public static MessageBox HiddenMessageBox(Transform parent, params string[] text)
	{
		MessageBox box = MessageBox(parent, text);
		box.gameObject.SetActive(false);
		return box;
	}
}
