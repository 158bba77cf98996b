/*
 * Hooks UI listeners to buttons found by tag. The attack button only logs presses. Drags on the
 * weapon shift button add up vertical movement into one flick per press, and releasing the button
 * clears it.
 */
using UnityEngine;

public class EventListenerTest : MonoBehaviour {

	public float DragThreshold = 10;
	float CurrentDragDelta = 0;

	UISprite testSprite;

	bool Flicking = false;
	// Use this for initialization
	void Start () {

		UIEventListener.Get (GameObject.FindGameObjectWithTag ("AttackButton")).onPress += AttackButtonPressed;

		testSprite = GameObject.FindGameObjectWithTag ("WeaponIconUp").GetComponent<UISprite> ();
		testSprite.spriteName = "Axe icon";

		UIEventListener.Get (GameObject.FindGameObjectWithTag ("WeaponShiftButton")).onDrag += Flick;
		UIEventListener.Get (GameObject.FindGameObjectWithTag ("WeaponShiftButton")).onPress += FlickEnd;
	}

	void AttackButtonPressed(GameObject go, bool pressed)
	{
		print ("Pressed attack button");
	}

	void Flick(GameObject go, Vector2 vec)
	{
		print (CurrentDragDelta + "," + Flicking);

		// Drag deltas build up across calls. With a threshold of 10 and 3 per event, the fourth
		// event (12 > 10) starts a flick and resets the sum.
		CurrentDragDelta += vec.y;

		if (CurrentDragDelta > DragThreshold && Flicking == false) 
		{
			CurrentDragDelta = 0;
			Flicking = true;
		}
		else if (CurrentDragDelta < -DragThreshold && Flicking == false) 
		{
			CurrentDragDelta = 0;
			Flicking = true;
		}
	}

	void FlickEnd(GameObject go, bool pressed)
	{
		// Only the release clears the flag, so one press can trigger at most one flick.
		if (pressed == false) 
		{
			Flicking = false;
			CurrentDragDelta = 0;
		}
	}
}
