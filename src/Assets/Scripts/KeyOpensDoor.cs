/*
 * Lets the player open a door with one of three access cards by pressing Action while within
 * openDistance and in line of sight. Start finds the FPSPlayer, the LevelStatus and the
 * Player-tagged transform. OpenDoor checks whether the player holds the card matching lockType.
 * With the card, it marks that card used and runs DoorActions. Without it, it shows a message,
 * sends NoKey to the player and plays the locked sound.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Key Opens Door")]
public class KeyOpensDoor : MonoBehaviour
{
	public KeyType lockType = KeyType.firstKey;
	public GameObject doorObject;
	public AudioClip lockedSound;
	public AudioClip openSound;
	public float openDistance = 1.5f;
	public float actionDelay = 0.5f;
	public bool hideDoorOnAction = true;
	private FPSPlayer player;
	private LevelStatus levelStateMachine;
	private Transform target;
	/// <summary>
	/// Stops a door from being opened a second time.
	/// </summary>
	private bool used = false;

	public void Start ()
	{
		player = (FPSPlayer) FindObjectOfType(typeof(FPSPlayer));
		levelStateMachine = (LevelStatus) FindObjectOfType(typeof(LevelStatus));
		target = GameObject.FindWithTag("Player").transform;
	}
	
    public void Update ()
    {
		if (Input.GetButtonDown("Action") && CanSeeTarget () && !used)
		{
			OpenDoor ();
		}
    }

	public void OpenDoor ()
	{
		if (lockType == KeyType.firstKey)
		{
			if (player.hasFirstKey)
			{
				player.InfoText("Blue access card used");
				player.firstKeyUsed = true;
				StartCoroutine(DoorActions()  );
			}
			else
			{
				player.InfoText("Blue access card required");
				player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				// When lockedSound is unset, Play still plays whatever clip the AudioSource
				// already holds.
				if (lockedSound)
					audio.clip = lockedSound;
				audio.Play();
			}
		}
		else if (lockType == KeyType.secondKey)
		{
			if (player.hasSecondKey)
			{
				player.InfoText("Yellow access card used");
				player.secondKeyUsed = true;
				StartCoroutine(DoorActions()  );
			}
			else
			{
				player.InfoText("Yellow access card required");
				player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				if (lockedSound)
					audio.clip = lockedSound;
				audio.Play();
			}
		}
		else if (lockType == KeyType.thirdKey)
		{
			if (player.hasThirdKey)
		 	{ 
				player.InfoText("Red access card used");
				player.thirdKeyUsed = true;
				StartCoroutine(DoorActions()  );
			}
			else
			{
				player.InfoText("Red access card required");
				player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				if (lockedSound)
					audio.clip = lockedSound;
				audio.Play();
			}
		}
	}

	public IEnumerator DoorActions ()
	{
		// Set before the first yield, so Update ignores further presses during the delays.
		used = true;
		// Play the open audio clip if it exists
		if (openSound)
			audio.PlayOneShot(openSound);
		// Wait a small time for sync
		yield return new WaitForSeconds (actionDelay);
		// Play the doors audio clip if it exists
		if (doorObject.audio)
			doorObject.audio.Play();
		// Play the doors animation clip if it exists
		if (doorObject.animation && doorObject.animation.clip)
		{
			doorObject.animation.Play();
			// Waits the full clip length so the door is hidden only after its animation ends.
			yield return new WaitForSeconds(doorObject.animation.clip.length);
		}
		// Hide the door if it should
		if (hideDoorOnAction)
			doorObject.gameObject.SetActiveRecursively (false);  
		
		// Checked each time a door finishes, so whichever door uses the last of the three cards
		// unlocks the exit.
		if (player.firstKeyUsed && player.secondKeyUsed && player.thirdKeyUsed)
			levelStateMachine.UnlockLevelExit();			
	}
	
	public bool CanSeeTarget () 
	{
		if (Vector3.Distance(transform.position, target.position) > openDistance) 
			return false;

		RaycastHit hit;
		// Linecast reports the first collider between the door and the player. The result is true
		// only if that collider is the player itself, so anything in between blocks the action.
		return (Physics.Linecast (transform.position, target.position, out hit) && hit.transform == target);
	}
}
