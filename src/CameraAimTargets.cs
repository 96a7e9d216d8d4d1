/*
 * Casts a ray forward from this object each frame and publishes, through static fields, where to
 * aim and whether the view counts as aimed. aimTargetPos is the first hit on aimRaycastMask, or
 * the point range units ahead. fixedTargetPos uses fixedRaycastMask but only keeps a hit closer
 * than minDistance to distanceFrom. The optional aimTarget and fixedTarget transforms are moved
 * onto these points.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Camera/Camera Aim Targets")]
public class CameraAimTargets : MonoBehaviour
{
    public Transform aimTarget;

    public Transform fixedTarget;

    public float range;

    public float maxAimAngle;

    public Transform angleFrom;

    public float minDistance;

    public Transform distanceFrom;

    public LayerMask aimRaycastMask;

    public LayerMask fixedRaycastMask;

    /// <summary>
    /// Aimed is false when a near hit blocks the view; otherwise it is true when the far point lies
    /// within maxAimAngle degrees of angleFrom's forward.
    /// </summary>
    public static bool aimed;

    // position the player should aim at, front Raycast
    public static Vector3 aimTargetPos = Vector3.zero;

    public static Vector3 fixedTargetPos = Vector3.zero;

    public CameraAimTargets()
    {
        range = 50f;
        maxAimAngle = 15f;
        minDistance = 1f;
        aimRaycastMask = -1;
        fixedRaycastMask = -1;
    }

    public virtual void Update()
    {
        Vector3 direction = transform.TransformDirection(Vector3.forward);
        Vector3 angleDirection = angleFrom.TransformDirection(Vector3.forward);
        RaycastHit hit1;
        hit1 = default(RaycastHit);
        if (Physics.Raycast(transform.position, direction, out hit1, range, aimRaycastMask.value))
            aimTargetPos = hit1.point;
        else
            aimTargetPos = transform.position + direction * range;

        RaycastHit hit;
        hit = default(RaycastHit);
        // With minDistance 1, a wall 0.5 units from distanceFrom pins the fixed target to the wall
        // and clears aimed, while a wall farther away is ignored.
        if (Physics.Raycast(transform.position, direction, out hit, range, fixedRaycastMask.value) && Vector3.Distance(distanceFrom.position, hit.point) < minDistance)
        {
            fixedTargetPos = hit.point;
            aimed = false;
        }
        else
        {
            fixedTargetPos = transform.position + direction * range;
            aimed = Vector3.Angle(angleDirection, fixedTargetPos - angleFrom.position) < maxAimAngle;
        }

        if (aimTarget != null)
            aimTarget.position = aimTargetPos;

        if (fixedTarget != null)
            fixedTarget.position = fixedTargetPos;
    }

    public virtual void Main()
    {
    }
}
