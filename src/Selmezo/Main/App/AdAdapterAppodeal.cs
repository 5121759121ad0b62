using UnityEngine;

namespace Selmezo.Main.App
{
    /// <summary>
    /// Adapter whose ready flags change only through the callback methods below. Init and the
    /// Show/Hide methods do nothing, so both flags stay false unless those callbacks are invoked.
    /// </summary>
    public class AdAdapterAppodeal : AdAdapterBase
    {
        private static readonly string Tag = "{" + typeof(AdAdapterAppodeal) + "}";
        private bool _myFlagInterstitialAdsIsReady;
        private bool _myFlagRewardedAdsIsReady;

        public override bool MyFlagInterstitialAdsIsReady => _myFlagInterstitialAdsIsReady;

        public override bool MyFlagRewardedAdsIsReady => _myFlagRewardedAdsIsReady;

        public override void Init(bool hasConsent)
        {
        }

        public override void ShowInterstitial()
        {
        }

        public override void ShowBanner()
        {
        }

        public override void HideBanner()
        {
        }


        public override void ShowRewardedVideo()
        {
        }


        /// <summary>
        /// Unity focus message. Here it only logs the focus change.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            Debug.Log(Tag + " === OnApplicationFocus === hasFocus=" + hasFocus);
        }

        // Called when interstitial was loaded
        // isPrecache, flag which shows if this ad is precache or not. 
        // Precached ads could be shown via "show" method immediately
        public void onInterstitialLoaded(bool isPrecache)
        {
            // The precache flag is ignored, so any loaded interstitial counts as ready.
            _myFlagInterstitialAdsIsReady = true;
        }


        // Called when interstitial failed to load
        public void onInterstitialFailedToLoad()
        {
            _myFlagInterstitialAdsIsReady = false;
        }


        /// <summary>
        /// Showing does not clear the ready flag. Only a load failure sets it back to false.
        /// </summary>
        public void onInterstitialShown()
        {
        }

        public void onInterstitialClosed()
        {
        }

        public void onInterstitialClicked()
        {
        }

        public void onInterstitialExpired()
        {
        }

        // Called when Rewarded Video was loaded (precache flag shows if the loaded ad is precached)
        public void onRewardedVideoLoaded(bool precache)
        {
            // The precache flag is ignored here too.
            _myFlagRewardedAdsIsReady = true;
        }

        // Called when Rewarded Video failed to load
        public void onRewardedVideoFailedToLoad()
        {
            _myFlagRewardedAdsIsReady = false;
        }


        public void onRewardedVideoShown()
        {
        }

        // Called when Rewarded Video was shown and completely played 
        public void onRewardedVideoFinished(double amount, string nameOfReward)
        {
        }

        // Called when Rewarded Video was closed. 
        // The field 'finished' shows if rewarded video was played completely (finished = true) an user gains reward, 
        // or was skipped (finished = false) and user doesn't gain any reward
        public void onRewardedVideoClosed(bool finished)
        {
        }

        public void onRewardedVideoExpired()
        {
        }
    }
}
