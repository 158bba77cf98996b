/*
 * Drives a five-slot weapon icon carousel. Dragging or tapping the shift button steps
 * mCurrentWeapon forward or back through the player's equipped list, animates the slots and
 * refills their icons around the new selection. After a delay, it tells the player to switch
 * weapons. Start must first build the weapon-to-position lookup that Slide and FillIconList index
 * with. Each step stops the pending switch job before starting a new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class WeaponShift : Entity {

    public float DragThreshold = 10f;

    public float TimeToEquipWeapon = 0.5f;


    private Animation mWeaponIconUpHiddenContainerAnim;
    private Animation mWeaponIconUpContainerAnim;
    private Animation mWeaponIconMiddleContainerAnim;
    private Animation mWeaponIconDownContainerAnim;
    private Animation mWeaponIconDownHiddenContainerAnim;

    private UISprite mWeaponIconUpHidden;
    private UISprite mWeaponIconUp;
    private UISprite mWeaponIconMiddle;
    private UISprite mWeaponIconDown;
    private UISprite mWeaponIconDownHidden;

    /// <summary>
    /// FillIconList uses slot 2 (floor of 5/2) for the selected weapon, slots 0-1 for the ones
    /// before it and slots 3-4 for the ones after it.
    /// </summary>
    private int mNumberOfWeaponIcons = 5;
    private Animation[] mWeaponIconContainerAnimation;
    private Dictionary<WeaponName, int> mWeaponNameToIndex;
    private UISprite[] mWeaponIcon;
    private Player mPlayer;
    /// <summary>
    /// Vertical drag summed since the last flick or release, compared against DragThreshold.
    /// </summary>
    private float mCurrentDragDelta = 0f;
    /// <summary>
    /// Set once a drag crosses the threshold, so one press gives at most one step. Cleared on
    /// release.
    /// </summary>
    private bool mFlicked = false;
    private bool mIsSliding = false;
    private WeaponName mCurrentWeapon;

    private float mLastTimeShifted;
    private long mActivateWeaponJobId;

    protected override void Awake()
    {
        base.Awake();
        //If there's only one weapon, weapon shift shouldn't enable.
        int numWeapons = 0;
        // Counts the entries that are not Nada. Exactly one deactivates the whole object, while
        // zero leaves it active.
        for(int i = 0; i < DataManager.Instance.EquippedWeapons.Length; i ++)
        {
            if(DataManager.Instance.EquippedWeapons[i] != WeaponName.Nada)
            {
                numWeapons++;
            }
        }

        if(numWeapons == 1)
        {
            gameObject.SetActive(false);
        }
    }

	protected override void Start () 
    {
        base.Start();
        mWeaponIconContainerAnimation = new Animation[mNumberOfWeaponIcons];
        for(int i = 0; i < mNumberOfWeaponIcons; i ++)
        {
            // Each array index equals its tag number, which FillIconList treats as the slot
            // position.
            mWeaponIconContainerAnimation[i] = GameObject.FindGameObjectWithTag("WeaponIconContainer"+i).GetComponent<Animation>();
        }
        mWeaponIcon = new UISprite[mNumberOfWeaponIcons];
        for(int i = 0; i < mNumberOfWeaponIcons; i ++)
        {
            mWeaponIcon[i] = GameObject.FindGameObjectWithTag("WeaponIcon"+i).GetComponent<UISprite>();
        }

        mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        mWeaponNameToIndex = new Dictionary<WeaponName, int>();
        RefreshWeaponNameToIndexList();

        mCurrentWeapon = mPlayer.WeaponBeingUsed;
        FillIconList(mCurrentWeapon);

        // Drag deltas feed Flick, and press and release feed FlickEnd.
        UIEventListener.Get(GameObject.FindGameObjectWithTag("WeaponShiftButton")).onDrag += Flick;
        UIEventListener.Get(GameObject.FindGameObjectWithTag("WeaponShiftButton")).onPress += FlickEnd;
	}
	
    void Flick(GameObject go, Vector2 delta)
    {
        if(mPlayer.DontAnswerToInput)
        {
            //It really ain't listenin boy!
            return;
        }
        // With DragThreshold 10, drags of 4, 4 and 3 sum to 11 and slide up once. Further dragging
        // in the same press is ignored until release.
        mCurrentDragDelta += delta.y;
        if(mCurrentDragDelta > DragThreshold && !mFlicked)
        {
            mCurrentDragDelta = 0;
            mFlicked = true;
            Slide(true);
            //Delay the weapon switch
            StopJob(mActivateWeaponJobId);
            mActivateWeaponJobId = StartJob(ActivateWeapon(), true, true, true);
        }
        else if(mCurrentDragDelta < -DragThreshold && !mFlicked)
        {
            mCurrentDragDelta = 0;
            mFlicked = true;
            Slide(false);
            StopJob(mActivateWeaponJobId);
            mActivateWeaponJobId = StartJob(ActivateWeapon(), true, true, true);
        }
    }

    void FlickEnd(GameObject go, bool pressed)
    {
        if(mPlayer.DontAnswerToInput)
        {
            return;
        }

        if(!pressed)
        {
            // A release with no flick and a drag inside plus or minus DragThreshold counts as a
            // tap. A hit at or below that y slides up, and a hit above it slides down.
            if(!mFlicked && mCurrentDragDelta < DragThreshold && mCurrentDragDelta > -DragThreshold)
            {
                Slide(UICamera.lastHit.point.y<=-0.02515477f);
                StopJob(mActivateWeaponJobId);
                mActivateWeaponJobId = StartJob(ActivateWeapon(), true, true,true);
            }
            // Reset for the next press, whether or not a tap slid.
            mFlicked = false;
            mCurrentDragDelta = 0;
        }
    }


    IEnumerator ActivateWeapon()
    {
        // The flag is set at once. Only while idling or running is the switch delayed by
        // TimeToEquipWeapon.
        mPlayer.WeaponChanged = true;
        if(mPlayer.IsIdlingOrRunning())
        {
            yield return new WaitForSeconds(TimeToEquipWeapon);    
        }

        // Reads mCurrentWeapon when the wait ends, not when the job started.
        mPlayer.SwitchWeapon(mCurrentWeapon);
        yield return null;
    }

    public void SetWeaponViewerWeapon(WeaponName weaponName)
    {
   
    }
    
    /// <summary>
    /// Changes the selection without animating or switching. The weapon must be in the lookup, or
    /// the dictionary indexer in FillIconList throws.
    /// </summary>
    public void SetWeapon(WeaponName weaponName) 
    {
        mCurrentWeapon = weaponName;
        FillIconList(weaponName);
    }

    void RefreshWeaponNameToIndexList()
    {
        mWeaponNameToIndex.Clear();
        for(int i = 0; i < mPlayer.EquippedWeapons.Length; i ++)
        {
            // Dictionary.Add throws if the same weapon appears twice in the equipped list.
            mWeaponNameToIndex.Add(mPlayer.EquippedWeapons[i], i);
        }
    }

    void FillIconList(WeaponName selectedWeapon)
    {
        int midIndex = Mathf.FloorToInt(mNumberOfWeaponIcons/2f);

        mWeaponIcon[midIndex].spriteName = DataManager.Instance.GetWeaponIconString(selectedWeapon);
        mWeaponIcon[midIndex].MakePixelPerfect();

        // Four weapons with the selection at index 1 fill slots 0-4 with indices 3, 0, 1, 2, 3,
        // wrapping both ways and repeating when there are fewer weapons than slots.
        int selectedIndex = mWeaponNameToIndex[selectedWeapon];
        for(int i = 0; i < midIndex; i ++)
        {
            mWeaponIcon[i].spriteName = DataManager.Instance.GetWeaponIconString(mPlayer.EquippedWeapons[GetPositiveIndex(selectedIndex - midIndex + i, mPlayer.EquippedWeapons.Length)]);
            mWeaponIcon[i].MakePixelPerfect();
        }

        for(int i = midIndex+1; i < mNumberOfWeaponIcons; i ++)
        {
            mWeaponIcon[i].spriteName = DataManager.Instance.GetWeaponIconString(mPlayer.EquippedWeapons[GetPositiveIndex(selectedIndex + i - midIndex, mPlayer.EquippedWeapons.Length)]);
            mWeaponIcon[i].MakePixelPerfect();
        }
    }

    /// <summary>
    /// Wraps any integer into 0..numItems-1. For -1 and 4, C# gives -1 % 4 = -1, so the result is 4
    /// - 1 = 3. The first check stops -4 from giving 4 - 0 = 4. A numItems of zero throws on the
    /// modulo.
    /// </summary>
    private int GetPositiveIndex(int value, int numItems)
    {
        if (value % numItems == 0) return 0;
        if (value >= 0) return Mathf.Abs(value % numItems);
        else return numItems - Mathf.Abs(value % numItems);
    }

    /// <summary>
    /// Up selects the next equipped weapon and down the previous one, wrapping at either end. The
    /// selection changes immediately, while the icons catch up after the animation.
    /// </summary>
    void Slide(bool Up)
    {
        string animName = "Slide Down";
        if(!Up)
        {
            mCurrentWeapon = mPlayer.EquippedWeapons[GetPositiveIndex(mWeaponNameToIndex[mCurrentWeapon]-1, mPlayer.EquippedWeapons.Length)];
        }
        else
        {
            mCurrentWeapon = mPlayer.EquippedWeapons[GetPositiveIndex(mWeaponNameToIndex[mCurrentWeapon]+1, mPlayer.EquippedWeapons.Length)];
            animName = "Slide Up";
        }

        StartJob(SlideCo(animName, Up), true, true, true);
    }

    IEnumerator SlideCo(string animName, bool Up)
    {
        mIsSliding = true;

        for(int i = 0; i < mWeaponIconContainerAnimation.Length; i ++)
        {
            mWeaponIconContainerAnimation[i].Play(animName);
        }
        // Waits for the clip's playing time, its length divided by its speed, as read from the
        // first slot only. The icons are refilled before the slots play the return animation.
        yield return new WaitForSeconds(mWeaponIconContainerAnimation[0][animName].length / mWeaponIconContainerAnimation[0][animName].speed);
        FillIconList(mCurrentWeapon);

        for(int i = 0; i < mWeaponIconContainerAnimation.Length; i ++)
        {
            mWeaponIconContainerAnimation[i].Play("Back to Normal");
        }
        yield return new WaitForSeconds(mWeaponIconContainerAnimation[0]["Back to Normal"].length / mWeaponIconContainerAnimation[0]["Back to Normal"].speed);
        mIsSliding = false;
    }
}
