/*
 * Sets up a party member for the congratulations screen, rolls crits, handles death, and runs
 * timed heal, buff, projectile and counterattack actions. Each casting coroutine starts the cast
 * animation, waits through a short wind-up, then checks that AIState is still 2 and the target is
 * alive before applying anything, so an action interrupted during the wait has no effect. They
 * share tempAllyScript, actionTimer, AIState and myTarget with the rest of the class, and take
 * buff durations and magnitudes from motherBrain. retaliate holds AIState at 100 and sets
 * midAction until its swing ends.
 */
using UnityEngine;
using System.Collections;

public partial class PartyMember : MonoBehaviour {
	
	public virtual void congratsScreenInitialize () {	
		myTransform = transform;
		myAnimation = animation;
		// The "geometry" child must exist; otherwise Find yields null and GetComponent throws.
		myRenderer = myTransform.Find("geometry").GetComponent(typeof(Renderer)) as Renderer;
        mainHandBone = myTransform.Find("arm_l/weapon");

        // Only classes 2 and 7 get an off-hand bone here; for any other class offHandBone keeps
        // its earlier value.
        if(characterClass == 2)
            offHandBone = myTransform.Find("shield");
        else if(characterClass == 7)
            offHandBone = myTransform.Find("arm_r/weapon2");
		
		if(myWeapon) {
			// Zeroing local position and rotation snaps the weapon exactly onto the hand bone.
			myWeapon.parent = mainHandBone;
			myWeapon.localPosition = new Vector3(0, 0, 0);
			myWeapon.localEulerAngles = new Vector3(0, 0, 0);
			myWeaponAnimation = myWeapon.GetComponent(typeof(Animation)) as Animation;
		}	

        if(myOffhand) {
            myOffhand.parent = offHandBone;
			myOffhand.localPosition = new Vector3(0, 0, 0);
			myOffhand.localEulerAngles = new Vector3(0, 0, 0);
		}	
		
		// If no texture exists at this Resources path, Load returns null and the material loses
		// its texture.
		myRenderer.material.mainTexture = (Texture)Resources.Load("DynamicTextures/" + myTextureName);
		
		// initialize animation
		myAnimation.Play("run");
    }
    
	
	/// <summary>
	/// Returns a damage multiplier. With critChance 20, Range(0,100) gives 0–99, and only 0–20 give
	/// 2, so 21 of 100 rolls crit.
	/// </summary>
	public virtual int calculateCrit () {
		if(critChance <= 0)
			return 1;
		else
			return Random.Range(0, 100) > critChance ? 1 : 2;
	}
	
	public virtual IEnumerator deathSequence () {
		bool allDead = true;
		// Empty slots are skipped, and any living member clears allDead.
		for(int i = 0; i < motherBrain.playerScripts.Length; i++) {
			if(motherBrain.playerScripts[i] && motherBrain.playerScripts[i].health > 0)
				allDead = false;
		}
		
		if(allDead) {
			motherBrain.disableInput = true;
			// The levelComplete guard keeps defeatSequence from starting twice when several
			// members die.
			if(!motherBrain.levelComplete)
				motherBrain.StartCoroutine(motherBrain.defeatSequence());
			motherBrain.levelComplete = true;
		}
		
		if(motherBrain.leaderScript == this)
			motherBrain.StartCoroutine(motherBrain.disableActionBar());
		
		// Empties all six melee slots and the attacker count so enemies stop counting this member.
		for(int slot = 0; slot < 6; slot++)
			meleeOccupants[slot] = null;
		attackers = 0;
		
		myTransform.gameObject.layer = 11;
		myAnimation.Stop();
		myAnimation.Play("hideHealth");
		myAnimation.Play("death");
		
		Vector3 blinkScale = blinkingBone.localScale;
		blinkScale.y = 1;
		blinkingBone.localScale = blinkScale;
		
		// Only AIType 3 holds a melee slot on its target, so only it frees that slot.
		if(myTargetEnemyScript != null && AIType == 3)
			myTargetEnemyScript.purgePosition(meleeSlot);
		
		yield return new WaitForSeconds(2);
		
		// blink in and out before leaving the field
		for(int blink = 0; blink < 7; blink++) {
			Vector3 hiddenPosition = myTransform.position;
			hiddenPosition.y = 100;
			myTransform.position = hiddenPosition;
			yield return new WaitForSeconds(0.06f);
			
			Vector3 shownPosition = myTransform.position;
			shownPosition.y = 0;
			myTransform.position = shownPosition;
			yield return new WaitForSeconds(0.06f);
		}
		
		// The member ends the sequence at x = 10.
		Vector3 finalPosition = myTransform.position;
		finalPosition.x = 10;
		myTransform.position = finalPosition;
	}
	
	
	public virtual IEnumerator castHeal (Transform healTarget) {
		tempAllyScript = healTarget.GetComponent("PartyMember") as PartyMember;
		
		// A target without a PartyMember component cancels the action and returns the caster to
		// idle.
		if(tempAllyScript) {
			// A dead target gets no cast animation, but the wait still runs and the later health
			// check drops it.
			if(tempAllyScript.health > 0) {
				myAnimation.Stop("cast");
				myAnimation.Play("cast");
				myWeaponAnimation.Stop();
				myWeaponAnimation.Play("cast");
				actionTimer = 0;
			}
			
			yield return new WaitForSeconds(0.3f);
			
			// Fetched again because the target may have changed during the wind-up.
			tempAllyScript = healTarget.GetComponent("PartyMember") as PartyMember;
			if(AIState == 2 && tempAllyScript.health > 0) {
				// passives[0] == -1 adds 15% to the heal: power 100 heals 115.
				if(passives[0] == -1)
					tempAllyScript.heal((int)(power * 1.15f), this);
				else
					tempAllyScript.heal((int)power, this);
				
				// Buff 4 takes priority over buff 6 when scaling the heal-over-time magnitude.
				if(passives[1] == -1) {
					tempAllyScript.buffs[12] = motherBrain.buffDurations[12];
					if(buffs[4] > 0)
						tempAllyScript.directHealHotMagnitude = power * motherBrain.buffMagnitudes[12] * motherBrain.buffMagnitudes[4];
					else if(buffs[6] > 0)
						tempAllyScript.directHealHotMagnitude = power * motherBrain.buffMagnitudes[12] * motherBrain.buffMagnitudes[6];
					else
						tempAllyScript.directHealHotMagnitude = power * motherBrain.buffMagnitudes[12];
				}
				else if(passives[1] == 1)
					tempAllyScript.buffs[13] = motherBrain.buffDurations[13];
				
				myEffects[0].activate(healTarget.position, healTarget);
				mySounds[1].Play();
				
				// Heals the caster for half power only when the heal target is someone else.
				if(passives[3] == 1 && healTarget != myTransform) {
					heal((int)(power * 0.5f), this);
					myEffects[1].activate(myTransform.position, myTransform);
				}
				
				// Splashes 30% of power to living allies within 2.5 units of the target, leaving
				// out the target itself. Power 100 gives 30 each, and the caster can receive it
				// too.
				if(passives[0] == 1) {
					for(int i = 0; i < motherBrain.playerScripts.Length; i++) {
						PartyMember ally = motherBrain.playerScripts[i];
						if(ally && ally.health > 0 && Vector3.Distance(ally.myTransform.position, healTarget.position) <= 2.5f && ally.myTransform != healTarget)
							ally.heal((int)(0.3f * power), this);
					}
				}
			}
			else if(AIState == 2 && tempAllyScript.health <= 0) {
				// The target died during the wind-up, so the caster drops it and idles.
				AIState = 0;
				myAnimation.CrossFade("idle", 0.25f);
				myTarget = null;
			}
		}
		else {
			myTarget = null;
			AIState = 0;
			myAnimation.Play("idle");
		}
	}
	
	
	public virtual IEnumerator castBuff (Transform buffTarget) {
		tempAllyScript = buffTarget.GetComponent("PartyMember") as PartyMember;
		
		if(tempAllyScript) {
			if(tempAllyScript.health > 0) {
				myAnimation.Stop("cast");
				myAnimation.Play("cast");
				actionTimer = 0;
			}
			
			yield return new WaitForSeconds(0.23f);
			
			tempAllyScript = buffTarget.GetComponent("PartyMember") as PartyMember;
			if(AIState == 2 && tempAllyScript.health > 0) {
				tempAllyScript.buffs[14] = motherBrain.buffDurations[14];
				
				// passives[0] decides which stat gets the 1.5× factor: with power 40, a value of 1
				// gives 60 power and 40 armor, and -1 gives the reverse.
				if(passives[0] == 1) {
					tempAllyScript.bardBuffPower = (int)(power * 1.5f);
					tempAllyScript.bardBuffArmor = (int)power;
				}
				else if(passives[0] == -1) {
					tempAllyScript.bardBuffPower = (int)power;
					tempAllyScript.bardBuffArmor = (int)(power * 1.5f);
				}
				else {
					tempAllyScript.bardBuffPower = (int)power;
					tempAllyScript.bardBuffArmor = (int)power;
				}
				
				if(passives[2] != 0)
					tempAllyScript.buffs[18] = motherBrain.buffDurations[18];
				if(passives[3] == 1)
					tempAllyScript.buffs[22] = motherBrain.buffDurations[22];
				
				myEffects[0].activate(buffTarget.position, buffTarget);
				mySounds[0].Play();
				
				tempAllyScript.colorSpeed = 0.7f;
				tempAllyScript.activateColors();
				
				// Red and blue are written separately, and each write reads the current colour
				// back first.
				Color tint = tempAllyScript.myRenderer.material.color;
				tint.r = 0.4f;
				tempAllyScript.myRenderer.material.color = tint;
				
				tint = tempAllyScript.myRenderer.material.color;
				tint.b = 0.5f;
				tempAllyScript.myRenderer.material.color = tint;
			}
			else if(AIState == 2 && tempAllyScript.health <= 0) {
				AIState = 0;
				myAnimation.CrossFade("idle", 0.25f);
				myTarget = null;
			}
		}
		else {
			AIState = 0;
			myTarget = null;
			myAnimation.Play("idle");
		}
	}
	
	
	public virtual IEnumerator castProjectile (Transform projectileTarget) {
		// A random pitch between 0.9 and 1.1 varies repeated casts.
		mySounds[0].pitch = Random.Range(0.9f, 1.1f);
		mySounds[0].Play();
		myAnimation.Stop("cast");
		myAnimation.Play("cast");
		myWeaponAnimation.Stop();
		myWeaponAnimation.Play("cast");
		actionTimer = 0;
		
		yield return new WaitForSeconds(0.15f);
		
		// localScale.x holds the facing sign, so the projectile spawns 0.9 units in front of the
		// caster.
		if(AIState == 2)
			myEffects[0].activate(myTransform.position + new Vector3(myTransform.localScale.x * 0.9f, 0, 0), projectileTarget);
	}
	
	
	public virtual IEnumerator retaliate (EnemyScript whoHitMe) {
		midAction = true;
		// State 100 marks a counterattack, and it is reset to 2 at the end whatever the state was
		// before.
		AIState = 100;
		
		// face the attacker
		if(myTransform.position.x > whoHitMe.myTransform.position.x && myTransform.localScale.x != -1) {
			Vector3 facing = myTransform.localScale;
			facing.x = -1;
			myTransform.localScale = facing;
			updateHealthBar(1);
		}
		else if(myTransform.position.x <= whoHitMe.myTransform.position.x && myTransform.localScale.x != 1) {
			Vector3 facing = myTransform.localScale;
			facing.x = 1;
			myTransform.localScale = facing;
			updateHealthBar(1);
		}
		
		basicAction.speed = 1.75f;
		myAnimation.Stop("attack");
		myAnimation.Play("attack");
		
		// The hit timing is scaled to the 1.75× attack speed: a meleeOffset of 0.7 waits 0.4 s.
		yield return new WaitForSeconds(meleeOffset / 1.75f);
		
		Vector3 hitDirection = (whoHitMe.myTransform.position - myTransform.position).normalized;
		if(critChance > 0 && Random.Range(0, 100) <= critChance)
			whoHitMe.takeDamage((int)(power * 2), hitDirection * impactForce, this);
		else
			whoHitMe.takeDamage((int)power, hitDirection * impactForce, this);
		
		// Range(1,101) gives 1–100, so this is a 5% chance, applied only while debuff 3 has 3 or
		// less remaining.
		if(passives[0] == 1 && Random.Range(1, 101) <= 5 && whoHitMe.debuffs[3] <= 3) {
			whoHitMe.debuffs[3] = 3f;
			whoHitMe.debuffs[4] = 0.15f;
		}
		
		myEffects[0].activate(whoHitMe.myTransform.position + new Vector3(0, 0, -0.05f), null);
		
		// Picks a hit sound from the first totalMeleeSounds entries.
		int soundIndex = Random.Range(0, totalMeleeSounds);
		mySounds[soundIndex].pitch = Random.Range(0.95f, 1.05f);
		mySounds[soundIndex].Play();
		
		yield return new WaitForSeconds(0.35f);
		
		midAction = false;
		AIState = 2;
		basicAction.speed = 1;
	}
}
