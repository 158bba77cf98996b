// Stand-in for the Unity engine's coroutine and yield types, written from this game's calls; not Unity's code.
using System.Collections;

namespace UnityEngine
{
	/// <summary>What a coroutine may yield to be held.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>Holds a coroutine for the given seconds of scaled time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	/// <summary>A running coroutine; yielding it holds the yielder until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mMethodName;
		internal bool mDone;
		/// <summary>What it yielded last.</summary>
		internal object mWait;
		/// <summary>When the WaitForSeconds it yielded ends, in scaled time.</summary>
		internal double mWaitUntil;
		/// <summary>The frame it last ran in: it runs once a frame at most.</summary>
		internal int mLastStepFrame;
		/// <summary>The coroutine that yielded this one; it goes on as soon as this one ends.</summary>
		internal Coroutine mParent;
	}

	/// <summary>A level load under way; done once the level has been put in.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;

		public bool isDone
		{
			get { return mDone; }
		}
	}
}
