// Stand-in for NGUI's input side: UIEventTrigger, UIButton, UIPlaySound and UICamera with the host's tap calls.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick { get; } = new List<EventDelegate>();

	public List<EventDelegate> onPress { get; } = new List<EventDelegate>();

	public List<EventDelegate> onRelease { get; } = new List<EventDelegate>();
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick { get; } = new List<EventDelegate>();
}

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;

	public void Play()
	{
		EngineHost.PlaySound(audioClip, volume, this);
	}
}

/// <summary>
/// The UI camera is the main camera. The host's touches arrive through Tap, Press and Release.
/// </summary>
public class UICamera : MonoBehaviour
{
	public static Camera currentCamera
	{
		get { return Camera.main; }
	}

	/// <summary>
	/// A whole tap on go: its triggers' onPress, onRelease and onClick, then its buttons' onClick.
	/// </summary>
	public static void Tap(GameObject go)
	{
		foreach (UIEventTrigger trigger in go.transform.GetComponents<UIEventTrigger>())
		{
			EventDelegate.Execute(trigger.onPress);
			EventDelegate.Execute(trigger.onRelease);
			EventDelegate.Execute(trigger.onClick);
		}
		foreach (UIButton button in go.transform.GetComponents<UIButton>())
			EventDelegate.Execute(button.onClick);
	}

	public static void Press(GameObject go)
	{
		foreach (UIEventTrigger trigger in go.transform.GetComponents<UIEventTrigger>())
			EventDelegate.Execute(trigger.onPress);
	}

	public static void Release(GameObject go)
	{
		foreach (UIEventTrigger trigger in go.transform.GetComponents<UIEventTrigger>())
			EventDelegate.Execute(trigger.onRelease);
	}
}
