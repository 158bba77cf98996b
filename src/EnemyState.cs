/// <summary>
/// What an enemy is doing.
/// </summary>
public enum EnemyState
{
	Idle, Walk, WalkInRage, ControlledWalk, Attacking, Hit, AirHit, KO
}
