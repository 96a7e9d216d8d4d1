/*
 * Shows the end-of-level score screen and loads the next level on a key press. Start reads the
 * skin, colour and next level from GameStatus and hides the progress bar. Any key sets isLoading,
 * and OnGUI draws level stats and running totals, shows web-player streaming progress, and fades
 * into the next level once it is fully streamed and loadable.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Score")]
public class Score : MonoBehaviour	{
public GUITexture progressBarGUI;

GameStatus gameStatus;

string nextLevel;
GUISkin guiSkin;
Color guiColor;

bool isLoading;

/// <summary>
/// The bar's full-size inset; each loading frame rescales the bar's xMax from it.
/// </summary>
Rect originalPixelRect;

	public virtual void Start(){
		Screen.lockCursor=false;

		gameStatus=(GameStatus)FindObjectOfType(typeof(GameStatus));
		guiSkin=gameStatus.guiSkin;
		guiColor=gameStatus.guiColor;
		nextLevel=GameStatus.nextLevel;

		if (progressBarGUI){
			originalPixelRect=progressBarGUI.pixelInset;
			progressBarGUI.enabled=false;
		}
	}
	public virtual void Update()
	{
		// Only the flag is set here; the loading itself runs from OnGUI.
		if  (Input.anyKeyDown) isLoading=true;
	}

	public virtual void OnGUI(){
		if (guiSkin)
			GUI.skin=guiSkin;
		GUI.color=guiColor;

		GUI.Label(new Rect((Screen.width-500)/2,50,500,100), GameStatus.currentLevelName, "mainMenuTitle");

		GUILayout.BeginArea(new Rect((Screen.width-500)/2,(Screen.height-300)/2,500,300));
			GUILayout.BeginVertical();

			GUILayout.Label("Level score:", "menuText");
			// Boss, enemy and item lines appear only when the level or the game has any.
			if (GameStatus.bossesOnLevel>0)
					GUILayout.Label("Bosses Killed: "+GameStatus.bossesKilled, "menuText");
			if (GameStatus.enemiesOnLevel>0)
					GUILayout.Label("Enemies Killed: "+GameStatus.enemiesKilled+" from "+GameStatus.enemiesOnLevel, "menuText");
			if (GameStatus.itemsOnLevel>0)
				GUILayout.Label("Items Found: "+GameStatus.itemsFound+" from "+GameStatus.itemsOnLevel, "menuText");
			GUILayout.Label("Player Deaths: "+GameStatus.playerDeaths, "menuText");
			GUILayout.Label("Level Time: "+TimeConverter(GameStatus.levelTime), "menuText");
			GUILayout.Label("Level Score: "+GameStatus.levelScore, "menuText");

			GUILayout.Space(20);
			GUILayout.Label("Totals:", "menuText");
			if (GameStatus.totalBossesKilled>0)
					GUILayout.Label("Total Bosses Killed: "+GameStatus.totalBossesKilled, "menuText");
			if (GameStatus.totalEnemies>0)
					GUILayout.Label("Total Enemies Killed: "+GameStatus.totalEnemiesKilled+" from "+GameStatus.totalEnemies, "menuText");
			if (GameStatus.totalItems>0)
					GUILayout.Label("Total Items Found: "+GameStatus.totalItemsFound+" from "+GameStatus.totalItems, "menuText");
			GUILayout.Label("Total Player Deaths: "+GameStatus.totalPlayerDeaths, "menuText");
			GUILayout.Label("Total Game Time: "+TimeConverter(GameStatus.totalGameTime), "menuText");
			GUILayout.Label("Total Score: "+GameStatus.totalScore, "menuText");

			GUILayout.EndVertical();
		GUILayout.EndArea();


		if (isLoading){
			//Loading the next level
			float progress=Application.GetStreamProgressForLevel(nextLevel);
			if (IsBrowser() && progressBarGUI){
				progressBarGUI.enabled=true;
				// Example: xMin 10, width 200 and progress 0.5 put the bar's right edge at 110.
				var xVal=originalPixelRect.xMin+progress*originalPixelRect.width;
				var rect=progressBarGUI.pixelInset;
				rect.xMax=xVal;
				progressBarGUI.pixelInset=rect;
				int percent=Mathf.RoundToInt(progress*100);
				GUI.Label(new Rect((Screen.width-300)/2,Screen.height/2,300,20), "Loaded "+percent+"%", "loadingText");
			}

			//When done loading
			if (progress==1 && Application.CanStreamedLevelBeLoaded(nextLevel))
			{
				//If returning to main menu, reset the game
				if (nextLevel==gameStatus.startMenu)
					gameStatus.ResetGame();
				LevelLoadFade.FadeAndLoadLevel(nextLevel, Color.black, 2f);
				// Cleared so the fade and load start only once.
				isLoading=false;
			}
		}
	}

	/// <summary>
	/// True only in the Windows and Mac web players, the only case where the bar and percentage are
	/// shown.
	/// </summary>
	public virtual bool IsBrowser()
	{
		var result=Application.platform==RuntimePlatform.WindowsWebPlayer;
		if (!result){
			result=Application.platform==RuntimePlatform.OSXWebPlayer;
		}
		return result;
	}

	/// <summary>
	/// Formats seconds as hh:mm:ss, dropping hours when zero and padding parts below 10 with a
	/// zero: 3725 gives 01:02:05, 65 gives 01:05, and 36000 gives 10:00:00.
	/// </summary>
	public virtual string TimeConverter(float sec)
	{
		var hours=Mathf.Floor(sec/3600);
		var minutes=Mathf.Floor(sec%3600/60);
		var seconds=Mathf.Floor(sec%3600%60);
		
		return ((hours!=0)?((hours>=10)?hours.ToString()+":":"0"+hours.ToString()+":"):"")+
			((minutes>=10)?minutes.ToString():"0"+minutes.ToString())+":"+((seconds>=10)?seconds.ToString():"0"+seconds.ToString());
	}
}
