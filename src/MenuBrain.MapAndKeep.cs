/*
 * Per-frame touch and mouse input for two menu screens, the world map and the party screen, each a
 * coroutine that reads one pointer, acts once per press and yields only to let animations and
 * sounds play. They share the partial class's fields. touchState is reset to 0 on release and set
 * to -1 when a press is handled, so each press triggers at most one action, while avoidDoubleTap
 * blocks new actions during the timed waits. The map routine changes the region shown, fills the
 * description box and, on release over the battle button, saves and loads the battle scene with
 * the chosen level. The party routine moves characters between DB.party and DB.reserves, then
 * refreshes inventory and portraits.
 */
using UnityEngine;
using System.Collections;

public partial class MenuBrain : MonoBehaviour {

    //touch handling for the world map: leaving the map, choosing a level, moving between regions and starting a battle
    public IEnumerator MapTouchControls() {
        // touchReleaseCheck starts at 0 and is raised to 1 only while a finger or the mouse button
        // is down, so a frame that leaves it at 0 counts as a release.
        touchReleaseCheck = 0;
        // Only the first touch is read below; the clamp just caps the count at 5.
        totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
        fakeTap = false;

        //treat the mouse as a single finger
        if (Input.GetMouseButton(0) && totalTouches == 0 || Input.GetMouseButtonUp(0) && totalTouches == 0) {
            fakeTap = true;
            totalTouches = 1;
            theFingerId = 0;
            tapPosition = Input.mousePosition;
            // Because && binds tighter than ||, the mouse counts only when there is no real touch;
            // on the frame the button comes up, GetMouseButtonUp is true, so a position is still
            // recorded but the release is signalled with 0.
            if (Input.GetMouseButtonUp(0)) touchReleaseCheck = 0; else touchReleaseCheck = 1;
        }

        if (totalTouches != 0) {
            if (!fakeTap) {
                touch = Input.GetTouch(0);
                touchReleaseCheck = 1;
                tapPosition = touch.position;
            }

            // touchState 0 means this press is not handled yet; setting -1 makes the rest of a
            // held press skip every action until the release resets it.
            if (touchState == 0) {
                touchState = -1;
                contactPosition = tapPosition;
                tempRay = cameraLens.ScreenPointToRay(tapPosition);

                // Raycasts are tried in order: exit, battle button, map icon. The first layer hit
                // wins, and each branch is skipped while avoidDoubleTap is set.
                if (Physics.Raycast(tempRay, out tempHit, 100, exitMask) && !avoidDoubleTap) {
                    //leave the map
                    touchState = -1;
                    tempTransform = tempHit.transform;
                    tempAnimation = tempTransform.GetComponent<Animation>();
                    tempAnimation.Stop();
                    tempAnimation.Play();
                    avoidDoubleTap = true;
                    sounds[3].Play();
                    yield return new WaitForSeconds(0.06f);
                    wiperAnim.Play("enter");
                    yield return new WaitForSeconds(0.22f);
                    avoidDoubleTap = false;
                    // The menu and camera change happen between the wiper's enter and exit
                    // animations, with the camera moved to x -20.
                    activeMenu = 0;
                    Vector3 cameraPosition = cameraTransform.position;
                    cameraPosition.x = -20;
                    cameraTransform.position = cameraPosition;
                    wiperAnim.Play("exit");
                } else if (Physics.Raycast(tempRay, out tempHit, 100, upgradeMask) && !avoidDoubleTap && battleButton.position.y == 0) {
                    //battle button pressed down
                    litSword.enabled = true;
                } else if (Physics.Raycast(tempRay, out tempHit, 100, itemMask) && !avoidDoubleTap) {
                    //a location on the map was chosen
                    touchState = -1;
                    // Tapping any icon first moves the battle button to y 8, so the y == 0 checks
                    // for pressing it fail until an unlocked level is shown again.
                    Vector3 buttonPosition = battleButton.position;
                    buttonPosition.y = 8;
                    battleButton.position = buttonPosition;
                    sounds[3].Play();
                    tempTransform = tempHit.transform;
                    // whichSlotSelected becomes the tapped icon's index in mapIcons, which is also
                    // used as the index into the current map's whichLevel array.
                    for (int i = 0; i < mapIcons.Length; i++) {
                        if (tempTransform == mapIcons[i]) whichSlotSelected = i;
                    }

                    // A slot whose transition is not -1 links to another region. With prereq -1 it
                    // needs nothing; otherwise the slot at index prereq must be complete, and if
                    // it is not, the tap falls through to the details branch, which shows the slot
                    // as unreached.
                    if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].transition != -1 && DB.levelDB[currentMap].whichLevel[whichSlotSelected].prereq == -1) {
                        //region connection without a requirement
                        clearDescriptionBox();
                        Vector3 selectPosition = select.position;
                        selectPosition.y = 5;
                        select.position = selectPosition;
                        avoidDoubleTap = true;
                        // transitionDirection 2 slides the map out left and the new region in from
                        // the right; any other value does the opposite.
                        if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].transitionDirection == 2) mapAnim.Play("exitLeft"); else mapAnim.Play("exitRight");
                        yield return new WaitForSeconds(0.4f);
                        if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].transitionDirection == 2) mapAnim.Play("enterRight"); else mapAnim.Play("enterLeft");
                        // currentMap changes only after the 0.4 s exit animation, so the switch
                        // and the UpdateInventory call happen as the enter animation starts.
                        currentMap = DB.levelDB[currentMap].whichLevel[whichSlotSelected].transition;
                        UpdateInventory();
                        yield return new WaitForSeconds(0.3f);
                        avoidDoubleTap = false;
                    } else if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].transition != -1 && DB.levelDB[currentMap].whichLevel[DB.levelDB[currentMap].whichLevel[whichSlotSelected].prereq].complete) {
                        //region connection whose requirement is complete
                        clearDescriptionBox();
                        // Same sequence as the branch above, reached when the requirement slot is
                        // complete.
                        Vector3 selectPosition = select.position;
                        selectPosition.y = 5;
                        select.position = selectPosition;
                        avoidDoubleTap = true;
                        if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].transitionDirection == 2) mapAnim.Play("exitLeft"); else mapAnim.Play("exitRight");
                        yield return new WaitForSeconds(0.4f);
                        if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].transitionDirection == 2) mapAnim.Play("enterRight"); else mapAnim.Play("enterLeft");
                        currentMap = DB.levelDB[currentMap].whichLevel[whichSlotSelected].transition;
                        UpdateInventory();
                        yield return new WaitForSeconds(0.3f);
                        avoidDoubleTap = false;
                    } else {
                        //a level was selected, show its details
                        select.position = tempTransform.position;
                        selectAnim.Stop();
                        selectAnim.Play();
                        clearDescriptionBox();
                        // For example, prereq 3 shows the level only if whichLevel[3] of the
                        // current map is complete, while prereq -1 always shows it.
                        if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].prereq == -1 || DB.levelDB[currentMap].whichLevel[DB.levelDB[currentMap].whichLevel[whichSlotSelected].prereq].complete) {
                            levelNameText.Printout(DB.levelDB[currentMap].whichLevel[whichSlotSelected].levelName);
                            if (DB.levelDB[currentMap].whichLevel[whichSlotSelected].arena) {
                                // Arena levels append their high score directly after the
                                // description text.
                                levelDescText.Printout(DB.levelDB[currentMap].whichLevel[whichSlotSelected].description + DB.levelDB[currentMap].whichLevel[whichSlotSelected].highScore.ToString());
                                // arenaExplanation is cleared here, so tutorial 14 appears only
                                // the first time an arena is selected while the flag is 1, and
                                // activeMenu switches to 9.
                                if (DB.arenaExplanation == 1) {
                                    //first arena visit, show the tutorial
                                    DB.arenaExplanation = 0;
                                    whichTutorial = 14;
                                    Vector3 tutorialPosition = tutorialText.localPosition;
                                    tutorialPosition.y = 0.7f;
                                    tutorialText.localPosition = tutorialPosition;
                                    tutorialTextBG.enabled = true;
                                    tutorialTextText.text = tutorialStrings[14];
                                    activeMenu = 9;
                                }
                            } else levelDescText.Printout(DB.levelDB[currentMap].whichLevel[whichSlotSelected].description);
                            // Only here does the battle button return to y 0, the state both
                            // battle button checks require.
                            Vector3 battlePosition = battleButton.position;
                            battlePosition.y = 0;
                            battleButton.position = battlePosition;
                        } else {
                            // Locked levels leave the battle button at y 8, so no battle can start
                            // from them.
                            levelNameText.Printout("???");
                            levelDescText.Printout("You have not reached this location yet.");
                        }
                    }
                }
            }
        }

        //on release, start the battle if the battle button is still under the finger
        if (touchReleaseCheck == 0) {
            // The release re-arms touchState so the next press is handled.
            touchState = 0;
            // litSword is lit only by pressing on the battle button. The battle starts only if the
            // release point still hits that button, so dragging off it cancels.
            if (litSword.enabled) {
                litSword.enabled = false;
                tempRay = cameraLens.ScreenPointToRay(tapPosition);
                if (Physics.Raycast(tempRay, out tempHit, 100, upgradeMask) && !avoidDoubleTap && battleButton.position.y == 0) {
                    // The effect is placed 2 units lower in z than the selection marker, before
                    // the marker is moved away to y 5.
                    battleStartEffect.position = select.position - new Vector3(0, 0, 2);
                    battleStartAnim.Play();
                    Vector3 selectPosition = select.position;
                    selectPosition.y = 5;
                    select.position = selectPosition;
                    audioFade = true;
                    sounds[6].Play();
                    avoidDoubleTap = true;
                    yield return new WaitForSeconds(1.2f);
                    // Progress is saved first, then the chosen map and level are stored in DB
                    // before scene index 3 is loaded.
                    DB.save();
                    wiperAnim.Play("enter");
                    yield return new WaitForSeconds(0.4f);
                    DB.currentMap = currentMap;
                    DB.whichLevel = whichSlotSelected;
                    DB.transferLevel = 2;
                    Application.LoadLevel(3);
                }
            }
        }
    }

    //touch handling for the party screen: leaving the screen and moving characters between party and reserves
    public IEnumerator PartyTouchControls() {
        // Input reading and once-per-press gating work as in the map routine.
        touchReleaseCheck = 0;
        totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
        fakeTap = false;

        //treat the mouse as a single finger
        if (Input.GetMouseButton(0) && totalTouches == 0 || Input.GetMouseButtonUp(0) && totalTouches == 0) {
            fakeTap = true;
            totalTouches = 1;
            theFingerId = 0;
            tapPosition = Input.mousePosition;
            if (Input.GetMouseButtonUp(0)) touchReleaseCheck = 0; else touchReleaseCheck = 1;
        }

        if (totalTouches != 0) {
            if (!fakeTap) {
                touch = Input.GetTouch(0);
                touchReleaseCheck = 1;
                tapPosition = touch.position;
            }

            if (touchState == 0) {
                touchState = -1;
                tempRay = cameraLens.ScreenPointToRay(tapPosition);

                if (Physics.Raycast(tempRay, out tempHit, 100, exitMask) && !avoidDoubleTap) {
                    //leave the party screen
                    tempTransform = tempHit.transform;
                    tempAnimation = tempTransform.GetComponent<Animation>();
                    tempAnimation.Stop();
                    tempAnimation.Play();
                    avoidDoubleTap = true;
                    sounds[3].Play();
                    yield return new WaitForSeconds(0.06f);
                    wiperAnim.Play("enter");
                    yield return new WaitForSeconds(0.22f);
                    avoidDoubleTap = false;
                    activeMenu = 0;
                    Vector3 cameraPosition = cameraTransform.position;
                    cameraPosition.x = -20;
                    cameraTransform.position = cameraPosition;
                    wiperAnim.Play("exit");
                } else if (Physics.Raycast(tempRay, out tempHit, 100, partyMask) && !avoidDoubleTap) {
                    //move a party member into the first free reserve slot, the leader only if someone can take his place
                    sounds[3].Play();
                    tempTransform = tempHit.transform;
                    // The leader, PartyButton1, can be moved out only if party[1] holds someone to
                    // take over slot 0; any other button passes this check.
                    if (tempTransform.name == "PartyButton1" && DB.party[1] != -1 || tempTransform.name != "PartyButton1") {
                        // The first reserve holding -1 receives the character; if none is free,
                        // the tap only plays the sound.
                        for (int i = 0; i < DB.reserves.Length; i++) {
                            if (DB.reserves[i] == -1) {
                                // The party stays packed toward slot 0: members after the removed
                                // one shift up and slot 3 becomes -1. For example, party A,B,C,-1
                                // and tapping PartyButton1 puts A in the reserve and leaves
                                // B,C,-1,-1.
                                if (tempTransform.name == "PartyButton1") {
                                    DB.reserves[i] = DB.party[0];
                                    DB.party[0] = DB.party[1];
                                    DB.party[1] = DB.party[2];
                                    DB.party[2] = DB.party[3];
                                    DB.party[3] = -1;
                                } else if (tempTransform.name == "PartyButton2") {
                                    DB.reserves[i] = DB.party[1];
                                    DB.party[1] = DB.party[2];
                                    DB.party[2] = DB.party[3];
                                    DB.party[3] = -1;
                                } else if (tempTransform.name == "PartyButton3") {
                                    DB.reserves[i] = DB.party[2];
                                    DB.party[2] = DB.party[3];
                                    DB.party[3] = -1;
                                } else if (tempTransform.name == "PartyButton4") {
                                    DB.reserves[i] = DB.party[3];
                                    DB.party[3] = -1;
                                }
                                UpdateInventory();
                                UpdatePartyPortraits();
                                // Setting i to the array length ends the loop, so only one reserve
                                // slot is filled.
                                i = DB.reserves.Length;
                            }
                        }
                    }
                } else if (Physics.Raycast(tempRay, out tempHit, 100, itemMask) && !avoidDoubleTap) {
                    //move a reserve into the first free party slot
                    sounds[3].Play();
                    tempTransform = tempHit.transform;
                    // The tapped reserve is found by comparing its renderer with keepIcons, which
                    // are indexed like DB.reserves.
                    tempRenderer = tempTransform.gameObject.renderer;
                    for (int i = 0; i < DB.reserves.Length; i++) {
                        if (tempRenderer == keepIcons[i]) whichSlotSelected = i;
                    }
                    // The search starts at slot 1 because slot 0 is the leader.
                    for (int i = 1; i < 4; i++) {
                        if (DB.party[i] == -1) {
                            DB.party[i] = DB.reserves[whichSlotSelected];
                            DB.reserves[whichSlotSelected] = -1;
                            //close the gap in the reserves
                            for (; whichSlotSelected + 1 < DB.reserves.Length; whichSlotSelected++) {
                                // Later reserves shift down by one to close the gap. For example,
                                // reserves X,Y,Z,-1 with Y moved into the party become X,Z,-1,-1,
                                // and whichSlotSelected is left at the last index.
                                DB.reserves[whichSlotSelected] = DB.reserves[whichSlotSelected + 1];
                            }
                            DB.reserves[DB.reserves.Length - 1] = -1;
                            // i = 5 ends the party search once the first free slot is filled.
                            i = 5;
                            UpdateInventory();
                            UpdatePartyPortraits();
                        }
                    }
                }
            }
        }

        // A release triggers no action on this screen; it only re-arms touchState.
        if (touchReleaseCheck == 0) touchState = 0;
    }
}
