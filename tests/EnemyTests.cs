using UnityEngine;
using Xunit;

public class EnemyTests
{
    // A battle of the given heroes (partyDB indexes) against one wave of enemy types (none: only
    // the foes a test brings in).
    static MotherBrain Battle(int[] party, params int[] wave)
    {
        var db = BattleLayout.NewDatabase();
        db.party = new[] { -1, -1, -1, -1 };
        party.CopyTo(db.party, 0);
        BattleLayout.Quiet(db);
        if (wave.Length > 0)
            db.levelDB[0].whichLevel[0].waves = new[] { new Wave { initialDelay = 1, spawnDelay = 1, maxEnemies = 2, enemies = wave } };
        var mb = BattleLayout.Battle(db);
        BattleLayout.Start(mb);
        return mb;
    }

    static void Until(System.Func<bool> done, int frames = 1000)
    {
        for (int i = 0; i < frames && !done(); i++) Host.Frame();
        Assert.True(done());
    }

    // ---- the jobs, in a battle run by MotherBrain ----

    [Fact]
    public void SpawnedEnemyPicksAHeroWalksToItsSlotAndHitsIt()
    {
        var mb = Battle(new[] { 0 }, 1);
        PartyMember hero = mb.playerScripts[0];
        EnemyScript foe = mb.enemyScripts[0];
        Assert.Equal(1, mb.activeEnemies);

        Until(() => foe.myTargetScript == hero && Vector3.Distance(foe.myTransform.position, hero.myTransform.position + hero.meleePositions[foe.meleeSlot]) <= 0.07f);
        Assert.Same(foe, hero.meleeOccupants[foe.meleeSlot]);
        Assert.Equal(hero.maxHealth, hero.health);
        Until(() => hero.health < hero.maxHealth);
        Assert.Equal(hero.maxHealth - System.Math.Max(3, (int)(foe.power - hero.defense)), hero.health);
    }
}
