// The scenes the start puts in and the tests use (see Scenes.cs): the bosses, their cut-scenes and bars.
using SmoothMoves;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The FinanceBoss fight under a level's root: his template (cigar smoke, credit cards, the ATM
	/// he mends) and CinematicFinanceBoss, the hero's mark at pos.
	/// </summary>
	public static CinematicFinanceBoss FinanceBossFight(Transform root, Vector3 pos, params ManagedEnemyType[] minions)
	{
		FinanceBoss boss = BossTemplate<FinanceBoss>(root, "FinanceBoss", minions);
		Transform body = boss.ActorBA.transform.Find("Root/motion/body");
		Child(body, "upperbody/torso/right arm/right hand");
		Child(body, "upperbody/head");
		boss.CigarSmoke = Make("Cigar smoke", boss.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		boss.CreditCardsContainer = Make("Credit cards", root);
		boss.CreditCard00 = Make("Card 0", boss.CreditCardsContainer.transform, null, typeof(Animation));
		boss.CreditCard01 = Make("Card 1", boss.CreditCardsContainer.transform, null, typeof(Animation));
		boss.CreditCard02 = Make("Card 2", boss.CreditCardsContainer.transform, null, typeof(Animation));
		GameObject atm = Make("ATM", root, null, typeof(BoxCollider));
		atm.layer = LayerMask.NameToLayer("Props");
		atm.transform.position = pos + new Vector3(3f, 0f, 0.5f);
		boss.ATM = atm.AddComponent<Prop>();
		boss.ATM.Energy = 100;
		boss.ATM.Hittable = true;
		boss.ATM.Sprite = Make("ATM sprite", atm.transform, null, typeof(tk2dSprite), typeof(Animation));
		boss.ATM.DestructionStages = new[] { new DestructionStage { Energy = 50, Image = "atm broken" } };
		boss.ATM.PiecesFlying = Make("Pieces", atm.transform, null, typeof(ParticleSystem));
		boss.ATM.DestructionSmoke = Make("Smoke", atm.transform, null, typeof(ParticleSystem));
		return BossCinematic<CinematicFinanceBoss>(root, pos, boss);
	}

	/// <summary>
	/// The Mortok fight: his two forms and the transformation between them, the HUD and the
	/// level's loading fade he ends the game with, and his music and drone loops among the
	/// level's sounds.
	/// </summary>
	public static CinematicMortok MortokFight(Transform root, Vector3 pos, params ManagedEnemyType[] minions)
	{
		Mortok boss = BossTemplate<Mortok>(root, "Mortok", minions, "Mortok transformation", "Mortok v2");
		BoneAnimation[] forms = boss.GetComponentsInChildren<BoneAnimation>(true);
		boss.Mortokv1 = forms[0];
		boss.MortokTransformation = forms[1];
		boss.Mortokv2 = forms[2];
		foreach (BoneAnimation form in forms)
		{
			Child(form.transform, "Root/motion/Body rotation/body/upperbody/torso");
			Child(form.transform, "Root/motion/Body rotation/body/upperbody/head");
		}
		// The second form's colliders, each on its own child in the layer the hero's weapons look for.
		boss.EnemyCollider2 = Layered("Enemy collider 2", boss.transform, "Enemies").AddComponent<CapsuleCollider>();
		boss.WeaponCollider2 = Layered("Weapon collider 2", boss.transform, "EnemyWeaponCollider").AddComponent<BoxCollider>();
		boss.ShotgunCollider2 = Layered("Shotgun collider 2", boss.transform, "EnemyShotgunCollider").AddComponent<BoxCollider>();
		boss.InGameGUI = root.GetComponentsInChildren<InGameGUIViewController>(true)[0];
		boss.LoadingUIIn = root.GetComponentsInChildren<PauseMenuViewController>(true)[0].LoadingUIIn;
		AddSound("Music/Mortok Music Loop", true);
		AddSound("Enemies/Mortok Drone", true);
		return BossCinematic<CinematicMortok>(root, pos, boss);
	}

	/// <summary>The MrsSullivan fight.</summary>
	public static CinematicMrsSullivan MrsSullivanFight(Transform root, Vector3 pos, params ManagedEnemyType[] minions)
	{
		MrsSullivan boss = BossTemplate<MrsSullivan>(root, "MrsSullivan", minions);
		return BossCinematic<CinematicMrsSullivan>(root, pos, boss);
	}

	/// <summary>The Transformer fight: his fridge and radio, and the jets he takes off and lands with.</summary>
	public static CinematicTransformer TransformerFight(Transform root, Vector3 pos, params ManagedEnemyType[] minions)
	{
		Transformer boss = BossTemplate<Transformer>(root, "Transformer", minions);
		Child(boss.ActorBA.transform, "Root/motion/body/fridge");
		Child(boss.ActorBA.transform, "Root/motion/body/radio");
		boss.TakeoffLeft = Make("Takeoff left", boss.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		boss.TakeoffRight = Make("Takeoff right", boss.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		boss.Land = Make("Land", boss.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		return BossCinematic<CinematicTransformer>(root, pos, boss);
	}

	/// <summary>
	/// A boss as the level holds it: an enemy prefab (the cut-scene has the enemy system put it on
	/// screen as enemy type 0) whose body collider sits on a child (the death hides it), a bone
	/// animation for each further form (its motion and shadow bones, its walking root motion),
	/// and the generator of its minion waves.
	/// </summary>
	static T BossTemplate<T>(Transform root, string name, ManagedEnemyType[] minions, params string[] forms) where T : Enemy
	{
		T boss = EnemyPrefab<T>(name, 600);
		UnityEngine.Object.DestroyImmediate(boss.EnemyCollider);
		boss.EnemyCollider = Layered("Enemy collider", boss.transform, "Enemies").AddComponent<CapsuleCollider>();
		foreach (string form in forms)
		{
			BoneAnimation ba = Make(form, boss.transform, null, typeof(SkinnedMeshRenderer)).AddComponent<BoneAnimation>();
			Transform motion = Child(ba.transform, "Root/motion");
			Child(motion, "shadow");
			ba["walk"].wrapMode = WrapMode.Loop;
			RootMotion walk = motion.gameObject.AddComponent<RootMotion>();
			walk.Animation = ba;
			walk.Clips = new[] { "walk" };
		}
		BossEnemyGenerator generator = Make(name + " minions", root, null, typeof(BossEnemyGenerator)).GetComponent<BossEnemyGenerator>();
		generator.EnemyTypes = minions;
		typeof(T).GetField("EnemyGenerator").SetValue(boss, generator);
		return boss;
	}

	/// <summary>
	/// A boss cut-scene in a level whose GUI InGame completed: the mark, the boss as enemy type 0,
	/// its dialog, the checkpoint before the mark that starts it; the HUD shows the timer the
	/// cut-scene stops and restarts, and the boss bar's show, hide and reset clips hold their last pose.
	/// </summary>
	static C BossCinematic<C>(Transform root, Vector3 pos, Enemy boss) where C : CinematicScene
	{
		C scene = Make(typeof(C).Name, root, null, typeof(C)).GetComponent<C>();
		typeof(C).GetField("Pos").SetValue(scene, pos);
		typeof(C).GetField("EnemyTypes").SetValue(scene, new[] { new ManagedEnemyType { EnemyPrefab = boss.gameObject } });
		typeof(C).GetField("DialogBox1").SetValue(scene, DialogBox(root, new DialogBoxMessage { Text = boss.name + ": you again?" }, new DialogBoxMessage { Text = "Frank: me again." }));
		Checkpoint checkpoint = Checkpoint(root, pos.x - 1f, 0, null, scene);
		((BoxCollider)checkpoint.collider).size = new Vector3(0.5f, 4f, 4f);
		checkpoint.FrontDeltaX = 6f;
		checkpoint.EnemyTypes = new ManagedEnemyType[0];
		root.GetComponentsInChildren<InGameGUIViewController>(true)[0].ShowTimer = true;
		foreach (Animation bar in root.GetComponentsInChildren<Animation>(true))
		{
			if (bar.tag == "BossHealthBarContainer")
			{
				foreach (string clip in new[] { "BossHealthShow", "BossHealthHide", "BossHealthReset" })
				{
					bar[clip].wrapMode = WrapMode.ClampForever;
				}
			}
		}
		return scene;
	}
}
