/*
 * Drives the hero through a level's in-game controls by sending the messages NGUI would send
 * (OnPress, OnDrag, OnClick) to tagged GUI objects, then stepping the engine and checking
 * movement, jumps, weapons, pickups, checkpoints, the camera and level ends. StartLevel builds a
 * level root, sets the weapon in hand and runs any extra setup before activating it, so every test
 * begins from the same 1.5 seconds of game time. Press and PressWheel set UICamera's touch state
 * before each message because the controls read it when the message arrives. Fire wraps the attack
 * button for the firearm tests. Each test ends with AssertNoErrors, so a script exception fails it
 * even when every other check passes.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The hero in a level, driven through the in-game GUI as NGUI delivers touches: he walks, jumps,
/// hits, shoots and changes weapon.
/// </summary>
public class HeroTests : GameTest
{
	/// <summary>Puts in the level with the saved weapon in hand and lets it start.</summary>
	protected static Player StartLevel(WeaponName weapon = WeaponName.Shotgun, Action<Transform> extra = null, string level = "level1.0")
	{
		// The weapon choice and the extra setup below are all applied before Scenes.Activate, so
		// whatever the level does when it starts already sees them.
		GameObject root = Scenes.LevelRoot(level);
		// Array.IndexOf gives -1 when the weapon is not equipped; only then is it equipped, so a
		// weapon already in the list is not added twice.
		if (Array.IndexOf(DataManager.Instance.EquippedWeapons, weapon) < 0)
		{
			// The level's start fills every equipped weapon's ammo.
			DataManager.Instance.EquipWeapon(weapon);
		}
		// The saved weapon is set here rather than the hero's; the weapon-change test checks that
		// the hero and the saved data agree on it.
		DataManager.Instance.WeaponBeingUsed = weapon;
		// Null in most tests; when given, it gets the root's transform so a test can add props,
		// checkpoints or change components inside the level before it runs.
		extra?.Invoke(root.transform);
		Scenes.Activate(root);
		// The first weapon comes in with its one-second clip.
		Engine.Run(1.5f);
		// Find gives the first active Player, so each level is expected to hold one hero.
		return Find<Player>();
	}

	/// <summary>A touch (id 0) pressed on or released from the tagged control.</summary>
	protected static void Press(string tag, bool pressed)
	{
		// Set before sending, so the control takes touch 0 as the finger that is pressing or
		// lifting.
		UICamera.currentTouchID = 0;
		GameObject.FindGameObjectWithTag(tag).SendMessage("OnPress", pressed);
	}

	/// <summary>A touch pressed on the tagged control and released at once.</summary>
	protected static void PressAndRelease(string tag)
	{
		// No Engine.Step between the two, so the tap is shorter than one frame.
		Press(tag, true);
		Press(tag, false);
	}

	/// <summary>A touch pressed on the direction wheel, dx pixels right of its centre and dy above it.</summary>
	protected static void PressWheel(float dx, float dy = 0f)
	{
		GameObject wheel = GameObject.FindGameObjectWithTag("DirectionWheel");
		// The wheel's screen position comes from the in-game GUI camera, the one that draws it, so
		// dx and dy are screen pixels.
		Vector3 centre = GameObject.FindGameObjectWithTag("Ingame GUI Camera").camera.WorldToScreenPoint(wheel.transform.position);
		// Set before OnPress so the wheel reads this offset. With dx -100 and dy 0 the touch is
		// 100 pixels left of centre, which walks the hero left in the first test.
		UICamera.lastTouchPosition = new Vector2(centre.x + dx, centre.y + dy);
		// Only presses; the caller releases with Press("DirectionWheel", false), so the hero keeps
		// walking until then.
		Press("DirectionWheel", true);
	}

	[Fact]
	public void WheelWalksBothWaysAndJumpButtonJumpsAndLands()
	{
		Player hero = StartLevel();
		float x = hero.Position.x;
		// Walk left for a second, release, and after another second he must have stopped; then the
		// same to the right.
		PressWheel(-100f);
		Engine.Run(1f);
		Assert.True(hero.IsMoving());
		Assert.True(hero.Position.x < x - 0.5f);
		Press("DirectionWheel", false);
		Engine.Run(1f);
		Assert.False(hero.IsMoving());
		x = hero.Position.x;
		PressWheel(100f);
		Engine.Run(1f);
		Assert.True(hero.Position.x > x + 0.5f);
		Press("DirectionWheel", false);

		// Jumping must cost variable energy; top starts at the ground height and keeps the highest
		// y seen.
		float energy = hero.VariableEnergy, ground = hero.Position.y, top = ground;
		PressAndRelease("JumpButton");
		Assert.True(hero.IsJumping());
		Assert.True(hero.VariableEnergy < energy);
		// RunUntil checks the condition before each frame, so top records the peak of the whole
		// jump; it fails after 5 seconds of game time.
		RunUntil(() => { top = Math.Max(top, hero.Position.y); return !hero.IsJumping(); }, 5f);
		Assert.True(top > ground + 0.5f);
		// He lands back at his starting height, to 3 decimal places.
		Assert.Equal(ground, hero.Position.y, 3);
		AssertNoErrors();
	}

	[Fact]
	public void HintArrowShowsAfterIdlingAndHidesOnWalkingRight()
	{
		StartLevel();
		GameObject arrow = Find<InGameGUIViewController>().ArrowMovement;
		// Still hidden after 3 more seconds of idling but shown after 8 more, so the arrow appears
		// somewhere in between.
		Engine.Run(3f);
		Assert.False(arrow.activeSelf);
		Engine.Run(5f);
		Assert.True(arrow.activeSelf);
		// Walking right must hide it again within half a second.
		PressWheel(100f);
		Engine.Run(0.5f);
		Assert.False(arrow.activeSelf);
		AssertNoErrors();
	}

	[Fact]
	public void MeleeSwingTakesPropEnergy()
	{
		Prop prop = null;
		// The prop sits at x 0.8, y 1 with 1000 energy, close enough ahead for the bat to reach.
		Player hero = StartLevel(WeaponName.Bat, root => prop = Scenes.Prop(root, new Vector3(0.8f, 1f, 0f), 1000));
		PressAndRelease("AttackButton");
		Engine.Run(4f);
		// One swing takes exactly the bat's first-level damage: with DamagePerRound[0] of 100 the
		// prop would end at 900.
		Assert.Equal(1000 - DataManager.Instance.GetWeapon(WeaponName.Bat).DamagePerRound[0], prop.Energy);
		// After 4 seconds the swing is over and the hero is back to idling or running.
		Assert.True(hero.IsIdlingOrRunning());
		AssertNoErrors();
	}

	[Fact]
	public void SecondJumpPressInTheAirSpinsHigher()
	{
		Player hero = StartLevel();
		float[] peaks = new float[2];
		// Pass 0 is a plain jump; pass 1 presses jump again 1.1 seconds in, while he is still up,
		// and must peak more than 0.5 higher.
		for (int spin = 0; spin < 2; spin++)
		{
			PressAndRelease("JumpButton");
			Engine.Run(1.1f);
			if (spin == 1)
			{
				PressAndRelease("JumpButton");
			}
			RunUntil(() => { peaks[spin] = Math.Max(peaks[spin], hero.Position.y); return !hero.IsJumping(); }, 5f);
			// The extra second lets him settle on the ground before the next pass jumps.
			Engine.Run(1f);
		}
		Assert.True(peaks[0] > 0.5f);
		Assert.True(peaks[1] > peaks[0] + 0.5f);
		AssertNoErrors();
	}

	[Fact]
	public void SwingPressedInAJumpTooLowToStrikeStillLands()
	{
		Player hero = StartLevel(WeaponName.Bat);
		// Raising the height needed for an air strike above what this jump reaches, which the test
		// checks at the end with top below it.
		hero.MinHeightToAirStrike = 1.5f;
		float top = hero.Position.y, x = hero.Position.x;
		PressAndRelease("JumpButton");
		// Waits until he is above 0.2 so the attack press arrives in the air, not on the ground.
		RunUntil(() => hero.Position.y > 0.2f);
		PressAndRelease("AttackButton");
		// The wheel held straight up steers at angle 0: no sideways drift.
		PressWheel(0f, 100f);
		RunUntil(() => { top = Math.Max(top, hero.Position.y); return !hero.IsJumping(); }, 5f);
		Assert.True(top < hero.MinHeightToAirStrike);
		Assert.Equal(x, hero.Position.x);
		AssertNoErrors();
	}

	[Fact]
	public void SecondPressDuringASwingChainsTheComboSwing()
	{
		Prop prop = null;
		StartLevel(WeaponName.Bat, root => prop = Scenes.Prop(root, new Vector3(0.8f, 1f, 0f), 1000));
		PressAndRelease("AttackButton");
		// The second press lands 1.5 seconds into the first swing; both swings must hit, so the
		// prop loses twice the first-level damage.
		Engine.Run(1.5f);
		PressAndRelease("AttackButton");
		Engine.Run(6f);
		Assert.Equal(1000 - 2 * DataManager.Instance.GetWeapon(WeaponName.Bat).DamagePerRound[0], prop.Energy);
		AssertNoErrors();
	}

	[Fact]
	public void ShotgunShotTakesPropEnergyAndUsesAmmo()
	{
		Prop prop = null;
		Player hero = StartLevel(WeaponName.Shotgun, root => prop = Scenes.Prop(root, new Vector3(1f, 1f, 0f), 1000));
		// Read after StartLevel, whose level start has filled the shotgun's ammo, so this is a
		// full clip.
		int ammo = DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo;
		PressAndRelease("AttackButton");
		Engine.Run(2f);
		Assert.Equal(ammo - 1, DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo);
		// The ammo panel shows current over full: from 50 rounds, one shot reads "49/50".
		Assert.Equal((ammo - 1) + "/" + ammo, Label("AmmoPanel"));
		Assert.True(prop.Energy < 1000);
		AssertNoErrors();
	}

	[Fact]
	public void PropCracksBreaksAndDropsCashTheHeroPicksUp()
	{
		Prop prop = null;
		StartLevel(WeaponName.Shotgun, root =>
		{
			// Energy 200 at x 2.5; both drop chances at 1 make a valuable drop certain when it
			// breaks.
			prop = Scenes.Prop(root, new Vector3(2.5f, 1f, 0f), 200);
			prop.ChanceOfCollectable = prop.ChanceOfValuableCollectable = 1f;
		});
		tk2dSprite sprite = prop.Sprite.GetComponent<tk2dSprite>();
		int coins = DataManager.Instance.NumberOfCoins;
		// At most six shots, stopping as soon as the prop's energy reaches 0.
		for (int shot = 0; shot < 6 && prop.Energy > 0; shot++)
		{
			PressAndRelease("AttackButton");
			Engine.Run(1.5f);
			// GetSpriteIdByName adds a name the first time it is asked and numbers names from 1,
			// so the test and the prop get the same id for a name because they ask the same
			// sprite. The expected name follows energy: 0 is "broken", below 100 "cracked",
			// otherwise "intact".
			Assert.Equal(sprite.GetSpriteIdByName(prop.Energy == 0 ? "broken" : prop.Energy < 100 ? "cracked" : "intact"), sprite.spriteId);
		}
		Assert.Equal(0, prop.Energy);
		Assert.True(prop.PiecesFlying.activeSelf && prop.DestructionSmoke.activeSelf);
		// The cash drops at the prop and the hero walks over it.
		Assert.Equal(2.5f, Find<Collectable>().transform.position.x, 1);
		PressWheel(100f);
		RunUntil(() => DataManager.Instance.NumberOfCoins > coins, 5f);
		// The valuable drop is worth exactly 10 coins.
		Assert.Equal(coins + 10, DataManager.Instance.NumberOfCoins);
		AssertNoErrors();
	}

	[Fact]
	public void WheelFlickChangesWeapon()
	{
		Player hero = StartLevel(WeaponName.Shotgun);
		GameObject wheel = GameObject.FindGameObjectWithTag("WeaponShiftButton");
		Press("WeaponShiftButton", true);
		// Eight drags of 5 pixels up while pressed, 40 in all, turn the wheel from the shotgun to
		// the bat.
		for (int i = 0; i < 8; i++)
		{
			wheel.SendMessage("OnDrag", new Vector2(0f, 5f));
		}
		Press("WeaponShiftButton", false);
		Engine.Run(3f);
		Assert.Equal(WeaponName.Bat, hero.WeaponBeingUsed);
		Assert.Equal(WeaponName.Bat, DataManager.Instance.WeaponBeingUsed);
		// The second weapon icon must show the icon string of the weapon now in hand.
		Assert.Equal(DataManager.Instance.GetWeaponIconString(WeaponName.Bat), GameObject.FindGameObjectWithTag("WeaponIcon2").GetComponent<UISprite>().spriteName);

		// A flick that just passes the threshold turns the wheel once; its release is no tap.
		Press("WeaponShiftButton", true);
		wheel.SendMessage("OnDrag", new Vector2(0f, 6f));
		wheel.SendMessage("OnDrag", new Vector2(0f, 6f));
		Press("WeaponShiftButton", false);
		Engine.Run(3f);
		WeaponName[] equipped = hero.EquippedWeapons;
		// The next equipped weapon after the bat, wrapping round: with the bat at index 2 of
		// three, (2 + 1) % 3 gives 0.
		Assert.Equal(equipped[(Array.IndexOf(equipped, WeaponName.Bat) + 1) % equipped.Length], hero.WeaponBeingUsed);
		AssertNoErrors();
	}

	[Fact]
	public void DryFirearmSwitchesToMostPowerfulWeaponWithAmmo()
	{
		Player hero = StartLevel(WeaponName.Shotgun);
		// With the shotgun empty, a press of attack must switch rather than fire; the pistol is
		// what the test expects to get.
		DataManager.Instance.SetWeaponAmmo(WeaponName.Shotgun, 0, true);
		PressAndRelease("AttackButton");
		Engine.Run(2f);
		Assert.Equal(WeaponName.Pistol, hero.WeaponBeingUsed);
		Assert.Equal(DataManager.Instance.GetWeaponIconString(WeaponName.Pistol), GameObject.FindGameObjectWithTag("WeaponIcon2").GetComponent<UISprite>().spriteName);
		AssertNoErrors();
	}

	/// <summary>A bite slows the hero to half speed while he wobbles; a second bite restarts the wobble at half speed, not a quarter.</summary>
	[Fact]
	public void BitesSlowTheHeroToHalfSpeedOnlyWhileHeWobbles()
	{
		Player hero = StartLevel();
		float speed = hero.Speed.x;
		// The argument is the energy a bite takes: two bites of 5 leave the hero 10 below his
		// maximum.
		hero.Hit1Event(5f);
		// Three frames is enough for the bite to halve his speed.
		Engine.Step(3);
		Assert.Equal(speed / 2f, hero.Speed.x);
		hero.Hit1Event(5f);
		Engine.Step(3);
		// A second bite while wobbling keeps half speed rather than halving it again.
		Assert.Equal(speed / 2f, hero.Speed.x);
		Engine.Run(5f);
		// After 5 seconds the wobble is over and full speed is back.
		Assert.Equal(speed, hero.Speed.x);
		Assert.Equal(DataManager.Instance.PlayerMaxEnergy - 10f, hero.Energy, 3);
		AssertNoErrors();
	}

	[Fact]
	public void FoodRestoresEnergyUpToTheMaximum()
	{
		Player hero = StartLevel();
		hero.Hit1Event(30f);
		Engine.Run(1f);
		Assert.Equal(DataManager.Instance.PlayerMaxEnergy - 30f, hero.Energy, 3);
		// A collectable 1.2 ahead, inside the level's reach of a short walk right.
		Collectable food = Scenes.Collectable(null, new Vector3(1.2f, 0.5f, 0f), 50, 0, 0f);
		PressWheel(100f);
		// Waits until the collectable reads as null, which happens once the hero has taken it.
		RunUntil(() => food == null, 3f);
		// He was 30 short and the food fills him only up to the maximum, with variable energy and
		// the bar following.
		Assert.Equal(DataManager.Instance.PlayerMaxEnergy, hero.Energy);
		Assert.Equal(hero.Energy, hero.VariableEnergy);
		Assert.Equal(1f, GameObject.FindGameObjectWithTag("EnergyBar").GetComponent<UIFilledSprite>().fillAmount);
		AssertNoErrors();
	}

	[Fact]
	public void AmmoPickupRefillsHalfAClipOfOneOfTheTwoFirearms()
	{
		StartLevel();
		DataManager data = DataManager.Instance;
		// Both firearms emptied so the pickup's refill shows up as a nonzero count.
		data.SetWeaponAmmo(WeaponName.Pistol, 0, false);
		data.SetWeaponAmmo(WeaponName.Shotgun, 0, true);
		Collectable ammo = Scenes.Collectable(null, new Vector3(1.2f, 0.5f, 0f), 0, 0, 0.5f);
		PressWheel(100f);
		RunUntil(() => ammo == null, 3f);
		int pistol = data.GetWeapon(WeaponName.Pistol).CurrentAmmo, shotgun = data.GetWeapon(WeaponName.Shotgun).CurrentAmmo;
		int halfPistol = data.GetWeapon(WeaponName.Pistol).MaxAmountOfAmmo[0] / 2, halfShotgun = data.GetWeapon(WeaponName.Shotgun).MaxAmountOfAmmo[0] / 2;
		// Exactly one firearm gets half its first-level maximum, with integer division: a maximum
		// of 13 gives 6, the other stays at 0.
		Assert.True(pistol == halfPistol && shotgun == 0 || pistol == 0 && shotgun == halfShotgun, pistol + " " + shotgun);
		AssertNoErrors();
	}

	/// <summary>A level's first part refills energy, ammo and the score; a later part keeps what the hero brings.</summary>
	[Fact]
	public void FirstPartOfALevelRefillsLaterPartsKeepWhatTheHeroBrings()
	{
		foreach (string level in new[] { "level1.0", "level1.1" })
		{
			// Each pass starts from a fresh engine over the same data folder.
			Engine.Reset(DataDir);
			Player hero = StartLevel(WeaponName.Shotgun, root =>
			{
				// Done inside the extra setup so the values are in place before the level starts
				// and decides what to refill.
				DataManager.Instance.LevelToLoad = level;
				DataManager.Instance.PlayerEnergy = DataManager.Instance.PlayerVariableEnergy = 40f;
				DataManager.Instance.SetWeaponAmmo(WeaponName.Shotgun, 7, false);
				DataManager.Instance.Score = 500;
			}, level);
			bool first = level.EndsWith("0");
			Assert.Equal(first ? DataManager.Instance.PlayerMaxEnergy : 40f, hero.Energy);
			// The first part fills the shotgun to 50 rounds; a later part keeps the 7 set here.
			Assert.Equal(first ? 50 : 7, DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo);
			Assert.Equal(first ? 0 : 500, DataManager.Instance.Score);
			AssertNoErrors();
		}
	}

	/// <summary>A checkpoint at x whose wave is count copies of an inactive object, "Vamp".</summary>
	static Checkpoint VampCheckpoint(Transform root, float x, int count)
	{
		GameObject vamp = Scenes.Make("Vamp", root);
		// The template stays inactive so only the copies a wave spawns take part.
		vamp.SetActive(false);
		return Scenes.Checkpoint(root, x, count, vamp);
	}

	/// <summary>The copies of "Vamp" the waves spawned.</summary>
	static int Vamps()
	{
		// Copies are told apart from the template by Unity's "(Clone)" name suffix.
		return Array.FindAll(Engine.SceneObjects(), go => go.name == "Vamp(Clone)").Length;
	}

	[Fact]
	public void CheckpointStartsItsWaveAndLocksTheCameraTillItEnds()
	{
		Checkpoint checkpoint = null;
		StartLevel(WeaponName.Shotgun, root => checkpoint = VampCheckpoint(root, 1.5f, 3));
		ActorCamera camera = Find<ActorCamera>();
		PressWheel(100f);
		// DetectCollisions turning false is the sign the hero has crossed the checkpoint.
		RunUntil(() => !checkpoint.DetectCollisions, 3f);
		Press("DirectionWheel", false);
		Assert.True(checkpoint.CurrentlyBeingEnforced);
		// Same checks reference: the enemy system is handed the checkpoint's own EnemyTypes array,
		// not a copy.
		Assert.Same(checkpoint.EnemyTypes, EnemyManagementSystem.Instance.Enemies);
		RunUntil(() => !checkpoint.CurrentlyBeingEnforced, 5f);
		Assert.Equal(3, Vamps());
		// The camera's left bound is the checkpoint's x less BackDeltaX, here 1.5 minus it.
		Assert.Equal(1.5f - checkpoint.BackDeltaX, camera.CameraMinX);
		AssertNoErrors();
	}

	[Fact]
	public void VampireCounterCountsDownAndStartsTheEndAtZero()
	{
		CheckpointManager manager = null;
		CinematicScene end = null;
		Player hero = StartLevel(WeaponName.Shotgun, root =>
		{
			// Turns on the vampire counter so the VampsContainer label is shown.
			root.GetComponentsInChildren<InGameGUIViewController>(true)[0].ShowVamps = true;
			manager = root.GetComponentsInChildren<CheckpointManager>(true)[0];
			manager.TotalEnemiesTarget = 2;
			manager.EndOfNonBlockingLevelCinematicScene = end = Scenes.LevelEnd(root, 4f, "MainMenu", true);
		});
		// The counter is padded to three digits: a target of 2 reads "002".
		Assert.Equal("002", Label("VampsContainer"));
		manager.TotalEnemiesCurrentValue--;
		Assert.Equal("001", Label("VampsContainer"));
		Assert.False(hero.DontAnswerToInput);
		manager.TotalEnemiesCurrentValue--;
		Assert.Equal("000", Label("VampsContainer"));
		// At zero the hero stops answering input and the level-end scene becomes current.
		Assert.True(hero.DontAnswerToInput);
		Assert.Same(end, manager.CurrentCinematicScene);
		// The end scene, set 4 units in, walks the hero past x 3.5.
		RunUntil(() => hero.Position.x > 3.5f, 10f);
		AssertNoErrors();
	}

	[Fact]
	public void NonBlockingCheckpointStopsItsWaveWhenTheHeroWalksAwayAndRearms()
	{
		Checkpoint checkpoint = null;
		StartLevel(WeaponName.Shotgun, root =>
		{
			// 1000 copies means the wave cannot finish during the test.
			checkpoint = VampCheckpoint(root, 1.5f, 1000);
			checkpoint.NonBlocking = true;
		});
		PressWheel(100f);
		RunUntil(() => !checkpoint.DetectCollisions, 3f);
		Assert.False(checkpoint.CurrentlyBeingEnforced);
		// Walking on past it must re-arm the checkpoint.
		RunUntil(() => checkpoint.DetectCollisions, 8f);
		Press("DirectionWheel", false);
		int count = Vamps();
		// Some vampires spawned, but far fewer than the wave's 1000.
		Assert.InRange(count, 1, 999);
		Engine.Run(2f);
		// No more spawn after two seconds, so the wave stopped when the hero left.
		Assert.Equal(count, Vamps());
		AssertNoErrors();
	}

	[Fact]
	public void CameraFollowsTheHeroButNotOutOfALockedArena()
	{
		Checkpoint checkpoint = null;
		Player hero = StartLevel(WeaponName.Shotgun, root => checkpoint = VampCheckpoint(root, 3f, 100));
		Transform camera = Find<ActorCamera>().transform;
		float start = camera.position.x;
		PressWheel(100f);
		RunUntil(() => !checkpoint.DetectCollisions, 5f);
		// Before the arena the camera must follow him more than a unit right.
		Assert.True(camera.position.x > start + 1f);
		Engine.Run(4f);
		Assert.True(checkpoint.CurrentlyBeingEnforced);
		// Inside the locked arena it stays between the checkpoint's x and that plus FrontDeltaX.
		Assert.InRange(camera.position.x, 3f, 3f + checkpoint.FrontDeltaX);
		// The hero must stay within the left 91% of the view.
		Assert.True(camera.camera.WorldToViewportPoint(hero.Position).x <= 0.91f);
		AssertNoErrors();
	}

	[Fact]
	public void GodShakesTheCameraFlashesLightningAndFades()
	{
		StartLevel();
		Transform camera = Find<ActorCamera>().transform;
		Transform background = Find<ParallaxCamera>().transform;
		Engine.Run(3f);
		Vector3 rest = camera.position;
		God.Instance.ShakeCamera(1.5f, 0.1f);
		Engine.Step(5);
		Assert.NotEqual(rest, camera.position);
		Engine.Run(3f);
		// The shake ends with the camera back at its rest x, to 2 decimal places.
		Assert.Equal(rest.x, camera.position.x, 2);
		// The background moves at half the camera's x, within 0.01: with the camera at 4 it sits
		// between 1.99 and 2.01.
		Assert.InRange(background.position.x, camera.position.x * 0.5f - 0.01f, camera.position.x * 0.5f + 0.01f);

		// Looked up among Engine.SceneObjects rather than with Find<T>, which gives only active
		// objects, since the lightning is hidden between flashes.
		GameObject lightning = Array.Find(Engine.SceneObjects(), go => go.tag == "Lightning");
		God.Instance.Lightning(1, 0f);
		Engine.Step(2);
		Assert.True(lightning.activeSelf);
		Assert.True(lightning.GetComponent<tk2dSprite>().color.a > 0f);
		Engine.Run(1f);
		Assert.False(lightning.activeSelf);

		GameObject fade = Array.Find(Engine.SceneObjects(), go => go.tag == "Fade");
		God.Instance.FadeOut(0.5f);
		Engine.Run(1f);
		Assert.True(fade.activeSelf);
		// Faded out means fully opaque; fading in hides the object and clears its alpha to 0.
		Assert.Equal(1f, fade.GetComponent<tk2dSprite>().color.a);
		God.Instance.FadeIn(0.5f);
		Engine.Run(1f);
		Assert.False(fade.activeSelf);
		Assert.Equal(0f, fade.GetComponent<tk2dSprite>().color.a);
		AssertNoErrors();
	}

	[Fact]
	public void ContinueAfterDeathPutsHeroBackAtTheCheckpoint()
	{
		Checkpoint checkpoint = null;
		Player hero = StartLevel(WeaponName.Shotgun, root => checkpoint = VampCheckpoint(root, 1.5f, 1));
		PressWheel(100f);
		RunUntil(() => !checkpoint.DetectCollisions, 3f);
		// Where the hero was when the checkpoint detected him; the respawn is measured from here.
		float crossedAt = hero.Position.x;
		int ammo = DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo;
		Engine.Run(1f);
		Press("DirectionWheel", false);
		Assert.True(hero.Position.x > crossedAt + 0.5f);
		Engine.Run(1f);
		PressAndRelease("AttackButton");
		Engine.Run(1.5f);
		// One shell spent after the crossing, which the continue must give back.
		Assert.Equal(ammo - 1, DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo);
		hero.Hit1Event(1000f);
		DeathMenuViewController menu = null;
		RunUntil(() => (menu = Find<DeathMenuViewController>()) != null, 5f);
		Engine.Run(1f);
		Click(menu.ContinueButton);
		Engine.Run(1f);
		// The continue puts him about half a unit behind the crossing point, within 0.05 either
		// way.
		Assert.InRange(hero.Position.x, crossedAt - 0.55f, crossedAt - 0.45f);
		Assert.Equal(DataManager.Instance.PlayerMaxEnergy, hero.Energy);
		// Ammo returns to what he had at the checkpoint, and the checkpoint is armed again.
		Assert.Equal(ammo, DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentAmmo);
		Assert.True(checkpoint.DetectCollisions);
		float x = hero.Position.x;
		// He can walk left again, so the arena is not left locked.
		PressWheel(-100f);
		Engine.Run(1f);
		Assert.True(hero.Position.x < x - 0.5f);
		AssertNoErrors();
	}

	[Fact]
	public void CampaignLevelIsWalkedThroughItsPickUpAndWaveToTheMapWithTheNextLevelUnlocked()
	{
		// Loaded through Application.LoadLevel so the scene loader set up in GameTest records it.
		Application.LoadLevel("level0.0");
		Engine.Run(2f);
		// The level's only checkpoint with enemies is the wave to fight.
		Checkpoint wave = (Checkpoint)Array.Find(UnityEngine.Object.FindObjectsOfType(typeof(Checkpoint)), c => ((Checkpoint)c).TotalNumEnemies > 0);
		PressWheel(100f);
		RunUntil(() => wave.CurrentlyBeingEnforced, 10f);
		Press("DirectionWheel", false);
		// The pickup on the way in gave 10 coins.
		Assert.Equal(10, DataManager.Instance.NumberOfCoins);
		while (wave.CurrentlyBeingEnforced)
		{
			Enemy e = null;
			RunUntil(() => (e = Find<Enemy>()) != null || !wave.CurrentlyBeingEnforced, 10f);
			if (e != null)
			{
				// Each enemy that appears is hit with 1000 melee damage until the wave ends.
				LevelTest.Hit(e, "MeleeHit", 1000);
			}
			Engine.Run(3f);
		}
		Assert.Equal(2, DataManager.Instance.Kills);
		// A known score so the campaign highscore check has a number to match.
		DataManager.Instance.Score = 1234;
		PressWheel(100f);
		RunUntil(() => LevelsLoaded.Contains("MainMenu"), 30f);
		Assert.Equal(1, DataManager.Instance.MaxLevelUnlocked);
		Assert.Equal(1234, DataManager.Instance.CumulativeCampaignHighscore);
		Engine.Run(3f);
		MapViewController map = Find<MapViewController>();
		// Alpha 0 hides the lock on level 1, now unlocked; level 2 keeps its lock at alpha 1.
		Assert.Equal(0f, map.LevelLocks[1].GetComponent<UIPanel>().alpha);
		Assert.Equal(1f, map.LevelLocks[2].GetComponent<UIPanel>().alpha);
		AssertNoErrors();
	}

	/// <summary>
	/// Holds or taps the attack button on a prop 1.5 units ahead with another behind it; gives the
	/// energy the first prop lost, the ammo used and the energy the prop behind lost.
	/// </summary>
	static (int damage, int ammo, int behind) Fire(WeaponName weapon, float hold)
	{
		Prop prop = null, far = null;
		StartLevel(weapon, root =>
		{
			// Both props have 100000 energy so no weapon breaks them; the second stands 1.1 units
			// behind the first.
			prop = Scenes.Prop(root, new Vector3(1.5f, 1f, 0f), 100000);
			far = Scenes.Prop(root, new Vector3(2.6f, 1f, 0f), 100000);
		});
		int ammo = DataManager.Instance.GetWeapon(weapon).CurrentAmmo;
		Press("AttackButton", true);
		Engine.Run(hold);
		Press("AttackButton", false);
		Engine.Run(3f);
		AssertNoErrors();
		// Returns damage to the first prop, rounds used and damage to the prop behind.
		return (100000 - prop.Energy, ammo - DataManager.Instance.GetWeapon(weapon).CurrentAmmo, 100000 - far.Energy);
	}

	[Fact]
	public void MachinegunFiresWhileHeldAndStopsOnRelease()
	{
		(int damage, int used, int behind) = Fire(WeaponName.Machinegun, 1f);
		InventoryWeapon gun = DataManager.Instance.GetWeapon(WeaponName.Machinegun);
		// Rounds used over a one-second hold within 20% of the first-level rate: at 10 per second,
		// 8 to 12.
		Assert.InRange(used, gun.RoundsPerSecond[0] * 0.8f, gun.RoundsPerSecond[0] * 1.2f);
		// At least half the bullets fired must hit, by integer division.
		Assert.True(damage >= used * gun.DamagePerRound[0] / 2);
		Assert.Equal(0, behind);
	}

	[Fact]
	public void MachinegunRunningDryAutoSwitchesOnlyWithAutoWeapon()
	{
		foreach (bool auto in new[] { true, false })
		{
			Engine.Reset(DataDir);
			Player hero = StartLevel(WeaponName.Machinegun);
			DataManager.Instance.AutoWeapon = auto;
			// Three rounds, so holding the trigger for 3 seconds runs the gun dry.
			DataManager.Instance.SetWeaponAmmo(WeaponName.Machinegun, 3, true);
			Press("AttackButton", true);
			Engine.Run(3f);
			Press("AttackButton", false);
			Engine.Run(2f);
			Assert.Equal(0, DataManager.Instance.GetWeapon(WeaponName.Machinegun).CurrentAmmo);
			// Only with AutoWeapon on does the hero switch to the most powerful weapon with ammo;
			// otherwise he keeps the empty machinegun.
			Assert.Equal(auto ? DataManager.Instance.GetMostPowerfulWeaponWithAmmo() : WeaponName.Machinegun, hero.WeaponBeingUsed);
			Assert.NotEqual(WeaponName.Machinegun, DataManager.Instance.GetMostPowerfulWeaponWithAmmo());
			AssertNoErrors();
		}
	}

	/// <summary>An empty bowl is no melee weapon: a dry shot with every firearm empty switches to the bat.</summary>
	[Fact]
	public void DryShotWithTheFirearmsAndTheBowlEmptySwitchesToTheBat()
	{
		// The bowl is equipped before the level starts so the start fills it, and then it is
		// emptied with the firearms.
		Player hero = StartLevel(WeaponName.Shotgun, _ => DataManager.Instance.EquipWeapon(WeaponName.Bowl));
		foreach (WeaponName weapon in new[] { WeaponName.Pistol, WeaponName.Shotgun, WeaponName.Bowl })
			DataManager.Instance.SetWeaponAmmo(weapon, 0, true);
		PressAndRelease("AttackButton");
		Engine.Run(1f);
		Assert.Equal(WeaponName.Bat, hero.WeaponBeingUsed);
		AssertNoErrors();
	}

	/// <summary>The flamethrower hits both props; the machinegun's bullets stopping at the first is checked by MachinegunFiresWhileHeldAndStopsOnRelease.</summary>
	[Fact]
	public void FlamesPierceToThePropBehindButBulletsStopAtTheFirst()
	{
		(int damage, int used, int behind) = Fire(WeaponName.Flamethrower, 1f);
		Assert.True(damage > 0);
		Assert.True(behind > 0);
	}

	[Fact]
	public void PlasmaGunShootsOnReleaseAfterWarmup()
	{
		(int damage, int used, _) = Fire(WeaponName.Plasmagun, 2f);
		// Held for 2 seconds, the plasma gun fires once on release.
		Assert.Equal(1, used);
		Assert.True(damage > 0);
	}

	[Fact]
	public void BazookaMissileBlastsThePropAhead()
	{
		(int damage, int used, int behind) = Fire(WeaponName.Bazooka, 0.1f);
		Assert.Equal(1, used);
		Assert.True(damage >= DataManager.Instance.GetWeapon(WeaponName.Bazooka).DamagePerRound[0]);
		// The blast's splash shrinks with distance: the prop behind takes less.
		Assert.InRange(behind, 1, damage - 1);
	}

	/// <summary>Pellets go through an enemy (its shotgun collider) to the prop behind it, whichever way the hero faces.</summary>
	[Fact]
	public void ShotgunPelletsPassAnEnemyToThePropBehindFacingEitherWay()
	{
		Player hero = StartLevel();
		foreach (float side in new[] { 1f, -1f })
		{
			// A short walk that way turns the hero to face it, then he stops and settles.
			PressWheel(100f * side);
			Engine.Run(0.2f);
			Press("DirectionWheel", false);
			Engine.Run(1.5f);
			float x = hero.Position.x;
			// A bare BoxCollider on the EnemyShotgunCollider layer, 1.2 ahead, with the prop 2.4
			// ahead behind it.
			GameObject enemy = Scenes.Make("Enemy shotgun collider", null, null, typeof(BoxCollider));
			enemy.layer = LayerMask.NameToLayer("EnemyShotgunCollider");
			enemy.transform.position = new Vector3(x + 1.2f * side, 1f, 0f);
			Prop prop = Scenes.Prop(null, new Vector3(x + 2.4f * side, 1f, 0f), 1000);
			// One frame so both new objects are in the scene before the shot.
			Engine.Step();
			PressAndRelease("AttackButton");
			Engine.Run(2f);
			Assert.True(prop.Energy < 1000, "facing " + side);
			// Both are destroyed so the other facing starts without them.
			UnityEngine.Object.Destroy(enemy);
			UnityEngine.Object.Destroy(prop.gameObject);
		}
		AssertNoErrors();
	}

	[Fact]
	public void SubwayEndTakesTheHeroToTheDoorAndLoadsTheNextLevel()
	{
		CinematicPlayerRunToSubway end = null;
		// A checkpoint with no enemies whose end is the subway scene leading to level1.1.
		Player hero = StartLevel(WeaponName.Shotgun, root => Scenes.Checkpoint(root, 1.5f, 0, null, end = Scenes.SubwayEnd(root, "level1.1", false)));
		PressWheel(100f);
		RunUntil(() => hero.DontAnswerToInput, 5f);
		float x = hero.Position.x;
		// When input stops, the subway's parent sits 7 units behind the hero.
		Assert.Equal(x - 7f, end.Subway.transform.parent.position.x, 3);
		// The hero is walked to 1 unit behind where input stopped, within 0.2.
		RunUntil(() => Math.Abs(hero.Position.x - (x - 1f)) < 0.2f, 30f);
		RunUntil(() => LevelsLoaded.Contains("levelLoader"), 10f);
		Engine.Step();
		// The next level is recorded for the loader; the subway end leaves MaxLevelUnlocked at 0.
		Assert.Equal("level1.1", DataManager.Instance.LevelToLoad);
		Assert.Equal(0, DataManager.Instance.MaxLevelUnlocked);
		AssertNoErrors();
	}
}
