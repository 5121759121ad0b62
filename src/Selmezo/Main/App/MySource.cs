/*
 * Holds the app's fixed configuration: PlayerPrefs keys and the values stored under them, ad
 * placement and unit IDs, and store and policy links, which MyApp and the sound and music toggles
 * read.
 */
namespace Selmezo.Main.App
{
	using GoogleMobileAds.Api;

	public static class MySource
	{
		/// <summary>
		/// PlayerPrefs looks values up by exact key, so renaming any key loses the value already
		/// stored on a device. For example, the launch count would restart at 1.
		/// </summary>
		internal const string AppLaunchCounterKey = "cntAL54389";

		internal const string TrackingKey = "TrackingKey542534";
		internal const int TrackingValueEnabled = 574386;
		internal const int TrackingValueDisabled = 372189;

		internal const string NoAdsKey = "42345";
		internal const int NoAdsValue = 254343;

		internal const string CntInterst = "cntInt423"; //never change this! use another key
		internal const int CntInterstMinValue = 5;

		/// <summary>
		/// MyApp.IsRated only checks that this key exists, not that it holds RatedValue.
		/// </summary>
		internal const string RatedKey = "Rated554";
		internal const int RatedValue = 642;

		internal const string SoundKey = "Sound";
		internal const string MusicKey = "Music";

		internal const string PolicyLink = "http://sample-studio.example/privacy_policy";
		internal const AdPosition AdBannerPosition = AdPosition.Top;
		internal static readonly AdSize AdBannerSize = AdSize.Banner;

		internal const string AdmobAppId = "YOUR_ADMOB_APP_ID";
		internal const string AdUnitIdBanner = "YOUR_BANNER_AD_UNIT_ID";
		internal const string AdUnitIdInterstitial = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		internal const string AdUnitIdRewarded = "";
		internal const bool IsRewardedVideoIntegrated = false;

		internal const string StoreLink = "https://play.google.com/store/apps/developer?id=Sample+Studio";
		internal const string ApplicationLink = "https://play.google.com/store/apps/details?id=com.example.puzzle.game";
	}
}
