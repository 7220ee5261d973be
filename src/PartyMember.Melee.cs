/*
 * Coroutines that run a party member's melee actions: the basic swing with its buff-driven
 * wind-ups and finishers, the class 7 pounce, and per-class area specials. basicMelee first picks
 * an animation and a wait from the active buffs and the class. After the wait, it resolves the
 * first branch of one else-if chain whose conditions still hold, calling takeDamage on the
 * target's enemy script and applying debuffs, effects and sounds. Finishers also slow
 * Time.timeScale and set motherBrain.dimBackground, then restore both. specialMeleeOrAOE
 * dispatches on characterClass; for class 7 it sets shared flags and hands off to pounce, which
 * clears them later. Every enemy scan walks motherBrain.enemyScripts and stops at the first null
 * entry, so live entries are expected to be packed at the front.
 */
using UnityEngine;
using System.Collections;

public partial class PartyMember : MonoBehaviour{

    public virtual IEnumerator basicMelee(Vector3 currentTargetPosition)
    {
        // midAction is cleared at the wind-up's end only for plain swings of classes other than 7,
        // and after the second hit for class 7; the buffed branches do not clear it in this
        // method.
        midAction = true;
        actionTimer = 0;
        // Stays true for a plain swing; each buffed wind-up below sets it false, and that flag
        // steers the resolution chain to a finisher instead of the ordinary hit branch.
        bool triedToCollide = true;

        // Lets the coming strike run without hit reactions; the shield-rush branch and the
        // buffs[1] finisher branches reset noHitReact after their slowdown.
        if(buffs[1] > 0 || buffs[11] > 0)
            noHitReact = true;

        // buffs[11] is tested first, so a shield rush takes precedence over buffs 1, 8, 9 and 17
        // when several are active.
        if (buffs[11] > 0)
        {
            myAnimation.Play("shieldRush");
            yield return new WaitForSeconds(.066f);
            triedToCollide = false;
        }
        else if (buffs[1] > 0 || buffs[8] > 0 || buffs[9] > 0)
        {
            // Class 7 uses the fixed 0.366 s "reckless" wind-up, class 8 the regular attack
            // timing, and every other class the "sneakAttack" clip.
            if (characterClass == 7)
            {
                myAnimation.Play("reckless");
                yield return new WaitForSeconds(.366f);
                triedToCollide = false;
            }
            else if(characterClass == 8)
            {
                myAnimation.Play("attack");
                yield return new WaitForSeconds(meleeOffset);
                triedToCollide = false;
                // A buffs[1] wind-up marks the pending class 8 flurry. The strike below runs only
                // while this is still 3; buffs 8 and 9 keep state 2 for their own strikes.
                if (buffs[1] > 0) AIState = 3;
            }
            else
            {
                myAnimation.Play("sneakAttack");
                yield return new WaitForSeconds(.366f);
                triedToCollide = false;
            }
        }
        else if (buffs[17] > 0)
        {
            // Stop before Play restarts the clip from its start. Speed and wait both scale by
            // buffMagnitudes[17], e.g. magnitude 2 with meleeOffset 0.4 plays twice as fast and
            // waits 0.2 s.
            myAnimation.Stop("attack");
            myAnimation.Play("attack");
            if(basicAction.speed != motherBrain.buffMagnitudes[17])
                basicAction.speed = motherBrain.buffMagnitudes[17];
            yield return new WaitForSeconds(meleeOffset / motherBrain.buffMagnitudes[17]);
        }
        else
        {
            // The speed is forced back to 1 so a swing made after a buffs[17] swing does not keep
            // the faster animation.
            myAnimation.Stop("attack");
            myAnimation.Play("attack");
            if(basicAction.speed != 1f)
                basicAction.speed = 1f;
            yield return new WaitForSeconds(meleeOffset);
        }

        // Class 7 plain swings keep midAction set because they land a second hit later in the
        // ordinary hit branch.
        if(characterClass != 7 && triedToCollide == true)
            midAction = false;

        // The direction is taken after the wind-up so knockback follows the positions at impact.
        // It stays the zero vector when there is no target.
        Vector3 currentTargetDirection = default(Vector3);
        if(myTarget)
            currentTargetDirection = (myTarget.position - myTransform.position).normalized;

        // Class 8 flurry: seven rapid hits of 0.3×power, then a 1.4×power finisher. With power 100
        // and no crit, that is seven hits of 30 and then 140. WaitForSeconds counts scaled time,
        // so each 0.008 s wait at timeScale 0.05 lasts about 0.16 s of real time.
        if (buffs[1] > 0 && !triedToCollide && myTarget && myTargetEnemyScript && AIState == 3 && characterClass == 8 && health > 0)
        {
            // The buff is consumed before the first yield so it cannot start a second flurry while
            // this one runs.
            buffs[1] = 0;
            Time.timeScale = 0.05f;
            mySounds[10].Play();
            basicAction.speed = 40;
            basicAction.wrapMode = WrapMode.Loop;
            motherBrain.dimBackground = true;
            myEffects[9].activate(myTarget.position + new Vector3(0, 0.1f, -0.2f), null);
            motherBrain.cameraShaker.Stop();
            motherBrain.cameraShaker.Play("powerUpShake");
            int a = 0;
            // If the enemy script is destroyed mid-loop, the remaining iterations do nothing and
            // skip their waits, so the loop ends at once.
            for (a = 0; a < 7; a++)
            {
                if (myTargetEnemyScript)
                {
                    myTargetEnemyScript.takeDamage((int)(power * .3f * calculateCrit()), currentTargetDirection * .1f, this);
                    // Speeds up the enemy's hitReact clip so it replays visibly for each rapid
                    // hit; it goes back to 1 after the finisher.
                    myTargetEnemyScript.myAnimation["hitReact"].speed = 20;

                    mySounds[Random.Range(0,5)].Play();
                    // The shake restarts on the third, fifth and seventh hits.
                    if (a == 2 || a == 4 || a == 6)
                    {
                        motherBrain.cameraShaker.Stop();
                        motherBrain.cameraShaker.Play("powerUpShake");
                    }
                    // Rewinds the looping attack clip to 10% so every hit shows a fresh swing.
                    basicAction.normalizedTime = 0.1f;
                    yield return new WaitForSeconds(.008f);
                }
            }
            myAnimation.Stop("attack");
            myAnimation.Play("attack");
            basicAction.speed = 7;
            basicAction.wrapMode = WrapMode.ClampForever;
            yield return new WaitForSeconds(.03f);
            // Raises debuffs[3] to 1.7 only if it is not already longer, paired with 0.2 in
            // debuffs[4].
            if(myTargetEnemyScript && myTargetEnemyScript.debuffs[3] <= 1.7f)
            {
                myTargetEnemyScript.debuffs[3] = 1.7f;
                myTargetEnemyScript.debuffs[4] = .2f;
            }
            if(myTarget)
                myEffects[10].activate(myTarget.position + new Vector3(0, 0.1f, -0.2f), null);
            motherBrain.cameraShaker.Stop();
            motherBrain.cameraShaker.Play("shake");
            basicAction.speed = 1;
            if(myTargetEnemyScript)
                myTargetEnemyScript.takeDamage((int)(power * 1.4f * calculateCrit()), currentTargetDirection * impactForce * 3, this);
            mySounds[6].Play();
            // Normal time is restored before the remaining cleanup, which needs no slowdown.
            Time.timeScale = 1f;
            if(myTargetEnemyScript)
                myTargetEnemyScript.myAnimation["hitReact"].speed = 1;
            motherBrain.dimBackground = false;

            // Returning to AIState 2 closes the flurry. The else-if chain is not re-evaluated, so
            // no other finisher runs on this swing.
            AIState = 2;
        }
        else if (buffs[1] > 0 && !triedToCollide && AIState == 3 && characterClass == 8 && health > 0)
        {
            // The target was lost during the wind-up: the state is reset without a strike, and
            // buffs[1] stays set.
            AIState = 2;
        }
        else if (myTarget && myTargetEnemyScript && AIState == 2 && buffs[11] > 0 && !triedToCollide && health > 0)
        {
            // Shield rush: deals power×buffMagnitudes[11]×crit, pushes with 1.6×impactForce, and
            // sets debuffs[3] to its full configured duration, overwriting any longer value.
            Time.timeScale = 0.1f;
            myTargetEnemyScript.debuffs[3] = motherBrain.debuffDurations[3];
            myTargetEnemyScript.debuffs[4] = .3f;
            motherBrain.dimBackground = true;
            mySounds[6].Play();
            myTargetEnemyScript.takeDamage((int)(power * motherBrain.buffMagnitudes[11] * calculateCrit()), currentTargetDirection * impactForce * 1.6f, this);
            motherBrain.cameraShaker.Stop();
            motherBrain.cameraShaker.Play("powerUpShake");
            myEffects[6].activate(myTarget.position + new Vector3(0, 0, -.05f), null);
            buffs[11] = 0;
            // A nonzero passives[2] refunds cooldown slots 0 and 1 whenever the rush connects.
            if(passives[2] != 0)
            {
                remainingCooldowns[0] = 0;
                remainingCooldowns[1] = 0;
            }
            // At timeScale 0.1, this 0.07 s wait lasts about 0.7 s of real time.
            yield return new WaitForSeconds(.07f);
            motherBrain.dimBackground = false;
            Time.timeScale = 1f;
            noHitReact = false;
        }
        else if (myTarget && myTargetEnemyScript && AIState == 2 && buffs[1] > 0 && !triedToCollide && characterClass == 7 && health > 0)
        {
            // Class 7 reckless strike: the character damages itself for 4×power with knockback
            // pointing away from the target, and deals 4×power×crit. With power 50 and passives[3]
            // of -1, both values become (int)(50×4×1.2) = 240, and the enemy's is then scaled by
            // crit. Self-damage never rolls crit.
            Time.timeScale = 0.1f;
            motherBrain.dimBackground = true;
            if(passives[3] == 1)
            {
                takeDamage((int)(power * 4), currentTargetDirection * impactForce * -2, myTargetEnemyScript);
                myTargetEnemyScript.takeDamage((int)(4 * power * calculateCrit()), currentTargetDirection * impactForce * 3, this);
                myTargetEnemyScript.debuffs[3] = 3.5f;
                myTargetEnemyScript.debuffs[4] = .15f;
            }
            else if(passives[3] == -1)
            {
                takeDamage((int)(power * 4 * 1.2f), currentTargetDirection * impactForce * -2, myTargetEnemyScript);
                myTargetEnemyScript.takeDamage((int)(4 * power * 1.2f * calculateCrit()), currentTargetDirection * impactForce * 3, this);
            }
            else
            {
                takeDamage((int)(power * 4), currentTargetDirection * impactForce * -2, myTargetEnemyScript);
                myTargetEnemyScript.takeDamage((int)(4 * power * calculateCrit()), currentTargetDirection * impactForce * 3, this);
            }
            mySounds[6].Play();
            myEffects[3].activate(myTransform.position, null);
            motherBrain.cameraShaker.Stop();
            motherBrain.cameraShaker.Play("powerUpShake");
            buffs[1] = 0;
            // About 0.4 s of real time at timeScale 0.1.
            yield return new WaitForSeconds(.04f);
            motherBrain.dimBackground = false;
            Time.timeScale = 1f;
            noHitReact = false;
        }
        else if(myTarget && myTargetEnemyScript && AIState == 2 && buffs[1] > 0 && !triedToCollide && health > 0)
        {
            // Generic buffs[1] finisher for classes that neither have their own finisher branch
            // above nor send buffs[1] through the class 8 flurry: deals
            // power×buffMagnitudes[1]×crit, with a further ×1.4 when passives[3] is 1.
            mySounds[8].Play();
            Time.timeScale = 0.1f;
            motherBrain.dimBackground = true;
            if(passives[3] == 1)
                myTargetEnemyScript.takeDamage((int)(power * motherBrain.buffMagnitudes[1] * 1.4f * calculateCrit()), currentTargetDirection * impactForce * 2, this);
            else
                myTargetEnemyScript.takeDamage((int)(power * motherBrain.buffMagnitudes[1] * calculateCrit()), currentTargetDirection * impactForce * 2, this);
            motherBrain.cameraShaker.Stop();
            motherBrain.cameraShaker.Play("powerUpShake");
            myEffects[1].activate(myTarget.position + new Vector3(0, 0, -.05f), null);
            buffs[1] = 0;
            yield return new WaitForSeconds(.07f);
            motherBrain.dimBackground = false;
            Time.timeScale = 1f;
            noHitReact = false;
        }
        else if(myTarget && myTargetEnemyScript && AIState == 2 && buffs[9] > 0 && !triedToCollide && health > 0)
        {
            // Same finisher shape as buffs[1], scaled by buffMagnitudes[9] instead.
            mySounds[8].Play();
            Time.timeScale = 0.1f;
            motherBrain.dimBackground = true;
            if(passives[3] == 1)
                myTargetEnemyScript.takeDamage((int)(power * motherBrain.buffMagnitudes[9] * 1.4f * calculateCrit()), currentTargetDirection * impactForce * 2, this);
            else
                myTargetEnemyScript.takeDamage((int)(power * motherBrain.buffMagnitudes[9] * calculateCrit()), currentTargetDirection * impactForce * 2, this);
            motherBrain.cameraShaker.Stop();
            motherBrain.cameraShaker.Play("powerUpShake");
            myEffects[1].activate(myTarget.position + new Vector3(0, 0, -.05f), null);
            buffs[9] = 0;
            yield return new WaitForSeconds(.07f);
            motherBrain.dimBackground = false;
            Time.timeScale = 1f;
            noHitReact = false;
        }
        else if(myTarget && myTargetEnemyScript && AIState == 2 && buffs[8] > 0 && !triedToCollide && health > 0)
        {
            // buffs[8] strike: a normal-power hit that sets debuffs[2] to its configured duration
            // and marks the enemy with a tint. The tint colour is the one the class 2 special
            // checks for. Unlike the other finishers, time is not slowed and the effect is
            // attached to the target's transform.
            mySounds[1].pitch = Random.Range(.85f, 1.15f);
            mySounds[1].Play();
            myTargetEnemyScript.takeDamage((int)(power * calculateCrit()), currentTargetDirection * impactForce*2, this);
            myTargetEnemyScript.debuffs[2] = motherBrain.debuffDurations[2];
            myTargetEnemyScript.debuffColor = new Color(.4f, .26f, .07f);
            myTargetEnemyScript.mostRecentDebuff = 2;
            myEffects[9].activate(myTarget.position + new Vector3(0, 0, -.02f), myTarget);
            buffs[8] = 0;
            yield return new WaitForSeconds(.2f);
            mySounds[5].Play();
        }
        else if (myTarget && myTargetEnemyScript && AIState == 2 && basicAction.weight == 1 && basicAction.normalizedTime >= .8f * meleeOffset/basicAction.length && triedToCollide && health > 0)
        {
            // Ordinary hit: it lands only if the attack clip is fully weighted and its
            // normalizedTime has reached 80% of meleeOffset over the clip length, e.g. meleeOffset
            // 0.5 with a 1 s clip needs 0.4. A roll from 0 to 99 at or below critChance crits.
            // Class 7 deals power on a crit and half power otherwise; other classes deal double
            // and single power.
            if(characterClass == 7)
                if(critChance > 0)
                    if(Random.Range(0,100) <= critChance)
                        myTargetEnemyScript.takeDamage((int)power, currentTargetDirection*impactForce, this);
                    else
                        myTargetEnemyScript.takeDamage((int)(power * .5f), currentTargetDirection*impactForce, this);
                else
                    myTargetEnemyScript.takeDamage((int)(power * .5f), currentTargetDirection*impactForce, this);
            else
                if(critChance > 0)
                    if(Random.Range(0,100) <= critChance)
                        myTargetEnemyScript.takeDamage((int)(power * 2), currentTargetDirection*impactForce, this);
                    else
                        myTargetEnemyScript.takeDamage((int)power, currentTargetDirection*impactForce, this);
                else
                    myTargetEnemyScript.takeDamage((int)power, currentTargetDirection*impactForce, this);
            // Class 3 with a nonzero passives[2]: Random.Range(1,101) gives 1 to 100, so there is
            // a 5% chance against non-boss targets. It raises debuffs[1] to 3 unless it is already
            // longer, and the effect plays either way.
            if(characterClass == 3)
            {
                if(passives[2] != 0)
                {
                    if(Random.Range(1,101) <= 5 && myTargetEnemyScript.likeABoss != true)
                    {
                        if(myTargetEnemyScript.debuffs[1] <= 3)
                        {
                            myTargetEnemyScript.debuffs[1] = 3;
                            myTargetEnemyScript.debuffColor = new Color(.26f, .18f, .34f);
                            myTargetEnemyScript.mostRecentDebuff = 1;
                        }
                        myEffects[6].activate(myTarget.position + new Vector3(0, 0, -.05f), myTarget);
                    }
                }
            }
            // Class 8 with passives[0] set to 1: a 5% chance against non-boss targets to raise
            // debuffs[3] to 3, paired with 0.15.
            if (characterClass == 8)
            {
                if (passives[0] == 1)
                    if (Random.Range(1, 101) <= 5 && myTargetEnemyScript.likeABoss != true)
                        if (myTargetEnemyScript.debuffs[3] <= 3)
                        {
                            myTargetEnemyScript.debuffs[3] = 3;
                            myTargetEnemyScript.debuffs[4] = .15f;
                        }
            }
            // Class 2 applies debuffs[6] when passives[1] is -1 or debuffs[7] when it is 1, each
            // at its full configured duration on every hit.
            if (characterClass == 2)
            {
                if(passives[1] == -1)
                    myTargetEnemyScript.debuffs[6] = motherBrain.debuffDurations[6];
                else if(passives[1] == 1)
                    myTargetEnemyScript.debuffs[7] = motherBrain.debuffDurations[7];
            }
            // Class 7 with passives[1] set to -1 sets debuffs[12] and stores the damage-over-time
            // magnitude from power at the moment of the hit.
            if (characterClass == 7)
            {
                if(passives[1] == -1)
                {
                    myTargetEnemyScript.debuffs[12] = motherBrain.debuffDurations[12];
                    myTargetEnemyScript.baelDotMagnitude = power * motherBrain.debuffMagnitudes[12];
                }
            }
            myEffects[0].activate(myTarget.position + new Vector3(0, 0, -.05f), null);
            // The integer Random.Range excludes its upper bound, so the sound is picked from slots
            // 0 to totalMeleeSounds-1.
            int randomN = Random.Range(0,totalMeleeSounds);
            mySounds[randomN].pitch = Random.Range(.95f, 1.05f);
            mySounds[randomN].Play();

            // Class 7 follow-up: after another swing-length wait, shortened by buffs[17],
            // midAction is released and a second half-power or crit hit lands. It needs only a
            // target, AIState 2 and full clip weight; it does not check normalizedTime.
            if(characterClass == 7)
            {
                if(buffs[17] > 0)
                {
                    yield return new WaitForSeconds(meleeOffset / motherBrain.buffMagnitudes[17]);
                }
                else
                {
                    yield return new WaitForSeconds(meleeOffset);
                }
                midAction = false;
                if(myTarget && myTargetEnemyScript && AIState == 2 && basicAction.weight == 1)
                {
                    if(critChance > 0)
                        if(Random.Range(0,100) <= critChance)
                            myTargetEnemyScript.takeDamage((int)(power * 1), currentTargetDirection*impactForce, this);
                        else
                            myTargetEnemyScript.takeDamage((int)(power * .5f), currentTargetDirection*impactForce, this);
                    else
                        myTargetEnemyScript.takeDamage((int)(power * .5f), currentTargetDirection*impactForce, this);
                    myEffects[1].activate(myTarget.position + new Vector3(0, 0, -.05f), null);
                    mySounds[0].pitch = Random.Range(.85f, 1.15f);
                    mySounds[0].Play();
                }
            }
        }
    }

    /// <summary>
    /// Runs after specialMeleeOrAOE's class 7 branch has set disableSpecials, noHitReact and
    /// dimBackground; this coroutine clears each of them at timed steps and then calls
    /// returnToNormalFromPounce. It hits every live, visible enemy within 1.6 on x and 1.2 on z,
    /// each enlarged by that enemy's aoeRadiusBonus, for 2.5×power×crit.
    /// </summary>
    public virtual IEnumerator pounce()
    {
        invincible = false;
        commandPending = false;
        myEffects[5].activate(myTransform.position, null);
        myEffects[6].activate(myTransform.position, null);
        mySounds[7].Play();
        motherBrain.cameraShaker.Stop();
        motherBrain.cameraShaker.Play("shake");
        int a = 0;
        for(a = 0; a < motherBrain.enemyScripts.Length; a++)
        {
            // A null entry ends the scan by jumping the index to the array length.
            if(motherBrain.enemyScripts[a])
            {
                if((Mathf.Abs(motherBrain.enemyScripts[a].myTransform.position.x - myTransform.position.x) < 1.6f + motherBrain.enemyScripts[a].aoeRadiusBonus) && (Mathf.Abs(motherBrain.enemyScripts[a].myTransform.position.z - myTransform.position.z) < 1.2f + motherBrain.enemyScripts[a].aoeRadiusBonus) && motherBrain.enemyScripts[a].health > 0 && motherBrain.enemyScripts[a].myRenderer.enabled == true)
                {
                    Vector3 dirI = (motherBrain.enemyScripts[a].myTransform.position - myTransform.position).normalized;
                    // The passives[3] variants match the reckless strike: 1 adds debuffs 3.5/0.15,
                    // and -1 scales damage by 1.2. With power 40 that is (int)(100×crit) or
                    // (int)(120×crit).
                    if (passives[3] == 1)
                    {
                        motherBrain.enemyScripts[a].debuffs[3] = 3.5f;
                        motherBrain.enemyScripts[a].debuffs[4] = .15f;
                        motherBrain.enemyScripts[a].takeDamage((int)(2.5f * power * calculateCrit()), dirI * impactForce * 2, this);
                    }
                    else if (passives[3] == -1)
                        motherBrain.enemyScripts[a].takeDamage((int)(2.5f * power * 1.2f * calculateCrit()), dirI * impactForce * 2, this);
                    else
                        motherBrain.enemyScripts[a].takeDamage((int)(2.5f * power * calculateCrit()), dirI * impactForce * 2, this);
                }
            }
            else
                a = motherBrain.enemyScripts.Length;//skip to the end
        }
        // The slowdown starts 0.14 s after impact. The 0.06 s wait at timeScale 0.1 then lasts
        // about 0.6 s of real time before speed and specials are restored.
        yield return new WaitForSeconds(.14f);
        Time.timeScale = .1f;
        yield return new WaitForSeconds(.06f);
        Time.timeScale = 1f;
        motherBrain.disableSpecials = false;
        yield return new WaitForSeconds(.1f);
        motherBrain.dimBackground = false;
        yield return new WaitForSeconds(.52f);
        noHitReact = false;
        // Called last, after every flag this coroutine owns has been restored.
        returnToNormalFromPounce();
    }

    public virtual IEnumerator specialMeleeOrAOE(int specialSlot)
    {
        if (characterClass == 2)
        {
            // Class 2: power is cut to 30% for these scans and restored at the end. With the 1.8
            // multiplier, the hit deals 0.54× the original, e.g. 100 becomes (int)(54×crit). There
            // is no yield in between.
            float oldDmg = power;
            int ii = 0;
            power = power * 0.3f;
            Vector3 iAdjustedDirection;
            if(myTarget)
                iAdjustedDirection = (myTarget.position - myTransform.position).normalized;
            // Inner damage box: 1.6 on x and 1.2 on z, widened by each enemy's aoeRadiusBonus.
            for (ii = 0; ii < motherBrain.enemyScripts.Length; ii++)
            {
                if (motherBrain.enemyScripts[ii])
                {
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.x - myTransform.position.x) < 1.6f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.z - myTransform.position.z) < 1.2f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                    {
                        if (motherBrain.enemyScripts[ii].health > 0 && motherBrain.enemyScripts[ii].myRenderer.enabled == true)
                            motherBrain.enemyScripts[ii].takeDamage((int)(power * 1.8f * calculateCrit()), (motherBrain.enemyScripts[ii].myTransform.position - myTransform.position).normalized * impactForce * 2.5f, this);
                    }
                }
                else
                    ii = motherBrain.enemyScripts.Length;//skip to the end
            }
            
            bool wasAlreadyUsed;
            // A wider 3.2 by 1.6 scan picks candidates for remainingSHBurn. A candidate is alive,
            // visible, has debuffs[2] above -2.5, and lacks the buffs[8] tint.
            for (ii = 0; ii < motherBrain.enemyScripts.Length; ii++)
            {
                if (motherBrain.enemyScripts[ii])
                {
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.x - myTransform.position.x) < 3.2f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.z - myTransform.position.z) < 1.6f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                    {
                        if (motherBrain.enemyScripts[ii].debuffs[2] > -2.5f)
                        {
                            if (motherBrain.enemyScripts[ii].health > 0 && motherBrain.enemyScripts[ii].myRenderer.enabled == true && motherBrain.enemyScripts[ii].debuffColor != new Color(.4f, .26f, .07f))
                            {
                                wasAlreadyUsed = false;
                                int i = 0;
                                // Linear search over remainingSHBurn. An enemy not already present
                                // is written into its last slot, so after the scan that slot holds
                                // the last new candidate in array order.
                                for(i = 0; i < remainingSHBurn.Length; i++)
                                    if(motherBrain.enemyScripts[ii] == remainingSHBurn[i])
                                        wasAlreadyUsed = true;
                                if(wasAlreadyUsed != true)
                                    remainingSHBurn[remainingSHBurn.Length-1] = motherBrain.enemyScripts[ii];
                            }
                        }
                    }
                }
                else
                    ii = motherBrain.enemyScripts.Length;//skip to the end
            }
            power = oldDmg;
        }
        else if (characterClass == 3)
        {
            // Class 3: a 2.2 by 1.2 box for power×crit with plain impactForce.
            int ii = 0;
            Vector3 iAdjustedDirection;
            if (myTarget)
                iAdjustedDirection = (myTarget.position - myTransform.position).normalized;
            for (ii = 0; ii < motherBrain.enemyScripts.Length; ii++)
            {
                if (motherBrain.enemyScripts[ii])
                {
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.x - myTransform.position.x) < 2.2f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                        if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.z - myTransform.position.z) < 1.2f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                        {
                            if (motherBrain.enemyScripts[ii].health > 0 && motherBrain.enemyScripts[ii].myRenderer.enabled == true)
                                motherBrain.enemyScripts[ii].takeDamage((int)(power * calculateCrit()), (motherBrain.enemyScripts[ii].myTransform.position - myTransform.position).normalized * impactForce, this);
                        }
                }
                else
                    ii = motherBrain.enemyScripts.Length;//skip to the end
            }
        }
        else if (characterClass == 6)
        {
            int ii = 0;
            Vector3 iAdjustedDirection;
            if (myTarget)
                iAdjustedDirection = (myTarget.position - myTransform.position).normalized;
            // Class 6: the x reach grows from 1.8 to 2.6 while buffs[15] is active; the z reach
            // stays 1.2.
            float myAOE = 1.8f;
            if (buffs[15] > 0)
                myAOE = 2.6f;
            for (ii = 0; ii < motherBrain.enemyScripts.Length; ii++)
            {
                if (motherBrain.enemyScripts[ii])
                {
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.x - myTransform.position.x) < myAOE + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                        if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.z - myTransform.position.z) < 1.2f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                        {
                            if (motherBrain.enemyScripts[ii].health > 0 && motherBrain.enemyScripts[ii].myRenderer.enabled == true)
                                motherBrain.enemyScripts[ii].takeDamage((int)(power * 1 * calculateCrit()), (motherBrain.enemyScripts[ii].myTransform.position - myTransform.position).normalized * impactForce, this);
                        }
                }
                else
                    ii = motherBrain.enemyScripts.Length;//skip to the end
            }
        }
        else if (characterClass == 7)
        {
            // Class 7 raises the shared flags and starts pounce as its own coroutine, so this
            // method returns at once. Time.timeScale is forced to 1 in case a finisher slowdown
            // was active.
            motherBrain.disableSpecials = true;
            Time.timeScale = 1;
            noHitReact = true;
            motherBrain.dimBackground = true;
            mySounds[4].Play();
            StartCoroutine(pounce());
        }
        else if (characterClass == 8)
        {
            int ii = 0;
            Vector3 iAdjustedDirection;
            if(myTarget)
                iAdjustedDirection = (myTarget.position - myTransform.position).normalized;
            // Class 8 uses the same reach rules as class 6, with 1.75× damage and doubled
            // knockback.
            float myAOE = 1.8f;
            if(buffs[15] > 0)
                myAOE = 2.6f;
            for (ii = 0; ii < motherBrain.enemyScripts.Length; ii++)
            {
                if (motherBrain.enemyScripts[ii])
                {
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.x - myTransform.position.x) < myAOE + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                    if (Mathf.Abs(motherBrain.enemyScripts[ii].myTransform.position.z - myTransform.position.z) < 1.2f + motherBrain.enemyScripts[ii].aoeRadiusBonus)
                    {
                        if (motherBrain.enemyScripts[ii].health > 0 && motherBrain.enemyScripts[ii].myRenderer.enabled == true)
                            motherBrain.enemyScripts[ii].takeDamage((int)(power * 1.75f * calculateCrit()), (motherBrain.enemyScripts[ii].myTransform.position - myTransform.position).normalized * impactForce * 2, this);
                    }
                }
                else
                    ii = motherBrain.enemyScripts.Length;//skip to the end
            }
        }
        // Every branch here finishes synchronously on the first step; class 7's timed work
        // continues in pounce.
        yield break;
    }
}
