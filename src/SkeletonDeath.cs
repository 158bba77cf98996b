/*
 * Sets a uniform scale and plays the burning or plasma body animation for the given skeleton type;
 * any other type gets only the scale change.
 */
using UnityEngine;

public class SkeletonDeath : Actor
{
	public void Die( SkeletonType type , float scale )
	{
		ActorBA.transform.localScale = new Vector3( scale , scale , scale );
		
		switch( type )
		{
			case SkeletonType.Fire: 	PlayAnimation( "body burning" , PlayMode.StopSameLayer );		break;
			case SkeletonType.FireKid: 	PlayAnimation( "small body burning" , PlayMode.StopSameLayer ); 		break;
			case SkeletonType.Plasma: 	PlayAnimation( "body plasma 2" , PlayMode.StopSameLayer ); 	break;
			case SkeletonType.PlasmaKid: 	PlayAnimation( "small body plasma 2" , PlayMode.StopSameLayer ); 	break;
		}
	}
	
}
