using UnityEngine;
using System.Collections;

public partial class EnemyScript : MonoBehaviour {

	/// <summary>
	/// Applies one hit: flash, damage scaling, health bar update, then either the death path or
	/// knockback and a possible retarget. Nothing at all happens while invincible is true.
	/// </summary>
	public virtual void takeDamage(int damageAmount, Vector3 impactForce, PartyMember whoHitMe) {
		//if you are magically impervious take the normal damage from physical damage coming from anywhere, or zero magical damage if you have spell defense
		if(invincible == false) { 
			
			myAnimation.Stop("hitReact");
			myAnimation.Play("hitReact");
			
			colorSpeed = 2f;
			activateColors();
			myRenderer.material.color = new Color(0.6f, myRenderer.material.color.g, myRenderer.material.color.b, myRenderer.material.color.a);
			
			// Every percentage bonus below is taken from this unscaled value, so bonuses add
			// together instead of compounding. For example, a base of 100 with two bonuses of 0.2
			// gives 100 + 20 + 20 = 140, not 144.
			tempDamage = damageAmount;//used for more calculations
			// The flat bard bonus is added before the percentage bonuses, but because those read
			// tempDamage, it is never multiplied by them.
			if(whoHitMe.buffs[14] > 0) {
				if(whoHitMe.characterClass == 7) {
					// Class 7 gets half the flat bonus, cast to int after adding, so a
					// bardBuffPower of 5 on 10 gives 12.
					damageAmount = (int)(damageAmount + whoHitMe.bardBuffPower * 0.5f);//if you are affected by the bard buff, increase the damage of any ability that causes physical or magic damage
				} else {
					damageAmount += whoHitMe.bardBuffPower;//if you are affected by the bard buff, increase the damage of any ability that causes physical or magic damage
				}
			}
			// Passive 1 raises this multiplier by 0.15 and passive -1 lowers it by 0.2. If the
			// shared magnitude is under 0.2, the -1 case adds negative damage.
			if(whoHitMe.buffs[15] > 0) {
				if(whoHitMe.passives[0] == 1) {
					// Each step truncates to int, so with small bases the rounding losses pile up
					// over several active bonuses.
					damageAmount = (int)(damageAmount + tempDamage * (motherBrain.buffMagnitudes[15] + 0.15f));
				} else if(whoHitMe.passives[0] == -1) {
					damageAmount = (int)(damageAmount + tempDamage * (motherBrain.buffMagnitudes[15] - 0.2f));
				} else {
					damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[15]);
				}//mark of the assassin
			}
			if(whoHitMe.buffs[4] > 0) {
				damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[4]);//ignite
			}
			if(whoHitMe.buffs[21] > 0) {
				damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[21]);//priest blessing
			}
			if(debuffs[13] > 0) {
				damageAmount = (int)(damageAmount + tempDamage * motherBrain.debuffMagnitudes[13]);//scary
			}
			if(debuffs[2] > 0) {
				damageAmount = (int)(damageAmount + tempDamage * motherBrain.debuffMagnitudes[2]);//sunder
			}
			if(debuffs[6] > 0) {
				damageAmount = (int)(damageAmount + tempDamage * motherBrain.debuffMagnitudes[6]);//decrepit
			}
			if(whoHitMe.buffs[13] > 0) {
				damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[13]);//war cry. goes after all the abilities that will do damage to the bad guy. that means you do like... maybe 1 percent less with a bard in the party if you use magic. 10% if you do physical. I think thats balanced enough.
			}
			
			// Life drain uses the final scaled damage, not the base, so it must stay after all the
			// bonus steps.
			if(whoHitMe.lifeDraining != 0) {
				whoHitMe.drainLife(damageAmount * whoHitMe.lifeDraining);
			}
			// The attacker is told the scaled amount before health is reduced. This also happens
			// on overkill, so the value can be larger than the health that was left.
			whoHitMe.returnDamageValue(damageAmount);
			
			health -= damageAmount;
			// Keeps the bar visible for 2.6 seconds. healthAnimation only starts the red catch-up
			// once this drops below 2.2, so the red stays still for about 0.4 seconds first.
			healthTimer = 2.6f;
			if(!healthVisible) {
				healthVisible = true;
				myAnimation.Play("showHealth");
			}
			// Must run after health changes so the green bar reflects the new value.
			updateHealthBar(0);//0 means keep it flipped the way it is
			// AIState -100 marks a death under way and layer 11 a finished corpse, so a hit on a
			// falling or dead enemy does not start its death coroutine again.
			if(health <= 0 && myTransform.gameObject.layer != 11 && AIState != -100) {//same as myCollider.enabled = false;
				if(specialDeath == 0) {
					// Faces the body along the hit direction, and the bar is flipped to match. A
					// zero x force counts as the negative side.
					if(impactForce.x <= 0 && myTransform.localScale.x != -1) {
						setLocalScaleX(myTransform, -1);
						updateHealthBar(1);
					}
					if(impactForce.x > 0 && myTransform.localScale.x != 1) {
						setLocalScaleX(myTransform, 1);
						updateHealthBar(1);
					}
					// Triple knockback on a normal death. Special deaths keep whatever slide they
					// had.
					slideVector = impactForce * 3f;//this ensures that the dead player bounces when it explodes a bit. could set it to 0 if there is no special death.
				}
				if(whoHitMe.characterClass == 7 && whoHitMe.passives[2] != 0) {
					whoHitMe.adrenalineRush();
				}
				whoHitMe.browniePoints += 20;
				if(specialDeath == 1) {
					StartCoroutine( goblinBossDeath() );
				} else if(specialDeath == 2) {
					StartCoroutine( spiderBossDeath() );
				} else if(specialDeath == 3) {
					StartCoroutine( oozeBossSplit() );
				} else if(specialDeath == 4) {
					StartCoroutine( lichBossDeath() );
				} else if(specialDeath == 5) {//this one can only take place if you are killing the 2 parts of the ogre at the same time
					motherBrain.enemyScripts[0].health -= 1500;
					motherBrain.enemyScripts[1].health -= 1500;
					StartCoroutine(die());
				} else {
					StartCoroutine(die());
				}
			} else {
				if(whoHitMe.characterClass == 7) {
					whoHitMe.browniePoints += 2;
				} else {
					whoHitMe.browniePoints += 4;
				}
				// A hit that does not kill replaces the current slide with the raw impact, and
				// friction in animateSliding then winds it down.
				slideVector = impactForce;
				
				if(myTargetScript != null && isMelee == true) {//check if you should change targets or not.
					// Taunt switch: only tauntable melee enemies, only to a defender with higher
					// defense and AIType 3 who still has a free slot (under 4), and never once
					// AIState is -100, the dying state. The old slot is released before a new one
					// is requested so the attacker counts stay balanced.
					if(tauntable == true && myTargetScript.defense < whoHitMe.defense && whoHitMe.AIType == 3 && myTargetScript != whoHitMe && whoHitMe.attackers < 4 && AIState != -100) {
						myTargetScript.purgePosition(meleeSlot);
						myTargetScript = whoHitMe;
						myTarget = whoHitMe.myTransform;
						meleeSlot = myTargetScript.requestPosition(0, this);
						AIState = 0;
					}
				}  else if(myTargetScript == null && isMelee == true && tauntable == true && whoHitMe.attackers < 4 && AIState != -100) {
					myTargetScript = whoHitMe;
					myTarget = whoHitMe.myTransform;
					meleeSlot = myTargetScript.requestPosition(0, this);
					AIState = 0;
				}
			}
		}
	}//taking damage
	
	/// <summary>
	/// Mirrors the scaling in takeDamage without any side effects, but it still overwrites
	/// tempDamage. Any change to one formula has to be copied into the other.
	/// </summary>
	public virtual int hypotheticalDamage(int damageAmount, PartyMember whoHitMe) {//use for effect calculations
		tempDamage = damageAmount;//used for more calculations
		if(whoHitMe.buffs[14] > 0) {
			if(whoHitMe.characterClass == 7) {
				damageAmount = (int)(damageAmount + whoHitMe.bardBuffPower * 0.5f);//if you are affected by the bard buff, increase the damage of any ability that causes physical or magic damage
			} else {
				damageAmount += whoHitMe.bardBuffPower;//if you are affected by the bard buff, increase the damage of any ability that causes physical or magic damage
			}
		}
		if(whoHitMe.buffs[15] > 0) {
			if(whoHitMe.passives[0] == 1) {
				damageAmount = (int)(damageAmount + tempDamage * (motherBrain.buffMagnitudes[15] + 0.15f));
			} else if(whoHitMe.passives[0] == -1) {
				damageAmount = (int)(damageAmount + tempDamage * (motherBrain.buffMagnitudes[15] - 0.2f));
			} else {
				damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[15]);
			}//mark of the assassin
		}
		if(whoHitMe.buffs[4] > 0) {
			damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[4]);//ignite
		}
		if(whoHitMe.buffs[21] > 0) {
			damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[21]);//priest blessing
		}
		if(debuffs[13] > 0) {
			damageAmount = (int)(damageAmount + tempDamage * motherBrain.debuffMagnitudes[13]);//scary
		}
		if(debuffs[2] > 0) {
			damageAmount = (int)(damageAmount + tempDamage * motherBrain.debuffMagnitudes[2]);//sunder
		}
		if(debuffs[6] > 0) {
			damageAmount = (int)(damageAmount + tempDamage * motherBrain.debuffMagnitudes[6]);//decrepit
		}
		if(whoHitMe.buffs[13] > 0) {
			damageAmount = (int)(damageAmount + tempDamage * motherBrain.buffMagnitudes[13]);//war cry. goes after all the abilities that will do damage to the bad guy. that means you do like... maybe 1 percent less with a bard in the party if you use magic. 10% if you do physical. I think thats balanced enough.
		}
		
		return damageAmount;
	}
	
	/// <summary>
	/// Plain death. AIState -100 blocks retargeting and melee hits. Switching to layer 11 at the
	/// end is what makes this a corpse for the spawn checks and the takeDamage checks.
	/// </summary>
	public virtual IEnumerator die() {//when its time to release that special death animation
		//play animation or something
		myAnimation.Stop("die");
		myAnimation.Play("die");
		
		AIState = -100;
		
		myTransform.localScale = new Vector3(myTransform.localScale.x, myTransform.localScale.y, 1f);
		
		yield return new WaitForSeconds(0.1f);
		for(float fall = 0, step; fall < 90; fall += step) {//tips over backwards, 90 degrees about x
			step = Random.Range(0.3f, 0.8f) + Time.deltaTime * 7f;
			myTransform.rotation = myTransform.rotation * Quaternion.Euler(-step, 0, 0);
			myTransform.position += new Vector3(Random.Range(-0.02f, 0.02f), 0, Random.Range(0, -0.02f))
				+ new Vector3(0.02f * MathVectorFunctions.posNeg(myTransform.localScale.x), 0, 0);
			
			if(colorSpeed == 1) {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0f, 0f, 0f, 1f) ,Time.deltaTime * 1.8f);
			} else {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.8f);
			}
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			yield return 0;
		}
		
		// Fades the body toward a grey of 0.2 and stops once every channel is within 0.01 of it.
		// After that the exact grey is set directly.
		while(myRenderer.material.color.r > 0.21f || myRenderer.material.color.g > 0.21f || myRenderer.material.color.b > 0.21f) {
			myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.6f);
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			yield return 0;
		}
		//return until animations are done, otherwise activate the corpse
		myRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 1f);
		myEffects[1].myRenderer.material.color = myRenderer.material.color;
		myTransform.gameObject.layer = 11;
		colorSpeed = 1;
		StartCoroutine(returnToPool());
	}//die
	
	/// <summary>
	/// Same fall as die(), spawning the smaller oozes on the way down.
	/// </summary>
	public virtual IEnumerator oozeBossSplit() {
		myAnimation.Stop("die");
		myAnimation.Play("die");
		
		AIState = -100;
		
		myTransform.localScale = new Vector3(myTransform.localScale.x, myTransform.localScale.y, 1f);
		
		var b = 0;
		
		yield return new WaitForSeconds(0.1f);
		for(float fall = 0, step; fall < 90; fall += step) {//tips over backwards, 90 degrees about x
			step = Random.Range(0.3f, 0.8f) + Time.deltaTime * 7f;
			myTransform.rotation = myTransform.rotation * Quaternion.Euler(-step, 0, 0);
			myTransform.position += new Vector3(Random.Range(-0.02f, 0.02f), 0, Random.Range(0, -0.02f))
				+ new Vector3(0.02f * MathVectorFunctions.posNeg(myTransform.localScale.x), 0, 0);
			
			if(colorSpeed == 1) {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0f, 0f, 0f, 1f) ,Time.deltaTime * 1.8f);
			} else {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.8f);
			}
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			b++;
			
			// When b reaches 60, two enemies of type 3 spawn once, 0.6 to either side.
			if(b == 60) {
				motherBrain.spawnEnemy(3, new Vector3(myTransform.position.x + 0.6f, 0, myTransform.position.z - 0.2f));
				motherBrain.spawnEnemy(3, new Vector3(myTransform.position.x - 0.6f, 0, myTransform.position.z - 0.2f));
			}
			yield return 0;
		}
		
		while(myRenderer.material.color.r > 0.21f || myRenderer.material.color.g > 0.21f || myRenderer.material.color.b > 0.21f) {
			myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.6f);
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			yield return 0;
		}
		myRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 1f);
		myEffects[1].myRenderer.material.color = myRenderer.material.color;
		myTransform.gameObject.layer = 11;
		colorSpeed = 1;
		StartCoroutine(returnToPool());
	}
	
	public virtual IEnumerator goblinBossDeath() {
		myAnimation.Stop("die");
		myAnimation.Play("die");

		
		AIState = -100;
		
		myTransform.localScale = new Vector3(myTransform.localScale.x, myTransform.localScale.y, 1f);
		
		// Keeps the check below to a single pass, on the first frame of the loop.
		var checkOnEravan = false;
		
		GameObject g;
		
		yield return new WaitForSeconds(0.1f);
		for(float fall = 0, step; fall < 90; fall += step) {//tips over backwards, 90 degrees about x
			step = Random.Range(0.3f, 0.8f) + Time.deltaTime * 7f;
			myTransform.rotation = myTransform.rotation * Quaternion.Euler(-step, 0, 0);
			myTransform.position += new Vector3(Random.Range(-0.02f, 0.02f), 0, Random.Range(0, -0.02f))
				+ new Vector3(0.02f * MathVectorFunctions.posNeg(myTransform.localScale.x), 0, 0);
			
			if(colorSpeed == 1) {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0f, 0f, 0f, 1f) ,Time.deltaTime * 1.8f);
			} else {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.8f);
			}
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			if(checkOnEravan == false) {
				// The follow-up enemy only appears when the first player slot holds class 5. It is
				// placed at index 0 of enemyScripts and faces the same way as this one.
				if(motherBrain.playerScripts[0].characterClass == 5) {
					StartCoroutine( motherBrain.particleBursts[1].burstNum(20, myTransform.position, new Vector3(0.5f, 0.5f, 0.5f), 10) );
					g = Instantiate(motherBrain.enemyPrefabs[5], myTransform.position, new Quaternion(0, 0.7f, 0, 0.7f)) as GameObject;
					g.GetComponent<EnemyScript>().motherBrain = motherBrain;
					g.GetComponent<EnemyScript>().spawningStyle = 0;
					g.GetComponent<EnemyScript>().initialize();
					motherBrain.activeEnemies++;
					motherBrain.enemyScripts.Unshift(g.GetComponent<EnemyScript>());
					setLocalScaleX(g.transform, myTransform.localScale.x);
					RenderSettings.ambientLight = new Color(1f, 1f, 1f, 1f);
					mySounds[2].Play();
					
					// Fight 11 also turns on all four stage layers and starts the ending.
					if(motherBrain.fightNumber == 11) {
						motherBrain.currentStage.layerConfig[0].enabled = true;
						motherBrain.currentStage.layerConfig[1].enabled = true;
						motherBrain.currentStage.layerConfig[2].enabled = true;
						motherBrain.currentStage.layerConfig[3].enabled = true;
						motherBrain.StartCoroutine( motherBrain.theEnd() );
					}
				}
				checkOnEravan = true;
			}
			
			yield return 0;
		}
		
		while(myRenderer.material.color.r > 0.21f || myRenderer.material.color.g > 0.21f || myRenderer.material.color.b > 0.21f) {
			myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.6f);
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			yield return 0;
		}
		myRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 1f);
		myEffects[1].myRenderer.material.color = myRenderer.material.color;
		myTransform.gameObject.layer = 11;
		colorSpeed = 1;
		StartCoroutine(returnToPool());
	}
	
	public virtual IEnumerator lichBossDeath() {
		myAnimation.Stop("die");
		myAnimation.Play("die");

		
		AIState = -100;
		
		myTransform.localScale = new Vector3(myTransform.localScale.x, myTransform.localScale.y, 1f);
		
		yield return new WaitForSeconds(0.1f);
		for(float fall = 0, step; fall < 90; fall += step) {//tips over backwards, 90 degrees about x
			step = Random.Range(0.3f, 0.8f) + Time.deltaTime * 7f;
			myTransform.rotation = myTransform.rotation * Quaternion.Euler(-step, 0, 0);
			myTransform.position += new Vector3(Random.Range(-0.02f, 0.02f), 0, Random.Range(0, -0.02f))
				+ new Vector3(0.02f * MathVectorFunctions.posNeg(myTransform.localScale.x), 0, 0);
			
			if(colorSpeed == 1) {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0f, 0f, 0f, 1f) ,Time.deltaTime * 1.8f);
			} else {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.8f);
			}
			myEffects[1].myRenderer.material.color = myRenderer.material.color;

			yield return 0;
		}
		
		while(myRenderer.material.color.r > 0.21f || myRenderer.material.color.g > 0.21f || myRenderer.material.color.b > 0.21f) {
			myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.6f);
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			yield return 0;
		}
		myRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 1f);
		myEffects[1].myRenderer.material.color = myRenderer.material.color;
		myTransform.gameObject.layer = 11;
		colorSpeed = 1;
		StartCoroutine(returnToPool());
	}
	
	public virtual IEnumerator spiderBossDeath() {
		myAnimation.Stop("die");
		myAnimation.Play("die");

		
		AIState = -100;
		
		myTransform.localScale = new Vector3(myTransform.localScale.x, myTransform.localScale.y, 1f);
		
		yield return new WaitForSeconds(0.1f);
		for(float fall = 0, step; fall < 90; fall += step) {//tips over backwards, 90 degrees about x
			step = Random.Range(0.3f, 0.8f) + Time.deltaTime * 7f;
			myTransform.rotation = myTransform.rotation * Quaternion.Euler(-step, 0, 0);
			myTransform.position += new Vector3(Random.Range(-0.02f, 0.02f), 0, Random.Range(0, -0.02f))
				+ new Vector3(0.02f * MathVectorFunctions.posNeg(myTransform.localScale.x), 0, 0);
			
			if(colorSpeed == 1) {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0f, 0f, 0f, 1f) ,Time.deltaTime * 1.8f);
			} else {
				myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.8f);
			}
			myEffects[1].myRenderer.material.color = myRenderer.material.color;

			yield return 0;
		}
		
		while(myRenderer.material.color.r > 0.21f || myRenderer.material.color.g > 0.21f || myRenderer.material.color.b > 0.21f) {
			myRenderer.material.color = Color.Lerp(myRenderer.material.color, new Color(0.2f, 0.2f, 0.2f, 1f) ,Time.deltaTime * 1.6f);
			myEffects[1].myRenderer.material.color = myRenderer.material.color;
			yield return 0;
		}
		myRenderer.material.color = new Color(0.2f, 0.2f, 0.2f, 1f);
		myEffects[1].myRenderer.material.color = myRenderer.material.color;
		myTransform.gameObject.layer = 11;
		colorSpeed = 1;
		StartCoroutine(returnToPool());
	}

	/// <summary>
	/// Positions the two bar ends from health / maxHealth over a full width of 0.72 (from 0.36 to
	/// -0.36). The green anchor end flips with facing. With flip 1, the red trail is mirrored onto
	/// the other side first. Red is clamped so it never runs ahead of green.
	/// </summary>
	public virtual void updateHealthBar(int flip) {
		if (myTransform.localScale.x > 0) {//flipping
			setLocalPositionX(greenHealthA, 0.36f);
			if (flip == 1) {
				setLocalPositionX(redHealthB, -redHealthA.localPosition.x);
			}
			setLocalPositionX(redHealthA, 0.36f);
			
			// If health and maxHealth are both ints, this division truncates to 0 until health is
			// full.
			setLocalPositionX(greenHealthB, greenHealthA.localPosition.x - (health / maxHealth) * 0.72f);
			
			if (redHealthB.localPosition.x > greenHealthB.localPosition.x)
				setLocalPositionX(redHealthB, greenHealthB.localPosition.x);
		} else {
			setLocalPositionX(greenHealthB, -0.36f);
			if (flip == 1) {
				setLocalPositionX(redHealthA, -redHealthB.localPosition.x);
			}
			setLocalPositionX(redHealthB, -0.36f);
			
			setLocalPositionX(greenHealthA, greenHealthB.localPosition.x + (health / maxHealth) * 0.72f);
			
			if (redHealthA.localPosition.x < greenHealthA.localPosition.x)
				setLocalPositionX(redHealthA, greenHealthA.localPosition.x);
		}
	}//updateHealthBar
	
	public virtual void healthAnimation() {//take care of all of the animatin junk for health
		if(healthTimer > 0) {
			healthTimer -= Time.deltaTime;
		} else if (healthTimer <= 0 && healthVisible) {
			healthVisible = false;
			myAnimation.Play("hideHealth");
		}
		
		// Red slides toward green at one unit per second, and only during the window where the
		// timer is between 0 and 2.2.
		if(healthTimer > 0 && healthTimer < 2.2f) {//catching up animation
			if (myTransform.localScale.x > 0) {
				if (redHealthB.localPosition.x < greenHealthB.localPosition.x) {
					setLocalPositionX(redHealthB, redHealthB.localPosition.x + Time.deltaTime);
					// Returns early so the right-facing and left-facing branches never both move
					// red in one frame.
					return;
				}
			}
			
			if (myTransform.localScale.x < 0) {
				if (redHealthA.localPosition.x > greenHealthA.localPosition.x) {
					setLocalPositionX(redHealthA, redHealthA.localPosition.x - Time.deltaTime);
				}
			}
		}
	}//healthAnimation
	
	/// <summary>
	/// Stops slide only on the axis and in the direction that would push past the play bounds, so
	/// movement back inward still works. The floor has a 0.5 margin.
	/// </summary>
	public virtual void animateSliding() {
		if (myTransform.position.x >= motherBrain.edge - 1.2f) {//outer boundaries are set to be the size of the party in the same way that the health bars are. The edge of the screen is 4.68f. 1.2f seems to be the half distance between the 0 and 4.68f of course.
			if (slideVector.x > 0) {
				slideVector.x = 0;
			}
		} else if (myTransform.position.x <= -(motherBrain.edge - 1.2f)) {
			if (slideVector.x < 0) {
				slideVector.x = 0;
			}
		}
		if (myTransform.position.z >= motherBrain.cieling) {
			if (slideVector.z > 0) {
				slideVector.z = 0;
			}
		} else if (myTransform.position.z <= motherBrain.floor + 0.5f) {
			if (slideVector.z < 0) {
				slideVector.z = 0;
			}
		}
		
		// Frozen enemies that are not bosses keep sliding at full speed with no friction, like
		// ice, until the debuff ends.
		if (debuffs[4] > 0 && likeABoss == false) {//if enemy is frozen
			myTransform.position += slideVector * Time.deltaTime * 1f;
		} else if (Mathf.Abs(slideVector.x) > 0 || Mathf.Abs(slideVector.z) > 0) {
			myTransform.position += slideVector * Time.deltaTime * myWeight;
			// Exponential decay, so the vector never reaches zero by itself. The cutoffs below
			// snap anything under 0.005 to zero.
			slideVector = Vector3.Lerp(slideVector, new Vector3(0, 0, 0), Time.deltaTime * frictionConstant);
		}
		
		if (Mathf.Abs(slideVector.x) > 0.005f) {
		} else {
			slideVector.x = 0;
		}
		
		if (Mathf.Abs(slideVector.z) > 0.005f) {
		} else {
			slideVector.z = 0;
		}
	}//animateSliding
	
	/// <summary>
	/// Gives a melee slot around this target. Slots 0 and 1 are the front sides, while 2/3 and 4/5
	/// are stacked pairs that push an earlier occupant back. attackers is incremented first and
	/// tells which case applies, so each call must be paired with exactly one purgePosition. If no
	/// case matches, it returns 0.
	/// </summary>
	public virtual int requestPosition(int preferBack, PartyMember whosAsking) {
		attackers++;
		if (attackers == 1) {
			if(myTargetScript == whosAsking || preferBack == 0) {
				if (whosAsking.myTransform.position.x < myTransform.position.x) {
					meleeOccupants[0] = whosAsking;
					return 0;
				} else {
					meleeOccupants[1] = whosAsking;
					return 1;
				}
			} else if (preferBack == 1) {
				if (myTransform.localScale.x == 1) {
					meleeOccupants[1] = whosAsking;
					return 1;
				} else {
					meleeOccupants[0] = whosAsking;
					return 0;
				}
			}
		}
		if (attackers == 2) {
			// The truth tests on meleeOccupants rely on Unity object truthiness: an empty or
			// destroyed slot reads as false.
			if(preferBack == 1 && meleeOccupants[0]) {
				meleeOccupants[1] = whosAsking;
				return 1;
			}
			if(preferBack == 1 && meleeOccupants[1]) {
				meleeOccupants[0] = whosAsking;
				return 0;
			}
			if (whosAsking.myTransform.position.x < myTransform.position.x && !meleeOccupants[0]) {
				meleeOccupants[0] = whosAsking;
				return 0;
			}
			if (whosAsking.myTransform.position.x >= myTransform.position.x && !meleeOccupants[1]) {
				meleeOccupants[1] = whosAsking;
				return 1;
			}
			// The side slot is already taken, so the earlier occupant moves to 2 and gets told
			// about it through meleeSlot, and the new one takes 3. 4 and 5 mirror this on the
			// other side.
			if (whosAsking.myTransform.position.x < myTransform.position.x && meleeOccupants[0]) {
				meleeOccupants[2] = meleeOccupants[0];
				meleeOccupants[0] = null;
				meleeOccupants[2].meleeSlot = 2;
				meleeOccupants[3] = whosAsking;
				return 3;
			}
			if (whosAsking.myTransform.position.x >= myTransform.position.x && meleeOccupants[1]) {
				meleeOccupants[4] = meleeOccupants[1];
				meleeOccupants[1] = null;
				meleeOccupants[4].meleeSlot = 4;
				meleeOccupants[5] = whosAsking;
				return 5;
			}
		}
		if (attackers == 3) {
			if(meleeOccupants[2] && meleeOccupants[3]) {
				meleeOccupants[1] = whosAsking;
				return 1;
			}
			if(meleeOccupants[4] && meleeOccupants[5]) {
				meleeOccupants[0] = whosAsking;
				return 0;
			}
			if (myTransform.localScale.x > 0 && preferBack == 1) {
				meleeOccupants[4] = meleeOccupants[1];
				meleeOccupants[1] = null;
				meleeOccupants[4].meleeSlot = 4;
				meleeOccupants[5] = whosAsking;
				return 5;
			}
			if (myTransform.localScale.x < 0 && preferBack == 1) {
				meleeOccupants[2] = meleeOccupants[0];
				meleeOccupants[0] = null;
				meleeOccupants[2].meleeSlot = 2;
				meleeOccupants[3] = whosAsking;
				return 3;
			}
			if (whosAsking.myTransform.position.x < myTransform.position.x) {
				meleeOccupants[2] = meleeOccupants[0];
				meleeOccupants[0] = null;
				meleeOccupants[2].meleeSlot = 2;
				meleeOccupants[3] = whosAsking;
				return 3;
			}
			if (whosAsking.myTransform.position.x >= myTransform.position.x) {
				meleeOccupants[4] = meleeOccupants[1];
				meleeOccupants[1] = null;
				meleeOccupants[4].meleeSlot = 4;
				meleeOccupants[5] = whosAsking;
				return 5;
			}
		}
		// With four attackers, this assumes exactly one front slot is still single and turns it
		// into a pair. If neither is, it falls through to 0.
		if (attackers == 4) {
			if (meleeOccupants[0]) {
				meleeOccupants[2] = meleeOccupants[0];
				meleeOccupants[0] = null;
				meleeOccupants[2].meleeSlot = 2;
				meleeOccupants[3] = whosAsking;
				return 3;
			}
			if (meleeOccupants[1]) {
				meleeOccupants[4] = meleeOccupants[1];
				meleeOccupants[1] = null;
				meleeOccupants[4].meleeSlot = 4;
				meleeOccupants[5] = whosAsking;
				return 5;
			}
		}
		return 0;
	}//request to be melee attacking
	
	/// <summary>
	/// Frees a slot, and a pair that has lost a member collapses back to its front slot so the next
	/// request sees a single occupant. Skipping this leaves stale pair layouts.
	/// </summary>
	public virtual void purgePosition(int whichSlot) {
		attackers--;
		meleeOccupants[whichSlot] = null;
		if(meleeOccupants[2] && !meleeOccupants[3]) {
			meleeOccupants[0] = meleeOccupants[2];
			meleeOccupants[0].meleeSlot = 0;
			meleeOccupants[2] = null;
		} else if(meleeOccupants[3] && !meleeOccupants[2]) {
			meleeOccupants[0] = meleeOccupants[3];
			meleeOccupants[0].meleeSlot = 0;
			meleeOccupants[3] = null;
		}
		
		if(meleeOccupants[4] && !meleeOccupants[5]) {
			meleeOccupants[1] = meleeOccupants[4];
			meleeOccupants[1].meleeSlot = 1;
			meleeOccupants[4] = null;
		} else if(meleeOccupants[5] && !meleeOccupants[4]) {
			meleeOccupants[1] = meleeOccupants[5];
			meleeOccupants[1].meleeSlot = 1;
			meleeOccupants[5] = null;
		}
	}//removing yourself from the spot
	
	public virtual bool spawn() {
		if(health <= 0) {
			// x == 10 serves as the parked position. Only dead enemies parked exactly there can be
			// respawned. It returns true only when a spawn happened.
			if(myTransform.position.x == 10) {
				for(i = 0; i < debuffs.Length; i++) {
					debuffs[i] = 0;
				}
				debuffColor = new Color(0.25f, 0.25f, 0.25f);
				activateColors();//for debuffing
				myRenderer.material.color = new Color(0.25f, 0.25f, 0.25f);
				if(spawningStyle == 1) {//random with target
					// Spawns one unit past the edge, off screen, facing the party, and heads
					// straight for a random target.
					myTransform.position = new Vector3(motherBrain.edge + 1, 0, Random.Range(motherBrain.floor, motherBrain.cieling));//better not be too close to the party or you will jump down and stuff
					setLocalScaleX(myTransform, 1);
					gameObject.layer = 10;//pick up
					health = maxHealth;
					acquireRandomTarget();
					actionTimer = 0;
				} else if(spawningStyle == 2) {//random without boss colors
					myAnimation.Play("spawn");
					myTransform.position = new Vector3(Random.Range(-motherBrain.edge + 0.7f, motherBrain.edge - 0.7f), 0, Random.Range(motherBrain.floor, motherBrain.cieling));
					// On-screen spawns face the centre.
					if(myTransform.position.x > 0) {
						setLocalScaleX(myTransform, 1);
					} else {
						setLocalScaleX(myTransform, -1);
					}
					gameObject.layer = 10;//pick up
					health = maxHealth;
					actionTimer = 0;
					AIState = -1;
				} else if(spawningStyle == 3) {//random with animation and boss colors
					activateColors();
					myRenderer.material.color = new Color(0, 0, 0);
					colorSpeed = 1.5f;
					myAnimation.Play("spawn");
					myTransform.position = new Vector3(Random.Range(-motherBrain.edge + 0.7f, motherBrain.edge - 0.7f), 0, Random.Range(motherBrain.floor + 0.9f, motherBrain.cieling - 0.8f));
					if(myTransform.position.x > 0) {
						setLocalScaleX(myTransform, 1);
					} else {
						setLocalScaleX(myTransform, -1);
					}
					gameObject.layer = 10;//pick up
					health = maxHealth;
					// An actionTimer of 100 presumably delays the first action while the spawn
					// animation plays. AIState -1 keeps the AI idle until then.
					actionTimer = 100f;
					AIState = -1;
				} else if(spawningStyle == 4) {//from left side
					myTransform.position = new Vector3(-motherBrain.edge - 1, 0, Random.Range(motherBrain.floor, motherBrain.cieling));//better not be too close to the party or you will jump down and stuff
					setLocalScaleX(myTransform, -1);
					gameObject.layer = 10;//pick up
					health = maxHealth;
					acquireRandomTarget();
					actionTimer = 0;
				} else if(spawningStyle == 5) {//from everywhere! (also random position)
					// Random.Range with int bounds excludes the upper bound, so a is only ever 0
					// or 1 and the final else branch is never taken.
					var a = Random.Range(0,2);//whether it spawns on the left side or the right side. just a random number basically
					if(a == 0) {
						myTransform.position = new Vector3(motherBrain.edge + 1, 0, Random.Range(motherBrain.floor, motherBrain.cieling));
						acquireRandomTarget();
					} else if(a == 1) {
						myTransform.position = new Vector3(-motherBrain.edge - 1, 0, Random.Range(motherBrain.floor, motherBrain.cieling));
						acquireRandomTarget();
					} else {
						activateColors();
						myRenderer.material.color = new Color(0, 0, 0);
						colorSpeed = 1.5f;
						myAnimation.Play("spawn");
						myTransform.position = new Vector3(Random.Range(-motherBrain.edge + 0.7f, motherBrain.edge - 0.7f), 0, Random.Range(motherBrain.floor, motherBrain.cieling));
						if(myTransform.position.x > 0) {
							setLocalScaleX(myTransform, 1);
						} else {
							setLocalScaleX(myTransform, -1);
						}
						AIState = -1;
					}
					gameObject.layer = 10;//pick up
					health = maxHealth;
					actionTimer = 0;
				} else if(spawningStyle == 6) {//random with animation and boss colors
					activateColors();
					myRenderer.material.color = new Color(0, 0, 0);
					colorSpeed = 1.5f;
					myAnimation.Play("spawn");
					myTransform.position = new Vector3(Random.Range(-motherBrain.edge + 0.7f, motherBrain.edge - 0.7f), 0, Random.Range(motherBrain.floor + 0.9f, motherBrain.cieling - 0.8f));
					if(myTransform.position.x > 0) {
						setLocalScaleX(myTransform, 1);
					} else {
						setLocalScaleX(myTransform, -1);
					}
					gameObject.layer = 10;//pick up
					health = maxHealth;
					actionTimer = 100f;
					AIState = -1;
					myEffects[3].activate(myTransform.position, null);
					mySounds[2].Play();
				} else if(spawningStyle == 7) {//offscreen right side for the final boss
					myTransform.position = new Vector3(motherBrain.edge + 1.5f, 0, 0);//better not be too close to the party or you will jump down and stuff
					setLocalScaleX(myTransform, 1);
					gameObject.layer = 10;//pick up
					health = maxHealth;
					acquireRandomTarget();
					actionTimer = 0;
				} else if(spawningStyle == 8) {//dead for the first lich scene
					myTransform.position = new Vector3(12f, 0, 0);
					gameObject.layer = 10;//pick up
					health = maxHealth;
					AIState = -1;
					// Parked past the stage and invincible, so it cannot be damaged until
					// something changes this flag.
					invincible = true;
				} else if(spawningStyle == 9) {//last phase of the lich boss
					mySounds[2].Play();
					myEffects[2].activate(new Vector3(1.2f, 0, 0.3f), null);
					myEffects[3].activate(new Vector3(1.2f, 0, 0.3f), null);
					// The position and colours are applied 0.3 seconds later in completeLichSpawn,
					// after the effects start.
					StartCoroutine( completeLichSpawn() );
					gameObject.layer = 10;//pick up
					health = maxHealth;
					actionTimer = 3f;
				}
				
				updateHealthBar(0);//0 means keep it flipped the way it is
				return true;
			}
		}
		return false;
	}//spawn
	
	public virtual IEnumerator completeLichSpawn() {
		yield return new WaitForSeconds(0.3f);
		myTransform.position = new Vector3(1.2f, 0, 0.3f);
		activateColors();
		myRenderer.material.color = new Color(0, 0, 0);
		colorSpeed = 1.5f;
		myAnimation.Play("idle");
		AIState = 0;
	}
	
	/// <summary>
	/// Releases any old melee slot first so the target's attacker count stays right. It then tries
	/// one random party index from 0 to 3 with no retry. If that member is missing, dead, or full
	/// (4 attackers), AIState becomes 1 and the enemy stops where it is.
	/// </summary>
	public virtual void acquireRandomTarget() {//search for a target. assume this is only for random size party
		if(myTargetScript != null && isMelee == true)//they will end up like this if they died and it called this.
			myTargetScript.purgePosition(meleeSlot);
			
		myTarget = null;
		myTargetScript = null;
		
		var sortedIndex = Random.Range(0,4);
		if(isMelee == true) {
			if(motherBrain.playerScripts[sortedIndex] != null) {//if they are 1
				if(motherBrain.playerScripts[sortedIndex].attackers < 4 && motherBrain.playerScripts[sortedIndex].health > 0) {
					myTargetScript = motherBrain.playerScripts[sortedIndex];
					myTarget = myTargetScript.myTransform;
					meleeSlot = myTargetScript.requestPosition(0, this);
					AIState = 0;
					if(basicAction.weight == 1) {
						myAnimation.Play("idle");
					}
				}
			}
		} else {
			if(motherBrain.playerScripts[sortedIndex] != null && motherBrain.playerScripts[sortedIndex].health > 0) {//if they are 1
				myTargetScript = motherBrain.playerScripts[sortedIndex];
				myTarget = myTargetScript.myTransform;
				AIState = 0;
				myAnimation.Play("idle");
			}
		}
		if(myTarget == null) {
			AIState = 1;
			movementTarget = myTransform.position; //to stop sliding
		}
	}//acquireRandomTarget
	
	public virtual IEnumerator meleeAttack() {
		myAnimation.Stop("attack");
		myAnimation.Play("attack");
		actionTimer = 0;
		// The hit lands after meleeOffset, and every condition is checked again at that point,
		// since the target or this enemy may have died or changed state during the wind-up.
		yield return new WaitForSeconds(meleeOffset);
		
		if(myTarget != null && myTargetScript != null && AIState == 0 && health > 0 && basicAction.weight == 1 && basicAction.speed != 0) {
			// The reach is 1.8 plus aoeRadiusBonus, measured as 3D distance between the two
			// positions.
			if(Vector3.Distance(myTransform.position,myTarget.position) <= 1.8f + aoeRadiusBonus) {//1.8 is basically two player widths so the boss will always be able to attack. Hopefully that shouldnt be too bad rite.
				var randomMeleeSound = Random.Range(0, totalMeleeSounds);
				mySounds[randomMeleeSound].pitch = Random.Range(0.9f, 1.1f);
				mySounds[randomMeleeSound].Play();
				var tempVector = (myTarget.position - myTransform.position).normalized;
				myTargetScript.takeDamage(power, tempVector * impactForce, this);
				// Checked again because takeDamage may have cleared myTarget.
				if(myTarget != null) {
					myEffects[0].activate(myTarget.position + new Vector3(0, 0, -0.05f), null);//for melee damage effects
				}
			}
		}
	}//meleeAttack
	
	private static void setLocalScaleX(Transform target, float x) {
		Vector3 scale = target.localScale;
		scale.x = x;
		target.localScale = scale;
	}
	
	private static void setLocalPositionX(Transform target, float x) {
		Vector3 position = target.localPosition;
		position.x = x;
		target.localPosition = position;
	}
}//EnemyScript
