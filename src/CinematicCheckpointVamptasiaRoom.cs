/*
 * Runs a timed checkpoint sequence. Scene starts a coroutine that plays sounds, turns on a fade
 * and three lights in turn, animates them, and then sets up EnemyManagementSystem from the sibling
 * Checkpoint's settings. After that it changes the rage chance and enemy count at fixed intervals.
 * Cleanup calls StopJob with the stored id and returns the fade, lights, music and timer to their
 * idle state, so it can be called at any point.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Checkpoint))]
public class CinematicCheckpointVamptasiaRoom : CinematicScene
{
    private Checkpoint mCheckpoint;
    public GameObject Fade;
    public GameObject PinkLight;
    public GameObject BlueLight;
    public GameObject YellowLight;
    private InGameGUIViewController mInGameGUIViewController;

    /// <summary>
    /// Scales the rage chances and enemy counts; the counts are truncated, so with a Multiplier of
    /// 1.5, 3 becomes 4.
    /// </summary>
    public float Multiplier = 1;

    /// <summary>
    /// Id returned by StartJob and passed to StopJob by StopScene.
    /// </summary>
    private long mSceneJobId;
    
    // Use this for initialization
    void Start()
    {
        mCheckpoint = this.GetComponent<Checkpoint>();
        mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
        // Assigns the inherited player field that Scene uses.
        mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    }

    public override void Scene()
    {
        mPlayer.StopArrowMovement();
        mSceneJobId = StartJob(SceneCo(), true, true, true);
    }

    private IEnumerator SceneCo()
    {
        AudioController.Play("Switch Breaker 01");
        Fade.SetActive(true);
        yield return new WaitForSeconds(1);
        // The timer restarts one second in, after the fade has been shown.
        mInGameGUIViewController.RestartTimer();
        if(DataManager.Instance.MusicOn)
            AudioController.Play("Ownage");
        yield return new WaitForSeconds(9);
        AudioController.Play("Switch Breaker 01"); PinkLight.SetActive(true);
        yield return new WaitForSeconds(1);
        AudioController.Play("Switch Breaker 02"); BlueLight.SetActive(true);
        yield return new WaitForSeconds(1);
        AudioController.Play("Switch Breaker 02"); YellowLight.SetActive(true);
        yield return new WaitForSeconds(0.55f);
        PinkLight.animation.Play();
        yield return new WaitForSeconds(1.5f);
        BlueLight.animation.Play();
        yield return new WaitForSeconds(1);
        YellowLight.animation.Play();
        yield return new WaitForSeconds(6);
        // Reached about 21.05 seconds after Scene starts, which is the sum of the intro waits. The
        // dead-callback is cleared, so all enemies dying triggers nothing here.
        EnemyManagementSystem.Instance.Enemies = mCheckpoint.EnemyTypes;
        EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = null;
        EnemyManagementSystem.Instance.DifficultyFactor = mCheckpoint.DifficultyFactor;
        EnemyManagementSystem.Instance.ChanceOfCollectable = mCheckpoint.ChanceOfCollectable;
        EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = mCheckpoint.ChanceOfAmmoCollectable;
        EnemyManagementSystem.Instance.ChanceOfValuableCollectable = mCheckpoint.ChanceOfValuableCollectable;
        EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.15f * Multiplier;
        // The first wave is generated; the later phases only change the count through
        // SetNumberOfEnemies.
        EnemyManagementSystem.Instance.GenerateEnemies(30000, (int)(3 * Multiplier));
        yield return new WaitForSeconds(21.5f);
        // Each phase stops the sequence once the player's energy is 0 or less, leaving the last
        // spawn settings in place.
        if(mPlayer.Energy <= 0)
            yield break;
        EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.2f * Multiplier;
        EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, (int)(3 * Multiplier));
        yield return new WaitForSeconds(23.5f);
        if(mPlayer.Energy <= 0)
            yield break;
        EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.25f * Multiplier;
        EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, (int)(4 * Multiplier));
        yield return new WaitForSeconds(30.75f);
        if(mPlayer.Energy <= 0)
            yield break;
        EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.45f * Multiplier;
        EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, (int)(6 * Multiplier));
        yield return new WaitForSeconds(11);
        if(mPlayer.Energy <= 0)
            yield break;
        EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.15f * Multiplier;
        EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, (int)(3 * Multiplier));
        yield return new WaitForSeconds(15);
        if(mPlayer.Energy <= 0)
            yield break;
        // Reached 101.75 seconds after the first wave; spawning is switched off by zeroing the
        // rage chance and the counts.
        EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0f;
        EnemyManagementSystem.Instance.SetNumberOfEnemies(0, 0);
    }

    public void StopScene()
    {
        StopJob(mSceneJobId);
    }

    public override void Cleanup()
    {
        StopScene();
        Fade.SetActive(false);
        // Each light's clip is rewound to time 0 and sampled, so the object shows its first frame
        // before it is deactivated; the clip names must match the lights' animations.
        PinkLight.animation["Right light animation"].time = 0;
        PinkLight.animation.Sample();
        PinkLight.animation.Stop();
        PinkLight.SetActive(false);
        BlueLight.animation["Center light animation"].time = 0;
        BlueLight.animation.Sample();
        BlueLight.animation.Stop();
        BlueLight.SetActive(false);
        YellowLight.animation["Left light animation"].time = 0;
        YellowLight.animation.Sample();
        YellowLight.animation.Stop();
        YellowLight.SetActive(false);
        // Stops the music only under the same MusicOn condition used to start it.
        if(DataManager.Instance.MusicOn)
            AudioController.Stop("Ownage");
        mInGameGUIViewController.StopTimer();
    }
}
