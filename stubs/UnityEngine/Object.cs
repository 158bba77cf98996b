// Stand-in for the Unity engine's Object (UnityEngine.Object), written from this game's calls; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base of everything the engine owns. A destroyed object compares equal to null, as in Unity.
	/// </summary>
	public class Object
	{
		string mName = "";
		internal bool mDestroyed;

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.mDestroyed;
			bool bNull = (object)b == null || b.mDestroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : (other == null && mDestroyed);
		}

		/// <summary>By identity, as Equals is.</summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>A copy of the GameObject (the only kind the game copies) and all below it.</summary>
		public static Object Instantiate(Object original)
		{
			return Engine.Clone((GameObject)original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone((GameObject)original, position, rotation);
		}

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj != null)
			{
				Engine.sDestroyQueue.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj != null)
			{
				Engine.DestroyNow(obj);
			}
		}

		/// <summary>Keeps the object's root through level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.mKeepOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type))
			{
				return o;
			}
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(Engine.FindObjects(type)).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}
	}
}
