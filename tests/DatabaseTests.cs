/*
 * Checks the Database component alone: saving and loading per slot through PlayerPrefs, restocking
 * the merchant, the consistency of its built-in tables, and the transfer scene that loads the
 * level it names. State is compared as a JSON dump of the fields that play changes, so a round
 * trip must restore every one of them. Each test starts from Host.Reset.
 */
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class DatabaseTests
{
    static Database NewDatabase()
    {
        return new GameObject("**DATABASE").AddComponent<Database>();
    }

    // Changes what play changes, differently for each k.
    static void Play(Database db, int k)
    {
        // Each field gets a value that depends on k, so runs with k 1 and k 2 leave
        // distinguishable states; k also picks which inventory, merchant, reserve, hero and level
        // entries change.
        db.gold = 100 + k;
        db.timePlayed = 60.5f * k;
        db.currentMap = k;
        db.whichLevel = k + 1;
        db.tutorial = k == 1;
        db.armoryFirstVisit = db.merchantFirstVisit = db.academyFirstVisit = db.keepFirstVisit = k - 1;
        db.arenaExplanation = db.level5reminder = db.finalBossKill = 2 - k;
        db.inventory[k] = 40 + k;
        db.merchant[k] = 30 + k;
        db.party[2] = 1 + k;
        db.reserves[k] = 5;
        PartyData hero = db.partyDB[2 + k];
        hero.level = 10 * k;
        hero.XP = 33 * k;
        hero.gear = new[] { k, 6, 12 + k, -1 };
        hero.abilities = new[] { 1, 1 + k, 3 + k };
        hero.passives = new[] { k == 1 ? -1 : 1, 1, 0, -1 };
        hero.recruited = hero.available = true;
        db.levelDB[0].whichLevel[k].complete = true;
        db.levelDB[0].whichLevel[3].highScore = 17 * k;
    }

    static string Dump(Database db)
    {
        // Database holds public fields, which System.Text.Json skips unless IncludeFields is set.
        var options = new JsonSerializerOptions { IncludeFields = true };
        // Each level reduces to its complete flag and high score, as [1 or 0, score].
        return JsonSerializer.Serialize(new
        {
            db.gold, db.timePlayed, db.currentMap, db.whichLevel, db.tutorial, db.armoryFirstVisit, db.merchantFirstVisit,
            db.academyFirstVisit, db.keepFirstVisit, db.arenaExplanation, db.level5reminder, db.finalBossKill,
            db.inventory, db.merchant, db.party, db.reserves, db.partyDB,
            levels = db.levelDB.Select(m => m.whichLevel.Select(l => new[] { l.complete ? 1 : 0, l.highScore })),
        }, options);
    }

    [Fact]
    public void ASavedSlotLoadsBackWholeAndTheOtherSlotStaysApart()
    {
        Host.Reset();
        var db = NewDatabase();
        // The player name for slot 1 is written beforehand and must survive both saves.
        PlayerPrefs.SetString("1PlayerName", "Ann");
        Play(db, 1);
        db.whichSaveSlot = 1;
        db.save();
        string first = Dump(db);
        Play(db, 2);
        db.whichSaveSlot = 2;
        db.save();
        string second = Dump(db);

        // A fresh database must differ from the saved state, so the equal dumps that follow show
        // that load restored it.
        var other = NewDatabase();
        Assert.NotEqual(first, Dump(other));
        other.whichSaveSlot = 1;
        other.load();
        Assert.Equal(first, Dump(other));
        other.whichSaveSlot = 2;
        other.load();
        Assert.Equal(second, Dump(other));
        other.whichSaveSlot = 1;
        other.load();
        Assert.Equal(first, Dump(other));

        // Keys carry the slot number in front; slot 2's time is 60.5 × 2 = 121.
        Assert.Equal(1, PlayerPrefs.GetInt("2saveExists"));
        Assert.Equal(121f, PlayerPrefs.GetFloat("2timePlayed"));
        Assert.Equal("Ann", PlayerPrefs.GetString("1PlayerName"));
        // A slot never saved leaves the state as it is.
        other.whichSaveSlot = 3;
        other.load();
        Assert.Equal(first, Dump(other));
    }

    [Fact]
    public void MerchantRestocksEverySlotWithItems()
    {
        Host.Reset();
        var db = NewDatabase();
        for (int round = 0; round < 20; round++)
        {
            // Each round empties one slot, cycling through 0 to 7, and the next restock must fill
            // every slot with an item id.
            db.populateMerchant();
            Assert.All(db.merchant, id => Assert.InRange(id, 0, db.itemDB.Length - 1));
            db.merchant[round % 8] = -1;
        }
    }

    [Fact]
    public void TheTablesHoldOnlyIdsThatIndexThem()
    {
        Host.Reset();
        var db = NewDatabase();
        foreach (var hero in db.partyDB)
        {
            // characterClass is 1-based, hence the -1 when indexing usableBy.
            Assert.InRange(hero.characterClass, 1, 8);
            Assert.Equal("weapon", db.itemDB[hero.gear[0]].itemType);
            Assert.True(db.itemDB[hero.gear[0]].usableBy[hero.characterClass - 1]);
            Assert.True(hero.gear[1] == -1 || db.itemDB[hero.gear[1]].itemType == "armor");
        }
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, db.partyDB.Select(h => h.characterClass).Distinct().OrderBy(c => c));
        Assert.Contains(db.partyDB, h => h.playerName == "Shepherd" && h.characterClass == 2);
        Assert.Contains(db.partyDB, h => !h.recruited && h.available);
        Assert.All(db.powerDB, p => Assert.Equal(12, p.whichPower.Length));
        // The tutorial battle (map 2 level 0) leads with two heroes and two enemy types; map 3 level
        // 11 is the final boss.
        Assert.True(db.party[0] != -1 && db.party[1] != -1);
        Assert.Equal(2, db.levelDB[2].whichLevel[0].totalEnemyTypes);
        Assert.True(db.levelDB[3].whichLevel.Length > 11);

        foreach (var item in db.itemDB)
            Assert.True(item.upgrade == -1 || db.itemDB[item.upgrade].itemType == item.itemType);
        // Range(12, 31) covers ids 12 to 42.
        foreach (int id in new[] { 7, 8, 32, 46, 47, 48 }.Concat(Enumerable.Range(12, 31)))
            Assert.Equal("trinket", db.itemDB[id].itemType);
        Assert.All(db.lootTables.SelectMany(t => t.tableContents), id => Assert.InRange(id, 0, db.itemDB.Length - 1));

        foreach (var map in db.levelDB)
            for (int i = 0; i < map.whichLevel.Length; i++)
            {
                var level = map.whichLevel[i];
                // prereq names an earlier level of the same map, or -1 for none.
                Assert.InRange(level.prereq, -1, i - 1);
                // A transition level points at a map and has no waves to check.
                if (level.transition != -1)
                {
                    Assert.InRange(level.transition, 0, db.levelDB.Length - 1);
                    continue;
                }
                Assert.NotEmpty(level.waves);
                Assert.All(level.waves.SelectMany(w => w.enemies), e => Assert.InRange(e, 1, level.totalEnemyTypes));
                // Adding 1 shifts the range, so lootTable lies between 0 and Length - 2.
                Assert.InRange(level.lootTable + 1, 1, db.lootTables.Length - 1);
                Assert.All(level.arenaTable, t => Assert.InRange(t.whichTable, 0, db.lootTables.Length - 1));
                Assert.Equal(level.arena, level.arenaTable.Length > 0);
            }
        Assert.Contains(db.levelDB.SelectMany(m => m.whichLevel), l => l.arena);
    }

    [Fact]
    public void TransferSceneLoadsTheLevelTheDatabaseNames()
    {
        Host.Reset();
        var db = NewDatabase();
        db.transferLevel = 2;
        Host.RegisterLevel(2, () => new GameObject("battle"));
        var transfer = new GameObject("transfer");
        transfer.AddComponent<SceneTransfer>();

        // One frame is enough for the transfer scene to load level 2 and remove itself while the
        // database object remains.
        Host.Frame();
        Assert.Equal(new[] { 2 }, Host.LevelsLoaded);
        Assert.False(transfer);
        Assert.Same(db, GameObject.Find("**DATABASE").GetComponent("Database"));
    }
}
