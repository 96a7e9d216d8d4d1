/*
 * On the first entry by a collider carrying an FPSPlayer, plays the optional sound and the
 * animation, waits out the clip's length, then calls LevelCompleted on that player.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Level Completed")]
public class LevelCompleted : MonoBehaviour 
{
	public AudioClip sound;
	
	bool used;
	
	public virtual IEnumerator OnTriggerEnter (Collider col) 
	{
		var player = (FPSPlayer) col.GetComponent(typeof(FPSPlayer));
		
		if (used||(player==null))
		{
			yield break;		
		}
		
		// Set before any yield, so an entry during the animation wait returns early instead of
		// completing twice.
		used = true;
		
		if (sound!=null) AudioSource.PlayClipAtPoint (sound, transform.position);
		
		if (this.animation&&this.animation.clip)
		{
			this.animation.Play();
			yield return new WaitForSeconds (this.animation.clip.length);
		}
		player.LevelCompleted();
	}
}
