/*
 * Lazily finds the JobManager in the scene, or creates one on a new GameObject.
 */
using UnityEngine;

public class JobManager : MonoBehaviour
{
  private static JobManager mInstance = null;
  private long mCounter = 0;

  public static JobManager instance
  {
    get
    {
      if (!mInstance)
      {
        mInstance = FindObjectOfType(typeof(JobManager)) as JobManager;
        if (!mInstance)
        {
          GameObject managerObject = new GameObject("JobManager");
          mInstance = managerObject.AddComponent<JobManager>();
        }
      }
      return mInstance;
    }
  }

  public long Counter
  {
    // Each read increments the counter before returning it, so the first read returns 1.
    get
    {
      mCounter++;
      return mCounter;
    }
  }

  void OnApplicationQuit()
  {
    // Clears the cached instance on quit, so a later access searches for an instance or creates
    // one again.
    mInstance = null;
  }
}
