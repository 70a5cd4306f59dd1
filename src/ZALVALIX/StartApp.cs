/*
 * Wraps the StartApp ad SDK: on start it preloads a full-screen interstitial and a rewarded ad,
 * unless ads were removed, in which case it only disables return ads and leaves both ad fields
 * null. Each show call immediately creates and loads a replacement ad so one is ready for the next
 * call. The rewarded callback is kept in a field and run when the shown ad closes.
 */
using ZALVALIX;
using UnityEngine;
using GoogleMobileAds.Api;
using System;

namespace ZALVALIX
{
    public class StartApp : ManagerSingleton<StartApp>
    {

        public global::StartApp.BannerAd banner;

        public global::StartApp.InterstitialAd interstitialAd;
        public global::StartApp.InterstitialAd rewardedVideo;
        private Action rewardVideoCallback;
        public bool usingBanner;

        private void Start()
        {
            if (UI.Data.instance.isRemoveAds)
            {
                RemoveAds();
                return;
            }
            CreateInterstitial();
            CreateVideo();
        }

        public void RemoveAds()
        {
            global::StartApp.AdSdk.Instance.DisableReturnAds();
        }

        void CreateInterstitial()
        {
            interstitialAd = global::StartApp.AdSdk.Instance.CreateInterstitial();
            interstitialAd.RaiseAdLoaded += delegate { };
            interstitialAd.LoadAd(global::StartApp.InterstitialAd.AdType.FullScreen);
        }

        void CreateVideo()
        {
            rewardedVideo = global::StartApp.AdSdk.Instance.CreateInterstitial();
            rewardedVideo.RaiseAdClosed += delegate
            {
                // Reads the field at close time, so the callback stored by ShowRewardedVideo
                // before ShowAd is the one run.
                rewardVideoCallback?.Invoke();
            };
            rewardedVideo.LoadAd(global::StartApp.InterstitialAd.AdType.Rewarded);
        }

        public void ShowBanner()
        {
            if (banner != null) banner.ShowInPosition(global::StartApp.BannerAd.BannerPosition.Bottom);
        }

        public void HideBanner()
        {
            if (banner != null) banner.Hide();
        }

        public void ShowRewardedVideo(Action callback)
        {
            // Returns without storing the callback when no rewarded ad is ready, so nothing runs.
            if (rewardedVideo == null || !rewardedVideo.IsReady())
            {
                Debug.Log("Start app video not ready");
                return;
            }
            rewardVideoCallback = callback;

            rewardedVideo?.ShowAd();

            CreateVideo();
        }

        public bool ShowInterstitial()
        {
            if (interstitialAd == null)
            {
                CreateInterstitial();
                // A missing interstitial is created for later and this call reports false.
                return false;
            }

            if (interstitialAd.IsReady())
            {
                interstitialAd.ShowAd();
                CreateInterstitial();
                return true;
            }

            return false;
        }

        private void Update()
        {
            // Forwards the Android back key to the SDK.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                global::StartApp.AdSdk.Instance.OnBackPressed();
            }

        }
    }
}
