/*
 * Runs coroutines as Job objects and keeps them in a dictionary keyed by job id, so subclasses can
 * stop, pause and resume them as a group. StartJob and StartJobAsCoroutine register a job and
 * subscribe CompletedJob, which removes the job once it completes. OnPauseGame and OnResumeGame
 * set IsPaused and pause or resume the registered jobs. Awake creates the dictionary, so overrides
 * of Awake must call the base before any job starts.
 */
using Utility;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Entity : MonoBehaviour
{
    #region MEMBER_VARIABLES
    /// <summary>
    /// Holds only jobs that have not yet reported completion.
    /// </summary>
    Dictionary<long, Job> mActiveJobHashtable;
    bool mIsPaused = false;
    /// <summary>Yielded to wait one frame.</summary>
    protected const object Nil = null;
    #endregion
    #region ACCESSORS
    public bool IsPaused
    {
        get {return mIsPaused;} 
        set {mIsPaused = value;} 
    }
    #endregion

    #region MONOBEHAVIOUR
    protected virtual void Awake()
    {
        mActiveJobHashtable = new Dictionary<long, Job>();

    }
    
    protected virtual void Start()
    {
    }
    #endregion



    #region ANIMATION
    /// <summary>
    /// Subscribed to each job's completion event; removing an id that is not present does nothing.
    /// </summary>
    public void CompletedJob(bool killed, long jobID)
    {
        // The job has finished, so remove it from the 
        // hashtable.
        mActiveJobHashtable.Remove(jobID);
    }
    
    /// <summary>
    /// Creates a job, registers it and returns its id for StopJob; Add throws if the id is already
    /// registered.
    /// </summary>
    public long StartJob(IEnumerator coroutine, bool shouldStart = true, bool canBePaused = true, bool canBeKilled = true)
    {
        // There is only one constructor for Job and it requires
        // that a coroutine be passed, so we can ensure that this is
        // a valid type to be put in the hashtable.
        Job newJob = Job.make(coroutine, shouldStart);
        newJob.jobComplete += this.CompletedJob;
        mActiveJobHashtable.Add(newJob.JobID, newJob);
        
        newJob.CanBePaused = canBePaused;
        newJob.CanBeKilled = canBeKilled;

        return newJob.JobID;
    }

    /// <summary>
    /// Ignores unknown or finished ids; unlike StopAllJobs, it does not check CanBeKilled.
    /// </summary>
    public void StopJob(long jobId)
    {
        if (mActiveJobHashtable.ContainsKey(jobId))
        {
            mActiveJobHashtable[jobId].kill();
        }
    }
    
    /// <summary>
    /// Jobs created with canBeKilled false keep running.
    /// </summary>
    public void StopAllJobs()
    {
        if (mActiveJobHashtable != null)
        {
            foreach(KeyValuePair<long, Job> job in mActiveJobHashtable)
            {
                if (job.Value.CanBeKilled)
                {
                    job.Value.kill();
                }
            }
        }
    }

    /// <summary>
    /// Jobs created with canBePaused false keep running.
    /// </summary>
    public void PauseAllJobs()
    {
        foreach (KeyValuePair<long, Job> job in mActiveJobHashtable)
        {
            if (job.Value.CanBePaused)
            {
               job.Value.pause();
            }
        }
    }
    
    /// <summary>
    /// Unpauses the jobs that were stopped; performs no operation on 
    /// jobs that were not stopped.
    /// </summary>
    public void UnpauseAllJobs()
    {
        foreach (KeyValuePair<long, Job> job in mActiveJobHashtable)
        {
            job.Value.unpause();
        }
    }
    
    /// <summary>
    /// Registers a job without starting it and returns its startAsCoroutine enumerator for the
    /// caller to yield.
    /// </summary>
    public IEnumerator StartJobAsCoroutine(IEnumerator coroutine, bool canBePaused = true, bool canBeKilled = true)
    {
        Job newJob = Job.make(coroutine, false);
        newJob.jobComplete += this.CompletedJob;
        mActiveJobHashtable.Add(newJob.JobID, newJob);

        newJob.CanBePaused = canBePaused;
        newJob.CanBeKilled = canBeKilled;

        return newJob.startAsCoroutine();
    }
    
    /// <summary>
    /// Same as the overload above, but also returns the job id through jobID.
    /// </summary>
    public IEnumerator StartJobAsCoroutine(IEnumerator coroutine, out long jobID, bool canBePaused = true, bool canBeKilled = true)
    {
        Job newJob = Job.make(coroutine, false);
        newJob.jobComplete += this.CompletedJob;
        mActiveJobHashtable.Add(newJob.JobID, newJob);

        newJob.CanBePaused = canBePaused;
        newJob.CanBeKilled = canBeKilled;


        // Output jobID to the caller, so the caller can kill it.
        jobID = newJob.JobID;
        return newJob.startAsCoroutine();
    }

    #endregion


    #region LEVEL_NOTIFICATION
    /// <summary>
    /// Overrides must call the base so that the jobs are paused.
    /// </summary>
    public virtual void OnPauseGame()
    {
        mIsPaused = true;
        PauseAllJobs();
    }
    
    public virtual void OnResumeGame()
    {
        mIsPaused = false;
        UnpauseAllJobs();
    }
    #endregion


    #region DEBUGGING

    public void ListActiveJobs()
    {
        print("Active jobs for " + this.name);
        foreach (KeyValuePair<long, Job> job in mActiveJobHashtable)
        {
            print("JobID " + job.Value.JobID + " with enumerator " +
                            mActiveJobHashtable[job.Value.JobID].Coroutine);
        }
        print ("Number of active jobs:" + mActiveJobHashtable.Count);
    }

    #endregion

    public int GetNumberActiveJobs()
    {
        return mActiveJobHashtable.Count;
    }
}
