/*
 * Cross-fades two sprites without end. Sprite1's alpha falls to 0 while Sprite2's rises by the
 * same amount each frame, then the pair waits DelayAtDown seconds. The fade then runs the other
 * way and waits DelayAtUp seconds. OnEnable starts the loop as a job, but only when either sprite
 * is visible, and OnDisable keeps the component enabled while one of them is still visible.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// Makes two sprites fade in and out at the same rate.
/// </summary>
public class DualSpriteAlphaAnimation : Entity 
{
    public tk2dSprite Sprite1;
    public tk2dSprite Sprite2;
    public float AlphaRate;
    public float DelayAtDown;
    public float DelayAtUp;


    /// <summary>
    /// Id of the Animate job. It is stopped before a new job starts, so restarting does not leave
    /// an earlier loop running.
    /// </summary>
    long mAnimateJobId;



    void OnEnable()
    {
        if (Sprite1.renderer.isVisible || Sprite2.renderer.isVisible)
        {    
            StopJob(mAnimateJobId);
            mAnimateJobId = StartJob(Animate(), true, true, true);
        }
    }

    
    void OnDisable()
    {
        if (!Sprite1.renderer.isVisible && !Sprite2.renderer.isVisible)
        {
            StopJob(mAnimateJobId);
        }
        else
        {
            // Turning the component back on keeps the fade running while either sprite can still
            // be seen.
            enabled = true;
        }

    }

    /// <summary>
    /// Colors are read once per cycle, and both phases then work on the local copies. For example,
    /// with AlphaRate 2 at 60 fps alpha changes by about 0.033 per frame, so one fade takes about
    /// 30 frames (0.5 s). When Sprite1 passes a bound, it is clamped and Sprite2 is set to the
    /// opposite bound.
    /// </summary>
    protected virtual IEnumerator Animate()
    {
        // Infinite loop
        while (true)
        {
            Color c = Sprite1.color;
            Color c2 = Sprite2.color;

            // Animate sprites alphas
            while (c.a > 0.0f) 
            {
                c.a -= AlphaRate*Time.deltaTime;
                c2.a += AlphaRate*Time.deltaTime;

                if (c.a < 0.0f) 
                {
                    c.a = 0.0f;
                    c2.a = 1.0f;
                }
                Sprite1.color = c;
                Sprite2.color = c2;

                yield return null;
            }

            // Wait at (0, 1) alphas
            yield return new WaitForSeconds(DelayAtDown);

            // Animate sprites alphas
            while (c.a < 1.0f) 
            {
                c.a += AlphaRate*Time.deltaTime;
                c2.a -= AlphaRate*Time.deltaTime;

                if (c.a > 1.0f) 
                {
                    c.a = 1.0f;
                    c2.a = 0.0f;
                }

                Sprite1.color = c;
                Sprite2.color = c2;

                yield return null;
            }

            // Wait at (1, 0) alphas
            yield return new WaitForSeconds(DelayAtUp);
        }
    }


    public void StopAnimate()
    {
        // After the job stops, both sprites are left fully opaque rather than at a cross-fade
        // endpoint.
        StopJob(mAnimateJobId);

        // Just to be sure
        Sprite1.color = new Color(Sprite1.color.r, Sprite1.color.g, Sprite1.color.b, 1.0f);
        Sprite2.color = new Color(Sprite2.color.r, Sprite2.color.g, Sprite2.color.b, 1.0f);
    }

}
