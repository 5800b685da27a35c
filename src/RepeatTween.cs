/*
 * Restarts the TweenColor on this object from its beginning, then schedules itself again after a
 * random delay between MinTime and MaxTime; the first run comes from a zero-delay Invoke.
 */
using UnityEngine;

public class RepeatTween : MonoBehaviour
{
    TweenColor tween;
    public float MinTime;
    public float MaxTime;

	// Use this for initialization
	void Start ()
    {
        tween = GetComponent<TweenColor>();
        Invoke("Play", 0);
	}

    void Play()
    {
        tween.ResetToBeginning();
        tween.PlayForward();
        Invoke("Play", Random.Range(MinTime, MaxTime));
    }
}
