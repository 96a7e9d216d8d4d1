/*
 * Holds game options and the running level and whole-game scores in static fields, so they outlive
 * scene loads. Start keeps the component alive across loads, sets thirdPerson from gameType, and
 * clears the totals when the start menu is the loaded scene. ResetScore clears the level counters
 * and restarts the level timer, so it has to run when a level begins for levelTime to be right.
 * GetScore then turns those counters into a level score and adds everything to the totals. Update
 * recomputes projectorsAllowed against maxProjectors every frame.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Game Status")] 
public class GameStatus : MonoBehaviour
{
	// Game Options
	public GameType gameType = GameType.FirstPersonShooter;
	public static bool combinedControls = true;
	public static bool scrollSelectsWeapons = true;
	public static float mouseSensitivityX = 4;
	public static float mouseSensitivityY = 1.6f;
	public string startMenu = "StartMenu";
	public string startLevel = "Level01";
	public string scoreLevel = "Score";
	public string gameOverLevel = "GameOver";
	public int maxProjectors = 5;
	
	// Colors and Themes
	public GUISkin guiSkin;
	public Color guiColor = Color.white;
	
	// Current Level Score
	public static string currentLevelName;
	public static string nextLevel;
	public static int enemiesOnLevel;
	public static int enemiesKilled;
	public static int enemiesLeftAlive;
	public static int bossesOnLevel;
	public static int bossesKilled;
	public static int itemsOnLevel;
	public static int itemsFound;
	public static int playerDeaths;
	public static float timeOnLevelStart;
	public static float levelTime;
	public static float levelScore;
	public static int totalEnemies;
	public static int totalEnemiesKilled;
	public static int totalEnemiesLeftAlive;
	public static int totalBossesKilled;
	public static int totalItems;
	public static int totalItemsFound;
	public static int totalPlayerDeaths;
	public static float totalGameTime;
	public static float totalScore;
	
	// Other Options
	public static bool fullscreenMode;
	public static Resolution savedRes;
	public static bool thirdPerson;
	public static int projectors;
	public static bool projectorsAllowed = true;

	public void Start ()
	{
		// Keeps this object when another scene loads, until ResetGame destroys it.
		DontDestroyOnLoad (this);
		if (gameType == GameType.FirstPersonShooter)
		{
			thirdPerson = false;
		}
		else if (gameType == GameType.ThirdPersonShooter)
		{
		 	thirdPerson = true;
		 }
		if (Application.loadedLevelName == startMenu)
			ResetTotalScore ();
	}
	
	public void Update ()
	{
		// Reaching the limit blocks further projectors; with maxProjectors 5, a count of 5 gives
		// false and 4 gives true.
		if(projectors >= maxProjectors)
		{
			projectorsAllowed = false;
		}
		else
		{
			projectorsAllowed = true;
		}
	}

	public void GetScore ()
	{
		enemiesLeftAlive = (enemiesOnLevel - enemiesKilled);
		levelTime = (Time.time - timeOnLevelStart);
		// The numerator is built in int arithmetic before being divided by the float time. For
		// example, 10 kills, 2 left alive and 1 death give 1000 - 100 - 1 = 899, times 100000 =
		// 89,900,000, and over 60 seconds this rounds to 1,498,333.
		levelScore = Mathf.Round((100000 * ((100 * enemiesKilled) - 50 * enemiesLeftAlive/1 - playerDeaths)) / levelTime);

		totalEnemies = (totalEnemies + enemiesOnLevel);
		totalEnemiesKilled = (totalEnemiesKilled + enemiesKilled);
		totalEnemiesLeftAlive = (totalEnemiesLeftAlive + enemiesLeftAlive);
		totalBossesKilled = (totalBossesKilled + bossesKilled);
		totalItems = (totalItems + itemsOnLevel);
		totalItemsFound = (totalItemsFound + itemsFound);
		totalPlayerDeaths = (totalPlayerDeaths + playerDeaths);
		totalGameTime = (totalGameTime + levelTime);
		totalScore = (totalScore + levelScore);
	}

	/// <summary>
	/// Leaves enemiesOnLevel, bossesOnLevel and itemsOnLevel untouched and also zeroes the
	/// projector count for the new level.
	/// </summary>
	public void ResetScore ()
	{
		enemiesKilled = 0;
		enemiesLeftAlive = 0;
		bossesKilled = 0;
		itemsFound = 0;
		playerDeaths = 0;
		timeOnLevelStart = Time.time;
		levelTime = 0;
		levelScore = 0;
		
		projectors = 0;
	}
	
	public void ResetTotalScore ()
	{
		totalEnemies = 0;
		totalEnemiesKilled = 0;
		totalBossesKilled = 0;
		totalItems = 0;
		totalItemsFound = 0;
		totalEnemiesLeftAlive = 0;
		totalPlayerDeaths = 0;
		totalGameTime = 0;
		totalScore = 0;
	}
	
	/// <summary>
	/// Only the component's object goes away; every static field keeps its value.
	/// </summary>
	public void ResetGame ()
	{
		Destroy (gameObject);
	}
}
