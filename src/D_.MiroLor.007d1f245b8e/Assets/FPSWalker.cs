/*
 * Moves a CharacterController from axis input. While grounded, it rebuilds a world-space velocity
 * and allows a jump; on every step, it applies gravity and reads grounding back from the collision
 * flags returned by Move.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
[Serializable]
public class FPSWalker : MonoBehaviour
{
	public float speed;
	public float jumpSpeed;
	public float gravity;
	private Vector3 moveDirection;
	private bool grounded;

	public FPSWalker()
	{
		this.speed = 7f;
		this.jumpSpeed = 8f;
		this.gravity = 20f;
		this.moveDirection = Vector3.zero;
	}

	public virtual void FixedUpdate()
	{
		if (this.grounded)
		{
			this.moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			this.moveDirection = this.transform.TransformDirection(this.moveDirection);
			this.moveDirection *= this.speed;
			if (Input.GetKey("space"))
			{
				this.moveDirection.y = this.jumpSpeed;
			}
			if (Input.GetKey("left shift"))
			{
				// Set after the velocity is built, so pressing shift changes speed only from the
				// next grounded step.
				this.speed = 14;
			}
			else
			{
				this.speed = 7;
			}
		}
		// With gravity 20 and a 0.02 s step, vertical velocity drops by 0.4 on each step.
		this.moveDirection.y -= this.gravity*Time.deltaTime;
		var /* CharacterController */ controller = (CharacterController)this.GetComponent(typeof(CharacterController));
		var /* CollisionFlags */ flags = controller.Move(this.moveDirection*Time.deltaTime);
		this.grounded = !(((int)flags & (int)CollisionFlags.CollidedBelow) == 0);
	}

	public virtual void Main()
	{
	}
}
