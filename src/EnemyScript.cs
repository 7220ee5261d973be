/*
 * Sets up an enemy's cached components, animation states and effect instances, then drives its
 * per-frame behaviour from an external caller. initialize must run first: it fills myTransform,
 * myAnimation, the health-bar transforms and the effect array, all of which the update path relies
 * on. Each remoteUpdate call then runs the visual steps (shader colour, health bar, sliding) and,
 * only while health is above zero, the AI and debuff handling.
 */
using System;

using UnityEngine;

[Serializable]
public partial class EnemyScript : MonoBehaviour
{
	public SpecialMove[] specialMoves;
	public bool oozeBoss;
	public bool likeABoss;
	public bool immuneToDeath;
	public float[] debuffs;
	public Transform[] myEffectsPrefabs;
	public EffectScript[] myEffects;
	public AudioSource[] mySounds;
	public int totalMeleeSounds = 5;
	public MotherBrain motherBrain;
	public int attackers;
	public int meleeSlot;
	public float colorSpeed = 2f;
	public Renderer myRenderer;
	public Transform myTransform;
	public Animation myAnimation;
	public int power = 30;
	public float impactForce = 1.2f;
	public float health = 1000f;
	public int maxHealth = 1000;
	public float healthTimer;
	public bool healthVisible;
	private Transform greenHealthA;
	private Transform redHealthA;
	private Transform greenHealthB;
	private Transform redHealthB;
	public Vector3 movementTarget;
	public Vector3 slideVector;
	public float frictionConstant = 10f;
	public float myWeight = 1f;
	public float conflagScaleFactor = 1f;
	public float aoeRadiusBonus;
	public int spawningStyle = 1;
	public PartyMember myTargetScript;
	public Transform myTarget;
	public int AIType = 1;
	public bool isMelee = true;
	public bool chaotic;
	public int AIState;
	public float actionTimer;
	public float moveSpeed = 1.1f;
	public bool canBackpeddle = true;
	public float runSpeedScale = 1.2f;
	public float primaryActionCooldown = 1.3f;
	public float standingAnimLength = 0.5f;
	public bool tauntable = true;
	private AnimationState run;
	private AnimationState basicAction;
	private AnimationState spawnAnim;
	private AnimationState paralyzeLoop;
	private AnimationState fearLoop;
	private AnimationState idle;
	public bool invincible;
	public int specialDeath;
	private Transform tempInstance;
	private int i;
	public Vector3 fearLocation;
	public float fearTimer;
	private bool ignoreMovement;
	private Vector3 tempMovementTarget;
	private float stampedeCounter;
	private int randomValue;
	private Vector3 bombVector;
	private Vector3 bombLaunchPoint;
	private float bombFlightSpeed;
	private PartyMember webTarget;
	private Vector3 moveVector;
	private bool ignoreDebuffColor;
	private EnemyScript myHealTarget;
	public bool redAnim;
	public bool greenAnim;
	public bool blueAnim;
	private int tempDamage;
	public Vector3[] meleePositions;
	public PartyMember[] meleeOccupants;
	public float meleeOffset = 0.21f;
	public Color debuffColor = new Color(0.25f, 0.25f, 0.25f);
	public int mostRecentDebuff = -1;
	public float poisonMagnitude;
	public float meteorDotMagnitude;
	public float conflagDotMagnitude;
	public float baelDotMagnitude;
	public float plagueDotMagnitude;

	public virtual void initialize()
	{
		// The MotherBrain is located by the exact object name "**MOTHERBRAIN", so the scene must
		// contain an object with that name carrying that component.
		motherBrain = (MotherBrain)GameObject.Find("**MOTHERBRAIN").GetComponent("MotherBrain");
		myTransform = transform;
		myAnimation = animation;
		myRenderer = (Renderer)myTransform.Find("geometry").GetComponent(typeof(Renderer));
		greenHealthA = myTransform.Find("life/bar_greenLeft");
		redHealthA = myTransform.Find("life/bar_redLeft");
		greenHealthB = myTransform.Find("life/bar_greenRight");
		redHealthB = myTransform.Find("life/bar_redRight");
		// hitReact is additive on its own layer, so a hit reaction blends over run or attack
		// instead of replacing them.
		myAnimation["hitReact"].layer = 2;
		myAnimation["hitReact"].blendMode = AnimationBlendMode.Additive;
		// The health-bar show and hide clips sit on a higher, separate layer so they play
		// independently of body animation.
		myAnimation["showHealth"].layer = 5;
		myAnimation["hideHealth"].layer = 5;
		myAnimation.Play("idle");
		run = myAnimation["run"];
		// Attack and spawn clips are optional; when a clip is absent, basicAction or spawnAnim
		// stays unassigned.
		if (myAnimation["attack"])
		{
			basicAction = myAnimation["attack"];
		}
		if (myAnimation["spawn"])
		{
			spawnAnim = myAnimation["spawn"];
		}
		idle = myAnimation["idle"];
		paralyzeLoop = myAnimation["paralyzed"];
		fearLoop = myAnimation["fear"];
		// myEffects must already hold at least as many slots as myEffectsPrefabs, since entries
		// are written by index; each spawned effect gets a back-reference to this enemy.
		for (i = 0; i < myEffectsPrefabs.Length; i++)
		{
			tempInstance = (Transform)UnityEngine.Object.Instantiate(myEffectsPrefabs[i]);
			myEffects[i] = (EffectScript)tempInstance.GetComponent("EffectScript");
			myEffects[i].myEnemyBoss = this;
		}
		muteSoundEffects();
	}

	public virtual void remoteUpdate()
	{
		// An x position of exactly 10 makes the whole update do nothing.
		if (myTransform.position.x != 10)
		{
			shaderAnimation();
			healthAnimation();
			animateSliding();
			// At zero or negative health, AI and debuffs stop while the visual and sliding steps
			// keep running.
			if (!(health <= 0))
			{
				AI();
				handleDebuffs();
			}
			// For an ooze boss, residualEffects runs whether or not it is still alive.
			if (oozeBoss)
			{
				residualEffects();
			}
		}
	}
}
