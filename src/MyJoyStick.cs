/*
 * Turns a press near the base sprite into a virtual stick. A press captures one finger, and each
 * frame that finger moves the knob and reports a direction and length. Any mouse-up releases it.
 * The default handlers wired in Awake tilt Crow and forward the movement to onMoveCrow, which
 * other code must assign before dragging starts.
 */
using UnityEngine;

public class MyJoyStick : MonoBehaviour
{
	public GameObject _button;

	public GameObject _back;

	private bool IsPressed;

	private Vector3 FirstPos;

	private Vector3 LastPos;

	private Vector3 Dir;

	public float MaxDistance = 0.2f;

	public bool BaseFollow = true;

	private int FingerID;

	public DelMovement onMovement;

	public DelMovement onMoveCrow;

	public DelRelease onRelease;

	public Transform Crow;

	private float audioDis;

	public delegate void DelMovement(float x, float y, float len);

	public delegate void DelRelease();

	private void Awake()
	{
		onMovement = DF_Move;
		onRelease = DF_Release;
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 clickPos = GameMain.GetUICamClickPos();
			// A press only counts when it lands within 0.2 world units of the base.
			if ((clickPos - _back.transform.position).magnitude < 0.2f)
			{
				OnPressed();
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			OnRelease();
		}
		OnTouch();
	}

	private void OnMouse()
	{
		if (IsPressed)
		{
			DragWhheel(Input.mousePosition.x, Input.mousePosition.y);
		}
	}

	private void OnTouch()
	{
		if (!IsPressed)
		{
			return;
		}
		Touch touch;
		for (int i = 0; i < Input.touchCount; i++)
		{
			touch = Input.GetTouch(i);
			if (touch.fingerId == FingerID)
			{
				DragWhheel(touch.position.x, touch.position.y);
			}
		}
	}

	/// <summary>
	/// Dir points from the finger back to the base, and the knob sits opposite it, clamped to
	/// MaxDistance. Example: base (0,0), finger (0.3,0) and MaxDistance 0.2 give Dir (-1,0), distance
	/// 0.2 and the knob at (0.2,0); DF_Move then tilts Crow by -20 degrees.
	/// </summary>
	private void DragWhheel(float x, float y)
	{
		LastPos = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(x, y, 0f));
		LastPos.z = FirstPos.z;
		FirstPos = _back.transform.position;
		Dir = FirstPos - LastPos;
		Dir.Normalize();
		float distance = Mathf.Min(Vector3.Distance(FirstPos, LastPos), MaxDistance);
		if (Mathf.Abs(x - audioDis) > 100f)
		{
			audioDis = x;
			SoundManager.Inst.PlaySound("joystick");
		}
		_button.transform.position = FirstPos + Dir * -distance;
		// Offsets of 0.05 or less are a dead zone: the knob moves, but no movement is reported.
		if (distance > 0.05f)
		{
			onMovement(Dir.x, Dir.y, distance);
		}
	}

	public void OnPressed()
	{
		// Follows the newest touch; with no touches the press is not registered.
		if (Input.touchCount > 0)
		{
			FingerID = Input.GetTouch(Input.touchCount - 1).fingerId;
			_button.SetActive(value: true);
			IsPressed = true;
			FirstPos = _back.transform.position;
		}
	}

	public void OnRelease()
	{
		IsPressed = false;
		_button.SetActive(value: false);
		_button.transform.localPosition = Vector3.zero;
		onRelease();
	}

	private void DF_Move(float x, float y, float len)
	{
		Crow.transform.localEulerAngles = new Vector3(0f, 0f, x * 20f);
		onMoveCrow(x, y, len);
	}

	private void DF_Release()
	{
		Crow.transform.localEulerAngles = Vector3.zero;
	}
}
