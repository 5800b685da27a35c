/*
 * Runs a message board: it polls the server for posts every five seconds and fills a pooled list
 * of rows from a '#'-separated reply, and it checks and sends the player's own message. Awake
 * makes the template row the first pooled item. Show reuses rows, clones more through InitSize
 * when the reply has more posts, and hides the rest. ClickSend checks locally for an empty input,
 * banned characters, length, a repeat of the last message and a five-second cooldown, then calls
 * ConfirmSend. On reply "1", SendMsgCallback records the message, clears the input, restarts the
 * cooldown and fetches the posts again with a scroll reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Post : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, so whichever instance awoke last is the one other code reaches.
    /// </summary>
    public static UI_Post Inst;

    public UITable _Table;

    /// <summary>
    /// Row pool; entry 0 is the _copy template itself, so the template also shows a post.
    /// </summary>
    public List<PostItems> _Items = new List<PostItems>();

    public GameObject _copy;

    public UIInput _input;

    /// <summary>
    /// Time of the last successful send. Awake sets it one day back so the five-second cooldown
    /// never blocks the first send.
    /// </summary>
    public System.DateTime sendTime;

    /// <summary>
    /// Text of the last accepted message, compared in ClickSend to refuse an identical resend.
    /// </summary>
    private string LastMsg = string.Empty;

    /// <summary>
    /// Seconds since the last poll. Update resets it after each request.
    /// </summary>
    public float Timer = 0;

    public UIScrollView _scrollView;

    /// <summary>
    /// When true, the next Show resets the scroll view and sets the scrollbar to 1.0, then clears
    /// the flag.
    /// </summary>
    bool FirstIn = true;

    public Transform _Center;

    public UISlider _Slider;

    void Awake()
    {
        Inst = this;
        _Items.Add(_copy.GetComponent<PostItems>());
        sendTime = System.DateTime.Now.AddDays(-1);
        // The clip-move hook points at OnPanelDrag, whose body is empty.
        _scrollView.GetComponent<UIPanel>().onClipMove = OnPanelDrag;
        TransformUtil.SetNGUILabel(transform.Find("Panel/Title/Text"), 2101);
        TransformUtil.SetNGUILabel(_input.transform.Find("Send/Text"), 2102);
    }
	
	void Update () 
    {
        Timer += GameMain.CacheDeltaTime;
        if (Timer > 5.0f)
        {
            // Polls once more than five seconds have built up. Show is called later with the
            // reply, not here.
            CorutineInstance.Inst.SendGetMessageRequest(new CorutineInstance.OnRequestCallback(Show));
            Timer = 0;
            print("SendGetMessageRequest");
        }
	}

    public void Show(string Data)
    {
        TransformUtil.SetNGUILabel(transform.Find("Panel/Title/Text"), 2179);
        UI_Common.Inst.SetMenuActive(false);
        // The last piece after the final '#' is dropped. For example, "a#b#" splits into
        // ["a","b",""], so len is 2 and two rows show. A reply with no '#' gives 0 and hides every
        // row.
        string[] strArr = Data.Split('#');
        int len = strArr.Length - 1;
        // Only grows the pool; surplus rows are hidden below, never destroyed.
        InitSize(len);
        for (int i = 0; i < _Items.Count; i++)
        {
            if (i < len)
                _Items[i].Init(strArr[i]);
            else
            {
                // Surplus rows are hidden and flagged unused so they stay out of the table until a
                // later reply needs them.
                _Items[i].SetActive(false);
                _Items[i].SetUnuse(true);
            }
        }
        // Repositions after the activation changes so the table lays out only the rows now shown.
        _Table.Reposition();
        if (FirstIn)
        {
            _scrollView.ResetPosition();
            _scrollView.verticalScrollBar.value = 1.0f;
            FirstIn = false;
        }
        // A slider already past 0.9 is snapped to 1.0, so a view near that end stays at the end as
        // rows arrive.
        if(_Slider.value > 0.9f)
            _Slider.value = 1.0f;
        TransformUtil.SetActive(transform.Find("Panel/Loading"), false);
    }

    void InitSize(int size)
    {
        if (_Items.Count < size)
        {
            // Clones only the shortfall under the table. For example, 1 pooled row and size 4 give
            // 3 clones.
            int dif = size - _Items.Count;
            for (int i = 0; i < dif; i++)
            {
                GameObject obj = NGUITools.AddChild(_Table.gameObject, _copy);
                PostItems tmp = obj.GetComponent<PostItems>();
                _Items.Add(tmp);
            }
        }
    }

    public void OnPanelDrag(UIPanel panel)
    {
    }

    public void Close()
    {
        gameObject.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);
    }

    public void ClickSend(GameObject bt)
    {
        TransformUtil.PlayerTweenScale(bt.transform);
        if (_input.value == string.Empty || _input.value == string.Empty)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2095), null);
            return;
        }
        // Input with a quote, backslash, semicolon, asterisk, comma or newline is refused before
        // any request goes out.
        if (_input.value.Contains("'") || _input.value.Contains("\\") || _input.value.Contains(";") || _input.value.Contains("*") || _input.value.Contains(",") || _input.value.Contains("\n"))
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2096), null);
            return;
        }
        // Messages longer than 64 characters are refused; exactly 64 passes.
        if (_input.value.Length > 64)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2097), null);
            return;
        }
        if(_input.value == LastMsg)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2098), null);
            return;
        }
        // Uses the time of the last successful send, so a failed send does not start the cooldown.
        if ((System.DateTime.Now - sendTime).TotalSeconds < 5)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2100), null);
            return;
        }

        ConfirmSend();
    }

    void ConfirmSend()
    {
        CorutineInstance.Inst.SendMessageRequest(_input.value, new CorutineInstance.OnRequestCallback(SendMsgCallback));
        UI_Common.Inst.ShowLoadingFlower(true);
    }

    void SendMsgCallback(string t)
    {
        if (t == "1")
        {
            // LastMsg is stored before the input is cleared on the next lines; clearing first
            // would store an empty string.
            LastMsg = _input.value;
            CorutineInstance.Inst.SendGetMessageRequest(new CorutineInstance.OnRequestCallback(Show));
            _input.value = string.Empty;
            // The input's label text is cleared directly as well as its value.
            _input.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
            sendTime = System.DateTime.Now;
            // Makes the Show triggered by the fetch above reset the scroll position.
            FirstIn = true;
        }
        else if (t == "7")
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2099), null);
        }
        else if (t == "8")
        {
            UI_Common.Inst.ShowCommonHint("[FF0000]Not Exist Account![-]", null);
        }
        else
        {
            UI_Common.Inst.ShowCommonHint("[FF0000]Unknow Error![-]", null);
        }

    }
}
