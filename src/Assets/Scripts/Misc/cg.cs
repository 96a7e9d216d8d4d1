using UnityEngine;

/// <summary>
/// Pause control: the cursor is locked at start; the escape key pauses the game
/// (time stopped, cursor unlocked, the camera's pause filter effect on) and resumes it.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Pause")]
public class cg : MonoBehaviour {
	public string pauseFilterEffect = "";
	private bool paused;

	public virtual void Start ()
	{
		Screen.lockCursor = true;
	}

	public virtual void Update ()
	{
		if (Input.GetKeyDown("escape"))
		{
			paused = !paused;
			Time.timeScale = paused ? 0.0f : 1.0f;
			Screen.lockCursor = !paused;
			if (Camera.main != null && Camera.main.GetComponent(pauseFilterEffect) != null)
				((Behaviour)Camera.main.GetComponent(pauseFilterEffect)).enabled = paused;
		}
	}
}
