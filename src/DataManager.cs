/*
 * Keeps the game's persistent player state on one scene component: stat levels, coins, the ordered
 * weapon loadout, a catalogue of weapon data, settings, highscores and achievement flags, reached
 * through a static Instance that finds and caches the component on first use. Awake gives key
 * arrays to the two storage helpers, builds icon tables and containers, and fills the weapon
 * catalogue. It then either seeds a fresh game, or seeds fallbacks and loads a save. When cloud
 * sync is on, the load compares progress values in the local and cloud stores and reads whichever
 * is further ahead. Several setters and the loadout methods invoke System.Action callbacks so
 * listeners can refresh, and the TotalKills, strength and stamina setters run achievement checks
 * that report through Unity's Social API. SaveGame writes the player fields to the local store
 * and, with cloud sync on, to the cloud store; it runs on quit and on pause when the matching
 * toggles allow.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public class DataManager : MonoBehaviour 
{
	/// <summary>
	/// Inspector toggle read by OnApplicationQuit. With it false, quitting does not call SaveGame,
	/// so anything changed since the last explicit save is not written.
	/// </summary>
	public bool SaveOnQuit = true;
	/// <summary>
	/// Read by OnApplicationPause together with the paused flag, so only the pause that sends the
	/// app away saves; resuming does not.
	/// </summary>
	public bool SaveOnPause = true;
	/// <summary>
	/// Written under the Version key by both save methods. HasSaveGame tests only that the key
	/// exists, and no loader compares the stored value with this constant.
	/// </summary>
	public const string GameVersion = "1.0";
	/// <summary>
	/// Cache behind Instance. It stays null until the first access finds a DataManager in the
	/// loaded scenes.
	/// </summary>
	static private DataManager mInstance;  
	public static DataManager Instance
	{ 
		get
		{ 
			// UnityEngine.Object overloads ==, so a destroyed component also compares equal to
			// null here and triggers a new search instead of returning the dead reference.
			if (mInstance == null)
			{
				// FindObjectOfType returns one active DataManager. If the scene holds several,
				// Unity decides which one is cached, and later accesses keep using it.
				mInstance = FindObjectOfType(typeof(DataManager)) as DataManager;
				if (mInstance == null)
				{
					// The getter still returns null in this case, so callers that dereference
					// Instance throw NullReferenceException when no component exists.
					print("No Data Manager was found.");
				}
			}
			
			return mInstance;
		}
	}
	
	public string[] Tips;
	
	/// <summary>
	/// SelectedSurvival, Kills and Gold are plain fields that neither save method writes, so each
	/// session they start from the values Unity serialized on the component.
	/// </summary>
	public bool SelectedSurvival;
	
	public int Kills;
	
	public int Gold;
	
	// for achieve
	
	public bool FirstKill = false;
	/// <summary>
	/// Achievement flags. Each goes true once its condition is met and is saved as 1 or 0 under its
	/// own ACH key. ProcessLoadedAchievements re-reports it when the platform's list lacks it, and
	/// the checks below test the flag so each unlock is reported once.
	/// </summary>
	public bool VampBeater;
	public bool VampSlayer;
	public bool NinjaStyle;
	public bool NinjaMaster;
	public bool BoneBasher;
	public bool RoastEm;
	public bool Zen;
	public bool Flow;
	public bool BigHeart;
	public bool ManOfSteel;
	/// <summary>
	/// No method in this class sets FiveMinuteStint through JustInTime to true. They change only
	/// through direct assignment from outside or by loading a saved 1.
	/// </summary>
	public bool FiveMinuteStint;
	public bool MrsSullivan;
	public bool MVA;
	public bool PuttingTrashOut;
	public bool SavedTheWorld;
	public bool Overtime;
	public bool JustInTime;
	
	/// <summary>
	/// Running points total, saved under TPOI and reported to the TotalPointsInGame leaderboard by
	/// ReportScores. The setter has no side effects.
	/// </summary>
	private int mTotalPoints;
	public int TotalPoints
	{ 
		get
		{
			return mTotalPoints;
		}
		set
		{
			mTotalPoints = value;
		}
	}
	
	private int mTotalKills;
	/// <summary>
	/// Assigning TotalKills drives the kill achievements. The setter runs CheckKillsAchievements,
	/// which also tests the katana, bat and flame counters, so raising only those counters unlocks
	/// nothing until TotalKills is assigned again.
	/// </summary>
	public int TotalKills
	{ 
		get
		{
			return mTotalKills;
		}
		set
		{
			mTotalKills = value;
			// Runs after the field is stored, because the check reads mTotalKills rather than the
			// incoming value.
			CheckKillsAchievements();
		}
	}
	
	private int mKatanaTotalKills;
	/// <summary>
	/// Katana kill counter. NinjaStyle unlocks at 100 and NinjaMaster at 1000, but only when
	/// CheckKillsAchievements next runs, since this setter does not call it.
	/// </summary>
	public int KatanaTotalKills
	{ 
		get
		{
			return mKatanaTotalKills;
		}
		set
		{
			mKatanaTotalKills = value;
		}
	}
	
	private int mBatTotalKills;
	/// <summary>
	/// Bat kill counter behind BoneBasher, which needs 100. Like the other per-weapon counters, it
	/// is saved under its own key and checked only through the TotalKills setter.
	/// </summary>
	public int BatTotalKills
	{ 
		get
		{
			return mBatTotalKills;
		}
		set
		{
			mBatTotalKills = value;
		}
	}
	
	private int mFlameTotalKills;
	/// <summary>
	/// Flame kill counter behind RoastEm at 1000. UpdateKillsAchievements reports it as a
	/// percentage of that threshold.
	/// </summary>
	public int FlameTotalKills
	{ 
		get
		{
			return mFlameTotalKills;
		}
		set
		{
			mFlameTotalKills = value;
		}
	}
	
	/// <summary>
	/// Best campaign score per level, with ten entries created in Awake. Level indexes run 0 to 9,
	/// and anything else throws IndexOutOfRangeException.
	/// </summary>
	private int[] mCampaignHighscore;
	
	/// <summary>
	/// Keeps the maximum only: with 500 stored, a score of 500 leaves it and 501 replaces it.
	/// Unlike the survival version, it reports nothing back.
	/// </summary>
	public void SetCampaignHighscore(int level, int score)
	{
		if(score > mCampaignHighscore[level])
		{
			mCampaignHighscore[level] = score;
		}
	}
	
	/// <summary>
	/// Recomputed on each read by summing all ten bests. For example, 300 on level 0 and 200 on
	/// level 4 with the rest unplayed gives 500. ReportScores sends this sum as the campaign
	/// leaderboard value.
	/// </summary>
	public int CumulativeCampaignHighscore
	{ 
		get
		{
			int cumulative = 0;
			for(int i = 0; i < mCampaignHighscore.Length; i++)
			{
				cumulative += mCampaignHighscore[i];
			}
			return cumulative;
		}
	}
	
	/// <summary>
	/// Best survival score per level, in the same ten-slot layout. ReportScores maps slot i to the
	/// i-th survival leaderboard.
	/// </summary>
	private int[] mSurvivalHighscore;
	/// <summary>
	/// Returns true only when the record was beaten, so callers can tell a new best from a plain
	/// finish; a tie returns false.
	/// </summary>
	public bool SetSurvivalHighscore(int level, int score)
	{
		if(score > mSurvivalHighscore[level])
		{
			mSurvivalHighscore[level] = score;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Zero means no recorded score, which ReportScores uses to skip that leaderboard.
	/// </summary>
	public int GetSurvivalHighScore(int level)
	{
		return mSurvivalHighscore[level];
	}
	
	private int mPlayerStrengthLevel;
	/// <summary>
	/// Setting strength runs CheckStatsAchievements, which unlocks ManOfSteel when the level equals
	/// 10. Strength is also one of the stats CanBuyWeapon and GetWeightFactor read.
	/// </summary>
	public int PlayerStrengthLevel
	{ 
		get
		{
			return mPlayerStrengthLevel;
		}
		set
		{
			mPlayerStrengthLevel = value;
			CheckStatsAchievements();
		}
	}
	
	private int mPlayerStaminaLevel;
	/// <summary>
	/// Stamina drives PlayerMaxEnergy. The setter stores the value, checks BigHeart, and then
	/// notifies listeners, who read the new maximum when they run.
	/// </summary>
	public int PlayerStaminaLevel
	{ 
		get
		{
			return mPlayerStaminaLevel;
		}
		set
		{
			mPlayerStaminaLevel = value;
			CheckStatsAchievements();
			if(StaminaLevelCallbacks != null)
			{
				StaminaLevelCallbacks();
			}
		}
	}
	/// <summary>
	/// Multicast delegate: subscribers add with += and remove with -=. It is null while nobody is
	/// subscribed, which is why each invoke is guarded.
	/// </summary>
	public System.Action StaminaLevelCallbacks;
	
	private int mPlayerFirepowerLevel;
	/// <summary>
	/// The firepower setter has no side effects. The level matters only to purchase gating in
	/// CanBuyWeapon, IsStatsLocked and GetInsufficientStatsMessage.
	/// </summary>
	public int PlayerFirepowerLevel
	{ 
		get
		{
			return mPlayerFirepowerLevel;
		}
		set
		{
			mPlayerFirepowerLevel = value;
		}
	}
	
	private int mPlayerSpeedLevel;
	/// <summary>
	/// The speed setter notifies listeners but runs no achievement check.
	/// </summary>
	public int PlayerSpeedLevel
	{ 
		get
		{
			return mPlayerSpeedLevel;
		}
		set
		{
			mPlayerSpeedLevel = value;
			if(SpeedLevelCallbacks != null)
			{
				SpeedLevelCallbacks();
			}
		}
	}
	
	public System.Action SpeedLevelCallbacks;
	
	private int mPlayerLevel;
	private int mXPPointsAvailable;
	/// <summary>
	/// Unspent stat points. They count toward PlayerLevel, so moving one point into a stat leaves
	/// PlayerLevel unchanged.
	/// </summary>
	public int XPPointsAvailable
	{ 
		get
		{
			return mXPPointsAvailable;
		}
		set
		{
			mXPPointsAvailable = value;
			if(XPPointsAvailableChangedCallbacks != null)
			{
				XPPointsAvailableChangedCallbacks();
			}
		}
	}
	
	public System.Action XPPointsAvailableChangedCallbacks;
	
	/// <summary>
	/// Both energy values start at PlayerMaxEnergy in the default paths and are saved as PVE and
	/// PE. Nothing in this class clamps them to the maximum.
	/// </summary>
	private float mPlayerVariableEnergy;
	public float PlayerVariableEnergy
	{ 
		get
		{
			return mPlayerVariableEnergy;
		}
		
		set
		{
			mPlayerVariableEnergy = value;	
		}
	}
	
	private float mPlayerEnergy;
	public float PlayerEnergy
	{ 
		get
		{
			return mPlayerEnergy;
		}

		set
		{
			mPlayerEnergy = value;	
		}
	}
	/// <summary>
	/// Experience as a float, saved under PXP. No level-up logic in this class reads it.
	/// </summary>
	private float mPlayerXP;
	public float PlayerXP
	{ 
		get
		{
			return mPlayerXP;
		}
		set
		{
			mPlayerXP = value;	
		}
	}
	
	/// <summary>
	/// Derived, not stored: the four stat levels plus unspent points. Strength 3, stamina 2,
	/// firepower 1, speed 0 and 4 unspent points give 10.
	/// </summary>
	public int PlayerLevel
	{
		get
		{
			return (XPPointsAvailable + PlayerStaminaLevel + PlayerFirepowerLevel + PlayerSpeedLevel + PlayerStrengthLevel);
		}
	}
	
	/// <summary>
	/// Base 100 plus 20 per stamina level: stamina 0 gives 100 and stamina 10 gives 300.
	/// DefaultData reads it after zeroing stamina, so a new game starts both energies at 100.
	/// </summary>
	public int PlayerMaxEnergy
	{
		get
		{
			return (100 + (PlayerStaminaLevel * 20));
		}
	}
	
	private int mNumberOfCoins;
	/// <summary>
	/// Coin balance that CanBuyWeapon compares with weapon prices. The setter fires
	/// CoinsChangedCallbacks, while loads and defaults write the field directly and fire nothing.
	/// </summary>
	public int NumberOfCoins
	{ 
		get
		{
			return mNumberOfCoins;
		}
		set
		{
			mNumberOfCoins = value;	
			if(CoinsChangedCallbacks != null)
			{
				CoinsChangedCallbacks();
			}
		}
	}
	
	public System.Action CoinsChangedCallbacks;
	
	private WeaponName mWeaponBeingUsed;
	/// <summary>
	/// Weapon currently in hand. SetAmmoLevel routes this weapon through SetWeaponAmmo so its
	/// listener hears the change, and saves store it under WBU as the enum's int value.
	/// </summary>
	public WeaponName WeaponBeingUsed
	{
		get
		{
			return mWeaponBeingUsed;
		}
		
		set
		{
			mWeaponBeingUsed = value;
		}
	}
	
	/// <summary>
	/// Ordered loadout slots. WeaponName.Nada marks an empty slot, kept so that later slots hold
	/// their positions. Count includes those empty slots, and GetWeightFactor relies on that.
	/// </summary>
	private List<WeaponName> mEquippedWeapons;
	public WeaponName[] EquippedWeapons
	{
		get
		{
			// ToArray hands out a copy, so callers can read the loadout but must use EquipWeapon
			// and UnequipWeapon to change it and fire the callback.
			return mEquippedWeapons.ToArray();
		}
	}
	
	// This index is used when equipping a new weapon to inventory,
	// as a way of setting the weapon ICON to be replaced!
	public int CurrentlySelectedEquippedWeaponIndex;
	/// <summary>
	/// Fired after each loadout change. A positional equip that replaces a weapon fires it twice:
	/// once inside UnequipWeapon and once at its own end.
	/// </summary>
	public System.Action EquippedWeaponsChangedCallbacks;
	
	private bool mSoundOn;
	/// <summary>
	/// The sound, music, intro, auto weapon and cloud sync flags default to true for a new game.
	/// They are saved as 1 or 0 under SO, MO, SETPI, SETAW and SETCS.
	/// </summary>
	public bool SoundOn
	{
		get
		{
			return mSoundOn;
		}
		
		set
		{
			mSoundOn = value;
		}
	}
	
	private bool mMusicOn;
	public bool MusicOn
	{
		get
		{
			return mMusicOn;
		}
		
		set
		{
			mMusicOn = value;
		}
	}
	
	private bool mPlayIntro;
	public bool PlayIntro
	{
		get
		{
			return mPlayIntro;
		}
		
		set
		{
			mPlayIntro = value;
		}
	}
	
	private bool mAutoWeapon;
	public bool AutoWeapon
	{
		get
		{
			return mAutoWeapon;
		}
		
		set
		{
			mAutoWeapon = value;
		}
	}
	
	private bool mCloudSync;
	/// <summary>
	/// Read by SaveGame to decide whether to write the cloud copy, and by LoadGame to decide
	/// whether to compare local and cloud saves at all.
	/// </summary>
	public bool CloudSync
	{
		get
		{
			return mCloudSync;
		}
		
		set
		{
			mCloudSync = value;
		}
	}
	
	private string mLevelToLoad;
	/// <summary>
	/// Saved as LTL. Neither default method assigns it, so it stays null until set or loaded.
	/// </summary>
	public string LevelToLoad
	{
		get
		{
			return mLevelToLoad;
		}
		
		set
		{
			mLevelToLoad = value;
		}
	}
	
	private int mScore;
	/// <summary>
	/// Saved under SCO. Unlike the highscore tables, it is overwritten on each set.
	/// </summary>
	public int Score
	{
		get
		{
			return mScore;
		}
		
		set
		{
			mScore = value;
		}
	}
	
	private bool mPlayedTutorial;
	/// <summary>
	/// This and the next two properties are one-shot flags, reset to false by both default methods
	/// and saved as 1 or 0 under PT, SWDB and RAGW.
	/// </summary>
	public bool PlayedTutorial
	{
		get
		{
			return mPlayedTutorial;
		}
		
		set
		{
			mPlayedTutorial = value;
		}
	}
	
	private bool mShowedWarehouseDialogBox;
	public bool ShowedWarehouseDialogBox
	{
		get
		{
			return mShowedWarehouseDialogBox;
		}
		
		set
		{
			mShowedWarehouseDialogBox = value;
		}
	}
	
	private bool mRegisteredAtObtenix = false;
	public bool RegisteredAtObtenix
	{
		get
		{
			return mRegisteredAtObtenix;
		}
		
		set
		{
			mRegisteredAtObtenix = value;
		}
	}
	
	/// <summary>
	/// Appends the weapon as a new last slot and notifies. It does not look for an existing copy or
	/// an empty slot first, as the positional overload does.
	/// </summary>
	public void EquipWeapon(WeaponName weaponName)
	{
		mEquippedWeapons.Add(weaponName);
		
		if(EquippedWeaponsChangedCallbacks != null)
		{
			EquippedWeaponsChangedCallbacks();
		}
	}
	
	/// <summary>
	/// Puts a weapon into a specific slot. If the weapon is already equipped and the slot is taken,
	/// the two swap places. If the slot holds Nada, or lies past the end, the weapon moves there and
	/// its old slot becomes Nada. A position past the end pads with Nada first. For example,
	/// [Pistol] with position 3 gives [Pistol, Nada, Nada, X]. A new weapon replaces the slot's
	/// occupant through UnequipWeapon.
	/// </summary>
	public void EquipWeapon(WeaponName weaponName, int position)
	{
		// Moves a weapon already in the loadout: it keeps a single copy, and only its slot
		// changes.
		if(mEquippedWeapons.Contains(weaponName))
		{
			if(position < mEquippedWeapons.Count)
			{
				// Target slot empty: vacate the old slot and fill the new one. [Pistol, Nada, Bat]
				// with Bat to 1 gives [Pistol, Bat, Nada].
				if(mEquippedWeapons[position] == WeaponName.Nada)
				{
					mEquippedWeapons[mEquippedWeapons.IndexOf(weaponName)] = WeaponName.Nada;
					mEquippedWeapons[position] = weaponName;
				}
				else
				{
					// SWAP
					int origin = mEquippedWeapons.IndexOf(weaponName);
					// A swap keeps both weapons equipped: [Pistol, Shotgun, Bat] with Bat to 0
					// gives [Bat, Shotgun, Pistol]. Asking for the slot the weapon already holds
					// swaps it with itself and changes nothing.
					WeaponName destination = mEquippedWeapons[position];
					mEquippedWeapons[position] = weaponName;
					mEquippedWeapons[origin] = destination;
				}
			}
			else
			{
				// The old slot is blanked before padding, so the list only grows. [Pistol, Bat]
				// with Bat to 3 becomes [Pistol, Nada], then [Pistol, Nada, Nada], then [Pistol,
				// Nada, Nada, Bat].
				mEquippedWeapons[mEquippedWeapons.IndexOf(weaponName)] = WeaponName.Nada;
				// fill spaces with nada!
				for(int i = mEquippedWeapons.Count; i < position; i++)
				{
					mEquippedWeapons.Add(WeaponName.Nada);	
				}
				
				mEquippedWeapons.Add(weaponName);
			}
		}
		else
		{
			if(position < mEquippedWeapons.Count)
			{
				// UnequipWeapon removes the occupant outright when it sits in the last slot and
				// blanks it to Nada elsewhere. It does nothing when the occupant is Nada or the
				// only real weapon. The two branches below cover these outcomes.
				UnequipWeapon(mEquippedWeapons[position]);
				
				// The occupant was in the last slot and was removed, shrinking the list. [Pistol,
				// Shotgun] with Axe at 1 drops Shotgun to leave [Pistol], then appends Axe for
				// [Pistol, Axe].
				if(position == mEquippedWeapons.Count)
				{
					mEquippedWeapons.Add(weaponName);
				}
				else
				{
					// The slot still exists. It holds Nada after a blanking, or the old weapon if
					// UnequipWeapon declined. [Pistol, Nada] with Axe at 0 leaves Pistol in place,
					// since it is the only real weapon, and this write then sets slot 0 to Axe,
					// giving [Axe, Nada].
					mEquippedWeapons[position] = weaponName;
				}
			}
			else
			{
				// fill spaces with nada!
				for(int i = mEquippedWeapons.Count; i < position; i++)
				{
					// A new weapon placed past the end: pad with Nada up to the index, then
					// append. [Pistol] with Axe at 2 gives [Pistol, Nada, Axe].
					mEquippedWeapons.Add(WeaponName.Nada);	
				}
				
				mEquippedWeapons.Add(weaponName);
			}
		}
		
		// Runs after all list edits of this call. In the replace path, listeners have also seen
		// UnequipWeapon's intermediate state, where the slot is blank or removed.
		if(EquippedWeaponsChangedCallbacks != null)
		{
			EquippedWeaponsChangedCallbacks();
		}
	}
	
	public void UnequipWeapon(WeaponName weaponName)
	{
		// Nada is an empty slot, not a weapon, so nothing changes and no callback fires.
		if(weaponName == WeaponName.Nada)
		{
			return;
		}
		
		// Amount of weapons (exluding NADA)
		int numberOfWeapons = 0;
		// Counts real weapons and skips empty slots: [Pistol, Nada, Bat] counts 2.
		for(int i = 0; i < mEquippedWeapons.Count; i++)
		{
			if(mEquippedWeapons[i] != WeaponName.Nada)
			{
				numberOfWeapons++;
			}
		}
		
		// With one real weapon left, the call returns before the callback, leaving the loadout and
		// the listeners untouched.
		if(numberOfWeapons == 1)								// We cannot let the player have no weapons
		{
			return;
		}
		
		// replace the object with nada!
		WeaponName defaultWeaponName = WeaponName.Nada;
		
		if(mEquippedWeapons.Contains(weaponName))
		{
			// A weapon in the last slot is removed so no empty slot trails the list. Elsewhere it
			// becomes Nada so the weapons after it keep their positions. From [Pistol, Shotgun,
			// Bat], removing Bat gives [Pistol, Shotgun], and removing Shotgun gives [Pistol,
			// Nada, Bat].
			if(mEquippedWeapons.IndexOf(weaponName) == mEquippedWeapons.Count - 1)
			{
				mEquippedWeapons.Remove(weaponName);
			}
			else
			{
				mEquippedWeapons[mEquippedWeapons.IndexOf(weaponName)] = defaultWeaponName;
			}
		}
		
		// Fires once the count check has passed, even when the weapon was not in the loadout and
		// nothing changed.
		if(EquippedWeaponsChangedCallbacks != null)
		{
			EquippedWeaponsChangedCallbacks();
		}
	}
	
	private int mMaxLevelUnlocked;
	/// <summary>
	/// Highest unlocked level, saved as MLU. LoadGame uses it as the second measure between local
	/// and cloud saves.
	/// </summary>
	public int MaxLevelUnlocked
	{
		get
		{
			return mMaxLevelUnlocked;
		}
		
		set
		{
			mMaxLevelUnlocked = value;
		}
	}
	
	private int mLastLevelPlayed;
	/// <summary>
	/// LastLevelPlayed, LastSubLevelPlayed, StartMainMenuInMap and LastCheckPoint are plain values.
	/// The default methods reset them to 0 or false, and they are saved under LLP, LSLP, SMMM and
	/// LCHP.
	/// </summary>
	public int LastLevelPlayed
	{
		get
		{
			return mLastLevelPlayed;
		}
		
		set
		{
			mLastLevelPlayed = value;
		}
	}
	
	private int mLastSubLevelPlayed;
	public int LastSubLevelPlayed
	{
		get
		{
			return mLastSubLevelPlayed;
		}
		
		set
		{
			mLastSubLevelPlayed = value;
		}
	}
	
	private bool mStartMainMenuInMap;
	public bool StartMainMenuInMap
	{
		get
		{
			return mStartMainMenuInMap;
		}
		
		set
		{
			mStartMainMenuInMap = value;
		}
	}
	
	private int mLastCheckPoint;
	public int LastCheckPoint
	{
		get
		{
			return mLastCheckPoint;
		}
		
		set
		{
			mLastCheckPoint = value;
		}
	}
	
	/// <summary>
	/// Weapon catalogue, filled by StaticData with 17 entries and no Nada entry, so indexing it
	/// with Nada throws KeyNotFoundException. Owned, CurrentLevel and CurrentAmmo are the per-save
	/// parts. The rest is static data in five-entry arrays read at CurrentLevel - 1.
	/// </summary>
	private Dictionary<WeaponName, InventoryWeapon> mWeaponInventory;
	public System.Action WeaponInventoryChanged;
	
	/// <summary>
	/// Signature for ammo listeners: it receives the ammo value after SetWeaponAmmo has stored and
	/// clamped it.
	/// </summary>
	public delegate void AmmoLevelChange(int ammo);
	
	/// <summary>
	/// One slot per WeaponName member, indexed by the enum's int value. SetWeaponAmmo uses its
	/// length as the bounds test for a weapon value.
	/// </summary>
	private int[] mWeaponsLevel;
	/// <summary>
	/// SetWeaponAmmo calls this directly, without a null test, when notifyListeners is true, so a
	/// listener must be assigned before such calls.
	/// </summary>
	public AmmoLevelChange AmmoLevelListener;
	/// <summary>
	/// Display names for the ten levels, filled at the end of StaticData. Indexes 3, 5 and 7 share
	/// the same name.
	/// </summary>
	private string[] mLevelsNames;
	
	/// <summary>
	/// Takes an index from 0 to 9; any other value throws IndexOutOfRangeException.
	/// </summary>
	public string GetLevelName(int i)
	{
		return mLevelsNames[i];
	}
	
	/// <summary>
	/// Serializable so Unity can show and store the pair in the inspector.
	/// </summary>
	[System.Serializable]
	public class WeaponNameToIcon
	{
		public WeaponName Weapon;
		public string Icon;
	}
	
	/// <summary>
	/// Built in Awake from every WeaponName member. A weapon maps to its enum name plus " icon", so
	/// Shotgun maps to "Shotgun icon", and Nada maps to "Weapon slot".
	/// </summary>
	private Dictionary<WeaponName, string> mWeaponNameToWeaponIconString;
	/// <summary>
	/// Same scheme with " ammo icon" but no Nada key, so GetAmmoIconString(Nada) throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<WeaponName, string> mWeaponNameToAmmoIconString;
	
	/// <summary>
	/// Set by the authentication callback. While it is false, the two Show methods start
	/// authentication instead of opening the platform UI.
	/// </summary>
	private bool mGamecenterAuthenticated = false;
	
	/// <summary>
	/// Callback for Social.localUser.Authenticate. It records the result, then loads the platform's
	/// achievement list whatever that result was.
	/// </summary>
	private void ProcessAuthentication (bool success) {
		print("Authenticated");
		
		mGamecenterAuthenticated = success;
		
		Social.LoadAchievements(ProcessLoadedAchievements);
    }
	
	/// <summary>
	/// Re-sends locally earned achievements that the platform does not list. For each true flag it
	/// searches the returned array by id and reports 100 percent when no match turns up. An empty
	/// array skips the whole pass.
	/// </summary>
	void ProcessLoadedAchievements (IAchievement[] achievements) {  
		if (achievements.Length > 0) {
			// The same test repeats for each flag below; a false flag is left to the live checks.
			if(FirstKill)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "FirstKill") == null)
				{
					EarnAchievement("grp.FirstKill", 100);
				}
			}
			
			if(VampBeater)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "VampBeater") == null)
				{
					EarnAchievement("grp.VampBeater", 100);
				}
			}
			
			if(VampSlayer)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "VampSlayer") == null)
				{
					EarnAchievement("grp.VampSlayer", 100);
				}
			}
			
			if(NinjaStyle)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "NinjaStyle") == null)
				{
					EarnAchievement("grp.NinjaStyle", 100);
				}
			}
			
			if(NinjaMaster)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "NinjaMaster") == null)
				{
					EarnAchievement("grp.NinjaMaster", 100);
				}
			}
			
			if(BoneBasher)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "BoneBasher") == null)
				{
					EarnAchievement("grp.BoneBasher", 100);
				}
			}
			
			if(RoastEm)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "RoastEm") == null)
				{
					EarnAchievement("grp.RoastEm", 100);
				}
			}
			
			if(Zen)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "Zen") == null)
				{
					EarnAchievement("grp.Zen", 100);
				}
			}
			
			if(Flow)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "Flow") == null)
				{
					EarnAchievement("grp.Flow", 100);
				}
			}
			
			if(BigHeart)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "BigHeart") == null)
				{
					EarnAchievement("grp.BigHeart", 100);
				}
			}
			
			if(ManOfSteel)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "ManOfSteel") == null)
				{
					EarnAchievement("grp.ManOfSteel", 100);
				}
			}
			
			if(FiveMinuteStint)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "FiveMinuteStint") == null)
				{
					EarnAchievement("grp.FiveMinuteStint", 100);
				}
			}
			
			if(MrsSullivan)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "MrsSullivan") == null)
				{
					EarnAchievement("grp.MrsSullivan", 100);
				}
			}
			
			if(MVA)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "MVA") == null)
				{
					EarnAchievement("grp.MVA", 100);
				}
			}
			
			if(PuttingTrashOut)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "PuttingTrashOut") == null)
				{
					EarnAchievement("grp.PuttingTrashOut", 100);
				}
			}
			
			if(SavedTheWorld)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "SavedTheWorld") == null)
				{
					EarnAchievement("grp.SavedTheWorld", 100);
				}
			}
			
			if(Overtime)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "Overtime") == null)
				{
					EarnAchievement("grp.Overtime", 100);
				}
			}
			
			if(JustInTime)
			{
				// get achievement and set it
				if(System.Array.Find(achievements, element => element.id == "JustInTime") == null)
				{
					EarnAchievement("grp.JustInTime", 100);
				}
			}
		}
	}
	
	/// <summary>
	/// Each threshold is tested on its own, so one call can unlock several: TotalKills going from 0
	/// to 1200 sets FirstKill and VampBeater together. The flag is set before reporting, and the
	/// !flag tests keep later calls from reporting it again.
	/// </summary>
	public void CheckKillsAchievements()
	{
		// 1
		if(mTotalKills >= 1 && !FirstKill)
		{
			FirstKill = true;
			// user first blood!
			EarnAchievement("grp.FirstKill", 100);
		}
		// 2
		if(mTotalKills >= 1000 && !VampBeater)
		{
			VampBeater = true;
			EarnAchievement("grp.VampBeater", 100);
		}
		// 3
		
		if(mTotalKills >= 5000 && !VampSlayer)
		{
			VampSlayer = true;
			EarnAchievement("grp.VampSlayer", 100);
		}
		// 4
		if(mKatanaTotalKills >= 100 && !NinjaStyle)
		{
			// The katana tiers read the katana counter, not the total. Both tiers can unlock in
			// one call if the counter jumps past 1000.
			NinjaStyle = true;
			EarnAchievement("grp.NinjaStyle", 100);
		}
		
		// 5
		if(mKatanaTotalKills >= 1000 && !NinjaMaster)
		{
			NinjaMaster = true;
			EarnAchievement("grp.NinjaMaster", 100);
		}
		
		// 6
		if(mBatTotalKills >= 100 && !BoneBasher)
		{
			BoneBasher = true;
			EarnAchievement("grp.BoneBasher", 100);
		}
		
		// 7
		
		if(mFlameTotalKills >= 1000 && !RoastEm)
		{
			RoastEm = true;
			EarnAchievement("grp.RoastEm", 100);
		}
	}
	
	/// <summary>
	/// Reports partial progress, as a percentage of the threshold, for kill achievements not yet
	/// unlocked. 250 total kills give 25 for VampBeater (threshold 1000) and 5 for VampSlayer
	/// (threshold 5000). FirstKill has no partial step.
	/// </summary>
	public void UpdateKillsAchievements()
	{
		// 1
		if(!VampBeater)
		{
			// The d suffix makes the division double. With integer division, 250/1000 would be 0
			// and no progress would show.
			EarnAchievement("grp.VampBeater", (mTotalKills/1000d) * 100);
		}
		// 2
		if(!VampSlayer)
		{
			EarnAchievement("grp.VampSlayer", (mTotalKills/5000d) * 100);
		}
		// 3
		if(!NinjaStyle)
		{
			EarnAchievement("grp.NinjaStyle", (mKatanaTotalKills/100d) * 100);
		}
		
		// 4
		if(!NinjaMaster)
		{
			EarnAchievement("grp.NinjaMaster", (mKatanaTotalKills/1000d) * 100);
		}
		
		// 5
		if(!BoneBasher)
		{
			EarnAchievement("grp.BoneBasher", (mBatTotalKills/100d) * 100);
		}
		
		// 6
		
		if(!RoastEm)
		{
			EarnAchievement("grp.RoastEm", (mFlameTotalKills/1000d) * 100);
		}
	}
	
	/// <summary>
	/// The thresholds 20 and 50 are tested independently, so a multiplier of 55 unlocks Zen and
	/// Flow in one call. Reaching 20 again reports nothing, because the flag is already set.
	/// </summary>
	public void CheckMultiplierAchievements(int multiplier)
	{
		if(multiplier >= 20 && !Zen)
		{
			Zen = true;
			EarnAchievement("grp.Zen", 100);
		}
		
		if(multiplier >= 50 && !Flow)
		{
			Flow = true;
			EarnAchievement("grp.Flow", 100);
		}
	}
	
	/// <summary>
	/// Runs from both stat setters and tests both stats each time. The test is equality with 10, so
	/// the unlock fires on the assignment that makes a level exactly 10.
	/// </summary>
	public void CheckStatsAchievements()
	{
		if(mPlayerStaminaLevel == 10 && !BigHeart)
		{
			BigHeart = true;
			EarnAchievement("grp.BigHeart", 100);
		}
		if(mPlayerStrengthLevel == 10 && !ManOfSteel)
		{
			ManOfSteel = true;
			EarnAchievement("grp.ManOfSteel", 100);
		}
	}
	
	/// <summary>
	/// Builds a platform achievement object, sets its id and percentage (100 marks it complete),
	/// and sends it. ReportProgress runs asynchronously and its result only goes to the log, so
	/// callers get no failure signal and the flags stay set either way.
	/// </summary>
	public void EarnAchievement(string id, double percentage)
	{
        IAchievement achievement = Social.CreateAchievement();
        achievement.id = id;
        achievement.percentCompleted = percentage;
        achievement.ReportProgress(result =>
			{
				if (result) 
				{
					Debug.Log("Successfully reported achievement");
				}
				else
				{
					Debug.Log("Failed to report achievement");
				}
			});    
	}
	
	/// <summary>
	/// Asynchronous like EarnAchievement; success or failure only reaches the log.
	/// </summary>
	private void ReportScore(string id, int scoreToReport)
	{
        Social.ReportScore(scoreToReport, id, result =>
			{
				if (result) 
				{
					Debug.Log("Successfully reported score");
				}
				else
				{
					Debug.Log("Failed to report score");
				}
			});    
	}
	
	/// <summary>
	/// Sends the three running totals, then one survival leaderboard for each level that has a
	/// nonzero best.
	/// </summary>
	public void ReportScores()
	{
		ReportScore("grp.TotalPointsInGame", Instance.TotalPoints);
		ReportScore("grp.TotalVampiresKilled", Instance.TotalKills);
		ReportScore("grp.CampaignHighScore", Instance.CumulativeCampaignHighscore);
		// Slot i of this array goes with survival level i, so the ten names must stay in level
		// order and in step with the ten slots of mSurvivalHighscore.
		string[] leaderboards = new string[]{
			"grp.SuburbiaSurvivalHighScore", "grp.DowntownSurvivalHighScore", 
			"grp.VamptasiaSurvivalHighScore", "grp.SubwayFinancialSurvivalHighScore", 
			"grp.VampStreetSurvivalHighScore", "grp.SubwayJunkyardSurvivalHighScore", 
			"grp.JunkyardSurvivalHighScore", "grp.SubwayCemiterySurvivalHighScore", 
			"grp.CemiterySurvivalHighScore", "grp.CastleSurvivalHighScore"};
		
		for(int i = 0; i < leaderboards.Length; i++)
		{
			if(Instance.GetSurvivalHighScore(i) != 0)
			{
				ReportScore(leaderboards[i], Instance.GetSurvivalHighScore(i));
			}
		}
	}
	
	/// <summary>
	/// Not yet authenticated: start authentication instead. The UI does not open when
	/// authentication succeeds, so the player has to ask again.
	/// </summary>
	public void ShowAchievements()
	{
		if(mGamecenterAuthenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			Social.localUser.Authenticate (ProcessAuthentication);
		}
	}
	
	/// <summary>
	/// Same pattern for leaderboards.
	/// </summary>
	public void ShowLeaderboards()
	{
		if(mGamecenterAuthenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			Social.localUser.Authenticate (ProcessAuthentication);
		}
	}
	
	void OnEnable ()
	{
	}

	/// <summary>
	/// Order matters here. The key arrays are set before HasSaveGame first touches either store.
	/// Containers are created before DefaultData or StaticData fill them. StaticData runs before
	/// LoadGame because the loaders index mWeaponInventory by saved weapon names.
	/// </summary>
	void Awake() 
	{
		// Each storage helper gets a 30-entry key array before its first use in this method.
		EncryptedPlayerPrefs.keys = new string[30];
		EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_00";
		EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_01";
		EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_02";
		EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_03";
		EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_04";
		
		EncryptedPlayerPrefs.keys[5] = "KEY_PLACEHOLDER_05";
		EncryptedPlayerPrefs.keys[6] = "KEY_PLACEHOLDER_06";
		EncryptedPlayerPrefs.keys[7] = "KEY_PLACEHOLDER_07";
		EncryptedPlayerPrefs.keys[8] = "KEY_PLACEHOLDER_08";
		EncryptedPlayerPrefs.keys[9] = "KEY_PLACEHOLDER_09";
		
		EncryptedPlayerPrefs.keys[10] = "KEY_PLACEHOLDER_10";
		EncryptedPlayerPrefs.keys[11] = "KEY_PLACEHOLDER_11";
		EncryptedPlayerPrefs.keys[12] = "KEY_PLACEHOLDER_12";
		EncryptedPlayerPrefs.keys[13] = "KEY_PLACEHOLDER_13";
		EncryptedPlayerPrefs.keys[14] = "KEY_PLACEHOLDER_14";
		
		EncryptedPlayerPrefs.keys[15] = "KEY_PLACEHOLDER_15";
		EncryptedPlayerPrefs.keys[16] = "KEY_PLACEHOLDER_16";
		EncryptedPlayerPrefs.keys[17] = "KEY_PLACEHOLDER_17";
		EncryptedPlayerPrefs.keys[18] = "KEY_PLACEHOLDER_18";
		EncryptedPlayerPrefs.keys[19] = "KEY_PLACEHOLDER_19";
		
		EncryptedPlayerPrefs.keys[20] = "KEY_PLACEHOLDER_20";
		EncryptedPlayerPrefs.keys[21] = "KEY_PLACEHOLDER_21";
		EncryptedPlayerPrefs.keys[22] = "KEY_PLACEHOLDER_22";
		EncryptedPlayerPrefs.keys[23] = "KEY_PLACEHOLDER_23";
		EncryptedPlayerPrefs.keys[24] = "KEY_PLACEHOLDER_24";
		
		EncryptedPlayerPrefs.keys[25] = "KEY_PLACEHOLDER_25";
		EncryptedPlayerPrefs.keys[26] = "KEY_PLACEHOLDER_26";
		EncryptedPlayerPrefs.keys[27] = "KEY_PLACEHOLDER_27";
		EncryptedPlayerPrefs.keys[28] = "KEY_PLACEHOLDER_28";
		EncryptedPlayerPrefs.keys[29] = "KEY_PLACEHOLDER_29";
		
		// The cloud helper gets its own 30-entry array, assigned the same way.
		EncryptedPlayerPrefsCloud.keys = new string[30];
		EncryptedPlayerPrefsCloud.keys[0] = "KEY_PLACEHOLDER_00";
		EncryptedPlayerPrefsCloud.keys[1] = "KEY_PLACEHOLDER_01";
		EncryptedPlayerPrefsCloud.keys[2] = "KEY_PLACEHOLDER_02";
		EncryptedPlayerPrefsCloud.keys[3] = "KEY_PLACEHOLDER_03";
		EncryptedPlayerPrefsCloud.keys[4] = "KEY_PLACEHOLDER_04";
		
		EncryptedPlayerPrefsCloud.keys[5] = "KEY_PLACEHOLDER_05";
		EncryptedPlayerPrefsCloud.keys[6] = "KEY_PLACEHOLDER_06";
		EncryptedPlayerPrefsCloud.keys[7] = "KEY_PLACEHOLDER_07";
		EncryptedPlayerPrefsCloud.keys[8] = "KEY_PLACEHOLDER_08";
		EncryptedPlayerPrefsCloud.keys[9] = "KEY_PLACEHOLDER_09";
		
		EncryptedPlayerPrefsCloud.keys[10] = "KEY_PLACEHOLDER_10";
		EncryptedPlayerPrefsCloud.keys[11] = "KEY_PLACEHOLDER_11";
		EncryptedPlayerPrefsCloud.keys[12] = "KEY_PLACEHOLDER_12";
		EncryptedPlayerPrefsCloud.keys[13] = "KEY_PLACEHOLDER_13";
		EncryptedPlayerPrefsCloud.keys[14] = "KEY_PLACEHOLDER_14";
		
		EncryptedPlayerPrefsCloud.keys[15] = "KEY_PLACEHOLDER_15";
		EncryptedPlayerPrefsCloud.keys[16] = "KEY_PLACEHOLDER_16";
		EncryptedPlayerPrefsCloud.keys[17] = "KEY_PLACEHOLDER_17";
		EncryptedPlayerPrefsCloud.keys[18] = "KEY_PLACEHOLDER_18";
		EncryptedPlayerPrefsCloud.keys[19] = "KEY_PLACEHOLDER_19";
		
		EncryptedPlayerPrefsCloud.keys[20] = "KEY_PLACEHOLDER_20";
		EncryptedPlayerPrefsCloud.keys[21] = "KEY_PLACEHOLDER_21";
		EncryptedPlayerPrefsCloud.keys[22] = "KEY_PLACEHOLDER_22";
		EncryptedPlayerPrefsCloud.keys[23] = "KEY_PLACEHOLDER_23";
		EncryptedPlayerPrefsCloud.keys[24] = "KEY_PLACEHOLDER_24";
		
		EncryptedPlayerPrefsCloud.keys[25] = "KEY_PLACEHOLDER_25";
		EncryptedPlayerPrefsCloud.keys[26] = "KEY_PLACEHOLDER_26";
		EncryptedPlayerPrefsCloud.keys[27] = "KEY_PLACEHOLDER_27";
		EncryptedPlayerPrefsCloud.keys[28] = "KEY_PLACEHOLDER_28";
		EncryptedPlayerPrefsCloud.keys[29] = "KEY_PLACEHOLDER_29";
		
		// Enum.GetValues lists every WeaponName member, Nada included, so both icon tables and
		// mWeaponsLevel cover the whole enum.
		WeaponName[] weaponNames = (WeaponName[])System.Enum.GetValues(typeof(WeaponName));
		
		mWeaponNameToWeaponIconString = new Dictionary<WeaponName, string>();
		for(int i = 0; i < weaponNames.Length; i++)
		{
			if(weaponNames[i] != WeaponName.Nada)
			{
				// Concatenating an enum value yields its member name, so Pistol becomes "Pistol
				// icon".
				mWeaponNameToWeaponIconString.Add(weaponNames[i], weaponNames[i] + " icon");
			}
			else
			{
				mWeaponNameToWeaponIconString.Add(weaponNames[i], "Weapon slot");
			}
		}
		
		mWeaponNameToAmmoIconString = new Dictionary<WeaponName, string>();
		for(int i = 0; i < weaponNames.Length; i++)
		{
			// Nada is left out of the ammo table.
			if(weaponNames[i] != WeaponName.Nada)
			{
				mWeaponNameToAmmoIconString.Add(weaponNames[i], weaponNames[i] + " ammo icon");
			}
		}
			
		// The length equals the member count, which the (int)weapon < Length tests rely on.
		int totalWeapons = weaponNames.Length;
		mWeaponsLevel = new int[totalWeapons];
		
		// New containers are created on each run. DeleteAll calls Awake again, so it starts from
		// an empty loadout and catalogue rather than adding to the old ones. Dictionary.Add in
		// StaticData would otherwise throw on the repeated keys.
		mEquippedWeapons = new List<WeaponName>();
		mWeaponInventory = new Dictionary<WeaponName, InventoryWeapon>();
		
		//Global here
		mCampaignHighscore = new int[10];
		// Both highscore tables have ten slots, matching the fixed 10 in the save and load loops
		// and the ten survival leaderboards.
		mSurvivalHighscore = new int[10];
		// No Version key in either store: start a new game. DefaultData calls StaticData itself
		// and then marks the starter weapons owned.
		if(!HasSaveGame())
		{
			DefaultData();
		}
		else
		{
			// A save exists. First seed every field with defaults so keys missing from the save
			// keep a usable value, then build the catalogue, then let LoadGame overwrite what the
			// save holds. The default loadout added here is replaced only if the save has a NEW
			// key.
			DefaultDataFields();
			StaticData();
			LoadGame();
		}
		
		// make gamecenter banner show
		UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		
		// autlogin on awake
		Social.localUser.Authenticate (ProcessAuthentication);
	}	
	
	/// <summary>
	/// Snapshot of current ammo for each filled slot, meant to be handed back to SetAmmoLevel.
	/// Dictionary.Add throws on a duplicate, so a weapon listed in two slots makes this throw.
	/// </summary>
	public Dictionary<WeaponName, int> GetWeaponToAmmoDictionary()
	{
		Dictionary<WeaponName, int> weapons = new Dictionary<WeaponName, int>();
		
		foreach(WeaponName name in mEquippedWeapons)
		{
			if(name != WeaponName.Nada)
			{
				weapons.Add(name, mWeaponInventory[name].CurrentAmmo);
			}
		}
		
		return weapons;
	}
	
	/// <summary>
	/// Restores ammo from a snapshot. The map needs an entry for every filled slot, or its indexer
	/// throws. The weapon in hand goes through SetWeaponAmmo, which clamps and notifies; the rest
	/// are written as given.
	/// </summary>
	public void SetAmmoLevel(Dictionary<WeaponName, int> dic)
	{
		foreach(WeaponName name in mEquippedWeapons)
		{
			if(name != WeaponName.Nada)
			{
				if(name == WeaponBeingUsed)
				{
					SetWeaponAmmo(name, dic[name]);
				}
				else
				{
					mWeaponInventory[name].CurrentAmmo = dic[name];
				}
			}
		}
	}
	
	/// <summary>
	/// Any WeaponName member works here; Nada gives "Weapon slot".
	/// </summary>
	public string GetWeaponIconString(WeaponName name)
	{
		return mWeaponNameToWeaponIconString[name];
	}
	
	public string GetAmmoIconString(WeaponName name)
	{
		return mWeaponNameToAmmoIconString[name];
	}
	
	/// <summary>
	/// Returns -1 for a value outside the table instead of throwing.
	/// </summary>
	private int GetWeaponLevel(WeaponName weapon)
	{
		if((int)weapon < mWeaponsLevel.Length)
		{
			return mWeaponsLevel[(int)weapon];
		}
		
		return -1;
	}
	
	/// <summary>
	/// Only raises the level: with 3 stored, level 2 is ignored and level 4 replaces it.
	/// </summary>
	private void SetWeaponLevel(WeaponName weapon, int level)
	{
		if((int)weapon < mWeaponsLevel.Length && level > mWeaponsLevel[(int)weapon])
		{
			mWeaponsLevel[(int)weapon] = level;
		}
	}
	
	/// <summary>
	/// Stores ammo capped at the maximum for the weapon's current level and tells the listener the
	/// stored value. A level 3 Shotgun (maximum 60) asked for 75 stores and reports 60; asked for
	/// 40, it stores 40. Only the upper bound is enforced.
	/// </summary>
	public void SetWeaponAmmo(WeaponName weapon, int ammo, bool notifyListeners = true)
	{
		if((int)weapon < mWeaponsLevel.Length)
		{
			// Melee entries get no MaxAmountOfAmmo in StaticData. When the array is null, the call
			// does nothing, not even notify.
			if(mWeaponInventory[weapon].MaxAmountOfAmmo != null)
			{
				// CurrentLevel must be 1 to 5 here, because the array has five entries read at
				// CurrentLevel - 1.
				if(ammo > mWeaponInventory[weapon].MaxAmountOfAmmo[mWeaponInventory[weapon].CurrentLevel-1])
				{
					mWeaponInventory[weapon].CurrentAmmo = mWeaponInventory[weapon].MaxAmountOfAmmo[mWeaponInventory[weapon].CurrentLevel-1];
					if(notifyListeners)
					{
						AmmoLevelListener(mWeaponInventory[weapon].CurrentAmmo);
					}
				}
				else
				{
					mWeaponInventory[weapon].CurrentAmmo = ammo;
					if(notifyListeners)
					{
						AmmoLevelListener(ammo);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// All four conditions must hold: coins against Price indexed by CurrentLevel itself, and each
	/// stat at or above its requirement. An Axe at level 2 checks Price[2], which is 900 coins,
	/// plus strength 3 and speed 2.
	/// </summary>
	private bool CanBuyWeapon(InventoryWeapon inventoryWeapon)
	{
		if(mNumberOfCoins >= inventoryWeapon.Price[inventoryWeapon.CurrentLevel] &&
			mPlayerStrengthLevel >= inventoryWeapon.RequiredStrength &&
			mPlayerFirepowerLevel >= inventoryWeapon.RequiredFirepower &&
			mPlayerSpeedLevel >= inventoryWeapon.RequiredSpeed)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds a sentence listing each unmet stat, wrapping the required number in bracketed colour
	/// codes followed by [FFFFFF]. It stores the sentence on the weapon and also returns it.
	/// Strength 1 against 3 and speed 0 against 2 give "You need strength of level
	/// [FF0000]3[FFFFFF] or more,  and speed of level [00AAFF]2[FFFFFF] or more to be able to buy
	/// this weapon."
	/// </summary>
	public string GetInsufficientStatsMessage(WeaponName weaponName)
	{
		InventoryWeapon weapon = mWeaponInventory[weaponName];
		weapon.InsufficientStats = "You need";
		bool needExtraTags = false;
		
		if(mPlayerStrengthLevel < weapon.RequiredStrength)
		{
			// needExtraTags records that an earlier clause was written, so the speed clause gets a
			// joining " and ".
			needExtraTags = true;
			weapon.InsufficientStats += " strength of level [FF0000]" + weapon.RequiredStrength + "[FFFFFF] or more, ";
		}
		
		if(mPlayerFirepowerLevel < weapon.RequiredFirepower)
		{
			needExtraTags = true;
			weapon.InsufficientStats += "firepower of level [FFFF00]" + weapon.RequiredFirepower + "[FFFFFF] or more";
		}
		
		if(mPlayerSpeedLevel < weapon.RequiredSpeed)
		{
			if(needExtraTags)
			{
				weapon.InsufficientStats += " and ";
			}
			
			weapon.InsufficientStats += "speed of level [00AAFF]" + weapon.RequiredSpeed + "[FFFFFF] or more to be able to buy this weapon.";
		}
		return weapon.InsufficientStats;
	}
	
	/// <summary>
	/// Sets up a fresh game. It writes fields directly, so no setter callbacks or achievement
	/// checks run. StaticData must come before the inventory lines. The starter weapons Pistol,
	/// Shotgun and Bat become owned, with the two firearms filled to their level-1 maximum: 100 for
	/// Pistol and 50 for Shotgun.
	/// </summary>
	private void DefaultData()
	{
		mPlayerStrengthLevel = 0;
		mPlayerFirepowerLevel = 0;
		mPlayerSpeedLevel = 0;
		mPlayerStaminaLevel = 0;
		mXPPointsAvailable = 0;
		mPlayerXP = 0;
		mNumberOfCoins = 0;
		mLastLevelPlayed = 0;
		mLastSubLevelPlayed = 0;
		mStartMainMenuInMap = false;
		mLastCheckPoint = 0;
		
		// Stamina was just set to 0, so both energies become 100.
		mPlayerEnergy = mPlayerVariableEnergy = PlayerMaxEnergy;
		
		mPlayedTutorial = false;
		mShowedWarehouseDialogBox = false;
		
		mRegisteredAtObtenix = false;
		
		// Awake created the list empty just before, so the loadout becomes [Pistol, Shotgun, Bat].
		mEquippedWeapons.Add(WeaponName.Pistol);
		mEquippedWeapons.Add(WeaponName.Shotgun);
		mEquippedWeapons.Add(WeaponName.Bat);
		mWeaponBeingUsed = WeaponName.Shotgun;
		
		// The catalogue has to exist before the owned flags below are set on its entries.
		StaticData();
		mWeaponInventory[WeaponName.Bat].Owned = true;
		mWeaponInventory[WeaponName.Pistol].Owned = true;
		// MaxAmountOfAmmo[0] is the cap at level 1, the level StaticData gives every weapon.
		mWeaponInventory[WeaponName.Pistol].CurrentAmmo = mWeaponInventory[WeaponName.Pistol].MaxAmountOfAmmo[0];
		mWeaponInventory[WeaponName.Shotgun].Owned = true;
		mWeaponInventory[WeaponName.Shotgun].CurrentAmmo = mWeaponInventory[WeaponName.Shotgun].MaxAmountOfAmmo[0];
		// Goes through the setter, which only stores the value.
		WeaponBeingUsed = WeaponName.Shotgun;
		
		mMaxLevelUnlocked = 0;
		
		mSoundOn = mMusicOn = true;
		mPlayIntro = mAutoWeapon = mCloudSync = true;
		
		FirstKill = false;
		VampBeater = false;
		VampSlayer = false;
		NinjaStyle = false;
		NinjaMaster = false;
		BoneBasher = false;
		RoastEm = false;
		Zen = false;
		Flow = false;
		BigHeart = false;
		ManOfSteel = false;
		FiveMinuteStint = false;
		MrsSullivan = false;
		MVA = false;
		PuttingTrashOut = false;
		SavedTheWorld = false;
		Overtime = false;
		JustInTime = false;
	}
	
	/// <summary>
	/// Same defaults as DefaultData, but it neither builds the catalogue nor marks weapons owned.
	/// Awake calls it before StaticData and LoadGame, so anything the save lacks keeps these
	/// values.
	/// </summary>
	private void DefaultDataFields()
	{
		mPlayerStrengthLevel = 0;
		mPlayerFirepowerLevel = 0;
		mPlayerSpeedLevel = 0;
		mPlayerStaminaLevel = 0;
		mXPPointsAvailable = 0;
		mPlayerXP = 0;
		mNumberOfCoins = 0;
		mLastLevelPlayed = 0;
		mLastSubLevelPlayed = 0;
		mStartMainMenuInMap = false;
		mLastCheckPoint = 0;
		
		mPlayerEnergy = mPlayerVariableEnergy = PlayerMaxEnergy;
		
		mPlayedTutorial = false;
		mShowedWarehouseDialogBox = false;
		
		mRegisteredAtObtenix = false;
		
		mEquippedWeapons.Add(WeaponName.Pistol);
		mEquippedWeapons.Add(WeaponName.Shotgun);
		mEquippedWeapons.Add(WeaponName.Bat);
		mWeaponBeingUsed = WeaponName.Shotgun;
		
		mMaxLevelUnlocked = 0;
		
		mSoundOn = mMusicOn = true;
		mPlayIntro = mAutoWeapon = mCloudSync = true;
		
		FirstKill = false;
		VampBeater = false;
		VampSlayer = false;
		NinjaStyle = false;
		NinjaMaster = false;
		BoneBasher = false;
		RoastEm = false;
		Zen = false;
		Flow = false;
		BigHeart = false;
		ManOfSteel = false;
		FiveMinuteStint = false;
		MrsSullivan = false;
		MVA = false;
		PuttingTrashOut = false;
		SavedTheWorld = false;
		Overtime = false;
		JustInTime = false;
	}
	
	/// <summary>
	/// Fills the catalogue and the level names. Each weapon starts at CurrentLevel 1 and not owned,
	/// with five-entry arrays read at CurrentLevel - 1. Dictionary.Add throws on a repeated key, so
	/// this runs once per mWeaponInventory, which Awake recreates each time.
	/// </summary>
	private void StaticData()
	{
		// Weapons initialization.
		#region MELEE
		#region Axe
		InventoryWeapon axe = new InventoryWeapon();
		// Melee entries get descriptions, damage, jump energy factors, prices, ranges and crit
		// chances, but no ammo, rate or slide arrays. The Axe does damage 100, 120, 120, 135, 135,
		// its crit chance doubles to 0.4 at level 5, and it needs strength 3 and speed 2.
		axe.NameTextual = "AXE";
		
		axe.Description = new string[5];
		axe.Description[0] = "Slow but with a devastating impact. Most vamps can't resist more than a single axe blow.";
		axe.Description[1] = "A sharper blade and stronger steel makes this upgraded axe do 20% more damage than the previous generation.";
		axe.Description[2] = "Highly advanced nano materials made their way into this vampire killing axe. Lighter materials means 20% less energy spent when jumping and air striking.";
		axe.Description[3] = "Special composite blade, made of steel and silver elevates this axe above the previous generation. 10% more damage.";
		axe.Description[4] = "First impressions matter. Double your critical hit chance with the last available upgrade for the axe.";
		
		// Level 1 means the first entry of each array; LoadGame replaces it for owned weapons.
		axe.CurrentLevel = 1;
		
		axe.DamagePerRound = new int[5];
		axe.DamagePerRound[0] = 100;
		axe.DamagePerRound[1] = 120;
		axe.DamagePerRound[2] = 120;
		axe.DamagePerRound[3] = 135;
		axe.DamagePerRound[4] = 135;
		
		axe.EnergySpentJumping = new float[5];
		// The jump energy factor drops from 1 to 0.8 at level 3, matching the level 3 description.
		axe.EnergySpentJumping[0] = 1f;
		axe.EnergySpentJumping[1] = 1f;
		axe.EnergySpentJumping[2] = 0.8f;
		axe.EnergySpentJumping[3] = 0.8f;
		axe.EnergySpentJumping[4] = 0.8f;
		
		axe.RequiredFirepower = 0;
		axe.RequiredSpeed = 2;
		axe.RequiredStrength = 3;
		axe.Name = WeaponName.Axe;
		axe.Owned = false;
		
		// CanBuyWeapon reads Price at CurrentLevel, so a level-1 Axe is checked against Price[1],
		// which is 600.
		axe.Price = new int[5];
		axe.Price[0] = 300;
		axe.Price[1] = 600;
		axe.Price[2] = 900;
		axe.Price[3] = 1200;
		axe.Price[4] = 1500;
		
		axe.RangeX = new float[5];
		axe.RangeX[0] = 2f;
		axe.RangeX[1] = 2f;
		axe.RangeX[2] = 2f;
		axe.RangeX[3] = 2f;
		axe.RangeX[4] = 2f;
		
		axe.RangeZ = new float[5];
		axe.RangeZ[0] = 1f;
		axe.RangeZ[1] = 1f;
		axe.RangeZ[2] = 1f;
		axe.RangeZ[3] = 1f;
		axe.RangeZ[4] = 1f;
		
		axe.CriticalHitChance = new float[5];
		axe.CriticalHitChance[0] = 0.2f;
		axe.CriticalHitChance[1] = 0.2f;
		axe.CriticalHitChance[2] = 0.2f;
		axe.CriticalHitChance[3] = 0.2f;
		axe.CriticalHitChance[4] = 0.4f;
		
		// The weapon type is set last, before the entry is added under its own WeaponName key.
		axe.WType = WeaponType.Melee;
		
		mWeaponInventory.Add(WeaponName.Axe, axe);
		#endregion
		
		#region Bat
		InventoryWeapon bat = new InventoryWeapon();
		// The Bat is a starter weapon: DefaultData marks it owned, its Price[0] is 0, and it has
		// no stat requirements.
		bat.NameTextual = "BAT";
		
		bat.Description = new string[5];
		bat.Description[0] = "Light, reliable and robust. Now is your opportunity to show everyone that you can hit a home run.";
		bat.Description[1] = "Increase your batting average by dipping your bat into a home made garlic sludge. 50% more damage.";
		bat.Description[2] = "Hit a home run! Be a vampire slayer hero! This upgrade doubles your chance of a critical hit.";
		bat.Description[3] = "You're holding it wrong. An extra large grip makes the bat more efficient, making you spend 20% less energy when jumping and air striking.";
		bat.Description[4] = "Mr. Frank with the lead pipe in the study. Great idea adding a lead pipe inside the bat to give you 50% more vampy crushing power.";
		
		bat.CurrentLevel = 1;
		
		bat.DamagePerRound = new int[5];
		// Damage is 10, rising to 15 and then 23 at level 5. The crit chance doubles from 0.1 to
		// 0.2 at level 3.
		bat.DamagePerRound[0] = 10;
		bat.DamagePerRound[1] = 15;
		bat.DamagePerRound[2] = 15;
		bat.DamagePerRound[3] = 15;
		bat.DamagePerRound[4] = 23;
		
		bat.EnergySpentJumping = new float[5];
		bat.EnergySpentJumping[0] = 1f;
		bat.EnergySpentJumping[1] = 1f;
		bat.EnergySpentJumping[2] = 1f;
		bat.EnergySpentJumping[3] = 0.8f;
		bat.EnergySpentJumping[4] = 0.8f;
		
		bat.RequiredFirepower = 0;
		bat.RequiredSpeed = 0;
		bat.RequiredStrength = 0;
		bat.Name = WeaponName.Bat;
		bat.Owned = false;
		
		bat.Price = new int[5];
		bat.Price[0] = 0;
		bat.Price[1] = 200;
		bat.Price[2] = 300;
		bat.Price[3] = 400;
		bat.Price[4] = 500;
		
		bat.RangeX = new float[5];
		bat.RangeX[0] = 2f;
		bat.RangeX[1] = 2f;
		bat.RangeX[2] = 2f;
		bat.RangeX[3] = 2f;
		bat.RangeX[4] = 2f;
		
		bat.RangeZ = new float[5];
		bat.RangeZ[0] = 1f;
		bat.RangeZ[1] = 1f;
		bat.RangeZ[2] = 1f;
		bat.RangeZ[3] = 1f;
		bat.RangeZ[4] = 1f;
		
		bat.CriticalHitChance = new float[5];
		bat.CriticalHitChance[0] = 0.1f;
		bat.CriticalHitChance[1] = 0.1f;
		bat.CriticalHitChance[2] = 0.2f;
		bat.CriticalHitChance[3] = 0.2f;
		bat.CriticalHitChance[4] = 0.2f;
		
		bat.WType = WeaponType.Melee;
		
		mWeaponInventory.Add(WeaponName.Bat, bat);
		#endregion
		
		#region Club
		InventoryWeapon club = new InventoryWeapon();
		// The Club needs strength 2 and speed 1. Its damage is 20, 30, 30, 30, 45, and its crit
		// chance doubles at level 3.
		club.NameTextual = "CLUB";
		
		club.Description = new string[5];
		club.Description[0] = "Basically a bat with spikes. But those spikes cause major damage to all kinds of vampires...";
		club.Description[1] = "Bigger is better. Larger spikes give the club a 50% damage increase.";
		club.Description[2] = "Blessed with holy water, this club doubles your chance of a critical hit.";
		club.Description[3] = "Weight matters. By streamlining the spikes while maintaining their efficacy, this club makes you spend 20% less energy while jumping and air striking.";
		club.Description[4] = "Substitute all steel spikes by their silver counterparts. 50% more damage.";
	
		club.CurrentLevel = 1;
		
		club.DamagePerRound = new int[5];
		club.DamagePerRound[0] = 20;
		club.DamagePerRound[1] = 30;
		club.DamagePerRound[2] = 30;
		club.DamagePerRound[3] = 30;
		club.DamagePerRound[4] = 45;
		
		club.EnergySpentJumping = new float[5];
		club.EnergySpentJumping[0] = 1f;
		club.EnergySpentJumping[1] = 1f;
		club.EnergySpentJumping[2] = 1f;
		club.EnergySpentJumping[3] = 0.8f;
		club.EnergySpentJumping[4] = 0.8f;
		
		club.RequiredFirepower = 0;
		club.RequiredSpeed = 1;
		club.RequiredStrength = 2;
		club.Name = WeaponName.Club;
		club.Owned = false;
		
		club.Price = new int[5];
		club.Price[0] = 150;
		club.Price[1] = 300;
		club.Price[2] = 450;
		club.Price[3] = 600;
		club.Price[4] = 750;
		
		club.RangeX = new float[5];
		club.RangeX[0] = 2f;
		club.RangeX[1] = 2f;
		club.RangeX[2] = 2f;
		club.RangeX[3] = 2f;
		club.RangeX[4] = 2f;
		
		club.RangeZ = new float[5];
		club.RangeZ[0] = 1f;
		club.RangeZ[1] = 1f;
		club.RangeZ[2] = 1f;
		club.RangeZ[3] = 1f;
		club.RangeZ[4] = 1f;
		
		club.CriticalHitChance = new float[5];
		club.CriticalHitChance[0] = 0.15f;
		club.CriticalHitChance[1] = 0.15f;
		club.CriticalHitChance[2] = 0.3f;
		club.CriticalHitChance[3] = 0.3f;
		club.CriticalHitChance[4] = 0.3f;
		
		club.WType = WeaponType.Melee;
		
		mWeaponInventory.Add(WeaponName.Club, club);
		#endregion
		
		#region Sword
		InventoryWeapon sword = new InventoryWeapon();
		// The Sword needs strength 6 and speed 1. Its damage climbs 70, 80, 90, 100, 100, and its
		// jump factor drops to 0.7 only at level 5.
		sword.NameTextual = "SWORD";
		
		sword.Description = new string[5];
		sword.Description[0] = "Straight from grandma's attic. Albeit a bit slow, this sword always lands devastating blows.";
		sword.Description[1] = "Sharpened blade, polished gems and... 20% more damage done to all vamps.";
		sword.Description[2] = "Serrated tip blades allow for that extra 20% ripping action as you remove it from the vamp's wriggling bodies. Might be harder to clean though.";
		sword.Description[3] = "Better balance between grip and blade allow for accurate carotid artery aiming and an extra 50% critical hits and heads flying off.";
		sword.Description[4] = "Adding some dwarvish runes to the hilt of the blade magically lightens the burden allow 30% extra energy for jumping and striking.";
		
		sword.CurrentLevel = 1;
		
		sword.DamagePerRound = new int[5];
		sword.DamagePerRound[0] = 70;
		sword.DamagePerRound[1] = 80;
		sword.DamagePerRound[2] = 90;
		sword.DamagePerRound[3] = 100;
		sword.DamagePerRound[4] = 100;
		
		sword.EnergySpentJumping = new float[5];
		sword.EnergySpentJumping[0] = 1f;
		sword.EnergySpentJumping[1] = 1f;
		sword.EnergySpentJumping[2] = 1f;
		sword.EnergySpentJumping[3] = 1f;
		sword.EnergySpentJumping[4] = 0.7f;
		
		sword.RequiredFirepower = 0;
		sword.RequiredSpeed = 1;
		sword.RequiredStrength = 6;
		sword.Name = WeaponName.Sword;
		sword.Owned = false;
		
		sword.Price = new int[5];
		sword.Price[0] = 400;
		sword.Price[1] = 800;
		sword.Price[2] = 1200;
		sword.Price[3] = 1600;
		sword.Price[4] = 2000;
		
		sword.RangeX = new float[5];
		sword.RangeX[0] = 2f;
		sword.RangeX[1] = 2f;
		sword.RangeX[2] = 2f;
		sword.RangeX[3] = 2f;
		sword.RangeX[4] = 2f;
		
		sword.RangeZ = new float[5];
		sword.RangeZ[0] = 1f;
		sword.RangeZ[1] = 1f;
		sword.RangeZ[2] = 1f;
		sword.RangeZ[3] = 1f;
		sword.RangeZ[4] = 1f;
		
		sword.CriticalHitChance = new float[5];
		sword.CriticalHitChance[0] = 0.1f;
		sword.CriticalHitChance[1] = 0.1f;
		sword.CriticalHitChance[2] = 0.1f;
		sword.CriticalHitChance[3] = 0.2f;
		sword.CriticalHitChance[4] = 0.2f;
		
		sword.WType = WeaponType.Melee;
		
		mWeaponInventory.Add(WeaponName.Sword, sword);
		#endregion
		
		#region Katana
		InventoryWeapon katana = new InventoryWeapon();
		// The Katana needs speed 5 and strength 3, with damage 30, 45, 45, 70, 70. Kills with it
		// feed KatanaTotalKills.
		katana.NameTextual = "KATANA";
		
		katana.Description = new string[5];
		katana.Description[0] = "Forged in an ancient ninja furnace, the katana is a fast and light weapon that can cause major devastation.";
		katana.Description[1] = "Blade re-tempered and mixed with silver. 50% of additional damage against all types of vamps.";
		katana.Description[2] = "\"Ninjutsu in 24h\". Buy the book and spend less energy when jumping around and air striking.";
		katana.Description[3] = "Know some dwarfs who had some elven steel lying around and forged this in a deep mountain somewhere. 50% deadlier to Vamps.";
		katana.Description[4] = "Even weight distribution to counter Frank's \"extra\" weight doubles the chance of landing a critical hit.";
		
		katana.CurrentLevel = 1;
		
		katana.DamagePerRound = new int[5];
		katana.DamagePerRound[0] = 30;
		katana.DamagePerRound[1] = 45;
		katana.DamagePerRound[2] = 45;
		katana.DamagePerRound[3] = 70;
		katana.DamagePerRound[4] = 70;
		
		katana.EnergySpentJumping = new float[5];
		katana.EnergySpentJumping[0] = 1f;
		katana.EnergySpentJumping[1] = 1f;
		katana.EnergySpentJumping[2] = 0.8f;
		katana.EnergySpentJumping[3] = 0.8f;
		katana.EnergySpentJumping[4] = 0.8f;
		
		katana.RequiredFirepower = 0;
		katana.RequiredSpeed = 5;
		katana.RequiredStrength = 3;
		katana.Name = WeaponName.Katana;
		katana.Owned = false;
		
		katana.Price = new int[5];
		katana.Price[0] = 500;
		katana.Price[1] = 1000;
		katana.Price[2] = 1500;
		katana.Price[3] = 2000;
		katana.Price[4] = 2500;
		
		katana.RangeX = new float[5];
		katana.RangeX[0] = 2f;
		katana.RangeX[1] = 2f;
		katana.RangeX[2] = 2f;
		katana.RangeX[3] = 2f;
		katana.RangeX[4] = 2f;
		
		katana.RangeZ = new float[5];
		katana.RangeZ[0] = 1f;
		katana.RangeZ[1] = 1f;
		katana.RangeZ[2] = 1f;
		katana.RangeZ[3] = 1f;
		katana.RangeZ[4] = 1f;
		
		katana.CriticalHitChance = new float[5];
		katana.CriticalHitChance[0] = 0.1f;
		katana.CriticalHitChance[1] = 0.1f;
		katana.CriticalHitChance[2] = 0.1f;
		katana.CriticalHitChance[3] = 0.1f;
		katana.CriticalHitChance[4] = 0.2f;
		
		katana.WType = WeaponType.Melee;
		
		mWeaponInventory.Add(WeaponName.Katana, katana);
		#endregion
		
		#region Lightsaber
		InventoryWeapon lightsaber = new InventoryWeapon();
		// The Lightsaber has the highest melee requirements, strength 9 and speed 9, and the
		// highest melee damage, 100 rising to 180. Its crit chance stays at 0.05 at every level.
		lightsaber.NameTextual = "LIGHTSABER";
		
		lightsaber.Description = new string[5];
		lightsaber.Description[0] = "The lightsaber is powerful and fast. Merely equipping it will allow Frank to evade ALL enemy attacks while jumping.";
		lightsaber.Description[1] = "Plasmatic induced quantum nano tech increases lightsaber damage by 20%.";
		lightsaber.Description[2] = "Advances in high frequency magnetic fields make your lightsaber yield an additional 25% damage.";
		lightsaber.Description[3] = "Lighter space age materials get into your lightsaber, making you spend 20% less energy jumping and air attacking.";
		lightsaber.Description[4] = "Lightsaber 2.0. The last firmware revision improves magnetic field generation by rerouting plasmatic subfields through the inner core. 20% more damage.";
		
		lightsaber.CurrentLevel = 1;
		
		lightsaber.DamagePerRound = new int[5];
		lightsaber.DamagePerRound[0] = 100;
		lightsaber.DamagePerRound[1] = 120;
		lightsaber.DamagePerRound[2] = 150;
		lightsaber.DamagePerRound[3] = 150;
		lightsaber.DamagePerRound[4] = 180;
		
		lightsaber.EnergySpentJumping = new float[5];
		lightsaber.EnergySpentJumping[0] = 1f;
		lightsaber.EnergySpentJumping[1] = 1f;
		lightsaber.EnergySpentJumping[2] = 1f;
		lightsaber.EnergySpentJumping[3] = 0.8f;
		lightsaber.EnergySpentJumping[4] = 0.8f;
		
		lightsaber.RequiredFirepower = 0;
		lightsaber.RequiredSpeed = 9;
		lightsaber.RequiredStrength = 9;
		lightsaber.Name = WeaponName.Lightsaber;
		lightsaber.Owned = false;
		
		lightsaber.Price = new int[5];
		lightsaber.Price[0] = 2000;
		lightsaber.Price[1] = 2500;
		lightsaber.Price[2] = 3000;
		lightsaber.Price[3] = 3500;
		lightsaber.Price[4] = 4000;
		
		lightsaber.RangeX = new float[5];
		lightsaber.RangeX[0] = 2f;
		lightsaber.RangeX[1] = 2f;
		lightsaber.RangeX[2] = 2f;
		lightsaber.RangeX[3] = 2f;
		lightsaber.RangeX[4] = 2f;
		
		lightsaber.RangeZ = new float[5];
		lightsaber.RangeZ[0] = 1f;
		lightsaber.RangeZ[1] = 1f;
		lightsaber.RangeZ[2] = 1f;
		lightsaber.RangeZ[3] = 1f;
		lightsaber.RangeZ[4] = 1f;
		
		lightsaber.CriticalHitChance = new float[5];
		lightsaber.CriticalHitChance[0] = 0.05f;
		lightsaber.CriticalHitChance[1] = 0.05f;
		lightsaber.CriticalHitChance[2] = 0.05f;
		lightsaber.CriticalHitChance[3] = 0.05f;
		lightsaber.CriticalHitChance[4] = 0.05f;
		
		lightsaber.WType = WeaponType.Melee;
		
		mWeaponInventory.Add(WeaponName.Lightsaber, lightsaber);
		#endregion
		#endregion
		
		#region FIREARM - SINGLE SHOT
		#region Pistol
		InventoryWeapon pistol = new InventoryWeapon();
		// Firearm entries add AmmoPrice, SlidePerRound, MaxAmountOfAmmo and RoundsPerSecond. The
		// (int) casts truncate: 1.1f*20 gives 22 and 1.25f*20 gives 25.
		pistol.NameTextual = "PISTOL";
		
		pistol.Description = new string[5];
		pistol.Description[0] = "Are you talking to me? Of course you are ... because NOBODY ELSE IS ALIVE! Use the pistol to pick 'em off one by one, or piece by piece, you choose.";
		pistol.Description[1] = "Try out some hollow points for putting some more holes into your targets. Get 10% more damage per bullet.";
		pistol.Description[2] = "Steel grips? Replace them with zombie bone for better lightweight handling and balance. Allows you to spend 30% less energy while jumping.";
		pistol.Description[3] = "12 in the chamber, and 6 more standing by. This upgrade allows you to blow up those last 50% of zombie heads just before you rush to reload.";
		pistol.Description[4] = "Carving tiny crosses on the bullets go the extra mile (by 50%) by increasing your chance of critical hits. Bless you tiny steady hands.";
		// AmmoPrice is a single value, not one per level.
		pistol.AmmoPrice = 50;
		pistol.CurrentLevel = 1;
		
		pistol.DamagePerRound = new int[5];
		pistol.DamagePerRound[0] = (int)(1.0f*20);
		pistol.DamagePerRound[1] = (int)(1.1f*20);
		pistol.DamagePerRound[2] = (int)(1.1f*20);
		pistol.DamagePerRound[3] = (int)(1.25f*20);
		pistol.DamagePerRound[4] = (int)(1.25f*20);
		
		pistol.EnergySpentJumping = new float[5];
		pistol.EnergySpentJumping[0] = 1f;
		pistol.EnergySpentJumping[1] = 1f;
		pistol.EnergySpentJumping[2] = 0.7f;
		pistol.EnergySpentJumping[3] = 0.7f;
		pistol.EnergySpentJumping[4] = 0.7f;
		
		pistol.SlidePerRound = new float[5];
		pistol.SlidePerRound[0] = 1f;
		pistol.SlidePerRound[1] = 1f;
		pistol.SlidePerRound[2] = 1f;
		pistol.SlidePerRound[3] = 1f;
		pistol.SlidePerRound[4] = 1f;
		
		pistol.MaxAmountOfAmmo = new int[5];
		// The ammo cap is 100 for levels 1 to 3 and 150 from level 4. SetWeaponAmmo clamps to the
		// entry for the current level.
		pistol.MaxAmountOfAmmo[0] = 100;
		pistol.MaxAmountOfAmmo[1] = 100;
		pistol.MaxAmountOfAmmo[2] = 100;
		pistol.MaxAmountOfAmmo[3] = 150;
		pistol.MaxAmountOfAmmo[4] = 150;
		
		pistol.RequiredFirepower = 0;
		pistol.RequiredSpeed = 0;
		pistol.RequiredStrength = 0;
		pistol.Name = WeaponName.Pistol;
		pistol.Owned = false;
		
		pistol.Price = new int[5];
		pistol.Price[0] = 0;
		pistol.Price[1] = 500;
		pistol.Price[2] = 750;
		pistol.Price[3] = 1000;
		pistol.Price[4] = 1250;
		
		pistol.RangeX = new float[5];
		pistol.RangeX[0] = 5f;
		pistol.RangeX[1] = 5f;
		pistol.RangeX[2] = 5f;
		pistol.RangeX[3] = 5f;
		pistol.RangeX[4] = 5f;
		
		pistol.RangeZ = new float[5];
		pistol.RangeZ[0] = 1f;
		pistol.RangeZ[1] = 1f;
		pistol.RangeZ[2] = 1f;
		pistol.RangeZ[3] = 1f;
		pistol.RangeZ[4] = 1f;
		
		pistol.CriticalHitChance = new float[5];
		pistol.CriticalHitChance[0] = 0.05f;
		pistol.CriticalHitChance[1] = 0.05f;
		pistol.CriticalHitChance[2] = 0.05f;
		pistol.CriticalHitChance[3] = 0.05f;
		pistol.CriticalHitChance[4] = 0.075f;
		
		pistol.RoundsPerSecond = new int[5];
		// One round per second, so WeaponComparison rates the level-1 Pistol at 20 × 1 = 20.
		pistol.RoundsPerSecond[0] = 1;
		pistol.RoundsPerSecond[1] = 1;
		pistol.RoundsPerSecond[2] = 1;
		pistol.RoundsPerSecond[3] = 1;
		pistol.RoundsPerSecond[4] = 1;
		
		// Firearms set RoundsPerSecond. WeaponComparison treats a null RoundsPerSecond as melee.
		pistol.WType = WeaponType.FirearmSingleShot;
		
		mWeaponInventory.Add(WeaponName.Pistol, pistol);
		#endregion
		
		#region Revolver
		InventoryWeapon revolver = new InventoryWeapon();
		// The Revolver needs firepower 3, strength 2 and speed 1. Its damage is 7.5f*20 = 150,
		// then 180, 180, 220, 220, and its ammo cap is 50, rising to 100 at level 5.
		revolver.NameTextual = "REVOLVER";
		
		revolver.Description = new string[5];
		revolver.Description[0] = "Enjoy those old westerns where the hero always plays russian roulette, well, vamp roulette is more fun, with full load of course.";
		revolver.Description[1] = "Licking each bullet after grandma's Heavenly Garlic Pasta gives them 20% more damage power to vamps.";
		revolver.Description[2] = "All those extra moving parts for nothing. Removing them allows for 20% more ammo and a 50% higher chance of a critical hit.";
		revolver.Description[3] = "Double up on the amount of gunpowder in each of the bullets, to give them that extra piercing power, and do 20% more damage.";
		revolver.Description[4] = "Put those extra large jockey shorts to good use and add storage space, for carrying 65% more ammo.";
		revolver.AmmoPrice = 100;
		revolver.CurrentLevel = 1;
		
		revolver.DamagePerRound = new int[5];
		revolver.DamagePerRound[0] = (int)(7.5f*20);
		revolver.DamagePerRound[1] = (int)(9.0f*20);
		revolver.DamagePerRound[2] = (int)(9.0f*20);
		revolver.DamagePerRound[3] = (int)(11.0f*20);
		revolver.DamagePerRound[4] = (int)(11.0f*20);
		
		revolver.EnergySpentJumping = new float[5];
		revolver.EnergySpentJumping[0] = 1f;
		revolver.EnergySpentJumping[1] = 1f;
		revolver.EnergySpentJumping[2] = 1f;
		revolver.EnergySpentJumping[3] = 1f;
		revolver.EnergySpentJumping[4] = 0.7f;
		
		revolver.SlidePerRound = new float[5];
		revolver.SlidePerRound[0] = 2f;
		revolver.SlidePerRound[1] = 2f;
		revolver.SlidePerRound[2] = 2f;
		revolver.SlidePerRound[3] = 2f;
		revolver.SlidePerRound[4] = 2f;
		
		revolver.MaxAmountOfAmmo = new int[5];
		revolver.MaxAmountOfAmmo[0] = 50;
		revolver.MaxAmountOfAmmo[1] = 50;
		revolver.MaxAmountOfAmmo[2] = 60;
		revolver.MaxAmountOfAmmo[3] = 60;
		revolver.MaxAmountOfAmmo[4] = 100;
		
		revolver.RequiredFirepower = 3;
		revolver.RequiredSpeed = 1;
		revolver.RequiredStrength = 2;
		revolver.Name = WeaponName.Revolver;
		revolver.Owned = false;
		
		revolver.Price = new int[5];
		revolver.Price[0] = 750;
		revolver.Price[1] = 1250;
		revolver.Price[2] = 2000;
		revolver.Price[3] = 2750;
		revolver.Price[4] = 3500;
		
		revolver.RangeX = new float[5];
		revolver.RangeX[0] = 5f;
		revolver.RangeX[1] = 5f;
		revolver.RangeX[2] = 5f;
		revolver.RangeX[3] = 5f;
		revolver.RangeX[4] = 5f;
		
		revolver.RangeZ = new float[5];
		revolver.RangeZ[0] = 1f;
		revolver.RangeZ[1] = 1f;
		revolver.RangeZ[2] = 1f;
		revolver.RangeZ[3] = 1f;
		revolver.RangeZ[4] = 1f;
		
		revolver.CriticalHitChance = new float[5];
		revolver.CriticalHitChance[0] = 0.2f;
		revolver.CriticalHitChance[1] = 0.2f;
		revolver.CriticalHitChance[2] = 0.3f;
		revolver.CriticalHitChance[3] = 0.3f;
		revolver.CriticalHitChance[4] = 0.3f;
		
		revolver.RoundsPerSecond = new int[5];
		revolver.RoundsPerSecond[0] = 1;
		revolver.RoundsPerSecond[1] = 1;
		revolver.RoundsPerSecond[2] = 1;
		revolver.RoundsPerSecond[3] = 1;
		revolver.RoundsPerSecond[4] = 1;
		
		revolver.WType = WeaponType.FirearmSingleShot;
		
		mWeaponInventory.Add(WeaponName.Revolver, revolver);
		#endregion
		
		#region Shotgun
		InventoryWeapon shotgun = new InventoryWeapon();
		// The Shotgun is the starting weapon in hand; DefaultData owns it and fills it to 50. Its
		// damage is 25, then 1.2f*25 = 30 at level 2.
		shotgun.NameTextual = "SHOTGUN";
		
		shotgun.Description = new string[5];
		shotgun.Description[0] = "Fill em up with rock salt and sprinkle some icing sugar on top for taste. That'll leave a BOOMING taste in your mouth.";
		shotgun.Description[1] = "Add some ball bearings to the mix for an extra 20% damage. Enough to get to those hard to reach places in a Vampire's head.";
		shotgun.Description[2] = "Rambo had TWO straps of bullets across his chest so why can't Frank? An extra belt with 20% more ammo for more POW-WOW and two consecutive shots before reloading.";
		shotgun.Description[3] = "Have you ever seen potassium react to water? You should see what it does with blood. Get an extra 15% damage with potassium pellets.";
		shotgun.Description[4] = "Don't let the 60'' waist go to waste. Wrap another ammo belt around it, for an extra 30% increase in ammo.";
		shotgun.AmmoPrice = 100;
		shotgun.CurrentLevel = 1;
		
		shotgun.DamagePerRound = new int[5];
		shotgun.DamagePerRound[0] = 1 * 25;
		shotgun.DamagePerRound[1] = (int)(1.2f * 25);
		shotgun.DamagePerRound[2] = (int)(1.4f * 25);
		shotgun.DamagePerRound[3] = (int)(1.6f * 25);
		shotgun.DamagePerRound[4] = (int)(1.8f * 25);
		
		shotgun.EnergySpentJumping = new float[5];
		shotgun.EnergySpentJumping[0] = 1f;
		shotgun.EnergySpentJumping[1] = 1f;
		shotgun.EnergySpentJumping[2] = 1f;
		shotgun.EnergySpentJumping[3] = 0.7f;
		shotgun.EnergySpentJumping[4] = 0.7f;
		
		// Only the Shotgun sets NumShotsBeforeReload: one shot at levels 1 and 2, two from level
		// 3.
		shotgun.NumShotsBeforeReload = new int[5];
		shotgun.NumShotsBeforeReload[0] = 1;
		shotgun.NumShotsBeforeReload[1] = 1;
		shotgun.NumShotsBeforeReload[2] = 2;
		shotgun.NumShotsBeforeReload[3] = 2;
		shotgun.NumShotsBeforeReload[4] = 2;
		
		shotgun.SlidePerRound = new float[5];
		shotgun.SlidePerRound[0] = 3f;
		shotgun.SlidePerRound[1] = 3f;
		shotgun.SlidePerRound[2] = 3f;
		shotgun.SlidePerRound[3] = 3f;
		shotgun.SlidePerRound[4] = 3f;
		
		shotgun.MaxAmountOfAmmo = new int[5];
		shotgun.MaxAmountOfAmmo[0] = 50;
		shotgun.MaxAmountOfAmmo[1] = 50;
		shotgun.MaxAmountOfAmmo[2] = 60;
		shotgun.MaxAmountOfAmmo[3] = 60;
		shotgun.MaxAmountOfAmmo[4] = 80;
		
		shotgun.RequiredFirepower = 0;
		shotgun.RequiredSpeed = 0;
		shotgun.RequiredStrength = 0;
		shotgun.Name = WeaponName.Shotgun;
		shotgun.Owned = false;
		
		shotgun.Price = new int[5];
		// Unlike the other starters, its level-1 Price[0] is 250 rather than 0. DefaultData grants
		// ownership without checking the price.
		shotgun.Price[0] = 250;
		shotgun.Price[1] = 750;
		shotgun.Price[2] = 1000;
		shotgun.Price[3] = 2000;
		shotgun.Price[4] = 3000;
		
		shotgun.RangeX = new float[5];
		shotgun.RangeX[0] = 5f;
		shotgun.RangeX[1] = 5f;
		shotgun.RangeX[2] = 5f;
		shotgun.RangeX[3] = 5f;
		shotgun.RangeX[4] = 5f;
		
		shotgun.RangeZ = new float[5];
		shotgun.RangeZ[0] = 1f;
		shotgun.RangeZ[1] = 1f;
		shotgun.RangeZ[2] = 1f;
		shotgun.RangeZ[3] = 1f;
		shotgun.RangeZ[4] = 1f;
		
		shotgun.CriticalHitChance = new float[5];
		shotgun.CriticalHitChance[0] = 0.1f;
		shotgun.CriticalHitChance[1] = 0.15f;
		shotgun.CriticalHitChance[2] = 0.15f;
		shotgun.CriticalHitChance[3] = 0.15f;
		shotgun.CriticalHitChance[4] = 0.15f;
		
		shotgun.RoundsPerSecond = new int[5];
		shotgun.RoundsPerSecond[0] = 1;
		shotgun.RoundsPerSecond[1] = 1;
		shotgun.RoundsPerSecond[2] = 1;
		shotgun.RoundsPerSecond[3] = 1;
		shotgun.RoundsPerSecond[4] = 1;
		
		shotgun.WType = WeaponType.FirearmSingleShot;
		
		mWeaponInventory.Add(WeaponName.Shotgun, shotgun);
		#endregion
		
		#region Machinegun
		InventoryWeapon machineGun = new InventoryWeapon();
		// The machine gun fires continuously at 10 rounds per second. Its level 1 rates 25 × 10 =
		// 250 in WeaponComparison, above the level-1 Pistol (20) and Revolver (150).
		machineGun.NameTextual = "MACHINE GUN";
		
		machineGun.Description = new string[5];
		machineGun.Description[0] = "Non-stop vamp wasting fun. This cool weapon will keep on firing until Frank's dead finger stops itching.";
		machineGun.Description[1] = "Explosive bullet heads are the next best thing since Mac and Cheese. 20% more damage and 33% more ammo capacity.";
		machineGun.Description[2] = "A little bit of sticky tape, tin foil and some imagination can increase ammo capacity by 25%.";
		machineGun.Description[3] = "Did you know Valf blood is corrosive to Vamps. Yessiree, adding just a drop of their blood to each bullet gives 25% extra damage.";
		machineGun.Description[4] = "Found some magazines on eBay and they claim to be compatible. Let's give them a try for an extra 20% extra ammo capacity + 20% extra damage.";
		
		machineGun.AmmoPrice = 75;
		machineGun.CurrentLevel = 1;
		
		machineGun.DamagePerRound = new int[5];
		machineGun.DamagePerRound[0] = (int)(1f*25);
		machineGun.DamagePerRound[1] = (int)(1.2f*25);
		machineGun.DamagePerRound[2] = (int)(1.2f*25);
		machineGun.DamagePerRound[3] = (int)(1.6f*25);
		machineGun.DamagePerRound[4] = (int)(2f*25);
		
		machineGun.EnergySpentJumping = new float[5];
		machineGun.EnergySpentJumping[0] = 1f;
		machineGun.EnergySpentJumping[1] = 1f;
		machineGun.EnergySpentJumping[2] = 1f;
		machineGun.EnergySpentJumping[3] = 0.7f;
		machineGun.EnergySpentJumping[4] = 0.7f;
		
		machineGun.SlidePerRound = new float[5];
		machineGun.SlidePerRound[0] = 0.5f;
		machineGun.SlidePerRound[1] = 0.5f;
		machineGun.SlidePerRound[2] = 0.5f;
		machineGun.SlidePerRound[3] = 0.5f;
		machineGun.SlidePerRound[4] = 0.5f;
		
		machineGun.RoundsPerSecond = new int[5];
		machineGun.RoundsPerSecond[0] = 10;
		machineGun.RoundsPerSecond[1] = 10;
		machineGun.RoundsPerSecond[2] = 10;
		machineGun.RoundsPerSecond[3] = 10;
		machineGun.RoundsPerSecond[4] = 10;
		
		machineGun.MaxAmountOfAmmo = new int[5];
		machineGun.MaxAmountOfAmmo[0] = 300;
		machineGun.MaxAmountOfAmmo[1] = 400;
		machineGun.MaxAmountOfAmmo[2] = 500;
		machineGun.MaxAmountOfAmmo[3] = 500;
		machineGun.MaxAmountOfAmmo[4] = 600;
		
		// Requires firepower 5, strength 3 and speed 2.
		machineGun.RequiredFirepower = 5;
		machineGun.RequiredSpeed = 2;
		machineGun.RequiredStrength = 3;
		machineGun.Name = WeaponName.Machinegun;
		machineGun.Owned = false;
		
		machineGun.Price = new int[5];
		machineGun.Price[0] = 1500;
		machineGun.Price[1] = 2500;
		machineGun.Price[2] = 3500;
		machineGun.Price[3] = 4500;
		machineGun.Price[4] = 6000;
		
		machineGun.RangeX = new float[5];
		machineGun.RangeX[0] = 5f;
		machineGun.RangeX[1] = 5f;
		machineGun.RangeX[2] = 5f;
		machineGun.RangeX[3] = 5f;
		machineGun.RangeX[4] = 5f;
		
		machineGun.RangeZ = new float[5];
		machineGun.RangeZ[0] = 1f;
		machineGun.RangeZ[1] = 1f;
		machineGun.RangeZ[2] = 1f;
		machineGun.RangeZ[3] = 1f;
		machineGun.RangeZ[4] = 1f;
		
		machineGun.CriticalHitChance = new float[5];
		machineGun.CriticalHitChance[0] = 0.02f;
		machineGun.CriticalHitChance[1] = 0.02f;
		machineGun.CriticalHitChance[2] = 0.02f;
		machineGun.CriticalHitChance[3] = 0.02f;
		machineGun.CriticalHitChance[4] = 0.02f;
		
		machineGun.WType = WeaponType.FirearmContinuousShot;
		
		mWeaponInventory.Add(WeaponName.Machinegun, machineGun);
		#endregion
		
		#region Flamethrower
		InventoryWeapon flamethrower = new InventoryWeapon();
		// The Flamethrower does damage 1.2f*50 = 60, then 1.5f*50 = 75, at 5 rounds per second, so
		// it rates 300 at level 1. Kills with it feed FlameTotalKills.
		flamethrower.NameTextual = "FLAMETHROWER";
		
		flamethrower.Description = new string[5];
		flamethrower.Description[0] = "Smells like roast pork. This flamethrower is able to smoke the fiercest of all Vampire Pigs.";
		flamethrower.Description[1] = "Add some 20 year old scotch to this explosive mixture, giving you an extra 20% damage and 20% more ammo.";
		flamethrower.Description[2] = "The lightest aluminuim tanks allow for 30% less energy spent when air-striking or jumping around and 20% more ammo. Light as a feather, deadly as a Phoenix.";
		flamethrower.Description[3] = "Forget biofuel, this is jet fuel on Steroids for an extra 25% damage. ";
		flamethrower.Description[4] = "Can you spell N-A-P-A-L-M? Twin fuel tanks allow for 33% more ammo capacity.";
		
		flamethrower.AmmoPrice = 75;
		flamethrower.CurrentLevel = 1;
		
		flamethrower.DamagePerRound = new int[5];
		flamethrower.DamagePerRound[0] = (int)(1.2f * 50);
		flamethrower.DamagePerRound[1] = (int)(1.5f * 50);
		flamethrower.DamagePerRound[2] = (int)(1.5f * 50);
		flamethrower.DamagePerRound[3] = (int)(2f * 50);
		flamethrower.DamagePerRound[4] = (int)(2f * 50);
		
		flamethrower.EnergySpentJumping = new float[5];
		flamethrower.EnergySpentJumping[0] = 1f;
		flamethrower.EnergySpentJumping[1] = 1f;
		flamethrower.EnergySpentJumping[2] = 0.7f;
		flamethrower.EnergySpentJumping[3] = 0.7f;
		flamethrower.EnergySpentJumping[4] = 0.7f;
		
		flamethrower.SlidePerRound = new float[5];
		flamethrower.SlidePerRound[0] = 0f;
		flamethrower.SlidePerRound[1] = 0f;
		flamethrower.SlidePerRound[2] = 0f;
		flamethrower.SlidePerRound[3] = 0f;
		flamethrower.SlidePerRound[4] = 0f;
		
		flamethrower.RoundsPerSecond = new int[5];
		flamethrower.RoundsPerSecond[0] = 5;
		flamethrower.RoundsPerSecond[1] = 5;
		flamethrower.RoundsPerSecond[2] = 5;
		flamethrower.RoundsPerSecond[3] = 5;
		flamethrower.RoundsPerSecond[4] = 5;
		
		flamethrower.MaxAmountOfAmmo = new int[5];
		flamethrower.MaxAmountOfAmmo[0] = 100;
		flamethrower.MaxAmountOfAmmo[1] = 120;
		flamethrower.MaxAmountOfAmmo[2] = 150;
		flamethrower.MaxAmountOfAmmo[3] = 150;
		flamethrower.MaxAmountOfAmmo[4] = 200;
		
		flamethrower.RequiredFirepower = 6;
		flamethrower.RequiredSpeed = 3;
		flamethrower.RequiredStrength = 5;
		flamethrower.Name = WeaponName.Flamethrower;
		flamethrower.Owned = false;
		
		flamethrower.Price = new int[5];
		flamethrower.Price[0] = 2000;
		flamethrower.Price[1] = 3000;
		flamethrower.Price[2] = 4000;
		flamethrower.Price[3] = 5000;
		flamethrower.Price[4] = 6000;
		
		flamethrower.RangeX = new float[5];
		flamethrower.RangeX[0] = 2.4f;
		flamethrower.RangeX[1] = 2.4f;
		flamethrower.RangeX[2] = 2.4f;
		flamethrower.RangeX[3] = 2.4f;
		flamethrower.RangeX[4] = 2.4f;
		
		flamethrower.RangeZ = new float[5];
		flamethrower.RangeZ[0] = 1f;
		flamethrower.RangeZ[1] = 1f;
		flamethrower.RangeZ[2] = 1f;
		flamethrower.RangeZ[3] = 1f;
		flamethrower.RangeZ[4] = 1f;
		
		flamethrower.CriticalHitChance = new float[5];
		flamethrower.CriticalHitChance[0] = 0.02f;
		flamethrower.CriticalHitChance[1] = 0.02f;
		flamethrower.CriticalHitChance[2] = 0.02f;
		flamethrower.CriticalHitChance[3] = 0.02f;
		flamethrower.CriticalHitChance[4] = 0.02f;
		
		flamethrower.WType = WeaponType.FirearmContinuousShot;
		
		mWeaponInventory.Add(WeaponName.Flamethrower, flamethrower);
		#endregion
		
		#region Minigun
		InventoryWeapon minigun = new InventoryWeapon();
		// The Minigun fires 20 rounds per second, the highest rate here, so its level-1 rating is
		// 25 × 20 = 500.
		minigun.NameTextual = "MINIGUN";
		
		minigun.Description = new string[5];
		minigun.Description[0] = "Not a mini gun, but a minigun. May be awkward if you get those mixed up and try sticking it in your pants.";
		minigun.Description[1] = "You'd be surprised what mixing a little paprika with your gunpowder will do. Expect 20% more kick in your firepower and 20% more ammo capacity.";
		minigun.Description[2] = "Why a minigun needs 200 moving parts beats me, but removing 50 \"extra\" ones lightens the load and gives you 30% more energy to jump at your enemies and 15% more ammo.";
		minigun.Description[3] = "Replace lead bullets with silver and whadya know, 20% more splatter effect and blood and guts and just a whole lot more gorey.";
		minigun.Description[4] = "Nanotech puts a laser sight on each bullet for +50% chance of a critical blow, and being smaller allows 15% more ammo in your pocket.";
		
		minigun.AmmoPrice = 100;
		minigun.CurrentLevel = 1;
		
		minigun.DamagePerRound = new int[5];
		minigun.DamagePerRound[0] = (int)(1f*25);
		minigun.DamagePerRound[1] = (int)(1.2f*25);
		minigun.DamagePerRound[2] = (int)(1.2f*25);
		minigun.DamagePerRound[3] = (int)(1.4f*25);
		minigun.DamagePerRound[4] = (int)(1.4f*25);
		
		minigun.EnergySpentJumping = new float[5];
		minigun.EnergySpentJumping[0] = 1f;
		minigun.EnergySpentJumping[1] = 1f;
		minigun.EnergySpentJumping[2] = 0.7f;
		minigun.EnergySpentJumping[3] = 0.7f;
		minigun.EnergySpentJumping[4] = 0.7f;
		
		minigun.SlidePerRound = new float[5];
		minigun.SlidePerRound[0] = 0.7f;
		minigun.SlidePerRound[1] = 0.7f;
		minigun.SlidePerRound[2] = 0.7f;
		minigun.SlidePerRound[3] = 0.7f;
		minigun.SlidePerRound[4] = 0.7f;
		
		minigun.RoundsPerSecond = new int[5];
		minigun.RoundsPerSecond[0] = 20;
		minigun.RoundsPerSecond[1] = 20;
		minigun.RoundsPerSecond[2] = 20;
		minigun.RoundsPerSecond[3] = 20;
		minigun.RoundsPerSecond[4] = 20;
		
		minigun.MaxAmountOfAmmo = new int[5];
		minigun.MaxAmountOfAmmo[0] = 500;
		minigun.MaxAmountOfAmmo[1] = 600;
		minigun.MaxAmountOfAmmo[2] = 700;
		minigun.MaxAmountOfAmmo[3] = 700;
		minigun.MaxAmountOfAmmo[4] = 800;
		
		minigun.RequiredFirepower = 7;
		minigun.RequiredSpeed = 3;
		minigun.RequiredStrength = 7;
		minigun.Name = WeaponName.Minigun;
		minigun.Owned = false;
		
		minigun.Price = new int[5];
		minigun.Price[0] = 2500;
		minigun.Price[1] = 4000;
		minigun.Price[2] = 6000;
		minigun.Price[3] = 8000;
		minigun.Price[4] = 10000;
		
		minigun.RangeX = new float[5];
		minigun.RangeX[0] = 5f;
		minigun.RangeX[1] = 5f;
		minigun.RangeX[2] = 5f;
		minigun.RangeX[3] = 5f;
		minigun.RangeX[4] = 5f;
		
		minigun.RangeZ = new float[5];
		minigun.RangeZ[0] = 1f;
		minigun.RangeZ[1] = 1f;
		minigun.RangeZ[2] = 1f;
		minigun.RangeZ[3] = 1f;
		minigun.RangeZ[4] = 1f;
		
		minigun.CriticalHitChance = new float[5];
		minigun.CriticalHitChance[0] = 0.01f;
		minigun.CriticalHitChance[1] = 0.01f;
		minigun.CriticalHitChance[2] = 0.01f;
		minigun.CriticalHitChance[3] = 0.01f;
		minigun.CriticalHitChance[4] = 0.015f;
		
		minigun.WType = WeaponType.FirearmContinuousShot;
		
		mWeaponInventory.Add(WeaponName.Minigun, minigun);
		#endregion
		
		#region Bazooka
		InventoryWeapon bazooka = new InventoryWeapon();
		// The Bazooka deals 80*20 = 1600 per round at 1 round per second, the highest level-1
		// rating of all weapons. It carries only 3 rounds at level 1, and its crit chance is 0 at
		// every level.
		bazooka.NameTextual = "BAZOOKA";
		
		bazooka.Description = new string[5];
		bazooka.Description[0] = "Fire and forget ...";
		bazooka.Description[1] = "The cold war brought about some great things, like laser targeting for higher precision and targeting. Get an extra 15% damage by actually hitting the target.";
		bazooka.Description[2] = "Heavy machinary doesn't have to be heavy. Replace all those EXTRA parts with lightweight counterparts to use 20% less energy jumping, and get one more round.";
		bazooka.Description[3] = "The Wrapper(tm) allows the bazooka to actually wrap around the target before exploding, giving it an extra 15% more damage power.";
		bazooka.Description[4] = "Found a shrink ray and used it on those extra large bazooka blasts. Now you can carry around an extra zooka and increase damage by 20%.";
		
		bazooka.AmmoPrice = 150;
		bazooka.CurrentLevel = 1;
		
		bazooka.DamagePerRound = new int[5];
		bazooka.DamagePerRound[0] = 80*20;
		bazooka.DamagePerRound[1] = 90*20;
		bazooka.DamagePerRound[2] = 90*20;
		bazooka.DamagePerRound[3] = 100*20;
		bazooka.DamagePerRound[4] = 120*20;
		
		bazooka.EnergySpentJumping = new float[5];
		bazooka.EnergySpentJumping[0] = 1f;
		bazooka.EnergySpentJumping[1] = 1f;
		bazooka.EnergySpentJumping[2] = 0.7f;
		bazooka.EnergySpentJumping[3] = 0.7f;
		bazooka.EnergySpentJumping[4] = 0.7f;
		
		bazooka.SlidePerRound = new float[5];
		bazooka.SlidePerRound[0] = 0f;
		bazooka.SlidePerRound[1] = 0f;
		bazooka.SlidePerRound[2] = 0f;
		bazooka.SlidePerRound[3] = 0f;
		bazooka.SlidePerRound[4] = 0f;
		
		bazooka.MaxAmountOfAmmo = new int[5];
		bazooka.MaxAmountOfAmmo[0] = 3;
		bazooka.MaxAmountOfAmmo[1] = 3;
		bazooka.MaxAmountOfAmmo[2] = 4;
		bazooka.MaxAmountOfAmmo[3] = 5;
		bazooka.MaxAmountOfAmmo[4] = 5;
		
		bazooka.RequiredFirepower = 7;
		bazooka.RequiredSpeed = 4;
		bazooka.RequiredStrength = 7;
		bazooka.Name = WeaponName.Bazooka;
		bazooka.Owned = false;
		
		bazooka.Price = new int[5];
		bazooka.Price[0] = 2000;
		bazooka.Price[1] = 3000;
		bazooka.Price[2] = 4000;
		bazooka.Price[3] = 5000;
		bazooka.Price[4] = 6000;
		
		bazooka.RangeX = new float[5];
		bazooka.RangeX[0] = 2f;
		bazooka.RangeX[1] = 2f;
		bazooka.RangeX[2] = 2f;
		bazooka.RangeX[3] = 2f;
		bazooka.RangeX[4] = 2f;
		
		bazooka.RangeZ = new float[5];
		bazooka.RangeZ[0] = 1f;
		bazooka.RangeZ[1] = 1f;
		bazooka.RangeZ[2] = 1f;
		bazooka.RangeZ[3] = 1f;
		bazooka.RangeZ[4] = 1f;
		
		bazooka.CriticalHitChance = new float[5];
		bazooka.CriticalHitChance[0] = 0f;
		bazooka.CriticalHitChance[1] = 0f;
		bazooka.CriticalHitChance[2] = 0f;
		bazooka.CriticalHitChance[3] = 0f;
		bazooka.CriticalHitChance[4] = 0f;
		
		bazooka.RoundsPerSecond = new int[5];
		bazooka.RoundsPerSecond[0] = 1;
		bazooka.RoundsPerSecond[1] = 1;
		bazooka.RoundsPerSecond[2] = 1;
		bazooka.RoundsPerSecond[3] = 1;
		bazooka.RoundsPerSecond[4] = 1;
		
		bazooka.WType = WeaponType.FirearmSingleShot;
		
		mWeaponInventory.Add(WeaponName.Bazooka, bazooka);
		#endregion
		
		#region Plasmagun
		InventoryWeapon plasmaGun = new InventoryWeapon();
		// The Plasmagun is the only FirearmPressAndRelease type. Its level 1 rates 150 × 10 =
		// 1500. Its ammo caps are 10f times a factor: 10 at level 1 and 11 at level 2.
		plasmaGun.NameTextual = "PLASMAGUN";
		
		plasmaGun.Description = new string[5];
		plasmaGun.Description[0] = "Brought this souvenir back from my visit to Area 51. They said not to use rechargable batteries, but nobody said it would melt Vamps.";
		plasmaGun.Description[1] = "Love taking things apart and putting them back together. This time, I managed to fit in an extra 20% more ammo, instead of some extra parts.";
		plasmaGun.Description[2] = "This anti-grav button on the side, allows for 25% more damage and an extra round. At least that's what the instruction manual says.";
		plasmaGun.Description[3] = "Tuning the weapon frequency to harvest nearby cell tower signals give an extra 50% chance of a critical hit.";
		plasmaGun.Description[4] = "Walking around with a Mini-UPS allows for a 20% more damage and 2 more rounds, while still keeping that geeky look about yourself.";
		
		plasmaGun.AmmoPrice = 200;
		plasmaGun.CurrentLevel = 1;
		
		plasmaGun.DamagePerRound = new int[5];
		plasmaGun.DamagePerRound[0] = (int)(7.5f*20);
		plasmaGun.DamagePerRound[1] = (int)(7.5f*20);
		plasmaGun.DamagePerRound[2] = (int)(9.5f*20);
		plasmaGun.DamagePerRound[3] = (int)(9.5f*20);
		plasmaGun.DamagePerRound[4] = (int)(12f*20);
		
		plasmaGun.EnergySpentJumping = new float[5];
		plasmaGun.EnergySpentJumping[0] = 1f;
		plasmaGun.EnergySpentJumping[1] = 0.7f;
		plasmaGun.EnergySpentJumping[2] = 0.7f;
		plasmaGun.EnergySpentJumping[3] = 0.7f;
		plasmaGun.EnergySpentJumping[4] = 0.7f;
		
		plasmaGun.SlidePerRound = new float[5];
		plasmaGun.SlidePerRound[0] = 0f;
		plasmaGun.SlidePerRound[1] = 0f;
		plasmaGun.SlidePerRound[2] = 0f;
		plasmaGun.SlidePerRound[3] = 0f;
		plasmaGun.SlidePerRound[4] = 0f;
		
		plasmaGun.RoundsPerSecond = new int[5];
		plasmaGun.RoundsPerSecond[0] = 10;
		plasmaGun.RoundsPerSecond[1] = 10;
		plasmaGun.RoundsPerSecond[2] = 10;
		plasmaGun.RoundsPerSecond[3] = 10;
		plasmaGun.RoundsPerSecond[4] = 10;
		
		plasmaGun.MaxAmountOfAmmo = new int[5];
		plasmaGun.MaxAmountOfAmmo[0] = (int)(10f);
		plasmaGun.MaxAmountOfAmmo[1] = (int)(10f*1.1f);
		plasmaGun.MaxAmountOfAmmo[2] = (int)(10f*1.2f);
		plasmaGun.MaxAmountOfAmmo[3] = (int)(10f*1.2f);
		plasmaGun.MaxAmountOfAmmo[4] = (int)(10f*1.4f);
		
		plasmaGun.RequiredFirepower = 9;
		plasmaGun.RequiredSpeed = 4;
		plasmaGun.RequiredStrength = 8;
		plasmaGun.Name = WeaponName.Plasmagun;
		plasmaGun.Owned = false;
		
		plasmaGun.Price = new int[5];
		plasmaGun.Price[0] = 5000;
		plasmaGun.Price[1] = 7000;
		plasmaGun.Price[2] = 10000;
		plasmaGun.Price[3] = 12000;
		plasmaGun.Price[4] = 15000;
		
		plasmaGun.RangeX = new float[5];
		plasmaGun.RangeX[0] = 2f;
		plasmaGun.RangeX[1] = 2f;
		plasmaGun.RangeX[2] = 2f;
		plasmaGun.RangeX[3] = 2f;
		plasmaGun.RangeX[4] = 2f;
		
		plasmaGun.RangeZ = new float[5];
		plasmaGun.RangeZ[0] = 1f;
		plasmaGun.RangeZ[1] = 1f;
		plasmaGun.RangeZ[2] = 1f;
		plasmaGun.RangeZ[3] = 1f;
		plasmaGun.RangeZ[4] = 1f;
		
		plasmaGun.CriticalHitChance = new float[5];
		plasmaGun.CriticalHitChance[0] = 0.01f;
		plasmaGun.CriticalHitChance[1] = 0.01f;
		plasmaGun.CriticalHitChance[2] = 0.01f;
		plasmaGun.CriticalHitChance[3] = 0.015f;
		plasmaGun.CriticalHitChance[4] = 0.015f;
		
		plasmaGun.WType = WeaponType.FirearmPressAndRelease;
		
		mWeaponInventory.Add(WeaponName.Plasmagun, plasmaGun);
		#endregion
		
		#region Chainsaw
		InventoryWeapon chainsaw = new InventoryWeapon();
		// The Chainsaw is typed as a continuous firearm with ammo, not melee, so
		// GetMostPowerfulWeaponWithAmmo picks it only while it has ammo. Its RangeX of 1 is the
		// shortest here.
		chainsaw.NameTextual = "CHAINSAW";
		
		chainsaw.Description = new string[5];
		chainsaw.Description[0] = "The M2500 chainsaw will go through a Chestnut tree in under 8 seconds. Imagine what it'll do to soft cold Vampire flesh.";
		chainsaw.Description[1] = "98 octane goes the extra mile when you need more umf. 20% more damage.";
		chainsaw.Description[2] = "How the hell can you make a chainsaw lighter? I dunno, but those \"made in china\" dudes do. 20% less energy spent while jumping and 50% more ammo.";
		chainsaw.Description[3] = "Replaced the steel teeth with actual Vamp teeth. They're lighter, tougher and in a huge supply at the moment. 25% more damage.";
		chainsaw.Description[4] = "Twin gas tanks and streamlined design manage to squeeze in 33% more fuel and make the chainsaw 25% more deadly.";
		
		chainsaw.AmmoPrice = 75;
		chainsaw.CurrentLevel = 1;
		
		chainsaw.DamagePerRound = new int[5];
		chainsaw.DamagePerRound[0] = (int)(1f*50);
		chainsaw.DamagePerRound[1] = (int)(1.2f*50);
		chainsaw.DamagePerRound[2] = (int)(1.2f*50);
		chainsaw.DamagePerRound[3] = (int)(1.5f*50);
		chainsaw.DamagePerRound[4] = (int)(2f*50);
		
		chainsaw.EnergySpentJumping = new float[5];
		chainsaw.EnergySpentJumping[0] = 1f;
		chainsaw.EnergySpentJumping[1] = 1f;
		chainsaw.EnergySpentJumping[2] = 0.7f;
		chainsaw.EnergySpentJumping[3] = 0.7f;
		chainsaw.EnergySpentJumping[4] = 0.7f;
		
		chainsaw.SlidePerRound = new float[5];
		chainsaw.SlidePerRound[0] = 0f;
		chainsaw.SlidePerRound[1] = 0f;
		chainsaw.SlidePerRound[2] = 0f;
		chainsaw.SlidePerRound[3] = 0f;
		chainsaw.SlidePerRound[4] = 0f;
		
		chainsaw.RoundsPerSecond = new int[5];
		chainsaw.RoundsPerSecond[0] = 10;
		chainsaw.RoundsPerSecond[1] = 10;
		chainsaw.RoundsPerSecond[2] = 10;
		chainsaw.RoundsPerSecond[3] = 10;
		chainsaw.RoundsPerSecond[4] = 10;
		
		chainsaw.MaxAmountOfAmmo = new int[5];
		chainsaw.MaxAmountOfAmmo[0] = (int)(200f);
		chainsaw.MaxAmountOfAmmo[1] = (int)(200f);
		chainsaw.MaxAmountOfAmmo[2] = (int)(300f);
		chainsaw.MaxAmountOfAmmo[3] = (int)(300f);
		chainsaw.MaxAmountOfAmmo[4] = (int)(400f);
		
		chainsaw.RequiredFirepower = 5;
		chainsaw.RequiredSpeed = 5;
		chainsaw.RequiredStrength = 5;
		chainsaw.Name = WeaponName.Chainsaw;
		chainsaw.Owned = false;
		
		chainsaw.Price = new int[5];
		chainsaw.Price[0] = 750;
		chainsaw.Price[1] = 1250;
		chainsaw.Price[2] = 2000;
		chainsaw.Price[3] = 2500;
		chainsaw.Price[4] = 3000;
		
		chainsaw.RangeX = new float[5];
		chainsaw.RangeX[0] = 1f;
		chainsaw.RangeX[1] = 1f;
		chainsaw.RangeX[2] = 1f;
		chainsaw.RangeX[3] = 1f;
		chainsaw.RangeX[4] = 1f;
		
		chainsaw.RangeZ = new float[5];
		chainsaw.RangeZ[0] = 1f;
		chainsaw.RangeZ[1] = 1f;
		chainsaw.RangeZ[2] = 1f;
		chainsaw.RangeZ[3] = 1f;
		chainsaw.RangeZ[4] = 1f;
		
		chainsaw.CriticalHitChance = new float[5];
		chainsaw.CriticalHitChance[0] = 0.02f;
		chainsaw.CriticalHitChance[1] = 0.02f;
		chainsaw.CriticalHitChance[2] = 0.02f;
		chainsaw.CriticalHitChance[3] = 0.02f;
		chainsaw.CriticalHitChance[4] = 0.03f;
		
		chainsaw.WType = WeaponType.FirearmContinuousShot;
		
		mWeaponInventory.Add(WeaponName.Chainsaw, chainsaw);
		#endregion
		
		#region Bird
		InventoryWeapon bird = new InventoryWeapon();
		// The enum member Bird displays as TWEETS. Its damage is 1.5f*20 = 30, then 2.25f*20 = 45,
		// then 70 from level 4, with ammo from 5 to 7.
		bird.NameTextual = "TWEETS";
		
		bird.Description = new string[5];
		bird.Description[0] = "Take wringing a bird's neck to the next level, by actually ... wringing a bird's neck. Vampire's can't take that awful screeching as their heads explode.";
		bird.Description[1] = "Add some metal studs to your shirt sleeves, for crushing the bird's wind pipe just that little bit harder whilst adding 50% more damage to its scream.";
		bird.Description[2] = "Hormone treatment allows for lighter birds, and saves you 20% energy while jumping and air-striking. Also allows for that one extra scream.";
		bird.Description[3] = "Don't just squeeze the bird, use these tiny tweezers to pull out some feathers while in mid-scream to add an extra 50% damage to sensitive vampire ears.";
		bird.Description[4] = "Free range birds can take a lot more beating, so this breed of birds allows for double the scream for critical damage and one extra SQUEEEEM.";
		
		bird.AmmoPrice = 75;
		bird.CurrentLevel = 1;
		
		
		bird.DamagePerRound = new int[5];
		bird.DamagePerRound[0] = (int)(1.5f*20);
		bird.DamagePerRound[1] = (int)(2.25f*20);
		bird.DamagePerRound[2] = (int)(2.25f*20);
		bird.DamagePerRound[3] = (int)(3.5f*20);
		bird.DamagePerRound[4] = (int)(3.5f*20);
		
		bird.EnergySpentJumping = new float[5];
		bird.EnergySpentJumping[0] = 1f;
		bird.EnergySpentJumping[1] = 1f;
		bird.EnergySpentJumping[2] = 0.7f;
		bird.EnergySpentJumping[3] = 0.7f;
		bird.EnergySpentJumping[4] = 0.7f;
		
		bird.SlidePerRound = new float[5];
		bird.SlidePerRound[0] = 0f;
		bird.SlidePerRound[1] = 0f;
		bird.SlidePerRound[2] = 0f;
		bird.SlidePerRound[3] = 0f;
		bird.SlidePerRound[4] = 0f;
		
		bird.MaxAmountOfAmmo = new int[5];
		bird.MaxAmountOfAmmo[0] = (int)(5f);
		bird.MaxAmountOfAmmo[1] = (int)(5f);
		bird.MaxAmountOfAmmo[2] = (int)(6f);
		bird.MaxAmountOfAmmo[3] = (int)(6f);
		bird.MaxAmountOfAmmo[4] = (int)(7f);
		
		bird.RequiredFirepower = 6;
		bird.RequiredSpeed = 6;
		bird.RequiredStrength = 6;
		bird.Name = WeaponName.Bird;
		bird.Owned = false;
		
		bird.Price = new int[5];
		bird.Price[0] = 2000;
		bird.Price[1] = 4000;
		bird.Price[2] = 6000;
		bird.Price[3] = 8000;
		bird.Price[4] = 10000;
		
		bird.RangeX = new float[5];
		bird.RangeX[0] = 2f;
		bird.RangeX[1] = 2f;
		bird.RangeX[2] = 2f;
		bird.RangeX[3] = 2f;
		bird.RangeX[4] = 2f;
		
		bird.RangeZ = new float[5];
		bird.RangeZ[0] = 1f;
		bird.RangeZ[1] = 1f;
		bird.RangeZ[2] = 1f;
		bird.RangeZ[3] = 1f;
		bird.RangeZ[4] = 1f;
		
		bird.CriticalHitChance = new float[5];
		bird.CriticalHitChance[0] = 0.02f;
		bird.CriticalHitChance[1] = 0.02f;
		bird.CriticalHitChance[2] = 0.02f;
		bird.CriticalHitChance[3] = 0.02f;
		bird.CriticalHitChance[4] = 0.04f;
		
		bird.RoundsPerSecond = new int[5];
		bird.RoundsPerSecond[0] = 1;
		bird.RoundsPerSecond[1] = 1;
		bird.RoundsPerSecond[2] = 1;
		bird.RoundsPerSecond[3] = 1;
		bird.RoundsPerSecond[4] = 1;
		
		bird.WType = WeaponType.FirearmSingleShot;
		
		mWeaponInventory.Add(WeaponName.Bird, bird);
		#endregion
		
		#region Bowl
		InventoryWeapon bowl = new InventoryWeapon();
		// The Bowl gets no RoundsPerSecond or CriticalHitChance here, so WeaponComparison's null
		// test on the rate decides how it ranks. It still has MaxAmountOfAmmo, so SetWeaponAmmo
		// stores ammo for it.
		bowl.NameTextual = "BOWL";
		
		bowl.Description = new string[5];
		bowl.Description[0] = "Snap, Crackle, BURRRRP. Beans for breakfast? Tasty, yummy, and a helluva lotta heart-burn.";
		bowl.Description[1] = "Ever squished 100 baked beans into a small bite-sized bundle of goodness? De-li-cious. Carry 30% more food with this upgrade.";
		bowl.Description[2] = "Leaving the beans basking in whiskey for a fort-night, really brings out that deep earthy flavor. 20% more energy to waste.";
		bowl.Description[3] = "Bake 'em, stomp 'em, run them over with a steamroller and scoop them up into a whammy packed bowl of delicious runny beans allowing 25% more food.";
		bowl.Description[4] = "Bean flavoured energy bars? Come-on, what'll they come up with next? Bacon flavoured gum balls? Still, they pack 20% more energy than regulars.";
		
		bowl.AmmoPrice = 75;
		bowl.CurrentLevel = 1;
		
		bowl.DamagePerRound = new int[5];
		// Damage is 40, 40, 1.25f*40 = 50, 50, 60.
		bowl.DamagePerRound[0] = (int)(1f*40);
		bowl.DamagePerRound[1] = (int)(1f*40);
		bowl.DamagePerRound[2] = (int)(1.25f*40);
		bowl.DamagePerRound[3] = (int)(1.25f*40);
		bowl.DamagePerRound[4] = (int)(1.5f*40);
		
		bowl.EnergySpentJumping = new float[5];
		bowl.EnergySpentJumping[0] = 1f;
		bowl.EnergySpentJumping[1] = 1f;
		bowl.EnergySpentJumping[2] = 1f;
		bowl.EnergySpentJumping[3] = 1f;
		bowl.EnergySpentJumping[4] = 1f;
		
		bowl.SlidePerRound = new float[5];
		bowl.SlidePerRound[0] = 0f;
		bowl.SlidePerRound[1] = 0f;
		bowl.SlidePerRound[2] = 0f;
		bowl.SlidePerRound[3] = 0f;
		bowl.SlidePerRound[4] = 0f;
		
		bowl.MaxAmountOfAmmo = new int[5];
		bowl.MaxAmountOfAmmo[0] = (int)(3f);
		bowl.MaxAmountOfAmmo[1] = (int)(4f);
		bowl.MaxAmountOfAmmo[2] = (int)(4f);
		bowl.MaxAmountOfAmmo[3] = (int)(5f);
		bowl.MaxAmountOfAmmo[4] = (int)(5f);
		
		bowl.RequiredFirepower = 0;
		bowl.RequiredSpeed = 3;
		bowl.RequiredStrength = 3;
		bowl.Name = WeaponName.Bowl;
		bowl.Owned = false;
		
		bowl.Price = new int[5];
		bowl.Price[0] = 500;
		bowl.Price[1] = 1500;
		bowl.Price[2] = 2500;
		bowl.Price[3] = 3500;
		bowl.Price[4] = 5000;
		
		bowl.RangeX = new float[5];
		bowl.RangeX[0] = 2f;
		bowl.RangeX[1] = 2f;
		bowl.RangeX[2] = 2f;
		bowl.RangeX[3] = 2f;
		bowl.RangeX[4] = 2f;
		
		bowl.RangeZ = new float[5];
		bowl.RangeZ[0] = 1f;
		bowl.RangeZ[1] = 1f;
		bowl.RangeZ[2] = 1f;
		bowl.RangeZ[3] = 1f;
		bowl.RangeZ[4] = 1f;
		
		bowl.WType = WeaponType.FirearmSingleShot;
		
		mWeaponInventory.Add(WeaponName.Bowl, bowl);
		#endregion
		#endregion
	
		#region LevelNames
		// Ten names, one per level index, the same indexes used by the highscores and
		// GetLevelName.
		mLevelsNames = new string[10];
		
		mLevelsNames[0] = "SUBURBIA";
		mLevelsNames[1] = "DOWNTOWN";
		mLevelsNames[2] = "VAMPTASIA";
		mLevelsNames[3] = "SUBWAY";
		mLevelsNames[4] = "VAMP ST.";
		mLevelsNames[5] = "SUBWAY";
		mLevelsNames[6] = "JUNKYARD";
		mLevelsNames[7] = "SUBWAY";
		mLevelsNames[8] = "CEMITERY";
		mLevelsNames[9] = "CASTLE";
		#endregion
	}
	
	/// <summary>
	/// Returns false for a name with no catalogue entry, such as Nada, instead of throwing.
	/// </summary>
	public bool IsWeaponOwned(WeaponName weaponName)
	{
		if(mWeaponInventory.ContainsKey(weaponName))
		{
			return mWeaponInventory[weaponName].Owned;
		}
		return false;
	}
	
	/// <summary>
	/// Nada counts too, so this returns true for Nada whenever the loadout has an empty slot.
	/// </summary>
	public bool IsWeaponEquipped(WeaponName weaponName)
	{
		return mEquippedWeapons.Contains(weaponName);
	}
	
	/// <summary>
	/// True when any requirement exceeds the player's level. Coins are not considered, unlike in
	/// CanBuyWeapon. The indexer throws for Nada.
	/// </summary>
	public bool IsStatsLocked(WeaponName weaponName)
	{
		if(mWeaponInventory[weaponName].RequiredFirepower <= mPlayerFirepowerLevel &&
			mWeaponInventory[weaponName].RequiredSpeed <= mPlayerSpeedLevel &&
			mWeaponInventory[weaponName].RequiredStrength <= mPlayerStrengthLevel)
		{
			return false;	
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns the stored object itself, so changes made through it are what SaveGame writes.
	/// </summary>
	public InventoryWeapon GetWeapon(WeaponName weaponName)
	{
		return mWeaponInventory[weaponName];
	}
	
	/// <summary>
	/// Speed factor from loadout size. Slots beyond 3, empty ones included, count as load, strength
	/// plus speed offsets part of it, and the remainder maps to 0.7 minus 0.1 per extra unit, with
	/// a floor of 0.2. Six slots with strength 4 and speed 3: load 3, offset (int)(7/5.5) = 1, load
	/// 2, result 0.6.
	/// </summary>
	public float GetWeightFactor()
	{
		int armed = mEquippedWeapons.Count - 3;		//less than 3 mans no penalty, even he's wearing all 3 weapons
		if ( armed <= 0)
		{
			return 1f;
		}
		
		float bonus = 1f/5.5f;
		// The (int) cast truncates, so strength plus speed of 5 cancels no extra slot, and 6 to 10
		// cancel one.
		armed -= (int)((mPlayerStrengthLevel + mPlayerSpeedLevel)*bonus);
		if ( armed <= 0)
		{
			return 1f;
		}
		
		//armed should > 1 now
		return 0.7f - Mathf.Min(0.5f, (armed-1)*0.1f);
	}
	
	/// <summary>
	/// Wipes Unity's PlayerPrefs and the cloud data, then reruns Awake. Awake rebuilds the
	/// containers, seeds a new game when neither store holds a Version key, and authenticates
	/// again. Subscribed callbacks live in fields that Awake does not touch, so they stay attached.
	/// </summary>
	public void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
		JCloudData.DeleteAll();
		Awake();
	}
	
	/// <summary>
	/// Writes the local copy first, and the cloud copy only when CloudSync is on.
	/// </summary>
	public void SaveGame()
	{
		SaveGameLocal();
		if(Instance.CloudSync)
		{
			SaveGameCloud();
		}
	}
	
	/// <summary>
	/// Writes each persisted field through EncryptedPlayerPrefs: booleans as 1 or 0, lists as a
	/// count key plus numbered keys, enums as their int values. LoadGameLocal reads the same keys,
	/// and SaveGameCloud writes the same set to the cloud store, so a new key belongs in all four
	/// methods.
	/// </summary>
	public void SaveGameLocal()
	{
		EncryptedPlayerPrefs.SetString("Version", GameVersion);
		EncryptedPlayerPrefs.SetInt("PSL", mPlayerStrengthLevel);
		EncryptedPlayerPrefs.SetInt("PSTL", mPlayerStaminaLevel);
		EncryptedPlayerPrefs.SetInt("PFL", mPlayerFirepowerLevel);
		EncryptedPlayerPrefs.SetInt("PSPL", mPlayerSpeedLevel);
		EncryptedPlayerPrefs.SetInt("PXPPA", mXPPointsAvailable);
		EncryptedPlayerPrefs.SetFloat("PE", mPlayerEnergy);
		EncryptedPlayerPrefs.SetFloat("PVE", mPlayerVariableEnergy);
		EncryptedPlayerPrefs.SetFloat("PXP", mPlayerXP);
		EncryptedPlayerPrefs.SetInt("PC", mNumberOfCoins);
		EncryptedPlayerPrefs.SetInt("WBU", (int)mWeaponBeingUsed);
		EncryptedPlayerPrefs.SetInt("LLP", mLastLevelPlayed);
		EncryptedPlayerPrefs.SetInt("LSLP", mLastSubLevelPlayed);
		
		if(mStartMainMenuInMap == true)
		{
			EncryptedPlayerPrefs.SetInt("SMMM", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("SMMM", 0);	
		}
		
		EncryptedPlayerPrefs.SetInt("LCHP", mLastCheckPoint);
		EncryptedPlayerPrefs.SetString("LTL", mLevelToLoad);
		EncryptedPlayerPrefs.SetInt("SCO", mScore);
		
		// The loadout is saved as a count plus one key per slot, empty slots included: [Pistol,
		// Nada, Bat] writes NEW = 3 and NEW0, NEW1, NEW2. Keys left from a longer earlier loadout
		// stay but are not read past the count.
		EncryptedPlayerPrefs.SetInt("NEW", mEquippedWeapons.Count);
		for(int i = 0; i < mEquippedWeapons.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("NEW"+i, (int)mEquippedWeapons[i]);
		}
		
		EncryptedPlayerPrefs.SetInt("TPOI", mTotalPoints);
		EncryptedPlayerPrefs.SetInt("TKIL", mTotalKills);
		
		// The fixed 10 matches the table size set in Awake.
		for(int i = 0; i < 10; i++)
		{
			EncryptedPlayerPrefs.SetInt("CHS"+i, mCampaignHighscore[i]);	
		}
		
		for(int i = 0; i < 10; i++)
		{
			EncryptedPlayerPrefs.SetInt("SHS"+i, mSurvivalHighscore[i]);	
		}
		int totalWeaponsOwned = 0;
		
		// Only owned weapons are written, packed in enumeration order. Owning Pistol, Shotgun and
		// Bat writes POW0 to POW2 with each one's level and ammo. Unowned weapons' levels are not
		// saved.
		foreach(KeyValuePair<WeaponName, InventoryWeapon> p in mWeaponInventory)
		{
			if(p.Value.Owned)
			{
				EncryptedPlayerPrefs.SetInt("POW"+totalWeaponsOwned, (int)p.Value.Name);
				EncryptedPlayerPrefs.SetInt("POWL"+totalWeaponsOwned, p.Value.CurrentLevel);
				EncryptedPlayerPrefs.SetInt("POWCA"+totalWeaponsOwned, p.Value.CurrentAmmo);
				
				totalWeaponsOwned++;
			}
		}
		
		// The count is written after the loop, once it is known; LoadGame compares it across
		// stores.
		EncryptedPlayerPrefs.SetInt("POW", totalWeaponsOwned);
		
		EncryptedPlayerPrefs.SetInt("MLU", mMaxLevelUnlocked);
		
		// Settings and one-shot flags follow, each as 1 or 0 under its own key.
		if(mSoundOn == true)
		{
			EncryptedPlayerPrefs.SetInt("SO", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("SO", 0);	
		}
		
		if(mMusicOn == true)
		{
			EncryptedPlayerPrefs.SetInt("MO", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("MO", 0);	
		}
		
		if(mPlayIntro == true)
		{
			EncryptedPlayerPrefs.SetInt("SETPI", 1);	
		}
		
		else
		{
			EncryptedPlayerPrefs.SetInt("SETPI", 0);	
		}
		
		if(mAutoWeapon == true)
		{
			EncryptedPlayerPrefs.SetInt("SETAW", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("SETAW", 0);	
		}
		
		if(mCloudSync == true)
		{
			EncryptedPlayerPrefs.SetInt("SETCS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("SETCS", 0);	
		}
		
		if(mPlayedTutorial == true)
		{
			EncryptedPlayerPrefs.SetInt("PT", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("PT", 0);	
		}
		
		if(mShowedWarehouseDialogBox == true)
		{
			EncryptedPlayerPrefs.SetInt("SWDB", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("SWDB", 0);	
		}
		
		if(mRegisteredAtObtenix == true)
		{
			EncryptedPlayerPrefs.SetInt("RAGW", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("RAGW", 0);	
		}
		
		// achievements
		
		if(FirstKill == true)
		{
			// Each achievement flag is written as 1 or 0 under its own ACH key.
			EncryptedPlayerPrefs.SetInt("ACHFK", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHFK", 0);	
		}
		
		if(VampBeater == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHVB", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHVB", 0);	
		}
		
		if(VampSlayer == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHVS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHVS", 0);	
		}
		
		if(NinjaStyle == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHNS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHNS", 0);	
		}
		
		if(NinjaMaster == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHNM", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHNM", 0);	
		}
		
		if(BoneBasher == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHBB", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHBB", 0);	
		}
		
		if(RoastEm == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHRE", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHRE", 0);	
		}
		
		if(Zen == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHZE", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHZE", 0);	
		}
		
		if(Flow == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHFL", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHFL", 0);	
		}
		
		if(BigHeart == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHBH", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHBH", 0);	
		}
		
		if(ManOfSteel == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHMOS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHMOS", 0);	
		}
		
		if(FiveMinuteStint == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHFMS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHFMS", 0);	
		}
		
		if(MrsSullivan == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHMRSS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHMRSS", 0);	
		}
		
		if(MVA == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHMVA", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHMVA", 0);	
		}
		
		if(PuttingTrashOut == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHPTO", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHPTO", 0);	
		}
		
		if(SavedTheWorld == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHSTW", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHSTW", 0);	
		}
		
		if(Overtime == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHOT", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHOT", 0);	
		}
		
		if(JustInTime == true)
		{
			EncryptedPlayerPrefs.SetInt("ACHJIT", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefs.SetInt("ACHJIT", 0);	
		}
		
		// Per-weapon kill counters, saved after the flags. Loading them does not rerun the kill
		// checks.
		EncryptedPlayerPrefs.SetInt("TKILKAT", mKatanaTotalKills);
		EncryptedPlayerPrefs.SetInt("TKILBAT", mBatTotalKills);
		EncryptedPlayerPrefs.SetInt("TKILFLA", mFlameTotalKills);
		
		// Flushes Unity's PlayerPrefs to disk at this point instead of waiting for the engine's
		// save on quit.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Mirror of SaveGameLocal aimed at the cloud store, with the same keys in the same form so
	/// LoadGame can compare values key by key. JCloudData.Save closes the write.
	/// </summary>
	public void SaveGameCloud()
	{
		EncryptedPlayerPrefsCloud.SetString("Version", GameVersion);
		EncryptedPlayerPrefsCloud.SetInt("PSL", mPlayerStrengthLevel);
		EncryptedPlayerPrefsCloud.SetInt("PSTL", mPlayerStaminaLevel);
		EncryptedPlayerPrefsCloud.SetInt("PFL", mPlayerFirepowerLevel);
		EncryptedPlayerPrefsCloud.SetInt("PSPL", mPlayerSpeedLevel);
		EncryptedPlayerPrefsCloud.SetInt("PXPPA", mXPPointsAvailable);
		EncryptedPlayerPrefsCloud.SetFloat("PE", mPlayerEnergy);
		EncryptedPlayerPrefsCloud.SetFloat("PVE", mPlayerVariableEnergy);
		EncryptedPlayerPrefsCloud.SetFloat("PXP", mPlayerXP);
		EncryptedPlayerPrefsCloud.SetInt("PC", mNumberOfCoins);
		EncryptedPlayerPrefsCloud.SetInt("WBU", (int)mWeaponBeingUsed);
		EncryptedPlayerPrefsCloud.SetInt("LLP", mLastLevelPlayed);
		EncryptedPlayerPrefsCloud.SetInt("LSLP", mLastSubLevelPlayed);
		
		if(mStartMainMenuInMap == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("SMMM", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("SMMM", 0);	
		}
		
		EncryptedPlayerPrefsCloud.SetInt("LCHP", mLastCheckPoint);
		EncryptedPlayerPrefsCloud.SetString("LTL", mLevelToLoad);
		EncryptedPlayerPrefsCloud.SetInt("SCO", mScore);
		
		EncryptedPlayerPrefsCloud.SetInt("NEW", mEquippedWeapons.Count);
		for(int i = 0; i < mEquippedWeapons.Count; i++)
		{
			EncryptedPlayerPrefsCloud.SetInt("NEW"+i, (int)mEquippedWeapons[i]);
		}
		
		EncryptedPlayerPrefsCloud.SetInt("TPOI", mTotalPoints);
		EncryptedPlayerPrefsCloud.SetInt("TKIL", mTotalKills);
		
		for(int i = 0; i < 10; i++)
		{
			EncryptedPlayerPrefsCloud.SetInt("CHS"+i, mCampaignHighscore[i]);	
		}
		
		for(int i = 0; i < 10; i++)
		{
			EncryptedPlayerPrefsCloud.SetInt("SHS"+i, mSurvivalHighscore[i]);	
		}
		int totalWeaponsOwned = 0;
		
		foreach(KeyValuePair<WeaponName, InventoryWeapon> p in mWeaponInventory)
		{
			if(p.Value.Owned)
			{
				EncryptedPlayerPrefsCloud.SetInt("POW"+totalWeaponsOwned, (int)p.Value.Name);
				EncryptedPlayerPrefsCloud.SetInt("POWL"+totalWeaponsOwned, p.Value.CurrentLevel);
				EncryptedPlayerPrefsCloud.SetInt("POWCA"+totalWeaponsOwned, p.Value.CurrentAmmo);
				
				totalWeaponsOwned++;
			}
		}
		
		EncryptedPlayerPrefsCloud.SetInt("POW", totalWeaponsOwned);
		
		EncryptedPlayerPrefsCloud.SetInt("MLU", mMaxLevelUnlocked);
		
		if(mSoundOn == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("SO", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("SO", 0);	
		}
		
		if(mMusicOn == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("MO", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("MO", 0);	
		}
		
		if(mPlayIntro == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("SETPI", 1);	
		}
		
		else
		{
			EncryptedPlayerPrefsCloud.SetInt("SETPI", 0);	
		}
		
		if(mAutoWeapon == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("SETAW", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("SETAW", 0);	
		}
		
		if(mCloudSync == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("SETCS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("SETCS", 0);	
		}
		
		if(mPlayedTutorial == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("PT", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("PT", 0);	
		}
		
		if(mShowedWarehouseDialogBox == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("SWDB", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("SWDB", 0);	
		}
		
		if(mRegisteredAtObtenix == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("RAGW", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("RAGW", 0);	
		}
		
		// achievements
		
		if(FirstKill == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHFK", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHFK", 0);	
		}
		
		if(VampBeater == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHVB", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHVB", 0);	
		}
		
		if(VampSlayer == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHVS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHVS", 0);	
		}
		
		if(NinjaStyle == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHNS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHNS", 0);	
		}
		
		if(NinjaMaster == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHNM", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHNM", 0);	
		}
		
		if(BoneBasher == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHBB", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHBB", 0);	
		}
		
		if(RoastEm == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHRE", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHRE", 0);	
		}
		
		if(Zen == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHZE", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHZE", 0);	
		}
		
		if(Flow == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHFL", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHFL", 0);	
		}
		
		if(BigHeart == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHBH", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHBH", 0);	
		}
		
		if(ManOfSteel == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHMOS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHMOS", 0);	
		}
		
		if(FiveMinuteStint == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHFMS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHFMS", 0);	
		}
		
		if(MrsSullivan == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHMRSS", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHMRSS", 0);	
		}
		
		if(MVA == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHMVA", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHMVA", 0);	
		}
		
		if(PuttingTrashOut == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHPTO", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHPTO", 0);	
		}
		
		if(SavedTheWorld == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHSTW", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHSTW", 0);	
		}
		
		if(Overtime == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHOT", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHOT", 0);	
		}
		
		if(JustInTime == true)
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHJIT", 1);	
		}
		
		else	// false
		{
			EncryptedPlayerPrefsCloud.SetInt("ACHJIT", 0);	
		}
		
		EncryptedPlayerPrefsCloud.SetInt("TKILKAT", mKatanaTotalKills);
		EncryptedPlayerPrefsCloud.SetInt("TKILBAT", mBatTotalKills);
		EncryptedPlayerPrefsCloud.SetInt("TKILFLA", mFlameTotalKills);
		
		JCloudData.Save();
	}
	
	/// <summary>
	/// Either store holding a Version key counts as a save; the stored version value is not
	/// checked.
	/// </summary>
	private bool HasSaveGame()
	{
		if(EncryptedPlayerPrefs.HasKey("Version") || EncryptedPlayerPrefsCloud.HasKey("Version"))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Chooses which store to load. With cloud sync off, or no cloud save, it reads local.
	/// Otherwise it compares, in order: the sum of stat levels and unspent points, MLU, the owned
	/// weapon count, the sum of owned weapon levels, the sum of their ammo, and coins. The first
	/// unequal pair picks the store with the larger value, and a full tie loads local.
	/// </summary>
	private void LoadGame()
	{
		// The saved setting is read first: the field still holds the default until a loader runs.
		if(EncryptedPlayerPrefs.HasKey("SETCS"))
		{
			mCloudSync = EncryptedPlayerPrefs.GetInt("SETCS") == 1;
		}
		// CloudSync now reflects the saved local setting, or the default true when the local store
		// lacks SETCS.
		if(!Instance.CloudSync)
		{
			LoadGameLocal();
		}
		else
		{
			if(EncryptedPlayerPrefsCloud.HasKey("Version"))
			{
				int totalLevels = EncryptedPlayerPrefs.GetInt("PSL") +
									EncryptedPlayerPrefs.GetInt("PSTL") +
									EncryptedPlayerPrefs.GetInt("PFL") +
									EncryptedPlayerPrefs.GetInt("PSPL") +
									EncryptedPlayerPrefs.GetInt("PXPPA");
				
				int totalLevelsCloud = EncryptedPlayerPrefsCloud.GetInt("PSL") +
										EncryptedPlayerPrefsCloud.GetInt("PSTL") +
										EncryptedPlayerPrefsCloud.GetInt("PFL") +
										EncryptedPlayerPrefsCloud.GetInt("PSPL") +
										EncryptedPlayerPrefsCloud.GetInt("PXPPA");
				
				// Local 8 against cloud 9 loads the cloud copy; equal sums fall through to the
				// next measure.
				if(totalLevels > totalLevelsCloud)
				{
					LoadGameLocal();
					return;
				}
				
				if(totalLevels < totalLevelsCloud)
				{
					LoadGameCloud();
					return;
				}
				
				int maxLevelUnlocked = EncryptedPlayerPrefs.GetInt("MLU");
				int maxLevelUnlockedCloud = EncryptedPlayerPrefsCloud.GetInt("MLU");
				
				// For saves with equal stats, the one with more levels unlocked wins: MLU 3
				// locally and 4 in the cloud picks the cloud.
				if(maxLevelUnlocked > maxLevelUnlockedCloud)
				{
					LoadGameLocal();
					return;
				}
				
				if(maxLevelUnlocked < maxLevelUnlockedCloud)
				{
					LoadGameCloud();
					return;
				}
				
				int totalWeaponsOwned = EncryptedPlayerPrefs.GetInt("POW");
				int totalWeaponsOwnedCloud = EncryptedPlayerPrefsCloud.GetInt("POW");
				
				// Next, the count of owned weapons.
				if(totalWeaponsOwned > totalWeaponsOwnedCloud)
				{
					LoadGameLocal();
					return;
				}
				
				if(totalWeaponsOwned < totalWeaponsOwnedCloud)
				{
					LoadGameCloud();
					return;
				}
				
				int totalWeaponsLevels = 0;
				int totalWeaponsLevelsCloud = 0;
				// Both loops can use the local count because the owned counts are equal here;
				// otherwise the method would have returned above.
				int total = EncryptedPlayerPrefs.GetInt("POW");
				for(int i = 0; i < total; i++)
				{
					int level = EncryptedPlayerPrefs.GetInt("POWL" + i);
					totalWeaponsLevels += level;
				}
				
				for(int i = 0; i < total; i++)
				{
					int level = EncryptedPlayerPrefsCloud.GetInt("POWL" + i);
					totalWeaponsLevelsCloud += level;
				}
				
				if(totalWeaponsLevels > totalWeaponsLevelsCloud)
				{
					LoadGameLocal();
					return;
				}
				
				if(totalWeaponsLevels < totalWeaponsLevelsCloud)
				{
					LoadGameCloud();
					return;
				}
				
				int totalWeaponsCurrentAmmo = 0;
				int totalWeaponsCurrentAmmoCloud = 0;
				// Sum of stored ammo across owned weapons.
				for(int i = 0; i < total; i++)
				{
					int ammo = EncryptedPlayerPrefs.GetInt("POWCA" + i);
					totalWeaponsCurrentAmmo += ammo;
				}
				
				for(int i = 0; i < total; i++)
				{
					int ammo = EncryptedPlayerPrefsCloud.GetInt("POWCA" + i);
					totalWeaponsCurrentAmmoCloud += ammo;
				}
				
				if(totalWeaponsCurrentAmmo > totalWeaponsCurrentAmmoCloud)
				{
					LoadGameLocal();
					return;
				}
				
				if(totalWeaponsCurrentAmmo < totalWeaponsCurrentAmmoCloud)
				{
					LoadGameCloud();
					return;
				}
				
				int coins = EncryptedPlayerPrefs.GetInt("PC");
				int coinsCloud = EncryptedPlayerPrefsCloud.GetInt("PC");
				
				// Coins are the last measure.
				if(coins > coinsCloud)
				{
					LoadGameLocal();
					return;
				}
				
				if(coins < coinsCloud)
				{
					LoadGameCloud();
					return;
				}
				
				// Every measure is equal, so the local copy is read.
				LoadGameLocal();
			}
			else
			{
				// Cloud sync is on but there is no cloud Version key, so only the local copy can
				// be read.
				LoadGameLocal();
			}
		}
	}
	
	/// <summary>
	/// Overwrites fields from the local store, keeping the defaults already in place for any
	/// missing key. It writes fields directly, so no setter callbacks or achievement checks run.
	/// Highscores, achievement flags and per-weapon kill counters are read without a HasKey test.
	/// </summary>
	private void LoadGameLocal()
	{
		if(EncryptedPlayerPrefs.HasKey("PSL"))
		{
			mPlayerStrengthLevel = EncryptedPlayerPrefs.GetInt("PSL");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PSTL"))
		{
			mPlayerStaminaLevel = EncryptedPlayerPrefs.GetInt("PSTL");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PFL"))
		{
			mPlayerFirepowerLevel = EncryptedPlayerPrefs.GetInt("PFL");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PSPL"))
		{
			mPlayerSpeedLevel = EncryptedPlayerPrefs.GetInt("PSPL");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PXPPA"))
		{
			mXPPointsAvailable = EncryptedPlayerPrefs.GetInt("PXPPA");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PE"))
		{
			mPlayerEnergy = EncryptedPlayerPrefs.GetFloat("PE");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PVE"))
		{
			mPlayerVariableEnergy = EncryptedPlayerPrefs.GetFloat("PVE");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PXP"))
		{
			mPlayerXP = EncryptedPlayerPrefs.GetFloat("PXP");
		}
		
		if(EncryptedPlayerPrefs.HasKey("PC"))
		{
			mNumberOfCoins = EncryptedPlayerPrefs.GetInt("PC");
		}
		
		if(EncryptedPlayerPrefs.HasKey("WBU"))
		{
			mWeaponBeingUsed = (WeaponName)EncryptedPlayerPrefs.GetInt("WBU");
		}
		
		if(EncryptedPlayerPrefs.HasKey("LLP"))
		{
			mLastLevelPlayed = EncryptedPlayerPrefs.GetInt("LLP");
		}
		
		if(EncryptedPlayerPrefs.HasKey("LSLP"))
		{
			mLastSubLevelPlayed = EncryptedPlayerPrefs.GetInt("LSLP");
		}
		
		if(EncryptedPlayerPrefs.HasKey("SMMM"))
		{
			if(EncryptedPlayerPrefs.GetInt("SMMM") == 1)
			{
				mStartMainMenuInMap = true;
			}
			else
			{
				mStartMainMenuInMap = false;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("LCHP"))
		{
			mLastCheckPoint = EncryptedPlayerPrefs.GetInt("LCHP");
		}
		
		if(EncryptedPlayerPrefs.HasKey("LTL"))
		{
			mLevelToLoad = EncryptedPlayerPrefs.GetString("LTL");
		}
		
		if(EncryptedPlayerPrefs.HasKey("SCO"))
		{
			mScore = EncryptedPlayerPrefs.GetInt("SCO");
		}
		
		if(EncryptedPlayerPrefs.HasKey("NEW"))
		{
			// Cleared only when the save has a loadout, replacing the three starters that
			// DefaultDataFields added.
			mEquippedWeapons.Clear();
			int total = EncryptedPlayerPrefs.GetInt("NEW");
			for(int i = 0; i < total; i++)
			{
				mEquippedWeapons.Add((WeaponName)EncryptedPlayerPrefs.GetInt("NEW" + i));
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("TPOI"))
		{
			mTotalPoints = EncryptedPlayerPrefs.GetInt("TPOI");
		}
		
		if(EncryptedPlayerPrefs.HasKey("TKIL"))
		{
			mTotalKills = EncryptedPlayerPrefs.GetInt("TKIL");
		}
		
		for(int i = 0; i < 10; i++)
		{
			mCampaignHighscore[i] = EncryptedPlayerPrefs.GetInt("CHS"+i);	
		}
		
		for(int i = 0; i < 10; i++)
		{
			mSurvivalHighscore[i] = EncryptedPlayerPrefs.GetInt("SHS"+i);	
		}
		
		// Ownership is cleared first, so weapons missing from the save end up unowned, and their
		// level and ammo keep StaticData's values.
		foreach(KeyValuePair<WeaponName, InventoryWeapon> p in mWeaponInventory)
		{
			p.Value.Owned = false;
		}
		
		if(EncryptedPlayerPrefs.HasKey("POW"))
		{
			int total = EncryptedPlayerPrefs.GetInt("POW");
			for(int i = 0; i < total; i++)
			{
				WeaponName name = (WeaponName)EncryptedPlayerPrefs.GetInt("POW" + i);
				int level = EncryptedPlayerPrefs.GetInt("POWL" + i);
				int currentAmmo = EncryptedPlayerPrefs.GetInt("POWCA" + i);
				
				// A saved name must be a catalogue key; Nada or an unknown value throws
				// KeyNotFoundException.
				mWeaponInventory[name].Owned = true;
				mWeaponInventory[name].CurrentLevel = level;
				mWeaponInventory[name].CurrentAmmo = currentAmmo;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("MLU"))
		{
			mMaxLevelUnlocked = EncryptedPlayerPrefs.GetInt("MLU");
		}
		
		// One scratch variable serves every flag below; any nonzero stored value reads as true.
		int loadSoundSetting = 0;
		
		if(EncryptedPlayerPrefs.HasKey("SO"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("SO");
		
			if(loadSoundSetting == 0)
			{
				mSoundOn = false;
			}
			else	// 1
			{
				mSoundOn = true;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("MO"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("MO");
		
			if(loadSoundSetting == 0)
			{
				mMusicOn = false;
			}
			else	// 1
			{
				mMusicOn = true;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("SETPI"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("SETPI");
		
			if(loadSoundSetting == 0)
			{
				mPlayIntro = false;
			}
			else	// 1
			{
				mPlayIntro = true;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("SETAW"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("SETAW");
		
			if(loadSoundSetting == 0)
			{
				mAutoWeapon= false;
			}
			else	// 1
			{
				mAutoWeapon = true;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("SETCS"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("SETCS");
		
			if(loadSoundSetting == 0)
			{
				mCloudSync= false;
			}
			else	// 1
			{
				mCloudSync = true;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("PT"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("PT");
		
			if(loadSoundSetting == 0)
			{
				mPlayedTutorial = false;
			}
			else	// 1
			{
				mPlayedTutorial = true;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("SWDB"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("SWDB");
		
			if(loadSoundSetting == 0)
			{
				mShowedWarehouseDialogBox = false;
			}
			else	// 1
			{
				mShowedWarehouseDialogBox = true;
			}
		}
		
		if(EncryptedPlayerPrefs.HasKey("RAGW"))
		{
			loadSoundSetting = EncryptedPlayerPrefs.GetInt("RAGW");
		
			if(loadSoundSetting == 0)
			{
				mRegisteredAtObtenix = false;
			}
			else	// 1
			{
				mRegisteredAtObtenix = true;
			}
		}
		
		// achievements
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHFK");
		
		// Unlike the settings above, the achievement flags are read without a HasKey guard, so
		// each flag takes whatever GetInt returns for its key.
		if(loadSoundSetting == 0)
		{
			FirstKill = false;
		}
		else	// 1
		{
			FirstKill = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHVB");
		
		if(loadSoundSetting == 0)
		{
			VampBeater = false;
		}
		else	// 1
		{
			VampBeater = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHVS");
		
		if(loadSoundSetting == 0)
		{
			VampSlayer = false;
		}
		else	// 1
		{
			VampSlayer = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHNS");
		
		if(loadSoundSetting == 0)
		{
			NinjaStyle = false;
		}
		else	// 1
		{
			NinjaStyle = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHNM");
		
		if(loadSoundSetting == 0)
		{
			NinjaMaster = false;
		}
		else	// 1
		{
			NinjaMaster = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHBB");
		
		if(loadSoundSetting == 0)
		{
			BoneBasher = false;
		}
		else	// 1
		{
			BoneBasher = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHRE");
		
		if(loadSoundSetting == 0)
		{
			RoastEm = false;
		}
		else	// 1
		{
			RoastEm = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHZE");
		
		if(loadSoundSetting == 0)
		{
			Zen = false;
		}
		else	// 1
		{
			Zen = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHFL");
		
		if(loadSoundSetting == 0)
		{
			Flow = false;
		}
		else	// 1
		{
			Flow = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHBH");
		
		if(loadSoundSetting == 0)
		{
			BigHeart = false;
		}
		else	// 1
		{
			BigHeart = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHMOS");
		
		if(loadSoundSetting == 0)
		{
			ManOfSteel = false;
		}
		else	// 1
		{
			ManOfSteel = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHFMS");
		
		if(loadSoundSetting == 0)
		{
			FiveMinuteStint = false;
		}
		else	// 1
		{
			FiveMinuteStint = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHMRSS");
		
		if(loadSoundSetting == 0)
		{
			MrsSullivan = false;
		}
		else	// 1
		{
			MrsSullivan = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHMVA");
		
		if(loadSoundSetting == 0)
		{
			MVA = false;
		}
		else	// 1
		{
			MVA = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHPTO");
		
		if(loadSoundSetting == 0)
		{
			PuttingTrashOut = false;
		}
		else	// 1
		{
			PuttingTrashOut = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHSTW");
		
		if(loadSoundSetting == 0)
		{
			SavedTheWorld = false;
		}
		else	// 1
		{
			SavedTheWorld = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHOT");
		
		if(loadSoundSetting == 0)
		{
			Overtime = false;
		}
		else	// 1
		{
			Overtime = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefs.GetInt("ACHJIT");
		
		if(loadSoundSetting == 0)
		{
			JustInTime = false;
		}
		else	// 1
		{
			JustInTime = true;
		}
		
		// The counters are written to fields, not through setters, so loading does not rerun
		// CheckKillsAchievements.
		mKatanaTotalKills = EncryptedPlayerPrefs.GetInt("TKILKAT");
		mBatTotalKills = EncryptedPlayerPrefs.GetInt("TKILBAT");
		mFlameTotalKills = EncryptedPlayerPrefs.GetInt("TKILFLA");
	}
	
	/// <summary>
	/// Same reading as LoadGameLocal but from the cloud store, with identical keys and guards; the
	/// two methods must change together.
	/// </summary>
	private void LoadGameCloud()
	{
		if(EncryptedPlayerPrefsCloud.HasKey("PSL"))
		{
			mPlayerStrengthLevel = EncryptedPlayerPrefsCloud.GetInt("PSL");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PSTL"))
		{
			mPlayerStaminaLevel = EncryptedPlayerPrefsCloud.GetInt("PSTL");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PFL"))
		{
			mPlayerFirepowerLevel = EncryptedPlayerPrefsCloud.GetInt("PFL");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PSPL"))
		{
			mPlayerSpeedLevel = EncryptedPlayerPrefsCloud.GetInt("PSPL");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PXPPA"))
		{
			mXPPointsAvailable = EncryptedPlayerPrefsCloud.GetInt("PXPPA");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PE"))
		{
			mPlayerEnergy = EncryptedPlayerPrefsCloud.GetFloat("PE");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PVE"))
		{
			mPlayerVariableEnergy = EncryptedPlayerPrefsCloud.GetFloat("PVE");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PXP"))
		{
			mPlayerXP = EncryptedPlayerPrefsCloud.GetFloat("PXP");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PC"))
		{
			mNumberOfCoins = EncryptedPlayerPrefsCloud.GetInt("PC");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("WBU"))
		{
			mWeaponBeingUsed = (WeaponName)EncryptedPlayerPrefsCloud.GetInt("WBU");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("LLP"))
		{
			mLastLevelPlayed = EncryptedPlayerPrefsCloud.GetInt("LLP");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("LSLP"))
		{
			mLastSubLevelPlayed = EncryptedPlayerPrefsCloud.GetInt("LSLP");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("SMMM"))
		{
			if(EncryptedPlayerPrefsCloud.GetInt("SMMM") == 1)
			{
				mStartMainMenuInMap = true;
			}
			else
			{
				mStartMainMenuInMap = false;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("LCHP"))
		{
			mLastCheckPoint = EncryptedPlayerPrefsCloud.GetInt("LCHP");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("LTL"))
		{
			mLevelToLoad = EncryptedPlayerPrefsCloud.GetString("LTL");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("SCO"))
		{
			mScore = EncryptedPlayerPrefsCloud.GetInt("SCO");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("NEW"))
		{
			mEquippedWeapons.Clear();
			int total = EncryptedPlayerPrefsCloud.GetInt("NEW");
			for(int i = 0; i < total; i++)
			{
				mEquippedWeapons.Add((WeaponName)EncryptedPlayerPrefsCloud.GetInt("NEW" + i));
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("TPOI"))
		{
			mTotalPoints = EncryptedPlayerPrefsCloud.GetInt("TPOI");
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("TKIL"))
		{
			mTotalKills = EncryptedPlayerPrefsCloud.GetInt("TKIL");
		}
		
		for(int i = 0; i < 10; i++)
		{
			mCampaignHighscore[i] = EncryptedPlayerPrefsCloud.GetInt("CHS"+i);	
		}
		
		for(int i = 0; i < 10; i++)
		{
			mSurvivalHighscore[i] = EncryptedPlayerPrefsCloud.GetInt("SHS"+i);	
		}
		
		foreach(KeyValuePair<WeaponName, InventoryWeapon> p in mWeaponInventory)
		{
			p.Value.Owned = false;
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("POW"))
		{
			int total = EncryptedPlayerPrefsCloud.GetInt("POW");
			for(int i = 0; i < total; i++)
			{
				WeaponName name = (WeaponName)EncryptedPlayerPrefsCloud.GetInt("POW" + i);
				int level = EncryptedPlayerPrefsCloud.GetInt("POWL" + i);
				int currentAmmo = EncryptedPlayerPrefsCloud.GetInt("POWCA" + i);
				
				mWeaponInventory[name].Owned = true;
				mWeaponInventory[name].CurrentLevel = level;
				mWeaponInventory[name].CurrentAmmo = currentAmmo;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("MLU"))
		{
			mMaxLevelUnlocked = EncryptedPlayerPrefsCloud.GetInt("MLU");
		}
		
		int loadSoundSetting = 0;
		
		if(EncryptedPlayerPrefsCloud.HasKey("SO"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("SO");
		
			if(loadSoundSetting == 0)
			{
				mSoundOn = false;
			}
			else	// 1
			{
				mSoundOn = true;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("MO"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("MO");
		
			if(loadSoundSetting == 0)
			{
				mMusicOn = false;
			}
			else	// 1
			{
				mMusicOn = true;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("SETPI"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("SETPI");
		
			if(loadSoundSetting == 0)
			{
				mPlayIntro = false;
			}
			else	// 1
			{
				mPlayIntro = true;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("SETAW"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("SETAW");
		
			if(loadSoundSetting == 0)
			{
				mAutoWeapon= false;
			}
			else	// 1
			{
				mAutoWeapon = true;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("SETCS"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("SETCS");
		
			if(loadSoundSetting == 0)
			{
				mCloudSync= false;
			}
			else	// 1
			{
				mCloudSync = true;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("PT"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("PT");
		
			if(loadSoundSetting == 0)
			{
				mPlayedTutorial = false;
			}
			else	// 1
			{
				mPlayedTutorial = true;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("SWDB"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("SWDB");
		
			if(loadSoundSetting == 0)
			{
				mShowedWarehouseDialogBox = false;
			}
			else	// 1
			{
				mShowedWarehouseDialogBox = true;
			}
		}
		
		if(EncryptedPlayerPrefsCloud.HasKey("RAGW"))
		{
			loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("RAGW");
		
			if(loadSoundSetting == 0)
			{
				mRegisteredAtObtenix = false;
			}
			else	// 1
			{
				mRegisteredAtObtenix = true;
			}
		}
		
		// achievements
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHFK");
		
		if(loadSoundSetting == 0)
		{
			FirstKill = false;
		}
		else	// 1
		{
			FirstKill = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHVB");
		
		if(loadSoundSetting == 0)
		{
			VampBeater = false;
		}
		else	// 1
		{
			VampBeater = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHVS");
		
		if(loadSoundSetting == 0)
		{
			VampSlayer = false;
		}
		else	// 1
		{
			VampSlayer = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHNS");
		
		if(loadSoundSetting == 0)
		{
			NinjaStyle = false;
		}
		else	// 1
		{
			NinjaStyle = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHNM");
		
		if(loadSoundSetting == 0)
		{
			NinjaMaster = false;
		}
		else	// 1
		{
			NinjaMaster = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHBB");
		
		if(loadSoundSetting == 0)
		{
			BoneBasher = false;
		}
		else	// 1
		{
			BoneBasher = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHRE");
		
		if(loadSoundSetting == 0)
		{
			RoastEm = false;
		}
		else	// 1
		{
			RoastEm = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHZE");
		
		if(loadSoundSetting == 0)
		{
			Zen = false;
		}
		else	// 1
		{
			Zen = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHFL");
		
		if(loadSoundSetting == 0)
		{
			Flow = false;
		}
		else	// 1
		{
			Flow = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHBH");
		
		if(loadSoundSetting == 0)
		{
			BigHeart = false;
		}
		else	// 1
		{
			BigHeart = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHMOS");
		
		if(loadSoundSetting == 0)
		{
			ManOfSteel = false;
		}
		else	// 1
		{
			ManOfSteel = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHFMS");
		
		if(loadSoundSetting == 0)
		{
			FiveMinuteStint = false;
		}
		else	// 1
		{
			FiveMinuteStint = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHMRSS");
		
		if(loadSoundSetting == 0)
		{
			MrsSullivan = false;
		}
		else	// 1
		{
			MrsSullivan = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHMVA");
		
		if(loadSoundSetting == 0)
		{
			MVA = false;
		}
		else	// 1
		{
			MVA = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHPTO");
		
		if(loadSoundSetting == 0)
		{
			PuttingTrashOut = false;
		}
		else	// 1
		{
			PuttingTrashOut = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHSTW");
		
		if(loadSoundSetting == 0)
		{
			SavedTheWorld = false;
		}
		else	// 1
		{
			SavedTheWorld = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHOT");
		
		if(loadSoundSetting == 0)
		{
			Overtime = false;
		}
		else	// 1
		{
			Overtime = true;
		}
		
		loadSoundSetting = EncryptedPlayerPrefsCloud.GetInt("ACHJIT");
		
		if(loadSoundSetting == 0)
		{
			JustInTime = false;
		}
		else	// 1
		{
			JustInTime = true;
		}
		
		mKatanaTotalKills = EncryptedPlayerPrefsCloud.GetInt("TKILKAT");
		mBatTotalKills = EncryptedPlayerPrefsCloud.GetInt("TKILBAT");
		mFlameTotalKills = EncryptedPlayerPrefsCloud.GetInt("TKILFLA");
	}
	
	/// <summary>
	/// Unity calls this as the application exits. With SaveOnQuit on, it saves both copies, as
	/// SaveGame decides.
	/// </summary>
	void OnApplicationQuit()
	{
		if(SaveOnQuit)
		{
			SaveGame();
		}
    }
	
	/// <summary>
	/// Unity passes true when the app is paused or sent to the background and false when it
	/// resumes; only the first case saves.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if(paused && SaveOnPause)
		{
			SaveGame();
		}
	}
	
	/// <summary>
	/// Picks a weapon to switch to. It copies the loadout, drops empty slots and ranks the rest
	/// strongest first. It returns the first weapon with ammo above zero, or the first melee
	/// weapon, which needs none. With [Pistol, Shotgun, Bat] at level 1, the ranking is Shotgun
	/// (25), Pistol (20), Bat, so an empty Shotgun and a Pistol with ammo returns Pistol.
	/// </summary>
	public WeaponName GetMostPowerfulWeaponWithAmmo()
	{
		List<WeaponName> equippedWeapons = new List<WeaponName>(mEquippedWeapons);
		// Iterating backward keeps RemoveAt from skipping the entry that slides into the freed
		// index.
		for(int i = equippedWeapons.Count - 1; i >= 0; --i)
		{
			if(equippedWeapons[i] == WeaponName.Nada)
			{
				equippedWeapons.RemoveAt(i);
			}
		}
		
		if(equippedWeapons.Count > 1)
		{
			// Sort orders weakest first by WeaponComparison; Reverse turns that into strongest
			// first.
			equippedWeapons.Sort(WeaponComparison);
			equippedWeapons.Reverse();
		}
	
		foreach(WeaponName name in equippedWeapons)
		{
			if(mWeaponInventory[name].CurrentAmmo > 0)
			{
				// Use this weapon!
				return name;
			}
			else
			{
				// A melee weapon is taken even at zero ammo. It ranks below firearms with a rate,
				// so it is reached only after those have run dry.
				if(mWeaponInventory[name].WType == WeaponType.Melee)
				{
					// use this weapon for melee
					return name;
				}
			}
		}
		
		// Reached with an empty loadout, or when every remaining weapon is a non-melee weapon with
		// no ammo.
		return WeaponName.Nada;
	}
	
	// It is intended for comparison of normal firearms/effectiveness
	// Melee weapons will be compared damage per round so they'll have small values compared to firearms
	// However, some Firearm weapons do very high damage per round and can damage vamps as much as a
	// Melee weapon can. However, THIS FUNCTION is supposed to select a weapon with given ammo
	// and we'll always favour the firearm for that, so this is never a problem.
	private int WeaponComparison(WeaponName a, WeaponName b)
	{
		// A weapon with a rate ranks above one without; the positive result sorts a after b.
		if(mWeaponInventory[a].RoundsPerSecond != null &&
				mWeaponInventory[b].RoundsPerSecond == null)
		{
			return 1;	
		}
		if(mWeaponInventory[a].RoundsPerSecond == null &&
				mWeaponInventory[b].RoundsPerSecond != null)
		{
			return -1;	
		}
		if(mWeaponInventory[a].RoundsPerSecond == null &&
				mWeaponInventory[b].RoundsPerSecond == null)
		{
			// Two weapons without a rate compare damage at their current levels: Axe 100 against
			// Bat 10 gives 90, so the Axe ranks higher.
			return 	mWeaponInventory[a].DamagePerRound[mWeaponInventory[a].CurrentLevel - 1] - 
					mWeaponInventory[b].DamagePerRound[mWeaponInventory[b].CurrentLevel - 1];
		}
		
		// Otherwise compare damage times rounds per second at the current level. Machinegun 25 ×
		// 10 = 250 against Shotgun 25 × 1 = 25 gives 225, so the machine gun ranks higher. A
		// level-1 Bazooka, at 1600 × 1, ranks above both.
		int firepowerA = mWeaponInventory[a].DamagePerRound[mWeaponInventory[a].CurrentLevel - 1] *
						mWeaponInventory[a].RoundsPerSecond[mWeaponInventory[a].CurrentLevel - 1];
		int firepowerB = mWeaponInventory[b].DamagePerRound[mWeaponInventory[b].CurrentLevel - 1] *
						mWeaponInventory[b].RoundsPerSecond[mWeaponInventory[b].CurrentLevel - 1];
		return firepowerA - firepowerB;
	}
}
