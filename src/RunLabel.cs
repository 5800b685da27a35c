/*
 * Counts a label up from one number to another every 0.05 seconds, then shows the exact target and
 * disables itself.
 */
using UnityEngine;

public class RunLabel : MonoBehaviour
{
	public UILabel _label;

	public int From;

	public int To;

	public int DRate;

	public bool IsRunning;

	private float Timer;

	private void Update()
	{
		if (IsRunning)
		{
			Timer += Time.deltaTime;
			if (Timer > 0.05f)
			{
				Timer = 0f;
				From += DRate;
				_label.text = From.ToString();
				if (From >= To)
				{
					_label.text = To.ToString();
					IsRunning = false;
					base.enabled = false;
				}
			}
		}
	}

	public void Play(int f, int t)
	{
		base.enabled = true;
		IsRunning = true;
		Timer = 0f;
		From = f;
		To = t;
		// The step is a tenth of the range, at least 1. Counting 0 to 95 steps by 9 and stops
		// after eleven ticks, showing 95.
		DRate = Mathf.Max(1, (To - From) / 10);
	}
}
