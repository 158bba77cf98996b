/*
 * Checks the story cut-scenes, the tutorial, survival mode and the small scripted level parts. The
 * scene tests build a cut-scene owned by a checkpoint (CutScene), walk the hero into it (Enter),
 * and tap through its dialog and message boxes (TapThrough) until a given condition holds, then
 * check the enemies, the hero's input, the timer and the camera. The boxes are built inactive so
 * that only the scene brings them up. The later tests build bare objects with Part, which leaves
 * them inactive so fields can be set before the components start, and View supplies the camera
 * that decides what is on screen.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Story cut-scenes, survival, the tutorial and the decorative level parts.</summary>
public class CinematicTests : LevelTest
{
	/// <summary>Taps through a dialog or message box once it is up: each tap ends the typing, the next turns the page.</summary>
	void TapThrough(GameObject box, Func<bool> done)
	{
		// Waits up to 20 seconds for the box to appear.
		RunUntil(() => box.activeInHierarchy, 20f);
		// At most 20 taps, each five frames after the last; if the condition is still false after
		// them, the assert below fails.
		for (int i = 0; i < 20 && !done(); i++)
		{
			Engine.Step(5);
			Click(box);
		}
		Assert.True(done());
	}

	static DialogBoxMessage Line(string talker, string text)
	{
		// One dialog line: the talker's sprite name and the text.
		return new DialogBoxMessage { TalkerSpriteName = talker, Text = text };
	}

	[Fact]
	public void KidsCutSceneTalksThenReleasesItsWave()
	{
		Level();
		CinematicKidsDialogLevel01 scene = Scenes.Make("Kids scene", Root.transform).AddComponent<CinematicKidsDialogLevel01>();
		scene.Pos = new Vector3(2.5f, 0f, 0f);
		Enemy vampire = Scenes.EnemyPrefab<Enemy>("Vampire");
		// Three enemy types: one Kid thrower and the same vampire prefab twice.
		scene.EnemyTypes = Array.ConvertAll(new Enemy[] { Scenes.ThrowerPrefab<Thrower>("Kid"), vampire, vampire }, Scenes.EnemyType);
		scene.TotalNumEnemies = 6;
		bool first = false, second = false;
		scene.DialogBox1 = Scenes.DialogBox(Root.transform, Line("kid", "Hey!"), Line("frank", "Go home."));
		scene.DialogBox2 = Scenes.DialogBox(Root.transform, Line("kid", "Get him!"));
		// Both boxes start hidden; the scene turns them on in turn.
		scene.DialogBox1.gameObject.SetActive(false);
		scene.DialogBox2.gameObject.SetActive(false);
		// The checkpoint at x = 2 owns the scene, and the hero is moved there once the level has
		// started.
		Checkpoint(2f, 0, 0).mCinematicScene = scene;
		Start();
		scene.DialogBox1.RegisterExitCallback(() => first = true);
		Hero.Position = new Vector3(2f, Hero.Position.y, 0f);
		// The hero stops answering to input within a second of the scene starting.
		RunUntil(() => Hero.DontAnswerToInput, 1f);
		TapThrough(scene.DialogBox1.gameObject, () => first);
		Assert.Single(Alive());
		// After the first dialog a single enemy is out, standing idle; the second dialog brings
		// the count to four.
		Assert.Equal(EnemyState.Idle, Alive()[0].mCurrentState);
		scene.DialogBox2.RegisterExitCallback(() => second = true);
		TapThrough(scene.DialogBox2.gameObject, () => second);
		Assert.Equal(4, Alive().Count);
		RunUntil(() => scene.DidDialog, 3f);
		Assert.False(Hero.DontAnswerToInput);
		Engine.Step(2);
		// Two frames after the dialog ends, no enemy is left walking under the scene's control.
		Assert.All(Alive(), e => Assert.NotEqual(EnemyState.ControlledWalk, e.mCurrentState));
		foreach (Enemy e in Alive())
		{
			Hit(e, "MeleeHit", 1000);
		}
		// Six enemies in all, with four killed here, leaves two to come in.
		RunUntil(() => Alive().Count == 2, 5f);
		AssertNoErrors();
	}

	/// <summary>A cut-scene of type T that a checkpoint at x plays when the hero walks in.</summary>
	T CutScene<T>(float x) where T : CinematicScene
	{
		// The scene object is named after its type and sits under the level root.
		T scene = Scenes.Make(typeof(T).Name, Root.transform).AddComponent<T>();
		Checkpoint(x, 0, 0).mCinematicScene = scene;
		return scene;
	}

	/// <summary>Starts the level and walks the hero into the checkpoint at x.</summary>
	void Enter(float x)
	{
		Start();
		Hero.Position = new Vector3(x, Hero.Position.y, 0f);
	}

	static DialogBox Dialog(Transform parent, int lines)
	{
		DialogBoxMessage[] messages = new DialogBoxMessage[lines];
		for (int i = 0; i < lines; i++)
		{
			messages[i] = Line(i % 2 == 0 ? "frank" : "other", "Line " + i);
		}
		DialogBox box = Scenes.DialogBox(parent, messages);
		box.gameObject.SetActive(false);
		return box;
	}

	[Fact]
	public void HipHopsWalkInTalkAndFight()
	{
		Level("level2.0");
		CinematicHipHopsDialogLevel02 scene = CutScene<CinematicHipHopsDialogLevel02>(2f);
		scene.Pos = new Vector3(2.5f, 0f, 0f);
		Enemy vampire = Vampire();
		// Two calls to Vampire give two entries, and the shared vampire fills the last two.
		scene.EnemyTypes = Array.ConvertAll(new[] { Vampire(), Vampire(), vampire, vampire }, Scenes.EnemyType);
		scene.TotalNumEnemies = 4;
		scene.DialogBox1 = Dialog(Root.transform, 2);
		bool talked = false;
		Enter(2f);
		scene.DialogBox1.RegisterExitCallback(() => talked = true);
		TapThrough(scene.DialogBox1.gameObject, () => talked);
		Assert.Equal(4, Alive().Count);
		// While the talk lasts the enemies are idle or walking under the scene's control; after it
		// they walk or attack.
		Assert.True(Alive().TrueForAll(e => e.mCurrentState == EnemyState.Idle || e.mCurrentState == EnemyState.ControlledWalk));
		RunUntil(() => scene.DidDialog, 3f);
		Engine.Step(2);
		Assert.True(Alive().TrueForAll(e => e.mCurrentState == EnemyState.Walk || e.mCurrentState == EnemyState.Attacking));
		Alive().ForEach(e => Hit(e, "MeleeHit", 1000));
		// With all four dead the camera's left limit moves to 10004.2, compared exactly.
		RunUntil(() => Find<ActorCamera>().CameraMinX == 10004.2f, 10f);
		AssertNoErrors();
	}

	[Fact]
	public void LawyerCutSceneBillsForTheTalkThenFights()
	{
		Level("level5.0");
		CinematicLawyerDialogLevel05 scene = CutScene<CinematicLawyerDialogLevel05>(2f);
		scene.Pos = new Vector3(2.5f, 0f, 0f);
		scene.EnemyTypes = new[] { Scenes.EnemyType(Scenes.LawyerPrefab("Lawyer")) };
		scene.TotalNumEnemies = 1;
		// A 14-line talk, followed by a message box.
		scene.DialogBox1 = Dialog(Root.transform, 14);
		scene.MessageBox1 = Scenes.MessageBox(Root.transform, "You have been billed.");
		scene.MessageBox1.gameObject.SetActive(false);
		bool noted = false;
		Enter(2f);
		// Set after the level starts; the 1000 falls to 980, so the talk is billed 20 coins.
		DataManager.Instance.NumberOfCoins = 1000;
		// The dialog is done once the message box comes up.
		TapThrough(scene.DialogBox1.gameObject, () => scene.MessageBox1.gameObject.activeInHierarchy);
		Assert.Equal(980, DataManager.Instance.NumberOfCoins);
		scene.MessageBox1.RegisterExitCallback(() => noted = true);
		TapThrough(scene.MessageBox1.gameObject, () => noted);
		RunUntil(() => scene.DidDialog, 3f);
		Assert.False(Hero.DontAnswerToInput);
		Engine.Step(2);
		Assert.Equal(EnemyState.Walk, Alive()[0].mCurrentState);
		AssertNoErrors();
	}

	[Fact]
	public void MessageBoxesHoldTheTimerAndTheHeroUntilRead()
	{
		Level();
		CinematicMessageBoxes scene = CutScene<CinematicMessageBoxes>(2f);
		scene.Delay = 0.5f;
		scene.MessageBoxes = new[] { Scenes.MessageBox(Root.transform, "Vampires ahead.").gameObject, Scenes.MessageBox(Root.transform, "Mind the bats.", "Go!").gameObject };
		Array.ForEach(scene.MessageBoxes, box => box.SetActive(false));
		// A second scene at x = 6 stops the level timer.
		CinematicStopTimer stop = CutScene<CinematicStopTimer>(6f);
		stop.TimerText = "--:--";
		Enter(2f);
		InGameGUIViewController hud = Find<InGameGUIViewController>();
		RunUntil(() => Hero.DontAnswerToInput, 1f);
		int time = hud.LevelTime;
		TapThrough(scene.MessageBoxes[0], () => scene.MessageBoxes[1].activeInHierarchy);
		// The timer holds still and the hero stays locked while the first box is read.
		Assert.Equal(time, hud.LevelTime);
		Assert.True(Hero.DontAnswerToInput);
		TapThrough(scene.MessageBoxes[1], () => !Hero.DontAnswerToInput);
		// Once the last box is read the hero is free and the timer counts down again.
		RunUntil(() => hud.LevelTime < time, 2f);
		Hero.Position = new Vector3(6f, Hero.Position.y, 0f);
		// Run past the stop point, then check that the time stays the same over two more seconds.
		Engine.Run(2.5f);
		time = hud.LevelTime;
		Engine.Run(2f);
		Assert.Equal(time, hud.LevelTime);
		// The timer label, looked up including inactive children, shows the text set on the stop
		// scene.
		Assert.Contains(GameObject.FindGameObjectWithTag("TimerContainer").GetComponentsInChildren<UILabel>(true), l => l.text == "--:--");
		Assert.False(Hero.DontAnswerToInput);
		AssertNoErrors();
	}

	[Fact]
	public void EnteringTheCastleMovesTheHeroAndTheCamera()
	{
		Level("level4.0");
		CinematicEnterCastleRoom scene = CutScene<CinematicEnterCastleRoom>(2f);
		// The target lies past x = 10000; after the move the camera's left limit is 10044.77 to
		// two decimals.
		scene.Pos = new Vector3(10046f, 0f, 0f);
		Enter(2f);
		// The hero becomes unhittable within a second of the scene starting, and stays so until
		// the move ends.
		RunUntil(() => Hero.Unhittable, 1f);
		RunUntil(() => Hero.Position.x > 10000f, 3f);
		Assert.Equal(10044.77f, Find<ActorCamera>().CameraMinX, 2);
		RunUntil(() => !Hero.Unhittable && !Hero.DontAnswerToInput, 2f);
		AssertNoErrors();
	}

	/// <summary>A room light as the scene holds it: off, with its flicker clip.</summary>
	GameObject Light(string clip)
	{
		GameObject light = Part(clip, 0f, typeof(Animation));
		light.transform.parent = Root.transform;
		// The clip is set as the default and also added under the same name, so it can be played
		// either way.
		light.GetComponent<Animation>().clip = new AnimationClip { name = clip };
		light.GetComponent<Animation>().AddClip(light.GetComponent<Animation>().clip, clip);
		return light;
	}

	[Fact]
	public void VamptasiaRoomRaisesWavesUntilTheDeathMenuResetsIt()
	{
		Level("level3.0");
		Checkpoint room = Checkpoint(2f, 0, 0, Vampire());
		// This scene sits on the checkpoint's own object instead of a separate one.
		CinematicCheckpointVamptasiaRoom scene = room.gameObject.AddComponent<CinematicCheckpointVamptasiaRoom>();
		room.mCinematicScene = scene;
		scene.Fade = Part("Fade", 0f);
		scene.PinkLight = Light("Right light animation");
		scene.BlueLight = Light("Center light animation");
		scene.YellowLight = Light("Left light animation");
		// The stop scene at x = 3 gets the same fade and lights so that it can act on them.
		CinematicStopTimerVamptasiaRoom1 stop = CutScene<CinematicStopTimerVamptasiaRoom1>(3f);
		stop.Fade = scene.Fade;
		stop.PinkLight = scene.PinkLight;
		stop.BlueLight = scene.BlueLight;
		stop.YellowLight = scene.YellowLight;
		Enter(2f);
		Hero.MakePlayerUnhittable();
		Engine.Run(12f);
		// After 12 seconds the fade and the pink light are on and no enemy is out yet.
		Assert.True(scene.Fade.activeSelf && scene.PinkLight.activeSelf);
		Assert.Empty(Alive());
		Engine.Run(11f);
		// After 11 more seconds the blue and yellow lights are on, and three enemies follow within
		// five seconds.
		Assert.True(scene.BlueLight.activeSelf && scene.YellowLight.activeSelf);
		RunUntil(() => Alive().Count == 3, 5f);
		Hero.Position = new Vector3(3f, Hero.Position.y, 0f);
		Engine.Run(1f);
		// The death menu is found among inactive children, and its continue callback is called
		// directly.
		Root.GetComponentsInChildren<DeathMenuViewController>(true)[0].ContinueCallback();
		Assert.False(scene.PinkLight.activeSelf || scene.BlueLight.activeSelf || scene.YellowLight.activeSelf || scene.Fade.activeSelf);
		Engine.Run(46f);
		// After the reset, 46 seconds of play bring the on-screen limit to 3.
		Assert.Equal(3, Ems.GetMaxEnemiesOnScreen());
		AssertNoErrors();
	}

	[Fact]
	public void TutorialTeachesFightsAndMarksItselfPlayed()
	{
		Load("level30.0");
		CinematicTutorial tutorial = Find<CinematicTutorial>();
		Transform wheel = GameObject.FindGameObjectWithTag("DirectionWheel").transform;
		// The first box is done once the direction wheel has grown past 1.05 on x; the second once
		// one enemy is out.
		TapThrough(tutorial.TutMessageBox.gameObject, () => wheel.localScale.x > 1.05f);
		TapThrough(tutorial.TutMessageBox.gameObject, () => Alive().Count == 1);
		Assert.False(DataManager.Instance.PlayedTutorial);
		Hit(Alive()[0], "MeleeHit", 1000);
		Collider mailbox = tutorial.MailBox.GetComponent<Collider>();
		// The mailbox can't be struck until the second box's pages enable its collider.
		Assert.False(mailbox.enabled);
		TapThrough(tutorial.TutMessageBox2.gameObject, () => mailbox.enabled);
		TapThrough(tutorial.TutMessageBox2.gameObject, () => !tutorial.TutMessageBox2.GetComponent<Collider>().enabled);
		tutorial.MailBox.SendMessage("MeleeHit", new WeaponDamageInfo(tutorial.MailBox.transform.position, 100, WeaponName.Katana));
		RunUntil(() => DataManager.Instance.PlayedTutorial, 2f);
		// Striking the mailbox marks the tutorial played within two seconds and shows the third
		// box.
		Assert.True(tutorial.TutMessageBox3.gameObject.activeSelf);
		AssertNoErrors();
	}

	[Fact]
	public void SurvivalKeepsSpawningHarderAndMoreEnemies()
	{
		Load("slevel1.0");
		Hero.MakePlayerUnhittable();
		// Survival keeps two enemies out; each of the three waves kills both, so six kills in all.
		RunUntil(() => Alive().Count == 2, 3f);
		for (int wave = 0; wave < 3; wave++)
		{
			Alive().ForEach(e => Hit(e, "MeleeHit", 1000));
			RunUntil(() => Alive().Count == 2, 5f);
		}
		Assert.Equal(6, DataManager.Instance.Kills);
		Engine.Run(31f);
		Assert.Equal(3, Ems.GetMaxEnemiesOnScreen());
		// After 31 more seconds the limit is three, the difficulty factor is between 1.15 and
		// 1.25, and the rage chance is above 0.1.
		Assert.InRange(Ems.DifficultyFactor, 1.15f, 1.25f);
		Assert.True(Ems.EnemyChanceOfSpawnInRage > 0.1f);
		RunUntil(() => Alive().Count == 3, 5f);
		AssertNoErrors();
	}

	/// <summary>An orthographic camera at the origin looking down +Z.</summary>
	static Camera View()
	{
		Camera cam = Scenes.Make("Camera").AddComponent<Camera>();
		cam.orthographic = true;
		// Ten units back along Z, the camera faces the origin, so a part at x = 0 is in view and
		// one at x = 50 is not.
		cam.transform.position = new Vector3(0f, 0f, -10f);
		return cam;
	}

	/// <summary>An inactive object at x with the given components (set it up, then activate it).</summary>
	static GameObject Part(string name, float x, params Type[] components)
	{
		GameObject go = Scenes.Inactive(name, null, null, components);
		go.transform.position = new Vector3(x, 0f, 0f);
		return go;
	}

	int Warned(string sound)
	{
		// Counts log lines that contain the name in single quotes.
		return Logs.FindAll(l => l.Contains("'" + sound + "'")).Count;
	}

	[Fact]
	public void SpriteFadesOnlyWhileOnScreen()
	{
		View();
		GameObject sign = Part("Sign", 50f, typeof(tk2dSprite), typeof(MeshRenderer));
		SpriteAlphaAnimation fade = sign.AddComponent<SpriteAlphaAnimation>();
		fade.Sprite = sign.GetComponent<tk2dSprite>();
		fade.AlphaDownRate = fade.AlphaUpRate = 2f;
		fade.DelayAtDown = fade.DelayAtUp = 0.5f;
		// Off at first; the VisibilityActivator turns it on only while the sign is seen.
		fade.enabled = false;
		sign.AddComponent<VisibilityActivator>().ObjectsToActivate = new Component[] { fade };
		sign.SetActive(true);
		Engine.Run(0.5f);
		// At x = 50 the sign is off screen, so the fade never starts and alpha stays at 1.
		Assert.Equal(1f, fade.Sprite.color.a);
		sign.transform.position = Vector3.zero;
		Engine.Run(0.3f);
		Assert.True(fade.enabled);
		float a = fade.Sprite.color.a;
		Assert.InRange(a, 0.1f, 0.9f);
		sign.transform.position = new Vector3(50f, 0f, 0f);
		Engine.Run(0.5f);
		Assert.False(fade.enabled);
		// Once off screen the fade is turned off, and alpha moves down by at most 0.15 more.
		Assert.InRange(fade.Sprite.color.a, a - 0.15f, a);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DualSpritesCrossFadeAndStayOnWhileSeen()
	{
		View();
		GameObject neon = Part("Neon", 0f, typeof(DualSpriteAlphaAnimation));
		DualSpriteAlphaAnimation dual = neon.GetComponent<DualSpriteAlphaAnimation>();
		dual.Sprite1 = Part("On", 0f, typeof(tk2dSprite), typeof(MeshRenderer)).GetComponent<tk2dSprite>();
		dual.Sprite2 = Part("Off", 0f, typeof(tk2dSprite), typeof(MeshRenderer)).GetComponent<tk2dSprite>();
		// The second sprite starts clear, so the two alphas add up to 1.
		dual.Sprite2.color = new Color(1f, 1f, 1f, 0f);
		dual.AlphaRate = 2f;
		dual.Sprite1.gameObject.SetActive(true);
		dual.Sprite2.gameObject.SetActive(true);
		Engine.Step();
		neon.SetActive(true);
		Engine.Run(0.3f);
		Assert.InRange(dual.Sprite1.color.a, 0.1f, 0.9f);
		// The sum stays at 1 to three decimals while the two cross-fade.
		Assert.Equal(1f, dual.Sprite1.color.a + dual.Sprite2.color.a, 3);
		dual.enabled = false;
		// While seen, the component is still enabled right after being switched off.
		Assert.True(dual.enabled);
		dual.StopAnimate();
		// Stopping leaves the second sprite fully opaque.
		Assert.Equal(1f, dual.Sprite2.color.a);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StutterFlickersWithoutFinishingAFade()
	{
		View();
		GameObject lamp = Part("Lamp", 0f, typeof(tk2dSprite), typeof(MeshRenderer));
		SpriteAlphaStutter stutter = lamp.AddComponent<SpriteAlphaStutter>();
		stutter.Sprite = lamp.GetComponent<tk2dSprite>();
		stutter.AlphaDownRate = stutter.AlphaUpRate = 0.5f;
		lamp.SetActive(true);
		Engine.Step();
		stutter.enabled = false;
		// Switching it off and on runs its enable path again before the frames are counted.
		stutter.enabled = true;
		float lowest = 1f;
		for (int i = 0; i < 60; i++)
		{
			Engine.Step();
			lowest = Math.Min(lowest, stutter.Sprite.color.a);
		}
		// Over 60 frames the alpha dips but never gets near 0 or stays at 1.
		Assert.InRange(lowest, 0.01f, 0.99f);
		stutter.StopAnimate();
		Assert.Equal(1f, stutter.Sprite.color.a);
	}

	[Fact]
	public void LevelPartsSwitchThemselves()
	{
		// Not a powerful device, so the PowerfulActivator object turns itself off.
		AtlasSwitch.IsPowerful = false;
		GameObject smoke = Part("Smoke", 0f, typeof(Deactivator));
		GameObject androidOnly = Part("Android only", 0f, typeof(DisableIfAndroid));
		GameObject rich = Part("Rich effect", 0f, typeof(PowerfulActivator));
		GameObject arrow = Part("Arrow", 0f, typeof(Animation), typeof(ArrowMovement));
		arrow.GetComponent<Animation>()["ArrowMovement"].wrapMode = WrapMode.Loop;
		arrow.GetComponent<Animation>().Play("ArrowMovement");
		foreach (GameObject go in new[] { smoke, androidOnly, rich, arrow })
		{
			go.SetActive(true);
		}
		// DisableIfAndroid acts when its object is turned on: the one turned on before the
		// platform switch stays active, and the one turned on after it turns itself off.
		Assert.True(androidOnly.activeSelf);
		Application.platform = RuntimePlatform.Android;
		GameObject onAndroid = Part("Android only", 0f, typeof(DisableIfAndroid));
		onAndroid.SetActive(true);
		Assert.False(onAndroid.activeSelf);
		Assert.False(rich.activeSelf);
		Engine.Run(0.2f);
		// The smoke is still on at 0.2 seconds and off by 0.4.
		Assert.True(smoke.activeSelf);
		Engine.Run(0.2f);
		Assert.False(smoke.activeSelf);
		Engine.Run(2.5f);
		// By this point three log lines name the arrow's clip.
		Assert.Equal(3, Warned("ArrowMovement"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RandomActivatorLeavesOneOfEachContainerOn()
	{
		GameObject[] a = { Scenes.Make("A1"), Scenes.Make("A2"), Scenes.Make("A3") };
		GameObject[] b = { Scenes.Make("B1"), Scenes.Make("B2") };
		GameObject holder = Scenes.Make("Holder", null, null, typeof(RandomActivator));
		holder.GetComponent<RandomActivator>().Containers = new[] { new RAContainer { GOs = a }, new RAContainer { GOs = b } };
		// Energize turns on exactly one object from each container.
		holder.SendMessage("Energize");
		Assert.Single(Array.FindAll(a, go => go.activeSelf));
		Assert.Single(Array.FindAll(b, go => go.activeSelf));
	}

	/// <summary>The main menu put in, and its Play button, which holds PlayTutorial.</summary>
	static GameObject TutorialButton()
	{
		Scenes.Load("MainMenu");
		return Find<PlayTutorial>().gameObject;
	}

	[Fact]
	public void TutorialStartFadesTheSoundAndUnloadsBeforeTheLevelLoads()
	{
		GameObject button = TutorialButton();
		GameObject loading = button.GetComponent<PlayTutorial>().LoadingUIIn;
		Engine.Step();
		// Not played yet: the click starts the tutorial, not the button's submenu.
		Assert.Null(button.GetComponent<SubmenuTransition>());
		// Exactly one sound plays: the menu music.
		AudioObject music = Assert.Single(AudioController.GetPlayingAudioObjects());
		// The object is held apart because its AudioObject component is removed later.
		GameObject musicObject = music.gameObject;
		AtlasSwitch atlases = AtlasSwitch.Instance;
		Click(button);
		Engine.Run(0.5f);
		Assert.True(loading.activeSelf);
		// Half a second in, the fade and the global volume are each about half way.
		Assert.InRange(loading.GetComponent<FadeScreen>().FadeSprite.GetComponent<tk2dSprite>().color.a, 0.3f, 0.7f);
		Assert.InRange(AudioController.GetGlobalVolume(), 0.4f, 0.6f);
		Engine.Run(0.6f);
		Assert.True(AudioController.GetGlobalVolume() <= 0f);
		Assert.Equal(1f, loading.GetComponent<FadeScreen>().FadeSprite.GetComponent<tk2dSprite>().color.a);

		// The UNLOAD step empties the atlas textures, fonts, music items and the playing clip
		// before the loader scene comes in.
		RunUntil(() => AtlasSwitch.CurrentResolution == RunningResolution.UNLOAD, 1f);
		Assert.Null(atlases.Materials[0].dummyMaterial.mainTexture);
		Assert.Null(atlases.Fonts[0].dummyFont);
		Assert.Empty(AudioController.GetCategory("Music").AudioItems);
		Assert.Null(musicObject.GetComponent<AudioSource>().clip);
		Assert.Null(musicObject.GetComponent<AudioObject>());
		RunUntil(() => LevelsLoaded.Contains("levelLoader"), 1f);
		// The loader is told to load the tutorial level, and level 30 is saved as the last played.
		Assert.Equal("level30.0", DataManager.Instance.LevelToLoad);
		Assert.Equal(30, DataManager.Instance.LastLevelPlayed);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SkippingTheTutorialIsSavedAndKeepsTheMenu()
	{
		GameObject skip = Scenes.Button("Skip tutorial", null);
		Scenes.Common();
		skip.AddComponent<ForcePlayedTutorial>();
		Click(skip);
		// The engine is reset on the same data folder, so only what was saved carries over.
		Engine.Reset(DataDir);
		GameObject button = TutorialButton();
		Engine.Step();
		Assert.True(DataManager.Instance.PlayedTutorial);
		// Played: Play flies itself away and brings the campaign button in, backwards.
		GameObject campaign = Find<MainMenuViewController>().CampaignButton;
		Assert.NotNull(button.GetComponent<SubmenuTransition>());
		Click(button);
		// The Play button can't be clicked again while it flies off.
		Assert.False(button.GetComponent<Collider>().enabled);
		Assert.True(button.animation.IsPlaying("Button Fly Away"));
		Assert.Equal(1f, button.animation["Button Fly Away"].speed);
		Engine.Run(0.3f);
		Assert.True(campaign.animation.IsPlaying("Button Fly Away"));
		// The campaign button plays the same clip backwards, flying in, and can be clicked two
		// seconds after the click.
		Assert.Equal(-1f, campaign.animation["Button Fly Away"].speed);
		Engine.Run(1.7f);
		Assert.True(campaign.GetComponent<Collider>().enabled);
		// The menu stays; no level is loaded.
		Assert.Empty(LevelsLoaded);
	}
}
