using UnityEngine;

/// <summary>
/// Keeps one enemy alive at its place: a new one is spawned when the last is gone,
/// until numberOfEnemies have been spawned.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Enemy Respawn")]
public class EnemyRespawn : MonoBehaviour {
	public GameObject enemyPrefab;
	public int numberOfEnemies = 1;
	private GameObject currentEnemy;
	private int spawned;

	public virtual void Update ()
	{
		if (enemyPrefab != null && currentEnemy == null && spawned < numberOfEnemies)
		{
			currentEnemy = (GameObject)Instantiate(enemyPrefab, transform.position, transform.rotation);
			spawned++;
		}
	}
}
