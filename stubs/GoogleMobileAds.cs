// Stand-in for the Google Mobile Ads SDK, not the ad service: every load succeeds, and a shown ad
// prints what it shows (kind, ad unit, the request's extras) between its opening and closed events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public enum AdPosition
    {
        Top
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    public class AdRequest
    {
        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public override string ToString() => string.Join(" ", _extras.Select(p => p.Key + "=" + p.Value));

        public class Builder
        {
            private readonly AdRequest _request = new AdRequest();

            public Builder AddExtra(string key, string value)
            {
                _request._extras[key] = value;
                return this;
            }

            public AdRequest Build() => _request;
        }
    }

    public class BannerView
    {
        private readonly string _adUnitId;
        private AdRequest _request;
        private bool _isShown;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) => _adUnitId = adUnitId;

        public void LoadAd(AdRequest request) => _request = request;

        public void Show() => SetShown(true);

        public void Hide() => SetShown(false);

        public void Destroy() => SetShown(false);

        private void SetShown(bool isShown)
        {
            if (isShown != _isShown)
                Console.WriteLine("[ads] banner " + (isShown ? "shown: " + _adUnitId + " " + _request : "hidden"));
            _isShown = isShown;
        }
    }

    /// <summary>What an interstitial and a rewarded video have in common.</summary>
    public abstract class FullScreenAd
    {
        private string _adUnitId;
        private AdRequest _request;
        private bool _isLoaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        protected void Load(AdRequest request, string adUnitId)
        {
            _request = request;
            _adUnitId = adUnitId;
            _isLoaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => _isLoaded;

        public void Show()
        {
            _isLoaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Play();
            Console.WriteLine("[ads] " + GetType().Name + " shown: " + _adUnitId + " " + _request);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Play()
        {
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        private readonly string _adUnitId;

        public InterstitialAd(string adUnitId) => _adUnitId = adUnitId;

        public void LoadAd(AdRequest request) => Load(request, _adUnitId);

        public void Destroy()
        {
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId) => Load(request, adUnitId);

        protected override void Play()
        {
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
