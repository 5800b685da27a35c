/*
 * Shows the object and fades it in over 1.5 seconds. After a 2 second delay it fades out over 3
 * seconds and then deactivates the object. Each stage clears the finish handlers and adds the next
 * stage as a one-shot, so calling Show again restarts at the fade-in without stacking handlers.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour {
    public TweenAlpha Ta;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
    public void Show() {
        if (Ta == null) {
            Ta = GetComponent<TweenAlpha>();
        }
        Ta.onFinished.Clear();
        gameObject.SetActive(true);
        Ta.delay = 0f;
        Ta.from = 0f;
        Ta.to = 1f;
        Ta.duration = 1.5f;
        EventDelegate.Add(Ta.onFinished, OnFadeOut, true);
        Ta.ResetToBeginning();
        Ta.PlayForward();
    }
    void OnFadeOut() {

        Ta.from = 1f;
        Ta.to = 0f;
        Ta.delay = 2f;
        Ta.duration = 3f;
        Ta.onFinished.Clear();
        EventDelegate.Add(Ta.onFinished, OnDisableSelf, true);
        Ta.ResetToBeginning();
        Ta.PlayForward();
    }
    void OnDisableSelf() {
      gameObject.SetActive(false);
          
    }
    
}
