/*
 * Lowers hit points on damage and, at 0 or below, runs Detonate once: it adds to GameStatus's kill
 * counters, sends IsDead to this object and its children, and destroys the object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Health of AI characters: damage lowers the hit points, at 0 the character dies.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Character Damage")]
public class CharacterDamage : MonoBehaviour {
	public float hitPoints = 100.0f;
	public bool isEnemy = true;
	public bool isBoss;
	private bool dead;

	public virtual void ApplyDamage (float damage)
	{
		if (dead)
			return;
		hitPoints -= damage;
		if (hitPoints <= 0)
			StartCoroutine(Detonate());
	}

	public virtual IEnumerator Detonate ()
	{
		if (dead)
			yield break;
		// Set at once, so hits landing before the destroy count no second kill.
		dead = true;
		if (isEnemy)
			GameStatus.enemiesKilled = GameStatus.enemiesKilled + 1;
		if (isBoss)
			GameStatus.bossesKilled = GameStatus.bossesKilled + 1;
		BroadcastMessage("IsDead", SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
