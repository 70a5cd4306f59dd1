// Stands in for the Google Mobile Ads SDK, with only what Monetization calls: an ad is served once it is loaded,
// and a rewarded video pays its reward as soon as it has been shown.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class BannerView
    {
        readonly AdPosition position;

        public BannerView(AdPosition position) => this.position = position;

        public void Show() => Console.WriteLine("[admob] banner at " + position);

        public void Hide() => Console.WriteLine("[admob] banner hidden");
    }

    public class InterstitialAd
    {
        bool loaded;

        public void LoadAd() => loaded = true;

        public bool IsLoaded() => loaded;

        public virtual void Show()
        {
            loaded = false;
            Console.WriteLine($"[admob] {GetType().Name} shown");
        }
    }

    public class RewardBasedVideoAd : InterstitialAd
    {
        public event EventHandler OnAdRewarded;

        public override void Show()
        {
            base.Show();
            OnAdRewarded?.Invoke(this, EventArgs.Empty);
        }
    }
}
