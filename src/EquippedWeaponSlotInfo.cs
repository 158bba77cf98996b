/// <summary>
/// Sent with the SlotClicked message when an EquippedWeaponSlot is selected.
/// </summary>
public struct EquippedWeaponSlotInfo
{
	public bool pressed;
	public EquippedWeaponSlot s;
}
