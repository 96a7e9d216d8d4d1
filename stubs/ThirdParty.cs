// Stand-in for the third-party Unity assets the kit uses (A* Pathfinding Project's Seeker, the Head Look
// Controller example, the Locomotion System's CharacterMotor, LegController and LegAnimator): straight
// paths, no head turning, plain movement through the CharacterController, steps counted by distance.
using UnityEngine;

namespace Pathfinding
{
	public class Seeker : MonoBehaviour
	{
		// A straight path, answered at once.
		public void StartPath(Vector3 start, Vector3 end)
		{
			SendMessage("PathComplete", new Vector3[] { start, end }, SendMessageOptions.RequireReceiver);
		}
	}
}

public class HeadLookController : MonoBehaviour
{
	public float effect = 1;
	public Transform targetTransform;
}

public class CharacterMotor : MonoBehaviour
{
	public float maxForwardSpeed = 1.5f;
	public Vector3 desiredMovementDirection;
	public Vector3 desiredFacingDirection;
	public bool jumping;
	public bool grounded;
	public bool doJump;

	const float Gravity = 10;
	const float JumpHeight = 1;
	float verticalSpeed;

	void FixedUpdate()
	{
		float dt = Time.deltaTime;
		if (desiredFacingDirection.sqrMagnitude > 0)
			transform.rotation = Quaternion.LookRotation(new Vector3(desiredFacingDirection.x, 0, desiredFacingDirection.z));
		CharacterController controller = GetComponent<CharacterController>();
		if (controller == null) return;

		if (grounded) verticalSpeed = 0;
		if (doJump && grounded)
		{
			verticalSpeed = (float)System.Math.Sqrt(2 * JumpHeight * Gravity);
			jumping = true;
		}
		doJump = false;
		verticalSpeed -= Gravity * dt;

		Vector3 motion = transform.TransformDirection(desiredMovementDirection) * (maxForwardSpeed * dt) + new Vector3(0, verticalSpeed * dt, 0);
		grounded = (controller.Move(motion) & CollisionFlags.CollidedBelow) != 0;
		if (grounded) jumping = false;
	}
}

public class LegInfo
{
	public Transform ankle;
}

public class LegState
{
	public int stepNr;
}

public class LegController : MonoBehaviour
{
	public LegInfo[] legs = new LegInfo[0];

	// A copy gets its own LegInfo objects.
	internal override void StandInCopied()
	{
		LegInfo[] own = new LegInfo[legs.Length];
		for (int i = 0; i < legs.Length; i++) own[i] = new LegInfo { ankle = legs[i].ankle };
		legs = own;
	}
}

public class LegAnimator : MonoBehaviour
{
	public bool startAutomatically = true;
	public LegInfo[] legs = new LegInfo[0];
	public LegState[] legStates = new LegState[0];

	internal float strideLength = 0.7f;
	float travelled;
	int nextLeg;
	Vector3 lastPosition;
	bool placed;

	void Awake() { TakeLegs(); }

	// A step per stride of horizontal movement, the legs taking turns; at most one step a frame, so a
	// reader comparing stepNr from frame to frame sees each one.
	void Update()
	{
		TakeLegs();
		Vector3 p = transform.position;
		if (placed) travelled += new Vector3(p.x - lastPosition.x, 0, p.z - lastPosition.z).magnitude;
		lastPosition = p;
		placed = true;
		if (travelled < strideLength || legStates.Length == 0) return;
		travelled = System.Math.Min(travelled - strideLength, strideLength * 0.999f);
		nextLeg %= legStates.Length;
		legStates[nextLeg].stepNr++;
		nextLeg++;
	}

	// The legs are its LegController's, with one state each.
	void TakeLegs()
	{
		LegController controller = GetComponent<LegController>();
		if (controller != null && controller.legs != null) legs = controller.legs;
		if (legStates.Length == legs.Length) return;
		LegState[] states = new LegState[legs.Length];
		for (int i = 0; i < states.Length; i++) states[i] = i < legStates.Length ? legStates[i] : new LegState();
		legStates = states;
	}

	// A copy gets its own leg states.
	internal override void StandInCopied()
	{
		LegState[] own = new LegState[legStates.Length];
		for (int i = 0; i < own.Length; i++) own[i] = new LegState { stepNr = legStates[i].stepNr };
		legStates = own;
	}
}
