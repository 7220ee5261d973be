/*
 * Drives one party member's health bar, health tint, eye blink, selection display and three timed
 * actions: healing, the bard buff, a fireball cast and a counter-attack. heal, castBardBuff, pulse
 * and flash push the material colour away from its 0.25-per-channel resting value and set the
 * channel flags. shaderAnimation then eases each flagged channel back, so it has to be called
 * every frame. In the same way, updateHealthBar snaps the green bar to the current health, while
 * healthAnimation counts down healthTimer and slides the red trailing segment after it. The
 * coroutines wait partway through and then check AIState again before applying their effect.
 */
using System.Collections;
using UnityEngine;

public partial class PartyMember : MonoBehaviour {
	public void heal(int healAmount, PartyMember whoHealedMe){
		if (health <= 0) return;
		// Sets all three colour flags, then raises only green to 0.5. At colorSpeed 0.7,
		// shaderAnimation takes about 0.36 s to bring green back to 0.25, while red and blue clear
		// at once if they already sit at 0.25.
		colorSpeed=0.7f;
		activateColors();
		Color tempColor = myRenderer.material.color;
		tempColor.g=0.5f;
		myRenderer.material.color=tempColor;
		// The healer's modifiers apply in order, with truncation at each multiply. For example, 10
		// plus a bardBuffPower of 4 gives 14, and a magnitude of 1.5 then gives 21.
		if(whoHealedMe.buffs[14] > 0) healAmount+=whoHealedMe.bardBuffPower;
		if(whoHealedMe.buffs[4] > 0) healAmount=(int)(healAmount*motherBrain.buffMagnitudes[4]);
		if(whoHealedMe.buffs[6] > 0) healAmount=(int)(healAmount*motherBrain.buffMagnitudes[6]);
		if(bonusHealing != 0) health+=healAmount*bonusHealing;
		else health+=healAmount;
		// Overheal is discarded here, before the bar is redrawn.
		if(health>maxHealth) health=maxHealth;
		// For 2.6 s the bar stays shown; healthAnimation starts sliding the red segment once the
		// timer drops below 2.2, so there is a 0.4 s pause first.
		healthTimer=2.6f;
		if(healthVisible == false) {
			healthVisible = true;
			myAnimation.Play("showHealth");
		}
		updateHealthBar(0);
		// The reward goes to the healer, even when the target was already at full health.
		whoHealedMe.browniePoints+=5;
	}
	public void healthAnimation(){
		if(healthTimer > 0) healthTimer-=Time.deltaTime;
		else if(healthTimer <= 0 && healthVisible == true && selected == false) {
			healthVisible=false;
			myAnimation.Play("hideHealth");
		}
		if(healthTimer > 0 && healthTimer < 2.2f){				
			// Which end moves depends on facing. When scale x is positive, the B ends carry the
			// health value and red B creeps up toward green B at 1 unit per second. When it is
			// negative, the A ends carry it instead.
			if(myTransform.localScale.x > 0){
				if(redHealthB.localPosition.x < greenHealthB.localPosition.x){
					float redHealthPosition = redHealthB.localPosition.x+Time.deltaTime;
					Vector3 tempRedHealthPosition = redHealthB.localPosition;
					tempRedHealthPosition.x=redHealthPosition;
					redHealthB.localPosition=tempRedHealthPosition;
				}
			}
			if(myTransform.localScale.x < 0){
				if(redHealthA.localPosition.x > greenHealthA.localPosition.x){
					float redHealthPosition2 = redHealthA.localPosition.x-Time.deltaTime;
					Vector3 tempRedHealthPosition2 = redHealthA.localPosition;
					tempRedHealthPosition2.x=redHealthPosition2;
					redHealthA.localPosition=tempRedHealthPosition2;
				}
			}
		}
	}
	/// <summary>
	/// The bar is 0.72 wide, anchored at 0.36 when facing right and at -0.36 when facing left.
	/// Facing right, full health puts green B at 0.36-0.72 = -0.36, and half health puts it at 0.
	/// Pass flip 1 right after scale x changes sign, so the red segment carries over to the other
	/// side.
	/// </summary>
	public void updateHealthBar(int flip){
		if(myTransform.localScale.x > 0){
			float healthPosition = 0.36f;
			Vector3 tempGreenHealthA = greenHealthA.localPosition;
			tempGreenHealthA.x=healthPosition;
			greenHealthA.localPosition=tempGreenHealthA;

			if(flip==1){
				// The red end that was moving on the old side is mirrored onto the end that moves
				// on the new side.
				float tempFlip = -redHealthA.localPosition.x;
				Vector3 tempRedHealthBFlip = redHealthB.localPosition;
				tempRedHealthBFlip.x=tempFlip;
				redHealthB.localPosition=tempRedHealthBFlip;
			}

			float healthPosition1 = 0.36f;
			Vector3 tempRedHealthA = redHealthA.localPosition;
			tempRedHealthA.x=healthPosition1;
			redHealthA.localPosition=tempRedHealthA;

			float healthPositionF = greenHealthA.localPosition.x-((health/maxHealth)*0.72f);
			Vector3 tempGreenHealthB = greenHealthB.localPosition;
			tempGreenHealthB.x=healthPositionF;
			greenHealthB.localPosition=tempGreenHealthB;

			// After a heal the green end passes the red end, so red snaps to it. After damage red
			// stays behind, and healthAnimation closes the gap.
			if(redHealthB.localPosition.x > greenHealthB.localPosition.x){
				float redHealthPosition = greenHealthB.localPosition.x;
				Vector3 tempRedHealthPosition = redHealthB.localPosition;
				tempRedHealthPosition.x=redHealthPosition;
				redHealthB.localPosition=tempRedHealthPosition;
			}

		}
		else{
			float healthPosition2 = -0.36f;
			Vector3 tempGreenHealthB2 = greenHealthB.localPosition;
			tempGreenHealthB2.x=healthPosition2;
			greenHealthB.localPosition=tempGreenHealthB2;
			
			if(flip==1){
				float tempFlip2 = -redHealthB.localPosition.x;
				Vector3 tempRedHealthAFlip = redHealthA.localPosition;
				tempRedHealthAFlip.x=tempFlip2;
				redHealthA.localPosition=tempRedHealthAFlip;
			}

			float healthPositionS = -0.36f;
			Vector3 tempRedHealthB = redHealthB.localPosition;
			tempRedHealthB.x=healthPositionS;
			redHealthB.localPosition=tempRedHealthB;

			// The mirrored case: green A now grows from -0.36, and red A may not lie left of it.
			float healthPositionF2 = greenHealthB.localPosition.x+((health/maxHealth)*0.72f);
			Vector3 tempGreenHealthA = greenHealthA.localPosition;
			tempGreenHealthA.x=healthPositionF2;
			greenHealthA.localPosition=tempGreenHealthA;

			if(redHealthA.localPosition.x < greenHealthA.localPosition.x){
				float redHealthPosition = greenHealthA.localPosition.x;
				Vector3 tempRedHealthPosition = redHealthA.localPosition;
				tempRedHealthPosition.x=redHealthPosition;
				redHealthA.localPosition=tempRedHealthPosition;
			}
		}
	}
	public void blink(){
		blinkCooldown -= Time.deltaTime;
		// Once the cooldown runs out, the bone's y scale toggles. Going from below 0.5 to 1 sets a
		// cooldown of 1.16–1.19 minus 1, so about 0.16–0.19 s. Going from 1 to 0 sets a cooldown
		// of 1 to 5 s.
		if(blinkCooldown <= 0){ 
			if(blinkingBone.localScale.y < 0.5f){
				float newScale = 1;
				Vector3 tempScale = blinkingBone.localScale;
				tempScale.y=newScale;
				blinkingBone.localScale=tempScale;
				blinkCooldown=Random.Range(1.16f, 1.19f);
				blinkCooldown--;
			}
			else
				if(blinkCooldown <= 0){
				float newScale = 0;
				Vector3 tempScale2 = blinkingBone.localScale;
				tempScale2.y=newScale;
				blinkingBone.localScale=tempScale2;
				blinkCooldown=Random.Range(1f, 5f);
			}
		}
		// While specialAction is at full weight, a y scale of exactly 1 is forced straight back to
		// 0.
		if(specialAction && specialAction.weight == 1){
			if(blinkingBone.localScale.y == 1){
				float newScale2 = 0;
				Vector3 tempScale3 = blinkingBone.localScale;
				tempScale3.y=newScale2;
				blinkingBone.localScale=tempScale3;
			}
		}
	}
	public void deselect() {
		selected=false;
		// If the timer is still running, the bar stays up; healthAnimation hides it later, since
		// selected is now false.
		if(healthTimer <= 0){
			myAnimation.Play("hideHealth");
			healthVisible = false;
		}
	}
	public void select() {
		selected=true;
		// showHealth is only played when the bar is hidden, so it does not restart, but select
		// always plays.
		if(healthVisible == false) myAnimation.Play("showHealth");
		healthVisible=true;
		myAnimation.Play("select");
	}
	/// <summary>
	/// Each flagged channel moves toward 0.25 at colorSpeed per unscaled second, because dividing
	/// by timeScale cancels the scaling in deltaTime. When it overshoots, the channel snaps to 0.25
	/// and clears its flag. A channel already at 0.25 just clears its flag. Alpha instead rises to
	/// 1.
	/// </summary>
	public void shaderAnimation(){
		if(redAnim){
			if(myRenderer.material.color.r > 0.25f){
				float newR = myRenderer.material.color.r-(Time.deltaTime*colorSpeed*(1/Time.timeScale));
				Color tempRed = myRenderer.material.color;
				tempRed.r=newR;
				myRenderer.material.color=tempRed;
				if(myRenderer.material.color.r < 0.25f){
					newR = 0.25f;
					Color tempRed2 = myRenderer.material.color;
					tempRed2.r=newR;
					myRenderer.material.color=tempRed2;
					redAnim = false;
				}
			}
			else if(myRenderer.material.color.r < 0.25f){
				float newR = myRenderer.material.color.r+(Time.deltaTime*colorSpeed*(1/Time.timeScale));
				Color tempRed3 = myRenderer.material.color;
				tempRed3.r=newR;
				myRenderer.material.color=tempRed3;
				if(myRenderer.material.color.r > 0.25f){
					newR = 0.25f;
					Color tempRed4 = myRenderer.material.color;
					tempRed4.r=newR;
					myRenderer.material.color=tempRed4;
					redAnim = false;
				}
			}
			else{
				redAnim = false;
			}
		}
		if(greenAnim){
			if(myRenderer.material.color.g > 0.25f){
				float newR2 = myRenderer.material.color.g-(Time.deltaTime*colorSpeed*(1/Time.timeScale));
				Color tempGreen = myRenderer.material.color;
				tempGreen.g=newR2;
				myRenderer.material.color=tempGreen;
				if(myRenderer.material.color.g < 0.25f){
					newR2 = 0.25f;
					Color tempGreen2 = myRenderer.material.color;
					tempGreen2.g=newR2;
					myRenderer.material.color=tempGreen2;
					greenAnim = false;
				}
			}
			else if(myRenderer.material.color.g < 0.25f){
				float newR2 = myRenderer.material.color.g+(Time.deltaTime*colorSpeed*(1/Time.timeScale));
				Color tempGreen3 = myRenderer.material.color;
				tempGreen3.g=newR2;
				myRenderer.material.color=tempGreen3;
				if(myRenderer.material.color.g > 0.25f){
					newR2 = 0.25f;
					Color tempGreen4 = myRenderer.material.color;
					tempGreen4.g=newR2;
					myRenderer.material.color=tempGreen4;
					greenAnim = false;
				}
			}
			else{
				greenAnim = false;
			}
		}
		if(blueAnim){
			if(myRenderer.material.color.b > 0.25f){
				float newR3 = myRenderer.material.color.b-(Time.deltaTime*colorSpeed*(1/Time.timeScale));
				Color tempBlue = myRenderer.material.color;
				tempBlue.b=newR3;
				myRenderer.material.color=tempBlue;
				if(myRenderer.material.color.b < 0.25f){
					newR3 = 0.25f;
					Color tempBlue2 = myRenderer.material.color;
					tempBlue2.b=newR3;
					myRenderer.material.color=tempBlue2;
					blueAnim = false;
				}
			}
			else if(myRenderer.material.color.b < 0.25f){
				float newR3 = myRenderer.material.color.b+(Time.deltaTime*colorSpeed*(1/Time.timeScale));
				Color tempBlue3 = myRenderer.material.color;
				tempBlue3.b=newR3;
				myRenderer.material.color=tempBlue3;
				if(myRenderer.material.color.b > 0.25f){
					newR3 = 0.25f;
					Color tempBlue4 = myRenderer.material.color;
					tempBlue4.b=newR3;
					myRenderer.material.color=tempBlue4;
					blueAnim = false;
				}
			}
			else{
				blueAnim = false;
			}
		}
		
		// activateColors never sets alphaAnim, so this branch runs only when something else sets
		// the flag.
		if(alphaAnim){
			if(myRenderer.material.color.a < 1){
				float newR4 = myRenderer.material.color.a+(Time.deltaTime*colorSpeed*(1/Time.timeScale));
				Color tempAlpha = myRenderer.material.color;
				tempAlpha.a=newR4;
				myRenderer.material.color=tempAlpha;
				if(!(myRenderer.material.color.a < 1)){
					newR4 = 1;
					Color tempAlpha2 = myRenderer.material.color;
					tempAlpha2.a=newR4;
					myRenderer.material.color=tempAlpha2;
					alphaAnim = false;
				}
			}
			else{
				alphaAnim = false;
			}
		}
	}
	public void activateColors(){
		redAnim=true;
		blueAnim=true;
		greenAnim=true;
	}
	public void pulse(){
		colorSpeed = 2.0f;
		activateColors();
		// The three-argument Color constructor also sets alpha to 1. Easing 0.7 back to 0.25 at
		// speed 2 takes about 0.225 s.
		myRenderer.material.color=new Color(0.7f, 0.7f, 0.7f);
	}
	public void flash(){
		colorSpeed = 1.1f;
		activateColors();
		// At speed 1.1, the gap from 0.55 to 0.25 closes in about 0.27 s.
		myRenderer.material.color=new Color(0.55f, 0.55f, 0.55f);
	}
	/// <summary>
	/// Casts the bard buff on an ally. GetComponent is called before the null check, so buffTarget
	/// itself must not be null.
	/// </summary>
	public IEnumerator castBardBuff(Transform buffTarget){
		tempAllyScript=(PartyMember)buffTarget.GetComponent("PartyMember");
		// A dead ally skips the cast animation, yet the coroutine still waits and then takes the
		// dead-target branch if AIState is still 2.
		if(tempAllyScript){
			if(tempAllyScript.health > 0){
				myAnimation.Stop("cast");
				myAnimation.Play("cast");
				actionTimer = 0;
			}
			yield return new WaitForSeconds(0.23f);
			// The component is looked up again after the wait, and the buff applies only if
			// AIState is still 2 by then.
			tempAllyScript=(PartyMember)buffTarget.GetComponent("PartyMember");
			if((AIState == 2) && (tempAllyScript.health > 0)){			
				tempAllyScript.buffs[14] = motherBrain.buffDurations[14];
				// For example, with power 10: passives[0] of 1 gives power 15 and armor 10, -1
				// gives 10 and 15, and any other value gives 10 and 10.
				if(passives[0] == 1){
					tempAllyScript.bardBuffPower = (int)(power*1.5f);
					tempAllyScript.bardBuffArmor = (int)power;
				} else if(passives[0] == -1){
					tempAllyScript.bardBuffPower = (int)power;
					tempAllyScript.bardBuffArmor = (int)(power*1.5f);
				} else{
					tempAllyScript.bardBuffPower = (int)power;
					tempAllyScript.bardBuffArmor = (int)power;
				}
				if(passives[2] != 0) tempAllyScript.buffs[18] = motherBrain.buffDurations[18];
				if(passives[3] == 1) tempAllyScript.buffs[22] = motherBrain.buffDurations[22];
				myEffects[0].activate(buffTarget.position, buffTarget);
				mySounds[0].Play();
				tempAllyScript.colorSpeed=0.7f;	
				tempAllyScript.activateColors();
				// The tint sets red to 0.4 and blue to 0.5 on the ally, and the ally's own
				// shaderAnimation eases both back at 0.7.
				float newTempR = 0.4f;
				Color tempAlpha = tempAllyScript.myRenderer.material.color;
				tempAlpha.r=newTempR;
				tempAllyScript.myRenderer.material.color=tempAlpha;
				float newTempG = 0.5f;
				Color tempAlpha2 = tempAllyScript.myRenderer.material.color;
				tempAlpha2.b=newTempG;
				tempAllyScript.myRenderer.material.color=tempAlpha2;
			} else if((AIState == 2) && (tempAllyScript.health <= 0)){
				AIState=0;
				myAnimation.CrossFade("idle", 0.25f);
				myTarget=null;
			}
		} else {
			// A target with no PartyMember component makes the caster go idle immediately, with no
			// wait.
			AIState=0;
			myTarget=null;
			myAnimation.Play("idle");
		}
	}
	public IEnumerator castFireball(Transform projectileTarget){
		mySounds[0].pitch = Random.Range(0.9f, 1.1f);
		mySounds[0].Play();
	   	myAnimation.Stop("cast");
		myAnimation.Play("cast");
		myWeaponAnimation.Stop();
		myWeaponAnimation.Play("cast");
		actionTimer = 0;
		yield return new WaitForSeconds(0.15f);
		// The spawn point sits 0.9 units ahead of the facing direction, so scale x of -1 places it
		// at x-0.9. Nothing spawns if AIState changed during the 0.15 s wait.
		if(AIState == 2) myEffects[0].activate(myTransform.position+new Vector3((myTransform.localScale.x*0.9f), 0, 0), projectileTarget);
	}
	public IEnumerator counterAttack(EnemyScript whoHitMe){
		midAction = true;
		// During the swing AIState is 100 and midAction is true, and both are set back at the end.
		// AIState always ends at 2, whatever it was before.
		AIState=100;
		// The member turns to face the attacker and redraws the mirrored bar. An exact tie in x
		// counts as facing right.
		if(myTransform.position.x > whoHitMe.myTransform.position.x){
			if(myTransform.localScale.x != -1){
				int newX = -1;
				Vector3 newY = myTransform.localScale;
				newY.x=newX;
				myTransform.localScale=newY;
				updateHealthBar(1);
			}				
		}
		if(myTransform.position.x <= whoHitMe.myTransform.position.x){
			if(myTransform.localScale.x !=1){
				int newX2 = 1;
				Vector3 newY2 = myTransform.localScale;
				newY2.x=newX2;
				myTransform.localScale=newY2;
				updateHealthBar(1);
			}
		}
		basicAction.speed = 1.75f;
		myAnimation.Stop("attack");
		myAnimation.Play("attack");
		// The wait is divided by the same 1.75 as the animation speed, so the hit lands at the
		// same point of the faster swing.
		yield return new WaitForSeconds(meleeOffset/1.75f);
		Vector3 tempVector;
		tempVector = (whoHitMe.myTransform.position-myTransform.position).normalized;
		if(critChance>0){
			// Random.Range(0, 100) returns 0 to 99, so a critChance of 10 lets 11 of those 100
			// values double the damage.
			if(Random.Range(0, 100) <= critChance) whoHitMe.takeDamage((int)(power*2), tempVector*impactForce, this);
			else whoHitMe.takeDamage((int)power, tempVector*impactForce, this);
		}
		else whoHitMe.takeDamage((int)power, tempVector*impactForce, this);
		// Random.Range(1, 101) gives 1–100, so this is a 5% roll. It will not overwrite a
		// debuffs[3] value above 3.
		if(passives[0]==1 && Random.Range(1, 101) <= 5 && whoHitMe.debuffs[3] <= 3.0f){
			whoHitMe.debuffs[3] = 3.0f;
			whoHitMe.debuffs[4] = 0.15f;
		}

		myEffects[0].activate(whoHitMe.myTransform.position+new Vector3(0, 0, -0.05f), null);
		// The integer Range excludes its top value, so only the first totalMeleeSounds entries of
		// mySounds are picked.
		int randomMeleeSound = Random.Range(0, totalMeleeSounds);
		mySounds[randomMeleeSound].pitch = Random.Range(0.95f, 1.05f);
		mySounds[randomMeleeSound].Play();
		yield return new WaitForSeconds(0.35f);
		midAction=false;
		AIState=2;
		basicAction.speed = 1;
	}
}
