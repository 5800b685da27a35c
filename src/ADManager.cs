/*
 * Rewarded video and the banner. Videos go through VungleTest (set up once, when the manager is
 * first used); the banner is UI_Common's banner area and follows the menu bar.
 */
using UnityEngine;

public class ADManager : MonoBehaviour
{
    public delegate void OnAdRewardCallBack();

    private static ADManager inst;

    public static ADManager Inst
    {
        get
        {
            if (inst == null) inst = new GameObject("ADManager").AddComponent<ADManager>();
            return inst;
        }
    }

    public bool IsAdReady { get; set; }

    private VungleTest vungle;

    void Awake()
    {
        inst = this;
        vungle = gameObject.AddComponent<VungleTest>();
        vungle.VungleSetup();
    }

    public void CheckRewardIsReady()
    {
        IsAdReady = vungle.IsVungleReady;
    }

    /// <summary>onRewarded 只在完整觀看後呼叫</summary>
    public void ShowRewardAD(OnAdRewardCallBack onRewarded)
    {
        vungle.PlayerAD(onRewarded);
    }

    public void StartShowBanner()
    {
        ActiveTheBanner(UI_Common.Inst.IsMenuActive);
    }

    public void ActiveTheBanner(bool value)
    {
        UI_Common.Inst.SetADBannerActive(value);
    }

    public void AdjustBanner()
    {
        ActiveTheBanner(UI_Common.Inst.IsMenuActive);
    }
}
