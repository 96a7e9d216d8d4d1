/*
 * On a Fire1 press whose mouse ray hits any collider, spawns the particle prefab at this object's
 * position and rotation, not at the hit point.
 */
using System;
using UnityEngine;

[Serializable]
public class MouseInput : MonoBehaviour
{
    public GameObject particle;

    public MouseInput()
    {
    }

    public virtual void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray))
                UnityEngine.Object.Instantiate(particle, transform.position, transform.rotation);
        }
    }

    public virtual void Main()
    {
    }
}
