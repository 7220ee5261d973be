/*
 * Exercises party members in small staged battles: BattleLayout.QuietBattle creates heroes from a
 * list of class numbers, Foe places enemies, and Drag, Tap, Until and Host.Seconds advance input
 * and time. Tests set stats such as power, defense, chances and buff timers directly on the
 * heroes, then check health, buffs, cooldowns, targets and melee slot bookkeeping on both sides.
 * Damage and heal amounts are rebuilt from the hero's own power so the checks hold for any class
 * stats.
 */
using UnityEngine;
using Xunit;

public class PartyMemberTests
{
    [Fact]
    public void MeleeHeroTakesASlotWalksThereAndHits()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0 });
        var hero = mb.playerScripts[0];
        var foe = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 0.6f));
        // A chance of 101 succeeds on every roll, so the hit is critical; together with the active
        // buff 14 and its bonus power of 5, the hit becomes power times 2 plus 5.
        hero.critChance = 101;
        hero.lifeDraining = 0.5f;
        hero.health = 100;
        hero.buffs[14] = 100;
        hero.bardBuffPower = 5;

        // Dragging from a hero onto a foe orders an attack; the hero reserves a melee slot on the
        // foe and counts as one of its attackers.
        BattleLayout.Drag(mb, hero.myTransform.position, foe.myTransform.position);
        Assert.Equal(2, hero.AIState);
        Assert.Same(hero, foe.meleeOccupants[hero.meleeSlot]);
        Assert.Equal(1, foe.attackers);

        BattleLayout.Until(() => foe.health < foe.maxHealth);
        int hit = (int)(hero.power * 2) + 5;
        Assert.Equal(foe.maxHealth - hit, foe.health);
        // With power 30 the hit is 65, so the foe loses 65 and life draining of 0.5 returns 32.5
        // to the hero.
        Assert.Equal(100 + hit * 0.5f, hero.health, 3);
        Assert.True(Vector3.Distance(hero.myTransform.position, foe.myTransform.position + foe.meleePositions[hero.meleeSlot]) < 0.1f);
    }

    [Fact]
    public void RogueSpendsItsStrikeBuffOnOneBlowAndSwingsOn()
    {
        var mb = BattleLayout.QuietBattle(new[] { 7 });
        var vex = mb.playerScripts[0];
        var foe = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 0.6f));
        // Huge health keeps the foe alive for a second blow.
        foe.maxHealth = 100000;
        foe.health = 100000;
        vex.buffs[9] = 100;

        BattleLayout.Drag(mb, vex.myTransform.position, foe.myTransform.position);
        BattleLayout.Until(() => foe.health < foe.maxHealth);
        // The strike buff (buffs[9]) is spent entirely on the first blow, and the rogue keeps
        // attacking without it.
        Assert.Equal(0, vex.buffs[9]);
        float afterStrike = foe.health;
        BattleLayout.Until(() => foe.health < afterStrike);
        Assert.Equal(2, vex.AIState);
    }

    [Fact]
    public void RangedHerosBoltFliesToItsTargetAndHurtsIt()
    {
        var mb = BattleLayout.QuietBattle(new[] { 3 });
        var hero = mb.playerScripts[0];
        var foe = BattleLayout.Foe(mb, 0, new Vector3(3, 0, 0.6f));

        BattleLayout.Drag(mb, hero.myTransform.position, foe.myTransform.position);
        // After 0.2 seconds the bolt is in flight and attached to the foe, but no damage has
        // landed yet.
        Host.Seconds(0.2f);
        EffectScript bolt = hero.myEffects[0];
        Assert.True(bolt.enabled);
        Assert.Same(foe.myTransform, bolt.myParent);
        Assert.Equal(foe.maxHealth, foe.health);

        BattleLayout.Until(() => !bolt.enabled);
        // Damage lands only when the bolt finishes: exactly the hero's power rounded down, with
        // the impact effect placed at the foe.
        Assert.Equal(foe.maxHealth - (int)hero.power, foe.health);
        Assert.True(hero.myEffects[1].enabled);
        Assert.Equal(foe.myTransform.position, hero.myEffects[1].myTransform.position);
    }

    [Fact]
    public void ClericHealsWithSplashAndHealOverTimeAndBardBuffs()
    {
        var mb = BattleLayout.QuietBattle(new[] { 1, 0, 2, 5 }, db => db.partyDB[1].passives = new[] { 1, -1, 0, 0 });
        PartyMember cleric = mb.playerScripts[0], wounded = mb.playerScripts[1], near = mb.playerScripts[2], bard = mb.playerScripts[3];
        wounded.health = 100;
        near.health = 100;
        // Placing the second wounded hero 1 unit away puts it in range of the heal's splash.
        near.myTransform.position = wounded.myTransform.position + new Vector3(1, 0, 0);

        BattleLayout.Drag(mb, cleric.myTransform.position, wounded.myTransform.position);
        Assert.Same(wounded.myTransform, cleric.myTarget);
        Host.Seconds(0.3f);
        int heal = (int)cleric.power;
        // The direct heal is the cleric's power plus less than one extra point, allowing for a
        // fraction.
        Assert.True(wounded.health >= 100 + heal && wounded.health < 100 + heal + 1);
        // The splash gives 30 percent of power, rounded down; with power 40 that is 12.
        Assert.Equal(100 + (int)(0.3f * cleric.power), near.health);
        Assert.True(wounded.buffs[12] > 0);
        float afterHeal = wounded.health;
        Host.Seconds(1);
        // One second of the heal-over-time buff 12 adds power times buffMagnitudes[12].
        Assert.Equal(afterHeal + cleric.power * mb.buffMagnitudes[12], wounded.health, 1);

        BattleLayout.Drag(mb, bard.myTransform.position, wounded.myTransform.position);
        Host.Seconds(0.3f);
        Assert.True(wounded.buffs[14] > 0);
        // The bard's buff 14 grants both bonus power and bonus armor equal to the bard's power,
        // rounded down.
        Assert.Equal((int)bard.power, wounded.bardBuffPower);
        Assert.Equal((int)bard.power, wounded.bardBuffArmor);
    }

    [Fact]
    public void EachClassSpecialFromTheActionBarActsAndCoolsDown()
    {
        for (int hero = 0; hero < 8; hero++)
        {
            var mb = BattleLayout.QuietBattle(new[] { hero });
            var leader = mb.playerScripts[0];
            var foe = BattleLayout.Foe(mb, 0, leader.myTransform.position + new Vector3(1.2f, 0, 0));
            // Class 7 needs a farther foe and an existing target before its special.
            if (leader.characterClass == 7)
            {
                foe.myTransform.position += new Vector3(1.5f, 0, 0);
                leader.myTarget = foe.myTransform;
                leader.myTargetEnemyScript = foe;
            }
            // Tapping the hero makes it the leader, whose specials the action bar then fires.
            BattleLayout.Tap(mb, leader.myTransform.position);
            Assert.Same(leader, mb.leaderScript);
            BattleLayout.Tap(mb, mb.actionButton1.position);
            Host.Seconds(1.5f);

            Assert.True(leader.remainingCooldowns[0] > 0);
            int c = leader.characterClass;
            if (c == 2 || c == 3 || c == 6 || c == 7 || c == 8)
                Assert.True(foe.health < foe.maxHealth, "class " + c);
            // Classes 1, 4 and 5 check a self buff (12, 4 and 17) that lasts for its listed
            // duration and then drops to 0; damaging classes only check that the foe lost health.
            int buff = c == 1 ? 12 : c == 4 ? 4 : c == 5 ? 17 : -1;
            if (buff >= 0)
            {
                Assert.True(leader.buffs[buff] > 0, "class " + c);
                Host.Seconds(mb.buffDurations[buff]);
                Assert.Equal(0, leader.buffs[buff]);
            }
        }
    }

    [Fact]
    public void HeroDiesAndTheDefeatStartsWhenAllAreDead()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 });
        PartyMember shepherd = mb.playerScripts[0], lucille = mb.playerScripts[1];
        var foe = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 0.6f));
        BattleLayout.Drag(mb, shepherd.myTransform.position, foe.myTransform.position);
        BattleLayout.Tap(mb, shepherd.myTransform.position);
        Assert.Equal(1, foe.attackers);

        // The first death frees the foe's attacker slot and the leader selection, but the battle
        // goes on while another hero lives.
        shepherd.takeDamage(10000, Vector3.zero, foe);
        Host.Frame();
        Assert.Equal(0, foe.attackers);
        Assert.Null(mb.leaderScript);
        Assert.False(mb.levelComplete);
        Host.Seconds(3);
        Assert.Equal(11, shepherd.gameObject.layer);
        // Three seconds after death the body is moved to layer 11 and x 10.
        Assert.Equal(10, shepherd.myTransform.position.x);

        lucille.takeDamage(10000, Vector3.zero, foe);
        Assert.True(mb.levelComplete);
        Assert.True(mb.disableInput);
    }

    [Fact]
    public void DamageToAHeroTakesDefenseKeepsThreeAndWardBlocks()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0 });
        var hero = mb.playerScripts[0];
        var foe = BattleLayout.Foe(mb, 0, new Vector3(2, 0, 0.6f));
        hero.defense = 20;

        // Defense is subtracted: 50 minus 20 leaves 30 damage.
        hero.takeDamage(50, Vector3.zero, foe);
        Assert.Equal(hero.maxHealth - 30, hero.health);
        // 10 minus 20 would be negative, but a hit still takes 3, making 33 in total.
        hero.takeDamage(10, Vector3.zero, foe);
        Assert.Equal(hero.maxHealth - 33, hero.health);
        // A ward chance of 101 always blocks, so health stays at max minus 33.
        hero.wardChance = 101;
        hero.takeDamage(50, Vector3.zero, foe);
        Assert.Equal(hero.maxHealth - 33, hero.health);
    }

    [Fact]
    public void HealsStopAtMaxHealthAndSkipTheDead()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0, 1 });
        PartyMember hero = mb.playerScripts[0], healer = mb.playerScripts[1];
        hero.health = hero.maxHealth - 5;
        // A heal of 50 on a hero 5 below max stops at max, and a hero at 0 health gets nothing.
        hero.heal(50, healer);
        Assert.Equal(hero.maxHealth, hero.health);
        hero.health = 0;
        hero.heal(50, healer);
        Assert.Equal(0, hero.health);
    }

    [Fact]
    public void MeleeSlotsOnAHeroPairUpAndCollapseWhenFreed()
    {
        var mb = BattleLayout.QuietBattle(new[] { 0 });
        var hero = mb.playerScripts[0];
        Vector3 left = hero.myTransform.position - new Vector3(1, 0, 0);
        EnemyScript a = BattleLayout.Foe(mb, 0, left), b = BattleLayout.Foe(mb, 1, left), c = BattleLayout.Foe(mb, 2, left + new Vector3(2, 0, 0));

        // Two foes from the same side ask for slot 0: the second gets 3 and the first is moved to
        // 2 so they form a pair, and the foe on the right gets 1.
        a.meleeSlot = hero.requestPosition(0, a);
        Assert.Equal(0, a.meleeSlot);
        b.meleeSlot = hero.requestPosition(0, b);
        Assert.Equal(3, b.meleeSlot);
        Assert.Equal(2, a.meleeSlot);
        c.meleeSlot = hero.requestPosition(0, c);
        Assert.Equal(1, c.meleeSlot);
        Assert.Equal(3, hero.attackers);

        // Freeing slot 3 moves its partner back from 2 to 0, empties slot 2 and drops the attacker
        // count to 2.
        hero.purgePosition(b.meleeSlot);
        Assert.Equal(0, a.meleeSlot);
        Assert.Same(a, hero.meleeOccupants[0]);
        Assert.Null(hero.meleeOccupants[2]);
        Assert.Equal(2, hero.attackers);
    }
}
