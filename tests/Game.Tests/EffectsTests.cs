/*
 * Drives the game's effect, sound and pool components through stepped game time and checks what
 * they leave behind: which pooled copies exist, whether they are active, where they sit and how
 * many particles they carry. Most tests build a level with Level(), call one
 * GameParticleController entry point, advance time with Engine.Step or Engine.Run, and read the
 * pool back through Pooled. Object identity matters: several tests require a second request to
 * hand back the same copy that went back to its pool. Each test ends by requiring Engine.Errors to
 * be empty, so an exception from any script during the run fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Effects, sound and pools: the particle controller, the effect parts, SoundSwitch, PoolPreLoader.</summary>
public class EffectsTests : GameTest
{
	/// <summary>A level's shared objects, the hero (only his tag and bones) and the particle controller.</summary>
	static GameParticleController Level()
	{
		Scenes.Common();
		// The hero gets the Player tag; later tests find him through
		// GameObject.FindGameObjectWithTag("Player").
		Scenes.Make("Frank", null, "Player");
		// A HUDRoot is needed because the HUD texts test reads its children through HUDRoot.go.
		Scenes.Make("HUD", null, null, typeof(HUDRoot));
		GameParticleController gpc = Scenes.ParticleController();
		// One step lets the new objects run their first frame before a test calls the controller.
		Engine.Step();
		return gpc;
	}

	static GameObject[] Pooled(GameObject prefab)
	{
		// Passing true also returns copies that are back in the pool and inactive; the preloader
		// test relies on this to find its parked copy.
		return ObjectPoolController.GetAllPoolableObjectsOfMyKind(prefab, true).Select(p => p.gameObject).ToArray();
	}

	[Fact]
	public void ExplosionEmitsAndGoesBackToItsPoolWhenItsParticlesDie()
	{
		GameParticleController gpc = Level();
		// With offset (0,1,0), an explosion asked for at (3,0,0) is expected at (3,1,0).
		gpc.ExplosionOffset = new Vector3(0f, 1f, 0f);
		GameParticleController.Instance.Explosion(new Vector3(3f, 0f, 0f));
		Engine.Step(3);
		GameObject boom = Assert.Single(Pooled(gpc.ExplosionPrefab));
		Assert.True(boom.activeSelf);
		Assert.Equal(new Vector3(3f, 1f, 0f), boom.transform.position);
		Assert.True(boom.GetComponent<ParticleSystem>().particleCount > 0);
		// RunUntil fails if the copy is still active after 2 s; the particle count must then be
		// zero, so the copy goes back only after its last particle dies.
		RunUntil(() => !boom.activeSelf, 2f);
		Assert.Equal(0, boom.GetComponent<ParticleSystem>().particleCount);

		GameParticleController.Instance.Explosion(Vector3.zero);
		// The second explosion must reuse the copy that went back, not make a new one.
		Assert.Same(boom, Assert.Single(Pooled(gpc.ExplosionPrefab)));
		Assert.True(boom.activeSelf);
		// God calls this as a level load starts: the pools are emptied.
		gpc.UnloadEverything();
		// Destruction only takes effect at the end of the frame, so one step is needed before the
		// copy can compare equal to null.
		Engine.Step();
		// Unity's overloaded == reports a destroyed object as null, so this checks destruction,
		// not a null reference.
		Assert.True(boom == null);
		Assert.Empty(Pooled(gpc.ExplosionPrefab));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BloodTestSquirtsBloodOnTheHeroWithASplatFirst()
	{
		GameParticleController gpc = Level();
		// Only the BloodTest object is added; the squirt is expected to start without any call on
		// the controller.
		Scenes.Make("Blood test", null, null, typeof(BloodTest));
		Engine.Step(3);
		// The splat may come from either splat prefab, so both pools are joined and exactly one
		// copy is required.
		GameObject splat = Pooled(gpc.BloodSplats[0]).Concat(Pooled(gpc.BloodSplats[1])).Single();
		Assert.True(splat.activeSelf);
		Assert.Equal(new Vector3(0f, 1.5f, 0f), splat.transform.position);
		Assert.True(gpc.BloodDropEmitter.particleCount > 0);
		// The splat's clip is 12 frames at 24 a second: it goes back to its pool after half a second.
		Engine.Run(0.6f);
		// 0.6 s is 0.1 s past the clip's half second, so the splat must already be back in its
		// pool.
		Assert.False(splat.activeSelf);
		// The squirt lasts 20 s, its drops 1 s more; the next comes at 22 s.
		Engine.Run(21f);
		Assert.Equal(0, gpc.BloodDropEmitter.particleCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MachinegunTrailsAndShellsFollowTheHerosFacing()
	{
		GameParticleController gpc = Level();
		Transform hero = GameObject.FindGameObjectWithTag("Player").transform;
		// The hero starts with x scale -1; setting it to +1 later is what turns him around.
		Assert.Equal(-1f, hero.localScale.x);
		// The right trail emitter must sit under the weapon bone in the hero's hierarchy.
		Assert.Same(hero.Find("Frank/Root/Motion/Everything/Weapon front"), gpc.MachinegunTrailEmitterRight.transform.parent);
		gpc.StartMachinegunTrail();
		Engine.Run(0.5f);
		ParticleSystem right = gpc.MachinegunTrailEmitterRight.GetComponent<ParticleSystem>(), left = gpc.MachinegunTrailEmitterLeft.GetComponent<ParticleSystem>();
		// Half a second of fire in this facing gives 4 to 6 particles on the right trail and on
		// the left shells, while the left trail stays empty.
		Assert.InRange(right.particleCount, 4, 6);
		Assert.InRange(gpc.MachinegunShellEmitterLeft.GetComponent<ParticleSystem>().particleCount, 4, 6);
		Assert.Equal(0, left.particleCount);
		hero.localScale = new Vector3(1f, 1f, 1f);
		Engine.Run(0.3f);
		// Within 0.3 s of turning, the left trail must have picked up 2 to 4 particles.
		Assert.InRange(left.particleCount, 2, 4);
		gpc.StopMachinegunTrail();
		// 1.1 s after stopping, every trail particle on both sides must have died.
		Engine.Run(1.1f);
		Assert.Equal(0, left.particleCount + right.particleCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LevelUpAndMoneyShowAsHudTexts()
	{
		GameParticleController gpc = Level();
		Transform hero = GameObject.FindGameObjectWithTag("Player").transform;
		gpc.LevelUp();
		Assert.True(gpc.LevelUpPS.GetComponent<ParticleSystem>().isPlaying);
		Assert.Same(hero, gpc.LevelUpPS.transform.parent);
		// The newest HUD object is the last child of the HUD root; that is the level-up text.
		GameObject levelUp = HUDRoot.go.transform.Cast<Transform>().Last().gameObject;
		Assert.Equal("LEVEL UP!", levelUp.GetComponentInChildren<HUDText>().list.Single().text);
		// The level-up text follows the hero's Text child, not the hero himself.
		Assert.Same(hero.Find("Text"), levelUp.GetComponent<UIFollowTarget>().target);

		gpc.Billing(Vector3.zero);
		gpc.ShowPlayerMoney(5, Color.green, 1f, hero);
		// Two money pops with different targets end up in one HUDText list, "+5" then "+10", which
		// follows the hero: the second call reuses the first call's HUD text.
		gpc.ShowPlayerMoney(10, Color.green, 1f, hero.Find("Text"));
		HUDText money = HUDRoot.go.GetComponentsInChildren<HUDText>()[0];
		Assert.Equal(new[] { "+5", "+10" }, money.list.Select(e => e.text));
		Assert.Same(hero, money.transform.parent.GetComponent<UIFollowTarget>().target);
		// Billing is expected to spawn exactly one pooled bills copy whose legacy ParticleEmitter
		// is emitting.
		Assert.True(Pooled(gpc.BillsPrefab).Single().GetComponent<ParticleEmitter>().particleCount > 0);
		// After 3.1 s the level-up HUD object is destroyed, while the money HUDText survives with
		// an empty list.
		Engine.Run(3.1f);
		Assert.True(levelUp == null);
		Assert.Empty(money.list);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BirdShockwaveRunsItsCourseAndGoesBack()
	{
		GameParticleController gpc = Level();
		gpc.BirdShockwave();
		Engine.Step(2);
		GameObject wave = Assert.Single(Pooled(gpc.Shockwave));
		// DoingBirdShockWave is true while the wave runs and false again by about 2.1 s later.
		Assert.True(gpc.DoingBirdShockWave);
		Assert.True(wave.GetComponent<ParticleSystem>().particleCount > 0);
		Engine.Run(2.1f);
		Assert.False(gpc.DoingBirdShockWave);
		// The copy outlives the flag: it goes back to its pool only by about 3.3 s, once its
		// particles have died.
		Engine.Run(1.2f);
		Assert.False(wave.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EffectPartsEndTheirObjectsWhenTheirParticlesEnd()
	{
		// No Level() here: only the hero, plus effects built by hand.
		Scenes.Make("Frank", null, "Player");
		GameObject shuriken = Scenes.Effect("Shuriken");
		// The pooled deactivator is removed so the component added next is the only thing that
		// ends the object; the step further down flushes this deferred destroy.
		Object.Destroy(shuriken.GetComponent<PSPoolableDeactivator>());
		shuriken.AddComponent<AutoDestructShuriken>();
		GameObject explosionPrefab = Scenes.Effect("Explosion");
		Object.Destroy(explosionPrefab.GetComponent<PSPoolableDeactivator>());
		// Explosion is given the prefab's own system as the one to watch.
		explosionPrefab.AddComponent<Explosion>().ExplosionParticleSystem = new[] { explosionPrefab.GetComponent<ParticleSystem>() };
		GameObject splatPrefab = Scenes.Prefab("Blood", typeof(BloodSplat));
		splatPrefab.GetComponent<BloodSplat>().Splat = new[] { Scenes.Make("A", splatPrefab.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		// The child system must not play on awake, so the playing check below shows that
		// BloodSplat started it.
		splatPrefab.GetComponent<BloodSplat>().Splat[0].playOnAwake = false;
		Engine.Step();
		GameObject a = ObjectPoolController.Instantiate(shuriken, Vector3.zero, Quaternion.identity);
		GameObject b = ObjectPoolController.Instantiate(explosionPrefab, Vector3.zero, Quaternion.identity);
		// A plain Instantiate, not the pool: for BloodSplat only the start of its system is
		// checked.
		GameObject splat = (GameObject)Object.Instantiate(splatPrefab);
		GameObject gone = Scenes.Make("Smoke", null, null, typeof(PSDeactivator));
		// The two smoke objects differ only in DestroyInsteadOfDeactivate.
		gone.GetComponent<PSDeactivator>().DestroyInsteadOfDeactivate = true;
		GameObject off = Scenes.Make("Smoke", null, null, typeof(PSDeactivator));
		// Looping is turned off on both so their systems can come to an end.
		gone.GetComponent<ParticleSystem>().loop = off.GetComponent<ParticleSystem>().loop = false;
		Engine.Step(2);
		Assert.True(a.activeSelf && b.activeSelf && gone.activeSelf && off.activeSelf);
		Assert.True(splat.GetComponent<BloodSplat>().Splat[0].isPlaying);
		// The default system lives 5 s and its particles 5 s more; the pooled effects last 0.7 s.
		Engine.Run(1f);
		Assert.False(a.activeSelf);
		Assert.False(b.activeSelf);
		// The shuriken went back to its pool, so the next request returns that same object.
		Assert.True(ObjectPoolController.Instantiate(shuriken, Vector3.zero, Quaternion.identity) == a);
		// Twelve seconds in all, past the default 10 s: the destroying smoke is gone, the other
		// only inactive.
		Engine.Run(11f);
		Assert.True(gone == null);
		Assert.False(off.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SoundSwitchStartsTheMusicAndTheSettingsMuteAndUnmute()
	{
		// Only the shared objects: the theme is expected to start on the first frame, looped, at
		// priority 0.
		Scenes.Common();
		Engine.Step();
		AudioObject music = Assert.Single(AudioController.GetPlayingAudioObjects());
		Assert.Equal("Theme LR", music.subItem.Clip.name);
		Assert.Equal(0, music.audio.priority);
		Assert.True(music.audio.loop && music.audio.isPlaying);
		AudioObject tap = AudioController.Play("Button Tap");
		Engine.Step();
		Assert.Equal(1f, tap.audio.volume);

		DataManager.Instance.MusicOn = false;
		DataManager.Instance.SoundOn = false;
		// The flags are read when SoundSwitch's object is re-enabled, so toggling it off and on
		// applies them.
		SoundSwitch.Instance.gameObject.SetActive(false);
		SoundSwitch.Instance.gameObject.SetActive(true);
		Engine.Step();
		// Music off deactivates the music object; sound off zeroes the volume of a clip already
		// playing and of one started later, which still plays.
		Assert.False(music.gameObject.activeSelf);
		Assert.Equal(0f, tap.audio.volume);
		tap = AudioController.Play("Button Tap");
		Engine.Step();
		Assert.Equal(0f, tap.audio.volume);
		Assert.True(tap.audio.isPlaying);

		// Only SoundOn is restored; the earlier tap gets volume 1 back.
		DataManager.Instance.SoundOn = true;
		SoundSwitch.Instance.gameObject.SetActive(false);
		SoundSwitch.Instance.gameObject.SetActive(true);
		Engine.Step();
		Assert.Equal(1f, tap.audio.volume);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PoolPreLoaderFinishesOnceEveryPooledObjectReportsLoaded()
	{
		Scenes.Common();
		// The root starts inactive so PoolPreLoader can be added and given its list before any of
		// it wakes.
		GameObject preloader = Scenes.Inactive("Pool", null, null);
		GameObject enemy = Scenes.Make("Enemy", preloader.transform, null, typeof(PoolableObject), typeof(ActorLoaderCheck));
		Scenes.Make("Frank", enemy.transform, null, typeof(SmoothMoves.BoneAnimation));
		// The hit copy is marked loaded from the start, so only the enemy has anything to wait
		// for.
		GameObject hit = Scenes.Make("Hit", preloader.transform, null, typeof(PoolableObject), typeof(LoaderCheck), typeof(PSPoolableDeactivator));
		hit.GetComponent<LoaderCheck>().HasLoaded = true;
		preloader.AddComponent<PoolPreLoader>().ObjectsToPreLoad = new[] { enemy, hit };
		preloader.SetActive(true);
		// Six frames for the pooled copies to be made.
		Engine.Step(6);
		GameObject pooledEnemy = Assert.Single(Pooled(enemy));
		Assert.True(pooledEnemy.activeSelf);
		// The enemy copy is active but not yet loaded, and its source under the preloader is still
		// active.
		Assert.False(pooledEnemy.GetComponent<LoaderCheck>().HasLoaded);
		Assert.True(enemy.activeSelf);
		// The source enemy going inactive is the sign that preloading ended; by then the copy
		// reports loaded and is parked inactive in its pool.
		RunUntil(() => !enemy.activeSelf, 2f);
		Assert.True(pooledEnemy.GetComponent<LoaderCheck>().HasLoaded);
		Assert.False(pooledEnemy.activeSelf);
		Assert.False(Assert.Single(Pooled(hit)).activeSelf);
		// The pools hand out what was preloaded.
		Assert.Same(pooledEnemy, ObjectPoolController.Instantiate(enemy, Vector3.zero, Quaternion.identity));
		Assert.Empty(Engine.Errors);
	}
}
