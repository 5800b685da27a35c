// Stand-in for NGUI's layout: UIGrid and UITable place their active children in Start and on Reposition.
using UnityEngine;

/// <summary>
/// Active child n goes to (n % maxPerLine * cellWidth, -(n / maxPerLine) * cellHeight), or to
/// (n * cellWidth, -n * cellHeight) when maxPerLine is 0.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 0f;
	public float cellHeight = 100f;
	public int maxPerLine = 0;

	void Start()
	{
		Reposition();
	}

	public Transform GetChild(int index)
	{
		return transform.GetChild(index);
	}

	public void Reposition()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			int column = maxPerLine > 0 ? n % maxPerLine : n;
			int row = maxPerLine > 0 ? n / maxPerLine : n;
			child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
			n++;
		}
	}
}

/// <summary>
/// Stacks the active children downward, 100 apart: a grid of one column with UIGrid's defaults.
/// </summary>
public class UITable : UIGrid
{
}
