// The scenes the start puts in. Unity's scene files are not written: each level's objects are made
// here, with the fields the scene would set, as the scripts expect them. Tests use the same scenes.
using System;
using UnityEngine;

/// <summary>
/// Makes a level's objects when the scripts load it.
/// </summary>
public static partial class Scenes
{
	/// <summary>Puts in the named level's objects; a level with no entry here gets only its DataManager.</summary>
	public static void Load(string level)
	{
		switch (level)
		{
			case "Intro":
				Intro();
				break;
			case "MainMenu":
				MainMenu();
				break;
			default:
				Level(level);
				break;
		}
	}

	/// <summary>A GameObject with the given components, under the given parent.</summary>
	public static GameObject Make(string name, Transform parent = null, string tag = null, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (tag != null)
		{
			go.tag = tag;
		}
		go.transform.parent = parent;
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	/// <summary>The first scene: the DataManager, and a camera with the splash screen.</summary>
	public static void Intro()
	{
		Make("DataManager", null, null, typeof(DataManager));
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.SetActive(false);
		camera.AddComponent<Camera>();
		SplashScreen splash = camera.AddComponent<SplashScreen>();
		splash.levelToLoad = "MainMenu";
		splash.LoadingPanel = Make("Loading panel", null, null, typeof(UIPanel));
		camera.SetActive(true);
	}

	/// <summary>A button: a collider NGUI sends its messages to.</summary>
	public static GameObject Button(string name, Transform parent)
	{
		return Make(name, parent, null, typeof(BoxCollider));
	}

	/// <summary>The objects every menu and level scene shares: DataManager, God and its fade and lightning sprites.</summary>
	public static void Common()
	{
		Make("DataManager", null, null, typeof(DataManager));
		Make("Fade", null, "Fade", typeof(tk2dSprite));
		Make("Lightning", null, "Lightning", typeof(tk2dSprite));
		Make("God", null, null, typeof(God));
	}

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

	/// <summary>A level: its DataManager.</summary>
	public static void Level(string level)
	{
		Make("DataManager", null, null, typeof(DataManager));
	}
}
