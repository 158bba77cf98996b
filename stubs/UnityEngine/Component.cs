// Stand-in for the Unity engine's Component and Behaviour, written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A part of a GameObject. Its shortcuts and lookups go to its GameObject.
	/// </summary>
	public partial class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken;
		internal bool mStarted;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.transform; }
		}

		public override string name
		{
			get { return mGameObject.name; }
			set { mGameObject.name = value; }
		}

		public string tag
		{
			get { return mGameObject.tag; }
		}

		/// <summary>Whether the engine runs this component's messages (Behaviour: when enabled).</summary>
		internal virtual bool IsRunning
		{
			get { return true; }
		}

		/// <summary>Called by the engine once a frame, after Update and the coroutines, before LateUpdate.</summary>
		internal virtual void EngineFrame()
		{
		}

		public Component GetComponent(Type type)
		{
			return mGameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return mGameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return mGameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.SendMessageUpwards(methodName, value, options);
		}
	}

	/// <summary>
	/// A component that can be enabled and disabled; OnEnable/OnDisable follow.
	/// </summary>
	public class Behaviour : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
				{
					return;
				}
				mEnabled = value;
				if (mAwoken && mGameObject.activeInHierarchy)
				{
					Engine.Call(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal override bool IsRunning
		{
			get { return mEnabled; }
		}
	}
}
