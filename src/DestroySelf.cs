/*
 * Adds up elapsed time each frame. Past the timeout it either destroys its GameObject or
 * deactivates it and resets the counter for reuse.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour
{
    public bool UseRelease;
    float time = 0;
    public float timeout = .5f;

    void Update()
    {
        time += GameMain.CacheDeltaTime;
        // The comparison is strict, so with timeout 0.5 a time of exactly 0.5 does not trigger.
        if (time > timeout)
        {
            if (UseRelease)
            {
                // 销毁
                Destroy(this.gameObject);
            }
            else
            {
                time = 0;
                gameObject.SetActive(false);
            }
        }
    }

    public void SetTimeOut(float t)
    {
        timeout = t;
    }

    public void ResetTime()
    {
        time = 0;
    }
}
