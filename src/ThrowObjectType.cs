/// <summary>
/// How a Thrower's throw is shown; GameObject activates the throw object's effects.
/// </summary>
public enum ThrowObjectType
{
	GameObject
}
