/*
 * Relays renderer visibility changes to the parent's Enemy, skipping them while the application
 * quits, when God is absent, or while a level loads.
 */
using UnityEngine;

public class EnemyVisibilityMessages : MonoBehaviour
{
	private Enemy		mEnemy;

	private bool		mQuitting;

	void OnApplicationQuit()
	{
		mQuitting = true;
	}

	void Awake()
	{
		// Needs a parent that carries an Enemy component.
		mEnemy = transform.parent.GetComponent<Enemy>();
	}

	void OnBecameVisible()
	{
		if (!mQuitting && God.Instance != null && !God.Instance.LoadingLevel)
		{
			mEnemy.Visible();
		}
	}

	void OnBecameInvisible()
	{
		if (!mQuitting && God.Instance != null && !God.Instance.LoadingLevel)
		{
			mEnemy.Invisible();
		}
	}
}
