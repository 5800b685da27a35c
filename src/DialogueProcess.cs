/*
 * Plays a list of dialogue entries one at a time and reveals each entry's text gradually, like
 * typing. ShowDialogue loads a group, resets the index, activates the object and calls Next. While
 * StartDia is set, Update lengthens the visible prefix of DiscrptStr on each step. Calling Next
 * during a reveal shows the whole text at once. Calling it after a reveal moves to the next entry,
 * and past the last entry FinishMsg closes the dialogue. OnBackClicked reaches Next through
 * backclickevent.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogueProcess : MonoBehaviour {
    public delegate void OnDiaFinished();
    public OnDiaFinished onDiaFinished;
    public OnDiaFinished backclickevent;

    public UITexture _LeftPic;
    public UITexture _RightPic;
    public UILabel _Name;
    public UILabel _TextContent;

    public List<DialogueData> _dialogGroup = new List<DialogueData>();
    public string ReplaceStr = string.Empty;
    int curIndex;

    Color C_LightOff = new Color(56f / 255f, 56f / 255f, 56f / 255f);

    /// <summary>
    /// Set only by Wake, so Wake must run before any code reads Inst.
    /// </summary>
    public static DialogueProcess Inst;

    public void Wake() {
        Inst = this;
    }
    bool StartDia = false;
    float Timer = 0f;
    string DiscrptStr;
    int DiscrptStrLen = 0;
    void Update() {
        if (StartDia) {
            // The timer grows at twice the delta time and a step fires once it passes 0.05, so one
            // character or tag is revealed for about every 0.025 seconds of summed delta time.
            Timer += GameMain.CacheDeltaTime * 2;
            if (Timer > 0.05f) {
                Timer = 0f;
                if (DiscrptStrLen < DiscrptStr.Length) {
                    // The label shows only the characters before DiscrptStrLen. The trailing space
                    // added in Next lets the last real character appear before the reveal stops.
                    _TextContent.text = DiscrptStr.Substring(0, DiscrptStrLen);
                    // A '[' is skipped as one whole inline tag so it never shows half-typed: '[-'
                    // skips 3 characters, as in [-], and any other '[' skips 8, as in a six-digit
                    // colour tag like [ff0000].
                    if (DiscrptStr.Substring(DiscrptStrLen, 1) == "[") {
                        if (DiscrptStr.Substring(DiscrptStrLen + 1, 1) == "-") {
                            DiscrptStrLen += 3;
                        } else {
                            DiscrptStrLen += 8;
                        }
                    } else {
                        DiscrptStrLen++;
                    }                    
                } else {

                    StartDia = false;
               
                }
            }
        }
    }
    public void ShowDialogue(ushort dGroupID, OnDiaFinished del = null) {
        backclickevent = Next;
        _TextContent.text = string.Empty;
        onDiaFinished = del;
        _dialogGroup = DataTableManager.GetDialogueGroup(dGroupID);
        curIndex = 0;
        gameObject.SetActive(true);
        Next();
    }
    public void ShowDialogue(List<DialogueData> dGroup, OnDiaFinished del = null) {
        backclickevent = Next;
        _TextContent.text = string.Empty;
        onDiaFinished = del;
        _dialogGroup = dGroup;
        curIndex = 0;
        gameObject.SetActive(true);
        Next();
    }
    public void Next() {
        // When a reveal is still running, a call only completes the current text. The first tap
        // skips the typing and the second tap advances.
        if (StartDia) {            
            _TextContent.text = DiscrptStr;            
            StartDia = false;
            return;
        }


        if (curIndex >= _dialogGroup.Count) {

            FinishMsg();
            StartDia = false;
            return;
        }
        StartDia = true;
        _Name.text = DataTableManager.GetTableString(_dialogGroup[curIndex].NameID);        
        // Every %v in the content is replaced by ReplaceStr. The appended space is the extra
        // character that the reveal in Update ends on.
        DiscrptStr = DataTableManager.GetTableString(_dialogGroup[curIndex].ContentID).Replace("%v", ReplaceStr) + " ";
        DiscrptStrLen = 0;
        curIndex++;
    }
    void FinishMsg() {
        gameObject.SetActive(false);
        if (onDiaFinished != null) {
            onDiaFinished();           
            // Cleared after it is invoked so that a later FinishMsg cannot fire it again.
            onDiaFinished = null;
        }
        // Reset so the next dialogue substitutes nothing for %v unless ReplaceStr is set again.
        ReplaceStr = string.Empty;
    }
    string ParseDialogPicture(string pic) {
        return pic;
    }

    public void OnBackClicked() {
        if (backclickevent != null) {
            backclickevent();
        }
    }
}
