// The engine stand-in's own loop: it plays the part of the Unity player for this game's scripts.
// Host-facing members (Reset, Step, Run, SceneLoader, SendToAll, LogSink, Errors) are never called by the scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Runs frames in Unity's order: Start, physics, Update, coroutines, stand-in components,
	/// LateUpdate, destroys, changed preferences saved, level load.
	/// </summary>
	public static partial class Engine
	{
		/// <summary>Seconds one frame advances (before timeScale).</summary>
		public const float FrameStep = 1f / 30f;
		/// <summary>Where Debug and print go.</summary>
		public static Action<string> LogSink = Console.WriteLine;
		/// <summary>Exceptions the scripts threw; Unity logs them and goes on, and so does this loop.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Puts a level's objects in; called with the level's name once the old scene is gone.</summary>
		public static Action<string> SceneLoader;
		/// <summary>Raised by Reset: stand-ins with static state clear it.</summary>
		public static event Action Resetting;
		internal static string DataPath = DefaultDataPath();

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		/// <summary>What Destroy was given this frame.</summary>
		internal static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> sMethods = new Dictionary<(Type, string, Type), MethodInfo>();
		static string sPendingLevel;
		static AsyncOperation sPendingOperation;

		static partial void PhysicsStep();

		static string DefaultDataPath()
		{
			// The data folder comes from an environment variable or a folder under the user's
			// home, whereas Unity sets persistentDataPath itself for each platform.
			return Environment.GetEnvironmentVariable("GAME_DATA_DIR") ??
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".brawler-data");
		}

		/// <summary>A fresh engine: no objects, time zero, the given data folder.</summary>
		public static void Reset(string dataPath = null)
		{
			Resetting?.Invoke();
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				go.mComponents.ForEach(c => c.mDestroyed = true);
			}
			sObjects.Clear();
			sCoroutines.Clear();
			sDestroyQueue.Clear();
			sPendingLevel = null;
			Errors.Clear();
			Time.sTime = Time.sRealTime = 0;
			Time.sFrameCount = 0;
			Time.timeScale = 1f;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.targetFrameRate = -1;
			Application.sLoadedLevelName = "";
			DataPath = dataPath ?? DefaultDataPath();
		}

		public static void Log(string message)
		{
			LogSink?.Invoke(message);
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Errors.Add(e.ToString());
			Log("Exception: " + e);
		}

		/// <summary>Runs the given number of frames.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				Frame();
			}
		}

		/// <summary>Runs frames until the given seconds of scaled time have passed.</summary>
		public static void Run(float seconds)
		{
			// With time stopped (timeScale 0) the seconds are counted in unscaled time.
			double end = Time.sTime + seconds - 1e-6;
			double realEnd = Time.sRealTime + seconds - 1e-6;
			while (Time.timeScale > 0f ? Time.sTime < end : Time.sRealTime < realEnd)
			{
				Frame();
			}
		}

		/// <summary>Sends a Unity message (OnApplicationPause, OnApplicationQuit, ...) to every active object.</summary>
		public static void SendToAll(string methodName, object value = null)
		{
			foreach (GameObject go in SceneObjects())
			{
				Send(go, methodName, value);
			}
		}

		static void Frame()
		{
			Time.sFrameCount++;
			Time.sTime += Time.deltaTime;
			// Real time moves by the fixed FrameStep each frame, not by the wall clock as Unity's
			// realtimeSinceStartup does.
			Time.sRealTime += FrameStep;
			List<Component> running = new List<Component>();
			foreach (GameObject go in SceneObjects())
			{
				if (go.activeInHierarchy)
				{
					running.AddRange(go.mComponents.FindAll(c => c.mAwoken && !(c is Transform)));
				}
			}
			foreach (Component c in running)
			{
				if (!c.mStarted && IsRunning(c))
				{
					c.mStarted = true;
					Call(c, "Start");
				}
			}
			PhysicsStep();
			ForRunning(running, c => Call(c, "Update"));
			StepCoroutines();
			ForRunning(running, c => c.EngineFrame());
			ForRunning(running, c => Call(c, "LateUpdate"));
			// An OnDestroy may Destroy more: those go in the same frame.
			for (int i = 0; i < sDestroyQueue.Count; i++)
			{
				DestroyNow(sDestroyQueue[i]);
			}
			sDestroyQueue.Clear();
			PlayerPrefs.SaveIfChanged();
			if (sPendingLevel != null)
			{
				LoadPendingLevel();
			}
		}

		static bool IsRunning(Component c)
		{
			return !c.mDestroyed && c.IsRunning && c.mGameObject.activeInHierarchy;
		}

		static void ForRunning(List<Component> running, Action<Component> action)
		{
			foreach (Component c in running)
			{
				if (c.mStarted && IsRunning(c))
				{
					try
					{
						action(c);
					}
					catch (Exception e)
					{
						LogException(e);
					}
				}
			}
		}

		/// <summary>Takes dt off each time left and drops those that ran out (one-shot sounds, legacy particles).</summary>
		internal static void CountDown(List<float> left, float dt)
		{
			for (int i = left.Count - 1; i >= 0; i--)
			{
				if ((left[i] -= dt) <= 0f)
				{
					left.RemoveAt(i);
				}
			}
		}

		internal static void Register(GameObject go)
		{
			sObjects.Add(go);
		}

		/// <summary>The live objects of the scenes, assets left out.</summary>
		internal static GameObject[] SceneObjects()
		{
			return sObjects.FindAll(go => !go.mIsAsset && !go.mDestroyed).ToArray();
		}

		/// <summary>Live components of type T on active objects.</summary>
		internal static IEnumerable<T> AllObjects<T>()
		{
			foreach (Object o in FindObjects(typeof(T)))
			{
				yield return (T)(object)o;
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.mComponents.ToArray())
				{
					if (!c.mDestroyed && type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (!c.mGameObject.mIsAsset && c.mGameObject.activeInHierarchy)
			{
				Wake(c);
			}
		}

		static void Wake(Component c)
		{
			if (!c.mAwoken)
			{
				c.mAwoken = true;
				Call(c, "Awake");
			}
			if (c.IsRunning && c.mGameObject.activeInHierarchy && !c.mDestroyed)
			{
				Call(c, "OnEnable");
			}
		}

		/// <summary>Awake/OnEnable or OnDisable through the part of the hierarchy whose state changed.</summary>
		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.mIsAsset)
			{
				return;
			}
			Transform[] children = go.transform.mChildren.ToArray();
			foreach (Component c in go.mComponents.ToArray())
			{
				if (c is Transform || c.mDestroyed || go.activeInHierarchy != nowActive)
				{
					continue;
				}
				if (nowActive)
				{
					Wake(c);
				}
				else
				{
					if (c.mAwoken && c.IsRunning)
					{
						Call(c, "OnDisable");
					}
					StopCoroutines(c as MonoBehaviour, null);
				}
			}
			foreach (Transform child in children)
			{
				if (child.gameObject.mActiveSelf)
				{
					ActivationChanged(child.gameObject, nowActive);
				}
			}
		}

		static MethodInfo FindMethod(Type type, string name, object arg)
		{
			(Type, string, Type) key = (type, name, arg?.GetType());
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] ps = m.GetParameters();
					bool takesArg = ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType || ps[0].IsOptional : ps[0].ParameterType.IsInstanceOfType(arg));
					if (ps.Length != 0 && !takesArg)
					{
						continue;
					}
					// The form that fits what was sent wins; the other is kept in case there is none.
					found = found ?? m;
					if ((ps.Length == 1) == (arg != null))
					{
						found = m;
						break;
					}
				}
			}
			sMethods[key] = found;
			return found;
		}

		/// <summary>Calls the named method of the component if it has one; a coroutine method is started.</summary>
		internal static bool Call(Component c, string name, object arg = null)
		{
			MethodInfo m = FindMethod(c.GetType(), name, arg);
			if (m == null)
			{
				return false;
			}
			object result = InvokeMethod(c, m, arg);
			if (result is IEnumerator && c is MonoBehaviour)
			{
				StartCoroutine((MonoBehaviour)c, (IEnumerator)result, name);
			}
			return true;
		}

		/// <summary>Calls the named method and gives back what it returned.</summary>
		internal static object Invoke(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, null);
			return m == null ? null : InvokeMethod(c, m, null);
		}

		static object InvokeMethod(Component c, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].IsOptional ? ps[0].DefaultValue : null) };
			try
			{
				return m.Invoke(c, args);
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}

		/// <summary>SendMessage: every script of an active object that has the method; true if one did.</summary>
		internal static bool Send(GameObject go, string name, object arg)
		{
			bool received = false;
			if (go.activeInHierarchy)
			{
				foreach (Component c in go.mComponents.ToArray())
				{
					if (!c.mDestroyed && !(c is Transform))
					{
						received |= Call(c, name, arg);
					}
				}
			}
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { mOwner = owner, mRoutine = routine, mMethodName = methodName, mLastStepFrame = -1 };
			sCoroutines.Add(co);
			Resume(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in sCoroutines)
			{
				if (co.mOwner == (object)owner && (methodName == null || co.mMethodName == methodName))
				{
					co.mDone = true;
				}
			}
		}

		static void StepCoroutines()
		{
			foreach (Coroutine co in sCoroutines.ToArray())
			{
				if (!co.mDone && IsReady(co))
				{
					Resume(co);
				}
			}
			sCoroutines.RemoveAll(co => co.mDone);
		}

		/// <summary>Whether what the coroutine yielded lets it go on: once a frame at most.</summary>
		static bool IsReady(Coroutine co)
		{
			object wait = co.mWait;
			if (co.mLastStepFrame == Time.sFrameCount)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.sTime >= co.mWaitUntil - 1e-6;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).mDone;
			}
			PropertyInfo isDone = wait == null ? null : wait.GetType().GetProperty("isDone");
			return isDone == null || (bool)isDone.GetValue(wait);
		}

		static void Resume(Coroutine co)
		{
			if (co.mOwner == null || !co.mOwner.gameObject.activeInHierarchy)
			{
				co.mDone = true;
				return;
			}
			co.mLastStepFrame = Time.sFrameCount;
			bool more;
			try
			{
				more = co.mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (co.mDone)
			{
				return;
			}
			if (!more)
			{
				co.mDone = true;
				Coroutine parent = co.mParent;
				if (parent != null && !parent.mDone && parent.mWait == co)
				{
					Resume(parent);
				}
				return;
			}
			object wait = co.mRoutine.Current;
			co.mWait = wait;
			if (wait is WaitForSeconds)
			{
				co.mWaitUntil = Time.sTime + ((WaitForSeconds)wait).mSeconds;
			}
			else if (wait is Coroutine)
			{
				((Coroutine)wait).mParent = co;
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					go.mActiveSelf = false;
					ActivationChanged(go, false);
				}
				foreach (Transform child in go.transform.mChildren.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.mComponents.ToArray())
				{
					if (c.mAwoken && !(c is Transform))
					{
						Call(c, "OnDestroy");
					}
					c.mDestroyed = true;
				}
				go.transform.SetParent(null, false);
				sObjects.Remove(go);
			}
			else if (comp != null && !(comp is Transform))
			{
				if (comp.mAwoken && comp.IsRunning && comp.mGameObject.activeInHierarchy)
				{
					Call(comp, "OnDisable");
				}
				StopCoroutines(comp as MonoBehaviour, null);
				if (comp.mAwoken)
				{
					Call(comp, "OnDestroy");
				}
				comp.mGameObject.mComponents.Remove(comp);
			}
			obj.mDestroyed = true;
		}

		internal static AsyncOperation QueueLevel(string name)
		{
			sPendingLevel = name;
			sPendingOperation = new AsyncOperation();
			return sPendingOperation;
		}

		static void LoadPendingLevel()
		{
			string name = sPendingLevel;
			AsyncOperation operation = sPendingOperation;
			sPendingLevel = null;
			foreach (GameObject go in SceneObjects())
			{
				if (go.transform.parent == null && !go.mKeepOnLoad)
				{
					DestroyNow(go);
				}
			}
			Application.sLoadedLevelName = name;
			SceneLoader?.Invoke(name);
			// OnLevelWasLoaded always gets 0 here, while Unity passes the index of the level that
			// was loaded.
			SendToAll("OnLevelWasLoaded", 0);
			operation.mDone = true;
		}

		/// <summary>Instantiate: a copy of a GameObject's hierarchy (references inside it point at the copy).</summary>
		internal static GameObject Clone(GameObject source, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneStructure(source, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
				}
			}
			root.name = source.name + "(Clone)";
			root.transform.position = position ?? source.transform.position;
			root.transform.rotation = rotation ?? source.transform.rotation;
			root.mActiveSelf = source.mActiveSelf;
			if (root.activeInHierarchy)
			{
				ActivationChanged(root, true);
			}
			return root;
		}

		static GameObject CloneStructure(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.mActiveSelf = parent != null && source.mActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.mComponents)
			{
				if (!(c is Transform) && !c.mDestroyed)
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.mGameObject = go;
					go.mComponents.Add(copy);
					map[c] = copy;
				}
			}
			foreach (Transform child in source.transform.mChildren)
			{
				CloneStructure(child.gameObject, go.transform, map);
			}
			return go;
		}

		/// <summary>
		/// Copies what Unity would serialize: a script's public fields; for the stand-ins' own types
		/// (a Behaviour's enabled among them) every field but a [NonSerialized] one. Lists, arrays and
		/// serializable classes are copied deep, and so are the stand-ins' own tables.
		/// </summary>
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool stub = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A script's non-public fields are skipped even when marked [SerializeField],
					// which Unity's Instantiate would copy.
					if (!stub && !f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute)))
					{
						continue;
					}
					object value;
					if (TryCopyValue(f.GetValue(from), stub, map, out value))
					{
						f.SetValue(to, value);
					}
				}
			}
		}

		static bool TryCopyValue(object value, bool stub, Dictionary<object, object> map, out object copy)
		{
			copy = value;
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return true;
			}
			object known;
			if (map.TryGetValue(value, out known))
			{
				copy = known;
				return true;
			}
			Type type = value.GetType();
			if (value is Object)
			{
				return true;
			}
			if (value is Delegate)
			{
				return false;
			}
			if (value is Array)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					if (TryCopyValue(source.GetValue(i), stub, map, out element))
					{
						array.SetValue(element, i);
					}
				}
				copy = array;
				return true;
			}
			if (value is IList && type.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					TryCopyValue(item, stub, map, out element);
					list.Add(element);
				}
				copy = list;
				return true;
			}
			if (value is IDictionary && stub)
			{
				IDictionary table = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					object element;
					TryCopyValue(entry.Value, stub, map, out element);
					table[entry.Key] = element;
				}
				copy = table;
				return true;
			}
			if (type.Namespace != null && type.Namespace.StartsWith("System"))
			{
				return false;
			}
			if (type.IsDefined(typeof(SerializableAttribute)) || type.Assembly == typeof(Engine).Assembly)
			{
				copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, type, map);
				return true;
			}
			return stub;
		}
	}
}
