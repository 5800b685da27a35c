/*
 * Event picture screen. Show hides the shared menu and loads the texture Texture/cg_<id> from
 * Resources, labelled with string 19000 + id; id 5 gives cg_5 and string 19005. Close restores the
 * menu and fires onClose once.
 */
using UnityEngine;

public class UI_Events : MonoBehaviour
{
    public static UI_Events Inst = null;
    public UITexture _texture;
    public SimpleDel onClose=null;
    public delegate void SimpleDel();

    void Awake()
    {
        Inst = this;
        _texture = transform.Find("Panel/Out/Texture").GetComponent<UITexture>();
    }

    void Update()
    {
    }

    public void Show(ushort id)
    {        
        this.gameObject.SetActive(true);
        UI_Common.Inst.SetMenuActive(false);
        _texture.mainTexture = Resources.Load("Texture/cg_" + id) as Texture;
        TransformUtil.PlayerTweener(transform.Find("Panel"));
        TransformUtil.SetNGUILabel(transform.Find("Panel/Label"), (ushort)(19000+id));
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);
        if (onClose != null)
        {
            onClose();
            onClose = null;
        }
    }

    /// <summary>
    /// Sets NPC id's v2 to 1 unless it is already 2, so an existing 2 is kept.
    /// </summary>
    public static void CheckEventActive(ushort id)
    {
        if (GameMain.Inst.GetNpcLv(id).v2 != 2)
        {
            GameMain.Inst.GetNpcLv(id).v2 = 1;
        }
    }
}
