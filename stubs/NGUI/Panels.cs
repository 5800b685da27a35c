// Stand-in for NGUI's scrolling panels: UIPanel, UIScrollView, UIDragScrollView, UICenterOnChild and SpringPanel.
using System;
using UnityEngine;

/// <summary>
/// A panel's home is its local position when it was first seen; clipOffset is how far the panel has
/// moved away from it, so the view's centre stays where the home was.
/// </summary>
public class UIPanel : MonoBehaviour
{
	[NonSerialized] public Action<UIPanel> onClipMove;

	Vector3 home;
	bool homeSet;

	public Vector2 clipOffset
	{
		get
		{
			Vector3 d = Home() - transform.localPosition;
			return new Vector2(d.x, d.y);
		}
	}

	void Awake()
	{
		Home();
	}

	internal Vector3 Home()
	{
		if (!homeSet)
		{
			home = transform.localPosition;
			homeSet = true;
		}
		return home;
	}

	/// <summary>
	/// Moves t to localPos; when that changes its place, t's panel reports onClipMove.
	/// </summary>
	internal static void Place(Transform t, Vector3 localPos)
	{
		bool moved = (t.localPosition - localPos).magnitude > 0f;
		t.localPosition = localPos;
		UIPanel panel = t.GetComponent<UIPanel>();
		if (moved && panel != null && panel.onClipMove != null)
			panel.onClipMove(panel);
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar verticalScrollBar;
	[NonSerialized] public Action onStoppedMoving;

	/// <summary>
	/// Puts the panel back at its home.
	/// </summary>
	public void ResetPosition()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
			UIPanel.Place(transform, panel.Home());
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView { get; set; }
}

/// <summary>
/// CenterOn moves the nearest scroll view above this object at once, so that the target stands where
/// the panel's home is in the world, then calls onFinished.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	[NonSerialized] public Action onFinished;

	public void CenterOn(Transform target)
	{
		Transform view = transform.parent;
		for (Transform t = view; t != null; t = t.parent)
			if (t.GetComponents<UIScrollView>().Length > 0)
			{
				view = t;
				break;
			}
		if (view == null || target == null)
			return;
		UIPanel panel = view.GetComponent<UIPanel>();
		Vector3 now = view.localPosition;
		view.localPosition = panel != null ? panel.Home() : now;
		Vector3 centre = view.position;
		Vector3 offset = centre - target.position;
		offset.z = 0f;
		view.position = centre + offset;
		Vector3 centred = view.localPosition;
		view.localPosition = now;
		UIPanel.Place(view, centred);
		if (onFinished != null)
			onFinished();
	}
}

/// <summary>
/// While enabled, eases its object's local position toward target and snaps there when within a
/// unit; then it disables itself and calls onFinished.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	const float Strength = 10f;

	public Vector3 target;
	[NonSerialized] public Action onFinished;

	void Update()
	{
		Vector3 next = Vector3.Lerp(transform.localPosition, target, Math.Min(1f, Strength * Time.deltaTime));
		bool arrived = (next - target).magnitude < 1f;
		UIPanel.Place(transform, arrived ? target : next);
		if (!arrived)
			return;
		enabled = false;
		if (onFinished != null)
			onFinished();
	}
}
