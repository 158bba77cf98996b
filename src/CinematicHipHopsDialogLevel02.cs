using System.Collections;
using UnityEngine;

/// <summary>
/// Has the same first-run and replay structure as the boss scene, but brings in four enemies and
/// activates them all together.
/// </summary>
public class CinematicHipHopsDialogLevel02 : CinematicScene 
{
	public Vector3 				Pos;

	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;

	private InGameGUIViewController mInGameGUIViewController;

	public ManagedEnemyType[] EnemyTypes;
	public DialogBox		  DialogBox1;

	//variables de spawneo de enemigos
	public float 	DifficultyFactor 			= 1.0f;
	public float	ChanceOfCollectable			= 0.4f;
	public float	ChanceOfAmmoCollectable 	= 0.1f;
	public float	ChanceOfValuableCollectable	= 0.6f;
	public int 		TotalNumEnemies				= 20;
	public int 		SimultaneousEnemies			= 4;

	//Variables para la escena
	private bool mPlayerReachedPos;
	private bool mRedHiphopReachedPos;
	private bool mDialogBox1End;
	private bool mDialogBox2End;
	private bool mLastValfReachedPos;
	private ActorCamera mCamera;
	private ActorCameraState mCameraState;

	private long mSceneJobId;

	private void Start()
	{
		mPlayer 					= GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController 	= GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		mCamera						= GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();

		DidDialog = false;
	}

	public override void Scene()
	{
		if(!DidDialog)
		{
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 0.2f;
			mCamera.SetCameraState(ActorCameraState.ZoomOutFollowingPlayer);
			mCamera.FollowPlayerYOffset = -0.35f;
		}

		// This is captured after the zoom-out, so it holds the cinematic state rather than the
		// previous one. It is never read.
		mCameraState = mCamera.GetCameraState();

		//Configurar el player como se quiere en la escena
		mPlayerReachedPos = false;

		//Variables para la escena
		mRedHiphopReachedPos = false;
		mDialogBox1End = false;
		mDialogBox2End = false;
		mLastValfReachedPos = false;

		//set the enemies
		EnemyManagementSystem.Instance.Enemies 						= EnemyTypes;
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack 		= AllEnemiesDeadCallBack;
		EnemyManagementSystem.Instance.DifficultyFactor 			= DifficultyFactor;
		EnemyManagementSystem.Instance.ChanceOfCollectable 			= ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable 		= ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable 	= ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(TotalNumEnemies, SimultaneousEnemies);

		Vector3 playerPos;
		if(UseX)
			playerPos.x = Pos.x;
		else
			playerPos.x = mPlayer.Position.x;
		if(UseY)
			playerPos.y = Pos.y;
		else
			playerPos.y = mPlayer.Position.y;
		if(UseZ)
			playerPos.z = Pos.z;
		else
			playerPos.z = mPlayer.Position.z;

		//Run the scene
		mSceneJobId = StartJob(SceneCo(playerPos), true, true, true);
	}

	private void PlayerReachedPos()
	{
		mPlayerReachedPos = true;
	}

	private void ThrowerReachedPos()
	{
		mRedHiphopReachedPos = true;
	}

	private void DialogBox1End()
	{
		mDialogBox1End = true;
	}

	private void LastVampReachedPos()
	{
		mLastValfReachedPos = true;
	}

	private IEnumerator SceneCo(Vector3 pos)
	{
		//Si no tenemos par ver el dialogo se hace la escena entera
		if(!DidDialog)
		{
			//Esperar a que el player pueda atacar (el falling punchs pegue o se pierda)
			while(!mPlayer.CanBeAttacked())	yield return (null);

			//Decirle al player que se mueva a la posición
			mPlayer.MoveTo(pos, PlayerReachedPos);
			while(!mPlayerReachedPos)	yield return (null);

			mCamera.FollowPlayerSecondsOfInterpolation	= 1.5f;
			mCamera.FollowPlayerXOffset					= 1.3f;
			mCamera.ZoomOutFollowPlayerXOffset			= 1.3f;

			Enemy redhiphop = null;

			//Poner al enemigo en pantalla
			while(redhiphop == null)
			{
				// Only the first enemy is retried when the spawn returns null. The other three are
				// used directly and must not come back null.
				redhiphop = EnemyManagementSystem.Instance.PutEnemyOnScreen(0, Pos + new Vector3(4, 0, 0));
				yield return (null);
			}

			//Decirle al enemigo que se mueva a la posición
			redhiphop.MoveTo(Pos + new Vector3(1.4f, 0, 0), ThrowerReachedPos);

			yield return (new WaitForSeconds(0.8f));

			//Poner al enemigo 2 en pantalla
			Enemy bluehiphop = EnemyManagementSystem.Instance.PutEnemyOnScreen(1, Pos + new Vector3(5, 0, 0.7f));

			//Decirle al enemigo que se mueva a la posición
			bluehiphop.MoveTo(Pos + new Vector3(2.1f, 0, 0.8f));

			yield return (new WaitForSeconds(0.6f));

			//Poner al enemigo 3 en pantalla
			Enemy vamp1 = EnemyManagementSystem.Instance.PutEnemyOnScreen(2, Pos + new Vector3(5, 0, -0.4f));

			//Decirle al enemigo que se mueva a la posición
			vamp1.MoveTo(Pos + new Vector3(2.4f, 0, -0.5f));

			yield return (new WaitForSeconds(0.6f));

			//Poner al enemigo 4 en pantalla
			Enemy vamp2 =  EnemyManagementSystem.Instance.PutEnemyOnScreen(3, Pos + new Vector3(5, 0, 0.3f));

			//Decirle al enemigo que se mueva a la posición
			vamp2.MoveTo(Pos + new Vector3(2.5f, 0, 0.3f), LastVampReachedPos);

			while(!mRedHiphopReachedPos)	yield return (null);

			//Mostrar cuadro de dialogo
			DialogBox1.gameObject.SetActive(true);
			DialogBox1.RegisterExitCallback(DialogBox1End);
			DialogBox1.Show();
			while(!mDialogBox1End)	yield return (null);

			//Reiniciar el reloj y artimeter los controles
			mInGameGUIViewController.RestartTimer();
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;

			// These are fixed world X bounds, so they have to be updated if the stage is moved.
			// AllEnemiesDeadCallBack lifts them.
			mCamera.SetTempRestriction(10004.2f, 10005.2f);

			//sacar la cámara de la escena
			mCamera.SetCameraState(ActorCameraState.FollowingPlayer);

			//set the camera for normal mode
			mCamera.OrthographicSizeSecondsOfInterpolationDivider 	= 1.0f;
			mCamera.FollowPlayerSecondsOfInterpolation 				= 0.35f;

			mCamera.FollowPlayerXOffset = 0.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
			mCamera.FollowPlayerYOffset = 0.0f;

			yield return (new WaitForSeconds(1.0f));

			DidDialog = true;

		}
		//De lo contrario sólo escuchar a que llegue el player a la posición del enemigo para spawnear
		else
		{
			//Esperar a que el player llegue a la posición
			while(mPlayer.Position.x < pos.x)	yield return (null);

			// The replay branch applies the same lock, so the camera is held again until every
			// enemy is dead.
			mCamera.SetTempRestriction(10004.2f, 10005.2f);
		}

		//At the end activate the enemies
		EnemyManagementSystem.Instance.ActivateOnScreenEnemies();
	}

	/// <summary>
	/// This runs once the spawner has used up TotalNumEnemies, which was 20 by default, and it
	/// releases the camera lock.
	/// </summary>
	private void AllEnemiesDeadCallBack()
	{
		mCamera.ResetTempRestriction(true);
	}

	/// <summary>
	/// The dialog label is cleared and hidden before the job stops, so an interrupted dialog
	/// doesn't leave partial text visible.
	/// </summary>
	public override void Cleanup()
	{
		//Por si todavía no se termina el texto del cuadro de diálogo hacerlo de inmediato
		DialogBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;

		//Escondiendo los cuadros de dialogo (para que no se vea el crecimiento de estos)
		DialogBox1.gameObject.SetActive(false);

		StopJob(mSceneJobId);

		mInGameGUIViewController.ActivateControls(true);
		mPlayer.DontAnswerToInput = false;

		//Resetear al player y activar la escena
		mPlayer.ResetPlayer();
		//restore the fade to "In alpha" (all objects but the player)
		mPlayer.FadeIn(10.0f);

		//sacar la cámara de la escena
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);

		//set the camera for normal mode
		mCamera.OrthographicSizeSecondsOfInterpolationDivider 	= 1.0f;
		mCamera.FollowPlayerSecondsOfInterpolation 				= 0.35f;

		mCamera.FollowPlayerXOffset = 0.3f;
		mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
		mCamera.FollowPlayerYOffset = 0.0f;

		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
	}
}
