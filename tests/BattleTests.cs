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
        if (setup != null) setup(db);
        return BattleLayout.Battle(db);
    }

    static void Until(System.Func<bool> done, float seconds = 20)
    {
        for (int i = 0; i < seconds * 50 && !done(); i++) Host.Frame();
        Assert.True(done());
    }

    // ---- the jobs ----

    [Fact]
    public void SetupBuildsThePartyPoolsAndBarAndTheLayoutSetsTheField()
    {
        var mb = Battle();
        Assert.Equal(2, mb.playerScripts[0].characterClass);
        Assert.Equal(1, mb.playerScripts[1].characterClass);
        Assert.Null(mb.playerScripts[2]);
        for (int i = 0; i < 12; i++)
            Assert.Equal(10, mb.enemyScripts[i].myTransform.position.x);
        Assert.NotNull(mb.actionButton1.GetComponent<BoxCollider>());
        Assert.NotNull(mb.pauseTransform.GetComponent<BoxCollider>());

        BattleLayout.Start(mb);
        Assert.Null(GameObject.Find("background").GetComponent<dynamicbackgroundhandler>());
        Assert.Equal(1024f / 24, mb.draggingThreshold);
        Assert.True(mb.floor < 0 && mb.cieling > 0 && mb.edge > 0);
        Assert.Equal(-0.0996f, mb.playerScripts[0].myTransform.position.x, 1);
        Assert.Equal(1, mb.activeEnemies);
    }

    [Fact]
    public void OrdersSelectMoveAttackAndHeal()
    {
        var mb = Battle(0, 0, BattleLayout.Quiet);
        BattleLayout.Start(mb);
        PartyMember shepherd = mb.playerScripts[0], lucille = mb.playerScripts[1];
        var foe = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 1.5f));

        BattleLayout.Tap(mb, shepherd.myTransform.position);
        Assert.Same(shepherd, mb.leaderScript);
        Assert.True(shepherd.selected);
        Host.Frame();
        Assert.True(mb.actionBarAnimation["show"].enabled);
        Assert.Same(mb.classIcons[5], mb.currentIcons[0]);

        BattleLayout.Drag(mb, shepherd.myTransform.position, new Vector3(1, 0, -1));
        Assert.Equal(1, shepherd.AIState);
        Assert.Equal(1, shepherd.movementTarget.x, 1);
        Assert.Equal(-1, shepherd.movementTarget.z, 1);
        Host.Seconds(3);
        Assert.True(Vector3.Distance(shepherd.myTransform.position, new Vector3(1, 0, -1)) < 0.2f);

        BattleLayout.Drag(mb, shepherd.myTransform.position, foe.myTransform.position);
        Assert.Same(foe, shepherd.myTargetEnemyScript);
        Assert.Same(shepherd, foe.meleeOccupants[shepherd.meleeSlot]);
        Until(() => foe.health < foe.maxHealth);

        shepherd.health = 100;
        BattleLayout.Drag(mb, lucille.myTransform.position, shepherd.myTransform.position);
        Assert.Same(shepherd.myTransform, lucille.myTarget);
        Until(() => shepherd.health > 100);
    }

    [Fact]
    public void SpecialFromTheBarPowersUpAndItsShadeShowsTheCooldown()
    {
        var mb = Battle(0, 0, BattleLayout.Quiet);
        BattleLayout.Start(mb);
        PartyMember shepherd = mb.playerScripts[0];
        BattleLayout.Tap(mb, shepherd.myTransform.position);
        Host.Frames(5);
        Assert.Equal(0, mb.shades[0].localPosition.y);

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
        float left = shepherd.remainingCooldowns[0] / shepherd.cooldowns[0];
        Assert.True(left > 0.8f && left < 1);
        Assert.Equal(left * -0.392f, mb.shades[0].localPosition.y, 2);

        BattleLayout.Tap(mb, mb.actionButton1.position);
        Host.Seconds(0.2f);
        Assert.Equal(1, Time.timeScale);
        Assert.NotEqual(5, shepherd.AIState);
    }

    [Fact]
    public void PauseStopsTimeOkayResumesCancelSurrenders()
    {
        var mb = Battle(0, 0, BattleLayout.Quiet);
        BattleLayout.Start(mb);
        var okay = GameObject.Find("okay").transform;
        var cancel = GameObject.Find("cancel").transform;
        System.Action<Transform> click = t =>
        {
            Host.MouseDown(mb.cameraLens.WorldToScreenPoint(t.position));
            Host.Frame();
            Host.MouseUp();
            Host.Frames(2);
        };

        click(mb.pauseTransform);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, mb.pauseScreen.localPosition.y);
        float x = mb.playerScripts[0].myTransform.position.x;
        Host.Seconds(1);
        Assert.Equal(x, mb.playerScripts[0].myTransform.position.x);
        click(okay);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(10, mb.pauseScreen.localPosition.y);

        click(mb.pauseTransform);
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

    // Kills every enemy on the field each frame until done() holds.
    static void Slay(MotherBrain mb, System.Func<bool> done, float seconds = 60)
    {
        Until(() =>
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
        Assert.Equal(1, mb.activeEnemies);
        Assert.Equal(1, mb.wavePosition);
        Assert.Equal(level.waves[0].spawnDelay, mb.spawnCooldown);

        Slay(mb, () => mb.maxEnemies == level.waves[1].maxEnemies);
        Assert.Equal(0, mb.wavePosition);
        Assert.Equal(level.waves[1].initialDelay, mb.spawnDelay);
        Assert.Equal(2, mb.totalKills);
        Slay(mb, () => mb.levelComplete);
        Assert.Equal(5, mb.totalKills);
        Assert.True(level.complete);
        Assert.True(mb.disableInput);

        Until(() => db.gold != 100);
        Assert.InRange(db.gold - 100, 34, 46);
        Host.Seconds(0.5f);
        Assert.NotEqual(-1, db.inventory[2]);
        Assert.Contains(db.inventory[2], db.lootTables[0].tableContents);
        Until(() => mb.animateXPBars);
        Assert.True(db.partyDB[0].XP > 30 && db.partyDB[1].XP > 30);
        Until(() => !mb.animateXPBars);
        Assert.DoesNotContain(-1, db.merchant);
        Assert.Empty(Host.LevelsLoaded);
        Host.Seconds(4);
        Assert.Equal(new[] { 3 }, Host.LevelsLoaded);
        Assert.Equal(1, db.transferLevel);
    }
}
