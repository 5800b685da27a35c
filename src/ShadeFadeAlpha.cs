/*
 * Lowers the alpha of a material color property by Speed per second, starting from the material's
 * own alpha.
 */
using UnityEngine;

public class ShadeFadeAlpha : MonoBehaviour
{
	private bool IsPlay;

	private Renderer render;

	private Color c;

	private float value;

	public float Speed = 1f;

	public string ColorPropetyName = "_TintColor";

	private void Start()
	{
		render = GetComponent<Renderer>();
		c = render.material.GetColor(ColorPropetyName);
		value = c.a;
		IsPlay = true;
	}

	private void Update()
	{
		if (IsPlay)
		{
			value -= Time.deltaTime * Speed;
			render.material.SetColor(ColorPropetyName, new Color(c.r, c.g, c.b, value));
		}
	}

	/// <summary>
	/// On first activation this runs before Start, so Start overwrites value with the real alpha;
	/// later re-enables restart the fade.
	/// </summary>
	private void OnEnable()
	{
		IsPlay = true;
		value = c.a;
	}
}
