/*
 * On the comma key, turns this object toward the point under the mouse on a level plane at its own
 * height, then broadcasts Fire to itself and its children.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AC130_gun : MonoBehaviour
{
    public int smooth;

    private Vector3 targetPosition;

    public AC130_gun()
    {
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown(","))
        {
            Plane playerPlane = new Plane(Vector3.up, transform.position);
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float hitdist = 0;
            if (playerPlane.Raycast(ray, out hitdist))
            {
                Vector3 targetPoint = ray.GetPoint(hitdist);
                targetPosition = ray.GetPoint(hitdist);
                Quaternion targetRotation = Quaternion.LookRotation(targetPoint - transform.position);
                transform.rotation = targetRotation;
                // DontRequireReceiver keeps Unity from logging an error when no component has a
                // Fire method.
                BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public virtual void Main()
    {
    }
}
