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
			case "levelLoader":
				LoadingScreen();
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

	/// <summary>An inactive object with the given components (its scripts wake when it is turned on).</summary>
	public static GameObject Inactive(string name, Transform parent, string tag, params Type[] components)
	{
		GameObject go = Make(name, parent, tag);
		go.SetActive(false);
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
		GameObject camera = Inactive("Main Camera", null, "MainCamera", typeof(Camera));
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

	/// <summary>
	/// The objects every menu and level scene shares: DataManager, the atlas and sound switches (with
	/// the given music), God and its fade and lightning sprites.
	/// </summary>
	public static void Common(string music = "Theme")
	{
		Make("DataManager", null, null, typeof(DataManager));
		Atlases();
		Sound(music, "GUI/Button Tap");
		Make("Fade", null, "Fade", typeof(tk2dSprite));
		Make("Lightning", null, "Lightning", typeof(tk2dSprite));
		Make("God", null, null, typeof(God));
	}
}
