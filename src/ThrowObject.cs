/// <summary>
/// What a Thrower throws, which decides the knockdown the player gets.
/// </summary>
public enum ThrowObject
{
	Vomit, Cake
}
