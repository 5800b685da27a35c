using System.Collections.Generic;
using UnityEngine;

/// VungleTest wraps the basic use of the Vungle Plugin.
public class VungleTest : MonoBehaviour {
    #region 講過之後的API
    // Insert your Vungle IDs into each string in this section.

    private string iOSAppID = "YOUR_IOS_APP_ID";
    private string androidAppID = "YOUR_ANDROID_APP_ID";
    private string windowsAppID = "YOUR_WINDOWS_APP_ID";

    private Dictionary<string, bool> placements = new Dictionary<string, bool>() {
        { "DEFAULT20554", false },
        //原本是插頁，現在插頁改成這個
        { "PLACEME71208", false },
        { "PLACEME15886", false }
    };
    #endregion

    /// <summary>
    /// 廣告是否初始化完成
    /// </summary>
    public bool adInited = false;
    private string[] Key_Array;

    public ADManager.OnAdRewardCallBack onVungleADFinished;

    public bool IsVungleReady {
        get {
            return adInited && AdReload();
        }
    }

    public void VungleSetup() {
        Debug.Log("Initializing the Vungle SDK");
        //解開 placments 的keys
        Key_Array = new string[placements.Keys.Count];
        placements.Keys.CopyTo(Key_Array, 0);
        string appID = androidAppID;
        // init SDK with appID
        Vungle.init(appID, Key_Array);
        initializeEventHandlers();
    }

    #region Event handlers
    private void initializeEventHandlers() {
        // Occurs right as an ad is shown, app focus and Unity timeScale will already be lost at this point
        Vungle.onAdStartedEvent += (placementID) => {
            Debug.Log("Ad " + placementID + " is starting!  Pause your game  animation or sound here.");
        };

        // Occurs after the ad is completely finished and control has been returned to you.
        // args.IsCompletedView is true when a user was shown the entire video or your entire end-card (aka "Learn More" page)

        Vungle.onAdFinishedEvent += AdFinishedEvent;

        // Occurs often immediately after a VungleSDK call to loadAd(). Also occurs when ads are removed, such as after being shown.
        Vungle.adPlayableEvent += AdPlayableEvent;

        // When you initialize the SDK to debug mode (or when it is an error), this event will contain useful debug information.
        Vungle.onLogEvent += (log) => {
            Debug.Log("Log: " + log);
        };

        // This indicates that the SDK is ready for loadAd and playAd calls.
        Vungle.onInitializeEvent += () => {
            Debug.Log("V is Ready!");
            adInited = true;
            AdReload();
        };
    }
    #endregion

    #region Pause/Resume

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            Vungle.onPause();
        } else {
            Vungle.onResume();
        }
    }

    #endregion

    #region Ad Availability

    private void AdPlayableEvent(string placementID, bool adPlayable) {
        Debug.Log("Ad's placementID " + placementID + ". Now: " + adPlayable);
        placements[placementID] = adPlayable;
    }

    // This is always called when an ad finishes, you have no control over when this event occurs.
    private void AdFinishedEvent(string placementID, AdFinishedEventArgs args) {
        Debug.Log("Ad finished - plID " + placementID + ", IsCompletedView:" + args.IsCompletedView);

        //to Resume music play
        SoundManager.Inst.gameObject.SetActive(true);

        // Reward the user when the whole view was completed.
        if (args.IsCompletedView) {
            if (onVungleADFinished != null) {
                onVungleADFinished();
                onVungleADFinished = null;
            }
            GameMain.saveData.AD_Vungle++;
        }

        ADManager.Inst.IsAdReady = false;
        GameMain.Inst.Save();

    }
    #endregion

    #region GUI OnClick
    /// <summary>
    /// 更新廣告資訊
    /// </summary>
    /// <returns>是否有廣告可用</returns>
    public bool AdReload() {
        bool cache = false;
        foreach (KeyValuePair<string, bool> entry in placements) {
            if (!entry.Value) {
                Vungle.loadAd(entry.Key);
            } else {
                cache = true;
            }
        }

        return cache;
    }

    /// <summary>
    /// 播放完整廣告
    /// </summary>
    public void PlayerAD(ADManager.OnAdRewardCallBack callback) {
        onVungleADFinished = callback;

        if (AdReload()) {
            for (int i = Key_Array.Length - 1; i >= 0; i--) {
                //play requested video-ad
                if (placements[Key_Array[i]]) {
                    Vungle.playAd(Key_Array[i]);
                    SoundManager.Inst.gameObject.SetActive(false);
                    break; //show just one Ad after a click
                }
            }
        }
    }

    #endregion
}
