/// <summary>
/// Which skeleton death an enemy plays; Fire (0) is what an unset field means.
/// </summary>
public enum SkeletonType
{
	Fire, FireKid, Plasma, PlasmaKid
}
