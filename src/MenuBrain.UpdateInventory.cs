/*
 * Refreshes the widgets of whichever menu `activeMenu` selects, reading the shared `DB` tables and
 * the party member at `selectedPlayer`. Menu 1 draws the equip grid and power and armor totals, 2
 * the inventory and merchant grids, 3 the level-gated skill tree, 4 the recruit sheet, 5 rebuilds
 * the level map from prefabs, and 8 the reserve roster; any other value changes nothing. Callers
 * must set `activeMenu`, `selectedPlayer`, `pickedUpSlot` and `currentMap` before calling. The map
 * branch keeps its spawned objects in `mapIcons` and `mapJunk` so the next call can destroy them,
 * and every branch reuses the member scratch fields `tempTransform`, `tempTransform2` and
 * `tempGO`.
 */
using UnityEngine;

public partial class MenuBrain : MonoBehaviour {
	/// <summary>
	/// Rebuilds the active menu's widgets from the current data on each call, so it can be called
	/// again after any change to inventory, gear, level or map progress.
	/// </summary>
	public virtual  void  UpdateInventory (){
		// Equip screen: icons 0-19 show the shared inventory, icons 20-23 show the selected
		// member's four gear slots, and a red square marks inventory items that member's class
		// cannot use.
		if(activeMenu == 1){
			equipArrows[0].enabled = false;
			equipArrows[1].enabled = false;
			equipArrows[2].enabled = false;
			equipArrows[3].enabled = false;
			// An inventory value of -1 is an empty slot, and `pickedUpSlot` hides the icon of the
			// item currently being dragged. In either case the slot's red square is moved to y 5
			// and z -1.305465, the same position used for usable items.
			for(int x = 0; x < 20; x++){
				if(DB.inventory[x] == -1 || pickedUpSlot == x){
					inventoryIcons[x].enabled = false;
					redSquares[x].position = new Vector3(redSquares[x].position.x, 5, redSquares[x].position.z);
					redSquares[x].position = new Vector3(redSquares[x].position.x, redSquares[x].position.y, -1.305465f);
				}
				else{
					inventoryIcons[x].enabled = true;
					// The item's `icon` string is a Resources path, and the loaded asset is cast
					// to `Texture` for the icon's material.
					inventoryIcons[x].material.mainTexture = (Texture)Resources.Load(DB.itemDB[DB.inventory[x]].icon);
					// `characterClass` is 1-based while `usableBy` is 0-based, so class 1 reads
					// `usableBy[0]`. An unusable item gets its red square moved onto the icon's
					// own position.
					if(!DB.itemDB[DB.inventory[x]].usableBy[DB.partyDB[selectedPlayer].characterClass-1]){
						tempTransform = inventoryIcons[x].gameObject.GetComponent<Transform>();
						redSquares[x].position = tempTransform.position;
					}
					else{
						redSquares[x].position = new Vector3(redSquares[x].position.x, 5, redSquares[x].position.z);
						redSquares[x].position = new Vector3(redSquares[x].position.x, redSquares[x].position.y, -1.305465f);
					}
				}
			}
			// Gear slot y is drawn by icon y+20, so a `pickedUpSlot` of 20-23 refers to a gear
			// slot being dragged rather than to an inventory slot.
			for(int y = 0; y < 4; y++){
				if(DB.partyDB[selectedPlayer].gear[y] == -1 || pickedUpSlot == y+20){
					inventoryIcons[y+20].enabled = false;
				}
				else{
					inventoryIcons[y+20].enabled = true;
					inventoryIcons[y+20].material.mainTexture = (Texture)Resources.Load(DB.itemDB[DB.partyDB[selectedPlayer].gear[y]].icon);
				}
			}
			int a = 0;
			// Class 1 sums scaled level and base power, divides by 5, then adds the weapon and
			// bonus. For example, powerScale 2, level 10 and power 5 give (20+5)/5 = 5, and the
			// int cast drops any fraction.
			if(DB.partyDB[selectedPlayer].characterClass == 1){
				a = (int)((DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].powerScale*DB.partyDB[selectedPlayer].level + DB.partyDB[selectedPlayer].power)/5);
				a += DB.itemDB[DB.partyDB[selectedPlayer].gear[0]].power;
				a += calculatePowerBonus();
				// Concatenating with "" turns the int into the label string.
				powerText.text = "" + a;
				
			}
			else{
				// Every other class skips the division: base power, plus weapon power, plus bonus,
				// plus powerScale times level. For example, power 5, weapon 3, bonus 0, powerScale
				// 2 and level 10 give 28.
				a = DB.partyDB[selectedPlayer].power;
				a += DB.itemDB[DB.partyDB[selectedPlayer].gear[0]].power;
				a += calculatePowerBonus();
				a = (int)(a + DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].powerScale*DB.partyDB[selectedPlayer].level);
				powerText.text = "" + a;
			}
			// Armor works the same way for every class: defense, plus the `power` of the item in
			// gear slot 1 when that slot is not -1, plus the armor bonus, plus defenseScale times
			// level. For example, 4 + 2 + 0 + 1.5*10 gives 21.
			a = DB.partyDB[selectedPlayer].defense;
			if(DB.partyDB[selectedPlayer].gear[1] != -1) a += DB.itemDB[DB.partyDB[selectedPlayer].gear[1]].power;
			a += calculateArmorBonus();
			a = (int)(a + DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].defenseScale*DB.partyDB[selectedPlayer].level);
			armorText.text = "" + a;
		}
		else if(activeMenu == 2){
			// Merchant screen: icons 0-19 mirror the inventory and icons 20-27 mirror the 8
			// merchant slots, so a `pickedUpSlot` of 20-27 hides a merchant item.
			for(int x = 0; x < 20; x++){
				if(DB.inventory[x] == -1 || pickedUpSlot == x){
					inventoryIcons2[x].enabled = false;
				}
				else{
					inventoryIcons2[x].enabled = true;
					inventoryIcons2[x].material.mainTexture = (Texture)Resources.Load(DB.itemDB[DB.inventory[x]].icon);
				}
			}
			for(int y = 0; y < 8; y++){
				if(DB.merchant[y] == -1 || pickedUpSlot == y+20){
					inventoryIcons2[y+20].enabled = false;
				}
				else{
					inventoryIcons2[y+20].enabled = true;
					inventoryIcons2[y+20].material.mainTexture = (Texture)Resources.Load(DB.itemDB[DB.merchant[y]].icon);
				}
			}
		}
		else if(activeMenu == 3){
			// Skill tree: every line, stick, icon and greyout is first reset to hidden or to y 5,
			// because the level checks below only ever turn pieces on.
			for(int x = 0; x < 6; x++){
				litLines[x].enabled = false;
			}
			for(int x = 0; x < 5; x++){
				litSticks[x].position = new Vector3(litSticks[x].position.x, 5, litSticks[x].position.z);
			}
			for(int x = 0; x < 12; x++){
				skillIcons[x].enabled = false;
			}
			for(int x = 0; x < 10; x++){
				skillGreyouts[x].position = new Vector3(skillGreyouts[x].position.x, 5, skillGreyouts[x].position.z);
			}
			// Power 0 of the class is shown at any level.
			skillIcons[0].enabled = true;
			skillIcons[0].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[0].icon);
			// Levels 5, 10, 15, 20 and 30 each unlock a pair of icons and one pair choice, read
			// from the listed slot. The first tested value puts greyout k at y 0 and stick k at
			// -0.56, the second puts greyout k at -0.97 and stick k at 0, and any other value puts
			// greyout k at 0 and greyout k+5 at -0.97, leaving the stick at its reset y.
			if(DB.partyDB[selectedPlayer].level >= 5){
				litLines[0].enabled = true;
				skillIcons[1].enabled = true;
				skillIcons[1].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[1].icon);
				skillIcons[2].enabled = true;
				skillIcons[2].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[2].icon);
				// The level 5 pair is decided by `abilities[1]`, tested against 3 and then 2.
				if(DB.partyDB[selectedPlayer].abilities[1] == 3){
					skillGreyouts[0].position = new Vector3(skillGreyouts[0].position.x, 0, skillGreyouts[0].position.z);
					litSticks[0].position = new Vector3(litSticks[0].position.x, -0.56f, litSticks[0].position.z);
				}
				else if(DB.partyDB[selectedPlayer].abilities[1] == 2){
					skillGreyouts[0].position = new Vector3(skillGreyouts[0].position.x, -0.97f, skillGreyouts[0].position.z);
					litSticks[0].position = new Vector3(litSticks[0].position.x, 0, litSticks[0].position.z);
				}
				else{
					skillGreyouts[0].position = new Vector3(skillGreyouts[0].position.x, 0, skillGreyouts[0].position.z);
					skillGreyouts[5].position = new Vector3(skillGreyouts[5].position.x, -0.97f, skillGreyouts[5].position.z);
				}
			}
			if(DB.partyDB[selectedPlayer].level >= 10){
				litLines[1].enabled = true;
				skillIcons[3].enabled = true;
				skillIcons[3].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[3].icon);
				skillIcons[4].enabled = true;
				skillIcons[4].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[4].icon);
				// The level 10 pair is decided by `passives[0]`, tested against -1 and then 1.
				if(DB.partyDB[selectedPlayer].passives[0] == -1){
					skillGreyouts[1].position = new Vector3(skillGreyouts[1].position.x, 0, skillGreyouts[1].position.z);
					litSticks[1].position = new Vector3(litSticks[1].position.x, -0.56f, litSticks[1].position.z);
				}
				else if(DB.partyDB[selectedPlayer].passives[0] == 1){
					skillGreyouts[1].position = new Vector3(skillGreyouts[1].position.x, -0.97f, skillGreyouts[1].position.z);
					litSticks[1].position = new Vector3(litSticks[1].position.x, 0, litSticks[1].position.z);
				}
				else{
					skillGreyouts[1].position = new Vector3(skillGreyouts[1].position.x, 0, skillGreyouts[1].position.z);
					skillGreyouts[6].position = new Vector3(skillGreyouts[6].position.x, -0.97f, skillGreyouts[6].position.z);
				}
			}
			if(DB.partyDB[selectedPlayer].level >= 15){
				litLines[2].enabled = true;
				skillIcons[5].enabled = true;
				skillIcons[5].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[5].icon);
				skillIcons[6].enabled = true;
				skillIcons[6].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[6].icon);
				// The level 15 pair is decided by `abilities[2]`, tested against 5 and then 4.
				if(DB.partyDB[selectedPlayer].abilities[2] == 5){
					skillGreyouts[2].position = new Vector3(skillGreyouts[2].position.x, 0, skillGreyouts[2].position.z);
					litSticks[2].position = new Vector3(litSticks[2].position.x, -0.56f, litSticks[2].position.z);
				}
				else if(DB.partyDB[selectedPlayer].abilities[2] == 4){
					skillGreyouts[2].position = new Vector3(skillGreyouts[2].position.x, -0.97f, skillGreyouts[2].position.z);
					litSticks[2].position = new Vector3(litSticks[2].position.x, 0, litSticks[2].position.z);
				}
				else{
					skillGreyouts[2].position = new Vector3(skillGreyouts[2].position.x, 0, skillGreyouts[2].position.z);
					skillGreyouts[7].position = new Vector3(skillGreyouts[7].position.x, -0.97f, skillGreyouts[7].position.z);
				}
			}
			if(DB.partyDB[selectedPlayer].level >= 20){
				litLines[3].enabled = true;
				skillIcons[7].enabled = true;
				skillIcons[7].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[7].icon);
				skillIcons[8].enabled = true;
				skillIcons[8].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[8].icon);
				// The level 20 pair is decided by `passives[1]`, tested against -1 and then 1.
				if(DB.partyDB[selectedPlayer].passives[1] == -1){
					skillGreyouts[3].position = new Vector3(skillGreyouts[3].position.x, 0, skillGreyouts[3].position.z);
					litSticks[3].position = new Vector3(litSticks[3].position.x, -0.56f, litSticks[3].position.z);
				}
				else if(DB.partyDB[selectedPlayer].passives[1] == 1){
					skillGreyouts[3].position = new Vector3(skillGreyouts[3].position.x, -0.97f, skillGreyouts[3].position.z);
					litSticks[3].position = new Vector3(litSticks[3].position.x, 0, litSticks[3].position.z);
				}
				else{
					skillGreyouts[3].position = new Vector3(skillGreyouts[3].position.x, 0, skillGreyouts[3].position.z);
					skillGreyouts[8].position = new Vector3(skillGreyouts[8].position.x, -0.97f, skillGreyouts[8].position.z);
				}
			}
			// Level 25 unlocks a single icon, 9, with no choice, so no greyout or stick moves.
			if(DB.partyDB[selectedPlayer].level >= 25){
				litLines[4].enabled = true;
				skillIcons[9].enabled = true;
				skillIcons[9].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[9].icon);
			}
			if(DB.partyDB[selectedPlayer].level >= 30){
				litLines[5].enabled = true;
				skillIcons[10].enabled = true;
				skillIcons[10].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[10].icon);
				skillIcons[11].enabled = true;
				skillIcons[11].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichPower[11].icon);
				// The level 30 pair is decided by `passives[3]`, tested against -1 and then 1, and
				// uses greyouts 4 and 9 and stick 4.
				if(DB.partyDB[selectedPlayer].passives[3] == -1){
					skillGreyouts[4].position = new Vector3(skillGreyouts[4].position.x, 0, skillGreyouts[4].position.z);
					litSticks[4].position = new Vector3(litSticks[4].position.x, -0.56f, litSticks[4].position.z);
				}
				else if(DB.partyDB[selectedPlayer].passives[3] == 1){
					skillGreyouts[4].position = new Vector3(skillGreyouts[4].position.x, -0.97f, skillGreyouts[4].position.z);
					litSticks[4].position = new Vector3(litSticks[4].position.x, 0, litSticks[4].position.z);
				}
				else{
					skillGreyouts[4].position = new Vector3(skillGreyouts[4].position.x, 0, skillGreyouts[4].position.z);
					skillGreyouts[9].position = new Vector3(skillGreyouts[9].position.x, -0.97f, skillGreyouts[9].position.z);
				}
			}
		}
		else if(activeMenu == 4){
			// Recruit screen: a `selectedPlayer` of -1 means there is no recruit to show.
			// Otherwise each of the four gear slots is drawn, or hidden when it is -1.
			if(selectedPlayer != -1){
				for(int o = 0; o < 4; o++){
					if(DB.partyDB[selectedPlayer].gear[o] == -1) recruitGearIcons[o].enabled = false;
					else{
						recruitGearIcons[o].enabled = true;
						recruitGearIcons[o].material.mainTexture = (Texture)Resources.Load(DB.itemDB[DB.partyDB[selectedPlayer].gear[o]].icon);
					}
				}
				recruitCoinIcon.enabled = true;
				recruitNameSmall.text = DB.partyDB[selectedPlayer].playerName;
				// `Printout` is used for the large texts, while `recruitNameSmall` is assigned
				// directly.
				recruitNameText.Printout(DB.partyDB[selectedPlayer].playerName);
				recruitDescText.Printout(DB.partyDB[selectedPlayer].description);
				recruitClassText.Printout(DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichClass + " Lv. " + DB.partyDB[selectedPlayer].level);
				// The price is the level times 10, so a level 7 recruit shows ": 70".
				recruitPriceText.Printout(": " + DB.partyDB[selectedPlayer].level*10);
				int powerBuffer = 0;
				int armorBuffer = 0;
				// Same power and armor formulas as the equip screen, written to the second set of
				// labels.
				if(DB.partyDB[selectedPlayer].characterClass == 1){
					powerBuffer = (int)((DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].powerScale*DB.partyDB[selectedPlayer].level + DB.partyDB[selectedPlayer].power)/5);
					powerBuffer += DB.itemDB[DB.partyDB[selectedPlayer].gear[0]].power;
					powerBuffer += calculatePowerBonus();
					powerText2.text = "" + powerBuffer;
				}
				else{
					powerBuffer = DB.partyDB[selectedPlayer].power;
					powerBuffer += DB.itemDB[DB.partyDB[selectedPlayer].gear[0]].power;
					powerBuffer += calculatePowerBonus();
					powerBuffer = (int)(powerBuffer + DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].powerScale*DB.partyDB[selectedPlayer].level);
					powerText2.text = "" + powerBuffer;
				}
				armorBuffer = DB.partyDB[selectedPlayer].defense;
				if(DB.partyDB[selectedPlayer].gear[1] != -1) armorBuffer += DB.itemDB[DB.partyDB[selectedPlayer].gear[1]].power;
				armorBuffer += calculateArmorBonus();
				armorBuffer = (int)(armorBuffer + DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].defenseScale*DB.partyDB[selectedPlayer].level);
				armorText2.text = "" + armorBuffer;
				// All character models are moved to y 5, then only the selected one is moved to y
				// -0.57. `characterSheetModels` is indexed by party index, so it needs an entry
				// for every value `selectedPlayer` can hold.
				for(int x = 0; x < characterSheetModels.Length; x++){
					characterSheetModels[x].position = new Vector3(characterSheetModels[x].position.x, 5, characterSheetModels[x].position.z);
				}
				if(selectedPlayer != -1){
					// The close-up group is shifted to x -80 before `updateWeapons` runs for the
					// shown model.
					closeupGroup.position = new Vector3(-80, closeupGroup.position.y, closeupGroup.position.z);
					characterSheetModels[selectedPlayer].position = new Vector3(characterSheetModels[selectedPlayer].position.x, -0.57f, characterSheetModels[selectedPlayer].position.z);
					updateWeapons();
				}
			}
			else{
				// With no recruit, every text and icon is blanked, a fixed message is shown and
				// all models are moved to y 5.
				for(int p = 0; p < 4; p++){
					recruitGearIcons[p].enabled = false;
				}
				powerText2.text = "";
				armorText2.text = "";
				recruitNameSmall.text = "";
				recruitNameText.Printout("");
				recruitDescText.Printout("No recruits are currently\navailable.  Check back\nlater!");
				recruitClassText.Printout("");
				recruitPriceText.Printout("");
				recruitCoinIcon.enabled = false;
				for(int x = 0; x < characterSheetModels.Length; x++){
					characterSheetModels[x].position = new Vector3(characterSheetModels[x].position.x, 5, characterSheetModels[x].position.z);
				}
			}
		}
		else if(activeMenu == 5){
	 		// Map screen: the icons and sticks spawned by the previous call are destroyed before
	 		// the map is built again.
	 		for (int x = 0; x < mapIcons.Length; x++) {
	 			if (mapIcons[x] != null)
	 				Destroy(mapIcons[x].gameObject);
	 		}
	 		for (int x = 0; x < mapJunk.Length; x++) {
	 			if (mapJunk[x] != null)
	 				Destroy(mapJunk[x].gameObject);
	 			// Destroy takes effect at the end of the frame, so the slot is freed now for the
	 			// sticks built below.
	 			mapJunk[x] = null;
	 		}
	 		 // Levels are built in array order, and a level with a prerequisite is placed relative
	 		 // to `mapIcons[prereq]`. So each prereq index must be lower than the level's own
	 		 // index, so that its icon is already built in this pass.
	 		 mapNameText.text = DB.levelDB[currentMap].mapName;
	 		 for(int x = 0; x < DB.levelDB[currentMap].whichLevel.Length; x++){
	 		 		// A level with prereq -1 is a root placed at its own `myPosition` (local to
	 		 		// `mapGeo`, z 0.5), with no connecting stick. Its icon is an arrow if it is a
	 		 		// transition, else a crown for an arena, a checkbox if complete, or a skull
	 		 		// face.
	 		 		if(DB.levelDB[currentMap].whichLevel[x].prereq == -1){
	 		 			// The first `else` binds to the direction test, choosing ArrowRight for
	 		 			// direction 2 and ArrowLeft otherwise. The following `else if` lines bind
	 		 			// to the transition test.
	 		 			if(DB.levelDB[currentMap].whichLevel[x].transition != -1) if(DB.levelDB[currentMap].whichLevel[x].transitionDirection == 2) tempGO = (GameObject)Instantiate(Resources.Load("MapElements/ArrowRight")); else tempGO = (GameObject)Instantiate(Resources.Load("MapElements/ArrowLeft"));
	 		 			else if(DB.levelDB[currentMap].whichLevel[x].arena) tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Crown"));
	 		 			else if(DB.levelDB[currentMap].whichLevel[x].complete) tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Checkbox"));
	 		 			else tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Skullface"));
	 		 			tempTransform = tempGO.GetComponent<Transform>();
						tempTransform.parent = mapGeo;
	 		 			tempTransform.localPosition = new Vector3(DB.levelDB[currentMap].whichLevel[x].myPosition.x,DB.levelDB[currentMap].whichLevel[x].myPosition.y,0.5f);
	 		 			mapIcons[x] = tempTransform;
	 		 		}
	 		 		else{
						// A level with a prerequisite takes the first matching case: a transition
						// whose prerequisite is complete gets an arrow, a complete level gets a
						// crown or checkbox, a level whose prerequisite is complete gets a crown
						// or skull face, and anything else gets a lock. A transition whose
						// prerequisite is incomplete falls through to the later cases.
						if(DB.levelDB[currentMap].whichLevel[x].transition != -1 && DB.levelDB[currentMap].whichLevel[DB.levelDB[currentMap].whichLevel[x].prereq].complete){
							if(DB.levelDB[currentMap].whichLevel[x].transitionDirection == 2) tempGO = (GameObject)Instantiate(Resources.Load("MapElements/ArrowRight")); else tempGO = (GameObject)Instantiate(Resources.Load("MapElements/ArrowLeft"));
							tempTransform = tempGO.GetComponent<Transform>();
							tempTransform.parent = mapGeo;
		 		 			// `prereqLoc` places the icon one `mapScale` step from its
		 		 			// prerequisite's world position: 0 below, 1 above, 2 left, 3 right.
		 		 			// For example, a prerequisite at (2,3) with mapScale 1.5 and loc 3
		 		 			// gives (3.5,3). Only the values 0 to 3 set a position and build a
		 		 			// stick.
		 		 			if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 0){
								// The stick prefab is chosen by the same direction number and
								// starts at the new icon's position.
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,-DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick0"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 1){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick1"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 2){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(-DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick2"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 3){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick3"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							// The stick is parented after being positioned; assigning
							// `Transform.parent` keeps the world position, so it stays on the
							// icon.
							tempTransform2.parent = mapGeo;
						}
						else if(DB.levelDB[currentMap].whichLevel[x].complete){
							// Completed levels reuse the dark sticks and show a crown for arenas
							// or a checkbox otherwise.
							if(DB.levelDB[currentMap].whichLevel[x].arena) tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Crown")); else tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Checkbox"));
							tempTransform = tempGO.GetComponent<Transform>();
							tempTransform.parent = mapGeo;
		 		 			if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 0){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,-DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick0"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 1){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick1"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 2){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(-DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick2"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 3){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick3"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							tempTransform2.parent = mapGeo;
						}
						else if(DB.levelDB[currentMap].whichLevel[DB.levelDB[currentMap].whichLevel[x].prereq].complete){
	 		 				// Levels whose prerequisite is complete but that are not complete
	 		 				// themselves show a crown or skull face, joined by a dark stick.
	 		 				if(DB.levelDB[currentMap].whichLevel[x].arena) tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Crown")); else tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Skullface"));
	 		 				tempTransform = tempGO.GetComponent<Transform>();
							tempTransform.parent = mapGeo;
		 		 			if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 0){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,-DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick0"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 1){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick1"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 2){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(-DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick2"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 3){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/darkStick3"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							tempTransform2.parent = mapGeo;
						}
						else{
							// Levels whose prerequisite is still incomplete show a lock joined by
							// a light stick instead of a dark one.
							tempGO = (GameObject)Instantiate(Resources.Load("MapElements/Lock"));
	 		 				tempTransform = tempGO.GetComponent<Transform>();
							tempTransform.parent = mapGeo;
		 		 			if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 0){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,-DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/lightStick0"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 1){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(0,DB.levelDB[currentMap].mapScale,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/lightStick1"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 2){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(-DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/lightStick2"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}
							else if(DB.levelDB[currentMap].whichLevel[x].prereqLoc == 3){
								tempTransform.position = mapIcons[DB.levelDB[currentMap].whichLevel[x].prereq].position + new Vector3(DB.levelDB[currentMap].mapScale,0,0);
								tempGO = (GameObject)Instantiate(Resources.Load("MapElements/lightStick3"));
								tempTransform2 = tempGO.GetComponent<Transform>();
								tempTransform2.position = tempTransform.position;
							}	 		 				
							tempTransform2.parent = mapGeo;
						}
						// The icon is stored by level index so that later levels naming this one
						// as prerequisite can be placed next to it.
						mapIcons[x] = tempTransform;
						
						// The stick goes into the first null slot of `mapJunk`, and setting the
						// counter to the length ends the search after that one fill. If no slot is
						// null, the stick is not stored.
						for(int jItemSlotNum = 0; jItemSlotNum < mapJunk.Length; jItemSlotNum++){
							if(mapJunk[jItemSlotNum] == null){
								mapJunk[jItemSlotNum] = tempTransform2;
								jItemSlotNum = mapJunk.Length;
							}
						}
					}				
				}
		}
		else if(activeMenu == 8){
			// Reserve roster: each reserve entry is -1 for an empty slot or an index into
			// `partyDB`. `keepIcons` and `keepLevels` are indexed in step with it, so both need at
			// least `reserves.Length` entries.
			for(int x = 0; x < DB.reserves.Length; x++){
				if(DB.reserves[x] == -1){
					keepIcons[x].enabled = false;
					keepLevels[x].text = "";
				}
				else{
					keepIcons[x].enabled = true;
					keepIcons[x].material.mainTexture = (Texture)Resources.Load(DB.partyDB[DB.reserves[x]].icon);
					// The label is "Lv." followed by the level, for example "Lv.12".
					keepLevels[x].text = "Lv." + DB.partyDB[DB.reserves[x]].level;
				}
			}
		}
	}
}
