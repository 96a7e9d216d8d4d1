using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A waypoint of a named group. At start it connects to the other waypoints of its
/// group that it can see; the AI patrols along these connections.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Auto Way Point")]
public class AutoWayPoint : MonoBehaviour {
	public string groupName = "Shared";
	public float pauseTime;
	[HideInInspector]
	public AutoWayPoint[] connected = new AutoWayPoint[0];

	public static AutoWayPoint FindClosest (Vector3 pos, string groupName)
	{
		AutoWayPoint closest = null;
		float closestDistance = Mathf.Infinity;
		foreach (AutoWayPoint waypoint in (AutoWayPoint[])FindObjectsOfType(typeof(AutoWayPoint)))
		{
			float distance = Vector3.Distance(waypoint.transform.position, pos);
			if (waypoint.groupName == groupName && distance < closestDistance)
			{
				closest = waypoint;
				closestDistance = distance;
			}
		}
		return closest;
	}

	public virtual void Start ()
	{
		List<AutoWayPoint> visible = new List<AutoWayPoint>();
		foreach (AutoWayPoint waypoint in (AutoWayPoint[])FindObjectsOfType(typeof(AutoWayPoint)))
		{
			RaycastHit hit;
			if (waypoint != this && waypoint.groupName == groupName
				&& (!Physics.Linecast(transform.position, waypoint.transform.position, out hit) || hit.transform == waypoint.transform))
			{
				visible.Add(waypoint);
			}
		}
		connected = visible.ToArray();
	}
}
