/*
 * Writes the health text on each GUI event, then replaces it with a death message while
 * DeathCam.isOn is set.
 */
using System;
using UnityEngine;

[Serializable]
public class GuiControl : MonoBehaviour
{
	public virtual void OnGUI()
	{
		bool value = true;
		guiText.text = Boo.Lang.Runtime.RuntimeServices.op_Addition("Health : ", PlayerHealth.us);
		if (DeathCam.isOn == value)
		{
			guiText.text = "You're Dead";
		}
	}

	public virtual void Main()
	{
	}
}
