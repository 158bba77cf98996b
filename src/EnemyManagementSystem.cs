/*
 * Spawns, tracks and removes enemies and places collectables for a level, as a scene-wide
 * singleton built on Entity's job system. GenerateEnemies or ActivateOnScreenEnemies start
 * GenerateEnemiesCo. Whenever fewer than the allowed number of enemies are on screen, it emits a
 * random enemy type at a position chosen by EnemyEmissionSpot, then copies the manager's settings
 * and callbacks onto the new enemy. Died moves an enemy from the on-screen list to the dying list;
 * GoneToHeaven takes it off the dying list and returns it to the object pool, and RemoveEnemy and
 * RemoveAllEnemies also end in GoneToHeaven. Reposition applies the same placement rules to an
 * existing enemy, using offsets stored on it. When the remaining count reaches zero and the
 * on-screen list empties, the player's movement timer is reset and AllEnemiesDeadCallBack fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



#region PUBLIC ENUMS

/// <summary>
/// Selects the placement that GenerateEnemiesCo and Reposition use; FromBottom and FromTop are
/// handled identically, by vertical placement.
/// </summary>
public enum EnemyEmissionPlace
{
    Default,
    // If default, it tries to equalize the enemies on both sides
    // so that most of the time you are on top of the enemies.
    FromBack,
    FromFront,
    FromBottom,
    FromTop,
    FromRight
}
#endregion


public class EnemyManagementSystem : Entity
{
    #region MEMBER_VARIABLES
    /// <summary>
    /// Cached by Instance after the first successful scene search; it stays null while no manager
    /// exists.
    /// </summary>
    private static EnemyManagementSystem mInstance;

    /// <summary>
    /// Copied onto each emitted enemy as its RepositionInsteadOfSuicide flag.
    /// </summary>
    public bool EnemyRepositionInsteadOfSuicide = true;
    /// <summary>
    /// Spawnable types. GenerateEnemiesCo picks an index at random and PutEnemyOnScreen takes one
    /// by index; that index then reads the type's prefab and offsets.
    /// </summary>
    public ManagedEnemyType[] Enemies;
    public EnemyEmissionPlace EnemyEmissionSpot;
    public bool EnemyRepositionSuicideImmediatelyIfNotVisible;	//Affects wether the enemies won turn around ot not
    public float EnemyChanceEnragedWhenRepositioned;	// Inherited on each enemy object.
    public float EnemyChanceOfSpawnInRage; //     "									 "
    /// <summary>
    /// Invoked once GenerateEnemiesCo has emitted its whole count and the on-screen list has
    /// emptied.
    /// </summary>
    public System.Action AllEnemiesDeadCallBack;
    /// <summary>
    /// Each collectable spawner picks one entry of its array at random, so each array must hold at
    /// least one prefab.
    /// </summary>
    public GameObject[] FoodCollectables;
    public GameObject[] ValuableCollectables;
    public GameObject[] AmmoCollectables;
    /// <summary>
    /// Depth range that enemies are clamped into on emission and on reposition; collectables use
    /// LevelMinZ plus 0.5 as their lower bound.
    /// </summary>
    public float LevelMinZ;
    public float LevelMaxZ;
    public float LevelMinZAttack;
    public float LevelMaxZAttack;
    /// <summary>
    /// Seconds between passes of the emission loop; Start raises values below 0.1 to 0.1.
    /// </summary>
    public float LoopPause = 1f;
    /// <summary>
    /// The y coordinate every spawned enemy and collectable is placed at.
    /// </summary>
    public float FloorHeight = -1.140224f;
    /// <summary>
    /// Passed to each emitted enemy through SetDifficultyFactor. IncreaseDifficulty multiplies it
    /// by 1.03 every 60 seconds, so after two steps it is 1.0609.
    /// </summary>
    public float DifficultyFactor = 1.0f;
    /// <summary>
    /// Player depth thresholds for vertical placement. Above PlayerZForLowerPlacement the enemy
    /// goes LowerZOffset below the player's z; below PlayerZForUpperPlacement it goes UpperZOffset
    /// above; when both hold, a coin flip decides.
    /// </summary>
    public float PlayerZForLowerPlacement;
    public float PlayerZForUpperPlacement;
    /// <summary>
    /// Copied onto every emitted or placed enemy.
    /// </summary>
    public float ChanceOfCollectable;
    public float ChanceOfAmmoCollectable;
    public float ChanceOfValuableCollectable;
    /// <summary>
    /// Read by GetMultiplierTimeOut to derive the multiplier time-out.
    /// </summary>
    public int LowestEnemyEnergy;

    /// <summary>
    /// Called when an enemy dies. Used to list kills.
    /// </summary>
    public System.Action DeadEnemyCallback;
    /// <summary>
    /// Copied onto each emitted enemy; RemoveEnemy invokes and clears the enemy's copy.
    /// </summary>
    public System.Action EnemyRemovedCallback;
    /// <summary>
    /// Invoked each time GenerateEnemiesCo emits an object that has an Enemy component.
    /// </summary>
    public System.Action EmittedEnemyCallback;

    /// <summary>
    /// Scales the points added to DataManager's total in Died; Start sets it to 1.
    /// </summary>
    private int mEnemyMultiplier;
    /// <summary>
    /// Cap on the on-screen list size, checked before each emission; IncreaseEnemies raises it by
    /// one every 40 seconds, up to 6.
    /// </summary>
    private int mMaxEnemiesOnScreen;
    /// <summary>
    /// Enemies still to emit; GenerateEnemiesCo and PutEnemyOnScreen decrement it for each pooled
    /// object they obtain.
    /// </summary>
    private int mTotalEnemyCount;
    private Camera mActorCamera;
    /// <summary>
    /// Enemies alive in play; GenerateEnemiesCo waits for this list to empty before it finishes.
    /// </summary>
    private List<Enemy> mOnScreenEnemyList;
    /// <summary>
    /// Enemies that Died has taken off screen but that GoneToHeaven has not yet returned to the
    /// pool.
    /// </summary>
    private List<Enemy> mDyingEnemies;
    private Player mPlayer;
    private int mHittableLayersMask;
    private InGameGUIViewController mInGameGUIViewController;
    /// <summary>
    /// Id of the latest generation job; starting another job overwrites it, so
    /// StopGeneratingEnemies reaches only the job started last.
    /// </summary>
    private long mGenerateEnemiesJobId = 0;
    #endregion


    #region SINGLETON
    /// <summary>
    /// Searches the scene on first use and caches the result. When no manager exists it prints a
    /// message, returns null and searches again on the next access.
    /// </summary>
    public static EnemyManagementSystem Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(EnemyManagementSystem)) as EnemyManagementSystem;

                if (mInstance == null)
                {
                    print("An EMS needs to exist in the scene.");
                }
            }
            return mInstance;
        }
    }
    #endregion

    #region ACCESSORS

    public int EnemyMultiplier
    {
        get {return mEnemyMultiplier;}
        set {mEnemyMultiplier = value;}
    }
    
    #endregion

    /// <summary>
    /// Resolves the camera, player and GUI controller by tag, so those tagged objects must exist
    /// when Start runs. The lists are created here, so the methods that use them need Start to have
    /// run first.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        mActorCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<Camera>();
        mOnScreenEnemyList = new List<Enemy>();
        mDyingEnemies = new List<Enemy>();
        mEnemyMultiplier = 1;
        mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
        // Bit mask with only the bit of the layer named "Clipped" set.
        mHittableLayersMask = 1 << LayerMask.NameToLayer("Clipped");
        if (LoopPause < 0.1f)
        {
            LoopPause = 0.1f;
        }
    }

    /// <summary>
    /// Returns false before Start has created the list.
    /// </summary>
    public bool AreEnemiesOnScreen()
    {
        if (mOnScreenEnemyList != null)
        {
            return (mOnScreenEnemyList.Count > 0);
        }
        return false;
    }

    /// <summary>
    /// Raises the on-screen cap by one every 40 seconds until it reaches 6, and leaves a cap
    /// already at 6 or above unchanged. Starting at 3, the cap is 6 after 120 seconds.
    /// </summary>
    IEnumerator IncreaseEnemies()
    {
        while (true)
        {
            yield return new WaitForSeconds(40);
            if (mMaxEnemiesOnScreen < 6)
            {
                mMaxEnemiesOnScreen++;
            }
        }
        
    }

    /// <summary>
    /// Compounds the difficulty factor by 3% per minute with no upper limit; each enemy receives
    /// the value current at its emission.
    /// </summary>
    IEnumerator IncreaseDifficulty()
    {
        while (true)
        {
            yield return new WaitForSeconds(60);
            DifficultyFactor*=1.03f;
        }
    }

    /// <summary>
    /// Hides the player's movement arrow, sets both counts and starts the emission job; calling it
    /// while a generation job is running starts a second job.
    /// </summary>
    public void GenerateEnemies(int totalEnemyCount, int maxEnemiesOnScreen)
    {
        mPlayer.HideMovementArrow();
        mMaxEnemiesOnScreen = maxEnemiesOnScreen;
        mTotalEnemyCount = totalEnemyCount;
        mGenerateEnemiesJobId = StartJob(GenerateEnemiesCo(), true, true, true);
    }

    /// <summary>
    /// Same as the two-argument GenerateEnemies but does not start the job; it pairs with
    /// PutEnemyOnScreen followed by ActivateOnScreenEnemies or the parameterless GenerateEnemies.
    /// </summary>
    public void SetNumberOfEnemies(int totalEnemyCount, int maxEnemiesOnScreen)
    {
        mPlayer.HideMovementArrow();
        mMaxEnemiesOnScreen = maxEnemiesOnScreen;
        mTotalEnemyCount = totalEnemyCount;
    }

    public int GetMaxEnemiesOnScreen()
    {
        return mMaxEnemiesOnScreen;
    }

    public void SetMaxEnemiesOnScreen(int numEnemies)
    {
        mMaxEnemiesOnScreen = numEnemies;
    }

    /// <summary>
    /// Starts emission with the counts already set.
    /// </summary>
    public void GenerateEnemies()
    {
        mGenerateEnemiesJobId = StartJob(GenerateEnemiesCo(), true, true, true);
    }

    /// <summary>
    /// Picks a spawn point at the player's depth, on the screen half that holds fewer enemies. The
    /// x comes from a random pixel in that half at mid-height, converted to world space; z is the
    /// player's z shifted by this type's offset according to the thresholds. If the shifted z
    /// leaves the level range, side placement is used instead. For example, player z 2 shifted down
    /// by a LowerZOffset of 1.5 with LevelMinZ 1 gives 0.5, so GetSidePos decides.
    /// </summary>
    Vector3 GetVerticalPos(int randType)
    {
        Vector3 v = new Vector3();
        
        
        // MoreEnemiesAtLeft is true on a tie, so with an empty list the right half is used.
        if (MoreEnemiesAtLeft())
        {
            v = mActorCamera.ScreenToWorldPoint(new Vector3(Random.Range(mActorCamera.pixelWidth/2.0f, mActorCamera.pixelWidth), 
                                                        mActorCamera.pixelHeight/2.0f,0));
        }
        else
        {            
            v = mActorCamera.ScreenToWorldPoint(new Vector3(Random.Range(0,mActorCamera.pixelWidth/2.0f), 
                                                        mActorCamera.pixelHeight/2.0f, 0));
        }
        v.y = FloorHeight;
        v.z = mPlayer.Position.z;
        if (mPlayer.Position.z>PlayerZForLowerPlacement &&
            mPlayer.Position.z<PlayerZForUpperPlacement)
        {
            // 50% chance in both directions
            if (Random.Range(0,2)<1)
                v.z-=Enemies[randType].LowerZOffset;
            else    
                v.z+=Enemies[randType].UpperZOffset;
        }
        else
        {
            // Outside the band at most one shift applies; if neither comparison holds, z stays at
            // the player's z.
            if (mPlayer.Position.z>PlayerZForLowerPlacement)
            {
                v.z-=Enemies[randType].LowerZOffset;
            }
            else if (mPlayer.Position.z<PlayerZForUpperPlacement)
            {
                v.z+=Enemies[randType].UpperZOffset;
            }            
        }
        if (v.z<LevelMinZ || v.z>LevelMaxZ)
        {
            return GetSidePos(randType);
        }
         return v;
    }
    
    /// <summary>
    /// Places the enemy beyond the screen edge opposite the enemy majority. It takes the mid-height
    /// point of the right or left edge in world space, pushes it outward by the type's SideOffset
    /// and gives it a random depth in the level range.
    /// </summary>
    Vector3 GetSidePos(int randType)
    {
        Vector3 v;

        if (MoreEnemiesAtLeft())
        {
            v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                        mActorCamera.pixelHeight/2.0f,0));      
            v.x+=Enemies[randType].SideOffset;
        }
        else
        {
            v = mActorCamera.ScreenToWorldPoint(new Vector3(0, 
                                                        mActorCamera.pixelHeight/2.0f,0));  
            v.x-=Enemies[randType].SideOffset;
        }
       
        v.y = FloorHeight;
        v.z = Random.Range(LevelMinZ,LevelMaxZ);
        return v;
            
            
    }
    
    /// <summary>
    /// With a one-in-three chance this hands off to GetBackPos, which can hand back with the same
    /// chance, so each call ends the chain with probability two-thirds. Otherwise it uses the right
    /// edge when the player's x scale is exactly -1 and the left edge for any other scale, pushed
    /// out by SideOffset.
    /// </summary>
    Vector3 GetFrontPos(int randType)
    {
        int r = Random.Range(0,3);
        if (r == 0)
        {
            return GetBackPos(randType);
        }
        else
        {
            Vector3 v;
            if (mPlayer.transform.localScale.x == -1)
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                            mActorCamera.pixelHeight/2.0f,0));      
                v.x+=Enemies[randType].SideOffset;
            }
            else
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(0, 
                                                            mActorCamera.pixelHeight/2.0f,0));  
                v.x-=Enemies[randType].SideOffset;
            }
           
            v.y = FloorHeight;
            v.z = Random.Range(LevelMinZ,LevelMaxZ);
            return v;
        }
    }


    /// <summary>
    /// Always uses the right screen edge, pushed out by a fixed 2 world units instead of a per-type
    /// offset.
    /// </summary>
    Vector3 GetFromRight(int randType)
    {
        Vector3 v;
        v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                    mActorCamera.pixelHeight/2.0f,0));      
        v.x+=2;
        v.y = FloorHeight;
        v.z = Random.Range(LevelMinZ,LevelMaxZ);
        return v;
    }

        
    /// <summary>
    /// Mirror of GetFrontPos: right edge when the player's x scale is exactly 1, left edge
    /// otherwise, with a one-in-three hand-off to GetFrontPos.
    /// </summary>
    Vector3 GetBackPos(int randType)
    {
        int r = Random.Range(0,3);
        if (r == 0)
        {
            return GetFrontPos(randType);
        }
        else
        {
            Vector3 v;
            if (mPlayer.transform.localScale.x == 1)
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                            mActorCamera.pixelHeight/2.0f,0));      
                v.x+=Enemies[randType].SideOffset;
            }
            else
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(0, 
                                                            mActorCamera.pixelHeight/2.0f,0));  
                v.x-=Enemies[randType].SideOffset;

            }
           
            v.y = FloorHeight;
            v.z = Random.Range(LevelMinZ,LevelMaxZ);
            return v;
        }
    }

    // REPOSITIONING FUNCTIONS FOR ENEMIES
    Vector3 RepositionOutsideColliders(Vector3 pos)
    {
        // Returns its input unchanged.
        return pos;
    }

    // Whole bunch of functions for repositioning
    Vector3 GetVerticalPos(Enemy e)
    {
        // Same placement as the index-based overload, but it uses the offsets stored on the enemy
        // and clamps an out-of-range z to the nearer level bound instead of switching to side
        // placement.
        Vector3 v = new Vector3();    
        if (MoreEnemiesAtLeft())
        {
            v = mActorCamera.ScreenToWorldPoint(new Vector3(Random.Range(mActorCamera.pixelWidth/2.0f, mActorCamera.pixelWidth), 
                                                        mActorCamera.pixelHeight/2.0f,0));
        }
        else
        {            
            v = mActorCamera.ScreenToWorldPoint(new Vector3(Random.Range(0,mActorCamera.pixelWidth/2.0f), 
                                                        mActorCamera.pixelHeight/2.0f,0));
        }
        v.y = FloorHeight;
        v.z = mPlayer.Position.z;
        if (mPlayer.Position.z>PlayerZForLowerPlacement &&
            mPlayer.Position.z<PlayerZForUpperPlacement)
        {
            // 50% chance in both directions
            if (Random.Range(0,2)<1)
                v.z-=e.LowerZOffset;
            else    
                v.z+=e.UpperZOffset;
        }
        else
        {
            if (mPlayer.Position.z>PlayerZForLowerPlacement)
            {
                v.z-=e.LowerZOffset;
            }
            else if (mPlayer.Position.z<PlayerZForUpperPlacement)
            {
                v.z+=e.UpperZOffset;
            }            
        }
        // With LevelMaxZ 5, a shifted z of 6.2 becomes 5.
        if (v.z<LevelMinZ)
        {
            v.z = LevelMinZ;
        }
        else if (v.z>LevelMaxZ)
        {
            v.z = LevelMaxZ;
        }
         return v;
    }
    
    /// <summary>
    /// Enemy-based counterpart of GetSidePos(int), using the SideOffset copied onto the enemy at
    /// emission.
    /// </summary>
    Vector3 GetSidePos(Enemy e)
    {
        Vector3 v;

        if (MoreEnemiesAtLeft())
        {
            v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                        mActorCamera.pixelHeight/2.0f,0));      
            v.x+=e.SideOffset;
        }
        else
        {
            v = mActorCamera.ScreenToWorldPoint(new Vector3(0, 
                                                        mActorCamera.pixelHeight/2.0f,0));  
            v.x-=e.SideOffset;
        }
       
        v.y = FloorHeight;
        v.z = Random.Range(LevelMinZ,LevelMaxZ);
        return v;
    }
    
    /// <summary>
    /// Enemy-based counterpart of GetFrontPos(int), with the same one-in-three hand-off to
    /// GetBackPos(Enemy).
    /// </summary>
    Vector3 GetFrontPos(Enemy e)
    {
        int r = Random.Range(0,3);
        if (r == 0)
        {
            return GetBackPos(e);
        }
        else
        {
            Vector3 v;
            if (mPlayer.transform.localScale.x == -1)
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                            mActorCamera.pixelHeight/2.0f,0));      
                v.x+=e.SideOffset;
            }
            else
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(0, 
                                                            mActorCamera.pixelHeight/2.0f,0));  
                v.x-=e.SideOffset;
            }
           
            v.y = FloorHeight;
            v.z = Random.Range(LevelMinZ,LevelMaxZ);
            return v;
        }
    }


    /// <summary>
    /// Does not use the enemy; the result matches GetFromRight(int).
    /// </summary>
    Vector3 GetFromRight(Enemy e)
    {
        Vector3 v;
        v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                    mActorCamera.pixelHeight/2.0f,0));      
        v.x+=2;
        v.y = FloorHeight;
        v.z = Random.Range(LevelMinZ,LevelMaxZ);
        return v;
    }

        
    /// <summary>
    /// Enemy-based counterpart of GetBackPos(int), with a one-in-three hand-off to
    /// GetFrontPos(Enemy).
    /// </summary>
    Vector3 GetBackPos(Enemy e)
    {
        int r = Random.Range(0,3);
        if (r == 0)
        {
            return GetFrontPos(e);
        }
        else
        {
            Vector3 v;
            if (mPlayer.transform.localScale.x == 1)
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(mActorCamera.pixelWidth, 
                                                            mActorCamera.pixelHeight/2.0f,0));      
                v.x+=e.SideOffset;
            }
            else
            {
                v = mActorCamera.ScreenToWorldPoint(new Vector3(0, 
                                                            mActorCamera.pixelHeight/2.0f,0));  
                v.x-=e.SideOffset;

            }
           
            v.y = FloorHeight;
            v.z = Random.Range(LevelMinZ,LevelMaxZ);
            return v;
        }
    }


    /// <summary>
    /// On each pass, if the on-screen list is below the cap, it picks a random type, chooses a
    /// position by EnemyEmissionSpot, takes an instance from the pool and configures it. It then
    /// waits LoopPause seconds whether or not it emitted. Once the remaining count reaches zero,
    /// the coroutine checks every frame until the on-screen list is empty.
    /// </summary>
    IEnumerator GenerateEnemiesCo()
    {
        while (mTotalEnemyCount>0)
        {
            if (mOnScreenEnemyList.Count < mMaxEnemiesOnScreen)
            {
                Vector3 pos = new Vector3();
                // Integer Random.Range excludes its upper bound, so every index of Enemies can be
                // chosen; Enemies must hold at least one entry.
                int randType = Random.Range(0,Enemies.Length);

                switch (EnemyEmissionSpot)
                {
                    case EnemyEmissionPlace.Default:
                        // Chooses vertical or side placement by a coin flip when either threshold
                        // comparison holds, and side placement otherwise.
                        if (mPlayer.Position.z>PlayerZForLowerPlacement ||
                            mPlayer.Position.z<PlayerZForUpperPlacement)
                        {
                            int rand = Random.Range(0,2);
                            if (rand == 0)
                            {
                                pos = GetVerticalPos(randType);
                            }
                            else
                            {
                                pos = GetSidePos(randType);
                            }
                        }
                        else
                        {
                            pos = GetSidePos(randType);
                        }

                        // Keeps z within the level range whatever the helper returned.
                        pos.z = Mathf.Clamp(pos.z, LevelMinZ, LevelMaxZ);
                        break; 

                    case EnemyEmissionPlace.FromFront:
                        pos = GetFrontPos(randType);
                        pos.z = Mathf.Clamp(pos.z, LevelMinZ, LevelMaxZ);
                        break;
                    case EnemyEmissionPlace.FromRight:
                        pos = GetFromRight(randType);
                        pos.z = Mathf.Clamp(pos.z, LevelMinZ, LevelMaxZ);
                        break;
                    case EnemyEmissionPlace.FromBack:
                        pos = GetBackPos(randType);
                        pos.z = Mathf.Clamp(pos.z, LevelMinZ, LevelMaxZ);
                        break;
                    case EnemyEmissionPlace.FromBottom:
                    case EnemyEmissionPlace.FromTop:
                        pos = GetVerticalPos(randType);
                        pos.z = Mathf.Clamp(pos.z, LevelMinZ, LevelMaxZ);
                        break;
                }
                GameObject enemy = ObjectPoolController.Instantiate(Enemies[randType].EnemyPrefab, 
                                                                              pos, Quaternion.identity);      
            
                // A null result means the pool gave no object; the count and the list are then
                // unchanged, and the loop tries again after LoopPause.
                if (enemy != null)
                {
                    Enemy e = enemy.GetComponent<Enemy>();
                    if (e != null)     
                    {
                        // Stored on the enemy so that Reposition can place it later without
                        // knowing its type index.
                        e.SideOffset = Enemies[randType].SideOffset;                    
                        e.LowerZOffset = Enemies[randType].LowerZOffset;
                        e.UpperZOffset = Enemies[randType].UpperZOffset;

                        if (EmittedEnemyCallback!=null)
                            EmittedEnemyCallback();

                        e.EnemyDeadCallback = DeadEnemyCallback;
                        e.EnemyRemovedCallback = EnemyRemovedCallback;
                        e.RepositionInsteadOfSuicide = EnemyRepositionInsteadOfSuicide;
                        e.RepositionOrSuicideImmediatelyIfNotVisible = EnemyRepositionSuicideImmediatelyIfNotVisible;
                        // An enemy flagged to override keeps its own chance.
                        if (!e.OverrideEMSChanceOfRepositionRage)
                        {
                            e.ChanceOfEnragedWhenRepositioned = EnemyChanceEnragedWhenRepositioned;
                        }
                        if (!e.OverrideEMSChanceOfSpawnInRage)
                        {
                            e.ChanceOfSpawnInRage = EnemyChanceOfSpawnInRage;
                        }

                        e.ChanceOfCollectable = ChanceOfCollectable;
                        e.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
                        e.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
                        
                        e.enabled = true;
                        // Put the difficulty factor.
                        e.SetDifficultyFactor(DifficultyFactor);

                        e.Initialize();
                        // The enemy joins the list only after Initialize; from then on it counts
                        // toward the cap and toward MoreEnemiesAtLeft.
                        mOnScreenEnemyList.Add(e);
                    }                
                    // The count is decremented even when the object lacks an Enemy component, so
                    // such an object uses up one emission without being tracked.
                    mTotalEnemyCount--;
                }
            }
            yield return new WaitForSeconds(LoopPause);
        }
        // When all the enemies are killed, shoot a callback.
        while (mOnScreenEnemyList.Count > 0)
        {
            yield return null;
        }
        // Reached only after every emitted enemy has left the on-screen list through Died or
        // RemoveEnemy; enemies still in the dying list do not delay it.
        mPlayer.ResetMovementTimer();
        if (AllEnemiesDeadCallBack!=null)
            AllEnemiesDeadCallBack();
        
    }
    
    /// <summary>
    /// Puts an enemy of the given type on the floor at pos and tracks it with a reduced setup: only
    /// LiteInitialize and the collectable chances. It counts against the remaining total, and
    /// ActivateOnScreenEnemies later gives it the full Initialize. Returns null when the pool
    /// yields nothing.
    /// </summary>
    public Enemy PutEnemyOnScreen(int enemyType, Vector3 pos)
    {
        pos.y = FloorHeight;
        GameObject enemy = ObjectPoolController.Instantiate(Enemies[enemyType].EnemyPrefab, 
                                                                              pos, Quaternion.identity);  
            
        if (enemy != null)
        {
            Enemy e = enemy.GetComponent<Enemy>();
            e.LiteInitialize();
            e.ChanceOfCollectable = ChanceOfCollectable;
            e.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
            e.ChanceOfValuableCollectable = ChanceOfValuableCollectable;

            if (e != null)
            {
                e.enabled = true;
                mOnScreenEnemyList.Add(e);
            }
            
            mTotalEnemyCount--;
            return e;
        }
        return null;                
    }

    /// <summary>
    /// Calls Initialize on every enemy in the on-screen list, then starts emission with the current
    /// counts.
    /// </summary>
    public void ActivateOnScreenEnemies()
    {
        foreach(Enemy e in mOnScreenEnemyList)
            e.Initialize();

        mGenerateEnemiesJobId = StartJob(GenerateEnemiesCo(), true, true, true);   
    }
    

    /// <summary>
    /// Entity.StopJob kills only registered jobs, so an unknown or completed id is ignored.
    /// </summary>
    public void StopGeneratingEnemies()
    {
        StopJob(mGenerateEnemiesJobId);
    }

    /// <summary>
    /// Counts enemies strictly left of the player and compares that count with the rest, which
    /// includes enemies at the same x. Two left and one right gives 2 &gt;= 1, so true; one left
    /// and two right gives false.
    /// </summary>
    bool MoreEnemiesAtLeft()
    {
        int counter = 0;
        foreach (Enemy e in mOnScreenEnemyList)
        {
            if (e.Position.x<mPlayer.Position.x)
                counter++;
        }
        if (counter >= mOnScreenEnemyList.Count - counter)
            return true;

        return false;
    }
    

    /// <summary>
    /// Fires the enemy's death callback once, updates kill statistics for the current weapon,
    /// awards points and XP, and moves the enemy to the dying list. GoneToHeaven must follow to
    /// return the enemy to the pool.
    /// </summary>
    public void Died(Enemy e)
    {
        if (e.EnemyDeadCallback != null)
        {
            e.EnemyDeadCallback();
            e.EnemyDeadCallback = null;
        }

        DataManager.Instance.Kills++;
        DataManager.Instance.TotalKills++;

        // Weapons other than these three add no per-weapon kill.
        switch (mPlayer.WeaponBeingUsed)
        {
            case WeaponName.Katana:
            DataManager.Instance.KatanaTotalKills++;
            break;
            case WeaponName.Bat:
            DataManager.Instance.BatTotalKills++;
            break;
            case WeaponName.Flamethrower:
            DataManager.Instance.FlameTotalKills++;
            break;

        }

        // The stored total multiplies the points by EnemyMultiplier, while the GUI receives the
        // unmultiplied points.
        DataManager.Instance.TotalPoints+=e.Points * mEnemyMultiplier;
        mInGameGUIViewController.AddScore(e.Points);
        mInGameGUIViewController.AddToMultiplier();
        // XP is the enemy's energy over 50, divided by a third of the player level plus one.
        // Energy 150 at player level 2 gives 3 / 1 = 3 XP.
        mPlayer.XP += e.Energy/50.0f/((DataManager.Instance.PlayerLevel+1)/3.0f);
        mOnScreenEnemyList.Remove(e);
        mDyingEnemies.Add(e);
    }

    /// <summary>
    /// Stops the enemy's animation, marks it KO, kills its killable jobs, disables it and its
    /// NavMeshAgent, drops it from the dying list and returns the object to the pool. The object
    /// must carry Enemy and NavMeshAgent components.
    /// </summary>
    public void GoneToHeaven(GameObject go)
    {
        Enemy e = go.GetComponent<Enemy>();
        e.ActorBA.animation.Stop();
        e.mCurrentState = EnemyState.KO;
        e.StopAllJobs();
        e.enabled = false;
        mDyingEnemies.Remove(e);
        go.GetComponent<NavMeshAgent>().enabled = false;
        ObjectPoolController.Destroy(go);
    }
    
    /// <summary>
    /// Moves an existing enemy to a new position by the same rules as emission, then resumes its
    /// pursuit. Any EnemyEmissionSpot value without its own case is handled as Default.
    /// </summary>
    public void Reposition(Enemy e)
    {
        Vector3 v = new Vector3();
        switch (EnemyEmissionSpot)
        {
            default:
            case EnemyEmissionPlace.Default:
                if (mPlayer.Position.z>PlayerZForLowerPlacement ||
                    mPlayer.Position.z<PlayerZForUpperPlacement)
                {
                    int rand = Random.Range(0,2);
                    if (rand == 0)
                    {
                        v = GetVerticalPos(e);
                    }
                    else
                    {
                        v = GetSidePos(e);
                    }
                }
                else
                {
                    v = GetSidePos(e);
                }

                v.z = Mathf.Clamp(v.z, LevelMinZ, LevelMaxZ);
                break;    
            case EnemyEmissionPlace.FromFront:
                v = GetFrontPos(e);
                v.z = Mathf.Clamp(v.z, LevelMinZ, LevelMaxZ);
                break;
            case EnemyEmissionPlace.FromRight:
                v = GetFromRight(e);
                v.z = Mathf.Clamp(v.z, LevelMinZ, LevelMaxZ);
                break;
            case EnemyEmissionPlace.FromBack:
                v = GetBackPos(e);
                v.z = Mathf.Clamp(v.z, LevelMinZ, LevelMaxZ);
                break;
            case EnemyEmissionPlace.FromBottom:
            case EnemyEmissionPlace.FromTop:
                v = GetVerticalPos(e);
                v.z = Mathf.Clamp(v.z, LevelMinZ, LevelMaxZ);
                break;
        }

        e.SetPosition(v);
        e.ResumeEnemyPursuit();
    }


    /// <summary>
    /// Removes an enemy without counting a kill: it fires and clears the enemy's removed callback,
    /// stops tracking it and sends it through GoneToHeaven, so no score or statistics change.
    /// </summary>
    public void RemoveEnemy(Enemy e)
    {
        if (e.EnemyRemovedCallback != null)
        {
            e.EnemyRemovedCallback();
            e.EnemyRemovedCallback = null;
        }
        mOnScreenEnemyList.Remove(e);
        GoneToHeaven(e.gameObject);
    }

    /// <summary>
    /// Stops emission, then tears down every on-screen and dying enemy. The loops run backwards
    /// because each removal shrinks the list being indexed. Removed callbacks are cleared first, so
    /// the teardown notifies no listeners.
    /// </summary>
    public void RemoveAllEnemies()
    {
        StopJob(mGenerateEnemiesJobId);
        for (int i = mOnScreenEnemyList.Count - 1; i >= 0; --i)
        {
            mOnScreenEnemyList[i].EnemyRemovedCallback = null;
            RemoveEnemy(mOnScreenEnemyList[i]);
        }

        if (mOnScreenEnemyList.Count != 0)
        {
            Debug.LogWarning("Onscreen enemies list leak");
        }

        for (int i = mDyingEnemies.Count - 1; i >= 0; --i)
        {
            mDyingEnemies[i].EnemyRemovedCallback = null;
            GoneToHeaven(mDyingEnemies[i].gameObject);
        }

        if (mDyingEnemies.Count != 0)
        {
            Debug.LogWarning("Dying enemies list leak");
        }

        mDyingEnemies.Clear();

    }

    // Collectables

    Vector3 CapCollectablePos(Vector3 pos)
    {
        // Keeps x within the current checkpoint's range and z between LevelMinZ plus 0.5 and
        // LevelMaxZ. With LevelMinZ 1, a z of 1.2 becomes 1.5.
        if (pos.x < CheckpointManager.Instance.GetCurrentCheckpointMinX())
        {
            pos.x = CheckpointManager.Instance.GetCurrentCheckpointMinX();
        }
        else if (pos.x > CheckpointManager.Instance.GetCurrentCheckpointMaxX())
        {
            pos.x = CheckpointManager.Instance.GetCurrentCheckpointMaxX();
        }
        if (pos.z > LevelMaxZ)
        {
            pos.z = LevelMaxZ;
        }
        else if (pos.z < LevelMinZ+0.5f)
        {
            pos.z =LevelMinZ+0.5f;
        }
        return pos;
    }

    /// <summary>
    /// Places a random food prefab on the floor at the capped position; the tag set here lets
    /// RemoveAllCollectables find it.
    /// </summary>
    public void InstantiateFoodCollectable(Vector3 pos)
    {
        pos.y = FloorHeight;
        pos = CapCollectablePos(pos);
        GameObject collectable = ObjectPoolController.Instantiate(FoodCollectables
                                                       [Random.Range(0,FoodCollectables.Length)], 
                                                        pos,Quaternion.identity);

        if (collectable != null)
        {
            //Do this here for inspector usability
            Collectable c = collectable.GetComponent<Collectable>();
            c.Generate();
            collectable.tag = "Collectable";
        }
    }

    /// <summary>
    /// Same as InstantiateFoodCollectable, drawing from the valuable prefabs.
    /// </summary>
    public void InstantiateValuableCollectable(Vector3 pos)
    {
        pos.y = FloorHeight;
        pos = CapCollectablePos(pos);
        GameObject collectable = ObjectPoolController.Instantiate(ValuableCollectables
                                                       [Random.Range(0,ValuableCollectables.Length)], 
                                                        pos, Quaternion.identity);

        if (collectable != null)
        {
            //Do this here for inspector usability
            Collectable c = collectable.GetComponent<Collectable>();
            c.Generate();
            collectable.tag = "Collectable";
        }
    }
    /// <summary>
    /// Same as InstantiateFoodCollectable, drawing from the ammo prefabs.
    /// </summary>
    public void InstantiateAmmoCollectable(Vector3 pos)
    {
        pos.y = FloorHeight;
        pos = CapCollectablePos(pos);
        GameObject collectable = ObjectPoolController.Instantiate(AmmoCollectables
                                                       [Random.Range(0,AmmoCollectables.Length)], 
                                                        pos, Quaternion.identity);

        if (collectable != null)
        {
            //Do this here for inspector usability
            Collectable c = collectable.GetComponent<Collectable>();
            c.Generate();
            collectable.tag = "Collectable";
        }
    }
    /// <summary>
    /// Finds objects by the "Collectable" tag set at instantiation, resets each one and returns it
    /// to the pool.
    /// </summary>
    public void RemoveAllCollectables()
    {
        GameObject[] collectables = GameObject.FindGameObjectsWithTag("Collectable");
        foreach(GameObject c in collectables)
        {
            c.GetComponent<Collectable>().Reset();
            ObjectPoolController.Destroy(c);
        }
    }

    /// <summary>
    /// Divides the lowest enemy energy by 50 and adds half a unit for bladed weapons. An energy of
    /// 100 gives 2, or 2.5 with a bladed weapon.
    /// </summary>
    public float GetMultiplierTimeOut()
    {
        if (mPlayer.GetWeaponType == WeaponType.Bladed)
        {
            return (LowestEnemyEnergy/50.0f+0.5f); //xHits/energy multiplier
        }
        return (LowestEnemyEnergy/50.0f);
    }

    /// <summary>
    /// Removes all enemies and collectables and releases the enemy type table; Enemies is null
    /// afterwards and must be reassigned before anything reads it again.
    /// </summary>
    public void UnloadEverything()
    {
        RemoveAllEnemies();
        RemoveAllCollectables();
        for (int i = 0; i < Enemies.Length; ++i)
        {
            Enemies[i] = null;
        }
        Enemies = null;
    }
}
