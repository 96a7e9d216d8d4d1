/*
 * Declares a serializable MonoBehaviour whose virtual Main method does nothing.
 */
using UnityEngine;

[System.Serializable]
public class TerrainToolkitEnums : MonoBehaviour {

	public virtual void Main ()
	{
	}

}
