/*
 * Switches which of seven assigned cameras render when number keys are pressed. Start enables only
 * camera1. Keys 1 to 3 leave only the matching camera enabled, while keys 4 to 7 enable camera1
 * together with the matching camera. Every camera field must be assigned, because Start and each
 * key branch set all seven.
 */
using UnityEngine;

[System.Serializable]
public class SwitchCamera : MonoBehaviour
{
    public Camera camera1;
    public Camera camera2;
    public Camera camera3;
    public Camera camera4;
    public Camera camera5;
    public Camera camera6;
    public Camera camera7;

    public virtual void Start()
    {
        camera1.enabled = true;
        camera2.enabled = false;
        camera3.enabled = false;
        camera4.enabled = false;
        camera5.enabled = false;
        camera6.enabled = false;
        camera7.enabled = false;
    }

    /// <summary>
    /// The checks are separate ifs taken in the order 2, 1, then 3 to 7, so when several keys go
    /// down in the same frame the last one checked wins. Pressing 2 and 5 together leaves cameras 1
    /// and 5 on.
    /// </summary>
    public virtual void Update()
    {
        if (Input.GetKeyDown("2"))
        {
            camera1.enabled = false;
            camera2.enabled = true;
            camera3.enabled = false;
            camera4.enabled = false;
            camera5.enabled = false;
            camera6.enabled = false;
            camera7.enabled = false;
        }
        if (Input.GetKeyDown("1"))
        {
            camera1.enabled = true;
            camera2.enabled = false;
            camera3.enabled = false;
            camera4.enabled = false;
            camera5.enabled = false;
            camera6.enabled = false;
            camera7.enabled = false;
        }
        if (Input.GetKeyDown("3"))
        {
            camera1.enabled = false;
            camera2.enabled = false;
            camera3.enabled = true;
            camera4.enabled = false;
            camera5.enabled = false;
            camera6.enabled = false;
            camera7.enabled = false;
        }
        if (Input.GetKeyDown("4"))
        {
            // camera1 stays on alongside camera4; the cameras' own depth and viewport settings
            // decide which one is drawn on top.
            camera1.enabled = true;
            camera2.enabled = false;
            camera3.enabled = false;
            camera4.enabled = true;
            camera5.enabled = false;
            camera6.enabled = false;
            camera7.enabled = false;
        }
        if (Input.GetKeyDown("5"))
        {
            camera1.enabled = true;
            camera2.enabled = false;
            camera3.enabled = false;
            camera4.enabled = false;
            camera5.enabled = true;
            camera6.enabled = false;
            camera7.enabled = false;
        }
        if (Input.GetKeyDown("6"))
        {
            camera1.enabled = true;
            camera2.enabled = false;
            camera3.enabled = false;
            camera4.enabled = false;
            camera5.enabled = false;
            camera6.enabled = true;
            camera7.enabled = false;
        }
        if (Input.GetKeyDown("7"))
        {
            camera1.enabled = true;
            camera2.enabled = false;
            camera3.enabled = false;
            camera4.enabled = false;
            camera5.enabled = false;
            camera6.enabled = false;
            camera7.enabled = true;
        }
    }
}
