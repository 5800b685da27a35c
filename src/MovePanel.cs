using UnityEngine;

public class MovePanel : MonoBehaviour {
    public UIScrollView scrollView;
    public float rate = 0.3f;
    // Use this for initialization
    void Start () 
    {
        scrollView.GetComponent<UIPanel>().onClipMove = OnDragPanel;
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnDragPanel(UIPanel p)
    {
        transform.localPosition = new Vector3(-617 - p.clipOffset.x * rate, 465, 0);
    }
}
