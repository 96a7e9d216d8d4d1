using UnityEngine;

/// <summary>
/// Health of barrels, mines and other props: damage lowers the hit points, at 0
/// "Detonate" is sent to the object, which explodes and is destroyed.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Damage Receiver")]
public class DamageReceiver : MonoBehaviour {
	public float hitPoints = 100.0f;
	public GameObject explosion;
	public bool isEnemy;
	public bool isBoss;
	private bool detonated;

	public virtual void ApplyDamage (float damage)
	{
		if (hitPoints <= 0)
			return;
		hitPoints -= damage;
		if (hitPoints <= 0)
			SendMessage("Detonate", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Detonate ()
	{
		if (detonated)
			return;
		detonated = true;
		if (isEnemy)
			GameStatus.enemiesKilled = GameStatus.enemiesKilled + 1;
		if (isBoss)
			GameStatus.bossesKilled = GameStatus.bossesKilled + 1;
		if (explosion != null)
			Instantiate(explosion, transform.position, transform.rotation);
		// an onDetonate Trigger on this object carries out its action (GameOver waits 3 s more) before the object is gone
		Trigger trigger = (Trigger)GetComponent(typeof(Trigger));
		if (trigger != null && trigger.triggerType == TriggerType.onDetonate)
			Destroy(gameObject, trigger.actionDelay + (trigger.actionType == ActionType.GameOver ? 3.0f : 0.0f) + 2 * Time.deltaTime);
		else
			Destroy(gameObject);
	}
}
