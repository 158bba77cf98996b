/// <summary>
/// Direction of a melee hit; the first four (0..3) are the ones an enemy picks at random.
/// </summary>
public enum MeleeHitType
{
	Leftward, Rightward, Downward, KO, AirHit
}
