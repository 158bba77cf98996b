/*
 * Shows one weapon as a store entry and lets the player buy, upgrade, equip or unequip it. Awake
 * hooks the two button clicks and calls SetWeapon, which fills every label, the icon, the level
 * markers and both buttons from DataManager for the weapon in mWeaponName. The click handlers
 * change DataManager's coins, ownership, level or equipped slots. They then call UpdateWeapon and
 * UpdateBuyUpgradeButton, which refresh the text with a typewriter effect. Buttons are shown
 * through coroutines that briefly turn off the parent panel's widgetsAreStatic, so the panel picks
 * up the newly activated widget.
 */
using UnityEngine;
using System.Collections;

public class StoreWeapon : MonoBehaviour
{
	public GameObject BuyUpgradeButton;
	public GameObject BuyUpgradeButtonLabel;
	public GameObject EquipUnequipButton;
	public GameObject EquipUnequipButtonLabel;
	public GameObject WeaponNameLabel;
	public GameObject WeaponDescLabel;
	
	public GameObject WeaponPriceContainer;
	
	public GameObject WeaponPriceLabel;
	
	public UISprite WeaponIconSprite;
	public UISprite Background;
	
	
	/// <summary>
	/// Level markers in order; SetLevel indexes entries 0 to 4, so five are expected.
	/// </summary>
	public GameObject[] Level;
	
	
	public GameObject StatsPanel;
	public GameObject StatsSpeed;
	public GameObject StatsStrength;
	public GameObject StatsFirepower;
	public UILabel SpeedLabel;
	public UILabel StrengthLabel;
	public UILabel FirepowerLabel;
	
	
	/// <summary>
	/// Weapon shown when the component wakes; SetWeapon can later switch the entry to another
	/// weapon.
	/// </summary>
	public WeaponName StoreWeaponName;
	
	public UIDraggableCamera DraggableCamera;
	
	public bool Transparent = false;
	
	/// <summary>
	/// Weapon currently displayed; every handler and refresh method reads it rather than taking a
	/// parameter.
	/// </summary>
	WeaponName mWeaponName;
	
	void Awake ()
	{	
		// Handlers are registered before SetWeapon runs, so the buttons respond as soon as they
		// are shown.
		UIEventListener.Get(BuyUpgradeButton).onClick += BuyUpgradeButtonPress;
		UIEventListener.Get(EquipUnequipButton).onClick += EquipUnequipButtonPress;
		
		SetWeapon(StoreWeaponName);
	}
	
	public void SetWeapon(WeaponName weaponName)
	{
		mWeaponName = weaponName;
		WeaponNameLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(weaponName).NameTextual;
		// Owned weapons below level 5 show the entry for the next level (index CurrentLevel),
		// because the button upgrades. Unowned weapons show index CurrentLevel - 1, the level they
		// are bought at. A maxed weapon falls back to entry 0.
		if(DataManager.Instance.IsWeaponOwned(weaponName))
		{
			if(DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel < 5)
			{
				WeaponDescLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(mWeaponName).Description[DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel];
			}
			else
			{
				WeaponDescLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(mWeaponName).Description[0];
			}
		}
		else
		{
			WeaponDescLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(mWeaponName).Description[DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel - 1];
		}
		
		if(DataManager.Instance.IsWeaponOwned(weaponName))
		{
			if(DataManager.Instance.GetWeapon(weaponName).CurrentLevel < 5)
			{
				// D5 pads to five digits, e.g. a price of 1500 shows as "01500".
				WeaponPriceLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(weaponName).Price[DataManager.Instance.GetWeapon(weaponName).CurrentLevel].ToString("D5");
			}
			else
			{
				WeaponPriceLabel.GetComponent<UILabel>().text = "00000";
				// At level 5 nothing more can be bought, so the price block is hidden.
				WeaponPriceContainer.SetActive(false);
			}
		}
		else
		{
			WeaponPriceLabel.GetComponent<UILabel>().text = DataManager.Instance.GetWeapon(weaponName).Price[DataManager.Instance.GetWeapon(weaponName).CurrentLevel - 1].ToString("D5");
		}
		
		
		
		WeaponIconSprite.spriteName = DataManager.Instance.GetWeaponIconString(weaponName);
		WeaponIconSprite.MakePixelPerfect();
		
		// A transparent entry has its background drawn at one-third opacity.
		if(Transparent)
			Background.color = new Color(1.0f,1.0f,1.0f,0.3333f);
		
		// Drags that start on either button scroll the store's draggable camera instead of being
		// swallowed by the button.
		BuyUpgradeButton.GetComponent<UIDragCamera>().draggableCamera = DraggableCamera;
		EquipUnequipButton.GetComponent<UIDragCamera>().draggableCamera = DraggableCamera;
		
		SetLevel(DataManager.Instance.GetWeapon(weaponName).CurrentLevel);
		
		SetBuyUpgradeButton();
		SetEquipUnequipButton();
	}

	/// <summary>
	/// Re-reads description and price for mWeaponName after a purchase, using the same index rules
	/// as SetWeapon for an owned weapon. Text changes go through TypewriteLabel so they animate.
	/// </summary>
	void UpdateWeapon()
	{
		if(DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel < 5)
		{
			TypewriteLabel(WeaponDescLabel,DataManager.Instance.GetWeapon(mWeaponName).Description[DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel]);
		}
		else
		{
			TypewriteLabel(WeaponDescLabel, DataManager.Instance.GetWeapon(mWeaponName).Description[0]);
		}
		
		if(DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel < 5)
		{
			TypewriteLabel(WeaponPriceLabel,DataManager.Instance.GetWeapon(mWeaponName).Price[DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel].ToString("D5"));
			
		}
		else
		{
			WeaponPriceLabel.GetComponent<UILabel>().text = "00000";
			WeaponPriceContainer.SetActive(false);
		}
	}
	
	/// <summary>
	/// Sets the button caption, then decides between the buy button and the requirements panel.
	/// Unmet stat rows are stacked from y = 100 downward in steps of 80, and met rows are hidden.
	/// For example, if speed is met but strength and firepower are not, strength sits at 100 and
	/// firepower at 20. A level-5 weapon always ends with the button hidden.
	/// </summary>
	void SetBuyUpgradeButton()
	{
		if(DataManager.Instance.IsWeaponOwned(mWeaponName))
		{
			BuyUpgradeButtonLabel.GetComponent<UILabel>().text = "UPGRADE";
		}
		else
		{
			BuyUpgradeButtonLabel.GetComponent<UILabel>().text = "BUY";
		}
		
		float yOffset = 100.0f;
		//Display the weapon stat panel if the player stats dont match the weapon reqs
		if(DataManager.Instance.PlayerSpeedLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredSpeed ||
			DataManager.Instance.PlayerStrengthLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredStrength ||
			DataManager.Instance.PlayerFirepowerLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredFirepower)
		{
			BuyUpgradeButton.SetActive(false);
			StatsPanel.SetActive(true);
			
			if(DataManager.Instance.PlayerSpeedLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredSpeed)
			{
				StatsSpeed.SetActive(true);
				SpeedLabel.text = DataManager.Instance.GetWeapon(mWeaponName).RequiredSpeed.ToString("D1");
				StatsSpeed.transform.localPosition = new Vector3(StatsSpeed.transform.localPosition.x,yOffset,StatsSpeed.transform.localPosition.z);
				yOffset -= 80.0f;
			}
			else
			{
				StatsSpeed.SetActive(false);
			}
			if(DataManager.Instance.PlayerStrengthLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredStrength)
			{
				StatsStrength.transform.localPosition = new Vector3(StatsStrength.transform.localPosition.x,yOffset,StatsStrength.transform.localPosition.z);
				yOffset -= 80.0f;
				StatsStrength.SetActive(true);
				StrengthLabel.text = DataManager.Instance.GetWeapon(mWeaponName).RequiredStrength.ToString("D1");
			}
			else
			{
				StatsStrength.SetActive(false);
			}
			if(DataManager.Instance.PlayerFirepowerLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredFirepower)
			{
				StatsFirepower.transform.localPosition = new Vector3(StatsFirepower.transform.localPosition.x,yOffset,StatsFirepower.transform.localPosition.z);
				yOffset -= 80.0f;
				StatsFirepower.SetActive(true);
				FirepowerLabel.text = DataManager.Instance.GetWeapon(mWeaponName).RequiredFirepower.ToString("D1");
			}
			else
			{
				StatsFirepower.SetActive(false);
			}
		}
		//Player stats high enough to buy the weapon
		else
		{
			// The button is only reactivated through the coroutine when it is currently off, so an
			// already visible button does not toggle the panel's static flag.
			if(!BuyUpgradeButton.activeSelf)
				StartCoroutine(ActivateBuyButton());
			
			if(StatsPanel.activeSelf)
				StatsPanel.SetActive(false);
			
		}
		// Checked last so that it overrides the activation above; the coroutine activates the
		// button only a frame later.
		if(DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel == 5)
		{
			BuyUpgradeButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Unowned weapons hide the equip button, and their caption is left unchanged. Owned weapons
	/// whose stat requirements are all met get the button activated. Owned weapons with unmet
	/// requirements keep whatever state the button already had.
	/// </summary>
	void SetEquipUnequipButton()
	{	
		if(DataManager.Instance.IsWeaponOwned(mWeaponName) && !DataManager.Instance.IsWeaponEquipped(mWeaponName))
		{
			EquipUnequipButtonLabel.GetComponent<UILabel>().text = "EQUIP";
		}
		else if(DataManager.Instance.IsWeaponOwned(mWeaponName) && DataManager.Instance.IsWeaponEquipped(mWeaponName))
		{
			EquipUnequipButtonLabel.GetComponent<UILabel>().text = "UNEQUIP";
		}
		
		if(!DataManager.Instance.IsWeaponOwned(mWeaponName))
		{
			EquipUnequipButton.SetActive(false);
		}
		else
		{
			if(DataManager.Instance.PlayerSpeedLevel >= DataManager.Instance.GetWeapon(mWeaponName).RequiredSpeed &&
				DataManager.Instance.PlayerStrengthLevel >= DataManager.Instance.GetWeapon(mWeaponName).RequiredStrength &&
				DataManager.Instance.PlayerFirepowerLevel >= DataManager.Instance.GetWeapon(mWeaponName).RequiredFirepower)
			{
				StartCoroutine(ActivateEquipButton());
			}
		}
	}
	
	/// <summary>
	/// Clears widgetsAreStatic, waits a frame, activates the button, waits another frame and
	/// restores the flag. This gives the panel frames in which it treats its widgets as changing
	/// while the button appears.
	/// </summary>
	IEnumerator ActivateEquipButton()
	{
		EquipUnequipButton.transform.parent.GetComponent<UIPanel>().widgetsAreStatic = false;
		yield return null;
		EquipUnequipButton.SetActive(true);
		yield return null;
		EquipUnequipButton.transform.parent.GetComponent<UIPanel>().widgetsAreStatic = true;

	}
	
	/// <summary>
	/// Same logic as SetBuyUpgradeButton, except the caption is changed with the typewriter effect;
	/// used after a purchase or upgrade.
	/// </summary>
	public void UpdateBuyUpgradeButton()
	{
		if(DataManager.Instance.IsWeaponOwned(mWeaponName))
		{
			TypewriteLabel(BuyUpgradeButtonLabel,"UPGRADE");
		}
		else
		{
			TypewriteLabel(BuyUpgradeButtonLabel,"BUY");
		}
		
		float yOffset = 100.0f;
		//Display the weapon stat panel if the player stats dont match the weapon reqs
		if(DataManager.Instance.PlayerSpeedLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredSpeed ||
			DataManager.Instance.PlayerStrengthLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredStrength ||
			DataManager.Instance.PlayerFirepowerLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredFirepower)
		{
			BuyUpgradeButton.SetActive(false);
			StatsPanel.SetActive(true);
			
			if(DataManager.Instance.PlayerSpeedLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredSpeed)
			{
				StatsSpeed.SetActive(true);
				SpeedLabel.text = DataManager.Instance.GetWeapon(mWeaponName).RequiredSpeed.ToString("D1");
				StatsSpeed.transform.localPosition = new Vector3(StatsSpeed.transform.localPosition.x,yOffset,StatsSpeed.transform.localPosition.z);
				yOffset -= 80.0f;
			}
			else
			{
				StatsSpeed.SetActive(false);
			}
			if(DataManager.Instance.PlayerStrengthLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredStrength)
			{
				StatsStrength.transform.localPosition = new Vector3(StatsStrength.transform.localPosition.x,yOffset,StatsStrength.transform.localPosition.z);
				yOffset -= 80.0f;
				StatsStrength.SetActive(true);
				StrengthLabel.text = DataManager.Instance.GetWeapon(mWeaponName).RequiredStrength.ToString("D1");
			}
			else
			{
				StatsStrength.SetActive(false);
			}
			if(DataManager.Instance.PlayerFirepowerLevel < DataManager.Instance.GetWeapon(mWeaponName).RequiredFirepower)
			{
				StatsFirepower.transform.localPosition = new Vector3(StatsFirepower.transform.localPosition.x,yOffset,StatsFirepower.transform.localPosition.z);
				yOffset -= 80.0f;
				StatsFirepower.SetActive(true);
				FirepowerLabel.text = DataManager.Instance.GetWeapon(mWeaponName).RequiredFirepower.ToString("D1");
			}
			else
			{
				StatsFirepower.SetActive(false);
			}
		}
		//Player stats high enough to buy the weapon
		else
		{
			if(!BuyUpgradeButton.activeSelf)
				StartCoroutine(ActivateBuyButton());
			
			if(StatsPanel.activeSelf)
				StatsPanel.SetActive(false);
			
		}
		if(DataManager.Instance.GetWeapon(mWeaponName).CurrentLevel == 5)
		{
			BuyUpgradeButton.SetActive(false);
		}
	}
	
	IEnumerator ActivateBuyButton()
	{
		BuyUpgradeButton.transform.parent.GetComponent<UIPanel>().widgetsAreStatic = false;
		yield return null;
		BuyUpgradeButton.SetActive(true);
		yield return null;
		BuyUpgradeButton.transform.parent.GetComponent<UIPanel>().widgetsAreStatic = true;
	}
	
	
	/// <summary>
	/// Only animates the caption and never shows or hides the button; an unowned weapon leaves the
	/// caption untouched.
	/// </summary>
	public void UpdateEquipUnequipButton()
	{	
		if(DataManager.Instance.IsWeaponOwned(mWeaponName) && !DataManager.Instance.IsWeaponEquipped(mWeaponName))
		{
			TypewriteLabel(EquipUnequipButtonLabel, "EQUIP");
		}
		else if(DataManager.Instance.IsWeaponOwned(mWeaponName) && DataManager.Instance.IsWeaponEquipped(mWeaponName))
		{
			TypewriteLabel(EquipUnequipButtonLabel, "UNEQUIP");
		}
	}
	
	/// <summary>
	/// Turns on the first level markers and turns off the rest up to five. For example, level 3
	/// activates Level[0] to Level[2] and deactivates Level[3] and Level[4].
	/// </summary>
	void SetLevel(int level)
	{
		for(int i = 0; i < level; i++)
		{
			Level[i].SetActive(true);
		}
		if(level < 5)
		{
			for(int i = level; i < 5; i++)
			{
				Level[i].SetActive(false);
			}
		}
	}
	
	
	/// <summary>
	/// Wraps newLabel the way the label would display it, so an unchanged text does not restart the
	/// effect. If it differs, a running TypewriterEffectWithText already typing the same text is
	/// left alone. Otherwise any running effect is destroyed and a fresh one is added, which
	/// restarts typing from the start with the new text.
	/// </summary>
	void TypewriteLabel(GameObject go, string newLabel)
	{	
		UILabel currentLabel = go.GetComponent<UILabel>();
		// The label's line width is divided by its x scale so that wrapping is measured in the
		// font's unscaled units.
		string wrapped = currentLabel.font.WrapText(newLabel, currentLabel.lineWidth / currentLabel.cachedTransform.localScale.x,
	    currentLabel.maxLineCount, false, UIFont.SymbolStyle.None);
		if(!wrapped.Equals(currentLabel.text))
		{
			TypewriterEffectWithText tewt = go.GetComponent<TypewriterEffectWithText>();
			if(tewt != null)
			{
				if(!newLabel.Equals(tewt.text))
				{
					NGUITools.Destroy(tewt);
					tewt = go.AddComponent<TypewriterEffectWithText>();
					tewt.text = newLabel;
				}
			}
			else
			{
				tewt = go.AddComponent<TypewriterEffectWithText>();
				tewt.text = newLabel;
			}
			
		}
		
	}
	
	
	
	/// <summary>
	/// Not enough coins leaves everything unchanged. A first purchase costs Price[CurrentLevel - 1]
	/// and keeps the level. An upgrade costs Price[CurrentLevel] and raises the level, capped at 5.
	/// For example, with 3000 coins and an owned weapon at level 2 with Price[2] = 1200, the player
	/// is left with 1800 coins, the weapon goes to level 3, three markers light and the price label
	/// moves on to Price[3].
	/// </summary>
	void BuyUpgradeButtonPress(GameObject go)
	{
		InventoryWeapon inventWeapon = DataManager.Instance.GetWeapon(mWeaponName);
		if(!inventWeapon.Owned)
		{
			if(DataManager.Instance.NumberOfCoins >= inventWeapon.Price[inventWeapon.CurrentLevel - 1])
			{
				inventWeapon.Owned = true;
				DataManager.Instance.NumberOfCoins -= inventWeapon.Price[inventWeapon.CurrentLevel - 1];
				
				// Melee weapons get no ammo. Others start with MaxAmountOfAmmo[0].
				if(inventWeapon.WType != WeaponType.Melee)
					inventWeapon.CurrentAmmo = inventWeapon.MaxAmountOfAmmo[0];
				//Instantly update for now, no animation
				SetEquipUnequipButton();
				// These refreshes run after ownership and coins change, so captions, price and
				// buttons reflect the new state before listeners are notified.
				UpdateWeapon();
				UpdateBuyUpgradeButton();
				
				// The inventory-changed event is raised only when someone is subscribed.
				if(DataManager.Instance.WeaponInventoryChanged != null)
					DataManager.Instance.WeaponInventoryChanged();
			}
		}
		else
		{
			if(DataManager.Instance.NumberOfCoins >= inventWeapon.Price[inventWeapon.CurrentLevel])
			{
				DataManager.Instance.NumberOfCoins -= inventWeapon.Price[inventWeapon.CurrentLevel];
				
				inventWeapon.CurrentLevel = Mathf.Min(inventWeapon.CurrentLevel + 1, 5);
				//Instantly update for now, no animation
				SetLevel(inventWeapon.CurrentLevel);
				UpdateWeapon();
				UpdateBuyUpgradeButton();
				if(DataManager.Instance.WeaponInventoryChanged != null)
					DataManager.Instance.WeaponInventoryChanged();
			}
		}
	}
	
	/// <summary>
	/// Equipping places the weapon in DataManager's currently selected equip slot and also makes it
	/// the weapon in use; pressing again on an equipped weapon removes it. An unowned weapon does
	/// nothing.
	/// </summary>
	void EquipUnequipButtonPress(GameObject go)
	{
		if(DataManager.Instance.IsWeaponOwned(mWeaponName) && !DataManager.Instance.IsWeaponEquipped(mWeaponName))
		{
			DataManager.Instance.WeaponBeingUsed = mWeaponName;
			DataManager.Instance.EquipWeapon(mWeaponName,DataManager.Instance.CurrentlySelectedEquippedWeaponIndex);
		}
		else if(DataManager.Instance.IsWeaponOwned(mWeaponName) && DataManager.Instance.IsWeaponEquipped(mWeaponName))
		{
			DataManager.Instance.UnequipWeapon(mWeaponName);
		}
		
	}
}
