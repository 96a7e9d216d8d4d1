/*
 * Eases a gun model's local position and the main camera's field of view toward one of two poses
 * each frame. Holding the right mouse button selects the aimed pose with a 40 degree view;
 * otherwise the 60 degree hip pose is used.
 */
using System;
using UnityEngine;

[Serializable]
public class fd : MonoBehaviour
{
	public Transform gun;
	public float nextPos;
	public float nextField;
	public float nextPos2;
	public float nextPos3;
	/// <summary>
	/// Each SmoothDamp call carries its velocity between frames through its own dampVelocity field;
	/// sharing one field would let the axes disturb each other.
	/// </summary>
	private float dampVelocity;
	private float dampVelocity2;
	private float dampVelocity3;
	private float dampVelocity4;

	public fd()
	{
		this.nextField = 40f;
		this.nextPos2 = -0.2f;
		this.nextPos3 = -1.510228f;
		this.dampVelocity = 0.4f;
		this.dampVelocity2 = 0.4f;
		this.dampVelocity3 = 0.4f;
		this.dampVelocity4 = 0.4f;
	}

	public virtual void Update()
	{
		float temp1 = Mathf.SmoothDamp(this.gun.transform.localPosition.x, this.nextPos, ref this.dampVelocity, 0.2f);
		float temp2 = Mathf.SmoothDamp(Camera.main.fieldOfView, this.nextField, ref this.dampVelocity2, 0.2f);
		float temp3 = Mathf.SmoothDamp(this.gun.transform.localPosition.y, this.nextPos2, ref this.dampVelocity3, 0.2f);
		float temp4 = Mathf.SmoothDamp(this.gun.transform.localPosition.z, this.nextPos3, ref this.dampVelocity4, 0.2f);
		// localPosition returns a struct copy, so each axis is read, changed and written back.
		Vector3 localPosition = this.gun.transform.localPosition;
		localPosition.x = temp1;
		this.gun.transform.localPosition = localPosition;
		Vector3 localPosition2 = this.gun.transform.localPosition;
		localPosition2.y = temp3;
		this.gun.transform.localPosition = localPosition2;
		Vector3 localPosition3 = this.gun.transform.localPosition;
		localPosition3.z = temp4;
		this.gun.transform.localPosition = localPosition3;
		Camera.main.fieldOfView = temp2;
		// Targets are set after this frame's move, so a button change takes effect from the next
		// frame.
		if (Input.GetKey("mouse 1"))
		{
			this.nextField = 40f;
			this.nextPos = 0.05038516f;
			this.nextPos2 = -0.4574675f;
			this.nextPos3 = 1.129009f;
		}
		else
		{
			this.nextField = 60f;
			this.nextPos = 0.2139281f;
			this.nextPos2 = -0.3950858f;
			this.nextPos3 = 1.129028f;
		}
	}

	public virtual void Main()
	{
	}
}
