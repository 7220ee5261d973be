/*
 * Tests enemies inside quiet battles built by BattleLayout: targeting and melee slots, debuff
 * timers and their effect on movement, damage and death, return to the pool for reuse, boss
 * special deaths, bolts and spawn styles. Foes are mostly brought in directly with
 * BattleLayout.Foe at set positions. Time is then stepped through Host, and results are read from
 * EnemyScript and PartyMember fields. An enemy at x 10 is parked in its pool.
 */
using UnityEngine;
using Xunit;

public class EnemyTests
{
    // ---- enemies in a battle run by MotherBrain ----

    [Fact]
    public void SpawnedEnemyPicksAHeroWalksToItsSlotAndHitsIt()
    {
        // A single wave with one type-1 enemy against one hero.
        var mb = BattleLayout.QuietBattle(new[] { 0 }, db => db.levelDB[0].whichLevel[0].waves = new[] {
            new Wave { initialDelay = 1, spawnDelay = 1, maxEnemies = 6, enemies = new[] { 1 } } });
        PartyMember hero = mb.playerScripts[0];
        EnemyScript foe = mb.enemyScripts[0];
        Assert.Equal(1, mb.activeEnemies);

        // The foe is in place once it is within 0.07 of the hero's position plus the offset of its
        // melee slot.
        BattleLayout.Until(() => foe.myTargetScript == hero && Vector3.Distance(foe.myTransform.position, hero.myTransform.position + hero.meleePositions[foe.meleeSlot]) <= 0.07f);
        Assert.Same(foe, hero.meleeOccupants[foe.meleeSlot]);
        Assert.Equal(hero.maxHealth, hero.health);
        BattleLayout.Until(() => hero.health < hero.maxHealth);
        // A hit deals power minus defense, truncated and never below 3; e.g. power 30 against
        // defense 21 takes 9, and power 10 against defense 20 takes 3.
        Assert.Equal(hero.maxHealth - System.Math.Max(3, (int)(foe.power - hero.defense)), hero.health);
    }

    // A quiet battle's pooled enemy brought in at x, looking for a target (the only hero).
    static EnemyScript Hunter(MotherBrain mb, int index, float x)
    {
        EnemyScript foe = BattleLayout.Foe(mb, index, new Vector3(x, 0, 0.6f));
        // AIState 1 starts the search; the helper waits until a target is picked.
        foe.AIState = 1;
        BattleLayout.Until(() => foe.myTargetScript != null);
        return foe;
    }

    static float Moved(EnemyScript foe, float seconds)
    {
        Vector3 from = foe.myTransform.position;
        Host.Seconds(seconds);
        return Vector3.Distance(from, foe.myTransform.position);
    }

    [Fact]
    public void DebuffsSlowStopScareAndHurtThenExpire()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0 });
        EnemyScript foe = Hunter(mb, 0, 4.5f);
        float walk = Moved(foe, 0.5f);
        // Unhindered, the foe covers moveSpeed × 0.5 in half a second.
        Assert.Equal(foe.moveSpeed * 0.5f, walk, 2);

        // Slot 4 acts as a strength, not a timer: the foe walks at 0.2 of its speed, and both
        // slots clear when slot 3's half second ends; in the timer test, slot 4 alone stays at
        // 0.2.
        foe.debuffs[3] = 0.5f;
        foe.debuffs[4] = 0.2f;
        Assert.Equal(walk * 0.2f, Moved(foe, 0.5f), 2);
        Assert.Equal(0, foe.debuffs[3]);
        Assert.Equal(0, foe.debuffs[4]);
        Assert.Equal(walk, Moved(foe, 0.5f), 2);

        // Slot 8 and then slot 1 each hold the foe still; slot 1 also plays the paralyzed
        // animation at full weight, and once its half second passes the normal walk returns.
        foe.debuffs[8] = 0.5f;
        Assert.Equal(0, Moved(foe, 0.5f));
        foe.debuffs[1] = 0.5f;
        Assert.Equal(0, Moved(foe, 0.4f));
        Assert.Equal(1, foe.myAnimation["paralyzed"].weight);
        Host.Seconds(0.1f);
        Assert.Equal(walk, Moved(foe, 0.5f), 2);

        // Slot 5 with a fear location makes the foe walk straight toward it; 0.4 s at its normal
        // speed is 0.8 of the half-second walk.
        foe.debuffs[5] = 0.5f;
        foe.fearLocation = foe.myTransform.position + new Vector3(0, 0, -3);
        foe.fearTimer = 1;
        Vector3 from = foe.myTransform.position;
        Host.Seconds(0.4f);
        Assert.Equal(from + new Vector3(0, 0, -walk * 0.8f), foe.myTransform.position);
        Assert.Equal(1, foe.myAnimation["fear"].weight);

        // Both damage-over-time slots deal their magnitude per second: 50 for 1 s of poison and 20
        // for 0.5 s of slot 12 take 60 in all, checked to whole points, and every timer ends at 0.
        foe.debuffs[0] = 1;
        foe.poisonMagnitude = 50;
        foe.debuffs[12] = 0.5f;
        foe.baelDotMagnitude = 20;
        Host.Seconds(1.04f);
        Assert.Equal(foe.maxHealth - 50 - 10, foe.health, 0);
        Assert.All(foe.debuffs, d => Assert.Equal(0, d));
    }

    [Fact]
    public void KilledEnemyFallsCountsAndGoesBackToItsPoolForTheNextOfTheWave()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 2 }, db =>
        {
            // Arena mode shows the score; seven type-1 enemies, six at a time, leave the seventh
            // waiting for a pool copy to come free.
            db.levelDB[0].whichLevel[0].arena = true;
            db.levelDB[0].whichLevel[0].waves = new[] {
                new Wave { initialDelay = 1, spawnDelay = 1, maxEnemies = 6, enemies = new[] { 1, 1, 1, 1, 1, 1, 1 } } };
        });
        BattleLayout.Until(() => mb.activeEnemies == 6);
        EnemyScript foe = mb.enemyScripts[3];
        Host.Seconds(1);
        Assert.Equal(6, mb.activeEnemies);

        // The killing blow sets AIState -100; the body lies on layer 11 for over three seconds
        // without counting, then is parked with health 0 and rotation reset, the active count
        // falls and a kill is scored.
        foe.takeDamage(10000, new Vector3(1, 0, 0), mb.playerScripts[0]);
        Assert.Equal(-100, foe.AIState);
        Host.Seconds(3);
        Assert.Equal(11, foe.gameObject.layer);
        Assert.NotEqual(10, foe.myTransform.position.x);
        Assert.Equal(0, mb.totalKills);
        BattleLayout.Until(() => foe.myTransform.position.x == 10);
        Assert.Equal(0, foe.health);
        Assert.Equal(0, foe.myTransform.rotation.x);
        Assert.Equal(5, mb.activeEnemies);
        Assert.Equal(1, mb.totalKills);
        Assert.Equal("Score: 1", mb.scoreText.text);

        // The same pool copy is spawned again for the seventh entry, back at full health, on layer
        // 10, with six active.
        BattleLayout.Until(() => foe.myTransform.position.x != 10);
        Assert.Equal(foe.maxHealth, foe.health);
        Assert.Equal(10, foe.gameObject.layer);
        Assert.Equal(6, mb.activeEnemies);
    }

    [Fact]
    public void OozeBossSplitsIntoSmallerOozes()
    {
        // totalEnemyTypes is raised to 3 for this battle; the split oozes come from pool indices
        // 12 and 13.
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 }, db => db.levelDB[0].whichLevel[0].totalEnemyTypes = 3);
        EnemyScript boss = BattleLayout.Foe(mb, 0, new Vector3(1.5f, 0, 0.6f));
        boss.oozeBoss = true;
        boss.specialDeath = 3;

        boss.takeDamage(10000, Vector3.zero, mb.playerScripts[0]);
        BattleLayout.Until(() => mb.enemyScripts[12].myTransform.position.x != 10);
        Vector3 at = boss.myTransform.position;
        // The two oozes appear 0.6 to either side of the boss and 0.2 lower in z, at full health,
        // and count as two active; index 14 stays parked.
        Assert.Equal(at + new Vector3(0.6f, 0, -0.2f), mb.enemyScripts[12].myTransform.position);
        Assert.Equal(at + new Vector3(-0.6f, 0, -0.2f), mb.enemyScripts[13].myTransform.position);
        Assert.Equal(2, mb.activeEnemies);
        Assert.Equal(mb.enemyScripts[12].maxHealth, mb.enemyScripts[12].health);
        Assert.Same(boss.myTransform, boss.myEffects[2].myParent);
        // The boss came in uncounted, yet its return to the pool takes one off, leaving 1.
        BattleLayout.Until(() => boss.myTransform.position.x == 10);
        Assert.Equal(2 - 1, mb.activeEnemies);
        Assert.Equal(10, mb.enemyScripts[14].myTransform.position.x);
    }

    [Fact]
    public void OgrePartKilledWithTheOtherTakesFifteenHundredFromTheHealthOfBoth()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0 });
        EnemyScript first = BattleLayout.Foe(mb, 0, new Vector3(1.5f, 0, 0.6f)), second = BattleLayout.Foe(mb, 1, new Vector3(2.5f, 0, 0.6f));
        first.maxHealth = 3000;
        first.health = 3000;
        second.specialDeath = 5;

        // Special death 5 takes 1500 from the partner's health, here 3000 down to 1500, and leaves
        // its max health as it was.
        second.takeDamage(10000, Vector3.zero, mb.playerScripts[0]);
        Assert.Equal(new[] { 3000f, 1500f }, new[] { first.maxHealth, first.health });
        Assert.Equal(-100, second.AIState);
    }

    [Fact]
    public void GoblinBossDeathBringsItsFollowUpForAClassFiveLeaderAndEndsTheLastFight()
    {
        var mb = BattleLayout.QuietBattle(new[] { 4, 0 }, db =>
        {
            db.currentMap = 3;
            db.whichLevel = 11;
            BattleLayout.Quiet(db);
        });
        // The follow-up's prefab health is lowered to 200, and the stage layers are switched off
        // so that their return can be seen.
        mb.enemyPrefabs[5].GetComponent<EnemyScript>().health = 200;
        EnemyScript boss = BattleLayout.Foe(mb, 0, new Vector3(1.5f, 0, 0.6f));
        boss.specialDeath = 1;
        foreach (Renderer layer in mb.currentStage.layerConfig) layer.enabled = false;

        // The kill brings boss5 into pool index 0, moves the boss to index 1, counts one active,
        // turns the layers back on and plays burst 1 at the newcomer.
        boss.takeDamage(10000, Vector3.zero, mb.playerScripts[1]);
        Host.Seconds(0.2f);
        EnemyScript next = mb.enemyScripts[0];
        Assert.Equal("boss5(Clone)", next.name);
        Assert.Same(boss, mb.enemyScripts[1]);
        Assert.Equal(1, mb.activeEnemies);
        Assert.All(mb.currentStage.layerConfig, layer => Assert.True(layer.enabled));
        Assert.Equal(0, Vector3.Distance(mb.particleBursts[1].transform.position, next.myTransform.position), 0);
        BattleLayout.Until(() => next.myTargetScript != null);
        // The level is not complete while the follow-up fights, but it is three seconds later.
        Assert.False(mb.levelComplete);
        Host.Seconds(3);
        Assert.True(mb.levelComplete);
    }

    [Fact]
    public void GoblinBossHitWhileItFallsDiesOnce()
    {
        var mb = BattleLayout.QuietBattle(new[] { 4, 0 });
        EnemyScript boss = BattleLayout.Foe(mb, 0, new Vector3(1.5f, 0, 0.6f));
        boss.specialDeath = 1;
        foreach (PartyMember hero in new[] { mb.playerScripts[0], mb.playerScripts[1] })
            BattleLayout.Drag(mb, hero.myTransform.position, boss.myTransform.position);
        BattleLayout.Until(() => boss.health < boss.maxHealth);

        // The melee heroes keep swinging at the falling body, and a bolt lands on it.
        boss.takeDamage(10000, Vector3.zero, mb.playerScripts[1]);
        Host.Seconds(0.5f);
        // A later, small hit on the falling body must not start a second death.
        boss.takeDamage(50, Vector3.zero, mb.playerScripts[0]);
        BattleLayout.Until(() => boss.myTransform.position.x == 10);
        Assert.Equal("boss5(Clone)", mb.enemyScripts[0].name);
        Assert.Same(boss, mb.enemyScripts[1]);
        // The boss came in without a count (Foe); the follow-up counts in, the boss out once.
        Assert.Equal(new[] { 0, 1 }, new[] { mb.activeEnemies, mb.totalKills });
    }

    [Fact]
    public void EnemyKilledUnderTwoMeleeHeroesReachesItsPoolOnce()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 7 });
        EnemyScript foe = BattleLayout.Foe(mb, 0, new Vector3(1.5f, 0, 0.6f));
        PartyMember[] heroes = { mb.playerScripts[0], mb.playerScripts[1] };
        foreach (PartyMember hero in heroes)
            BattleLayout.Drag(mb, hero.myTransform.position, foe.myTransform.position);
        BattleLayout.Until(() => foe.health < foe.maxHealth);

        // Shepherd and Vex swing often enough to keep a falling body from fading, were they to
        // stay on it.
        foe.takeDamage((int)foe.health, Vector3.zero, heroes[1]);
        // Until's limit of 1 bounds how long the heroes may keep the dead foe as their target.
        BattleLayout.Until(() => heroes[0].myTarget == null && heroes[1].myTarget == null, 1);
        BattleLayout.Until(() => foe.myTransform.position.x == 10);
        Assert.Equal(1, mb.totalKills);
    }

    [Fact]
    public void EnemyBoltHurtsAHeroAndAHerosBoltCleavesAndPoisonsEnemies()
    {
        var mb = BattleLayout.QuietBattle(new[] { 3, 0 }, db => db.partyDB[3].passives = new[] { 1, 0, 0, 0 });
        PartyMember mage = mb.playerScripts[0], knight = mb.playerScripts[1];

        // The archer stands at the knight's z so its bolt flies straight; the bolt carries buff
        // 25.
        EnemyScript archer = BattleLayout.Foe(mb, 6, new Vector3(3, 0, knight.myTransform.position.z));
        var bolt = ((GameObject)Object.Instantiate(Resources.Load("Effects/bolt"))).GetComponent<EffectScript>();
        bolt.myEnemyBoss = archer;
        bolt.applyDebuff = 25;
        archer.myEffects[0] = bolt;
        archer.isMelee = false;
        archer.myTarget = knight.myTransform;
        archer.myTargetScript = knight;
        archer.AIState = 0;
        // The bolt deals the same max(3, power - defense) as a melee hit and sets buff 25 to its
        // full duration; the archer fires from where it stands.
        BattleLayout.Until(() => knight.health < knight.maxHealth);
        Assert.Equal(knight.maxHealth - System.Math.Max(3, (int)(archer.power - knight.defense)), knight.health);
        Assert.Equal(mb.buffDurations[25], knight.buffs[25]);
        Assert.Equal(3, archer.myTransform.position.x);
        archer.AIState = -2;

        EnemyScript a = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 2)), b = BattleLayout.Foe(mb, 1, new Vector3(2.5f, 0, 2));
        // applyDebuff picks the slot, as 25 did for the archer; 0 is poison, which a then carries
        // for its full duration at debuffMagnitudes[0] × power.
        mage.myEffects[0].applyDebuff = 0;
        BattleLayout.Drag(mb, mage.myTransform.position, a.myTransform.position);
        BattleLayout.Until(() => b.health < b.maxHealth);
        // The neighbour 0.5 away takes 0.75 of the mage's power, truncated, and the struck foe
        // takes at least the full power.
        Assert.Equal(b.maxHealth - (int)(mage.power * 0.75f), b.health);
        Assert.True(a.health <= a.maxHealth - (int)mage.power);
        Assert.Equal(mb.debuffDurations[0], a.debuffs[0], 1);
        Assert.Equal(mb.debuffMagnitudes[0] * mage.power, a.poisonMagnitude);
    }

    // ---- the rules ----

    [Fact]
    public void DamageToAnEnemyAddsBonusesOnTheBaseTauntsAndKills()
    {
        // The foe holds a melee slot on the healer, the knight has buff 14 with bard power 5, and
        // the foe carries debuffs 2 and 13; together they turn 100 into 150.
        var mb = BattleLayout.QuietBattle(new[] { 1, 0 });
        PartyMember healer = mb.playerScripts[0], knight = mb.playerScripts[1];
        EnemyScript foe = BattleLayout.Foe(mb, 0, new Vector3(3, 0, 0.6f));
        foe.tauntable = true;
        foe.myTargetScript = healer;
        foe.myTarget = healer.myTransform;
        foe.meleeSlot = healer.requestPosition(0, foe);
        knight.buffs[14] = 10;
        knight.bardBuffPower = 5;
        foe.debuffs[2] = 10;
        foe.debuffs[13] = 10;

        Assert.Equal(150, foe.hypotheticalDamage(100, knight));
        // A tauntable foe hit by the knight leaves the healer's slot, takes one on the knight and
        // goes to AIState 0.
        foe.takeDamage(100, Vector3.zero, knight);
        Assert.Equal(foe.maxHealth - 150, foe.health);
        Assert.Same(knight, foe.myTargetScript);
        Assert.Equal(0, healer.attackers);
        Assert.Same(foe, knight.meleeOccupants[foe.meleeSlot]);
        Assert.Equal(0, foe.AIState);

        // An invincible foe takes no damage.
        foe.invincible = true;
        foe.takeDamage(100, Vector3.zero, knight);
        Assert.Equal(foe.maxHealth - 150, foe.health);
        foe.invincible = false;
        int points = knight.browniePoints;
        // The killing blow earns the knight 20 brownie points, and a hit from +x leaves scale x at
        // 1.
        foe.takeDamage(100, new Vector3(1, 0, 0), knight);
        Assert.Equal(-100, foe.AIState);
        Assert.Equal(points + 20, knight.browniePoints);
        Assert.Equal(1, foe.myTransform.localScale.x);
    }

    [Fact]
    public void DebuffTimersRunDownTakeTheirTintAndDamageOverTimeKills()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0 });
        EnemyScript foe = BattleLayout.Foe(mb, 0, new Vector3(3, 0, 0.6f));
        // Slot 1 is the latest debuff and tints the foe; slot 4 is not run down by the clock.
        foe.debuffs[1] = 0.3f;
        foe.debuffColor = new Color(0.26f, 0.18f, 0.34f);
        foe.mostRecentDebuff = 1;
        foe.debuffs[2] = 0.5f;
        foe.debuffs[4] = 0.2f;
        // After 0.32 s slot 1 stops at 0 rather than going negative, and slot 2 is at 0.5 - 0.32 =
        // 0.18; with the latest debuff over, the tint falls back to grey 0.25 and mostRecentDebuff
        // to -1.
        Host.Seconds(0.32f);
        Assert.Equal(0, foe.debuffs[1]);
        Assert.Equal(0.18f, foe.debuffs[2], 2);
        Assert.Equal(0.2f, foe.debuffs[4]);
        Assert.Equal(-1, foe.mostRecentDebuff);
        Assert.Equal(new Color(0.25f, 0.25f, 0.25f), foe.debuffColor);

        // Poison strong enough to kill within two frames counts as an ordinary kill: death state,
        // parking, and one kill counted.
        foe.debuffs[0] = 5;
        foe.poisonMagnitude = 10000;
        Host.Frames(2);
        Assert.True(foe.health <= 0);
        Assert.Equal(-100, foe.AIState);
        BattleLayout.Until(() => foe.myTransform.position.x == 10);
        Assert.Equal(1, mb.totalKills);
    }

    [Fact]
    public void SpawnStylesPlaceTheEnemy()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0 });
        float edge = mb.edge;
        EnemyScript[] foes = new EnemyScript[9];
        // Pool copies 0 to 7 each try one spawning style; every spawn restores full health and
        // puts the foe on layer 10.
        for (int style = 1; style <= 8; style++)
        {
            foes[style] = mb.enemyScripts[style - 1];
            foes[style].spawningStyle = style;
            Assert.True(foes[style].spawn());
            Assert.Equal(foes[style].maxHealth, foes[style].health);
            Assert.Equal(10, foes[style].gameObject.layer);
            Vector3 at = foes[style].myTransform.position;
            // Styles 2, 3 and 6 appear inside the field, at least 0.7 from either edge, facing by
            // their side and waiting in AIState -1; style 2 starts its action timer at 0 and the
            // others at 100.
            if (style == 2 || style == 3 || style == 6)
            {
                Assert.InRange(at.x, -edge + 0.7f, edge - 0.7f);
                Assert.Equal(at.x > 0 ? 1 : -1, foes[style].myTransform.localScale.x);
                Assert.Equal(-1, foes[style].AIState);
                Assert.Equal(style == 2 ? 0 : 100, foes[style].actionTimer);
            }
            // Styles 3 and 6 keep within narrower z bounds, while styles 7 and 8 are placed at z
            // 0.
            if (style == 3 || style == 6) Assert.InRange(at.z, mb.floor + 0.9f, mb.cieling - 0.8f);
            else if (style != 7 && style != 8) Assert.InRange(at.z, mb.floor, mb.cieling);
        }
        // Style 1 enters 1 past the right edge facing +1 and style 4 past the left; style 5 may
        // use either side, style 7 stands at edge + 1.5, and style 8 at x 12 is invincible; a foe
        // already spawned refuses to spawn again.
        Assert.Equal(edge + 1, foes[1].myTransform.position.x);
        Assert.Equal(1, foes[1].myTransform.localScale.x);
        Assert.Equal(-edge - 1, foes[4].myTransform.position.x);
        Assert.Equal(edge + 1, System.Math.Abs(foes[5].myTransform.position.x));
        Assert.Equal(new Vector3(edge + 1.5f, 0, 0), foes[7].myTransform.position);
        Assert.Equal(new Vector3(12, 0, 0), foes[8].myTransform.position);
        Assert.True(foes[8].invincible);
        Assert.False(foes[1].spawn());

        // Style 2 waits for its standing animation: still -1 at 0.4 s of a 0.5 s clip, changed by
        // 0.6 s.
        foes[2].standingAnimLength = 0.5f;
        Host.Seconds(0.4f);
        Assert.Equal(-1, foes[2].AIState);
        Host.Seconds(0.2f);
        Assert.NotEqual(-1, foes[2].AIState);
    }

    [Fact]
    public void MeleeSlotsOnAnEnemyPairUpAndCollapseWhenFreed()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 2, 4 });
        PartyMember h0 = mb.playerScripts[0], h1 = mb.playerScripts[1], h2 = mb.playerScripts[2];
        EnemyScript foe = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 0.6f));

        // The first attacker takes slot 0; a second pairs with it, moving the first to 2 and
        // taking 3; a third, coming from further right, gets 1.
        h0.meleeSlot = foe.requestPosition(0, h0);
        Assert.Equal(0, h0.meleeSlot);
        h1.meleeSlot = foe.requestPosition(0, h1);
        Assert.Equal(3, h1.meleeSlot);
        Assert.Equal(2, h0.meleeSlot);
        h2.myTransform.position = new Vector3(3, 0, 0.6f);
        h2.meleeSlot = foe.requestPosition(0, h2);
        Assert.Equal(1, h2.meleeSlot);
        Assert.Equal(3, foe.attackers);

        // Freeing slot 3 breaks up the pair: the first attacker returns to 0, slot 2 empties and
        // two attackers remain.
        foe.purgePosition(h1.meleeSlot);
        Assert.Equal(0, h0.meleeSlot);
        Assert.Same(h0, foe.meleeOccupants[0]);
        Assert.Null(foe.meleeOccupants[2]);
        Assert.Equal(2, foe.attackers);
    }
}
