// Stand-in for Google Mobile Ads (namespace GoogleMobileAds.Api): no ad network here. LoadAd loads a
// blank ad; Show prints that it showed it, unloads it and raises the ad's events.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        /// <summary>A blank ad is the same for every device, so the test devices change nothing.</summary>
        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        private string loadedUnitId;

        /// <summary>Set by a test: the viewer closes the video before the reward.</summary>
        public bool closedBeforeReward;

        public event EventHandler<EventArgs> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loadedUnitId = adUnitId;
        }

        public bool IsLoaded()
        {
            return loadedUnitId != null;
        }

        public void Show()
        {
            Console.WriteLine("(AdMob showed a blank rewarded video of " + loadedUnitId + ")");
            loadedUnitId = null;
            if (!closedBeforeReward)
            {
                OnAdRewarded?.Invoke(this, EventArgs.Empty);
            }
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Console.WriteLine("(AdMob showed a blank interstitial of " + adUnitId + ")");
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
