/*
 * Runs a party member's combat behaviour: regeneration, facing, movement, auto-targeting, attacks,
 * damage intake and death. AI() is a state machine driven by AIState (0 idle and scanning, 1
 * moving to a commanded spot, 2 engaged, 3 pouncing, 5 special pending) and AIType (3 martial, 2
 * mage, 1 healer). Each call runs exactly one branch, then resets movementTarget unless the member
 * is in state 1. takeDamage shares myTarget, myTargetEnemyScript and AIState with AI(), so an idle
 * member that is hit starts fighting back. findMovementTarget needs both target fields set before
 * it is called. handleCooldowns counts down the three special slots and briefly flashes the
 * leader's icons through handleCooldowns2.
 */
using UnityEngine;
using System.Collections;

public partial class PartyMember : MonoBehaviour {

	/// <summary>
	/// Every timer and every movement step is scaled by Time.deltaTime, so this method expects to
	/// be called once per frame.
	/// </summary>
	public virtual void AI () {

		// Regeneration runs only while alive. A bonusHealing of 0 means no multiplier, not zero
		// healing. For example, regen 2, deltaTime .02 and bonusHealing 1.5 add 0.06 health.
		if(passiveRegen > 0 && health > 0) {

			if(bonusHealing != 0) health += passiveRegen*Time.deltaTime*bonusHealing;
			else health += passiveRegen*Time.deltaTime;

			// Clamp so regeneration never pushes health past maxHealth.
			if(health > maxHealth) health = maxHealth;

			updateHealthBar(0);
		}
		
		// Handling Special Targeting
		if(specialAwaitingTarget > -1 && myTarget) {
			
			// Setting state 5 sends the main branch chain below into its empty first case, so no
			// normal movement or attack runs while the special waits on its target.
			AIState = 5;
			
			// Flipping Check
			if(myTarget.position.x < myTransform.position.x) {
				if(myTransform.localScale.x != -1) {
					myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
					updateHealthBar(1);
				}
			}
			else if(myTarget.position.x >= myTransform.position.x) {
				if(myTransform.localScale.x != 1) {
					myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
					updateHealthBar(1);
				}
			}
			
			// The coroutine is started on every frame that specialAwaitingTarget stays above -1
			// and a target exists.
			StartCoroutine(performSpecial(specialAwaitingTarget));
		}
		
		// Fleeing only overrides idle, moving and engaged states; a pounce (3) or a pending
		// special (5) carries on. invincible is set here but is not cleared anywhere in this
		// method.
		if(flee && (AIState == 0 || AIState == 1 || AIState == 2)) {
			invincible = true;
			
			if(myTransform.localScale.x != -1) {
				myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
				updateHealthBar(1);
			}
			
			myAnimation.Play("run");
			// The run animation plays at double rate while the member moves left at 1.5 times
			// moveSpeed.
			run.speed = moveSpeed*runAnimMod*2.0f;
			myTransform.position = new Vector3(myTransform.position.x - Time.deltaTime*(moveSpeed*1.5f), myTransform.position.y, myTransform.position.z);
			
		}
		else if(buffs[25] > 0 && AIState != 3) {
			// While buff 25 is active, every state except pounce is frozen on the stun animation,
			// and nothing else in the chain runs that frame.
			myAnimation.Play("stun");	
		}
		else {
		
			// Dead members and members with a pending special do nothing here, but the
			// movementTarget reset at the end still runs.
			if(AIState == 5 || health <= 0) {
			}
			else if(AIState == 0) {
				
				// Together with the next check, idle is requested unless the basic attack is at
				// full weight and less than 80% done.
				if(basicAction.normalizedTime >= 0.8f && basicAction.weight == 1) {
					myAnimation.CrossFade("idle", 0.2f);
				}
				if(basicAction.weight != 1) {
					myAnimation.CrossFade("idle", 0.2f);
				}
				
				// Enemy Auto-Targetting
				if(AIType == 3 && !motherBrain.DB.tutorial){
					if(myTarget == null && myTargetEnemyScript == null) {
						autoAttackTimer -= Time.deltaTime;
						if(autoAttackTimer <= 0 && basicAction.weight != 1 && commandPending == false) {
							
							autoAttackTimer = .5f;
							
							// A null entry ends the scan, so enemies after the first empty slot
							// are never considered.
							for(var i = 0; i < motherBrain.enemyScripts.Length; i++) {
								if(motherBrain.enemyScripts[i]) {					
									if(Vector3.Distance(motherBrain.enemyScripts[i].myTransform.position, myTransform.position) < 1.5f && motherBrain.enemyScripts[i].attackers < 4) {
										if(motherBrain.enemyScripts[i].health > 0 && motherBrain.enemyScripts[i].myRenderer.enabled == true) { 
											if(motherBrain.enemyScripts[i].invincible == false) {
												myTargetEnemyScript = motherBrain.enemyScripts[i];
												myTarget = myTargetEnemyScript.myTransform;
												// requestPosition hands back the melee slot index
												// that findMovementTarget later uses to offset from
												// the enemy.
												meleeSlot = myTargetEnemyScript.requestPosition(preferBack, this);
												AIState = 2;
												// 100 exceeds normal cooldowns, so the first attack
												// can fire as soon as the member arrives.
												actionTimer = 100.0f;
												
												// Get out of this loop
												i = motherBrain.enemyScripts.Length;
											}
										}
									}
								}
								else {
									// Get out of this loop
									i = motherBrain.enemyScripts.Length;
								}
							}
						}
					}
				}
				else if(AIType == 2){
					// The mage scan matches the martial one, except that its reach is 1.8, there
					// is no attacker cap and no melee slot is requested.
					if(myTarget == null && myTargetEnemyScript == null) {
						autoAttackTimer -= Time.deltaTime;
						if(autoAttackTimer <= 0 && basicAction.weight != 1 && commandPending == false) {
							
							autoAttackTimer = .5f;
							
							for(var i = 0; i < motherBrain.enemyScripts.Length; i++) {
								if(motherBrain.enemyScripts[i]) {					
									if(Vector3.Distance(motherBrain.enemyScripts[i].myTransform.position, myTransform.position) < 1.8f) {
										if(motherBrain.enemyScripts[i].health > 0 && motherBrain.enemyScripts[i].myRenderer.enabled == true) { 
											if(motherBrain.enemyScripts[i].invincible == false) {
												myTargetEnemyScript = motherBrain.enemyScripts[i];
												myTarget = myTargetEnemyScript.myTransform;
												AIState = 2;
												actionTimer = 100.0f;
												
												// Get out of this loop
												i = motherBrain.enemyScripts.Length;
											}
										}
									}
								}
								else {
									// Get out of this loop
									i = motherBrain.enemyScripts.Length;
								}
							}
						}
					}
				}
	
				// Flip fix to compensate for Leader's weird flip
				if(motherBrain.partyFormUp==true) {
					// While the party forms up, idle members are forced to scale 1.
					if(myTransform.localScale.x != 1) {
						myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
						updateHealthBar(1);
					}
				}
			}
			else if(AIType == 3 && (AIState == 2 && myTarget && myTargetEnemyScript && myTargetEnemyScript.AIState != -100)) {
			
				// -------- MARTIAL AI CODE ---------
				
				// Increases Basic Action Timer
				if(buffs[17] > 0) actionTimer += Time.deltaTime*motherBrain.buffMagnitudes[17];
				else if(buffs[16] > 0) actionTimer += Time.deltaTime*1.15f;
				else if(buffs[22] > 0) actionTimer += Time.deltaTime*motherBrain.buffMagnitudes[22];
				else actionTimer += Time.deltaTime;

				// In the engaged branches, scale.x becomes -1 when the target is at or to the
				// right of this member. That is the reverse of the rule used when moving or
				// fleeing, so keep each branch's convention when editing.
				if(myTransform.position.x <= myTarget.position.x) {
					if(myTransform.localScale.x != -1) {
						myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
						updateHealthBar(1);
					}
				}
				else if(myTransform.position.x > myTarget.position.x) {
					if(myTransform.localScale.x != 1) {
						myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
						updateHealthBar(1);
					}
				}
				
				// Becomes true when a melee enemy targeting this member has already reached its
				// own slot around us, or stands closer than our slot offset's length. In either
				// case we stop approaching. For example, with a slot offset of length 0.6 and the
				// enemy 0.5 away, the member stops.
				var finalDestination = false;
				
				if(myTargetEnemyScript.myTargetScript != null) {
					// This is the enemy's own destination: its target's position plus its target's
					// melee offset for the enemy's slot.
					var currentTargetPosition = myTargetEnemyScript.myTarget.position + myTargetEnemyScript.myTargetScript.meleePositions[myTargetEnemyScript.meleeSlot];
					var currentDistance = Vector3.Distance(myTarget.position, myTransform.position);
					if(myTargetEnemyScript.isMelee && myTargetEnemyScript.myTargetScript == this && Vector3.Distance(myTargetEnemyScript.myTransform.position, currentTargetPosition) <= .25f)
						finalDestination = true;
					else if(myTargetEnemyScript.isMelee && myTargetEnemyScript.myTargetScript == this && currentDistance < Vector3.Distance(myTransform.position, myTransform.position+meleePositions[myTargetEnemyScript.meleeSlot]))
						finalDestination = true;
				}
									
				// Move to Enemy and attack
				findMovementTarget();
				// Approach while more than .07 from the slot and not mid-attack. Otherwise the
				// next lines choose between the following. If the cooldown is ready but the slot
				// is still more than .75 away, the member idles. If the cooldown is ready at any
				// other distance, it starts basicMelee. If the cooldown is not ready while
				// running, it idles.
				if(Vector3.Distance(myTransform.position, movementTarget) > .07f && basicAction.weight != 1 && finalDestination == false && specialAction.weight != 1) {
					moveVector = movementTarget - myTransform.position;
					moveVector = moveVector.normalized;
					
					// The charge buff moves at a fixed 9 units per second, ignoring moveSpeed, and
					// spawns trail effects every 0.06 s. These cycle through myEffects 7, 8 and 9,
					// and internalIntCounter is forced back into that range.
					if(buffs[11] > 0) {
						myTransform.position = myTransform.position + moveVector*9.0f*Time.deltaTime;
						myAnimation.CrossFade("charge", 0.05f);
						
						if(internalTimeCounter > .06f) {
							if(internalIntCounter < 7 || internalIntCounter > 9) internalIntCounter = 7;
							internalTimeCounter = 0;
							myEffects[internalIntCounter].activate(myTransform.position, null);
							internalIntCounter++;
							if(internalIntCounter > 9) internalIntCounter = 7;
						}
						else internalTimeCounter += Time.deltaTime;	
					}
					else if(buffs[16] > 0 || buffs[24] > 0) {
						// Buffs 16 and 24 both use the magnitude stored for buff 16. A negative
						// run.speed plays the legs backwards when the facing is opposite to the
						// motion.
						myTransform.position = myTransform.position + moveVector*moveSpeed*Time.deltaTime*motherBrain.buffMagnitudes[16];
						myAnimation.CrossFade("run", .1f);
						
						// Resolving Character - ENEMY directions
						if(myTransform.localScale.x == 1 && moveVector.x < 0 || myTransform.localScale.x == -1 && moveVector.x > 0) run.speed = -moveSpeed*runAnimMod*motherBrain.buffMagnitudes[16];
						else run.speed = moveSpeed*runAnimMod*motherBrain.buffMagnitudes[16];
					}
					else if(buffs[22] > 0) {
						myTransform.position = myTransform.position + moveVector*moveSpeed*Time.deltaTime*motherBrain.buffMagnitudes[22];
						myAnimation.CrossFade("run", .1f);
						
						// Resolving Character - ENEMY directions
						if(myTransform.localScale.x == 1 && moveVector.x < 0 || myTransform.localScale.x == -1 && moveVector.x > 0) run.speed = -moveSpeed*runAnimMod*motherBrain.buffMagnitudes[22];
						else run.speed = moveSpeed*runAnimMod*motherBrain.buffMagnitudes[22];
					}
					else{
						myTransform.position = myTransform.position + moveVector*moveSpeed*Time.deltaTime;
						myAnimation.CrossFade("run", .1f);
						
						// Resolving Character - ENEMY directions
						if(myTransform.localScale.x == 1 && moveVector.x < 0 || myTransform.localScale.x == -1 && moveVector.x > 0) run.speed = -moveSpeed*runAnimMod;
						else run.speed = moveSpeed*runAnimMod;
					}
				}	
				// Performing an attack
				else if(actionTimer >= primaryActionCooldown && basicAction.weight <= 0 && Vector3.Distance(myTransform.position, movementTarget) > .75f) myAnimation.CrossFade("idle", 0.3f);
				else if(actionTimer >= primaryActionCooldown) StartCoroutine(basicMelee(movementTarget));
				else if(run.weight > 0) myAnimation.CrossFade("idle", 0.3f);
				
				
				// Reset
				if(basicAction.normalizedTime >= .85f || specialAction.normalizedTime >= .85f)
					myAnimation.CrossFade("idle", 0.15f);
				
				// -------- END MARTIAL AI CODE -------
			}
			else if((AIType == 3 && AIState == 2 && myTarget == null || AIType == 3 && AIState == 2 && myTargetEnemyScript == null || AIType == 3 && AIState == 2 && myTargetEnemyScript.AIState == -100)
			 || (AIType == 2 && AIState == 2 && myTarget == null || AIType == 2 && AIState == 2 && myTargetEnemyScript == null)) {
				// Drop a half-set target, or a martial one whose death has begun (AIState -100),
				// so the AI goes back to scanning from idle.
				myTarget = null;
				myTargetEnemyScript = null;
				AIState = 0;
				myAnimation.CrossFade("idle", 0.2f);
			}
			else if(AIType == 2 && (AIState == 2 && myTarget && myTargetEnemyScript)) {
				// Mage attacks have no range check: castFireball starts whenever the timer is
				// ready, until the enemy's health reaches 0.
				if(myTargetEnemyScript.health > 0) {
					
					// Increases Basic Action Timer
					if(buffs[22] > 0) actionTimer += Time.deltaTime*motherBrain.buffMagnitudes[22];
					else actionTimer += Time.deltaTime;
					
					// On equal x the first test wins, so the else branch only handles targets
					// strictly to the left.
					if(myTarget.position.x >= myTransform.position.x) {
						if(myTransform.localScale.x != -1) {
							myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
							updateHealthBar(1);
						}
					}
					else if(myTarget.position.x <= myTransform.position.x) {
						if(myTransform.localScale.x != 1) {
							myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
							updateHealthBar(1);
						}
					}
					
					// Attack Enemy if in cast range
					if(actionTimer >= primaryActionCooldown) StartCoroutine(castFireball(myTarget));
					
					// Reset
					if(basicAction.normalizedTime >= .85f || specialAction.normalizedTime >= .85f)
						myAnimation.CrossFade("idle", 0.15f);
				}
				else {
					myTarget = null;
					myTargetEnemyScript = null;
					AIState = 0;
					myAnimation.CrossFade("idle", 0.2f);
				}
			}
			else if(AIType == 1 && (AIState == 2 && myTarget)) {
				
				// -------- HEALER AI CODE ---------
				
				// Increases Basic Action Timer
				if(buffs[22] > 0) actionTimer += Time.deltaTime*motherBrain.buffMagnitudes[22];
				else actionTimer += Time.deltaTime;
				
				// The healer target is only a transform, with no enemy script.
				if(myTarget.position.x >= myTransform.position.x) {
					if(myTransform.localScale.x != -1) {
						myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
						updateHealthBar(1);
					}
				}
				else if(myTarget.position.x <= myTransform.position.x) {
					if(myTransform.localScale.x != 1) {
						myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
						updateHealthBar(1);
					}
				}
				
				// Class 1 heals and class 6 casts the bard buff. Any other class with AIType 1
				// just keeps accumulating actionTimer.
				if(actionTimer >= primaryActionCooldown && characterClass==1)  StartCoroutine(castHeal(myTarget));
				else if(actionTimer >= primaryActionCooldown && characterClass==6)  StartCoroutine(castBardBuff(myTarget));
					
				// Reset
				if(basicAction.normalizedTime >= .9f)
					myAnimation.CrossFade("idle", 0.15f);
				
				// -------- END HEALER AI CODE -------
			}
			else if(AIState == 1) {
				// The arrival threshold is .07. Healers and mages with a remaining target resume
				// state 2 unless the level is complete; martial members always go back to idle.
				if(Vector3.Distance(myTransform.position, movementTarget) <= .07f) {
					myAnimation.CrossFade("idle", 0.15f);
					myAnimation.Play("select");
				
					// Auto Re-Engage Enemies if the target is still waiting
					if((AIType == 1 && myTarget != null) || (AIType == 2 && myTarget != null)) {
						if(motherBrain.levelComplete == false) AIState = 2;
						else AIState = 0;
					}
					else AIState = 0;
				}
				else {
					// Run toward proper location
					moveVector = movementTarget - myTransform.position;
					moveVector = moveVector.normalized;
					// After the level is complete, members walk at plain speed and snap onto the
					// target once within .04.
					if(motherBrain.levelComplete == true) {
						myTransform.position = myTransform.position + moveVector*moveSpeed*Time.deltaTime;
						myAnimation.CrossFade("run", 0.15f);
						run.speed = moveSpeed*runAnimMod;
						
						// Flip Bunny
						if(moveVector.x < 0) {
							if(myTransform.localScale.x != -1) {
								myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						} else if(moveVector.x >= 0) {
							if(myTransform.localScale.x != 1) {
								myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						}
						
						// Final Re-Position if it's close enough
						if(Vector3.Distance(myTransform.position, movementTarget) <= .04f) myTransform.position = movementTarget;
					}
					
					else if(characterClass == 4 && passives[2] != 0) {
						if(teleport.weight != 1) {
							mySounds[2].Play();
							myAnimation.Play("teleport");
							myEffects[13].activate(myTransform.position, null);
							myEffects[14].activate(myTransform.position, null);
						}
						
						if(moveVector.x < 0) {
							if(myTransform.localScale.x != -1) {
								myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						} else if(moveVector.x >= 0) {
							if(myTransform.localScale.x != 1) {
								myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						}
						
						if(teleport.normalizedTime >= 1) {
							activateColors();
							myRenderer.material.color = new Color(1,1,1);
							colorSpeed = 2.0f;
							myTransform.position = movementTarget;
							myEffects[15].activate(myTransform.position, null);
						}
					}
					
					// Move faster
					else if(buffs[16] > 0 || buffs[24] > 0) {
						// Buffs 16 and 24 share buff 16's magnitude here as well.
						myTransform.position = myTransform.position + moveVector*moveSpeed*Time.deltaTime*motherBrain.buffMagnitudes[16];
						myAnimation.CrossFade("run", 0.15f);
						run.speed = moveSpeed*runAnimMod*motherBrain.buffMagnitudes[16];
						
						// Resolving Character - ENEMY directions
						if(moveVector.x < 0) {
							if(myTransform.localScale.x != -1) {
								myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						} else if(moveVector.x >= 0) {
							if(myTransform.localScale.x != 1) {
								myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						}
					}
					// Encourage
					else if(buffs[22] > 0) {
						myTransform.position = myTransform.position + moveVector*moveSpeed*Time.deltaTime*motherBrain.buffMagnitudes[22];
						myAnimation.CrossFade("run", 0.15f);
						run.speed = moveSpeed*runAnimMod*motherBrain.buffMagnitudes[22];
						
						// Resolving Character - ENEMY directions
						if(moveVector.x < 0) {
							if(myTransform.localScale.x != -1) {
								myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						} else if(moveVector.x >= 0) {
							if(myTransform.localScale.x != 1) {
								myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						}
					}
					else {
						myTransform.position = myTransform.position + moveVector*moveSpeed*Time.deltaTime;
						myAnimation.CrossFade("run", 0.15f);
						run.speed = moveSpeed*runAnimMod;
						
						if(moveVector.x < 0) {
							if(myTransform.localScale.x != -1) {
								myTransform.localScale = new Vector3(-1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						} else if(moveVector.x >= 0) {
							if(myTransform.localScale.x != 1) {
								myTransform.localScale = new Vector3(1, myTransform.localScale.y, myTransform.localScale.z);
								updateHealthBar(1);
							}
						}
					}
				}
			}
			else if(AIState == 3) {
				// The pounce keeps moving toward pounceDestination until pounceTimer runs out, and
				// then starts pounce(). If the timer is already at or below 0, state 3 does
				// nothing here.
				moveVector = pounceDestination - myTransform.position;
				moveVector = moveVector.normalized;
				
				if(pounceTimer > 0) {
					myTransform.position = myTransform.position + moveVector*pounceSpeed*Time.deltaTime;
					pounceTimer -= Time.deltaTime;
					
					if(pounceTimer <= 0) StartCoroutine(pounce());
				}
			}
		}
		
		// Outside state 1, movementTarget just mirrors the current position, so only a commanded
		// move keeps its destination from one frame to the next.
		if(AIState != 1) movementTarget = myTransform.position;
		
	}

	public virtual void findMovementTarget () {
		// This needs myTarget and myTargetEnemyScript to be non-null. The slot offset comes from
		// the enemy's meleePositions at our meleeSlot, and the result is clamped into the arena: x
		// within plus or minus (edge - .3), z between floor and cieling. For example, with edge 5
		// a computed x of 4.9 becomes 4.7.
		movementTarget = myTarget.position + myTargetEnemyScript.meleePositions[meleeSlot];

		if(movementTarget.z > motherBrain.cieling) movementTarget.z = motherBrain.cieling;
		if(movementTarget.x > motherBrain.edge-.3f) movementTarget.x = motherBrain.edge-.3f;
		if(movementTarget.x < -motherBrain.edge+.3f) movementTarget.x = -motherBrain.edge+.3f;
		if(movementTarget.z < motherBrain.floor) movementTarget.z = motherBrain.floor;
	}

	/// <summary>
	/// Counts down the three special slots, with buff 18 scaling the rate. Slots already at 0 are
	/// skipped, so the notification fires once per expiry, and only for the leader while specials
	/// are enabled and the UI is not frozen.
	/// </summary>
	public virtual void handleCooldowns () {
		for(var i = 0; i < 3; i++) {
			if(remainingCooldowns[i] > 0) {
				if(buffs[18] > 0) remainingCooldowns[i] -= Time.deltaTime*motherBrain.buffMagnitudes[18];
				else remainingCooldowns[i] -= Time.deltaTime;
				if(remainingCooldowns[i] <= 0) {
					remainingCooldowns[i] = 0;
					// Special is done, let the player know!
					if(motherBrain.disableSpecials == false && motherBrain.leaderScript == this && motherBrain.freezeUI == false) {
						if(i==0) motherBrain.actionBarAnimation.Play("tap1");
						else if(i==1) motherBrain.actionBarAnimation.Play("tap2");
						else if(i==2) motherBrain.actionBarAnimation.Play("tap3");
						motherBrain.flashIcon[i] = true;
						StartCoroutine(handleCooldowns2(i));
					}
				}

			}
		}
	}

	public virtual IEnumerator handleCooldowns2(int tempVal) {
		yield return new WaitForSeconds(.25f);
		// The flash is cleared after 0.25 s, but only if specials are still enabled.
		if(motherBrain.disableSpecials == false) motherBrain.flashIcon[tempVal] = false;
	}


	/// <summary>
	/// The shock aura reflects the raw, pre-defense damage before the invincibility check, so it
	/// also fires while invincible. whoHitMe is dereferenced throughout and must not be null.
	/// </summary>
	public virtual void takeDamage (int damageAmount, Vector3 impactForce, EnemyScript whoHitMe) {

		// Check for Caster with Shock aura
		if(characterClass == 2 && passives[3] == -1 && buffs[0] > 0) whoHitMe.takeDamage(damageAmount, new Vector3(0,0,0), this);

		if(!invincible) {
			
			if(!noHitReact) {
				myAnimation.Stop("hitReact");
				myAnimation.Play("hitReact");
			}
			
			colorSpeed = 2.0f;
			activateColors();
			Color hitColor = myRenderer.material.color;
			hitColor.r = .6f;
			myRenderer.material.color = hitColor;
			Vector3 boneScale = blinkingBone.localScale;
			boneScale.y = 1;
			blinkingBone.localScale = boneScale;
			blinkCooldown = .3f;

			// Damage is reduced by defense and by bardBuffArmor (buff 14), then multiplied by the
			// buff and attacker-debuff factors, with each cast truncating. For example, 20 damage
			// against defense 5 gives 15. Buff 15 with magnitude .5 and passives[0]=1 then gives
			// 15*1.65=24.75, which truncates to 24.
			damageAmount = (int)(damageAmount - defense);
			if(buffs[14] > 0) damageAmount = damageAmount - bardBuffArmor;
			
			// 	Magnification Effects
			if(buffs[15] > 0 && passives[0]==1) damageAmount = (int)(damageAmount * (1.0f+motherBrain.buffMagnitudes[15]+.15f));
			else if(buffs[15] > 0 && passives[0]==-1) damageAmount = (int)(damageAmount * (1.0f+motherBrain.buffMagnitudes[15]-.2f));
			else if(buffs[15] > 0) damageAmount = (int)(damageAmount * (1.0f+motherBrain.buffMagnitudes[15]));
			if(buffs[5] > 0) damageAmount = (int)(damageAmount * motherBrain.buffMagnitudes[5]);
			if(buffs[20] > 0) damageAmount = (int)(damageAmount * motherBrain.buffMagnitudes[20]);
			if(buffs[2] > 0) damageAmount = (int)(damageAmount * motherBrain.buffMagnitudes[2]);
			if(buffs[0] > 0) damageAmount = (int)(damageAmount * motherBrain.buffMagnitudes[0]);
			if(whoHitMe.debuffs[7] > 0) damageAmount = (int)(damageAmount * motherBrain.debuffMagnitudes[7]);
			if(whoHitMe.debuffs[14] > 0) damageAmount = (int)(damageAmount * motherBrain.debuffMagnitudes[14]);
			
			// Every hit deals at least 3 damage unless buff 5 is active. For example, 10 damage
			// against defense 12 gives -2, which is raised to 3.
			if(damageAmount < 3 && buffs[5] <= 0) damageAmount = 3;

			// Random.Range(0,100) returns 0 to 99, so a wardChance of 10 blocks on 11 of the 100
			// outcomes.
			if(wardChance > 0 && Random.Range(0,100) <= wardChance) {
				damageAmount = 0;
				activateColors();
				myRenderer.material.color = new Color(.56f,.56f,.9f);
				myAnimation.Stop("hitReact");
			}
			
			// Buff 23 zeroes the damage and fades alpha. The hit still runs through the rest of
			// the method: health bar display, retargeting and counters.
			if(buffs[23] > 0) {
				damageAmount = 0;
				alphaAnim = true;
				colorSpeed = 2.0f;
				Color fadeColor = myRenderer.material.color;
				fadeColor.a = .5f;
				myRenderer.material.color = fadeColor;
				myAnimation.Stop("hitReact");
			}
			
			// Class 5 with passives[1]=1 has a 10% chance to fear the attacker for 4, sending it
			// to a random point inset from the arena bounds. With -1, it has a 5% chance to cut
			// the first special's remaining cooldown to .05.
			if(characterClass == 5) {
				if(passives[1] == 1 && Random.Range(1,101) <= 10) {
					whoHitMe.debuffs[5] = 4;
					whoHitMe.debuffColor = new Color(.34f,.16f,.57f);
					whoHitMe.mostRecentDebuff = 5;
					whoHitMe.fearLocation = new Vector3(Random.Range(-motherBrain.edge+.7f, motherBrain.edge-(.7f)), 0, Random.Range(motherBrain.floor+(.9f), motherBrain.cieling-(.8f)));
					whoHitMe.fearTimer = Random.Range(.6f, 1);
				}
				else if(passives[1] == -1 && Random.Range(1,101) <= 5) {
					if(remainingCooldowns[0] > 0) remainingCooldowns[0] = .05f;
				}
			}

			health -= damageAmount;
			
			// A 0 to 99 roll at or below 20 gives 21 outcomes in 100. The effect is skipped while
			// myEffects[5] is still enabled.
			if(characterClass == 4 && passives[1] == 1 && Random.Range(0,100) <= 20 && myEffects[5].enabled==false) {
				activateColors();
				myRenderer.material.color = new Color(.9f,.4f,.4f);
				myEffects[5].activate(myTransform.position+new Vector3(myTransform.localScale.x*0,0,0), whoHitMe.myTransform); 
			}

			// Each hit resets the health bar timer to 2.6, and the showHealth animation plays only
			// when the bar is hidden.
			healthTimer = 2.6f;
			
			if(!healthVisible) {
				healthVisible = true;
				myAnimation.Play("showHealth");
			}
			
			updateHealthBar(0);
			
			if(health > 0) {
			
				// Surviving members take the impact force. They retarget only from idle, when not
				// running and with no pending command; the martial path also respects the
				// 4-attacker cap.
				slideVector = impactForce;
				
				// Martial AI takes over
				if(AIType == 3 && myTargetEnemyScript == null && whoHitMe.attackers < 4) {
					if(run.weight == 0) {
						if(commandPending == false) {
							if(AIState == 0) {
								if(whoHitMe.invincible == false) {
									myTargetEnemyScript = whoHitMe;
									myTarget = whoHitMe.myTransform;
									meleeSlot = whoHitMe.requestPosition(preferBack, this);
									AIState = 2;
								}
							}
						}
					}
				}
				
				// Mage AI takes over
				else if(AIType == 2 && myTargetEnemyScript == null) {
					if(run.weight == 0) {
						if(commandPending == false) {
							if(AIState == 0) {
								if(whoHitMe.invincible == false) {
									myTargetEnemyScript = whoHitMe;
									myTarget = whoHitMe.myTransform;
									AIState = 2;
								}
							}
						}
					}
				}
				
				// Monk conter attack
				if(characterClass == 8 && whoHitMe.invincible == false) {
					if(AIState == 2 && health > 0 && passives[2] != 0) {
						if(whoHitMe.isMelee && midAction == false) {
							if(Random.Range(1,101) <= 30) {
								StartCoroutine(counterAttack(whoHitMe));
							}
						}
					}
				}
			}
			else StartCoroutine(deathSequence());
		}
	}
	
	/// <summary>
	/// Plays die, waits for the clip's full length, tints the sprite grey and then settles into the
	/// defeat animation.
	/// </summary>
	public virtual IEnumerator die () {
		myAnimation.CrossFade("die", 0.075f);
		yield return new WaitForSeconds(myAnimation["die"].length);
		colorSpeed = 1.0f;
		activateColors();
		myRenderer.material.color = new Color(.33f, .33f, .33f);
		myAnimation.CrossFade("defeat", 0.15f);
	}
}
