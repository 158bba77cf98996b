/*
 * Selectable icon in a group of sibling slots. A click toggles a glow, reports the new state to
 * the parent through SlotClicked, and fades out the glow of every other slot under the same
 * parent. The glow fades over half a second with TweenColor, and FinishedTween hides the glow once
 * it has faded out and marks the panel's widgets static again. Highlight toggles the same way but
 * sends no message. Start caches the parent and the panel two levels up, so these methods rely on
 * Start having run.
 */
using UnityEngine;

public class Slot : MonoBehaviour {
	int mIndexNumber;
	public int IndexNumber {
		get {
			return mIndexNumber;
		}
	}
	public SlotType SlotType;
	public WeaponName WeaponName;
	public UISprite Icon;
	public GameObject Glow, OwnedLockIcon;
	public bool OwnedLockIconActive;
	
	private Color mTransparent, mOpaque;
	private bool mGoingUp;
	private UIPanel mUIPanel;
	private Transform mParent;
	void Awake() {
		Glow.active = false;
		Glow.GetComponent<UIWidget>().color = mTransparent;
		OwnedLockIcon.active = OwnedLockIconActive;
		mGoingUp = false;
		mTransparent = new Color(1, 1, 1, 0);
		mOpaque = new Color(1, 1, 1, 1);
	}
	void Start() {
		mParent = transform.parent;
		mUIPanel = mParent.parent.GetComponent<UIPanel>();
	}
	/// <summary>
	/// Stores the weapon and the index the slot reports, then looks up the icon sprite from
	/// DataManager and resizes it to its pixel size.
	/// </summary>
	public void SetWeapon(WeaponName weaponame, int index) {
		this.WeaponName = weaponame;
		mIndexNumber = index;
		Icon.spriteName = DataManager.Instance.GetWeaponIconString(weaponame);
		Icon.MakePixelPerfect();
	}
	public void Highlight() {
		// The panel is marked non-static for the length of the fade; FinishedTween sets it back to
		// static.
		mUIPanel.widgetsAreStatic = false;
		if(!Glow.active)
			Glow.active = true;
		// Each call flips the state: the first call lights the slot, and the next call fades it
		// out.
		mGoingUp = !mGoingUp;
		if(mGoingUp) {
			SlotInfo slotinfo;
			slotinfo.pressed = true;
			slotinfo.s = this;
			if(mParent != null) {
				Slot[] slots = mParent.GetComponentsInChildren<Slot>(true);
				for(int i = 0, len = slots.Length; i < len; i++) {
					Slot slot = slots[i];
					if(slot != this && slot.mParent == mParent) 
						slot.Unglow();
				}
			}
			
		} else {
			SlotInfo slotinfo;
			slotinfo.pressed = false;
			slotinfo.s = this;
		}
		TweenColor tweenColor = TweenColor.Begin(Glow, 0.5f, mGoingUp ? mOpaque : mTransparent);
		tweenColor.eventReceiver = gameObject;
		tweenColor.callWhenFinished = "FinishedTween";
	}
	public void OnClick() {
		mUIPanel.widgetsAreStatic = false;
		if(!Glow.active)
			Glow.active = true;
		mGoingUp = !mGoingUp;
		if(mGoingUp) {
			SlotInfo slotinfo;
			slotinfo.pressed = true;
			slotinfo.s = this;
			mParent.SendMessage("SlotClicked", slotinfo, SendMessageOptions.DontRequireReceiver);
			if(mParent != null) {
				Slot[] slots = mParent.GetComponentsInChildren<Slot>(true);
				for(int i = 0, len = slots.Length; i < len; i++) {
					Slot slot = slots[i];
					if(slot != this && slot.mParent == mParent) 
						slot.Unglow();
				}
			}
			
		} else {
			SlotInfo slotinfo;
			slotinfo.pressed = false;
			slotinfo.s = this;
			mParent.SendMessage("SlotClicked", slotinfo, SendMessageOptions.DontRequireReceiver);
		}
		TweenColor tweenColor = TweenColor.Begin(Glow, 0.5f, mGoingUp ? mOpaque : mTransparent);
		tweenColor.eventReceiver = gameObject;
		tweenColor.callWhenFinished = "FinishedTween";
	}
	void Unglow() {
		mGoingUp = false;
		if(Glow.active) {
			// mGoingUp has just been cleared, so this always fades to transparent; a glow that is
			// already hidden is left alone.
			TweenColor tweenColor = TweenColor.Begin(Glow, 0.5f, mGoingUp ? mOpaque : mTransparent);
			tweenColor.eventReceiver = gameObject;
			tweenColor.callWhenFinished = "FinishedTween";
		}
	}
	void FinishedTween () {
		if(!mGoingUp)
			Glow.active = false;
		mUIPanel.widgetsAreStatic = true;
	}
}
