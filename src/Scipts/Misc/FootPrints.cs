/*
 * Plays footstep sounds matched to the surface tag underfoot and, after the character touches
 * Blood- or Water-tagged objects, leaves a limited trail of footprints. Update detects steps by
 * comparing stored per-leg counters with the LegAnimator's step numbers. In the alternative mode
 * those steps also play the sounds; otherwise OnFootStrike plays them. PrintsTrigger
 * resynchronises the counters, refills the footprint budget and picks the surface, and FootPrint
 * places each print.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints")]
public class FootPrints : MonoBehaviour	{
public AudioSource footAudioSource;
public AudioSource runAudioSource;
public bool alternative=true;

public AudioClip[] runSounds;
public float minRunSpeed=2.0f;
public AudioClip[] sandSteps;
public AudioClip[] concreteSteps;
public AudioClip[] woodSteps;
public AudioClip[] metalSteps;

public LayerMask soundLayers;

public GameObject bloodFootprintL;
public GameObject bloodFootprintR;
public GameObject waterFootprintL;
public GameObject waterFootprintR;
public int numberOfFootprints = 6; // permanently on the ground
public Vector3 footprintLOffset=Vector3.zero;
public Vector3 footprintROffset=Vector3.zero;
public LayerMask footprintLayers;

private Transform leftFoot;
private Transform rightFoot;

private Rigidbody r;
private CharacterController c;
private FPSAnimation fpsAnim;
private float velocity;
private float distance = 0.5f; //raycast distance.
/// <summary>
/// The earliest time a footprint may be placed on each side; -1 lets the first one through at once.
/// </summary>
private float footprintLTimer = -1.0f;
private float footprintRTimer = -1.0f;

/// <summary>
/// Footprints left for each foot; PrintsTrigger refills them, and each attempted print decrements
/// them even if its ray misses.
/// </summary>
private int numberL;
private int numberR;

/// <summary>
/// Last step number seen for each leg; a step counts when the LegAnimator's number is exactly one
/// higher.
/// </summary>
private int stepNrL;
private int stepNrR;

/// <summary>
/// Enables footprint placement; Update clears it once both budgets reach zero.
/// </summary>
private bool start;

private bool blood;
private bool water;

private string command;

/// <summary>
/// Tag of the last surface hit; it is kept when a later ray hits nothing.
/// </summary>
private string cTag;

private float footVol=1.0f;
private float runVol=1.0f;

public virtual void OnFootStrike(){
 if (alternative)
	return;
 // No sounds play in the first half second after the level loads.
 if (Time.timeSinceLevelLoad>=0.5f){
	//Step sounds
	if (velocity!=0){
		// Volume rises with speed: 1 unit per second gives 0.4, and 3 or more clamps to 1.
		footVol=Mathf.Clamp01(0.1f+velocity*0.3f);
		if (footAudioSource!=null&&footAudioSource)
			footAudioSource.PlayOneShot(GetAudio(), footVol);
		if (runAudioSource!=null&&runAudioSource&&runSounds.Length>0){
			if (velocity>minRunSpeed)
				runAudioSource.PlayOneShot(runSounds[UnityEngine.Random.Range(0, runSounds.Length)], runVol);
		}
	}
 }
}

public virtual void PlaySounds(){
 if (velocity!=0){
	footVol=Mathf.Clamp01(0.1f+velocity*0.3f);
	if (footAudioSource!=null){
		footAudioSource.clip=GetAudio();
		footAudioSource.volume=footVol;
		footAudioSource.Play();
	}
	if (runAudioSource!=null&&runAudioSource&&runSounds.Length>0){
		if (velocity>minRunSpeed){
			runAudioSource.clip=runSounds[UnityEngine.Random.Range(0, runSounds.Length)];
			runAudioSource.volume=runVol;
			runAudioSource.Play();
		}
	}
 }
}

/// <summary>
/// Casts down from half a unit above the object with no range limit. Wood, Metal and Concrete use
/// their own arrays when those are non-empty; every other case falls back to sandSteps, so Metal
/// with an empty metalSteps still yields a sand clip, and null comes back only when sandSteps is
/// empty.
/// </summary>
public virtual AudioClip GetAudio(){
	RaycastHit hit;
	if (Physics.Raycast(transform.position+new Vector3(0, 0.5f, 0), -Vector3.up, out hit, Mathf.Infinity, soundLayers))
		cTag=hit.collider.tag;
	return ((woodSteps.Length>0)&&(cTag=="Wood"))?woodSteps[UnityEngine.Random.Range(0, woodSteps.Length)]:
	((metalSteps.Length>0)&&(cTag=="Metal"))?metalSteps[UnityEngine.Random.Range(0, metalSteps.Length)]:
	((concreteSteps.Length>0)&&(cTag=="Concrete"))?concreteSteps[UnityEngine.Random.Range(0, concreteSteps.Length)]:
	((sandSteps.Length>0)&&(cTag=="Dirt"))?sandSteps[UnityEngine.Random.Range(0, sandSteps.Length)]:
	((sandSteps.Length>0)&&(cTag=="Sand"))?sandSteps[UnityEngine.Random.Range(0, sandSteps.Length)]:
	((sandSteps.Length>0)?sandSteps[UnityEngine.Random.Range(0, sandSteps.Length)]:null);
}

public virtual void OnControllerColliderHit(ControllerColliderHit hit){
	// Runs for every frame of contact, so standing in blood or water keeps refilling the footprint
	// budget.
	if (hit.gameObject.tag=="Blood"){
		command="blood";
		StartCoroutine(PrintsTrigger(command));
	}
	if (hit.gameObject.tag=="Water"){
		command="water";
		StartCoroutine(PrintsTrigger(command));
	}
}

public virtual void Start(){
	r=(Rigidbody)transform.root.GetComponentInChildren(typeof(Rigidbody));
	c=(CharacterController)transform.root.GetComponentInChildren(typeof(CharacterController));
	fpsAnim=(FPSAnimation)transform.root.GetComponentInChildren(typeof(FPSAnimation));
	// Feet come from the LegController's first two legs; without one, FPSAnimation supplies them
	// and switches sound playback to OnFootStrike.
	var legAnim=transform.root.GetComponent("LegController") as LegController;
	if (legAnim!=null){
		for (int i=0; i<legAnim.legs.Length; i++){
			if (i==0)
				leftFoot=legAnim.legs[i].ankle;
			if (i==1)
				rightFoot=legAnim.legs[i].ankle;
		}
	}
	else if (fpsAnim!=null){
		leftFoot=fpsAnim.leftFoot;
		rightFoot=fpsAnim.rightFoot;
		alternative=false;
	}
numberL=numberOfFootprints;
numberR=numberL;

if (footAudioSource!=null) footVol=footAudioSource.volume;
if (runAudioSource!=null) runVol=runAudioSource.volume;

if (alternative)
	StartCoroutine(PrintsTrigger("sounds"));
}

public virtual void OnEnable(){
	if (alternative)
		StartCoroutine(PrintsTrigger("sounds"));
}

public virtual void Update(){
	velocity = c!=null?c.velocity.magnitude:r.velocity.magnitude;

	if (numberL==0&&numberR==0) start=false;
// Step detection needs a LegAnimator on the root; without one, nothing below runs.
var legAnim=transform.root.GetComponent("LegAnimator") as LegAnimator;
if (legAnim==null) return;

	for (int i=0; i<legAnim.legs.Length; i++){
		// Example: stepNrL 4 and the leg's stepNr 5 count one step and move stepNrL to 5.
		if (i==0&&stepNrL==(legAnim.legStates[i].stepNr-1)){
			if (alternative)
				PlaySounds();
			if (start){
				// Prints need speed above 0.3 and at least 0.3 seconds between prints on the same
				// foot.
				if (velocity>0.3f){
					if (numberL>0){
					if (Time.time>footprintLTimer){
						FootPrint(leftFoot);
						footprintLTimer = Time.time + 0.3f;
						}
					}
				}
			}
		stepNrL++;
		}
		if (i==1&&stepNrR==(legAnim.legStates[i].stepNr-1)){
			if (alternative)
				PlaySounds();
			if (start){
				if (velocity>0.3f){
					if (numberR>0){
						if (Time.time>footprintRTimer){
							FootPrint(rightFoot);
							footprintRTimer = Time.time + 0.3f;
						}
					}
				}
			}
		stepNrR++;
		}
	}
}

public virtual void FootPrint(Transform from){
	if (!start)
		return;
	if (from==leftFoot){
	    Vector3 position = leftFoot.position + footprintLOffset;
	    RaycastHit hit;
		if (Physics.Raycast(position, -Vector3.up, out hit, distance, footprintLayers.value)) {
			Quaternion rotation = Quaternion.FromToRotation (Vector3.up, hit.normal);
			Vector3 upVector = leftFoot.TransformDirection(Vector3.up);
			if (blood){
				GameObject fpl=(GameObject)Instantiate(bloodFootprintL, hit.point, rotation);
				float angl=Vector3.Angle(fpl.transform.forward, upVector);
				// Spins the print about its own vertical axis by 180 degrees plus or minus the
				// angle between its forward and the ankle's up direction; the sign depends on
				// which side of the print that direction falls.
				if (Vector3.Dot(fpl.transform.right.normalized, upVector.normalized)>=0)
					fpl.transform.Rotate(0,180+angl,0);
				else
					fpl.transform.Rotate(0,180-angl,0);
			}
			if (water){
				GameObject fplw=(GameObject)Instantiate(waterFootprintL, hit.point, rotation);
				float alw=Vector3.Angle(fplw.transform.forward, upVector);
				if (Vector3.Dot(fplw.transform.right.normalized, upVector.normalized)>=0)
					fplw.transform.Rotate(0,180+alw,0);
				else
					fplw.transform.Rotate(0,180-alw,0);
			}
		}
	// Counted even when the ray finds no ground within distance.
	numberL--;
	}
	else{
	    Vector3 positionR = rightFoot.position + footprintROffset;
	    RaycastHit hitR;
		if (Physics.Raycast(positionR, -Vector3.up, out hitR, distance, footprintLayers.value)) {
			Quaternion rotationR = Quaternion.FromToRotation (Vector3.up, hitR.normal);
			Vector3 upVectorR = rightFoot.TransformDirection(Vector3.up);
			if (blood){
				GameObject fpr=(GameObject)Instantiate(bloodFootprintR, hitR.point, rotationR);
				float angr=Vector3.Angle(fpr.transform.forward, upVectorR);
				if (Vector3.Dot(fpr.transform.right.normalized, upVectorR.normalized)>=0)
					fpr.transform.Rotate(0,180+angr,0);
				else
					fpr.transform.Rotate(0,180-angr,0);
			}
			if (water){
				GameObject fprw=(GameObject)Instantiate(waterFootprintR, hitR.point, rotationR);
				float arw=Vector3.Angle(fprw.transform.forward, upVectorR);
				if (Vector3.Dot(fprw.transform.right.normalized, upVectorR.normalized)>=0)
					fprw.transform.Rotate(0,180+arw,0);
				else
					fprw.transform.Rotate(0,180-arw,0);
			}
		}
	numberR--;
	}
}

/// <summary>
/// With "sounds" it first waits up to 0.2 seconds at random. Every command then copies the
/// LegAnimator's current step numbers, so only steps taken afterwards trigger.
/// </summary>
public virtual IEnumerator PrintsTrigger(string com){
 
		var legAnimator = transform.root.GetComponent("LegAnimator") as LegAnimator;
	if (legAnimator!=null){
		if (com=="sounds")
			yield return new WaitForSeconds(UnityEngine.Random.value*0.2f);
		int leg=0;
		while (leg<legAnimator.legs.Length){
			if (leg==0)
				stepNrL=legAnimator.legStates[leg].stepNr;			
			if (leg==1)
				stepNrR=legAnimator.legStates[leg].stepNr;			
			leg++;
		}
	}

	// The "sounds" path also sets start without refilling the budget or choosing a surface, so
	// early steps only spend the budget and spawn nothing until both sides reach zero.
	if (com!="sounds"){
		numberL=numberOfFootprints;
		numberR=numberL;
	}
	
	if (com=="blood"){
		blood=true;
		water=false;
	}
	if (com=="water"){
		blood=false;
		water=true;
	}

	start=true;
}
}
