// The scenes the start puts in and the tests use (see Scenes.cs): the main menu and its screens.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The main menu scene: the GUIManager with the screens it switches between.</summary>
	public static void MainMenu()
	{
		Common();
		GameObject root = new GameObject("UI Root");
		root.SetActive(false);
		GameObject main = Make("Main menu", root.transform);
		MainMenuViewController menu = main.AddComponent<MainMenuViewController>();
		menu.LeaderboardButton = Button("Leaderboard", main.transform);
		menu.AchievementsButton = Button("Achievements", main.transform);
		menu.CreditsButton = Button("Credits", main.transform);
		menu.CampaignButton = Button("Campaign", main.transform);
		menu.OptionsButton = Button("Options", main.transform);
		menu.SurvivalButton = Button("Survival", main.transform);

		GameObject credits = Make("Credits", root.transform);
		CreditsViewController creditsView = credits.AddComponent<CreditsViewController>();
		creditsView.PriviNex = Make("PriviNex", credits.transform);
		Make("Foot", Make("LLeg", Make("Everything", Make("Root", creditsView.PriviNex.transform).transform).transform).transform);
		creditsView.ARDust = Make("AR dust", credits.transform);
		creditsView.BackButton = Button("Back", credits.transform);
		creditsView.ARHead = Button("AR head", credits.transform);
		creditsView.AGHead = Button("AG head", credits.transform);
		creditsView.GWLogo = Button("GW logo", credits.transform);

		GameObject settings = Make("Settings GUI", root.transform);
		SettingsViewController settingsView = settings.AddComponent<SettingsViewController>();
		settingsView.BackButton = Button("Back", settings.transform);
		settingsView.MusicCheckbox = Make("Music", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.SoundCheckbox = Make("Sound", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.IntroCheckbox = Make("Intro", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.CloudCheckbox = Make("Cloud", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.WeaponCheckbox = Make("Weapon", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));

		GameObject map = MapGUI(root.transform);
		GameObject warehouse = WarehouseGUI(root.transform);
		Make("GUIManager", root.transform, null, typeof(GUIManager)).GetComponent<GUIManager>().GUIs = new[] { main, credits, map, settings, warehouse };
		root.SetActive(true);
	}

	/// <summary>The map screen.</summary>
	public static GameObject MapGUI(Transform parent)
	{
		return Make("Map GUI", parent);
	}

	/// <summary>The warehouse screen.</summary>
	public static GameObject WarehouseGUI(Transform parent)
	{
		return Make("Warehouse home GUI", parent);
	}
}
