using System;
using UnityEngine;

[Serializable]
public partial class PartyMember : MonoBehaviour
{
	public int browniePoints;
	public bool flee;
	public string myTextureName = "textureName";
	/// <summary>
	/// Indexed by buff slot; remoteUpdate reads slot 25 to decide whether sliding runs this frame.
	/// </summary>
	public float[] buffs;
	public int characterClass = 1;
	/// <summary>
	/// initialize compares entries against -1 and 1 to pick between two bonuses per slot, and reads
	/// up to index 3 for class 3.
	/// </summary>
	public int[] passives;
	public int[] abilities;
	public float[] cooldowns;
	public float[] remainingCooldowns;
	public string[] myEffectNames;
	public int[] myEffectPrereqs;
	public EffectScript[] myEffects;
	public AudioSource[] mySounds;
	public int totalMeleeSounds = 5;
	/// <summary>
	/// Starts at 10, but initialize replaces it with a random value between 1 and 5.
	/// </summary>
	private float blinkCooldown = 10f;
	public bool commandPending;
	public float colorSpeed = 2;
	public float actionTimer;
	public float primaryActionCooldown = 1.3f;
	public int dragType = 2;
	public int AIType = 1;
	public float power = 15;
	public float defense = 20;
	public float impactForce = 2;
	public float moveSpeed = 1.5f;
	public float runAnimMod = 0.6666667f;
	public float positionThreshold = 0.1f;
	public int meleeSlot;
	public int preferBack = -1;
	public float health = 1000;
	public float maxHealth = 1000;
	public float passiveRegen;
	public int wardChance;
	public int critChance;
	public int noCooldownChance;
	/// <summary>
	/// Set as a percentage; initialize divides it by 100, so the default 100 becomes a 1.0
	/// multiplier.
	/// </summary>
	public float bonusXP = 100;
	/// <summary>
	/// Added to as a percentage by passives, then turned into a fraction in initialize, e.g. 20
	/// becomes 0.2.
	/// </summary>
	public float lifeDraining;
	public float bonusHealing;
	public bool invincible;
	private Transform greenHealthA;
	private Transform redHealthA;
	private Transform greenHealthB;
	private Transform redHealthB;
	public Transform mainHandBone;
	public Transform offHandBone;
	public Transform myTransform;
	public Animation myAnimation;
	public Transform myWeapon;
	public Transform myOffhand;
	public Animation myWeaponAnimation;
	public Renderer myRenderer;
	public Transform myTarget;
	public EnemyScript myTargetEnemyScript;
	public MotherBrain motherBrain;
	public Transform blinkingBone;
	public Vector3 movementTarget;
	public bool healthVisible;
	public bool selected;
	public float healthTimer;
	public int AIState;
	private Transform tempInstance;
	public AnimationState run;
	public AnimationState powerUp;
	private AnimationState basicAction;
	private AnimationState specialAction;
	private AnimationState teleport;
	public Vector3 slideVector;
	public bool midAction;
	private int internalIntCounter = 7;
	private float internalTimeCounter;
	private Vector3 moveVector;
	private float autoAttackTimer = 0.5f;
	public bool prestissimo;
	public bool noHitReact;
	public bool redAnim;
	public bool greenAnim;
	public bool blueAnim;
	public bool alphaAnim;
	private PartyMember tempAllyScript;
	public float directHealHotMagnitude;
	public float bardHotMagnitude;
	public int bardBuffPower;
	public int bardBuffArmor;
	public float meleeOffset = 0.21f;
	public float auraTimer;
	public Vector3[] meleePositions;
	public EnemyScript[] meleeOccupants;
	public int attackers;
	public float frictionConstant = 10;
	public float myWeight = 1;
	private float colorPulseTimer;
	private Color buffColor = new Color(0.25f, 0.25f, 0.25f);
	private int mostRecentBuff;
	private int specialAwaitingTarget = -1;
	private Vector3 pounceDestination;
	private float pounceTimer;
	private float pounceSpeed;
	private GameObject tempGO;
	public float returnedDamage;

	/// <summary>
	/// Caches the transform, renderer, bones and animation states that the update methods use,
	/// attaches weapons, then applies class passives. bonusXP is divided every time this runs, so a
	/// second call would shrink it again.
	/// </summary>
	public virtual void initialize()
	{
		midAction = false;
		blinkCooldown = UnityEngine.Random.Range(1f, 5f);
		myTransform = transform;
		myAnimation = animation;
		// GameObject.Find returns null when no object has this name, so the GetComponent call
		// would then throw.
		motherBrain = (MotherBrain)GameObject.Find("**MOTHERBRAIN").GetComponent("MotherBrain");
		myRenderer = (Renderer)myTransform.Find("geometry").GetComponent(typeof(Renderer));
		mainHandBone = myTransform.Find("arm_l/weapon");
		// Only classes 2 and 7 get an off-hand bone here; every other class keeps offHandBone's
		// existing value.
		if (characterClass == 2)
		{
			offHandBone = myTransform.Find("shield");
		}
		else if (characterClass == 7)
		{
			offHandBone = myTransform.Find("arm_r/weapon2");
		}
		blinkingBone = myTransform.Find("head/blink");
		greenHealthA = myTransform.Find("life/bar_greenLeft");
		redHealthA = myTransform.Find("life/bar_redLeft");
		greenHealthB = myTransform.Find("life/bar_greenRight");
		redHealthB = myTransform.Find("life/bar_redRight");
		// The AnimationState indexer yields null for a missing clip. This check picks "cast" over
		// "attack", and basicAction stays null if both are missing.
		if (myAnimation["cast"])
		{
			basicAction = myAnimation["cast"];
		}
		else if (myAnimation["attack"])
		{
			basicAction = myAnimation["attack"];
		}
		// The first special clip found wins, and any class without one reuses basicAction.
		if (myAnimation["sneakAttack"])
		{
			specialAction = myAnimation["sneakAttack"];
		}
		else if (myAnimation["shieldRush"])
		{
			specialAction = myAnimation["shieldRush"];
		}
		else if (myAnimation["reckless"])
		{
			specialAction = myAnimation["reckless"];
		}
		else
		{
			specialAction = basicAction;
		}
		if (characterClass == 4)
		{
			teleport = myAnimation["teleport"];
		}
		if (myAnimation["powerUp"])
		{
			powerUp = myAnimation["powerUp"];
			powerUp.speed = 10;
		}
		if (myAnimation["charge"])
		{
			myAnimation["charge"].speed = 2.5f;
		}
		// Additive clips on higher layers play over the base run or idle motion instead of
		// replacing it.
		myAnimation["select"].layer = 1;
		myAnimation["select"].blendMode = AnimationBlendMode.Additive;
		myAnimation["hitReact"].layer = 2;
		myAnimation["hitReact"].blendMode = AnimationBlendMode.Additive;
		myAnimation["showHealth"].layer = 5;
		myAnimation["hideHealth"].layer = 5;
		run = myAnimation["run"];
		if (myWeapon)
		{
			// Zeroing local position and rotation snaps the weapon onto the hand bone so it
			// follows the bone's animation.
			myWeapon.parent = mainHandBone;
			myWeapon.localPosition = new Vector3(0, 0, 0);
			myWeapon.localEulerAngles = new Vector3(0, 0, 0);
			myWeaponAnimation = (Animation)myWeapon.GetComponent(typeof(Animation));
		}
		if (myOffhand)
		{
			myOffhand.parent = offHandBone;
			myOffhand.localPosition = new Vector3(0, 0, 0);
			myOffhand.localEulerAngles = new Vector3(0, 0, 0);
		}
		createMyEffects();
		myRenderer.material.mainTexture = (Texture)Resources.Load("DynamicTextures/" + myTextureName);
		// Each passive slot holds -1 or 1 to select one of two bonuses. For example, class 2 with
		// passives[0] == -1 raises the default power from 15 to 17.25.
		if (characterClass == 2 && passives[0] == -1)
		{
			power *= 1.15f;
		}
		else if (characterClass == 2 && passives[0] == 1)
		{
			defense *= 1.15f;
		}
		if (characterClass == 3 && passives[3] == -1)
		{
			power *= 1.1f;
		}
		if (characterClass == 8 && passives[1] == -1)
		{
			power *= 1.15f;
		}
		if (characterClass == 3 && passives[1] == -1)
		{
			moveSpeed *= 1.15f;
		}
		else if (characterClass == 3 && passives[1] == 1)
		{
			defense *= 1.15f;
		}
		if (characterClass == 3 && passives[0] == 1)
		{
			primaryActionCooldown *= 0.85f;
		}
		// These writes go through myEffects[0], so they rely on createMyEffects having run above.
		if (characterClass == 4 && passives[0] == -1)
		{
			myEffects[0].projectileDamageMod = 1.2f;
		}
		if (characterClass == 5 && passives[0] == 1)
		{
			myEffects[0].projectileDamageMod = 1.15f;
		}
		if (characterClass == 4 && passives[1] == -1)
		{
			wardChance += 20;
		}
		if (characterClass == 3 && passives[0] == -1)
		{
			critChance += 20;
		}
		if (characterClass == 7 && passives[1] == 1)
		{
			critChance += 15;
		}
		if (characterClass == 8 && passives[0] == -1)
		{
			critChance += 15;
		}
		if (characterClass == 5 && passives[0] == -1)
		{
			lifeDraining += 20;
		}
		if (characterClass == 8 && passives[1] == 1)
		{
			bonusHealing += 10;
		}
		// Turns a percentage into a multiplier, so 10 becomes (100 + 10) / 100 = 1.1. A value of
		// zero is left as 0 rather than 1.
		if (bonusHealing != 0)
		{
			bonusHealing = (100 + bonusHealing) / 100;
		}
		if (lifeDraining != 0)
		{
			lifeDraining /= 100;
		}
		bonusXP /= 100;
		myAnimation.Play("idle");
		muteSoundEffects();
	}

	/// <summary>
	/// Per-frame driver called from outside. Buffs are processed even at zero health, while AI,
	/// blinking, cooldowns and the cleric aura run only while health is above 0.
	/// </summary>
	public virtual void remoteUpdate()
	{
		handleBuffs();
		if (health > 0)
		{
			AI();
			blink();
			handleCooldowns();
			clericAuraAttack();
		}
		// Health bars and shader colours keep animating after death.
		healthAnimation();
		shaderAnimation();
		// Sliding is applied only when buff slot 25 is not positive.
		if (!(buffs[25] > 0))
		{
			animateSliding();
		}
	}
}
