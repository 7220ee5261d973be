/*
 * Builds the battle scene that MotherBrain, the heroes and the enemies expect, then drives it with
 * simulated frames and touches. RegisterPrefabs puts every prefab the game loads by path into
 * Host's resource table. Scene then builds the camera, action bar, ground, background and the
 * fully wired "**MOTHERBRAIN" inside Host.Scene. RegisterPrefabs must run before Scene, because
 * the enemy builder loads "Effects/hit" and BuildScene builds boss enemies too. Both read the
 * level picked by db.currentMap and db.whichLevel. The input helpers turn world points into screen
 * points through mb.cameraLens and feed Host one touch event per frame.
 */
using System;
using UnityEngine;

// The battle scene (scene 2) as tests build it: the "**DATABASE" object, the Resources prefabs
// that MotherBrain, the heroes and the enemies instantiate, the scene objects they look up, and
// "**MOTHERBRAIN" with its inspector values. The camera looks straight down from y 6, so screen x
// follows world x and screen y world z (Tap/Drag take world points). Usual use:
//   var db = BattleLayout.NewDatabase();   // then pick db.party, currentMap, whichLevel, tutorial
//   var mb = BattleLayout.Battle(db);      // prefabs registered, scene built, Awakes run
//   BattleLayout.Start(mb);                // past the entrance delay, heroes in place
// or, with no waves coming: BattleLayout.QuietBattle(new[] { 0, 1 }).
public static class BattleLayout
{
    /// <summary>
    /// Each constant is a layer number, and BuildScene turns it into a raycast mask as 1 &lt;&lt;
    /// layer; for example PartyLayer 8 gives partyMask 256. The six values differ, so each mask
    /// hits only its own objects.
    /// </summary>
    public const int PartyLayer = 8, GroundLayer = 9, EnemyLayer = 10, BarLayer = 12, OkayLayer = 13, CancelLayer = 14;
    /// <summary>
    /// HeroEffects sizes each hero's myEffectNames and myEffectPrereqs. HeroSounds is the number of
    /// AudioSource children each hero gets for mySounds.
    /// </summary>
    public const int HeroEffects = 16, HeroSounds = 12;

    public static Database NewDatabase()
    {
        // Host is reset before the database object is created, so the new "**DATABASE" belongs to
        // the state that follows the reset.
        Host.Reset();
        return new GameObject("**DATABASE").AddComponent<Database>();
    }

    public static MotherBrain Battle(Database db)
    {
        // The prefabs are registered first because Scene builds enemies that load "Effects/hit"
        // through Resources.Load.
        RegisterPrefabs(db);
        return Scene(db);
    }

    // Runs the 0.7 s entrance delay and lets the party walk in.
    public static void Start(MotherBrain mb, float seconds = 3)
    {
        // Host.Seconds advances simulated time. The default of 3 s covers the 0.7 s delay with
        // time to spare for the walk.
        Host.Seconds(seconds);
    }

    // A battle of the given heroes (partyDB indexes) with no waves coming, past its entrance;
    // setup changes the database after the waves are quieted.
    public static MotherBrain QuietBattle(int[] party, Action<Database> setup = null)
    {
        var db = NewDatabase();
        // The party always has four slots, and any slot not given stays -1. For example { 0, 1 }
        // becomes { 0, 1, -1, -1 }. More than four indexes make CopyTo throw.
        db.party = new[] { -1, -1, -1, -1 };
        party.CopyTo(db.party, 0);
        // Quiet runs before setup, so setup can still replace the waves or change the level data
        // before the prefabs and scene read it.
        Quiet(db);
        if (setup != null) setup(db);
        var mb = Battle(db);
        Start(mb);
        return mb;
    }

    // Runs frames until done() holds, for 20 s at the most.
    public static void Until(Func<bool> done, float seconds = 20)
    {
        // The loop assumes 50 frames per simulated second, so the default 20 s allows at most 1000
        // frames. It stops as soon as done() returns true.
        for (int i = 0; i < seconds * 50 && !done(); i++) Host.Frame();
        // done() is evaluated once more here, so running out of frames fails the test instead of
        // returning silently.
        Xunit.Assert.True(done());
    }

    // The level's waves give way to one that never arrives, so only the enemies a test brings
    // in (Foe) are on the field.
    public static void Quiet(Database db)
    {
        // Only the level chosen by currentMap and whichLevel is changed, so those must be set
        // before this call. Its whole waves array is replaced by this single wave.
        db.levelDB[db.currentMap].whichLevel[db.whichLevel].waves = new[] {
            new Wave { initialDelay = 9999, spawnDelay = 1, maxEnemies = 1, enemies = new[] { 1 } } };
    }

    // Pooled enemy index spawned and placed at a world point, holding still (AIState -2, not
    // taunted into fighting back).
    public static EnemyScript Foe(MotherBrain mb, int index, Vector3 where)
    {
        // The index refers to the pool BuildScene allocates, which has at least 8 entries.
        EnemyScript foe = mb.enemyScripts[index];
        foe.spawn();
        // If the foe already has a target, its melee slot is passed to that target's
        // purgePosition. This has to happen before the references are cleared, because afterwards
        // the foe no longer points at that target.
        if (foe.myTargetScript) foe.myTargetScript.purgePosition(foe.meleeSlot);
        foe.myTarget = null;
        foe.myTargetScript = null;
        // The position is set after spawn(), so it overrides wherever spawn placed the foe.
        foe.myTransform.position = where;
        foe.AIState = -2;
        foe.tauntable = false;
        return foe;
    }

    // ---- small builders ----

    public static GameObject Part(string name, Transform parent, Vector3 localPosition, params string[] clips)
    {
        var go = new GameObject(name);
        // The parent is assigned before localPosition, so the position is relative to the parent.
        // With a null parent it is a world position.
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        // Clips are added only when names are given, and each one is 1 s long.
        if (clips.Length > 0) Clips(go, 1, clips);
        return go;
    }

    public static Animation Clips(GameObject go, float length, params string[] clips)
    {
        // An existing Animation is reused, so a second Clips call on the same object adds to its
        // clips; Hero relies on this.
        var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        foreach (string clip in clips) anim.AddClip(new AnimationClip { length = length }, clip);
        return anim;
    }

    static T[] Many<T>(int n, Func<int, T> make)
    {
        var all = new T[n];
        // make is called once for each index from 0 to n-1. When n is 0 the result is an empty
        // array.
        for (int i = 0; i < n; i++) all[i] = make(i);
        return all;
    }

    static Transform Popup(string name, Transform parent = null)
    {
        // Every popup starts at y 20 with "pop" and "hide" clips. Without a parent, that y is a
        // world position.
        return Part(name, parent, new Vector3(0, 20, 0), "pop", "hide").transform;
    }

    static TextMesh Text(string name, Transform parent)
    {
        return Part(name, parent, Vector3.zero).AddComponent<TextMesh>();
    }

    static AudioSource Sound(Transform parent)
    {
        return Part("sound", parent, Vector3.zero).AddComponent<AudioSource>();
    }

    // Health bar and geometry children that both heroes and enemies look up.
    static void Body(GameObject go)
    {
        // The children are named as the game looks them up: "geometry" with a renderer, and "life"
        // holding the four bar parts.
        Part("geometry", go.transform, Vector3.zero).AddComponent<Renderer>();
        var life = Part("life", go.transform, new Vector3(0, 1, 0)).transform;
        foreach (string bar in new[] { "bar_greenLeft", "bar_redLeft", "bar_greenRight", "bar_redRight" })
            Part(bar, life, Vector3.zero);
    }

    // ---- prefabs ----

    // An effect: "effect" clip, an "opacity" control over a "geometry" renderer; slot 0 of a
    // caster is a projectile whose impact shows effect 1. Copies wait at y -100 until activated.
    public static GameObject Effect(bool projectile)
    {
        var go = Part(projectile ? "bolt" : "hit", null, new Vector3(0, -100, 0), "effect");
        Body(go);
        // The effect's opacity child starts at full scale.
        Part("opacity", go.transform, Vector3.zero).transform.localScale = new Vector3(1, 1, 1);
        var effect = go.AddComponent<EffectScript>();
        // A plain hit hides after 0.5 s. A projectile stays up to 5 s while it travels at speed 5.
        effect.hideTime = 0.5f;
        if (projectile)
        {
            effect.projectile = true;
            effect.moveSpeed = 5;
            effect.followupEffect = 1;
            effect.canCrit = true;
            effect.hideTime = 5;
        }
        return go;
    }

    // A hero of a class: healers (1, 6) AIType 1 and drag type 2, casters (4, 5) AIType 2, the
    // rest melee AIType 3 (class 3 prefers the back slots); its effects are "Effects/bolt" (slot 0 of 4 and 5) and "Effects/hit".
    public static GameObject Hero(int characterClass)
    {
        var go = Part("hero" + characterClass, null, new Vector3(0, -100, 0));
        go.layer = PartyLayer;
        go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.6f);
        Body(go);
        foreach (string bone in new[] { "arm_l", "arm_r", "head" })
            Part(bone, go.transform, Vector3.zero);
        // The arm and head bones are made first at the loop above, because transform.Find must
        // locate them before weapon, weapon2 and blink are attached.
        Part("weapon", go.transform.Find("arm_l"), Vector3.zero);
        Part("weapon2", go.transform.Find("arm_r"), Vector3.zero);
        Part("blink", go.transform.Find("head"), Vector3.zero);
        Part("shield", go.transform, Vector3.zero);
        Clips(go, 1, "idle", "run", "select", "hitReact", "showHealth", "hideHealth", "die", "death", "defeat",
            "stun", "powerUp", "charge", "teleport", "sneakAttack", "shieldRush", "reckless");
        // ClampForever keeps teleport on its last frame after it ends, instead of stopping.
        go.animation["teleport"].wrapMode = WrapMode.ClampForever;
        // Here && binds tighter than ||, so this reads class 1, or 4 to 6. Those classes get a 0.5
        // s "cast" clip; every other class gets "attack".
        bool caster = characterClass == 1 || characterClass >= 4 && characterClass <= 6;
        Clips(go, 0.5f, caster ? "cast" : "attack");

        var hero = go.AddComponent<PartyMember>();
        hero.characterClass = characterClass;
        // For example, class 6 gives AIType 1, class 5 gives 2 and class 2 gives 3.
        hero.AIType = characterClass == 1 || characterClass == 6 ? 1 : characterClass == 4 || characterClass == 5 ? 2 : 3;
        hero.dragType = hero.AIType == 1 ? 2 : 3;
        hero.preferBack = characterClass == 3 ? 1 : 0;
        // The length 26 matches the 26 entries BuildScene gives buffDurations and buffMagnitudes.
        hero.buffs = new float[26];
        hero.passives = new int[4];
        hero.abilities = new int[3];
        hero.cooldowns = new float[3];
        hero.remainingCooldowns = new float[3];
        // Only slot 0 of an AIType 2 hero is the projectile. For example, class 4 gets
        // "Effects/bolt" at 0 and "Effects/hit" in the other 15 slots, while class 1 gets
        // "Effects/hit" in all 16.
        hero.myEffectNames = Many(HeroEffects, i => i == 0 && hero.AIType == 2 ? "Effects/bolt" : "Effects/hit");
        hero.myEffectPrereqs = new int[HeroEffects];
        hero.mySounds = Many(HeroSounds, i => Sound(go.transform));
        hero.meleePositions = MeleePositions();
        // There are six occupant entries, one for each of the six melee positions.
        hero.meleeOccupants = new EnemyScript[6];
        hero.remainingSHBurn = new EnemyScript[1];
        return go;
    }

    // The six melee slots around a fighter: the two sides, then a pair behind each side.
    static Vector3[] MeleePositions()
    {
        // The offsets are local to the fighter: 0.5 to the left and right, then the behind pairs
        // 0.3 forward and back on z.
        return new[] {
            new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0.3f),
            new Vector3(-0.5f, 0, -0.3f), new Vector3(0.5f, 0, 0.3f), new Vector3(0.5f, 0, -0.3f) };
    }

    // An enemy, parked at x 10 with health 0 like the pool; melee, walks in from the right.
    public static GameObject Enemy(string name)
    {
        var go = Part(name, null, new Vector3(10, 0, 0));
        go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.6f);
        Body(go);
        Clips(go, 1, "idle", "run", "spawn", "paralyzed", "fear", "hitReact", "showHealth", "hideHealth", "die");
        Clips(go, 0.5f, "attack");
        var enemy = go.AddComponent<EnemyScript>();
        // Health 0 is how pooled enemies wait. The dummy in RegisterPrefabs is raised to 200 so it
        // starts standing.
        enemy.health = 0;
        enemy.maxHealth = 200;
        enemy.power = 20;
        enemy.debuffs = new float[15];
        // All four entries are the same loaded "Effects/hit" prefab, so that path must already be
        // registered.
        enemy.myEffectsPrefabs = Many(4, i => ((GameObject)Resources.Load("Effects/hit")).transform);
        enemy.myEffects = new EffectScript[4];
        enemy.mySounds = Many(7, i => Sound(go.transform));
        enemy.meleePositions = MeleePositions();
        enemy.meleeOccupants = new PartyMember[6];
        enemy.specialMoves = new SpecialMove[0];
        return go;
    }

    // Every hero of db.partyDB ("Allies/"+name), the enemies of the level's set, weapons and
    // shields, effects and the tutorial's prefabs.
    public static void RegisterPrefabs(Database db)
    {
        // The effects are registered first, since every Enemy call below loads "Effects/hit".
        Host.RegisterResource("Effects/hit", Effect(false));
        Host.RegisterResource("Effects/bolt", Effect(true));
        foreach (PartyData data in db.partyDB)
            Host.RegisterResource("Allies/" + data.playerName, Hero(data.characterClass));
        LevelData level = db.levelDB[db.currentMap].whichLevel[db.whichLevel];
        // Enemy types are numbered from 1 up to and including totalEnemyTypes. For example, 2
        // types register the keys enemySet + "1" and enemySet + "2". With 0 types none are
        // registered.
        for (int i = 1; i <= level.totalEnemyTypes; i++)
            Host.RegisterResource("Enemies/" + level.enemySet + i, Enemy(level.enemySet + i));
        foreach (ItemData item in db.itemDB)
            if (item.ingameModel != "none")
                Host.RegisterResource(item.ingameModel, Part(item.itemName, null, new Vector3(0, -100, 0), "cast"));
        Host.RegisterResource("Weapons/shield1", Part("shield1", null, new Vector3(0, -100, 0)));
        Host.RegisterResource("Weapons/shield2", Part("shield2", null, new Vector3(0, -100, 0)));

        var window = Part("TutorialWindow", null, new Vector3(0, -100, 0));
        Part("lucille", window.transform, Vector3.zero).AddComponent<Renderer>();
        Part("shepherd", window.transform, Vector3.zero).AddComponent<Renderer>();
        var dialog = Part("Dialog", window.transform, Vector3.zero);
        dialog.AddComponent<TextMesh>();
        dialog.AddComponent<TextPrint>();
        Host.RegisterResource("TutorialWindow", window);
        Host.RegisterResource("TutorialArrow", Part("TutorialArrow", null, new Vector3(0, -100, 0)));
        var hand = Part("TutorialHand", null, new Vector3(0, -100, 0));
        hand.AddComponent<HandScript>();
        Host.RegisterResource("TutorialHand", hand);
        // The dummy is never spawned from a pool: it stands on the enemy layer at full health.
        var dummy = Enemy("dummy");
        dummy.layer = EnemyLayer;
        dummy.GetComponent<EnemyScript>().health = 200;
        Host.RegisterResource("dummy", dummy);
    }

    // ---- the scene ----

    public static MotherBrain Scene(Database db)
    {
        MotherBrain mb = null;
        // The lambda captures mb, so the MotherBrain built inside Host.Scene can be returned.
        Host.Scene(() => mb = BuildScene(db));
        return mb;
    }

    static MotherBrain BuildScene(Database db)
    {
        var focus = Part("*CameraFocus", null, Vector3.zero).transform;
        var shaker = Part("cameraShaker", focus, Vector3.zero, "shake", "powerUpShake");
        var camera = Part("Main Camera", shaker.transform, new Vector3(0, 6, 0));
        // A 90-degree turn about x points the camera straight down from y 6.
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        // The bar's holder is turned half round: local +x runs to the screen's left, as
        // dynamicbackgroundhandler walks the bar and the pause button.
        var holder = Part("actionBar", camera.transform, new Vector3(0, -2, 4));
        holder.transform.localEulerAngles = new Vector3(0, 0, 180);
        var bar = Part("actionBar", holder.transform, Vector3.zero, "show", "hide", "tap1", "tap2", "tap3");
        // The three backdrops sit 0.6 apart along the bar's local x, at 0, -0.6 and -1.2.
        var buttons = Many(3, i => Part("backdrop" + (i + 1), bar.transform, new Vector3(-0.6f * i, 0, 0)).transform);
        var pause = Part("pause", holder.transform, Vector3.zero);
        // These four share BarLayer, so actionBarMask hits the buttons and the pause button alike.
        foreach (var t in new[] { buttons[0], buttons[1], buttons[2], pause.transform }) t.gameObject.layer = BarLayer;
        var pauseScreen = Part("pauseScreen", camera.transform, new Vector3(0, 10, 3));
        var okay = Part("okay", pauseScreen.transform, new Vector3(-0.5f, 0, 0));
        okay.layer = OkayLayer;
        // Okay and cancel each get their own layer and collider, so okayMask and cancelMask can
        // tell them apart.
        okay.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
        var cancel = Part("cancel", pauseScreen.transform, new Vector3(0.5f, 0, 0));
        cancel.layer = CancelLayer;
        cancel.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);

        var ground = Part("ground", null, new Vector3(0, -0.05f, 0));
        ground.layer = GroundLayer;
        // The ground is a 40 x 40 slab 0.1 thick centred at y -0.05, so its top is at y 0. Only
        // groundMask hits it.
        ground.AddComponent<BoxCollider>().size = new Vector3(40, 0.1f, 40);
        var background = Part("background", null, Vector3.zero);
        background.AddComponent<Renderer>();

        var go = new GameObject("**MOTHERBRAIN");
        var mb = go.AddComponent<MotherBrain>();
        Transform ui = go.transform;

        var handler = background.AddComponent<dynamicbackgroundhandler>();
        handler.myTransform = background.transform;
        handler.leftSideMarker = Part("leftSide", background.transform, new Vector3(-4, 0, 0)).transform;
        handler.cielingMarker = Part("cielingMarker", null, new Vector3(0, 0, 2)).transform;
        handler.cielingFinder = Part("cielingFinder", null, Vector3.zero).transform;
        handler.cielingHelper = Part("cielingHelper", null, new Vector3(0, 0, 2.5f)).transform;
        handler.floorMarker = Part("floorMarker", null, Vector3.zero).transform;
        handler.edgeMarker = Part("edgeMarker", null, Vector3.zero).transform;
        // This Camera component is shared: it becomes mb.cameraLens, which ScreenPoint projects
        // through.
        handler.theCamera = camera.AddComponent<Camera>();
        handler.actionBar = bar.transform;
        handler.pauseButton = pause.transform;
        handler.motherBrain = mb;

        mb.cameraLens = handler.theCamera;
        mb.cameraShaker = shaker.animation;
        mb.actionBar = bar.transform;
        mb.actionBarAnimation = bar.animation;
        mb.actionButton1 = buttons[0];
        mb.actionButton2 = buttons[1];
        mb.actionButton3 = buttons[2];
        mb.shades = Many(3, i => Part("shade" + i, buttons[i], Vector3.zero).transform);
        mb.flashers = Many(3, i => Part("flasher" + i, bar.transform, new Vector3(0, 10, 0)).transform);
        mb.currentIcons = new Transform[3];
        mb.classIcons = Many(40, i => Part("icon" + i, bar.transform, new Vector3(0, 1, 0)).transform);
        mb.flashIcon = new bool[3];
        mb.pauseScreen = pauseScreen.transform;
        mb.pauseTransform = pause.transform;
        // With the layer constants these masks are 256, 512, 1024, 4096, 8192 and 16384.
        mb.partyMask = 1 << PartyLayer;
        mb.groundMask = 1 << GroundLayer;
        mb.enemyMask = 1 << EnemyLayer;
        mb.actionBarMask = 1 << BarLayer;
        mb.okayMask = 1 << OkayLayer;
        mb.cancelMask = 1 << CancelLayer;
        mb.disableInput = false;

        // Each touch array has ten entries, and ten line sets are built to match them.
        mb.touchReleaseCheck = new int[10];
        mb.touchState = new int[10];
        mb.touchContactPosition = new Vector2[10];
        mb.leaderCandidate = new Transform[10];
        mb.targetCandidate = new Transform[10];
        // Each line parent sits at local z 10 under "**MOTHERBRAIN" and holds its drawnLine,
        // drawnDot and drawnTip.
        var lines = Many(10, i => Part("line" + i, ui, new Vector3(0, 0, 10)).transform);
        mb.drawnLine = Many(10, i => Part("drawnLine", lines[i], Vector3.zero).transform);
        mb.drawnDot = Many(10, i => Part("drawnDot", lines[i], Vector3.zero).transform);
        mb.drawnTip = Many(10, i => Part("drawnTip", lines[i], Vector3.zero).transform);
        mb.lineRenderer = Many(10, i => mb.drawnLine[i].gameObject.AddComponent<Renderer>());
        mb.lineAnim = Many(10, i => Clips(mb.drawnLine[i].gameObject, 1, "idle", "pulse", "hide"));

        var circle = Part("selectionCircle", ui, new Vector3(10, 0, 0), "show");
        mb.selectionCircle = circle.transform;
        mb.selectionCircleAnim = circle.animation;
        mb.selectionCircleRenderer = circle.AddComponent<Renderer>();
        mb.backgroundRenderer = background.renderer;
        mb.interfaceRenderer = Part("interface", ui, Vector3.zero).AddComponent<Renderer>();
        var powerUp = Part("powerUpEffect", ui, new Vector3(20, 0, 0), "effect");
        mb.powerUpEffect = powerUp.transform;
        mb.powerUpAnimation = powerUp.animation;
        mb.fader = Part("fader", ui, Vector3.zero).AddComponent<Renderer>();
        mb.BGMusic = Sound(ui);
        mb.victoryMusic = Sound(ui);
        mb.audioPool = Many(6, i => Sound(ui));

        mb.playerScripts = new PartyMember[4];
        LevelData level = db.levelDB[db.currentMap].whichLevel[db.whichLevel];
        // The pool holds six per enemy type plus one, with at least 8. For example, 2 types give
        // 13, while 1 type gives max(8, 7) = 8.
        mb.enemyScripts = new EnemyScript[Math.Max(8, level.totalEnemyTypes * 6 + 1)];

        // Buffs (26) and debuffs (15): seconds and magnitudes.
        mb.buffDurations = Many(26, i => 6f);
        mb.buffMagnitudes = new float[] { 0.5f, 3, 0.7f, 1, 1.3f, 0.1f, 1.5f, 1, 1, 2.5f, 1, 3, 0.2f, 0.1f, 1, 0.3f,
            1.5f, 1.5f, 2, 0.2f, 0.6f, 0.2f, 1.25f, 1, 1.5f, 1 };
        mb.debuffDurations = Many(15, i => 4f);
        mb.debuffMagnitudes = new float[] { 0.1f, 1, 0.2f, 1, 1, 1, 0.15f, 0.8f, 1, 1, 1, 1, 0.1f, 0.25f, 0.8f };
        // The strings run from "tutorial 0" to "tutorial 34".
        mb.tutorialStrings = Many(35, i => "tutorial " + i);

        // Victory, defeat and arena texts, XP bars and loot.
        mb.victoryText = Popup("victoryText");
        mb.victoryTextAnim = mb.victoryText.animation;
        mb.spoilsText = Popup("spoilsText");
        mb.spoilsTextAnim = mb.spoilsText.animation;
        mb.goldText = Popup("goldText");
        mb.goldTextAnim = mb.goldText.animation;
        mb.goldTextText = Many(2, i => Text("gold", mb.goldText));
        mb.coinIcon = Part("coin", ui, Vector3.zero).AddComponent<Renderer>();
        mb.lootFrame = Popup("lootFrame");
        mb.lootFrameAnim = mb.lootFrame.animation;
        mb.lootIcon = mb.lootFrame.gameObject.AddComponent<Renderer>();
        mb.lootText = Popup("lootText");
        mb.lootTextAnim = mb.lootText.animation;
        mb.lootTextText = Many(2, i => Text("loot", mb.lootText));
        mb.defeatText = Popup("defeatText");
        mb.defeatTextAnim = mb.defeatText.animation;
        mb.arenaText = Popup("arenaText");
        mb.arenaTextAnim = mb.arenaText.animation;
        mb.killsText = Popup("killsText");
        mb.killsTextAnim = mb.killsText.animation;
        mb.recordText = Popup("recordText");
        mb.recordTextAnim = mb.recordText.animation;
        mb.killCountText = Popup("killCountText");
        mb.killCountAnim = mb.killCountText.animation;
        mb.killCountTextText = Many(2, i => Text("kills", mb.killCountText));
        mb.XPBars = Many(4, i => Popup("XPBar" + i));
        mb.XPBarAnim = Many(4, i => mb.XPBars[i].animation);
        mb.XPTextAnim = Many(4, i => Clips(Part("XPText" + i, mb.XPBars[i], Vector3.zero), 1, "pop", "hide"));
        // There are eight texts over four bars by i % 4, two per bar. For example, texts 0 and 4
        // are on bar 0.
        mb.XPTextText = Many(8, i => Text("XP", mb.XPBars[i % 4]));
        mb.darkBar = Many(4, i => Part("dark", mb.XPBars[i], Vector3.zero).transform);
        mb.lightBar = Many(4, i => Part("light", mb.XPBars[i], Vector3.zero).transform);
        mb.levelUpText = Many(4, i => Popup("levelUp" + i));
        mb.levelUpTextAnim = Many(4, i => mb.levelUpText[i].animation);
        mb.levelUpTextTimer = new float[4];
        // Each of the four entries starts at -1.
        mb.finalBrowniePoints = new[] { -1, -1, -1, -1 };
        // What the boss deaths use: enemy prefabs (enemyPrefabs[5] follows the goblin boss),
        // particle bursts and the stage's four layers.
        mb.enemyPrefabs = Many(6, i => Enemy("boss" + i));
        // The bosses are built here, after RegisterPrefabs, because each one loads "Effects/hit".
        // They are then registered under "Enemies/boss0" to "Enemies/boss5".
        for (int i = 0; i < 6; i++) Host.RegisterResource("Enemies/boss" + i, mb.enemyPrefabs[i]);
        mb.particleBursts = Many(2, i => Part("burst" + i, ui, Vector3.zero).AddComponent<ParticleBurst>());
        // Each of the two bursts gets five particle children.
        foreach (ParticleBurst burst in mb.particleBursts) burst.particles = Many(5, i => Part("particle", burst.transform, Vector3.zero).transform);
        var stage = Part("stage", ui, Vector3.zero).AddComponent<BattleStage>();
        stage.layerConfig = Many(4, i => Part("layer" + i, stage.transform, Vector3.zero).AddComponent<Renderer>());
        mb.currentStage = stage;
        mb.score = Part("score", ui, Vector3.zero).transform;
        mb.scoreText = mb.score.gameObject.AddComponent<TextMesh>();
        return mb;
    }

    // ---- input ----

    public static Vector2 ScreenPoint(MotherBrain mb, Vector3 world)
    {
        Vector3 p = mb.cameraLens.WorldToScreenPoint(world);
        // The depth p.z is dropped, since touches carry only screen x and y.
        return new Vector2(p.x, p.y);
    }

    // A finger from one world point to another, released there.
    public static void Drag(MotherBrain mb, Vector3 from, Vector3 to)
    {
        // The finger goes down and is held for one frame before moving.
        Host.TouchDown(0, ScreenPoint(mb, from));
        Host.Frame();
        for (int i = 1; i <= 5; i++)
        {
            // With i running from 1 to 5, the moves land at 0.2, 0.4, 0.6, 0.8 and 1.0 of the way,
            // so the last move is exactly on `to`.
            Host.TouchMove(0, ScreenPoint(mb, Vector3.Lerp(from, to, i / 5f)));
            Host.Frame();
        }
        // The finger rests on `to` for ten frames before release.
        Host.Frames(10);
        Host.TouchUp(0);
        Host.Frame();
    }

    public static void Tap(MotherBrain mb, Vector3 world)
    {
        // The finger is down for exactly one frame, then released and given one more frame.
        Host.TouchDown(0, ScreenPoint(mb, world));
        Host.Frame();
        Host.TouchUp(0);
        Host.Frame();
    }
}
