/*
 * Runs the settings panel. Enter fills the name, volume sliders, account UID and password, and
 * language marks from GameMain.saveData and sets the localized labels; most actions call Enter
 * again to refresh the view. The account upload and the password change go through
 * CorutineInstance requests, and the reply string picks the hint to show. A six-character reply is
 * treated as a password. Close shows the menu again and saves.
 */
using UnityEngine;

public class UI_Settings : MonoBehaviour 
{
    public static UI_Settings Inst;
    /// <summary>
    /// Cached in Awake and used as the root for every Find path below.
    /// </summary>
    Transform trans;

	void Awake () 
    {
        Inst = this;
        trans = transform;
	}

    void Update()
    {
    }

    public void Enter()
    {
        UI_Common.Inst.SetMenuActive(false);
        SetLanguageThumb(GameMain.saveData.LanguageSet);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Name/Input/Label"), GameMain.saveData.PlayerName);
        trans.Find("Panel/Name/Input").GetComponent<UIInput>().value = GameMain.saveData.PlayerName;
        trans.Find("Panel/Sound/Bgm").GetComponent<UISlider>().value = GameMain.saveData.BGM_Volume;
        trans.Find("Panel/Sound/Sound").GetComponent<UISlider>().value = GameMain.saveData.Sound_Volume;
        // The UID uses the "N0" format with group separators. For example, 1234567 shows as
        // "1,234,567" under an English culture.
        trans.Find("Panel/Account/Info").GetComponent<UILabel>().text = "Uid:" + GameMain.saveData.UID.ToString("N0") + "\nPwd:" + GameMain.saveData.Pwd;
        TransformUtil.SetActive(trans.Find("Panel"), true);
        // Hides the password sub-panel so every Enter, including those after a password reply,
        // returns to the main panel.
        TransformUtil.SetActive(trans.Find("ChPwd"), false);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Account/Change/Label"), 2129);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Account/Upload/Label"), 2128);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Name/Label"), 2130);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Sound/Label"), 2131);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Lan/Label"), 2132);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Account/Label"), 2133);
        TransformUtil.SetNGUILabel(trans.Find("Panel/Title/Label"), 2175);
    }

    public void Close()
    {
        UI_Common.Inst.SetMenuActive(true);
        gameObject.SetActive(false);
        GameMain.Inst.Save();
    }

    public void SetLanguage(GameObject bt)
    {
        // The mark set here is then reset from the saved index by Enter. The button's GameObject
        // name must parse as a byte, or byte.Parse throws.
        TransformUtil.SetActive(bt.transform.Find("Thumb"), true);
        InitLanguage(byte.Parse(bt.name));
        Enter();
    }

    /// <summary>
    /// Only indices 0–4 have marks; any other value leaves all five off.
    /// </summary>
    void SetLanguageThumb(int s)
    {
        TransformUtil.SetActive(trans.Find("Panel/Lan/ToggleGroup/0/Thumb"), s == 0);
        TransformUtil.SetActive(trans.Find("Panel/Lan/ToggleGroup/1/Thumb"), s == 1);
        TransformUtil.SetActive(trans.Find("Panel/Lan/ToggleGroup/2/Thumb"), s == 2);
        TransformUtil.SetActive(trans.Find("Panel/Lan/ToggleGroup/3/Thumb"), s == 3);
        TransformUtil.SetActive(trans.Find("Panel/Lan/ToggleGroup/4/Thumb"), s == 4);
    }

    void InitLanguage(byte index)
    {
        GameMain.saveData.LanguageSet = index;
        GameMain.Inst.Save();
    }

    public void OnChangeName()
    {
        UIInput input = trans.Find("Panel/Name/Input").GetComponent<UIInput>();
        // Uses the same banned-character set as the message board. A rejected name leaves
        // PlayerName unchanged, but the save below still runs.
        if (input.value.Contains("'") || input.value.Contains("\\") || input.value.Contains(";") || input.value.Contains("*") || input.value.Contains(",") || input.value.Contains("\n"))
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2015), null);
        }
        else
        {
            GameMain.saveData.PlayerName = input.value;
            UI_Common.Inst.ShowFloatHint(DataTableManager.GetTableString(2014));
            Enter();
            // Enter refreshes the name field before the main screen's player info is updated.
            UI_Main.Inst.UpdatePlayerInfo();
        }
        GameMain.Inst.Save();
    }

    public void UploadData(GameObject bt)
    {
        TransformUtil.PlayerTweenScale(bt.transform);
    }

    public void ChangePwd(GameObject bt)
    {
        TransformUtil.PlayerTweenScale(bt.transform);
    }

    public void OnBgmChange(GameObject bt)
    {
        UISlider slider = bt.GetComponent<UISlider>();
        // Applies the slider value to the sound manager at once on each change.
        SoundManager.Inst.SetBgmVolume(slider.value);
    }

    public void OnSoundChange(GameObject bt)
    {
        UISlider slider = bt.GetComponent<UISlider>();
        SoundManager.Inst.SetSoundVolume(slider.value);
    }

    public void ClickUpload()
    {
        // ConfirmUpload is passed as the confirm window's callback instead of running here.
        UI_Common.Inst.ShowConfirmWindow(DataTableManager.GetTableString(2065), ConfirmUpload);
    }

    void ConfirmUpload()
    {
        CorutineInstance.Inst.SendInheritRequest(new CorutineInstance.OnRequestCallback(ConfirmUploadBack));
    }

    void ConfirmUploadBack(string text)
    {
        // A reply of exactly six characters counts as success: template 2068 gets %a replaced by
        // the UID and %b by the stored password. Any other reply is shown as received.
        if (text.Length == 6)
        {
            string tmp = DataTableManager.GetTableString(2068);
            tmp = tmp.Replace("%a", GameMain.saveData.UID.ToString("N0"));
            tmp = tmp.Replace("%b", GameMain.saveData.Pwd);
            UI_Common.Inst.ShowCommonHint(tmp, null);
        }
        else
            UI_Common.Inst.ShowCommonHint(text, null);
        Enter();
    }

    public void ClickPwd()
    {
        // Changing the password needs a stored password; with an empty one, the sub-panel never
        // opens.
        if (GameMain.saveData.Pwd == string.Empty)
        {
            UI_Common.Inst.ShowCommonHint(2069, null);
            return;
        }
        TransformUtil.SetActive(trans.Find("Panel"), false);
        TransformUtil.SetActive(trans.Find("ChPwd"), true);
        TransformUtil.PlayerTweener(trans.Find("ChPwd"));
        TransformUtil.SetNGUILabel(trans.Find("ChPwd/Old/Label"), 2070);
        TransformUtil.SetNGUILabel(trans.Find("ChPwd/New1/Label"), 2071);
        TransformUtil.SetNGUILabel(trans.Find("ChPwd/New2/Label"), 2072);
        TransformUtil.SetNGUILabel(trans.Find("ChPwd/Upload/Label"), 2077);
        TransformUtil.SetNGUILabel(trans.Find("ChPwd/Title/Label"), 2129);
    }

    public void ClickPwdUpload()
    {
        UIInput Old = trans.Find("ChPwd/Old/Input").GetComponent<UIInput>();
        UIInput New1 = trans.Find("ChPwd/New1/Input").GetComponent<UIInput>();
        UIInput New2 = trans.Find("ChPwd/New2/Input").GetComponent<UIInput>();

        // All three fields must be six characters and pass IsNatural_Number. For example, "012345"
        // passes the length check, while "12345" fails.
        if (Old.value.Length != 6 || New1.value.Length != 6 || New2.value.Length != 6 ||
            !CommonFunction.IsNatural_Number(Old.value) ||
            !CommonFunction.IsNatural_Number(New1.value) ||
            !CommonFunction.IsNatural_Number(New2.value))
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2073), null);
            return;
        }
        // Both new-password entries must match before the request is sent.
        if (New1.value != New2.value)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2074), null);
            return;
        }
        CorutineInstance.Inst.SendChangePwdRequest(Old.value, New1.value, new CorutineInstance.OnRequestCallback(AfterSendChangePwd));
        UI_Common.Inst.ShowLoadingFlower(true);
    }

    void AfterSendChangePwd(string text)
    {
        print(text);
        // "1" and "3" are one character long, so they never reach the six-character branch below.
        if (text == "1")
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2075), null);
        }
        else if (text == "3")
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2076), null);
        }
        else if (text.Length == 6)
        {
            string tmp = DataTableManager.GetTableString(2068);
            UI_Common.Inst.ShowCommonHint(tmp.Replace("%a", GameMain.saveData.UID.ToString("N0")).Replace("%b", text), null);
            // The reply becomes the stored password, which the following Enter shows. It is
            // written to disk on a later Save, such as the one in Close.
            GameMain.saveData.Pwd = text;
        }
        else
        {
            UI_Common.Inst.ShowCommonHint("[FF0000]Error:" + text, null);
        }
        Enter();
    }
}
