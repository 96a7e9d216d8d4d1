/*
 * Turns fog on at density 0.01. After fromStartDelay seconds it thickens the fog to 0.06 over half
 * a second, and two seconds later it thins it back to 0.01 over a minute.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class StartFog : MonoBehaviour
{
    public float fromStartDelay = 16.5f;

    public virtual IEnumerator Start()
    {
        RenderSettings.fogDensity = 0.01f;
        RenderSettings.fog = true;
        yield return new WaitForSeconds(fromStartDelay);
        StartCoroutine_Auto(DownFog(0.5f, 0.01f, 0.06f));
        yield return new WaitForSeconds(2f);
        StartCoroutine_Auto(DownFog(60f, 0.06f, 0.01f));
    }

    public virtual IEnumerator DownFog(float time, float startFog, float endFog)
    {
        float endTime = Time.time + time;
        // A signed rate: (0.01 - 0.06) / 0.5 = -0.1 per second, so subtracting it raises the
        // density. With time 0 the loop never runs and endFog is set directly.
        float secondStep = (startFog - endFog) / time;
        RenderSettings.fogDensity = startFog;
        while (endTime > Time.time)
        {
            RenderSettings.fogDensity -= secondStep * Time.deltaTime;
            yield return null;
        }
        RenderSettings.fogDensity = endFog;
    }
}
