using System;
using UnityEngine;
using Xunit;

public class MenuScreenTests
{
	// A game under way, in the town, every first-visit prompt seen.
	static MenuLayout Town(Action<Database> setup = null)
	{
		Host.Reset();
		MenuLayout m = MenuLayout.Build(db =>
		{
			db.freshBoot = false;
			db.armoryFirstVisit = db.merchantFirstVisit = db.academyFirstVisit = db.keepFirstVisit = db.level5reminder = 0;
			if (setup != null) setup(db);
		});
		Host.Frame();
		return m;
	}

	static void Open(MenuLayout m, string building)
	{
		m.Tap(building);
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

		m.Drag(m["inventoryIcons2"], m["inventoryIcons20"]);
		Assert.Equal(1, db.partyDB[0].gear[0]);
		Assert.Equal(0, db.inventory[2]);
		m.Drag(m["inventoryIcons1"], m["inventoryIcons22"]);
		Assert.Equal(24, db.partyDB[0].gear[2]);
		Assert.Equal(-1, db.inventory[1]);
		Host.Seconds(0.5f);
		Assert.Equal(new[] { "20", "17" }, new[] { b.powerText.text, b.armorText.text });
		m.Drag(m["inventoryIcons2"], m["inventoryIcons5"]);
		Assert.Equal(new[] { 5, -1, -1, -1, -1, 0 }, db.inventory[0..6]);

		// The short sword's upgrade costs 1.5 x the long sword's 60.
		m.Tap("inventoryIcons5");
		Assert.Equal(-2.55f, b.upgradeButton.position.y);
		m.Tap(b.upgradeButton);
		Assert.Equal(0, b.upgradeWindow.position.y);
		Assert.Equal("100\n90", b.upgradeWindowText.text);
		m.Tap("upgradeWindowOkay");
		Host.Seconds(0.3f);
		Assert.Equal(7, b.upgradeWindow.position.y);
		Assert.Equal(new[] { 10, 1 }, new[] { db.gold, db.inventory[5] });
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
		MenuLayout m = Town(db => { db.merchant[0] = 1; db.merchant[1] = 14; db.itemDB[24].sellPrice = 45; });
		Database db = m.DB;
		MenuBrain b = m.Brain;
		Open(m, "merchant");
		Assert.Equal("100", b.goldText2.text);

		m.Tap("inventoryIcons2_1");
		m.Tap(b.vendorButton);
		Assert.Equal(new[] { "Sell this item?", "22" }, new[] { b.vendorWindowText.text, b.vendorWindowPrice.text });
		m.Tap("vendorWindowOkay");
		Host.Seconds(0.3f);
		Assert.Equal(122, db.gold);
		Assert.Equal(-1, db.inventory[1]);

		Trade(m, "inventoryIcons2_20");
		Assert.Equal(62, db.gold);
		Assert.Equal(new[] { 5, 1, -1 }, db.inventory[0..3]);
		Assert.Equal(-1, db.merchant[0]);
		Host.Seconds(1);
		Assert.Equal("62", b.goldText2.text);
	}

	[Fact]
	public void AcademyPicksSkillsOfTheTiersTheHerosLevelOpens()
	{
		MenuLayout m = Town(db => { db.partyDB[0].level = 14; db.partyDB[1].level = 30; });
		PartyData shepherd = m.DB.partyDB[0], lucille = m.DB.partyDB[1];
		MenuBrain b = m.Brain;
		Open(m, "academy");
		m.Tap("portraitButtons2_1");
		Assert.Equal("Lucille - Level 30 Cleric", b.classText.myText);
		foreach (int icon in new[] { 0, 1, 3, 5, 7, 9, 10 }) m.Tap("skillIcons" + icon);
		Assert.Equal(new[] { 1, 2, 4 }, lucille.abilities);
		Assert.Equal(new[] { 1, 1, 0, 1 }, lucille.passives);
		foreach (int icon in new[] { 2, 4, 6, 8, 11 }) m.Tap("skillIcons" + icon);
		Assert.Equal(new[] { 1, 3, 5 }, lucille.abilities);
		Assert.Equal(new[] { -1, -1, 0, -1 }, lucille.passives);
		Assert.Equal("Cleric Gift 12", b.skillNameText.myText);

		// At level 14 the level 5 and 10 tiers are open, the level 15 one is locked.
		m.Tap("portraitButtons2_0");
		m.Tap("skillIcons3");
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
		m.Tap("rightArrow");
		Assert.Equal("Mira", b.recruitNameText.myText);
		m.Tap("rightArrow");
		Assert.Equal("Bram", b.recruitNameText.myText);
		m.Tap("leftArrow");
		Assert.Equal(new[] { "Mira", ": 10" }, new[] { b.recruitNameText.myText, b.recruitPriceText.myText });

		m.Tap("hireButton");
		Host.Seconds(0.3f);
		Assert.Equal(new object[] { 0f, "100\n10" }, new object[] { b.hireScreen.position.y, b.hireScreenText.text });
		m.Tap("hireScreenOkay");
		Host.Seconds(0.3f);
		Assert.Equal(7, b.hireScreen.position.y);
		Assert.Equal(90, db.gold);
		Assert.True(db.partyDB[3].recruited);
		Assert.Equal(new[] { 0, 1, 3, -1 }, db.party);
		Assert.Equal("Bram", b.recruitNameText.myText);
		Host.Seconds(1);
		Assert.Equal("90", b.goldText3.text);
	}
}
