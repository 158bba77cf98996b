/// <summary>
/// How the actor camera frames the player; FollowingPlayer (0) is what an unset field means.
/// </summary>
public enum ActorCameraState
{
	FollowingPlayer, ZoomOutFollowingPlayer, ZoomOutForFirearm, ZoomInForSpecialMove,
	ZoomOutForSpecialMove, ZoomOutForSmash, PlayerOnTheLeftSide, PlayerCenterStoryMode
}
