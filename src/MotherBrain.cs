/*
 * Runs one battle scene. Awake reads the current level from the Database object, builds the party
 * from saved levels and gear, pools six copies of each enemy type and skins the interface. Update
 * then waits out a short delay and drives everything each frame. Touches and the mouse feed a
 * per-finger state machine that picks a leader, drags move or attack lines and fires specials,
 * while wave spawning or the numbered tutorial script runs beside it. Coroutines play the special
 * slow motion and the victory, XP and defeat sequences. Flags such as disableInput,
 * disableSpecials, flee and fadeStatus hand control between these parts until scene 3 loads.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MotherBrain : MonoBehaviour
{
	/// <summary>
	/// Played on victory and on arena results when music is enabled; fade() lowers its volume while
	/// the screen fades to black.
	/// </summary>
	public AudioSource victoryMusic;

	/// <summary>
	/// killsText through killCountTextText form the arena results shown by defeatSequence; both
	/// killCountTextText entries receive the same kill count string.
	/// </summary>
	public Transform killsText;
	public Animation killsTextAnim;

	/// <summary>
	/// Raised only when the arena kill count beats the level's saved high score.
	/// </summary>
	public Transform recordText;
	public Animation recordTextAnim;

	public Transform killCountText;
	public Animation killCountAnim;
	public TextMesh[] killCountTextText;

	/// <summary>
	/// Arena banner shown first in the arena branch of defeatSequence, then parked at y 15.
	/// </summary>
	public Transform arenaText;
	public Animation arenaTextAnim;

	/// <summary>
	/// Gold multiplier held in percent until Awake ends. It starts at 100, each gold-bonus gear
	/// item adds its power, and Awake divides by 100, so one item of power 15 gives 1.15 times the
	/// level's gold reward.
	/// </summary>
	public float bonusGold = 100;

	/// <summary>
	/// Shown only for a non-arena defeat, before the fade to scene 3.
	/// </summary>
	public Transform defeatText;
	public Animation defeatTextAnim;

	/// <summary>
	/// Per party slot, seconds left before the level-up text hides; XPBarAnimation sets 1.2 on each
	/// level gained and counts it down.
	/// </summary>
	public float[] levelUpTextTimer;
	public Transform[] levelUpText;
	public Animation[] levelUpTextAnim;

	/// <summary>
	/// Per party slot, XP bars measured by local x: 0.82 is an empty bar and -0.82 a full one.
	/// lightBar marks the XP after the reward, and darkBar slides toward it in XPBarAnimation.
	/// </summary>
	public Transform[] darkBar;
	public Transform[] lightBar;
	public Transform[] XPBars;
	/// <summary>
	/// Holds eight meshes: levelCompleteSequence writes slot i and copies the same text into slot i
	/// + 4.
	/// </summary>
	public TextMesh[] XPTextText;
	public Animation[] XPBarAnim;
	public Animation[] XPTextAnim;

	/// <summary>
	/// The loot frame, icon and name appear only when an inventory slot is free; both lootTextText
	/// entries get the same string.
	/// </summary>
	public Transform lootFrame;
	public Animation lootFrameAnim;
	public Renderer lootIcon;

	/// <summary>
	/// goldText is shifted on x by the digit count of the reward, so the number sits next to
	/// coinIcon.
	/// </summary>
	public Transform goldText;
	public Animation goldTextAnim;
	public TextMesh[] goldTextText;
	public Renderer coinIcon;

	public Transform spoilsText;
	public Animation spoilsTextAnim;

	public Transform lootText;
	public Animation lootTextAnim;
	public TextMesh[] lootTextText;

	public Transform victoryText;
	public Animation victoryTextAnim;

	public Renderer loadingText;

	public AudioSource	BGMusic;

	/// <summary>
	/// These defaults are overwritten in Awake from the level data; enemySet plus a type number
	/// forms each enemy resource path.
	/// </summary>
	public string whichMap = "forest1";
	public string enemySet = "goblin";
	public int totalEnemyTypes = 1;

	public Wave[] waves;

	/// <summary>
	/// Index of the next entry to spawn in the current wave's enemies list; reset to 0 whenever the
	/// wave changes.
	/// </summary>
	public int wavePosition;
	/// <summary>
	/// Seconds until the next spawn attempt. It counts down only while activeEnemies is below
	/// maxEnemies, so the timer pauses when the field is full.
	/// </summary>
	public float spawnDelay;
	/// <summary>
	/// Delay reloaded into spawnDelay after each enemy spawns.
	/// </summary>
	public float spawnCooldown;
	/// <summary>
	/// Raised by every spawn in this class; a wave only advances once this is back at 0.
	/// </summary>
	public int activeEnemies;
	/// <summary>
	/// Cap on enemies on the field, loaded per wave.
	/// </summary>
	public int maxEnemies = 3;

	public float	 []buffDurations;
	public float	 []buffMagnitudes;
	public float	 []debuffDurations;
	public float	 []debuffMagnitudes;

	public Transform actionBar;
	public Animation actionBarAnimation;

	/// <summary>
	/// Raycast hits on the action bar are compared with these three transforms to pick special slot
	/// 0, 1 or 2. Any other hit on the bar layer pauses the game.
	/// </summary>
	public Transform actionButton1;
	public Transform actionButton2;
	public Transform actionButton3;

	/// <summary>
	/// One shade per action button; its local y is set from the leader's remaining cooldown.
	/// </summary>
	public Transform[] shades;
	/// <summary>
	/// One blinking overlay per action button. It is kept under actionBar while idle and moved
	/// under its button while flashIcon is set.
	/// </summary>
	public Transform[] flashers;
	/// <summary>
	/// Icons currently attached to the three buttons; they are handed back to actionBar before the
	/// bar is rebuilt.
	/// </summary>
	public Transform[] currentIcons;
	/// <summary>
	/// Five icons per character class in one array; the block for class c starts at (c - 1) * 5.
	/// </summary>
	public Transform[] classIcons;

	/// <summary>
	/// Up to four party slots in party order. A slot whose DB.party entry is -1 is not filled by
	/// Awake.
	/// </summary>
	public PartyMember[] playerScripts;
	/// <summary>
	/// Enemy pool with six copies per type: type t occupies indices (t - 1) * 6 through (t - 1) * 6
	/// + 5, and both enemySpawn and spawnEnemy rely on that layout.
	/// </summary>
	public EnemyScript[] enemyScripts;

	/// <summary>
	/// Per-finger input state indexed by fingerId, so each array needs ten entries for the 0-9
	/// loops. touchReleaseCheck is 1 for fingers seen this frame. touchState is 0 when idle, -1
	/// when a press was handled or missed an ally, 1 while pressing an ally, 2 while dragging a
	/// move or ally line, and 3 while dragging an attack line.
	/// </summary>
	public int[] touchReleaseCheck;
	public int[] touchState;
	public Vector2[] touchContactPosition;

	public LayerMask partyMask;
	public LayerMask actionBarMask;
	public LayerMask groundMask;
	public LayerMask enemyMask;

	public Camera cameraLens;
	public Animation cameraShaker;

	/// <summary>
	/// leader is the selected ally that the action bar and selection circle follow. Per finger,
	/// leaderCandidate holds the ally first touched and targetCandidate the ally or enemy under the
	/// finger.
	/// </summary>
	public Transform leader;
	public PartyMember leaderScript;
	public Transform[] leaderCandidate;
	public Transform[] targetCandidate;
	public Transform selectionCircle;
	public Animation selectionCircleAnim;

	/// <summary>
	/// Screen distance in pixels a press must travel before it becomes a drag. With 5, a press at
	/// (100, 100) moved to (103, 104) is exactly 5 away and starts dragging.
	/// </summary>
	public float draggingThreshold = 5;

	/// <summary>
	/// One line, dot, tip, renderer and animation per finger. The texture offset on lineRenderer
	/// picks the line's look for move, ally and attack drags.
	/// </summary>
	public Transform[] drawnLine;
	public Transform[] drawnDot;
	public Transform[] drawnTip;
	public Renderer[] lineRenderer;
	public Animation[] lineAnim;

	/// <summary>
	/// Highest z the drag dot may reach over the ground; a ground hit at z 5 leaves the dot at 4.3.
	/// </summary>
	public float cieling = 4.3f;
	public float edge = 3.42f;
	public float floor = -2.8f;

	public Renderer backgroundRenderer;
	public Renderer interfaceRenderer;
	public Renderer selectionCircleRenderer;

	/// <summary>
	/// When true, interfaceAnimation eases the background toward 35% brightness; specialMove sets
	/// it during the power-up.
	/// </summary>
	public bool dimBackground;

	/// <summary>
	/// Per action button, whether interfaceAnimation blinks its flasher.
	/// </summary>
	public bool[] flashIcon;

	public Transform powerUpEffect;
	public Animation powerUpAnimation;	

	/// <summary>
	/// While true, Update runs only pauseInput.
	/// </summary>
	private bool paused;
	/// <summary>
	/// Shared sound effects indexed by number. muteSoundEffects silences the whole pool when sound
	/// is off and leaves BGMusic and victoryMusic alone.
	/// </summary>
	public AudioSource[] audioPool;

	/// <summary>
	/// Found by name in Awake; level, party, item and progress data are read and written through
	/// it.
	/// </summary>
	public Database DB;
	public Transform pauseScreen;
	private GameObject tempGO;
	private Transform tempTransform;

	/// <summary>
	/// Index into the level's waves in the database. It starts at 0 unless the level is an arena,
	/// where it is random.
	/// </summary>
	private int currentWave;

	/// <summary>
	/// These tutorial objects exist only when DB.tutorial is set; Awake creates them.
	/// </summary>
	private Transform tutorialWindow;
	private Renderer lucilleIcon;
	private Renderer shepherdIcon;

	
	/// <summary>
	/// Step of the scripted tutorial run by tutorialDriver. Awake sets 1, each step moves it
	/// forward, and 47 is the walk-off exit. playerControl also reads it to hold back the action
	/// bar before step 34.
	/// </summary>
	public int tutorialState = 0;
	private TextPrint tutorialText;
	private Transform tutorialHand;
	private HandScript tutorialHandScript;
	private Transform tutorialArrow;
	private Transform tutorialArrow2;
	private EnemyScript tutorialDummy;

	public EffectScript fullScreenFlash;
	

	public int totalKills;
	/// <summary>
	/// Arena difficulty step; enemies level up once totalKills passes enemyTier * 10.
	/// </summary>
	private int enemyTier = 1;

	public bool arenaMode;

	private Touch touch;
	/// <summary>
	/// Seconds before the battle starts; Update counts it down with scaled time.
	/// </summary>
	private float initialDelay = 0.7f;
	private Ray tempRay;
	private RaycastHit tempHit;
	private PartyMember tempAllyScript;
	private EnemyScript tempEnemyScript;
	private Animation tempAnimation;
	private int totalTouches;
	private int theFingerId;
	private Vector2 tapPosition;
	/// <summary>
	/// True when the mouse stands in for finger 0 this frame because no touch was reported.
	/// </summary>
	private bool fakeTap;
	private bool touchReleased;
	/// <summary>
	/// Time scale saved on pause and restored on resume. Pausing is only allowed at 1, so that is
	/// the value it holds.
	/// </summary>
	private float cachedTimeScale;
	public LayerMask okayMask;
	public LayerMask cancelMask;
	/// <summary>
	/// -1 while idle. Once set to 0 it counts seconds: at 1.5 the fade to black starts, and at 3
	/// scene 3 loads.
	/// </summary>
	private float flee = -1;
	public bool freezeUI;
	public float baseFlashDelay = 0.1f;
	/// <summary>
	/// A single countdown shared by all three flashers, reloaded from baseFlashDelay on each blink.
	/// </summary>
	private float flashDelay = 0.1f;
	/// <summary>
	/// Music position saved when the app is suspended.
	/// </summary>
	private float musicTime;
	public Renderer fader;
	/// <summary>
	/// 1 fades the fader quad away to show the scene; 2 fades it up to black. fade() acts on it
	/// every unpaused frame.
	/// </summary>
	public int fadeStatus = 1;
	/// <summary>
	/// Set at the start of levelCompleteSequence; from then on Update fades the music and watches
	/// animateXPBars.
	/// </summary>
	public bool levelComplete;
	/// <summary>
	/// While true, action bar taps are ignored and tapping an ally only clears its pending flag
	/// instead of selecting it.
	/// </summary>
	public bool disableSpecials;
	/// <summary>
	/// Starts true. While it is true, playerControl is skipped, and a non-negative flee drives the
	/// exit countdown instead.
	/// </summary>
	public bool disableInput = true;
	/// <summary>
	/// Dialog lines printed by tutorialDriver, indexed 0 to 34 in step order.
	/// </summary>
	public string[] tutorialStrings;
	/// <summary>
	/// Single-finger tutorial input. tutorialTouchState latches at -1 after a press, so each press
	/// advances one dialog step, and it resets to 0 only once tutorialReleaseCheck shows a release.
	/// </summary>
	private int tutorialReleaseCheck;
	private int tutorialTouchCount;
	private int tutorialTouchState;
	/// <summary>
	/// While true, Update starts XPBarAnimation every frame, so each start moves the bars by one
	/// frame's worth.
	/// </summary>
	public bool animateXPBars;
	/// <summary>
	/// Party slot indices ranked by brownie points, with [3] the highest. The entries must start at
	/// -1 for the ranking loops to fill them.
	/// </summary>
	public int[] finalBrowniePoints;
	public bool partyFormUp;
	/// <summary>
	/// Set when the final boss check passes; the flee exit then loads scene 3 with transferLevel 4
	/// instead of 1.
	/// </summary>
	public bool finalBossFirstKill;
	public Transform pauseTransform;
	/// <summary>
	/// Arena score display; updateScore moves it under pauseTransform in arenas and off screen
	/// otherwise.
	/// </summary>
	public Transform score;
	public TextMesh scoreText;

	//////////////////////////////////////////////////////////////////////////////


    public virtual void Awake()
    {
		// Prefers the object named **DATABASE and falls back to the sandbox copy. DB must be found
		// here because everything below reads through it.
		if(GameObject.Find("**DATABASE"))
			DB = GameObject.Find("**DATABASE").GetComponent("Database") as Database;
		else	// Only existent in Sandbox level
			DB = GameObject.Find("**DATABASE_Sandboxonly").GetComponent("Database") as Database;
		
		// Arena levels start on a random wave. Random.Range with ints excludes the upper bound, so
		// the index is 0 to waves.Length - 1.
		if(DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].arena)
		{
			arenaMode = true;
			currentWave = Random.Range(0, DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves.Length);
		}
		
		whichMap = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].whichMap;

		enemySet = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].enemySet;
		
		totalEnemyTypes = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].totalEnemyTypes;

		
		// The level's music entry is a Resources path. The clip is assigned here but only played
		// after initialDelay runs out.
		BGMusic.clip = Resources.Load(DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].music) as AudioClip;
		
		// Normal battles load the first wave's timing now. The tutorial spawns nothing by wave;
		// instead it builds its window, two arrows, a pointing hand and a practice dummy, and
		// locks input and specials until the script enables them.
		if(!DB.tutorial)
		{
			spawnDelay = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].initialDelay;
			maxEnemies = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].maxEnemies;
			spawnCooldown = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].spawnDelay;
		}
		else
		{
			tempGO = Instantiate(Resources.Load("TutorialWindow")) as GameObject;
			tutorialWindow = tempGO.transform;
			
			tempGO = Instantiate(Resources.Load("TutorialArrow")) as GameObject;
			tutorialArrow = tempGO.transform;
			
			tempGO = Instantiate(Resources.Load("TutorialArrow")) as GameObject;
			tutorialArrow2 = tempGO.transform;	
			
			tempGO = Instantiate(Resources.Load("TutorialHand")) as GameObject;
			tutorialHand = tempGO.transform;
			
			tempGO = Instantiate(Resources.Load("dummy")) as GameObject;
			// The practice dummy, which tutorial step 12 later places in enemyScripts[0].
			tutorialDummy = tempGO.GetComponent(typeof(EnemyScript)) as EnemyScript;
			
			tutorialHandScript = tutorialHand.GetComponent(typeof(HandScript)) as HandScript;
			lucilleIcon = (tutorialWindow.Find("lucille").GetComponent(typeof(Renderer)) as Renderer);
			shepherdIcon = (tutorialWindow.Find("shepherd").GetComponent(typeof(Renderer)) as Renderer);
			tutorialText = (tutorialWindow.Find("Dialog").GetComponent(typeof(TextPrint)) as TextPrint);
			
			// Step 1 waits for the first ally to walk in. The window is parked at local y 2, the
			// position tutorialDriver uses whenever no dialog is showing.
			tutorialState = 1;
			disableInput = true;
			disableSpecials = true;
			
			var tempVector = tutorialWindow.localPosition;
			tempVector.y = 2;
			tutorialWindow.localPosition = tempVector;
		}
		
		// populate player party stats
		for(var i = 0; i < DB.party.Length; i++)
		{
			// Empty party slots hold -1; those are skipped and their playerScripts entry is left
			// as it was.
			if(DB.party[i] != -1)
			{	
				tempGO = Instantiate(Resources.Load("Allies/" + DB.partyDB[DB.party[i]].playerName)) as GameObject;
				tempTransform = tempGO.GetComponent(typeof(Transform)) as Transform;
				playerScripts[i] = tempGO.GetComponent("PartyMember") as PartyMember;
				
				// The start spots sit left of the field. partyEntrance later sends each member to
				// the same z and about 2.987 further right, so slot 0 walks from x -3.086 to
				// -0.0996.
				if(i == 0)
					tempTransform.position = new Vector3(-3.086418f, 0, 0.5977823f);
				else if(i == 1)
					tempTransform.position = new Vector3(-3.859224f, 0, -0.3016483f);
				else if(i == 2)
					tempTransform.position = new Vector3(-4.402369f, 0, 1.110445f);
				else
					tempTransform.position = new Vector3(-5.213078f, 0, 0.1269366f);
					
				
				
				// Copies the saved ability and passive choices; passive slot 2 is then overridden
				// by the level check below.
				playerScripts[i].abilities[0] = DB.partyDB[DB.party[i]].abilities[0];
				playerScripts[i].abilities[1] = DB.partyDB[DB.party[i]].abilities[1];
				playerScripts[i].abilities[2] = DB.partyDB[DB.party[i]].abilities[2];
				
				playerScripts[i].passives[0] = DB.partyDB[DB.party[i]].passives[0];
				playerScripts[i].passives[1] = DB.partyDB[DB.party[i]].passives[1];
				playerScripts[i].maxHealth = DB.partyDB[DB.party[i]].maxHealth;
				// Health grows by the class's healthScale for every level past 1. powerDB is
				// indexed by characterClass - 1 because classes are numbered from 1. With 500 base
				// health, a scale of 20 and level 5, this gives 500 + 20 * 4 = 580, and health
				// starts full.
				playerScripts[i].maxHealth += DB.powerDB[DB.partyDB[DB.party[i]].characterClass - 1].healthScale * (DB.partyDB[DB.party[i]].level - 1);
				playerScripts[i].health = playerScripts[i].maxHealth;
				
				if(DB.partyDB[DB.party[i]].level >= 25)	// Lvl 25 required for this
					playerScripts[i].passives[2] = 1;
				else
					playerScripts[i].passives[2] = 0;
				
				
				playerScripts[i].passives[3] = DB.partyDB[DB.party[i]].passives[3];
				
				// Slot 0 always uses power 0's cooldown. Slots 1 and 2 read a cooldown only when
				// an ability is set, at index abilities[1] - 1 and abilities[2] + 1 respectively;
				// an empty slot keeps whatever cooldown the prefab had.
				playerScripts[i].cooldowns[0] = DB.powerDB[DB.partyDB[DB.party[i]].characterClass - 1].whichPower[0].cooldown;
				
				if(playerScripts[i].abilities[1] != 0)
					playerScripts[i].cooldowns[1] = DB.powerDB[DB.partyDB[DB.party[i]].characterClass - 1].whichPower[playerScripts[i].abilities[1] - 1].cooldown;
					
				if(playerScripts[i].abilities[2] != 0)
					playerScripts[i].cooldowns[2] = DB.powerDB[DB.partyDB[DB.party[i]].characterClass - 1].whichPower[playerScripts[i].abilities[2] + 1].cooldown;

				// Power and defense start from the saved values and scale per level the same way
				// as health.
				playerScripts[i].power = DB.partyDB[DB.party[i]].power;
				playerScripts[i].defense = DB.partyDB[DB.party[i]].defense;
				
				playerScripts[i].power += DB.powerDB[DB.partyDB[DB.party[i]].characterClass - 1].powerScale * (DB.partyDB[DB.party[i]].level - 1);
				playerScripts[i].defense += DB.powerDB[DB.partyDB[DB.party[i]].characterClass - 1].defenseScale * (DB.partyDB[DB.party[i]].level - 1);
				
				// retrieve weapon	
				playerScripts[i].power += DB.itemDB[DB.partyDB[DB.party[i]].gear[0]].power;
				// gear[0], the weapon, is always read with no -1 check and adds its power to
				// attack; gear[1] adds to defense only when filled. The loop below then looks at
				// slots 2 and 3 and matches each item id against fixed id ranges. Only the first
				// matching branch applies, and ids in no range, including -1, add nothing.
				if(DB.partyDB[DB.party[i]].gear[1] != -1)
					playerScripts[i].defense += DB.itemDB[DB.partyDB[DB.party[i]].gear[1]].power;
	
				// Iterate through gear ops
				for(var j = 2; j <= 3; j++)
				{
					// Attack power
					if(DB.partyDB[DB.party[i]].gear[j] >= 12 && DB.partyDB[DB.party[i]].gear[j] <= 17)
						playerScripts[i].power += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
						
					// Cooldown Reduction
					else if(DB.partyDB[DB.party[i]].gear[j] == 7 || DB.partyDB[DB.party[i]].gear[j] == 32)
					{
						// Cooldown items subtract their power from all three slots, including a
						// slot with no ability.
						playerScripts[i].cooldowns[0] = playerScripts[i].cooldowns[0] - DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
						playerScripts[i].cooldowns[1] = playerScripts[i].cooldowns[1] - DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
						playerScripts[i].cooldowns[2] = playerScripts[i].cooldowns[2] - DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					}
					// Health / Mana Regen
					else if(DB.partyDB[DB.party[i]].gear[j] == 8 || DB.partyDB[DB.party[i]].gear[j] == 19)
						playerScripts[i].passiveRegen += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Movement speed modifiers
					else if(DB.partyDB[DB.party[i]].gear[j] == 18 || DB.partyDB[DB.party[i]].gear[j] == 27)
						playerScripts[i].moveSpeed = playerScripts[i].moveSpeed * ((100f + DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power) / 100f);
					// Ward and Dodge chance
					else if(DB.partyDB[DB.party[i]].gear[j] == 20 || DB.partyDB[DB.party[i]].gear[j] == 21)
						playerScripts[i].wardChance += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Crit Chance
					else if(DB.partyDB[DB.party[i]].gear[j] == 22 || DB.partyDB[DB.party[i]].gear[j] == 23 || DB.partyDB[DB.party[i]].gear[j] == 28)
						playerScripts[i].critChance += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Defense
					else if(DB.partyDB[DB.party[i]].gear[j] >= 24 && DB.partyDB[DB.party[i]].gear[j] <= 26)
						playerScripts[i].defense += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Action Speed
					else if(DB.partyDB[DB.party[i]].gear[j] >= 29 && DB.partyDB[DB.party[i]].gear[j] <= 31)
						playerScripts[i].primaryActionCooldown = playerScripts[i].primaryActionCooldown * ((100f - DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power) / 100f);
					// No cooldown chance
					else if(DB.partyDB[DB.party[i]].gear[j] >= 33 && DB.partyDB[DB.party[i]].gear[j] <= 35)
						playerScripts[i].noCooldownChance += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Gold Bonus
					else if(DB.partyDB[DB.party[i]].gear[j] >= 36 && DB.partyDB[DB.party[i]].gear[j] <= 37)
						bonusGold += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Bonus XP
					else if(DB.partyDB[DB.party[i]].gear[j] >= 38 && DB.partyDB[DB.party[i]].gear[j] <= 39)
						playerScripts[i].bonusXP += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Lifedrain
					else if(DB.partyDB[DB.party[i]].gear[j] >= 40 && DB.partyDB[DB.party[i]].gear[j] <= 42)
						playerScripts[i].lifeDraining += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;
					// Bonus healing
					else if(DB.partyDB[DB.party[i]].gear[j] >= 46 && DB.partyDB[DB.party[i]].gear[j] <= 48)
						playerScripts[i].bonusHealing += DB.itemDB[DB.partyDB[DB.party[i]].gear[j]].power;

				}

				// instantiate weapon model
				if(DB.itemDB[DB.partyDB[DB.party[i]].gear[0]].ingameModel != "none")
				{
					// The weapon prefab named by the item is spawned and handed to the member;
					// items whose model is "none" spawn nothing.
					tempGO = Instantiate(Resources.Load(DB.itemDB[DB.partyDB[DB.party[i]].gear[0]].ingameModel)) as GameObject;
					playerScripts[i].myWeapon = tempGO.GetComponent(typeof(Transform)) as Transform;
						
					// Razor dual pistols
					if(playerScripts[i].characterClass == 7)
					{
						tempGO = Instantiate(Resources.Load(DB.itemDB[DB.partyDB[DB.party[i]].gear[0]].ingameModel)) as GameObject;
						playerScripts[i].myOffhand = tempGO.GetComponent(typeof(Transform)) as Transform;
					}
				}
				
				// instantiate Shepherd's unique shield
				if(DB.partyDB[DB.party[i]].playerName == "Shepherd")
				{
					tempGO = Instantiate(Resources.Load("Weapons/shield1")) as GameObject;
					playerScripts[i].myOffhand = tempGO.GetComponent(typeof(Transform)) as Transform;
				}
				// instantiate generic paladin shield
				else if(DB.partyDB[DB.party[i]].characterClass == 2)
				{
					tempGO = Instantiate(Resources.Load("Weapons/shield2")) as GameObject;
					playerScripts[i].myOffhand = tempGO.GetComponent(typeof(Transform)) as Transform;
				}
			}
		}
		
		// Turns the percentage total into a multiplier; for example, 130 becomes 1.3.
		bonusGold /= 100;
		
		// The pools must exist before the initialize loop below and before any spawn.
		populateEnemyPools();
		
		// iPad or iPhone version		
		if(Screen.width > 500)	// iPad	
		{
			backgroundRenderer.material.mainTexture = Resources.Load("Battlefields/" + whichMap) as Texture;
			interfaceRenderer.material.mainTexture = Resources.Load("DynamicTextures/Interface") as Texture;
			for(var i = 0; i < lineRenderer.Length; i++)
				lineRenderer[i].material.mainTexture = Resources.Load("DynamicTextures/Interface") as Texture;
				
			selectionCircleRenderer.material.mainTexture = Resources.Load("DynamicTextures/Interface") as Texture;
		}
		else					// iPhone
		{
			backgroundRenderer.material.mainTexture = Resources.Load("Battlefields/" + whichMap) as Texture;
			interfaceRenderer.material.mainTexture = Resources.Load("DynamicTextures/Interface") as Texture;
			for(var i = 0; i < lineRenderer.Length; i++)
				lineRenderer[i].material.mainTexture = Resources.Load("DynamicTextures/Interface") as Texture;
			
		
			selectionCircleRenderer.material.mainTexture = Resources.Load("DynamicTextures/Interface") as Texture;
		}
		
		// Null slots are skipped, so a party smaller than four works here; partyEntrance still
		// requires slot 0.
		for(var i = 0; i < playerScripts.Length; i++)
		{
			if(playerScripts[i])
				playerScripts[i].initialize();
		}
		
		for(var i = 0; i < enemyScripts.Length; i++)
		{
			if(enemyScripts[i])
				enemyScripts[i].initialize();
		}
		
		// Legacy animations follow Time.timeScale, so at speed 10 these two play at about
		// real-time pace under the 0.1 time scale specialMove uses.
		powerUpAnimation["effect"].speed = 10.0f;
		cameraShaker["powerUpShake"].speed = 10.0f;
		
		actionBarAnimation["show"].speed = 2.0f;
		actionBarAnimation["hide"].speed = 2.0f;
		
		// Automatic rotation is turned off; orientScreen switches between the two landscape
		// orientations itself each frame.
		iPhoneKeyboard.autorotateToPortrait = false;
		iPhoneKeyboard.autorotateToPortraitUpsideDown = false;
		iPhoneKeyboard.autorotateToLandscapeLeft = false;
		iPhoneKeyboard.autorotateToLandscapeRight = false;
		
		// Sends the party walking in now; Update calls partyEntrance again when initialDelay ends.
		fadeStatus = 1;
		partyEntrance();
		
		// Add Collider to Camera Buttons
		BoxCollider bc = null;
		// The action bar buttons and the pause button get colliders at runtime so the
		// actionBarMask raycast in playerControl can hit them. Each collider is 0.5 by 0.5 by 0.1
		// in local units.
		tempGO = GameObject.Find("*CameraFocus/cameraShaker/Main Camera/actionBar/actionBar/backdrop1");
		bc = tempGO.AddComponent("BoxCollider") as BoxCollider;
		bc.size = new Vector3(0.5f, 0.5f, 0.1f);
		
		tempGO = GameObject.Find("*CameraFocus/cameraShaker/Main Camera/actionBar/actionBar/backdrop2");
		bc = tempGO.AddComponent("BoxCollider") as BoxCollider;
		bc.size = new Vector3(0.5f, 0.5f, 0.1f);
		
		tempGO = GameObject.Find("*CameraFocus/cameraShaker/Main Camera/actionBar/actionBar/backdrop3");
		bc = tempGO.AddComponent("BoxCollider") as BoxCollider;
		bc.size = new Vector3(0.5f, 0.5f, 0.1f);
		
		tempGO = GameObject.Find("*CameraFocus/cameraShaker/Main Camera/actionBar/pause");
		bc = tempGO.AddComponent("BoxCollider") as BoxCollider;
		bc.size = new Vector3(0.5f, 0.5f, 0.1f);
		
		// Tutorial setup: the first ally takes 360 damage with the pool's first enemy as the
		// source, and its health bar is hidden again. The second ally gets dragType 3. Step 22
		// later waits for the first ally to be healed to full.
		if(DB.tutorial)
		{	
			playerScripts[0].takeDamage(360, new Vector3(0,0,0), enemyScripts[0]);
			playerScripts[0].healthTimer = 2.2f;
			playerScripts[0].myAnimation.Stop("showHealth");
			playerScripts[0].healthVisible = false;
			
			playerScripts[1].dragType = 3;
		}
		
		// Before the first frame, the score is placed for arena mode or hidden, and the effects
		// pool is muted if sound is off.
		updateScore();
		muteSoundEffects();
    }

    
    public virtual void Update ()
    {
		// Runs before everything else, even during the start delay and while paused.
		orientScreen();
		// The start delay ends once: the party is sent in again, and the music starts if both the
		// source and the music setting allow it.
		if(initialDelay > 0)
		{		
			initialDelay -= Time.deltaTime;
			
			if(initialDelay <= 0)
			{
				fadeStatus = 1;
				partyEntrance();
				
				if(BGMusic.enabled && DB.musicEnabled)
					BGMusic.Play();
			}
		}
		else if(initialDelay <= 0)
		{
			// Pausing freezes all the game logic below; only the pause screen buttons are read.
			if(!paused)
			{
				//////////////////////////////////////////////////////////////////
				//			POST INITIALIZATION LOOP
				//////////////////////////////////////////////////////////////////
				
				if(!disableInput)
				{
					// Input runs only while disableInput is false. The flee branch uses the
					// disabled state, which surrender, the end of the victory sequence and the
					// tutorial all share.
					playerControl();
				}
				else if(flee >= 0 && tutorialState != 47)
				{
					flee += Time.deltaTime;
					BGMusic.volume -= (Time.deltaTime * 0.8f);
					
					// Fade back to world map
					if(flee >= 1.5f && fader.enabled != true)
					{
						// The fade starts only once: enabling the fader stops this from repeating,
						// and fade() needs the fader enabled to darken.
						fadeStatus = 2;
						fader.enabled = true;	
					}
					
					if(flee >= 3)
					{
						// transferLevel tells the next scene how it was reached: 4 after the first
						// final boss win, 1 otherwise.
						if(finalBossFirstKill)
						{
							DB.transferLevel = 4;
							Application.LoadLevel(3);
						}
						else
						{
							DB.transferLevel = 1;
							Application.LoadLevel(3);
						}
					}
				}

				// Party and enemy logic, interface, fade and spawning run every unpaused frame in
				// this order, whether or not input is enabled.
				remoteUpdates();
				interfaceAnimation();
				fade();
				
				if(!DB.tutorial)
					enemySpawn();
				else	
					tutorialDriver();
					
				// After victory the music keeps fading, and XPBarAnimation is started anew each
				// frame while animateXPBars stays true.
				if(levelComplete)
				{
					BGMusic.volume -= Time.deltaTime * 0.8f;
					
						if(animateXPBars)	StartCoroutine(XPBarAnimation());
				}
			}
			else if(paused)
			{
				pauseInput();	
			}
		}
		
        
        // Adds real seconds played: at time scale 0.1, a 0.0016 second frame counts as 0.016. It
        // is skipped at time scale 0, which pause sets, to avoid dividing by zero.
        if(Time.timeScale != 0)
	        DB.timePlayed += Time.deltaTime * (1 / Time.timeScale);
    }    
	
	
    /// <summary>
    /// Turns touches into commands in two passes. The first pass walks each active finger through
    /// its touchState. A new press on the action bar fires a special or pauses, and a press on an
    /// ally arms it. Moving past draggingThreshold starts a line that follows allies, enemies or
    /// ground. The second pass treats any finger with a nonzero state and no report this frame as
    /// released and applies its command: a tap selects the leader, and a drag moves or targets.
    /// </summary>
    public virtual void playerControl ()
    {
		Vector3 tempVector;
		
		// Cleared each frame. Fingers reported below set their flag to 1; any finger left at 0
		// with a nonzero state counts as released in the second pass.
		touchReleaseCheck[0] = 0;
		touchReleaseCheck[1] = 0;
		touchReleaseCheck[2] = 0;
		touchReleaseCheck[3] = 0;
		touchReleaseCheck[4] = 0;
		touchReleaseCheck[5] = 0;
		touchReleaseCheck[6] = 0;
		touchReleaseCheck[7] = 0;
		touchReleaseCheck[8] = 0;
		touchReleaseCheck[9] = 0;
		
		totalTouches = Input.touchCount;
		
		// mouseControl may replace the touch count with 1 and fill in tapPosition and theFingerId
		// itself.
		fakeTap = false;
		mouseControl();
		
		// With fakeTap set, the loop runs once and keeps the mouse values, since the mouse path
		// only fires when there are no touches.
		for(var i = 0; i < totalTouches; i++)
		{
			if(!fakeTap)
			{
				touch = Input.GetTouch(i);
				theFingerId = touch.fingerId;
				touchReleaseCheck[theFingerId] = 1;
				tapPosition = touch.position;
			}
			
			////////////////////////////////////////////////////////////////
			//			NEW TOUCH
			////////////////////////////////////////////////////////////////
			if(touchState[theFingerId] == 0)
			{
				// Marks the press as handled. A press that hits nothing useful stays at -1 until
				// released, so it never starts a drag.
				touchState[theFingerId] = -1;
				tempRay = cameraLens.ScreenPointToRay(tapPosition);
				
				// Detect Action bar command
				if(Physics.Raycast(tempRay, out tempHit, 100, actionBarMask) && !disableSpecials)
				{
					if(tempHit.transform == actionButton1)
					{
						StartCoroutine(specialMove(0));
						actionBarAnimation.Play("tap1");
					}
					else if(tempHit.transform == actionButton2)
					{
						StartCoroutine(specialMove(1));
						actionBarAnimation.Play("tap2");
					}
					else if(tempHit.transform == actionButton3)
					{
						StartCoroutine(specialMove(2));
						actionBarAnimation.Play("tap3");
					}
					///// Toggle pause state
					else if(Time.timeScale == 1)
					{
						cachedTimeScale = Time.timeScale;
						Time.timeScale = 0;
						tempVector = pauseScreen.localPosition;
						tempVector.y = 0;
						pauseScreen.localPosition = tempVector;
						
						paused = true;
					}
				}
				// Select an ally 
				else if(Physics.Raycast(tempRay, out tempHit, 100, partyMask))
				{
					// Records where the press began and which ally it hit. Only an ally without
					// commandPending is armed, which stops two fingers, or a locked tutorial ally,
					// from taking the same ally. The touch sound plays either way.
					touchContactPosition[theFingerId] = tapPosition;
					leaderCandidate[theFingerId] = tempHit.transform;
					
					tempAllyScript = leaderCandidate[theFingerId].GetComponent("PartyMember") as PartyMember;
					if(!tempAllyScript.commandPending)
					{
						touchState[theFingerId] = 1;
						
						tempAllyScript.commandPending = true;
						tempAllyScript.pulse();
					}
					
					audioPool[1].Play();
				}
			}
			
			
			
			////////////////////////////////////////////////////////////////
			//			STATE 1 (select an ally)
			////////////////////////////////////////////////////////////////
			else if(touchState[theFingerId] == 1)
			{
				// Once the finger moves far enough, the ally's dragType decides the drag kind: 2
				// follows allies and ground, 3 follows enemies and ground.
				if(Vector2.Distance(touchContactPosition[theFingerId], tapPosition) >= draggingThreshold)
				{
					tempAllyScript = leaderCandidate[theFingerId].GetComponent("PartyMember") as PartyMember;
					
					targetCandidate[theFingerId] = null;
					touchState[theFingerId] = tempAllyScript.dragType;
					
					// elevate line
					tempVector = drawnDot[theFingerId].parent.position;
					// While dragging, the line group's parent sits at z 9; hideLine puts it back
					// at z 10 half a second after release.
					tempVector.z = 9;
					drawnDot[theFingerId].parent.position = tempVector;
					
					// Restarts the line collapsed at the ally, with all three parts on its
					// position, so it grows outward from there.
					lineAnim[theFingerId].Play("idle");
					drawnLine[theFingerId].position = leaderCandidate[theFingerId].position;
					drawnDot[theFingerId].position = leaderCandidate[theFingerId].position;
					drawnTip[theFingerId].position = leaderCandidate[theFingerId].position;
				}
			}
			
			////////////////////////////////////////////////////////////////
			//			STATE 2	(move an ally)
			////////////////////////////////////////////////////////////////
			else if(touchState[theFingerId] == 2)
			{
				/////// obstruct based on object
				tempRay = cameraLens.ScreenPointToRay(tapPosition);
				
				// If over an ally
				targetCandidate[theFingerId] = null;
				
				// Move drags look for an ally first. Over another ally, the dot chases that ally,
				// and the line switches to the texture row at offset 0 with a pulse.
				if(Physics.Raycast(tempRay, out tempHit, 100, partyMask))
				{
					targetCandidate[theFingerId] = tempHit.transform;
					
					if(targetCandidate[theFingerId] != leaderCandidate[theFingerId])
					{
						tempAllyScript = tempHit.transform.GetComponent("PartyMember") as PartyMember;
						tempAllyScript.flash();
		
						// drag line
						drawnLine[theFingerId].position = leaderCandidate[theFingerId].position;
						// Each frame the dot covers 25 * deltaTime of the remaining distance,
						// about 42% at 60 frames per second. Dividing by timeScale keeps that pace
						// in real time during slow motion.
						drawnDot[theFingerId].position = Vector3.Lerp(drawnDot[theFingerId].position, targetCandidate[theFingerId].position, Time.deltaTime * 25 * (1 / Time.timeScale));
						// The line is aimed from the ally toward the dot, then its z rotation is
						// zeroed so the sprite does not roll around that axis.
						drawnLine[theFingerId].rotation = Quaternion.FromToRotation(Vector3.forward, drawnDot[theFingerId].position - drawnLine[theFingerId].position);
						float theAngle = 0;
						var tempVector1 = drawnLine[theFingerId].localEulerAngles;
						tempVector1.z = theAngle;
						drawnLine[theFingerId].localEulerAngles = tempVector1;
						drawnTip[theFingerId].position = drawnDot[theFingerId].position;
						// The offset and animation change only when the row differs, so the
						// animation is not restarted every frame.
						if(lineRenderer[theFingerId].material.mainTextureOffset.y != 0)
						{
							theAngle = 0;
							
							var tempVector2 = lineRenderer[theFingerId].material.mainTextureOffset;
							tempVector2.y = theAngle;
							lineRenderer[theFingerId].material.mainTextureOffset = tempVector2;
							
							lineAnim[theFingerId].Play("pulse");
						}
					}
				}
				
				// Over nothing, or over the dragging ally itself, the dot follows the ground point
				// instead, using the ground row at offset -0.086 with the idle animation.
				if(targetCandidate[theFingerId] == null || targetCandidate[theFingerId] == leaderCandidate[theFingerId])
				{
					// If on the ground, dragline toward it
					if(Physics.Raycast(tempRay, out tempHit, 100, groundMask))
					{
						drawnLine[theFingerId].position = leaderCandidate[theFingerId].position;
						drawnDot[theFingerId].position = Vector3.Lerp(drawnDot[theFingerId].position, tempHit.point, Time.deltaTime * 25 * (1 / Time.timeScale));
						
						// Keeps the dot at or below cieling on z, so it cannot be dragged past the
						// top of the field.
						if(drawnDot[theFingerId].position.z > cieling)
						{
							tempVector = drawnDot[theFingerId].position;
							tempVector.z = cieling;
							drawnDot[theFingerId].position = tempVector;
						}
						
						drawnLine[theFingerId].rotation = Quaternion.FromToRotation(Vector3.forward, drawnDot[theFingerId].position - drawnLine[theFingerId].position);
						float theAngle = 0;
						var tempVector1 = drawnLine[theFingerId].localEulerAngles;
						tempVector1.z = theAngle;
						drawnLine[theFingerId].localEulerAngles = tempVector1;
						drawnTip[theFingerId].position = drawnDot[theFingerId].position;
						if(lineRenderer[theFingerId].material.mainTextureOffset.y != -0.086f)
						{
							theAngle = -0.086f;
							
							var tempVector2 = lineRenderer[theFingerId].material.mainTextureOffset;
							tempVector2.y = theAngle;
							lineRenderer[theFingerId].material.mainTextureOffset = tempVector2;
							
							lineAnim[theFingerId].Play("idle");
						}
					}
				}
			}
			////////////////////////////////////////////////////////////////
			//			STATE 3	(engage a target)
			////////////////////////////////////////////////////////////////
			else if(touchState[theFingerId] == 3)
			{
				/////// obstruct based on object
				tempRay = cameraLens.ScreenPointToRay(tapPosition);
				
				// If over an enemy
				targetCandidate[theFingerId] = null;
				
				// Attack drags do the same against the enemy layer, chasing at 30 instead of 25
				// and using the row at offset -0.172 while over an enemy.
				if(Physics.Raycast(tempRay, out tempHit, 100, enemyMask))
				{
					targetCandidate[theFingerId] = tempHit.transform;
					
					if(targetCandidate[theFingerId] != leaderCandidate[theFingerId])
					{
						tempEnemyScript = tempHit.transform.GetComponent("EnemyScript") as EnemyScript;
						tempEnemyScript.flash();
		
						// drag line
						drawnLine[theFingerId].position = leaderCandidate[theFingerId].position;
						drawnDot[theFingerId].position = Vector3.Lerp(drawnDot[theFingerId].position, targetCandidate[theFingerId].position, Time.deltaTime * 30 * (1 / Time.timeScale));
						drawnLine[theFingerId].rotation = Quaternion.FromToRotation(Vector3.forward, drawnDot[theFingerId].position - drawnLine[theFingerId].position);
						float theAngle = 0;
						var tempVector1 = drawnLine[theFingerId].localEulerAngles;
						tempVector1.z = theAngle;
						drawnLine[theFingerId].localEulerAngles = tempVector1;
						drawnTip[theFingerId].position = drawnDot[theFingerId].position;
						if(lineRenderer[theFingerId].material.mainTextureOffset.y != -0.172f)
						{
							theAngle = -0.172f;
							
							var tempVector2 = lineRenderer[theFingerId].material.mainTextureOffset;
							tempVector2.y = theAngle;
							lineRenderer[theFingerId].material.mainTextureOffset = tempVector2;
							
							lineAnim[theFingerId].Play("pulse");
						}
					}
				}
				
				// Otherwise, floor targetting
				if(targetCandidate[theFingerId] == null)
				{
					// If on the ground, dragline toward it
					if(Physics.Raycast(tempRay, out tempHit, 100, groundMask))
					{
						// Without an enemy under the finger, the dot falls back to the ground
						// point, so releasing here sends a move order instead of an attack.
						drawnLine[theFingerId].position = leaderCandidate[theFingerId].position;
						drawnDot[theFingerId].position = Vector3.Lerp(drawnDot[theFingerId].position, tempHit.point, Time.deltaTime * 30 * (1 / Time.timeScale));
						
						if(drawnDot[theFingerId].position.z > cieling)
						{
							tempVector = drawnDot[theFingerId].position;
							tempVector.z = cieling;
							drawnDot[theFingerId].position = tempVector;
						}
						
						drawnLine[theFingerId].rotation = Quaternion.FromToRotation(Vector3.forward, drawnDot[theFingerId].position - drawnLine[theFingerId].position);
						float theAngle = 0;
						var tempVector1 = drawnLine[theFingerId].localEulerAngles;
						tempVector1.z = theAngle;
						drawnLine[theFingerId].localEulerAngles = tempVector1;
						drawnTip[theFingerId].position = drawnDot[theFingerId].position;
						if(lineRenderer[theFingerId].material.mainTextureOffset.y != -0.086f)
						{
							theAngle = -0.086f;
							
							var tempVector2 = lineRenderer[theFingerId].material.mainTextureOffset;
							tempVector2.y = theAngle;
							lineRenderer[theFingerId].material.mainTextureOffset = tempVector2;
							
							lineAnim[theFingerId].Play("idle");
						}
					}
				}
			}
			
			
		}
		
		
		
		////////////////////////////////////////////////////////////////
		////////////////////////////////////////////////////////////////
		//	Quits
		for(var i = 0; i < 10; i++)
		{
			//////////////////////////////////////
			//	Action check
			if(touchReleaseCheck[i] == 0 && touchState[i] != 0)
			{
				/////////////////////////
				//	State 1 - Drag
				if(touchState[i] == 1)
				{
					// A tap without a drag. While specials are disabled it only cancels the ally's
					// pending flag; otherwise it makes that ally the leader.
					if(disableSpecials == true)
					{
						// cancel last ally's pending command state
						if(leaderCandidate[i])
						{
							tempAllyScript = leaderCandidate[i].GetComponent("PartyMember") as PartyMember;
							tempAllyScript.commandPending = false;
						}
					}
					else
					{
						audioPool[3].Play();
						
						float delayTime = 0.0f;
						// Picking a different ally deselects the old leader and, outside the
						// tutorial, hides the bar. The 0.08 second delay lets the hide animation
						// run before updateActionBar rebuilds the icons.
						if(leaderScript && leaderCandidate[i] != null && leaderCandidate[i] != leader)
						{
							leaderScript.deselect();
							if(!DB.tutorial)
							{
								actionBarAnimation.Play("hide");
								delayTime = 0.08f;
							}
						}
						else	delayTime = 0.0f;
							
						// Tapping the current leader again skips this block and only re-selects
						// it.
						if(leaderCandidate[i] != null && leaderCandidate[i] != leader)
						{
							leader = leaderCandidate[i];
					
							leaderScript = leader.GetComponent("PartyMember") as PartyMember;
						
							selectionCircle.position = leader.position;
							selectionCircleAnim.Stop();
							selectionCircleAnim.Play("show");
							
							// In the tutorial the action bar stays hidden until step 34.
							if(!DB.tutorial || tutorialState >= 34)
								StartCoroutine(updateActionBar(delayTime));
						}
						
						// Clears the pending flag set at press time, whichever ally ends up as
						// leader.
						if(leaderScript)
						{
							leaderScript.commandPending = false;
							leaderScript.select();
						}
					}
				}
				
				/////////////////////
				//	State 2 &3
				else if(touchState[i] == 2 || touchState[i] == 3)
				{
					if(leaderCandidate[i])
					{
						tempAllyScript = leaderCandidate[i].GetComponent("PartyMember") as PartyMember;
						
						// An ally in AIState 3 ignores the order and only has its pending flag
						// cleared.
						if(tempAllyScript.AIState != 3)
						{
							// A melee ally (AIType 3) releases its slot around the old target
							// before taking any new order, so the enemy can give that slot to
							// someone else.
							if(tempAllyScript.myTargetEnemyScript && tempAllyScript.AIType == 3)
							{
								tempAllyScript.myTargetEnemyScript.purgePosition(tempAllyScript.meleeSlot);
								
								tempAllyScript.myTargetEnemyScript = null;
								tempAllyScript.myTarget = null;
							}
							
							// No target under the dot means a move to the dot's last position.
							if(targetCandidate[i] == null)
							{
								audioPool[2].Play();
								
								tempAllyScript.movementTarget = drawnDot[i].position;
								tempAllyScript.AIState = 1;
								tempAllyScript.commandPending = false;
								
								if(tempAllyScript.midAction)
									tempAllyScript.myAnimation.Play("run");
							}
							else
							{
								// With a target, the ally switches to it. Over an ally,
								// GetComponent finds no EnemyScript, so myTargetEnemyScript is
								// null and no melee slot is requested.
								audioPool[0].Play();
										
								tempAllyScript.myTarget = targetCandidate[i];
								tempAllyScript.myTargetEnemyScript = targetCandidate[i].GetComponent("EnemyScript") as EnemyScript;
								
								if(tempAllyScript.AIType == 3 && tempAllyScript.myTargetEnemyScript)
								{
									// Melee allies ask the enemy for a position, passing whether
									// they prefer its back.
									tempAllyScript.meleeSlot = tempAllyScript.myTargetEnemyScript.requestPosition(tempAllyScript.preferBack, tempAllyScript);
									
									if(tempAllyScript.midAction)
										tempAllyScript.myAnimation.Play("run");
								}
									
								tempAllyScript.commandPending = false;
								
									// AIState 2 with actionTimer 100 is set only when the ally was
									// not already in state 2, so retargeting mid-fight keeps its
									// timer.
									if(tempAllyScript.AIState != 2)
									{
										tempAllyScript.AIState = 2;
										tempAllyScript.actionTimer = 100;
									}
							}
						}
						else
						{
							tempAllyScript.commandPending = false;
						}
						
						// The line plays its hide animation now, and its parent drops back after
						// 0.5 seconds through hideLine.
						lineAnim[i].Play("hide");
						StartCoroutine(hideLine(i));
					}
				}
				
				//	End
				touchState[i] = 0;
			}
		}
		
		// After release, a line that ended on a target keeps its dot on that target while the hide
		// animation plays. targetCandidate is only cleared when the same finger starts a new drag.
		// This chase uses scaled time, unlike the chase during a drag.
		for(var i = 0; i < 10; i++)
		{
			if(touchState[i] == 0 && targetCandidate[i])
			{
				drawnDot[i].position = Vector3.Lerp(drawnDot[i].position, targetCandidate[i].position, Time.deltaTime * 25);
				drawnLine[i].rotation = Quaternion.FromToRotation(Vector3.forward, drawnDot[i].position - drawnLine[i].position);
				float theAngle = 0;
				var tempVector3 = drawnLine[i].localEulerAngles;
				tempVector3.z = theAngle;
				drawnLine[i].localEulerAngles = tempVector3;
				drawnTip[i].position = drawnDot[i].position;
			}
		}
		
		
	}
	
	/// <summary>
	/// Lets the left mouse button act as finger 0 when there are no touches. While held it is
	/// reported like a touch; on the release frame its flag stays 0, so playerControl's second pass
	/// applies the release.
	/// </summary>
	public virtual void mouseControl()
	{
		if((Input.GetMouseButton(0) && totalTouches == 0) ||
		   (Input.GetMouseButtonUp(0) && totalTouches == 0))
		{
			///////////////////////////////////////////
			// Only go thru here if no single touches or multitouches happened this frame
			
			fakeTap = true;
			totalTouches = 1;
			theFingerId = 0;
			
			tapPosition = Input.mousePosition;
			
			if(Input.GetMouseButtonUp(0))
				touchReleaseCheck[0] = 0;
			else
				touchReleaseCheck[0] = 1;
		}
	}
	
	
	
	/// <summary>
	/// Reads one press while paused, from the mouse when there are no touches and otherwise from
	/// the first touch, and raycasts it against the two pause screen buttons.
	/// </summary>
	public virtual void pauseInput()
	{
		if(Input.GetMouseButton(0))
		{
			if(Input.GetMouseButton(0) && Input.touchCount == 0)
			{
				tapPosition = Input.mousePosition;
				touchReleaseCheck[theFingerId] = 1;
			}
			else
			{
				touch = Input.GetTouch(0);
				touchReleaseCheck[theFingerId] = 1;
				tapPosition = touch.position;
			}
			
			tempRay = cameraLens.ScreenPointToRay(tapPosition);
			
			// resume
			if(Physics.Raycast(tempRay, out tempHit, 100, okayMask))
			{
				// Resuming restores the saved time scale and moves the pause screen back to local
				// y 10.
				Time.timeScale = cachedTimeScale;
				paused = false;
				var tempVector = pauseScreen.localPosition;
				tempVector.y = 10;
				pauseScreen.localPosition = tempVector;
			}
			// resume and surrender
			else if(Physics.Raycast(tempRay, out tempHit, 100, cancelMask))
			{
				Time.timeScale = cachedTimeScale;
				paused = false;
				
				var tempVector = pauseScreen.localPosition;
				tempVector.y = 10;
				pauseScreen.localPosition = tempVector;
				
				// Surrender resumes time, disables input and tells every ally to flee. Setting
				// flee to 0 starts the Update countdown that fades to black and loads scene 3.
				disableInput = true;
				for(var i = 0; i < playerScripts.Length; i++)
				{
					if(playerScripts[i])
						playerScripts[i].flee = true;
				}
				flee = 0;
			}
		}
	}
	
	/// <summary>
	/// Ticks each party member and pooled enemy once per frame. Enemy pools are filled from index 0
	/// without gaps, so the first empty entry ends the enemy loop by moving i past the end.
	/// </summary>
	public virtual void remoteUpdates()
	{
		for(var i = 0; i < playerScripts.Length; i++)
		{
			if(playerScripts[i])
				playerScripts[i].remoteUpdate();
		}
		for(var i = 0; i < enemyScripts.Length; i++)
		{
			if(enemyScripts[i])
				enemyScripts[i].remoteUpdate();
			else	i = enemyScripts.Length;
		}
	}
	
	
	/// <summary>
	/// Keeps the selection circle on the leader and drives the cooldown shades, background dimming
	/// and button blinking.
	/// </summary>
	public virtual void interfaceAnimation()
	{
		Vector3 tempVector;
		
		if(leader)
			selectionCircle.position = leader.position;
			
		// The shade offset is the remaining fraction of cooldown times -0.392: 3 of 10 seconds
		// left gives -0.1176, and a ready ability gives 0. freezeUI skips this while
		// updateActionBar waits to rebuild the bar.
		if(leaderScript && !freezeUI)
		{
			var tempFloat1 = (leaderScript.remainingCooldowns[0] / leaderScript.cooldowns[0]) * -0.392f;
			var tempVector31 = shades[0].localPosition;
			tempVector31.y = tempFloat1;
			shades[0].localPosition = tempVector31;
			
			var tempFloat2 = (leaderScript.remainingCooldowns[1] / leaderScript.cooldowns[1]) * -0.392f;
			var tempVector32 = shades[1].localPosition;
			tempVector32.y = tempFloat2;
			shades[1].localPosition = tempVector32;
			
			var tempFloat3 = (leaderScript.remainingCooldowns[2] / leaderScript.cooldowns[2]) * -0.392f;
			var tempVector33 = shades[2].localPosition;
			tempVector33.y = tempFloat3;
			shades[2].localPosition = tempVector33;
		}
		
		// Eases the background 18 * deltaTime of the way per frame toward grey or white, scaled
		// back to real time. It is skipped at time scale 0 to avoid dividing by zero.
		if(dimBackground && Time.timeScale != 0)
			backgroundRenderer.material.color = Color.Lerp(backgroundRenderer.material.color, new Color(0.35f, 0.35f, 0.35f), Time.deltaTime * 18 * (1 / Time.timeScale));
		else if(!dimBackground && Time.timeScale != 0)
			backgroundRenderer.material.color = Color.Lerp(backgroundRenderer.material.color, new Color(1, 1, 1), Time.deltaTime * 18 * (1 / Time.timeScale));
			
		
					
		// Button flasher
		for(var i = 0; i < 3; i++)
		{
			// A flagged flasher first moves under its button at that button's origin, then toggles
			// its local y between 0 and 5 each time the shared delay runs out. With baseFlashDelay
			// 0.1, it switches on or off every 0.1 seconds.
			if(flashIcon[i])
			{
				if(flashers[i].parent == actionBar)
				{
					if(i == 0)			flashers[i].parent = actionButton1;
					else if(i == 1)		flashers[i].parent = actionButton2;
					else if(i == 2)		flashers[i].parent = actionButton3;
					
					flashers[i].localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					flashers[i].localScale = new Vector3(1, 1, 1);
					flashDelay = baseFlashDelay;
				}
				else if(flashers[i].localPosition.y == 0 && flashDelay <= 0)
				{
					flashDelay = baseFlashDelay;
					tempVector = flashers[i].localPosition;
					tempVector.y = 5;
					flashers[i].localPosition = tempVector;
				}
				else if(flashers[i].localPosition.y == 5 && flashDelay <= 0)
				{
					flashDelay = baseFlashDelay;
					tempVector = flashers[i].localPosition;
					tempVector.y = 0;
					flashers[i].localPosition = tempVector;
				}
				
				else
				{
					flashDelay -= Time.deltaTime;
				}
			}
			else if(flashers[i].parent != actionBar)
			{
				// A cleared flag returns the flasher to actionBar and parks it at world y 10.
				flashers[i].parent = actionBar;
				tempVector = flashers[i].position;
				tempVector.y = 10;
				flashers[i].position = tempVector;
			}
		}
    }	
	
	
	
	/// <summary>
	/// Only the two landscape readings change the screen; portrait, face-up and unknown readings
	/// leave the last landscape orientation in place.
	/// </summary>
	public virtual void orientScreen()
	{
		if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			Screen.orientation = ScreenOrientation.LandscapeRight;
		else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
			Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
	
	
	/// <summary>
	/// Half a second after a release, puts the finger's line group back at z 10. It skips this if
	/// that finger has started a new drag (state 2 or 3) in the meantime, since that drag needs the
	/// line raised.
	/// </summary>
	public virtual IEnumerator hideLine(int whichLine)
	{
		yield return new WaitForSeconds(0.5f);
		
		if(touchState[whichLine] < 2)
		{
			var tempVector = drawnDot[whichLine].parent.position;
			tempVector.z = 10;
			drawnDot[whichLine].parent.position = tempVector;
		}
	}
	
	
	/// <summary>
	/// Remembers the music position when the app is suspended and resumes from it afterwards,
	/// unless the level is finished or music is turned off. Play is called first, then the saved
	/// time is set.
	/// </summary>
	public virtual void OnApplicationPause (bool tempBool)
	{
		if(tempBool)
			musicTime = BGMusic.time;
		else if(BGMusic.clip != null && !levelComplete && DB.musicEnabled)
		{
			BGMusic.Play();
			BGMusic.time = musicTime;
		}
	}
	
	/// <summary>
	/// Rebuilds the three action buttons for the current leader after timeDelay seconds.
	/// </summary>
	public virtual IEnumerator updateActionBar(float timeDelay)
	{
		Vector3 tempVector;
		
		// freezeUI stops the shade updates during the wait, when leaderScript may already point at
		// the new leader.
		freezeUI = true;
		yield return new WaitForSeconds(timeDelay);
		
		// Any blinking stops before the bar is rebuilt.
		flashIcon[0] = false;
		flashIcon[1] = false;
		flashIcon[2] = false;
		
		freezeUI = false;
		
		if(leaderScript)
		{
			actionBarAnimation.Play("show");
			// Icons left over from the previous leader go back under actionBar at local y 1.
			if(currentIcons[0] != null)
			{
				currentIcons[0].parent = actionBar;
				tempVector = currentIcons[0].localPosition;
				tempVector.y = 1;
				currentIcons[0].localPosition = tempVector;
			}
			if(currentIcons[1] != null)
			{
				currentIcons[1].parent = actionBar;
				tempVector = currentIcons[1].localPosition;
				tempVector.y = 1;
				currentIcons[1].localPosition = tempVector;
			}
			if(currentIcons[2] != null)
			{
				currentIcons[2].parent = actionBar;
				tempVector = currentIcons[2].localPosition;
				tempVector.y = 1;
				currentIcons[2].localPosition = tempVector;
			}
			
			// Button 1 always shows the class's first icon; class 3 uses index (3 - 1) * 5 = 10.
			classIcons[(leaderScript.characterClass - 1) * 5].parent = actionButton1;
			classIcons[(leaderScript.characterClass - 1) * 5].localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			classIcons[(leaderScript.characterClass - 1) * 5].localScale = new Vector3(1, 1, 1);
			currentIcons[0] = classIcons[(leaderScript.characterClass - 1) * 5];
		
			// Buttons 2 and 3 show the icon at the class block plus the ability number minus 1, so
			// class 3 with ability 2 uses index 11. A button with no ability is moved up to local
			// y 1, and one with an ability back to 0.
			if(leaderScript.abilities[1] != 0)
			{
				classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[1] - 1].parent = actionButton2;
				classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[1] - 1].localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[1] - 1].localScale = new Vector3(1, 1, 1);
				currentIcons[1] = classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[1] - 1];
				
				var tempVector34 = actionButton2.localPosition;
				tempVector34.y = 0.0f;
				actionButton2.localPosition = tempVector34;
			}
			else
			{
				tempVector = actionButton2.localPosition;
				tempVector.y = 1;
				actionButton2.localPosition = tempVector;
			}
				
				
			if(leaderScript.abilities[2] != 0)
			{
				classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[2] - 1].parent = actionButton3;
				classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[2] - 1].localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[2] - 1].localScale = new Vector3(1, 1, 1);
				currentIcons[2] = classIcons[((leaderScript.characterClass - 1) * 5) + leaderScript.abilities[2] - 1];
				
				var tempVector35 = actionButton3.localPosition;
				tempVector35.y = 0.0f;
				actionButton3.localPosition = tempVector35;
			}
			else
			{
				tempVector = actionButton3.localPosition;
				tempVector.y = 1;
				actionButton3.localPosition = tempVector;
			}
		}
	}
	
	/// <summary>
	/// Drops the leader at once, moving the selection circle to x 10 and hiding the bar. After 0.08
	/// seconds it returns the old icons to actionBar, unless a new leader was picked during the
	/// wait.
	/// </summary>
	public virtual IEnumerator disableActionBar()
	{
		Vector3 tempVector = selectionCircle.position;
		tempVector.x = 10;
		selectionCircle.position = tempVector;
		leader = null;
		leaderScript = null;
	
		actionBarAnimation.Play("hide");
		yield return new WaitForSeconds(0.08f);
		
		if(leader == null)
		{
			if(currentIcons[0] != null)
			{
				currentIcons[0].parent = actionBar;
				tempVector = currentIcons[0].localPosition;
				tempVector.y = 1;
				currentIcons[0].localPosition = tempVector;
			}
			if(currentIcons[1] != null)
			{
				currentIcons[1].parent = actionBar;
				tempVector = currentIcons[1].localPosition;
				tempVector.y = 1;
				currentIcons[1].localPosition = tempVector;
			}
			if(currentIcons[2] != null)
			{
				currentIcons[2].parent = actionBar;
				tempVector = currentIcons[2].localPosition;
				tempVector.y = 1;
				currentIcons[2].localPosition = tempVector;
			}
		}
	
	}
	
	
	/// <summary>
	/// Fades the full-screen fader by one alpha unit per second. Status 1 fades it away and then
	/// disables it. Status 2 darkens it only while it is enabled, so callers enable it when they
	/// set status 2, and the victory music fades alongside.
	/// </summary>
	public virtual void fade()
	{
		if(fadeStatus == 1)
		{
			if(fader.material.color.a > 0 && fader.enabled == true)
			{
				var tempFloat = fader.material.color.a - Time.deltaTime;
				var tempColor = fader.material.color;
				tempColor.a = tempFloat;
				fader.material.color = tempColor;
			}
			else if(fader.material.color.a <= 0  && fader.enabled == true)
			{
				fader.enabled = false;
			}
		}
		
		if(fadeStatus == 2)
		{
			if(fader.material.color.a < 1  && fader.enabled == true)
			{
				var tempFloat = fader.material.color.a + Time.deltaTime;
				var tempColor = fader.material.color;
				tempColor.a = tempFloat;
				fader.material.color = tempColor;
				
				if(victoryMusic.isPlaying)
					victoryMusic.volume -= Time.deltaTime;
			}
		}
	}
	

	/// <summary>
	/// Walks each party member to its start spot by setting a movement target and AIState 1. Slot 0
	/// is used without a null check, so the party must have a first member; the other slots are
	/// optional.
	/// </summary>
	public virtual void partyEntrance()
	{
		playerScripts[0].movementTarget = new Vector3(-0.09960449f, 0.0f, 0.597781f);
		playerScripts[0].AIState = 1;
		
		if(playerScripts[1])
		{
			playerScripts[1].movementTarget = new Vector3(-0.8724099f, 0.0f, -0.3016495f);
			playerScripts[1].AIState = 1;
		}
		
		if(playerScripts[2])
		{
			playerScripts[2].movementTarget = new Vector3(-1.415554f, 0.0f, 1.110444f);
			playerScripts[2].AIState = 1;
		}
		
		if(playerScripts[3])
		{
			playerScripts[3].movementTarget = new Vector3(-2.226263f, 0.0f, 0.1269354f);
			playerScripts[3].AIState = 1;
		}
	}
	
	/// <summary>
	/// Instantiates six copies of each enemy type in order. With enemySet "goblin" and
	/// totalEnemyTypes 2, it loads Enemies/goblin1 into indices 0-5 and Enemies/goblin2 into 6-11,
	/// so enemyScripts needs at least six entries per type.
	/// </summary>
	public virtual void populateEnemyPools()
	{
		var enemyCounter = 0;
		GameObject tempGameObject = null;
		string nextLevelString = null;
		
		for(var i = 1; i <= totalEnemyTypes; i++)
		{
			nextLevelString = "Enemies/" + enemySet + i;

			for(var j = 0; j < 6; j++)
			{
				tempGameObject = Instantiate(Resources.Load(nextLevelString)) as GameObject;
				enemyScripts[enemyCounter] = tempGameObject.GetComponent("EnemyScript") as EnemyScript;
				enemyCounter++;
			}
			
		}
	}
	
	
	/// <summary>
	/// Runs the wave schedule once spawnDelay reaches 0, choosing between ending the level,
	/// advancing the wave and spawning one enemy.
	/// </summary>
	public virtual void enemySpawn()
	{
			if(spawnDelay <= 0)
			{
				///// Progress to next wave
				if(currentWave >= DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves.Length)
				{
					// When every wave is used up, the victory sequence starts once; levelComplete
					// guards against repeats. Arena waves never run out, because currentWave is
					// always drawn within range there.
					if(!levelComplete)
						StartCoroutine(levelCompleteSequence());
				}
				// Used all units from current wave, and none are visible - progress to next wave
				else if(wavePosition >= DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].enemies.Length
					&& activeEnemies == 0)
				{
				
					// Arenas draw any wave, including the same one again, and level up enemies
					// once kills pass enemyTier * 10: at tier 1 the eleventh kill counts, and at
					// tier 2 the twenty-first.
					if(arenaMode)
					{
						currentWave = Random.Range(0, DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves.Length);
						
						if(totalKills > enemyTier * 10)
							levelUpEnemies();
					}
					else
						currentWave++;
					
					wavePosition = 0;
					
					
					// Past the last wave nothing is loaded. spawnDelay stays at or below 0, so the
					// next frame reaches the completion check above.
					if(currentWave < DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves.Length)
					{
						spawnDelay = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].initialDelay;
						maxEnemies = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].maxEnemies;
						spawnCooldown = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].spawnDelay;
					}
				}
				/// Spawn a new enemy
				else if(activeEnemies < maxEnemies && wavePosition < DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].enemies.Length)
				{	
					// Wave entries hold enemy types numbered from 1; this turns the type into the
					// first pool index of that type, so type 2 gives offset 6.
					var enemyOffset = (DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].waves[currentWave].enemies[wavePosition] - 1) * 6;		
					for(var i = 0; i < 6; i++)
					{
						// A copy parked at x 10 counts as free. The first free copy spawns, the
						// delay reloads, and i = 10 ends the loop. If all six copies are busy,
						// nothing spawns and the next frame tries again, since spawnDelay stays at
						// or below 0.
						if(enemyScripts[enemyOffset + i].myTransform.position.x == 10)
						{
							enemyScripts[enemyOffset + i].spawn();
							activeEnemies++;
							
							spawnDelay = spawnCooldown;
							
							wavePosition++;
							i = 10;
						}
					}
					
				}
			}
			else if(spawnDelay > 0 && activeEnemies < maxEnemies)
				spawnDelay -= Time.deltaTime;
	}
	
	
	/// <summary>
	/// Keyboard shortcuts: a slows time to 0.2 and s restores 1; w and e set and clear the first
	/// button's blink; q shakes the camera; keys 1 to 3 fire the leader's specials like the action
	/// bar buttons.
	/// </summary>
	public virtual void debugTools()
	{	
		// update timescale
		if(Input.GetKey ("a"))
			Time.timeScale = 0.2f;
		else if(Input.GetKey ("s"))
			Time.timeScale = 1;
		
		if(Input.GetKey ("w")){
			flashIcon[0] = true;
		}
		else if(Input.GetKey ("e"))
		{
			flashIcon[0] = false;
		}
		
		// shake screen
		if(Input.GetKey ("q"))
			cameraShaker.Play("shake");
					
		// trigger specials of the selected ally
		if(leader != null && !disableSpecials)
		{
			if(Input.GetKeyDown ("1"))
			{
				StartCoroutine(specialMove(0));
				actionBarAnimation.Play("tap1");
			}
			else if(Input.GetKeyDown ("2"))
			{
				StartCoroutine(specialMove(1));
				actionBarAnimation.Play("tap2");
			}
			else if(Input.GetKeyDown ("3"))
			{
				StartCoroutine(specialMove(2));
				actionBarAnimation.Play("tap3");
			}
		}
	}
	
	
	/// <summary>
	/// Plays a special for the leader across two waits measured in scaled time.
	/// </summary>
	public virtual IEnumerator specialMove(int whichSpecial)
	{
		// if selected
		if(leaderScript && leaderScript.abilities[whichSpecial] != 0 && leaderScript.remainingCooldowns[whichSpecial] <= 0 && leaderScript.health > 0)
		{
			// The ability must exist, be off cooldown, and the leader must be alive. The leader is
			// locked, made invincible and given 20 brownie points toward the XP ranking. Specials
			// are then disabled, which also means ally taps during the wait only cancel, so
			// leaderScript keeps referring to the same ally unless something else clears it.
			audioPool[3].Play();
			
			leaderScript.commandPending = true;
			leaderScript.invincible = true;
			leaderScript.browniePoints += 20;
			
			flashIcon[0] = false;
			flashIcon[1] = false;
			flashIcon[2] = false;
			
			flashIcon[whichSpecial] = true;
			
			disableSpecials = true;
			yield return new WaitForSeconds(0.08f);
		
			// The power-up runs only if a leader is still set after 0.08 seconds.
			if(leaderScript)
			{
				flashIcon[whichSpecial] = false;
				
				dimBackground = true;
				
				cameraShaker.Play("powerUpShake");
				audioPool[5].Play();
				
				powerUpEffect.position = leader.position;
				powerUpAnimation.Stop();
				powerUpAnimation.Play("effect");
				
				// AIState 5 holds the leader in its power-up state. Next, Random.Range(0, 100)
				// gives 0 to 99, and a value at or below noCooldownChance leaves only 0.2 seconds
				// of cooldown; a chance of 10 passes on 11 of the 100 values.
				leaderScript.AIState = 5;
				
				// Capstone random cooldown
				if(leaderScript.noCooldownChance > 0 && Random.Range(0, 100) <= leaderScript.noCooldownChance)
					leaderScript.remainingCooldowns[whichSpecial] = 0.2f;
				else
					leaderScript.remainingCooldowns[whichSpecial] = leaderScript.cooldowns[whichSpecial];
					
				leaderScript.myAnimation.Stop("hitReact");
				leaderScript.myAnimation.Play("powerUp");
								
				// Time slows to a tenth, so the 0.052 second wait below lasts about 0.52 real
				// seconds. The power-up animations set to speed 10 in Awake play at near normal
				// pace meanwhile.
				Time.timeScale = 0.1f;
				
				leaderScript.colorSpeed = 4;
				leaderScript.activateColors();
				
				// A tint above 1 brightens the leader's material during the pause.
				leaderScript.myRenderer.material.color = new Color(1.3f, 1.3f, 1.3f);
										
				yield return new WaitForSeconds(0.052f);
				
				// The effect is parked at x 20 and normal time is restored. performSpecial is
				// started on the leader's own component, so it runs on that component rather than
				// inside this coroutine.
				if(leaderScript)	
				{
					var tempVector = powerUpEffect.position;
					tempVector.x = 20;
					powerUpEffect.position = tempVector;
					disableSpecials = false;
					Time.timeScale = 1;
					dimBackground = false;
					leaderScript.commandPending = false;
					leaderScript.invincible = false;
					
					leaderScript.StartCoroutine(leaderScript.performSpecial(whichSpecial));
					
				}
				else	// if leader died
				{
					// Without a leader, only the effect, the time scale and the background are
					// restored.
					var tempVector = powerUpEffect.position;
					tempVector.x = 20;
					powerUpEffect.position = tempVector;
					
					Time.timeScale = 1;
					dimBackground = false;
				}
			}
		}
	}
	/// <summary>
	/// Runs the tutorial as numbered steps held in tutorialState. The first chain checks steps that
	/// wait on play, such as an ally reaching an arrow or the dummy dying; the later chain advances
	/// dialog steps one per fresh press. Dialog steps raise the window to local y 5.84, pick the
	/// speaker icon and print the next line; play steps drop it to y 2 and enable input. Allies the
	/// player must not use get commandPending, which blocks selecting them in playerControl.
	/// </summary>
	public virtual void tutorialDriver()
	{	
		Vector3 tempVector;
		
		// The q key jumps straight to step 46, the last dialog before the exit.
		if(Input.GetKeyDown("q"))
			tutorialState = 46;
		
		///////////////////////////////////////////////////////////////
		//	Check number of touches
		///////////////////////////////////////////////////////////////
		tutorialTouchCount = Mathf.Clamp(Input.touchCount, 0, 5);
		
		// Step 1 ends when the first ally's entrance walk brings it to x -0.5 or beyond.
		if(tutorialState == 1 && playerScripts[0].myTransform.position.x >= -0.5f)
		{
			tutorialState = 2;
			
			audioPool[0].Play();
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = true;
			shepherdIcon.enabled = false;
			tutorialText.Printout(tutorialStrings[0]);
		}
		else if(tutorialState == 7 && Vector3.Distance(playerScripts[0].myTransform.position, tutorialArrow.position) < 0.7f && !playerScripts[0].commandPending)
		{
			// Step 7 ends when the first ally is within 0.7 of the arrow and its command has
			// finished; the arrow is then hidden at y -20.
			tutorialState = 8;
			
			audioPool[3].Play();
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = true;
			shepherdIcon.enabled = false;
			tutorialText.Printout(tutorialStrings[5]);
			
			tempVector = tutorialArrow.position;
			tempVector.y = -20;
			tutorialArrow.position = tempVector;
			
			disableInput = true;
		}
		else if(tutorialState == 11)
		{
			// Step 11 has two arrows with two stops each. When either ally comes within 0.7 of an
			// arrow at its first spot, that arrow moves to its second spot; an arrow already at
			// its second spot hides at y -20. The spots are compared against the values set at
			// step 10.
			if(Vector3.Distance(playerScripts[0].myTransform.position, tutorialArrow.position) < 0.7f ||
				Vector3.Distance(playerScripts[1].myTransform.position, tutorialArrow.position) < 0.7f)
			{
				if(tutorialArrow.position == new Vector3(2.0f, 0, -2.0f))
				{
					audioPool[3].Play();
					
					tutorialArrow.position = new Vector3(0, 0, 1.3f);
				}
				else
				{
					audioPool[3].Play();
					
					tempVector = tutorialArrow.position;
					tempVector.y = -20;
					tutorialArrow.position = tempVector;
				}
			}
			
			if(Vector3.Distance(playerScripts[0].myTransform.position, tutorialArrow2.position) < 0.7f ||
				Vector3.Distance(playerScripts[1].myTransform.position, tutorialArrow2.position) < 0.7f)
			{
				if(tutorialArrow2.position == new Vector3(-2.5f, 0, 3.0f))
				{
					audioPool[3].Play();
					
					tutorialArrow2.position = new Vector3(-1.3f, 0, 0.5f);
				}
				else
				{
					audioPool[3].Play();
					
					tempVector = tutorialArrow2.position;
					tempVector.y = -20;
					tutorialArrow2.position = tempVector;
				}
			}
			
			// Step 11 ends when both arrows are hidden and neither ally still has a pending
			// command.
			if(tutorialArrow2.position.y == -20)
			{
				if(tutorialArrow.position.y == -20 && !playerScripts[0].commandPending && !playerScripts[1].commandPending)
				{
					tutorialState = 12;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[8]);
					
					disableInput = true;
				}
			}
		}
		else if(tutorialState == 14 && tutorialDummy.health <= 0 && !playerScripts[0].commandPending)
		{
			// Step 14 ends once the dummy has no health left and the first ally is free.
			tutorialState = 15;
			
			audioPool[3].Play();
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = true;
			shepherdIcon.enabled = false;
			tutorialText.Printout(tutorialStrings[10]);
			
			disableInput = true;
		}
		else if(tutorialState == 19 && leaderScript == playerScripts[0])
		{
			// Step 19 ends as soon as the first ally becomes leader: the hand hides, and both
			// input and specials lock again.
			tempVector = tutorialHand.position;
			tempVector.y = -20;
			tutorialHand.position = tempVector;
			tutorialHandScript.handState = 0;
			
			tutorialState = 20;
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = true;
			shepherdIcon.enabled = false;
			tutorialText.Printout(tutorialStrings[14]);
			
			disableInput = true;
			disableSpecials = true;
		}
		else if(tutorialState == 22 && playerScripts[0].health >= playerScripts[0].maxHealth && !playerScripts[1].commandPending)
		{
			// Step 22 waits for the second ally to heal the first back to full from the damage
			// dealt in Awake.
			tutorialState = 23;
			
			audioPool[3].Play();
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = false;
			shepherdIcon.enabled = true;
			tutorialText.Printout(tutorialStrings[16]);
			
			disableInput = true;
			disableSpecials = true;
		}

		else if(tutorialState == 28 && playerScripts[1].health < playerScripts[1].maxHealth)
		{
			// Step 28 ends when the pooled enemy at index 7 has hurt the second ally. That enemy's
			// AIState is set to -2 while the dialog runs, and step 30 sets it back to 0.
			enemyScripts[7].AIState = -2;
			tutorialState = 29;
			
			audioPool[0].Play();
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = true;
			shepherdIcon.enabled = false;
			tutorialText.Printout(tutorialStrings[21]);
		}
		else if(tutorialState == 31 && enemyScripts[7].health <= 0 && !playerScripts[0].commandPending)
		{
			// Step 31 ends when that enemy dies.
			tutorialState = 32;
			
			audioPool[3].Play();
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = false;
			shepherdIcon.enabled = true;
			tutorialText.Printout(tutorialStrings[23]);
			
			disableInput = true;
			disableSpecials = true;
		}
		
		else if(tutorialState == 37 && leaderScript == playerScripts[1])
		{
			// Step 37 ends once the second ally is selected as leader.
			tempVector = tutorialHand.position;
			tempVector.y = -20;
			tutorialHand.position = tempVector;
			tutorialHandScript.handState = 0;
			
			tutorialState = 38;
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = true;
			shepherdIcon.enabled = false;
			tutorialText.Printout(tutorialStrings[28]);
			

			disableInput = true;
			disableSpecials = true;
		}
		else if(tutorialState == 41)
		{
			// Step 41 hides the hand and, if the second ally has a target, drops that target and
			// returns the ally to AIState 0 before the next dialog.
			tempVector = tutorialHand.position;
			tempVector.y = -20;
			tutorialHand.position = tempVector;
			tutorialHandScript.handState = 0;
			
			if(playerScripts[1].myTarget)
			{
				playerScripts[1].myTarget = null;
				playerScripts[1].AIState = 0;
			}
			
			tutorialState = 42;
			
			tempVector = tutorialWindow.localPosition;
			tempVector.y = 5.84f;
			tutorialWindow.localPosition = tempVector;
			
			lucilleIcon.enabled = true;
			shepherdIcon.enabled = false;
			tutorialText.Printout(tutorialStrings[30]);
			

			disableInput = true;
			disableSpecials = true;
		}
		
		
		/// Resets
		if(tutorialState == 31 && playerScripts[1].health < 200)
			playerScripts[1].wardChance = 101;
			
		// During step 31, this check and the one above raise wardChance to 101 for any ally below
		// 200 health.
		if(tutorialState == 31 && playerScripts[0].health < 200)
			playerScripts[0].wardChance = 101;
			
		// The hand demo hides as soon as the shown order has been given: a move at step 7, or a
		// target at steps 14, 22 and 31.
		if(tutorialState == 7 && playerScripts[0].AIState == 1)
		{
			tempVector = tutorialHand.position;
			tempVector.y = -20;
			tutorialHand.position = tempVector;
			tutorialHandScript.handState = 0;
		}
		else if(tutorialState == 14 && playerScripts[0].myTarget)
		{
			tempVector = tutorialHand.position;
			tempVector.y = -20;
			tutorialHand.position = tempVector;
			tutorialHandScript.handState = 0;
		}
		else if(tutorialState == 22 && playerScripts[1].myTarget)
		{
			tempVector = tutorialHand.position;
			tempVector.y = -20;
			tutorialHand.position = tempVector;
			tutorialHandScript.handState = 0;
		}
		else if(tutorialState == 31 && playerScripts[0].myTarget)
		{
			tempVector = tutorialHand.position;
			tempVector.y = -20;
			tutorialHand.position = tempVector;
			tutorialHandScript.handState = 0;
		}
		
		
	
		
		///////////////////////////////////////////////////////////////
		//	Quits
		///////////////////////////////////////////////////////////////
		tutorialReleaseCheck = 0;
		
		// Tutorial input reads only one finger or the mouse. tutorialReleaseCheck is reset each
		// frame and set to 1 by any held press.
		fakeTap = false;
		////////////////////////////////////////////////////////////////////////////////
		if((Input.GetMouseButton(0) && tutorialTouchCount == 0) ||
		   (Input.GetMouseButtonUp(0) && tutorialTouchCount == 0))
		{
			///////////////////////////////////////////
			// Only go thru here if no single touches or multitouches happened this frame
			
			fakeTap = true;
			tutorialTouchCount = 1;
			
			if(Input.GetMouseButtonUp(0))
				tutorialReleaseCheck = 0;
			else
				tutorialReleaseCheck = 1;
		}
		//////////////////////////////////////////////////////////////////////
		
		if(tutorialTouchCount != 0)
		{
			// Reads the first touch only to mark it as held; its position is not used.
			if(!fakeTap)
			{
				touch = Input.GetTouch(0);
				tutorialReleaseCheck = 1;
			}
			
			// Only a fresh press advances a step; the latch stays at -1 until every press is
			// released.
			if(tutorialTouchState == 0)
			{
				tutorialTouchState = -1;
				
				// Steps 2 to 5 are dialog lines, with each press printing the next one. Step 5
				// also places the arrow at (2, 0, 2) and starts the hand demo from the first ally
				// to it.
				if(tutorialState == 2)
				{
					tutorialState = 3;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[1]);
				}
				else if(tutorialState == 3)
				{
					tutorialState = 4;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = false;
					shepherdIcon.enabled = true;
					tutorialText.Printout(tutorialStrings[2]);
				}
				else if(tutorialState == 4)
				{
					tutorialState = 5;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[3]);
				}
				else if(tutorialState == 5)
				{
					tutorialState = 6;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[4]);
					
					tutorialArrow.position = new Vector3(2.0f, 0, 2.0f);
					tutorialHand.position = playerScripts[0].myTransform.position;
					tutorialHandScript.endPosition = tutorialArrow.position;
					tutorialHandScript.startPosition = playerScripts[0].myTransform.position;
					tutorialHandScript.handState = 0;
					
					tutorialHandScript.snapTarget = playerScripts[0].myTransform;
				}
				else if(tutorialState == 6)
				{
					// Step 6 closes the window and enables input, locking the second ally so only
					// the first can be moved.
					tutorialState = 7;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					// Enable Input
					disableInput = false;
					
					playerScripts[1].commandPending = true;
				}
				else if(tutorialState == 8)
				{
					tutorialState = 9;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[6]);
				}
				else if(tutorialState == 9)
				{
					tutorialState = 10;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[7]);
				}
				else if(tutorialState == 10)
				{
					// Step 10 sets both arrows to their first spots and frees the second ally, so
					// each ally can head for a different arrow.
					tutorialState = 11;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					tutorialArrow.position = new Vector3(2.0f, 0, -2.0f);
					tutorialArrow2.position = new Vector3(-2.5f, 0, 3.0f);
					
					// Enable Input
					disableInput = false;
					
					playerScripts[1].commandPending = false;
					
				}
				else if(tutorialState == 12)
				{
					// Step 12 brings the dummy onto the field and places it at enemyScripts[0],
					// replacing the first pooled enemy so remoteUpdates ticks it. The hand demos a
					// drag from the first ally to the dummy.
					tutorialState = 13;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[9]);
					
					tutorialDummy.initialize();
					tutorialDummy.myTransform.position = new Vector3(1.75f, 0, 0.8f);
					tutorialDummy.myAnimation.Play("spawn");
					enemyScripts[0] = tutorialDummy;
					
					tutorialHand.position = playerScripts[0].myTransform.position;
					tutorialHandScript.endPosition = tutorialDummy.myTransform.position;
					tutorialHandScript.startPosition = playerScripts[0].myTransform.position;
					tutorialHandScript.handState = 0;
					tutorialHandScript.snapTarget = playerScripts[0].myTransform;
				}
				else if(tutorialState == 13)
				{
					tutorialState = 14;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					// Enable Input
					disableInput = false;
					
					// Only the first ally may attack the dummy.
					playerScripts[1].commandPending = true;
				}
				else if(tutorialState == 15)
				{
					tutorialState = 16;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[11]);
					
					
					// Step 15 turns the second ally toward the first by the sign of its x scale
					// and redraws its health bar, but only when it is not already facing that way.
					// Steps 16 and 44 turn the first ally toward the second, and step 45 repeats
					// this one.
					if(playerScripts[0].myTransform.position.x < playerScripts[1].myTransform.position.x && playerScripts[1].myTransform.localScale.x != -1)
					{
						tempVector = playerScripts[1].myTransform.localScale;
						tempVector.x = -1;
						playerScripts[1].myTransform.localScale = tempVector;
						playerScripts[1].updateHealthBar(1);
					}
					else if(playerScripts[0].myTransform.position.x > playerScripts[1].myTransform.position.x && playerScripts[1].myTransform.localScale.x != 1)
					{
						tempVector = playerScripts[1].myTransform.localScale;
						tempVector.x = 1;
						playerScripts[1].myTransform.localScale = tempVector;
						playerScripts[1].updateHealthBar(1);
					}
				}
				else if(tutorialState == 16)
				{
					tutorialState = 17;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = false;
					shepherdIcon.enabled = true;
					
					if(playerScripts[1].myTransform.position.x < playerScripts[0].myTransform.position.x && playerScripts[0].myTransform.localScale.x != -1)
					{
						tempVector = playerScripts[0].myTransform.localScale;
						tempVector.x = -1;
						playerScripts[0].myTransform.localScale = tempVector;
						playerScripts[0].updateHealthBar(1);
					}
					else if(playerScripts[1].myTransform.position.x > playerScripts[0].myTransform.position.x && playerScripts[0].myTransform.localScale.x != 1)
					{
						tempVector = playerScripts[0].myTransform.localScale;
						tempVector.x = 1;
						playerScripts[0].myTransform.localScale = tempVector;
						playerScripts[0].updateHealthBar(1);
					}
					
					tutorialText.Printout(tutorialStrings[12]);
				}
				else if(tutorialState == 17)
				{
					tutorialState = 18;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[13]);
					
					tutorialHand.position = playerScripts[0].myTransform.position;
					// Sets handState -1 with the first ally as snap target and no start or end
					// position, unlike the drag demos.
					tutorialHandScript.handState = -1;
					tutorialHandScript.snapTarget = playerScripts[0].myTransform;
				}
				else if(tutorialState == 18)
				{
					tutorialState = 19;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					// Enable Input
					disableInput = false;
					// Specials are enabled together with input, so the tap at step 19 selects the
					// ally instead of cancelling; the bar itself stays hidden until step 34.
					disableSpecials = false;
					
					playerScripts[1].commandPending = true;
				}
				else if(tutorialState == 20)
				{
					tutorialState = 21;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[15]);
					
					// Step 20 demos a drag from the second ally to the first. dragType 2 makes the
					// second ally's drags follow allies, so the player can aim it at the first.
					tutorialHand.position = playerScripts[1].myTransform.position;
					tutorialHandScript.endPosition = playerScripts[0].myTransform.position;
					tutorialHandScript.startPosition = playerScripts[1].myTransform.position;
					tutorialHandScript.handState = 0;
					tutorialHandScript.snapTarget = playerScripts[1].myTransform;
					
					playerScripts[1].dragType = 2;
				}
				else if(tutorialState == 21)
				{
					tutorialState = 22;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					// Enable Input
					disableInput = false;
					
					// Now only the second ally is free to command.
					playerScripts[1].commandPending = false;
					playerScripts[0].commandPending = true;
				}
				else if(tutorialState == 23)
				{
					tutorialState = 24;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[17]);
				}
				
				
				else if(tutorialState == 24)
				{
					// Step 24 stops the second ally, clearing its target and AIState.
					playerScripts[1].myAnimation.CrossFade("idle", 0.15f);
					playerScripts[1].AIState = 0;
					playerScripts[1].myTarget = null;
					
					tutorialState = 25;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[18]);
				}
				else if(tutorialState == 25)
				{
					tutorialState = 26;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = false;
					shepherdIcon.enabled = true;
					tutorialText.Printout(tutorialStrings[19]);
				}
				else if(tutorialState == 26)
				{
					tutorialState = 27;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[20]);
				}
				else if(tutorialState == 27)
				{
					tutorialState = 28;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					tempVector = tutorialHand.position;
					tempVector.y = -20;
					tutorialHand.position = tempVector;
					tutorialHandScript.handState = 0;
					
					// Step 27 spawns pooled enemy 7 at (0, 0, -1) with power 115 and aims it at
					// the second ally. Any old melee slot is released first, a slot on the second
					// ally is requested, and the first ally's power is set to 90.
					enemyScripts[7].spawn();
					enemyScripts[7].power = 115;
					enemyScripts[7].myTransform.position = new Vector3(0, 0, -1);
					// The goblin goes for the second ally, whose hurt state 28 waits for.
					if(enemyScripts[7].myTargetScript != null)
						enemyScripts[7].myTargetScript.purgePosition(enemyScripts[7].meleeSlot);
					enemyScripts[7].myTargetScript = playerScripts[1];
					enemyScripts[7].myTarget = playerScripts[1].myTransform;
					enemyScripts[7].meleeSlot = playerScripts[1].requestPosition(0, enemyScripts[7]);
					enemyScripts[7].AIState = 0;
					
					playerScripts[0].power = 90;
					
				}
				
				
				else if(tutorialState == 29)
				{
					tutorialState = 30;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = false;
					shepherdIcon.enabled = true;
					tutorialText.Printout(tutorialStrings[22]);
					
					tutorialHand.position = playerScripts[0].myTransform.position;
					// The hand demos an attack drag from the first ally to that enemy.
					tutorialHandScript.endPosition = enemyScripts[7].myTransform.position;
					tutorialHandScript.startPosition = playerScripts[0].myTransform.position;
					tutorialHandScript.handState = 0;
					tutorialHandScript.snapTarget = playerScripts[0].myTransform;
				}
				else if(tutorialState == 30)
				{
					tutorialState = 31;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					// Enable Input
					disableInput = false;
					
					// The roles swap: the first ally is free, the second is locked, and the enemy
					// resumes AIState 0.
					playerScripts[1].commandPending = true;
					playerScripts[0].commandPending = false;
					
					enemyScripts[7].AIState = 0;
				}
				
				
				
				
				
				
				else if(tutorialState == 32)
				{
					tutorialState = 33;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[24]);
				}
				
				else if(tutorialState == 33)
				{
					tutorialState = 34;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[25]);
				}
				
				else if(tutorialState == 34)
				{
					tutorialState = 35;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[26]);
				}
				
				else if(tutorialState == 35)
				{
					tutorialState = 36;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[27]);
					
					// Step 35 points the hand at the second ally without a drag.
					tutorialHand.position = playerScripts[1].myTransform.position;
					tutorialHandScript.handState = -1;
					tutorialHandScript.snapTarget = playerScripts[1].myTransform;
				}
				else if(tutorialState == 36)
				{
					tutorialState = 37;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					// Enable Input
					disableInput = false;
					// Step 36 enables input and specials with only the second ally free. Selecting
					// it at step 37 builds the action bar, because the step is past 34.
					disableSpecials = false;
					
					playerScripts[1].commandPending = false;
					playerScripts[0].commandPending = true;
				}
				else if(tutorialState == 38)
				{
					tutorialState = 39;

					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[29]);
					
					// The hand moves under actionBar, shrunk to 0.32, at a fixed spot on the bar.
					tutorialHand.parent = actionBar;
					tutorialHand.localPosition = new Vector3(0.4f, -0.35f, 0.2f);
					tutorialHand.localScale = new Vector3(0.32f, 0.32f, 0.32f);
					
					tutorialHandScript.handState = -1;
					tutorialHandScript.snapTarget = null;
				}
				else if(tutorialState == 39)
				{
					tutorialState = 40;
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					// Enable Input
					disableInput = false;
					// Step 39 hands control back with specials on.
					disableSpecials = false;
					
					playerScripts[1].commandPending = false;
					playerScripts[0].commandPending = true;
				}
				
				
				else if(tutorialState == 42)
				{
					tutorialState = 43;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[31]);
				}
				else if(tutorialState == 43)
				{
					tutorialState = 44;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[32]);
				}
				
				
				else if(tutorialState == 44)
				{
					tutorialState = 45;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = false;
					shepherdIcon.enabled = true;
					tutorialText.Printout(tutorialStrings[33]);
					
					if(playerScripts[1].myTransform.position.x < playerScripts[0].myTransform.position.x && playerScripts[0].myTransform.localScale.x != -1)
					{
						tempVector = playerScripts[0].myTransform.localScale;
						tempVector.x = -1;
						playerScripts[0].myTransform.localScale = tempVector;
						playerScripts[0].updateHealthBar(1);
					}
					else if(playerScripts[1].myTransform.position.x > playerScripts[0].myTransform.position.x && playerScripts[0].myTransform.localScale.x != 1)
					{
						tempVector = playerScripts[0].myTransform.localScale;
						tempVector.x = 1;
						playerScripts[0].myTransform.localScale = tempVector;
						playerScripts[0].updateHealthBar(1);
					}
				}
				
				else if(tutorialState == 45)
				{
					tutorialState = 46;
					
					audioPool[0].Play();
					
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 5.84f;
					tutorialWindow.localPosition = tempVector;
					
					lucilleIcon.enabled = true;
					shepherdIcon.enabled = false;
					tutorialText.Printout(tutorialStrings[34]);
					
					
					if(playerScripts[0].myTransform.position.x < playerScripts[1].myTransform.position.x && playerScripts[1].myTransform.localScale.x != -1)
					{
						tempVector = playerScripts[1].myTransform.localScale;
						tempVector.x = -1;
						playerScripts[1].myTransform.localScale = tempVector;
						playerScripts[1].updateHealthBar(1);
					}
					else if(playerScripts[0].myTransform.position.x > playerScripts[1].myTransform.position.x && playerScripts[1].myTransform.localScale.x != 1)
					{
						tempVector = playerScripts[1].myTransform.localScale;
						tempVector.x = 1;
						playerScripts[1].myTransform.localScale = tempVector;
						playerScripts[1].updateHealthBar(1);
					}
				}
				else if(tutorialState == 46)
				{
					// Step 46 ends the tutorial: both allies walk 10 units right and flee starts
					// counting.
					tutorialState = 47;
					flee = 0;
					tempVector = tutorialWindow.localPosition;
					tempVector.y = 2;
					tutorialWindow.localPosition = tempVector;
					
					playerScripts[0].AIState = 1;
					playerScripts[1].AIState = 1;
					playerScripts[0].movementTarget = playerScripts[0].myTransform.position + new Vector3(10, 0, 0);
					playerScripts[1].movementTarget = playerScripts[1].myTransform.position + new Vector3(10, 0, 0);
				}
				
				
			}
		}
		
		// Flee
		if(tutorialState == 47)
		{
				// The same countdown as the flee branch in Update, which skips step 47: the fade
				// starts at 1.5 seconds, and scene 3 loads with transferLevel 1 at 3.
				flee += Time.deltaTime;
				BGMusic.volume -= (Time.deltaTime * 0.8f);
				
				// Fade back to world map
				if(flee >= 1.5f && fader.enabled != true)
				{
					fadeStatus = 2;
					fader.enabled = true;	
				}
			
			if(flee >= 3)
			{
				DB.transferLevel = 1;
				Application.LoadLevel(3);
			}
		}
		
		
		// Releasing every press re-arms the tap latch for the next dialog step.
		if(tutorialReleaseCheck == 0)
			tutorialTouchState = 0;
	}
	
	
	/// <summary>
	/// Victory timeline in scaled seconds. It locks input, clears the lines and the leader, marks
	/// the level complete and forms the party up. It then plays music, shows the victory banner,
	/// grants gold and loot, ranks the party, grants XP and sets the bars, and finally hands over
	/// to XPBarAnimation through animateXPBars.
	/// </summary>
	public virtual IEnumerator levelCompleteSequence()
	{
		Vector3 tempVector;
		
		levelComplete = true;
		disableInput = true;
		disableSpecials = true;
		
		
		// Only the first five fingers' lines are parked at z 20 and reset.
		for(var i = 0; i < 5; i++)
		{
			touchState[i] = 0;
			
			// Line
			drawnLine[i].position = new Vector3(0, 0, 20);
			// Dot
			drawnDot[i].position = new Vector3(0, 0, 20);
			// Tip
			drawnTip[i].position = new Vector3(0, 0, 20);
		}
		
		if(leaderScript)
		{
			leaderScript.deselect();
			leaderScript = null;
			leader = null;
			actionBarAnimation.Play("hide");
		}
		
		// The completion flag is saved before any reward is shown.
		DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].complete = true;
		
		selectionCircle.position = new Vector3(0, 0, 20);
		
		yield return new WaitForSeconds(0.5f);
		
		
		/////// Player cluster
		partyFormUp = true;
		// Surviving slots line up along x = -2 + i * 1.333, giving -2, -0.667, 0.666 and 2 for
		// slots 0 to 3.
		for(var i = 0; i < playerScripts.Length; i++)
		{
			if(playerScripts[i] && playerScripts[i].health > 0)
			{
				playerScripts[i].AIState = 1;
				playerScripts[i].movementTarget = new Vector3(-2.0f + (i * 1.333f), 0, 0);
			}
		}
		
		yield return new WaitForSeconds(0.1f);
		/////// Victory music
		
		if(DB.musicEnabled)
			victoryMusic.Play();
		
		yield return new WaitForSeconds(1.1f);
		
		// Victory text
		
		tempVector = victoryText.position;
		tempVector.y = 6;
		victoryText.position = tempVector;
		victoryTextAnim.Play("pop");
		
		yield return new WaitForSeconds(2.1f);
		
		victoryTextAnim.Play("hide");
		
		yield return new WaitForSeconds(0.4f);
		
		tempVector = victoryText.position;
		tempVector.y = 15;
		victoryText.position = tempVector;
		tempVector = spoilsText.position;
		tempVector.y = 6.8f;
		spoilsText.position = tempVector;
		spoilsTextAnim.Play("pop");

		yield return new WaitForSeconds(0.4f);
		
		// Gold is the level reward times a random factor from 0.85 to 1.15 times bonusGold,
		// rounded: 200 * 1.0 * 1.15 gives 230. The reward is added to DB.gold at once.
		var goldReward = Mathf.RoundToInt(DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].goldReward * Random.Range(0.85f, 1.15f) * bonusGold);
		goldTextText[0].text = goldReward.ToString();
		goldTextText[1].text = goldReward.ToString();
		
		DB.gold += goldReward;
		coinIcon.enabled = true;
		
		tempVector = goldText.position;
		tempVector.y = 6.22f;
		goldText.position = tempVector;
		tempVector = goldText.position;
		// The text is shifted right by digit count; 230 has three digits and gets x 0.207.
		if(goldReward < 10)	tempVector.x = 0.02f;
		else if(goldReward < 100)	tempVector.x = 0.09f;
		else if(goldReward < 1000)	tempVector.x = 0.207f;
		else	tempVector.x = 0.307f;
		goldText.position = tempVector;
		goldTextAnim.Play("pop");

		
		yield return new WaitForSeconds(0.4f);
		
		// Check for open inventory slot
		int openSlot = -1;
		// Finds the first empty inventory slot, with i = 999 ending the loop. With no free slot,
		// no loot is shown or given.
		for(var i = 0; i < DB.inventory.Length; i++)
		{
			if(DB.inventory[i] == -1)
			{
				openSlot = i;
				i = 999;
			}
		}
		
		if(openSlot != -1)
		{
			lootFrame.position = new Vector3(0.0f, 5.35f, -7.4f);
			lootFrameAnim.Play("pop");
			
			lootText.position = new Vector3(0, 5.72f, -7);
			lootTextAnim.Play("pop");
			
			// Do loot check
			var treasureTable = 0;
			// Random.Range(0, 101) gives 0 to 100, so a rareChance of 5 passes on 6 of 101 values.
			// A rare roll uses the table after the level's own, lootTable + 1.
			if(DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].rareChance > 0 && Random.Range(0, 101) <= DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].rareChance)
			{
				treasureTable = Random.Range(0, DB.lootTables[DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].lootTable + 1].tableContents.Length);
				treasureTable = DB.lootTables[DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].lootTable + 1].tableContents[treasureTable];
			}
			else
			{
				treasureTable = Random.Range(0, DB.lootTables[DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].lootTable].tableContents.Length);
				treasureTable = DB.lootTables[DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].lootTable].tableContents[treasureTable];
			}
			
			// Tables hold item ids; the chosen id fills the slot and drives the name and icon
			// shown.
			DB.inventory[openSlot] = treasureTable;
			
			
			
			lootTextText[0].text = DB.itemDB[DB.inventory[openSlot]].itemName;
			lootTextText[1].text = DB.itemDB[DB.inventory[openSlot]].itemName;
			
			lootIcon.material.mainTexture = Resources.Load(DB.itemDB[DB.inventory[openSlot]].icon) as Texture;
		}
		
		yield return new WaitForSeconds(3);
		
		spoilsTextAnim.Play("hide");
		coinIcon.enabled = false;
		goldTextAnim.Play("hide");
		
		lootFrameAnim.Play("hide");
		lootTextAnim.Play("hide");

		yield return new WaitForSeconds(0.5f);
		
		var testEXP = 0;
		var reward = 0;
		/////// Rank the party by brownie points
		for(var i = 0; i < 4; i++)
		{
			// Four passes rank survivors by browniePoints, starting with finalBrowniePoints[3] for
			// the highest and working down. Because the tests use >=, a tie goes to the later
			// slot.
			if(playerScripts[i] && playerScripts[i].health > 0)
			{
				if(finalBrowniePoints[3] == -1 || playerScripts[i].browniePoints >= playerScripts[finalBrowniePoints[3]].browniePoints)
				{
					finalBrowniePoints[3] = i;
				}
			}
		}
		
		for(var i = 0; i < 4; i++)
		{
			if(finalBrowniePoints[3] != i && playerScripts[i] && playerScripts[i].health > 0)
			{
				if(finalBrowniePoints[2] == -1 || playerScripts[i].browniePoints >= playerScripts[finalBrowniePoints[2]].browniePoints)
				{
					finalBrowniePoints[2] = i;
				}
			}
		}
		
		for(var i = 0; i < 4; i++)
		{
			if(finalBrowniePoints[3] != i && finalBrowniePoints[2] != i && playerScripts[i] && playerScripts[i].health > 0)
			{
				if(finalBrowniePoints[1] == -1 || playerScripts[i].browniePoints >= playerScripts[finalBrowniePoints[1]].browniePoints)
				{
					finalBrowniePoints[1] = i;
				}
			}
		}
		
		for(var i = 0; i < 4; i++)
		{
			if(finalBrowniePoints[3] != i && finalBrowniePoints[2] != i && finalBrowniePoints[1] != i && playerScripts[i] && playerScripts[i].health > 0)
			{
				if(finalBrowniePoints[0] == -1 || playerScripts[i].browniePoints >= playerScripts[finalBrowniePoints[1]].browniePoints)
				{
					finalBrowniePoints[0] = i;
				}
			}
		}
		
		
		for(var i = 0; i < 4; i++)
		{
			if(playerScripts[i] && playerScripts[i].health > 0)
			{
				tempVector = XPBars[i].position;
				tempVector.y = 0;
				XPBars[i].position = tempVector;
				XPBarAnim[i].Play("pop");
				XPTextAnim[i].Play("pop");
				// The top three get 0.25, 0.16 and 0.08 added to their bonusXP multiplier. The
				// reward is XPReward times that multiplier, rounded, so 100 XP with bonusXP 1.25
				// gives 125.
				if(finalBrowniePoints[3] == i)
					playerScripts[i].bonusXP += 0.25f;
				else if(finalBrowniePoints[2] == i)
					playerScripts[i].bonusXP += 0.16f;
				else if(finalBrowniePoints[1] == i)
					playerScripts[i].bonusXP += 0.08f;
				
				
				reward = Mathf.RoundToInt(DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].XPReward * playerScripts[i].bonusXP);
				XPTextText[i].text = reward.ToString() + " XP";
				// Index i + 4 is the second mesh for the same member.
				XPTextText[i + 4].text = XPTextText[i].text;
				
				// XP needed for the next level; calculateNextLevelXP also returns firstLevelXP for
				// level 1.
				if(DB.partyDB[DB.party[i]].level == 1)
					testEXP = DB.firstLevelXP;
				else
					testEXP = calculateNextLevelXP(DB.partyDB[DB.party[i]].level);
				
				// Maps XP to a bar position with 0.82 - 1.64 * XP / needed: 50 of 200 gives 0.41,
				// half gives 0 and full gives -0.82. The dark bar shows the XP before the reward
				// and is clamped at -0.82.
				var newPercent = 0.82f - ((1.64f * DB.partyDB[DB.party[i]].XP) / testEXP);
				tempVector = darkBar[i].localPosition;
				tempVector.x = newPercent;
				darkBar[i].localPosition = tempVector;
				if(darkBar[i].localPosition.x < -0.82f)
				{
					tempVector = darkBar[i].localPosition;
					tempVector.x = -0.82f;
					darkBar[i].localPosition = tempVector;
				}
				
				tempVector = lightBar[i].localPosition;
				tempVector.x = 0.82f;
				lightBar[i].localPosition = tempVector;
				
				// The reward is saved now; the light bar moves to it after the pause below.
				DB.partyDB[DB.party[i]].XP += reward;
				
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		yield return new WaitForSeconds(2);
		
		audioPool[3].Play();
		for(var i = 0; i < 4; i++)
		{
			if(playerScripts[i] && playerScripts[i].health > 0)
			{
				playerScripts[i].flash();
				XPTextAnim[i].Play("hide");
				
				if(DB.partyDB[DB.party[i]].level == 1)
					testEXP = DB.firstLevelXP;
				else
					testEXP = calculateNextLevelXP(DB.partyDB[DB.party[i]].level);
				
				// The light bar marks the new XP, or sits at -0.82 when the reward reaches a
				// level-up, which XPBarAnimation then handles.
				if(DB.partyDB[DB.party[i]].XP < testEXP)
				{
					var newPercent = 0.82f - ((1.64f * DB.partyDB[DB.party[i]].XP) / testEXP);
					tempVector = lightBar[i].localPosition;
					tempVector.x = newPercent;
					lightBar[i].localPosition = tempVector;
				}
				else
				{
					tempVector = lightBar[i].localPosition;
					tempVector.x = -0.82f;
					lightBar[i].localPosition = tempVector;
				}
			}
		}
		
		yield return new WaitForSeconds(0.4f);
		// Update starts XPBarAnimation from the next frame.
		animateXPBars = true;
	}
	
	/// <summary>
	/// One frame of the XP bar animation for each survivor. Each start slides darkBar 1 unit per
	/// second toward lightBar and clamps it there. When darkBar lands on -0.82, the member levels
	/// up. A call in which no bar moved ends the animation.
	/// </summary>
	public virtual IEnumerator XPBarAnimation()
	{
		Vector3 tempVector;
		int nextLevelXP = 0;
		bool noAnimation = true;
		for(var i = 0; i < 4; i++)
		{
			if(playerScripts[i] && playerScripts[i].health > 0)
			{
				if(darkBar[i].localPosition.x > lightBar[i].localPosition.x)
				{ 
					noAnimation = false;
					tempVector = darkBar[i].localPosition;
					tempVector.x = darkBar[i].localPosition.x - Time.deltaTime;
					darkBar[i].localPosition = tempVector;
					
					if(darkBar[i].localPosition.x < lightBar[i].localPosition.x)
					{
						tempVector = darkBar[i].localPosition;
						tempVector.x = lightBar[i].localPosition.x;
						darkBar[i].localPosition = tempVector;
					}
				}
				if(darkBar[i].localPosition.x == -0.82f)
				{
					audioPool[4].Play();
					
					playerScripts[i].flash();
					playerScripts[i].myAnimation.Play("select");
					
					// A full bar restarts empty at 0.82 for the next level, and the level-up text
					// pops for 1.2 seconds.
					tempVector = darkBar[i].localPosition;
					tempVector.x = 0.82f;
					darkBar[i].localPosition = tempVector;
					tempVector = levelUpText[i].position;
					tempVector.y = 6.6f;
					levelUpText[i].position = tempVector;
					levelUpTextAnim[i].Play("pop");
					levelUpTextTimer[i] = 1.2f;
					
					// Leveling up subtracts the current level's requirement, raises the level,
					// then sets the light bar for the next level. With 260 XP against 200, 60 is
					// left; against a next need of 300, the light bar goes to 0.82 - 1.64 * 60 /
					// 300 = 0.492. Enough XP for another level puts it at -0.82 again.
					nextLevelXP = calculateNextLevelXP(DB.partyDB[DB.party[i]].level);
					DB.partyDB[DB.party[i]].XP = DB.partyDB[DB.party[i]].XP - nextLevelXP;
					DB.partyDB[DB.party[i]].level = DB.partyDB[DB.party[i]].level + 1;
					nextLevelXP = calculateNextLevelXP(DB.partyDB[DB.party[i]].level);
					if(DB.partyDB[DB.party[i]].XP < nextLevelXP)
					{
						tempVector = lightBar[i].localPosition;
						tempVector.x = 0.82f - (((1.64f * DB.partyDB[DB.party[i]].XP) / nextLevelXP));
						lightBar[i].localPosition = tempVector;
					}
					else
					{
						tempVector = lightBar[i].localPosition;
						tempVector.x = -0.82f;
						lightBar[i].localPosition = tempVector;
					}
				}
				
			}
			
			
			// The level-up text timers count down for all four slots, and each text hides when its
			// timer reaches 0.
			if(levelUpTextTimer[i] > 0)
			{
				levelUpTextTimer[i] -= Time.deltaTime;
				if(levelUpTextTimer[i] <= 0)
				{
					levelUpTextTimer[i] = 0;
					levelUpTextAnim[i].Play("hide");
				}
			}
				
		}
		
		// Once every bar has settled, DB.populateMerchant is called and further starts stop. After
		// 0.7 seconds the survivors walk 8 units right, and flee = 0 lets Update, where input is
		// still disabled, fade to black and load scene 3.
		if(noAnimation)
		{	
			DB.populateMerchant();
			
			animateXPBars = false;
			
			yield return new WaitForSeconds(0.7f);
			
			for(var i = 0; i < 4; i++)
			{
				if(playerScripts[i] && playerScripts[i].health > 0)
				{
					XPBarAnim[i].Play("hide");
					
					playerScripts[i].movementTarget = playerScripts[i].myTransform.position + new Vector3(8, 0, 0);
					playerScripts[i].AIState = 1;
					
					if(levelUpTextTimer[i] > 0)
					{
						levelUpTextAnim[i].Play("hide");
					}
				}
			}
			
			flee = 0;
			
			////////// Check if Final Final Boss
			if(DB.finalBossKill == 1 && DB.currentMap == 3 && DB.whichLevel == 11)
			{
				// Map 3, level 11 with finalBossKill at 1 marks the first final boss win, which
				// makes the exit use transferLevel 4. The flag is cleared so later wins do not.
				finalBossFirstKill = true;
				DB.finalBossKill = 0;
			}
		}

	}
	
	
	/// <summary>
	/// Outside arenas, shows the defeat text and returns to scene 3 with transferLevel 1. In an
	/// arena, a defeat ends the run: it locks input, shows the kill count, saves a new high score,
	/// gives one item from the arena reward table, then leaves the same way.
	/// </summary>
	public virtual IEnumerator defeatSequence()
	{
		Vector3 tempVector;
		
		if(!arenaMode)
		{
			DB.populateMerchant();
			yield return new WaitForSeconds(1.8f);
	
			tempVector = defeatText.position;
			tempVector.y = 5.2f;
			defeatText.position = tempVector;
			defeatTextAnim.Play("pop");

			yield return new WaitForSeconds(3.1f);

			fadeStatus = 2;
			fader.enabled = true;
			yield return new WaitForSeconds(1.5f);
			DB.transferLevel = 1;
			
			Application.LoadLevel(3);
		}
		else
		{
			DB.populateMerchant();
			disableInput = true;
			disableSpecials = true;
			
			yield return new WaitForSeconds(1.2f);
			
			if(DB.musicEnabled)
				victoryMusic.Play();
				
			tempVector = arenaText.position;
			tempVector.y = 6;
			arenaText.position = tempVector;
			arenaTextAnim.Play("pop");

			yield return new WaitForSeconds(2.5f);
				
			arenaTextAnim.Play("hide");

			yield return new WaitForSeconds(0.4f);
	
			tempVector = arenaText.position;
			tempVector.y = 15;
			arenaText.position = tempVector;
			tempVector = killsText.position;
			tempVector.y = 6;
			killsText.position = tempVector;
			killsTextAnim.Play("pop");
	
			yield return new WaitForSeconds(0.4f);
			
			tempVector = killCountText.position;
			tempVector.y = 5.3f;
			killCountText.position = tempVector;
			killCountAnim.Play("pop");
			killCountTextText[0].text = totalKills.ToString();
			killCountTextText[1].text = killCountTextText[0].text;
			
			yield return new WaitForSeconds(0.4f);
		
			// Only a strictly higher total beats the saved score, so matching it shows no record.
			if(totalKills > DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].highScore)
			{
				audioPool[4].Play();
				DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].highScore = totalKills;
			
				tempVector = recordText.position;
				tempVector.y = 4.7f;
				recordText.position = tempVector;
				recordTextAnim.Play("pop");
			}
			
			
			yield return new WaitForSeconds(3);
			
			killsTextAnim.Play("hide");
			killCountAnim.Play("hide");
			recordTextAnim.Play("hide");
	
			yield return new WaitForSeconds(0.4f);
			
			// Position all off-screen
			tempVector = recordText.position;
			tempVector.y = 20;
			recordText.position = tempVector;
			tempVector = killCountText.position;
			tempVector.y = 20;
			killCountText.position = tempVector;
			tempVector = killsText.position;
			tempVector.y = 20;
			killsText.position = tempVector;
			
			tempVector = spoilsText.position;
			tempVector.y = 6.614f;
			spoilsText.position = tempVector;
			spoilsTextAnim.Play("pop");
			
			yield return new WaitForSeconds(0.4f);
			
			// Check for open inventory slot
			int openSlot = -1;
			// Finds the first empty slot, as in levelCompleteSequence.
			for(var i = 0; i < DB.inventory.Length; i++)
			{
				if(DB.inventory[i] == -1)
				{
					openSlot = i;
					i = 999;
				}
			}
			
			if(openSlot != -1)
			{
				lootFrame.position = new Vector3(0.0f, 5.61f, -7.4f);
				lootFrameAnim.Play("pop");
				
				lootText.position = new Vector3(0, 6, -7);
				lootTextAnim.Play("pop");
				
				
				
				// loop through arena table
				var currentTable = 0;
				// Scans the arena table from the last entry back and takes the first entry whose
				// requiredKills is met. With entries needing 0, 10 and 25 kills, 17 kills picks
				// the entry for 10. If none is met, table 0 is used.
				for(var i = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].arenaTable.Length - 1; i >= 0; i--)
				{
					if(totalKills >= DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].arenaTable[i].requiredKills)
					{
						currentTable = DB.levelDB[DB.currentMap].whichLevel[DB.whichLevel].arenaTable[i].whichTable;
						i = -1;
					}
				}
				
				// Pick random item from table
				var newSlot = Random.Range(0, DB.lootTables[currentTable].tableContents.Length);
				newSlot = DB.lootTables[currentTable].tableContents[newSlot];
	
				DB.inventory[openSlot] = newSlot;
				
				lootTextText[0].text = DB.itemDB[DB.inventory[openSlot]].itemName;
				lootTextText[1].text = DB.itemDB[DB.inventory[openSlot]].itemName;
				
				lootIcon.material.mainTexture = Resources.Load(DB.itemDB[DB.inventory[openSlot]].icon) as Texture;
			}
			else
			{
				// A full inventory shows a message in place of loot.
				lootTextText[0].text = "Inventory Full!";
				lootTextText[1].text = "Inventory Full!";
				
				lootText.position = new Vector3(0, 6, -7);
				lootTextAnim.Play("pop");
			}
			
			yield return new WaitForSeconds(3);
			
			spoilsTextAnim.Play("hide");
			coinIcon.enabled = false;
			goldTextAnim.Play("hide");
			
			lootFrameAnim.Play("hide");
			lootTextAnim.Play("hide");
	
			yield return new WaitForSeconds(0.5f);
			
			// The same fade and load as the non-arena branch.
			fadeStatus = 2;
			fader.enabled = true;
			yield return new WaitForSeconds(1.5f);
			DB.transferLevel = 1;
			
			Application.LoadLevel(3);
		}
	}
	
	/// <summary>
	/// Raises the arena tier and makes every pooled enemy 10% stronger, truncating the result:
	/// maxHealth 55 becomes 60. The increase compounds with each tier, and the loop stops at the
	/// first empty pool entry.
	/// </summary>
	public virtual void levelUpEnemies()
	{
		enemyTier++;
		
		for(var i = 0; i < enemyScripts.Length; i++)
		{
			if(enemyScripts[i])
			{
				enemyScripts[i].maxHealth = (int)(enemyScripts[i].maxHealth * 1.1f);
				enemyScripts[i].power = (int)(enemyScripts[i].power * 1.1f);
			}
			else	i = enemyScripts.Length;
		}
	}
	
	/// <summary>
	/// In arenas, moves the score under the pause display once and writes the kill count;
	/// elsewhere, parks it off screen at x 100.
	/// </summary>
	public virtual void updateScore()
	{
		if(arenaMode)
		{
			if(score.parent != pauseTransform)
			{
				score.parent = pauseTransform;
				score.localPosition = new Vector3(0.2f, 0, 0);
			}
			
			scoreText.text = "Score: " + totalKills.ToString();
		}
		else
		{
			var tempVector = score.position;
			tempVector.x = 100;
			score.position = tempVector;
		}
	}
	
	/// <summary>
	/// XP needed to finish a level. Starting from firstLevelXP, it multiplies by XPtable[i] for
	/// each level i from 2 up, truncating each step, and reuses the last table entry past its end.
	/// With 100, XPtable[2] = 1.5 and XPtable[3] = 1.4, level 3 needs 100 * 1.5 = 150, then 210;
	/// level 1 gives firstLevelXP.
	/// </summary>
	public virtual int calculateNextLevelXP(int whichLevel)
	{
		int theReturn = DB.firstLevelXP;
		
		for(var i = 2; i <= whichLevel; i++)
		{
			if(i < DB.XPtable.Length)
				theReturn = (int)(theReturn * DB.XPtable[i]);
			else
				theReturn = (int)(theReturn * DB.XPtable[DB.XPtable.Length - 1]);
		}
		
		return Mathf.RoundToInt(theReturn);
	}
	

	
	/// <summary>
	/// When sound effects are off, zeroes the volume of every pooled source; music is controlled
	/// separately by DB.musicEnabled.
	/// </summary>
	public virtual void muteSoundEffects()
	{
		if(!DB.soundEnabled)
		{
			for(var i = 0; i < audioPool.Length; i++)
			{
				audioPool[i].volume = 0;
			}
		}
	}

	
	// Used by the boss deaths in EnemyScript.
	public GameObject[] enemyPrefabs;
	public ParticleBurst[] particleBursts;
	// The final fight is level 11 (see the final boss check in levelCompleteSequence).
	public int fightNumber { get { return DB.whichLevel; } }
	public BattleStage currentStage;
	
	/// <summary>
	/// Brings a parked copy of enemy type whichType (1-based) onto the field at where. Nothing
	/// happens when all 6 copies are busy.
	/// </summary>
	public virtual void spawnEnemy(int whichType, Vector3 where)
	{
		// Searches only the six pool entries of that type and takes the first whose spawn()
		// reports success. Unlike enemySpawn, it does not check x 10, wavePosition or spawnDelay,
		// but it does count the enemy in activeEnemies.
		for(var i = (whichType - 1) * 6; i < whichType * 6; i++)
		{
			if(enemyScripts[i] && enemyScripts[i].spawn())
			{
				enemyScripts[i].myTransform.position = where;
				activeEnemies++;
				// Setting i to the end of the block stops the search after one spawn.
				i = whichType * 6;
			}
		}
	}
	
	/// <summary>
	/// The ending after the last fight: the victory sequence.
	/// </summary>
	public virtual IEnumerator theEnd()
	{
		// Waits three scaled seconds. The levelComplete check stops this from starting the victory
		// a second time if the waves already did.
		yield return new WaitForSeconds(3);
		if(!levelComplete)
			StartCoroutine(levelCompleteSequence());
	}
}
