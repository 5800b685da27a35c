// Stand-in for NGUI's helpers: NGUITools.AddChild, BetterList and TypewriterEffect.
using System;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A copy of prefab under parent, at local position zero and scale one.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		Transform t = go.transform;
		if (parent != null)
			t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		return go;
	}
}

public class BetterList<T>
{
}

/// <summary>
/// Shows its label's text a few characters at a time, then disables itself.
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
	const float CharsPerSecond = 20f;

	string fullText;
	float shown;

	public void ResetToBeginning()
	{
		UILabel label = GetComponent<UILabel>();
		if (fullText != null && label != null)
			label.text = fullText;
		fullText = null;
		shown = 0f;
	}

	void Update()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null)
			return;
		if (fullText == null)
			fullText = label.text;
		shown += Time.deltaTime * CharsPerSecond;
		int count = Math.Min(fullText.Length, (int)shown);
		label.text = fullText.Substring(0, count);
		if (count < fullText.Length)
			return;
		ResetToBeginning();
		enabled = false;
	}
}
