/*
 * Runs the merchant screen's touch input as a Unity coroutine enumerator. Each step reads one
 * touch or an emulated mouse click and hit-tests it in turn against the item, exit, vendor-button,
 * cancel, okay and party layers, then updates state shared on MenuBrain. Tapping bag slots 0–19 or
 * merchant slots 20–27 fills the description box and shows sell or buy controls and party
 * comparison arrows. Dragging a bag item swaps slots, or opens the vendor window when dropped on a
 * party member. Actions that wait for an animation yield a WaitForSeconds with a resume state; the
 * matching case then finishes the sell, buy, cancel or exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
public partial class MenuBrain : MonoBehaviour
{
    internal sealed partial class MerchantTouchControls : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        /// <summary>
        /// Owning menu. Every field and method the handler reads or changes is reached through this
        /// reference.
        /// </summary>
        internal MenuBrain self;

        /// <summary>
        /// Stores the menu so each enumerator created later works on the same MenuBrain.
        /// </summary>
        public MerchantTouchControls(MenuBrain self_)
        {
            self = self_;
        }

        /// <summary>
        /// Each call builds a new Enumerator with an unset state, so every enumeration starts with
        /// a full input pass rather than a pending resume case.
        /// </summary>
        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(self);
        }

        internal sealed partial class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            // Hoisted locals of the merchant screen handler.
            internal int i, itemId, snapCancelIconY, hiddenArrowY, coverY, noArmorArrowY,
                upgradeArrowY, downgradeArrowY, worldMapCameraX, cancelWindowY, okayWindowY,
                hiddenSelectY, partyDropIconY, timerEndIconY;

            /// <summary>
            /// Set when a released drag lands on a party member or a bag slot. If it is still
            /// false, the held icon flies back to its origin slot.
            /// </summary>
            internal bool dropHandled;

            internal float costLabelX, sellButtonY, buyButtonY;

            internal Vector3 snapCancelIconPosition, costLabelLocalPosition, sellButtonPosition,
                buyButtonPosition, hiddenArrowPosition, coverPosition, noArmorArrowPosition,
                upgradeArrowPosition, downgradeArrowPosition, cameraPosition, cancelWindowPosition,
                okayWindowPosition, selectPosition, partyDropIconPosition, timerEndIconPosition;

            /// <summary>
            /// Same MenuBrain as the generator's; all shared touch, slot, timer and gold state
            /// lives there.
            /// </summary>
            internal MenuBrain self;
            public Enumerator(MenuBrain self_) { self = self_; }

            /// <summary>
            /// A step either resumes a pending action (states 2–5) or, by default, runs one input
            /// pass. Both paths then fall through to the release checks, the held-icon return timer
            /// and the gold counter. A pass ends with state 1, so the next step returns false.
            /// </summary>
            public override bool MoveNext()
            {
                // Stays true only for the resume cases. A resumed step skips reading new input but
                // still runs the release and animation code below.
                bool resumed = true;
                switch (_state)
                {
                    // State 1 is set after a finished pass, so the enumeration ends.
                    case 1:
                        return false;
                    case 2:
                        // Second stage of leaving the shop, after the 0.06 second wait for the
                        // exit button animation. The wiper covers the screen before the camera
                        // moves.
                        self.wiperAnim.Play("enter");

                        return Yield(3, new WaitForSeconds(0.22f));
                    case 3:
                        // Third stage after a further 0.22 seconds: input is re-enabled, menu 0 is
                        // made active and the camera jumps to x -20. The wiper then plays out.
                        self.avoidDoubleTap = false;
                        self.activeMenu = 0;
                        worldMapCameraX = -20;
                        cameraPosition = self.cameraTransform.position;
                        cameraPosition.x = worldMapCameraX;
                        self.cameraTransform.position = cameraPosition;

                        self.wiperAnim.Play("exit");
                        break;
                    case 4:
                        // Resumes 0.2 seconds after a cancel tap. It moves the vendor window to y
                        // 7, which the tap checks treat as not blocking the item, exit and
                        // vendor-button layers.
                        self.avoidDoubleTap = false;

                        cancelWindowY = 7;

                        cancelWindowPosition = self.vendorWindow.position;
                        cancelWindowPosition.y = cancelWindowY;
                        self.vendorWindow.position = cancelWindowPosition;
                        break;
                    case 5:
                        // Resumes 0.2 seconds after an okay tap. It moves the window aside the
                        // same way, then completes the pending sale or purchase for
                        // whichSlotSelected.
                        self.avoidDoubleTap = false;
                        okayWindowY = 7;

                        okayWindowPosition = self.vendorWindow.position;
                        okayWindowPosition.y = okayWindowY;
                        self.vendorWindow.position = okayWindowPosition;

                        // Slots 0–19 are the bag and are sold for half of sellPrice, the figure
                        // shown at the price line. Merchant slots 20 and up cost the full
                        // sellPrice.
                        if (self.whichSlotSelected <= 19)
                        {
                            //SELLING

                            self.DB.gold = self.DB.gold + (self.DB.itemDB[self.DB.inventory[self.whichSlotSelected]].sellPrice / 2);
                            // Emptying the bag slot with -1 makes UpdateInventory draw it as
                            // empty.
                            self.DB.inventory[self.whichSlotSelected] = -1;

                            self.UpdateInventory();

                            self.clearDescriptionBox();
                        }
                        else
                        {
                            // BUYING
                            for (i = 0; i < 20; i++)
                            {
                                // The item goes into the first empty bag slot. Setting i to 20
                                // ends the loop, so only one copy is placed. The buy button only
                                // appears when a free slot exists, but this loop does not check
                                // for one itself.
                                if (self.DB.inventory[i] == -1)
                                {
                                    // Merchant slots are offset by 20. For example, slot 23 reads
                                    // merchant[3].
                                    self.DB.inventory[i] = self.DB.merchant[self.whichSlotSelected - 20];
                                    i = 20;
                                }
                            }
                            // The merchant entry is cleared after paying, so the same stock cannot
                            // be bought twice.
                            self.DB.gold = self.DB.gold - self.DB.itemDB[self.DB.merchant[self.whichSlotSelected - 20]].sellPrice;
                            self.DB.merchant[self.whichSlotSelected - 20] = -1;

                            self.UpdateInventory();

                            self.clearDescriptionBox();
                        }
                        break;
                    default:
                        resumed = false;
                        break;
                }

                if (!resumed)
                {
                    // Release is assumed each frame until a held touch or mouse button sets this
                    // back to 1. A frame with no input therefore counts as a release.
                    self.touchReleaseCheck = 0;

                    // Only the first real touch is ever read, and the count is kept within 0 to 5.
                    self.totalTouches = Mathf.Clamp(Input.touchCount, 0, 5);
                    // checks to see if the touch happened from a mouse click, or an actual touch

                    self.fakeTap = false;
                    i = 0;
                    // A mouse button held or released with no real touches becomes a single
                    // emulated touch. For example, on the button-up frame touchReleaseCheck stays
                    // 0, so the release logic below runs at the last mouse position.
                    if ((Input.GetMouseButton(0) && self.totalTouches == 0) || (Input.GetMouseButtonUp(0) && self.totalTouches == 0))
                    {
                        self.fakeTap = true;
                        self.totalTouches = 1;
                        self.theFingerId = 0;

                        self.tapPosition = Input.mousePosition;
                        if (Input.GetMouseButtonUp(0)) self.touchReleaseCheck = 0;
                        else self.touchReleaseCheck = 1;
                    }

                    if (self.totalTouches > 0)
                    {
                        // Real touches always count as held. A finger's release is only seen on a
                        // later frame when touchCount drops to 0.
                        if (self.fakeTap == false)
                        {
                            self.touch = Input.GetTouch(0);
                            self.touchReleaseCheck = 1;

                            self.tapPosition = self.touch.position;
                        }

                        // State 0 means this is the first frame of a new press. Setting it to -1
                        // below keeps the hit tests from repeating while the same press is held,
                        // unless a branch changes it to 1 or 5.
                        if (self.touchState == 0)
                        {
                            // A new press while an icon is still flying back cancels that
                            // animation and hides the icon at y 5.
                            if (self.itemResetTimer > 0)
                            {
                                self.itemResetTimer = 0;
                                self.pickedUpSlot = -1;
                                snapCancelIconY = 5;
                                snapCancelIconPosition = self.heldIcon.position;
                                snapCancelIconPosition.y = snapCancelIconY;
                                self.heldIcon.position = snapCancelIconPosition;
                                self.UpdateInventory();
                            }

                            self.touchState = -1;
                            self.contactPosition = self.tapPosition;

                            self.tempRay = self.cameraLens.ScreenPointToRay(self.tapPosition);
                            // The layers are tested in a fixed order: items, exit, vendor button,
                            // cancel, okay. The first hit wins. The first three are ignored while
                            // the vendor window sits at y 0.
                            if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.itemMask) && self.avoidDoubleTap == false && self.vendorWindow.position.y != 0)
                            {
                                self.sounds[3].Play();

                                self.tempTransform = self.tempHit.transform;
                                self.tempRenderer = self.tempTransform.gameObject.renderer;

                                // transforms the item selection sphere to the item hit slot.
                                self.select.position = self.tempTransform.position;

                                //also turns on the select animation.
                                self.selectAnim.Stop();
                                // Stopping first restarts the select animation from its beginning,
                                // even if it was already playing.
                                self.selectAnim.Play();

                                // sets the info box to the currently-selected item
                                for (i = 0; i < 28; i++)
                                {
                                    // The search covers the 20 bag icons and the 8 merchant icons.
                                    // If no icon matches, whichSlotSelected keeps its previous
                                    // value.
                                    if (self.tempRenderer == self.inventoryIcons2[i]) self.whichSlotSelected = i;

                                }

                                itemId = -1;
                                // Only bag items can start a drag (state 1). Merchant items just
                                // show their details.
                                if (self.whichSlotSelected <= 19)
                                {
                                    itemId = self.DB.inventory[self.whichSlotSelected];
                                    self.touchState = 1;
                                }
                                else itemId = self.DB.merchant[self.whichSlotSelected - 20];

                                self.clearDescriptionBox();

                                // An empty slot (-1) leaves the description box cleared and shows
                                // no buttons or arrows.
                                if (itemId != -1)
                                {

                                    self.itemNameText2.Printout(self.DB.itemDB[itemId].itemName);
                                    self.itemDescText2.Printout(self.DB.itemDB[itemId].description);

                                    if (self.DB.itemDB[itemId].itemType == "weapon")
                                    {
                                        self.powerIcon2.enabled = true;
                                        self.itemPowerText2.Printout(": " + self.DB.itemDB[itemId].power);
                                    }
                                    else if (self.DB.itemDB[itemId].itemType == "armor")
                                    {
                                        self.defenseIcon2.enabled = true;
                                        self.itemPowerText2.Printout(": " + self.DB.itemDB[itemId].power);
                                    }
                                    else
                                    {
                                        // Items that are neither weapons nor armor have no power
                                        // line, so the cost label is moved to local x 1.491138.
                                        costLabelX = 1.491138f;
                                        costLabelLocalPosition = self.costLocation.localPosition;
                                        costLabelLocalPosition.x = costLabelX;
                                        self.costLocation.localPosition = costLabelLocalPosition;
                                    }

                                    if (self.whichSlotSelected <= 19)
                                    {
                                        self.priceIcon2.enabled = true;
                                        // The sell price shown is half of sellPrice, the same
                                        // amount the okay step adds to gold.
                                        self.priceText2.Printout(": " + (self.DB.itemDB[itemId].sellPrice / 2));

                                        // Raising the vendor button from its hidden height into
                                        // view is what lets the vendor-button tap test below
                                        // accept presses.
                                        sellButtonY = -2.168425f;
                                        sellButtonPosition = self.vendorButton.position;
                                        sellButtonPosition.y = sellButtonY;
                                        self.vendorButton.position = sellButtonPosition;
                                        self.vendorButtonAnim.Play("sell");

                                    }
                                    else
                                    {
                                        self.priceIcon2.enabled = true;
                                        self.priceText2.Printout(": " + self.DB.itemDB[itemId].sellPrice);
                                        // tempValue becomes 1 if at least one bag slot is empty.
                                        // This is the only check for free space before a purchase.
                                        self.tempValue = 0;
                                        for (i = 0; i < self.DB.inventory.Length; i++)
                                        {
                                            if (self.DB.inventory[i] == -1) self.tempValue = 1;
                                        }

                                        // The buy button appears only when the player can afford
                                        // the full price and has a free bag slot. Otherwise the
                                        // price is shown with no button.
                                        if (self.DB.gold >= self.DB.itemDB[itemId].sellPrice && self.tempValue == 1)
                                        {
                                            buyButtonY = -2.168425f;
                                            buyButtonPosition = self.vendorButton.position;
                                            buyButtonPosition.y = buyButtonY;
                                            self.vendorButton.position = buyButtonPosition;
                                            self.vendorButtonAnim.Play("buy");
                                        }

                                    }

                                    // All eight arrows are parked at y 5 first, so only the arrows
                                    // chosen for this item stay visible.
                                    for (i = 0; i < 8; i++)
                                    {
                                        hiddenArrowY = 5;
                                        hiddenArrowPosition = self.merchantArrows[i].position;
                                        hiddenArrowPosition.y = hiddenArrowY;
                                        self.merchantArrows[i].position = hiddenArrowPosition;
                                    }

                                    // Four party positions are checked, and -1 marks an empty one.
                                    // For each member only the first matching case applies: a
                                    // cover over the portrait if the class cannot use the item,
                                    // arrow i if armor is shown and no armor is worn, arrow i for
                                    // an upgrade, and arrow i+4 for a downgrade.
                                    for (i = 0; i < 4; i++)
                                    {
                                        if (self.DB.party[i] != -1)
                                        {
                                            // usableBy is indexed by characterClass - 1, so class
                                            // 1 reads index 0.
                                            if (!self.DB.itemDB[itemId].usableBy[self.DB.partyDB[self.DB.party[i]].characterClass - 1])
                                            {
                                                coverY = 0;
                                                coverPosition = self.portraitCovers[i].position;
                                                coverPosition.y = coverY;
                                                self.portraitCovers[i].position = coverPosition;
                                            }

                                            else if (self.DB.itemDB[itemId].itemType == "armor" && self.DB.partyDB[self.DB.party[i]].gear[1] == -1)
                                            {
                                                noArmorArrowY = 0;
                                                noArmorArrowPosition = self.merchantArrows[i].position;
                                                noArmorArrowPosition.y = noArmorArrowY;
                                                self.merchantArrows[i].position = noArmorArrowPosition;
                                            }

                                            else if (((self.DB.itemDB[itemId].itemType == "weapon" && self.DB.itemDB[itemId].power > self.DB.itemDB[self.DB.partyDB[self.DB.party[i]].gear[0]].power) || (self.DB.itemDB[itemId].itemType == "armor" && self.DB.itemDB[itemId].power > self.DB.itemDB[self.DB.partyDB[self.DB.party[i]].gear[1]].power)))
                                            {
                                                upgradeArrowY = 0;
                                                upgradeArrowPosition = self.merchantArrows[i].position;
                                                upgradeArrowPosition.y = upgradeArrowY;
                                                self.merchantArrows[i].position = upgradeArrowPosition;
                                            }

                                            else if (((self.DB.itemDB[itemId].itemType == "weapon" && self.DB.itemDB[itemId].power < self.DB.itemDB[self.DB.partyDB[self.DB.party[i]].gear[0]].power) || (self.DB.itemDB[itemId].itemType == "armor" && self.DB.itemDB[itemId].power < self.DB.itemDB[self.DB.partyDB[self.DB.party[i]].gear[1]].power)))
                                            {
                                                downgradeArrowY = 0;
                                                downgradeArrowPosition = self.merchantArrows[i + 4].position;
                                                downgradeArrowPosition.y = downgradeArrowY;
                                                self.merchantArrows[i + 4].position = downgradeArrowPosition;
                                            }

                                        }

                                    }

                                }

                                // Touching an empty slot turns the press into -1, so it cannot
                                // start a drag.
                                if (itemId == -1) self.touchState = -1;

                            }
                            else if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.exitMask) && !self.avoidDoubleTap && self.vendorWindow.position.y != 0)
                            {
                                //exit to overworld
                                self.touchState = -1;
                                // Leaving the shop starts a chain: the exit button animates, then
                                // after 0.06 seconds state 2 runs the wiper. avoidDoubleTap blocks
                                // further taps until state 3 clears it.
                                self.tempTransform = self.tempHit.transform;
                                self.tempAnimation = (Animation)self.tempTransform.GetComponent(typeof(Animation));
                                self.tempAnimation.Stop();
                                self.tempAnimation.Play();
                                self.avoidDoubleTap = true;
                                self.sounds[3].Play();
                                return Yield(2, new WaitForSeconds(0.06f));
                            }
                            else if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.upgradeMask) && !self.avoidDoubleTap && self.vendorWindow.position.y != 0 && self.vendorButton.position.y != 5)
                            {
                                // Pressing the vendor button only lights it. The action waits for
                                // a release over the same button.
                                self.vendorButtonLight.enabled = true;
                                self.touchState = 5;
                            }
                            else if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.cancelMask) && !self.avoidDoubleTap)
                            {
                                // avoidDoubleTap stays set through the 0.2 second wait and is
                                // cleared in state 4.
                                self.avoidDoubleTap = true;
                                self.sounds[3].Play();
                                self.vendorWindowAnim.Play("cancel");
                                return Yield(4, new WaitForSeconds(0.2f));
                            }
                            else if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.okayMask) && !self.avoidDoubleTap)
                            {
                                // The deal itself is carried out in state 5, after the okay
                                // animation has played for 0.2 seconds.
                                self.avoidDoubleTap = true;
                                self.sounds[4].Play();
                                self.vendorWindowAnim.Play("okay");
                                return Yield(5, new WaitForSeconds(0.2f));
                            }

                        }

                        else
                        {
                            //player is touching for SOME reason

                            if (self.touchState == 1)
                            {
                                // A drag starts only once the touch moves draggingThreshold screen
                                // units from where it began. A short tap keeps state 1 and does
                                // nothing on release.
                                if (Vector2.Distance(self.tapPosition, self.contactPosition) >= self.draggingThreshold)
                                {
                                    self.touchState = 2;
                                    self.sounds[1].Play();
                                    // pickedUpSlot is set before UpdateInventory, and the held
                                    // icon copies the slot's texture. The item then looks lifted
                                    // out of its slot.
                                    self.pickedUpSlot = self.whichSlotSelected;

                                    self.UpdateInventory();
                                    self.heldIconRenderer.material.mainTexture = self.inventoryIcons2[self.whichSlotSelected].material.mainTexture;
                                    self.tempTransform = (Transform)self.inventoryIcons2[self.whichSlotSelected].GetComponent(typeof(Transform));
                                    self.heldIcon.position = self.tempTransform.position;
                                }
                            }
                            else if (self.touchState == 2)
                            { //dragging an item
                                // The icon eases toward the touch point, offset by 7 on z, at a
                                // rate of deltaTime × 13. At 60 frames per second it covers about
                                // 22% of the gap each frame.
                                self.heldIcon.position = Vector3.Lerp(self.heldIcon.position, self.cameraLens.ScreenToWorldPoint(self.tapPosition) + new Vector3(0, 0, 7), Time.deltaTime * 13);

                                self.tempRay = self.cameraLens.ScreenPointToRay(self.tapPosition);
                                // Only bag slots 0–19 are highlighted while dragging, so merchant
                                // icons under the finger are ignored.
                                if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.itemMask))
                                {
                                    self.tempTransform = self.tempHit.transform;
                                    self.tempRenderer = (Renderer)self.tempTransform.GetComponent(typeof(Renderer));

                                    for (i = 0; i < 20; i++)
                                    {
                                        if (self.tempRenderer == self.inventoryIcons2[i])
                                        {
                                            self.select.position = self.tempTransform.position;
                                            // Only bag slots 0 to 19 are highlighted while
                                            // dragging. Setting i to 21 stops the search at the
                                            // first match.
                                            i = 21;
                                        }

                                    }
                                }
                                else
                                {
                                    // Off any slot, the selection marker is parked at y 5.
                                    hiddenSelectY = 5;
                                    selectPosition = self.select.position;
                                    selectPosition.y = hiddenSelectY;
                                    self.select.position = selectPosition;
                                }

                            }
                        }

                    }
                }

                //player is not touching anything
                if (self.touchReleaseCheck == 0 && self.touchState == 5)
                {
                    // The vendor window opens only if the release happens over the same button
                    // layer. Sliding off before letting go cancels it.
                    self.tempRay = self.cameraLens.ScreenPointToRay(self.tapPosition);
                    self.vendorButtonLight.enabled = false;
                    self.touchState = 0;
                    if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.upgradeMask)) self.showVendorWindow();
                }

                //checks to see what the player was holding at the time of touch-release
                else if (self.touchReleaseCheck == 0 && self.touchState == 2)
                {
                    // the player is letting go of something.
                    dropHandled = false;

                    self.tempRay = self.cameraLens.ScreenPointToRay(self.tapPosition);
                    // Dropping on a party member returns the item to its slot at once, with no
                    // fly-back, and opens the vendor window.
                    if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.partyMask))
                    {
                        dropHandled = true;
                        self.tempTransform = self.inventoryIcons2[self.pickedUpSlot].gameObject.transform;
                        self.select.position = self.tempTransform.position;
                        self.itemResetTimer = 0;
                        self.pickedUpSlot = -1;
                        partyDropIconY = 5;
                        partyDropIconPosition = self.heldIcon.position;
                        partyDropIconPosition.y = partyDropIconY;
                        self.heldIcon.position = partyDropIconPosition;
                        self.UpdateInventory();

                        self.showVendorWindow();
                    }

                    else if (Physics.Raycast(self.tempRay, out self.tempHit, 100, self.itemMask))
                    {
                        self.tempTransform = self.tempHit.transform;
                        self.tempRenderer = self.tempTransform.gameObject.renderer;
                        // 100 is a "no bag slot" marker. It stays in place when the ray hits a
                        // merchant icon, so that drop falls through to the failed-drop reset.
                        self.whichSlotToDrop = 100;
                        for (i = 0; i < 20; i++)
                        {
                            if (self.tempRenderer == self.inventoryIcons2[i]) self.whichSlotToDrop = i;

                        }
                        if (self.whichSlotToDrop < 20 && self.pickedUpSlot < 20)
                        {
                            dropHandled = true;
                            self.sounds[0].Play();
                            // If the target slot held an item, the held icon takes on that item's
                            // look and flies back to the origin slot for 0.35 seconds. This shows
                            // the swap.
                            if (self.DB.inventory[self.whichSlotToDrop] != -1)
                            {
                                self.heldIconRenderer.material.mainTexture = self.inventoryIcons2[self.whichSlotToDrop].material.mainTexture;
                                self.itemResetTimer = 0.35f;
                            }

                            // The two bag entries are swapped using tempValue. Dropping onto an
                            // empty slot moves the item and leaves -1 behind.
                            self.tempValue = self.DB.inventory[self.whichSlotToDrop];
                            self.DB.inventory[self.whichSlotToDrop] = self.DB.inventory[self.pickedUpSlot];
                            self.DB.inventory[self.pickedUpSlot] = self.tempValue;

                            self.UpdateInventory();

                            // oldSlot keeps the origin slot, which is where the fly-back goes,
                            // before the selection moves to the drop slot.
                            self.oldSlot = self.whichSlotSelected;
                            self.whichSlotSelected = self.whichSlotToDrop;

                            self.selectAnim.Stop();
                            self.selectAnim.Play();
                        }
                    }

                    if (dropHandled == false)
                    { //player released the item on top of something else, failing to pair them up or pick one up. reset is required.
                        // A failed drop plays the same sound as a successful swap and starts the
                        // same 0.35 second return.
                        self.sounds[0].Play();
                        self.itemResetTimer = 0.35f;
                        // On a failed drop the icon flies back to the origin slot for 0.35
                        // seconds, and the selection stays on that slot.
                        self.tempTransform = (Transform)self.inventoryIcons2[self.whichSlotSelected].GetComponent(typeof(Transform));
                        self.select.position = self.tempTransform.position;
                        self.oldSlot = self.whichSlotSelected;
                    }

                    // Every drag release ends in the idle state, whether or not the drop was
                    // handled.
                    self.touchState = 0;
                }
                else if (self.touchReleaseCheck == 0)
                { self.touchState = 0; }



                // releasing touch WITHIN the inventory, or keeping it in that position (since touchState stays on 2 if you refuse to release),
                // will add to the time variable for resetting - in this case, the item will reset back into position.
                if (self.itemResetTimer > 0)
                {
                    // While the timer runs, the held icon eases toward oldSlot at deltaTime × 20
                    // per frame, and the timer counts down by real frame time.
                    self.tempTransform = (Transform)self.inventoryIcons2[self.oldSlot].GetComponent(typeof(Transform));
                    self.heldIcon.position = Vector3.Lerp(self.heldIcon.position, self.tempTransform.position, Time.deltaTime * 20);
                    self.itemResetTimer -= Time.deltaTime;
                }
                else if (self.itemResetTimer <= 0)
                {
                    // Once the timer has run out, a held icon that is still visible and not being
                    // dragged is hidden and the bag is redrawn. This ends the fly-back.
                    if (self.heldIcon.position.y != 5 && self.touchState != 2)
                    {
                        self.pickedUpSlot = -1;
                        timerEndIconY = 5;
                        timerEndIconPosition = self.heldIcon.position;
                        timerEndIconPosition.y = timerEndIconY;
                        self.heldIcon.position = timerEndIconPosition;
                        self.UpdateInventory();
                    }
                }

                // The shown gold counts toward the real value at 100 per second without passing
                // it. For example, from 100 toward 150 at deltaTime 0.02, it reads 102 after one
                // frame.
                if (self.DB.gold > self.displayGold)
                {
                    self.displayGold = self.displayGold + Time.deltaTime * 100;
                    if (self.displayGold > self.DB.gold) self.displayGold = self.DB.gold;
                }
                else if (self.DB.gold < self.displayGold)
                {
                    self.displayGold = self.displayGold - Time.deltaTime * 100;
                    if (self.displayGold < self.DB.gold) self.displayGold = self.DB.gold;
                }

                // The counter is rounded for display because displayGold moves in fractional
                // steps.
                self.goldText2.text = Mathf.RoundToInt(self.displayGold).ToString();

                // The pass is finished. State 1 makes any further MoveNext return false, so the
                // caller must start a new enumeration for the next frame.
                YieldDefault(1);
                return false;
            }
        }
    }

    [Serializable]
    internal sealed partial class AcademyTouchControlsGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        /// <summary>
        /// Menu whose AcademyTouchControls coroutine is stepped.
        /// </summary>
        internal MenuBrain self;

        /// <summary>
        /// Stores the menu that later enumerators will use.
        /// </summary>
        public AcademyTouchControlsGenerator(MenuBrain self_)
        {
            self = self_;
        }

        /// <summary>
        /// Each enumeration gets a new Enumerator, which creates a new coroutine on its first step.
        /// </summary>
        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(self);
        }

        [Serializable]
        internal sealed partial class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            /// <summary>
            /// Menu that provides the coroutine.
            /// </summary>
            internal MenuBrain self;
            public Enumerator(MenuBrain self_) { self = self_; }

            // Steps the coroutine this is a compiled copy of.
            internal IEnumerator coroutine;
            /// <summary>
            /// The first step creates the coroutine, and each later step advances it. A yielded
            /// value that is not a WaitForSeconds is passed on as null. False is returned once the
            /// coroutine finishes.
            /// </summary>
            public override bool MoveNext() { if (coroutine == null) coroutine = self.AcademyTouchControls(); return coroutine.MoveNext() && Yield(2, coroutine.Current as WaitForSeconds); }
        }
    }
}
