/*
 * Runs one reusable effect, such as a visual, a homing projectile or a heal projectile. activate
 * places it, resets its timer, restarts its "effect" clip and binds an optional parent. Update
 * then either pins the effect to that parent or, for projectiles, homes in on it after moveTime.
 * On arrival it calls healPlayer, damageEnemy or damagePlayer, chosen by healProjectile, then
 * myBoss, then myEnemyBoss. Those three methods, and the hideTime expiry in Update, park the
 * object at z = 50 and disable the component, so Update stops until the next activate.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EffectScript : MonoBehaviour
{
    public Transform myTransform;

    public Animation myAnimation;

    public Renderer myRenderer;

    public Transform myParent;

    public EnemyScript myParentScript;

    public float animSpeed = 1;

    /// <summary>
    /// Seconds since the last activate; it is compared against moveTime, loopTimer and hideTime.
    /// </summary>
    public float timer = 0;

    /// <summary>
    /// Update hides the effect once timer reaches this; dieWithParent forces timer up to it early.
    /// </summary>
    public float hideTime = 1f;

    public bool matchOwnerFacing;

    public bool matchParentFacing;

    public bool dieWithParent;

    public bool hasAnimation = true;

    public bool hasLoop;

    public bool useScaleMod;

    public bool projectile;

    public float impactForce = 3f;

    public float projectileDamageMod = 1f;

    public bool canCrit;

    /// <summary>
    /// Index into the enemy's debuffs or the player's buffs arrays; -1 means no debuff.
    /// </summary>
    public int applyDebuff = -1;

    public Color debuffColor = new Color(0.25f,0.25f,0.25f);

    /// <summary>
    /// Index into the owner's mySounds; any negative value plays no sound.
    /// </summary>
    public int impactSound = -1;

    public float impactLowPitch = 0.9f;

    public float impactHighPitch = 1.1f;

    /// <summary>
    /// Index into the owner's myEffects, activated at impact and, for player-owned effects, at
    /// expiry.
    /// </summary>
    public int followupEffect = -1;

    public int followupEffect2 = -1;

    /// <summary>
    /// Homing speed in units per second; it also sets the arrival radius, e.g. 10 gives 0.04 * 10 =
    /// 0.4 units.
    /// </summary>
    public float moveSpeed = 0;

    /// <summary>
    /// Delay in seconds after activate before a projectile starts moving.
    /// </summary>
    public float moveTime = 0;

    /// <summary>
    /// Time after which the "loop" clip is played; a negative value turns the loop off.
    /// </summary>
    public float loopTimer = 0;

    public Transform lookAt;

    public Camera cameraCamera;

    public Transform aimAssist;

    public PartyMember myBoss;

    public EnemyScript myEnemyBoss;

    public Transform opacityControl;

    public bool healProjectile;

    public float healAmount = 0;

    /// <summary>
    /// Scratch vector shared by Update and the damage methods; it is overwritten before each use.
    /// </summary>
    private Vector3 tempVector;

    private EnemyScript tempEnemyScript;

    private PartyMember tempPlayerScript;

    private int i;

    public virtual void Awake()
    {
        myTransform = GetComponent<Transform>();
        myAnimation = GetComponent<Animation>();

        // A child named "opacity" turns on alpha control, which then needs a child named
        // "geometry" with a Renderer.
        opacityControl = myTransform.Find("opacity");
        if (opacityControl != null)
        {
            myRenderer = myTransform.Find("geometry").GetComponent<Renderer>();
        }

        // Aiming needs the main camera and a scene object named "AimingHelper", which every aiming
        // effect shares.
        if (lookAt)
        {
            cameraCamera = Camera.main;
            aimAssist = GameObject.Find("AimingHelper").GetComponent<Transform>();
        }

        // Clip speeds are set once here, so later changes to animSpeed have no effect until the
        // next Awake.
        if (hasAnimation)
        {
            myAnimation["effect"].speed = animSpeed;

            if (hasLoop)
            {
                myAnimation["loop"].speed = animSpeed;
            }
        }
    }

    public virtual void Update()
    {
        timer += Time.deltaTime;

        // Non-projectile effects are snapped to the parent's position each frame instead of being
        // parented in the hierarchy.
        if (myParent && !projectile)
        {
            if (myTransform.position != myParent.position)
            {
                myTransform.position = myParent.position;
            }
            if (matchParentFacing)
            {
                if (myTransform.localScale.x != myParent.localScale.x)
                {
                    var tempVector0 = myTransform.localScale;
                    tempVector0.x = myParent.localScale.x;
                    myTransform.localScale = tempVector0;
                }
            }
        }
        else if (myParent && projectile)
        {
            // Until moveTime has passed, the projectile waits at its spawn point.
            if (timer >= moveTime)
            {
                tempVector = (myParent.position - myTransform.position).normalized;
                myTransform.position = myTransform.position + tempVector * moveSpeed * Time.deltaTime;

                // Arrival is checked after the move; the chosen handler disables this component,
                // so it hits only once per activate.
                if (Vector3.Distance(myTransform.position, myParent.position) <= 0.04f * moveSpeed)
                {
                    if (healProjectile)
                    {
                        healPlayer();
                    }
                    else if (myBoss)
                    {
                        damageEnemy();
                    }
                    else if (myEnemyBoss)
                    {
                        damagePlayer();
                    }
                }
            }
        }

        // Once timer passes loopTimer, Play("loop") is called on every later frame.
        if (timer >= loopTimer && hasLoop && hasAnimation && loopTimer >= 0)
        {
            myAnimation.Play("loop");
        }

        if (lookAt)
        {
            // Builds the screen-space direction from the effect to its parent and lays it onto the
            // XZ plane, so a rotation about Y can represent it.
            tempVector = cameraCamera.WorldToScreenPoint(myParent.position) - cameraCamera.WorldToScreenPoint(myTransform.position);
            tempVector = new Vector3(tempVector.x, 0, tempVector.y);

            aimAssist.position = myTransform.position;
            // The helper's Y angle becomes the on-screen aim angle; Z is cleared to drop any roll
            // that FromToRotation adds.
            aimAssist.rotation = Quaternion.FromToRotation(Vector3.right, tempVector);
            {
                var tempVector1 = aimAssist.localEulerAngles;
                tempVector1.z = 0;
                aimAssist.localEulerAngles = tempVector1;
            }

            var tempVector2 = lookAt.localEulerAngles;
            // That angle is copied onto lookAt's Z rotation, turning the visual toward the parent
            // on screen.
            tempVector2.z = aimAssist.localEulerAngles.y;
            lookAt.localEulerAngles = tempVector2;
        }

        // Uses myParentScript, which activate looks up only when a parent is given.
        if ( dieWithParent )
        {
            if ( myParentScript.health <= 0 )
            {
                timer = hideTime;
            }
            if ( !myParentScript.myRenderer.enabled )
            {
                timer = hideTime;
            }
        }
        // The follow-up effect is spawned only when a party member owns the effect.
        if (timer >= hideTime)
        {
            if ( followupEffect != -1 && myBoss )
            {
                myBoss.myEffects[followupEffect].activate(myTransform.position, null);
            }
            {
                var tempVector3 = myTransform.position;
                // Moving the effect to z = 50 takes it out of view without deactivating the
                // GameObject.
                tempVector3.z = 50;
                myTransform.position = tempVector3;
            }
            enabled = false;
        }

        if (opacityControl != null)
        {
            // The opacity child's X scale is used as the material alpha.
            var by = opacityControl.localScale.x;
            var tempColor0 = myRenderer.material.color;
            tempColor0.a = by;
            myRenderer.material.color = tempColor0;
        }

        // Facing follows the parent only when the parent is the owning party member itself.
        if (matchOwnerFacing && myBoss != null && myBoss.myTransform == myParent)
        {
            if (myTransform.localScale.x != myParent.localScale.x)
            {
                var @if = myParent.localScale.x;
                var tempVector4 = myTransform.localScale;
                tempVector4.x = @if;
                myTransform.localScale = tempVector4;
            }
        }
    }

    public virtual void activate(Vector3 where, Transform newParent)
    {
        // timer is reset before enabled is set, so the first Update after activate sees a fresh
        // timer.
        timer = 0;
        enabled = true;

        if (hasAnimation)
        {
            myAnimation.Stop();
            myAnimation.Play("effect");
        }

        myTransform.position = where;

        // Passing no parent clears any parent left over from the previous use.
        if (newParent)
        {
            this.myParent = newParent;
        }
        else
        {
            this.myParent = null;
        }

        if (dieWithParent && myParent)
        {
            // The enemy script is cached here because Update reads its health and renderer every
            // frame.
            myParentScript = (EnemyScript)myParent.GetComponent("EnemyScript");
        }

        if (matchOwnerFacing)
        {
            if (myBoss)
            {
                var tempVector0 = myTransform.localScale;
                tempVector0.x = myBoss.myTransform.localScale.x;
                myTransform.localScale = tempVector0;
            }
            else if (myEnemyBoss)
            {
                var tempVector1 = myTransform.localScale;
                // Enemy-owned effects take the negated X scale, which mirrors the enemy's facing.
                tempVector1.x = -myEnemyBoss.myTransform.localScale.x;
                myTransform.localScale = tempVector1;
            }
        }

        if (useScaleMod && myParent && myBoss)
        {
            tempEnemyScript = (EnemyScript)myParent.GetComponent("EnemyScript");

            // Scales the effect uniformly by the target enemy's conflagScaleFactor.
            myTransform.localScale = new Vector3(tempEnemyScript.conflagScaleFactor, tempEnemyScript.conflagScaleFactor, tempEnemyScript.conflagScaleFactor);
        }

        if (myRenderer)
        {
            // Restores full alpha in case the opacity control faded it out during the last use.
            var tempColor0 = myRenderer.material.color;
            tempColor0.a = 1f;
            myRenderer.material.color = tempColor0;
        }
    }

    public virtual void damageEnemy()
    {
        // Damage and debuff land only on a living target; cleave, sound, follow-ups and hiding run
        // either way.
        tempEnemyScript = (EnemyScript)myParent.GetComponent("EnemyScript");
        if (tempEnemyScript.health > 0)
        {
            tempVector = (myParent.position - myTransform.position).normalized;

            // Random.Range(0, 100) returns 0–99, so critChance 25 crits on 26 of 100 rolls (0–25);
            // a crit doubles damage before truncation to int.
            if (myBoss.critChance > 0 && UnityEngine.Random.Range(0, 100) <= myBoss.critChance && canCrit)
            {
                tempEnemyScript.takeDamage((int)(myBoss.power * projectileDamageMod * 2), tempVector * impactForce, myBoss);
            }
            else
            {
                tempEnemyScript.takeDamage((int)(myBoss.power * projectileDamageMod), tempVector * impactForce, myBoss);
            }

            if (applyDebuff != -1)
            {
                // Debuff 1 is never applied to enemies flagged likeABoss.
                if (!(applyDebuff == 1 && tempEnemyScript.likeABoss))
                {
                    tempEnemyScript.debuffs[applyDebuff] = myBoss.motherBrain.debuffDurations[applyDebuff];
                    tempEnemyScript.debuffColor = debuffColor;
                    tempEnemyScript.mostRecentDebuff = applyDebuff;
                    if (applyDebuff == 0) //poison SPECIFIC
                    {
                        // Poison strength comes from the debuff magnitude times the owner's power
                        // times the owner's damage multiplier against this enemy.
                        tempEnemyScript.poisonMagnitude = myBoss.motherBrain.debuffMagnitudes[applyDebuff] * myBoss.power * myBoss.calculateDamageMultiplier(tempEnemyScript);
                    }
                }
            }
        }
        tempEnemyScript = null;

        //cleave the rest of the enemies
        if (myBoss.characterClass == 4 && myBoss.passives[0] == 1)
        {
            // Cleave for class 4 with passive 0 set: each other visible, living enemy within 1.7
            // units takes 75% of power, pushed away from the target at half force.
            for (i = 0; i < myBoss.motherBrain.enemyScripts.Length ; i++)
            {
                if (myBoss.motherBrain.enemyScripts[i])
                {
                    if (Vector3.Distance(myBoss.motherBrain.enemyScripts[i].myTransform.position, myParent.position) < 1.7f)
                    {
                        if (myBoss.motherBrain.enemyScripts[i].health > 0 && myBoss.motherBrain.enemyScripts[i].myTransform != myParent && myBoss.motherBrain.enemyScripts[i].myRenderer.enabled )
                        {
                            tempVector = (myBoss.motherBrain.enemyScripts[i].myTransform.position - myParent.position).normalized;
                            myBoss.motherBrain.enemyScripts[i].takeDamage((int)(myBoss.power * .75f), tempVector * impactForce * .5f, myBoss);
                        }
                    }
                }
                else
                {
                    // The scan stops at the first empty slot, so live enemies are expected to fill
                    // the array from the start.
                    i = myBoss.motherBrain.enemyScripts.Length;
                }
            }
        }

        if (impactSound >= 0)
        {
            // Each impact gets a random pitch between impactLowPitch and impactHighPitch.
            myBoss.mySounds[impactSound].pitch = UnityEngine.Random.Range(impactLowPitch, impactHighPitch);
            myBoss.mySounds[impactSound].Play();
        }
        myBoss.myEffects[followupEffect].activate(myParent.position, null);
        if (followupEffect2 != -1)
        {
            myBoss.myEffects[followupEffect2].activate(myParent.position, myParent);
        }

        {
            var tempVector0 = myTransform.position;
            tempVector0.z = 50;
            myTransform.position = tempVector0;
        }
        enabled = false;
    }

    public virtual void damagePlayer()
    {
        // A dead player takes no damage or buff, but the sound and follow-up effects still play.
        tempPlayerScript = (PartyMember)myParent.GetComponent("PartyMember");
        if (tempPlayerScript.health > 0)
        {
            tempVector = (myParent.position - myTransform.position).normalized;
            tempPlayerScript.takeDamage((int)(myEnemyBoss.power * projectileDamageMod), tempVector * impactForce, myEnemyBoss);

            if (applyDebuff != -1)
            {
                tempPlayerScript.buffs[applyDebuff] = myEnemyBoss.motherBrain.buffDurations[applyDebuff];
            }
        }
        tempPlayerScript = null;

        int a;
        if ((impactSound >= 0) && !myEnemyBoss.likeABoss)
        {
            // Random.Range with ints excludes the upper bound, so it picks among totalMeleeSounds
            // consecutive sounds, e.g. impactSound 3 with 2 sounds gives 3 or 4.
            a = UnityEngine.Random.Range(impactSound, impactSound + myEnemyBoss.totalMeleeSounds);
            myEnemyBoss.mySounds[a].pitch = UnityEngine.Random.Range(impactLowPitch, impactHighPitch);
            myEnemyBoss.mySounds[a].Play();
        }
        else if (impactSound >= 0)
        {
            // Enemies flagged likeABoss always play just the single impactSound.
            myEnemyBoss.mySounds[impactSound].pitch = UnityEngine.Random.Range(impactLowPitch, impactHighPitch);
            myEnemyBoss.mySounds[impactSound].Play();
        }

        // The small negative Z offset places the impact effect in front of the player.
        myEnemyBoss.myEffects[followupEffect].activate(myParent.position + new Vector3(0, 0 , -.05f), null);
        if (followupEffect2 != -1)
        {
            // The second follow-up is placed 0.4 below the player and 1 unit further back in Z.
            myEnemyBoss.myEffects[followupEffect2].activate(myParent.position + new Vector3(0, -.4f, 1), null);
        }

        {
            var a0 = 50;
            var tempVector0 = myTransform.position;
            tempVector0.z = a0;
            myTransform.position = tempVector0;
        }
        enabled = false;
    }

    public virtual void healPlayer()
    {
        tempPlayerScript = (PartyMember)myParent.GetComponent("PartyMember");
        if (tempPlayerScript.health > 0)
        {
            // Heal amount is healAmount scaled by projectileDamageMod, truncated to int.
            tempPlayerScript.heal((int)(healAmount * projectileDamageMod), myBoss);
        }
        tempPlayerScript = null;

        if (impactSound >= 0)
        {
            // Unlike the damage paths, the heal sound keeps its existing pitch.
            myBoss.mySounds[impactSound].Play();
        }

        myBoss.myEffects[followupEffect].activate(myParent.position + new Vector3(0, 0 , -.05f), null);
        if (followupEffect2 != -1)
        {
            myBoss.myEffects[followupEffect2].activate(myParent.position, myParent);
        }

        {
            var tempVector0 = myTransform.position;
            tempVector0.z = 50;
            myTransform.position = tempVector0;
        }
        enabled = false;
    }
}
