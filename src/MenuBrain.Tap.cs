/*
 * Handles menu taps as a coroutine. It reads the first touch, or the left mouse button when no
 * touches exist, and on the first frame of contact raycasts from the camera to find a button. A
 * hit plays that button's animation and a sound, then runs the wiper "enter" animation. After
 * short waits it sets activeMenu and moves the camera along x to the chosen screen, showing a
 * tutorial where a DB first-visit flag is set. touchState becomes -1 on contact and is set back to
 * 0 only when nothing is held, so a held press counts as one tap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MenuBrain : MonoBehaviour
{
  public IEnumerator doTap() {
    touchReleaseCheck = 0;
    // Capped at five; only index 0 is ever read.
    totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
    fakeTap = false;
    
    // there's a touch of some sort
    if ((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
      fakeTap = true;
      totalTouches = 1;
      theFingerId = 0;
      tapPosition = Input.mousePosition;
      if (Input.GetMouseButtonUp(0))
        touchReleaseCheck = 0;
      else
        touchReleaseCheck = 1;
    }

    if (totalTouches > 0) {
      if (!fakeTap) {
        touch = Input.GetTouch(0);
        touchReleaseCheck = 1;
        tapPosition = touch.position;
      }
      // just touched the screen
      if (touchState == 0) {
        // -1 keeps later runs out of this branch until a release sets touchState back to 0.
        touchState = -1;
        contactPosition = tapPosition;

        // raycast check to see if we're tapping a button
        tempRay = cameraLens.ScreenPointToRay(tapPosition);
        // Rays reach 100 units and only hit layers in okayMask. avoidDoubleTap stays true through
        // both waits below, so a tap made while this run is waiting starts no second transition.
        if (Physics.Raycast(tempRay, out tempHit, 100, okayMask) && !avoidDoubleTap) {
          tempTransform = tempHit.transform;
          if (tempTransform.name != "home") {
            tempAnimation = (Animation)tempTransform.GetComponent(typeof(Animation));
            // Stopping first makes Play restart the clip even if it is still running.
            tempAnimation.Stop();
            tempAnimation.Play();
          }

          avoidDoubleTap = true;
          sounds[3].Play();
          yield return new WaitForSeconds(0.06f);
          
          // fade out
          wiperAnim.Play("enter");
          // The screen swap below happens only after 0.22 s, once the wiper has had time to cover
          // the view.
          yield return new WaitForSeconds(0.22f);
          
          avoidDoubleTap = false;

          
          // Button name picks menu id and camera x: armory 1 at 0, merchant 2 at -40, academy 3 at
          // -60, tavern 4 at -80, battle 5 at 20, keep 8 at -100, home 6 at 40.
          if (tempTransform.name == "armory") {
            activeMenu = 1;
            cameraTransform.position = new Vector3(0, cameraTransform.position.y, cameraTransform.position.z);
            merchantArrowsRoot.position = new Vector3(0, merchantArrowsRoot.position.y, merchantArrowsRoot.position.z);
            resetMenus();

            // On a first visit the flag is cleared and activeMenu 9 replaces the id just set;
            // whichTutorial indexes tutorialStrings.
            if (DB.armoryFirstVisit == 1) {
              DB.armoryFirstVisit = 0;
              activeMenu = 9;
              whichTutorial = 4;
              tutorialText.localPosition = new Vector3(tutorialText.localPosition.x, 0.7f, tutorialText.localPosition.z);
              tutorialTextText.text = tutorialStrings[whichTutorial];
              tutorialTextBG.enabled = true;
            }
          }
          else if (tempTransform.name == "merchant") {
            activeMenu = 2;
            cameraTransform.position = new Vector3(-40, cameraTransform.position.y, cameraTransform.position.z);
            merchantArrowsRoot.position = new Vector3(-40, merchantArrowsRoot.position.y, merchantArrowsRoot.position.z);
            resetMenus();

            if (DB.merchantFirstVisit == 1) {
              DB.merchantFirstVisit = 0;
              activeMenu = 9;
              whichTutorial = 8;
              tutorialText.localPosition = new Vector3(tutorialText.localPosition.x, 0.7f, tutorialText.localPosition.z);
              tutorialTextText.text = tutorialStrings[whichTutorial];
              tutorialTextBG.enabled = true;
            }

          }
          else if (tempTransform.name == "academy") {
            activeMenu = 3;
            cameraTransform.position = new Vector3(-60, cameraTransform.position.y, cameraTransform.position.z);
            resetMenus();

            if (DB.academyFirstVisit == 1) {
              DB.academyFirstVisit = 0;
              activeMenu = 9;
              whichTutorial = 2;
              tutorialText.localPosition = new Vector3(tutorialText.localPosition.x, 0.7f, tutorialText.localPosition.z);
              tutorialTextText.text = tutorialStrings[whichTutorial];
              tutorialTextBG.enabled = true;
            }


          }
          else if (tempTransform.name == "tavern") {
            this.unlockPlayableCharacters();
            activeMenu = 4;
            cameraTransform.position = new Vector3(-80, cameraTransform.position.y, cameraTransform.position.z);
            resetMenus();
          }
          else if (tempTransform.name == "battle") {
            battleButton.position = new Vector3(battleButton.position.x, 8, battleButton.position.z);
            activeMenu = 5;
            cameraTransform.position = new Vector3(20, cameraTransform.position.y, cameraTransform.position.z);
            resetMenus();
          }
          else if (tempTransform.name == "keep") {
            activeMenu = 8;
            cameraTransform.position = new Vector3(-100, cameraTransform.position.y, cameraTransform.position.z);
            resetMenus();
            
            if (DB.keepFirstVisit == 1) {
              DB.keepFirstVisit = 0;
              activeMenu = 9;
              whichTutorial = 11;
              tutorialText.localPosition = new Vector3(tutorialText.localPosition.x, 0.7f, tutorialText.localPosition.z);
              tutorialTextText.text = tutorialStrings[whichTutorial];
              tutorialTextBG.enabled = true;
            }
          }
          else if (tempTransform.name == "home") {
            activeMenu = 6;
            currentMap = 0;
            cameraTransform.position = new Vector3(40, cameraTransform.position.y, cameraTransform.position.z);
            
            // Order matters: the current slot is saved before whichSaveSlot changes, then slot 4
            // is loaded and the slot number is set to 0.
            saveWeJustQuit = DB.whichSaveSlot;
            DB.save();
            
            DB.whichSaveSlot = 4;
            DB.load();
            
            DB.whichSaveSlot = 0;

            DB.freshBoot = true;
            updateLoadScreen();
            
            fadeOutLoadScreen.myRenderer.enabled = false;
            fadeOutLoadScreen.idleTime = 0.1f;
            fadeOutLoadScreen.enabled = false;
            // All three save slot tiles are dimmed to the same grey.
            saveSlotRenderers[0].material.color = new Color(0.25f, 0.25f, 0.25f);
            saveSlotRenderers[1].material.color = new Color(0.25f, 0.25f, 0.25f);
            saveSlotRenderers[2].material.color = new Color(0.25f, 0.25f, 0.25f);
          }

          // fade in
          wiperAnim.Play("exit");
        }
      }
    }
    // 0 means nothing is held this frame, or the mouse was just released, so the next contact
    // counts as a new tap.
    if (touchReleaseCheck == 0)
      touchState = 0;

    yield return null;
    
  }
}
