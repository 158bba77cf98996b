/*
 * Marks a loader as loaded once every SmoothMoves bone animation under this object reports
 * HasInitialized, polling every half second and stopping after the first success; with no such
 * children it succeeds on the first check.
 */
using UnityEngine;
using System.Collections;

public class ActorLoaderCheck : LoaderCheck
{
    SmoothMoves.BoneAnimation[] boneAnims;

    public override void Start()
    {
        base.Start();
        // Collected once at Start, so bone animations added later are not polled.
        boneAnims = GetComponentsInChildren<SmoothMoves.BoneAnimation>();

        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            bool allInitialized = true;
            foreach (SmoothMoves.BoneAnimation boneAnim in boneAnims)
            {
                allInitialized &= boneAnim.HasInitialized;
            }
            if (allInitialized == true)
            {
                HasLoaded = true;
                break;
            }
        }
    }

}
