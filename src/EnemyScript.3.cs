using UnityEngine;
using System.Collections;

public partial class EnemyScript : MonoBehaviour {

	/// <summary>
	/// Runs once per frame while alive. AIState -1 (just spawned on the field) and 1 (no target)
	/// look for a target; 0 walks to the melee slot on the target and attacks once actionTimer
	/// reaches primaryActionCooldown; other states (-2 held by the tutorial, -100 dying) wait.
	/// </summary>
	public virtual void AI() {
		if(AIState == -1 || AIState == 1 || (AIState == 0 && (myTargetScript == null || myTargetScript.health <= 0))) {
			acquireRandomTarget();
		} else if(AIState == 0 && myTarget != null) {
			actionTimer += Time.deltaTime;
			// Facing: x scale 1 looks toward -x.
			if(myTarget.position.x < myTransform.position.x && myTransform.localScale.x != 1) {
				setLocalScaleX(myTransform, 1);
				updateHealthBar(1);
			} else if(myTarget.position.x > myTransform.position.x && myTransform.localScale.x != -1) {
				setLocalScaleX(myTransform, -1);
				updateHealthBar(1);
			}
			
			if(isMelee) {
				movementTarget = myTarget.position + myTargetScript.meleePositions[meleeSlot];
			} else {
				movementTarget = myTransform.position;
			}
			
			if(Vector3.Distance(myTransform.position, movementTarget) > 0.07f && (basicAction == null || basicAction.weight != 1)) {
				moveVector = (movementTarget - myTransform.position).normalized;
				myTransform.position += moveVector * moveSpeed * Time.deltaTime;
				myAnimation.CrossFade("run", 0.1f);
				run.speed = moveSpeed * runSpeedScale;
			} else if(actionTimer >= primaryActionCooldown && basicAction != null) {
				StartCoroutine(meleeAttack());
			} else if(run.weight > 0) {
				myAnimation.CrossFade("idle", 0.2f);
			}
		}
	}
	
	/// <summary>
	/// Counts the debuff timers down to 0. debuffs[4] is the slow of the freeze (debuffs[3]) and
	/// is cleared when the freeze ends.
	/// </summary>
	public virtual void handleDebuffs() {
		for(i = 0; i < debuffs.Length; i++) {
			if(i != 4 && debuffs[i] > 0) {
				debuffs[i] -= Time.deltaTime;
				if(debuffs[i] <= 0) {
					debuffs[i] = 0;
					if(i == 3) {
						debuffs[4] = 0;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The ooze boss's lingering effects.
	/// </summary>
	public virtual void residualEffects() {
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
