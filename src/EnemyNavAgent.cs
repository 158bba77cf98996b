/*
 * Keeps pointing this object's NavMeshAgent at the object tagged Player. A looping coroutine
 * re-sends the player's current position after a random wait, so the agent's path follows the
 * player as they move.
 */
using UnityEngine;

public class EnemyNavAgent : Entity {

	private NavMeshAgent mNavMeshAgent;
	private Transform mTarget;
	private Transform mTransform;

	private float mStartTime = 0;

	// Use this for initialization
	private void Start () {
		mStartTime = Time.time;

		mNavMeshAgent = GetComponent<NavMeshAgent>();
		mNavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		// Each agent picks its own speed between 0.7 and 1.5 once, at start.
		mNavMeshAgent.speed = UnityEngine.Random.Range(0.7f, 1.5f);
		mTarget = GameObject.FindGameObjectWithTag("Player").transform;
		mTransform = GetComponent<Rigidbody>().transform;

		StartJob(Navigate(), true, true, true);
	}

	private System.Collections.IEnumerator Navigate()
	{
		while (true)
		{
			mNavMeshAgent.SetDestination(mTarget.position);

			// A new random wait of 0.7 to 1.5 seconds on each pass keeps agents from repathing in
			// step.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.7f, 1.5f));
		}
	}
}
