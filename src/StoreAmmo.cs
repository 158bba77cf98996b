/*
 * Store card for buying ammunition or fuel for one weapon. SetWeapon fills in the name,
 * description, price, ammo count and icon; the price, buy button and count are shown only when the
 * weapon is owned. DataManager's inventory event later refreshes the card through UpdateWeapon,
 * which types changed text out with a typewriter effect, while its ammo event refreshes only the
 * count. A purchase spends coins for as many rounds as they cover, up to the current level's
 * capacity.
 */
using UnityEngine;

public class StoreAmmo : MonoBehaviour {
	public GameObject BuyButton, WeaponNameLabel, WeaponDescLabel, WeaponPriceContainer, WeaponPriceLabel;
	public UISprite WeaponIconSprite;
	public UISprite Background;
	public UILabel AmmoAmmount;
	public WeaponName StoreWeaponName;
	public UIDraggableCamera DraggableCamera;
	public bool Transparent;
	/// <summary>
	/// Weapon currently shown; the refresh and purchase handlers read it.
	/// </summary>
	private WeaponName mWeaponName;
	void Awake() {
		UIEventListener.Get(BuyButton).onClick += BuyUpgradeButtonPress;
		// Subscribing before SetWeapon means later ammo and inventory changes in DataManager
		// update this card.
		DataManager.Instance.AmmoLevelListener += AmmoLevelChanged;
		DataManager.Instance.WeaponInventoryChanged += WeaponInventoryChanged;
		SetWeapon(StoreWeaponName);
	}
	public void SetWeapon(WeaponName weaponName) {
		mWeaponName = weaponName;
		// Bowl, bird, chainsaw and flamethrower get fixed names; every other weapon shows its
		// textual name followed by AMMO.
		if(weaponName != WeaponName.Bird && weaponName != WeaponName.Bowl && weaponName != WeaponName.Chainsaw && weaponName != WeaponName.Flamethrower)
			WeaponNameLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(weaponName).NameTextual + " AMMO";
		else if(weaponName == WeaponName.Bowl)
			WeaponNameLabel.GetComponent<UILabel>().text = "BEANS";
		else if(weaponName == WeaponName.Bird)
			WeaponNameLabel.GetComponent<UILabel>().text = "BIRD FOOD";
		else if(weaponName == WeaponName.Chainsaw)
			WeaponNameLabel.GetComponent<UILabel>().text = "CHAINSAW FUEL";
		else if(weaponName == WeaponName.Flamethrower)
			WeaponNameLabel.GetComponent<UILabel>().text = "FLAMETHROWER FUEL";
		
		if(DataManager.Instance.IsWeaponOwned(weaponName)) {
			// The pack size is the level-one capacity, MaxAmountOfAmmo[0], which is also the unit
			// used to price single rounds at purchase.
			WeaponDescLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(mWeaponName).MaxAmountOfAmmo[0] + " round ammo pack. You'll only be charged for the exact ammount you purchase.";
		} else if(weaponName != WeaponName.Bird && weaponName != WeaponName.Bowl) {
			WeaponDescLabel.GetComponent<UILabel>().text = "You need to have a " + DataManager.Instance.GetWeapon(weaponName).NameTextual.ToLower() + " to be able to purchase ammo for it.";
		} else if (weaponName == WeaponName.Bowl) {
			WeaponDescLabel.GetComponent<UILabel>().text = "You need to buy a bowl before you're able to purchase beans.";
		} else if (weaponName == WeaponName.Bird) {
			WeaponDescLabel.GetComponent<UILabel>().text = "You need to get a bird before you're able to buy bird food.";
		}
		if(DataManager.Instance.IsWeaponOwned(weaponName)) {
			// D5 pads the price to five digits, so 250 shows as 00250.
			WeaponPriceLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(weaponName).AmmoPrice.ToString ("D5");
			WeaponPriceContainer.SetActive(true);
		} else {
			WeaponPriceContainer.SetActive(false);
		}
		if(DataManager.Instance.IsWeaponOwned(weaponName)) {
			BuyButton.SetActive(true);
		} else {
			BuyButton.SetActive(false);
		}
		if(DataManager.Instance.IsWeaponOwned(weaponName)) {
			AmmoAmmount.gameObject.SetActive(true);
			InventoryWeapon weapon = DataManager.Instance.GetWeapon(mWeaponName);
			// Capacity is indexed by CurrentLevel - 1, so level 1 reads MaxAmountOfAmmo[0] and the
			// label shows, for example, 12/50.
			AmmoAmmount.text = weapon.CurrentAmmo + "/" + weapon.MaxAmountOfAmmo[weapon.CurrentLevel - 1];
		} else {
			AmmoAmmount.gameObject.SetActive(false);
		}
		// The chainsaw uses the flamethrower ammo icon; bowl and bird have their own sprites.
		if(mWeaponName != WeaponName.Bowl && mWeaponName != WeaponName.Bird && mWeaponName != WeaponName.Chainsaw)
			WeaponIconSprite.spriteName = DataManager.Instance.GetAmmoIconString(weaponName);
		else if(mWeaponName == WeaponName.Bird)
			WeaponIconSprite.spriteName = "Bird food icon";
		else if(mWeaponName == WeaponName.Bowl)
			WeaponIconSprite.spriteName = "Beans icon";
		else if(mWeaponName == WeaponName.Chainsaw)
			WeaponIconSprite.spriteName = "Flamethrower ammo icon";
		WeaponIconSprite.MakePixelPerfect();
		if(Transparent) {
			Background.color = new Color(1, 1, 1, 0.3333f);
		}
		// Lets drags that start on the buy button scroll the store's draggable camera.
		BuyButton.GetComponent<UIDragCamera>().draggableCamera = DraggableCamera;
	}
	void UpdateWeapon() {
		
		
		// Here only bowl and bird get fixed names, so after a refresh the chainsaw and
		// flamethrower show their textual name followed by AMMO.
		if(mWeaponName != WeaponName.Bird && mWeaponName != WeaponName.Bowl) 
			WeaponNameLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(mWeaponName).NameTextual + " AMMO";
		else if(mWeaponName == WeaponName.Bowl) 
			WeaponNameLabel.GetComponent<UILabel>().text = "BEANS";
		else if(mWeaponName == WeaponName.Bird) 
			WeaponNameLabel.GetComponent<UILabel>().text = "BIRD FOOD";
		
		if(DataManager.Instance.IsWeaponOwned(mWeaponName)) {
			TypewriteLabel(WeaponDescLabel, DataManager.Instance.GetWeapon(mWeaponName).MaxAmountOfAmmo[0] + " round ammo pack. You'll only be charged for the exact ammount you purchase.");
		} else if(mWeaponName != WeaponName.Bird && mWeaponName != WeaponName.Bowl && mWeaponName != WeaponName.Flamethrower && mWeaponName != WeaponName.Chainsaw) {
			TypewriteLabel(WeaponDescLabel, "You need to have a " + DataManager.Instance.GetWeapon(mWeaponName).NameTextual.ToLower() + " to be able to purchase ammo for it.");
		} else if (mWeaponName == WeaponName.Bowl) {
			TypewriteLabel(WeaponDescLabel, "You need to buy a bowl before you're able to purchase beans.");
		} else if (mWeaponName == WeaponName.Bird) {
			TypewriteLabel(WeaponDescLabel, "You need to get a bird before you're able to buy bird food.");
		} else if(mWeaponName == WeaponName.Flamethrower || mWeaponName == WeaponName.Chainsaw) {
			TypewriteLabel(WeaponDescLabel, "You need to have a " + DataManager.Instance.GetWeapon(mWeaponName).NameTextual.ToLower() + " to be able to purchase fuel for it.");
		}
		
		if(DataManager.Instance.IsWeaponOwned(mWeaponName)) {
			TypewriteLabel(WeaponPriceLabel, DataManager.Instance.GetWeapon(mWeaponName).AmmoPrice.ToString ("D5"));
			WeaponPriceContainer.SetActive(true);
		} else {
			WeaponPriceContainer.SetActive(false);
		}
		if(DataManager.Instance.IsWeaponOwned(mWeaponName)) {
			BuyButton.SetActive(true);
		} else {
			BuyButton.SetActive(false);
		}
		if(DataManager.Instance.IsWeaponOwned(mWeaponName)) {
			AmmoAmmount.gameObject.SetActive(true);
			InventoryWeapon weapon = DataManager.Instance.GetWeapon(mWeaponName);
			AmmoAmmount.text = weapon.CurrentAmmo + "/" + weapon.MaxAmountOfAmmo[weapon.CurrentLevel - 1];
		} else {
			AmmoAmmount.gameObject.SetActive(false);
		}
	}
	void UpdateEquipUnequipButton() {
		
	}
	/// <summary>
	/// Starts a typewriter effect only when the text would change. It wraps the new text the way
	/// the label wraps it and compares the result with what is shown. An effect already typing the
	/// same text is left running, and one typing different text is replaced by a new component.
	/// </summary>
	private void TypewriteLabel(GameObject go, string newLabel) {
		UILabel label = go.GetComponent<UILabel>();
		string wrapped = label.font.WrapText(
            newLabel,
		 	label.lineWidth / label.cachedTransform.localScale.x,
			label.maxLineCount,
				false,
			UIFont.SymbolStyle.None
		);
		if(!wrapped.Equals(label.text)) {
			TypewriterEffectWithText twe = go.GetComponent<TypewriterEffectWithText>();
		    if(twe != null) {
				if(!newLabel.Equals(twe.text)) {
					NGUITools.Destroy(twe);
					twe = go.AddComponent<TypewriterEffectWithText>();
					twe.text = newLabel;
				}
			} else {
				twe = go.AddComponent<TypewriterEffectWithText>();
				twe.text = newLabel;
			}
		}
	}
	private void BuyUpgradeButtonPress(GameObject go) {
		InventoryWeapon weapon = DataManager.Instance.GetWeapon(mWeaponName);
		// Coins buy rounds at AmmoPrice / MaxAmountOfAmmo[0] each: a price of 100 and a pack of 50
		// give 2 coins a round, so 75 coins buy (int)(75 / 2) = 37 rounds.
		int ammount = (int)(DataManager.Instance.NumberOfCoins / ((float)weapon.AmmoPrice / weapon.MaxAmountOfAmmo[0]));
		// The amount is capped by free space: a capacity of 60 with 40 loaded allows 20, so 37
		// becomes 20 and 20 * 2 = 40 coins are charged.
		if(ammount > weapon.MaxAmountOfAmmo[weapon.CurrentLevel-1] - weapon.CurrentAmmo)
			ammount = weapon.MaxAmountOfAmmo[weapon.CurrentLevel-1] - weapon.CurrentAmmo;
		// The charge is truncated to whole coins, so a fractional round price rounds the cost
		// down.
		DataManager.Instance.NumberOfCoins -= (int) (ammount * ((float)weapon.AmmoPrice / weapon.MaxAmountOfAmmo[0]));
		DataManager.Instance.SetWeaponAmmo(mWeaponName, weapon.CurrentAmmo + ammount, true);
	}
	private void AmmoLevelChanged(int ammo) {
		// Reads the current count and capacity from DataManager again.
		InventoryWeapon weapon = DataManager.Instance.GetWeapon(mWeaponName);
		AmmoAmmount.text = weapon.CurrentAmmo + "/" + weapon.MaxAmountOfAmmo[weapon.CurrentLevel - 1];
	}
	private void WeaponInventoryChanged() {
		UpdateWeapon();
	}
}
