/*
 * Runs a looping character demo with a blinking loop, timed idle and run phases, weapon-specific
 * layered animations and a per-weapon screen offset and scale. Start launches the blink loop and
 * the no-weapon idle. SetDemoWeapon caches the chosen weapon's animation names and sets its idle
 * targets. DemoCo cycles the body and weapon clips through idle and run and sets mCurrentState,
 * which SwitchWeaponCo and SetScaleAndOffset read. AdjustScaleAndOffset eases the transform toward
 * the targets that SetScaleAndOffset writes.
 */
using UnityEngine;
using System.Collections;



public class WarehouseFrankDemo : Actor
{
    /// <summary>
    /// DemoCo alternates Idle and Running. SetScaleAndOffset handles only those two states, so any
    /// other state leaves the targets unchanged, except for Minigun, whose case ignores the state.
    /// </summary>
    private enum State
    {
        Idle,
        Running,
        Attacking
    }

    /// <summary>
    /// While this is true, WeaponIdleRunAnimations skips its random animation. SwitchWeaponCo
    /// clears it once its weapon-in clip has finished.
    /// </summary>
    private bool mIsChangingWeapons;
    private WeaponName mCurrentDemoWeapon;
    private WeaponName mNextDemoWeapon;
    private State mCurrentState;
    private Player mPlayer;
    /// <summary>
    /// These clip names come from the current weapon's BaseAnimations through SetDemoWeapon, so
    /// they match mCurrentDemoWeapon only after that call.
    /// </summary>
    private string mWeaponIdle;
    private string mWeaponIdleToRun;
    private string mWeaponRun;
    private string mWeaponRunSlow;
    private string mWeaponRunToIdle;
    private string mWeaponInIdle;
    private string mWeaponInRun;

    private Transform mMotion;
    /// <summary>
    /// mInitPos is the base position that the x offset is added to. mInitScale is the scale target
    /// in every case of SetScaleAndOffset.
    /// </summary>
    private Vector3 mInitPos;
    private float mInitScale;

    /// <summary>
    /// The plain fields are targets set by SetScaleAndOffset. The "Current" fields hold the eased
    /// values that AdjustScaleAndOffset writes to the transform.
    /// </summary>
    private float mWarehouseFrankXOffset;
    private float mWarehouseFrankCurrentXOffset;
    private float mWarehouseFrankScale = 1.0f;
    private float mWarehouseFrankCurrentScale = 1.0f;

    private void Start()
    {
        // Start runs the blink loop as a job before the idle clip plays.
        StartJob(PlayerBlink(), true, true);

        PlayAnimation("idle no weapons", PlayMode.StopSameLayer);
    }

    /// <summary>
    /// Each pass reads the current weapon's interval and arrays again, so a weapon change takes
    /// effect on the next pass. The float Random.Range includes its maximum, while the int form
    /// excludes it: with 3 animations the index is 0, 1 or 2.
    /// </summary>
    private IEnumerator WeaponIdleRunAnimations()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.MinRandomIdleRunInterval,
                                                           mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.MaxRandomIdleRunInterval));

            // If the animation array is empty, the pass only waits and the loop continues.
            if (mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.RandomIdleRunAnimation.Length > 0 && !mIsChangingWeapons)
            {
                if (mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.RandomAnimationSound.Length > 0)
                {
                    var soundNumber = Random.Range(0, mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.RandomAnimationSound.Length);
                    AudioController.Play(mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.RandomAnimationSound[soundNumber]);
                }

                var animNumber = Random.Range(0, mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.RandomIdleRunAnimation.Length);
                PlayAnimation(mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.RandomIdleRunAnimation[animNumber], PlayMode.StopSameLayer);
                // Waiting for the clip keeps the next interval from starting during it, so random
                // animations never overlap.
                yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(mPlayer.GetWeapon(mCurrentDemoWeapon).FireArmAnimations.RandomIdleRunAnimation[animNumber])));
            }
        }
    }

    /// <summary>
    /// Each frame moves the current values toward the targets by the fraction deltaTime*10. For
    /// example, at 60 fps t is about 0.167, so scale going from 1 to 1.2 reaches about 1.033 after
    /// one frame. Lerp clamps t at 1, so a frame longer than 0.1 s snaps straight to the target.
    /// The position is set absolutely from mInitPos, which overrides any other x movement of
    /// mTransform.
    /// </summary>
    private IEnumerator AdjustScaleAndOffset()
    {
        while (true)
        {
            mWarehouseFrankCurrentScale = Mathf.Lerp(mWarehouseFrankCurrentScale, mWarehouseFrankScale, Time.deltaTime * 10.0f);
            mWarehouseFrankCurrentXOffset = Mathf.Lerp(mWarehouseFrankCurrentXOffset, mWarehouseFrankXOffset, Time.deltaTime * 10.0f);

            mTransform.localScale = new Vector3(mWarehouseFrankCurrentScale, mWarehouseFrankCurrentScale, mWarehouseFrankCurrentScale);
            mTransform.position = mInitPos + new Vector3(mWarehouseFrankCurrentXOffset, 0, 0);

            yield return null;
        }
    }

    /// <summary>
    /// Every listed case targets mInitScale, so only the x offset differs between weapons. For
    /// example, Pistol gives 0 when idle and 0.1 when running. A weapon not listed here keeps the
    /// previous targets.
    /// </summary>
    private void SetScaleAndOffset(WeaponName weapon, State state)
    {
        switch (weapon)
        {
            case WeaponName.Bat:
            case WeaponName.Bird:
            case WeaponName.Bowl:
            case WeaponName.Machinegun:
            case WeaponName.Pistol:

                switch (state)
                {
                    case State.Idle:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.0f;
                        break;
                    case State.Running:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.1f;
                        break;
                }

                break;

            case WeaponName.Bazooka:

                switch (state)
                {
                    case State.Idle:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.17f;
                        break;
                    case State.Running:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.17f;
                        break;
                }

                break;

            case WeaponName.Chainsaw:

                switch (state)
                {
                    case State.Idle:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.2f;
                        break;
                    case State.Running:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.2f;
                        break;
                }

                break;

            case WeaponName.Club:
            case WeaponName.Axe:
            case WeaponName.Shotgun:
            case WeaponName.Revolver:
                switch (state)
                {
                    case State.Idle:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.1f;
                        break;
                    case State.Running:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.1f;
                        break;
                }

                break;

            case WeaponName.Sword:
            case WeaponName.Katana:
            case WeaponName.Flamethrower:
            case WeaponName.Plasmagun:
            case WeaponName.Lightsaber:

                switch (state)
                {
                    case State.Idle:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.12f;
                        break;
                    case State.Running:
                        mWarehouseFrankScale = mInitScale;
                        mWarehouseFrankXOffset = 0.12f;
                        break;
                }

                break;

            // Minigun sets its targets without checking the state.
            case WeaponName.Minigun:

                mWarehouseFrankScale = mInitScale;
                mWarehouseFrankXOffset = 0.25f;

                break;
        }
    }

    /// <summary>
    /// SetDemoWeapon must run before the demo coroutines use the cached names. It also resets the
    /// targets to the weapon's Idle values.
    /// </summary>
    private void SetDemoWeapon(WeaponName weaponName)
    {
        mCurrentDemoWeapon = weaponName;
        mWeaponIdle = mPlayer.GetWeapon(mCurrentDemoWeapon).BaseAnimations.WeaponIdle;
        mWeaponIdleToRun = mPlayer.GetWeapon(mCurrentDemoWeapon).BaseAnimations.WeaponIdleToRun;
        mWeaponRun = mPlayer.GetWeapon(mCurrentDemoWeapon).BaseAnimations.WeaponRun;
        mWeaponRunSlow = mPlayer.GetWeapon(mCurrentDemoWeapon).BaseAnimations.WeaponRunSlow;
        mWeaponRunToIdle = mPlayer.GetWeapon(mCurrentDemoWeapon).BaseAnimations.WeaponRunToIdle;
        mWeaponInIdle = mPlayer.GetWeapon(mCurrentDemoWeapon).BaseAnimations.IdleWeaponIn;
        mWeaponInRun = mPlayer.GetWeapon(mCurrentDemoWeapon).BaseAnimations.RunWeaponIn;

        SetScaleAndOffset(weaponName, State.Idle);
    }

    private void SwitchWeapon(WeaponName weaponName)
    {
    }

    /// <summary>
    /// The weapon-in clip plays over the run or idle loop, and then the loop is replayed only if
    /// mCurrentState still matches. DemoCo may change phase during the wait, and replaying a stale
    /// loop would override the new phase.
    /// </summary>
    private IEnumerator SwitchWeaponCo()
    {
        if (mCurrentState == State.Running)
        {
            PlayAnimation(mWeaponInRun);
            PlayAnimation(mWeaponRun);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(mWeaponInRun)));

            if (mCurrentState == State.Running)
            {
                PlayAnimation(mWeaponRun);
            }
        }
        else
        {
            PlayAnimation(mWeaponInIdle);
            PlayAnimation(mWeaponIdle);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(mWeaponInIdle)));

            if (mCurrentState == State.Idle)
            {
                // Both idle clips are rewound so the body and weapon loops restart on the same
                // frame.
                ActorBA[mPlayer.BaseIdle].time = 0.0f;
                ActorBA[mWeaponIdle].time = 0.0f;
                PlayAnimation(mPlayer.BaseIdle);
                PlayAnimation(mWeaponIdle);
            }
        }

        // Both branches reach this line, so random idle and run animations resume after either
        // kind of switch.
        mIsChangingWeapons = false;
    }

    /// <summary>
    /// Entries play in order. Empty sound strings are skipped. An AnimTime of 0 waits for the clip
    /// plus one frame, and any other value waits that many seconds, which can cut the clip short or
    /// hold after it ends.
    /// </summary>
    private IEnumerator PlayWeaponAnimations(WeaponAnimation[] weaponAnims)
    {
        for (int i = 0; i < weaponAnims.Length; ++i)
        {
            if (weaponAnims[i].SwingSound != string.Empty)
            {
                AudioController.Play(weaponAnims[i].SwingSound);
            }

            if (weaponAnims[i].GruntSound != string.Empty)
            {
                AudioController.Play(weaponAnims[i].GruntSound);
            }

            if (weaponAnims[i].AnimTime == 0.0f)
            {
                // StopAll also stops the idle and run loops, so they are not playing when the
                // sequence ends.
                PlayAnimation(weaponAnims[i].Anim, PlayMode.StopAll);

                for (int j = 0; j < weaponAnims[i].ConcurrentAnimations.Length; ++j)
                {
                    PlayAnimation(weaponAnims[i].ConcurrentAnimations[j]);
                }

                yield return StartCoroutine(StartJobAsCoroutine(WaitForAnimPlusOneFrame(weaponAnims[i].Anim)));
            }
            else
            {
                PlayAnimation(weaponAnims[i].Anim, PlayMode.StopAll);

                for (int j = 0; j < weaponAnims[i].ConcurrentAnimations.Length; ++j)
                {
                    PlayAnimation(weaponAnims[i].ConcurrentAnimations[j]);
                }

                yield return new WaitForSeconds(weaponAnims[i].AnimTime);
            }
        }

        // One more frame passes after the last entry before control returns to the caller.
        yield return null;
    }

    /// <summary>
    /// A request for the weapon already shown is ignored.
    /// </summary>
    public void WeaponSwitch(WeaponName weapon)
    {
        if (weapon != mCurrentDemoWeapon)
        {
            SwitchWeapon(weapon);
        }
    }

    /// <summary>
    /// The blink plays every 0.5 to 2.5 seconds. If ActorBA is null, that pass skips the blink, but
    /// the loop keeps running.
    /// </summary>
    private IEnumerator PlayerBlink()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0.5f, 2.5f));

            if (ActorBA != null)
            {
                PlayAnimation("blink");
            }
        }
    }

    /// <summary>
    /// After one second of idle, the loop repeats: idle for 2.5 to 5 s, idle-to-run, run for 2.5 to
    /// 5 s, run-to-idle. mCurrentState is updated before each transition so SwitchWeaponCo can tell
    /// which loop to restore.
    /// </summary>
    private IEnumerator DemoCo()
    {
        SwitchWeapon(mCurrentDemoWeapon);
        ActorBA.Play(mPlayer.BaseIdle);
        ActorBA.Play(mWeaponIdle);

        yield return new WaitForSeconds(1.0f);

        while (true)
        {
            mCurrentState = State.Idle;
            SetScaleAndOffset(mCurrentDemoWeapon, mCurrentState);
            ActorBA.Play(mPlayer.BaseIdle);
            ActorBA.Play(mWeaponIdle);
            yield return new WaitForSeconds(Random.Range(2.5f, 5.0f));

            mCurrentState = State.Running;

            // A weapon-in clip that is still playing is handed to its run version at the same
            // time, for example 0.4 s into the idle version becomes 0.4 s into the run version, so
            // the draw continues without restarting.
            if (ActorBA.IsPlaying(mWeaponInIdle))
            {
                float animTime = ActorBA[mWeaponInIdle].time;
                StopAnimation(mWeaponInIdle);
                ActorBA[mWeaponInRun].time = animTime;
                PlayAnimation(mWeaponInRun);
            }

            SetScaleAndOffset(mCurrentDemoWeapon, mCurrentState);
            PlayAnimation(mPlayer.BaseIdleToRun);
            PlayAnimation(mWeaponIdleToRun);
            // Only the body transition clip is waited on before both run loops start.
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(mPlayer.BaseIdleToRun)));
            ActorBA.Play(mPlayer.BaseRun);
            ActorBA.Play(mWeaponRun);
            yield return new WaitForSeconds(Random.Range(2.5f, 5.0f));

            mCurrentState = State.Idle;
            SetScaleAndOffset(mCurrentDemoWeapon, mCurrentState);

            // This mirrors the handoff above, moving a running weapon-in clip back to its idle
            // version at the same time.
            if (ActorBA.IsPlaying(mWeaponInRun))
            {
                float animTime = ActorBA[mWeaponInRun].time;
                StopAnimation(mWeaponInRun);
                ActorBA[mWeaponInIdle].time = animTime;
                PlayAnimation(mWeaponInIdle);
            }

            ActorBA.Play(mPlayer.BaseRunToIdle);
            ActorBA.Play(mWeaponRunToIdle);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(mPlayer.BaseRunToIdle)));
        }
    }
}
