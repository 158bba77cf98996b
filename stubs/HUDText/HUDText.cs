// Stand-in for the HUD Text add-on's HUDText, HUDRoot and UIFollowTarget, written from this game's calls; not the add-on's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Floating texts: each added entry shows for its stay time plus one second of fading, then goes.
/// </summary>
public class HUDText : MonoBehaviour
{
	/// <summary>A shown text.</summary>
	public class Entry
	{
		public string text;
		public Color color;
		public float stay;
		public float time;
	}

	/// <summary>The entries now shown, oldest first.</summary>
	public readonly List<Entry> list = new List<Entry>();

	/// <summary>
	/// Shows obj; a positive whole number (a coin amount) shows signed, "+5". The game never asks
	/// to combine.
	/// </summary>
	public void Add(object obj, Color c, float stayDuration, bool combine)
	{
		Entry e = new Entry();
		e.text = (obj is int && (int)obj > 0 ? "+" : "") + obj;
		e.color = c;
		e.stay = stayDuration;
		e.time = Time.time;
		list.Add(e);
	}

	internal override void EngineFrame()
	{
		list.RemoveAll(e => Time.time - e.time > e.stay + 1f);
	}
}

/// <summary>
/// Marks the object that holds the HUD texts; go is the latest one awake.
/// </summary>
public class HUDRoot : MonoBehaviour
{
	public static GameObject go;

	static HUDRoot()
	{
		Engine.Resetting += () => go = null;
	}

	void Awake()
	{
		go = gameObject;
	}
}

/// <summary>
/// Keeps its object over target: from the target's camera's view to the same point of the GUI
/// camera's (each found by layer).
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;

	internal override void EngineFrame()
	{
		if (target == null) return;
		Camera game = NGUITools.FindCameraForLayer(target.gameObject.layer);
		Camera ui = NGUITools.FindCameraForLayer(gameObject.layer);
		if (game == null || ui == null) return;
		transform.position = ui.ViewportToWorldPoint(game.WorldToViewportPoint(target.position));
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x, p.y, 0f);
	}
}
