using UnityEngine;

/// <summary>
/// Cinematic scene. This class describes a scene. Each scene might interrupt normal flow of the game 
/// and give the area and the enemies to the controller.
/// </summary>
public abstract class CinematicScene : Entity
{
	public bool DidDialog;

    protected Player mPlayer;
	protected ActorCamera mActorCamera;
	
	/// <summary>
	/// Must be overriden by any cinematic scene. The method called when entering the scene. 
	/// Any code for scene setup goes here.
	/// </summary>
	public abstract void Scene();
	/// <summary>
	/// Must be overriden by any cinematic scene. The method called when exiting the scene. 
	/// Any code for scene cleanup goes here.
	/// </summary>
	public abstract void Cleanup();
}
