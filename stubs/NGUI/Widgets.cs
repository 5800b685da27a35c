// Stand-in for NGUI's widgets: labels, sprites, textures, progress bars and inputs keep their state in fields.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public Vector2 localSize = new Vector2(100f, 100f);
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
	public List<EventDelegate> onChange = new List<EventDelegate>();
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}
