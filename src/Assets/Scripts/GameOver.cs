/*
 * Shows a game-over screen and returns to the start menu when any key is pressed. Start copies the
 * menu scene name, skin and color from the GameStatus found in the scene, so one must exist first.
 * Update then calls ResetGame on it before loading the menu.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Game Over")]
public class GameOver : MonoBehaviour
{
	public float textScale = 1; 
	private GameStatus gameStatus;
	private string startMenu;
	private GUISkin guiSkin;
	private Color guiColor;
	
    public void Start ()
    {
		Screen.lockCursor = false;
		gameStatus = (GameStatus) FindObjectOfType(typeof(GameStatus));
		startMenu = gameStatus.startMenu;
		guiSkin = gameStatus.guiSkin;
		guiColor = gameStatus.guiColor;
    }
    
    public void Update ()
    {
		if (Input.anyKeyDown)
		{
			gameStatus.ResetGame ();
			Application.LoadLevel (startMenu);
		}
    }
    
    public void OnGUI()
    {
		if (guiSkin != null)
			GUI.skin = guiSkin;
		GUI.color = guiColor;
        GUI.Label(new Rect((Screen.width-Screen.height*2)*0.75f,0, Screen.height*2, Screen.height), "", "background");
        // Everything drawn after this is scaled by textScale, so the title rectangle divides the
        // screen size by textScale to stay centred. For example, a screen 1000 wide at scale 2
        // gives x = 250 - 250 = 0, and the 500-wide rectangle then spans 0 to 1000.
        GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * textScale);
        GUI.Label(new Rect(Screen.width /(2*textScale) -250, Screen.height / (2 * textScale)-40, 500, 100), "Game Over", "mainMenuTitle");
    }
}
