using System;
using GoogleMobileAds.Api;

namespace ZALVALIX
{
    /// <summary>
    /// The ad placements of Monetization.
    /// </summary>
    public enum AdType
    {
        BANNER_BOTTOM,
        INTERSTITIAL
    }

    /// <summary>
    /// Google Mobile Ads: loads an interstitial and a rewarded video at start, shows the bottom banner unless ads
    /// are removed, and loads a shown ad again.
    /// </summary>
    public class Monetization : ManagerSingleton<Monetization>
    {
        BannerView banner;
        InterstitialAd interstitial;
        RewardBasedVideoAd rewardVideo;
        Action rewardCallback;

        public static bool isInterstitialAvaiable => instance.interstitial.IsLoaded();

        void Start()
        {
            interstitial = new InterstitialAd();
            interstitial.LoadAd();
            rewardVideo = new RewardBasedVideoAd();
            rewardVideo.OnAdRewarded += delegate { rewardCallback?.Invoke(); };
            rewardVideo.LoadAd();
            banner = new BannerView(AdPosition.Bottom);

            if (!UI.Data.instance.isRemoveAds) banner.Show();
        }

        public static bool Show(AdType type)
        {
            if (type == AdType.BANNER_BOTTOM)
            {
                instance.banner.Show();
                return true;
            }

            return Show(instance.interstitial);
        }

        public static void Hide(AdType type)
        {
            if (type == AdType.BANNER_BOTTOM) instance.banner.Hide();
        }

        public static bool ShowRewardVideo(Action callback)
        {
            instance.rewardCallback = callback;
            return Show(instance.rewardVideo);
        }

        static bool Show(InterstitialAd ad)
        {
            if (!ad.IsLoaded()) return false;

            ad.Show();
            ad.LoadAd();
            return true;
        }
    }
}
