// The start: plays the Unity player's part for the game's scripts. It puts in the first scene
// ("Intro"), runs frames at the player's pace, puts in each level the scripts load, and ends once
// the main menu is up and settled.
using System;
using System.Threading;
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
			Frame();
			MainMenuViewController menu = UnityEngine.Object.FindObjectOfType<MainMenuViewController>();
			if (menu != null && Application.loadedLevelName == "MainMenu" && GUIManager.Instance.GUIs[0].activeInHierarchy)
			{
				// A second more, for what the menu starts in real time (the device registration).
				for (float settle = 0f; settle < 1f; settle += Engine.FrameStep)
				{
					Frame();
				}
				Console.WriteLine("Main menu is up.");
				Engine.SendToAll("OnApplicationQuit");
				PlayerPrefs.Save();
				return 0;
			}
		}
		Console.WriteLine("The main menu did not come up.");
		return 1;
	}

	/// <summary>One frame, taking the real time a frame takes in the player.</summary>
	static void Frame()
	{
		Engine.Step();
		Thread.Sleep(TimeSpan.FromSeconds(Engine.FrameStep));
	}
}
