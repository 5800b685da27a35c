// Stand-in for NGUI's tweens: UITweener and the alpha, color, scale, position and rotation tweens.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While enabled, waits delay seconds, then moves its factor from 0 to 1 (or back) over duration
/// seconds of Time.deltaTime, sampling OnUpdate each frame. At the end it disables itself, samples the
/// end with isFinished, then runs onFinished.
/// </summary>
public class UITweener : MonoBehaviour
{
	public float delay;
	public float duration = 1f;
	public AnimationCurve animationCurve;

	float tweenFactor;
	float direction = 1f;
	float waited;

	public List<EventDelegate> onFinished { get; } = new List<EventDelegate>();

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.direction = 1f;
		tween.ResetToBeginning();
		tween.enabled = true;
		return tween;
	}

	public void PlayForward()
	{
		direction = 1f;
		enabled = true;
	}

	public void PlayReverse()
	{
		direction = -1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		tweenFactor = direction > 0f ? 0f : 1f;
		waited = 0f;
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(factor, isFinished);
	}

	protected virtual void OnUpdate(float factor, bool isFinished)
	{
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (waited < delay)
		{
			waited += dt;
			if (waited < delay)
				return;
			dt = waited - delay;
		}
		tweenFactor += (duration > 0f ? dt / duration : 1f) * direction;
		if (direction > 0f ? tweenFactor < 1f : tweenFactor > 0f)
		{
			Sample(tweenFactor, false);
			return;
		}
		// Disabled before the last sample, so OnUpdate and onFinished may restart the tween.
		tweenFactor = direction > 0f ? 1f : 0f;
		enabled = false;
		Sample(tweenFactor, true);
		EventDelegate.Execute(onFinished);
	}

	/// <summary>
	/// The first widget on this object, or null; nothing is added.
	/// </summary>
	protected UIWidget Widget()
	{
		UIWidget[] widgets = GetComponents<UIWidget>();
		return widgets.Length > 0 ? widgets[0] : null;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = Widget();
		if (widget == null)
			return;
		Color c = widget.color;
		c.a = from + (to - from) * factor;
		widget.color = c;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = Widget();
		if (widget == null)
			return;
		widget.color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
			from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localEulerAngles = Vector3.Lerp(from, to, factor);
	}
}
