// Stands in for the StartApp ad SDK. No ad network is rebuilt: a loaded ad is ready, and a shown ad stays open
// until the phone's back key closes it.
using System;

namespace StartApp
{
    public class AdSdk
    {
        public static AdSdk Instance { get; } = new AdSdk();
        InterstitialAd open;

        public InterstitialAd CreateInterstitial() => new InterstitialAd();

        public void DisableReturnAds() => Console.WriteLine("[startapp] return ads off");

        public void OnBackPressed()
        {
            var ad = open;
            open = null;
            ad?.Close();
        }

        internal void Open(InterstitialAd ad) => open = ad;
    }

    public class InterstitialAd
    {
        public enum AdType
        {
            FullScreen,
            Rewarded
        }

        public event EventHandler RaiseAdLoaded;
        public event EventHandler RaiseAdClosed;
        AdType? loaded;

        public void LoadAd(AdType type)
        {
            // Loading succeeds at once and RaiseAdLoaded fires before LoadAd returns in this stub,
            // unlike the StartApp SDK, which fetches ads over the network.
            loaded = type;
            RaiseAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsReady() => loaded != null;

        public void ShowAd()
        {
            Console.WriteLine($"[startapp] {loaded} ad open");
            loaded = null;
            AdSdk.Instance.Open(this);
        }

        internal void Close() => RaiseAdClosed?.Invoke(this, EventArgs.Empty);
    }

    public class BannerAd
    {
        public enum BannerPosition
        {
            Bottom
        }

        public void ShowInPosition(BannerPosition position) => Console.WriteLine("[startapp] banner at " + position);

        public void Hide() => Console.WriteLine("[startapp] banner hidden");
    }
}
