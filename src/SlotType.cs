/// <summary>
/// Kind of a warehouse Slot; the code names no member.
/// </summary>
public enum SlotType
{
}
