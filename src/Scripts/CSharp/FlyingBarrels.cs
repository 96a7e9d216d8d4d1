/*
 * After a 16.5-second delay, launches the object along its own forward axis.
 */
using UnityEngine;
using System.Collections;

public class FlyingBarrels : MonoBehaviour {

	public IEnumerator Start() {
		yield return new WaitForSeconds(16.5f);
		// Local +z (15 units/second) is converted to world space, so the launch follows the
		// object's current rotation.
		rigidbody.velocity = transform.TransformDirection(0, 0, 15);
	}
}
