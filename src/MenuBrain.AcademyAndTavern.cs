/*
 * Two per-frame input coroutines drive the academy and tavern pages, and they share the class's
 * touch latch (touchState, touchReleaseCheck), the avoidDoubleTap guard, selectedPlayer and the
 * temporary raycast fields. Each call reads one tap. A held or released mouse button with no
 * touches counts as a tap at the mouse position, and otherwise the first touch is used. The tap is
 * then raycast against layer masks in a fixed order, and the first mask that matches decides the
 * action. Party and roster changes are written to DB and followed by UpdateInventory so the page
 * shows them.
 */
using UnityEngine;
using System.Collections;

public partial class MenuBrain : MonoBehaviour {
/// <summary>
/// Handles one frame of input for the academy page (activeMenu 3): returning to the main menu,
/// choosing a party member, and picking skills. A touch acts only on the frame its state goes from 0 to -1.
/// Later frames do nothing until release sets touchState back to 0.
/// </summary>
public  IEnumerator  AcademyTouchControls (){
		// Starts at 0 so that a frame with no input clears the latch at the end of the call.
		touchReleaseCheck = 0;
		totalTouches = Mathf.Clamp( Input.touchCount, 0, 5 );
		fakeTap = false;
		// && binds tighter than ||, so this means (held with no touches) or (released with no
		// touches). On the release frame touchReleaseCheck stays 0, so a click can still act once
		// and the latch clears in the same call.
		if( Input.GetMouseButton(0) && totalTouches == 0 || Input.GetMouseButtonUp(0) && totalTouches == 0 )
		{
			fakeTap = true;
			totalTouches = 1;
			theFingerId = 0;
			tapPosition = Input.mousePosition;
			if( Input.GetMouseButtonUp(0) ) touchReleaseCheck = 0; else touchReleaseCheck = 1;
		}
		
		int i = 0;
		if( totalTouches > 0 )
		{
			if( !fakeTap )
			{
				// i is 0 here, so only the first touch is read and any extra fingers are ignored.
				touch = Input.GetTouch( i );
				touchReleaseCheck = 1;
				tapPosition = touch.position;
			}			
			// touchState 0 means this press has not acted yet. Setting -1 (or 10 below) blocks
			// further action until a release resets it.
			if( touchState == 0 )
			{
				touchState = -1;
				contactPosition = tapPosition;
				tempRay = cameraLens.ScreenPointToRay( tapPosition );
				if( Physics.Raycast( tempRay, out tempHit, 100, exitMask ) && !avoidDoubleTap )
				{	
					touchState = -1;
					tempTransform = tempHit.transform;
					tempAnimation = tempTransform.GetComponent(typeof(Animation)) as Animation;
					tempAnimation.Stop();
					tempAnimation.Play();
					avoidDoubleTap = true;
					sounds[3].Play();
					// While these waits run, avoidDoubleTap stays true, so every branch in this
					// method ignores taps until it is cleared.
					yield return new WaitForSeconds(0.06f);
					wiperAnim.Play("enter");
					yield return new WaitForSeconds(0.22f);
					avoidDoubleTap = false;
					activeMenu = 0;
					// The camera jump and the switch to activeMenu 0 happen between the wiper's
					// "enter" and "exit" clips, so the wiper plays over the change.
					cameraTransform.position = new Vector3( -20, cameraTransform.position.y,cameraTransform.position.z  );
					wiperAnim.Play("exit");
				}
				else if( Physics.Raycast( tempRay, out tempHit, 100, partyMask ) && upgradeWindow.position.y != 0 && !avoidDoubleTap )
				{
					touchState = 10;
					tempValue = -1;
					tempTransform = tempHit.transform;
					// Slot 0 is accepted without a check, but slots 1–3 need a DB.party entry
					// other than -1. A tap on an empty slot leaves tempValue at -1, so nothing
					// changes.
					if( tempTransform == portraitButtons2[0] )
					{	
						selectedPlayer = DB.party[0];
						tempValue = 0;
					}
					else if( tempTransform == portraitButtons2[1] && DB.party[1] != -1 )
					{	
						selectedPlayer = DB.party[1];
						tempValue = 0;
					}
					else if( tempTransform == portraitButtons2[2] && DB.party[2] != -1 )
					{	
						selectedPlayer = DB.party[2];
						tempValue = 0;
					}
					else if( tempTransform == portraitButtons2[3] && DB.party[3] != -1 )
					{	
						selectedPlayer = DB.party[3];
						tempValue = 0;
					}
					if( tempValue == 0 )
					{
						partySelect.position = tempTransform.position;
						partySelectAnim.Stop();
						partySelectAnim.Play();
						sounds[3].Play();
						select.position = new Vector3( select.position.x, 5, select.position.z );
						clearDescriptionBox();
						UpdateInventory();
						// Every model is moved to y 5, then only the selected one to y -0.66, so
						// exactly one model sits at the display height.
						for( i = 0; i < characterSheetModels.Length; i++ ) characterSheetModels[i].position = new Vector3( characterSheetModels[i].position.x, 5, characterSheetModels[i].position.z );
						
						characterSheetModels[selectedPlayer].position = new Vector3( characterSheetModels[selectedPlayer].position.x, -0.66f, characterSheetModels[selectedPlayer].position.z );
						// characterClass is 1-based, so class 1 reads powerDB[0].
						classText.Printout( DB.partyDB[selectedPlayer].playerName + " - Level " + DB.partyDB[selectedPlayer].level + " " + DB.powerDB[DB.partyDB[selectedPlayer].characterClass - 1].whichClass );
						updateWeapons();
					}
				}
				else if( Physics.Raycast( tempRay, out tempHit, 100, itemMask ) && !avoidDoubleTap )
				{
					sounds[3].Play();
					tempTransform = tempHit.transform;
					tempRenderer = tempTransform.gameObject.renderer;
					select.position = tempTransform.position;
					selectAnim.Stop();
					selectAnim.Play();
					// If no icon matches, whichSlotSelected keeps its previous value.
					for( i = 0; i < 12; i++ ) if( tempRenderer == skillIcons[i] ) whichSlotSelected = i;
					clearDescriptionBox();
					// A disabled icon is treated as a locked power, so it shows the level message
					// and changes no data.
					if( tempRenderer.enabled )
					{
						skillNameText.Printout(DB.powerDB[DB.partyDB[selectedPlayer].characterClass - 1].whichPower[whichSlotSelected].powerName);
						// A cooldown above 0 adds "(N sec cooldown)", for example "(5 sec
						// cooldown)". Zero or less adds "(Passive)".
						if( DB.powerDB[DB.partyDB[selectedPlayer].characterClass - 1].whichPower[whichSlotSelected].cooldown > 0 )
							skillDescText.Printout(DB.powerDB[DB.partyDB[selectedPlayer].characterClass - 1].whichPower[whichSlotSelected].description + "  (" + DB.powerDB[DB.partyDB[selectedPlayer].characterClass - 1].whichPower[whichSlotSelected].cooldown + " sec cooldown)");
						else
							skillDescText.Printout(DB.powerDB[DB.partyDB[selectedPlayer].characterClass - 1].whichPower[whichSlotSelected].description + "  (Passive)" );
						// Icons work in pairs that pick one of two values: 1/2 set abilities[1] to
						// 2 or 3, 3/4 set passives[0] to 1 or -1, 5/6 set abilities[2] to 4 or 5,
						// 7/8 set passives[1], and 10/11 set passives[3]. Icons 0 and 9 change
						// nothing here.
						if( tempRenderer == skillIcons[1] ) DB.partyDB[selectedPlayer].abilities[1] = 2;
						else if( tempRenderer == skillIcons[2] ) DB.partyDB[selectedPlayer].abilities[1] = 3;
						else if( tempRenderer == skillIcons[3] ) DB.partyDB[selectedPlayer].passives[0] = 1;
						else if( tempRenderer == skillIcons[4] ) DB.partyDB[selectedPlayer].passives[0] = -1;
						else if( tempRenderer == skillIcons[5] ) DB.partyDB[selectedPlayer].abilities[2] = 4;
						else if( tempRenderer == skillIcons[6] ) DB.partyDB[selectedPlayer].abilities[2] = 5;
						else if( tempRenderer == skillIcons[7] ) DB.partyDB[selectedPlayer].passives[1] = 1;
						else if( tempRenderer == skillIcons[8] ) DB.partyDB[selectedPlayer].passives[1] = -1;
						else if( tempRenderer == skillIcons[10] ) DB.partyDB[selectedPlayer].passives[3] = 1;
						else if( tempRenderer == skillIcons[11] ) DB.partyDB[selectedPlayer].passives[3] = -1;
						UpdateInventory();
					}
					else
					{
						skillNameText.Printout("???");
						skillDescText.Printout("You must be higher level to unlock this power.");
					}
				}
			}			
		}

		// The latch resets only when there is no touch and the mouse is not held.
		if( touchReleaseCheck == 0 ) touchState = 0;
		yield return null;
	}
	/// <summary>
	/// Handles one frame of input for the tavern page (activeMenu 4). It uses the same press and
	/// release scheme as AcademyTouchControls, and it also animates the gold counter.
	/// </summary>
	public  IEnumerator  TavernTouchControls (){
		touchReleaseCheck = 0;
		totalTouches = Mathf.Clamp( Input.touchCount, 0, 5 );
		fakeTap = false;
		if( Input.GetMouseButton(0) && totalTouches == 0 || Input.GetMouseButtonUp(0) && totalTouches == 0 )
		{
			fakeTap = true;
			totalTouches = 1;
			theFingerId = 0;
			tapPosition = Input.mousePosition;
			if( Input.GetMouseButtonUp(0) ) touchReleaseCheck = 0; else touchReleaseCheck = 1;
		}
		
		int i = 0;
		if( totalTouches > 0 )
		{
			if( !fakeTap )
			{
				touch = Input.GetTouch( i );
				touchReleaseCheck = 1;
				tapPosition = touch.position;
			}			
			if( touchState == 0 )
			{
				touchState = -1;
				contactPosition = tapPosition;
				tempRay = cameraLens.ScreenPointToRay( tapPosition );
				// The hire confirmation is open when hireScreen is at y 0. While it is open, the
				// exit and roster branches are skipped.
				if( Physics.Raycast( tempRay, out tempHit, 100, exitMask ) && !avoidDoubleTap && hireScreen.position.y != 0 )
				{	
					touchState = -1;
					tempTransform = tempHit.transform;
					tempAnimation = tempTransform.GetComponent(typeof(Animation)) as Animation;
					tempAnimation.Stop();
					tempAnimation.Play();
					avoidDoubleTap = true;
					sounds[3].Play();
					yield return new WaitForSeconds(0.06f);
				
					wiperAnim.Play("enter");
					yield return new WaitForSeconds(0.22f);
				
					avoidDoubleTap = false;
					activeMenu = 0;
					cameraTransform.position = new Vector3( -20, cameraTransform.position.y, cameraTransform.position.z );
					wiperAnim.Play("exit");
				}
				else if( Physics.Raycast( tempRay, out tempHit, 100, partyMask ) && !avoidDoubleTap && hireScreen.position.y != 0 )
				{
					tempTransform = tempHit.transform;
					// The arrows and the hire button take their Animation from the parent, and
					// each one plays its own named clip on it.
					tempAnimation = tempTransform.parent.GetComponent(typeof(Animation)) as Animation;
					if( tempTransform.name == "leftArrow" )
					{
						tempAnimation.Stop();
						tempAnimation.Play("idle");
						sounds[3].Play();
						// selectedPlayer -1 means there is no candidate, so the roster is not
						// cycled.
						if( selectedPlayer != -1 )
						{	
							tempValue = -1;
							// Steps backward and wraps from -1 to the last index until it finds an
							// entry that is available and not recruited. With 8 entries and
							// selectedPlayer 0, the next index checked is 7.
							while( tempValue == -1 )
							{
								selectedPlayer--;
								if( selectedPlayer == -1 ) selectedPlayer = DB.partyDB.Length-1;
								if( !DB.partyDB[selectedPlayer].recruited && DB.partyDB[selectedPlayer].available ) tempValue = 0;
							}						
						}
						UpdateInventory();
					}
					else if( tempTransform.name == "rightArrow" )
					{
						tempAnimation.Stop();
						tempAnimation.Play("right");
						sounds[3].Play();
						if( selectedPlayer != -1 )
						{
							tempValue = -1;
							while( tempValue == -1 )
							{
								// Same search forward, wrapping from the last index back to 0.
								selectedPlayer++;
								if( selectedPlayer == DB.partyDB.Length ) selectedPlayer = 0;
								if( !DB.partyDB[selectedPlayer].recruited && DB.partyDB[selectedPlayer].available ) tempValue = 0;
							}						
						}
						UpdateInventory();
					}
					else if( tempTransform.name == "hireButton" )
					{
						tempAnimation.Stop();
						tempAnimation.Play("hire");
						// The cost is level × 10, so a level 3 candidate costs 30 gold. If gold is
						// short or there is no candidate, sounds[5] plays instead.
						if( selectedPlayer != -1 && DB.gold >= DB.partyDB[selectedPlayer].level * 10 )
						{
							sounds[3].Play();
							avoidDoubleTap = true;
							yield return new WaitForSeconds(0.2f);
							avoidDoubleTap = false;
							hireScreen.position = new Vector3( hireScreen.position.x, 0, hireScreen.position.z );
							hireScreenAnim.Play("enter");
							// Shows current gold on the first line and the cost on the second.
							hireScreenText.text = DB.gold + "\n" + DB.partyDB[selectedPlayer].level * 10;
						}
						else
						{
							sounds[5].Play();
						}
					}
				}
				else if( Physics.Raycast( tempRay, out tempHit, 100, okayMask ) && !avoidDoubleTap )
				{
					// This branch does not check hireScreen. It pays for and recruits whichever
					// candidate is in selectedPlayer.
					avoidDoubleTap = true;
					sounds[4].Play();
					hireScreenAnim.Play("okay");
					yield return new WaitForSeconds(0.2f);					
					avoidDoubleTap = false;
					hireScreen.position = new Vector3( hireScreen.position.x, 7, hireScreen.position.z );						
					DB.gold -= DB.partyDB[selectedPlayer].level * 10;
					DB.partyDB[selectedPlayer].recruited = true;
					bool addedToParty = false;
					// Fills the first empty party slot among 1–3, so slot 0 is never replaced.
					// Setting i to 4 ends the loop after one placement.
					for( i = 1; i < 4; i++ ) if( DB.party[i] == -1 )
					{						
						DB.party[i] = selectedPlayer;
						i = 4;
						addedToParty = true;						
					}
					// If all three slots are taken, the recruit goes to the first reserve entry
					// that holds -1.
					if( !addedToParty ) for( i = 0; i < DB.reserves.Length; i++ ) if( DB.reserves[i] == -1 ) 
					{
						DB.reserves[i] = selectedPlayer;
						i = DB.reserves.Length;
					}
					
					// Called after the roster changes, before the inventory refresh.
					InitialPartySelection();
					UpdateInventory();
				}
				else if( Physics.Raycast( tempRay, out tempHit, 100, cancelMask ) && !avoidDoubleTap )
				{										
					avoidDoubleTap = true;
					sounds[3].Play();
					hireScreenAnim.Play("cancel");
					yield return new WaitForSeconds(0.2f);
					avoidDoubleTap = false;
					hireScreen.position = new Vector3( hireScreen.position.x, 7, hireScreen.position.z );
				}					
			}
		}
			
		if( touchReleaseCheck == 0 ) touchState = 0;
		
		// The shown gold moves toward DB.gold at 100 per second and is clamped so it never
		// overshoots. Spending 30 gold takes about 0.3 s.
		if( DB.gold > displayGold )
		{
			displayGold += Time.deltaTime * 100;
			if( displayGold > DB.gold ) displayGold = DB.gold;
		}
		else if( DB.gold < displayGold )
		{
			displayGold -= Time.deltaTime * 100;
			if( displayGold < DB.gold ) displayGold = DB.gold;
		}
		// Rounded to a whole number for display.
		goldText3.text = Mathf.RoundToInt(displayGold) + "";		
		yield return null;
	}
}
