/*
 * Holds the shared clock and frame counters for the frame-rate readout.
 */
using UnityEngine;

public abstract class XGUIAbstract
{
	private static float? _fixedDeltaTime = null;

	private static float _timePassed;

	protected static float framesPerSecond;

	protected static int framesPassed;

	protected static float fixedDeltaTime
	{
		get
		{
			if (!_fixedDeltaTime.HasValue)
			{
				_fixedDeltaTime = Time.fixedDeltaTime;
			}
			return _fixedDeltaTime.Value;
		}
	}

	public static float timePassed
	{
		get
		{
			return _timePassed;
		}
		// Any nonzero assignment adds one fixed step whatever the value, and zero resets. So
		// timePassed++ with 0.02 s steps reaches 1.0 after 50 FixedUpdates.
		set
		{
			_timePassed = ((value != 0f) ? (_timePassed + fixedDeltaTime) : 0f);
		}
	}
}
