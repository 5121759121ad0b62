/*
 * Defines the contract each ad-network adapter fulfils as a Unity component: consent-aware setup,
 * readiness flags, and banner, interstitial and rewarded calls.
 */
using UnityEngine;

namespace Selmezo.Main.App
{
    public abstract class AdAdapterBase : MonoBehaviour
    {
        public abstract bool MyFlagRewardedAdsIsReady { get; }
        public abstract bool MyFlagInterstitialAdsIsReady { get; }

        public abstract void Init(bool hasConsent);

        public abstract void ShowInterstitial();

        public abstract void ShowBanner();

        public abstract void HideBanner();

        public abstract void ShowRewardedVideo();
    }
}
