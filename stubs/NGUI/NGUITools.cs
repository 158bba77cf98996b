// Stand-in for NGUI's NGUITools (NGUI 2.x), written from this game's calls; not NGUI's code.
using UnityEngine;

/// <summary>
/// Helpers for GUI objects.
/// </summary>
public static class NGUITools
{
	/// <summary>A copy of prefab under parent, at its origin, unrotated, unscaled, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Destroys obj; a GameObject leaves its parent at once.</summary>
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	/// <summary>The first active camera that draws the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera c in Camera.allCameras)
		{
			if ((c.cullingMask & (1 << layer)) != 0) return c;
		}
		return null;
	}

	/// <summary>The T on go or its nearest ancestor that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	/// <summary>The object's path of names from its root, "a/b/c".</summary>
	public static string GetHierarchy(GameObject obj)
	{
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent)
		{
			path = t.name + "/" + path;
		}
		return path;
	}
}
