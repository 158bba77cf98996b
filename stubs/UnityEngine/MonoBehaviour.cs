// Stand-in for the Unity engine's MonoBehaviour, written from this game's calls; not Unity's code.
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Base of the game's scripts: coroutines and print.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine to its first yield now, then once a frame as its yields allow.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		/// <summary>Starts the named method as a coroutine; StopCoroutine(name) can end it.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			return Engine.StartCoroutine(this, Engine.Invoke(this, methodName) as IEnumerator, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
