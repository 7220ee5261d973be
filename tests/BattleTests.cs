/*
 * Drives whole battles through MotherBrain. Most tests build a fresh Database, optionally edit it,
 * and let BattleLayout build the battle. They then step frames and seconds through Host and check
 * fields, transforms and which levels were loaded. Orders go in as taps, drags and mouse clicks at
 * world or screen points, the way a player would give them. Slay and Wipe force the outcome with
 * huge damage to every enemy or every hero. An enemy parked at x 10 is in its pool and off the
 * field.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    // A battle of map/level with the starting party (Shepherd, Lucille).
    static MotherBrain Battle(int map = 0, int level = 0, System.Action<Database> setup = null)
    {
        var db = BattleLayout.NewDatabase();
        db.currentMap = map;
        db.whichLevel = level;
        // setup runs on the database before BattleLayout.Battle builds from it, so edits to levels
        // or the party take effect in the battle.
        if (setup != null) setup(db);
        return BattleLayout.Battle(db);
    }

    // ---- whole battles ----

    [Fact]
    public void SetupBuildsThePartyPoolsAndBarAndTheLayoutSetsTheField()
    {
        var mb = Battle();
        Assert.Equal(2, mb.playerScripts[0].characterClass);
        Assert.Equal(1, mb.playerScripts[1].characterClass);
        Assert.Null(mb.playerScripts[2]);
        // All twelve pooled enemies start parked at x 10; Slay and several later checks rely on
        // that mark.
        for (int i = 0; i < 12; i++)
            Assert.Equal(10, mb.enemyScripts[i].myTransform.position.x);
        Assert.NotNull(mb.actionButton1.GetComponent<BoxCollider>());
        Assert.NotNull(mb.pauseTransform.GetComponent<BoxCollider>());

        BattleLayout.Start(mb);
        Assert.Null(GameObject.Find("background").GetComponent<dynamicbackgroundhandler>());
        // The threshold asserted is 1024 / 24, about 42.7.
        Assert.Equal(1024f / 24, mb.draggingThreshold);
        Assert.True(mb.floor < 0 && mb.cieling > 0 && mb.edge > 0);
        // Precision 1 rounds both sides to one decimal, so any x that rounds to -0.1 passes.
        Assert.Equal(-0.0996f, mb.playerScripts[0].myTransform.position.x, 1);
    }

    [Fact]
    public void OrdersSelectMoveAttackAndHeal()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 });
        PartyMember shepherd = mb.playerScripts[0], lucille = mb.playerScripts[1];
        var foe = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 1.5f));

        // A tap on a hero makes it the leader and selects it; the action bar's show animation
        // starts only a frame later, and Shepherd's bar leads with class icon 5.
        BattleLayout.Tap(mb, shepherd.myTransform.position);
        Assert.Same(shepherd, mb.leaderScript);
        Assert.True(shepherd.selected);
        Host.Frame();
        Assert.True(mb.actionBarAnimation["show"].enabled);
        Assert.Same(mb.classIcons[5], mb.currentIcons[0]);

        // Dragging from a hero to open ground sets AIState 1 with the drop point as its movement
        // target; three seconds are enough to arrive within 0.2.
        BattleLayout.Drag(mb, shepherd.myTransform.position, new Vector3(1, 0, -1));
        Assert.Equal(1, shepherd.AIState);
        Assert.Equal(1, shepherd.movementTarget.x, 1);
        Assert.Equal(-1, shepherd.movementTarget.z, 1);
        Host.Seconds(3);
        Assert.True(Vector3.Distance(shepherd.myTransform.position, new Vector3(1, 0, -1)) < 0.2f);

        // Dropping onto an enemy makes it the target and books the hero into one of its melee
        // slots.
        BattleLayout.Drag(mb, shepherd.myTransform.position, foe.myTransform.position);
        Assert.Same(foe, shepherd.myTargetEnemyScript);
        Assert.Same(shepherd, foe.meleeOccupants[shepherd.meleeSlot]);
        BattleLayout.Until(() => foe.health < foe.maxHealth);

        // Shepherd is lowered to 100 health so that Lucille, dragged onto him, takes his transform
        // as her target.
        shepherd.health = 100;
        BattleLayout.Drag(mb, lucille.myTransform.position, shepherd.myTransform.position);
        Assert.Same(shepherd.myTransform, lucille.myTarget);
    }

    [Fact]
    public void SpecialFromTheBarPowersUpAndItsShadeShowsTheCooldown()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 });
        PartyMember shepherd = mb.playerScripts[0];
        BattleLayout.Tap(mb, shepherd.myTransform.position);
        Host.Frames(5);
        Assert.Equal(0, mb.shades[0].localPosition.y);

        // Tapping the first action button fires the selected hero's special: time slows to 0.1,
        // the hero enters AIState 5, the power-up effect plays and the background dims; after
        // about 0.6 s more, time and specials are back.
        BattleLayout.Tap(mb, mb.actionButton1.position);
        Host.Seconds(0.1f);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal(5, shepherd.AIState);
        Assert.True(mb.powerUpAnimation["effect"].enabled);
        Assert.True(mb.dimBackground);
        Host.Seconds(0.6f);
        Assert.Equal(1, Time.timeScale);
        Assert.False(mb.disableSpecials);
        Host.Seconds(1);
        // After about 1.7 s the first cooldown still has over 80% left; the shade drops by that
        // fraction of 0.392, e.g. 0.9 left gives y -0.353, checked to two decimals.
        float left = shepherd.remainingCooldowns[0] / shepherd.cooldowns[0];
        Assert.True(left > 0.8f && left < 1);
        Assert.Equal(left * -0.392f, mb.shades[0].localPosition.y, 2);

        // A second tap while the cooldown runs starts nothing: time stays at 1 and AIState is not
        // 5.
        BattleLayout.Tap(mb, mb.actionButton1.position);
        Host.Seconds(0.2f);
        Assert.Equal(1, Time.timeScale);
        Assert.NotEqual(5, shepherd.AIState);
    }

    [Fact]
    public void PauseStopsTimeOkayResumesCancelSurrenders()
    {
        // A 100-second clip registered as Music/battle gives the battle music something to play.
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 }, db => Host.RegisterResource("Music/battle", new AudioClip { length = 100 }));
        Assert.True(mb.BGMusic.isPlaying);
        float at = mb.BGMusic.time;
        // Pausing the application, stopping the source and resuming must restart the music at the
        // time it had.
        Host.Pause(true);
        mb.BGMusic.Stop();
        Host.Pause(false);
        Assert.True(mb.BGMusic.isPlaying);
        Assert.Equal(at, mb.BGMusic.time);

        var okay = GameObject.Find("okay").transform;
        var cancel = GameObject.Find("cancel").transform;
        // A click presses the mouse at a transform's screen point for one frame, then allows two
        // frames for the release to be handled.
        System.Action<Transform> click = t =>
        {
            Host.MouseDown(mb.cameraLens.WorldToScreenPoint(t.position));
            Host.Frame();
            Host.MouseUp();
            Host.Frames(2);
        };

        // Pause sets timeScale to 0 and drops the pause screen to y 0; a second of frames must
        // leave the heroes where they were.
        click(mb.pauseTransform);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, mb.pauseScreen.localPosition.y);
        float x = mb.playerScripts[0].myTransform.position.x;
        Host.Seconds(1);
        Assert.Equal(x, mb.playerScripts[0].myTransform.position.x);
        // Okay resumes time and lifts the pause screen back to y 10.
        click(okay);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(10, mb.pauseScreen.localPosition.y);

        click(mb.pauseTransform);
        // Cancel surrenders: time resumes and both heroes flee left, more than a unit in a second;
        // the menu, level 3, loads only after about three seconds, with transferLevel 1.
        click(cancel);
        Assert.Equal(1, Time.timeScale);
        Assert.True(mb.playerScripts[0].flee && mb.playerScripts[1].flee);
        Host.Seconds(1);
        Assert.True(mb.playerScripts[0].myTransform.position.x < x - 1);
        Assert.Empty(Host.LevelsLoaded);
        Host.Seconds(2.1f);
        Assert.Equal(new[] { 3 }, Host.LevelsLoaded);
        Assert.Equal(1, mb.DB.transferLevel);
    }

    [Fact]
    public void TouchesAlonePauseResumeAndSurrender()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 });
        // The same pause, okay and cancel flow, driven by taps instead of mouse clicks; the cancel
        // half gets a fresh battle because cancel ends the one it is in.
        BattleLayout.Tap(mb, mb.pauseTransform.position);
        Assert.Equal(0, Time.timeScale);
        BattleLayout.Tap(mb, GameObject.Find("okay").transform.position);
        Assert.Equal(new[] { 1f, 10f }, new[] { Time.timeScale, mb.pauseScreen.localPosition.y });

        mb = BattleLayout.QuietBattle(new[] { 0, 1 });
        BattleLayout.Tap(mb, mb.pauseTransform.position);
        BattleLayout.Tap(mb, GameObject.Find("cancel").transform.position);
        Assert.True(mb.playerScripts[0].flee && mb.playerScripts[1].flee);
    }

    // Kills every enemy on the field each frame until done() holds.
    static void Slay(MotherBrain mb, System.Func<bool> done, float seconds = 60)
    {
        // Enemies at x 10 are pooled, and those off EnemyLayer are no longer live targets, so only
        // live enemies on the field are hit; seconds is handed to Until as its limit.
        BattleLayout.Until(() =>
        {
            foreach (EnemyScript e in mb.enemyScripts)
                if (e && e.health > 0 && e.myTransform.position.x != 10 && e.gameObject.layer == BattleLayout.EnemyLayer)
                    e.takeDamage(100000, Vector3.zero, mb.playerScripts[0]);
            return done();
        }, seconds);
    }

    [Fact]
    public void WavesComeInTurnAndTheVictoryPaysAndLeaves()
    {
        var mb = Battle();
        Database db = mb.DB;
        LevelData level = db.levelDB[0].whichLevel[0];
        BattleLayout.Start(mb);
        // The first wave opens with one enemy and wavePosition 1, with the wave's spawnDelay as
        // the cooldown.
        Assert.Equal(1, mb.activeEnemies);
        Assert.Equal(1, mb.wavePosition);
        Assert.Equal(level.waves[0].spawnDelay, mb.spawnCooldown);

        // After two kills the second wave takes over: its maxEnemies is loaded, wavePosition
        // restarts at 0 and its initialDelay becomes the spawn delay.
        Slay(mb, () => mb.maxEnemies == level.waves[1].maxEnemies);
        Assert.Equal(0, mb.wavePosition);
        Assert.Equal(level.waves[1].initialDelay, mb.spawnDelay);
        Assert.Equal(2, mb.totalKills);
        // Five kills in all complete the level, mark it complete and lock input.
        Slay(mb, () => mb.levelComplete);
        Assert.Equal(5, mb.totalKills);
        Assert.True(level.complete);
        Assert.True(mb.disableInput);

        // Gold, starting at 100, rises by 34 to 46; half a second later a drop from loot table 0
        // lands in inventory slot 2.
        BattleLayout.Until(() => db.gold != 100);
        Assert.InRange(db.gold - 100, 34, 46);
        Host.Seconds(0.5f);
        Assert.NotEqual(-1, db.inventory[2]);
        Assert.Contains(db.inventory[2], db.lootTables[0].tableContents);
        // Both heroes gain over 30 XP while the bars animate; the merchant ends with no empty (-1)
        // slot, and the menu, level 3, loads about four seconds later.
        BattleLayout.Until(() => mb.animateXPBars);
        Assert.True(db.partyDB[0].XP > 30 && db.partyDB[1].XP > 30);
        BattleLayout.Until(() => !mb.animateXPBars);
        Assert.DoesNotContain(-1, db.merchant);
        Assert.Empty(Host.LevelsLoaded);
        Host.Seconds(4);
        Assert.Equal(new[] { 3 }, Host.LevelsLoaded);
        Assert.Equal(1, db.transferLevel);
    }

    static void Wipe(MotherBrain mb)
    {
        // Huge damage credited to the first pooled enemy kills every hero present; empty party
        // slots are skipped.
        foreach (PartyMember hero in mb.playerScripts)
            if (hero) hero.takeDamage(100000, Vector3.zero, mb.enemyScripts[0]);
    }

    [Fact]
    public void DefeatRestocksTheMerchantAndGoesBackToTheMenu()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 });
        // Defeat restocks the merchant at once; two seconds later the defeat text stands at y 5.2,
        // and after five more the menu, level 3, loads with the level still incomplete.
        Wipe(mb);
        Assert.DoesNotContain(-1, mb.DB.merchant);
        Host.Seconds(2);
        Assert.Equal(5.2f, mb.defeatText.position.y);
        Assert.Empty(Host.LevelsLoaded);
        Host.Seconds(5);
        Assert.Equal(new[] { 3 }, Host.LevelsLoaded);
        Assert.Equal(1, mb.DB.transferLevel);
        Assert.False(mb.DB.levelDB[0].whichLevel[0].complete);
    }

    [Fact]
    public void ArenaScoresKillsRaisesTiersAndEndsWithTheRecordAndLoot()
    {
        // Level 3 of map 0 is an arena; its seeded record of 5 is low enough for the kills to beat
        // it.
        var mb = Battle(0, 3, db => db.levelDB[0].whichLevel[3].highScore = 5);
        Assert.True(mb.arenaMode);
        Assert.Same(mb.pauseTransform, mb.score.parent);
        Assert.Equal("Score: 0", mb.scoreText.text);
        BattleLayout.Start(mb);
        // Kills raise the enemy tier; the loop waits for max health above 200, and the raise shows
        // as 220 health on pool index 0 and 22 power on index 11.
        Slay(mb, () => mb.totalKills > 10 && mb.enemyScripts[0].maxHealth > 200);
        Assert.Equal(220, mb.enemyScripts[0].maxHealth);
        Assert.Equal(22, mb.enemyScripts[11].power);
        Assert.Equal("Score: " + mb.totalKills, mb.scoreText.text);
        int kills = mb.totalKills;

        // When the party falls, the kill count becomes the new record and is shown; loot comes
        // from table 1, gold stays at 100 and the arena is not marked complete.
        Wipe(mb);
        BattleLayout.Until(() => Host.LevelsLoaded.Count > 0);
        LevelData arena = mb.DB.levelDB[0].whichLevel[3];
        Assert.Equal(kills, arena.highScore);
        Assert.Equal(kills.ToString(), mb.killCountTextText[0].text);
        Assert.Contains(mb.DB.inventory[2], mb.DB.lootTables[1].tableContents);
        Assert.Equal(100, mb.DB.gold);
        Assert.False(arena.complete);
        Assert.Equal(1, mb.DB.transferLevel);
    }

    [Fact]
    public void TutorialRunsFromItsFirstDialogToItsEnd()
    {
        // Map 2 level 0 with tutorial set runs the scripted lesson; tutorialState advances one
        // step per dialog click or per order carried out.
        var mb = Battle(2, 0, db => db.tutorial = true);
        PartyMember shepherd = mb.playerScripts[0], lucille = mb.playerScripts[1];
        var text = GameObject.Find("Dialog").GetComponent<TextPrint>();
        var window = text.transform.parent;
        var hand = GameObject.Find("TutorialHand(Clone)").GetComponent<HandScript>();
        // at(n) waits for state n; click presses at screen point (512, 700) and asserts the state
        // it moved to.
        System.Func<int, System.Func<bool>> at = n => () => mb.tutorialState == n;
        System.Action<int> click = n =>
        {
            Host.MouseDown(new Vector3(512, 700, 0));
            Host.Frame();
            Host.MouseUp();
            Host.Frames(2);
            Assert.Equal(n, mb.tutorialState);
        };
        System.Action<PartyMember, Vector3> drag = (hero, to) => BattleLayout.Drag(mb, hero.myTransform.position, to);
        // A point on a hero's far side from another, for when the two stand close.
        System.Func<PartyMember, PartyMember, Vector3> apart = (hero, other) =>
            hero.myTransform.position + (hero.myTransform.position - other.myTransform.position).normalized * 0.25f;
        // Shepherd enters the tutorial already hurt.
        Assert.True(shepherd.health < shepherd.maxHealth);

        BattleLayout.Until(at(2));
        // At state 2 the dialog window sits at y 5.84 with the first text; click 7 moves it down
        // to y 2.
        Assert.Equal(5.84f, window.localPosition.y);
        Assert.Equal("tutorial 0", text.myText);
        for (int n = 3; n <= 6; n++) click(n);
        Assert.Equal("tutorial 4", text.myText);
        Host.Seconds(0.5f);
        // The pointing hand hovers to the right of Shepherd, short of x 2, until the drag it asks
        // for; then it drops to y -20.
        Assert.True(hand.transform.position.x > shepherd.myTransform.position.x + 0.2f && hand.transform.position.x < 2);
        click(7);
        Assert.Equal(2, window.localPosition.y);
        drag(shepherd, new Vector3(2, 0, 2));
        Assert.Equal(-20, hand.transform.position.y);
        BattleLayout.Until(at(8));
        for (int n = 9; n <= 11; n++) click(n);
        // These moves and waits carry the lesson to state 12; the second pair of orders brings the
        // heroes back together near the middle.
        drag(shepherd, new Vector3(2, 0, -2));
        drag(lucille, new Vector3(-2.5f, 0, 3));
        Host.Seconds(3);
        drag(shepherd, new Vector3(0, 0, 1.3f));
        drag(lucille, new Vector3(-1.3f, 0, 0.5f));
        BattleLayout.Until(at(12));
        click(13);
        // The training dummy is the first pooled enemy; once Shepherd is sent onto it, the test
        // waits for it to be parked and for Shepherd to drop his target.
        var dummy = mb.enemyScripts[0];
        click(14);
        drag(shepherd, dummy.myTransform.position);
        BattleLayout.Until(at(15));
        BattleLayout.Until(() => dummy.myTransform.position.x == 10 && shepherd.myTarget == null);
        for (int n = 16; n <= 18; n++) click(n);
        Host.Seconds(0.5f);
        Assert.Equal(shepherd.myTransform.position.x, hand.transform.position.x);
        click(19);
        // Tapping Shepherd selects him and moves the tutorial to 20.
        BattleLayout.Tap(mb, shepherd.myTransform.position);
        Assert.Equal(20, mb.tutorialState);
        click(21);
        click(22);
        // Shepherd let go of the dummy where it fell, beside Lucille.
        BattleLayout.Drag(mb, apart(lucille, shepherd), apart(shepherd, lucille));
        BattleLayout.Until(at(23), 90);
        for (int n = 24; n <= 28; n++) click(n);
        // On this stream (Host.Reset's seed 0) the goblin's own pick would be Shepherd; the
        // tutorial sends it at Lucille.
        var goblin = mb.enemyScripts[7];
        Assert.Same(lucille, goblin.myTargetScript);
        BattleLayout.Until(at(29), 30);
        click(30);
        click(31);
        drag(shepherd, goblin.myTransform.position);
        BattleLayout.Until(at(32), 60);
        for (int n = 33; n <= 37; n++) click(n);
        // Tapping Lucille away from Shepherd gives state 38; her bar then shows class icon 0, and
        // the hand moves onto the action bar at a fixed local point.
        BattleLayout.Tap(mb, apart(lucille, shepherd));
        Assert.Equal(38, mb.tutorialState);
        click(39);
        Assert.Same(mb.classIcons[0], mb.currentIcons[0]);
        Assert.Same(mb.actionBar, hand.transform.parent);
        Assert.Equal(new Vector3(0.4f, -0.35f, 0.2f), hand.transform.localPosition);
        click(40);
        // Lucille's special from the bar carries the lesson to 42; the last dialog is text 34, and
        // the menu loads about three seconds later.
        BattleLayout.Tap(mb, mb.actionButton1.position);
        BattleLayout.Until(at(42));
        for (int n = 43; n <= 47; n++) click(n);
        Assert.Equal("tutorial 34", text.myText);
        Host.Seconds(3.1f);
        Assert.Equal(new[] { 3 }, Host.LevelsLoaded);
        Assert.Equal(1, mb.DB.transferLevel);
    }

    [Fact]
    public void MenuAndBattleTurnTheScreenWithTheDeviceBetweenTheLandscapeSides()
    {
        // A landscape-side device turns the screen to match, while portrait and face-up leave the
        // screen as it was, both in the menu and in battle.
        Host.Reset();
        MenuLayout.Build();
        Turn(DeviceOrientation.LandscapeRight, ScreenOrientation.LandscapeRight);
        Turn(DeviceOrientation.Portrait, ScreenOrientation.LandscapeRight);

        Battle();
        Turn(DeviceOrientation.LandscapeRight, ScreenOrientation.LandscapeRight);
        Turn(DeviceOrientation.FaceUp, ScreenOrientation.LandscapeRight);
        Turn(DeviceOrientation.LandscapeLeft, ScreenOrientation.LandscapeLeft);
    }

    static void Turn(DeviceOrientation device, ScreenOrientation screen)
    {
        // One frame lets the scene react to the new device orientation.
        Host.deviceOrientation = device;
        Host.Frame();
        Assert.Equal(screen, Screen.orientation);
    }

    // ---- the rules ----

    [Fact]
    public void StatsComeFromClassLevelWeaponArmorAndTrinkets()
    {
        // Level, abilities and gear are set before the battle, so PartyMember stats come from
        // them; health starts full, e.g. Shepherd at level 5 with 600 of 600.
        var mb = Battle(0, 0, db =>
        {
            PartyData shepherd = db.partyDB[0], lucille = db.partyDB[1];
            shepherd.level = 5;
            shepherd.abilities = new[] { 1, 2, 4 };
            shepherd.gear = new[] { 0, 5, 12, 7 };
            lucille.level = 25;
            lucille.gear = new[] { 3, -1, 36, 38 };
        });
        PartyMember s = mb.playerScripts[0], l = mb.playerScripts[1];
        Assert.Equal(new[] { 600f, 600f, 23f, 21f }, new[] { s.maxHealth, s.health, s.power, s.defense });
        // The cooldowns follow the three chosen abilities in order.
        Assert.Equal(new[] { 9f, 14f, 19f }, s.cooldowns);
        Assert.Equal(0, s.passives[2]);
        Assert.Equal(new[] { 860f, 50f, 34f }, new[] { l.maxHealth, l.power, l.defense });
        Assert.Equal(1, l.passives[2]);
        // Lucille's gear raises her XP bonus and the party's gold bonus to 1.1, compared to four
        // decimals; Shepherd's XP bonus stays 1.
        Assert.Equal(1.1f, l.bonusXP, 4);
        Assert.Equal(1, s.bonusXP);
        Assert.Equal(1.1f, mb.bonusGold, 4);
    }

    [Fact]
    public void FinalBossVictoryPaysGoldTimesBonusRanksXPAndLevelsUpWithCarryOver()
    {
        // Lucille is set to level 2 with 140 XP and her fourth gear slot empty.
        var mb = Battle(3, 11, db =>
        {
            db.partyDB[1].gear = new[] { 3, -1, 36, -1 };
            db.partyDB[1].level = 2;
            db.partyDB[1].XP = 140;
        });
        Database db = mb.DB;
        BattleLayout.Start(mb);
        Slay(mb, () => mb.levelComplete);
        // Lucille gets one more brownie point than Shepherd just before the XP is shared out.
        mb.playerScripts[1].browniePoints = mb.playerScripts[0].browniePoints + 1;
        BattleLayout.Until(() => mb.animateXPBars);
        Assert.InRange(db.gold - 100, 467, 633);
        // Shepherd is shown 464 XP and Lucille 500.
        Assert.Equal("464 XP", mb.XPTextText[0].text);
        Assert.Equal("500 XP", mb.XPTextText[5].text);
        BattleLayout.Until(() => Host.LevelsLoaded.Count > 0);
        // Levels carry the surplus over: Lucille's 140 + 500 = 640 pays 150, 210 and 273 to reach
        // level 5 with 7 left; Shepherd's 464 covers 100, 150 and 210, leaving 4 at level 4.
        Assert.Equal(new[] { 4, 4 }, new[] { db.partyDB[0].level, db.partyDB[0].XP });
        Assert.Equal(new[] { 5, 7 }, new[] { db.partyDB[1].level, db.partyDB[1].XP });
        // The final boss sends the game to level 4, and finalBossKill stays 0.
        Assert.Equal(4, db.transferLevel);
        Assert.Equal(0, db.finalBossKill);
    }

    [Fact]
    public void NextLevelXPGrowsByTheTableAndItsLastFactorPastIt()
    {
        var mb = Battle();
        // Each step multiplies the previous one by a factor and drops the fraction, e.g. 273 × 1.2
        // = 327.6 gives 327; past the table the last factor, 1.1, repeats: 413 × 1.1 = 454.3 gives
        // 454.
        Assert.Equal(new[] { 100, 150, 210, 273, 327, 376, 413, 454 },
            new[] { 1, 2, 3, 4, 5, 6, 7, 8 }.Select(mb.calculateNextLevelXP));
    }

    [Fact]
    public void WaveSpawnsWhileThereIsRoomAndAFreeCopyOfTheType()
    {
        // One wave of seven type-1 enemies and one type-2, two on the field at a time.
        var mb = Battle(0, 0, db => db.levelDB[0].whichLevel[0].waves = new[] {
            new Wave { initialDelay = 1, spawnDelay = 0.5f, maxEnemies = 2, enemies = new[] { 1, 1, 1, 1, 1, 1, 1, 2 } } });
        BattleLayout.Start(mb, 5);
        // After start the wave has filled its two places, and spawnDelay is the wave's 0.5.
        Assert.Equal(2, mb.activeEnemies);
        Assert.Equal(0.5f, mb.spawnDelay);
        // With room for ten, spawning stops after six: both the active count and wavePosition hold
        // at 6 while the next entry waits.
        mb.maxEnemies = 10;
        Host.Seconds(5);
        Assert.Equal(6, mb.activeEnemies);
        Assert.Equal(6, mb.wavePosition);
    }

    [Fact]
    public void ArenaKeepsAHigherRecordAndAFullBagGetsNoLoot()
    {
        // A record of 100 outranks the kills, and every inventory slot is filled.
        var mb = Battle(0, 3, db =>
        {
            db.levelDB[0].whichLevel[3].highScore = 100;
            for (int i = 0; i < db.inventory.Length; i++) db.inventory[i] = 1;
        });
        BattleLayout.Start(mb, 1);
        Wipe(mb);
        BattleLayout.Until(() => Host.LevelsLoaded.Count > 0);
        Assert.Equal(100, mb.DB.levelDB[0].whichLevel[3].highScore);
        // The record stands, recordText sits at y 20, the loot line reads Inventory Full!, and the
        // merchant is still restocked.
        Assert.Equal(20, mb.recordText.position.y);
        Assert.Equal("Inventory Full!", mb.lootTextText[0].text);
        Assert.DoesNotContain(-1, mb.DB.merchant);
    }
}
