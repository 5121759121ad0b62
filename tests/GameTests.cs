/*
 * These tests drive the example scene with text commands passed to Scene.Run and check the lines
 * it prints to the console. A GeoIp stub server is started once for the class and reads a
 * temp-file table of address-to-country lines. The constructor points WebRequest's default proxy
 * at that server, so country lookups are answered from the table. Each test starts from a reset
 * environment variable, table, PlayerPrefs and console capture. Play returns only the output that
 * is new since its last call. Rebuild swaps in a fresh Scene without clearing PlayerPrefs, so
 * tests can check what was persisted.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Example;
using GoogleMobileAds.Api;
using Selmezo.Main.App;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in is global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's scene; the country lookups reach stubs/GeoIp as their proxy.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// The table file is shared by every test: the constructor resets it to a US entry, and tests
    /// overwrite it to pick a country or, with an empty string, to make the lookup fail.
    /// </summary>
    private static readonly string Table = Path.GetTempFileName();
    /// <summary>
    /// Static, so one server serves the whole class; its LocalEndpoint gives the address that the
    /// proxy URLs below are built from.
    /// </summary>
    private static readonly TcpListener GeoIpServer = GeoIp.Program.Start(0, Table);
    /// <summary>
    /// All console output goes here and keeps growing across Play calls, which is why _read tracks
    /// how much has already been returned.
    /// </summary>
    private readonly StringWriter _output = new StringWriter();
    private int _read;
    private Scene _scene;

    public GameTests()
    {
        // Reset on every test because the silent-service test replaces the default proxy with a
        // listener that never answers.
        WebRequest.DefaultWebProxy = new WebProxy("http://" + GeoIpServer.LocalEndpoint);
        // Setting null removes the variable, so the theory row that sets it to "1" cannot leak
        // into later tests.
        Environment.SetEnvironmentVariable("LIMIT_AD_TRACKING", null);
        File.WriteAllText(Table, "127.0.0.1 US");
        // Cleared so saved consent answers, interstitial counters, rating and toggle states from
        // one test don't change the next.
        PlayerPrefs.DeleteAll();
        Console.SetOut(_output);
        _scene = new Scene();
    }

    public void Dispose() => EngineHost.Unload();

    /// <summary>Runs the commands without waiting in real time; returns what was printed since the last call.</summary>
    private string Play(params string[] commands)
    {
        // CompleteAdding is called before Run, so a consumer that takes items until completion
        // ends after the last command instead of waiting for more.
        var input = new BlockingCollection<string>();
        foreach (var command in commands)
            input.Add(command);
        input.CompleteAdding();
        _scene.Run(input, paced: false);
        var text = _output.ToString();
        // Example: if 120 characters were returned before and the writer now holds 200, characters
        // 120 to 199 are returned and _read becomes 200.
        var printed = text.Substring(_read);
        _read = text.Length;
        return printed;
    }

    private void Rebuild()
    {
        EngineHost.Unload();
        _scene = new Scene();
    }

    [Fact]
    public void StartCountsLaunchesStartsTheGameAndHidesTheLoadingScreen()
    {
        // Both launches share this prefs file, so the second process reads the count the first one
        // saved and prints cnt=2.
        var prefs = Path.GetTempFileName();

        string Start()
        {
            // Runs the scene's assembly as its own process so that real startup and quit happen;
            // stdin is closed after two commands so the run can end.
            var info = new ProcessStartInfo("dotnet", typeof(Scene).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
            info.Environment["PLAYERPREFS_FILE"] = prefs;
            // The child process gets its proxy through the http_proxy variable, because
            // DefaultWebProxy set in this process does not carry over.
            info.Environment["http_proxy"] = "http://" + GeoIpServer.LocalEndpoint;
            using var process = Process.Start(info);
            process.StandardInput.Write("wait 2\nscreen\n");
            process.StandardInput.Close();
            // ReadToEnd returns only when the child closes its output, so the quit message is
            // already captured.
            return process.StandardOutput.ReadToEnd();
        }

        var first = Start();
        Assert.Contains("Launch cnt=1;", first);
        Assert.Contains("Instantiate from prefab MainGame", first);
        Assert.Contains("{Selmezo.GameLayer.MainGame} StartGame", first);
        Assert.Contains("LoadingCanvas: closed\nLoadingCamera: closed", first);
        Assert.Contains("OnApplicationQuit", first);
        Assert.Contains("Launch cnt=2;", Start());
    }

    [Fact]
    public void MenuOpensStorePagesAndPolicyAndRatingIsKept()
    {
        Assert.Contains($"[url] {MySource.StoreLink}\n[url] {MySource.ApplicationLink}\n[url] {MySource.PolicyLink}\n",
            Play("wait 1", "tap MoreGames", "tap Rate", "tap Policy"));
        Rebuild();
        // Checked after Rebuild, so the flag must come from persisted prefs rather than from the
        // old scene.
        Assert.True(MyApp.IsRated);
    }

    [Fact]
    public void ShareStartsAChooserWithTheLocalizedTexts()
    {
        Assert.Contains("[share] action=ACTION_SEND type=text/* subject=Try this puzzle game text=I am solving puzzles in this game. Join me! \n"
                        + MySource.ApplicationLink + " chooser=", Play("wait 1", "tap Share"));
    }

    [Theory]
    [InlineData("1", "127.0.0.1 DE", "off", false)]
    [InlineData(null, "127.0.0.1 US", "on", true)]
    [InlineData(null, "", "on", true)]
    public void WithoutAskingTheDeviceSettingOrTheCountryDecides(string limitAdTracking, string table, string ads, bool consent)
    {
        // Rows: limited tracking with DE gives no consent; a US entry gives consent; an empty
        // table makes lookup 1 fail, yet consent is still true.
        Environment.SetEnvironmentVariable("LIMIT_AD_TRACKING", limitAdTracking);
        File.WriteAllText(Table, table);
        var output = Play("wait 4", "screen");
        Assert.Contains("Initialized, hasConsent = " + consent, output);
        Assert.Contains($"TrackingStatusNotice: Personalized ads are {ads}. Change it in the device settings\nPrivacy: not tappable", output);
        // The error marker must appear exactly when the table is empty.
        Assert.Equal(table == "", output.Contains("CountryError1=*ErrorCountryXX*"));
    }

    [Theory]
    [InlineData("DE", "Accept", true, "on", "")]
    [InlineData("GR", "Decline", false, "off", "npa=1")]
    public void InTheEuThePlayerIsAskedAndTheAnswerIsSaved(string country, string answer, bool consent, string ads, string extras)
    {
        // DE and GR are both EU entries, so the Privacy button becomes tappable and the answer
        // decides consent.
        File.WriteAllText(Table, "127.0.0.1 " + country);
        Assert.Contains("Privacy: tappable", Play("wait 3", "screen"));
        Assert.Contains("GDPRWindow: open", Play("tap Privacy", "screen"));
        var output = Play("tap " + answer, "banner", "screen");
        Assert.Contains("Initialized, hasConsent = " + consent, output);
        // Only the declined row adds npa=1 to the banner request.
        Assert.Contains("[ads] banner shown: YOUR_ADMOB_BANNER_ID " + extras + "\n", output);
        Assert.Contains($"GDPRWindow: closed\nPrivacyPanel: open\nSettingsPanel: open\nTrackingStatusNotice: Personalized ads are {ads}\n", output);
        // The answer is saved under TrackingKey as the enabled or disabled value.
        Assert.Equal(consent ? MySource.TrackingValueEnabled : MySource.TrackingValueDisabled, PlayerPrefs.GetInt(MySource.TrackingKey));
    }

    [Fact]
    public void AConsentRequestWhileTheAppIsInactiveGoesOnAndAsksAgainLater()
    {
        File.WriteAllText(Table, "127.0.0.1 DE");
        // With the counter at 4, the next interstitial call is the counted fifth one that would
        // show an ad.
        PlayerPrefs.SetInt(MySource.CntInterst, 4);
        Assert.Contains("callback", Play("wait 3", "close MyApp", "interstitial", "open MyApp"));
        Assert.Contains("GDPRWindow: open", Play("interstitial", "screen"));
    }

    [Fact]
    public void FramesGoOnWhileACountryServiceDoesNotAnswer()
    {
        // This listener accepts connections but never replies, so the lookup hangs while paced
        // frames must still advance.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        WebRequest.DefaultWebProxy = new WebProxy("http://" + silent.LocalEndpoint);
        var input = new BlockingCollection<string> { "wait 3" };
        input.CompleteAdding();
        var watch = Stopwatch.StartNew();
        _scene.Run(input, paced: true);
        // Ten seconds is far above the three waited seconds, so a stall on the hung lookup fails
        // the test.
        Assert.InRange(watch.Elapsed.TotalSeconds, 0, 10);
        Assert.Contains("Connecting to location service", _output.ToString());
        silent.Stop();
    }

    [Fact]
    public void ASavedAnswerInitsAtOnceAndAChangedOneAsksForARestart()
    {
        File.WriteAllText(Table, "127.0.0.1 DE");
        // A saved answer lets the scene initialise at once, without contacting the location
        // service.
        PlayerPrefs.SetInt(MySource.TrackingKey, MySource.TrackingValueEnabled);
        var output = Play("wait 2", "screen");
        Assert.Contains("Initialized, hasConsent = True", output);
        Assert.DoesNotContain("Connecting to location service", output);
        Assert.Contains("GDPRWindow: closed", output);
        Assert.Contains("TrackingStatusNotice: Personalized ads are off. Restart the game to apply the change",
            Play("tap Privacy", "tap Decline", "screen"));
    }

    [Fact]
    public void OpeningThePrivacyPanelRefreshesIt()
    {
        Play("wait 3", "close PrivacyPanel");
        // Blanking the text shows that reopening the panel writes it again.
        _scene.Objects["TrackingStatusNotice"].GetComponent<TextMeshProUGUI>().text = null;
        Assert.Contains("TrackingStatusNotice: Personalized ads are on.", Play("open PrivacyPanel", "screen"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void EachCountryServiceIsUnderstood(int serviceNumber)
    {
        File.WriteAllText(Table, "127.0.0.1 DE");
        Play("wait 1");
        var service = new LocationService();
        // Calls each numbered service directly on the MyAds coroutine host, with DE served by the
        // table.
        MyAds.Instance.StartCoroutine(service.GetIpCountry(serviceNumber, 1));
        Assert.Contains($"Country{serviceNumber}=DE, CountryError{serviceNumber}=*NoError*", Play("wait 2"));
        Assert.True(service.IsInEU());
    }

    [Fact]
    public void EveryFifthInterstitialIsShownButNotWhilePaused()
    {
        var output = Play("wait 3", "interstitial", "interstitial", "interstitial", "interstitial");
        // Splitting on "callback" gives one more part than there are occurrences, so four calls
        // leave four callbacks and no ad.
        Assert.Equal(4, output.Split("callback").Length - 1);
        Assert.DoesNotContain("[ads] InterstitialAd", output);
        output = Play("interstitial");
        Assert.Contains("[ads] InterstitialAd shown: YOUR_ADMOB_INTERSTITIAL_ID \ncallback\n", output);
        Assert.Equal(5, PlayerPrefs.GetInt(MySource.CntInterst));
        // While paused the callback still fires, but no interstitial is shown.
        output = Play("pause", "interstitial", "resume");
        Assert.Contains("callback", output);
        Assert.DoesNotContain("[ads] InterstitialAd", output);
    }

    [Fact]
    public void TheBannerIsHiddenWhileTheGdprWindowIsOpen()
    {
        PlayerPrefs.SetInt(MySource.TrackingKey, MySource.TrackingValueEnabled);
        Assert.Contains("[ads] banner shown", Play("wait 2", "banner"));
        Assert.Contains("[ads] banner hidden", Play("tap Privacy"));
        Assert.Contains("[ads] banner shown", Play("tap Accept"));
        Assert.Contains("[ads] banner hidden", Play("hidebanner"));
    }

    [Fact]
    public void ARewardedVideoIsAskedOfTheAdapter()
    {
        Play("wait 3");
        // The ad is loaded on the adapter singleton before the rewarded command asks for it.
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), "rewarded-unit");
        Assert.Contains("[ads] RewardBasedVideoAd shown: rewarded-unit \ncallback\n", Play("rewarded"));
    }

    [Fact]
    public void TurningAdsOffHidesTheBannerAndStopsInterstitialsForGood()
    {
        Play("wait 3", "banner");
        // Called directly rather than through a scene command.
        MyAds.Instance.TurnOffAdsInApp();
        var output = Play("interstitial", "interstitial", "interstitial", "interstitial", "interstitial");
        Assert.Contains("[ads] banner hidden", output);
        Assert.DoesNotContain("[ads] InterstitialAd", output);
        Rebuild();
        // Read after Rebuild, so turning ads off must have been persisted.
        Assert.False(MyAds.Instance.NeedToShowAds);
    }

    [Theory]
    [InlineData("Sound", "Music")]
    [InlineData("Music", "Sound")]
    public void ATurnedOffToggleMutesOnlyItsSourceAndStaysOff(string name, string other)
    {
        // Each row turns off one toggle and checks that only its own source is muted.
        Play("wait 1", "toggle " + name);
        Assert.True(Source(name).mute);
        Assert.False(Source(other).mute);
        Rebuild();
        // The fresh scene still shows the toggle off and its source muted, so the state came from
        // prefs.
        Assert.Contains(name + ": off", Play("wait 1", "screen"));
        Assert.True(Source(name).mute);
    }

    /// <summary>
    /// Finds the scene object named after the toggle with "Source" appended.
    /// </summary>
    private AudioSource Source(string name) => _scene.Objects[name + "Source"].GetComponent<AudioSource>();
}
