// The scenes the start puts in and the tests use (see Scenes.cs): the enemies, the system that
// issues their waves, and what a level holds for them.
using System;
using System.Reflection;
using SmoothMoves;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// An enemy prefab of the given kind (Enemy, Thrower, Lawyer, Schwarzencorpse), inactive as a
	/// prefab is: the pooled body on "Enemies" (nav agent, rigidbody, collider), its weapon and
	/// shotgun colliders on their layers, and its bone animation with the bones the scripts look
	/// up, a renderer and the visibility relay. Every clip is named after its field ("WalkAnim" is
	/// "walk"); the walk clips carry root motion. It gives up on the hero (is repositioned) ten
	/// units away.
	/// </summary>
	public static T EnemyPrefab<T>(string name, int energy = 50) where T : Enemy
	{
		GameObject go = Inactive(name, null, null, typeof(NavMeshAgent), typeof(Rigidbody), typeof(PoolableObject));
		go.layer = LayerMask.NameToLayer("Enemies");
		T e = go.AddComponent<T>();
		e.Energy = energy;
		e.DistanceToSuicide = 10f;
		e.EnemyCollider = go.AddComponent<CapsuleCollider>();
		e.WeaponCollider = Layered("Weapon collider", go.transform, "EnemyWeaponCollider").AddComponent<BoxCollider>();
		e.ShotgunCollider = Layered("Shotgun collider", go.transform, "EnemyShotgunCollider").AddComponent<BoxCollider>();
		e.WeaponCollider.size = e.ShotgunCollider.size = new Vector3(0.6f, 1.6f, 0.4f);
		// The body stands on the floor, where the hero's weapons reach.
		e.WeaponCollider.center = e.ShotgunCollider.center = new Vector3(0f, 0.8f, 0f);
		e.ActorBA = Make(name + " bone animation", go.transform, null, typeof(SkinnedMeshRenderer), typeof(EnemyVisibilityMessages)).AddComponent<BoneAnimation>();
		Transform motion = Make("motion", Make("Root", e.ActorBA.transform).transform).transform;
		Make("shadow", motion);
		Transform upper = Make("upperbody", Make("body", motion).transform).transform;
		Make("torso", upper);
		Make("head", upper);
		foreach (FieldInfo f in typeof(Enemy).GetFields())
		{
			string clip = f.Name.EndsWith("Anim") ? f.Name.Substring(0, f.Name.Length - 4).ToLowerInvariant() : null;
			if (clip != null)
			{
				f.SetValue(e, f.FieldType == typeof(string) ? (object)clip : new[] { clip });
			}
		}
		foreach (string loop in new[] { "walk", "walkinrage", "idle", "preattackloop", "ragejumploop", "burn", "plasma" })
		{
			e.ActorBA[loop].wrapMode = WrapMode.Loop;
		}
		// The blink and the hit flash play over the body's clips.
		e.ActorBA["blink"].layer = e.ActorBA["fireblend"].layer = 1;
		RootMotion root = motion.gameObject.AddComponent<RootMotion>();
		root.Animation = e.ActorBA;
		root.Clips = new[] { "walk", "walkinrage" };
		e.KODeaths = Deaths("ko death");
		e.ChoppedDeaths = Deaths("chopped death");
		e.HigherImpactBlownDeaths = Deaths("blown death");
		e.LowerImpactBlownDeaths = Deaths("low blown death");
		e.SkeletonTag = "Skeleton";
		return e;
	}

	/// <summary>
	/// A thrower prefab (or a Lawyer): it throws from its head vomit (its two effects, particle
	/// systems off until thrown) or a cake.
	/// </summary>
	public static T ThrowerPrefab<T>(string name, ThrowObject thrown = ThrowObject.Vomit) where T : Thrower
	{
		T t = EnemyPrefab<T>(name);
		t.ObjectToThrow = thrown;
		t.ThrowObjectParent = "/Root/motion/body/upperbody/head";
		t.ThrowLeft = Make("Throw left", t.transform, null, typeof(ParticleSystem));
		t.ThrowRight = thrown == ThrowObject.Cake ? Make("Cake", t.transform) : Make("Throw right", t.transform, null, typeof(ParticleSystem));
		t.ThrowLeft.SetActive(false);
		t.ThrowRight.SetActive(false);
		t.AttackingXDistance = 2.5f;
		t.NumPreThrows = 1;
		t.DelayToThrow = 0.2f;
		t.ThrowSpeed = 10f;
		t.ThrowRange = 3f;
		t.ThrowSound = t.PreThrowSound = t.EndOfThrowSound = name + " throw";
		t.PreThrowAnim = t.ThrowAnim = "throw";
		if (thrown == ThrowObject.Cake)
		{
			// The cake flies as a pooled object of its own; its throw clip carries the part that
			// hits a unit ahead.
			t.PreThrowLoop = true;
			t.PreThrowLoopDuration = 0.5f;
			t.ThrowRight.AddComponent<PoolableObject>();
			t.ThrowRight.AddComponent<ThrowObjectDestroyer>().ActorBA = t.ThrowRight.AddComponent<BoneAnimation>();
			Make("Cake body", t.ThrowRight.transform).transform.localPosition = new Vector3(-1f, 0f, 0f);
			t.ThrowObjectToCheckCollision = "Cake body";
			t.ThrowObjectThrowAnim = "throw";
			t.ThrowObjectImpactAnim = "impact";
		}
		return t;
	}

	/// <summary>A lawyer prefab: a thrower whose "billing5" clip takes the hero's money on its frame 50.</summary>
	public static Lawyer LawyerPrefab(string name)
	{
		Lawyer l = ThrowerPrefab<Lawyer>(name);
		l.ActorBA["billing5"].clip.length = 52f / 30f;
		l.ActorBA.UserTriggers.Add(new UserTriggerEvent { animationName = "billing5", frame = 50 });
		return l;
	}

	/// <summary>A child object on the named layer.</summary>
	static GameObject Layered(string name, Transform parent, string layer)
	{
		GameObject go = Make(name, parent);
		go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	/// <summary>One death of a kind: its clip, no blood or particle effects, its sound.</summary>
	static DeathAnimation[] Deaths(string clip)
	{
		return new[] { new DeathAnimation { AnimationNames = new[] { clip }, BloodEffects = new DeathBloodEffect[0], ParticleEffects = new DeathParticleEffect[0], DeathSound = true } };
	}

	/// <summary>An enemy kind for a wave: the prefab and how far off screen and off the hero's depth it comes in.</summary>
	public static ManagedEnemyType EnemyType(Enemy prefab)
	{
		return new ManagedEnemyType { EnemyPrefab = prefab.gameObject, SideOffset = 1f, LowerZOffset = 0.3f, UpperZOffset = 0.3f };
	}

	/// <summary>
	/// What a level holds for its enemies: the EnemyManagementSystem with the level's floor (y 0,
	/// where the hero stands), depth and drops (a food, a valuable and an ammo collectable), and
	/// the skeleton that fire and plasma deaths leave.
	/// </summary>
	static EnemyManagementSystem EnemySystem(Transform parent)
	{
		EnemyManagementSystem ems = Make("EMS", parent).AddComponent<EnemyManagementSystem>();
		ems.FloorHeight = 0f;
		ems.LevelMinZ = -1f;
		ems.LevelMaxZ = 1f;
		ems.PlayerZForLowerPlacement = -0.5f;
		ems.PlayerZForUpperPlacement = 0.5f;
		ems.LowestEnemyEnergy = 50;
		ems.FoodCollectables = new[] { Collectable(Prefab("Food"), Vector3.zero, 20, 0, 0f).gameObject };
		ems.ValuableCollectables = new[] { Collectable(Prefab("Cash"), Vector3.zero, 0, 10, 0f).gameObject };
		ems.AmmoCollectables = new[] { Collectable(Prefab("Ammo"), Vector3.zero, 0, 0, 0.5f).gameObject };
		GameObject skeleton = Make("Skeleton", parent, "Skeleton", typeof(PoolableObject));
		skeleton.transform.position = new Vector3(0f, -100f, 0f);
		skeleton.AddComponent<SkeletonDeath>().ActorBA = Make("Skeleton bone animation", skeleton.transform).AddComponent<BoneAnimation>();
		return ems;
	}

}

/// <summary>
/// The walk clips' root motion (the art's curve: no art ships). While one of the clips plays it
/// poses its bone Speed units back for each second of the clip's loop, as the clip would.
/// </summary>
public class RootMotion : MonoBehaviour
{
	public BoneAnimation Animation;
	public string[] Clips;
	public float Speed = 1.5f;

	void Update()
	{
		foreach (string clip in Clips)
		{
			if (Animation.IsPlaying(clip))
			{
				AnimationState s = Animation[clip];
				transform.localPosition = new Vector3(-Speed * (s.time % s.length), 0f, 0f);
			}
		}
	}
}
