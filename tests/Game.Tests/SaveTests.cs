using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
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
	public void AchievementsAreEarnedOnceWithProgressReported()
	{
		DataManager dm = Begin();
		dm.TotalKills = 1;
		Assert.Equal(100, Social.Achievements["grp.FirstKill"]);
		dm.TotalKills = 250;
		dm.UpdateKillsAchievements();
		Assert.Equal(25, Social.Achievements["grp.VampBeater"]);
		Assert.Equal(5, Social.Achievements["grp.VampSlayer"]);
		Assert.Equal(7, Logs.Count(l => l == "Successfully reported achievement"));
		dm.SaveGame();

		// The flag comes back with the save: the next start does not earn it again.
		dm = Restart();
		dm.TotalKills = 300;
		Assert.False(Social.Achievements.ContainsKey("grp.FirstKill"));
	}

	[Fact]
	public void ReportScoresSendsTheTotalsAndThePlayedSurvivalLevels()
	{
		DataManager dm = Begin();
		dm.TotalPoints = 500;
		dm.TotalKills = 3;
		dm.SetCampaignHighscore(0, 40);
		dm.SetCampaignHighscore(1, 60);
		dm.SetSurvivalHighscore(2, 300);
		dm.ReportScores();
		Assert.Equal(500, Social.Scores["grp.TotalPointsInGame"]);
		Assert.Equal(3, Social.Scores["grp.TotalVampiresKilled"]);
		Assert.Equal(100, Social.Scores["grp.CampaignHighScore"]);
		Assert.Equal(300, Social.Scores["grp.VamptasiaSurvivalHighScore"]);
		Assert.Equal(4, Social.Scores.Count);
	}

	[Fact]
	public void ShowAchievementsAndLeaderboardsSignInOnlyWhenSignedOut()
	{
		// Awake signs in, so the menu's buttons show the UIs without signing in again.
		Scenes.MainMenu();
		MainMenuViewController menu = Find<MainMenuViewController>();
		Click(menu.AchievementsButton);
		Click(menu.LeaderboardButton);
		Assert.Equal(1, Logs.Count(l => l == "Authenticated"));

		// The stand-in's sign-in never fails: a DataManager whose object is not active yet (no
		// Awake) is one not signed in. Its first call signs in, its second shows the UI.
		Engine.Reset(DataDir);
		DataManager dm = Scenes.Inactive("DataManager", null, null, typeof(DataManager)).GetComponent<DataManager>();
		dm.ShowLeaderboards();
		Assert.True(Social.localUser.authenticated);
		dm.ShowAchievements();
		Assert.Equal(2, Logs.Count(l => l == "Authenticated"));
		Assert.Empty(Engine.Errors);
	}
}

/// <summary>MainMenuViewController.Start registers the device once through WWW.</summary>
public class RegistrationTests : GameTest
{
	readonly string mServer = WWW.ServerOverride;
	readonly int mPort;
	int mRequests;

	public RegistrationTests()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		mPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		WWW.ServerOverride = "127.0.0.1:" + mPort;
	}

	public override void Dispose()
	{
		WWW.ServerOverride = mServer;
		base.Dispose();
	}

	/// <summary>Steps frames in real time until the condition holds (the request runs in the background).</summary>
	static void WaitFor(Func<bool> condition, int ms = 5000)
	{
		for (int t = 0; !condition() && t < ms; t += 10)
		{
			Engine.Step();
			Thread.Sleep(10);
		}
	}

	[Fact]
	public void DeviceIsRegisteredOnceWhenTheServerAnswers()
	{
		using (HttpListener http = new HttpListener())
		{
			http.Prefixes.Add("http://127.0.0.1:" + mPort + "/");
			http.Start();
			Task.Run(() =>
			{
				while (true)
				{
					HttpListenerContext c = http.GetContext();
					Interlocked.Increment(ref mRequests);
					c.Response.StatusCode = 200;
					c.Response.Close();
				}
			});
			Scenes.MainMenu();
			WaitFor(() => DataManager.Instance.RegisteredAtObtenix);
			Assert.True(DataManager.Instance.RegisteredAtObtenix);
			Engine.SendToAll("OnApplicationQuit");

			Engine.Reset(DataDir);
			Scenes.MainMenu();
			WaitFor(() => false, 300);
			Assert.True(DataManager.Instance.RegisteredAtObtenix);
			Assert.Equal(1, mRequests);
		}
	}

	[Fact]
	public void DeviceStaysUnregisteredWithNoServer()
	{
		Scenes.MainMenu();
		WaitFor(() => Logs.Exists(l => l.StartsWith("WWW Error")));
		Assert.Contains("WWW Error: couldn't connect to host", Logs);
		Assert.False(DataManager.Instance.RegisteredAtObtenix);
	}
}
