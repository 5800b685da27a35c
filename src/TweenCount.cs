/*
 * Animates a label's integer toward queued targets. AddCount queues a score, and each finished
 * tween restarts from the shown number toward the next queued one. The completion event fires
 * after every finish. Init clears the queue and shows 0.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween Count")]
public class TweenCount : UITweener
{
	public delegate void OnCompleteHandler();

    private Queue<int> scoreQueue = new Queue<int>();

    public UILabel uiText;

	public float from;

	public float to;

    private bool isFinish;

    /// <summary>
    /// The getter parses the label text, so it throws if the text is not an integer; the setter
    /// truncates toward zero.
    /// </summary>
    public float value
	{
		get
		{
			if (uiText != null)
			{
				return int.Parse(uiText.text);
			}
			return 0f;
		}
		set
		{
			if (uiText != null)
			{
				uiText.text = ((int)value).ToString();
			}
		}
	}

    public int score
    {
        get
        {
            return (int)to;
        }
    }

	public event OnCompleteHandler OnCompleteEvent;

    public void Init()
    {
        from = 0;
        to = 0;
        value = 0;
        isFinish = false;
        scoreQueue.Clear();
    }
    
    /// <summary>
    /// With nothing queued, to is pinned to the shown value so the count stays put.
    /// </summary>
    public void Reset()
    {
        from = value;
        if(scoreQueue.Count > 0)
        {
            to = scoreQueue.Dequeue();
            ResetToBeginning();
            enabled = true;
        }
        else
        {
            to = value;
        }
    }

    public void AddCount(int count)
    {
        scoreQueue.Enqueue(count);
        // isFinish stays true from the first finish until Init, so later calls start the next
        // target at once, even during a running tween.
        if (isFinish)
            Reset();
    }

    protected override void OnUpdate(float factor, bool isFinished)
	{
        // Example: from 0, to 100 and factor 0.25 show 25.
        value = from * (1f - factor) + to * factor;
        if (isFinished)
        {
            isFinish = isFinished;
            Reset();
            if (OnCompleteEvent != null)
                OnCompleteEvent();
        }
    }

	public static TweenCount Begin(GameObject go, float duration)
	{
		TweenCount tweenCount = UITweener.Begin<TweenCount>(go, duration);
		// A zero or negative duration jumps straight to the end and disables the tweener.
		if (duration <= 0f)
		{
			tweenCount.Sample(1f, isFinished: true);
			tweenCount.enabled = false;
		}
		return tweenCount;
	}
}
