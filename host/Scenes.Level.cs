// The scenes the start puts in and the tests use (see Scenes.cs): the levels.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A level: its DataManager.</summary>
	public static void Level(string level)
	{
		Make("DataManager", null, null, typeof(DataManager));
	}
}
