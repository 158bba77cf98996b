/*
 * Provides a shared LevelTest base that builds a level, finds the hero and the
 * EnemyManagementSystem, and feeds enemies in, plus the EnemyTests that use it to check waves,
 * fights, rewards and the enemy kinds. A test either builds the level with Level, optional
 * Checkpoint calls and Start, or loads it with Load. It then spawns enemies with One or Wave and
 * lands blows with Hit, which sends the same messages the hero's weapons send. Progress is judged
 * by Alive(), which scans the scene for enemies, and by counters on DataManager.Instance. Waits go
 * through RunUntil with a time limit, so a stalled behaviour fails instead of hanging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A level with the hero, and what enemy and cut-scene tests put in it.</summary>
public abstract class LevelTest : GameTest
{
	/// <summary>
	/// Hero and Ems are set by Settle, so they are null until Start or Load has run.
	/// </summary>
	protected Player Hero;
	protected EnemyManagementSystem Ems;
	/// <summary>
	/// The inactive root made by Level; Checkpoint adds to it and Start activates it.
	/// </summary>
	protected GameObject Root;

	/// <summary>A level's objects under their inactive root (add to it, then call Start).</summary>
	protected void Level(string level = "level1.0")
	{
		Root = Scenes.LevelRoot(level);
	}

	/// <summary>Wakes the level and lets the hero settle.</summary>
	protected void Start()
	{
		Scenes.Activate(Root);
		Settle();
	}

	/// <summary>The level as the start puts it in, with its own content; the hero settled.</summary>
	protected void Load(string level)
	{
		Scenes.Level(level);
		Settle();
	}

	void Settle()
	{
		// Thirty frames pass before Hero and Ems are fetched, once the level has woken.
		Engine.Step(30);
		Hero = Find<Player>();
		Ems = EnemyManagementSystem.Instance;
	}

	/// <summary>A checkpoint at x that the hero walks into: a wave of the given kinds.</summary>
	protected Checkpoint Checkpoint(float x, int total, int simultaneous, params Enemy[] kinds)
	{
		// The enemy types are passed as null here and filled in just below from the given kinds.
		Checkpoint cp = Scenes.Checkpoint(Root.transform, x, total, null);
		cp.SimultaneousEnemies = simultaneous;
		cp.EnemyTypes = Array.ConvertAll(kinds, Scenes.EnemyType);
		cp.BackDeltaX = cp.FrontDeltaX = 3f;
		return cp;
	}

	/// <summary>The enemies on screen (active, alive, in the system's wave).</summary>
	protected static List<Enemy> Alive()
	{
		// FindObjectsOfType returns only active objects, so enemies parked in the pool are left
		// out.
		List<Enemy> alive = new List<Enemy>(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(Enemy)), o => (Enemy)o));
		// Enemies with no energy left or knocked out still exist, so dropping them lets a wait
		// such as Alive().Count == 1 see a kill at once.
		alive.RemoveAll(e => e.CurrentEnergy() <= 0 || e.mCurrentState == EnemyState.KO);
		return alive;
	}

	/// <summary>A hit as the hero's swing delivers it: to the enemy's weapon collider, upwards.</summary>
	internal static void Hit(Enemy e, string message, int damage, WeaponName weapon = WeaponName.Katana, MeleeHitType type = MeleeHitType.Leftward)
	{
		// The message goes upwards from the weapon collider through its parents, so the enemy's
		// script receives it wherever it sits in the hierarchy.
		e.WeaponCollider.SendMessageUpwards(message, new WeaponDamageInfo(e.transform.position, damage, false, type, 1f, weapon));
	}

	/// <summary>A wave of the given kinds, set up on the system as the cut-scenes do (drops at the given chance, all valuable).</summary>
	protected void Wave(int total, int simultaneous, Enemy kind, float drops = 0f)
	{
		// This replaces the system's enemy list with this one kind.
		Ems.Enemies = new[] { Scenes.EnemyType(kind) };
		// With drops at its default 0 no collectables appear, so only the reward test passes a
		// chance.
		Ems.ChanceOfCollectable = drops;
		Ems.ChanceOfValuableCollectable = 1f;
		Ems.GenerateEnemies(total, simultaneous);
	}

	/// <summary>One enemy of the kind on screen, settled.</summary>
	protected Enemy One(Enemy kind)
	{
		Wave(1, 1, kind);
		// Waits up to 3 s for exactly one enemy, then one more frame before handing it out.
		RunUntil(() => Alive().Count == 1, 3f);
		Engine.Step();
		return Alive()[0];
	}

	/// <summary>The plain enemy kind (a vampire) as a prefab.</summary>
	protected static Enemy Vampire()
	{
		return Scenes.EnemyPrefab<Enemy>("Vampire");
	}
}

/// <summary>Enemy waves, fights, kill rewards and the enemy kinds.</summary>
public class EnemyTests : LevelTest
{
	[Fact]
	public void CheckpointWaveSpawnsAndIsCountedDownAsEnemiesDie()
	{
		Level();
		// Three enemies in all, at most two at once, triggered at x = 2.
		Checkpoint cp = Checkpoint(2f, 3, 2, Vampire());
		Start();
		// Moving the hero onto x = 2 is what sets the checkpoint off.
		Hero.Position = new Vector3(2f, Hero.Position.y, 0f);
		RunUntil(() => Alive().Count == 2, 5f);
		Assert.True(cp.CurrentlyBeingEnforced);
		Engine.Run(1f);
		// After another second there are still exactly two: the cap holds while the third waits.
		Assert.Equal(2, Alive().Count);
		foreach (Enemy e in Alive())
		{
			// Each spawned enemy stands at the system's floor height, to three decimals.
			Assert.Equal(Ems.FloorHeight, e.Position.y, 3);
			Hit(e, "MeleeHit", 1000);
		}
		// One alive means the first two died and the third came in; Kills already counts 2.
		RunUntil(() => Alive().Count == 1, 5f);
		Assert.Equal(2, DataManager.Instance.Kills);
		Hit(Alive()[0], "MeleeHit", 1000);
		// The checkpoint stops being enforced only after all three are killed.
		RunUntil(() => !cp.CurrentlyBeingEnforced, 10f);
		Assert.Equal(3, DataManager.Instance.Kills);
		Assert.Empty(Alive());
		AssertNoErrors();
	}

	[Fact]
	public void EnemyChasesTheHeroAndBitesHim()
	{
		Level();
		Start();
		Ems.EnemyEmissionSpot = EnemyEmissionPlace.FromRight;
		Enemy e = One(Vampire());
		float seen = Find<ActorCamera>().camera.WorldToViewportPoint(e.Position).x;
		// With FromRight the enemy starts beyond the camera's right edge, at a viewport x above 1.
		Assert.True(seen > 1f, "comes in from the right: " + seen);
		float energy = Hero.VariableEnergy;
		RunUntil(() => Hero.VariableEnergy < energy, 20f);
		Assert.True(Math.Abs(e.Position.x - Hero.Position.x) <= e.AttackingXDistance);
		// The first loss of hero energy must come from within AttackingXDistance and equal the
		// enemy's BiteEnergy.
		Assert.Equal(energy - e.BiteEnergy, Hero.VariableEnergy, 3);
		AssertNoErrors();
	}

	[Fact]
	public void EnemiesThePoolHandsOutAgainWalkToTheHeroAndBite()
	{
		Level();
		Start();
		// Four in all, two at a time, so the first two killed must come out of the pool again.
		Wave(4, 2, Vampire());
		RunUntil(() => Alive().Count == 2, 5f);
		List<Enemy> first = Alive();
		first.ForEach(e => Hit(e, "MeleeHit", 1000));
		// The first two go back to the pool and come out again as the rest of the wave.
		Enemy again = null;
		// The assignment inside the lambda keeps the first reused enemy that turns up.
		RunUntil(() => (again = Alive().Find(first.Contains)) != null, 10f);
		// A reused enemy must still reach Attacking, with the hero in reach.
		RunUntil(() => again.mCurrentState == EnemyState.Attacking, 20f);
		Assert.True(Math.Abs(again.Position.x - Hero.Position.x) <= again.AttackingXDistance);
		AssertNoErrors();
	}

	[Fact]
	public void HerosShotAndSwingTakeAnEnemysEnergy()
	{
		Level();
		Start();
		// The bat is equipped from the start; the ammo check below shows that the first attack
		// uses the shotgun.
		Assert.Contains(WeaponName.Bat, Hero.EquippedWeapons);
		// 1000 energy, so neither blow kills.
		Enemy e = One(Scenes.EnemyPrefab<Enemy>("Vampire", 1000));
		RunUntil(() => Math.Abs(e.Position.x - Hero.Position.x) <= e.AttackingXDistance, 20f);
		int ammo = DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo;
		int energy = e.CurrentEnergy();
		Attack();
		RunUntil(() => e.CurrentEnergy() < energy, 3f);
		Assert.Equal(ammo - 1, DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo);

		// The bat comes in while the enemy gets over the shot.
		Hero.SwitchWeapon(WeaponName.Bat);
		// The switch is made while the enemy is still in Hit; the test waits that state out and
		// one second more before the second attack.
		RunUntil(() => e.mCurrentState != EnemyState.Hit, 5f);
		Engine.Run(1f);
		Assert.Equal(WeaponName.Bat, Hero.WeaponBeingUsed);
		energy = e.CurrentEnergy();
		Attack();
		RunUntil(() => e.CurrentEnergy() < energy, 3f);
		AssertNoErrors();
	}

	/// <summary>A touch pressed on the attack button and released, as NGUI delivers it.</summary>
	static void Attack()
	{
		// NGUI sets the current touch ID before it sends OnPress, and it is set here the same way.
		UICamera.currentTouchID = 0;
		GameObject button = GameObject.FindGameObjectWithTag("AttackButton");
		button.SendMessage("OnPress", true);
		button.SendMessage("OnPress", false);
	}

	[Fact]
	public void KillsPayScoreXPAndACombo()
	{
		Level();
		Start();
		// A drop chance of 1, so the kills are sure to leave a collectable.
		Wave(2, 2, Vampire(), 1f);
		RunUntil(() => Alive().Count == 2, 3f);
		Engine.Step();
		float xp = Hero.XP;
		int points = Alive()[0].Points;
		Assert.Equal(5, points);
		Hit(Alive()[0], "MeleeHit", 1000);
		Engine.Step();
		// One kill raises the multiplier to 2, so the second kill pays double.
		Assert.Equal(2, Ems.EnemyMultiplier);
		Hit(Alive()[0], "MeleeHit", 1000);
		Engine.Step();
		// 5 + 2 × 5 = 15 points, added both to the total and to this run's score.
		Assert.Equal(points + 2 * points, DataManager.Instance.TotalPoints);
		Assert.Equal(points + 2 * points, DataManager.Instance.Score);
		Assert.Equal(2, DataManager.Instance.TotalKills);
		// XP gains 2 × 50 / 50 / ((level + 1) / 3); at player level 2 that is 2 / 1 = 2.
		Assert.Equal(xp + 2 * 50f / 50f / ((DataManager.Instance.PlayerLevel + 1) / 3f), Hero.XP, 3);
		RunUntil(() => GameObject.FindGameObjectsWithTag("Collectable").Length > 0, 5f);
		// The drop is cash because every drop is made valuable.
		Assert.Equal("Cash(Clone)", GameObject.FindGameObjectsWithTag("Collectable")[0].name);
		// Within 3 s no killed enemy is still active.
		RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(Enemy)).Length == 0, 3f);
		AssertNoErrors();
	}

	[Fact]
	public void EnemyReactsToEachHitAndRecovers()
	{
		Level();
		Start();
		// The tough vampire with 1000 energy, so every hit below can be counted exactly.
		Enemy e = One(Scenes.EnemyPrefab<Enemy>("Tough vampire", 1000));
		float x = e.Position.x;
		Hit(e, "MeleeHit", 10);
		Assert.Equal(EnemyState.Hit, e.mCurrentState);
		Assert.Equal(990, e.CurrentEnergy());
		Engine.Run(0.5f);
		// A melee hit slides the enemy away from the hero.
		Assert.True(Math.Abs(e.Position.x - Hero.Position.x) > Math.Abs(x - Hero.Position.x), "slid away from the hero");
		RunUntil(() => e.mCurrentState == EnemyState.Walk, 4f);

		Hit(e, "MeleeHit", 10, WeaponName.Katana, MeleeHitType.KO);
		// 1.5 s after a KO hit the enemy takes damage again: the next melee hit counts (980).
		Engine.Run(1.5f);
		Hit(e, "MeleeHit", 10);
		Assert.Equal(980, e.CurrentEnergy());
		RunUntil(() => e.mCurrentState == EnemyState.Walk, 5f);

		Hit(e, "ParticleCollision", 10);
		Assert.Equal(970, e.CurrentEnergy());
		RunUntil(() => e.mCurrentState == EnemyState.Walk, 4f);
		// A particle hit costs 10 and leaves it walking in rage.
		Assert.True(e.ActorBA.IsPlaying("walkinrage"));

		float y = e.Position.y;
		Hit(e, "AirHit", 20);
		Assert.Equal(960, e.CurrentEnergy());
		Assert.Equal(EnemyState.AirHit, e.mCurrentState);
		RunUntil(() => e.mCurrentState == EnemyState.KO, 2f);
		// An air hit ends in KO at the height it started from.
		Assert.Equal(y, e.Position.y, 3);
		Hit(e, "MeleeHit", 10);
		// While knocked out it takes no melee damage: energy stays at 960.
		Assert.Equal(960, e.CurrentEnergy());
		RunUntil(() => e.mCurrentState == EnemyState.Walk, 8f);

		Hit(e, "MissileCollision", 100);
		// A 100-point missile leaves 860 to 959, so its damage is at least 1 and at most 100.
		Assert.InRange(e.CurrentEnergy(), 860, 959);
		Hit(e, "WeaponCollision", 10);
		Hit(e, "ChainsawCollision", 10);
		Hit(e, "BirdHit", 10);
		Hit(e, "LightsaberHit", 10);
		Engine.Run(4f);
		// Each remaining kind of hit must be handled without error and leave the enemy alive.
		Assert.True(e.CurrentEnergy() > 0 && e.gameObject.activeSelf);
		AssertNoErrors();
	}

	[Fact]
	public void FireAndPlasmaKillsLeaveASkeleton()
	{
		Level();
		Start();
		Enemy burnt = One(Vampire());
		Hit(burnt, "FlamethrowerCollision", 1000);
		RunUntil(() => DataManager.Instance.Kills == 1, 3f);
		// A flame kill is counted within 3 s, with the body in KO.
		Assert.Equal(EnemyState.KO, burnt.mCurrentState);
		Engine.Run(0.5f);
		// The skeleton is the spawned copy, picked out by its (Clone) suffix.
		SkeletonDeath skeleton = Array.Find(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(SkeletonDeath)), o => (SkeletonDeath)o), s => s.name.EndsWith("(Clone)"));
		Assert.True(skeleton.ActorBA.IsPlaying("body burning"));
		RunUntil(() => !burnt.gameObject.activeSelf, 5f);
		// The skeleton goes inactive together with the burnt enemy.
		Assert.False(skeleton.gameObject.activeSelf);

		Enemy melted = One(Vampire());
		Hit(melted, "PlasmaHit", 1000);
		Engine.Run(1f);
		Assert.Equal(2, DataManager.Instance.Kills);
		// The plasma kill reuses that same skeleton object.
		Assert.True(skeleton.gameObject.activeSelf);
		Assert.True(skeleton.ActorBA.IsPlaying("body plasma 2"));
		AssertNoErrors();
	}

	[Fact]
	public void StragglersOffScreenAreRemovedOrBroughtBack()
	{
		Level();
		Start();
		// Removal mode: an off-screen straggler is taken away without counting as a kill.
		Ems.EnemyRepositionSuicideImmediatelyIfNotVisible = true;
		Ems.EnemyRepositionInsteadOfSuicide = false;
		Enemy e = One(Vampire());
		// Waits until the enemy has been seen, so it counts as on screen first.
		RunUntil(() => e.ActorBA.renderer.isVisible, 10f);
		e.SetPosition(new Vector3(Hero.Position.x + 40f, e.Position.y, 0f));
		Engine.Step(2);
		Assert.False(e.gameObject.activeSelf);
		Assert.False(Ems.AreEnemiesOnScreen());
		Assert.Equal(0, DataManager.Instance.Kills);

		// Reposition mode: the straggler is brought back within 6 units of the hero instead.
		Ems.EnemyRepositionInsteadOfSuicide = true;
		e = One(Vampire());
		RunUntil(() => e.ActorBA.renderer.isVisible, 10f);
		e.SetPosition(new Vector3(Hero.Position.x - 40f, e.Position.y, 0f));
		Engine.Step(2);
		Assert.True(e.gameObject.activeSelf);
		Assert.InRange(Math.Abs(e.Position.x - Hero.Position.x), 0f, 6f);
		RunUntil(() => e.mCurrentState == EnemyState.Walk, 1f);
		AssertNoErrors();
	}


	[Fact]
	public void ThrowerVomitsOnTheHeroFromAfar()
	{
		Level();
		Start();
		Thrower kid = (Thrower)One(Scenes.ThrowerPrefab<Thrower>("Kid"));
		float energy = Hero.VariableEnergy;
		RunUntil(() => Hero.VariableEnergy < energy, 20f);
		// The damage comes from beyond BiteXDistance, so it is thrown, not bitten.
		Assert.True(Math.Abs(kid.Position.x - Hero.Position.x) > kid.BiteXDistance);
		Assert.Equal(energy - kid.BiteEnergy, Hero.VariableEnergy, 3);
		Assert.True(kid.ThrowLeft.activeSelf || kid.ThrowRight.activeSelf);
		// The throw then knocks the hero down within a second.
		RunUntil(() => Hero.IsKO(), 1f);
		AssertNoErrors();
	}

	[Fact]
	public void LawyerBillsTheHerosCoins()
	{
		Level();
		Start();
		DataManager.Instance.NumberOfCoins = 1000;
		Lawyer lawyer = (Lawyer)One(Scenes.LawyerPrefab("Lawyer"));
		RunUntil(() => DataManager.Instance.NumberOfCoins < 1000, 20f);
		// One bill takes 50 coins: 1000 becomes 950.
		Assert.Equal(950, DataManager.Instance.NumberOfCoins);
		Assert.True(lawyer.ActorBA.IsPlaying("billing5"));
		AssertNoErrors();
	}

	[Fact]
	public void SchwarzencorpseSmashesTheHero()
	{
		Level();
		Start();
		// 300 energy for this kind; the 1000-point hit below kills it.
		Enemy brute = One(Scenes.EnemyPrefab<Schwarzencorpse>("Schwarzencorpse", 300));
		float energy = Hero.VariableEnergy;
		RunUntil(() => Hero.VariableEnergy < energy, 20f);
		Assert.Equal(energy - brute.BiteEnergy, Hero.VariableEnergy, 3);
		Hit(brute, "MeleeHit", 1000);
		RunUntil(() => !brute.gameObject.activeSelf, 5f);
		Assert.Equal(1, DataManager.Instance.Kills);
		AssertNoErrors();
	}

	[Fact]
	public void CakeKnocksTheHeroDownAndGoesBackToThePool()
	{
		Level();
		Start();
		Thrower kid = (Thrower)One(Scenes.ThrowerPrefab<Thrower>("Party kid", ThrowObject.Cake));
		float energy = Hero.VariableEnergy;
		RunUntil(() => Hero.VariableEnergy < energy, 20f);
		RunUntil(() => Hero.IsKO(), 1f);
		// The thrown cake is found through its ThrowObjectDestroyer and its (Clone) suffix.
		GameObject cake = Array.Find(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(ThrowObjectDestroyer)), o => ((Component)o).gameObject), go => go.name.EndsWith("(Clone)"));
		Assert.True(cake.GetComponent<SmoothMoves.BoneAnimation>().IsPlaying("impact"));
		// After its impact the cake goes back to the pool within 4 s.
		RunUntil(() => !cake.activeSelf, 4f);
		AssertNoErrors();
	}

	[Fact]
	public void NavAgentEnemyHeadsForTheHero()
	{
		Level();
		GameObject walker = Scenes.Make("Walker", Root.transform, null, typeof(NavMeshAgent), typeof(Rigidbody), typeof(EnemyNavAgent));
		// The walker is placed at x = 6 under the inactive root, before Start wakes it.
		walker.transform.position = new Vector3(6f, 0f, 0.5f);
		Start();
		NavMeshAgent agent = walker.GetComponent<NavMeshAgent>();
		Assert.InRange(agent.speed, 0.7f, 1.5f);
		float x = walker.transform.position.x;
		Engine.Run(2f);
		// In 2 s at speed v it must cover 1.5v to 2.1v towards smaller x; at speed 1 that puts it
		// between x = 3.9 and 4.5.
		Assert.InRange(walker.transform.position.x, x - 2.1f * agent.speed, x - 1.5f * agent.speed);
		RunUntil(() => Vector3.Distance(walker.transform.position, Hero.Position) < 0.1f, 10f);
		AssertNoErrors();
	}

	[Fact]
	public void HarderEnemiesComeEnragedWithMoreEnergyAndBiteHarder()
	{
		Level();
		Start();
		Ems.EnemyChanceOfSpawnInRage = 1f;
		// Every enemy spawns enraged, and factor 1.5 gives 75 energy and a 12-point bite.
		Ems.DifficultyFactor = 1.5f;
		Enemy e = One(Vampire());
		Assert.Equal(75, e.CurrentEnergy());
		Assert.True(e.ActorBA.IsPlaying("walkinrage"));
		float energy = Hero.VariableEnergy;
		RunUntil(() => Hero.VariableEnergy < energy, 20f);
		Assert.Equal(energy - 12f, Hero.VariableEnergy, 3);
		AssertNoErrors();
	}

	[Fact]
	public void ContinuingFromACheckpointClearsTheWave()
	{
		Level();
		Start();
		Wave(5, 3, Vampire());
		RunUntil(() => Alive().Count == 3, 5f);
		Hit(Alive()[0], "MeleeHit", 1000);
		Engine.Step();
		// Going back to the checkpoint removes every enemy, including those of the five not yet
		// spawned.
		CheckpointManager.Instance.ReturnToLastCheckpoint();
		Engine.Run(1f);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Enemy)));
		Assert.False(Ems.AreEnemiesOnScreen());
		Engine.Run(3f);
		Assert.Empty(Alive());
		// Only the kill made before going back is counted.
		Assert.Equal(1, DataManager.Instance.Kills);
		AssertNoErrors();
	}

	[Fact]
	public void EveryKillingBlowEndsInADeathThatPays()
	{
		Level();
		Start();
		// The hero cannot be hit, so his death cannot cut the run short.
		Hero.MakePlayerUnhittable();
		string[] blows = { "MissileCollision", "AirHit", "ChainsawCollision", "BirdHit", "ParticleCollision", "WeaponCollision" };
		for (int i = 0; i < blows.Length; i++)
		{
			Enemy e = One(Vampire());
			Hit(e, blows[i], 5000, WeaponName.Bazooka, MeleeHitType.KO);
			// WeaponCollision is followed by a melee hit with no weapon before the test waits.
			if (blows[i] == "WeaponCollision")
			{
				Hit(e, "MeleeHit", 5000, WeaponName.None);
			}
			RunUntil(() => !e.gameObject.activeSelf, 8f);
			// Each blow must add exactly one kill.
			Assert.Equal(i + 1, DataManager.Instance.Kills);
		}
		AssertNoErrors();
	}
}
