using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Utility;
using Xunit;

/// <summary>An Entity that starts jobs from its own code, as the game's classes do; it notes each step.</summary>
public class Worker : Entity
{
	public readonly List<string> Steps = new List<string>();

	/// <summary>Steps forever (or n times), running the given action at each step.</summary>
	public IEnumerator Loop(string name, Action each = null, int n = int.MaxValue)
	{
		for (int i = 0; i < n; i++)
		{
			Steps.Add(name);
			each?.Invoke();
			yield return null;
		}
	}

	/// <summary>Waits on a job as the bosses and cinematics do, then notes it went on.</summary>
	public IEnumerator WaitFor(IEnumerator job)
	{
		yield return StartCoroutine(StartJobAsCoroutine(job, true, true));
		Steps.Add("after");
	}
}

/// <summary>Job's rules through Entity's StartJob, StopJob, StopAllJobs, PauseAllJobs, UnpauseAllJobs and StartJobAsCoroutine.</summary>
public class JobTests : GameTest
{
	readonly Worker mWorker;
	/// <summary>Each jobComplete raised: "killed id" or "ended id".</summary>
	readonly List<string> mCompleted = new List<string>();

	public JobTests()
	{
		mWorker = Scenes.Make("Worker", null, null, typeof(Worker)).GetComponent<Worker>();
	}

	int StepsOf(string name)
	{
		return mWorker.Steps.Count(s => s == name);
	}

	/// <summary>Starts a job through the Entity and listens to the Job it keeps in its table.</summary>
	long Start(IEnumerator routine, bool canBePaused = true, bool canBeKilled = true)
	{
		long id = mWorker.StartJob(routine, true, canBePaused, canBeKilled);
		Listen(id);
		return id;
	}

	void Listen(long id)
	{
		var table = (Dictionary<long, Job>)typeof(Entity).GetField("mActiveJobHashtable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mWorker);
		table[id].jobComplete += (killed, jobId) => mCompleted.Add((killed ? "killed " : "ended ") + jobId);
	}

	[Fact]
	public void StopAllJobsKillsTheKillableOnesAndEachJobCompletesOnce()
	{
		long a = Start(mWorker.Loop("a"));
		long b = Start(mWorker.Loop("b"));
		long c = Start(mWorker.Loop("c"), true, false);
		long d = Start(mWorker.Loop("d", null, 2));
		Assert.Empty(mCompleted);
		Engine.Step(4);
		Assert.Equal(new[] { "ended " + d }, mCompleted);

		mWorker.StopAllJobs();
		Engine.Step(3);
		Assert.Equal(5, StepsOf("a"));
		Assert.Equal(5, StepsOf("b"));
		Assert.Equal(8, StepsOf("c"));
		Assert.Equal(new[] { "ended " + d, "killed " + a, "killed " + b }, mCompleted);
		Assert.Equal(1, mWorker.GetNumberActiveJobs());

		// kill() ignores CanBeKilled.
		mWorker.StopJob(c);
		Engine.Step(3);
		Assert.Equal(8, StepsOf("c"));
		Assert.Equal("killed " + c, mCompleted.Last());
		Assert.Equal(0, mWorker.GetNumberActiveJobs());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AJobKillsItselfOrAllJobsFromItsOwnStep()
	{
		long other = Start(mWorker.Loop("other"));
		long self = 0;
		self = Start(mWorker.Loop("self", () => mWorker.StopJob(self)));
		Engine.Step(2);
		long all = Start(mWorker.Loop("all", () => mWorker.StopAllJobs()));
		Engine.Step(4);

		// The first step runs inside make, before the job is in the table: the kills land at the second.
		Assert.Equal(2, StepsOf("self"));
		Assert.Equal(2, StepsOf("all"));
		Assert.Equal(3, StepsOf("other"));
		Assert.Equal(new[] { "killed " + self, "killed " + other, "killed " + all }, mCompleted);
		Assert.Equal(0, mWorker.GetNumberActiveJobs());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PauseHoldsThePausableJobsUntilUnpause()
	{
		long held = Start(mWorker.Loop("held"));
		Start(mWorker.Loop("free"), false);
		Engine.Step(2);
		mWorker.PauseAllJobs();
		Engine.Step(3);
		Assert.Equal(3, StepsOf("held"));
		Assert.Equal(6, StepsOf("free"));

		mWorker.UnpauseAllJobs();
		Engine.Step(2);
		Assert.Equal(5, StepsOf("held"));

		// A paused job still ends when killed.
		mWorker.PauseAllJobs();
		mWorker.StopJob(held);
		Engine.Step();
		Assert.Equal(new[] { "killed " + held }, mCompleted);
	}

	[Fact]
	public void StartJobAsCoroutineIsWaitedOnUntilTheJobEndsOrIsKilled()
	{
		mWorker.StartCoroutine(mWorker.WaitFor(mWorker.Loop("job", null, 3)));
		Engine.Step(5);
		Assert.Equal(new[] { "job", "job", "job", "after" }, mWorker.Steps);

		mWorker.Steps.Clear();
		mWorker.StartCoroutine(mWorker.WaitFor(mWorker.Loop("endless")));
		Engine.Step(3);
		Assert.DoesNotContain("after", mWorker.Steps);
		mWorker.StopAllJobs();
		Engine.Step(2);
		Assert.Equal(new[] { "endless", "endless", "endless", "endless", "after" }, mWorker.Steps);
		Assert.Equal(0, mWorker.GetNumberActiveJobs());
		Assert.Empty(Engine.Errors);
	}
}
