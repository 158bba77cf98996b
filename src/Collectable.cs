/*
 * A pooled pickup that shows itself and then flickers before it returns to the pool, and that
 * grants energy, cash and ammo when the Player enters its trigger. Generate starts the lifetime
 * job and keeps its id; Reset, or a pickup in OnTriggerEnter, stops that job before the object is
 * returned to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Linq.Expressions;

public class Collectable : Entity
{
    public float MaxTimeOnScreen = 4.0f;

    public int Energy = 0;
    public int Cash = 0;
    public float Ammo = 0.0f;

    Player mPlayer = null;
    MeshRenderer[] mRenderers = null;
    Animation mAnimation = null;
    /// <summary>
    /// -1 until Generate stores the id of the running TicTac job.
    /// </summary>
    long mTicTacJobId = -1;


    Transform mTransform = null;

    protected override void Awake()
    {
        base.Awake();

        mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        mRenderers = GetComponentsInChildren<MeshRenderer>();
        mAnimation = GetComponentInChildren<Animation>();

        if (HUDRoot.go == null)
        {
            // Destroys only this component, not the GameObject, and returns before mTransform is
            // cached.
            Destroy(this);
            return;
        }

        mTransform = transform;
    }

    public void Generate()
    {
        // Renderers are turned back on because TicTac's flicker may have left them off the last
        // time this pooled object was used.
        foreach (MeshRenderer mr in mRenderers)
            mr.enabled = true;
        if (mAnimation != null)
            mAnimation.Play();
        mTicTacJobId = StartJob(TicTac(), true, true, true);
    }

    public void Reset()
    {
        StopJob(mTicTacJobId);
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.GetComponent<Player>() == null)
            return;

        // A player with no energy or variable energy cannot collect, and the pickup stays in the
        // scene.
        if (mPlayer.Energy <= 0.0f || mPlayer.VariableEnergy <= 0.0f)
            return;

        if (Energy > 0)
        {
            AudioController.Play("Food Pickup");
            mPlayer.Energy += Energy;
            mPlayer.VariableEnergy = mPlayer.Energy;
        }

        if (Cash > 0)
        {
            GameParticleController.Instance.ShowScreenText(Cash, Color.white, 0.0f, mTransform);
            DataManager.Instance.NumberOfCoins += Cash;
            DataManager.Instance.Gold += Cash;
            AudioController.Play("Valuable Pickup");
        }

        if (Ammo > 0.0f)
        {
            AudioController.Play("Heavy firearm weapon in");

            List<InventoryWeapon> prevWeapons = new List<InventoryWeapon>();
            for (int i = 0; i < DataManager.Instance.EquippedWeapons.Length; ++i)
            {
                if (DataManager.Instance.EquippedWeapons[i] != WeaponName.Nada)
                {
                    InventoryWeapon cWeapon = DataManager.Instance.GetWeapon(DataManager.Instance.EquippedWeapons[i]);
                    if (cWeapon.WType == WeaponType.FirearmContinuousShot ||
                        cWeapon.WType == WeaponType.FirearmPressAndRelease ||
                        cWeapon.WType == WeaponType.FirearmSingleShot)
                    {
                        prevWeapons.Add(cWeapon);
                    }
                }
            }

            // Rounds half of the equipped firearms upward: 3 firearms give 2 refills, 1 gives 1
            // and 0 gives none.
            int numWeaponsToRefill = (int)(prevWeapons.Count / 2.0f + 0.5f);

            for (int i = 0; i < numWeaponsToRefill; ++i)
            {
                // Each refill draws its index independently, so one weapon can be chosen more than
                // once.
                int index = UnityEngine.Random.Range(0, prevWeapons.Count);

                // Adds a fraction of the weapon's maximum ammo at its current level, truncated: a
                // maximum of 30 with Ammo 0.5 adds 15.
                DataManager.Instance.SetWeaponAmmo(prevWeapons[index].Name,
                    (prevWeapons[index].CurrentAmmo + (int)(prevWeapons[index].MaxAmountOfAmmo[prevWeapons[index].CurrentLevel - 1] * Ammo)),
                    mPlayer.WeaponBeingUsed == prevWeapons[index].Name);
            }
        }

        StopJob(mTicTacJobId);
        ObjectPoolController.Destroy(gameObject);
    }

    IEnumerator TicTac()
    {
        // Visible and still for MaxTimeOnScreen minus one second before the flicker starts.
        yield return new WaitForSeconds(MaxTimeOnScreen - 1.0f);

        float interval = 0.15f;

        while (interval > 0.0f)
        {
            foreach (MeshRenderer mr in mRenderers)
                mr.enabled = !mr.enabled;

            yield return new WaitForSeconds(interval);
            // The toggle wait shrinks each step: with 0.02 s frames it drops by 0.006 s per
            // toggle, so 0.15 reaches zero after about 25 toggles.
            interval -= 0.3f * Time.deltaTime;
        }

        ObjectPoolController.Destroy(gameObject);
    }
}
