/*
 * Drives scenery subway trains. Subway plays a passing sound and shakes the camera whenever its
 * renderer becomes visible, and SubwayCar animates its door groups. SubwayWithDoors stops a train
 * in stages: once no roundtrip sprite is visible it hides them and waits 4 s. It then plays the
 * stopping animation, opens all car doors 13.5 s later and calls the caller's callback 2 s after
 * that. Cleanup cancels the sequence and puts everything back.
 */
using UnityEngine;

public class Subway : Entity
{	
    private void OnBecameVisible()
    {
        AudioController.Play("SubwayPassing");
        God.Instance.ShakeCamera(4.0f, 0.02f);
    }
}

public class SubwayCar : Entity
{
    public GameObject[] LeftDoors;
    public GameObject[] RightDoors;

    public void OpenDoors()
    {
        StartJob(OpenDoorsCo());
    }

    public void CloseDoors()
    {
        foreach(GameObject go in LeftDoors)
        {
            go.animation.Play("LeftDoorReset");
        }

        foreach(GameObject go in RightDoors)
        {
            go.animation.Play("RightDoorReset");
        }
    }

    private System.Collections.IEnumerator OpenDoorsCo()
    {
        // Each car waits a random 0 to 0.2 s before opening, so the cars do not open in lockstep.
        yield return new WaitForSeconds(Random.Range(0, 0.2f));

        AudioController.Play("SubwayOpenDoors");

        foreach(GameObject go in LeftDoors)
        {
            go.animation.Play("LeftDoorOpen");
        }

        foreach(GameObject go in RightDoors)
        {
            go.animation.Play("RightDoorOpen");
        }
    }
}

public class SubwayWithDoors : Entity
{
    public tk2dSprite[] RoundtripSubway;
    public SubwayCar[] Cars;

    private System.Action mTrainStopped;
    private long mStopTrainJobId;

    public void StopTrain(System.Action trainStopped)
    {
        mTrainStopped = trainStopped;
        mStopTrainJobId = StartJob(StopTrainCo());
    }

    private void OpenDoors()
    {
        foreach(SubwayCar sc in Cars)
        {
            sc.OpenDoors();
        }
    }

    private void CloseDoors()
    {
        foreach(SubwayCar sc in Cars)
        {
            sc.CloseDoors();
        }
    }

    /// <summary>
    /// True if any sprite's renderer is visible; an empty array gives false.
    /// </summary>
    private bool isRoundtripSubwayVisible()
    {
        bool visible = false;
        foreach(tk2dSprite rs in RoundtripSubway)
        {
            visible |= rs.renderer.isVisible;
        }
        return visible;
    }

    private System.Collections.IEnumerator StopTrainCo()
    {
        while(isRoundtripSubwayVisible())
        {
            yield return null;
        }

        // Hides the shared parent of the roundtrip sprites, found through the first one.
        RoundtripSubway[0].transform.parent.gameObject.SetActive(false);
        yield return new WaitForSeconds(4.0f);
        Stop();
    }


    private long mStoppingJobId;

    private void Stop()
    {
        animation.Play("SubwayStopping");
        AudioController.Play("SubwayStopping");

        mStoppingJobId = StartJob(Stopping());
    }

    private System.Collections.IEnumerator Stopping()
    {
        yield return new WaitForSeconds(13.5f);

        OpenDoors();

        yield return new WaitForSeconds(2.0f);

        mTrainStopped();
    }

    public void Cleanup()
    {
        StopJob(mStoppingJobId);
        StopJob(mStopTrainJobId);

        AudioController.Stop("SubwayStopping");

        CloseDoors();
        animation.Play("SubwayReset");
        Transform t = transform.parent;
        // The parent is parked at x = -100 and the roundtrip sprites are shown again, ready for
        // another StopTrain.
        t.position = new Vector3(-100f, t.position.y, t.position.z);
        RoundtripSubway[0].transform.parent.gameObject.SetActive(true);
    }
}
