/*
 * Runs the game's menus (armory, merchant, academy, tavern, map, keep, save slots) from a shared
 * Database object. Each frame, Update reads activeMenu and runs one tap handler, which turns a
 * touch or mouse click into raycasts against layer-masked buttons and then edits Database state.
 * All handlers share one set of scratch fields and a touch state, so a press acts once and the
 * next press waits for a release; the mouse stands in for a single finger when no touch is down.
 * Changing menu moves the camera along x. Tutorial popups take over activeMenu until dismissed.
 * Save slot 4 holds the clean state that going home reloads.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public partial class MenuBrain : MonoBehaviour
{
		/// <summary>
		/// Looked up in Awake by object name; every handler reads and writes game state through it,
		/// so Awake must run before any menu input.
		/// </summary>
		public Database DB;
		public Transform merchantArrowsRoot;
		public Transform[] merchantArrows;
		public Transform tutorialText;
		public TextMesh tutorialTextText;
		public Renderer tutorialTextBG;
		/// <summary>
		/// Index into tutorialStrings of the popup page on screen; tutorialInput advances it one
		/// tap at a time.
		/// </summary>
		public int whichTutorial;
		public string[] tutorialStrings;
		public Renderer[] keepIcons;
		public Transform[] portraitButtons3;
		public TextMesh[] keepLevels;
		public Transform loadingText;
		public Transform battleButton;
		public Renderer litSword;
		/// <summary>
		/// Map being browsed on the map screen; battleStart copies it to DB.currentMap, while
		/// backing out of the map restores it from DB.
		/// </summary>
		public int currentMap;
		public Transform[] mapIcons;
		public Transform[] mapJunk;
		public Transform mapGeo;
		public Animation mapAnim;
		public TextMesh mapNameText;
		public TextPrint levelNameText;
		public TextPrint levelDescText;
		public Renderer[] recruitGearIcons;
		public TextPrint recruitNameText;
		public TextPrint recruitDescText;
		public TextPrint recruitPriceText;
		public TextPrint recruitClassText;
		public TextMesh goldText3;
		public TextMesh powerText2;
		public TextMesh armorText2;
		public TextMesh recruitNameSmall;
		public Renderer recruitCoinIcon;
		public Animation hireButtonAnim;
		public Transform hireScreen;
		public Animation hireScreenAnim;
		public TextMesh hireScreenText;
		public TextPrint skillNameText;
		public TextPrint skillDescText;
		public TextPrint classText;
		public Transform[] portraitButtons2;
		public Transform closeupGroup;
		public Renderer[] litLines;
		public Transform[] litSticks;
		public Renderer[] skillIcons;
		public Transform[] skillGreyouts;
		public TextMesh goldText2;
		public TextPrint itemNameText2;
		public TextPrint itemDescText2;
		public Renderer[] inventoryIcons2;
		public Renderer priceIcon2;
		public Renderer powerIcon2;
		public Renderer defenseIcon2;
		public TextPrint itemPowerText2;
		public TextPrint priceText2;
		public Transform[] portraitCovers;
		public Transform costLocation;
		public Transform vendorButton;
		public Animation vendorButtonAnim;
		public Renderer vendorButtonLight;
		public Transform upgradeButton;
		public Renderer upgradeButtonLight;
		public TextMesh powerText;
		public TextMesh armorText;
		public TextMesh goldText;
		public TextMesh nameText;
		public TextPrint itemNameText;
		public TextPrint itemDescText;
		public Renderer[] inventoryIcons;
		public Camera cameraLens;
		public Transform cameraTransform;
		public Animation wiperAnim;
		public LayerMask itemMask;
		public LayerMask partyMask;
		public LayerMask upgradeMask;
		public LayerMask cancelMask;
		public LayerMask okayMask;
		public LayerMask exitMask;
		public Transform select;
		public Animation selectAnim;
		public Transform partySelect;
		public Animation partySelectAnim;
		public Transform heldIcon;
		public Renderer heldIconRenderer;
		public Renderer priceIcon;
		public Renderer anvilIcon;
		public Renderer powerIcon;
		public Renderer defenseIcon;
		public TextPrint itemPowerText;
		public TextPrint priceText;
		public Transform[] portraitModels;
		public Transform[] characterSheetModels;
		public GameObject[] characterSheetWeapons;
		public Transform[] portraitButtons;
		public Transform[] redSquares;
		public Renderer[] equipArrows;
		/// <summary>
		/// While true, Update lowers BGMusic volume by the frame time every frame, so a volume of 1
		/// reaches 0 after about one second.
		/// </summary>
		public bool audioFade;
		/// <summary>
		/// Awake replaces this with a thirtieth of the screen width, e.g. 32 pixels on a 960-wide
		/// screen.
		/// </summary>
		float draggingThreshold = 20f;
		/// <summary>
		/// -1 means nothing is held; otherwise it holds the bag slot last picked, or in the tavern
		/// the gear icon code 1, 2 or 4.
		/// </summary>
		int pickedUpSlot = -1;
		float itemResetTimer;
		float displayGold;
		/// <summary>
		/// Party position 0-3 of the highlighted member, -1 for none; portrait taps swap with it
		/// when it is set.
		/// </summary>
		public int selectedPlayer;
		public AudioSource[] sounds;
		public int activeMenu;//0 = main//1 = shopmenu//2 = merchant//3 = skill//4 = tavern//5 = map//6 = save//7 = intro//8 = keep//9 = tutorial
		public Transform battleStartEffect;
		public Animation battleStartAnim;
		public Renderer musicRenderer;
		public Renderer soundRenderer;
		public Renderer[] saveSlotRenderers;
		/// <summary>
		/// Touch count clamped to 0..5, forced to 1 when the mouse stands in for a finger.
		/// </summary>
		int totalTouches;
		/// <summary>
		/// True on a frame where mouse input is treated as a touch, so Input.GetTouch is not
		/// called.
		/// </summary>
		bool fakeTap;
		/// <summary>
		/// 0 on a frame that ends a press (no contact, or the mouse button released), 1 while held;
		/// a 0 lets touchState return to ready.
		/// </summary>
		int touchReleaseCheck;
		Vector2 tapPosition;
		/// <summary>
		/// Screen point where the current press began, recorded by mainInput.
		/// </summary>
		Vector2 contactPosition;
		/// <summary>
		/// 0 means ready for a new press and -1 means this press was already handled, which stops a
		/// held press from acting every frame.
		/// </summary>
		int touchState;
		/// <summary>
		/// Scratch raycast fields shared by all handlers; Update can start a new handler coroutine
		/// each frame, so these can change while an older coroutine waits.
		/// </summary>
		Ray tempRay;
		RaycastHit tempHit;
		GameObject tempGO;
		Transform tempTransform;
		Transform tempTransform2;
		Renderer tempRenderer;
		Animation tempAnimation;
		/// <summary>
		/// Level index chosen on the map by levelGetSet and sent to the battle as DB.whichLevel;
		/// inventoryInput also accepts item taps only while it is -1.
		/// </summary>
		int whichSlotSelected;
		int oldSlot;
		/// <summary>
		/// -1 means no drop target; swapItems reads it and then resets it.
		/// </summary>
		int whichSlotToDrop = -1;
		/// <summary>
		/// Scratch value: the tavern's chosen gear item id, or the slot content held during
		/// swapItems.
		/// </summary>
		int tempValue = -1;
		/// <summary>
		/// Set during the short pauses after a press so that taps in the following frames are
		/// ignored until the wiper animation has run.
		/// </summary>
		bool avoidDoubleTap;
		/// <summary>
		/// Save slot that was active when the player went home, kept after DB.whichSaveSlot is
		/// reset.
		/// </summary>
		int saveWeJustQuit;
		int theFingerId;
		Touch touch;
		iPhoneKeyboard keyboard;
		// The name field opens empty.
		string keyBoardInput = "";
		bool weAreTyping;
		public TitleAnimation fadeOutLoadScreen;
		public TitleAnimation fadeInMainMenu;
		public Transform warningScreen;
		public Animation warningScreenAnim;
		public Renderer[] deleteRenderers;
		public Renderer newGame1;
		public Renderer newGame2;
		public Renderer newGame3;
		public Renderer save1Name;
		public Renderer save2Name;
		public Renderer save3Name;
		public Transform name1Transform;
		public Transform name2Transform;
		public Transform name3Transform;
		public Renderer save1Time;
		public Renderer save2Time;
		public Renderer save3Time;
		public TextMesh save1NameText;
		public TextMesh save2NameText;
		public TextMesh save3NameText;
		public TextMesh save1TimeText;
		public TextMesh save2TimeText;
		public TextMesh save3TimeText;
		int intro = 1;
		public Transform narrator;
		public Animation narratorAnim;
		public Renderer speechBalloon;
		public Transform[] corners;
		public TextPrint speechText;
		public Transform speechTextTransform;
		public string[] dialogStrings;
		public Renderer[] narratorRenderer;
		public TextMesh upgradeWindowText;
		public Renderer upgradeWindowIcon;
		public Transform upgradeWindow;
		public Animation upgradeWindowAnim;
		public Transform vendorWindow;
		public Animation vendorWindowAnim;
		public Renderer vendorWindowIcon;
		public TextMesh vendorWindowName;
		public TextMesh vendorWindowPrice;
		public TextMesh vendorWindowText;
		public TextMesh vendorWindowText2;
		float musicTime;
		public AudioSource BGMusic;

		public virtual void Awake() {
				draggingThreshold = Screen.width / 30.0f;
				// GameObject.Find returns null when no object has exactly this name, and the
				// GetComponent call then throws, so the Database object must already be in the
				// scene.
				DB = (Database)GameObject.Find("**DATABASE").GetComponent("Database");
				
				// A fresh boot opens the save-slot screen (menu 6) instead of the main menu.
				if(DB.freshBoot == true) {
						activeMenu = 6;//6 = saveMenu
						updateLoadScreen();
						// Only on the very first run: the untouched starting state is written to
						// slot 4, which the home button later loads to clear state before another
						// slot is chosen.
						if(PlayerPrefs.GetInt("cleansave") != 1) {
								PlayerPrefs.SetInt("cleansave", 1);
								DB.whichSaveSlot = 4;
								DB.save();
						}
				} else {
						fadeInMainMenu.enabled = true;
						
						// On a new game's first visit the map resets to 0 and tutorial page 0
						// opens; activeMenu 9 hands input to tutorialInput until that chain ends.
						if(DB.tutorial) {
								DB.currentMap = 0;
								whichTutorial = 0;
								// Local y 0.7 brings the popup on screen; tutorialInput hides it
								// again by moving it to y 10.
								float providedZ = 0.7f;
								Vector3 newPosition = tutorialText.localPosition;
								newPosition.y = providedZ;
								tutorialText.localPosition = newPosition;
								tutorialTextBG.enabled = true;
								tutorialTextText.text = tutorialStrings[0];
								activeMenu = 9;
						} else if(DB.level5reminder == 1) {
								bool hasLevel5 = false;
								for(int i = 0; i < 4; i++) {
										// -1 marks an empty party position and is checked before
										// partyDB is indexed.
										if(DB.party[i] != -1 && DB.partyDB[DB.party[i]].level >= 5)
												hasLevel5 = true;
								}
								if(hasLevel5) {
										DB.level5reminder = 0;
										whichTutorial = 13;
										float providedZ = 0.7f;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = providedZ;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = true;
										tutorialTextText.text = tutorialStrings[13];
										activeMenu = 9;
								}
						}
						// Cleared and saved at once, so the opening tutorial is not offered again
						// from this save.
						DB.tutorial = false;
						currentMap = DB.currentMap;
						DB.save();
				}

				
				// Colliders are added at runtime so the raycasts can hit the item, skill and keep
				// icons; each array must hold at least as many entries as its loop count (24, 28,
				// 12, 12).
				BoxCollider newCollider = null;
				for(int i = 0; i < 24; i++) {
						newCollider = (BoxCollider)inventoryIcons[i].gameObject.AddComponent("BoxCollider");
						newCollider.size = new Vector3(1.3f, 1.3f, 0.1f);
				}
				for(int i = 0; i < 28; i++) {
						newCollider = (BoxCollider)inventoryIcons2[i].gameObject.AddComponent("BoxCollider");
						newCollider.size = new Vector3(1.3f, 1.3f, 0.1f);
				}
				for(int i = 0; i < 12; i++) {
						newCollider = (BoxCollider)skillIcons[i].gameObject.AddComponent("BoxCollider");
						newCollider.size = new Vector3(1.3f, 1.3f, 0.1f);
				}
				for(int i = 0; i < 12; i++) {
						// Keep icons get a slightly smaller hit square, 1.1 instead of 1.3.
						newCollider = (BoxCollider)keepIcons[i].gameObject.AddComponent("BoxCollider");
						newCollider.size = new Vector3(1.1f, 1.1f, 0.1f);
				}
				iPhoneKeyboard.autorotateToPortrait = false;
				iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
				iPhoneKeyboard.autorotateToLandscapeLeft = false;
				iPhoneKeyboard.autorotateToLandscapeRight = false;
				// The narrator's select clip plays additively on layer 1, so it blends over the
				// base clip instead of replacing it.
				narratorAnim["select"].layer = 1;
				narratorAnim["select"].blendMode = AnimationBlendMode.Additive;
				// Applies the saved sound setting before any menu plays an effect.
				muteSoundEffects();
				if(DB.musicEnabled)
						BGMusic.Play();
				else {
					// A disabled setting is shown by dropping its toggle icon to 30% alpha.
					Color c = musicRenderer.material.color;
					c.a = 0.3f;
					musicRenderer.material.color = c;
				}
				if(!DB.soundEnabled) {
					Color c = soundRenderer.material.color;
					c.a = 0.3f;
					soundRenderer.material.color = c;
				}
		}
		
		/// <summary>
		/// Sets every source in sounds to volume 0 or 1 from DB.soundEnabled; turning sound on
		/// restores a flat 1, whatever each volume was before.
		/// </summary>
		public virtual void muteSoundEffects() {
			if(!DB.soundEnabled) {
				for (int i = 0; i < sounds.Length; i++)
					sounds[i].volume = 0;
			} else if(DB.soundEnabled == true) {
				for (int i = 0; i < sounds.Length; i++)
					sounds[i].volume = 1;
			}
		}
		
		public virtual void Update() {
				orientScreen();
				// A fresh coroutine starts each frame for the active menu, and handlers that wait
				// keep running while newer ones start; this is why they share touchState and
				// avoidDoubleTap.
				if(activeMenu == 0) StartCoroutine(mainInput());
				else if(activeMenu == 1) StartCoroutine(InventoryMenu());
				else if(activeMenu == 2) StartCoroutine(new MerchantTouchControls(this).GetEnumerator());
				else if(activeMenu == 3) StartCoroutine(AcademyTouchControls());
				else if(activeMenu == 4) StartCoroutine(TavernTouchControls());
				else if(activeMenu == 5) StartCoroutine(MapTouchControls());
				else if(activeMenu == 6) StartCoroutine(SaveTouchControls());
				else if(activeMenu == 7) introSequence();
				else if(activeMenu == 8) StartCoroutine(PartyTouchControls());
				else if(activeMenu == 9) tutorialInput();
				if(audioFade)	BGMusic.volume = BGMusic.volume - Time.deltaTime;
				// Play time accumulates in every menu, including while a popup is open.
				DB.timePlayed += Time.deltaTime;
		}

		/// <summary>
		/// Armory tap handler: it splits the screen into columns by x and acts once per press.
		/// </summary>
		public virtual IEnumerator inventoryInput() {
				// Starts at 0 so that a frame with no finger and no held mouse button reads as a
				// release.
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				
				// With no real touch, a held or just-released left mouse button becomes one touch
				// at the cursor; on the release frame touchReleaseCheck stays 0.
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						
						if(!fakeTap) {
								// Only the first touch is read; any other fingers are ignored.
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						// Acting only when touchState is 0, then setting it to -1, makes a held
						// press fire once.
						if(touchState == 0) {
								touchState = -1;
								// Left eighth of the screen, e.g. x below 128 on a 1024-wide
								// screen: any tap there goes back to the main menu, and the name
								// is saved only when the exit button itself is hit.
								if(tapPosition.x < Screen.width / 8.0f) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, exitMask)) {
												DB.setName(0, nameText.text);
												DB.save();
										}
										activeMenu = 0;
										updateEquipArrows(99999);
										exitCharacterCloseup();
								} else if(tapPosition.x < Screen.width / 4.0f + Screen.width / 8.0f) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, partyMask)) {
												tempTransform = tempHit.transform;
												for(int i = 0; i < 4; i++) {
														if(tempTransform == portraitButtons[i]) {
																// With a member already selected, tapping a portrait
																// swaps the two party positions; otherwise a tapped
																// filled position becomes the selection.
																if(selectedPlayer != -1) {
																		shuffleCharacterToPosition(selectedPlayer, i);
																}
																else {
																		// Any held item goes back first so that it is not
																		// left floating when the selection changes.
																		if(pickedUpSlot != -1) returnItemToRestingPosition(pickedUpSlot);
																		refreshCharacterSheet();
																		if(DB.party[i] != -1) {
																				unlitPortraitButtons();
																				selectedPlayer = i;
																				litLines[i].material.color = Color.white;
																				litSticks[i].position = new Vector3(-2, 9, -3);
																				// Marks the bag items that the newly selected
																				// member's class cannot use.
																				seekOutItems(DB.partyDB[DB.party[i]].characterClass);
																				UpdateInventory();
																		}
																}
														}
												}
										}
								}
								// The upgrade and item raycasts run for a tap in any column, after
								// the column checks above.
								tempRay = cameraLens.ScreenPointToRay(tapPosition);
								if(Physics.Raycast(tempRay, out tempHit, 100f, upgradeMask)) {
										tempTransform = tempHit.transform;
										if(tempTransform == upgradeButton) {
												// Trace with level 5 and price text ": 3": the level
												// becomes 2. With level 3 it becomes 0 and then 12,
												// and any result above 12 becomes 0 and then 12 too.
												int previousLevel = DB.level;
												DB.level = DB.level - upgradeStringNumber();
												if(DB.level > 12) DB.level = 0;
												if(DB.level == 0) DB.level = 12;
												// levelStoneLevel loses the new level, and 0 is read
												// as 12 while anything above 12 is read as 1.
												DB.levelStoneLevel = DB.levelStoneLevel - DB.level;
												if(DB.levelStoneLevel == 0) DB.levelStoneLevel = 12;
												if(DB.levelStoneLevel > 12) DB.levelStoneLevel = 1;
												// Progress changes by the level difference only
												// while the level is below 12, and it is capped at
												// 14.
												if(DB.level < 12) {
														DB.levelStoneProgress += DB.level - previousLevel;
														if(DB.levelStoneProgress >= 15) DB.levelStoneProgress = 14;
												}
												sounds[4].Play();
										}
								}
								tempRay = cameraLens.ScreenPointToRay(tapPosition);
								// Item taps count only while whichSlotSelected is -1.
								if(Physics.Raycast(tempRay, out tempHit, 100f, itemMask) && whichSlotSelected == -1) {
										tempTransform = tempHit.transform;
										for(int i = 0; i < 24; i++) {
												if(tempTransform == inventoryIcons[i].transform) {
														// Only unequipped items in the armory menu refresh
														// the description, but pickedUpSlot still takes the
														// tapped slot below in every case.
														if(activeMenu == 1 && DB.invDB[i].isEquipped == false) {
																if(pickedUpSlot != -1 && pickedUpSlot != i) returnItemToRestingPosition(pickedUpSlot);
																updateIconText(i, selectedPlayer);
																priceIcon.material.color = Color.white;
																powerIcon.material.color = Color.white;
																anvilIcon.renderer.enabled = false;
																priceText.color = Color.white;
																itemPowerText.color = Color.white;
																// itemID >= 0 marks a real item. upgradeModulo 0
																// shows the anvil and turns the stats red, above 5
																// turns them green, and 1 to 5 leaves them white.
																if(DB.invDB[i].itemID >= 0 && DB.invDB[i].upgradeModulo == 0) {
																		anvilIcon.renderer.enabled = true;
																		itemPowerText.color = new Color(1, 0, 0);
																		priceText.color = new Color(1, 0, 0);
																		defenseIcon.material.color = new Color(1, 0, 0);
																		powerIcon.material.color = new Color(1, 0, 0);
																} else if(DB.invDB[i].itemID >= 0 && DB.invDB[i].upgradeModulo > 5) {
																		itemPowerText.color = Color.green;
																		defenseIcon.material.color = Color.green;
																		powerIcon.material.color = Color.green;
																		priceText.color = Color.green;
																}
														}
														pickedUpSlot = i;
												}
										}
								}
						}
				} else if(touchState != 0) {
						// The first frame with no contact after a press is the release.
						if(touchReleaseCheck == 0) {
								touchState = 0;
								// A release drops the held item onto whichSlotToDrop when a target
								// is set.
								if(whichSlotToDrop != -1) swapItems(pickedUpSlot, 0);
										// The sound and the pause run on every release, whether or
										// not an item moved; avoidDoubleTap blocks new input for
										// about 0.28 seconds.
										avoidDoubleTap = true;
										randomItemPickupSound();
										yield return new WaitForSeconds(0.06f);
										yield return new WaitForSeconds(0.22f);
										avoidDoubleTap = false;
						}
				}
		}
		
		/// <summary>
		/// merchantArrows 0–3 belong to party positions 0–3 for a better item, and 4–7 for a worse
		/// one. gear[0] is the weapon and gear[1] the armor. Equal power moves no arrow. usableBy
		/// is indexed by class minus 1, so classes start at 1. whichItem 99999 means no item and
		/// moves no arrow.
		/// </summary>
		public virtual void updateEquipArrows(int whichItem) {
				for(int i = 0; i < 4; i++) {
						// Empty positions and the 99999 sentinel are skipped before any itemDB
						// lookup.
						if(DB.party[i] != -1 && whichItem != 99999) {
								// Members whose class cannot use the item get no arrow.
								if(!DB.itemDB[whichItem].usableBy[DB.partyDB[DB.party[i]].characterClass - 1])
										continue;
								// Armor offered to a member with no armor (gear[1] == -1) counts
								// as better; this is tested before the power comparison, which
								// would otherwise index itemDB with -1.
								if(DB.itemDB[whichItem].itemType == "armor" && DB.partyDB[DB.party[i]].gear[1] == -1) {
										int xPosition = 0;
										Vector3 position = merchantArrows[i].position;
										// Setting the arrow's world y to 0 brings it into view.
										position.y = xPosition;
										merchantArrows[i].position = position;
								} else if((DB.itemDB[whichItem].itemType == "weapon" && DB.itemDB[whichItem].power > DB.itemDB[DB.partyDB[DB.party[i]].gear[0]].power) || (DB.itemDB[whichItem].itemType == "armor" && DB.itemDB[whichItem].power > DB.itemDB[DB.partyDB[DB.party[i]].gear[1]].power)) {
										int xPosition = 0;
										Vector3 position = merchantArrows[i].position;
										position.y = xPosition;
										merchantArrows[i].position = position;
								} else if((DB.itemDB[whichItem].itemType == "weapon" && DB.itemDB[whichItem].power < DB.itemDB[DB.partyDB[DB.party[i]].gear[0]].power) || (DB.itemDB[whichItem].itemType == "armor" && DB.itemDB[whichItem].power < DB.itemDB[DB.partyDB[DB.party[i]].gear[1]].power)) {
										int xPosition = 0;
										Vector3 position = merchantArrows[i + 4].position;
										position.y = xPosition;
										merchantArrows[i + 4].position = position;
								}
						}
				}
		}
		
		public virtual IEnumerator mainInput() {
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						
						if(!fakeTap) {
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						if(touchState == 0) {
								touchState = -1;
								// Records where this press began.
								contactPosition = tapPosition;
								tempRay = cameraLens.ScreenPointToRay(tapPosition);
								// Taps during the post-press pauses are ignored; tempTransform is
								// a shared field, and this check stops later coroutines from
								// changing it before the menu switch below reads it.
								if(Physics.Raycast(tempRay, out tempHit, 100f, okayMask) && !avoidDoubleTap) {
										tempTransform = tempHit.transform;
										// Every button except home replays its own Animation;
										// calling Stop first makes a repeated press restart the
										// clip from the beginning.
										if(tempTransform.name != "home") {
												tempAnimation = (Animation)tempTransform.GetComponent(typeof(Animation));
												tempAnimation.Stop();
												tempAnimation.Play();
										}
										// Sequence: click sound, 0.06 s pause, wiper enters, 0.22
										// s pause, the menu switches behind the wiper, then the
										// wiper exits.
										avoidDoubleTap = true;
										sounds[3].Play();
										yield return new WaitForSeconds (0.06f);
										wiperAnim.Play("enter");
										yield return new WaitForSeconds (0.22f);
										avoidDoubleTap = false;
										if(tempTransform.name == "armory") {
												activeMenu = 1;
												// Each menu sits at its own camera x: armory 0,
												// merchant -40, academy -60, tavern -80, map 20,
												// keep -100, save screen 40.
												int xPosition = 0;
												Vector3 newPosition = cameraTransform.position;
												newPosition.x = xPosition;
												cameraTransform.position = newPosition;
												xPosition = 0;
												// The merchant arrows follow the camera for the two
												// menus that use them, armory and merchant.
												newPosition = merchantArrowsRoot.position;
												newPosition.x = xPosition;
												merchantArrowsRoot.position = newPosition;
												resetMenus();
												// First-visit flags are cleared when used, so each
												// intro page shows once; activeMenu 9 overrides the
												// menu just set, and the last page of the chain in
												// tutorialInput sets it back.
												if(DB.armoryFirstVisit == 1) {
														DB.armoryFirstVisit = 0;
														activeMenu = 9;
														whichTutorial = 4;
														float providedZ = 0.7f;
														Vector3 newPosition2 = tutorialText.localPosition;
														newPosition2.y = providedZ;
														tutorialText.localPosition = newPosition2;
														tutorialTextText.text = tutorialStrings[4];
														tutorialTextBG.enabled = true;
												}
										} else if(tempTransform.name == "merchant") {
												activeMenu = 2;
												int xPosition = -40;
												Vector3 newPosition = cameraTransform.position;
												newPosition.x = xPosition;
												cameraTransform.position = newPosition;
												xPosition = -40;
												newPosition = merchantArrowsRoot.position;
												newPosition.x = xPosition;
												merchantArrowsRoot.position = newPosition;
												resetMenus();
												if(DB.merchantFirstVisit == 1) {
														DB.merchantFirstVisit = 0;
														activeMenu = 9;
														whichTutorial = 8;
														float providedZ = 0.7f;
														Vector3 newPosition2 = tutorialText.localPosition;
														newPosition2.y = providedZ;
														tutorialText.localPosition = newPosition2;
														tutorialTextText.text = tutorialStrings[8];
														tutorialTextBG.enabled = true;
												}
										} else if(tempTransform.name == "academy") {
												activeMenu = 3;
												int xPosition = -60;
												Vector3 newPosition = cameraTransform.position;
												newPosition.x = xPosition;
												cameraTransform.position = newPosition;
												resetMenus();
												if(DB.academyFirstVisit == 1) {
														DB.academyFirstVisit = 0;
														activeMenu = 9;
														whichTutorial = 2;
														float providedZ = 0.7f;
														Vector3 newPosition2 = tutorialText.localPosition;
														newPosition2.y = providedZ;
														tutorialText.localPosition = newPosition2;
														tutorialTextText.text = tutorialStrings[2];
														tutorialTextBG.enabled = true;
												}
										} else if(tempTransform.name == "tavern") {
												// The tavern refreshes which characters can be hired
												// before it is shown.
												unlockPlayableCharacters();
												activeMenu = 4;
												int xPosition = -80;
												Vector3 newPosition = cameraTransform.position;
												newPosition.x = xPosition;
												cameraTransform.position = newPosition;
												resetMenus();
										} else if(tempTransform.name == "battle") {
												// On entry the battle button is placed at world y 8;
												// mapInput raises it to local y 30 on the first hit
												// and starts the battle on a hit while it is at 30.
												int xPosition = 8;
												Vector3 newPosition2 = battleButton.position;
												newPosition2.y = xPosition;
												battleButton.position = newPosition2;
												activeMenu = 5;
												xPosition = 20;
												Vector3 newPosition = cameraTransform.position;
												newPosition.x = xPosition;
												cameraTransform.position = newPosition;
												resetMenus();
										} else if(tempTransform.name == "keep") {
												activeMenu = 8;
												int xPosition = -100;
												Vector3 newPosition = cameraTransform.position;
												newPosition.x = xPosition;
												cameraTransform.position = newPosition;
												resetMenus();
												if(DB.keepFirstVisit == 1) {
														DB.keepFirstVisit = 0;
														activeMenu = 9;
														whichTutorial = 11;
														float providedZ = 0.7f;
														Vector3 newPosition3 = tutorialText.localPosition;
														newPosition3.y = providedZ;
														tutorialText.localPosition = newPosition3;
														tutorialTextText.text = tutorialStrings[11];
														tutorialTextBG.enabled = true;
												}
										} else if(tempTransform.name == "home") {
												// Home saves the current slot, loads the clean
												// snapshot in slot 4 to reset state, then uses slot
												// 0 and freshBoot to return the game to the save
												// screen as at boot.
												activeMenu = 6;
												currentMap = 0;
												int xPosition = 40;
												Vector3 newPosition = cameraTransform.position;
												newPosition.x = xPosition;
												cameraTransform.position = newPosition;
												saveWeJustQuit = DB.whichSaveSlot;
												DB.save();
												DB.whichSaveSlot = 4;
												DB.load();
												DB.whichSaveSlot = 0;
												DB.freshBoot = true;
												updateLoadScreen();
												// The load screen's fade is switched off and the
												// three slot buttons are dimmed to 0.25 grey.
												fadeOutLoadScreen.myRenderer.enabled = false;
												fadeOutLoadScreen.idleTime = 0.1f;
												fadeOutLoadScreen.enabled = false;
												saveSlotRenderers[0].material.color = new Color(0.25f, 0.25f, 0.25f);
												saveSlotRenderers[1].material.color = new Color(0.25f, 0.25f, 0.25f);
												saveSlotRenderers[2].material.color = new Color(0.25f, 0.25f, 0.25f);
										}
										wiperAnim.Play("exit");
								}
						}
				}
				// A frame with no press, or the mouse-up frame, sets touchState back to 0 so the
				// next press can act.
				if(touchReleaseCheck == 0) touchState = 0;
		}

		/// <summary>
		/// Merchant tap handler. Columns on a 1024-wide screen: below 128 exits, 128 to 768 is the
		/// merchant's stock, 768 to 896 is the player's bag, and anything to the right does nothing
		/// here.
		/// </summary>
		public virtual IEnumerator storeInput() {
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						
						if(!fakeTap) {
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						if(touchState == 0) {
								touchState = -1;
								// An open vendor or upgrade window (local y above 0) closes on any
								// tap outside the right seventh of the screen, and that tap does
								// nothing else.
								if(vendorWindow.localPosition.y > 0 && tapPosition.x < Screen.width - (Screen.width / 7.0f)) {
										sounds[3].Play();
										// The window is parked at local y 11, with its x taken
										// from its screen height; e.g. screen y 400 on a 768-high
										// screen gives 400 / 769 * 30, about 15.6.
										float x = cameraLens.WorldToScreenPoint(vendorWindow.position).y;
										vendorWindow.localPosition = new Vector3(x / (Screen.height + 1) * 30, 11, 0);
										DB.save();
										yield break;
								} else if(upgradeWindow.localPosition.y > 0 && tapPosition.x < Screen.width - (Screen.width / 7.0f)) {
										sounds[3].Play();
										float x = cameraLens.WorldToScreenPoint(upgradeWindow.position).y;
										upgradeWindow.localPosition = new Vector3(x / (Screen.height + 1) * 30, 11, 0);
										DB.save();
										yield break;
								}
								if(tapPosition.x < Screen.width / 8.0f) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, exitMask)) {
												DB.setName(0, nameText.text);
												DB.save();
										}
										activeMenu = 0;
										updateEquipArrows(99999);
										exitCharacterCloseup();
								} else if(tapPosition.x > Screen.width / 8.0f && tapPosition.x < Screen.width - (Screen.width / 4.0f)) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, itemMask)) {
												tempTransform = tempHit.transform;
												for(int i = 0; i < 28; i++) {
														if(tempTransform == inventoryIcons2[i].transform) {
																// Alpha 0.6 marks a stock icon as buyable; the test
																// is an exact float comparison, so the icon colour
																// must be set to exactly that value.
																if(inventoryIcons2[i].material.color.a == 0.6f) {
																		sounds[0].Play();
																		//place confirmation window above selected item
																		if(pickedUpSlot != -1) returnItemToRestingPosition(pickedUpSlot);
																		DB.save();
																		vendorWindowIcon.material.mainTexture = inventoryIcons2[i].material.mainTexture;
																		vendorWindowIcon.material.color = new Color(1, 1, 1, 0.75f);
																		vendorWindowName.text = itemNameText2.myText;
																		priceText2.color = Color.white;
																		vendorWindowPrice.text = itemPowerText2.myText;
																		vendorWindowPrice.color = Color.white;
																		// Inventory entries index itemDB one below their
																		// value here. The cost is price minus half the price
																		// in integer division, so it rounds up: a price of
																		// 15 costs 15 - 7 = 8. Short gold turns the price
																		// red and takes nothing; otherwise the gold is taken
																		// as the window opens.
																		if(DB.gold < DB.itemDB[DB.inventory[i] - 1].price - (DB.itemDB[DB.inventory[i] - 1].price / 2)) {
																				priceText2.color = new Color(1, 0, 0);
																				vendorWindowPrice.color = new Color(1, 0, 0);
																		} else {
																				DB.gold = DB.gold - (DB.itemDB[DB.inventory[i] - 1].price - (DB.itemDB[DB.inventory[i] - 1].price / 2));
																		}
																		float provided = cameraLens.WorldToScreenPoint(inventoryIcons2[i].transform.position).y;
																		float y = provided / (Screen.height + 1) * 30;
																		// The y terms cancel, so the window opens at a local
																		// y of about 3 whichever icon was tapped.
																		vendorWindow.localPosition = new Vector3(0, y + (1.45f + 1.55f - y), 0);
																		// Rewinding the Action clip to time 0 at speed 1
																		// makes it play from the start each time.
																		vendorWindowAnim.Stop();
																		vendorWindowAnim["Action"].speed = 1.0f;
																		vendorWindowAnim["Action"].time = 0;
																		vendorWindowAnim["Action"].normalizedSpeed = 1.0f;
																		vendorWindowAnim.Play();
																		pickedUpSlot = i;
																}
														}
												}
										}
								} else if(tapPosition.x < Screen.width - (Screen.width / 4.0f) + Screen.width / 8.0f) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, itemMask)) {
												tempTransform = tempHit.transform;
												for(int i = 0; i < 24; i++) {
														if(tempTransform == inventoryIcons[i].transform) {
																if(activeMenu == 2 && DB.invDB[i].isEquipped == false) {
																		if(pickedUpSlot != -1 && pickedUpSlot != i) returnItemToRestingPosition(pickedUpSlot);
																		updateIconText(i, selectedPlayer);
																		priceIcon.material.color = Color.white;
																		powerIcon.material.color = Color.white;
																		anvilIcon.renderer.enabled = false;
																		priceText.color = Color.white;
																		// A printed power of 0 or below is marked red;
																		// int.Parse throws if the printed text is not a
																		// plain integer.
																		if(DB.invDB[i].itemID >= 0 && int.Parse(itemPowerText.myText) <= 0) {
																				powerIcon.material.color = new Color(1, 0, 0);
																				itemPowerText.color = new Color(1, 0, 0);
																		}
																		pickedUpSlot = i;
																}
														}
												}
										}
								}
						}
				} else {
						if(touchReleaseCheck == 0) touchState = 0;
				}
		}
		
		/// <summary>
		/// Academy tap handler: it closes an open window, exits from the left eighth, or selects
		/// members and moves skills among the party portraits.
		/// </summary>
		public virtual IEnumerator skillsInput() {
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						
						if(!fakeTap) {
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						if(touchState == 0) {
								touchState = -1;
								// The same window close as in the merchant, without saving.
								if(vendorWindow.localPosition.y > 0 && tapPosition.x < Screen.width - (Screen.width / 7.0f)) {
										sounds[3].Play();
										float x = cameraLens.WorldToScreenPoint(vendorWindow.position).y;
										vendorWindow.localPosition = new Vector3(x / (Screen.height + 1) * 30, 11, 0);
										yield break;
								} else if(upgradeWindow.localPosition.y > 0 && tapPosition.x < Screen.width - (Screen.width / 7.0f)) {
										sounds[3].Play();
										float x = cameraLens.WorldToScreenPoint(upgradeWindow.position).y;
										upgradeWindow.localPosition = new Vector3(x / (Screen.height + 1) * 30, 11, 0);
										yield break;
								}
								if(tapPosition.x < Screen.width / 8.0f) {
										activeMenu = 0;
										// Leaving parks the four red squares off at x -44.
										for(int i = 0; i < 4; i++)
												redSquares[i].position = new Vector3(-44, redSquares[i].position.y, -6);
								} else if(tapPosition.x < Screen.width / 4.0f + (Screen.width / 8.0f)) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, partyMask)) {
												tempTransform = tempHit.transform;
												for(int i = 0; i < 4; i++) {
														if(tempTransform == portraitButtons[i]) {
																if(selectedPlayer != -1) {
																		// With a member selected, tapping another filled
																		// portrait moves skill 1 if both members have it
																		// unlocked, otherwise skill 2. Their stored icon
																		// coordinates swap, both icons are moved and
																		// redrawn, and the selection moves to the tapped
																		// member.
																		if(i != selectedPlayer && DB.party[i] != -1 && DB.partyDB[DB.party[i]].skill1TimesUnlocked > 0 && DB.partyDB[DB.party[selectedPlayer]].skill1TimesUnlocked > 0) {
																				float oldX = DB.partyDB[DB.party[i]].skill1X;
																				float oldY = DB.partyDB[DB.party[i]].skill1Y;
																				DB.partyDB[DB.party[i]].skill1X = DB.partyDB[DB.party[selectedPlayer]].skill1X;
																				DB.partyDB[DB.party[i]].skill1Y = DB.partyDB[DB.party[selectedPlayer]].skill1Y;
																				DB.partyDB[DB.party[selectedPlayer]].skill1X = oldX;
																				DB.partyDB[DB.party[selectedPlayer]].skill1Y = oldY;
																				moveSkillLongDistance(i, selectedPlayer, 0);
																				moveSkillLongDistance(selectedPlayer, i, 0);
																				swapSkillStuff(i, selectedPlayer, 0);
																				swapSkillStuff(selectedPlayer, i, 0);
																				UpdateInventory();
																				// The red square marker moves from the old selection
																				// to the tapped portrait, with z lowered by 2.
																				redSquares[selectedPlayer].position = new Vector3(-44, redSquares[selectedPlayer].position.y, -6);
																				redSquares[i].position = portraitButtons[i].position;
																				redSquares[i].position = new Vector3(redSquares[i].position.x, redSquares[i].position.y, redSquares[i].position.z - 2);
																				selectedPlayer = i;
																		} else if(i != selectedPlayer && DB.party[i] != -1) {
																				float oldX = DB.partyDB[DB.party[i]].skill2X;
																				float oldY = DB.partyDB[DB.party[i]].skill2Y;
																				DB.partyDB[DB.party[i]].skill2X = DB.partyDB[DB.party[selectedPlayer]].skill2X;
																				DB.partyDB[DB.party[i]].skill2Y = DB.partyDB[DB.party[selectedPlayer]].skill2Y;
																				DB.partyDB[DB.party[selectedPlayer]].skill2X = oldX;
																				DB.partyDB[DB.party[selectedPlayer]].skill2Y = oldY;
																				moveSkillLongDistance(i, selectedPlayer, 1);
																				moveSkillLongDistance(selectedPlayer, i, 1);
																				swapSkillStuff(i, selectedPlayer, 1);
																				swapSkillStuff(selectedPlayer, i, 1);
																				UpdateInventory();
																				redSquares[selectedPlayer].position = new Vector3(-44, redSquares[selectedPlayer].position.y, -6);
																				redSquares[i].position = portraitButtons[i].position;
																				redSquares[i].position = new Vector3(redSquares[i].position.x, redSquares[i].position.y, redSquares[i].position.z - 2);
																				selectedPlayer = i;
																		}
																}
																else {
																		// While the level-5 reminder is pending, the first
																		// portrait tap shows tutorial page 13 instead and
																		// ends the tap.
																		if(DB.level5reminder == 1) {
																				whichTutorial = 13;
																				activeMenu = 9;
																				float providedZ = 0.7f;
																				Vector3 newPosition3 = tutorialText.localPosition;
																				newPosition3.y = providedZ;
																				tutorialText.localPosition = newPosition3;
																				tutorialTextText.text = tutorialStrings[13];
																				tutorialTextBG.enabled = true;
																				yield break;
																		}
																		refreshCharacterSheet();
																		// Only filled positions holding a member of level 5
																		// or higher can be selected.
																		if(DB.party[i] != -1 && DB.partyDB[DB.party[i]].level >= 5) {
																				unlitPortraitButtons();
																				selectedPlayer = i;
																				litLines[i].material.color = Color.white;
																				litSticks[i].position = new Vector3(-2, 9, -3);
																		} else continue;
																}
														}
												}
										}
								}
						}
				} else {
						if(touchReleaseCheck == 0) touchState = 0;
				}
		}

		public virtual IEnumerator tavernInput() {
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						if(!fakeTap) {
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						if(touchState == 0) {
								touchState = -1;
								// While the hire button animates and the gold covers the cost,
								// taps are ignored; the cost is the hire text times 100, so a text
								// of 3 needs 300 gold.
								if(hireButtonAnim.isPlaying && (int.Parse(hireScreenText.text) * 100) <= DB.gold) {
										yield break;
								}
								if(tapPosition.x < Screen.width / 8.0f) {
										activeMenu = 0;
								} else if(tapPosition.x > Screen.width / 8.0f && tapPosition.x < Screen.width - (Screen.width / 4.0f)) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, upgradeMask)) {
												tempTransform = tempHit.transform;
												// Gear icon 0 responds when optionsTables[7] is
												// above 0 and icon 1 when it is above 1; the gear
												// comes from the party entry at optionsTables[6].
												if(tempTransform == recruitGearIcons[0].transform && DB.optionsTables[7] > 0) {
														// Both arms of the pickedUpSlot test do the same
														// thing: upgradeModulo 0 colours the stat icons red,
														// and any other value colours them green.
														if(pickedUpSlot == -1) {
																tempValue = DB.partyDB[DB.optionsTables[6]].gear[0];
																if(DB.itemDB[tempValue].upgradeModulo == 0) {
																		defenseIcon2.material.color = new Color(1, 0, 0);
																		powerIcon2.material.color = new Color(1, 0, 0);
																} else {
																		defenseIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																		powerIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																}
														} else {
																tempValue = DB.partyDB[DB.optionsTables[6]].gear[0];
																if(DB.itemDB[tempValue].upgradeModulo == 0) {
																		defenseIcon2.material.color = new Color(1, 0, 0);
																		powerIcon2.material.color = new Color(1, 0, 0);
																} else {
																		defenseIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																		powerIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																}
														}
														// pickedUpSlot records which gear icon was shown, 1
														// or 2; a release sets it to 4.
														pickedUpSlot = 1;
														priceText2.color = Color.white;
														itemPowerText2.color = Color.white;
														// 99999 makes updateIconText treat tempValue as an
														// item id, not a bag slot.
														updateIconText(tempValue, 99999);
												} else if(tempTransform == recruitGearIcons[1].transform && DB.optionsTables[7] > 1) {
														if(pickedUpSlot == -1) {
																tempValue = DB.partyDB[DB.optionsTables[6]].gear[1];
																if(DB.itemDB[tempValue].upgradeModulo == 0) {
																		defenseIcon2.material.color = new Color(1, 0, 0);
																		powerIcon2.material.color = new Color(1, 0, 0);
																} else {
																		defenseIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																		powerIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																}
														} else {
																tempValue = DB.partyDB[DB.optionsTables[6]].gear[1];
																if(DB.itemDB[tempValue].upgradeModulo == 0) {
																		defenseIcon2.material.color = new Color(1, 0, 0);
																		powerIcon2.material.color = new Color(1, 0, 0);
																} else {
																		defenseIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																		powerIcon2.material.color = new Color(0.15f, 0.8f, 0.15f);
																}
														}
														pickedUpSlot = 2;
														priceText2.color = Color.white;
														itemPowerText2.color = Color.white;
														updateIconText(tempValue, 99999);
												}
										}
								}
   						}
   				} else {
   						if(touchReleaseCheck == 0)  {
   								touchState = 0;
   								pickedUpSlot = 4;
   						}
   				}
		}

		public virtual IEnumerator mapInput() {
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						
						if(!fakeTap) {
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						if(touchState == 0) {
								touchState = -1;
								if(tapPosition.x < Screen.width / 8.0f) {
										activeMenu = 0;
								} else if(tapPosition.x > Screen.width / 8.0f && tapPosition.x < Screen.width - (Screen.width / 4.0f)) {
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										if(Physics.Raycast(tempRay, out tempHit, 100f, upgradeMask)) {
												tempTransform = tempHit.transform;
												// Tapping the map itself backs out: the browsed map
												// reverts to the saved one and the map plays in
												// reverse.
												if(tempTransform == mapGeo) {
														currentMap = DB.currentMap;
														activeMenu = 0;
														mapAnim.Play("reverse");
												} else {
														// Any other hit on this mask is the battle button:
														// the first hit raises it to local y 30, and a hit
														// while it is at 30 starts the battle.
														if(battleButton.localPosition.y != 30)
																battleButton.localPosition = new Vector3(battleButton.localPosition.x, 30, battleButton.localPosition.z);
														else battleStart();
												}
										}
										tempRay = cameraLens.ScreenPointToRay(tapPosition);
										// A second raycast, on the party mask, checks the map
										// icons during the same tap.
										if(Physics.Raycast(tempRay, out tempHit, 100f, partyMask)) {
												tempTransform = tempHit.transform;
												for(int i = 0; i < mapIcons.Length; i++) {
														// Only the icon whose index equals optionsTables[9]
														// responds.
														if(tempTransform == mapIcons[i] && DB.optionsTables[9] == i) {
																currentMap = DB.currentMap;
																// optionsTables[11] picks the action: 0 selects the
																// level, while 1 gives the loot item once and clears
																// the flag, so the next tap selects the level
																// instead.
																if(DB.optionsTables[11] == 0) levelGetSet();
																else if(DB.optionsTables[11] == 1) {
																		DB.optionsTables[11] = 0;
																		itemGetSet();
																}
																activeMenu = 0;
																
																// The refresh clip plays first, and reverse is
																// queued to play after it.
																mapAnim.Play("refresh");
																mapAnim.PlayQueued("reverse");
														}
												}
										}
								}
						}
				} else {
						if(touchReleaseCheck == 0) touchState = 0;
				}
				yield break;
		}

		public virtual IEnumerator loadInput() {
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						if(!fakeTap) {
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						if(touchState == 0) {
								touchState = -1;
								// Any tap cuts the load screen's fade short.
								if(fadeOutLoadScreen.enabled == true) fadeOutLoadScreen.cancel();
								tempRay = cameraLens.ScreenPointToRay(tapPosition);
								if(Physics.Raycast(tempRay, out tempHit, 100f, upgradeMask)) {
										tempTransform = tempHit.transform;
										// Slot buttons are matched by name; button k sets
										// whichSaveSlot to k (1 to 3) and reads saveData[k - 1].
										if(tempTransform.name == name1Transform.name) {
												// A used slot is loaded and the menu music starts;
												// an empty slot starts a new game.
												if(DB.saveData[0].empty == false) {
														DB.whichSaveSlot = 1;
														StartCoroutine(loadExistingGame());
														currentMap = DB.currentMap;
														fadeOutLoadScreen.idleTime = 0.1f;
														menuBGM();
												} else {
														DB.whichSaveSlot = 1;
														StartCoroutine(startNewGame());
												}
										} else if(tempTransform.name == name2Transform.name) {
												if(DB.saveData[1].empty == false) {
														DB.whichSaveSlot = 2;
														StartCoroutine(loadExistingGame());
														currentMap = DB.currentMap;
														fadeOutLoadScreen.idleTime = 0.1f;
														menuBGM();
												} else {
														DB.whichSaveSlot = 2;
														StartCoroutine(startNewGame());
												}
										} else if(tempTransform.name == name3Transform.name) {
												if(DB.saveData[2].empty == false) {
														DB.whichSaveSlot = 3;
														StartCoroutine(loadExistingGame());
														currentMap = DB.currentMap;
														fadeOutLoadScreen.idleTime = 0.1f;
														menuBGM();
												} else {
														DB.whichSaveSlot = 3;
														StartCoroutine(startNewGame());
												}
										}
								}
						}
				} else {
						if(touchReleaseCheck == 0) touchState = 0;
				}
				yield break;
		}
		
		/// <summary>
		/// Popup pager: each tap shows the next page, or on a chain's last page hides the popup and
		/// returns to a menu. Chains: 0-1 to main, 2-3 academy, 4-7 armory, 8-10 merchant, 11-12
		/// keep, 13 main, 14-16 map.
		/// </summary>
		public virtual void tutorialInput() {
				touchReleaseCheck = 0;
				totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
				fakeTap = false;
				if((Input.GetMouseButton(0) && totalTouches == 0) || (Input.GetMouseButtonUp(0) && totalTouches == 0)) {
						fakeTap = true;
						totalTouches = 1;
						theFingerId = 0;
						tapPosition = Input.mousePosition;
						if(Input.GetMouseButtonUp(0)) touchReleaseCheck = 0;
						else touchReleaseCheck = 1;
				}
				if(totalTouches != 0) {
						if(!fakeTap) {
								touch = Input.GetTouch(0);
								touchReleaseCheck = 1;
								tapPosition = touch.position;
						}
						if(touchState == 0) {
								touchState = -1;
								// Showing page n+1 and setting whichTutorial to n+1 keeps the text
								// and the state in step; tutorialStrings must hold at least 17
								// entries.
								if(whichTutorial == 0) {
										tutorialTextText.text = tutorialStrings[1];
										sounds[3].Play();
										whichTutorial = 1;
								} else if(whichTutorial == 1) {
										sounds[3].Play();
										// Closing moves the text to local y 10 and hides its
										// background, then hands input back by setting activeMenu.
										int xPosition = 10;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = xPosition;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = false;
										activeMenu = 0;
								} else if(whichTutorial == 2) {
										tutorialTextText.text = tutorialStrings[3];
										sounds[3].Play();
										whichTutorial = 3;
								} else if(whichTutorial == 3) {
										sounds[3].Play();
										int xPosition = 10;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = xPosition;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = false;
										activeMenu = 3;
								} else if(whichTutorial == 4) {
										tutorialTextText.text = tutorialStrings[5];
										sounds[3].Play();
										whichTutorial = 5;
								} else if(whichTutorial == 5) {
										tutorialTextText.text = tutorialStrings[6];
										sounds[3].Play();
										whichTutorial = 6;
								} else if(whichTutorial == 6) {
										tutorialTextText.text = tutorialStrings[7];
										sounds[3].Play();
										whichTutorial = 7;
								} else if(whichTutorial == 7) {
										sounds[3].Play();
										int xPosition = 10;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = xPosition;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = false;
										activeMenu = 1;
								} else if(whichTutorial == 8) {
										tutorialTextText.text = tutorialStrings[9];
										sounds[3].Play();
										whichTutorial = 9;
								} else if(whichTutorial == 9) {
										tutorialTextText.text = tutorialStrings[10];
										sounds[3].Play();
										whichTutorial = 10;
								} else if(whichTutorial == 10) {
										sounds[3].Play();
										int xPosition = 10;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = xPosition;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = false;
										activeMenu = 2;
								} else if(whichTutorial == 11) {
										tutorialTextText.text = tutorialStrings[12];
										sounds[3].Play();
										whichTutorial = 12;
								} else if(whichTutorial == 12) {
										sounds[3].Play();
										int xPosition = 10;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = xPosition;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = false;
										activeMenu = 8;
								} else if(whichTutorial == 13) {
										sounds[3].Play();
										int xPosition = 10;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = xPosition;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = false;
										activeMenu = 0;
								} else if(whichTutorial == 14) {
										tutorialTextText.text = tutorialStrings[15];
										sounds[3].Play();
										whichTutorial = 15;
								} else if(whichTutorial == 15) {
										tutorialTextText.text = tutorialStrings[16];
										sounds[3].Play();
										whichTutorial = 16;
								} else if(whichTutorial == 16) {
										sounds[3].Play();
										int xPosition = 10;
										Vector3 newPosition = tutorialText.localPosition;
										newPosition.y = xPosition;
										tutorialText.localPosition = newPosition;
										tutorialTextBG.enabled = false;
										activeMenu = 5;
								}
						}
				}
				// The release re-arms the handler, so one press turns one page.
				if(touchReleaseCheck == 0) touchState = 0;
		}

		/// <summary>
		/// Members the older handlers above call. Leaving the armory or merchant hides the
		/// character sheet models.
		/// </summary>
		public virtual void exitCharacterCloseup() {
				for(int i = 0; i < characterSheetModels.Length; i++) SetPositionY(characterSheetModels[i], 5);
		}

		/// <summary>
		/// Swaps the members at two party positions and redraws the portraits.
		/// </summary>
		public virtual void shuffleCharacterToPosition(int from, int to) {
				// Either position may be empty (-1), in which case the swap moves the member into
				// it; equal positions leave the party unchanged.
				int member = DB.party[to];
				DB.party[to] = DB.party[from];
				DB.party[from] = member;
				UpdatePartyPortraits();
		}

		/// <summary>
		/// Drops a picked-up item back into its slot: the held icon is parked at y 5.
		/// </summary>
		public virtual void returnItemToRestingPosition(int slot) {
				// pickedUpSlot is cleared only when it is the slot being returned.
				if(pickedUpSlot == slot) pickedUpSlot = -1;
				SetPositionY(heldIcon, 5);
				UpdateInventory();
		}

		/// <summary>
		/// Called before a selection change so no old item text or select marker stays on screen.
		/// </summary>
		public virtual void refreshCharacterSheet() {
				clearDescriptionBox();
				SetPositionY(select, 5);
		}

		/// <summary>
		/// Dims all four portrait lines and parks their sticks at y 5.
		/// </summary>
		public virtual void unlitPortraitButtons() {
				for(int i = 0; i < 4; i++) {
						litLines[i].material.color = new Color(0.25f, 0.25f, 0.25f);
						SetPositionY(litSticks[i], 5);
				}
		}

		/// <summary>
		/// Puts a red square on each bag item the given class (1-based) cannot use.
		/// </summary>
		public virtual void seekOutItems(int characterClass) {
				// Covers the 20 bag slots; -1 marks an empty slot and hides its square. Classes
				// start at 1, so usableBy is read at class - 1.
				for(int x = 0; x < 20; x++) {
						if(DB.inventory[x] != -1 && !DB.itemDB[DB.inventory[x]].usableBy[characterClass - 1]) redSquares[x].position = inventoryIcons[x].transform.position;
						else SetPositionY(redSquares[x], 5);
				}
		}

		/// <summary>
		/// The number in the upgrade price text, which reads ": N".
		/// </summary>
		public virtual int upgradeStringNumber() {
				// Substring(2) drops the first two characters, so ": 12" gives 12; shorter or
				// non-numeric text makes Substring or int.Parse throw.
				return int.Parse(priceText.myText.Substring(2));
		}

		/// <summary>
		/// Prints an item's name, description, power and price. whichPlayer 99999 means
		/// whichSlot is an item id rather than a bag slot.
		/// </summary>
		public virtual void updateIconText(int whichSlot, int whichPlayer) {
				// Example: bag slot 3 holding item 17 prints item 17; with whichPlayer 99999, a
				// whichSlot of 17 is item 17 itself.
				int item = whichPlayer == 99999 ? whichSlot : DB.inventory[whichSlot];
				itemNameText.Printout(DB.itemDB[item].itemName);
				itemDescText.Printout(DB.itemDB[item].description);
				itemPowerText.Printout("" + DB.itemDB[item].power);
				// The sell price is printed here, not the buy price.
				priceText.Printout("" + DB.itemDB[item].sellPrice);
		}

		/// <summary>
		/// Swaps the bag slot picked up with the drop target.
		/// </summary>
		public virtual void swapItems(int from, int mode) {
				// whichSlotToDrop must hold a real slot, and the shown caller checks that it is
				// not -1; it is then reset, so the next drop needs a new target.
				tempValue = DB.inventory[whichSlotToDrop];
				DB.inventory[whichSlotToDrop] = DB.inventory[from];
				DB.inventory[from] = tempValue;
				whichSlotToDrop = -1;
				UpdateInventory();
		}

		public virtual void randomItemPickupSound() {
				// The int overload of Random.Range excludes its maximum, so sound 0, 1 or 2 plays.
				sounds[Random.Range(0, 3)].Play();
		}

		/// <summary>
		/// Moves a member's skill icon (which 0 or 1) to the skill position stored for it.
		/// </summary>
		public virtual void moveSkillLongDistance(int member, int other, int which) {
				// Skill icons are stored two per party position, member * 2 for skill 1 and member
				// * 2 + 1 for skill 2; the icon's z is kept.
				if(which == 0) skillIcons[member * 2].transform.position = new Vector3(DB.partyDB[DB.party[member]].skill1X, DB.partyDB[DB.party[member]].skill1Y, skillIcons[member * 2].transform.position.z);
				else skillIcons[member * 2 + 1].transform.position = new Vector3(DB.partyDB[DB.party[member]].skill2X, DB.partyDB[DB.party[member]].skill2Y, skillIcons[member * 2 + 1].transform.position.z);
		}

		/// <summary>
		/// Redraws a member's skill icon (which 0 or 1) from the ability it holds, read from the
		/// power table as the battle reads it (slot 1 ability - 1, slot 2 ability + 1). An empty
		/// slot (ability 0) keeps its icon.
		/// </summary>
		public virtual void swapSkillStuff(int member, int other, int which) {
				// abilities[1] and abilities[2] hold the two skills. Example: ability 3 in slot 1
				// reads whichPower[2], and in slot 2 reads whichPower[4].
				int ability = DB.partyDB[DB.party[member]].abilities[which + 1];
				if(ability != 0) skillIcons[member * 2 + which].material.mainTexture = (Texture)Resources.Load(DB.powerDB[DB.partyDB[DB.party[member]].characterClass - 1].whichPower[which == 0 ? ability - 1 : ability + 1].icon);
		}

		/// <summary>
		/// Starts the selected level, as the map screen does on release of the battle button.
		/// </summary>
		public virtual void battleStart() {
				// Saves before the scene change so menu progress is kept, then passes map, level
				// and a transfer code to the next scene through DB.
				DB.save();
				DB.currentMap = currentMap;
				DB.whichLevel = whichSlotSelected;
				DB.transferLevel = 2;
				// Loads scene index 3 of the build.
				Application.LoadLevel(3);
		}

		/// <summary>
		/// Selects the level optionsTables[9] points at and shows its name and description.
		/// </summary>
		public virtual void levelGetSet() {
				// whichSlotSelected becomes the level that battleStart sends.
				whichSlotSelected = DB.optionsTables[9];
				levelNameText.Printout(DB.levelDB[currentMap].whichLevel[whichSlotSelected].levelName);
				levelDescText.Printout(DB.levelDB[currentMap].whichLevel[whichSlotSelected].description);
		}

		/// <summary>
		/// Puts the first item of that level's loot table into the first empty bag slot.
		/// </summary>
		public virtual void itemGetSet() {
				// Scans the 20 bag slots; setting x to 20 ends the loop after the first fill, and
				// a full bag gets nothing.
				for(int x = 0; x < 20; x++) {
						if(DB.inventory[x] == -1) {
								DB.inventory[x] = DB.lootTables[DB.levelDB[currentMap].whichLevel[DB.optionsTables[9]].lootTable].tableContents[0];
								x = 20;
						}
				}
		}

		public virtual void menuBGM() {
				// AudioSource.Play restarts the clip if it is already playing.
				if(DB.musicEnabled) BGMusic.Play();
		}
}
