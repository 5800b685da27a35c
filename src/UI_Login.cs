/*
 * Runs the startup sequence. WakeLogin initialises once, starts the table load and update check,
 * and after one second shows the intro, whose fade end calls OnIntroFirstFinished. Once the file
 * loader reports completion the intro fades out, and OnIntroSecendFinished either sends a new
 * player to name and language setup or opens the main UI and destroys this object. Naming a player
 * grants a starting item and money, then a dialogue and the logo fade lead back into
 * OnIntroSecendFinished. The inherit panel fetches a save by UID and password and replaces the
 * local save with it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class UI_Login : MonoBehaviour
{

    public UI_Common _common;
    public static UI_Login Inst;

    /// <summary>
    /// Guards WakeLogin, so a second call only sets Inst again.
    /// </summary>
    private bool isWaking = false;
    public UILabel _version;

    public GameObject _Intro;
    /// <summary>
    /// Shared through the type; WakeLogin takes it from this GameObject's FileDataLoader.
    /// </summary>
    public static FileDataLoader fileLoader;

    /// <summary>
    /// Set once the intro fade-out has started, so OnIntroFirstFinished2 cannot queue it twice.
    /// </summary>
    private bool offPlayOnce = false;

    /// <summary>
    /// The panel hidden by ShowInheritPanel and shown again by CloseInheritPanel.
    /// </summary>
    private GameObject cacheLasrPanel = null;

    public void WakeLogin()
    {
        Inst = this;

        if (!isWaking)
        {
            isWaking = true;

            _common.Wake();
            fileLoader = GetComponent<FileDataLoader>();

            _version.text = "v " + GameMain.Inst.Version + "  " + GameMain.Inst.buildSymbol;

            print(" 偵測系統語言: " + Application.systemLanguage.ToString());

            // The intro waits one second while the table load and update check below begin.
            CorutineInstance.Inst.TimeWaitEvent(PlayerIntro, 1f);

            fileLoader.LoadTableFromLocalDefault();
            CorutineInstance.Inst.SendCheckUpdateInfo(fileLoader.CheckUpdateCallback);
            UI_Common.Inst.SetADBannerActive(false);
            UI_Common.Inst.SetMenuActive(false);

            TransformUtil.SetActive(transform.Find("CreateUser"), false);


        }
    }

    private void Update()
    {
        // F1 runs both intro stages at once.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            OnIntroFirstFinished();
            OnIntroSecendFinished();

        }
    }

    //左下角說明
    public void PlayerIntro()
    {
        _Intro.SetActive(true);

        EventDelegate.Add(_Intro.GetComponent<TweenAlpha>().onFinished, OnIntroFirstFinished);

    }

    //建立角色名子
    private void GoCreateUser()
    {
        Transform trans = transform.Find("CreateUser");
        TransformUtil.SetActive(trans, true);

        trans.Find("Input/Label").GetComponent<UILabel>().text = DataTableManager.GetTableString(2013);


        // Labels are assigned by child index, so child i of Lan must be the language whose
        // LanguageSet value is i, in the order OnIntroSecendFinished uses. There are five names,
        // so Lan needs no more than five children.
        string[] LanString = new string[] { "繁體中文", "日本語", "English","简体中文","조선말" };
        Transform tLans = trans.Find("Lan");
        for(int i = 0;i < tLans.childCount;i++)
        {
            TransformUtil.SetNGUILabel(tLans.GetChild(i).Find("Label"), LanString[i]);
        }

        SetLan(GameMain.saveData.LanguageSet);
    }

    //確認確認名子,全部名子
    public void ClickConfirmName()
    {
        Transform trans = transform.Find("CreateUser");
        UIInput input = trans.Find("Input").GetComponent<UIInput>();

        if (input.value == string.Empty || input.value == string.Empty)
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2013), null);
            return;
        }

        // Names containing an apostrophe, backslash, semicolon, asterisk, comma or newline are
        // refused with a hint.
        if (input.value.Contains("'") || input.value.Contains(@"\") || input.value.Contains(";")
            || input.value.Contains("*") || input.value.Contains(",") || input.value.Contains("\n"))
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2015), null);
            return;
        }

        UI_Common.Inst.ShowConfirmWindow("[FFFF00]" + input.value + "[-]" + "\n" + DataTableManager.GetTableString(2016), ConfirmName);
    }

    /// <summary>
    /// Stores the name and starts the dialogue that leads to the logo. It then creates item 3001
    /// with amount 1, equips it in slot 0 and adds 10 money, saving after each step.
    /// </summary>
    private void ConfirmName()
    {
        Transform trans = transform.Find("CreateUser");
        GameMain.saveData.PlayerName = trans.Find("Input").GetComponent<UIInput>().value;
        TransformUtil.SetActive(trans, false);

        DialogueProcess.Inst.ShowDialogue(4, PlayLogo);


        ItemUnit tmpItem = ItemManager.CreateItem(3001, 1);
        ItemManager.AddItem(tmpItem);


        GameMain.Inst.SetEquipID(0, tmpItem.Uid);
        GameMain.Inst.Save();

        GameMain.Inst.AddMoney(10, true);
        GameMain.Inst.Save();

    }

    private void PlayLogo()
    {
        TransformUtil.SetActive(transform.Find("Logo"), true);
        TweenAlpha ta = transform.Find("Logo").GetComponent<TweenAlpha>();
        // LogoFadeOut runs when the fade-in ends.
        EventDelegate.Add(ta.onFinished, LogoFadeOut);

        ta.ResetToBeginning();
        ta.PlayForward();
    }

    private void LogoFadeOut()
    {
        TweenAlpha ta = transform.Find("Logo").GetComponent<TweenAlpha>();
        EventDelegate.Add(ta.onFinished, OnIntroSecendFinished);
        // Reuses the same tween in reverse, from 1 to 0 after a 3 second hold; when it ends,
        // OnIntroSecendFinished runs.
        ta.from = 1f;
        ta.to = 0f;
        ta.delay = 3f;

        ta.ResetToBeginning();
        ta.PlayForward();
    }

    private void OnIntroFirstFinished()
    {
        // Until fileLoader.DownCompelete is true this only logs and plays the sound, leaving the
        // intro fade-out to a later call of OnIntroFirstFinished2.
        if (!fileLoader.DownCompelete)
        {
            print("等待更新檔...");
        }
        else
        {
            OnIntroFirstFinished2();
        }

        SoundManager.Inst.PlaySound("s_105");
    }

    //原長FadeOut過後再做事情
    public void OnIntroFirstFinished2()
    {
        if (offPlayOnce)
            return;

        TweenAlpha ta = _Intro.GetComponent<TweenAlpha>();
        // Fades the intro from 1 to 0 after a 4 second delay, and OnIntroSecendFinished follows.
        ta.from = 1f;
        ta.to = 0f;
        ta.delay = 4f;

        ta.ResetToBeginning();
        ta.PlayForward();

        EventDelegate.Add(ta.onFinished, OnIntroSecendFinished);


        offPlayOnce = true;

    }


    private void OnIntroSecendFinished()
    {
        print("--Enter Main--  系統語言:" + Application.systemLanguage);
        // An empty PlayerName marks a new player. The language comes from the system language,
        // with 2 for any language not listed, and name creation opens instead of the main UI.
        if (GameMain.saveData.PlayerName == string.Empty)
        {
            if (Application.systemLanguage == SystemLanguage.ChineseTraditional || Application.systemLanguage == SystemLanguage.Chinese)
            {
                //繁體中文
                GameMain.saveData.LanguageSet = 0;
            }
            else if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                //日文
                GameMain.saveData.LanguageSet = 1;
            }
            else if (Application.systemLanguage == SystemLanguage.English)
            {
                //英文
                GameMain.saveData.LanguageSet = 2;
            }
            else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                //简体中文
                GameMain.saveData.LanguageSet = 3;
            }
            else if (Application.systemLanguage == SystemLanguage.Korean)
            {
                //Korean
                GameMain.saveData.LanguageSet = 4;
            }
        else
            {
                GameMain.saveData.LanguageSet = 2;
            }
            GoCreateUser();
            return;
        }

        // For a named player the banner and menu come back, the main UI opens, and this login
        // object destroys itself before the inherit request is sent with no callback.
        UI_Common.Inst.SetADBannerActive(true);

        UI_Common.Inst.SetMenuActive(true);

        GameMain.Inst.ShowUISingle(UIMember.UI_Main, false);
        UI_Main.Inst.Enter();
        UI_Main.Inst.ClickInfo();

        SoundManager.Inst.PlayBGM("bgm_005");
        Destroy(gameObject);
        CorutineInstance.Inst.SendInheritRequest(null);

       
    }

    //顯示傳承 inPanel 為點擊進入傳承面板物件
    public void ShowInheritPanel(GameObject inPanel)
    {
        cacheLasrPanel = inPanel;
        inPanel.SetActive(false);
        TransformUtil.SetActive(transform.Find("InheritPanel"), true);

        TransformUtil.SetNGUILabel(transform.Find("InheritPanel/Title"), 2078);
        TransformUtil.SetNGUILabel(transform.Find("InheritPanel/Confirm/Label"), 2079);
    }

    //確定傳承
    public void GoInherit()
    {
        UIInput UID = transform.Find("InheritPanel/InputUID").GetComponent<UIInput>();
        UIInput PWD = transform.Find("InheritPanel/InputPwd").GetComponent<UIInput>();

        // Commas are stripped first, so a UID typed as 1,234,567,890 still passes. After that the
        // UID must be 10 characters and the password 6, both passing IsNatural_Number.
        UID.value = UID.value.Replace(",", string.Empty);
        if (UID.value.Length != 10 || PWD.value.Length != 6 || (!CommonFunction.IsNatural_Number(UID.value)) || !CommonFunction.IsNatural_Number(PWD.value))
        {
            UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2080), null);
            return;
        }

        CorutineInstance.Inst.SendGetInheritRequest(UID.value, PWD.value, OnInheritBack);
        UI_Common.Inst.ShowLoadingFlower(true);
    }

    public void OnInheritBack(string sata)
    {
        print(sata);
        // Replies "1" and "2" each map to an error hint; any other reply is read as a JSON save.
        if (sata == "1")
        {
            UI_Common.Inst.ShowCommonHint(2165, null);
            return;

        }
        else if(sata == "2")
        {
            UI_Common.Inst.ShowCommonHint(2166, null);
            return;
        }

        print("Data Inherit");

        // Read before the local save is erased: a reply that is no save keeps it.
        PlayerSaveData psave = JsonUtility.FromJson<PlayerSaveData>(sata);
        if (psave == null)
            return;

        // From here the old local data is gone. All PlayerPrefs are cleared, psave is written and
        // set as GameMain.saveData, and GameMain.Inst.Awake runs again before the hint offers
        // AutoLogin.
        PlayerPrefs.DeleteAll();

        SaveLoadData.SaveDataJ(psave);

        GameMain.saveData = psave;
        GameMain.Inst.Awake();

        UI_Common.Inst.ShowCommonHint(DataTableManager.GetTableString(2081).Replace("%v", GameMain.saveData.PlayerName), AutoLogin);
    }

    /// <summary>
    /// Runs both intro steps directly, as F1 does; with a named save, OnIntroSecendFinished goes
    /// straight to the main UI.
    /// </summary>
    private void AutoLogin()
    {
        OnIntroFirstFinished();
        OnIntroSecendFinished();
    }

    //關閉傳承面板
    public void CloseInheritPanel()
    {
        TransformUtil.SetActive(transform.Find("InheritPanel"), false);
        // ShowInheritPanel must have run first so that cacheLasrPanel is set.
        cacheLasrPanel.SetActive(true);
    }

    //資料還原
    public void DataRepair()
    {
        // Clears the loaded file data, restarts the loader's waiting coroutine on this object and
        // closes the inherit panel.
        UI_Common.Inst.ShowLoadingFlower(true);
        GameMain.Inst.FileDatas.Clear();
        StartCoroutine(fileLoader.WaitingLoading());
        CloseInheritPanel();
    }

    //語言設定
    public void ClickLanBt(GameObject bt)
    {
        // The button's name must be the language index as an integer string such as "2", or
        // int.Parse throws. GoCreateUser then redraws the labels and applies the setting again.
        SetLan(int.Parse(bt.name));
        GoCreateUser();
    }

    //設定語言
    public void SetLan(int lanSet)
    {
        // Only the chosen child's Sprite stays active to mark the selection, so lanSet must be a
        // valid child index of Lan.
        Transform trans = transform.Find("CreateUser/Lan");
        for (int i = 0; i < trans.childCount; i++)
        {
            TransformUtil.SetActive(trans.GetChild(i).Find("Sprite"), false);
        }

        TransformUtil.SetActive(trans.GetChild(lanSet).Find("Sprite"), true);
        GameMain.saveData.LanguageSet = lanSet;
    }
}
