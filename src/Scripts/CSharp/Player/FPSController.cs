/*
 * Moves the player by writing its Rigidbody's velocity every FixedUpdate, in one of three modes:
 * on a ladder only vertical input moves it; on ground, input sets walking speed and Jump starts a
 * jump; in the air, its own gravity is subtracted, 0.4 per 0.02 s step at 20. The jumping flag,
 * also set by SuperJump, keeps the ground mode from zeroing upward speed until that speed falls to
 * 0. Ladder triggers switch the ladder mode on and off.
 */
using UnityEngine;

/// <summary>
/// First-person movement on the player's Rigidbody: walking, jumping, falling
/// with its own gravity, super jumps (jump pads) and climbing ladders.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Controller")]
public class FPSController : MonoBehaviour {
	public float groundSpeed = 4.0f;
	public float jumpSpeed = 5.0f;
	public float gravity = 20.0f;
	[HideInInspector]
	public bool grounded;
	[HideInInspector]
	public bool jumping;
	[HideInInspector]
	public bool superJump;
	[HideInInspector]
	public bool ladderClimbing;
	private CapsuleCollider capsule;

	public virtual void Start ()
	{
		capsule = (CapsuleCollider)GetComponent(typeof(CapsuleCollider));
	}

	public virtual void FixedUpdate ()
	{
		Vector3 velocity = rigidbody.velocity;
		grounded = Physics.Raycast(transform.TransformPoint(capsule.center), -Vector3.up, capsule.height * 0.5f + 0.1f);
		if (ladderClimbing)
		{
			jumping = false;
			superJump = false;
			velocity = new Vector3(0, Input.GetAxis("Vertical") * groundSpeed, 0);
		}
		else if (grounded)
		{
			Vector3 move = transform.TransformDirection(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")));
			// Diagonal input such as (1, 0, 1) has length 1.41 and is cut to 1, so with
			// groundSpeed 4 each axis gets about 2.83, not 4.
			if (move.magnitude > 1)
				move = move.normalized;
			velocity.x = move.x * groundSpeed;
			velocity.z = move.z * groundSpeed;
			if (jumping && velocity.y <= 0)
			{
				jumping = false;
				superJump = false;
			}
			if (!jumping)
			{
				velocity.y = 0;
				if (Input.GetButton("Jump"))
				{
					velocity.y = jumpSpeed;
					jumping = true;
				}
			}
		}
		else
		{
			velocity.y -= gravity * Time.deltaTime;
		}
		rigidbody.velocity = velocity;
	}

	public virtual void SuperJump (float force)
	{
		jumping = true;
		superJump = true;
		rigidbody.AddForce(Vector3.up * force);
	}

	public virtual void OnTriggerEnter (Collider col)
	{
		if (col.GetComponent(typeof(Ladder)) != null)
			ladderClimbing = true;
	}

	public virtual void OnTriggerExit (Collider col)
	{
		if (col.GetComponent(typeof(Ladder)) != null)
			ladderClimbing = false;
	}
}
