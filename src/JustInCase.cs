/*
 * Loads the first scene in the build list as soon as this component starts.
 */
using System;
using UnityEngine;

[Serializable]
public class JustInCase : MonoBehaviour
{
    public JustInCase()
    {
    }

    public virtual void Start()
    {
        Application.LoadLevel(0);
    }

    public virtual void Main()
    {
    }
}
