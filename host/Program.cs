// The start: plays the Unity player's part for the game's scripts. It puts in the first scene
// ("Intro"), runs frames, puts in each level the scripts load, and ends once the main menu is up.
using System;
using UnityEngine;

/// <summary>
/// The start: the first scene, frames until the main menu is up, each level load put in.
/// </summary>
static class Program
{
	static int Main()
	{
		Engine.Reset(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
		Console.WriteLine("Data folder: " + Application.persistentDataPath);
		Engine.SceneLoader = level =>
		{
			Console.WriteLine("Level loaded: " + level);
			Scenes.Load(level);
		};
		Scenes.Load("Intro");
		Console.WriteLine("Level loaded: Intro");
		for (int frame = 0; frame < 30 * 60; frame++)
		{
			Engine.Step();
			MainMenuViewController menu = UnityEngine.Object.FindObjectOfType<MainMenuViewController>();
			if (menu != null && Application.loadedLevelName == "MainMenu" && GUIManager.Instance.GUIs[0].activeInHierarchy)
			{
				Engine.Run(1f);
				Console.WriteLine("Main menu is up.");
				Engine.SendToAll("OnApplicationQuit");
				PlayerPrefs.Save();
				return 0;
			}
		}
		Console.WriteLine("The main menu did not come up.");
		return 1;
	}
}
