// Stand-in for the Unity engine's GameObject, written from this game's calls; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A scene object: a Transform and the components added to it.
	/// </summary>
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mKeepOnLoad;
		/// <summary>True for placeholders made by Resources.Load: not part of any scene.</summary>
		internal bool mIsAsset;
		Transform mTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			mIsAsset = isAsset;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mTransform.mAwoken = true;
			mComponents.Add(mTransform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform p = mTransform.parent;
				return mActiveSelf && !mDestroyed && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		/// <summary>Unity 3's form: reads activeInHierarchy, sets this object alone.</summary>
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			mActiveSelf = value;
			if (was != activeInHierarchy)
			{
				Engine.ActivationChanged(this, !was);
			}
		}

		/// <summary>Sets this object and every descendant.</summary>
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in new List<Transform>(mTransform.mChildren))
			{
				child.gameObject.SetActiveRecursively(state);
			}
			SetActive(state);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.mType) == null)
				{
					AddComponent(req.mType);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (!c.mDestroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			return Array.Find(GetComponentsInChildren<Component>(false), type.IsInstanceOfType);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in mComponents)
			{
				if (!c.mDestroyed && c is T)
				{
					found.Add((T)(object)c);
				}
			}
			foreach (Transform child in mTransform.mChildren)
			{
				child.gameObject.Collect(found, includeInactive);
			}
		}

		/// <summary>Calls the method by name on every script of this object.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the method on this object and on each of its ancestors.</summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				received |= Engine.Send(t.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>Calls the method on this object and on all its descendants.</summary>
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Unlike Unity, which logs an error when RequireReceiver finds no receiver anywhere in
			// the hierarchy, this stub never logs one. The options argument is only passed down to
			// the children.
			Engine.Send(this, methodName, parameter);
			foreach (Transform child in new List<Transform>(mTransform.mChildren))
			{
				child.gameObject.BroadcastMessage(methodName, parameter, options);
			}
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object uses gives an empty array in this stub, whereas Unity throws
			// for a tag that is not defined. Only active scene objects are matched, as in Unity.
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}
