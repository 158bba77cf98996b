// The scenes the start puts in and the tests use (see Scenes.cs): the levels.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The tags of the eight bullet collision planes (Player's *Tag fields name them the same, plus "Tag").</summary>
	static readonly string[] sBulletPlanes = { "BulletCollisionPlaneLeft", "BulletCollisionPlaneRight", "BulletCollisionPlaneCenterLeft",
		"BulletCollisionPlaneRightLeft", "BulletCollisionPlaneLeftLeft", "BulletCollisionPlaneCenterRight",
		"BulletCollisionPlaneRightRight", "BulletCollisionPlaneLeftRight" };

	/// <summary>
	/// A level: the shared objects, the in-game GUI (completed by InGame), the actor and background
	/// cameras, the hero, his bullet planes, the effects, the enemy system and the checkpoint
	/// manager (all made by <see cref="LevelRoot"/>, under an inactive root that
	/// <see cref="Activate"/> wakes, so every Awake finds the whole scene); then the level's own
	/// content, a vampire its enemy kind: the tutorial ("level30.0"), the survival waves
	/// ("slevel..."), or else a prop, a pick-up, a checkpoint with a wave, and the level's end, which
	/// goes back to the map.
	/// </summary>
	public static void Level(string level)
	{
		GameObject root = LevelRoot(level);
		Transform t = root.transform;
		CheckpointManager manager = root.GetComponentsInChildren<CheckpointManager>(true)[0];
		ManagedEnemyType[] vampire = { EnemyType(EnemyPrefab<Enemy>("Vampire")) };
		if (level == "level30.0")
		{
			manager.VirtualCheckpointCinematicScene = Tutorial(t, vampire);
		}
		else if (level.StartsWith("s"))
		{
			CinematicSurvival survival = Make("Survival", t).AddComponent<CinematicSurvival>();
			survival.EnemyTypes = vampire;
			manager.VirtualCheckpointCinematicScene = survival;
		}
		else
		{
			Prop(t, new Vector3(2.5f, 1f, 0f), 100);
			Collectable(t, new Vector3(4f, 0f, 0f), 0, 10, 0f);
			Checkpoint(t, 6f, 2, null).EnemyTypes = vampire;
			Checkpoint(t, 9f, 0, null, LevelEnd(t, 11f, "MainMenu", true));
		}
		Activate(root);
	}

	/// <summary>
	/// The tutorial: CinematicTutorial with a message box page for each tap it waits for, its enemy
	/// kind and the mailbox. It keeps the camera between x 10015 and 10019.11: the hero starts
	/// there, the level's camera reaches that far, and the mailbox stands at the far end.
	/// </summary>
	static CinematicTutorial Tutorial(Transform root, ManagedEnemyType[] enemies)
	{
		root.GetComponentsInChildren<Player>(true)[0].transform.position = new Vector3(10015.5f, 0f, 0f);
		root.GetComponentsInChildren<ActorCamera>(true)[0].CameraMaxX = 10019.11f;
		CinematicTutorial tutorial = Make("Tutorial", root).AddComponent<CinematicTutorial>();
		tutorial.EnemyTypes = enemies;
		tutorial.TutMessageBox = HiddenMessageBox(root, "Welcome, Frank.", "Drag the wheel to walk.", "Flick the weapon slider to change weapon.",
			"Tap the attack button to hit, hold it to fire.", "Tap the jump button to jump,", "and tap it again in the air to spin.",
			"Finish the level before the timer runs out.", "Here comes a vampire!");
		tutorial.TutMessageBoxVamp = HiddenMessageBox(root, "Hit the vampire with the attack button.");
		tutorial.TutMessageBox2 = HiddenMessageBox(root, "Well fought!", "Kills raise your score.", "Now smash the mailbox.");
		tutorial.TutMessageBoxMailbox = HiddenMessageBox(root, "Walk to the mailbox and hit it.");
		tutorial.TutMessageBox3 = HiddenMessageBox(root, "You are ready.");
		tutorial.MailBox = Prop(root, new Vector3(10019f, 1f, 0f), 10);
		return tutorial;
	}

	/// <summary>Wakes the level's objects (all at once, as a scene load does), then puts in the effects on the hero.</summary>
	public static void Activate(GameObject root)
	{
		root.SetActive(true);
		GameParticleController gpc = ParticleController();
		gpc.PlasmagunBallAndRay = Prefab("Plasma ball and ray", typeof(PoolableObject), typeof(ParticleEmitter));
		PlasmaGunTrail trail = gpc.PlasmagunBallAndRay.AddComponent<PlasmaGunTrail>();
		trail.BallEmitter = gpc.PlasmagunBallAndRay.GetComponent<ParticleEmitter>();
		trail.line = Make("Ray", trail.transform, null, typeof(LineRenderer)).GetComponent<LineRenderer>();
		trail.line.sharedMaterial = new Material((Shader)null) { name = "Plasma ray" };
		trail.HitPropEffect = Effect("Plasma hit");
	}

	/// <summary>The level's objects under one inactive root, its in-game GUI completed by InGame.</summary>
	public static GameObject LevelRoot(string level)
	{
		Common();
		// Collectables wake only once the HUD root is there.
		Make("HUD", null, null, typeof(HUDRoot));
		// The loader names the level in the save before loading it; a level started without it
		// (as tests do) names itself.
		DataManager.Instance.LevelToLoad = DataManager.Instance.LevelToLoad ?? level;
		GameObject root = Inactive(level, null, null);
		Hero(root.transform);
		InGameGUI(root.transform);
		GameObject camera = Make("Actor Camera", root.transform, "Actor Camera", typeof(Camera), typeof(ActorCamera));
		camera.camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 1f, -10f);
		// The heights ActorCamera keeps to (its defaults are another level's): the floor in view.
		ActorCamera actorCamera = camera.GetComponent<ActorCamera>();
		actorCamera.CameraMinY = actorCamera.CameraMaxY = actorCamera.CameraZoomedInMinY = actorCamera.CameraZoomedInMaxY = 0.4f;
		actorCamera.CameraZoomedOutMinY = actorCamera.CameraZoomedOutMaxY = 0.4f;
		ParallaxCamera background = Make("Background Camera", root.transform, null, typeof(Camera), typeof(ParallaxCamera)).GetComponent<ParallaxCamera>();
		background.camera.orthographic = true;
		background.transform.position = new Vector3(0f, 1f, -20f);
		background.CameraToFollowTag = "Actor Camera";
		background.XOffset = 0f;
		background.SpeedX = 0.5f;
		background.SpeedY = 0f;
		foreach (string plane in sBulletPlanes)
		{
			Make(plane, root.transform, plane);
		}
		BazookaMissile(root.transform);
		EnemySystem(root.transform);
		Make("Checkpoint Manager", root.transform, null, typeof(CheckpointManager));
		return InGame(root);
	}

	/// <summary>The hero as the level holds him: Frank's bones under a BoneAnimation, every weapon, a controller.</summary>
	static Player Hero(Transform parent)
	{
		GameObject go = Make("Player", parent, "Player", typeof(CharacterController));
		go.layer = LayerMask.NameToLayer("Player");
		GameObject frank = Make("Frank", go.transform, null, typeof(SkinnedMeshRenderer));
		frank.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
		Transform motion = Child(frank.transform, "Root/Motion");
		Child(motion, "Shadow/Shadow_Sprite");
		Child(motion, "Everything/Weapon front").localPosition = new Vector3(-0.8f, 1f, 0f);
		Child(motion, "Everything/Weapon back").localPosition = new Vector3(0.2f, 1f, 0f);
		Child(motion, "Everything/Upper part/Left arm/Weapon/WeaponGlow");
		Child(motion, "Everything/Upper part/Head");
		Player player = go.AddComponent<Player>();
		player.TextTransform = Child(go.transform, "Text");
		player.ActorBA = frank.AddComponent<SmoothMoves.BoneAnimation>();
		foreach (FieldInfo f in typeof(Player).GetFields())
		{
			if (f.FieldType == typeof(string))
			{
				f.SetValue(player, f.Name.EndsWith("Tag") ? f.Name.Substring(0, f.Name.Length - 3) : "frank " + f.Name);
			}
		}
		WeaponName[] names = (WeaponName[])Enum.GetValues(typeof(WeaponName));
		player.AllWeapons = Array.ConvertAll(names[..(int)WeaponName.None], Weapon);
		player.EquippedWeapons = new WeaponName[0];
		return player;
	}

	/// <summary>A weapon's entry in Player.AllWeapons (Nada, the empty hand, as melee): its clips named after it, two melee swings that hit.</summary>
	static Weapon Weapon(WeaponName name)
	{
		Weapon w = Serialized<Weapon>(name + " ");
		w.Name = name;
		w.WType = name == WeaponName.Nada ? WeaponType.Melee : DataManager.Instance.GetWeapon(name).WType;
		w.FireArmAnimations.AdditionalRunBaseLoop = w.BackgroundSound = "";
		w.FireArmAnimations.ShootingObjectTag = "Bazooka missile";
		w.MeleeSwings = new[] { Swing(name + " swing 1 "), Swing(name + " swing 2 ") };
		w.MeleeAttackAnimations.AirSwing01Range = w.MeleeAttackAnimations.AirSwing02Range = 1f;
		return w;
	}

	/// <summary>A melee swing: pre-swing, strike (which collides one unit ahead half a second in) and stop clips.</summary>
	static MeleeWeaponSwing Swing(string prefix)
	{
		MeleeWeaponSwing s = Serialized<MeleeWeaponSwing>(prefix);
		s.Anim_PreSwing = new[] { Serialized<WeaponAnimation>(prefix + "pre ") };
		s.Anim_Swing = new[] { Serialized<WeaponAnimation>(prefix + "strike ") };
		s.Anim_Swing[0].Collide = true;
		s.Anim_Swing[0].CollisionRange = 1f;
		s.Anim_Swing[0].CollisionDelay = 0.5f;
		s.Anim_StopStriking = new[] { Serialized<WeaponAnimation>(prefix + "stop ") };
		return s;
	}

	/// <summary>
	/// A serialized class as a scene holds it: strings named prefix + field name (clips and
	/// sounds), string arrays holding one such name, other arrays empty, nested classes made the
	/// same way.
	/// </summary>
	static T Serialized<T>(string prefix) where T : new()
	{
		T value = new T();
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			if (f.FieldType == typeof(string))
			{
				f.SetValue(value, prefix + f.Name);
			}
			else if (f.FieldType == typeof(string[]))
			{
				f.SetValue(value, new[] { prefix + f.Name });
			}
			else if (f.FieldType.IsArray)
			{
				f.SetValue(value, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
			else if (f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute)))
			{
				f.SetValue(value, typeof(Scenes).GetMethod("Serialized", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(f.FieldType).Invoke(null, new object[] { prefix }));
			}
		}
		return value;
	}

	/// <summary>A breakable prop on the Props layer: a sprite ("intact") that cracks at half its energy and breaks, pieces and smoke.</summary>
	public static Prop Prop(Transform parent, Vector3 position, int energy)
	{
		GameObject go = Make("Prop", parent, "Prop", typeof(BoxCollider));
		go.layer = LayerMask.NameToLayer("Props");
		Prop prop = go.AddComponent<Prop>();
		prop.Energy = energy;
		prop.Hittable = prop.PlayHitAnimation = true;
		prop.Sprite = Make("Sprite", go.transform, null, typeof(tk2dSprite), typeof(Animation));
		prop.Sprite.GetComponent<tk2dSprite>().spriteId = prop.Sprite.GetComponent<tk2dSprite>().GetSpriteIdByName("intact");
		prop.PiecesFlying = Make("Pieces", go.transform, null, typeof(ParticleSystem));
		prop.DestructionSmoke = Make("Smoke", go.transform, null, typeof(ParticleSystem));
		prop.PiecesFlying.SetActive(false);
		prop.DestructionSmoke.SetActive(false);
		prop.DestructionStages = new[] { new DestructionStage { Energy = energy / 2, Image = "cracked" }, new DestructionStage { Image = "broken" } };
		// Placed once its parts are made, so that they stand where it stands.
		go.transform.position = position;
		return prop;
	}

	/// <summary>A pick-up: a trigger holding food (energy), cash or ammo (a fraction of a clip).</summary>
	public static Collectable Collectable(Transform parent, Vector3 position, int energy, int cash, float ammo)
	{
		return Collectable(Make("Collectable", parent), position, energy, cash, ammo);
	}

	/// <summary>Makes the object a pick-up (a pooled one, as the enemy system drops them).</summary>
	static Collectable Collectable(GameObject go, Vector3 position, int energy, int cash, float ammo)
	{
		go.tag = "Collectable";
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<PoolableObject>();
		go.transform.position = position;
		Collectable c = go.AddComponent<Collectable>();
		c.Energy = energy;
		c.Cash = cash;
		c.Ammo = ammo;
		return c;
	}

	/// <summary>A checkpoint: a trigger the hero crosses, with its wave (a prefab spawned count times) or its cut-scene.</summary>
	public static Checkpoint Checkpoint(Transform parent, float x, int count, GameObject enemy, CinematicScene scene = null)
	{
		GameObject go = Make("Checkpoint", parent, "Checkpoint", typeof(BoxCollider));
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<BoxCollider>().size = new Vector3(0.2f, 10f, 20f);
		go.transform.position = new Vector3(x, 0f, 0f);
		Checkpoint checkpoint = go.AddComponent<Checkpoint>();
		checkpoint.TotalNumEnemies = count;
		checkpoint.SimultaneousEnemies = 2;
		checkpoint.BackDeltaX = checkpoint.FrontDeltaX = 2f;
		checkpoint.EnemyTypes = new[] { new ManagedEnemyType { EnemyPrefab = enemy } };
		checkpoint.mCinematicScene = scene;
		return checkpoint;
	}

	/// <summary>The level's end: the hero runs to x, then the next level (the map, with GoToMapScreen) loads.</summary>
	public static CinematicPlayerRunToPos LevelEnd(Transform parent, float x, string next, bool toMap)
	{
		CinematicPlayerRunToPos end = Make("Run to end", parent).AddComponent<CinematicPlayerRunToPos>();
		end.Pos = new Vector3(x, 0f, 0f);
		end.UseY = end.UseZ = false;
		end.LevelToLoad = next;
		end.GoToMapScreen = toMap;
		end.LoadingUIIn = LoadingScreen(parent);
		return end;
	}

	/// <summary>The level's end by subway: a train that pulls in behind the hero, opens its doors and takes him on.</summary>
	public static CinematicPlayerRunToSubway SubwayEnd(Transform parent, string next, bool toMap)
	{
		Transform train = Make("Subway train", parent).transform;
		SubwayWithDoors subway = Make("Subway", train, null, typeof(Animation)).AddComponent<SubwayWithDoors>();
		SubwayCar car = Make("Car", subway.transform).AddComponent<SubwayCar>();
		car.LeftDoors = new[] { Make("Left door", car.transform, null, typeof(Animation)) };
		car.RightDoors = new[] { Make("Right door", car.transform, null, typeof(Animation)) };
		Make("Door", car.transform, "SubwayDoorWaypoint").transform.localPosition = new Vector3(6f, 0f, 0f);
		subway.Cars = new[] { car };
		// The train seen passing (on the way back) before this one stops: out of sight here.
		Transform roundtrip = Make("Roundtrip subway", parent).transform;
		subway.RoundtripSubway = new[] { Make("Roundtrip car", roundtrip, null, typeof(MeshRenderer), typeof(tk2dSprite)).GetComponent<tk2dSprite>() };
		roundtrip.position = new Vector3(0f, -100f, 0f);
		CinematicPlayerRunToSubway end = Make("Run to subway", parent).AddComponent<CinematicPlayerRunToSubway>();
		end.Subway = subway;
		end.LevelToLoad = next;
		end.GoToMapScreen = toMap;
		end.LoadingUIIn = LoadingScreen(parent);
		return end;
	}

	/// <summary>The rocket the bazooka fires: the level holds one, tagged, that the pool copies.</summary>
	static void BazookaMissile(Transform parent)
	{
		GameObject go = Make("Bazooka missile", parent, "Bazooka missile");
		BazookaMissile missile = go.AddComponent<BazookaMissile>();
		missile.Missile = Make("Missile", go.transform, null, typeof(Animation));
		missile.Smoke = Make("Smoke", go.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		missile.Jet = Make("Jet", go.transform);
	}

	/// <summary>The in-game GUI: bars, the controls the hero listens to, the weapon wheel, ammo, score, menus.</summary>
	static void InGameGUI(Transform root)
	{
		Transform gui = Make("Ingame GUI", root).transform;
		GameObject guiCamera = Make("Ingame GUI Camera", gui, "Ingame GUI Camera", typeof(Camera), typeof(UICamera));
		guiCamera.camera.orthographic = true;
		guiCamera.camera.cullingMask = 1 << LayerMask.NameToLayer("UI");
		Make("XP bar", gui, "XPBar", typeof(UIFilledSprite));
		Make("Energy bar", gui, "EnergyBar", typeof(UIFilledSprite));
		Make("Temp energy bar", gui, "TempEnergyBar", typeof(UIFilledSprite));
		Make("Direction wheel", gui, "DirectionWheel", typeof(BoxCollider), typeof(DragSpin));
		Make("Jump", gui, "JumpButton", typeof(BoxCollider), typeof(JumpButton));
		Make("Attack", gui, "AttackButton", typeof(BoxCollider), typeof(AttackButton));
		Make("Pause", gui, "PauseButton", typeof(BoxCollider));
		GameObject shift = Make("Weapon shift", gui, "WeaponShiftButton", typeof(BoxCollider), typeof(WeaponShift));
		for (int i = 0; i < 5; i++)
		{
			Make("Icon " + i, Make("Icon container " + i, shift.transform, "WeaponIconContainer" + i, typeof(Animation)).transform, "WeaponIcon" + i, typeof(UISprite));
		}
		Chooser(Make("Ammo panel", gui, "AmmoPanel", typeof(Animation)));
		Make("Ammo sprite", gui, "AmmoSprite", typeof(UISprite));
		Chooser(Make("Score", gui, "ScoreContainer"));
		Chooser(Make("Multiplier", gui, "MultiplierContainer"));
		Chooser(Make("Timer", gui, "TimerContainer"));
		GameObject view = Make("In-game GUI", gui, "InGameGUIViewController");
		InGameGUIViewController controller = view.AddComponent<InGameGUIViewController>();
		controller.ShowTimer = true;
		controller.LevelTime = 300;
		controller.ArrowMovement = Make("Arrow movement", gui, "ArrowMovement", typeof(Animation));
		PauseMenu(gui);
		DeathMenu(gui);
		// NGUI's root sits away from the world, out of the way of its rays.
		gui.position = new Vector3(0f, 100f, 0f);
		Make("GUIManager", root, null, typeof(GUIManager)).GetComponent<GUIManager>().GUIs = new[] { gui.gameObject };
	}

	/// <summary>The pause menu the HUD finds by tag.</summary>
	static PauseMenuViewController PauseMenu(Transform parent)
	{
		PauseMenuViewController menu = Make("Pause menu", parent, "PauseMenu").AddComponent<PauseMenuViewController>();
		Faded(menu.gameObject);
		menu.ButtonsPanel = Make("Buttons", menu.transform).transform;
		menu.ResumeButton = Button("Resume", menu.ButtonsPanel);
		menu.RestartButton = Button("Restart", menu.ButtonsPanel);
		menu.ReplayLevelButton = Button("Replay", menu.ButtonsPanel);
		menu.QuitButton = Button("Quit", menu.ButtonsPanel);
		return menu;
	}

	/// <summary>The death menu the HUD finds by tag.</summary>
	static DeathMenuViewController DeathMenu(Transform parent)
	{
		DeathMenuViewController menu = Make("Death menu", parent, "DeathMenu").AddComponent<DeathMenuViewController>();
		Faded(menu.gameObject);
		menu.ButtonsPanel = Make("Buttons", menu.transform).transform;
		menu.ContinueButton = Button("Continue", menu.ButtonsPanel);
		menu.RestartButton = Button("Restart", menu.ButtonsPanel);
		menu.ReplayLevelButton = Button("Replay", menu.ButtonsPanel);
		menu.QuitButton = Button("Quit", menu.ButtonsPanel);
		return menu;
	}

	/// <summary>A FadeScreen with its panel and sprite, as the menus and loading screens fade in and out.</summary>
	static FadeScreen Faded(GameObject go)
	{
		FadeScreen fade = go.AddComponent<FadeScreen>();
		fade.FadePanel = Make("Fade panel", go.transform, null, typeof(UIPanel));
		fade.FadeSprite = Make("Fade sprite", go.transform, null, typeof(tk2dSprite));
		return fade;
	}

	/// <summary>Makes the object a ResolutionObjectChooser with an SD, HD and UHD version, each holding a label.</summary>
	static GameObject Chooser(GameObject go)
	{
		ResolutionObjectChooser chooser = go.AddComponent<ResolutionObjectChooser>();
		chooser.SDObject = Make("SD", go.transform);
		chooser.HDObject = Make("HD", go.transform);
		chooser.UHDObject = Make("UHD", go.transform);
		foreach (Transform t in new[] { chooser.SDObject.transform, chooser.HDObject.transform, chooser.UHDObject.transform })
		{
			Make("Label", t, null, typeof(UILabel));
		}
		return go;
	}
}
