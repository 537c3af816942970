using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdRewardBasedVideo : MonoBehaviour
{
    #region Static Field
    public static AdRewardBasedVideo ins;
    #endregion


    public string Android_unitId;
    public string IOS_unitId;
    private RewardBasedVideoAd rewardAd;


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
        RequestRewardBasedVideo();
        if (rewardAd != null) {
            rewardAd.OnAdClosed += HandleOnAdClosed;
            rewardAd.OnAdRewarded += HandleCallback;
        }
    }

    public string GetUnitId()
    {
        string id;
        #if UNITY_EDITOR
        id = Android_unitId;

        #elif UNITY_ANDROID
        id = Android_unitId;
        Debug.Log("Android Rewarded !!!!!!!!!!!!!: " + id);

        #elif UNITY_IPHONE || UNITY_EDITOR
        id = IOS_unitId;
        Debug.Log("IOS Rewarded !!!!!!!!!!!!!!!: " + id);

        #else
        id = "";
        #endif
        return id;
    }

    public void RequestRewardBasedVideo()
    {
        if (!string.IsNullOrEmpty(GetUnitId())) {
            if (this.rewardAd != null) {
                this.rewardAd = null;
            }
            // Get singleton reward based video ad reference.
            this.rewardAd = RewardBasedVideoAd.Instance;    

            AdRequest.Builder adrequestbuilder = new AdRequest.Builder();

            if (Debug.isDebugBuild) {
                adrequestbuilder.AddTestDevice(AdCommon.DeviceIdForAdmob);
            }
            this.rewardAd.LoadAd(adrequestbuilder.Build(), GetUnitId());
        }
    }

    public bool IsReady()
    {
        return rewardAd != null && rewardAd.IsLoaded();
    }

    public void ShowRewardBasedVideo()
    {
        if (rewardAd != null && rewardAd.IsLoaded()) {
            rewardAd.Show();
        }
    }


    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleOnAdClosed!");
        AdRequest.Builder adrequestbuilder = new AdRequest.Builder();

        if (Debug.isDebugBuild) {
            adrequestbuilder.AddTestDevice(AdCommon.DeviceIdForAdmob);
        }

        rewardAd.LoadAd(adrequestbuilder.Build(), GetUnitId());
    }

    public static Action callback;

    public void HandleCallback(object sender, EventArgs args)
    {
        Debug.Log("HandleCallback!");
        callback();
    }

}
