using UnityEngine;

/// <summary>
/// Spawns numberOfEnemies enemies at once, on a circle around its place.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Enemy Mass Respawn")]
public class EnemyMassRespawn : MonoBehaviour {
	public GameObject enemyPrefab;
	public int numberOfEnemies = 5;
	public float spawnRadius = 2.0f;

	public virtual void Start ()
	{
		if (enemyPrefab == null)
			return;
		for (int i = 0; i < numberOfEnemies; i++)
		{
			Vector3 offset = Quaternion.Euler(0, 360.0f * i / numberOfEnemies, 0) * Vector3.forward * spawnRadius;
			Instantiate(enemyPrefab, transform.position + offset, transform.rotation);
		}
	}
}
