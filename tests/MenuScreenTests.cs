/*
 * Drives the menu scene that MenuLayout builds with simulated taps, drags and waits, then checks
 * the Database and the MenuBrain's texts and object positions after each step. Town resets the
 * Host, builds the scene with the test's own Database setup and runs one frame, and Open taps a
 * town building and waits. Setup runs before the menu wakes, so it decides what the menu first
 * shows; changes made later only show once a slot is tapped again or a screen is reopened. A
 * hidden window sits at y 7 and a shown one at 0; hidden buttons sit at 5 or 8.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuScreenTests
{
	// A game under way, in the town, every first-visit prompt seen.
	static MenuLayout Town(Action<Database> setup = null)
	{
		// Reset comes before Build, because Build registers its prefabs and its scene with the
		// Host.
		Host.Reset();
		MenuLayout m = MenuLayout.Build(db =>
		{
			db.freshBoot = false;
			db.armoryFirstVisit = db.merchantFirstVisit = db.academyFirstVisit = db.keepFirstVisit = db.level5reminder = 0;
			// The test's own setup runs after the defaults, so it can override them.
			if (setup != null) setup(db);
		});
		// One frame passes before the test's first tap.
		Host.Frame();
		return m;
	}

	static void Open(MenuLayout m, string building)
	{
		m.Tap(building);
		// 0.3 s outlasts the 0.2 s press clip the layout gives every button.
		Host.Seconds(0.3f);
	}

	[Fact]
	public void ArmoryEquipsByDragSwapsBagSlotsAndUpgrades()
	{
		MenuLayout m = Town(db => db.inventory[2] = 1);
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "armory");
		Assert.Equal(new[] { "16", "15" }, new[] { b.powerText.text, b.armorText.text });

		// Armory icons 0 to 19 are the bag and 20 to 23 the hero's four gear slots. Here bag slot
		// 2's item 1 goes onto gear slot 0 and the item 0 it replaces comes back into bag slot 2.
		m.Drag(m["inventoryIcons2"], m["inventoryIcons20"]);
		Assert.Equal(1, db.partyDB[0].gear[0]);
		Assert.Equal(0, db.inventory[2]);
		m.Drag(m["inventoryIcons1"], m["inventoryIcons22"]);
		Assert.Equal(24, db.partyDB[0].gear[2]);
		Assert.Equal(-1, db.inventory[1]);
		Assert.Equal(new[] { "20", "17" }, new[] { b.powerText.text, b.armorText.text });
		// A bag-to-bag drag moves the item: slot 2's item 0 lands in empty slot 5.
		m.Drag(m["inventoryIcons2"], m["inventoryIcons5"]);
		Assert.Equal(new[] { 5, -1, -1, -1, -1, 0 }, db.inventory[0..6]);

		// The short sword's upgrade costs 1.5 x the long sword's 60.
		m.Tap("inventoryIcons5");
		// -2.55 is where the upgrade button shows; 5 is where it stays hidden.
		Assert.Equal(-2.55f, b.upgradeButton.position.y);
		m.Tap(b.upgradeButton);
		Assert.Equal(0, b.upgradeWindow.position.y);
		// The window shows the gold, then the cost: 100 and 90.
		Assert.Equal("100\n90", b.upgradeWindowText.text);
		m.Tap("upgradeWindowOkay");
		Host.Seconds(0.3f);
		Assert.Equal(7, b.upgradeWindow.position.y);
		// 100 - 90 leaves 10 gold, and slot 5's item 0 becomes item 1.
		Assert.Equal(new[] { 10, 1 }, new[] { db.gold, db.inventory[5] });
		// The gold text is checked only after a further second.
		Host.Seconds(1);
		Assert.Equal("10", b.goldText.text);
	}

	// Taps a slot, then the sell/buy button, then the window's okay.
	static void Trade(MenuLayout m, string slot)
	{
		m.Tap(slot);
		m.Tap(m.Brain.vendorButton);
		m.Tap("vendorWindowOkay");
		Host.Seconds(0.3f);
	}

	[Fact]
	public void MerchantSellsForHalfBuysAtFullPriceIntoTheFirstFreeSlot()
	{
		// Icon names get "_" because the field name ends in a digit. Merchant icons 20 and up are
		// the stock, so inventoryIcons2_20 is merchant[0].
		MenuLayout m = Town(db => { db.merchant[0] = 1; db.merchant[1] = 14; db.itemDB[24].sellPrice = 45; });
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "merchant");
		Assert.Equal("100", b.goldText2.text);

		m.Tap("inventoryIcons2_1");
		m.Tap(b.vendorButton);
		// Bag slot 1 holds item 24, so the sale price is 45 / 2 = 22.5, shown as 22; gold goes
		// from 100 to 122.
		Assert.Equal(new[] { "Sell this item?", "22" }, new[] { b.vendorWindowText.text, b.vendorWindowPrice.text });
		m.Tap("vendorWindowOkay");
		Host.Seconds(0.3f);
		Assert.Equal(122, db.gold);
		Assert.Equal(-1, db.inventory[1]);

		Trade(m, "inventoryIcons2_20");
		// Buying the long sword for 60 takes gold from 122 to 62. It goes into bag slot 1, the
		// first free one, and empties its merchant slot.
		Assert.Equal(62, db.gold);
		Assert.Equal(new[] { 5, 1, -1 }, db.inventory[0..3]);
		Assert.Equal(-1, db.merchant[0]);

		// A bag item dragged onto a portrait is offered too; cancel keeps it.
		m.Drag(m["inventoryIcons2_0"], m["merchantPortrait1"]);
		// Item 5 is offered at 10 once it is dropped on the portrait.
		Assert.Equal(new object[] { 0f, "10" }, new object[] { b.vendorWindow.position.y, b.vendorWindowPrice.text });
		m.Tap("vendorWindowCancel");
		Host.Seconds(0.3f);
		Assert.Equal(new object[] { 7f, 5 }, new object[] { b.vendorWindow.position.y, db.inventory[0] });
		Host.Seconds(1);
		Assert.Equal("62", b.goldText2.text);
	}

	[Fact]
	public void MerchantFailedDropKeepsTheHeldItemSelected()
	{
		MenuLayout m = Town(db => db.itemDB[24].sellPrice = 45);
		Database db = m.DB;
		Open(m, "merchant");
		// Slot 1's item let go over nothing flies back and stays the one sold.
		Transform nothing = new GameObject("nothing").transform;
		// This point is 5.5 right of the merchant screen's centre, with no collider from the
		// layout, so the drop lands on nothing.
		nothing.position = new Vector3(MenuLayout.Screens["merchant"] + 5.5f, -4.5f, 0);
		m.Drag(m["inventoryIcons2_1"], nothing);
		Host.Seconds(0.5f);
		m.Tap(m.Brain.vendorButton);
		m.Tap("vendorWindowOkay");
		Host.Seconds(0.3f);
		// After the failed drop, the vendor button still sells slot 1's item 24: 100 + 22 = 122,
		// and slot 0 is untouched.
		Assert.Equal(new[] { 122, 5, -1 }, new[] { db.gold, db.inventory[0], db.inventory[1] });
	}

	[Fact]
	public void AcademyPicksSkillsOfTheTiersTheHerosLevelOpens()
	{
		MenuLayout m = Town(db => { db.partyDB[0].level = 14; db.partyDB[1].level = 30; });
		PartyData shepherd = m.DB.partyDB[0], lucille = m.DB.partyDB[1];
		MenuBrain b = m.Brain;
		Open(m, "academy");
		// Portraits are numbered from 0, so portrait 1 is Lucille.
		m.Tap("portraitButtons2_1");
		Assert.Equal("Lucille - Level 30 Cleric", b.classText.myText);
		foreach (int icon in new[] { 0, 1, 3, 5, 7, 9, 10 }) m.Tap("skillIcons" + icon);
		Assert.Equal(new[] { 1, 2, 4 }, lucille.abilities);
		Assert.Equal(new[] { 1, 1, 0, 1 }, lucille.passives);
		// The asserts after each round of taps record the picks the brain keeps.
		foreach (int icon in new[] { 2, 4, 6, 8, 11 }) m.Tap("skillIcons" + icon);
		Assert.Equal(new[] { 1, 3, 5 }, lucille.abilities);
		Assert.Equal(new[] { -1, -1, 0, -1 }, lucille.passives);
		Assert.Equal("Cleric Gift 12", b.skillNameText.myText);

		// At level 14 the level 5 and 10 tiers are open, the level 15 one is locked.
		m.Tap("portraitButtons2_0");
		m.Tap("skillIcons3");
		// Icon 5 is in the tier that level 14 has not opened. Tapping it shows "???" and changes
		// none of Shepherd's picks.
		m.Tap("skillIcons5");
		Assert.Equal(new[] { "???", "You must be higher level to unlock this power." }, new[] { b.skillNameText.myText, b.skillDescText.myText });
		Assert.Equal(new[] { 1, 0, 0 }, shepherd.abilities);
		Assert.Equal(new[] { 1, 0, 0, 0 }, shepherd.passives);
	}

	[Fact]
	public void TavernPagesThroughRecruitsAndHiresIntoTheParty()
	{
		MenuLayout m = Town();
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "tavern");
		Assert.Equal("Bram", b.recruitNameText.myText);
		// There are two recruits, Bram and Mira, and the arrows wrap around in both directions.
		m.Tap("rightArrow");
		Assert.Equal("Mira", b.recruitNameText.myText);
		m.Tap("rightArrow");
		Assert.Equal("Bram", b.recruitNameText.myText);
		m.Tap("leftArrow");
		Assert.Equal(new[] { "Mira", ": 10" }, new[] { b.recruitNameText.myText, b.recruitPriceText.myText });

		m.Tap("hireButton");
		Host.Seconds(0.3f);
		// The hire screen shows the gold, then the price: 100 and 10.
		Assert.Equal(new object[] { 0f, "100\n10" }, new object[] { b.hireScreen.position.y, b.hireScreenText.text });
		m.Tap("hireScreenOkay");
		Host.Seconds(0.3f);
		Assert.Equal(7, b.hireScreen.position.y);
		Assert.Equal(90, db.gold);
		Assert.True(db.partyDB[3].recruited);
		// Mira is hero 3 and takes party slot 2, the first free one, so gold falls to 90. The
		// tavern then offers Bram again.
		Assert.Equal(new[] { 0, 1, 3, -1 }, db.party);
		Assert.Equal("Bram", b.recruitNameText.myText);
		Host.Seconds(1);
		Assert.Equal("90", b.goldText3.text);
	}

	[Fact]
	public void KeepMovesMembersBetweenPartyAndReservesKeepingALeader()
	{
		MenuLayout m = Town(db => { db.reserves[0] = 2; db.partyDB[2].recruited = true; });
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "keep");
		Assert.Equal("Lv.1", b.keepLevels[0].text);
		// PartyButton names count from 1, so PartyButton2 is party slot 1. Its hero 1 is added
		// after reserve hero 2.
		m.Tap("PartyButton2");
		Assert.Equal(new[] { 0, -1, -1, -1 }, db.party);
		Assert.Equal(new[] { 2, 1, -1 }, db.reserves[0..3]);
		// Tapping the leader when no one else is in the party changes nothing.
		m.Tap("PartyButton1");
		Assert.Equal(new[] { 0, -1, -1, -1 }, db.party);
		m.Tap("keepIcons0");
		// Reserve hero 2 fills the first free party slot, and the reserves shift left.
		Assert.Equal(new[] { 0, 2, -1, -1 }, db.party);
		Assert.Equal(new[] { 1, -1, -1 }, db.reserves[0..3]);
		Assert.True(b.keepIcons[0].enabled && !b.keepIcons[1].enabled);
		m.Tap("PartyButton1");
		// Once hero 2 has joined, the leader can leave: hero 2 moves to the front and hero 0 goes
		// to the end of the reserves.
		Assert.Equal(new[] { 2, -1, -1, -1 }, db.party);
		Assert.Equal(new[] { 1, 0, -1 }, db.reserves[0..3]);
	}

	[Fact]
	public void MapShowsAReachableLevelAndItsBattleButtonSavesAndStartsIt()
	{
		// With level 0 of map 0 complete, level 1 is reachable. Save slot 1 decides the "1state"
		// key that is read below.
		MenuLayout m = Town(db => { db.whichSaveSlot = 1; db.gold = 55; db.levelDB[0].whichLevel[0].complete = true; });
		// Registering level 3 lets the battle load it, and Host.LevelsLoaded records the load.
		Host.RegisterLevel(3, () => { });
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "battle");
		Assert.Equal("Greenvale", b.mapNameText.text);
		m.Tap(b.mapIcons[1]);
		Assert.Equal(new[] { "Mill", "The mill is overrun." }, new[] { b.levelNameText.myText, b.levelDescText.myText });
		Assert.Equal(0, b.battleButton.position.y);
		m.Tap(b.battleButton);
		Host.Seconds(1.7f);
		Assert.Equal(new[] { 3 }, Host.LevelsLoaded);
		Assert.Equal(new[] { 0, 1, 2 }, new[] { db.currentMap, db.whichLevel, db.transferLevel });
		// The first comma-separated field of the saved state is the gold, 55.
		Assert.Equal("55", PlayerPrefs.GetString("1state").Split(',')[0]);
	}

	[Fact]
	public void GearSlotsTakeOnlyTheirItemTypeAndWhatTheHerosClassMayUse()
	{
		// Shepherd (paladin) wears the short sword and leather armor; the elder staff is a cleric's.
		MenuLayout m = Town(db => db.inventory = new[] { 4, 6, 12, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 });
		Database db = m.DB;
		Open(m, "armory");
		// Each row is one drag and the gear and first five bag slots expected after it. Rows that
		// leave both unchanged are refused drops: the item's type or Shepherd's class doesn't fit
		// the slot, or a swap would bring back such an item.
		var drags = new[] {
			new { from = 0, to = 20, gear = new[] { 0, 5, -1, -1 }, bag = new[] { 4, 6, 12, 1, -1 } },
			new { from = 1, to = 20, gear = new[] { 0, 5, -1, -1 }, bag = new[] { 4, 6, 12, 1, -1 } },
			new { from = 3, to = 21, gear = new[] { 0, 5, -1, -1 }, bag = new[] { 4, 6, 12, 1, -1 } },
			new { from = 3, to = 23, gear = new[] { 0, 5, -1, -1 }, bag = new[] { 4, 6, 12, 1, -1 } },
			new { from = 1, to = 21, gear = new[] { 0, 6, -1, -1 }, bag = new[] { 4, 5, 12, 1, -1 } },
			new { from = 21, to = 4, gear = new[] { 0, -1, -1, -1 }, bag = new[] { 4, 5, 12, 1, 6 } },
			new { from = 20, to = 2, gear = new[] { 0, -1, -1, -1 }, bag = new[] { 4, 5, 12, 1, 6 } },
			new { from = 20, to = 3, gear = new[] { 1, -1, -1, -1 }, bag = new[] { 4, 5, 12, 0, 6 } } };
		foreach (var d in drags)
		{
			m.Drag(m["inventoryIcons" + d.from], m["inventoryIcons" + d.to]);
			Assert.Equal(d.gear, db.partyDB[0].gear);
			Assert.Equal(d.bag, db.inventory[0..5]);
		}
		// Armor reads 12 once the armor from slot 21 is back in the bag.
		Assert.Equal("12", m.Brain.armorText.text);

		// Lucille the cleric takes it for her oak staff.
		m.Tap("portraitButtons1");
		m.Drag(m["inventoryIcons0"], m["inventoryIcons20"]);
		Assert.Equal(new[] { 4, -1, -1, -1 }, db.partyDB[1].gear);
		// The staff from bag slot 0 fits Lucille's weapon slot, and her item 3 comes back into
		// slot 0.
		Assert.Equal(3, db.inventory[0]);
	}

	[Fact]
	public void UpgradeCostsRoundedOneAndAHalfTimesTheUpgradesSellPriceAndWantsTheGold()
	{
		// 1.5 x 17 = 25.5 rounds to 26; Shepherd's short sword becomes the long sword.
		MenuLayout m = Town(db => { db.gold = 25; db.itemDB[1].sellPrice = 17; db.inventory[2] = 0; });
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "armory");
		m.Tap("inventoryIcons2");
		Assert.Equal(": 26", b.priceText.myText);
		Assert.Equal(5, b.upgradeButton.position.y);
		m.Tap(b.upgradeButton);
		// At 25 gold, a cost of 26 keeps the button at 5, and tapping it leaves the window at 7.
		Assert.Equal(7, b.upgradeWindow.position.y);

		db.gold = 26;
		m.Tap("inventoryIcons20");
		m.Tap(b.upgradeButton);
		m.Tap("upgradeWindowOkay");
		Host.Seconds(0.3f);
		// 26 - 26 leaves 0 gold, and gear slot 0's item 0 becomes item 1.
		Assert.Equal(new[] { 0, 1 }, new[] { db.gold, db.partyDB[0].gear[0] });
		Assert.Equal(new[] { "Long Sword", ": 225" }, new[] { b.itemNameText.myText, b.priceText.myText });
		// Gold is now 0, below 225, so the button stays hidden.
		Assert.Equal(5, b.upgradeButton.position.y);
		// The sheet shows a fresh copy of the prefab that Build registered under the item's
		// ingameModel.
		Assert.Equal("Weapons/Long Sword(Clone)", b.characterSheetWeapons[0].name);
	}

	[Fact]
	public void MerchantOffersAPurchaseOnlyWithTheGoldAndAFreeBagSlot()
	{
		// The long sword costs 60: offered at 60 gold, not at 59, and not with a full bag.
		MenuLayout m = Town(db => { db.gold = 59; db.merchant[0] = 1; });
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "merchant");
		m.Tap("inventoryIcons2_20");
		Assert.Equal(": 60", b.priceText2.myText);
		Assert.Equal(5, b.vendorButton.position.y);
		m.Tap(b.vendorButton);
		Assert.Equal(7, b.vendorWindow.position.y);

		db.gold = 60;
		// Bag slots 0 and 1 are already full, so this fills all 20 slots and the offer stays
		// hidden even at 60 gold.
		for (int i = 2; i < 20; i++) db.inventory[i] = 0;
		m.Tap("inventoryIcons2_20");
		Assert.Equal(5, b.vendorButton.position.y);
		db.inventory[19] = -1;
		Trade(m, "inventoryIcons2_20");
		// With slot 19 the only free one, the purchase lands there and spends all 60 gold.
		Assert.Equal(new[] { 0, 1, -1 }, new[] { db.gold, db.inventory[19], db.merchant[0] });
	}

	[Fact]
	public void HireFillsTheFirstFreePartySlotElseAReserveAndWantsTheGold()
	{
		MenuLayout m = Town(db => { db.gold = 19; db.party = new[] { 0, -1, 1, -1 }; db.partyDB[2].level = 2; db.partyDB[4].available = true; db.reserves[0] = 6; });
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "tavern");
		m.Tap("hireButton");
		Host.Seconds(0.3f);
		// 19 gold is below Bram's price, so the window stays hidden and no one is hired.
		Assert.Equal(7, b.hireScreen.position.y);
		Assert.False(db.partyDB[2].recruited);

		db.gold = 50;
		foreach (string hero in new[] { "Bram", "Mira", "Tobin" })
		{
			Assert.Equal(hero, b.recruitNameText.myText);
			m.Tap("hireButton");
			Host.Seconds(0.3f);
			m.Tap("hireScreenOkay");
			Host.Seconds(0.3f);
		}
		// The three hires fill party slots 1 and 3; the third goes to reserve slot 1, after hero
		// 6. All 50 gold is spent.
		Assert.Equal(new[] { 0, 2, 1, 3 }, db.party);
		Assert.Equal(new[] { 6, 4, -1 }, db.reserves[0..3]);
		Assert.Equal(0, db.gold);
	}

	static string[] Icons(MenuBrain b, int count)
	{
		// Removing "(Clone)" leaves the names of the MapElements prefabs that Build registered.
		return Array.ConvertAll(b.mapIcons[0..count], t => t.name.Replace("(Clone)", ""));
	}

	[Fact]
	public void MapLocksLevelsUntilTheirPrereqIsCompleteAndOpensTheNextRegion()
	{
		MenuLayout m = Town(db => { db.levelDB[0].whichLevel[0].complete = db.levelDB[0].whichLevel[1].complete = true; });
		MenuBrain b = m.Brain;
		Open(m, "battle");
		// Completed levels show Checkbox, the next reachable one Skullface, the arena Crown and an
		// unreachable level Lock.
		Assert.Equal(new[] { "Checkbox", "Checkbox", "Skullface", "Crown", "Lock" }, Icons(b, 5));
		m.Tap(b.mapIcons[2]);
		m.Tap(b.mapIcons[4]);
		Assert.Equal(new[] { "???", "You have not reached this location yet." }, new[] { b.levelNameText.myText, b.levelDescText.myText });
		Assert.Equal(8, b.battleButton.position.y);

		// The arena explains itself (prompts 14 to 16) on the first visit only.
		m.Tap(b.mapIcons[3]);
		// activeMenu 9 is the tutorial prompt that StepTutorial taps through; 5 is the map.
		Assert.Equal(9, b.activeMenu);
		Assert.Equal("tutorial14 tutorial15 tutorial16", m.StepTutorial());
		Assert.Equal(5, b.activeMenu);
		m.Tap(b.mapIcons[3]);
		Assert.Equal(5, b.activeMenu);
		Assert.Equal("The crowd wants blood.  High score: 0", b.levelDescText.myText);

		m.DB.levelDB[0].whichLevel[2].complete = true;
		m.Tap("exitmap");
		Host.Seconds(0.3f);
		Open(m, "battle");
		// Completing level 2 turns the fifth icon into an arrow to the next region.
		Assert.Equal("ArrowRight", Icons(b, 5)[4]);
		m.Tap(b.mapIcons[4]);
		Host.Seconds(0.8f);
		Assert.Equal("Stonepeak", b.mapNameText.text);
		Assert.Equal(new[] { "ArrowLeft", "Skullface", "Lock", "Lock" }, Icons(b, 4));
		m.Tap(b.mapIcons[0]);
		Host.Seconds(0.8f);
		Assert.Equal("Greenvale", b.mapNameText.text);
	}

	[Fact]
	public void MapOpenedAgainKeepsTrackOfEveryStickItBuilds()
	{
		MenuLayout m = Town(db => db.currentMap = 3);
		MenuBrain b = m.Brain;
		Open(m, "battle");
		m.Tap("exitmap");
		Host.Seconds(0.3f);
		Open(m, "battle");
		// Dark Keep's ten halls each hang on a stick, all cleared on the next build.
		Assert.Equal(10, Array.FindAll(b.mapJunk, stick => stick).Length);
	}
}
