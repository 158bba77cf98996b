/*
 * Runs a warehouse screen that shows equipped weapon slots, coin and XP totals and a store grid,
 * and starts the chosen level. Awake subscribes refresh methods to DataManager change callbacks
 * and wires the back and go buttons. Start fills the slots, highlights the weapon in use and
 * writes the totals; after one frame it reports ready and scrolls the store camera. The go button
 * disables the screen's colliders and fades in a loading screen and the sound; LoadLevel then
 * saves and loads the scene for DataManager's last level.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewWarehouseViewController : Entity, IGUI
{
    public GameObject BackButton;
    public GameObject GoButton;
    public GameObject LoadingUIIn;
    public GameObject MessageBox;

    public EquippedWeaponSlot[] EquippedWeaponSlots;
    public StoreWeapon[] mStoreWeapons;

    public int CurrentlySelectedSlot;
    UIGrid mGrid;

	public UIDraggableCamera StoreItemsDraggableCamera;
	public GameObject WeaponStoreGrid;
	public GameObject StoreWeaponPrefab;
	public GameObject StoreAmmoPrefab;
	public UILabel CoinsAvailableLabel;
    public UILabel XPPointsAvailableLabel;
	
	public GameObject StoreCamera;
	
	/// <summary>
	/// Gives each grid item a zero-padded two-digit name prefix and then increments; for example, 4
	/// puts "04" in front of the prefab's name.
	/// </summary>
	private int mObjectCounter = 4;
    private bool mIsReady = false;
    /// <summary>
    /// Stays false until Start has yielded once.
    /// </summary>
    public bool IsReady()
    {
        return mIsReady;
    }

    public bool CanBeDisabled()
    {
        return false;
    }

    public void OnEnableCallback()
    {
        // The warehouse dialog appears at most once, and only after the tutorial has been played;
        // the flag is set after Show so later enables skip it.
        if (!DataManager.Instance.ShowedWarehouseDialogBox && DataManager.Instance.PlayedTutorial)
        {
            MessageBox.SetActive(true);
            MessageBox.GetComponent<MessageBox>().Show();
            DataManager.Instance.ShowedWarehouseDialogBox = true;
        }
    }
    
    protected override void Awake()
    {
        base.Awake();

        mGrid = WeaponStoreGrid.GetComponent<UIGrid>();

        DataManager.Instance.XPPointsAvailableChangedCallbacks += UpdateXP;
        DataManager.Instance.CoinsChangedCallbacks += UpdateCoins;

        // Both equipped-weapon callbacks run on each equipment change, refreshing the slots and
        // every store item's equip button.
        DataManager.Instance.EquippedWeaponsChangedCallbacks += UpdateEquippedWeapons;
        DataManager.Instance.EquippedWeaponsChangedCallbacks += UpdateStoreWeaponsEquipButton;

        UIEventListener.Get(BackButton).onClick += BackButtonClick;

        UIEventListener.Get(GoButton).onClick += GoButtonClick;

        mStoreWeapons = GetComponentsInChildren<StoreWeapon>();
    }

    public IEnumerator Start()
    {
        UpdateEquippedWeapons();
        HightlightWeaponBeingUsed();

        UpdateCoins();
        UpdateXP();
		
		yield return null;
        mIsReady = true;
		
		StoreCamera.GetComponent<UIDraggableCamera>().Scroll(5.0f);
		
		yield return null;
    }

    void PutWeaponInGrid(WeaponName weapon, bool transparent)
    {
        GameObject nextObject = NGUITools.AddChild(WeaponStoreGrid, StoreWeaponPrefab);
		nextObject.transform.localScale = new Vector3(0.87f, 0.87f, 0.87f);
		nextObject.name = mObjectCounter.ToString("D2")+nextObject.name;
		mObjectCounter++;
    }

	void PutAmmoInGrid(WeaponName weapon, bool transparent)
    {
		GameObject nextObject = NGUITools.AddChild(WeaponStoreGrid, StoreAmmoPrefab);
		nextObject.transform.localScale = new Vector3(0.87f, 0.87f, 0.87f);
		nextObject.name = mObjectCounter.ToString("D2")+nextObject.name;
		mObjectCounter++;
	}
	
    void UpdateEquippedWeapons()
    {
		int i = 0;
		// Slots past the equipped count, up to five, are cleared to Nada; for example, three
		// equipped weapons fill slots 0 to 2 and clear 3 and 4. EquippedWeaponSlots therefore
		// needs at least five entries.
		for(i = 0; i < DataManager.Instance.EquippedWeapons.Length; ++i)
		{
			EquippedWeaponSlots[i].SetWeapon(DataManager.Instance.EquippedWeapons[i]);
		}
		for(; i < 5; i++)
        {
            EquippedWeaponSlots[i].SetWeapon(WeaponName.Nada);
        }
    }

    void UpdateStoreWeaponsEquipButton()
    {
        for (int i = 0; i < mStoreWeapons.Length; i++)
        {
            mStoreWeapons[i].UpdateEquipUnequipButton();
        }
    }

    void HightlightWeaponBeingUsed()
    {
        bool found = false;

        // The first slot holding WeaponBeingUsed is highlighted and its Index stored; if none
        // matches, slot 0 is highlighted and CurrentlySelectedEquippedWeaponIndex is left
        // unchanged.
        for (int i = 0; i < EquippedWeaponSlots.Length; i++)
        {
            if (EquippedWeaponSlots[i].WeaponName == DataManager.Instance.WeaponBeingUsed)
            {
                DataManager.Instance.CurrentlySelectedEquippedWeaponIndex = EquippedWeaponSlots[i].Index;
                EquippedWeaponSlots[i].Highlight();
                found = true;
                break;
            }
        }

        if (!found)
        {
            EquippedWeaponSlots[0].Highlight();
        }

    }

    void HightlightFirstEquippedWeaponsSlot()
    {
        EquippedWeaponSlots[0].Highlight();
    }

    void UpdateXP()
    {
        // D2 pads to at least two digits: 7 shows as "07", while 123 stays "123".
        XPPointsAvailableLabel.text = DataManager.Instance.XPPointsAvailable.ToString("D2");
    }

    void UpdateCoins()
    {
        // D6 pads to six digits: 1234 shows as "001234".
        CoinsAvailableLabel.text = DataManager.Instance.NumberOfCoins.ToString("D6");
    }

    void BackButtonClick(GameObject go)
    {
        GUIManager.Instance.Exchange("Warehouse home GUI", "Map GUI", true);
    }

    void GoButtonClick(GameObject go)
    {
        // Colliders are turned off first so no further taps land while the loading fade runs.
        ActivateControls(false);
        LoadingUIIn.GetComponent<FadeScreen>().AlphaSpeed = 1.0f;
        LoadingUIIn.SetActive(true);
        StartJob(SoundSwitch.FadeSoundCo(1.5f), true, true, false);
        StopAllJobs();
        StartJob(LoadLevel(), true, true, true);
    }

    public void ActivateControls(bool activate)
    {
        // Change controls
        Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();

        foreach (Collider c in colliders)
        {
            c.enabled = activate;
        }


    }

    /// <summary>
    /// Reads level and sublevel before the 1.6s wait and saves before loading. Campaign uses both
    /// values, while survival always loads sublevel 0: level 3, sublevel 2 gives "level3.2" in
    /// campaign and "slevel3.0" in survival.
    /// </summary>
    IEnumerator LoadLevel()
    {
        int level = DataManager.Instance.LastLevelPlayed;
        int sublevel = DataManager.Instance.LastSubLevelPlayed;



        yield return new WaitForSeconds(1.6f);

        DataManager.Instance.SaveGame();
        if (DataManager.Instance.SelectedSurvival)
        {
            God.Instance.LoadLevel("slevel" + level + ".0");
        }
        else
        {
            God.Instance.LoadLevel("level" + level + "." + sublevel);
        }
    }
}
