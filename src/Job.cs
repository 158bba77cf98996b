using System;
using System.Collections;

namespace Utility
{
	/// <summary>
	/// A coroutine that can be paused, unpaused and killed, with an id from JobManager. It runs on
	/// the JobManager object (or, through startAsCoroutine, on whoever yields it) and raises
	/// jobComplete once when it ends, never from inside make or kill.
	/// </summary>
	public class Job
	{
		/// <summary>
		/// Raised once: killed is true when kill() ended the job.
		/// </summary>
		public event Action<bool, long> jobComplete;
		// Filters for Entity's PauseAllJobs and StopAllJobs; kill() and unpause() ignore them.
		public bool CanBePaused;
		public bool CanBeKilled;

		IEnumerator mCoroutine;
		long mJobID;
		bool mPaused;
		bool mKilled;
		bool mInMake;

		public long JobID
		{
			get { return mJobID; }
		}

		public IEnumerator Coroutine
		{
			get { return mCoroutine; }
		}

		Job(IEnumerator coroutine, bool shouldStart)
		{
			mCoroutine = coroutine;
			mJobID = JobManager.instance.Counter;
			if (shouldStart)
			{
				// The first step runs now, as a coroutine's does; an end reached inside make is
				// reported a frame later, once the maker has subscribed to jobComplete.
				mInMake = true;
				JobManager.instance.StartCoroutine(Run());
				mInMake = false;
			}
		}

		public static Job make(IEnumerator coroutine, bool shouldStart)
		{
			return new Job(coroutine, shouldStart);
		}

		/// <summary>
		/// For a job made without starting: the caller yields StartCoroutine on this, which steps
		/// the job and ends when it ends or is killed.
		/// </summary>
		public IEnumerator startAsCoroutine()
		{
			return Run();
		}

		/// <summary>
		/// Only marks the job: it is not stepped again and reports at its next step.
		/// </summary>
		public void kill()
		{
			mKilled = true;
		}

		public void pause()
		{
			mPaused = true;
		}

		public void unpause()
		{
			mPaused = false;
		}

		IEnumerator Run()
		{
			while (!mKilled)
			{
				if (mPaused)
				{
					yield return null;
				}
				else if (mCoroutine.MoveNext() && !mKilled)
				{
					yield return mCoroutine.Current;
				}
				else
				{
					break;
				}
			}
			if (mInMake)
			{
				yield return null;
			}
			if (jobComplete != null)
			{
				jobComplete(mKilled, mJobID);
			}
		}
	}
}
