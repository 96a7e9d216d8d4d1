/*
 * Picks one material at random in Awake and assigns it to this object's renderer or projector,
 * chosen by materialType.
 */
using UnityEngine;
using System; 

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Random Material")]
public class RandomMaterial : MonoBehaviour {

	public MaterialType materialType = MaterialType.RendererMaterial;
	public Material[] materials;

	public virtual void Awake (){
	
		// An empty array leaves the existing material in place.
		if (materials.Length == 0)
            return;

	    switch (materialType){
			case MaterialType.RendererMaterial:
				// The integer Random.Range excludes its upper bound, so any index from 0 to Length
				// − 1 can be chosen.
				renderer.material = materials[UnityEngine.Random.Range(0, materials.Length)];
				break;
			
			case MaterialType.ProjectorMaterial:
				Projector projector = (Projector)GetComponent(typeof(Projector));
				projector.material = materials[UnityEngine.Random.Range(0, materials.Length)];
				break;
		}	
	}
}
