/*
 * Shared overlay layer for the game's UI: a singleton that owns the bottom menu, the ad banner and
 * a set of pop-ups, all found by child path under its own transform. The pop-ups are a common
 * hint, doll and item reward hints, a confirm window, a floating hint, a loading spinner and an
 * update notice. Wake must run before anything else, since it sets Inst, caches the transform used
 * by most methods and wakes the dialogue child. Each pop-up that takes a SimpleDel stores it in
 * its own field when shown, and the matching close handler invokes it, so only the latest callback
 * per pop-up is kept. Menu clicks route to other screens by button name and then save the game.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class UI_Common : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, assigned only in Wake; other screens reach the pop-ups through it.
    /// </summary>
    public static UI_Common Inst = null;

    GameObject _loading;
    GameObject _conFirm;
    GameObject _commonHint;

    /// <summary>
    /// Parameterless callback type used by every pop-up here; other classes build it too, as
    /// UI_Enhance does for its confirm handlers.
    /// </summary>
    public delegate void SimpleDel();

    /// <summary>
    /// Actions for the confirm window's two buttons; each ShowConfirmWindow call overwrites both,
    /// and each is cleared after it runs.
    /// </summary>
    public SimpleDel onConfirmYes = null;
    public SimpleDel onConfirmNo = null;

    /// <summary>
    /// Close callbacks for the hint pop-ups, each set by its own Show method.
    /// </summary>
    SimpleDel onHintClose = null;
    SimpleDel onGetDollClose = null;
    SimpleDel onGetItemClose = null;
    UILabel _PostLogText;
    GameObject _PostLog;
    UIScrollView _PostScrollView;

    public TweenScale GlobalTweenScale;
    GameObject _Menus;
    Transform trans = null;
    List<Transform> floatHintContent = new List<Transform>();      


    public bool IsPostLogActive
    {
        get { return _PostLog.activeSelf; }
    }
    public bool IsMenuActive
    {
        get { return _Menus.activeSelf; }
    }

    BetterList<string> postlogContent = new BetterList<string>();

    /// <summary>
    /// Called explicitly rather than by Unity; the children GlobalTweenscale, Dialog and Menus must
    /// exist, or the lookups on a null Find result throw.
    /// </summary>
    public void Wake()
    {
        Inst = this;
        trans = this.transform;
        GlobalTweenScale = trans.Find("GlobalTweenscale").GetComponent<TweenScale>();
        trans.Find("Dialog").GetComponent<DialogueProcess>().Wake();
        _Menus = trans.Find("Menus").gameObject;
    }


    
    void Update()
    {
    }


    public void SetADBannerActive(bool value)
    {
        TransformUtil.SetActive(trans.Find("CommonUI/AdBanner"), value);
    }

    /// <summary>
    /// Shows or hides the bottom menu and the ad banner together, skipping the banner when no
    /// ADManager exists; on show, the five Grid buttons get string table IDs 2171 to 2175, in
    /// button order.
    /// </summary>
    public void SetMenuActive(bool value)
    {
        _Menus.SetActive(value);
        if (ADManager.Inst != null)
        {
            ADManager.Inst.ActiveTheBanner(value);
        }
        if (value)
        {
            TransformUtil.SetNGUILabel(_Menus.transform.Find("Grid/0/Label"), 2171);
            TransformUtil.SetNGUILabel(_Menus.transform.Find("Grid/1/Label"), 2172);
            TransformUtil.SetNGUILabel(_Menus.transform.Find("Grid/2/Label"), 2173);
            TransformUtil.SetNGUILabel(_Menus.transform.Find("Grid/3/Label"), 2174);
            TransformUtil.SetNGUILabel(_Menus.transform.Find("Grid/4/Label"), 2175);
        }
    }

    /// <summary>
    /// Routes a menu button by its GameObject name, "0" to "4", to UI_Status, UI_Items, UI_Main,
    /// UI_Illas or UI_Settings; any other name only plays the sound and saves.
    /// </summary>
    public void ClickMenus(GameObject bt)
    {        
        print("Click--" + bt.name);

        TransformUtil.PlayerTweenScale(bt.transform);
        if (bt.name == "0")
        {
            //clothes
            GameMain.Inst.ShowUISingle(UIMember.UI_Status);
            UI_Status.Inst.Enter();
        }
        else if (bt.name == "1")
        {
            GameMain.Inst.ShowUISingle(UIMember.UI_Items);
            UI_Items.Inst.Enter();
        }
        else if (bt.name == "2")
        {
            //shop
            UI_Main.Inst.Enter();
            // Setting the SpringPanel target and then enabling it makes the main screen's scroll
            // view glide to y = -164.
            UI_Main.Inst._scrollView.GetComponent<SpringPanel>().target = new Vector3(0, -164, 0);
            UI_Main.Inst._scrollView.GetComponent<SpringPanel>().enabled=true;
        }
        else if (bt.name == "3")
        {
            GameMain.Inst.ShowUISingle(UIMember.UI_Illas);
            UI_Illas.Inst.Enter();
        }
        else if (bt.name == "4")
        {
            //settings
            GameMain.Inst.ShowUISingle(UIMember.UI_Settings);
            UI_Settings.Inst.Enter();
        }

        // Sound and save run for every click, whether or not the name matched.
        SoundManager.Inst.PlaySound("s_101");

        GameMain.Inst.Save();
    }

    /// <summary>
    /// Stores del so that ClosCommonHint can run it once when the hint is dismissed.
    /// </summary>
    public void ShowCommonHint(string content,SimpleDel del=null)
    {
        onHintClose = del;
        TransformUtil.SetActive(trans.Find("CommonHint"), true);
        TransformUtil.PlayerTweenScale(trans.Find("CommonHint/Sprite"));
        trans.Find("CommonHint/Sprite/Label").GetComponent<UILabel>().text = content;
    }

    /// <summary>
    /// Looks up the text in the string table, then behaves like the string overload.
    /// </summary>
    public void ShowCommonHint(ushort stringID,SimpleDel del=null)
    {
        ShowCommonHint(DataTableManager.GetTableString(stringID),del);
    }

    /// <summary>
    /// Hides the hint, then runs and clears its callback so that a second close does not repeat it.
    /// </summary>
    public void ClosCommonHint()
    {        
        TransformUtil.SetActive(trans.Find("CommonHint"), false);
        if (onHintClose != null)
        {
            onHintClose();
            onHintClose = null;
        }
    }

    /// <summary>
    /// iu.Art sets both the Black and Pic sprites, and the amount shows as "x" plus Amount, e.g.
    /// "x3"; particle 1001 spawns at the Pos child and is moved up one unit along its own y axis.
    /// </summary>
    public void ShowGetDollHint(string content, ItemUnit iu, SimpleDel del = null)
    {        
        Transform t = trans.Find("GetDollHint");
        TransformUtil.SetActive(t, true);
        TransformUtil.PlayerTweener(t.Find("Main"));
        t.Find("Main/Black").GetComponent<UISprite>().spriteName = iu.Art;
        t.Find("Main/Pic").GetComponent<UISprite>().spriteName = iu.Art;
        t.Find("Main/Amount").GetComponent<UILabel>().text = "x" + iu.Amount;

        Transform eff=ParticleManager.Inst.LoadParticle(1001, t.Find("Pos").position);
        eff.Translate(0, 1, 0);

        TransformUtil.SetNGUILabel(t.Find("Label"), content);
        onGetDollClose = del;
    }

    public void CloseDollHint()
    {
        TransformUtil.SetActive(trans.Find("GetDollHint"), false);
        if (onGetDollClose != null)
        {
            onGetDollClose();
            onGetDollClose = null;
        }
    }

    public void DisableSelf(GameObject bt)
    {
        bt.SetActive(false);
    }

    /// <summary>
    /// Overwrites any pending yes and no actions; no defaults to null, so only the yes button has
    /// an action unless one is given.
    /// </summary>
    public void ShowConfirmWindow(string text, SimpleDel yes, SimpleDel no = null)
    {
        TransformUtil.SetActive(trans.Find("ConfirmWindow"), true);
        trans.Find("ConfirmWindow/Label").GetComponent<UILabel>().text = text;
        onConfirmYes = yes;
        onConfirmNo = no;
    }

    /// <summary>
    /// Hides the window first, then runs the yes action once and clears it.
    /// </summary>
    public void OnConfirmWindowYes()
    {
        TransformUtil.SetActive(trans.Find("ConfirmWindow"), false);
        if (onConfirmYes != null)
        {
            onConfirmYes();
            onConfirmYes = null;
        }
    }

    public void OnConfirmWindowNo()
    {
        if (onConfirmNo != null)
        {
            onConfirmNo();
            onConfirmNo = null;
        }
        TransformUtil.SetActive(trans.Find("ConfirmWindow"), false);
    }

    /// <summary>
    /// The first child is reset to its local origin before all its tweens replay, so every hint
    /// starts from the same place even if the previous one moved it.
    /// </summary>
    public void ShowFloatHint(string text)
    {
        Transform t = trans.Find("FloatHint");
        TransformUtil.SetActive(t, true);
        t.GetChild(0).localPosition = Vector3.zero;
        TransformUtil.PlayerAllTweener(t.GetChild(0));
        TransformUtil.SetNGUILabel(t.Find("Sprite/Label"), text);
        TransformUtil.PlayerTweenScale(t);        
    }

    public void ShowFloatHint(ushort stringID)
    {
        ShowFloatHint(DataTableManager.GetTableString(stringID));
    }

    /// <summary>
    /// The timeout timer is armed only when value and enableTimeout are both true; hiding, or
    /// showing without a timeout, disables it.
    /// </summary>
    public void ShowLoadingFlower(bool value, bool enableTimeout = false)
    {
        TransformUtil.SetActive(trans.Find("LoadingFlower"), value);
        if (enableTimeout && value == true)
        {
            trans.Find("LoadingFlower").GetComponent<LoadingTimeout>().EnableTimer();
        }
        else
        {
            trans.Find("LoadingFlower").GetComponent<LoadingTimeout>().DisableTimer();
        }
    }

    /// <summary>
    /// Wraps iu in a one-element list and uses the list overload.
    /// </summary>
    public void ShowGetItemHint(ItemUnit iu,SimpleDel c=null)
    {
        List<ItemUnit> tmpList = new List<ItemUnit>();
        tmpList.Add(iu);
        ShowGetItemHint(tmpList, c);
    }

    public void ShowGetItemHint(List<ItemUnit> list,SimpleDel c=null)
    {
        onGetItemClose = c;
        Transform t= trans.Find("GetItemHint");
        UIGrid tmpGrid = t.Find("Grid").GetComponent<UIGrid>();
        TransformUtil.SetNGUILabel(t.Find("Title/Label"), 2170);
        // Hides every slot first, so slots left over from an earlier, longer list do not stay
        // visible.
        for (int i = 0; i < tmpGrid.transform.childCount; i++)
        {
            TransformUtil.SetActive(tmpGrid.transform.GetChild(i), false);
        }
        // Fills the slots in order; list.Count must not exceed the grid's child count, since
        // GetChild throws past the last child. N0 adds digit grouping, e.g. 12000 becomes
        // "x12,000" in cultures that group with commas.
        for (int i = 0; i < list.Count; i++)
        {
            Transform tmp = tmpGrid.transform.GetChild(i);
            TransformUtil.SetActive(tmp, true);
            tmp.Find("Pic").GetComponent<UISprite>().spriteName = list[i].Art;
            tmp.Find("Name").GetComponent<UILabel>().text = list[i].Name;
            tmp.Find("Amount").GetComponent<UILabel>().text = "x" + list[i].Amount.ToString("N0");
        }
        TransformUtil.SetActive(t, true);
        TransformUtil.PlayerTweener(t);
        // Reposition runs after the slots are set, so the layout uses the updated children.
        tmpGrid.Reposition();
    }

    /// <summary>
    /// Deactivates the object passed in by the click, then runs onGetItemClose if one is set.
    /// </summary>
    public void CloseItemHint(GameObject bt)
    {
        bt.SetActive(false);
        if (onGetItemClose != null)
        {
            onGetItemClose();
        }
    }

    /// <summary>
    /// Shows the update notice and labels it from string IDs 2134 and 2135.
    /// </summary>
    public void ShowUpdateInfo()
    {
        TransformUtil.SetActive(this.transform.Find("UpdateInfo"), true);
        TransformUtil.SetNGUILabel(this.transform.Find("UpdateInfo/Version"), 2134);
        TransformUtil.SetNGUILabel(this.transform.Find("UpdateInfo/Go/Text"), 2135);
    }

    /// <summary>
    /// The confirm text is the language-specific update URL, a newline, then string 2136; yes opens
    /// that URL and no dismisses the notice.
    /// </summary>
    public void GoUpdate()
    {
        ShowConfirmWindow(GameMain.Inst.updateInfo.GetUrl(GameMain.saveData.LanguageSet) + "\n" + DataTableManager.GetTableString(2136), new SimpleDel(GoUpdateUrl),new SimpleDel(GoUpdateUrl_No));
    }

    void GoUpdateUrl()
    {
        Application.OpenURL(GameMain.Inst.updateInfo.GetUrl(GameMain.saveData.LanguageSet));
    }

    /// <summary>
    /// Hides the notice and zeroes both stored build version fields.
    /// </summary>
    void GoUpdateUrl_No()
    {
        TransformUtil.SetActive(this.transform.Find("UpdateInfo"), false);
        //skip this version
        GameMain.Inst.updateInfo.Android_Build_Version = 0;
        GameMain.Inst.updateInfo.Ios_Build_Version = 0;
    }
}
