/*
 * Drives the warehouse screen as a player would: each test opens it from the main menu through the
 * map with chosen coins and XP points, taps store entries and slot buttons, and checks both
 * DataManager's values and the labels and level markers shown. OpenWarehouse must run first, since
 * it sets mWarehouse, which Entry searches. Engine.Step and Engine.Run advance frames or time
 * between taps, so that delayed screen updates have happened before they are checked.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The warehouse: weapons bought, upgraded, equipped; ammo bought; stats trained.</summary>
public class WarehouseTests : MenuTest
{
	/// <summary>
	/// Null until OpenWarehouse sets it, so Entry and the asserts need that call first.
	/// </summary>
	NewWarehouseViewController mWarehouse;

	/// <summary>The main menu, through the map to the warehouse, with the given coins and XP points (and the tutorial played or not).</summary>
	void OpenWarehouse(int coins, int xp, bool playedTutorial = false)
	{
		LoadMainMenu();
		// Coins, points and the tutorial flag are set after the menu loads but before the campaign
		// button is tapped, so the warehouse opens with them.
		DataManager.Instance.NumberOfCoins = coins;
		DataManager.Instance.XPPointsAvailable = xp;
		DataManager.Instance.PlayedTutorial = playedTutorial;
		TapAndWait(Find<MainMenuViewController>().CampaignButton);
		TapAndWait(Find<MapViewController>().ForwardButton);
		mWarehouse = Find<NewWarehouseViewController>();
	}

	/// <summary>The store entry of type T for the weapon or stat.</summary>
	T Entry<T>(string name) where T : MonoBehaviour
	{
		// Matches by name suffix within the store grid and takes the first hit; Array.Find gives
		// null when nothing matches, so a wrong name fails at the first member used.
		return Array.Find(mWarehouse.WeaponStoreGrid.GetComponentsInChildren<T>(), e => e.name.EndsWith(name));
	}

	[Fact]
	public void UpgradeTakesTheCoinsAndTooFewCoinsDoNothing()
	{
		OpenWarehouse(500, 0);
		Assert.Equal("000500", mWarehouse.CoinsAvailableLabel.text);
		StoreWeapon shotgun = Entry<StoreWeapon>("Shotgun");
		Assert.Equal("UPGRADE", shotgun.BuyUpgradeButtonLabel.GetComponent<UILabel>().text);
		Tap(shotgun.BuyUpgradeButton);
		// 500 coins are too few: the tap leaves both coins and level unchanged.
		Assert.Equal(500, DataManager.Instance.NumberOfCoins);
		Assert.Equal(1, DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentLevel);

		DataManager.Instance.NumberOfCoins = 1000;
		Tap(shotgun.BuyUpgradeButton);
		Engine.Run(1f);
		// 1000 down to 250 means the second level cost 750; the coins label pads to six digits.
		Assert.Equal(250, DataManager.Instance.NumberOfCoins);
		Assert.Equal("000250", mWarehouse.CoinsAvailableLabel.text);
		Assert.Equal(2, DataManager.Instance.GetWeapon(WeaponName.Shotgun).CurrentLevel);
		Assert.True(shotgun.Level[1].activeSelf);
		Assert.False(shotgun.Level[2].activeSelf);
		// The price shown moves on to the next level's, Price[2], padded to five digits.
		Assert.Equal(DataManager.Instance.GetWeapon(WeaponName.Shotgun).Price[2].ToString("D5"), shotgun.WeaponPriceLabel.GetComponent<UILabel>().text);

		Vector3 camera = mWarehouse.StoreCamera.transform.localPosition;
		// Dragging on a button pans the store camera the other way: 40 to the right moves it 40 to
		// the left.
		shotgun.BuyUpgradeButton.SendMessage("OnDrag", new Vector2(40f, 0f));
		Assert.Equal(camera.x - 40f, mWarehouse.StoreCamera.transform.localPosition.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TrainedStatsLetAMeleeWeaponBeBoughtEquippedAndTakenOut()
	{
		OpenWarehouse(200, 3);
		StoreWeapon club = Entry<StoreWeapon>("Club");
		Assert.False(club.BuyUpgradeButton.activeSelf);
		Assert.True(club.StatsPanel.activeSelf);
		// Three points across four taps end with Speed at 1, Strength at 2 and no points left.
		Tap(Entry<StoreStats>("Speed").TrainButton);
		Tap(Entry<StoreStats>("Strength").TrainButton);
		Tap(Entry<StoreStats>("Strength").TrainButton);
		Tap(Entry<StoreStats>("Strength").TrainButton);
		Assert.Equal(0, DataManager.Instance.XPPointsAvailable);
		Assert.Equal(1, DataManager.Instance.PlayerSpeedLevel);
		Assert.Equal(2, DataManager.Instance.PlayerStrengthLevel);
		Assert.True(Entry<StoreStats>("Strength").Level[1].activeSelf);
		Assert.Equal("00", mWarehouse.XPPointsAvailableLabel.text);
		Engine.Step(3);
		// The club's stats panel hides only after a few frames have stepped.
		Assert.False(club.StatsPanel.activeSelf);

		Tap(club.BuyUpgradeButton);
		Engine.Step(3);
		Assert.Empty(Engine.Errors);
		// The club cost 150: 200 coins down to 50.
		Assert.Equal(50, DataManager.Instance.NumberOfCoins);
		Assert.True(DataManager.Instance.IsWeaponOwned(WeaponName.Club));
		Assert.Equal("EQUIP", club.EquipUnequipButtonLabel.GetComponent<UILabel>().text);

		Assert.True(mWarehouse.EquippedWeaponSlots[1].Glow.activeSelf);
		// Slot 1 glows first; tapping slot 3 selects it, and the club's Equip then fills that
		// slot.
		Tap(mWarehouse.EquippedWeaponSlots[3].gameObject);
		Engine.Run(0.5f);
		Assert.True(mWarehouse.EquippedWeaponSlots[3].Glow.activeSelf);
		Assert.False(mWarehouse.EquippedWeaponSlots[1].Glow.activeSelf);
		Tap(club.EquipUnequipButton);
		Assert.Equal(new[] { WeaponName.Pistol, WeaponName.Shotgun, WeaponName.Bat, WeaponName.Club }, DataManager.Instance.EquippedWeapons);
		Assert.Equal("Club icon", mWarehouse.EquippedWeaponSlots[3].Icon.spriteName);
		Engine.Run(1f);
		Assert.Equal("UNEQUIP", club.EquipUnequipButtonLabel.GetComponent<UILabel>().text);
		Tap(club.EquipUnequipButton);
		Assert.False(DataManager.Instance.IsWeaponEquipped(WeaponName.Club));
		Assert.Equal("Weapon slot", mWarehouse.EquippedWeaponSlots[3].Icon.spriteName);
		// An equipped weapon moved past the end or into an empty slot leaves its old slot empty.
		DataManager.Instance.EquipWeapon(WeaponName.Pistol, 4);
		DataManager.Instance.EquipWeapon(WeaponName.Shotgun, 3);
		// Pistol left slot 0 for index 4, which grows the list to five; Shotgun left slot 1 for
		// slot 3, emptied by the unequip.
		Assert.Equal(new[] { WeaponName.Nada, WeaponName.Nada, WeaponName.Bat, WeaponName.Shotgun, WeaponName.Pistol }, DataManager.Instance.EquippedWeapons);
		Assert.Equal(3, DataManager.Instance.GetWeaponToAmmoDictionary().Count);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AmmoIsBoughtForTheCoinsThereAreUpToAFullClip()
	{
		OpenWarehouse(30, 0);
		DataManager.Instance.SetWeaponAmmo(WeaponName.Pistol, 10);
		StoreAmmo pistol = Entry<StoreAmmo>("Pistol ammo");
		Assert.Equal("10/100", pistol.AmmoAmmount.text);
		Tap(pistol.BuyButton);
		// 30 coins bought 60 rounds, two per coin, taking 10 up to 70.
		Assert.Equal(70, DataManager.Instance.GetWeapon(WeaponName.Pistol).CurrentAmmo);
		Assert.Equal(0, DataManager.Instance.NumberOfCoins);
		Assert.Equal("70/100", pistol.AmmoAmmount.text);
		DataManager.Instance.NumberOfCoins = 1000;
		Tap(pistol.BuyButton);
		Assert.Equal("100/100", pistol.AmmoAmmount.text);
		// Filling from 70 to 100 takes 30 rounds, so only 15 of the 1000 coins are spent.
		Assert.Equal(985, DataManager.Instance.NumberOfCoins);
		Assert.False(Entry<StoreAmmo>("Chainsaw ammo").BuyButton.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WarehouseDialogShowsOnceAfterTheTutorial()
	{
		OpenWarehouse(0, 0, true);
		MapViewController map = Gui("Map GUI").GetComponent<MapViewController>();
		MessageBox box = mWarehouse.MessageBox.GetComponent<MessageBox>();
		Assert.True(box.gameObject.activeSelf);
		// With the tutorial played, the dialog shows on entry and its flag is set at once.
		Assert.True(DataManager.Instance.ShowedWarehouseDialogBox);
		Engine.Run(3f);
		Assert.Equal(box.Text[0], box.MBLabel.GetComponent<UILabel>().text);
		Tap(box.gameObject);
		Engine.Run(3f);
		Assert.Equal(box.Text[1], box.MBLabel.GetComponent<UILabel>().text);
		Tap(box.gameObject);
		Engine.Run(1f);
		// The second tap fades the box out to zero alpha.
		Assert.Equal(0f, box.GetComponent<UIPanel>().alpha);

		TapAndWait(mWarehouse.BackButton);
		TapAndWait(map.ForwardButton);
		// Leaving for the map and coming back keeps the box hidden: it shows just once.
		Assert.Equal(0f, box.GetComponent<UIPanel>().alpha);
		Assert.Empty(Engine.Errors);
	}
}
