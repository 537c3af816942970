using UnityEngine;
using System;
using GoogleMobileAds.Api;

/// <summary>
/// The AdMob interstitial that GameController shows on leaving a game. It is not reloaded when it
/// closes: GameController calls RequestInterstitial after it has shown one.
/// </summary>
public class AdInterstitial : MonoBehaviour
{
    #region Static Field
    public static AdInterstitial ins;
    #endregion


    public string Android_unitId;
    public string IOS_unitId;
    private InterstitialAd interstitial;


    void Awake()
    {
        if (ins == null) {
            ins = this;
            DontDestroyOnLoad(gameObject);
        } else if (ins != this) {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        RequestInterstitial();
    }

    public string GetUnitId()
    {
        #if UNITY_EDITOR || UNITY_ANDROID
        return Android_unitId;
        #elif UNITY_IPHONE
        return IOS_unitId;
        #else
        return "";
        #endif
    }

    public void RequestInterstitial()
    {
        if (!string.IsNullOrEmpty(GetUnitId())) {
            this.interstitial = new InterstitialAd(GetUnitId());
            this.interstitial.OnAdClosed += HandleOnAdClosed;

            AdRequest.Builder adrequestbuilder = new AdRequest.Builder();

            if (Debug.isDebugBuild) {
                adrequestbuilder.AddTestDevice(AdCommon.DeviceIdForAdmob);
            }
            this.interstitial.LoadAd(adrequestbuilder.Build());
        }
    }

    public bool IsReady()
    {
        return interstitial != null && interstitial.IsLoaded();
    }

    public void ShowInterstitial()
    {
        if (interstitial != null && interstitial.IsLoaded()) {
            interstitial.Show();
        }
    }

    public static Action callback;

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleOnAdClosed!");
        callback();
    }
}
