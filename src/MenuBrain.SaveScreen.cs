/*
 * Drives the save-slot menu and two coroutines that move from the menu into a loaded game or the
 * intro. SaveTouchControls turns a touch, or a mouse press standing in for one, into a raycast
 * against layer masks. It routes the name of the hit object to slot selection, slot deletion
 * behind a confirm dialog, or the music and sound toggles. Save existence, player names and audio
 * settings live in PlayerPrefs under keys prefixed with the slot number, while DB holds the
 * current slot and runtime flags. touchState and touchReleaseCheck together make a held touch
 * count once.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public partial class MenuBrain : MonoBehaviour
{
	// Repeats loadExistingGame under a name the engine does not call, so it never runs by itself.
	public virtual IEnumerator loadStart()
	{
		DB.freshBoot = false;
		DB.load();
		// The merchant is repopulated only when the loaded slot differs from saveWeJustQuit, so
		// reloading the slot just quit skips populateMerchant.
		if (saveWeJustQuit != DB.whichSaveSlot)
		{
			DB.populateMerchant();
		}
		fadeOutLoadScreen.enabled = true;
		// activeMenu stays at -100 for the two-second fade, and is set to 0 with the camera moved
		// to x -20 only afterwards.
		activeMenu = -100;
		yield return new WaitForSeconds(2);
		activeMenu = 0;
		Vector3 cameraPosition = cameraTransform.position;
		cameraPosition.x = -20;
		cameraTransform.position = cameraPosition;
		fadeInMainMenu.idleTime = 0.1f;
		fadeInMainMenu.enabled = true;
		fadeInMainMenu.myRenderer.enabled = true;
		Color menuColor = fadeInMainMenu.myRenderer.material.color;
		// Alpha is forced to 1 so the main menu shows fully opaque straight away, whatever fade
		// value it last held.
		menuColor.a = 1;
		fadeInMainMenu.myRenderer.material.color = menuColor;
	}

	public virtual IEnumerator Intro()
	{
		DB.freshBoot = false;
		DB.populateMerchant();
		yield return new WaitForSeconds(2);
		// The save runs only after the two-second wait and populateMerchant, so the first save of
		// the slot already includes the merchant data.
		DB.save();
		activeMenu = 7;
		Vector3 cameraPosition = cameraTransform.position;
		cameraPosition.x = 60;
		cameraTransform.position = cameraPosition;
		intro = 1;
	}

	// Save-slot screen (activeMenu 6), started each frame by Update.
	public virtual IEnumerator SaveTouchControls()
	{
		// x 40 is where the save screen sits; the position is written only when it differs.
		if (cameraTransform.position.x != 40)
		{
			Vector3 cameraPosition = cameraTransform.position;
			cameraPosition.x = 40;
			cameraTransform.position = cameraPosition;
		}
		// touchReleaseCheck starts at 0 each run and becomes 1 only while a finger or the mouse
		// button is down, which lets touchState rearm at the end.
		touchReleaseCheck = 0;
		totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
		fakeTap = false;
		// USE THE MOUSE TO SIMULATE A FINGER
		if (Input.GetMouseButton(0) && totalTouches == 0 || Input.GetMouseButtonUp(0) && totalTouches == 0)
		{
			fakeTap = true;
			totalTouches = 1;
			theFingerId = 0;
			tapPosition = Input.mousePosition;
			if (Input.GetMouseButtonUp(0))
			{
				// On the mouse-up frame the tap is still tested, but touchReleaseCheck stays 0 so
				// touchState is reset at the end.
				touchReleaseCheck = 0;
			}
			else
			{
				touchReleaseCheck = 1;
			}
		}
		if (totalTouches > 0)
		{
			if (!fakeTap)
			{
				touch = Input.GetTouch(0);
				// RESET THE TOUCH RELEASE CHECK
				touchReleaseCheck = 1;
				tapPosition = touch.position;
			}
			// IF THE TOUCH STATE IS ZERO (THAT IS, IF THE FINGER STARTED TOUCHING A KNOWN SPOT)
			if (touchState == 0)
			{
				// WE ONLY TEST THE TOUCH ONCE WE CHECK THAT TOUCH STATE IS EQUAL TO ZERO, OTHERWISE A SINGLE TOUCH HELD DOWN COULD BE DETECTED MULTIPLE TIMES
				touchState = -1;
				tempRay = cameraLens.ScreenPointToRay(tapPosition);
				// WARNING OK
				if (warningScreen.position.y == 0 && Physics.Raycast(tempRay, out tempHit, 100, okayMask) && !(avoidDoubleTap))
				{
					// avoidDoubleTap stays true through the 0.2 second wait, so any other run of
					// this coroutine in that time skips the OK and Cancel branches.
					avoidDoubleTap = true;
					sounds[3].Play();
					warningScreenAnim.Play("okay");

					yield return new WaitForSeconds(0.2f);
					avoidDoubleTap = false;
					Vector3 warningPosition = warningScreen.position;
					warningPosition.y = 7;
					warningScreen.position = warningPosition;
					// The key is built from the slot chosen by the delete button, e.g. slot 2
					// gives "2saveExists", the same key read by the slot branches. This must
					// happen before whichSaveSlot is reset to 0, or "0saveExists" would be written
					// instead.
					PlayerPrefs.SetInt(DB.whichSaveSlot + "saveExists", 0);
					updateLoadScreen();
					DB.whichSaveSlot = 0;
				}
				// CANCEL
				else if (warningScreen.position.y == 0 && Physics.Raycast(tempRay, out tempHit, 100, cancelMask) && !(avoidDoubleTap))
				{
					avoidDoubleTap = true;
					sounds[3].Play();
					warningScreenAnim.Play("cancel");

					yield return new WaitForSeconds(0.2f);
					avoidDoubleTap = false;
					Vector3 warningPosition = warningScreen.position;
					warningPosition.y = 7;
					warningScreen.position = warningPosition;
					DB.whichSaveSlot = 0;
				}
				// IF WE'RE HIT THE EXIT BUTTON
				else if (warningScreen.position.y != 0 && Physics.Raycast(tempRay, out tempHit, 100, exitMask) && !(avoidDoubleTap))
				{
					var hitObj = tempHit.transform;
					var hitObjRend = (Renderer)hitObj.GetComponent(typeof(Renderer));
					if (hitObj.name == "menu_saveslot1")
					{
						sounds[3].Play();
						DB.whichSaveSlot = 1;
						hitObjRend.material.color = new Color(0.6f, 0.6f, 0.25f);
						// A slot with no save starts a new game. A slot with a save is loaded.
						if (PlayerPrefs.GetInt("1saveExists") != 1)
						{
							//CHECK TO SEE IF THIS IS AN IPHONE, IF SO POP UP A KEYBOARD WITH A QUESTION
							if (Input.touchCount != 0)
							{
								iPhoneKeyboard.autorotateToLandscapeLeft = true;
								iPhoneKeyboard.autorotateToLandscapeRight = true;
								keyboard = iPhoneKeyboard.Open(keyBoardInput, iPhoneKeyboardType.Default, false, false, false, false, "Please enter your name");
								weAreTyping = true;
							}
							else
							{
								//THIS IS NEW
								PlayerPrefs.SetString(DB.whichSaveSlot + "PlayerName", "Game 1");
								DB.timePlayed = 0;
								updateLoadScreen();
								fadeOutLoadScreen.enabled = true;
								activeMenu = -100;
								audioFade = true;
								StartCoroutine(startNewGame());
							}

						}
						else
						{
							StartCoroutine(loadExistingGame());
						}
					}
					else if (hitObj.name == "menu_saveslot2")
					{
						sounds[3].Play();
						DB.whichSaveSlot = 2;
						hitObjRend.material.color = new Color(0.6f, 0.6f, 0.25f);
						if (PlayerPrefs.GetInt("2saveExists") != 1)
						{
							//CHECK TO SEE IF THIS IS AN IPHONE, IF SO POP UP A KEYBOARD WITH A QUESTION
							if (Input.touchCount != 0)
							{
								iPhoneKeyboard.autorotateToLandscapeLeft = true;
								iPhoneKeyboard.autorotateToLandscapeRight = true;
								keyboard = iPhoneKeyboard.Open(keyBoardInput, iPhoneKeyboardType.Default, false, false, false, false, "Please enter your name");
								weAreTyping = true;
							}
							else
							{
								//THIS IS NEW
								PlayerPrefs.SetString(DB.whichSaveSlot + "PlayerName", "Game 2");
								DB.timePlayed = 0;
								updateLoadScreen();
								fadeOutLoadScreen.enabled = true;
								activeMenu = -100;
								audioFade = true;
								StartCoroutine(startNewGame());
							}
						}
						else
						{
							StartCoroutine(loadExistingGame());
						}
					}
					else if (hitObj.name == "menu_saveslot3")
					{
						sounds[3].Play();
						DB.whichSaveSlot = 3;
						hitObjRend.material.color = new Color(0.6f, 0.6f, 0.25f);
						if (PlayerPrefs.GetInt("3saveExists") != 1)
						{
							//CHECK TO SEE IF THIS IS AN IPHONE, IF SO POP UP A KEYBOARD WITH A QUESTION
							if (Input.touchCount != 0)
							{
								iPhoneKeyboard.autorotateToLandscapeLeft = true;
								iPhoneKeyboard.autorotateToLandscapeRight = true;
								keyboard = iPhoneKeyboard.Open(keyBoardInput, iPhoneKeyboardType.Default, false, false, false, false, "Please enter your name");
								weAreTyping = true;
							}
							else
							{
								//THIS IS NEW
								PlayerPrefs.SetString(DB.whichSaveSlot + "PlayerName", "Game 3");
								DB.timePlayed = 0;
								updateLoadScreen();
								fadeOutLoadScreen.enabled = true;
								activeMenu = -100;
								audioFade = true;
								StartCoroutine(startNewGame());
							}
						}
						else
						{
							StartCoroutine(loadExistingGame());
						}
					}
					else if (hitObj.name == "delete1")
					{
						// Delete only opens the confirmation for a slot whose save exists. Tapping
						// an empty slot's delete does nothing, not even the click sound.
						if (PlayerPrefs.GetInt("1saveExists") == 1)
						{
							DB.whichSaveSlot = 1;
							sounds[3].Play();
							Vector3 warningPosition = warningScreen.position;
							warningPosition.y = 0;
							warningScreen.position = warningPosition;
							warningScreenAnim.Play("enter");
						}
					}
					else if (hitObj.name == "delete2")
					{
						if (PlayerPrefs.GetInt("2saveExists") == 1)
						{
							DB.whichSaveSlot = 2;
							sounds[3].Play();
							Vector3 warningPosition = warningScreen.position;
							warningPosition.y = 0;
							warningScreen.position = warningPosition;
							warningScreenAnim.Play("enter");
						}
					}
					else if (hitObj.name == "delete3")
					{
						if (PlayerPrefs.GetInt("3saveExists") == 1)
						{
							DB.whichSaveSlot = 3;
							sounds[3].Play();
							Vector3 warningPosition = warningScreen.position;
							warningPosition.y = 0;
							warningScreen.position = warningPosition;
							warningScreenAnim.Play("enter");
						}
					}
					else if (hitObj.name == "music")
					{
						if (DB.musicEnabled)
						{
							DB.musicEnabled = false;
							// The playback position is kept so turning music back on resumes from
							// the same point. The time is set after Play.
							musicTime = BGMusic.time;
							BGMusic.Stop();
							// PlayerPrefs stores 1 for off and 2 for on, for both music and sound.
							PlayerPrefs.SetInt("musicEnabled", 1);
							Color musicColor = musicRenderer.material.color;
							musicColor.a = 0.3f;
							musicRenderer.material.color = musicColor;
							sounds[3].Play();
						}
						else if (!DB.musicEnabled)
						{
							BGMusic.Play();
							BGMusic.time = musicTime;
							DB.musicEnabled = true;
							PlayerPrefs.SetInt("musicEnabled", 2);
							Color musicColor = musicRenderer.material.color;
							musicColor.a = 1;
							musicRenderer.material.color = musicColor;
							sounds[3].Play();
						}
					}
					else if (hitObj.name == "sound")
					{
						if (DB.soundEnabled)
						{
							DB.soundEnabled = false;
							Color soundColor = soundRenderer.material.color;
							soundColor.a = 0.3f;
							soundRenderer.material.color = soundColor;
							PlayerPrefs.SetInt("soundEnabled", 1);
							// muteSoundEffects runs after the flag changes. The click is played
							// only when sound is being switched on.
							muteSoundEffects();

						}
						else
						{
							DB.soundEnabled = true;
							Color soundColor = soundRenderer.material.color;
							soundColor.a = 1;
							soundRenderer.material.color = soundColor;
							PlayerPrefs.SetInt("soundEnabled", 2);
							muteSoundEffects();
							sounds[3].Play();
						}
					}
				}
			}
		}
		// WE USE THIS TO PREVENT THE iPHONE PANELS ALSO TRIGGERING EVENTS IN UNITY, IT'S VERY IMPORTANT TO KEEP IT!
		int q = 0;
		// Runs once, when the keyboard reports done: weAreTyping is cleared first so later runs
		// skip this. An empty entry is stored as "No Name".
		if (weAreTyping && keyboard != null && keyboard.done == true)
		{
			weAreTyping = false;
			iPhoneKeyboard.autorotateToLandscapeLeft = false;
			iPhoneKeyboard.autorotateToLandscapeRight = false;
			if (keyboard.text == string.Empty)
			{
				PlayerPrefs.SetString(DB.whichSaveSlot + "PlayerName", "No Name");
			}
			else
			{
				//THIS IS NEW
				PlayerPrefs.SetString(DB.whichSaveSlot + "PlayerName", keyboard.text);
			}
			DB.timePlayed = 0;
			updateLoadScreen();
			fadeOutLoadScreen.enabled = true;
			activeMenu = -100;
			audioFade = true;
			StartCoroutine(startNewGame());
		}
		// Names are capped at 10 characters by rebuilding from the first ten, e.g. "Alexandria12"
		// (12 characters) becomes "Alexandria".
		if (keyboard != null && keyboard.text.Length > 10)
		{
			string replacementString = null;
			q = 0;
			while (q < 10)
			{
				replacementString = replacementString + keyboard.text[q];
				q++;
			}
			keyboard.text = replacementString;
		}
		//RESET THE TOUCH STATE TO BE ZERO IF WE DETECT THE FINGER LIFT
		if (touchReleaseCheck == 0)
		{
			touchState = 0;
		}
		yield return null;
	}
}
