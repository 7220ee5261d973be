/*
 * Runs a menu's save-slot screen, the start of a new or loaded game, and a scripted narrator
 * intro. updateLoadScreen reads PlayerPrefs keys prefixed with the slot number 1 to 3, and shows
 * each slot as either a new-game label or a player name with play time. startNewGame and
 * loadExistingGame are coroutines that set up DB, wait two seconds, then move the camera.
 * startNewGame also sets intro to 1, and introSequence then advances that state from 1 to 8, using
 * Time.deltaTime and taps, before loading scene 3.
 */
using UnityEngine;
using System.Collections;

public partial class MenuBrain : MonoBehaviour
{

 /// <summary>
 /// Each of the three slots goes through the same steps, differing only in key prefix,
 /// delete-renderer index and UI fields.
 /// </summary>
 virtual public void updateLoadScreen() {
	 int timeInt = 0;
	 int min = 0;
	 int hour = 0;
	 // When a save exists the delete button is fully opaque; otherwise it is dimmed to alpha 0.3
	 // and the new-game label replaces the name and time.
	 if(PlayerPrefs.GetInt("1saveExists")==1) {
		 Color tempColor = deleteRenderers[0].material.color;
		 tempColor.a = 1.0f;
		 deleteRenderers[0].material.color = tempColor;
		 newGame1.enabled = false;
		 save1Name.enabled = true;
		 save1NameText.text = PlayerPrefs.GetString("1PlayerName");
		 save1Time.enabled = true;
		 // Longer names are drawn smaller: more than 8 characters gives 0.0531, 7 or 8 gives
		 // 0.064, and 6 or fewer gives 0.082.
		 if(save1NameText.text.Length>8) {
			 name1Transform.localScale = new Vector3(0.0531f, 0.0531f, 0.0531f);
		 } else 
		 if (save1NameText.text.Length>6) {
			name1Transform.localScale = new Vector3(0.064f,0.064f,0.064f);			
		 } else {
			 name1Transform.localScale = new Vector3(0.082f,0.082f,0.082f);
		 }
		 // Play time is stored as float seconds, and the int cast drops the fractional part.
		 timeInt = (int)PlayerPrefs.GetFloat("1timePlayed");
		 timeInt = Mathf.RoundToInt(timeInt);
		 // For example, 3725 seconds gives min 62 and hour 1, then seconds 3725-3720=5 and minutes
		 // 62-60=2, so the text reads "1:02:05".
		 min = timeInt/60;
		 hour = min/60;
		 timeInt = timeInt-min*60;
		 min = min-hour*60;
		 save1TimeText.text = hour+":";
		 // Minutes and seconds are zero-padded to two digits, but hours are not, so 12 hours shows
		 // as "12:..".
		 if (min < 10) {
			 save1TimeText.text = save1TimeText.text+"0"+min+":";
		 } else {
			 save1TimeText.text = save1TimeText.text+min+":";
		 }
		 if (timeInt < 10) {
			save1TimeText.text = save1TimeText.text+"0"+timeInt;			
		 } else {
			save1TimeText.text = save1TimeText.text+timeInt;						 
		 }
	 } else {
		 newGame1.enabled = true;
		 save1Name.enabled = false;
		 save1Time.enabled = false;
		 Color tempColor = deleteRenderers[0].material.color;
		 tempColor.a = 0.3f;
		 deleteRenderers[0].material.color = tempColor;
	 }
	 // Slot 2 uses the same layout as slot 1, with "2"-prefixed keys and deleteRenderers[1].
	 if(PlayerPrefs.GetInt("2saveExists")==1) {
		 Color tempColor = deleteRenderers[1].material.color;
		 tempColor.a = 1.0f;
		 deleteRenderers[1].material.color = tempColor;
		 newGame2.enabled = false;
		 save2Name.enabled = true;
		 save2NameText.text = PlayerPrefs.GetString("2PlayerName");
		 save2Time.enabled = true;
		 if (save2NameText.text.Length>8) {
			name2Transform.localScale = new Vector3(0.0531f,0.0531f,0.0531f);
		 } else if (save2NameText.text.Length>6) {
			name2Transform.localScale = new Vector3(0.064f,0.064f,0.064f);			
		 } else {
			 name2Transform.localScale = new Vector3(0.082f,0.082f,0.082f);
		 }
		 timeInt = (int)PlayerPrefs.GetFloat("2timePlayed");
		 timeInt = Mathf.RoundToInt(timeInt);
		 min = timeInt/60;
		 hour = min/60;
		 timeInt = timeInt-min*60;
		 min = min-hour*60;
		 save2TimeText.text = hour+":";
		 if (min < 10) {
			 save2TimeText.text = save2TimeText.text+"0"+min+":";
		 } else {
			 save2TimeText.text = save2TimeText.text+min+":";
		 }
		 if (timeInt < 10) {
			save2TimeText.text = save2TimeText.text+"0"+timeInt;			
		 } else {
			save2TimeText.text = save2TimeText.text+timeInt;						 
		 }
	 } else {
		 newGame2.enabled = true;
		 save2Name.enabled = false;
		 save2Time.enabled = false;
		 Color tempColor = deleteRenderers[1].material.color;
		 tempColor.a = 0.3f;
		 deleteRenderers[1].material.color = tempColor;
	 }
	 // Slot 3 uses the same layout, with "3"-prefixed keys and deleteRenderers[2].
	 if(PlayerPrefs.GetInt("3saveExists")==1) {
		 Color tempColor = deleteRenderers[2].material.color;
		 tempColor.a = 1.0f;
		 deleteRenderers[2].material.color = tempColor;
		 newGame3.enabled = false;
		 save3Name.enabled = true;
		 save3NameText.text = PlayerPrefs.GetString("3PlayerName");
		 save3Time.enabled = true;
		 if (save3NameText.text.Length>8) {
			name3Transform.localScale = new Vector3(0.0531f,0.0531f,0.0531f);
		 } else if (save3NameText.text.Length>6) {
			name3Transform.localScale = new Vector3(0.064f,0.064f,0.064f);			
		 } else {
			 name3Transform.localScale = new Vector3(0.082f,0.082f,0.082f);
		 }
		 timeInt = (int)PlayerPrefs.GetFloat("3timePlayed");
		 timeInt = Mathf.RoundToInt(timeInt);
		 min = timeInt/60;
		 hour = min/60;
		 timeInt = timeInt-min*60;
		 min = min-hour*60;
		 save3TimeText.text = hour+":";
		 if (min < 10) {
			 save3TimeText.text = save3TimeText.text+"0"+min+":";
		 } else {
			 save3TimeText.text = save3TimeText.text+min+":";
		 }
		 if (timeInt < 10) {
			save3TimeText.text = save3TimeText.text+"0"+timeInt;			
		 } else {
			save3TimeText.text = save3TimeText.text+timeInt;						 
		 }
	 } else {
		 newGame3.enabled = true;
		 save3Name.enabled = false;
		 save3Time.enabled = false;
		 Color tempColor = deleteRenderers[2].material.color;
		 tempColor.a = 0.3f;
		 deleteRenderers[2].material.color = tempColor;
	 }
}

 /// <summary>
 /// Fills the merchant before saving, so its stock is part of the first save. After the two-second
 /// wait it switches to menu 7 and the intro camera position at x 60.
 /// </summary>
 virtual public IEnumerator startNewGame() {
	DB.freshBoot = false;
	DB.populateMerchant();
	yield return new WaitForSeconds(2.0f);
	DB.save();
	activeMenu = 7;
	cameraTransform.position = (new Vector3(60,cameraTransform.position.y,cameraTransform.position.z));
	// Setting intro to 1 starts the narrator's entry in introSequence.
	intro = 1;
}

 /// <summary>
 /// Because motion and fades scale with Time.deltaTime, each call advances the intro by the elapsed
 /// frame time.
 /// </summary>
 virtual public void introSequence() {
	if (intro == 1) {
		// Brightens the narrator by 0.25 per second and clamps at grey 0.25 so it cannot
		// overshoot; renderer 1 copies renderer 0's colour.
		if (narratorRenderer[0].material.color.r < 0.25f) {
			narratorRenderer[0].material.color = narratorRenderer[0].material.color+new Color(1.0f,1.0f,1.0f)*Time.deltaTime*0.25f;
			if (narratorRenderer[0].material.color.r >= 0.25f) {
				narratorRenderer[0].material.color = new Color(0.25f,0.25f,0.25f);
			}
			narratorRenderer[1].material.color = narratorRenderer[0].material.color;
		}
		// The narrator runs right at 1.7 units per second until x reaches 60. It then idles, the
		// balloon opens with the first dialog line, and intro becomes 2 to wait for taps.
		if (narrator.position.x < 60) {
			float tempX = narrator.position.x+Time.deltaTime*1.7f;
			Vector3 temp = narrator.position;
			temp.x = tempX;
			narrator.position = temp;
			narratorAnim.Play("run");
		} else {
			narratorAnim.CrossFade("idle",0.2f);
			narratorAnim.Play("select");
			intro = 2;
			sounds[7].Play();
			speechBalloon.enabled = true;
			applyCorners(3.13f,-2.446f,1.063f);
			speechText.Printout(dialogStrings[0]);
		}
	} else if (intro == 8) {
		// In the exit state the narrator runs on toward x 80. Past x 60.5 each colour channel
		// drops by 0.25 per second, so starting from 0.25 it goes dark in about one second.
		if (narrator.position.x < 80) {
			float tempX = narrator.position.x+Time.deltaTime*1.7f;
			Vector3 temp = narrator.position;
			temp.x = tempX;
			narrator.position = temp;
			narratorAnim.Play("run");
		}
		if (narrator.position.x > 60.5f) {
			float tempR = narratorRenderer[0].material.color.r - Time.deltaTime*0.25f;
			Color tempColor = narratorRenderer[0].material.color;
			tempColor.r = tempR;
			narratorRenderer[0].material.color = tempColor;
			float tempG = narratorRenderer[0].material.color.g - Time.deltaTime*0.25f;
			Color tempColor2 = narratorRenderer[0].material.color;
			tempColor2.g = tempG;
			narratorRenderer[0].material.color = tempColor2;
			float tempB = narratorRenderer[0].material.color.b - Time.deltaTime*0.25f;
			Color tempColor3 = narratorRenderer[0].material.color;
			tempColor3.b = tempB;
			narratorRenderer[0].material.color = tempColor3;
			narratorRenderer[1].material.color = narratorRenderer[0].material.color;
		}
		// Once red reaches zero the tutorial on map 2 is set up and scene index 3 is loaded.
		if (narratorRenderer[0].material.color.r <= 0) {
			DB.currentMap = 2;
			DB.whichLevel = 0;
			DB.tutorial = true;
			DB.transferLevel = 2;
			Application.LoadLevel(3);
		}
	}
	// TOUCH TEMPLATE ***************************
	touchReleaseCheck = 0;
	totalTouches = Mathf.Clamp(Input.touchCount,0,5);
	fakeTap = false;
	// With no touches, the left mouse button stands in for a single finger. A held button sets
	// touchReleaseCheck to 1, and the release frame sets it to 0.
	if (Input.GetMouseButton(0) && totalTouches==0 || Input.GetMouseButtonUp(0) && totalTouches==0) {
		fakeTap = true;
		totalTouches = 1;
		theFingerId = 0;
		tapPosition = Input.mousePosition;
		if (Input.GetMouseButtonUp(0)) {
			touchReleaseCheck = 0;
		} else {
			touchReleaseCheck = 1;
		}
	}
	// Per finger action
	if (totalTouches > 0) {
		if (!(fakeTap)) {
			touch = Input.GetTouch(0);
			touchReleaseCheck = 1;
			tapPosition = touch.position;
		}
		// touchState 0 means ready for a new press. Setting it to -1 lets one press advance the
		// dialog by only one step, and it returns to 0 only on a frame with no held press.
		if (touchState == 0) {
			touchState = -1;
			// Each tap moves intro one step from 2 to 7, plays the sound, resizes the balloon and
			// prints the next dialogStrings entry. The step from 7 to 8 hides the balloon and
			// clears the text, which starts the exit run.
			if (intro == 2) {
				intro = 3;
				sounds[7].Play();
				narratorAnim.Play("select");
				applyCorners(3.312f,-2.548f,1.063f); 
				speechText.Printout(dialogStrings[1]);
			} else if (intro == 3) {
				intro = 4;
				sounds[7].Play();
				narratorAnim.Play("select");
				applyCorners(3.16f,-2.447f,1.415f);
				speechText.Printout(dialogStrings[2]);
			} else if (intro == 4) {
				intro = 5;
				sounds[7].Play();
				narratorAnim.Play("select");
				applyCorners(3.312f,-2.649f,0.74f); 
				speechText.Printout(dialogStrings[3]);
			} else if (intro == 5) {
				intro = 6;
				sounds[7].Play();
				narratorAnim.Play("select");
				applyCorners(3.186f,-2.472f,1.415f);
				speechText.Printout(dialogStrings[4]);
			} else if (intro == 6) {
				intro = 7;
				sounds[7].Play();
				narratorAnim.Play("select");
				applyCorners(2.857f,-2.219f,1.063f);
				speechText.Printout(dialogStrings[5]);
			} else if (intro == 7) {
				intro = 8;
				speechBalloon.enabled = false;
				speechText.Printout("");
			}
		}
	}
	if (touchReleaseCheck == 0) {
		touchState = 0;
	}
}

 /// <summary>
 /// Corners 0 and 1 take the left and right x, corners 2 and 3 share the top y. The text is then
 /// placed at a fixed offset from corner 2's world position.
 /// </summary>
 virtual public void applyCorners(float leftSide, float rightSide, float topSide) {
	corners[0].localPosition = new Vector3(leftSide,corners[0].localPosition.y,corners[0].localPosition.z);
	corners[1].localPosition = new Vector3(rightSide,corners[1].localPosition.y,corners[1].localPosition.z);
	corners[2].localPosition = new Vector3(corners[2].localPosition.x,topSide,corners[2].localPosition.z);	
	corners[3].localPosition = new Vector3(corners[3].localPosition.x,topSide,corners[3].localPosition.z);
	speechTextTransform.position = corners[2].position+new Vector3(0.2f,-0.2f,1.5f);
}

 /// <summary>
 /// The merchant is repopulated only when the loaded slot differs from saveWeJustQuit. activeMenu
 /// is -100 during the two-second fade, then becomes 0 with the camera at x -20.
 /// </summary>
 virtual public IEnumerator loadExistingGame() {
	DB.freshBoot = false;
	DB.load();
	if (saveWeJustQuit != DB.whichSaveSlot) {
		DB.populateMerchant();
	}
	fadeOutLoadScreen.enabled = true;
	activeMenu = -100;
	yield return new WaitForSeconds(2.0f);
	activeMenu = 0;
	cameraTransform.position = (new Vector3(0-20,cameraTransform.position.y,cameraTransform.position.z));
	// The main-menu fade-in starts fully opaque with a 0.1 idle time.
	fadeInMainMenu.idleTime = 0.1f;
	fadeInMainMenu.enabled = true;
	fadeInMainMenu.myRenderer.enabled = true;
	Color tempColor = fadeInMainMenu.myRenderer.material.color;
	tempColor.a = 1.0f;
	fadeInMainMenu.myRenderer.material.color = tempColor;
}
}
