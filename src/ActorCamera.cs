/*
 * Moves the main orthographic camera each frame toward a target position and zoom worked out from
 * the player and the current ActorCameraState. LateUpdate first eases a sideways lead offset. The
 * state then picks a target x, y, size and easing time, and the camera either closes part of the
 * gap or snaps to the target. The result is clamped to zoom-dependent y limits, to the global x
 * bounds and, while a checkpoint has called SetTempRestriction, to temporary x bounds that
 * ResetTempRestriction lifts. Shake and lightning run as jobs on top, and a once-per-second check
 * tracks whether the camera has stopped advancing right.
 */
using System;
using System.Collections;
using UnityEngine;

public class ActorCamera : Entity
{
	/// <summary>
	/// Read by every LateUpdate to choose targets; SetCameraState is the only code here that
	/// changes it.
	/// </summary>
	private ActorCameraState mCameraState;

	private Transform mTransform;

	private Camera mCamera;

	/// <summary>
	/// Easing time in use; each state overwrites it, and the reciprocal is cached in
	/// mOneDividedBySecondsOfInterpolation for the per-frame fraction.
	/// </summary>
	private float mSecondsOfInterpolation = 2f;

	public float FollowPlayerSecondsOfInterpolation = 0.5f;

	public float SpecialMoveSecondsOfInterpolation = 0.3f;

	public float OrthographicSizeSecondsOfInterpolationDivider = 1f;

	public float FollowPlayerXOffset = 0.75f;

	public float ZoomOutFollowPlayerXOffset = 1f;

	public float ZoomNormalOrthoSize = 1.6f;

	public float ZoomOutOrthoSize = 1.9f;

	public float ZoomInOrthoSize = 1.3f;

	public float ZoomOutForFirearmOrthoSize = 1.9f;

	public float CameraMaxY = 8.955309f;

	public float CameraMinY = 8.209185f;

	public float CameraMaxX = 80f;

	public float CameraMinX = -3.02842f;

	/// <summary>
	/// Player depth range mapped onto CameraMinY..CameraMaxY. With the defaults 7 and 5 the cached
	/// delta is -2, so a player at z 7 maps to CameraMaxY and one at z 5 maps to CameraMinY.
	/// </summary>
	public float PlayerMinZ = 7f;

	public float PlayerMaxZ = 5f;

	/// <summary>
	/// The zoomed-out and zoomed-in Y pairs set the zoom-dependent vertical limits at the end of
	/// LateUpdate; the zoomed-out pair is also the base height in the ZoomOutForSpecialMove and
	/// ZoomOutForSmash states.
	/// </summary>
	public float CameraZoomedOutMaxY = 8.737467f;

	public float CameraZoomedOutMinY = 8.425986f;

	public float CameraZoomedInMaxY = 9.169518f;

	public float CameraZoomedInMinY = 7.998956f;

	public GameObject LightningPlane;

	private Vector3 mPosition;

	private float mCameraDeltaY;

	private float mPlayerDeltaZ;

	private float mInitialPlayerY;

	/// <summary>
	/// Recomputed every LateUpdate from the current orthographic size; ShakeCameraCo clamps its
	/// offsets against them too.
	/// </summary>
	private float mCameraCurrentMaxY;

	private float mCameraCurrentMinY;

	private float mPlayerZPercentage;

	private float mCameraPosY;

	/// <summary>
	/// Temporary x bounds, applied only while mIsRestricted is true.
	/// </summary>
	private float mTempXMax;

	private float mTempXMin;

	private bool mIsRestricted;

	/// <summary>
	/// Lead added to the follow offset. The target lies in 0..1 and comes from
	/// DragSpin.TargetAngle; the applied value eases toward it.
	/// </summary>
	public float TargetAdditionalXOffset;

	public float AdditionalXOffset;

	private Vector3 mTargetPos;

	private float mTargetSize;

	/// <summary>
	/// Once both flags are true, LateUpdate stops moving the camera. The follow states clear them
	/// every frame, so they only stay set in the special-move states until SetCameraState clears
	/// them.
	/// </summary>
	private bool mReachedTargetPosition;

	private bool mReachedTargetSize;

	private float mOneDividedBySecondsOfInterpolation;

	public float FollowPlayerYOffset;

	private Transform mPlayer;

	private Player mPlayerObject;

	/// <summary>
	/// Starts far below any level x, so the first position check counts as rightward movement.
	/// </summary>
	private float mLastX = -100000000f;

	public float TimeToStopTillArrow = 3f;

	public float TimeTillArrowDisappears = 1f;

	private float mTimeSincePositiveXMovement;

	private bool mWasStopped;

	private float mLastTimeStopped;

	private float mLastTimeCheckedCameraPos;

	private bool mLastTimeEnemiesOnScreen;

	private bool mShakeCamera;

	private long mShakeCameraJobId;

	protected override void Awake()
	{
		base.Awake();
		Camera cam = GetComponent<Camera>();
		if (cam != null)
		{
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			// Pillarbox screens wider than 16:9 by narrowing the viewport and centring it.
			// Example: 2560x1080 gives a 1920-wide area, so unusedFraction = 0.25 and the rect runs
			// from x 0.125 with width 0.75.
			if (screenWidth / screenHeight > 16f / 9f)
			{
				float width = screenHeight * 16f / 9f;
				float unusedWidth = screenWidth - width;
				float unusedFraction = unusedWidth / screenWidth;
				cam.rect = new Rect(unusedFraction / 2f, 0f, 1f - unusedFraction, 1f);
			}
		}
		// Temporary bounds start equal to the global ones, so CurrentMinX and CurrentMaxX return
		// the global values until a restriction is set.
		mTempXMax = CameraMaxX;
		mTempXMin = CameraMinX;
		mPlayer = GameObject.FindGameObjectWithTag("Player").transform;
		mPlayerObject = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		// Cached spans; SetNewCamValues recomputes them whenever the ranges change.
		mCameraDeltaY = CameraMaxY - CameraMinY;
		mPlayerDeltaZ = PlayerMaxZ - PlayerMinZ;
		mInitialPlayerY = mPlayer.position.y;
		mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
		mTransform = base.transform;
		mCamera = base.camera;
		// Scales the three narrower zooms up without letting them exceed the zoomed-out size.
		// Example: 1.6 × 1.1875 = 1.9, which equals ZoomOutOrthoSize, while 1.3 becomes 1.54375.
		if (AtlasSwitch.Is43)
		{
			ZoomNormalOrthoSize *= 1.1875f;
			if (ZoomNormalOrthoSize > ZoomOutOrthoSize)
			{
				ZoomNormalOrthoSize = ZoomOutOrthoSize;
			}
			ZoomInOrthoSize *= 1.1875f;
			if (ZoomInOrthoSize > ZoomOutOrthoSize)
			{
				ZoomInOrthoSize = ZoomOutOrthoSize;
			}
			ZoomOutForFirearmOrthoSize *= 1.1875f;
			if (ZoomOutForFirearmOrthoSize > ZoomOutOrthoSize)
			{
				ZoomOutForFirearmOrthoSize = ZoomOutOrthoSize;
			}
		}
	}

	/// <summary>
	/// Replaces the level's camera ranges and refreshes the cached spans; the zoom sizes and any
	/// temporary restriction are left as they were.
	/// </summary>
	public void SetNewCamValues(float CameraMinX, float CameraMaxX, float PlayerMinZ, float PlayerMaxZ, float CameraMinY, float CameraMaxY, float CameraZoomedInMinY, float CameraZoomedInMaxY, float CameraZoomedOutMinY, float CameraZoomedOutMaxY)
	{
		this.CameraMinX = CameraMinX;
		this.CameraMaxX = CameraMaxX;
		this.PlayerMinZ = PlayerMinZ;
		this.PlayerMaxZ = PlayerMaxZ;
		this.CameraMinY = CameraMinY;
		this.CameraMaxY = CameraMaxY;
		this.CameraZoomedInMinY = CameraZoomedInMinY;
		this.CameraZoomedInMaxY = CameraZoomedInMaxY;
		this.CameraZoomedOutMinY = CameraZoomedOutMinY;
		this.CameraZoomedOutMaxY = CameraZoomedOutMaxY;
		mCameraDeltaY = CameraMaxY - CameraMinY;
		mPlayerDeltaZ = PlayerMaxZ - PlayerMinZ;
	}

	/// <summary>
	/// Runs after every Update call of the frame, so the player position read here is the frame's
	/// latest.
	/// </summary>
	private void LateUpdate()
	{
		if (!IsPaused)
		{
			if (mPlayerObject.IsMoving() || (mPlayerObject.IsJumping() && DragSpin.IsPressed()) || mPlayerObject.IsMeleeMovingAttacking())
			{
				// Example: TargetAngle 90 gives |−sin 90°| = 1, full lead; 0 or 180 gives 0. The
				// lead grows at rate 4 × deltaTime while moving and decays at the slower rate 2
				// otherwise.
				TargetAdditionalXOffset = Mathf.Abs(1f * (0f - Mathf.Sin(DragSpin.TargetAngle * ((float)Math.PI / 180f))));
				AdditionalXOffset = Mathf.Lerp(AdditionalXOffset, TargetAdditionalXOffset, Time.deltaTime * 4f);
			}
			else
			{
				TargetAdditionalXOffset = 0f;
				AdditionalXOffset = Mathf.Lerp(AdditionalXOffset, TargetAdditionalXOffset, Time.deltaTime * 2f);
			}
			switch (mCameraState)
			{
			case ActorCameraState.FollowingPlayer:
				// Example with defaults: player z 6 gives (5 − 6) / −2 = 0.5, so the base y is
				// 8.209185 + 0.746124 × 0.5 ≈ 8.582. Below, only a tenth of the player's height
				// change since Awake is added, then −0.4 and FollowPlayerYOffset.
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraMinY + mCameraDeltaY * mPlayerZPercentage;
				// When localScale.x is exactly -1, the camera sits on the player's positive-x
				// side; otherwise it sits on the negative-x side, each time by the follow offset
				// plus the lead.
				if (mPlayer.localScale.x != -1f)
				{
					mTargetPos.x = mPlayer.position.x - FollowPlayerXOffset - AdditionalXOffset;
				}
				else
				{
					mTargetPos.x = mPlayer.position.x + FollowPlayerXOffset + AdditionalXOffset;
				}
				mTargetPos.z = mTransform.localPosition.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - mInitialPlayerY) * 0.1f - 0.4f + FollowPlayerYOffset;
				mTargetSize = ZoomNormalOrthoSize;
				mSecondsOfInterpolation = FollowPlayerSecondsOfInterpolation;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				// Clearing both flags every frame keeps the camera easing after a moving player.
				mReachedTargetSize = (mReachedTargetPosition = false);
				break;
			case ActorCameraState.ZoomOutFollowingPlayer:
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraMinY + mCameraDeltaY * mPlayerZPercentage;
				if (mPlayer.localScale.x != -1f)
				{
					mTargetPos.x = mPlayer.position.x - ZoomOutFollowPlayerXOffset - AdditionalXOffset;
				}
				else
				{
					mTargetPos.x = mPlayer.position.x + ZoomOutFollowPlayerXOffset + AdditionalXOffset;
				}
				mTargetPos.z = mTransform.localPosition.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - mInitialPlayerY) * 0.1f - 0.4f + FollowPlayerYOffset;
				mTargetSize = ZoomOutOrthoSize;
				mSecondsOfInterpolation = FollowPlayerSecondsOfInterpolation;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				mReachedTargetSize = (mReachedTargetPosition = false);
				break;
			case ActorCameraState.ZoomOutForFirearm:
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraMinY + mCameraDeltaY * mPlayerZPercentage;
				if (mPlayer.localScale.x != -1f)
				{
					mTargetPos.x = mPlayer.position.x - ZoomOutFollowPlayerXOffset - AdditionalXOffset;
				}
				else
				{
					mTargetPos.x = mPlayer.position.x + ZoomOutFollowPlayerXOffset + AdditionalXOffset;
				}
				mTargetPos.z = mTransform.localPosition.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - mInitialPlayerY) * 0.1f - 0.4f + FollowPlayerYOffset;
				mTargetSize = ZoomOutForFirearmOrthoSize;
				mSecondsOfInterpolation = FollowPlayerSecondsOfInterpolation;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				mReachedTargetSize = (mReachedTargetPosition = false);
				break;
			// Centres on the player and follows the full height change, shifted down 0.6, rather
			// than a tenth of it. The reached flags are not cleared, so once arrived the camera
			// holds still.
			case ActorCameraState.ZoomInForSpecialMove:
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraMinY + mCameraDeltaY * mPlayerZPercentage;
				mTargetPos.x = mPlayer.position.x;
				mTargetPos.z = mTransform.position.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - 0.6f - mInitialPlayerY) + FollowPlayerYOffset;
				mTargetSize = ZoomInOrthoSize;
				mSecondsOfInterpolation = SpecialMoveSecondsOfInterpolation;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				break;
			// Uses the zoomed-out Y pair as its base height and centres x on the player.
			case ActorCameraState.ZoomOutForSpecialMove:
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraZoomedOutMinY + (CameraZoomedOutMaxY - CameraZoomedOutMinY) * mPlayerZPercentage;
				mTargetPos.x = mPlayer.position.x;
				mTargetPos.z = mTransform.position.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - mInitialPlayerY) * 0.1f - 0.4f + FollowPlayerYOffset;
				mTargetSize = ZoomOutOrthoSize;
				mSecondsOfInterpolation = SpecialMoveSecondsOfInterpolation;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				break;
			case ActorCameraState.ZoomOutForSmash:
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraZoomedOutMinY + (CameraZoomedOutMaxY - CameraZoomedOutMinY) * mPlayerZPercentage;
				mTargetPos.x = mPlayer.position.x;
				mTargetPos.z = mTransform.position.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - mInitialPlayerY) * 0.1f - 0.4f + FollowPlayerYOffset;
				// Uses the literal size 1.9, not ZoomOutOrthoSize, so the Is43 scaling and
				// inspector changes do not affect it.
				mTargetSize = 1.9f;
				mSecondsOfInterpolation = SpecialMoveSecondsOfInterpolation;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				break;
			case ActorCameraState.PlayerOnTheLeftSide:
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraMinY + mCameraDeltaY * mPlayerZPercentage;
				// Places the camera 1.75 to the player's right, leaving the player on the left of
				// the view, with a fixed 1 s easing.
				mTargetPos.x = mPlayer.position.x + 1.75f;
				mTargetPos.z = mTransform.localPosition.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - mInitialPlayerY) * 0.1f - 0.4f + FollowPlayerYOffset;
				mTargetSize = ZoomNormalOrthoSize;
				mSecondsOfInterpolation = 1f;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				mReachedTargetSize = (mReachedTargetPosition = false);
				break;
			case ActorCameraState.PlayerCenterStoryMode:
				mPlayerZPercentage = (PlayerMaxZ - mPlayer.position.z) / mPlayerDeltaZ;
				mCameraPosY = CameraMinY + mCameraDeltaY * mPlayerZPercentage;
				mTargetPos.x = mPlayer.position.x;
				mTargetPos.z = mTransform.localPosition.z;
				mTargetPos.y = mCameraPosY + (mPlayer.position.y - mInitialPlayerY) * 0.1f - 0.4f + FollowPlayerYOffset;
				mTargetSize = ZoomOutOrthoSize;
				mSecondsOfInterpolation = 1.5f;
				mOneDividedBySecondsOfInterpolation = 1f / mSecondsOfInterpolation;
				mReachedTargetSize = (mReachedTargetPosition = false);
				break;
			}
			// Eases only when the frame is shorter than the easing time. Example: FollowPlayer at
			// 0.5 s and 60 fps gives easeFraction ≈ 0.0333. Each frame, x closes 3.3% of its gap,
			// y twice that times the divider, and size that times the divider. When both flags are
			// already true, neither branch runs and mPosition keeps last frame's values before
			// clamping.
			if (Time.deltaTime < 1f / mOneDividedBySecondsOfInterpolation && (!mReachedTargetPosition || !mReachedTargetSize))
			{
				mPosition.z = mTransform.localPosition.z;
				float easeFraction = Time.deltaTime * mOneDividedBySecondsOfInterpolation;
				mPosition.x = mTransform.localPosition.x + (mTargetPos.x - mTransform.localPosition.x) * easeFraction;
				mPosition.y = mTransform.localPosition.y + (mTargetPos.y - mTransform.localPosition.y) * easeFraction * 2f * OrthographicSizeSecondsOfInterpolationDivider;
				mCamera.orthographicSize += (mTargetSize - mCamera.orthographicSize) * easeFraction * OrthographicSizeSecondsOfInterpolationDivider;
				// Mathf.Approximately uses a tiny tolerance, so this proportional approach can
				// take many frames to set the flags.
				if (Mathf.Approximately(mPosition.x, mTargetPos.x) && Mathf.Approximately(mPosition.y, mTargetPos.y))
				{
					mReachedTargetPosition = true;
				}
				if (Mathf.Approximately(mCamera.orthographicSize, mTargetSize))
				{
					mReachedTargetSize = true;
				}
			}
			else if (!mReachedTargetPosition || !mReachedTargetSize)
			{
				mPosition.z = mTransform.localPosition.z;
				mPosition.x = mTargetPos.x;
				mPosition.y = mTargetPos.y;
				mCamera.orthographicSize = mTargetSize;
				mReachedTargetPosition = (mReachedTargetSize = true);
			}
			// Wider zoom narrows the allowed y band. With defaults, zoomRange is 0.6 and maxYSpan
			// ≈ 0.432. At size 1.9 the band runs from ≈ 8.431 to CameraZoomedOutMaxY; at 1.3 it
			// runs from CameraZoomedInMinY to ≈ 9.1695. ZoomOutOrthoSize must differ from
			// ZoomInOrthoSize.
			float zoomRange = ZoomOutOrthoSize - ZoomInOrthoSize;
			float maxYSpan = Mathf.Abs(CameraZoomedInMaxY - CameraZoomedOutMaxY);
			mCameraCurrentMaxY = CameraZoomedOutMaxY + (ZoomOutOrthoSize - mCamera.orthographicSize) / zoomRange * maxYSpan;
			mCameraCurrentMinY = CameraZoomedInMinY + (mCamera.orthographicSize - ZoomInOrthoSize) / zoomRange * maxYSpan;
			if (mPosition.y > mCameraCurrentMaxY)
			{
				mPosition.y = mCameraCurrentMaxY;
			}
			if (mPosition.y < mCameraCurrentMinY)
			{
				mPosition.y = mCameraCurrentMinY;
			}
			if (mPosition.x > CameraMaxX)
			{
				mPosition.x = CameraMaxX;
			}
			else if (mPosition.x < CameraMinX)
			{
				mPosition.x = CameraMinX;
			}
			// The temporary bounds apply after the global ones, so they can only narrow the range.
			if (mIsRestricted)
			{
				if (mPosition.x > mTempXMax)
				{
					mPosition.x = mTempXMax;
				}
				else if (mPosition.x < mTempXMin)
				{
					mPosition.x = mTempXMin;
				}
			}
			// Applies the clamped position as a translation by the difference from the current
			// local position.
			mTransform.Translate(mPosition.x - mTransform.localPosition.x, mPosition.y - mTransform.localPosition.y, 0f);
			// Samples the camera x once per second to measure how long it has gone without moving
			// right.
			if (Time.time >= mLastTimeCheckedCameraPos + 1f)
			{
				if (mTransform.position.x > mLastX)
				{
					if (mWasStopped && Time.time - mLastTimeStopped > TimeTillArrowDisappears)
					{
						mWasStopped = false;
					}
					mLastX = mTransform.position.x;
					mTimeSincePositiveXMovement = 0f;
				}
				else
				{
					mLastX = mTransform.position.x;
					mTimeSincePositiveXMovement += Time.time - mLastTimeCheckedCameraPos;
					// After TimeToStopTillArrow seconds without rightward progress, mWasStopped is
					// set. If mLastTimeEnemiesOnScreen is set instead, that flag is cleared and
					// the counter restarts at -1 s, delaying the stop by one more interval.
					if (mTimeSincePositiveXMovement > TimeToStopTillArrow && !mWasStopped)
					{
						if (mLastTimeEnemiesOnScreen)
						{
							mLastTimeEnemiesOnScreen = false;
							mTimeSincePositiveXMovement = -1f;
						}
						else
						{
							mWasStopped = true;
						}
					}
					mLastTimeStopped = Time.time;
				}
				mLastTimeCheckedCameraPos = Time.time;
			}
		}
	}

	public void SetTempRestriction(float min, float max)
	{
		mTempXMax = max;
		mTempXMin = min;
		mIsRestricted = true;
	}

	/// <summary>
	/// Lifting the restriction can move the global minimum forward. Example: with a checkpoint that
	/// ran from x 20 and CameraMinX at -3.03, CameraMinX becomes 20, so the camera no longer
	/// scrolls back past that point.
	/// </summary>
	public void ResetTempRestriction(bool increaseCamMinX = true)
	{
		if (mTempXMin > CameraMinX && increaseCamMinX)
		{
			CameraMinX = mTempXMin;
		}
		mIsRestricted = false;
	}

	/// <summary>
	/// A request is ignored while a shake is running; the stored job is stopped before the new one
	/// starts.
	/// </summary>
	public void ShakeCamera(float shakeTime, float shakeDistance)
	{
		if (!mShakeCamera)
		{
			StopJob(mShakeCameraJobId);
			mShakeCameraJobId = StartJob(ShakeCameraCo(shakeTime, shakeDistance), true, true, true);
		}
	}

	private IEnumerator ShakeCameraCo(float shakeTime, float shakeDistance)
	{
		float startTime = Time.time;
		mShakeCamera = true;
		float initShakeDistance = shakeDistance;
		while (Time.time < startTime + shakeTime && mShakeCamera)
		{
			// The random offset lies in a sphere of radius shakeDistance with z dropped.
			// Multiplying by 60 × deltaTime keeps it at full size at 60 fps. In the final second
			// the radius shrinks by its initial value per second, reaching about zero at the end.
			Vector3 shakeVector = UnityEngine.Random.insideUnitSphere * shakeDistance;
			if (Time.time > startTime + shakeTime - 1f)
			{
				shakeDistance -= initShakeDistance * Time.deltaTime;
			}
			shakeVector.z = 0f;
			shakeVector *= 60f * Time.deltaTime;
			// Keeps mPosition plus the offset inside the current y limits and the global x bounds;
			// the temporary x bounds are not checked here.
			if (mPosition.y + shakeVector.y > mCameraCurrentMaxY)
			{
				shakeVector.y = mCameraCurrentMaxY - mPosition.y;
			}
			if (mPosition.y + shakeVector.y < mCameraCurrentMinY)
			{
				shakeVector.y = mCameraCurrentMinY - mPosition.y;
			}
			if (mPosition.x + shakeVector.x > CameraMaxX)
			{
				shakeVector.x = CameraMaxX - mPosition.x;
			}
			else if (mPosition.x + shakeVector.x < CameraMinX)
			{
				shakeVector.x = CameraMinX - mPosition.x;
			}
			mTransform.Translate(shakeVector);
			yield return null;
		}
		mShakeCamera = false;
	}

	public void StopShakeCamera()
	{
		mShakeCamera = false;
	}

	public ActorCameraState GetCameraState()
	{
		return mCameraState;
	}

	public void SetCameraState(ActorCameraState state)
	{
		// Clearing the flags makes even the special-move states ease toward their new targets.
		mReachedTargetSize = (mReachedTargetPosition = false);
		mCameraState = state;
	}

	public void Lightning(float seconds)
	{
		StartJob(LightningCo(seconds), true, true, true);
	}

	private IEnumerator LightningCo(float seconds)
	{
		// Shows the plane for the given seconds, then hides it; overlapping calls each run their
		// own job.
		LightningPlane.active = true;
		yield return new WaitForSeconds(seconds);
		LightningPlane.active = false;
	}

	public void PlayerChanged(GameObject player)
	{
		mPlayer = player.transform;
		mPlayerObject = player.GetComponent<Player>();
	}

	/// <summary>
	/// The larger of the temporary and global minimum. The temporary value counts here even when no
	/// restriction is active.
	/// </summary>
	public float CurrentMinX()
	{
		return (!(mTempXMin > CameraMinX)) ? CameraMinX : mTempXMin;
	}

	/// <summary>
	/// The smaller of the temporary and global maximum.
	/// </summary>
	public float CurrentMaxX()
	{
		return (!(mTempXMax < CameraMaxX)) ? CameraMaxX : mTempXMax;
	}
}
