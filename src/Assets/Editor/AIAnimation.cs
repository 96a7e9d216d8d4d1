/*
 * Drives a legacy Animation component for a character from its CharacterMotor state. Start
 * registers the aiming, shooting and reloading clips for the weapon slot picked in AIWeapons, plus
 * any idle clips, then starts the matching locomotion clip. Each Update runs a falling state
 * machine (jump or fall pose, then a landing sound and fall damage sent as ApplyDamage) and an
 * idle timer that plays random idle clips while the controller stands still. Other scripts call
 * StartIdle, SetSpeed, Reloading and IsDead. CharacterMotor and LegAnimator are reached by name
 * through small reflection helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Animation")]
public class AIAnimation : MonoBehaviour
{
	public bool hasWeapon = true;
	public float minimumRunSpeed = 0.1f;
	
	//Animations
	public Transform handsSpine;
	public Transform spine;
	/// <summary>
	/// These arrays are indexed by weapon slot, and with hasWeapon set only the entry equal to
	/// aiWeapons.weaponIndex is ever registered.
	/// </summary>
	public AnimationClip[] aimingAnims = new AnimationClip[10];
	public AnimationClip[] shootAnims = new AnimationClip[10];
	public AnimationClip[] reloadAnims = new AnimationClip[10];
	public string[] locomotionAnims = new string[10];

	//Falling
	public AnimationClip jumpingAnimation;
	public float jumpTimeStart;
	/// <summary>
	/// Seconds airborne before the fall pose plays when no jump was started.
	/// </summary>
	public float fallTimeThreshold = 0.2f;
	public AudioClip jumpingSound;
	
	//Idle
	public AnimationClip[] idleAnimations;
	public AudioClip[] idleSounds;
	public bool idleOnlyUpperBody = true;

	private CharacterController controller;
	private AIWeapons aiWeapons;
	
	//Falling
	private bool grounded = true;
	private bool doJumping;
	private bool doWaiting;
	private float fallingTimer;
	
	//Idle
	private float idleTimer;
	private bool jumpSound;
	private bool jump;
	private bool injured;
	private bool dead;
	private bool waiting;
	private bool idle;
	
	private float vol;
	
	public void Start(){
		controller = GetComponent("CharacterController") as CharacterController;
		aiWeapons = GetComponent("AIWeapons") as AIWeapons;
		
		// The starting volume is kept so that later landing and idle sounds play at it.
		vol = audio.volume;
		
		if(hasWeapon){
			for(var i=0;i<aimingAnims.Length;i++){
				if(aimingAnims[i] != null && i == aiWeapons.weaponIndex){
					animation.AddClip(aimingAnims[i],"aiming"+i);
					// Slot 0 mixes from handsSpine and every other slot from spine, so the clip
					// moves only that bone and its children over the legs.
					if(i==0)
						animation["aiming"+i].AddMixingTransform(handsSpine);
					else
						animation["aiming"+i].AddMixingTransform(spine);

					animation["aiming"+i].wrapMode = WrapMode.Loop;
					animation["aiming"+i].layer=2;
				}
			}
			
			for(var i=0;i<shootAnims.Length;i++){
				if(shootAnims[i] != null && i == aiWeapons.weaponIndex){
					animation.AddClip(shootAnims[i],"shoot"+i);
					if(i==0)
						animation["shoot"+i].AddMixingTransform(handsSpine);
					else
						animation["shoot"+i].AddMixingTransform(spine);

					animation["shoot"+i].wrapMode = WrapMode.Loop;
					animation["shoot"+i].layer=2;
				}
			}
			
			for(var i=0;i<reloadAnims.Length;i++){
				if(reloadAnims[i] != null && i == aiWeapons.weaponIndex){
					animation.AddClip(reloadAnims[i],"reload"+i);
					animation["reload"+i].AddMixingTransform(spine);
					animation["reload"+i].wrapMode = WrapMode.Loop;
					// Reload uses layer 3, above aiming and shooting on layer 2, so it overrides
					// them while it plays.
					animation["reload"+i].layer=3;
				}
			}
		}	
		
		// The jumping clip must already be on the Animation component, because it is looked up by
		// its own name rather than added. Starting with grounded false makes the first Update that
		// finds the motor grounded take the landing branch, which starts locomotion.
		if(jumpingAnimation != null){
			animation[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			doJumping = true;
			grounded = false;
		}
		
		// Upper-body idles are added as copies named idleAnimation0, idleAnimation1 and so on,
		// masked to the spine; full-body idles are used under their own clip names.
		if(idleAnimations.Length != 0){
			if(idleOnlyUpperBody == true){
				for(var i=0;i<idleAnimations.Length;i++){
					if(idleAnimations[i] != null){
						animation.AddClip(idleAnimations[i],"idleAnimation"+i);
						animation["idleAnimation"+i].AddMixingTransform(spine);
						animation["idleAnimation"+i].wrapMode = WrapMode.Loop;
						animation["idleAnimation"+i].layer=2;
					}
				}
			}else{
				foreach(var clip in idleAnimations){
					animation[clip.name].wrapMode = WrapMode.Loop;
				}
			}
			doWaiting = true;
		}
		
		animation.playAutomatically = false;

		// Stops LegAnimator from starting on its own; nothing happens if it has no such field or
		// property.
		SetMember(GetComponent("LegAnimator"), "startAutomatically", false);
		
		if(!hasWeapon){
			if(animation[locomotionAnims[0]] != null)
				animation.Play(locomotionAnims[0]);
		}else{
			if(animation[locomotionAnims[aiWeapons.weaponIndex]] != null)
				animation.Play(locomotionAnims[aiWeapons.weaponIndex]);
		}
	}
	
	public void Update(){
		var characterMotor = GetComponent("CharacterMotor");

		if(doJumping){
			// ToBool counts any non-null, non-bool value as true, and a missing member as false.
			if(ToBool(GetMember(characterMotor, "jumping"))){
				grounded = false;
				jump = true;

				animation.CrossFade(jumpingAnimation.name, 0.1f);
				animation[jumpingAnimation.name].time = jumpTimeStart;
				animation[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			}else if(grounded == true && !ToBool(GetMember(characterMotor, "grounded"))){
				grounded = false;
			}else if(grounded == false && ToBool(GetMember(characterMotor, "grounded"))){
				if(jumpSound == true){
					if(jumpingSound != null)
						audio.PlayOneShot(jumpingSound, vol);
					jumpSound = false;
				}
				
				if(injured){
					BroadcastMessage("ApplyDamage",50);
					injured = false;
				}
				
				if(dead){
					BroadcastMessage("ApplyDamage",150);
					dead = false;
				}
	
				if(!hasWeapon){
					if(animation[locomotionAnims[0]] != null)
						animation.CrossFade(locomotionAnims[0],0.1f);
				}else{
					if(animation[locomotionAnims[aiWeapons.weaponIndex]] != null)
						animation.CrossFade(locomotionAnims[aiWeapons.weaponIndex],0.1f);
				}
	
				fallingTimer = 0;
				jump = false;
				grounded = true;
			}else if(grounded == false && !(fallingTimer >= fallTimeThreshold)){
				fallingTimer += Time.deltaTime;
				if(!(fallingTimer < fallTimeThreshold)){
					if(!jump){
						animation.CrossFade(jumpingAnimation.name,0.2f);
						animation[jumpingAnimation.name].time = jumpTimeStart;
						animation[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
					}
				}
			}else if(grounded == false && !(fallingTimer <= fallTimeThreshold)){
				 fallingTimer += Time.deltaTime;
				 if(!(fallingTimer <= 0.5f)){
					jumpSound = true;
				 }
				 if(!(fallingTimer <= 0.9f)){
				 	injured = true;
				 }
				 if(!(fallingTimer <= 1.2f)){
				 	dead = true;
				 }
			}
		}
		
		if(doWaiting){
			// Idle only counts up after StartIdle has been called and the controller is fully
			// still.
			if(controller.velocity.magnitude == 0 && idle){
				idleTimer += Time.deltaTime;
				if(!(idleTimer <= 3)){
					if(controller.velocity.magnitude == 0 && idle){
						// Int Random.Range excludes the upper bound, so the index is always a
						// valid slot.
						var selectedIdle = Random.Range(0, idleAnimations.Length);
						string selectedIdleAnim = null;
						
						if(idleOnlyUpperBody == true){
							selectedIdleAnim = animation["idleAnimation"+selectedIdle].name;
						}else{
							selectedIdleAnim = idleAnimations[selectedIdle].name;
						}
						
						if(idleSounds.Length > selectedIdle)
							audio.clip = idleSounds[selectedIdle];
							
						// A new idle only starts if the chosen clip has not started or has reached
						// its length, so a running idle is not restarted.
						if(animation[selectedIdleAnim].time == 0 || !(animation[selectedIdleAnim].time < animation[selectedIdleAnim].length)){
							animation[selectedIdleAnim].time = 0;
							animation.CrossFade(selectedIdleAnim,0.3f);
							animation[selectedIdleAnim].wrapMode = WrapMode.Loop;
							if(idleSounds.Length > selectedIdle){
								audio.volume = vol;
								audio.Play();
							}
							waiting = true;
						}
						// The negative reset delays the next pick: with Random.value 0.5 the timer
						// becomes -4 and must pass 3 again, about 7 s more of stillness.
						idleTimer = -(2 + 4 * Random.value);
					}
				}
			}else if(controller.velocity.magnitude > 0 || grounded != true){
				if(waiting == true){
					if(idleOnlyUpperBody == true){
						for(var i=0;i<idleAnimations.Length;i++){
							if(idleAnimations[i] != null && animation.IsPlaying("idleAnimation"+i))
								animation.Stop("idleAnimation"+i);
						}
					}else{
						if(grounded && hasWeapon==false){
							if(animation[locomotionAnims[0]] != null)
								animation.CrossFade(locomotionAnims[0]);
						}
						else if(grounded){
							if(animation[locomotionAnims[aiWeapons.weaponIndex]] != null)
								animation.CrossFade(locomotionAnims[aiWeapons.weaponIndex]);
							}
					}
					idleTimer = 0;
					idle = false;
					waiting = false;
				}
			}
		}
	}
	
	public void StartIdle(){
		idle = true;
	}
	
	public void SetSpeed(float speed){
		var characterMotor = GetComponent("CharacterMotor");
		// && binds before ||: movement is zeroed when the character is grounded and slower than
		// minimumRunSpeed, or while airborne before the fall threshold.
		if(!(speed >= minimumRunSpeed) && grounded || !grounded && !(fallingTimer >= fallTimeThreshold)){
			SetMember(characterMotor, "desiredMovementDirection", Vector3. zero);
		}
	}
	
	/// <summary>
	/// Runs as a coroutine: the reload clip plays for reloadTime seconds and is then stopped.
	/// </summary>
	public IEnumerator Reloading(float reloadTime){
		animation.CrossFade("reload"+aiWeapons.weaponIndex,0.3f);
		yield return new WaitForSeconds(reloadTime);
		animation.Stop("reload"+aiWeapons.weaponIndex);
	}
	
	/// <summary>
	/// Clears pending fall flags so that a landing after death sends no extra damage or sound.
	/// </summary>
	public void IsDead(){
		if(doJumping){
			grounded = false;
			jumpSound = false;
			injured = false;
			dead = false;
		}
		
		if(hasWeapon){
			BroadcastMessage("WeaponChanged",SendMessageOptions.DontRequireReceiver);
			animation.Stop("aiming"+aiWeapons.weaponIndex);
			animation.Stop("shoot"+aiWeapons.weaponIndex);
			animation.Stop("reload"+aiWeapons.weaponIndex);
		}
	}
	
	/// <summary>
	/// Returns a public field first, then a property, or null if neither exists.
	/// </summary>
	private static object GetMember(object target, string name){
		var type = target.GetType();
		var field = type.GetField(name);
		if(field != null)
			return field.GetValue(target);
		var property = type.GetProperty(name);
		return property != null ? property.GetValue(target, null) : null;
	}
	
	/// <summary>
	/// Sets a public field first, then a property, and does nothing if neither exists.
	/// </summary>
	private static void SetMember(object target, string name, object value){
		var type = target.GetType();
		var field = type.GetField(name);
		if(field != null){
			field.SetValue(target, value);
			return;
		}
		var property = type.GetProperty(name);
		if(property != null)
			property.SetValue(target, value, null);
	}
	
	private static bool ToBool(object value){
		if(value is bool)
			return (bool)value;
		return value != null;
	}
}
