// The scenes the start puts in and the tests use (see Scenes.cs): effects, sound, pools and the
// device parts. Prefabs are templates kept under an inactive "Prefabs" object: they never run,
// and a copy of one is active as a prefab's instance is.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The inactive holder of the prefabs.</summary>
	static GameObject sPrefabs;

	/// <summary>A prefab: an object with the given components under the inactive "Prefabs" holder.</summary>
	public static GameObject Prefab(string name, params Type[] components)
	{
		if (sPrefabs == null)
		{
			sPrefabs = Inactive("Prefabs", null, null);
		}
		return Make(name, sPrefabs.transform, null, components);
	}

	/// <summary>A pooled particle effect that goes back to its pool once its particles die.</summary>
	public static GameObject Effect(string name)
	{
		GameObject go = Prefab(name, typeof(PoolableObject), typeof(PSPoolableDeactivator));
		ParticleSystem ps = go.GetComponent<ParticleSystem>();
		ps.loop = false;
		ps.duration = 0.2f;
		ps.startLifetime = 0.5f;
		ps.emissionRate = 50f;
		return go;
	}

	/// <summary>A particle system that waits to be told to emit.</summary>
	static ParticleSystem Emitter(string name, Transform parent)
	{
		ParticleSystem ps = Inactive(name, parent, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		ps.playOnAwake = false;
		ps.startLifetime = 1f;
		ps.gameObject.SetActive(true);
		return ps;
	}

	/// <summary>The child at the path under root, made with any missing parts.</summary>
	public static Transform Child(Transform root, string path)
	{
		foreach (string part in path.Split('/'))
		{
			root = root.Find(part) ?? Make(part, root).transform;
		}
		return root;
	}

	/// <summary>The hero's bones the effects sit on: the text point and the weapon points.</summary>
	static void EffectBones(Transform player)
	{
		Child(player, "Text");
		Child(player, "Frank/Root/Motion/Everything/Weapon front");
		Child(player, "Frank/Root/Motion/Everything/Weapon back");
		Child(player, "Frank/Root/Motion/Everything/Upper part/Left arm/Weapon/WeaponGlow");
	}

	/// <summary>
	/// The level's GameParticleController: its weapon emitters, the pooled effect prefabs and the
	/// HUD texts. The scene's hero (tag "Player") and HUD root must be in already.
	/// </summary>
	public static GameParticleController ParticleController()
	{
		EffectBones(GameObject.FindGameObjectWithTag("Player").transform);
		GameParticleController gpc = Inactive("Game Particle Controller", null, null, typeof(GameParticleController)).GetComponent<GameParticleController>();
		foreach (System.Reflection.FieldInfo f in typeof(GameParticleController).GetFields())
		{
			if (f.FieldType == typeof(GameObject) && (f.Name.Contains("Emitter") || f.Name.Contains("Container")))
			{
				f.SetValue(gpc, Emitter(f.Name, null).gameObject);
			}
		}
		gpc.ShotgunTrailsPSLeft = new[] { Emitter("Pellet 1", gpc.ShotgunTrailsLeftContainer.transform), Emitter("Pellet 2", gpc.ShotgunTrailsLeftContainer.transform) };
		gpc.ShotgunTrailsPSRight = new[] { Emitter("Pellet 1", gpc.ShotgunTrailsRightContainer.transform), Emitter("Pellet 2", gpc.ShotgunTrailsRightContainer.transform) };
		gpc.BloodDropEmitter = Emitter("Blood drops", null);
		gpc.LevelUpPS = Emitter("Level up", null).gameObject;
		gpc.Shockwave = Effect("Shockwave");
		gpc.BazookaBackLeftSmoke = Effect("Bazooka smoke left");
		gpc.BazookaBackRightSmoke = Effect("Bazooka smoke right");
		gpc.SparksPrefab = Effect("Sparks");
		gpc.ExplosionPrefab = Effect("Explosion");
		gpc.MeleeHitPrefab = Effect("Melee hit");
		gpc.LoveHitPrefab = Effect("Love hit");
		gpc.CriticalHitPrefab = Effect("Critical hit");
		gpc.BillsPrefab = Prefab("Bills", typeof(PoolableObject), typeof(ParticleEmitter));
		gpc.PlasmagunBall = Prefab("Plasma ball", typeof(PoolableObject), typeof(ParticleEmitter));
		gpc.BloodSplats = new GameObject[2];
		for (int i = 0; i < gpc.BloodSplats.Length; i++)
		{
			gpc.BloodSplats[i] = Prefab("Blood splat " + i, typeof(PoolableObject), typeof(tk2dAnimatedSprite));
			gpc.BloodSplats[i].GetComponent<tk2dAnimatedSprite>().DefaultClip = new tk2dSpriteAnimationClip { frames = new int[12], fps = 24f };
		}
		gpc.ScreenTextPrefab = Prefab("HUD text");
		Make("Text", gpc.ScreenTextPrefab.transform, null, typeof(HUDText));
		gpc.ScreenTextLevelUpPrefab = Prefab("HUD text level up");
		Make("Text", gpc.ScreenTextLevelUpPrefab.transform, null, typeof(HUDText));
		gpc.gameObject.SetActive(true);
		return gpc;
	}

	/// <summary>
	/// The AudioController with the game's categories, and the SoundSwitch that registers the
	/// music (category "Music") and the sounds (each "Category/Name") and starts the music.
	/// </summary>
	static SoundSwitch Sound(string music, params string[] sounds)
	{
		AudioController ac = Make("AudioController", null, null, typeof(AudioController)).GetComponent<AudioController>();
		foreach (string name in new[] { "Music", "GUI", "Weapons", "Player", "Enemies" })
		{
			ac.AudioCategories.Add(new AudioCategory { Name = name });
		}
		SoundSwitch s = Inactive("SoundSwitch", null, null, typeof(SoundSwitch)).GetComponent<SoundSwitch>();
		s.Music = music;
		s.BackgroundMusic = new[] { SoundSet("Music", music, true) };
		s.Sounds = Array.ConvertAll(sounds, sound => SoundSet(sound.Split('/')[0], sound.Split('/')[1], false));
		s.gameObject.SetActive(true);
		return s;
	}

	/// <summary>A sound ("Category/Name") the level's AudioController holds beside SoundSwitch's own.</summary>
	static void AddSound(string sound, bool loop)
	{
		AudioSubItem clip = new AudioSubItem { Clip = (AudioClip)Resources.Load("Sounds/" + sound + " LR", typeof(AudioClip)) };
		AudioController.AddToCategory(AudioController.GetCategory(sound.Split('/')[0]), new AudioItem { Name = sound.Split('/')[1], Loop = loop, subItems = new[] { clip } });
	}

	/// <summary>A sound SoundSwitch registers: its category, name and the low- and high-resolution files.</summary>
	static SoundSet SoundSet(string category, string name, bool loop)
	{
		AudioFilename file = new AudioFilename { HRAudioFilename = "Sounds/" + name + " HR", LRAudioFilename = "Sounds/" + name + " LR" };
		return new SoundSet { AudioCat = category, AudioName = name, Loop = loop, AudioFilenames = new[] { file } };
	}

	/// <summary>The AtlasSwitch with one atlas, font and material to switch; a tablet if forced so.</summary>
	public static AtlasSwitch Atlases(bool forceIsTablet = false)
	{
		AtlasSwitch s = Inactive("AtlasSwitch", null, null, typeof(AtlasSwitch)).GetComponent<AtlasSwitch>();
		s.ForceIsTablet = forceIsTablet;
		s.Atlases = new[] { new AtlasSet { dummyAtlas = Make("GUI", s.transform, null, typeof(UIAtlas)).GetComponent<UIAtlas>(), SDAtlas = "Atlases/GUI SD", HDAtlas = "Atlases/GUI HD", HDLowColorAtlas = "Atlases/GUI HDLC", UHDAtlas = "Atlases/GUI UHD" } };
		s.Fonts = new[] { new FontSet { dummyFont = Make("Font", s.transform, null, typeof(UIFont)).GetComponent<UIFont>(), SDFont = "Fonts/Font SD", HDFont = "Fonts/Font HD", HDLowColorFont = "Fonts/Font HDLC", UHDFont = "Fonts/Font UHD" } };
		s.Materials = new[] { new MaterialSet { dummyMaterial = new Material((Shader)null) { name = "Hero" }, SDTexture = "Textures/Hero SD", HDTexture = "Textures/Hero HD", HDLowColorTexture = "Textures/Hero HDLC", UHDTexture = "Textures/Hero UHD" } };
		s.gameObject.SetActive(true);
		return s;
	}

	/// <summary>
	/// A loading screen (inactive until shown): a FadeScreen that fades in on enable, with its
	/// black sprite, its panel of sprites and a camera.
	/// </summary>
	public static GameObject LoadingScreen(Transform parent)
	{
		GameObject go = Inactive("Loading UI in", parent, null);
		Make("Camera", go.transform, null, typeof(Camera));
		FadeScreen fade = go.AddComponent<FadeScreen>();
		fade.FadeInOnStart = true;
		fade.FadeSprite = Make("Fade sprite", go.transform, null, typeof(tk2dSprite));
		fade.FadeSprite.GetComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0f);
		fade.FadePanel = Make("Fade panel", go.transform, null, typeof(UIPanel));
		Make("Loading", Make("Label", fade.FadePanel.transform).transform, null, typeof(UISprite));
		return go;
	}
}
