/*
 * Plays each boss fight through the engine and checks what the fight leaves behind. Meet builds a
 * level with the fight's cut-scene and one minion type, puts the hero on the checkpoint, and waits
 * until the boss's dialog is up with a full bar. Fight skips that dialog and waits for the boss to
 * walk or attack. Hit and Missile send the boss's colliders the same messages the weapons send,
 * and the tests read each result off the bar's fillAmount. Meet sets mMark and mScene, which later
 * helpers read, so it must run first in every test.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The bosses: each one's cut-scene, bar, hits, death, achievement and level end; then the rules they rest on.</summary>
public class BossTests : GameTest
{
	/// <summary>
	/// The arena mark from Meet; the fights whose mark is x = 6 expect the camera's left limit at
	/// mark.x - 1.6 = 4.4 after the kill.
	/// </summary>
	Vector3 mMark;
	/// <summary>
	/// Returned by the fight delegate; Dialog reads it, so it stays null until Meet has run.
	/// </summary>
	CinematicScene mScene;

	static UIFilledSprite Bar => GameObject.FindWithTag("BossHealthBar").GetComponent<UIFilledSprite>();

	static bool BarPlays(string clip) => GameObject.FindWithTag("BossHealthBarContainer").animation.IsPlaying(clip);

	/// <summary>
	/// Reflection reads the public field DialogBox1 from the scene's runtime type; a scene type
	/// without that field makes GetField return null and this line throw.
	/// </summary>
	DialogBox Dialog => (DialogBox)mScene.GetType().GetField("DialogBox1").GetValue(mScene);

	/// <summary>
	/// A level holding the fight (the mark at x, where the arena the boss locks the camera in is)
	/// with minions of one kind; the hero steps into its checkpoint, walks to the mark, the boss
	/// comes in with his bar and dialog.
	/// </summary>
	B Meet<B>(Func<Transform, Vector3, ManagedEnemyType[], CinematicScene> fight, float x = 6f) where B : Enemy
	{
		mMark = new Vector3(x, 0f, 0f);
		GameObject root = Scenes.LevelRoot("level1.0");
		// The delegate gets the level root, the mark and a single managed enemy type made from the
		// Minion prefab.
		mScene = fight(root.transform, mMark, new[] { Scenes.EnemyType(Scenes.EnemyPrefab<Enemy>("Minion")) });
		Scenes.Activate(root);
		// One frame lets the activated level start before the hero is looked up and moved onto the
		// checkpoint.
		Engine.Step();
		Find<Player>().transform.position = GameObject.FindWithTag("Checkpoint").transform.position;
		// The dialog turning active is the sign that the boss has come in; the bar checks below
		// depend on it.
		RunUntil(() => Dialog.gameObject.activeSelf);
		Assert.True(BarPlays("BossHealthShow"));
		Assert.Equal(1f, Bar.fillAmount);
		return Find<B>();
	}

	/// <summary>Skips the dialog; the fight starts.</summary>
	void Fight(Enemy boss)
	{
		Click(Dialog.SkipButton);
		RunUntil(() => boss.mCurrentState == EnemyState.Walk || boss.mCurrentState == EnemyState.Attacking);
	}

	/// <summary>A melee hit as the hero's swing delivers it to the boss's weapon collider.</summary>
	static void Hit(Enemy boss, int damage)
	{
		// The hit lands at the boss's own position and is sent upwards from the weapon collider,
		// so the Enemy component on a parent receives it.
		boss.WeaponCollider.SendMessageUpwards("MeleeHit", new WeaponDamageInfo(boss.transform.position, damage, false, MeleeHitType.Leftward, 0f, WeaponName.Katana));
	}

	/// <summary>A 300-damage missile blast one unit from the boss: half of it reaches him.</summary>
	static void Missile(Enemy boss)
	{
		// Worked through the Finance fight: his 600 energy (300 halves the bar) loses 150 to this
		// blast, taking the bar from 0.5 to 0.25.
		boss.EnemyCollider.SendMessageUpwards("MissileCollision", new WeaponDamageInfo(boss.transform.position + Vector3.right, 300, WeaponName.Bazooka));
	}

	/// <summary>The boss's death: his achievement, the bar hidden, the kill counted; his drops, and he is gone.</summary>
	static void Dies(Enemy boss, string achievement)
	{
		// One frame lets the death handling run before the achievement, bar and kill count are
		// read.
		Engine.Step();
		Assert.Equal(100d, Social.Achievements[achievement]);
		Assert.True(BarPlays("BossHealthHide"));
		Assert.Equal(1, DataManager.Instance.Kills);
		// A dead boss may be destroyed, so it compares equal to null, or only deactivated; either
		// ends the wait.
		RunUntil(() => boss == null || !boss.gameObject.activeSelf);
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Collectable"));
	}

	[Fact]
	public void MrsSullivanComesWithHerBarAndHerDeathEarnsHerAchievement()
	{
		MrsSullivan boss = Meet<MrsSullivan>(Scenes.MrsSullivanFight);
		Fight(boss);
		Hit(boss, 300);
		// 300 halves the bar, so her energy is 600 and the second 300 kills her.
		Assert.Equal(0.5f, Bar.fillAmount);
		Hit(boss, 300);
		Dies(boss, "grp.MrsSullivan");
		Assert.True(DataManager.Instance.MrsSullivan);
		// A precision of 1 compares after rounding to one decimal place.
		Assert.Equal(mMark.x - 1.6f, Find<ActorCamera>().CameraMinX, 1);
		AssertNoErrors();
	}

	[Fact]
	public void FinanceBossTakesHitsOnlyWhileMendingHisAtmAndHisDeathEarnsMva()
	{
		FinanceBoss boss = Meet<FinanceBoss>(Scenes.FinanceBossFight);
		Fight(boss);
		Hit(boss, 300);
		// Before the ATM is struck, a 300 hit leaves the bar full.
		Assert.Equal(1f, Bar.fillAmount);
		boss.ATM.SendMessage("MeleeHit", new WeaponDamageInfo(boss.ATM.transform.position, 100, false, MeleeHitType.Leftward, 0f, WeaponName.Katana));
		// Striking the ATM sets off the "mb" animation; hits after this point land.
		RunUntil(() => boss.ActorBA.IsPlaying("mb"));
		Hit(boss, 300);
		Assert.Equal(0.5f, Bar.fillAmount);
		Missile(boss);
		Assert.Equal(0.25f, Bar.fillAmount);
		// 150 of 600 is left here, so 300 more kills him.
		Hit(boss, 300);
		Dies(boss, "grp.MVA");
		Assert.True(DataManager.Instance.MVA);
		Assert.Equal(mMark.x - 1.6f, Find<ActorCamera>().CameraMinX, 1);
		AssertNoErrors();
	}

	[Fact]
	public void TransformerJoinsTurnsT2AtHalfEnergyAndHisDeathEarnsPuttingTrashOut()
	{
		Transformer boss = Meet<Transformer>(Scenes.TransformerFight, 10217f);
		// The Transformer waits in "idle prejoin", then goes through "join" into
		// "rotating_loop_t1" instead of the states Fight waits for, so these steps are written
		// out.
		Assert.True(boss.ActorBA.IsPlaying("idle prejoin"));
		Click(Dialog.SkipButton);
		RunUntil(() => boss.ActorBA.IsPlaying("join"));
		RunUntil(() => boss.ActorBA.IsPlaying("rotating_loop_t1"));
		Hit(boss, 300);
		Assert.Equal(0.5f, Bar.fillAmount);
		// Falling to half energy switches his loop to the t2 form at once.
		Assert.True(boss.ActorBA.IsPlaying("rotating_loop_t2"));
		Missile(boss);
		Assert.Equal(0.25f, Bar.fillAmount);
		Hit(boss, 300);
		Dies(boss, "grp.PuttingTrashOut");
		Assert.True(DataManager.Instance.PuttingTrashOut);
		Assert.Equal(10217.07f, Find<ActorCamera>().CameraMinX, 1);
		AssertNoErrors();
	}

	[Fact]
	public void MortokTurnsIntoHisSecondFormThenHisDeathPlaysTheEndMovieAndLoadsTheMainMenu()
	{
		Mortok boss = Meet<Mortok>(Scenes.MortokFight, 10046f);
		Fight(boss);
		// Two 5000 hits take the first form from full to 0.5 and then to empty; the second form
		// then arrives with a full bar.
		Hit(boss, 5000);
		Assert.Equal(0.5f, Bar.fillAmount);
		Hit(boss, 5000);
		RunUntil(() => boss.Mortokv2.gameObject.activeSelf);
		Assert.False(boss.Mortokv1.gameObject.activeSelf);
		Assert.Equal(1f, Bar.fillAmount);
		Hit(boss, 30000);
		// Time is stopped at 0 while the end plays; by the time the main menu loads it is back at
		// 1.
		RunUntil(() => Time.timeScale == 0f);
		RunUntil(() => LevelsLoaded.Contains("MainMenu"));
		Assert.Equal("levelLoader", LevelsLoaded[0]);
		Assert.Equal(100d, Social.Achievements["grp.SavedTheWorld"]);
		Assert.True(DataManager.Instance.SavedTheWorld);
		Assert.Equal(-1, DataManager.Instance.LastSubLevelPlayed);
		Assert.Equal(1f, Time.timeScale);
		AssertNoErrors();
	}

	[Fact]
	public void BossInReachPunchesTheHero()
	{
		MrsSullivan boss = Meet<MrsSullivan>(Scenes.MrsSullivanFight);
		Fight(boss);
		Player hero = Find<Player>();
		float energy = hero.VariableEnergy;
		RunUntil(() => boss.ActorBA.IsPlaying("punch01"));
		// The boss stands to the hero's right, within his attack reach plus the extra distance,
		// when the punch starts.
		Assert.InRange(boss.transform.position.x - hero.transform.position.x, 0f, boss.AttackingXDistance + boss.AdditionalXDistance);
		RunUntil(() => hero.VariableEnergy < energy);
		AssertNoErrors();
	}

	[Fact]
	public void MinionsComeWhileTheBossIdlesAndTheArenaOpensOnlyWhenTheLastOfThemDiesAfterHim()
	{
		Transformer boss = Meet<Transformer>(Scenes.TransformerFight, 10217f);
		BossEnemyGenerator minions = Find<BossEnemyGenerator>();
		// Both fields hold 2: two minions in all, and both may be out at once.
		minions.TotalNumEnemies = minions.SimultaneousEnemies = 2;
		Fight(boss);
		// Every Enemy object except the boss that still has energy above 0.
		Func<Enemy[]> alive = () => Array.FindAll(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(Enemy)), o => (Enemy)o), e => e != boss && e.CurrentEnergy() > 0);
		RunUntil(() => alive().Length > 0, 60f);
		float minX = Find<ActorCamera>().CameraMinX;
		// 600 is his whole energy.
		Hit(boss, 600);
		RunUntil(() => boss == null || !boss.gameObject.activeSelf);
		Assert.NotEmpty(alive());
		// The arena stays shut while any minion lives, even with the boss dead.
		Assert.Equal(minX, Find<ActorCamera>().CameraMinX);
		RunUntil(() =>
		{
			// Each pass hits every live minion for 100, until the camera's left limit moves.
			Array.ForEach(alive(), minion => Hit(minion, 100));
			return Find<ActorCamera>().CameraMinX != minX;
		});
		Assert.Equal(10217.07f, Find<ActorCamera>().CameraMinX, 1);
		AssertNoErrors();
	}

	[Fact]
	public void ContinuingFromTheCheckpointResetsMortoksFightAndTheReplaySkipsTheDialog()
	{
		Mortok boss = Meet<Mortok>(Scenes.MortokFight, 10046f);
		Fight(boss);
		// The drone sound is checked only once the dialog has finished.
		RunUntil(() => mScene.DidDialog);
		Assert.True(Drones());
		Hit(boss, 5000);
		// Returning to the checkpoint resets the bar, hides the dialog and the first form, and
		// stops the drone.
		CheckpointManager.Instance.ReturnToLastCheckpoint();
		Assert.True(BarPlays("BossHealthReset"));
		Assert.False(Dialog.gameObject.activeSelf);
		Assert.False(boss.Mortokv1.gameObject.activeSelf);
		Assert.False(Drones());
		Engine.Run(0.5f);
		Assert.Null(Find<Mortok>());
		Player hero = Find<Player>();
		// Going three units short of the mark and back to the checkpoint does not bring Mortok
		// back; stepping half a unit past the mark does.
		hero.transform.position = mMark - new Vector3(3f, 0f, 0f);
		Engine.Step();
		hero.transform.position = GameObject.FindWithTag("Checkpoint").transform.position;
		Engine.Run(1f);
		Assert.Null(Find<Mortok>());
		hero.transform.position = mMark + new Vector3(0.5f, 0f, 0f);
		RunUntil(() => Find<Mortok>() != null);
		boss = Find<Mortok>();
		RunUntil(() => boss.mCurrentState == EnemyState.Walk || boss.mCurrentState == EnemyState.Attacking);
		// On the replay the boss reaches his fighting states with the dialog never shown.
		Assert.False(Dialog.gameObject.activeSelf);
		Assert.True(boss.Mortokv1.gameObject.activeSelf);
		Assert.True(Drones());
		Assert.True(BarPlays("BossHealthShow"));
		Assert.Equal(1f, Bar.fillAmount);
		AssertNoErrors();
	}

	/// <summary>
	/// True while any playing audio object's item is named "Mortok Drone".
	/// </summary>
	static bool Drones() => Array.Exists(AudioController.GetPlayingAudioObjects(), a => a.mItem.Name == "Mortok Drone");

	[Fact]
	public void EveryWeaponsHitMessageLowersTheBossBar()
	{
		MrsSullivan boss = Meet<MrsSullivan>(Scenes.MrsSullivanFight);
		Fight(boss);
		// Each message is paired with the collider at the same index: the shotgun collider for
		// particles, the weapon collider for the four close-range kinds, the body collider for the
		// missile.
		Collider[] colliders = { boss.ShotgunCollider, boss.WeaponCollider, boss.WeaponCollider, boss.WeaponCollider, boss.WeaponCollider, boss.EnemyCollider };
		string[] messages = { "ParticleCollision", "ChainsawCollision", "FlamethrowerCollision", "PlasmaHit", "AirHit", "MissileCollision" };
		for (int i = 0; i < messages.Length; i++)
		{
			colliders[i].SendMessageUpwards(messages[i], new WeaponDamageInfo(boss.transform.position, 60, false, MeleeHitType.Leftward, 0f, WeaponName.Shotgun));
			// Each message deals 60 of her 600, so after message i the bar reads 0.9 - 0.1 i: 0.9
			// after the first, 0.4 after the missile; the 0.001 margin absorbs float error.
			Assert.True(Math.Abs(0.9f - 0.1f * i - Bar.fillAmount) < 0.001f, messages[i]);
			Engine.Run(0.5f);
		}
		AssertNoErrors();
	}
}
