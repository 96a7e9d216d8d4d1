using UnityEngine;
using System.Collections;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Trigger")]
/// <summary>
/// Trigger.cs
/// 
/// This script can be used to trigger various actions in your scene. 
/// 
/// *** Trigger Types
/// 
/// Action Key		  -  If the linecast hits player, the scene is triggered.
/// 
/// onCollide 		 -  If the player collides with the 
/// 					trigger, the scene triggered.
/// 
/// From Start		 -  When the scene is started the trigger is triggered after
/// 					fromStart time is over.
/// 
/// On Damage		 -  If any DamageReceiver message will occur, the trigger is triggered.
/// 
/// OnDetonate		 -  If DamageReceiver's detonate message is triggered, the trigger is triggered.
/// 
/// 
/// Action Types
/// 
/// Play Audio		 -  Plays audio when triggered.
/// Stop Audio		 -  Stops playing audio when triggered.
/// AudioPlayStop	 -  Plays audio when triggered, stop on next trigger.
/// AudioPlayPause	 -  Same as AudioPlayStop but plays audio after pause.
/// AudioChangeVol   -  Simmilar to AudioPlayStop but changes volume over play time.
/// Play Animation	 -  Plays animation when triggered.
/// Stop Animation	 -  Stops animation when triggered.
/// AnimationPlayStop-  Plays animation when triggered, stops animation on next trigger.
/// Set Active		 -  Sets active gameobject(s) when triggered.
/// Set Inactive	 -  Sets gameobject(s) not active when triggered.
/// ActiveInactive	 -  Switches active and inactive state of gameobject when triggered.
/// BroadcastDetonate-  Broadcasts "Detonate" message when triggered.
/// DestroyObject    -  Destroys gameobject when triggered.
/// Game Over 		 -  Shows info text and loads the game over level when triggered.
/// Show Text 		 -  Shows info text on screen when triggered.
/// </summary>
public class Trigger : MonoBehaviour {
	public TriggerType  triggerType  = TriggerType.ActionKey;
	public ActionType actionType  = ActionType.PlayAudio;
	public float  actionDelay ;
	public GameObject actionObject ;
	public AudioClip triggerSound ;
	public float  actionKeyDistance  = 1.5f;
	public float  fromStartDelay  = 15.0f;
	public float  audioNewVolume ;
	public string  infoText  =  "MISSION FAILED";
	public bool  oneTimeUse ;
	private Transform target ;
	private bool  actionkey ;
	private bool  oncollide ;
	private bool  ondetonate ;
	private bool  used ;
	private bool  busy ;
	private float  currentvolume ;
	private int  getDamageFrom ;
	private GameStatus gameStatus ;
	private FPSPlayer player ;
	public virtual IEnumerator  Start ()
	{
		target = GameObject.FindWithTag("Player").transform;
		if (actionObject !=  null && actionObject.audio)
		{
			currentvolume = actionObject.audio.volume;
		}
		switch (triggerType )
		{
			case TriggerType.ActionKey :
				actionkey =  true ;
				break;
			case TriggerType.onCollide :
				oncollide =  true ;
				break;
			case TriggerType.fromStart :
				yield return new WaitForSeconds(fromStartDelay);
				StartCoroutine(Action());
				break;
			case TriggerType.onDamage :
				StartCoroutine(OnDamage());
				break;
			case TriggerType.onDetonate :
				ondetonate =  true ;
				break;
		}
	}

	public virtual void  Update ()
	{
		if (Input.GetButtonDown("Action") && actionkey)
		{
			CheckTriggerParams();
		}
	}

	public virtual void  OnTriggerEnter ( Collider col  )
	{
		if (! oncollide)
		{
			return ;
		}
		FPSPlayer player  = (FPSPlayer)col.GetComponent(typeof(FPSPlayer));
		if (used || busy || player ==  null)
		{
			return ;
		}
		StartCoroutine(Action());
	}

	public virtual IEnumerator  OnDamage ()
	{
		while (true)
		{
			if (used || busy)
			{
				yield break ;
			}
			GameObject[] damages  = (GameObject[])GameObject.FindGameObjectsWithTag("Damage");
			if (getDamageFrom < damages.Length)
			{
				getDamageFrom = damages.Length;
			}
			else if (getDamageFrom > damages.Length)
			{
				StartCoroutine(Action());
				used =  true ;
			}
			yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
		}
	}

	public virtual void  Detonate ()
	{
		if (ondetonate && !used && !busy)
		{
			StartCoroutine(Action());
			used =  true ;
		}
	}

	public virtual IEnumerator  Action ()
	{
		bool on  =  true ;
		busy =  true ;
		if (triggerSound)
		{
			audio.clip = triggerSound;
			audio.Play();
		}
		yield return new WaitForSeconds(actionDelay);
		switch (actionType )
		{
			case ActionType.PlayAudio :
				if(actionObject.audio && !actionObject.audio.isPlaying)actionObject.audio.Play();
				break;
			case ActionType.StopAudio :
				if(actionObject.audio && actionObject.audio.isPlaying)actionObject.audio.Stop();
				break;
			case ActionType.AudioPlayStopTrigger :
				if(actionObject.audio && !actionObject.audio.isPlaying){actionObject.audio.Play();}else if(actionObject.audio){actionObject.audio.Stop();}
				break;
			case ActionType.AudioPlayPauseTrigger :
				if(actionObject.audio && !actionObject.audio.isPlaying){actionObject.audio.Play();}else if(actionObject.audio){actionObject.audio.Pause();}
				break;
			case ActionType.AudioChangeVolTrigger :
				if(actionObject.audio)
				{
					if (! actionObject.audio.isPlaying)
					{
						actionObject.audio.Play();
					}
					else if (actionObject.audio.volume == currentvolume)
					{
						actionObject.audio.volume = audioNewVolume;
					}
					else
					{
						actionObject.audio.volume = currentvolume;
					}
				}
				break;
			case ActionType.PlayAnimation :
				if(actionObject.animation && !actionObject.animation.isPlaying)actionObject.animation.Play();
				break;
			case ActionType.StopAnimation :
				if(actionObject.animation && actionObject.animation.isPlaying)actionObject.animation.Stop();
				break;
			case ActionType.AnimationPlayStopTrigger :
				if(actionObject.animation && !actionObject.animation.isPlaying){actionObject.animation.Play();}else if(actionObject.animation){actionObject.animation.Stop();}
				break;
			case ActionType.SetActive :
				actionObject.gameObject.SetActiveRecursively(true);
				break;
			case ActionType.SetInactive :
				actionObject.gameObject.SetActiveRecursively(false);
				break;
			case ActionType.ActiveInactiveTrigger :
				if (actionObject.gameObject.active ==  on)
				{
					actionObject.gameObject.SetActiveRecursively(false);
				}
				else
				{
					actionObject.gameObject.SetActiveRecursively(true);
				}
				break;
			case ActionType.BroadcastMsgDetonate :
				BroadcastMessage("Detonate");
				used =  true ;
				break;
			case ActionType.DestroyObject :
				Destroy(actionObject.gameObject);
				used =  true ;
				break;
			case ActionType.InfoText :
				player = (FPSPlayer)FindObjectOfType(typeof(FPSPlayer));
				if (player !=  null)
				{
					player.InfoText(infoText);
				}
				break;
			case ActionType.GameOver :
				gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
				player = (FPSPlayer)FindObjectOfType(typeof(FPSPlayer));
				if (player !=  null)
				{
					player.InfoText(infoText);
				}
				yield return new WaitForSeconds(3.0f);
				LevelLoadFade.FadeAndLoadLevel(gameStatus.gameOverLevel, Color.black, 2.0f);
				break;
		}
		busy =  false ;
		if (oneTimeUse)
		{
			used =  true ;
		}
	}

	public virtual void  CheckTriggerParams ()
	{
		if (CanSeeTarget() && !used && !busy)
		{
			StartCoroutine(Action());
		}
	}

	public virtual bool  CanSeeTarget ()
	{
		if (Vector3.Distance(transform.position, target.position) > actionKeyDistance)
		{
			return false ;
		}
		RaycastHit hit  = new RaycastHit();
		return Physics.Linecast(transform.position, target.position, out hit) && hit.transform == target;
	}
	public virtual void Main(){}
}
