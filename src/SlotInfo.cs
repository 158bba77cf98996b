/// <summary>
/// Sent with the SlotClicked message: which Slot, and whether it was selected or deselected.
/// </summary>
public struct SlotInfo
{
	public bool pressed;
	public Slot s;
}
