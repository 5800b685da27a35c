/*
 * Draws a frames-per-second label in the top-left corner and refreshes the figure once the
 * accumulated fixed time reaches the interval.
 */
using UnityEngine;

public class XGUI : XGUIAbstract
{
	private static float _interval;

	private XGUI()
	{
	}

	public static void xLabelFPS()
	{
		xLabelFPS(1f);
	}

	public static void xLabelFPS(float interval)
	{
		_interval = interval;
		string fpsValue = calculateFPS();
		GUI.Label(new Rect(0f, 0f, 100f, 50f), fpsValue);
	}

	protected static string calculateFPS()
	{
		// Example: 180 frames over 3.0 s gives 60.00. Between samples the last figure, initially
		// 0.00, is returned.
		if (timePassed >= _interval)
		{
			float fps = (Time.frameCount - framesPassed) / timePassed;
			framesPassed = Time.frameCount;
			framesPerSecond = fps;
			timePassed = 0f;
		}
		return framesPerSecond.ToString("0.00");
	}
}
