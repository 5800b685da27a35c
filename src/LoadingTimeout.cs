/*
 * Counts frame time while started and, once Timeout seconds pass (10 by default), stops, shows a
 * hint and hides its GameObject; EnableTimer restarts the count from zero.
 */
using UnityEngine;

public class LoadingTimeout : MonoBehaviour {
	public bool IsStart=false;
	public float Timer=0F;
	public float Timeout=10F;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(IsStart)
		{
			Timer += GameMain.CacheDeltaTime;
			if(Timer > Timeout)
			{
				DisableTimer();
				UI_Common.Inst.ShowCommonHint(2105, null);
				this.gameObject.SetActive(false);
			}
		}
	}

	public void EnableTimer()
	{
		IsStart=true;
		Timer=0F;
	}
	public void DisableTimer()
	{
		IsStart=false;
		Timer=0F;
	}
}
