/// <summary>
/// Kind of an EquippedWeaponSlot; the code names no member.
/// </summary>
public enum EquippedWeaponSlotType
{
}
