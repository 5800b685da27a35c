/*
 * Extension shortcuts on Transform for positioning, showing and hiding, finding children,
 * restarting NGUI tweens and setting label text.
 */
using UnityEngine;

public static class TransformUtil
{
	/// <summary>
	/// Replaces all three components of localPosition with pos.
	/// </summary>
	public static void SetLocalPositionX(this Transform t, Vector3 pos)
	{
		t.localPosition = pos;
	}

	/// <summary>
	/// Only direct children are deactivated; deeper descendants keep their own flag but are hidden
	/// with their parents.
	/// </summary>
	public static void HideAllChilds(this Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			t.GetChild(i).gameObject.SetActive(value: false);
		}
	}

	public static void SetActive(this Transform t, bool value)
	{
		t.gameObject.SetActive(value);
	}

	public static bool HasChild(this Transform t, string childName)
	{
		return t.Find(childName) != null;
	}

	/// <summary>
	/// Find returns null for a missing child, so the child must exist or this throws.
	/// </summary>
	public static T FindChildComponent<T>(this Transform t, string childName) where T : new()
	{
		return t.Find(childName).GetComponent<T>();
	}

	public static void PlayerTweener(this Transform t)
	{
		// Only the first UITweener on the object restarts; PlayerAllTweener restarts every one.
		UITweener tweener = t.GetComponent<UITweener>();
		tweener.ResetToBeginning();
		tweener.PlayForward();
	}

	public static void PlayerTweener(this Transform t, EventDelegate.Callback onfinish)
	{
        UITweener tweener = t.GetComponent<UITweener>();
		// The callback is one-shot, so repeated calls don't stack handlers on later finishes.
		EventDelegate.Add(tweener.onFinished, onfinish, oneShot: true);
		tweener.ResetToBeginning();
		tweener.PlayForward();
	}

	public static void PlayerAllTweener(this Transform t)
	{
		UITweener[] tweeners = t.GetComponents<UITweener>();
		for (int i = 0; i < tweeners.Length; i++)
		{
			tweeners[i].ResetToBeginning();
			tweeners[i].PlayForward();
		}
    }

    public static void PlayerTweenScale(this Transform t)
    {
        // Adds a TweenScale if missing, then copies from, to, duration and curve from the shared
        // template in UI_Common, so every caller plays the same scale animation.
        TweenScale tween = t.GetComponent<TweenScale>();
        if (tween == null) tween = t.gameObject.AddComponent<TweenScale>();
        TweenScale main = UI_Common.Inst.GlobalTweenScale;
        tween.from = main.from;
        tween.to = main.to;
        tween.duration = main.duration;
        tween.animationCurve = main.animationCurve;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public static void ResetLocalPos(this Transform t)
	{
		t.localPosition = Vector3.zero;
	}

	public static void ResetWorldPos(this Transform t)
	{
		t.position = Vector3.zero;
	}

	public static void SetNGUILabel(this Transform t, string text)
	{
		t.GetComponent<UILabel>().text = text;
	}

	public static void SetNGUILabel(this Transform t, ushort strID)
	{
		// The text is looked up by ID in the data tables.
		t.GetComponent<UILabel>().text = DataTableManager.GetTableString(strID);
	}
}
