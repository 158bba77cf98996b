using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh engine, its own empty data folder, the start's scene loader, and the log.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	protected readonly List<string> Logs = new List<string>();
	protected readonly List<string> LevelsLoaded = new List<string>();

	protected GameTest()
	{
		Engine.Reset(DataDir);
		Engine.LogSink = Logs.Add;
		Engine.SceneLoader = level =>
		{
			LevelsLoaded.Add(level);
			Scenes.Load(level);
		};
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		Engine.SceneLoader = null;
		if (Directory.Exists(DataDir))
		{
			Directory.Delete(DataDir, true);
		}
	}

	/// <summary>Runs frames until the condition holds; fails after the given seconds of game time, telling what the scripts threw.</summary>
	protected static void RunUntil(Func<bool> condition, float seconds = 30f)
	{
		for (float t = 0; !condition(); t += Engine.FrameStep)
		{
			Assert.True(t < seconds, "timed out\n" + string.Join("\n", Engine.Errors));
			Engine.Step();
		}
	}

	/// <summary>Fails with what the scripts threw, if they threw anything.</summary>
	protected static void AssertNoErrors()
	{
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	/// <summary>The first active object of type T.</summary>
	protected static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>A click as NGUI delivers it.</summary>
	protected static void Click(GameObject button)
	{
		button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A tap as NGUI delivers it: only to an active object whose collider is on.</summary>
	protected static void Tap(GameObject button)
	{
		Assert.True(button.activeInHierarchy && button.GetComponent<Collider>().enabled, button.name + " cannot be hit");
		Click(button);
	}

	/// <summary>The text of the label a HUD container (a ResolutionObjectChooser, found by tag) shows for this resolution.</summary>
	protected static string Label(string tag)
	{
		return GameObject.FindWithTag(tag).GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>().text;
	}
}
