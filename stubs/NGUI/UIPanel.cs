// Stand-in for NGUI's UIPanel, UIRoot, UIAnchor and UIGrid (NGUI 2.x), written from this game's calls; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a group of widgets: their shared alpha, whether they may change, and the clip rectangle.
/// </summary>
public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;
	public bool widgetsAreStatic;

	/// <summary>Clip rectangle: centre x, y and size x, y.</summary>
	public Vector4 clipRange;

	/// <summary>Kept within 0..1.</summary>
	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}

/// <summary>
/// Top of a GUI: scales itself so manualHeight pixels fill two units of height.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	internal override void EngineFrame()
	{
		float s = 2f / manualHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}

/// <summary>
/// Keeps its object at a point of the GUI camera's screen: the centre moved by relativeOffset
/// (fractions of the screen).
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;
	Camera mCamera;

	internal override void EngineFrame()
	{
		if (mCamera == null)
		{
			mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		if (mCamera != null)
		{
			Vector3 p = mCamera.ViewportToWorldPoint(new Vector3(0.5f + relativeOffset.x, 0.5f + relativeOffset.y, 0f));
			p.z = transform.position.z;
			transform.position = p;
		}
	}
}

/// <summary>
/// Lays its children out in name order, in one row of cellWidth-wide cells.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	internal override void EngineFrame()
	{
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
		{
			list.Add(t);
		}
		list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < list.Count; i++)
		{
			list[i].localPosition = new Vector3(i * cellWidth, 0f, list[i].localPosition.z);
		}
	}
}
