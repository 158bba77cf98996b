/*
 * Sets up a wave of enemies on the shared EnemyManagementSystem for a boss fight and starts it.
 */
using UnityEngine;

public class BossEnemyGenerator : Entity
{
	public Enemy Boss;
  public ManagedEnemyType[] EnemyTypes;
	public EnemyEmissionPlace EnemyEmissionSpot;
	
	public float DifficultyFactor = 1;
	public float ChanceOfCollectable = 0.4f;
	public float ChanceOfAmmoCollectable = 0.1f;
	public float ChanceOfValuableCollectable = 0.6f;
	public int TotalNumEnemies = 20;
	public int SimultaneousEnemies = 4;
	
	private ActorCamera mCamera;

	void Start ()
	{
		mCamera = GameObject.FindGameObjectWithTag( "Actor Camera").GetComponent<ActorCamera>();
	}
	
	/// <summary>
	/// Stops any running generation first, then copies this component's settings into the
	/// singleton. GenerateEnemies is called last, so it runs with the new types, counts, chances
	/// and emission spot.
	/// </summary>
	public void IssueEnemies()
	{
		EnemyManagementSystem.Instance.StopGeneratingEnemies();
		EnemyManagementSystem.Instance.Enemies = EnemyTypes;
    EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = AllEnemiesDeadCallBack;
		EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor;
    EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
    EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
    EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.SetNumberOfEnemies( TotalNumEnemies, SimultaneousEnemies );
		EnemyManagementSystem.Instance.EnemyEmissionSpot = EnemyEmissionSpot;
		EnemyManagementSystem.Instance.GenerateEnemies();
	}

	public void StopEnemyGeneration()
	{
		EnemyManagementSystem.Instance.StopGeneratingEnemies();
	}
	
  /// <summary>
  /// Registered as the all-enemies-dead callback; it lifts the camera's temporary restriction only
  /// when the boss's energy is already 0 or less.
  /// </summary>
  void AllEnemiesDeadCallBack()
  {
    if( Boss.CurrentEnergy() <= 0 )
      mCamera.ResetTempRestriction(true);
  }
}
