/*
 * Drives one equipped-weapon slot in a UI panel: its icon, a glow highlight and the stamina and
 * speed requirement icons. Awake subscribes to DataManager's stamina and speed level callbacks, so
 * level changes go through StaminaSpeedChange. Within one parent only one slot glows, because
 * Highlight and OnClick call Unglow on every sibling slot. Glow fades are 0.25 s TweenColor runs
 * that call FinishedTween by name. Each fade first clears the panel's widgetsAreStatic, and
 * FinishedTween sets it back to true.
 */
using UnityEngine;

public class EquippedWeaponSlot : MonoBehaviour 
{
    public EquippedWeaponSlotType SlotType;
    public int Index;
    public WeaponName WeaponName;
    public UISprite Icon;
    public GameObject Glow;
    public GameObject SpeedIcon;
    public GameObject StaminaIcon;
    public int MinStamina = 0;
    public int MinSpeed = 0;



    Color mTransparent;
    Color mOpaque;
    /// <summary>
    /// True while the glow is fading up to opaque or held there, and false while it is fading out
    /// or hidden.
    /// </summary>
    bool mGoingUp;
    UIPanel mUIPanel;
    /// <summary>
    /// Cached parent. Sibling checks compare this value, so only slots with the same direct parent
    /// count as siblings.
    /// </summary>
    Transform mParent;


    void Awake()
    {
        Glow.SetActive(false);
        Glow.GetComponent<UIWidget>().color = mTransparent;
        mGoingUp = false;
        mTransparent = new Color(1, 1, 1, 0);
        mOpaque = new Color(1, 1, 1, 1);
        mParent = transform.parent;
        mUIPanel = mParent.GetComponent<UIPanel>();


        DataManager.Instance.StaminaLevelCallbacks += StaminaSpeedChange;
        DataManager.Instance.SpeedLevelCallbacks += StaminaSpeedChange;
    }


    public void SetWeapon(WeaponName weaponame)
    {
        WeaponName = weaponame;


        // WeaponName.Nada shows the empty slot sprite instead of a weapon icon.
        if (WeaponName != WeaponName.Nada)
        {
            Icon.spriteName = DataManager.Instance.GetWeaponIconString(weaponame);
        } 
        else
        {
            Icon.spriteName = "Weapon slot";
        }

        // If both levels meet the minimums, the icon is made opaque and both requirement icons
        // fade out. If only stamina is met, only the stamina icon fades, and only the speed icon
        // fades when just speed is met.
        if (DataManager.Instance.PlayerStaminaLevel >= MinStamina && DataManager.Instance.PlayerSpeedLevel >= MinSpeed && Icon.color.a <= 1)
        {
            Icon.color = new Color(1, 1, 1, 1);

            if (StaminaIcon != null)
            {
                FadeOutPanel(StaminaIcon.GetComponent<UIPanel>());
            }

            if (SpeedIcon != null)
            {
                FadeOutPanel(SpeedIcon.GetComponent<UIPanel>());
            }
        }
        else  if (DataManager.Instance.PlayerStaminaLevel >= MinStamina && Icon.color.a < 1)
        {
            if (StaminaIcon != null)
            {
                FadeOutPanel(StaminaIcon.GetComponent<UIPanel>());
            }
        }
        else if (DataManager.Instance.PlayerSpeedLevel >= MinSpeed)
        {
            if (Icon.color.a < 1)
            {
                if (SpeedIcon != null)
                {
                    FadeOutPanel(SpeedIcon.GetComponent<UIPanel>());
                }
            }
        }
    }

    /// <summary>
    /// Static widgets are turned off so the panel can change while fading. UIFadeOutPanel is added
    /// only once, and it is set to deactivate its GameObject. A null panel does nothing.
    /// </summary>
    void FadeOutPanel(UIPanel panel)
    {
        if (panel == null)
        {
            return;
        }


        panel.widgetsAreStatic = false;
        UIFadeOutPanel uifpanel = panel.GetComponent<UIFadeOutPanel>();
        if (uifpanel == null)
        {
            uifpanel = panel.gameObject.AddComponent<UIFadeOutPanel>();
            uifpanel.InactivateGameObject = true;
        }
    }

    /// <summary>
    /// Each call flips mGoingUp, so repeated calls alternate between fading the glow in and fading
    /// it out.
    /// </summary>
    public void Highlight()
    {
        mUIPanel.widgetsAreStatic = false;

        if (!Glow.activeSelf)
        {
            Glow.SetActive(true);
        }

        mGoingUp = !mGoingUp;

        if (mGoingUp)
        {
            if (mParent != null)
            {
                // The true argument also finds inactive slots. The result includes this slot,
                // which the loop skips.
                EquippedWeaponSlot[] equippedWeaponSlots = mParent.GetComponentsInChildren<EquippedWeaponSlot>(true);
                for (int i = 0, imax = equippedWeaponSlots.Length; i < imax; ++i)
                {
                    EquippedWeaponSlot slot = equippedWeaponSlots[i];
                    if (slot != this && slot.mParent == mParent)
                    {
                        slot.Unglow();
                    }
                }
            }
        }

        TweenColor tween = TweenColor.Begin(Glow, 0.25f, mGoingUp ? mOpaque : mTransparent);
        tween.eventReceiver = gameObject;
        tween.callWhenFinished = "FinishedTween";

    }

    public void OnClick()
    {
        // The weapon is recorded and the tap sound plays even when the slot is locked. Only the
        // steps after the level check are skipped.
        DataManager.Instance.WeaponBeingUsed = WeaponName;
        AudioController.Play("Button Tap");

        if (DataManager.Instance.PlayerStaminaLevel < MinStamina || DataManager.Instance.PlayerSpeedLevel < MinSpeed)
        {
            return;
        }

        DataManager.Instance.CurrentlySelectedEquippedWeaponIndex = Index;

        mUIPanel.widgetsAreStatic = false;

        if (!Glow.activeSelf)
        {
            Glow.SetActive(true);
        }

        // A click on a slot that is already glowing only updates the selection. SlotClicked is
        // sent with DontRequireReceiver, so the parent does not need a handler.
        if (!mGoingUp)
        {
            mGoingUp = true;
            EquippedWeaponSlotInfo info;
            info.pressed = true;
            info.s = this;
            mParent.SendMessage("SlotClicked", info, SendMessageOptions.DontRequireReceiver);

            if (mParent != null)
            {
                EquippedWeaponSlot[] equippedWeaponSlots = mParent.GetComponentsInChildren<EquippedWeaponSlot>(true);
                for (int i = 0, imax = equippedWeaponSlots.Length; i < imax; ++i)
                {
                    EquippedWeaponSlot slot = equippedWeaponSlots[i];
                    if (slot != this && slot.mParent == mParent)
                    {
                        slot.Unglow();
                    }
                }
            }

            TweenColor tween = TweenColor.Begin(Glow, 0.25f, mOpaque);
            tween.eventReceiver = gameObject;
            tween.callWhenFinished = "FinishedTween";


        }
    }

    /// <summary>
    /// Clearing mGoingUp first lets FinishedTween hide the glow. An inactive glow gets no tween.
    /// </summary>
    void Unglow()
    {
        mGoingUp = false;
        if (Glow.activeSelf)
        {
            TweenColor tween = TweenColor.Begin(Glow, 0.25f, mTransparent);
            tween.eventReceiver = gameObject;
            tween.callWhenFinished = "FinishedTween";
        }
    }

    void FinishedTween()
    {
        if (!mGoingUp)
        {
            Glow.SetActive(false);
        }

        mUIPanel.widgetsAreStatic = true;
    }

    /// <summary>
    /// If both levels now meet the minimums and the icon is still translucent, it calls EquipWeapon
    /// with WeaponName.Nada for this slot's Index. The other branches fade the requirement icons as
    /// SetWeapon does.
    /// </summary>
    void StaminaSpeedChange()
    {
        if (DataManager.Instance.PlayerStaminaLevel >= MinStamina && DataManager.Instance.PlayerSpeedLevel >= MinSpeed && Icon.color.a < 1)
        {
            DataManager.Instance.EquipWeapon(WeaponName.Nada, Index);
        }
        else if (DataManager.Instance.PlayerStaminaLevel >= MinStamina && Icon.color.a < 1)
        {
            if (StaminaIcon != null)
            {
                FadeOutPanel(StaminaIcon.GetComponent<UIPanel>());
            }
        }
        else if (DataManager.Instance.PlayerSpeedLevel >= MinSpeed)
        {
            if (Icon.color.a < 1)
            {
                if (SpeedIcon != null)
                {
                    FadeOutPanel(SpeedIcon.GetComponent<UIPanel>());
                }
            }
        }
    }
}
