// The scenes the start puts in and the tests use (see Scenes.cs): the in-level GUI parts, the
// pause and death menus, the dialog and message boxes, the HUD containers.
using System;
using UnityEngine;

public static partial class Scenes
{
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

	/// <summary>An inactive object with the given components (its scripts wake when it is turned on).</summary>
	static GameObject Inactive(string name, Transform parent, string tag, params Type[] components)
	{
		GameObject go = Make(name, parent, tag);
		go.SetActive(false);
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	/// <summary>A menu's full-screen fade: a sprite and a panel; fading out ends the pause (timeScale 1).</summary>
	static FadeScreen Fade(GameObject go)
	{
		FadeScreen fade = go.AddComponent<FadeScreen>();
		fade.FadeSprite = Make("Fade sprite", go.transform, null, typeof(tk2dSprite));
		fade.FadePanel = Make("Fade panel", go.transform, null, typeof(UIPanel));
		fade.SetTimeScale = true;
		return fade;
	}
}
