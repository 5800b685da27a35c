/*
 * Tweens a UISlider's value between from and to; Begin starts from the slider's current value.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween Slider")]
public class TweenSlider : UITweener
{
	[Range(0f, 1f)]
	public float from;

	private UISlider _slider;

	[Range(0f, 1f)]
	public float to = 1f;

	public UISlider slider
	{
		get
		{
			return _slider;
		}
		private set
		{
			_slider = value;
		}
	}

	/// <summary>
	/// Uses the cached slider directly, so it needs the UISlider fetched in Awake.
	/// </summary>
	public float value
	{
		get
		{
			return _slider.value;
		}
		set
		{
            _slider.value = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (slider == null)
		{
			slider = GetComponent<UISlider>();
		}
		// Example: from 0.2, to 0.8 and factor 0.5 set 0.5.
		slider.value = from * (1f - factor) + to * factor;
	}

	public static TweenSlider Begin(GameObject go, float duration, float value)
	{
        TweenSlider tween = UITweener.Begin<TweenSlider>(go, duration);
		tween.from = tween.value;
		// The GameObject must carry a UISlider, since the start is read from it.
		tween.to = value;
		if (duration <= 0f)
		{
            tween.Sample(1f, isFinished: true);
            tween.enabled = false;
		}
        return tween;
	}

	private void Awake()
    {
        slider = GetComponent<UISlider>();
    }
}
