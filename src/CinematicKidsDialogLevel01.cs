using System.Collections;
using UnityEngine;

/// <summary>
/// Plays two dialogs. The first comes after a thrower arrives, and the second after three more
/// enemies line up.
/// </summary>
public class CinematicKidsDialogLevel01 : CinematicScene 
{
	public Vector3 				Pos;

	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;

	private InGameGUIViewController mInGameGUIViewController;

	public ManagedEnemyType[] EnemyTypes;
	public DialogBox	DialogBox1;
	public DialogBox	DialogBox2;

	//variables de spawneo de enemigos
	public float 	DifficultyFactor 			= 1.0f;
	public float	ChanceOfCollectable			= 0.4f;
	public float	ChanceOfAmmoCollectable 	= 0.1f;
	public float	ChanceOfValuableCollectable	= 0.6f;
	public int 		TotalNumEnemies				= 20;
	public int 		SimultaneousEnemies			= 4;

	//Variables para la escena
	private bool mPlayerReachedPos;
	private bool mThrowerReachedPos;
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
			// This scene registers itself as the current cinematic with the checkpoint manager.
			// The others shown do not.
			CheckpointManager.Instance.CurrentCinematicScene = this;

			mCameraState = mCamera.GetCameraState();

			//Hacernos cargo de la camara
			mCamera.SetCameraState(ActorCameraState.ZoomOutFollowingPlayer);
		}

		//Configurar el player como se quiere en la escena
		mPlayerReachedPos = false;

		//Variables para la escena
		mThrowerReachedPos = false;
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
		mThrowerReachedPos = true;
	}

	private void DialogBox1End()
	{
		mDialogBox1End = true;
	}

	private void DialogBox2End()
	{
		mDialogBox2End = true;
	}

	private void LastValfReachedPos()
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
			Enemy thrower = null;

			//Poner al enemigo en pantalla
			while(thrower == null)
			{
				// The slot is 0 here. Both valf2 and valf3 use slot 2 with no null retry, so a
				// type has to be able to spawn twice.
				thrower = EnemyManagementSystem.Instance.PutEnemyOnScreen(0, Pos + new Vector3(5, 0, 0));
				yield return (null);
			}

			//Decirle al enemigo que se mueva a la posición
			thrower.MoveTo(Pos + new Vector3(1.8f, 0, 0), ThrowerReachedPos);
			while(!mThrowerReachedPos)	yield return (null);

			//Mostrar cuadro de dialogo
			DialogBox1.gameObject.SetActive(true);
			DialogBox1.RegisterExitCallback(DialogBox1End);
			DialogBox1.Show();
			while(!mDialogBox1End)	yield return (null);

			//Poner al enemigo 2 en pantalla
			Enemy valf1 = EnemyManagementSystem.Instance.PutEnemyOnScreen(1, Pos + new Vector3(5, 0, 0.7f));

			//Decirle al enemigo que se mueva a la posición
			valf1.MoveTo(Pos + new Vector3(1.4f, 0, 0.7f));

			yield return (new WaitForSeconds(1.0f));

			//Poner al enemigo 3 en pantalla
			Enemy valf2 = EnemyManagementSystem.Instance.PutEnemyOnScreen(2, Pos + new Vector3(5, 0, -0.4f));

			//Decirle al enemigo que se mueva a la posición
			valf2.MoveTo(Pos + new Vector3(1.2f, 0, -0.4f));

			yield return (new WaitForSeconds(1.0f));

			//Poner al enemigo 4 en pantalla
			Enemy valf3 =  EnemyManagementSystem.Instance.PutEnemyOnScreen(2, Pos + new Vector3(5, 0, 0.3f));

			//Decirle al enemigo que se mueva a la posición
			valf3.MoveTo(Pos + new Vector3(1.0f, 0, 0.3f), LastValfReachedPos);

			while(!mLastValfReachedPos)	yield return (null);

			//Mostrar cuadro de dialogo
			DialogBox2.gameObject.SetActive(true);
			DialogBox2.RegisterExitCallback(DialogBox2End);
			DialogBox2.Show();
			while(!mDialogBox2End)	yield return (null);

			//Reiniciar el reloj y artimeter los controles
			mInGameGUIViewController.RestartTimer();
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;

			//set the camera for normal mode
			mCamera.OrthographicSizeSecondsOfInterpolationDivider 	= 1.0f;
			mCamera.FollowPlayerSecondsOfInterpolation 				= 0.35f;

			mCamera.FollowPlayerXOffset = 0.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
			mCamera.FollowPlayerYOffset = 0.0f;

			//Sacar la cámara de la escena
			mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
			yield return (new WaitForSeconds(1.0f));

			DidDialog = true;
		}
		//De lo contrario sólo escuchar a que llegue el player a la posición del enemigo para spawnear
		else
		{
			//Esperar a que el player llegue a la posición
			while(mPlayer.Position.x < pos.x)	yield return (null);
		}

		//At the end activate the enemies
		EnemyManagementSystem.Instance.ActivateOnScreenEnemies();
	}

	/// <summary>
	/// Both dialog boxes are reset because Cleanup can run during either one.
	/// </summary>
	public override void Cleanup()
	{
		//Por si todavía no se termina el texto del cuadro de diálogo hacerlo de inmediato
		DialogBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;
		DialogBox2.MBLabel.GetComponent<UILabel>().text = string.Empty;

		//Escondiendo los cuadros de dialogo (para que no se vea el crecimiento de estos)
		DialogBox1.gameObject.SetActive(false);
		DialogBox2.gameObject.SetActive(false);

		StopJob(mSceneJobId);

		mInGameGUIViewController.ActivateControls(true);
		mPlayer.DontAnswerToInput = false;

		//set the camera for normal mode
		mCamera.OrthographicSizeSecondsOfInterpolationDivider 	= 1.0f;
		mCamera.FollowPlayerSecondsOfInterpolation 				= 0.35f;

		mCamera.FollowPlayerXOffset = 0.3f;
		mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
		mCamera.FollowPlayerYOffset = 0.0f;

		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
	}

	private void AllEnemiesDeadCallBack()
	{
		mCamera.ResetTempRestriction(true);
	}
}
