/*
 * Drives a SmoothMoves bone-animated character through scripted showcase sequences, all built from
 * coroutines that play named clips and wait for their lengths. Start registers a trigger callback
 * and looks up the shadow sprite. It then runs PlayFirearmAnimations with the bird weapon forever,
 * and each pass finishes before the next begins. The weapon attack loops assign Motion and zero
 * lastMotionPos, and LateUpdate reads both each frame to turn the Motion bone's leftward movement
 * into movement of the whole object. The glow coroutines recolor named bones, and LoopSounds
 * sequences three audio sources.
 */
using UnityEngine;
using System.Collections;
using SmoothMoves;

/// <summary>
/// Instance state is limited to the serialized fields plus Motion and lastMotionPos. The coroutines
/// keep their progress in locals, so two coroutines running at once both drive the same
/// frankAnimation clips and bones.
/// </summary>
public class Frank : TextureFunctionMonoBehaviour
{
	/// <summary>
	/// Every coroutine plays clips on this bone animation, and the light coroutines recolor its
	/// glow bones. It must be assigned before Start runs, because Start calls it at once.
	/// </summary>
	public BoneAnimation frankAnimation;
	public GUIText text;
	
	/// <summary>
	/// Set in Start from the child path Root/Shadow/Shadow_Sprite. Transform.Find returns null when
	/// that path is absent.
	/// </summary>
	public Transform Shadow;
	/// <summary>
	/// Child transform used as a root-motion carrier. While it is null, LateUpdate does nothing.
	/// Once an attack coroutine finds it under Root/Motion, LateUpdate moves the object by its
	/// offset and zeroes it every frame.
	/// </summary>
	public Transform Motion;
	
	/// <summary>
	/// Local position of Motion that LateUpdate last turned into movement. Each attack cycle resets
	/// it to zero, so the next clip's offsets count from the bone's origin.
	/// </summary>
	private Vector3 lastMotionPos = Vector3.zero;
	
	/// <summary>
	/// music plays the looping background track, sounds plays one-shot clips, and soundsLoops plays
	/// the looping ball sound whose volume LoopSounds fades out.
	/// </summary>
	public AudioSource music;
	public AudioSource sounds;
	public AudioSource soundsLoops;
	public AudioClip backgroundMusic;
	public AudioClip chargeUp;
	public AudioClip ballLoop;
	public AudioClip plasmaShot;
	
	/// <summary>
	/// PlayFirearmAnimations joins a member with text such as " idle", which uses the member's
	/// name, so bird gives "bird idle". Renaming a member changes every clip name looked up for it.
	/// </summary>
	private enum PlayerWeapon
	{
		// stuff with real animations currently made
		bat,
		club,
		shotgun,
		machinegun,
		flamethrower,
		plasmagun,
		bazooka,
		katana,
		lightsaber,
		sword,
		axe,
		chainsaw,
		bowl,
		
		// easter eggs
		bird,
	}
	
	/// <summary>
	/// Registered in Start as the SmoothMoves user-trigger delegate. Its empty body means trigger
	/// events raised by clips have no effect.
	/// </summary>
	void UserTrigger (UserTriggerEvent ute)
	{
	}
	
	/// <summary>
	/// Runs two one-second light chases, back glow bones first and then front glow bones, and then
	/// ends. In each chase, one current light rises toward full alpha while lights it has left
	/// finish their own pulse. The current index steps from 4 down to 0, and the gap between steps
	/// shrinks by ten percent each time, so the chase speeds up. The front chase adds a pause after
	/// each sweep.
	/// </summary>
	IEnumerator StartShootLights()
	{
		// Bone names for the five lights. The loops below use a fixed bound of 5 and index both
		// arrays with the same i, so each array needs exactly five entries in matching order.
		string[] BackGlow = new string[] { 
			"BackGlow00",
			"BackGlow01",
			"BackGlow02",
			"BackGlow03",
			"BackGlow04" };
		
		string[] FrontGlow = new string[] { 
			"FrontGlow00",
			"FrontGlow01",
			"FrontGlow02",
			"FrontGlow03",
			"FrontGlow04" };	
		
		// Shut them down
		for( int i = 0; i < BackGlow.Length; ++i )
		{
			// White with zero alpha hides all ten glows before the chase starts. As in every batch
			// here, colors are set per bone and UpdateBoneColors is then called once.
			Color c = new Color(1.0f,1.0f,1.0f,0.0f);
			frankAnimation.SetBoneColor(BackGlow[i], c);
			frankAnimation.SetBoneColor(FrontGlow[i], c);	
		}
		frankAnimation.UpdateBoneColors();

		float startTime = Time.time;
		
		// Alpha of each back light, from 0 to 1, and whether it has reached full and is now
		// fading. currentBackLight starts at 4, so the chase runs from the last bone toward the
		// first.
		float[] currentPowerBack = { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };
		bool[] backReachedFullLight = { false, false, false, false, false };	
		int currentBackLight = 4;
		
		// Rates are in alpha per second. A light rising at 4 reaches full in about 0.25 s, and one
		// fading at -2 goes from full to off in about 0.5 s, before the frame effect noted at the
		// end of this method.
		float incUpSpeed = 4.0f;
		float incDownSpeed = -2.0f;		
		
		float inc = 4.0f;
		float delayBetweenLights = 0.10f;
		
		Color col = new Color(1.0f,1.0f,1.0f,0.0f);

		float lastTimeSwitchedLights = Time.time;
		
		// Runs for one second of game time. Time.time does not change within a frame, so the first
		// pass always runs.
		while( (Time.time - startTime) < 1.0f )
		{
			// The current light keeps rising. Its full flag is cleared every frame, so a light
			// that was still fading when the chase returned to it starts rising again instead of
			// being pulled down.
			currentPowerBack[currentBackLight] += inc * Time.deltaTime;
			backReachedFullLight[currentBackLight] = false;
			if( currentPowerBack[currentBackLight] > 1.0f ) 
			{ 
				currentPowerBack[currentBackLight] = 1.0f;
				backReachedFullLight[currentBackLight] = true;
			}
			
			for( int i = 0; i < 5; ++i )
			{
				// Lights other than the current one fall into three cases. Those that reached full
				// fade at incDownSpeed and clear their flag when they hit zero. Those left
				// part-way up keep rising until full and then start fading. Those at exactly zero
				// stay off.
				if( i != currentBackLight && backReachedFullLight[i] == true )
				{
					currentPowerBack[i] += incDownSpeed * Time.deltaTime;
					
					if( currentPowerBack[i] < 0.0f )
					{
						currentPowerBack[i] = 0.0f;
						backReachedFullLight[i] = false;
					}
				}
				else if( i != currentBackLight && backReachedFullLight[i] == false && currentPowerBack[i] != 0.0f )
				{
					currentPowerBack[i] += incUpSpeed * Time.deltaTime;
					if( currentPowerBack[i] > 1.0f )
					{
						currentPowerBack[i] = 1.0f;
						backReachedFullLight[i] = true;
					}							
				}	
			}
			
			// copy back the bones to the character		
			for( int i = 0; i < 5; ++i )
			{
				// Alpha carries each light's power. The same col is reused for all five bones,
				// with only its alpha changed per bone.
				col.a = currentPowerBack[i];
				frankAnimation.SetBoneColor(BackGlow[i], col);
			}
			frankAnimation.UpdateBoneColors();		
			
			// Moves the chase one light toward index 0, wrapping from 0 back to 4. This is checked
			// once per pass, so each step lasts at least until the first pass after the delay has
			// run out. The delays go 0.10, 0.09, 0.081, 0.0729 s and so on.
			if( (Time.time - lastTimeSwitchedLights) > delayBetweenLights )
			{
				currentBackLight--;
				
				lastTimeSwitchedLights = Time.time;
				if( currentBackLight < 0 )
				{
					currentBackLight = 4;
				}
				
				// Applied on every switch, including the wrap from 0 to 4, so the gap keeps
				// shrinking across sweeps for the whole second.
				delayBetweenLights = delayBetweenLights * 0.90f;
			}		
			yield return null;			
		}
		
		
		
		
		// The front phase repeats the back-phase logic on its own arrays, with its rates and delay
		// reset to their starting values.
		startTime = Time.time;
		
		// Do front lights
		float[] currentPowerFront = { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };
		bool[] frontReachedFullLight = { false, false, false, false, false };	
		int currentFrontLight = 4;
		
		incUpSpeed = 4.0f;
		incDownSpeed = -2.0f;		
		
		inc = 4.0f;
		delayBetweenLights = 0.10f;
		
		// After a sweep passes index 0, light updates stop for roundTripDelay seconds (while
		// inRoundTrip is true), and then the chase restarts at index 4.
		float roundTripDelay = 0.30f;
		float lastTimeRoundTrip = Time.time;
		bool inRoundTrip = false;
		
		lastTimeSwitchedLights = Time.time;
		
		while( (Time.time - startTime) < 1.0f )
		{
			// During the pause no alpha changes and no colors are pushed, so the front lights hold
			// whatever they showed when the sweep ended.
			if( inRoundTrip == false )
			{		
				currentPowerFront[currentFrontLight] += inc * Time.deltaTime;
				frontReachedFullLight[currentFrontLight] = false;
				if( currentPowerFront[currentFrontLight] > 1.0f ) 
				{ 
					currentPowerFront[currentFrontLight] = 1.0f;
					frontReachedFullLight[currentFrontLight] = true;
				}
				
				for( int i = 0; i < 5; ++i )
				{
					if( i != currentFrontLight && frontReachedFullLight[i] == true )
					{
						currentPowerFront[i] += incDownSpeed * Time.deltaTime;
						
						if( currentPowerFront[i] < 0.0f )
						{
							currentPowerFront[i] = 0.0f;
							frontReachedFullLight[i] = false;
						}
					}
					else if( i != currentFrontLight && frontReachedFullLight[i] == false && currentPowerFront[i] != 0.0f )
					{
						currentPowerFront[i] += incUpSpeed * Time.deltaTime;
						if( currentPowerFront[i] > 1.0f )
						{
							currentPowerFront[i] = 1.0f;
							frontReachedFullLight[i] = true;
						}							
					}	
				}
				
				// copy back the bones to the character		
				for( int i = 0; i < 5; ++i )
				{
					col.a = currentPowerFront[i];
					frankAnimation.SetBoneColor(FrontGlow[i], col);
				}
				frankAnimation.UpdateBoneColors();	
				

			}
			
			// Set up at the end
			if( (Time.time - lastTimeSwitchedLights) > delayBetweenLights )
			{
				// This block also runs during the pause. Each time the delay expires, the index
				// keeps dropping below -1, which the indexing code above never sees because that
				// code is skipped while inRoundTrip is true. Once 0.3 s have passed since the
				// pause began, the index returns to 4 and the step clock restarts.
				currentFrontLight--;
				
				lastTimeSwitchedLights = Time.time;
				if( currentFrontLight < 0 )
				{
					if( inRoundTrip == false )
					{
						inRoundTrip = true;
						lastTimeRoundTrip = Time.time;
					}
						
					if( (Time.time - lastTimeRoundTrip) > roundTripDelay )
					{
						currentFrontLight = 4;
						inRoundTrip = false;
						lastTimeSwitchedLights = Time.time;					
					}
				}
				
				// The gap shrinks only outside the pause and on the step that ends it, so the time
				// spent paused does not make the next sweep faster.
				if( inRoundTrip == false )
				{
					delayBetweenLights = delayBetweenLights * 0.90f;
				}
			}
			
			// With two yields per pass, each pass spans two frames while Time.deltaTime measures
			// only one. At a steady frame rate, the alpha rates above therefore act at about half
			// their nominal speed.
			yield return null;		// used to copy
			yield return null;		// used to make it visible
		}

	}
	
	/// <summary>
	/// Sets all ten glows to full alpha, then repeatedly fades them out, fades them back in and
	/// waits 0.2 s. It never ends by itself and keeps running until it is stopped from outside.
	/// </summary>
	IEnumerator AllLightsPulse()
	{
		
		string[] BackGlow = new string[] { 
			"BackGlow00",
			"BackGlow01",
			"BackGlow02",
			"BackGlow03",
			"BackGlow04" };
		
		string[] FrontGlow = new string[] { 
			"FrontGlow00",
			"FrontGlow01",
			"FrontGlow02",
			"FrontGlow03",
			"FrontGlow04" };
		
		for( int i = 0; i < BackGlow.Length; ++i )
		{
			Color c = new Color(1.0f,1.0f,1.0f,1.0f);
			frankAnimation.SetBoneColor(BackGlow[i], c);
			frankAnimation.SetBoneColor(FrontGlow[i], c);
		}
		frankAnimation.UpdateBoneColors();
		
		// Each pass spans two frames but adds only one frame's deltaTime. At a steady frame rate,
		// the fade-out therefore moves about 2 alpha per second (about 0.5 s from full to off),
		// and the fade-in about 7.5 per second (about 0.13 s).
		float upSpeed = 15.0f;
		float downSpeed = 4.0f;
		
		Color col = new Color(1.0f,1.0f,1.0f,1.0f);
		
		while( true )
		{			
			// Each loop applies the alpha before changing it. The value that ends one loop,
			// slightly below 0 or slightly above 1, is therefore the first value the next loop
			// applies.
			while( col.a > 0.0f )
			{
				for( int i = 0; i < BackGlow.Length; ++i )
				{
					frankAnimation.SetBoneColor(BackGlow[i], col);
					frankAnimation.SetBoneColor(FrontGlow[i], col);
				}
				frankAnimation.UpdateBoneColors();
				col.a -= downSpeed * Time.deltaTime;
				yield return null;
				yield return null;
			}

			// Rises until alpha passes 1.0, which at upSpeed 15 takes only a few passes.
			while( col.a <= 1.0f )
			{
				for( int i = 0; i < BackGlow.Length; ++i )
				{
					frankAnimation.SetBoneColor(BackGlow[i], col);
					frankAnimation.SetBoneColor(FrontGlow[i], col);
				}
				frankAnimation.UpdateBoneColors();
				col.a += upSpeed * Time.deltaTime;
				yield return null;
				yield return null;
			}
			
			yield return new WaitForSeconds(0.2f);
		}


	}	
	
	/// <summary>
	/// Starts the background music once. After 4 s it repeats forever: a charge-up one-shot, the
	/// ball loop started while the charge-up is still playing, 5 s of ball loop, a plasma shot, a
	/// fade of the ball loop, and 3 s of rest.
	/// </summary>
	IEnumerator LoopSounds()
	{
		
		music.clip = backgroundMusic;
		music.loop = true;		
		// Background music at 0.3 volume, looping until something stops it.
		music.volume = 0.3f;
		music.Play();
		
		yield return new WaitForSeconds(4.0f);		
		
		while( true )
		{
			sounds.PlayOneShot( chargeUp );
			// Waits the charge-up clip's length minus 2.5 s, so the ball loop starts 2.5 s before
			// the charge-up ends and the two overlap.
			yield return new WaitForSeconds(chargeUp.length - 2.5f);
			soundsLoops.clip = ballLoop;
			soundsLoops.volume = 1.0f;
			soundsLoops.loop = true;
			// Play restarts the loop from its beginning on every cycle. Volume is set back to 1
			// first because the previous cycle faded it to zero or below.
			soundsLoops.Play();
			
			yield return new WaitForSeconds(5.0f);
			sounds.PlayOneShot( plasmaShot );
			
			// Falls at 3 per second, about 0.33 s from full. The source keeps playing at zero
			// volume until the next cycle restarts it.
			while( soundsLoops.volume > 0.0f )
			{
				soundsLoops.volume -= 3.0f * Time.deltaTime;
				yield return null;
			}
			
			yield return new WaitForSeconds(3.0f);
		}


	}
	
	/// <summary>
	/// Repeats the katana combo forever. Each clip is played, the coroutine waits for its length,
	/// and the next clip replaces it. Each cycle ends with a stop strike, a 2 s idle and then a new
	/// cycle.
	/// </summary>
	IEnumerator KatanaAttacks()
	{
		// Assigning Motion here turns on root motion in LateUpdate from now on. The path is
		// relative to this object.
		Motion = transform.Find("Root/Motion");	
		Vector3 startPos = transform.position;

		while (true)
		{
			// Zeroing before the first clip makes LateUpdate measure this cycle's movement from
			// the bone's origin.
			lastMotionPos = new Vector3(0.0f,0.0f,0.0f);
			frankAnimation.Play("katana preattack01", PlayMode.StopAll);
			// Only this step divides by the clip's speed, so a clip set to speed 2 is waited for
			// half its length. The other steps wait for the raw length whatever the speed.
			yield return new WaitForSeconds( frankAnimation["katana preattack01"].length / frankAnimation["katana preattack01"].speed );
			yield return null;
			
			frankAnimation.Stop("katana preattack01");
			frankAnimation.Play("katana attack01", PlayMode.StopAll);
			yield return new WaitForSeconds(frankAnimation["katana attack01"].length);
			
			
			frankAnimation.Stop("katana attack01");
			// StopSameLayer here, unlike the StopAll used on the first two steps, leaves clips on
			// other layers playing.
			frankAnimation.Play("katana preattack02", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["katana preattack02"].length);
		

			frankAnimation.Stop("katana preattack02");
			frankAnimation.Play("katana attack02", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["katana attack02"].length);
	
	
			frankAnimation.Stop("katana attack02");
			frankAnimation.Play("katana preattack03", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["katana preattack03"].length);
		
	
			frankAnimation.Stop("katana preattack03");
			frankAnimation.Play("katana attack03", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["katana attack03"].length);
	
	
			frankAnimation.Stop("katana attack03");
			frankAnimation.Play("katana preattack04", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["katana preattack04"].length);
			
			frankAnimation.Play("katana attack04", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["katana attack04"].length);	
			
			frankAnimation.Stop("katana preattack04");
			frankAnimation.Play("katana preattack05_01", PlayMode.StopAll);
			yield return new WaitForSeconds(frankAnimation["katana preattack05_01"].length);
			
			frankAnimation.Stop("katana preattack05_01");
			frankAnimation.Play("katana preattack05_02", PlayMode.StopAll);
			yield return new WaitForSeconds(frankAnimation["katana preattack05_02"].length);
			
			frankAnimation.Stop("katana preattack05_02");
			frankAnimation.Play("katana preattack05_03", PlayMode.StopAll);
			// Fixed 0.034 s holds. Each of these clips shows for that long, whatever its own
			// length, before the next one replaces it.
			yield return new WaitForSeconds(0.034f);
			
			frankAnimation.Stop("katana preattack05_03");
			frankAnimation.Play("katana preattack05_04", PlayMode.StopAll);			
			yield return new WaitForSeconds(0.034f);
			
			frankAnimation.Stop("katana preattack05_04");
			frankAnimation.Play("katana preattack05_05", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);
			
			frankAnimation.Stop("katana preattack05_05");
			frankAnimation.Play("katana preattack05_06", PlayMode.StopAll);
			yield return new WaitForSeconds(0.034f);
			
			frankAnimation.Stop("katana preattack05_06");
			frankAnimation.Play("katana preattack05_07", PlayMode.StopAll);
			yield return new WaitForSeconds(0.034f);
			
			frankAnimation.Stop("katana preattack05_07");
			frankAnimation.Play("katana attack05", PlayMode.StopAll);
			
			yield return new WaitForSeconds(0.5f);
			
			frankAnimation.Stop("katana attack05");
			// Base and weapon stop-strike clips start together, and the wait follows the weapon
			// clip's length.
			frankAnimation.Play("base stop strike front", PlayMode.StopSameLayer);
			frankAnimation.Play("katana stop strike front", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["katana stop strike front"].length);
			
			frankAnimation.Play("base idle", PlayMode.StopSameLayer);
			frankAnimation.Play("katana idle", PlayMode.StopSameLayer);			
			yield return new WaitForSeconds(2.0f);			
		}		
	}
	
	/// <summary>
	/// Same structure as KatanaAttacks, for the bat, with every step using StopAll. The
	/// post_swing06 clips from 02 to 06 are each held 0.034 s, and swing_05 is followed by a 0.4 s
	/// hold before the stop strike.
	/// </summary>
	IEnumerator BatAttacks()
	{
		Motion = transform.Find("Root/Motion");	
		Vector3 startPos = transform.position;

		while (true)
		{
			lastMotionPos = new Vector3(0.0f,0.0f,0.0f);		
			frankAnimation.Play("bat pre_swing01", PlayMode.StopAll);					
			yield return new WaitForSeconds( frankAnimation["bat pre_swing01"].length );
			
			frankAnimation.Play("bat swing01", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["bat swing01"].length);
			
			frankAnimation.Play("bat pre_swing02", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing02"].length);
		
			frankAnimation.Play("bat swing_02", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat swing_02"].length);
	
	
			frankAnimation.Play("bat pre_swing03", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing03"].length);
		
	
			frankAnimation.Play("bat swing03", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat swing03"].length);
	
	
			frankAnimation.Play("bat pre_swing04_01", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing04_01"].length);
			
			frankAnimation.Play("bat pre_swing04_03", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing04_03"].length);			
			
			frankAnimation.Play("bat swing06", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat swing06"].length);		

			frankAnimation.Play("bat post_swing06_01", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat post_swing06_01"].length);				

			frankAnimation.Play("bat post_swing06_02", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	

			frankAnimation.Play("bat post_swing06_03", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	

			frankAnimation.Play("bat post_swing06_04", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	


			frankAnimation.Play("bat post_swing06_05", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	


			frankAnimation.Play("bat post_swing06_06", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	

			frankAnimation.Play("bat swing_05", PlayMode.StopAll);					
			yield return new WaitForSeconds( frankAnimation["bat swing_05"].length );
			yield return new WaitForSeconds(0.4f);
			
			frankAnimation.Play("base stop strike back", PlayMode.StopAll);
			frankAnimation.Play("bat stop strike back", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["base stop strike back"].length);
			
			frankAnimation.Play("base idle", PlayMode.StopSameLayer);
			frankAnimation.Play("bat idle", PlayMode.StopSameLayer);			
			yield return new WaitForSeconds(2.0f);				
		}

	}
	
	/// <summary>
	/// Club combo loop: two attacks, each ending on a pose held 0.7 s, with the second attack split
	/// into 0.034 s frames, followed by a stop strike and a 2 s idle.
	/// </summary>
	IEnumerator ClubAttacks()
	{

		Motion = transform.Find("Root/Motion");	
		Vector3 startPos = transform.position;

		while (true)
		{
			lastMotionPos = new Vector3(0.0f,0.0f,0.0f);		
			frankAnimation.Play("club pre attack 01", PlayMode.StopAll);					
			yield return new WaitForSeconds( frankAnimation["club pre attack 01"].length );
			
			
			frankAnimation.Play("club attack 01", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["club attack 01"].length);
			
			
			frankAnimation.Play("club attack 01 pose", PlayMode.StopAll);					
			// The pose is held for a fixed 0.7 s rather than for a clip length.
			yield return new WaitForSeconds(0.7f);
			
			
			frankAnimation.Play("club pre attack 02", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["club pre attack 02"].length);
			

			frankAnimation.Play("club attack 02_00", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["club attack 02_00"].length);
			
			
			frankAnimation.Play("club attack 02_01", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
	
	
			frankAnimation.Play("club attack 02_02", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
	
			frankAnimation.Play("club attack 02_03", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
			
			
			frankAnimation.Play("club attack 02_04", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
			
			frankAnimation.Play("club attack 02_05", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
			
			
			frankAnimation.Play("club attack 02_06", PlayMode.StopAll);					
			// The last frame clip of the split attack is waited for its full length.
			yield return new WaitForSeconds(frankAnimation["club attack 02_06"].length);			
			
			
			frankAnimation.Play("club attack 02 pose", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.7f);		
			
			frankAnimation.Play("base stop strike front", PlayMode.StopAll);
			frankAnimation.Play("club stop strike front", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["base stop strike back"].length);
			
			frankAnimation.Play("base idle", PlayMode.StopSameLayer);
			frankAnimation.Play("club idle", PlayMode.StopSameLayer);			
			yield return new WaitForSeconds(2.0f);			
		}
		
	}
	
	/// <summary>
	/// Plays once and ends: two idle shoot-and-reload rounds, a transition into running, two
	/// shoot-and-reload rounds while running, then back to idle. weapon holds "bazooka", so weapon
	/// + " idle" names the clip "bazooka idle". No Motion lookup happens here, so LateUpdate moves
	/// the object only if another coroutine has already set Motion.
	/// </summary>
	IEnumerator BazookaAttacks()
	{
		string weapon = "bazooka";
		
		frankAnimation.Play("bazooka idle shoot", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka idle shoot"].length);
		
		frankAnimation.Play("bazooka idle reload", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka idle reload"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);
		
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("bazooka idle shoot", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka idle shoot"].length);
		
		frankAnimation.Play("bazooka idle reload", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka idle reload"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);		
		yield return new WaitForSeconds(2.0f);
		// stops idle
		
		
		frankAnimation.Play("base idle to run", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle to run", PlayMode.StopSameLayer);
		// Base and weapon transition clips start together, and the wait follows the base clip.
		yield return new WaitForSeconds(frankAnimation["base idle to run"].length);
		
		frankAnimation.Play("base run", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " run", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("bazooka run shoot", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka idle shoot"].length);
		
		frankAnimation.Play("bazooka run reload", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka run reload"].length);
		
		// An extra 2 s after the reload, before the next shot.
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("bazooka run shoot", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka idle shoot"].length);
		
		frankAnimation.Play("bazooka run reload", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["bazooka run reload"].length);
		
		
		yield return new WaitForSeconds(2.0f);
		// stops run anim
		
		frankAnimation.Play("base run to idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " run to idle", PlayMode.StopSameLayer);		
		yield return new WaitForSeconds(frankAnimation["base run to idle"].length);

		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);		
		yield return new WaitForSeconds(2.0f);
	}
	
	/// <summary>
	/// Lightsaber combo loop. Every step uses StopSameLayer, and each cycle ends by stopping both
	/// idle clips, so the next pass starts with those clips stopped.
	/// </summary>
	IEnumerator LightsaberAttacks()
	{

		Motion = transform.Find("Root/Motion");	
		Vector3 startPos = transform.position;

		while (true)
		{
			lastMotionPos = new Vector3(0.0f,0.0f,0.0f);
			// Stops the glow clip started at the end of the previous cycle, and any run clips,
			// before the first attack.
			frankAnimation.Stop("lightsaber glow");
			frankAnimation.Stop("base run");
			frankAnimation.Stop("lightsaber run");
			frankAnimation.Play("lightsaber preattack01", PlayMode.StopSameLayer);
			yield return new WaitForSeconds( frankAnimation["lightsaber preattack01"].length / frankAnimation["lightsaber preattack01"].speed );
			yield return null;
			
			frankAnimation.Stop("lightsaber preattack01");
			frankAnimation.Play("lightsaber attack01", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber attack01"].length);
			
			frankAnimation.Stop("lightsaber attack01");
			frankAnimation.Play("lightsaber attack02", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber attack02"].length);
			
			frankAnimation.Stop("lightsaber attack02");
			frankAnimation.Play("lightsaber preattack03", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber preattack03"].length);
			
			frankAnimation.Stop("lightsaber preattack03");
			frankAnimation.Play("lightsaber attack03", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber attack03"].length);
			
			frankAnimation.Stop("lightsaber attack03");
			frankAnimation.Play("lightsaber attack04", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber attack04"].length);
			
			
			frankAnimation.Stop("lightsaber preattack04");
			frankAnimation.Play("lightsaber attack05", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber attack05"].length);
			
			frankAnimation.Stop("lightsaber attack05");
			frankAnimation.Play("lightsaber attack06", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber attack06"].length);
			
			frankAnimation.Stop("lightsaber attack06");
			// The glow and the held attack pose play together for 1 s before the stop strike.
			frankAnimation.Play("lightsaber glow", PlayMode.StopSameLayer);
			frankAnimation.Play("lightsaber attack06 pose", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(1.0f);
			
			frankAnimation.Play("base stop strike front", PlayMode.StopSameLayer);
			frankAnimation.Play("lightsaber stop strike front", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["lightsaber stop strike front"].length);
			
			frankAnimation.Play("base idle", PlayMode.StopSameLayer);
			frankAnimation.Play("lightsaber idle", PlayMode.StopSameLayer);			
			yield return new WaitForSeconds(1.0f);			
			
			frankAnimation.Stop("base idle");
			frankAnimation.Stop("lightsaber idle");
		}
		
	}
	
	/// <summary>
	/// Sword combo loop: three swings, each preceded by a pre-swing whose wait is divided by its
	/// speed, with a 0.1 s gap after the first two swings, then a post-swing and a 2 s idle.
	/// </summary>
	IEnumerator SwordAttacks()
	{
		
		Motion = transform.Find("Root/Motion");	
		Vector3 startPos = transform.position;

		while (true)
		{
			lastMotionPos = new Vector3(0.0f,0.0f,0.0f);
			
			frankAnimation.Play("sword pre_swing01", PlayMode.StopSameLayer);
			yield return new WaitForSeconds( frankAnimation["sword pre_swing01"].length / frankAnimation["sword pre_swing01"].speed );
			yield return null;
			
			frankAnimation.Stop("sword pre_swing01");
			frankAnimation.Play("sword swing01", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["sword swing01"].length);
			yield return null;
			
			frankAnimation.Stop("sword swing01");
			// The swing is stopped before this wait, so it is not playing during the 0.1 s gap.
			yield return new WaitForSeconds(0.1f);

			frankAnimation.Play("sword pre_swing02", PlayMode.StopSameLayer);
			yield return new WaitForSeconds( frankAnimation["sword pre_swing02"].length / frankAnimation["sword pre_swing02"].speed );
			yield return null;
			
			frankAnimation.Stop("sword pre_swing02");
			frankAnimation.Play("sword swing02", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["sword swing02"].length);
			yield return null;
			
			frankAnimation.Stop("sword swing02");
			yield return new WaitForSeconds(0.1f);
			
			frankAnimation.Play("sword pre_swing03_1", PlayMode.StopSameLayer);
			yield return new WaitForSeconds( frankAnimation["sword pre_swing03_1"].length / frankAnimation["sword pre_swing03_1"].speed );
			yield return null;
			
			frankAnimation.Stop("sword pre_swing03_1");
			frankAnimation.Play("sword pre_swing03_2", PlayMode.StopSameLayer);
			yield return new WaitForSeconds( frankAnimation["sword pre_swing03_2"].length / frankAnimation["sword pre_swing03_2"].speed );
			yield return null;
			
			frankAnimation.Stop("sword pre_swing03_2");
			frankAnimation.Play("sword swing03", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["sword swing03"].length);
			yield return null;
			
			frankAnimation.Stop("sword swing03");
			frankAnimation.Play("sword post swing03", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["sword post swing03"].length);
			yield return null;
			
			frankAnimation.Stop("sword post swing03");
			
			frankAnimation.Play("base idle", PlayMode.StopSameLayer);
			frankAnimation.Play("sword idle", PlayMode.StopSameLayer);			
			yield return new WaitForSeconds(2.0f);	
			
			frankAnimation.Stop("base idle");
			frankAnimation.Stop("sword idle");
		}
		
	}
	
	/// <summary>
	/// Axe combo loop: a pre-attack, two attacks, a 0.3 s gap, a stop strike and a short 0.2 s
	/// idle. Both idle clips are then stopped and the next cycle begins.
	/// </summary>
	IEnumerator AxeAttacks()
	{
		Motion = transform.Find("Root/Motion");	
		Vector3 startPos = transform.position;

		while (true)
		{
			lastMotionPos = new Vector3(0.0f,0.0f,0.0f);
			
			frankAnimation.Play("axe preattack01", PlayMode.StopSameLayer);
			yield return new WaitForSeconds( frankAnimation["axe preattack01"].length / frankAnimation["axe preattack01"].speed );
			yield return null;
			
			frankAnimation.Stop("sword preattack01");
			frankAnimation.Play("axe attack01", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["axe attack01"].length);
			yield return null;
			
			frankAnimation.Stop("axe attack01");
			frankAnimation.Play("axe attack02", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["axe attack02"].length);
			yield return null;
			
			frankAnimation.Stop("axe attack02");
			yield return new WaitForSeconds(0.3f);
			
			frankAnimation.Play("base stop strike front", PlayMode.StopSameLayer);
			frankAnimation.Play("axe stop strike front", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(frankAnimation["axe stop strike front"].length);
			
			frankAnimation.Play("base idle", PlayMode.StopSameLayer);
			frankAnimation.Play("axe idle", PlayMode.StopSameLayer);
			yield return new WaitForSeconds(0.2f);	
			
			frankAnimation.Stop("base idle");
			frankAnimation.Stop("axe idle");
		}
	}
		
	// Use this for initialization
	IEnumerator Start () 
	{
		// Returning IEnumerator makes Unity run Start as a coroutine. The trigger delegate is
		// registered before any clip plays.
		frankAnimation.RegisterUserTriggerDelegate(UserTrigger);		
		Shadow = transform.Find("Root/Shadow/Shadow_Sprite");
		
		while( true )
		{	
			// yield return StartCoroutine suspends Start until the whole sequence has finished, so
			// passes never overlap. The weapon is fixed to bird.
			yield return StartCoroutine(PlayFirearmAnimations(PlayerWeapon.bird));
		}
	}
	
	/// <summary>
	/// Turns leftward movement of the Motion bone into movement of the whole object, once per frame
	/// after the frame's Update calls.
	/// </summary>
	void LateUpdate()
	{
		if( Motion != null )
		{
			// Offset of the bone since the last applied position. For example, with lastMotionPos
			// at (0,0,0) and the bone at (-0.5,0,0), the object moves -0.5 on x. If the bone is at
			// (-0.8,0,0) on the next frame, the object moves a further -0.3.
			Vector3 posDif = (Motion.transform.localPosition - lastMotionPos);
			
			// Only a negative x difference is applied, and then the whole difference, including y
			// and z, is added. When x rises or stays the same, nothing moves and lastMotionPos
			// keeps its value. The difference is in Motion's local space but is added directly to
			// the world position.
			if( posDif.x < 0.0f )
			{
				lastMotionPos = Motion.transform.localPosition;
				transform.position += posDif;
			}
			
			// Zeroing the bone every frame, whether or not an offset was applied, means the offset
			// shows only through the object's position.
			Motion.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		}
		
	}
	
	/// <summary>
	/// Every 1 to 2 s picks a ground chirp. Random.Range with ints excludes the upper bound, so it
	/// draws 0 to 4, and beep1 plays 3 times in 5 (60 percent), beep2 otherwise. These chirp
	/// coroutines are started and stopped by name, because StopCoroutine with a string only stops
	/// coroutines started with that same string.
	/// </summary>
	IEnumerator RandomBirdGroundAnim()
	{
		while( true )
		{
			yield return new WaitForSeconds(Random.Range(1.0f,2.0f));
			
			if( Random.Range(0,5) < 3 )
				frankAnimation.Play("bird ground beep1", PlayMode.StopSameLayer);	
			else
				frankAnimation.Play("bird ground beep2", PlayMode.StopSameLayer);
		}
	}
	
	/// <summary>
	/// Air counterpart of RandomBirdGroundAnim, with the same timing and the same 60/40 split.
	/// </summary>
	IEnumerator RandomBirdAirAnim()
	{
		while( true )
		{
			yield return new WaitForSeconds(Random.Range(1.0f,2.0f));
			
			if( Random.Range(0,5) < 3 )
				frankAnimation.Play("bird air beep1", PlayMode.StopSameLayer);	
			else
				frankAnimation.Play("bird air beep2", PlayMode.StopSameLayer);
		}
	}	
	
	/// <summary>
	/// One full showcase pass for the given weapon: idle, shoot, falls and deaths, running, hits,
	/// knock-outs, jumps and a cake impact. Each step pairs a base clip with a weapon clip named
	/// weapon + suffix. The chirp coroutines run during selected idle, fall and run stretches and
	/// are stopped by name before the next stretch.
	/// </summary>
	IEnumerator PlayFirearmAnimations( PlayerWeapon weapon )
	{
		bool hasStartFire = false;
		bool hasReload = false;
		
		switch( weapon )
		{
		case PlayerWeapon.machinegun:
			hasStartFire = true;
			hasReload = false;
			break;
		case PlayerWeapon.shotgun:
			hasStartFire = false;
			hasReload = true;
			break;
		case PlayerWeapon.flamethrower:
			hasReload = true;
			break;
		}
		
		frankAnimation.Play("base idle");
		// For bird, these name the clips "bird idle weapon in" and then "bird idle".
		frankAnimation.Play(weapon + " idle weapon in");
		
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);
		StartCoroutine("RandomBirdAirAnim");
			
		// Random idle time between 2 and 12 s, with air chirps running.
		yield return new WaitForSeconds( Random.Range(2.0f,12.0f) );
		
		StopCoroutine("RandomBirdAirAnim");
		
		// boom boom
		frankAnimation.Play( "bird shoot", PlayMode.StopAll );
		// bird shoot was started with StopAll, which also stopped the base idle. The wait follows
		// its length plus one frame.
		yield return new WaitForSeconds( frankAnimation["bird shoot"].length );
		yield return null;		
		
		frankAnimation.Play( "bird stop shoot", PlayMode.StopAll );
		yield return new WaitForSeconds( frankAnimation["bird stop shoot"].length );
		yield return null;	
		
		
		// Base idle is restarted because the StopAll plays above stopped it.
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);
		
		StartCoroutine("RandomBirdAirAnim");
		yield return new WaitForSeconds( 5f );
			
		StopCoroutine("RandomBirdAirAnim");
		
		// Fall and go limp first part
		frankAnimation.Play("base fall01");
		// The fall clips are started without a PlayMode argument, and fall02 follows after a fixed
		// 2 s rather than after the clip length.
		frankAnimation.Play(weapon + " fall01");
		
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("base fall02");
		frankAnimation.Play(weapon + " fall02");
		
		// Ground chirps run for the 3 s the character lies down after fall02.
		StartCoroutine("RandomBirdGroundAnim");
		
		yield return new WaitForSeconds(3.0f);
		
		StopCoroutine("RandomBirdGroundAnim");
		
		// Getup
		frankAnimation.Play("base getup");
		frankAnimation.Play(weapon + " getup");
		
		yield return new WaitForSeconds(frankAnimation["base getup"].length);		
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);
		
		// Second fall to death
		frankAnimation.Play("base fall02_death");
		frankAnimation.Play(weapon + " fall02_death");	

		// These ground chirps keep running through both death twitches and are stopped only after
		// the second one.
		StartCoroutine("RandomBirdGroundAnim");
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base death twitch");
		frankAnimation.Play(weapon + " death twitch");
		
		yield return new WaitForSeconds(frankAnimation["base death twitch"].length);		
		
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base death twitch");
		frankAnimation.Play(weapon + " death twitch");
		
		yield return new WaitForSeconds(frankAnimation["base death twitch"].length);		
		
		yield return new WaitForSeconds(1.0f);			
		
		StopCoroutine("RandomBirdGroundAnim");
		
		// Get up
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);			
		
		yield return new WaitForSeconds(2.0f);
		
		// Now run animations
		frankAnimation.Play("base idle to run", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle to run", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base idle to run"].length);
		
		frankAnimation.Play("base run", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " run", PlayMode.StopSameLayer);
		
		// Air chirps run through both 2 s run stretches.
		StartCoroutine("RandomBirdAirAnim");
		yield return new WaitForSeconds(2.0f);
	
		
		frankAnimation.Play(weapon + " run weapon in", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " run", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(2.0f);
		
		StopCoroutine("RandomBirdAirAnim");
		
		// Get out of the run
		frankAnimation.Play("base run to idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " run to idle", PlayMode.StopSameLayer);		
		yield return new WaitForSeconds(frankAnimation["base run to idle"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(2.0f);
		
		// get hit 1
		frankAnimation.Play("base hit1", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " hit1", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base hit1"].length);
		
		frankAnimation.Play("base stop hit1", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " stop hit1", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base stop hit1"].length);

		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(2.0f);

		// get hit 2
		frankAnimation.Play("base hit2", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " hit2", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base hit2"].length);
		
		frankAnimation.Play("base stop hit2", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " stop hit2", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base stop hit2"].length);

		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(2.0f);
		
		// ko into the ground
		frankAnimation.Play("base ko1", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " ko1", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base ko1"].length);
		
		frankAnimation.Play("base ko2", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " ko2", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base ko2"].length);
		
		// Stays on the ground 2 s after ko2 before getting up.
		yield return new WaitForSeconds(2.0f);
		
		// getup
		frankAnimation.Play("base getup", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " getup", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base getup"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(2.0f);
		
		// death to the ground
		frankAnimation.Play("base death01", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " death01", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base death01"].length);
		
		frankAnimation.Play("base death02", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " death02", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base death02"].length);
		
		frankAnimation.Play("base death twitch", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " death twitch", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base death twitch"].length);
		
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("base death twitch", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " death twitch", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base death twitch"].length);
		
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("base death twitch", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " death twitch", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base death twitch"].length);
		
		yield return new WaitForSeconds(2.0f);
		
		// There's no death twitch on the legs
		frankAnimation.Play("base startjump", PlayMode.StopSameLayer);		// no start jump
		frankAnimation.Play(weapon + " startjump", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base startjump"].length);
		
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("base jumpup", PlayMode.StopSameLayer);	
		frankAnimation.Play(weapon + " jumpup", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base jumpup"].length);
		
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("base jumpdown", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " jumpdown", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base jumpdown"].length);
		
		yield return new WaitForSeconds(2.0f);
		
		frankAnimation.Play("base land", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " land", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base land"].length);					
		
		yield return new WaitForSeconds(2.0f);
		
		// Don't forget the stupid bowl
		frankAnimation.Play("base cakeimpact1", PlayMode.StopSameLayer);
		// The weapon layer reuses its ko1 clip alongside base cakeimpact1, and the wait follows
		// the base clip.
		frankAnimation.Play(weapon + " ko1", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base cakeimpact1"].length);
		
		frankAnimation.Play("base ko2", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " ko2", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base ko2"].length);					
		
		yield return new WaitForSeconds(2.0f);
		
		// getup
		frankAnimation.Play("base getup", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " getup", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(frankAnimation["base getup"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play(weapon + " idle", PlayMode.StopSameLayer);			
		// When this last idle wait ends, the coroutine finishes and the loop in Start begins a new
		// pass.
		yield return new WaitForSeconds(2.0f);
		
		// done
	}
	
	/// <summary>
	/// Plays one showcase of the melee animations, mostly base-only clips played with StopAll, with
	/// melee idle restored between them. It then plays the bat combo when bat is true or the club
	/// combo when it is false. Assigning bat at the end changes only this coroutine's copy, since a
	/// bool is passed by value, so the caller's value is unchanged.
	/// </summary>
	IEnumerator PlayAllMeleeAnims( bool bat )
	{

		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(2.0f);
		
		// Now run animations
		frankAnimation.Play("base idle to run", PlayMode.StopAll);
		// StopAll also stopped melee idle, so no melee clip plays during the transition. melee run
		// is started together with base run below.
		yield return new WaitForSeconds(frankAnimation["base idle to run"].length);
		
		frankAnimation.Play("base run", PlayMode.StopSameLayer);
		frankAnimation.Play("melee run", PlayMode.StopSameLayer);
		yield return new WaitForSeconds(2.0f);
		
		// Get out of the run
		frankAnimation.Play("base run to idle", PlayMode.StopAll);		
		yield return new WaitForSeconds(frankAnimation["base run to idle"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);
		
		// get hit 1
		frankAnimation.Play("base hit1", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base hit1"].length);
		
		frankAnimation.Play("base stop hit1", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base stop hit1"].length);

		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);

		// get hit 2
		frankAnimation.Play("base hit2", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base hit2"].length);
		
		frankAnimation.Play("base stop hit2", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base stop hit2"].length);

		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);	
		
		// ko into the ground
		frankAnimation.Play("base ko1", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base ko1"].length);
		
		frankAnimation.Play("base ko2", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base ko2"].length);
		
		frankAnimation.Play("base getup", PlayMode.StopAll);
		// Unlike the firearm pass, getup follows ko2 immediately, with no 2 s pause.
		yield return new WaitForSeconds(frankAnimation["base getup"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);
		
		// death to the ground
		frankAnimation.Play("base death01", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base death01"].length);
		
		frankAnimation.Play("base death02", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base death02"].length);
		
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base death twitch", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base death twitch"].length);
		
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base death twitch", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base death twitch"].length);
		
		yield return new WaitForSeconds(1.0f);
		
		
		// Now melee attacks
		frankAnimation.Play("base stop strike front", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base stop strike front"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base stop strike back", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base stop strike back"].length);
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base fall01", PlayMode.StopAll);
		// Two falls follow, one ending with fall02 and one ending with fall02_death, each waited
		// for its full length.
		yield return new WaitForSeconds(frankAnimation["base fall01"].length);
		
		frankAnimation.Play("base fall02", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base fall02"].length);
		
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base fall01", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base fall01"].length);
		
		frankAnimation.Play("base fall02_death", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base fall02_death"].length);
					
		yield return new WaitForSeconds(1.0f);
	
		frankAnimation.Play("base startjump", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base startjump"].length);
		
		frankAnimation.Play("base jumpup", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base jumpup"].length);
		
		frankAnimation.Play("base jumpdown", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base jumpdown"].length);
		
		frankAnimation.Play("base land", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base land"].length);			
		
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);
		
		frankAnimation.Play("base cakeimpact1", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base cakeimpact1"].length);
		
		frankAnimation.Play("base ko2", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base ko2"].length);					
		
		frankAnimation.Play("base getup", PlayMode.StopAll);
		yield return new WaitForSeconds(frankAnimation["base getup"].length);
		
		// Special melee attacks
		if( bat == true )
		{	
			// Bat attack
			frankAnimation.Play("bat pre_swing01", PlayMode.StopAll);					
			// This bat branch repeats the steps of BatAttacks, but without the bat stop strike
			// clip at the end.
			yield return new WaitForSeconds( frankAnimation["bat pre_swing01"].length );

			frankAnimation.Play("bat swing01", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["bat swing01"].length);
			
			frankAnimation.Play("bat pre_swing02", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing02"].length);
		
			frankAnimation.Play("bat swing_02", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat swing_02"].length);
	
	
			frankAnimation.Play("bat pre_swing03", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing03"].length);
		
	
			frankAnimation.Play("bat swing03", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat swing03"].length);
	
	
			frankAnimation.Play("bat pre_swing04_01", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing04_01"].length);
			
			frankAnimation.Play("bat pre_swing04_03", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat pre_swing04_03"].length);			
			
			frankAnimation.Play("bat swing06", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat swing06"].length);		

			frankAnimation.Play("bat post_swing06_01", PlayMode.StopAll);	
			yield return new WaitForSeconds(frankAnimation["bat post_swing06_01"].length);				

			frankAnimation.Play("bat post_swing06_02", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	

			frankAnimation.Play("bat post_swing06_03", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	

			frankAnimation.Play("bat post_swing06_04", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	


			frankAnimation.Play("bat post_swing06_05", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	


			frankAnimation.Play("bat post_swing06_06", PlayMode.StopAll);	
			yield return new WaitForSeconds(0.034f);	

			frankAnimation.Play("bat swing_05", PlayMode.StopAll);					
			yield return new WaitForSeconds( frankAnimation["bat swing_05"].length );
			yield return new WaitForSeconds(0.4f);
			
			frankAnimation.Play("base stop strike back", PlayMode.StopAll);
			yield return new WaitForSeconds(frankAnimation["base stop strike back"].length);
			
						
			bat = false;
		}
		else
		{
			// Club attacks			
			frankAnimation.Play("club pre attack 01", PlayMode.StopAll);					
			// This club branch repeats the steps of ClubAttacks, but without the club stop strike
			// clip at the end.
			yield return new WaitForSeconds( frankAnimation["club pre attack 01"].length );
			
			
			frankAnimation.Play("club attack 01", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["club attack 01"].length);
			
			
			frankAnimation.Play("club attack 01 pose", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.7f);
			
			
			frankAnimation.Play("club pre attack 02", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["club pre attack 02"].length);
			

			frankAnimation.Play("club attack 02_00", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["club attack 02_00"].length);
			
			
			frankAnimation.Play("club attack 02_01", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
	
	
			frankAnimation.Play("club attack 02_02", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
	
			frankAnimation.Play("club attack 02_03", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
			
			
			frankAnimation.Play("club attack 02_04", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
			
			frankAnimation.Play("club attack 02_05", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.034f);
			
			
			frankAnimation.Play("club attack 02_06", PlayMode.StopAll);					
			yield return new WaitForSeconds(frankAnimation["club attack 02_06"].length);			
			
			
			frankAnimation.Play("club attack 02 pose", PlayMode.StopAll);					
			yield return new WaitForSeconds(0.7f);		
			
			frankAnimation.Play("base stop strike front", PlayMode.StopAll);
			yield return new WaitForSeconds(frankAnimation["base stop strike back"].length);
						
			bat = true;
		}
		
		// Both branches end in melee idle for 1 s before the coroutine finishes.
		frankAnimation.Play("base idle", PlayMode.StopSameLayer);
		frankAnimation.Play("melee idle", PlayMode.StopSameLayer);			
		yield return new WaitForSeconds(1.0f);	
	}

}
