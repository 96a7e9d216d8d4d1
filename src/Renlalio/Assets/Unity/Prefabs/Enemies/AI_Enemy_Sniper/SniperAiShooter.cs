/*
 * An AI gun. FixedUpdate casts a ray 1000 units ahead and sets canSeeTarget. Update fires a bullet
 * pushed with force 10000 whenever that flag is set and no shot is waiting out RateOfFire, and
 * keeps DistToPlayer current.
 */
using UnityEngine;

[System.Serializable]
public class SniperAiShooter : MonoBehaviour {
	
	public Transform EnemyBullet;
	public float RateOfFire;
	public bool ReadytoShoot = true;
	public bool canSeeTarget;
	public Transform Player;
	public float DistToPlayer;
	public float SeeingDistance;

	public virtual System.Collections.IEnumerator Shoot ()
	{
		ReadytoShoot = false;
		Transform instanceBullet = (Transform)Object.Instantiate(EnemyBullet, transform.position, transform.rotation);
		instanceBullet.rigidbody.AddForce(transform.forward * 10000);
		audio.Play();
		yield return new WaitForSeconds(RateOfFire);
		ReadytoShoot = true;
	}
	
	public virtual void Update ()
	{
		if (canSeeTarget == true && ReadytoShoot == true) {
			StartCoroutine(Shoot());
		}
		if (Player) {
			DistToPlayer = Vector3.Distance(Player.position, transform.position);
		}
	}
	
	public virtual void FixedUpdate ()
	{
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		RaycastHit hit = default(RaycastHit);
		Debug.DrawRay(transform.position, fwd * 1000, Color.red);
		// DistToPlayer comes from the last Update and stays 0 while Player is unset, and the hit
		// object's name must equal this literal exactly.
		if (Physics.Raycast(transform.position, fwd, out hit, 1000) && hit.collider.gameObject.name == "YourPlayer\'sName" && DistToPlayer <= SeeingDistance) canSeeTarget = true;
 else canSeeTarget = false;
	}
	
	public virtual void Main ()
	{
	}

}
