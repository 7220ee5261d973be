/*
 * Handles the inventory screen's pointer input as a coroutine, one frame per run, ending on a
 * yield. The mouse is mapped onto a single pretend touch, and touchState drives a small state
 * machine: 0 waits for a fresh press, -1 is a press that does nothing until release, 1 is an item
 * being pressed, 2 is an item being dragged, 5 is the upgrade button being held, and 10 is a party
 * portrait being pressed. A fresh press is raycast against layer masks in a fixed order: items,
 * portraits, upgrade button, cancel, okay, then exit. A release either opens the upgrade window or
 * settles a drop by swapping ids between DB.inventory (slots 0–19) and the selected player's gear
 * (slots 20–23, gear index slot − 20). Each run then animates the held icon back to its slot and
 * eases the shown gold toward DB.gold.
 */
using UnityEngine;
using System.Collections;

public partial class MenuBrain : MonoBehaviour {

	// ---------------------------------------------------------
	// MenuBrain: a controller script for the menu  
	// ---------------------------------------------------------

	IEnumerator InventoryMenu () {
		// A 0 here means nothing is held this frame. The input code below sets it to 1 while a
		// press is down, and the release branches further down act only on a 0.
		touchReleaseCheck = 0;
		totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
		fakeTap = false;
		// The mouse counts only when no real touch exists. On a button-up frame totalTouches is
		// still 1, so the pointer position updates, but touchReleaseCheck stays 0 and the release
		// logic runs in the same frame.
		if ((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
			fakeTap = true;
			totalTouches = 1;
			theFingerId = 0;
			tapPosition = Input.mousePosition;
			if (Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
			else touchReleaseCheck = 1;
		}
		int i = 0;
		if (totalTouches != 0) {
			// Only the first real touch is read, and any real touch counts as held.
			if (!fakeTap) {
				touch = Input.GetTouch(0);
				touchReleaseCheck = 1;
				tapPosition = touch.position;
			}
			if (touchState == 0) {
				// A new press cuts short a held icon that is still flying back from the last drop.
				if (itemResetTimer > 0) {
					itemResetTimer = 0;
					pickedUpSlot = -1;
					Vector3 resetIconPos = heldIcon.position;
					resetIconPos.y = 5;
					heldIcon.position = resetIconPos;
					UpdateInventory();
				}
				// A press that hits nothing usable stays at -1, so nothing else reacts until the
				// release resets touchState to 0.
				touchState = -1;
				contactPosition = tapPosition;
				tempRay = cameraLens.ScreenPointToRay(tapPosition);
				// The item, portrait, upgrade and exit hits are taken only while upgradeWindow is
				// not at y 0. avoidDoubleTap blocks all hits during the timed waits below.
				if (Physics.Raycast(tempRay, out tempHit, 100f, itemMask) && upgradeWindow.position.y != 0 && !avoidDoubleTap) {
					touchState = 1;
					sounds[3].Play();
					tempTransform = tempHit.transform;
					tempRenderer = tempTransform.gameObject.renderer;
					select.position = tempTransform.position;
					selectAnim.Stop();
					selectAnim.Play();
					// whichSlotSelected keeps its previous value if the hit renderer matches none
					// of the 24 icons.
					for (i = 0; i < 24; i++) {
						if (tempRenderer == inventoryIcons[i]) whichSlotSelected = i;
					}
					int itemId = -1;
					// Slots 20–23 read the selected player's gear at index slot − 20. An id of -1
					// means the slot is empty.
					if (whichSlotSelected <= 19) itemId = DB.inventory[whichSlotSelected];
					else itemId = DB.partyDB[selectedPlayer].gear[whichSlotSelected - 20];
					clearDescriptionBox();
					if (itemId != -1) {
						itemNameText.Printout(DB.itemDB[itemId].itemName);
						itemDescText.Printout(DB.itemDB[itemId].description);
						if (DB.itemDB[itemId].itemType == "weapon") {
							powerIcon.enabled = true;
							itemPowerText.Printout(": " + DB.itemDB[itemId].power);
						} else if (DB.itemDB[itemId].itemType == "armor") {
							defenseIcon.enabled = true;
							itemPowerText.Printout(": " + DB.itemDB[itemId].power);
						}
						// The upgrade price is the upgraded item's sellPrice × 1.5, rounded by
						// Mathf.RoundToInt, which rounds halves to even: a sellPrice of 3 gives
						// 4.5, then 4; 5 gives 7.5, then 8. The button is lifted to y -2.55 only
						// when DB.gold covers the price.
						if (DB.itemDB[itemId].upgrade != -1) {
							priceIcon.enabled = true;
							anvilIcon.enabled = true;
							priceText.Printout(": " + Mathf.RoundToInt(DB.itemDB[DB.itemDB[itemId].upgrade].sellPrice * 1.5f));
							if (DB.gold >= Mathf.RoundToInt(DB.itemDB[DB.itemDB[itemId].upgrade].sellPrice * 1.5f)) {
								Vector3 upgradeButtonPos = upgradeButton.position;
								upgradeButtonPos.y = -2.55f;
								upgradeButton.position = upgradeButtonPos;
							}
						}
						if (whichSlotSelected <= 19) updateEquipArrows(itemId);
					}
					// Pressing an empty slot falls back to -1, so no drag can start from it.
					if (itemId == -1) touchState = -1;
				} else if (Physics.Raycast(tempRay, out tempHit, 100f, partyMask) && upgradeWindow.position.y != 0 && !avoidDoubleTap) {
					// State 10 has no per-frame branch and only waits for the release to reset it.
					touchState = 10;
					tempValue = -1;
					tempTransform = tempHit.transform;
					// Portrait 0 always selects. The other portraits select only when their party
					// entry is not -1.
					if (tempTransform == portraitButtons[0]) {
						selectedPlayer = DB.party[0];
						tempValue = 0;
					} else if (tempTransform == portraitButtons[1] && DB.party[1] != -1) {
						selectedPlayer = DB.party[1];
						tempValue = 0;
					} else if (tempTransform == portraitButtons[2] && DB.party[2] != -1) {
						selectedPlayer = DB.party[2];
						tempValue = 0;
					} else if (tempTransform == portraitButtons[3] && DB.party[3] != -1) {
						selectedPlayer = DB.party[3];
						tempValue = 0;
					}
					if (tempValue == 0) {
						sounds[3].Play();
						partySelectAnim.Stop();
						partySelectAnim.Play();
						partySelect.position = tempTransform.position;
						// When the selection marker sits at negative x, it is moved out of view to
						// y 5 and the description is cleared.
						if (select.position.x < 0) {
							Vector3 hiddenSelectPos = select.position;
							hiddenSelectPos.y = 5;
							select.position = hiddenSelectPos;
							clearDescriptionBox();
						}
						UpdateInventory();
						// Every character model is parked at y 5, then only the selected one is
						// placed at y -0.57.
						for (i = 0; i < characterSheetModels.Length; i++) {
							Vector3 modelPos = characterSheetModels[i].position;
							modelPos.y = 5;
							characterSheetModels[i].position = modelPos;
						}
						Vector3 selectedModelPos = characterSheetModels[selectedPlayer].position;
						selectedModelPos.y = -0.57f;
						characterSheetModels[selectedPlayer].position = selectedModelPos;
						nameText.text = DB.partyDB[selectedPlayer].playerName;
						updateWeapons();
					}
				} else if (Physics.Raycast(tempRay, out tempHit, 100f, upgradeMask) && upgradeButton.position.y != 5 && upgradeWindow.position.y != 0 && !avoidDoubleTap) {
					upgradeButtonLight.enabled = true;
					touchState = 5;
				} else if (Physics.Raycast(tempRay, out tempHit, 100f, cancelMask) && !avoidDoubleTap) {
					// avoidDoubleTap holds off every other press during the 0.2 s wait, after
					// which the window is moved away to y 7.
					avoidDoubleTap = true;
					sounds[3].Play();
					upgradeWindowAnim.Play("cancel");
					yield return new WaitForSeconds(0.2f);
					avoidDoubleTap = false;
					Vector3 cancelWindowPos = upgradeWindow.position;
					cancelWindowPos.y = 7;
					upgradeWindow.position = cancelWindowPos;
				} else if (Physics.Raycast(tempRay, out tempHit, 100f, okayMask) && !avoidDoubleTap) {
					avoidDoubleTap = true;
					sounds[4].Play();
					upgradeWindowAnim.Play("okay");
					yield return new WaitForSeconds(0.2f);
					avoidDoubleTap = false;
					Vector3 okayWindowPos = upgradeWindow.position;
					okayWindowPos.y = 7;
					upgradeWindow.position = okayWindowPos;
					// Gold is taken before the slot is overwritten, because the price is looked up
					// through the old item's upgrade id. The slot then holds the upgrade's id,
					// which tempValue keeps for the display below.
					if (whichSlotSelected < 20) {
						DB.gold -= Mathf.RoundToInt(DB.itemDB[DB.itemDB[DB.inventory[whichSlotSelected]].upgrade].sellPrice * 1.5f);
						DB.inventory[whichSlotSelected] = DB.itemDB[DB.inventory[whichSlotSelected]].upgrade;
						tempValue = DB.inventory[whichSlotSelected];
					} else if (whichSlotSelected >= 20) {
						DB.gold -= Mathf.RoundToInt(DB.itemDB[DB.itemDB[DB.partyDB[selectedPlayer].gear[whichSlotSelected - 20]].upgrade].sellPrice * 1.5f);
						DB.partyDB[selectedPlayer].gear[whichSlotSelected - 20] = DB.itemDB[DB.partyDB[selectedPlayer].gear[whichSlotSelected - 20]].upgrade;
						tempValue = DB.partyDB[selectedPlayer].gear[whichSlotSelected - 20];
					}
					// Only slot 20, the weapon slot, needs updateWeapons after an upgrade.
					if (whichSlotSelected == 20) updateWeapons();
					UpdateInventory();
					selectAnim.Stop();
					selectAnim.Play();
					clearDescriptionBox();
					itemNameText.Printout(DB.itemDB[tempValue].itemName);
					itemDescText.Printout(DB.itemDB[tempValue].description);
					if (DB.itemDB[tempValue].itemType == "weapon") {
						powerIcon.enabled = true;
						itemPowerText.Printout(": " + DB.itemDB[tempValue].power);
					} else if (DB.itemDB[tempValue].itemType == "armor") {
						defenseIcon.enabled = true;
						itemPowerText.Printout(": " + DB.itemDB[tempValue].power);
					}
					// If the new item can itself be upgraded, the next price and button are shown
					// with the same rule as on selection.
					if (DB.itemDB[tempValue].upgrade != -1) {
						priceIcon.enabled = true;
						anvilIcon.enabled = true;
						priceText.Printout(": " + Mathf.RoundToInt(DB.itemDB[DB.itemDB[tempValue].upgrade].sellPrice * 1.5f));
						if (DB.gold >= Mathf.RoundToInt(DB.itemDB[DB.itemDB[tempValue].upgrade].sellPrice * 1.5f)) {
							Vector3 nextUpgradeButtonPos = upgradeButton.position;
							nextUpgradeButtonPos.y = -2.55f;
							upgradeButton.position = nextUpgradeButtonPos;
						}
					}
				} else if (Physics.Raycast(tempRay, out tempHit, 100f, exitMask) && upgradeWindow.position.y != 0 && !avoidDoubleTap) {
					// The exit button plays its own animation, waits 0.06 s, and runs the wiper.
					// After a further 0.22 s it sets activeMenu to 0 and moves the camera to x -20
					// before the wiper exits.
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
					activeMenu = 0;
					Vector3 cameraPos = cameraTransform.position;
					cameraPos.x = -20;
					cameraTransform.position = cameraPos;
					wiperAnim.Play("exit");
				}
			} else if (touchState == 1) {
				// A drag starts only once the pointer has moved draggingThreshold screen units
				// from where the press began. The held icon takes the slot's texture and starts at
				// that slot's position.
				if (Vector2.Distance(tapPosition, contactPosition) >= draggingThreshold) {
					touchState = 2;
					sounds[1].Play();
					pickedUpSlot = whichSlotSelected;
					UpdateInventory();
					heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotSelected].material.mainTexture;
					tempTransform = inventoryIcons[whichSlotSelected].GetComponent<Transform>();
					heldIcon.position = tempTransform.position;
				}
			} else if (touchState == 2) {
				// The icon eases toward the pointer's world point, pushed 7 units along z, by
				// Time.deltaTime × 13 per frame.
				heldIcon.position = Vector3.Lerp(heldIcon.position, cameraLens.ScreenToWorldPoint(tapPosition) + new Vector3(0, 0, 7), Time.deltaTime * 13f);
				if (pickedUpSlot < 20) {
					// usableBy is indexed by characterClass − 1. An item the player can't use has
					// a red square follow it, with all arrows off. Otherwise the arrows light by
					// type: 0 for a weapon, 1 for armor, 2 and 3 for a trinket.
					if (!DB.itemDB[DB.inventory[pickedUpSlot]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) {
						redSquares[pickedUpSlot].position = heldIcon.position;
						equipArrows[0].enabled = false;
						equipArrows[1].enabled = false;
						equipArrows[2].enabled = false;
						equipArrows[3].enabled = false;
					} else if (DB.itemDB[DB.inventory[pickedUpSlot]].itemType == "weapon") {
						equipArrows[0].enabled = true;
					} else if (DB.itemDB[DB.inventory[pickedUpSlot]].itemType == "armor") {
						equipArrows[1].enabled = true;
					} else if (DB.itemDB[DB.inventory[pickedUpSlot]].itemType == "trinket") {
						equipArrows[2].enabled = true;
						equipArrows[3].enabled = true;
					}
				}
				tempRay = cameraLens.ScreenPointToRay(tapPosition);
				// While dragging, the selection marker follows whichever slot is under the pointer
				// and is parked at y 5 over empty space.
				if (Physics.Raycast(tempRay, out tempHit, 100f, itemMask)) {
					tempTransform = tempHit.transform;
					if (select.position != tempTransform.position) select.position = tempTransform.position;
				} else {
					Vector3 dragSelectPos = select.position;
					dragSelectPos.y = 5;
					select.position = dragSelectPos;
				}
			}
		}

		// The upgrade window opens only if the release is still over the visible button.
		if (touchReleaseCheck == 0 && touchState == 5) {
			tempRay = cameraLens.ScreenPointToRay(tapPosition);
			upgradeButtonLight.enabled = false;
			touchState = 0;
			if (Physics.Raycast(tempRay, out tempHit, 100f, upgradeMask) && upgradeButton.position.y != 5) showUpgradeWindow();
		} else if (touchReleaseCheck == 0 && touchState == 2) {
			bool dropped = false;
			tempRay = cameraLens.ScreenPointToRay(tapPosition);
			if (Physics.Raycast(tempRay, out tempHit, 100f, itemMask)) {
				tempTransform = tempHit.transform;
				tempRenderer = tempTransform.gameObject.renderer;
				// whichSlotToDrop keeps its previous value if the renderer matches no icon.
				for (i = 0; i < 24; i++) {
					if (tempRenderer == inventoryIcons[i]) whichSlotToDrop = i;
				}
				if (whichSlotToDrop < 20 && pickedUpSlot < 20) {
					// bag to bag
					dropped = true;
					sounds[0].Play();
					// When the target holds an item, the held icon takes that item's texture, and
					// itemResetTimer flies it to oldSlot, the slot the drag began from, showing
					// the swap.
					if (DB.inventory[whichSlotToDrop] != -1) {
						heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
						itemResetTimer = 0.35f;
					}
					// Dropping onto an empty bag slot moves the item and leaves -1 behind.
					tempValue = DB.inventory[whichSlotToDrop];
					DB.inventory[whichSlotToDrop] = DB.inventory[pickedUpSlot];
					DB.inventory[pickedUpSlot] = tempValue;
					UpdateInventory();
					selectAnim.Stop();
					selectAnim.Play();
					oldSlot = whichSlotSelected;
					whichSlotSelected = whichSlotToDrop;
				} else if (whichSlotToDrop == 20 && pickedUpSlot < 20) {
					// bag to weapon slot
					if (DB.itemDB[DB.inventory[pickedUpSlot]].itemType == "weapon" && DB.itemDB[DB.inventory[pickedUpSlot]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) {
						dropped = true;
						sounds[2].Play();
						if (DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] != -1) {
							heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
							itemResetTimer = 0.35f;
						}
						tempValue = DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20];
						DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] = DB.inventory[pickedUpSlot];
						DB.inventory[pickedUpSlot] = tempValue;
						UpdateInventory();
						updateWeapons();
						selectAnim.Stop();
						selectAnim.Play();
						oldSlot = whichSlotSelected;
						whichSlotSelected = whichSlotToDrop;
					}
				} else if (whichSlotToDrop == 21 && pickedUpSlot < 20) {
					// bag to armor slot
					if (DB.itemDB[DB.inventory[pickedUpSlot]].itemType == "armor" && DB.itemDB[DB.inventory[pickedUpSlot]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) {
						dropped = true;
						sounds[2].Play();
						if (DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] != -1) {
							heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
							itemResetTimer = 0.35f;
						}
						tempValue = DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20];
						DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] = DB.inventory[pickedUpSlot];
						DB.inventory[pickedUpSlot] = tempValue;
						UpdateInventory();
						updateWeapons();
						selectAnim.Stop();
						selectAnim.Play();
						oldSlot = whichSlotSelected;
						whichSlotSelected = whichSlotToDrop;
					}
				} else if (whichSlotToDrop < 20 && pickedUpSlot == 20) {
					// weapon slot to bag
					if (DB.inventory[whichSlotToDrop] != -1 && DB.itemDB[DB.inventory[whichSlotToDrop]].itemType == "weapon" && DB.itemDB[DB.inventory[whichSlotToDrop]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) {
						dropped = true;
						sounds[2].Play();
						heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
						itemResetTimer = 0.35f;
						tempValue = DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20];
						DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20] = DB.inventory[whichSlotToDrop];
						DB.inventory[whichSlotToDrop] = tempValue;
						UpdateInventory();
						updateWeapons();
						selectAnim.Stop();
						selectAnim.Play();
						oldSlot = whichSlotSelected;
						whichSlotSelected = whichSlotToDrop;
					}
				} else if (whichSlotToDrop < 20 && pickedUpSlot == 21) {
					// armor slot to bag
					if (DB.inventory[whichSlotToDrop] != -1) {
						if (DB.itemDB[DB.inventory[whichSlotToDrop]].itemType == "armor" && DB.itemDB[DB.inventory[whichSlotToDrop]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) {
							dropped = true;
							sounds[2].Play();
							heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
							itemResetTimer = 0.35f;
							tempValue = DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20];
							DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20] = DB.inventory[whichSlotToDrop];
							DB.inventory[whichSlotToDrop] = tempValue;
							UpdateInventory();
							updateWeapons();
							selectAnim.Stop();
							selectAnim.Play();
							oldSlot = whichSlotSelected;
							whichSlotSelected = whichSlotToDrop;
						}
					} else if (DB.inventory[whichSlotToDrop] == -1) {
						dropped = true;
						sounds[0].Play();
						DB.inventory[whichSlotToDrop] = DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20];
						DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20] = -1;
						UpdateInventory();
						updateWeapons();
						selectAnim.Stop();
						selectAnim.Play();
						oldSlot = whichSlotSelected;
						whichSlotSelected = whichSlotToDrop;
					}
				} else if (whichSlotToDrop >= 22 && pickedUpSlot < 20) {
					// bag to trinket slot
					if (DB.itemDB[DB.inventory[pickedUpSlot]].itemType == "trinket" && DB.itemDB[DB.inventory[pickedUpSlot]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) {
						dropped = true;
						sounds[2].Play();
						if (DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] != -1) {
							heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
							itemResetTimer = 0.35f;
						}
						tempValue = DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20];
						DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] = DB.inventory[pickedUpSlot];
						DB.inventory[pickedUpSlot] = tempValue;
						UpdateInventory();
						selectAnim.Stop();
						selectAnim.Play();
						oldSlot = whichSlotSelected;
						whichSlotSelected = whichSlotToDrop;
					}
				} else if (whichSlotToDrop < 20 && pickedUpSlot >= 22) {
					// trinket slot to bag
					if (DB.inventory[whichSlotToDrop] != -1) {
						if (DB.itemDB[DB.inventory[whichSlotToDrop]].itemType == "trinket" && DB.itemDB[DB.inventory[whichSlotToDrop]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) {
							dropped = true;
							sounds[2].Play();
							heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
							itemResetTimer = 0.35f;
							tempValue = DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20];
							DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20] = DB.inventory[whichSlotToDrop];
							DB.inventory[whichSlotToDrop] = tempValue;
							UpdateInventory();
							selectAnim.Stop();
							selectAnim.Play();
							oldSlot = whichSlotSelected;
							whichSlotSelected = whichSlotToDrop;
						}
					} else if (DB.inventory[whichSlotToDrop] == -1) {
						dropped = true;
						sounds[0].Play();
						DB.inventory[whichSlotToDrop] = DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20];
						DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20] = -1;
						UpdateInventory();
						selectAnim.Stop();
						selectAnim.Play();
						oldSlot = whichSlotSelected;
						whichSlotSelected = whichSlotToDrop;
					}
				} else if (whichSlotToDrop >= 22 && pickedUpSlot >= 22) {
					// trinket slot to trinket slot
					dropped = true;
					sounds[2].Play();
					if (DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] != -1) {
						heldIconRenderer.material.mainTexture = inventoryIcons[whichSlotToDrop].material.mainTexture;
						itemResetTimer = 0.35f;
					}
					tempValue = DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20];
					DB.partyDB[selectedPlayer].gear[pickedUpSlot - 20] = DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20];
					DB.partyDB[selectedPlayer].gear[whichSlotToDrop - 20] = tempValue;
					UpdateInventory();
					selectAnim.Stop();
					selectAnim.Play();
					oldSlot = whichSlotSelected;
					whichSlotSelected = whichSlotToDrop;
				}
			}
			// A refused drop sends the held icon back to whichSlotSelected, which is still the
			// slot the drag began from, and returns the marker there.
			if (!dropped) {
				sounds[0].Play();
				itemResetTimer = 0.35f;
				tempTransform = inventoryIcons[whichSlotSelected].GetComponent<Transform>();
				select.position = tempTransform.position;
				oldSlot = whichSlotSelected;
			}
			touchState = 0;
			// Equip arrows are shown for a bag selection. For a gear selection, all eight
			// merchantArrows are parked at y 5.
			if (whichSlotSelected <= 19) {
				updateEquipArrows(DB.inventory[whichSlotSelected]);
			} else {
				for (i = 0; i < 8; i++) {
					Vector3 arrowPos = merchantArrows[i].position;
					arrowPos.y = 5;
					merchantArrows[i].position = arrowPos;
				}
			}
		} else if (touchReleaseCheck == 0) {
			touchState = 0;
		}

		// The return flight lasts about 0.35 s, easing toward oldSlot's icon by Time.deltaTime ×
		// 20 per frame. A red square rides along when the bag item at oldSlot is unusable.
		if (itemResetTimer > 0) {
			tempTransform = inventoryIcons[oldSlot].GetComponent<Transform>();
			heldIcon.position = Vector3.Lerp(heldIcon.position, tempTransform.position, Time.deltaTime * 20f);
			if (whichSlotSelected < 20 && oldSlot < 20 && !DB.itemDB[DB.inventory[oldSlot]].usableBy[DB.partyDB[selectedPlayer].characterClass - 1]) redSquares[pickedUpSlot].position = heldIcon.position;
			itemResetTimer -= Time.deltaTime;
		} else if (heldIcon.position.y != 5 && touchState != 2) {
			pickedUpSlot = -1;
			Vector3 hiddenIconPos = heldIcon.position;
			hiddenIconPos.y = 5;
			heldIcon.position = hiddenIconPos;
			UpdateInventory();
		}

		// The shown gold moves 100 units per second toward DB.gold and is clamped so it never
		// overshoots. A 0.02 s frame moves it 2 units.
		if (DB.gold > displayGold) {
			displayGold += Time.deltaTime * 100;
			if (displayGold > DB.gold) displayGold = DB.gold;
		} else if (DB.gold < displayGold) {
			displayGold -= Time.deltaTime * 100;
			if (displayGold < DB.gold) displayGold = DB.gold;
		}
		goldText.text = Mathf.RoundToInt(displayGold).ToString();
		// Returning null ends this run after one frame.
		yield return null;
	}
}
