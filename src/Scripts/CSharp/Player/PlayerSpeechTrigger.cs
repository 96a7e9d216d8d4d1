using UnityEngine;
using System.Collections;

/// <summary>
/// Triggers player speech when the player enters this object's collider.
/// </summary>
[AddComponentMenu("Shooter Engine/Player/Player Speech Trigger")]
public class PlayerSpeechTrigger : MonoBehaviour {

	/// <summary>
	/// The sound to play from the list in PlayerSpeech.
	/// </summary>
	public int soundIndex = 0;
	
	/// <summary>
	/// The delay before playing the sound.
	/// </summary>
	public float delay = 0;
	
	/// <summary>
	/// Destroys this object after use if true.
	/// </summary>
	public bool deleteAfterUse = true;
	
	private bool busy;
	
	/// <summary>
	/// Called when the collider is overlapped.
	/// </summary>
	/// <param name="col">
	/// A <see cref="Collider"/>
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	public IEnumerator OnTriggerEnter(Collider col) {
		var player = (PlayerSpeech)col.GetComponent(typeof(PlayerSpeech));
		if(!busy && player != null) {
			busy = true;
			yield return new WaitForSeconds(delay);
			player.TriggeredSound(soundIndex);
			if(deleteAfterUse)
				DestroyObject(gameObject);
		}
	}
}
