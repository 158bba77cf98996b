using System.Collections;
using UnityEngine;

/// <summary>
/// The first run plays the walk-in, the boss entrance and a dialog. Later runs, once DidDialog is
/// true, only respawn the boss when the player walks past Pos.x.
/// </summary>
public class CinematicFinanceBoss : CinematicScene 
{
	public Vector3 				Pos;

	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;

	private InGameGUIViewController mInGameGUIViewController;
	private FinanceBoss				mFinanceBoss;

	public ManagedEnemyType[] EnemyTypes;
	public DialogBox	DialogBox1;

	//variables de spawneo de enemigos
	public float 	DifficultyFactor 			= 1.0f;
	public float	ChanceOfCollectable			= 0.4f;
	public float	ChanceOfAmmoCollectable 	= 0.1f;
	public float	ChanceOfValuableCollectable	= 0.6f;
	public int 		TotalNumEnemies				= 1;
	public int 		SimultaneousEnemies			= 1;

	//Variables para la escena
	private bool mPlayerReachedPos;
	private bool mFinanceBossReachedPos;
	private bool mDialogBox1End;
	private ActorCamera mCamera;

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
			// A divider of 0.2 slows the zoom interpolation for the cinematic. SceneCo and Cleanup
			// set it back to 1.0.
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 0.2f;
			mCamera.SetCameraState(ActorCameraState.ZoomOutFollowingPlayer);
			mCamera.FollowPlayerYOffset = -0.35f;
		}

		//Configurar el player como se quiere en la escena
		mPlayerReachedPos			= false;

		//Variables para la escena
		mFinanceBossReachedPos 	= false;
		mDialogBox1End		= false;

		//set the enemies
		EnemyManagementSystem.Instance.Enemies 						= EnemyTypes;
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack 		= AllEnemiesDeadCallBack;
		EnemyManagementSystem.Instance.DifficultyFactor 			= DifficultyFactor;
		EnemyManagementSystem.Instance.ChanceOfCollectable 			= ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable 		= ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable 	= ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(TotalNumEnemies, SimultaneousEnemies);

		// Each axis of the target is taken from Pos or from the current player position, depending
		// on its Use flag. The else branches also make sure every field is assigned before use.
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

		GameObject bossHealthBar = GameObject.FindGameObjectWithTag("BossHealthBar");

		// The bar is refilled before the scene starts so that it shows full as soon as
		// ShowBossHealth is called.
		bossHealthBar.GetComponent<UIFilledSprite>().fillAmount = 1.0f;

		//Run the scene
		mSceneJobId 			= StartJob(SceneCo(playerPos), true, true, true);
	}

	private void PlayerReachedPos()
	{
		mPlayerReachedPos = true;
	}

	private void FinanceBossReachedPos()
	{
		mFinanceBossReachedPos = true;
	}

	private void DialogBox1End()
	{
		mDialogBox1End = true;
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

			mFinanceBoss = null;

			//Poner al enemigo en pantalla
			while(mFinanceBoss == null)
			{
				// PutEnemyOnScreen can return null, for example when no slot is free, so it is
				// retried once per frame. The cast assumes enemy type 0 is a FinanceBoss.
				mFinanceBoss = (FinanceBoss)EnemyManagementSystem.Instance.PutEnemyOnScreen(0, Pos + new Vector3(5, 0, 0));
				yield return (null);
			}
		
			mInGameGUIViewController.ShowBossHealth();

			//Decirle al enemigo que se mueva a la posición
			mFinanceBoss.MoveTo(Pos + new Vector3(2, 0, 0), FinanceBossReachedPos);
			while(!mFinanceBossReachedPos)	yield return (null);

			//Mostrar cuadro de dialogo
			DialogBox1.gameObject.SetActive(true);
			DialogBox1.RegisterExitCallback(DialogBox1End);
			DialogBox1.Show();
			while(!mDialogBox1End)	yield return (null);

			//Reiniciar el reloj y artimeter los controles
			mInGameGUIViewController.RestartTimer();
			mPlayer.DontAnswerToInput = false;

			// This limits the camera to a window from 1.6 to the left to 4.0 to the right of the
			// player. No reset callback is wired for this boss, so the limit stays.
			mCamera.SetTempRestriction(mPlayer.Position.x - 1.6f, mPlayer.Position.x + 4.0f);

			//sacar la cámara de la escena
			mCamera.SetCameraState(ActorCameraState.FollowingPlayer);

			//set the camera for normal mode
			mCamera.OrthographicSizeSecondsOfInterpolationDivider 	= 1.0f;
			mCamera.FollowPlayerSecondsOfInterpolation 				= 0.35f;

			mCamera.FollowPlayerXOffset = 0.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
			mCamera.FollowPlayerYOffset = 0.0f;

			mPlayer.StopArrowMovement();
			//Activar el botón de ataque
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;

			yield return (new WaitForSeconds(0.5f));

			// This is set only after the full sequence, so an interruption earlier makes the next
			// attempt replay the dialog.
			DidDialog = true;
		}
		//De lo contrario sólo escuchar a que llegue el player a la posición del enemigo para spawnear
		else
		{
			//Esperar a que el player llegue a la posición
			while(mPlayer.Position.x < pos.x)	yield return (null);
		
			mFinanceBoss = null;

			//Poner al enemigo en pantalla
			while(mFinanceBoss == null)
			{
				mFinanceBoss = (FinanceBoss)EnemyManagementSystem.Instance.PutEnemyOnScreen(0, Pos + new Vector3(5, 0, 0));
				yield return (null);
			}

			mCamera.SetTempRestriction(mPlayer.Position.x - 1.6f, mPlayer.Position.x + 4.0f);
			mInGameGUIViewController.ShowBossHealth();
		}

		//At the end activate the enemies
		mFinanceBoss.Initialize();
	}

	private void AllEnemiesDeadCallBack()
	{

	}

	public override void Cleanup()
	{
		//Por si todavía no se termina el texto del cuadro de diálogo hacerlo de inmediato
		DialogBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;

		//Escondiendo los cuadros de dialogo (para que no se vea el crecimiento de estos)
		DialogBox1.gameObject.SetActive(false);

		StopJob(mSceneJobId);

		//Dejar libres los enemigos
		if(mFinanceBoss != null)
			mFinanceBoss.CreditCardsContainer.transform.position = new Vector3(40000, 40000, 40000);

		//RESTART BOSS HEALTH COMPONENT
		GameObject bossHealthBarContainer = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
		bossHealthBarContainer.animation.Play("BossHealthReset");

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

		//Activar el botón de ataque
		mInGameGUIViewController.ActivateControls(true);
		mPlayer.DontAnswerToInput = false;

		// The state is set again after the offsets change, so the camera settles with the normal
		// values.
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
	}
}
