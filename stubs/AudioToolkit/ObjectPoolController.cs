// Stand-in for the AudioToolkit's object pool (ObjectPoolController, PoolableObject), written from this game's calls; not the toolkit's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools instances of prefabs that carry a PoolableObject: Destroy puts an instance back
/// inactive, Instantiate hands an available one out again before making a new one.
/// </summary>
public static class ObjectPoolController
{
	static readonly Dictionary<GameObject, List<PoolableObject>> mPools = new Dictionary<GameObject, List<PoolableObject>>();

	static ObjectPoolController()
	{
		Engine.Resetting += mPools.Clear;
	}

	/// <summary>The live instances of the prefab's pool.</summary>
	static List<PoolableObject> Pool(GameObject prefab)
	{
		List<PoolableObject> pool;
		if (!mPools.TryGetValue(prefab, out pool))
		{
			mPools[prefab] = pool = new List<PoolableObject>();
		}
		pool.RemoveAll(p => p == null);
		return pool;
	}

	static PoolableObject Add(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		PoolableObject po = ((GameObject)Object.Instantiate(prefab, position, rotation)).GetComponent<PoolableObject>();
		po.mPooled = true;
		Pool(prefab).Add(po);
		return po;
	}

	/// <summary>At the prefab's own position and rotation.</summary>
	public static GameObject Instantiate(GameObject prefab)
	{
		return Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
	}

	/// <summary>An active instance: a pooled one if available, else a new one (plain
	/// Object.Instantiate for a prefab without PoolableObject).</summary>
	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab.GetComponent<PoolableObject>() == null)
		{
			return (GameObject)Object.Instantiate(prefab, position, rotation);
		}
		PoolableObject po = Pool(prefab).Find(p => p.mAvailable);
		if (po == null)
		{
			po = Add(prefab, position, rotation);
		}
		po.transform.position = position;
		po.transform.rotation = rotation;
		po.mAvailable = po.mPreloaded = false;
		po.gameObject.SetActive(true);
		return po.gameObject;
	}

	/// <summary>A pooled instance goes back inactive and available; anything else is destroyed.</summary>
	public static void Destroy(GameObject obj)
	{
		PoolableObject po = obj.GetComponent<PoolableObject>();
		if (po != null && po.mPooled)
		{
			obj.SetActive(false);
			po.mAvailable = true;
		}
		else
		{
			Object.Destroy(obj);
		}
	}

	/// <summary>Adds an active instance to the pool, held back until SetAsAvailable.</summary>
	public static void Preload(GameObject prefab)
	{
		Add(prefab, prefab.transform.position, prefab.transform.rotation).mPreloaded = true;
	}

	/// <summary>Puts the prefab's preloaded instances back in its pool.</summary>
	public static void SetAsAvailable(GameObject prefab)
	{
		foreach (PoolableObject po in Pool(prefab).FindAll(p => p.mPreloaded))
		{
			po.mPreloaded = false;
			Destroy(po.gameObject);
		}
	}

	/// <summary>The prefab's pooled instances, active or not (the game always asks for the
	/// inactive ones too).</summary>
	public static PoolableObject[] GetAllPoolableObjectsOfMyKind(GameObject prefab, bool includeInactive)
	{
		return Pool(prefab).ToArray();
	}
}

/// <summary>Marks a prefab as pooled; on an instance, its place in the pool.</summary>
public class PoolableObject : MonoBehaviour
{
	internal bool mPooled;
	internal bool mAvailable;
	internal bool mPreloaded;
}
