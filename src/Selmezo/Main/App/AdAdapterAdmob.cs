/*
 * Wraps the Google Mobile Ads SDK behind AdAdapterBase. Init stores the consent choice,
 * initializes the SDK, creates a hidden banner and starts loading an interstitial and a rewarded
 * video. Every load goes through GetRequest, which adds the non-personalized-ads extra when
 * consent is absent. SDK event handlers keep the ready and failed-to-load flags current, and the
 * closed handlers request the next ad. The Show and Hide methods do nothing before Init has
 * finished, and they retry a missing ad only after a reported load failure, leaving a pending load
 * alone.
 */
using System;
using GoogleMobileAds.Api;
using JetBrains.Annotations;

namespace Selmezo.Main.App
{
    public class AdAdapterAdmob : AdAdapterBase
    {
        private BannerView _bannerView;

        /// <summary>
        /// GetRequest reads this, so it must be set before any ad is requested, which is why Init
        /// assigns it first.
        /// </summary>
        private bool _hasConsent;
        private InterstitialAd _interstitial;
        /// <summary>
        /// Set by the failure handler and cleared on each new request, load or open. It lets
        /// ShowInterstitial tell a failed load, which it retries, from one still pending.
        /// </summary>
        private bool _interstitialFailedToLoad;
        /// <summary>
        /// Set last in Init. The public Show and Hide methods return early until then, since the
        /// banner and ad objects are created in Init.
        /// </summary>
        private bool _isInited;
        private bool _myFlagInterstitialAdsIsReady;

        private bool _myFlagRewardedAdsIsReady;
        private bool _rewardedFailedToLoad;
        private RewardBasedVideoAd rewardBasedVideo;

        public override bool MyFlagRewardedAdsIsReady => _myFlagRewardedAdsIsReady;

        public override bool MyFlagInterstitialAdsIsReady => _myFlagInterstitialAdsIsReady;

        public override void Init(bool hasConsent)
        {
            _hasConsent = hasConsent;

            // Initialize the Google Mobile Ads SDK.
            MobileAds.Initialize(MySource.AdmobAppId);

            _myFlagRewardedAdsIsReady = false;
            _myFlagInterstitialAdsIsReady = false;

            RequestBanner();
            RequestInterstitial();

            rewardBasedVideo = RewardBasedVideoAd.Instance;

            // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
            RequestRewardBasedVideo();

            _isInited = true;
        }

        private void RequestBanner()
        {
            if (_bannerView != null)
            {
                // The previous banner is destroyed before the field is overwritten, so it is
                // released rather than dropped.
                _bannerView.Destroy();
            }

            string adUnitId = "YOUR_ADMOB_BANNER_ID";
            if (string.IsNullOrEmpty(adUnitId))
                return;

            // Create a banner.
            _bannerView = new BannerView(adUnitId, MySource.AdBannerSize, MySource.AdBannerPosition);

            // Load the banner with the request.
            AdRequest request = GetRequest();
            _bannerView.LoadAd(request);

            // Hidden right after the load starts, so the banner appears only once ShowBanner is
            // called.
            _bannerView.Hide();
        }

        [NotNull]
        private AdRequest GetRequest()
        {
            AdRequest request;
            // Without consent, the npa=1 extra asks AdMob for non-personalized ads; with consent,
            // a plain request is built.
            if (_hasConsent)
                request = new AdRequest.Builder().Build();
            else
                request = new AdRequest.Builder().AddExtra("npa", "1").Build();

            return request;
        }

        public override void ShowInterstitial()
        {
            if (!_isInited)
            {
                return;
            }

            // Three cases: a loaded ad is shown; after a reported failure a fresh load starts, so
            // this call shows nothing but a later one may; while a load is still pending nothing
            // happens.
            if (_interstitial.IsLoaded())
            {
                _interstitial.Show();
            }
            else if (_interstitialFailedToLoad)
            {
                RequestInterstitial();
            }
        }

        public override void ShowBanner()
        {
            if (!_isInited)
            {
                return;
            }

            _bannerView.Show();
        }

        public override void HideBanner()
        {
            if (!_isInited)
            {
                return;
            }

            _bannerView.Hide();
        }


        public override void ShowRewardedVideo()
        {
            if (!_isInited)
            {
                return;
            }

            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();
            }
            else if (_rewardedFailedToLoad)
            {
                RequestRewardBasedVideo();
            }
        }

        private void RequestInterstitial()
        {
            if (_interstitial != null)
            {
                // Each request builds a new InterstitialAd with its own handlers, so the old
                // instance is destroyed first.
                _interstitial.Destroy();
            }

            string adUnitId = "YOUR_ADMOB_INTERSTITIAL_ID";
            if (string.IsNullOrEmpty(adUnitId))
                return;

            _myFlagInterstitialAdsIsReady = false;
            _interstitialFailedToLoad = false;

            // Create an interstitial.
            _interstitial = new InterstitialAd(adUnitId);

            // Register for ad events.
            _interstitial.OnAdLoaded += HandleOnAdLoaded;
            _interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            _interstitial.OnAdOpening += HandleInterstitialOpened;
            _interstitial.OnAdClosed += HandleInterstitialClosed;

            // Load the interstitial with the request.
            AdRequest request = GetRequest();
            _interstitial.LoadAd(request);
        }

        private void HandleOnAdLoaded(object sender, EventArgs e)
        {
            _myFlagInterstitialAdsIsReady = true;
            _interstitialFailedToLoad = false;
        }

        private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _myFlagInterstitialAdsIsReady = false;
            _interstitialFailedToLoad = true;
        }

        private void HandleInterstitialOpened(object sender, EventArgs e)
        {
            // Cleared on open so MyFlagInterstitialAdsIsReady reads false while the ad is on
            // screen and until the next load finishes.
            _myFlagInterstitialAdsIsReady = false;
            _interstitialFailedToLoad = false;
        }

        private void HandleInterstitialClosed(object sender, EventArgs e)
        {
            // Closing starts the next load, so an interstitial can be ready again for the
            // following ShowInterstitial.
            RequestInterstitial();
        }

        private void RequestRewardBasedVideo()
        {
            // The flags are reset before the unit id check, so even a call that returns early
            // leaves the rewarded ad reported as not ready.
            _myFlagRewardedAdsIsReady = false;
            _rewardedFailedToLoad = false;

            string adUnitId = string.Empty;
            if (string.IsNullOrEmpty(adUnitId))
                return;

            AdRequest request = GetRequest();
            // Unlike the interstitial, the shared rewarded object is reused and only told to load
            // again.
            rewardBasedVideo.LoadAd(request, adUnitId);
        }

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            _myFlagRewardedAdsIsReady = true;
            _rewardedFailedToLoad = false;
        }

        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            _myFlagRewardedAdsIsReady = false;
            _rewardedFailedToLoad = true;
        }

        private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            _myFlagRewardedAdsIsReady = false;
            _rewardedFailedToLoad = false;
        }

        /// <summary>
        /// Subscribed in Init but takes no action, as do the rewarded and left-application
        /// handlers.
        /// </summary>
        private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            RequestRewardBasedVideo();
        }

        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
        }

        private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
        }
    }
}
