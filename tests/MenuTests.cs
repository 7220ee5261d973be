/*
 * Drives the main menu through simulated frames and taps and checks what each screen leaves behind
 * in the menu brain, the camera position, the database and PlayerPrefs. Each test starts from
 * Host.Reset, builds the menu with MenuLayout.Build (optionally editing the database first) and
 * runs Host.Frame once before any input. Save slots are read from keys made of the slot number and
 * a field name, so slot 2's name lives under "2PlayerName". Slot 4 is never offered to the player;
 * it holds a state snapshot that other slots are compared against.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	// A slot saved by an earlier run: its flag, name and time.
	static void SavedSlot(int slot, string name, float seconds)
	{
		PlayerPrefs.SetInt(slot + "saveExists", 1);
		PlayerPrefs.SetString(slot + "PlayerName", name);
		PlayerPrefs.SetFloat(slot + "timePlayed", seconds);
	}

	[Fact]
	public void FreshBootShowsTheSaveSlotsAndStoresTheCleanSnapshotOnce()
	{
		Host.Reset();
		SavedSlot(1, "Alice", 3725);
		SavedSlot(3, "Maximilian", 59);
		MenuLayout m = MenuLayout.Build();
		Host.Frame();

		MenuBrain b = m.Brain;
		Assert.Equal(6, b.activeMenu);
		Assert.Equal(40, m.Camera.transform.position.x);
		Assert.Equal(new[] { "Alice", "1:02:05" }, new[] { b.save1NameText.text, b.save1TimeText.text });
		Assert.Equal(new[] { "Maximilian", "0:00:59" }, new[] { b.save3NameText.text, b.save3TimeText.text });
		// Only slot 2 has no save, so only its new-game button is enabled.
		Assert.Equal(new[] { false, true, false }, new[] { b.newGame1.enabled, b.newGame2.enabled, b.newGame3.enabled });
		Assert.False(b.save2Name.enabled);
		// A fresh boot marks slot 4 as existing, storing the snapshot.
		Assert.Equal(1, PlayerPrefs.GetInt("4saveExists"));

		// The next launch keeps the first snapshot.
		string prefs = Host.PlayerPrefsFile;
		// Reset clears everything, then the saved prefs file is put back so the second build
		// behaves like a later launch with the same PlayerPrefs.
		Host.Reset();
		Host.PlayerPrefsFile = prefs;
		MenuLayout.Build(db => db.gold = 5);
		Host.Frame();
		// Gold was set to 5 before this build, yet the first field of slot 4's state is still
		// "100", so the snapshot was not written again.
		Assert.Equal("100", PlayerPrefs.GetString("4state").Split(',')[0]);
	}

	[Fact]
	public void NewGameNamesTheSlotPlaysTheIntroAndStartsTheTutorialBattle()
	{
		Host.Reset();
		// Registering level 3 with an empty scene lets the tutorial battle load without building a
		// real battle.
		Host.RegisterLevel(3, () => { });
		MenuLayout m = MenuLayout.Build();
		Host.Frame();
		m.Tap(m["menu_saveslot2"]);
		Assert.Equal("Game 2", PlayerPrefs.GetString("2PlayerName"));
		Assert.DoesNotContain(-1, m.DB.merchant);
		// The slot's exists flag is only checked after 2 seconds, once the camera has moved to the
		// intro screen (menu 7, x 60).
		Host.Seconds(2);
		Assert.Equal(1, PlayerPrefs.GetInt("2saveExists"));
		Assert.Equal(7, m.Brain.activeMenu);
		Assert.Equal(60, m.Camera.transform.position.x);

		Host.Seconds(0.5f);
		Assert.Equal("dialog0", m.Brain.speechText.myText);
		// Each tap anywhere advances one line: taps 1 to 5 show "dialog1" to "dialog5", and the
		// sixth tap hides the balloon.
		for (int line = 1; line < 6; line++)
		{
			MenuLayout.Tap(new Vector3(500, 400, 0));
			Assert.Equal("dialog" + line, m.Brain.speechText.myText);
		}
		MenuLayout.Tap(new Vector3(500, 400, 0));
		Assert.False(m.Brain.speechBalloon.enabled);
		Host.Seconds(6);
		Assert.Equal(new[] { 3 }, Host.LevelsLoaded);
		Database db = m.DB;
		Assert.Equal(new object[] { 2, 0, true, 2 }, new object[] { db.currentMap, db.whichLevel, db.tutorial, db.transferLevel });

		// On a touch device the keyboard asks the name: kept to 10 characters, "No Name" if empty.
		foreach (string typed in new[] { "Bartholomew the Bold", "" })
		{
			Host.Reset();
			m = MenuLayout.Build();
			Host.Frame();
			m.Touch(m["menu_saveslot1"]);
			// "Bartholomew the Bold" is cut to its first 10 characters, "Bartholome"; an empty
			// entry becomes "No Name".
			Host.KeyboardText = typed;
			Host.Frame();
			Host.KeyboardDone = true;
			Host.Frame();
			Assert.Equal(typed == "" ? "No Name" : "Bartholome", PlayerPrefs.GetString("1PlayerName"));
			// The same -100 value appears right after a slot is tapped in the load test, before
			// the screen changes.
			Assert.Equal(-100, m.Brain.activeMenu);
		}
	}

	[Fact]
	public void LoadingASlotRestoresItsDatabaseAndOpensTheTown()
	{
		Host.Reset();
		// Slot 2 is saved with 777 gold and the in-memory gold is then changed to 5, so seeing 777
		// after the tap proves the slot was read back.
		MenuLayout m = MenuLayout.Build(db => { db.whichSaveSlot = 2; db.gold = 777; db.save(); db.gold = 5; });
		Host.Frame();
		m.Tap(m["menu_saveslot2"]);
		Assert.Equal(777, m.DB.gold);
		Assert.Equal(-100, m.Brain.activeMenu);
		Host.Seconds(2);
		Assert.Equal(0, m.Brain.activeMenu);
		// x -20 is the town view, the same position every building exit in the town test returns
		// to.
		Assert.Equal(-20, m.Camera.transform.position.x);
		Assert.True(m.Brain.fadeInMainMenu.enabled);
	}

	[Fact]
	public void DeleteAsksFirstThenOkayClearsTheSlotAndCancelKeepsIt()
	{
		Host.Reset();
		SavedSlot(1, "Alice", 10);
		SavedSlot(2, "Bob", 10);
		MenuLayout m = MenuLayout.Build();
		Host.Frame();

		m.Tap(m["delete1"]);
		// The warning screen sits at y 0 while it asks, and is back at y 7 after 0.3 seconds once
		// it closes.
		Assert.Equal(0, m.Brain.warningScreen.position.y);
		m.Tap(m["okay"]);
		Host.Seconds(0.3f);
		Assert.Equal(7, m.Brain.warningScreen.position.y);
		Assert.Equal(0, PlayerPrefs.GetInt("1saveExists"));
		Assert.True(m.Brain.newGame1.enabled);

		m.Tap(m["delete2"]);
		m.Tap(m["cancel"]);
		Host.Seconds(0.3f);
		Assert.Equal(7, m.Brain.warningScreen.position.y);
		Assert.Equal(1, PlayerPrefs.GetInt("2saveExists"));
		// Cancelling leaves slot 2 saved and clears the chosen slot back to 0.
		Assert.Equal(0, m.DB.whichSaveSlot);
	}

	[Fact]
	public void MusicAndSoundTogglesFlipTheirSettings()
	{
		Host.Reset();
		MenuLayout m = MenuLayout.Build();
		Host.Frame();
		MenuBrain b = m.Brain;
		Assert.True(b.BGMusic.isPlaying);

		m.Tap(m["music"]);
		// PlayerPrefs keeps 1 for off and 2 for on rather than 0 and 1.
		Assert.Equal(new object[] { false, 1, false }, new object[] { m.DB.musicEnabled, PlayerPrefs.GetInt("musicEnabled"), b.BGMusic.isPlaying });
		m.Tap(m["music"]);
		Assert.Equal(new object[] { true, 2, true }, new object[] { m.DB.musicEnabled, PlayerPrefs.GetInt("musicEnabled"), b.BGMusic.isPlaying });

		m.Tap(m["sound"]);
		// Muting sound shows up as volume 0 on sounds[3], and 1 when turned back on.
		Assert.Equal(new object[] { false, 1, 0f }, new object[] { m.DB.soundEnabled, PlayerPrefs.GetInt("soundEnabled"), b.sounds[3].volume });
		m.Tap(m["sound"]);
		Assert.Equal(new object[] { true, 2, 1f }, new object[] { m.DB.soundEnabled, PlayerPrefs.GetInt("soundEnabled"), b.sounds[3].volume });
	}

	[Fact]
	public void TownBuildingsOpenTheirScreensWithAFirstVisitTutorialAndHomeReturnsToTheSaves()
	{
		Host.Reset();
		// Slot 4 gets a snapshot, then slot 1 is made the active slot with 321 gold so the home
		// button has something to save.
		MenuLayout m = MenuLayout.Build(db => { db.whichSaveSlot = 4; db.save(); db.freshBoot = false; db.whichSaveSlot = 1; db.gold = 321; });
		Host.Frame();
		var buildings = new[] {
			new { name = "armory", x = 0, menu = 1, tutorial = "tutorial4 tutorial5 tutorial6 tutorial7" },
			new { name = "merchant", x = -40, menu = 2, tutorial = "tutorial8 tutorial9 tutorial10" },
			new { name = "academy", x = -60, menu = 3, tutorial = "tutorial2 tutorial3" },
			new { name = "tavern", x = -80, menu = 4, tutorial = "" },
			new { name = "battle", x = 20, menu = 5, tutorial = "" },
			new { name = "keep", x = -100, menu = 8, tutorial = "tutorial11 tutorial12" } };
		foreach (var visit in new[] { 1, 2 })
			foreach (var b in buildings)
			{
				m.Tap(b.name);
				Host.Seconds(0.3f);
				Assert.Equal(b.x, m.Camera.transform.position.x);
				// On the first visit a building with a tutorial chain opens the prompt screen
				// (menu 9) first; StepTutorial walks the chain and returns its keys joined by
				// spaces, after which the building's own menu shows.
				Assert.Equal(visit == 1 && b.tutorial != "" ? 9 : b.menu, m.Brain.activeMenu);
				if (m.Brain.activeMenu == 9) Assert.Equal(b.tutorial, m.StepTutorial());
				Assert.Equal(b.menu, m.Brain.activeMenu);
				// The battle screen's exit button is named "exitmap"; every other exit is "exit"
				// plus the building name.
				m.Tap("exit" + (b.name == "battle" ? "map" : b.name));
				Host.Seconds(0.3f);
				Assert.Equal(-20, m.Camera.transform.position.x);
				Assert.Equal(0, m.Brain.activeMenu);
			}

		m.Tap("home");
		Host.Seconds(0.3f);
		Assert.Equal(6, m.Brain.activeMenu);
		Assert.Equal(40, m.Camera.transform.position.x);
		// Going home saves slot 1 with its 321 gold, then resets the in-memory gold to 100 and the
		// active slot to 0; slot 1 now counts as saved, so its new-game button is off.
		Assert.Equal("321", PlayerPrefs.GetString("1state").Split(',')[0]);
		Assert.Equal(100, m.DB.gold);
		Assert.Equal(0, m.DB.whichSaveSlot);
		Assert.False(m.Brain.newGame1.enabled);
	}

	[Fact]
	public void TutorialPromptsStepThroughTheirChainsAndCloseAtTheEnd()
	{
		// Back from the tutorial battle, prompt 0 opens. The building chains are in the town test,
		// the arena's in the map test.
		Host.Reset();
		// Coming back with the tutorial flag set opens prompt chain 0 straight away, and stepping
		// through it clears the flag.
		MenuLayout m = MenuLayout.Build(db => { db.freshBoot = false; db.tutorial = true; });
		Host.Frame();
		Assert.Equal(9, m.Brain.activeMenu);
		Assert.Equal(0.7f, m.Brain.tutorialText.localPosition.y);
		Assert.Equal("tutorial0 tutorial1", m.StepTutorial());
		Assert.Equal(0, m.Brain.activeMenu);
		Assert.False(m.DB.tutorial);

		// The level-5 reminder opens once a party member reaches level 5; back from the next
		// battle it stays shut.
		Host.Reset();
		m = MenuLayout.Build(db => { db.freshBoot = false; db.partyDB[1].level = 5; });
		Host.Frame();
		Assert.Equal("tutorial13", m.StepTutorial());
		Assert.Equal(0, m.Brain.activeMenu);
		Host.RegisterLevel(1, () => m = MenuLayout.Build());
		// Loading level 1 rebuilds the menu through the registered callback; two frames later the
		// level-5 reminder has not reopened.
		Application.LoadLevel(1);
		Host.Frames(2);
		Assert.Equal(0, m.Brain.activeMenu);
	}
}
