/*
 * Ending sequence run as a chain of calls. ShowEnding dresses the player model in its equipped
 * cloth and head pieces and shows the opening credits panel. ChangeToEd swaps to the ending panel
 * with its text hidden, and AfterEdMask restarts the typewriter text. AfterWriter reveals Exit and
 * hooks Close onto the Col trigger's click, which destroys the UI.
 */
using UnityEngine;

public class UI_Ending : MonoBehaviour
{    
    public static UI_Ending Inst = null;
    public MovePlayer moveplayer;

    void Awake()
    {
        
    }

    void Update()
    {
    }

    public void ShowEnding()
    {
        moveplayer.LoadEquipCloth();
        moveplayer.LoadEquipHead();
        moveplayer.LoadEquipHead_Mid();
        TransformUtil.SetActive(transform.Find("Op"), true);
        TransformUtil.SetNGUILabel(transform.Find("Op/Scroll View/Staring"), 2190);
    }

    public void ChangeToEd()
    {
        TransformUtil.SetActive(transform.Find("Op"), false);
        TransformUtil.SetActive(transform.Find("Ed"), true);
        TransformUtil.SetActive(transform.Find("Ed/Text"), false);
    }

    public void AfterEdMask()
    {
        TransformUtil.SetActive(transform.Find("Ed/Text"), true);
        transform.Find("Ed/Text").GetComponent<TypewriterEffect>().ResetToBeginning();
        transform.Find("Ed/Text").GetComponent<TypewriterEffect>().enabled = true;
    }

    public void AfterWriter()
    {
        TransformUtil.SetActive(transform.Find("Ed/Exit"), true);
        EventDelegate.Add(transform.Find("Col").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(Close), true);
    }

    public void Close()
    {
        GameMain.Inst.DestroyUI(UIMember.UI_Ending);
    }
}
