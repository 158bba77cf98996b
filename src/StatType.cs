/// <summary>
/// The player stat a StoreStats entry trains.
/// </summary>
public enum StatType
{
	Stamina, Speed, Strength, Firepower
}
