/*
 * Starts the ad adapter once and decides whether the user has agreed to tracking, as a singleton
 * MonoBehaviour. Start creates the location and system-settings services and runs
 * PreInitCourutine. That coroutine settles consent from the system setting, then a saved answer,
 * then an IP location check, and calls Init; an EU user with no saved answer is instead left
 * waiting for the GDPR window. Show calls made before initialization go through
 * CheckStatusAndInitIfNeed, which may restart pre-init or open the window through UICourutine. The
 * steps coordinate through shared bool flags, and UpdateUI shows the current consent status.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Selmezo.Main.App
{
public class MyAds: MonoBehaviour
{
    public delegate void AdsDelegate();



    /// <summary>
    /// Set by the first Awake or OnEnable; any later instance only logs an error and never replaces
    /// it.
    /// </summary>
    public static MyAds Instance;

    static readonly string Tag = "{" + typeof(MyAds) + "}";

    LocationService _locationService;
    SystemAdsSettingsService _systemAdsSettingsService;

    /// <summary>
    /// Set by PreInitCourutine when an EU user has no saved answer; cleared by UICourutine once an
    /// answer arrives, which unblocks IsCanToInit.
    /// </summary>
    bool _isUserAnswerNeedToGet;
    bool _isUserAnswerUIRecieving;

    /// <summary>
    /// The user's answer, which stays unknown until a saved answer is loaded or
    /// SetUserAnswerOnTracking runs; every pending-UI check keys off it.
    /// </summary>
    TrackingEnabledStatuses _paramUserAnswerTrackingEnabled;

    /// <summary>
    /// Drives only UpdateUI's button state and notice text; it is separate from the consent values
    /// passed to the adapter.
    /// </summary>
    enum trackingStatuses
    {
        Fetching,
        Enabled,
        Disabled,
        EnabledSystem,
        DisabledSystem,
        EnabledRestart,
        DisabledRestart,
        FetchingUI,
    }

    public GameObject GDPRWindow;
    public TMPro.TextMeshProUGUI TrackingStatusNotice;
    public Button TrackingSettingsUIButton;

    readonly bool _isUIintegrated = true;

    bool _isInAppPlayerPrefsStatusLoaded = false;
    bool _needToShowAds = false;

    trackingStatuses _thisAppTrackingNoticeStatus = trackingStatuses.Fetching;
    /// <summary>
    /// The status that Init actually passed to the adapter; SetUserAnswerOnTracking compares a new
    /// answer against it to decide whether a restart notice is needed.
    /// </summary>
    TrackingEnabledStatuses _thisAppTrackingEnabled;


    [SerializeField] AdAdapterBase adAdapter;

    bool _isPreInitCourutine;
    bool _isInitialized;

    bool _isPreInitialized;
    
    bool _isBannerShown;

    /// <summary>
    /// Remembers that a banner was visible when the GDPR window opened, so closing the window can
    /// show it again.
    /// </summary>
    bool _isBannerNeedToShowAfterGDPRWindow = false;

    /// <summary>
    /// Fetching and both System states lock the settings button, because there is nothing the user
    /// can change yet or the choice belongs to the OS. Restart states add a restart hint. Each
    /// reference is null-checked, so scenes without these widgets still work.
    /// </summary>
    public void UpdateUI()
    {
        if (_isUIintegrated)
        {
            switch (_thisAppTrackingNoticeStatus)
            {
                case trackingStatuses.Fetching:


                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = false;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__FetchingSettings;

                    break;

                case trackingStatuses.FetchingUI:


                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = true;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__FetchingSettings;

                    break;

                case trackingStatuses.Enabled:

                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = true;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__Enabled;

                    break;

                case trackingStatuses.Disabled:

                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = true;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__Disabled;

                    break;

                case trackingStatuses.EnabledRestart:

                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = true;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__Enabled + ". " + ScriptLocalization._privacy__Restart;

                    break;

                case trackingStatuses.DisabledRestart:

                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = true;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__Disabled + ". " + ScriptLocalization._privacy__Restart;

                    break;

                case trackingStatuses.EnabledSystem:


                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = false;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__Enabled + ". " + ScriptLocalization._privacy__ChangeSystem;

                    break;

                case trackingStatuses.DisabledSystem:


                    if (TrackingSettingsUIButton != null)
                        TrackingSettingsUIButton.interactable = false;

                    if (TrackingStatusNotice != null)
                        TrackingStatusNotice.text = ScriptLocalization._privacy__Disabled + ". " + ScriptLocalization._privacy__ChangeSystem;

                    break;
                default:

                    break;
            }
        }
    }

    /// <summary>
    /// True only when pre-init has finished for an EU user with no answer, nothing is initialized,
    /// neither service nor pre-init is running, and no window is already waiting; this is the gate
    /// for opening the consent UI.
    /// </summary>
    bool _isUserAnswerUIcanToGet =>
        NeedToShowAds 
        && _isPreInitialized 
        && _isUserAnswerNeedToGet
        && _paramUserAnswerTrackingEnabled == TrackingEnabledStatuses.unknown
        && !_isInitialized 
        && !_isPreInitCourutine
        && _locationService != null
        && !_locationService.IsWorking
        && _systemAdsSettingsService != null
        && !_systemAdsSettingsService.IsWorking 
        && !_isUserAnswerUIRecieving;

    /// <summary>
    /// Checked again when UICourutine starts, because the app may have gone inactive or an answer
    /// may have arrived since the request was made.
    /// </summary>
    bool IsUserAnswerUICanRecieve => _paramUserAnswerTrackingEnabled == TrackingEnabledStatuses.unknown && MyApp.IsActive;

    //---------------NEED TO SHOW ADS-------------------
    public bool NeedToShowAds
    {
        // Loads lazily, so the value is correct even when it is read before Awake has run.
        get
        {
            if (!_isInAppPlayerPrefsStatusLoaded)
                LoadAdsStatus();

            return _needToShowAds;
        }
    }



    //=========================ADAPTER=========================
    public AdAdapterBase AdAdapter => adAdapter;
    /// <summary>
    /// Init is needed while ads are on and the adapter has not started.
    /// </summary>
    bool _isNeedToInit => NeedToShowAds && !_isInitialized;
    /// <summary>
    /// Pre-init is pointless once either pre-init or init has finished.
    /// </summary>
    bool _isNeedToPreInit => NeedToShowAds && !_isPreInitialized && !_isInitialized;
    /// <summary>
    /// The service null checks keep this false until Start has created the services.
    /// </summary>
    bool IsCanToPreInit =>
        _isNeedToPreInit
        && _locationService != null
        && !_locationService.IsWorking
        && _systemAdsSettingsService != null
        && !_systemAdsSettingsService.IsWorking
        && !_isUserAnswerUIRecieving && MyApp.IsActive;
    /// <summary>
    /// Requires pre-init to be done and no consent answer pending, so an EU user cannot be
    /// initialized until the window answers; an inactive app also blocks Init.
    /// </summary>
    bool IsCanToInit => _isNeedToInit
                        && _isPreInitialized
                        && !_isUserAnswerUIRecieving
                        && !_isUserAnswerNeedToGet
                        && MyApp.IsActive;
    int _cntInterstitial;
    bool _cntInterstitialLoaded;
    /// <summary>
    /// Reads PlayerPrefs only once; the setter writes and saves only when the value changes.
    /// Example: if 2 is stored, CntInterstitial++ reads 2, then stores and saves 3.
    /// </summary>
    internal int CntInterstitial
    {
        get
        {
            if (!_cntInterstitialLoaded)
            {
                _cntInterstitial = PlayerPrefs.GetInt(MySource.CntInterst, 0);
                _cntInterstitialLoaded = true;
            }

            Debug.LogWarning(Tag + " _cntInterstitial GET= " + _cntInterstitial);
            return _cntInterstitial;
        }
        set
        {
            if (value != _cntInterstitial)
            {
                _cntInterstitial = value;
                PlayerPrefs.SetInt(MySource.CntInterst, _cntInterstitial);
                PlayerPrefs.Save();

                Debug.LogWarning(Tag + " _cntInterstitial SET= " + _cntInterstitial);
            }
        }
    }


    #region MonoBehaviour

    /// <summary>
    /// LoadAdsStatus runs here so the ads-off flag is ready before OnEnable checks it.
    /// </summary>
    void Awake()
    {
        Debug.Log(Tag + " === Awake ===");
        if (Instance == null)
            Instance = this;

        if (Instance != this)
            Debug.LogError(Tag + " several instances!");
        LoadAdsStatus();

    }

    /// <summary>
    /// Hides any banner when ads were turned off, and refreshes the status text each time the
    /// object is enabled.
    /// </summary>
    void OnEnable()
    {
        Debug.Log(Tag + " === OnEnable ===");
        if (Instance == null)
            Instance = this;

        if (Instance != this)
            Debug.LogError(Tag + " several instances!");

        if (!NeedToShowAds)
            HideBanner();

        UpdateUI();

    }


    /// <summary>
    /// The services are created here rather than in Awake, and pre-init starts only after they
    /// exist.
    /// </summary>
    void Start()
    {
        Debug.Log(Tag + " === Start ===");

        _locationService = new LocationService();
        _systemAdsSettingsService = new SystemAdsSettingsService();

        StartCoroutine(PreInitCourutine());
    }


    #endregion
    #region IN-APP OFF ADS



    //---------------IN-APP OFF ADS-------------------
    void LoadAdsStatus()
    {
        // A missing key reads as 0, which is not the marker value, so ads default to on; only
        // TurnOffAdsInApp writes the marker.
        if (!_isInAppPlayerPrefsStatusLoaded)
        {
            _needToShowAds = !(PlayerPrefs.GetInt("42345", 0) == 254343); //if not false, it will true!

            if (_needToShowAds)
                LoadAdsStatusAdditional();

            _isInAppPlayerPrefsStatusLoaded = true;
        }
    }

    void LoadAdsStatusAdditional()
    {
    }


    //---------------TURN OFF ADS IN APP-------------------
    public void TurnOffAdsInApp()
    {
        // Saves the marker right away, so ads stay off on later launches; the banner is hidden at
        // once.
        if (NeedToShowAds)
        {
            _needToShowAds = false;
            PlayerPrefs.SetInt("42345", 254343);
            PlayerPrefs.Save();
            HideBanner();
        }
    }

    #endregion

    #region COURUTINES

    //---------------STATUS-------------------
    void CheckStatusAndInitIfNeed(AdsDelegate callback)
    {
        // Tries the next missing step. It restarts pre-init if that is still possible; otherwise
        // it opens the consent UI, or initializes with an answer already known. The UI branch
        // returns early because UICourutine invokes the callback itself; every other path invokes
        // it once at the end.
        if (_isNeedToInit)
        {
            if (IsCanToPreInit)
            {
                Debug.LogWarning(Tag + " MyAds was not preInitialized yet");
                StartCoroutine(PreInitCourutine());
            }
            else
            {

                Debug.Log(Tag + " _isUserAnswerUIcanToGet = " + _isUserAnswerUIcanToGet);
                Debug.Log("===\n NeedToShowAds = " + NeedToShowAds +
                          " ||  IsRewardedVideoIntegrated = " + MySource.IsRewardedVideoIntegrated +
                          "\n _isPreInitialized = " + _isPreInitialized +
                          "\n _isUserAnswerNeedToGet = " + _isUserAnswerNeedToGet +
                          "\n _paramUserAnswerTrackingEnabled = " + _paramUserAnswerTrackingEnabled +
                          "\n _isInitialized = " + _isInitialized +
                          "\n _isPreInitCourutine = " + _isPreInitCourutine +
                          "\n _isLocationDetecting = " + _locationService.IsWorking +
                          "\n _isSystemSettingsRecieving = " + _systemAdsSettingsService.IsWorking +
                          "\n _isUserAnswerUIRecieving = " + _isUserAnswerUIRecieving);

                if (_isUserAnswerUIcanToGet)
                {

                    Debug.Log("=== StartCoroutine(UICourutine(callback)); ===");

                    StartCoroutine(UICourutine(callback));


                    return;
                }
                else if (_paramUserAnswerTrackingEnabled != TrackingEnabledStatuses.unknown)
                {
                    Debug.LogWarning(Tag + " Cant to get user answer. But we already have answer:" +
                                     _paramUserAnswerTrackingEnabled);
                    Init(_paramUserAnswerTrackingEnabled);
                }
                else
                {
                    Debug.LogWarning(Tag + " Cant to get user answer.");
                }
            }
        }
        else
        {
            Debug.LogWarning(Tag + (_isInitialized ? " Already initialized" : " No reason to init."));
        }

        callback?.Invoke();
    }

    #endregion



    //=======================COURUTINES=================================





    #region PREINIT

    //---------------PRE INIT    -------------------


    IEnumerator PreInitCourutine()
    {
        // Guards against overlapping runs, because CheckStatusAndInitIfNeed can start this
        // coroutine again.
        if (_isPreInitCourutine)
            yield break;

        _isPreInitCourutine = true;

        // Shows "fetching" with the button locked while consent is being decided.
        _thisAppTrackingNoticeStatus = trackingStatuses.Fetching;
        UpdateUI();


        // Waits one frame and then 0.1 s before checking readiness.
        yield return null;

        yield return new WaitForSeconds(0.1f);
        Debug.Log(Tag + " PreInitCourutine");

        // Each branch below sets _isPreInitialized before calling Init, because IsCanToInit
        // requires it.
        if (IsCanToPreInit)
        {
            // A system-level disable wins over everything else: Init runs with tracking disabled,
            // and the saved answer and location are not checked.
            yield return StartCoroutine(_systemAdsSettingsService.GetSystemAdsSettings());
            switch (_systemAdsSettingsService.ParamSystemTrackingEnabled)
            {
                case TrackingEnabledStatuses.unknown:
                    break;
                case TrackingEnabledStatuses.enabled:
                    break;
                case TrackingEnabledStatuses.disabled:
                    _thisAppTrackingNoticeStatus = trackingStatuses.DisabledSystem;
                    _isPreInitCourutine = false;
                    _isPreInitialized = true;
                    Init(TrackingEnabledStatuses.disabled);
                    UpdateUI();
                    yield break;
            }

            // A saved enabled or disabled answer from an earlier session initializes straight
            // away, with no location lookup and no window.
            _paramUserAnswerTrackingEnabled = GetUserSavedAnswer();
            Debug.Log(Tag + " Recieving User Saved Answer...");
            switch (_paramUserAnswerTrackingEnabled)
            {
                case TrackingEnabledStatuses.unknown:
                    break;
                case TrackingEnabledStatuses.enabled:
                case TrackingEnabledStatuses.disabled:
                    _thisAppTrackingNoticeStatus = (_paramUserAnswerTrackingEnabled == TrackingEnabledStatuses.enabled)
                        ? trackingStatuses.Enabled
                        : trackingStatuses.Disabled;
                    _isPreInitCourutine = false;
                    _isPreInitialized = true;
                    Init(_paramUserAnswerTrackingEnabled);
                    UpdateUI();
                    yield break;
            }

            // Runs two location lookups in turn, and only then does IsInEU read the result.
            yield return StartCoroutine(_locationService.GetIpCountry(1, 3));
            yield return StartCoroutine(_locationService.GetIpCountry(2, 3));
            var isUserInEu = _locationService.IsInEU();
            // Outside the EU tracking is enabled without asking, and the notice marks it as
            // system-decided, which locks the button.
            if (!isUserInEu)
            {
                _thisAppTrackingNoticeStatus = trackingStatuses.EnabledSystem;
                _isPreInitialized = true;
                _isPreInitCourutine = false;

                Init(TrackingEnabledStatuses.enabled);
                UpdateUI();
                yield break;
            }

            // An EU user with no saved answer: pre-init is marked done but Init is held back.
            // FetchingUI unlocks the button so the user can open the window, and the next show
            // call also opens it through CheckStatusAndInitIfNeed.
            Debug.Log(Tag + " Need to get user answer via UI...");
            _isUserAnswerNeedToGet = true;
            _isPreInitialized = true;

            _isPreInitCourutine = false;
            _thisAppTrackingNoticeStatus = trackingStatuses.FetchingUI;
            UpdateUI();
            if (!_isUIintegrated)
                CheckStatusAndInitIfNeed(null);
            yield break;
        }

        // Reached when IsCanToPreInit was false, for example when the app is inactive. Clearing
        // the flag lets a later call try again.
        if (_isInitialized)
            Debug.LogWarning(Tag + " Already initialized!");
        else
            Debug.LogWarning(Tag + " Is not ready or no reason to initialize!");

        _isPreInitCourutine = false;
    }
    #endregion

    /// <summary>
    /// Does nothing unless IsCanToInit holds, so repeated calls after success are refused. Unknown
    /// maps to no consent, as disabled does. It records the status, logs it to Unity Analytics, and
    /// initializes the adapter once.
    /// </summary>
    void Init(TrackingEnabledStatuses status)
    {
        if (IsCanToInit)
        {
            _thisAppTrackingEnabled = status;
            var hasConsent = false;

            switch (status)
            {
                case TrackingEnabledStatuses.enabled:
                    hasConsent = true;
                    break;
                case TrackingEnabledStatuses.disabled:
                    hasConsent = false;
                    break;
                case TrackingEnabledStatuses.unknown:
                default:
                    hasConsent = false;
                    break;
            }
            Analytics.CustomEvent(Tag, new Dictionary<string, object>
            {
                { "TrackingEnabled", _thisAppTrackingEnabled }
            });

            // Clears the banner flag before the adapter starts, so ShowBanner can show a banner
            // afterwards.
            _isBannerShown = false;
            adAdapter.Init(hasConsent);
            _isInitialized = true;

            Debug.Log(Tag + " Initialized, hasConsent = " + hasConsent);

        }
        else
            Debug.LogWarning(Tag + (_isInitialized ? " Is already initialized" : " No oppotunity to init."));
    }

    /// <summary>
    /// A missing key, or any stored value other than the two known codes, gives unknown, which
    /// sends pre-init on to the location check.
    /// </summary>
    TrackingEnabledStatuses GetUserSavedAnswer()
    {
        var status = TrackingEnabledStatuses.unknown;
        if (PlayerPrefs.HasKey(MySource.TrackingKey))
        {
            var enabledCode = PlayerPrefs.GetInt(MySource.TrackingKey, -1);

            if (enabledCode == MySource.TrackingValueDisabled)
                status = TrackingEnabledStatuses.disabled;
            else if (enabledCode == MySource.TrackingValueEnabled)
                status = TrackingEnabledStatuses.enabled;
        }
        return status;
    }

    /// <summary>
    /// After initialization this reopens the window so the user can change the answer. Before it,
    /// the request goes through CheckStatusAndInitIfNeed, which opens the window only if the
    /// consent UI is pending.
    /// </summary>
    public void ButtounShowGDPRWindow()
    {
        if (_isUIintegrated && _isInitialized)
            GDPRWindowSetActive(true);
        else
            CheckStatusAndInitIfNeed(null);
    }



    /// <summary>
    /// The banner is hidden while the window is open. Example: banner shown, window opens, flag set
    /// and banner hidden; window closes, ShowBanner runs and the flag is cleared.
    /// </summary>
    void GDPRWindowSetActive(bool isActive)
    {
        if (isActive)
        {
            if (_isBannerShown)
                _isBannerNeedToShowAfterGDPRWindow = true;

            HideBanner();
        }
        else
        {
            if (_isBannerNeedToShowAfterGDPRWindow)
                ShowBanner();

            _isBannerNeedToShowAfterGDPRWindow = false;
        }

        GDPRWindow.SetActive(isActive);
    }
    /// <summary>
    /// Only one wait runs at a time. The flag set here is what IsCanToInit and
    /// _isUserAnswerUIcanToGet check to stay blocked while the window is open.
    /// </summary>
    IEnumerator UICourutine(AdsDelegate callback)
    {
        if (_isUserAnswerUIRecieving)
        {
            Debug.LogWarning(Tag + " already UI answer receiving...");
            yield break;
        }
        else
            _isUserAnswerUIRecieving = true;


        if (_isUIintegrated)
        {
            if (IsUserAnswerUICanRecieve)
                GDPRWindowSetActive(true);
            else
            {
                // Without the window nothing would answer, so the caller goes on and a later
                // request asks again.
                Debug.LogWarning(Tag + " cant receive UI answer now");
                _isUserAnswerUIRecieving = false;
                callback?.Invoke();
                yield break;
            }
        }
        else
        {
            // With no UI, the answer is recorded as disabled at once, so the wait loop below ends
            // immediately.
            Debug.LogWarning(Tag + " UI not integrated. User answer by default is FALSE");
            SetUserAnswerOnTracking(false);
        }

        // The loop polls every frame until SetUserAnswerOnTracking clears
        // _isUserAnswerUIRecieving.
        while (_isUserAnswerUIRecieving)
        {

            Debug.Log(Tag + " Recieving user answer on UI...");
            yield return null;
        }

        Debug.Log(Tag + " Stop waiting for the answer.");

        // Clearing the pending flag lets IsCanToInit pass, so Init runs with the user's answer.
        _isUserAnswerNeedToGet = false;
        Init(_paramUserAnswerTrackingEnabled);

        callback?.Invoke();
    }

    /// <summary>
    /// Called when the window answers. It records the answer, sets the notice, saves the answer and
    /// closes the window. Clearing _isUserAnswerUIRecieving ends UICourutine's wait loop.
    /// </summary>
    public void SetUserAnswerOnTracking(bool enabled)
    {

        _paramUserAnswerTrackingEnabled = enabled ? TrackingEnabledStatuses.enabled : TrackingEnabledStatuses.disabled;
        _thisAppTrackingNoticeStatus = _paramUserAnswerTrackingEnabled == TrackingEnabledStatuses.enabled
            ? trackingStatuses.Enabled
            : trackingStatuses.Disabled;
        // If the adapter was already initialized with the other value, Init will not run again, so
        // the notice asks for a restart. Example: Init ran with enabled and the user now picks
        // disabled, giving DisabledRestart.
        if (_thisAppTrackingEnabled != TrackingEnabledStatuses.unknown && _thisAppTrackingEnabled != _paramUserAnswerTrackingEnabled)
        {
            _thisAppTrackingNoticeStatus = _paramUserAnswerTrackingEnabled == TrackingEnabledStatuses.enabled
                ? trackingStatuses.EnabledRestart
                : trackingStatuses.DisabledRestart;
        }

        UpdateUI();


        if (_isUIintegrated)
        {
            GDPRWindowSetActive(false);

            // Persisted, so on the next launch pre-init takes the saved-answer branch and skips
            // both location and window.
            PlayerPrefs.SetInt(MySource.TrackingKey, enabled ? MySource.TrackingValueEnabled : MySource.TrackingValueDisabled);
            PlayerPrefs.Save();
        }

        _isUserAnswerUIRecieving = false;
        Analytics.CustomEvent(Tag, new Dictionary<string, object>
        {
            { "UIanswer", enabled }
        });

    }

    /// <summary>
    /// The counter increases on every call and is persisted; ads show only once it reaches
    /// CntInterstMinValue. For example, with a minimum of 3, the first two calls just invoke the
    /// callback. Before initialization no ad is shown on that call, and CheckStatusAndInitIfNeed
    /// takes over the callback.
    /// </summary>
    public void ShowInterstitial(AdsDelegate callback)
    {
        CntInterstitial++;
        if (CntInterstitial >= MySource.CntInterstMinValue)
        {
            if (_isInitialized)
            {
                if (MyApp.IsActiveForce && NeedToShowAds)
                    adAdapter.ShowInterstitial();

                callback?.Invoke();
            }
            else
                CheckStatusAndInitIfNeed(callback);

        }
        else
            callback?.Invoke();
    }
    /// <summary>
    /// Works only after Init. The flag stops a banner from being requested twice, and banners are
    /// suppressed when ads are off or the app is not forced active.
    /// </summary>
    public void ShowBanner()
    {
        if (_isInitialized)
        {
            if (MyApp.IsActiveForce && NeedToShowAds && !_isBannerShown)
            {
                adAdapter.ShowBanner();
                _isBannerShown = true;
            }
        }
        else
            Debug.LogWarning(Tag + " Befor show banner you should initiazize ADs by showing interstitial or rewarded video");
    }
    /// <summary>
    /// Calls the adapter only when a banner is marked shown, so this is cheap to call repeatedly,
    /// as OnEnable and TurnOffAdsInApp do.
    /// </summary>
    public void HideBanner()
    {
        if (_isBannerShown)
        {
            adAdapter.HideBanner();
            _isBannerShown = false;
        }
    }


    /// <summary>
    /// Unlike interstitials and banners, this does not check NeedToShowAds, so rewarded videos
    /// still play after ads are turned off; the callback runs whether or not the app is active.
    /// </summary>
    public void ShowRewardedVideo(AdsDelegate callback)
    {
        if (_isInitialized)
        {
            if (MyApp.IsActiveForce)
            {
                adAdapter.ShowRewardedVideo();
            }

            callback?.Invoke();
        }
        else
            CheckStatusAndInitIfNeed(callback);
    }
}
}
