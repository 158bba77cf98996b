using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Save and load through DataManager's own SaveGame/LoadGame: a DataManager made as a scene holds
/// it, and a new engine on the same data folder reloads.
/// </summary>
public class SaveTests : GameTest
{
	/// <summary>A scene's DataManager: its Awake loads the save (or makes the first-run defaults).</summary>
	static DataManager Begin()
	{
		Scenes.Make("DataManager", null, null, typeof(DataManager));
		return DataManager.Instance;
	}

	/// <summary>The next start on the same data folder.</summary>
	DataManager Restart()
	{
		Engine.Reset(DataDir);
		return Begin();
	}

	[Fact]
	public void RoundTripKeepsProgressAndTheBoughtWeaponInItsSlot()
	{
		DataManager dm = Begin();
		dm.NumberOfCoins = 20000;
		dm.PlayerStrengthLevel = 3;
		dm.MaxLevelUnlocked = 4;
		dm.SoundOn = false;
		dm.SetSurvivalHighscore(2, 777);
		dm.Zen = true;
		// Bought and equipped as StoreWeapon does it: owned, paid, then put in the selected slot.
		InventoryWeapon katana = dm.GetWeapon(WeaponName.Katana);
		katana.Owned = true;
		dm.NumberOfCoins -= katana.Price[katana.CurrentLevel - 1];
		dm.CurrentlySelectedEquippedWeaponIndex = 1;
		dm.WeaponBeingUsed = WeaponName.Katana;
		dm.EquipWeapon(WeaponName.Katana, dm.CurrentlySelectedEquippedWeaponIndex);
		WeaponName[] slots = dm.EquippedWeapons;
		int coins = dm.NumberOfCoins;
		dm.SaveGame();

		dm = Restart();
		Assert.Equal(WeaponName.Katana, dm.EquippedWeapons[1]);
		Assert.Equal(slots, dm.EquippedWeapons);
		Assert.True(dm.IsWeaponOwned(WeaponName.Katana));
		Assert.Equal(WeaponName.Katana, dm.WeaponBeingUsed);
		Assert.Equal(coins, dm.NumberOfCoins);
		Assert.Equal(3, dm.PlayerStrengthLevel);
		Assert.Equal(4, dm.MaxLevelUnlocked);
		Assert.False(dm.SoundOn);
		Assert.Equal(777, dm.GetSurvivalHighScore(2));
		Assert.True(dm.Zen);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// The measures LoadGame compares, in its order: stat points, highest level, weapons owned
	/// (the axe beside the defaults), weapon levels and ammo (the pistol's), coins.
	/// </summary>
	static int[] Measures(DataManager dm)
	{
		InventoryWeapon pistol = dm.GetWeapon(WeaponName.Pistol);
		return new[] { dm.XPPointsAvailable, dm.MaxLevelUnlocked, dm.IsWeaponOwned(WeaponName.Axe) ? 1 : 0,
			pistol.CurrentLevel, pistol.CurrentAmmo, dm.NumberOfCoins };
	}

	/// <summary>Saves the given measures to one store, LastCheckPoint telling which store it was.</summary>
	static void Store(DataManager dm, bool cloud, int[] m)
	{
		InventoryWeapon pistol = dm.GetWeapon(WeaponName.Pistol);
		dm.XPPointsAvailable = m[0];
		dm.MaxLevelUnlocked = m[1];
		dm.GetWeapon(WeaponName.Axe).Owned = m[2] == 1;
		pistol.CurrentLevel = m[3];
		pistol.CurrentAmmo = m[4];
		dm.NumberOfCoins = m[5];
		dm.LastCheckPoint = cloud ? 2 : 1;
		if (cloud)
		{
			dm.SaveGameCloud();
		}
		else
		{
			dm.SaveGameLocal();
		}
	}

	[Fact]
	public void CloudSyncLoadsTheStoreAheadInTheDocumentedOrder()
	{
		DataManager dm = Begin();
		int[] even = { 1, 1, 0, 1, 10, 10 };
		for (int k = 0; k < even.Length; k++)
		{
			foreach (bool cloudAhead in new[] { true, false })
			{
				// Ahead on measure k, behind on the next one: measure k decides.
				int[] ahead = (int[])even.Clone(), behind = (int[])even.Clone();
				ahead[k]++;
				if (k + 1 < even.Length)
				{
					behind[k + 1]++;
				}
				Store(dm, cloudAhead, ahead);
				Store(dm, !cloudAhead, behind);
				dm = Restart();
				Assert.Equal(ahead, Measures(dm));
				Assert.Equal(cloudAhead ? 2 : 1, dm.LastCheckPoint);
			}
		}
		// A tie loads local; so does a start with no cloud save.
		Store(dm, true, even);
		Store(dm, false, even);
		Assert.Equal(1, Restart().LastCheckPoint);
		JCloudData.DeleteAll();
		Assert.Equal(even, Measures(Restart()));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CloudSyncOffReadsOnlyTheLocalStore()
	{
		DataManager dm = Begin();
		dm.CloudSync = false;
		dm.NumberOfCoins = 5;
		dm.SaveGame();
		Assert.False(EncryptedPlayerPrefsCloud.HasKey("Version"));
		// A cloud save ahead on every measure, as another device would leave it.
		Store(dm, true, new[] { 9, 9, 1, 5, 99, 999 });

		dm = Restart();
		Assert.False(dm.CloudSync);
		Assert.Equal(5, dm.NumberOfCoins);
		Assert.Equal(0, dm.XPPointsAvailable);
		Assert.Equal(0, dm.LastCheckPoint);
	}

	[Fact]
	public void PauseAndQuitSaveUnlessTurnedOff()
	{
		DataManager dm = Begin();
		dm.NumberOfCoins = 7;
		Engine.SendToAll("OnApplicationPause", false);
		Assert.False(EncryptedPlayerPrefs.HasKey("PC"));
		Engine.SendToAll("OnApplicationPause", true);
		Assert.Equal(7, EncryptedPlayerPrefs.GetInt("PC"));

		dm.NumberOfCoins = 8;
		dm.SaveOnPause = dm.SaveOnQuit = false;
		Engine.SendToAll("OnApplicationPause", true);
		Engine.SendToAll("OnApplicationQuit");
		Assert.Equal(7, EncryptedPlayerPrefs.GetInt("PC"));
		dm.SaveOnQuit = true;
		Engine.SendToAll("OnApplicationQuit");
		Assert.Equal(8, Restart().NumberOfCoins);
	}

	[Fact]
	public void TamperedValueReadsAsTheDefault()
	{
		DataManager dm = Begin();
		dm.CloudSync = false;
		dm.NumberOfCoins = 1234;
		dm.PlayerStrengthLevel = 3;
		dm.SaveGame();
		string file = Path.Combine(DataDir, "playerprefs.json");
		JsonNode prefs = JsonNode.Parse(File.ReadAllText(file));
		prefs["PC"] = "99999";
		File.WriteAllText(file, prefs.ToJsonString());

		dm = Restart();
		Assert.Equal(0, dm.NumberOfCoins);
		Assert.Equal(3, dm.PlayerStrengthLevel);
	}
}
