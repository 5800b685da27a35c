/*
 * Holds a slider and label plus private level, experience and timer state, with Play taking a
 * level, the current experience and the experience gained.
 */
using UnityEngine;

public class RunSlider : MonoBehaviour
{
	public UISlider _slide;

	public UILabel _label;

	public bool IsRuning;

	private float Timer;

	private uint NextExp;

	private int CurExp;

	private int GetExp;

	private ushort FakeLv;

	private int DRate;

	private void Awake()
	{
	}

	private void Update()
	{
	}

	public void Play(ushort flv, int curExp, int getExp)
	{
	}
}
