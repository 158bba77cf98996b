using UnityEngine;
using System.Collections;

/// <summary>
/// Moves the player into the castle room behind a fade, then restores controls.
/// </summary>
public class CinematicEnterCastleRoom : CinematicScene 
{
	public Vector3 Pos;

	private InGameGUIViewController mInGameGUIViewController;

	private int mPlayerLayer;
	private int mEnemyLayer;

	private long mSceneJobId;
	private long mFadeSoundJobId;

	private void Start()
	{
		mPlayer 					= GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController 	= GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		mActorCamera 				= GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();

		mEnemyLayer	 	= LayerMask.NameToLayer("Enemies");
		mPlayerLayer 	= mPlayer.gameObject.layer;
	}

	public override void Scene()
	{
		//Hacer al player inderrotable durante la escena
		mPlayer.MakePlayerUnhittable();
		//Ignorar las colisiones con enemigos para que el enter no se haga a pedacitos
		Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, true);

		mSceneJobId = StartJob(SceneCo(), true, true, true);
	}

	private IEnumerator SceneCo()
	{
		//Esperar a que el player pueda atacar (el falling punchs pegue o se pierda)
		while(!mPlayer.CanBeAttacked())	yield return (null);

		//Poner al player en el castillo
		mPlayer.FadeOut(4);
		yield return (new WaitForSeconds(0.5f));

		God.Instance.FadeOut(1.0f);
		// This wait of 1.1 s is a little longer than the 1.0 s fade, so the teleport happens while
		// the screen is fully dark.
		yield return(new WaitForSeconds(1.1f));

		mPlayer.Position = Pos;

		// Saving the position and camera min X here makes a later respawn return the player to
		// this room instead of the previous one.
		CheckpointManager.Instance.SetPlayerInitialPosition(Pos);

		CheckpointManager.Instance.SetCameraInitialMinX(10044.77f);

		// These camera bounds have to agree with the room at Pos. The first value matches the
		// initial min X saved above.
		mActorCamera.SetNewCamValues(10044.77f, 10050.38f,
			                         9.7f, 3.244509f,
			                         7.217942f, 10.14801f,
			                         6.879807f, 10.50047f,
			                         7.293221f, 10.07097f); 

		yield return (new WaitForSeconds(0.5f));

		God.Instance.FadeIn(1.0f);
		mPlayer.FadeIn(4);
		yield return (new WaitForSeconds(0.5f));

		//Activar el botón de ataque
		mInGameGUIViewController.ActivateControls(true);
		mPlayer.MakePlayerHittable();
		mPlayer.DontAnswerToInput = false;
	}

	/// <summary>
	/// Cleanup undoes everything Scene changed whether or not SceneCo finished. mFadeSoundJobId is
	/// never set here, so that stop gets the default id.
	/// </summary>
	public override void Cleanup()
	{
		StopJob(mSceneJobId);
		StopJob(mFadeSoundJobId);

		//Hacer al player hittable de nuevo
		mPlayer.MakePlayerHittable();
		//Hacer que se paren las colisiones de nuevo
		Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, false);

		//Restaurar volumen global en caso de que no se haya hecho dentro de la escena (si se interrumpe)
		AudioController.SetGlobalVolume(1.0f);

		//Resetear el player
		mPlayer.ResetPlayer();
		mPlayer.StopArrowMovement();

		//Activar el botón de ataque
		mInGameGUIViewController.ActivateControls(true);
		mPlayer.DontAnswerToInput = false;
	}
}
