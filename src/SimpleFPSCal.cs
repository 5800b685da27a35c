/*
 * Draws the frame-rate readout, sampled every 3 seconds, and advances its fixed-step clock.
 */
using UnityEngine;

public class SimpleFPSCal : MonoBehaviour
{
	public void OnGUI()
	{
		XGUI.xLabelFPS(3f);
	}

	public void FixedUpdate()
	{
		XGUIAbstract.timePassed++;
	}
}
