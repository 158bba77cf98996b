/// <summary>
/// How a weapon is used: melee or one of the firearm modes.
/// </summary>
public enum WeaponType
{
	Melee, FirearmSingleShot, FirearmContinuousShot, FirearmPressAndRelease, Bladed
}
