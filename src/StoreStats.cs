/*
 * Store card for training one player stat. Start fills in the name, description and icon for the
 * chosen StatType and lights one Level marker per point. A button press spends one XP point to
 * raise the stat by one, up to 10, and then asks sibling weapon cards to refresh their buttons. At
 * level 10 the train button and XP price are hidden.
 */
using UnityEngine;

public class StoreStats : MonoBehaviour {
	/// <summary>
	/// Picks which DataManager level this card shows and trains.
	/// </summary>
	public StatType Stats;
	public GameObject TrainButton, XPPrice;
	public UILabel StatsNameLabel, StatsDescLabel;
	public UISprite WeaponIconSprite;
    /// <summary>
    /// One marker per level; SetLevel indexes entries 0 to 9, so the array needs at least ten
    /// entries.
    /// </summary>
    public GameObject[] Level;
	public UISprite Background;
	private WeaponName mWeaponName;
	
	void Awake() {
		UIEventListener.Get(TrainButton).onClick += TrainButtonPress;
	}
	void Start() {
        // Every case follows the same pattern, and hiding the button when the stat is already 10
        // keeps a maxed stat from being offered.
        switch(Stats) {
            case StatType.Stamina:
                StatsNameLabel.text = "STAMINA";
                StatsDescLabel.text = "Allows Frank to endure more damage, while also decreasing the time Frank takes to recover energy after jumping.";
                SetLevel(DataManager.Instance.PlayerStaminaLevel);
                WeaponIconSprite.spriteName = "StatsStamina";
                if(DataManager.Instance.PlayerStaminaLevel == 10) {
                    TrainButton.SetActive(false);
                    XPPrice.SetActive(false);
                }
                break;
            case StatType.Speed:
                StatsNameLabel.text = "SPEED";
                StatsDescLabel.text = "Improves movement and melee attacking speed. Also helps decrease the time Frank takes to recover energy after jumping.";
                SetLevel(DataManager.Instance.PlayerSpeedLevel);
                WeaponIconSprite.spriteName = "StatsSpeed";
                if(DataManager.Instance.PlayerSpeedLevel == 10) {
                    TrainButton.SetActive(false);
                    XPPrice.SetActive(false);
                }
                break;
            case StatType.Strength:
                StatsNameLabel.text = "STRENGTH";
                StatsDescLabel.text = "Needed to be able to handle a variety of weapons. Also helps decrease the time Frank takes to recover energy after jumping.";
                SetLevel(DataManager.Instance.PlayerStrengthLevel);
                WeaponIconSprite.spriteName = "StatsStrength";
                if(DataManager.Instance.PlayerStrengthLevel == 10) {
                    TrainButton.SetActive(false);
                    XPPrice.SetActive(false);
                }
                break;
            case StatType.Firepower:
                StatsNameLabel.text = "FIREPOWER";
                StatsDescLabel.text = "This skill allows Frank to use a wider range of firearms. Be sure to balance it with STRENGTH since some firearms are heavy.";
                SetLevel(DataManager.Instance.PlayerFirepowerLevel);
                WeaponIconSprite.spriteName = "StatsFirepower";
                if(DataManager.Instance.PlayerFirepowerLevel == 10) {
                    TrainButton.SetActive(false);
                    XPPrice.SetActive(false);
                }
                break;
        }
    }
    /// <summary>
    /// Shows the first level markers and hides the rest: level 3 turns on Level[0] to Level[2] and
    /// turns off Level[3] to Level[9]. At level 10 the second loop is skipped.
    /// </summary>
    private void SetLevel(int level) {
        for(int i = 0; i < level; i++) {
            Level[i].SetActive(true);
        }
        if(level < 10) {
            for(int i = level; i < 10; i++) {
                Level[i].SetActive(false);
            }
        }
    }
	/// <summary>
	/// Same wrap-and-compare typewriter helper as the ammo card: a new effect starts only when the
	/// wrapped text differs from the label, and an effect already typing the same text is kept.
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
	
	private void TrainButtonPress(GameObject go) {
		// With no XP left, the press does nothing, and the weapon cards are not notified.
		if(DataManager.Instance.XPPointsAvailable > 0) {
            switch(Stats) {
                case StatType.Stamina:
                    // XP is spent and the level raised only below 10, so a maxed stat costs
                    // nothing; reaching 10 hides the button and the price.
                    if(DataManager.Instance.PlayerStaminaLevel < 10) {
                        DataManager.Instance.XPPointsAvailable--;
                        DataManager.Instance.PlayerStaminaLevel++;
                        SetLevel(DataManager.Instance.PlayerStaminaLevel);
                        if(DataManager.Instance.PlayerStaminaLevel == 10) {
                            TrainButton.SetActive(false);
                            XPPrice.SetActive(false);
                        }
                    }
                    break;
                case StatType.Speed:
                    if(DataManager.Instance.PlayerSpeedLevel < 10) {
                        DataManager.Instance.XPPointsAvailable--;
                        DataManager.Instance.PlayerSpeedLevel++;
                        SetLevel(DataManager.Instance.PlayerSpeedLevel);
                        if(DataManager.Instance.PlayerSpeedLevel == 10) {
                            TrainButton.SetActive(false);
                            XPPrice.SetActive(false);
                        }
                    }
                    break;
                case StatType.Strength:
                    if(DataManager.Instance.PlayerStrengthLevel < 10) {
                        DataManager.Instance.XPPointsAvailable--;
                        DataManager.Instance.PlayerStrengthLevel++;
                        SetLevel(DataManager.Instance.PlayerStrengthLevel);
                        if(DataManager.Instance.PlayerStrengthLevel == 10) {
                            TrainButton.SetActive(false);
                            XPPrice.SetActive(false);
                        }
                    }
                    break;
                case StatType.Firepower:
                    if(DataManager.Instance.PlayerFirepowerLevel < 10) {
                        DataManager.Instance.XPPointsAvailable--;
                        DataManager.Instance.PlayerFirepowerLevel++;
                        SetLevel(DataManager.Instance.PlayerFirepowerLevel);
                        if(DataManager.Instance.PlayerFirepowerLevel == 10) {
                            TrainButton.SetActive(false);
                            XPPrice.SetActive(false);
                        }
                    }
                    break;
            }
            // Runs whenever XP was available, even if the stat was already at 10.
            NotifyStoreWeapons();
        }
	}
	/// <summary>
	/// Finds StoreWeapon components under this card's parent, including inactive ones, and
	/// refreshes the buy or upgrade button on those that are direct children of that parent.
	/// </summary>
	private void NotifyStoreWeapons() {
		Transform parent = transform.parent;
		if(parent != null) {
			StoreWeapon[] storeweapons = parent.GetComponentsInChildren<StoreWeapon>(true);
			for(int i = 0, len = storeweapons.Length; i < len; i++) {
				StoreWeapon storeweapon = storeweapons[i];
				if(storeweapon != this && storeweapon.transform.parent == parent) {
					storeweapon.UpdateBuyUpgradeButton();
				}
			}
		}
	}
}
