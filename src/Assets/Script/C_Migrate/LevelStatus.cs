/*
 * Sets up a level's goals and watches for their completion. Start finds the GameStatus and every
 * EnemyRespawn and EnemyMassRespawn in the scene, then writes the level name, the next level and
 * the enemy, boss and item targets into GameStatus statics. It then resets the score and hides
 * levelGoal. When needToKillAllEnemies is set, Update compares the GameStatus counters to those
 * targets each frame and calls UnlockLevelExit once they are all met. That call hides exitGateway
 * and shows levelGoal, and with useLevelGoal off it also starts LevelCompleted, which scores the
 * level and passes scoreLevel to LevelLoadFade.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Level Status")]
public class LevelStatus : MonoBehaviour 
{	
	public string levelNameToShow;
	
	/// <summary>
	/// Zero means the count summed from the spawners is used; any other value overrides it.
	/// </summary>
	public int bossesOnLevel;
	
	public int enemiesOnLevel;
	
	public int itemsNeeded;
	
	public bool needToKillAllEnemies;
	
	public GameObject exitGateway;
	
	public AudioClip unlockedGateSound;
	
	public bool useLevelGoal = true;
	
	public GameObject levelGoal;
	
	public AudioClip levelCompleteSound;
	
	public string nextLevel = "GameOver";
	
	GameStatus  gameStatus;
	
	string scoreLevel;
	
	EnemyRespawn[] enemySpawns;
	
	EnemyMassRespawn[] enemyMassSpawns;
	
	int bossesInSpawns;
	
	int enemiesInSpawns;
	
	/// <summary>
	/// Latch that keeps Update from unlocking the exit more than once.
	/// </summary>
	bool allEnemiesKilled = false;

	public virtual void  Start ()
	{
		// Always true, so each "== y" test just checks that the flag is set.
		bool y = true;
		
		gameStatus = (GameStatus)(FindObjectOfType(typeof(GameStatus)));
		
		enemySpawns = (((EnemyRespawn[]) (FindObjectsOfType(typeof(EnemyRespawn)))) as EnemyRespawn[]);
		
		enemyMassSpawns = (((EnemyMassRespawn[]) (FindObjectsOfType(typeof(EnemyMassRespawn)))) as EnemyMassRespawn[]);

		GameStatus.currentLevelName = levelNameToShow;

		GameStatus.nextLevel = nextLevel;
		
		// Read once here; this is the scene name that LevelCompleted hands to the fade call.
		scoreLevel = gameStatus.scoreLevel;

		
		// Here we get the total of enemy and bosses from the spawn
		if (enemySpawns.Length > 0)
		{
			
			// CharacterDamage is checked first; DamageReceiver is only consulted when the prefab
			// has no CharacterDamage. A prefab flagged as both enemy and boss adds its
			// numberOfEnemies to both totals.
			foreach (var enemySpawn in enemySpawns)
			{
				if (enemySpawn.enemyPrefab!=null)
				if (enemySpawn.enemyPrefab.GetComponent(typeof(CharacterDamage))!=null)
				{
					if (((CharacterDamage) enemySpawn.enemyPrefab.GetComponent(typeof(CharacterDamage))).isEnemy == y)
					{
						enemiesInSpawns = enemiesInSpawns + enemySpawn.numberOfEnemies;
					}
					if (((CharacterDamage) enemySpawn.enemyPrefab.GetComponent(typeof(CharacterDamage))).isBoss == y)
					{
						bossesInSpawns = bossesInSpawns + enemySpawn.numberOfEnemies;
					}					
				}
				else if (enemySpawn.enemyPrefab.GetComponent(typeof(DamageReceiver))!=null)
				{
					if (((DamageReceiver) enemySpawn.enemyPrefab.GetComponent(typeof(DamageReceiver))).isEnemy == y)
					{
						enemiesInSpawns = enemiesInSpawns + enemySpawn.numberOfEnemies;
					}
					if (((DamageReceiver) enemySpawn.enemyPrefab.GetComponent(typeof(DamageReceiver))).isBoss == y)
					{
						bossesInSpawns = bossesInSpawns + enemySpawn.numberOfEnemies;
					}					
				}
			}
		}
		
		if (enemyMassSpawns.Length > 0)
		{
			foreach (var enemyMassSpawn in enemyMassSpawns)
			{
				if (enemyMassSpawn.enemyPrefab!=null)
				if (enemyMassSpawn.enemyPrefab.GetComponent(typeof(CharacterDamage))!=null)
				{
					if (((CharacterDamage) enemyMassSpawn.enemyPrefab.GetComponent(typeof(CharacterDamage))).isEnemy == y)
					{
						enemiesInSpawns = enemiesInSpawns + enemyMassSpawn.numberOfEnemies;
					}
					if (((CharacterDamage) enemyMassSpawn.enemyPrefab.GetComponent(typeof(CharacterDamage))).isBoss == y)
					{
						bossesInSpawns = bossesInSpawns + enemyMassSpawn.numberOfEnemies;
					}					
				}
				else if (enemyMassSpawn.enemyPrefab.GetComponent(typeof(DamageReceiver))!=null)
				{
					if (((DamageReceiver) enemyMassSpawn.enemyPrefab.GetComponent(typeof(DamageReceiver))).isEnemy == y)
					{
						enemiesInSpawns = enemiesInSpawns + enemyMassSpawn.numberOfEnemies;
					}
					if (((DamageReceiver) enemyMassSpawn.enemyPrefab.GetComponent(typeof(DamageReceiver))).isBoss == y)
					{
						bossesInSpawns = bossesInSpawns + enemyMassSpawn.numberOfEnemies;
					}					
				}
			}		
		}
		
		
		// Example: a target of 0 with spawners holding 12 gives 12, while a target of 5 stays 5
		// whatever the spawners hold.
		GameStatus.enemiesOnLevel = (enemiesOnLevel == 0 && enemiesInSpawns > 0) ? enemiesInSpawns : enemiesOnLevel;
		
		GameStatus.bossesOnLevel = (bossesOnLevel == 0 && bossesInSpawns > 0) ? bossesInSpawns : bossesOnLevel;
		
		
		GameStatus.itemsOnLevel = itemsNeeded;
		
		gameStatus.ResetScore();
		
		
		// The goal stays hidden until UnlockLevelExit shows it.
		if (levelGoal!=null)
			levelGoal.gameObject.SetActiveRecursively(false);
	}

	public virtual void Update ()
	{
		if (!allEnemiesKilled && needToKillAllEnemies)
		{
			// Each condition is met when its target is zero or its counter equals the target
			// exactly.
			if (GameStatus.enemiesOnLevel == 0 || (GameStatus.enemiesOnLevel > 0 && GameStatus.enemiesOnLevel == GameStatus.enemiesKilled))
			{
				if (GameStatus.bossesOnLevel == 0 || (GameStatus.bossesOnLevel > 0 && GameStatus.bossesOnLevel == GameStatus.bossesKilled))
				{
					if (itemsNeeded == 0 || (itemsNeeded > 0 && GameStatus.itemsFound == itemsNeeded))
					{
						UnlockLevelExit();
						allEnemiesKilled = true;
					}
				}
			}
		}
	}

	public virtual void  UnlockLevelExit ()
	{
		// The sound plays at exitGateway if one is set, otherwise at levelGoal, and is skipped if
		// neither is set.
		if (unlockedGateSound!=null)
		{
			if (exitGateway!=null)
				AudioSource.PlayClipAtPoint(unlockedGateSound, exitGateway.transform.position);
			else if (levelGoal!=null)
				AudioSource.PlayClipAtPoint(unlockedGateSound, levelGoal.transform.position);
		}
		
		if (exitGateway!=null)
			exitGateway.gameObject.SetActiveRecursively(false);
		
		if (levelGoal!=null)
			levelGoal.gameObject.SetActiveRecursively(true);

		// With useLevelGoal off, unlocking the exit completes the level straight away.
		if (!useLevelGoal) StartCoroutine(LevelCompleted ());
	}

	public virtual IEnumerator LevelCompleted () 
	{
		// The sound is tied to levelGoal's position, so it is skipped when there is no goal.
		if (levelCompleteSound!=null && levelGoal!=null) AudioSource.PlayClipAtPoint (levelCompleteSound, levelGoal.transform.position);
		
		// The two-second delay applies only on the path started directly from UnlockLevelExit.
		if (!useLevelGoal) yield return new  WaitForSeconds (2);
		gameStatus.GetScore();
		LevelLoadFade.FadeAndLoadLevel (scoreLevel, Color.black, 2f);
	}
}
