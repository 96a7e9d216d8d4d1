/*
 * Holds the player's hit points and ends the game on death: Die counts the death in GameStatus and
 * tells this object and its children IsDead. After 3 seconds it fades to the game-over level named
 * by the scene's GameStatus. The component also shows info texts for 3 seconds and passes a
 * LevelCompleted message on to the scene's LevelStatus.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The player's root: hit points, death, keys, weapons, crosshair and info texts.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Player")]
public class FPSPlayer : MonoBehaviour {
	public float maximumHitPoints = 100.0f;
	public GUITexture crosshairGUI;
	public int currentWeapon;
	public BulletMachineGun[] weapon = new BulletMachineGun[0];
	public bool[] hasWeapon = new bool[0];
	public bool hasFirstKey;
	public bool hasSecondKey;
	public bool hasThirdKey;
	public bool firstKeyUsed;
	public bool secondKeyUsed;
	public bool thirdKeyUsed;
	private float hitPoints;
	private bool dead;
	private string infoText;
	private float infoTextEndTime;
	private GameStatus gameStatus;

	public virtual void Start ()
	{
		hitPoints = maximumHitPoints;
	}

	public virtual void ApplyDamage (float damage)
	{
		if (dead)
			return;
		hitPoints -= damage;
		if (hitPoints <= 0)
			StartCoroutine(Die());
	}

	public virtual IEnumerator Die ()
	{
		if (dead)
			yield break;
		dead = true;
		hitPoints = 0;
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
		GameStatus.playerDeaths = GameStatus.playerDeaths + 1;
		BroadcastMessage("IsDead", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(3.0f);
		LevelLoadFade.FadeAndLoadLevel(gameStatus.gameOverLevel, Color.black, 2.0f);
	}

	public virtual void InfoText (string text)
	{
		infoText = text;
		infoTextEndTime = Time.time + 3.0f;
	}

	public virtual void LevelCompleted ()
	{
		LevelStatus levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		// The coroutine runs on the LevelStatus component, not on the player, so it does not
		// depend on this object staying alive.
		if (levelStatus != null)
			levelStatus.StartCoroutine(levelStatus.LevelCompleted());
	}

	public virtual void OnGUI ()
	{
		if (infoText != null && Time.time < infoTextEndTime)
			GUI.Label(new Rect(Screen.width / 2 - 250, Screen.height / 2 - 50, 500, 100), infoText, "label");
	}
}
