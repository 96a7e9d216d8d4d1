/*
 * Drives a wandering enemy that moves forward on each physics step, veers from obstacles, and
 * halts to face LookAtTarget when its long ray hits an object named "Graphics". It sets isWalkAnim
 * true on every step for AiAnimCon to read. Bullet hits lower AiHealthPoints, and Update destroys
 * the object at zero or below.
 */
using System;
using UnityEngine;

[Serializable]
public class AssaultAiMain : MonoBehaviour
{
	public float zSpeed;
	public int Lrotator;
	public bool isWalkAnim;
	public Transform LookAtTarget;
	public int AiHealthPoints;
	public bool look;

	public AssaultAiMain()
	{
		this.zSpeed = 0.14f;
		this.AiHealthPoints = 100;
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		string name = collision.rigidbody ? collision.rigidbody.gameObject.name : null;
		var value = "Bullet(Clone)";
		if (false || (name == value))
		{
			// Each "Bullet(Clone)" hit costs 20 points, so the default 100 is gone after five
			// hits.
			this.AiHealthPoints -= 20;
		}
	}

	public virtual void Rotater()
	{
		// Integer Random.Range excludes the upper bound, so this yields 1, 2 or 3, and each value
		// selects one of the close-range turns below.
		this.Lrotator = UnityEngine.Random.Range(1, 4);
	}

	public virtual void FixedUpdate()
	{
		bool value = true;
		this.isWalkAnim = true;
		this.StartCoroutine("Rotater");
		// Captured before any rotation, so every ray in this step uses the heading the object had
		// at the start of the step.
		Vector3 direction = this.transform.TransformDirection(Vector3.forward);
		var /* RaycastHit */ info = default(RaycastHit);
		this.transform.Translate(Vector3.forward*this.zSpeed);
		Debug.DrawRay(this.transform.position, direction*5, Color.green);
		if (Physics.Raycast(this.transform.position, direction, 5))
		{
			this.transform.Rotate(0, UnityEngine.Random.Range(-30, 30), 0);
		}
		if (Physics.Raycast(this.transform.position, direction, 0.75f) && this.Lrotator == 1)
		{
			this.transform.Rotate(0, 90, 0);
		}
		if (Physics.Raycast(this.transform.position, direction, 0.75f) && this.Lrotator == 2)
		{
			this.transform.Rotate(0, 180, 0);
		}
		if (Physics.Raycast(this.transform.position, direction, 1.5f) && this.Lrotator == 3)
		{
			this.transform.Rotate(0, -90, 0);
		}
		if (this.look == value)
		{
			this.transform.LookAt(this.LookAtTarget);
		}
		Debug.DrawRay(this.transform.position, direction*1000, Color.red);
		if (Physics.Raycast(this.transform.position, direction, out info, 1000))
		{
			string name = info.collider.gameObject.name;
			var value2 = "Graphics";
			if (false || (name == value2))
			{
				this.zSpeed = 0;
				this.look = true;
			}
			else
			{
				this.zSpeed = 0.14f;
				this.look = false;
			}
		}
	}

	public virtual void Update()
	{
		if (this.AiHealthPoints <= 0)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}

	public virtual void Main()
	{
	}
}
