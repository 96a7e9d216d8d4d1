/*
 * Launches any collider carrying an FPSController with SuperJump(force) and plays the attached
 * audio if present. It fires once on entry when trampoline is false.
 */
using UnityEngine;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Jump Pad")]
public class Jumppad : MonoBehaviour {
	public float force = 500.0f;
	public bool  trampoline = true;

	public virtual void  OnTriggerEnter ( Collider col  )
	{
		if (trampoline)
		{
			return ;
		}
		FPSController controller  = (FPSController)col.GetComponent(typeof(FPSController));
		if (controller !=  null)
		{
			if (audio )
			{
				audio.Play();
			}
			controller.SuperJump(force);
		}
	}
	/// <summary>
	/// Stay runs every physics step while the collider remains inside, so a trampoline pad repeats
	/// the jump and sound.
	/// </summary>
	public virtual void  OnTriggerStay ( Collider col  )
	{
		if (! trampoline)
		{
			return ;
		}
		FPSController controller  = (FPSController)col.GetComponent(typeof(FPSController));
		if (controller !=  null)
		{
			if (audio )
			{
				audio.Play();
			}
			controller.SuperJump(force);
		}
	}
	public virtual void Main(){}
}
