// The scenes the start puts in and the tests use (see Scenes.cs): the bosses, their cut-scenes and bars.
using System;
using System.Reflection;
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
		FinanceBoss boss = BossTemplate<FinanceBoss>(root, "FinanceBoss", minions, "FinanceBoss bone animation");
		Transform body = boss.ActorBA.transform.Find("Root/motion/body");
		Path(body, "upperbody/torso/right arm/right hand");
		Path(body, "upperbody/head");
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

	/// <summary>The Mortok fight: his two forms and the transformation between them, the HUD and the fade he ends the game with.</summary>
	public static CinematicMortok MortokFight(Transform root, Vector3 pos, params ManagedEnemyType[] minions)
	{
		Mortok boss = BossTemplate<Mortok>(root, "Mortok", minions, "Mortok v1", "Mortok transformation", "Mortok v2");
		BoneAnimation[] forms = boss.GetComponentsInChildren<BoneAnimation>(true);
		boss.Mortokv1 = forms[0];
		boss.MortokTransformation = forms[1];
		boss.Mortokv2 = forms[2];
		foreach (BoneAnimation form in forms)
		{
			Path(form.transform, "Root/motion/Body rotation/body/upperbody/torso");
			Path(form.transform, "Root/motion/Body rotation/body/upperbody/head");
		}
		boss.EnemyCollider2 = BossCollider<CapsuleCollider>(boss, "Enemy collider 2", "Enemies");
		boss.WeaponCollider2 = BossCollider<BoxCollider>(boss, "Weapon collider 2", "EnemyWeaponCollider");
		boss.ShotgunCollider2 = BossCollider<BoxCollider>(boss, "Shotgun collider 2", "EnemyShotgunCollider");
		boss.InGameGUI = root.GetComponentInChildren<InGameGUIViewController>(true);
		boss.LoadingUIIn = Make("Loading UI In", root);
		boss.LoadingUIIn.SetActive(false);
		FadeScreen fade = boss.LoadingUIIn.AddComponent<FadeScreen>();
		fade.FadePanel = Make("Fade panel", boss.LoadingUIIn.transform, null, typeof(UIPanel));
		fade.FadeSprite = Make("Fade sprite", boss.LoadingUIIn.transform, null, typeof(tk2dSprite));
		return BossCinematic<CinematicMortok>(root, pos, boss);
	}

	/// <summary>The MrsSullivan fight.</summary>
	public static CinematicMrsSullivan MrsSullivanFight(Transform root, Vector3 pos, params ManagedEnemyType[] minions)
	{
		MrsSullivan boss = BossTemplate<MrsSullivan>(root, "MrsSullivan", minions, "MrsSullivan bone animation");
		Path(boss.ActorBA.transform, "Root/motion/body/upperbody/torso");
		return BossCinematic<CinematicMrsSullivan>(root, pos, boss);
	}

	/// <summary>The Transformer fight: his fridge and radio, and the jets he takes off and lands with.</summary>
	public static CinematicTransformer TransformerFight(Transform root, Vector3 pos, params ManagedEnemyType[] minions)
	{
		Transformer boss = BossTemplate<Transformer>(root, "Transformer", minions, "Transformer bone animation");
		Path(boss.ActorBA.transform, "Root/motion/body/fridge");
		Path(boss.ActorBA.transform, "Root/motion/body/radio");
		boss.TakeoffLeft = Make("Takeoff left", boss.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		boss.TakeoffRight = Make("Takeoff right", boss.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		boss.Land = Make("Land", boss.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		return BossCinematic<CinematicTransformer>(root, pos, boss);
	}

	/// <summary>
	/// A boss as the level holds it: an inactive template (the cut-scene has the enemy system put
	/// a copy on screen as enemy type 0) with an agent and a rigidbody, its bone animation (one a
	/// form) with the motion and shadow bones, its weapon, body and shotgun colliders, clips named
	/// after their fields, and the generator of its minion waves.
	/// </summary>
	static T BossTemplate<T>(Transform root, string name, ManagedEnemyType[] minions, params string[] forms) where T : Enemy
	{
		GameObject templates = Make(name + " template", root);
		templates.SetActive(false);
		GameObject go = Make(name, templates.transform, null, typeof(Rigidbody), typeof(NavMeshAgent));
		T boss = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			if (f.FieldType == typeof(string))
			{
				f.SetValue(boss, f.Name.Replace("Anim", "").ToLower());
			}
			else if (f.FieldType.IsArray)
			{
				f.SetValue(boss, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
		}
		foreach (string form in forms)
		{
			GameObject ba = Make(form, go.transform, null, typeof(BoneAnimation), typeof(SkinnedMeshRenderer));
			Path(ba.transform, "Root/motion/shadow");
			boss.ActorBA = boss.ActorBA ?? ba.GetComponent<BoneAnimation>();
		}
		boss.WeaponCollider = BossCollider<BoxCollider>(boss, "Weapon collider", "EnemyWeaponCollider");
		boss.EnemyCollider = BossCollider<CapsuleCollider>(boss, "Enemy collider", "Enemies");
		boss.ShotgunCollider = BossCollider<BoxCollider>(boss, "Shotgun collider", "EnemyShotgunCollider");
		BossEnemyGenerator generator = Make(name + " minions", root, null, typeof(BossEnemyGenerator)).GetComponent<BossEnemyGenerator>();
		generator.EnemyTypes = minions;
		typeof(T).GetField("EnemyGenerator").SetValue(boss, generator);
		return boss;
	}

	/// <summary>A collider of the boss on its own child, in the layer the hero's weapons look for.</summary>
	static C BossCollider<C>(Enemy boss, string name, string layer) where C : Collider
	{
		GameObject go = Make(name, boss.transform, null, typeof(C));
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.localPosition = new Vector3(0f, 1f, 0f);
		if (go.collider is BoxCollider)
		{
			((BoxCollider)go.collider).size = new Vector3(1f, 2f, 0.6f);
		}
		return (C)go.collider;
	}

	/// <summary>
	/// A boss cut-scene: the mark, the boss as enemy type 0, its dialog, and the boss bar the
	/// HUD shows (a container with its show, hide and reset clips, the bar in it).
	/// </summary>
	static C BossCinematic<C>(Transform root, Vector3 pos, Enemy boss) where C : CinematicScene
	{
		C scene = Make(typeof(C).Name, root, null, typeof(C)).GetComponent<C>();
		typeof(C).GetField("Pos").SetValue(scene, pos);
		typeof(C).GetField("EnemyTypes").SetValue(scene, new[] { new ManagedEnemyType { EnemyPrefab = boss.gameObject } });
		typeof(C).GetField("DialogBox1").SetValue(scene, DialogBox(root, boss.name, boss.name + ": you again?", "Frank: me again."));
		if (root.Find("Boss health") == null)
		{
			GameObject bar = Make("Boss health", root, "BossHealthBarContainer", typeof(Animation));
			Make("Boss health bar", bar.transform, "BossHealthBar", typeof(UIFilledSprite));
		}
		return scene;
	}

	/// <summary>A dialog box as the HUD holds it: a tappable panel, its text, talker, tap icon and skip button.</summary>
	public static DialogBox DialogBox(Transform parent, string name, params string[] lines)
	{
		GameObject go = Make(name + " dialog", parent, "DialogBox", typeof(UIPanel), typeof(BoxCollider));
		go.SetActive(false);
		DialogBox box = go.AddComponent<DialogBox>();
		box.Name = name;
		box.MBLabel = Make("Text", go.transform, null, typeof(UILabel));
		box.TalkerSprite = Make("Talker", go.transform, null, typeof(UISprite)).GetComponent<UISprite>();
		box.TapIconPanel = Make("Tap icon", go.transform, null, typeof(UIPanel));
		box.TapIconContainer = Make("Tap icon container", box.TapIconPanel.transform);
		box.SkipButton = Button("Skip", go.transform);
		box.Messages = Array.ConvertAll(lines, l => new DialogBoxMessage { Text = l, TalkerSpriteName = l.Split(':')[0] });
		return box;
	}
}
