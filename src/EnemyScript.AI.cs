using UnityEngine;
using System.Collections;

public partial class EnemyScript : MonoBehaviour {

	// The debuffs (indices of debuffs, debuffDurations and debuffMagnitudes): 0 poison, 1 paralysis,
	// 2 sunder, 3 freeze, whose slow (a speed factor) is debuffs[4], 5 fear, 6 decrepit, 7 weakness,
	// 8 stun, 9 meteor burn, 10 conflagration, 11 plague, 12 bael, 13 scary, 14 weakness.
	
	/// <summary>
	/// Runs once per frame while alive. AIState -1 (just spawned) stands up first: the spawn clip
	/// plays standingAnimLength seconds before a target is picked. 1 (no target, or it died) picks
	/// again. 0 walks to the melee slot on the target, or just onto the field for a ranged enemy,
	/// and attacks once actionTimer reaches primaryActionCooldown; a chaotic enemy picks a new
	/// random target after each swing. -2 (held by the tutorial) and -100 (dying) wait. Stun and
	/// paralysis stop everything, fear makes it run around, freeze slows it by debuffs[4].
	/// </summary>
	public virtual void AI() {
		var slow = 1f;
		if(debuffs[3] > 0) slow = debuffs[4];
		// A stunned swing stops where it is, and meleeAttack lands no hit while its speed is 0.
		if(basicAction) basicAction.speed = (debuffs[1] > 0 || debuffs[8] > 0) ? 0 : slow;
		
		if(AIState == -2 || AIState == -100) {
		}
		else if(debuffs[1] > 0 || debuffs[8] > 0) {
			if(debuffs[1] > 0 && paralyzeLoop.weight != 1) myAnimation.CrossFade("paralyzed", 0.1f);
			else if(debuffs[1] <= 0 && run.weight > 0) myAnimation.CrossFade("idle", 0.1f);
		}
		else if(debuffs[5] > 0) {
			// Fear: runs to fearLocation, and on to a new random spot once there or after fearTimer.
			fearTimer -= Time.deltaTime;
			if(fearTimer <= 0 || Vector3.Distance(myTransform.position, fearLocation) <= 0.07f) {
				fearLocation = new Vector3(Random.Range(-motherBrain.edge + 0.7f, motherBrain.edge - 0.7f), 0, Random.Range(motherBrain.floor + 0.9f, motherBrain.cieling - 0.8f));
				fearTimer = Random.Range(0.6f, 1f);
			}
			moveVector = (fearLocation - myTransform.position).normalized;
			faceToward(moveVector.x);
			myTransform.position += moveVector * moveSpeed * slow * Time.deltaTime;
			myAnimation.CrossFade("fear", 0.1f);
			fearLoop.speed = moveSpeed * runSpeedScale * slow;
		}
		else if(AIState == -1) {
			if(!spawnAnim || spawnAnim.weight == 0 || spawnAnim.time >= standingAnimLength) acquireRandomTarget();
		}
		else if(AIState == 1 || myTarget == null || myTargetScript == null || myTargetScript.health <= 0) {
			acquireRandomTarget();
			if(AIState == 1 && run.weight > 0) myAnimation.CrossFade("idle", 0.2f);
		}
		else if(AIState == 0) {
			actionTimer += Time.deltaTime * slow;
			
			if(isMelee) {
				movementTarget = myTarget.position + myTargetScript.meleePositions[meleeSlot];
			} else {
				// Ranged enemies shoot from where they stand, once inside the field.
				movementTarget = new Vector3(Mathf.Clamp(myTransform.position.x, -motherBrain.edge + 0.7f, motherBrain.edge - 0.7f), 0, Mathf.Clamp(myTransform.position.z, motherBrain.floor + 0.9f, motherBrain.cieling - 0.8f));
			}
			
			if(Vector3.Distance(myTransform.position, movementTarget) > 0.07f && !(basicAction && basicAction.weight == 1)) {
				moveVector = (movementTarget - myTransform.position).normalized;
				// Backpeddlers keep facing the target and play the run clip backwards when moving
				// away from it; the others turn to where they go.
				if(canBackpeddle) faceToward(myTarget.position.x - myTransform.position.x);
				else faceToward(moveVector.x);
				myTransform.position += moveVector * moveSpeed * slow * Time.deltaTime;
				myAnimation.CrossFade("run", 0.1f);
				run.speed = moveSpeed * runSpeedScale * slow * MathVectorFunctions.posNeg(-moveVector.x * myTransform.localScale.x);
			} else {
				faceToward(myTarget.position.x - myTransform.position.x);
				if(actionTimer >= primaryActionCooldown) {
					if(isMelee) StartCoroutine(meleeAttack());
					else StartCoroutine(specialAttack("attack", 0));
				}
				else if(run.weight > 0) myAnimation.CrossFade("idle", 0.2f);
				
				// Special moves come round every cooldownMin to cooldownMax seconds, in place of a swing.
				for(i = 0; i < specialMoves.Length; i++) {
					specialMoves[i].timer -= Time.deltaTime * slow;
					if(specialMoves[i].timer <= 0 && !(basicAction && basicAction.weight == 1)) {
						specialMoves[i].timer = Random.Range(specialMoves[i].cooldownMin, specialMoves[i].cooldownMax);
						StartCoroutine(specialAttack(specialMoves[i].moveName, 2 + i));
					}
				}
			}
			
			// Reset
			if(basicAction && basicAction.weight == 1 && basicAction.normalizedTime >= 0.85f) {
				if(chaotic) acquireRandomTarget();
				else myAnimation.CrossFade("idle", 0.15f);
			}
		}
	}
	
	/// <summary>
	/// Plays clip and, after meleeOffset, sends the effect myEffects[whichEffect] from this enemy to
	/// its target (a projectile hits it through EffectScript.damagePlayer). Ranged enemies shoot
	/// their basic attack (effect 0) this way, special move i uses effect 2 + i.
	/// </summary>
	public virtual IEnumerator specialAttack(string clip, int whichEffect) {
		myAnimation.Stop(clip);
		myAnimation.Play(clip);
		actionTimer = 0;
		yield return new WaitForSeconds(meleeOffset);
		if(myTarget != null && AIState == 0 && health > 0 && debuffs[1] <= 0 && debuffs[8] <= 0) {
			myEffects[whichEffect].activate(myTransform.position, myTarget);
		}
	}
	
	private void faceToward(float xDirection) {
		// x scale 1 looks toward -x.
		if(xDirection < 0 && myTransform.localScale.x != 1) {
			setLocalScaleX(myTransform, 1);
			updateHealthBar(1);
		} else if(xDirection > 0 && myTransform.localScale.x != -1) {
			setLocalScaleX(myTransform, -1);
			updateHealthBar(1);
		}
	}
	
	/// <summary>
	/// Counts the debuff timers down to 0 (debuffs[4], the slow of the freeze, ends with it) and a
	/// debuff that ends takes its tint with it. Poison, meteor, conflagration, plague and bael hurt
	/// by their magnitudes each second, and can kill.
	/// </summary>
	public virtual void handleDebuffs() {
		for(i = 0; i < debuffs.Length; i++) {
			if(i != 4 && debuffs[i] > 0) {
				debuffs[i] -= Time.deltaTime;
				if(debuffs[i] <= 0) {
					debuffs[i] = 0;
					if(i == 3) debuffs[4] = 0;
					if(i == mostRecentDebuff) {
						mostRecentDebuff = -1;
						debuffColor = new Color(0.25f, 0.25f, 0.25f);
						activateColors();
					}
				}
			}
		}
		
		var damageOverTime = 0f;
		if(debuffs[0] > 0) damageOverTime += poisonMagnitude;
		if(debuffs[9] > 0) damageOverTime += meteorDotMagnitude;
		if(debuffs[10] > 0) damageOverTime += conflagDotMagnitude;
		if(debuffs[11] > 0) damageOverTime += plagueDotMagnitude;
		if(debuffs[12] > 0) damageOverTime += baelDotMagnitude;
		if(damageOverTime > 0 && !invincible) {
			health -= damageOverTime * Time.deltaTime;
			updateHealthBar(0);
			if(health <= 0) {
				if(specialDeath == 1) StartCoroutine(goblinBossDeath());
				else if(specialDeath == 2) StartCoroutine(spiderBossDeath());
				else if(specialDeath == 3) StartCoroutine(oozeBossSplit());
				else if(specialDeath == 4) StartCoroutine(lichBossDeath());
				else StartCoroutine(die());
			}
		}
	}
	
	/// <summary>
	/// The ooze boss drips: its effect 2 stays on it, started again whenever it ends, also while
	/// it falls apart.
	/// </summary>
	public virtual void residualEffects() {
		if(!myEffects[2].enabled) myEffects[2].activate(myTransform.position, myTransform);
	}
	
	/// <summary>
	/// The end of every death, once the corpse is done, as a party member's death ends: its melee
	/// slots are cleared (their heroes let it go) and its own given back; 2 seconds later it blinks out and leaves the field
	/// for its pool (x 10, health 0, upright again), where spawn can bring it back, and MotherBrain
	/// counts the kill.
	/// </summary>
	public virtual IEnumerator returnToPool() {
		for(var slot = 0; slot < 6; slot++) {
			// The heroes on it lose it as their target and go back to looking for one.
			if(meleeOccupants[slot] && meleeOccupants[slot].myTargetEnemyScript == this) meleeOccupants[slot].myTarget = null;
			meleeOccupants[slot] = null;
		}
		attackers = 0;
		if(myTargetScript != null && isMelee) myTargetScript.purgePosition(meleeSlot);
		myTarget = null;
		myTargetScript = null;
		
		yield return new WaitForSeconds(2);
		for(var blink = 0; blink < 7; blink++) {
			myTransform.position = new Vector3(myTransform.position.x, 100, myTransform.position.z);
			yield return new WaitForSeconds(0.06f);
			myTransform.position = new Vector3(myTransform.position.x, 0, myTransform.position.z);
			yield return new WaitForSeconds(0.06f);
		}
		
		myTransform.position = new Vector3(10, 0, myTransform.position.z);
		myTransform.rotation = new Quaternion(0, myTransform.rotation.y, myTransform.rotation.z, myTransform.rotation.w);
		health = 0;
		motherBrain.activeEnemies--;
		motherBrain.totalKills++;
		motherBrain.updateScore();
	}
	
	/// <summary>
	/// Each active channel eases back to debuffColor, then its flag clears.
	/// </summary>
	public virtual void shaderAnimation() {
		Color tempColor = myRenderer.material.color;
		float step = Time.deltaTime * colorSpeed * (1 / Time.timeScale);
		if(redAnim) {
			tempColor.r = easeToward(tempColor.r, debuffColor.r, step);
			redAnim = tempColor.r != debuffColor.r;
		}
		if(greenAnim) {
			tempColor.g = easeToward(tempColor.g, debuffColor.g, step);
			greenAnim = tempColor.g != debuffColor.g;
		}
		if(blueAnim) {
			tempColor.b = easeToward(tempColor.b, debuffColor.b, step);
			blueAnim = tempColor.b != debuffColor.b;
		}
		myRenderer.material.color = tempColor;
	}
	
	private static float easeToward(float from, float to, float step) {
		if(from > to) {
			return from - step < to ? to : from - step;
		}
		return from + step > to ? to : from + step;
	}
	
	public virtual void activateColors() {
		redAnim = true;
		greenAnim = true;
		blueAnim = true;
	}
	
	/// <summary>
	/// A light grey that fades back, shown while a drag points at this enemy.
	/// </summary>
	public virtual void flash() {
		colorSpeed = 1.1f;
		activateColors();
		myRenderer.material.color = new Color(0.55f, 0.55f, 0.55f);
	}
	
	/// <summary>
	/// With sound off, every sound of this enemy is set to volume 0.
	/// </summary>
	public virtual void muteSoundEffects() {
		if(!motherBrain.DB.soundEnabled) {
			for(i = 0; i < mySounds.Length; i++) {
				mySounds[i].volume = 0;
			}
		}
	}
}
