/*
 * Actor base class that drives a SmoothMoves bone animation: it plays clips singly or in sequence,
 * waits out a clip's duration (clip length divided by play speed), and sums durations.
 * PlayAnimations and PlayAnimationsAndWait run the sequence through Entity's job system, which is
 * also what UnloadEverything stops before it unloads clips, destroys bones and the mesh, and
 * clears the animation's references.
 */
using UnityEngine;
using System.Collections;

public class Actor : Entity
{
    public SmoothMoves.BoneAnimation ActorBA = null;

    protected Transform mTransform = null;
    protected CharacterController mController = null;
    protected new Animation mAnimation = null;

    //run through StopAllJobs when unloading so we stop all coroutines that are running
    protected bool Unloading = false;

    protected override void Awake()
    {
        base.Awake();

        mTransform = transform;
        // ActorBA must already be assigned when Awake runs, because its animation is read here
        // without a null check.
        mAnimation = ActorBA.animation;
        mController = GetComponent<CharacterController>();
    }

    protected void PlayAnimations(string[] anims, PlayMode playMode = PlayMode.StopSameLayer)
    {
        StartJob(PlayAnimationsCo(anims, playMode), true, true, true);
    }

    /// <summary>
    /// Each clip is started and fully waited out before the next, so the total run time equals
    /// GetAnimationsTime for the same array.
    /// </summary>
    private IEnumerator PlayAnimationsCo(string[] anims, PlayMode playMode = PlayMode.StopSameLayer)
    {
        for (int i = 0; i < anims.Length; ++i)
            yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait(anims[i], playMode), true, true));
    }

    protected IEnumerator PlayAnimationsAndWait(string[] anims, PlayMode playMode = PlayMode.StopSameLayer)
    {
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsCo(anims, playMode), true, true));
    }

    protected void PlayAnimation(string anim, PlayMode playMode = PlayMode.StopSameLayer)
    {
        if (anim != null && anim != string.Empty && ActorBA != null)
            ActorBA.Play(anim, playMode);
    }

    protected void StopAnimation(string anim)
    {
        if (anim != null && anim != string.Empty)
            ActorBA.Stop(anim);
    }

    /// <summary>
    /// Same wait as WaitForAnim plus one extra frame, so that code after it runs once the clip has
    /// ended rather than on its final frame; null or empty names finish at once.
    /// </summary>
    protected IEnumerator WaitForAnimPlusOneFrame(string anim)
    {
        if (anim != null && anim != string.Empty)
        {
            yield return new WaitForSeconds(ActorBA[anim].length / ActorBA[anim].speed);
            yield return null;
        }
    }

    /// <summary>
    /// Null waits one frame, an empty name finishes immediately, and any other name waits length /
    /// speed seconds: a 2 s clip at speed 0.5 waits 4 s.
    /// </summary>
    protected IEnumerator WaitForAnim(string anim)
    {
        float timeToWait = 0.0f;
        if (anim != null)
        {
            if (anim != string.Empty)
            {
                timeToWait = ActorBA[anim].length / ActorBA[anim].speed;
                yield return new WaitForSeconds(timeToWait);
            }
        }
        else
            yield return null;
    }

    protected IEnumerator WaitForAnims(string[] anims)
    {
        float timeToWait = GetAnimationsTime(anims);
        yield return new WaitForSeconds(timeToWait);
    }

    protected IEnumerator PlayAnimationAndWait(string anim, PlayMode playMode = PlayMode.StopSameLayer)
    {
        if (anim != null && anim != string.Empty)
        {
            ActorBA.Play(anim, playMode);
            yield return new WaitForSeconds(ActorBA[anim].length / ActorBA[anim].speed);
        }
    }

    /// <summary>
    /// Returns playback duration, not clip length: a 1.5 s clip at speed 3 gives 0.5.
    /// </summary>
    protected float GetAnimationTime(string anim)
    {
        if (anim != string.Empty)
            return (ActorBA[anim].length / ActorBA[anim].speed);
        else
            return 0.0f;
    }

    /// <summary>
    /// Empty names add 0, so ["walk", "", "jump"] gives walk time plus jump time.
    /// </summary>
    protected float GetAnimationsTime(string[] anims)
    {
        float time = 0.0f;
        for (int i = 0; i < anims.Length; ++i)
            time += GetAnimationTime(anims[i]);
        return time;
    }


    public virtual void UnloadEverything()
    {
        // Set before the jobs are stopped so coroutines that check this flag can see the actor is
        // being torn down.
        Unloading = true; //stops coroutines that are still running

        StopAllJobs();

        UnloadAnimations();

        //Destroy the actor loader's bones
        for (int i = 0; i < ActorBA.mBoneTransforms.Length; ++i)
        {
            if (ActorBA.mBoneTransforms[i] != null)
            {
                Destroy(ActorBA.mBoneTransforms[i].gameObject);
            }
        }
        if (ActorBA.mLocalTransform != null)
        {
            Destroy(ActorBA.mLocalTransform.gameObject);
            ActorBA.mLocalTransform = null;
        }

        // Cleared after the bone objects it relied on are destroyed.
        ActorBA.ReferenceBoneAnimation = null;

        //destroy the mesh
        Destroy(ActorBA.GetComponent<SkinnedMeshRenderer>().sharedMesh);
        // Nulling the mesh reference after Destroy leaves the renderer holding nothing.
        ActorBA.GetComponent<SkinnedMeshRenderer>().sharedMesh = null;
    }

    public void UnloadAnimations()
    {
        foreach (AnimationState anim in ActorBA.animation)
        {
            Resources.UnloadAsset(anim.clip);
        }
    }
}
