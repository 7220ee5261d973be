/*
 * Drives the menu panels of one MenuBrain: for the active menu number it lays out party portraits,
 * picks and shows a character sheet, attaches weapon and shield models to it, clears the
 * description fields and opens the upgrade and vendor confirm windows. resetMenus runs the
 * clearing, selection and layout steps in order for the current activeMenu. The methods share
 * selectedPlayer, whichSlotSelected and the characterSheetWeapons pair, so selectedPlayer must be
 * set before updateWeapons or the windows read it. Two bonus helpers sum item values from gear
 * slots 2 and 3, and unlockPlayableCharacters marks characters available by level.
 */
using UnityEngine;

public partial class MenuBrain : MonoBehaviour {

/// <summary>
/// Each branch first lifts every portrait to y 5, then places only the party members at a
/// menu-specific anchor; menus 1, 2, 3 and 8 differ only in that anchor's x. Any other activeMenu
/// leaves the portraits where they are.
/// </summary>
public virtual void UpdatePartyPortraits () {
	var i = 0;
	if (activeMenu==1) {
		for (i = 0; i < portraitModels.Length; i++) {
			SetPositionY(portraitModels[i], 5);
		}
		// Slot 0 is indexed without a -1 check, so party[0] must hold a valid portrait index.
		// Later slots sit 1.25 apart: with the anchor at x -3.19 they land at -1.94, -0.69 and
		// 0.56.
		portraitModels[DB.party[0]].position = new Vector3(-3.19f, 1.507101f, 1.80000007f);
		// A slot holding -1 gets no portrait, so no model is placed for it.
		if (DB.party[1] != -1) portraitModels[DB.party[1]].position = portraitModels[DB.party[0]].position + new Vector3(1.25f, 0, 0);
		if (DB.party[2] != -1) portraitModels[DB.party[2]].position = portraitModels[DB.party[0]].position + new Vector3(2.5f, 0, 0);
		if (DB.party[3] != -1) portraitModels[DB.party[3]].position = portraitModels[DB.party[0]].position + new Vector3(3.75f, 0, 0);
	} else if (activeMenu==2) {
		for (i= 0; i < portraitModels.Length; i++) {
			SetPositionY(portraitModels[i], 5);
		}
		portraitModels[DB.party[0]].position = new Vector3(-43.19f, 1.507101f, 1.80000007f);
		if (DB.party[1] != -1) portraitModels[DB.party[1]].position = portraitModels[DB.party[0]].position + new Vector3(1.25f, 0, 0);
		if (DB.party[2] != -1) portraitModels[DB.party[2]].position = portraitModels[DB.party[0]].position + new Vector3(2.5f, 0, 0);
		if (DB.party[3] != -1) portraitModels[DB.party[3]].position = portraitModels[DB.party[0]].position + new Vector3(3.75f, 0, 0);
	} else if (activeMenu==3) {
		for (i= 0; i < portraitModels.Length; i++) {
			SetPositionY(portraitModels[i], 5);
		}
		portraitModels[DB.party[0]].position = new Vector3(-63.19f, 1.507101f, 1.80000007f);
		if (DB.party[1] != -1) portraitModels[DB.party[1]].position = portraitModels[DB.party[0]].position + new Vector3(1.25f, 0, 0);
		if (DB.party[2] != -1) portraitModels[DB.party[2]].position = portraitModels[DB.party[0]].position + new Vector3(2.5f, 0, 0);
		if (DB.party[3] != -1) portraitModels[DB.party[3]].position = portraitModels[DB.party[0]].position + new Vector3(3.75f, 0, 0);
	} else if (activeMenu == 8) {
		for (i= 0; i < portraitModels.Length; i++) {
			SetPositionY(portraitModels[i], 5);
		}
		portraitModels[DB.party[0]].position = new Vector3(-103.19f, 1.507101f, 1.80000007f);
		if (DB.party[1] != -1) portraitModels[DB.party[1]].position = portraitModels[DB.party[0]].position + new Vector3(1.25f, 0, 0);
		if (DB.party[2] != -1) portraitModels[DB.party[2]].position = portraitModels[DB.party[0]].position + new Vector3(2.5f, 0, 0);
		if (DB.party[3] != -1) portraitModels[DB.party[3]].position = portraitModels[DB.party[0]].position + new Vector3(3.75f, 0, 0);
	}
}

/// <summary>
/// Sets selectedPlayer and the visible character sheet for menus 1, 3 and 4; other menus change
/// nothing. Menus 1 and 3 always start on party slot 0 and differ in cursor source, closeupGroup x,
/// model height and label.
/// </summary>
public virtual void InitialPartySelection () {
	var tempSelection = true;
	var i = 0;
	if (activeMenu==1) {
		partySelect.position = portraitButtons[0].position;
		selectedPlayer=DB.party[0];
		for (i=0; i < characterSheetModels.Length; i++) {
			SetPositionY(characterSheetModels[i], 5);
		}
		SetPositionX(closeupGroup, 0);
		SetPositionY(characterSheetModels[selectedPlayer], -0.57f);
		nameText.text = DB.partyDB[selectedPlayer].playerName;
		updateWeapons();
	} else if (activeMenu==3) {
		partySelect.position = portraitButtons2[0].position;
		selectedPlayer=DB.party[0];
		for (i=0; i < characterSheetModels.Length; i++) {
			SetPositionY(characterSheetModels[i], 5);
		}
		SetPositionX(closeupGroup, -61.50193f);
		SetPositionY(characterSheetModels[selectedPlayer], -0.66f);
		// The class name is read from powerDB at characterClass - 1, so characterClass is expected
		// to start at 1.
		classText.Printout(DB.partyDB[selectedPlayer].playerName + " - Level " + DB.partyDB[selectedPlayer].level + " " + DB.powerDB[DB.partyDB[selectedPlayer].characterClass-1].whichClass);
		updateWeapons();
	} else if (activeMenu==4) {
		selectedPlayer = -1;
		for (i = 0; i < DB.partyDB.Length; i++) {
			// Menu 4 picks the first character that is not recruited and whose available flag is
			// true, since tempSelection is never changed.
			if ((!DB.partyDB[i].recruited) && (DB.partyDB[i].available == tempSelection)) {
				selectedPlayer = i;
				// Setting i to the length ends the search at the first match.
				i = DB.partyDB.Length;
			}
		}
		for (i=0; i < characterSheetModels.Length; i++) {
			SetPositionY(characterSheetModels[i], 5);
		}
		// With no match selectedPlayer stays -1, every sheet model stays at y 5 and updateWeapons
		// is skipped, since it indexes partyDB with selectedPlayer.
		if (selectedPlayer != -1) {
			SetPositionX(closeupGroup, -80);
			SetPositionY(characterSheetModels[selectedPlayer], -0.57f);
			updateWeapons();
		}
	}
}

/// <summary>
/// Rebuilds the weapon models on the selected character's sheet model; selectedPlayer must be a
/// valid partyDB index.
/// </summary>
public virtual void updateWeapons () {
	// Earlier instances are destroyed first so repeated calls do not leave old models attached.
	if (characterSheetWeapons[0]) Destroy(characterSheetWeapons[0]);
	if (characterSheetWeapons[1]) Destroy(characterSheetWeapons[1]);

	// gear[0] supplies the hand weapon; an ingameModel of "none" means no weapon model is created.
	if (DB.itemDB[DB.partyDB[selectedPlayer].gear[0]].ingameModel != "none") {
		characterSheetWeapons[0] = (GameObject)Instantiate(Resources.Load(DB.itemDB[DB.partyDB[selectedPlayer].gear[0]].ingameModel));
		characterSheetWeapons[0].transform.parent = characterSheetModels[selectedPlayer].Find("arm_l/weapon");
		characterSheetWeapons[0].transform.localPosition = new Vector3(0,0,0);
		characterSheetWeapons[0].transform.localEulerAngles = new Vector3(0,0,0);
		characterSheetWeapons[0].transform.localScale = new Vector3(1,1,1);
		// Class 7 gets a second copy of the same weapon on the right-arm mount.
		if (DB.partyDB[selectedPlayer].characterClass == 7) {
			characterSheetWeapons[1] = (GameObject)Instantiate(Resources.Load(DB.itemDB[DB.partyDB[selectedPlayer].gear[0]].ingameModel));
			characterSheetWeapons[1].transform.parent = characterSheetModels[selectedPlayer].Find("arm_r/weapon2");
			characterSheetWeapons[1].transform.localPosition = new Vector3(0,0,0);
			characterSheetWeapons[1].transform.localEulerAngles = new Vector3(0,0,0);
			characterSheetWeapons[1].transform.localScale = new Vector3(1,1,1);
		}
	}
	
	// Class 2 always gets a shield in slot 1, whatever gear[0] holds; one specific player name
	// gets shield1 and every other class 2 character gets shield2.
	if ((DB.partyDB[selectedPlayer].characterClass==2) && (DB.partyDB[selectedPlayer].playerName=="Shepherd")) {
		characterSheetWeapons[1] = (GameObject)Instantiate(Resources.Load("Weapons/shield1"));
		characterSheetWeapons[1].transform.parent = characterSheetModels[selectedPlayer].Find("shield");
		characterSheetWeapons[1].transform.localPosition = new Vector3(0,0,0);
		characterSheetWeapons[1].transform.localEulerAngles = new Vector3(0,0,0);
		characterSheetWeapons[1].transform.localScale = new Vector3(1,1,1);
	} else if (DB.partyDB[selectedPlayer].characterClass==2) {
		characterSheetWeapons[1] = (GameObject)Instantiate(Resources.Load("Weapons/shield2"));
		characterSheetWeapons[1].transform.parent = characterSheetModels[selectedPlayer].Find("shield");
		characterSheetWeapons[1].transform.localPosition = new Vector3(0,0,0);
		characterSheetWeapons[1].transform.localEulerAngles = new Vector3(0,0,0);
		characterSheetWeapons[1].transform.localScale = new Vector3(1,1,1);
	}
}

/// <summary>
/// InitialPartySelection runs before the inventory and portrait refreshes, so selectedPlayer
/// already holds the new menu's character when they run; displayGold is also reset to DB.gold.
/// </summary>
public virtual void resetMenus () {
	clearDescriptionBox();
	InitialPartySelection();
	UpdateInventory();
	UpdatePartyPortraits();
	SetPositionY(select, 5);
	displayGold=DB.gold;
	goldText.text = DB.gold + "";
}

public virtual void clearDescriptionBox () {
	var i=0;
	// Each menu blanks only its own text fields and icons; menu 5 instead restores its prompt, and
	// menus without a branch are left unchanged.
	if (activeMenu==1) {
		SetPositionY(upgradeButton, 5);
		itemNameText.Printout("");
		itemDescText.Printout("");
		priceIcon.enabled = false;
		anvilIcon.enabled = false;
		powerIcon.enabled = false;
		defenseIcon.enabled = false;
		itemPowerText.Printout("");
		priceText.Printout("");
		for (i=0;i<8;i++) {
			SetPositionY(merchantArrows[i], 5);
		}
	} else if (activeMenu==2) {
		SetPositionY(vendorButton, 5);
		itemNameText2.Printout("");
		itemDescText2.Printout("");
		priceIcon2.enabled = false;
		powerIcon2.enabled = false;
		defenseIcon2.enabled = false;
		itemPowerText2.Printout("");
		priceText2.Printout("");
		for (i=0; i<4; i++) {
			SetPositionY(portraitCovers[i], 5);
		}
		for (i=0; i<8; i++){
			SetPositionY(merchantArrows[i], 5);
		}
		// Menu 2 also puts costLocation back at its local x.
		SetLocalPositionX(costLocation, 0.4446212f);
	} else if (activeMenu==3) {
		skillNameText.Printout("");
		skillDescText.Printout("");
	} else if (activeMenu == 5) {
		levelNameText.Printout("");
		levelDescText.Printout("    Tap a location on the map to proceed!");
	}
}

public virtual void showUpgradeWindow () {
	var i = -1;
	SetPositionY(upgradeWindow, 0);
	upgradeWindowAnim.Play("enter");
	// Slots 0 to 19 map to DB.inventory and higher slots to the selected character's gear, so slot
	// 21 reads gear[1].
	if (whichSlotSelected <= 19) {
		i = DB.inventory[whichSlotSelected];
	} else {
		i = DB.partyDB[selectedPlayer].gear[whichSlotSelected-20];
	}
	// Shows current gold over the upgrade cost, which is the sellPrice of the item's upgrade
	// target times 1.5, rounded; a sellPrice of 10 gives 15.
	upgradeWindowText.text = DB.gold + "\n" + Mathf.RoundToInt(DB.itemDB[DB.itemDB[i].upgrade].sellPrice * 1.5f);
	upgradeWindowIcon.material.mainTexture = (Texture)Resources.Load(DB.itemDB[i].icon);
}
 
public virtual void showVendorWindow () {
	var i = -1;
	SetPositionY(vendorWindow, 0);
	vendorWindowAnim.Play("enter");
	// Here slots above 19 map to DB.merchant instead of gear, so slot 20 is merchant entry 0.
	if (whichSlotSelected <= 19) {
		i = DB.inventory[whichSlotSelected];
		// Selling shows half the sellPrice, while buying shows the full price.
		vendorWindowPrice.text = (DB.itemDB[i].sellPrice / 2) + "";
		vendorWindowText.text = "Sell this item?";
		vendorWindowText2.text = "Sell price:";
	} else {
		i = DB.merchant[whichSlotSelected-20];
		vendorWindowPrice.text = DB.itemDB[i].sellPrice + "";
		vendorWindowText.text = "Buy this item?";
		vendorWindowText2.text = "Purchase cost:";
	}
	
	vendorWindowName.text = DB.itemDB[i].itemName;
	vendorWindowIcon.material.mainTexture = (Texture)Resources.Load(DB.itemDB[i].icon);
}

/// <summary>
/// Follows only the two landscape device orientations; any other reading, such as face up, keeps
/// the current screen orientation.
/// </summary>
public virtual void orientScreen() {
    if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
    {
        Screen.orientation = ScreenOrientation.LandscapeRight;
    } else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft) {
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
}

/// <summary>
/// Adds the power of items in gear slots 2 and 3 whose item index is 12 through 17; index 14
/// counts, 18 does not.
/// </summary>
public virtual int calculatePowerBonus () {
	var bonus = 0;
	var i = 0;
	for (i=2; i<=3; i++) {
		if (DB.partyDB[selectedPlayer].gear[i] >= 12) {
			if (DB.partyDB[selectedPlayer].gear[i] <= 17) {
				bonus += DB.itemDB[DB.partyDB[selectedPlayer].gear[i]].power;
			}
		}
	}
	return bonus;
}

/// <summary>
/// Same scan as calculatePowerBonus but for item indices 24 through 26, still summing the power
/// field.
/// </summary>
public virtual int calculateArmorBonus () {
	var bonus = 0;
	var i=0;
	for (i=2; i<=3; i++) {
		if (DB.partyDB[selectedPlayer].gear[i] >= 24) {
			if (DB.partyDB[selectedPlayer].gear[i] <= 26) {
				bonus += DB.itemDB[DB.partyDB[selectedPlayer].gear[i]].power;
			}
		}
	}
	return bonus;
}

/// <summary>
/// Unity passes true when pausing; the playback time is saved then and reapplied after Play on
/// resume, but only when a clip is set and music is enabled.
/// </summary>
public virtual void OnApplicationPause(bool tempBool) {
		if (tempBool) {
			musicTime = BGMusic.time;
		} else {
			if ((BGMusic.clip!=null) && (DB.musicEnabled)) {
				BGMusic.Play();
				BGMusic.time = musicTime;
			}
		}
	}

//This function will search the player array for characters that are not 'available' (playable), but are of a level that should be available. It then makes them available!
public virtual void unlockPlayableCharacters () {
	// Starting at 1 means that with no recruited character above level 1, only characters at level
	// 1 or below are unlocked.
	var tempLevel = 1;
	var i = 0;
	//Find the level of the highest recruited character
	for (i=0; i<DB.partyDB.Length; i++){
		if (DB.partyDB[i].level > tempLevel) {
			if (DB.partyDB[i].recruited) tempLevel = DB.partyDB[i].level;
		}
	}
	//If any of the characters have a lower or equal level but are NOT available to play, make them available now.
	for (i=0; i<DB.partyDB.Length; i++){
		// Example: recruited characters at levels 3 and 5 give tempLevel 5, so an unavailable
		// level-4 character becomes available and a level-6 one does not.
		if ((tempLevel >= DB.partyDB[i].level) && (DB.partyDB[i].available == false)){
			DB.partyDB[i].available = true;
		}
	}
}

/// <summary>
/// Transform.position returns a Vector3 copy, so the changed copy must be written back; each helper
/// changes one axis and keeps the others.
/// </summary>
private static void SetPositionX (Transform target, float x) {
	Vector3 pos = target.position;
	pos.x = x;
	target.position = pos;
}

private static void SetPositionY (Transform target, float y) {
	Vector3 pos = target.position;
	pos.y = y;
	target.position = pos;
}

private static void SetLocalPositionX (Transform target, float x) {
	Vector3 pos = target.localPosition;
	pos.x = x;
	target.localPosition = pos;
}
}
