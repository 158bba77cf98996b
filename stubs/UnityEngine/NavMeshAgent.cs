// Stand-in for the Unity engine's NavMeshAgent, written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Walks its transform toward the destination in a straight line at speed, across the flat
	/// floor at its own height (there is no navigation mesh), until within stoppingDistance.
	/// </summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, baseOffset, stoppingDistance;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		Vector3 mDestination;
		bool mStopped;

		/// <summary>True from SetDestination until ResetPath.</summary>
		public bool hasPath { get; private set; }

		public Vector3 nextPosition => transform.position;

		/// <summary>Distance left on the floor to the destination; 0 without a path.</summary>
		public float remainingDistance => hasPath ? Flat(mDestination - transform.position).magnitude : 0f;

		static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

		public bool SetDestination(Vector3 target)
		{
			mDestination = target;
			hasPath = true;
			return true;
		}

		/// <summary>Halts until Resume; the path is kept.</summary>
		public void Stop(bool stopUpdates = false)
		{
			mStopped = true;
		}

		public void Resume()
		{
			mStopped = false;
		}

		public void ResetPath()
		{
			hasPath = false;
		}

		/// <summary>Moves the agent by the offset along the floor.</summary>
		public void Move(Vector3 offset)
		{
			transform.position += Flat(offset);
		}

		internal override void EngineFrame()
		{
			float left = remainingDistance;
			if (hasPath && !mStopped && left > stoppingDistance)
			{
				transform.position += Flat(mDestination - transform.position) * (Math.Min(speed * Time.deltaTime, left - stoppingDistance) / left);
			}
		}
	}

	/// <summary>How hard an agent steers around others (not simulated here).</summary>
	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1,
		HighQualityObstacleAvoidance = 4
	}
}
