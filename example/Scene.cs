// The engine's part of the start: builds in code the scene that the editor would have laid out,
// runs the frame loop and turns typed commands into the taps and device events a player causes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Selmezo.GameLayer;
using Selmezo.Main.App;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public class Scene
    {
        public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();
        private float _waitUntil;

        /// <summary>Builds the scene; fields are set while the objects are inactive, as Unity's loader does.</summary>
        public Scene()
        {
            var app = Make("MyApp", null);
            var myApp = app.AddComponent<MyApp>();
            Serialize(myApp, "_cameraLoading", Make("LoadingCamera", app).AddComponent<Camera>());
            Serialize(myApp, "_canvasLoading", Make("LoadingCanvas", app).AddComponent<Canvas>());
            Serialize(myApp, "_mainGamePrefab", Make("MainGame", null).AddComponent<MainGame>());

            var adsObject = Make("MyAds", null);
            var ads = adsObject.AddComponent<MyAds>();
            Serialize(ads, "adAdapter", adsObject.AddComponent<AdAdapterAdmob>());
            var privacyPanel = Make("PrivacyPanel", null);
            privacyPanel.AddComponent<UpdatePrivacyUI>();
            ads.TrackingStatusNotice = Make("TrackingStatusNotice", privacyPanel).AddComponent<TextMeshProUGUI>();
            ads.TrackingSettingsUIButton = Button("Privacy", privacyPanel, ads.ButtounShowGDPRWindow);
            ads.GDPRWindow = Make("GDPRWindow", null);
            Button("Accept", ads.GDPRWindow, () => ads.SetUserAnswerOnTracking(true));
            Button("Decline", ads.GDPRWindow, () => ads.SetUserAnswerOnTracking(false));

            var menu = Make("Menu", null);
            Button("MoreGames", menu, myApp.ShowMoreGames);
            Button("Rate", menu, myApp.ShowRate);
            Button("Policy", menu, myApp.ShowPolicy);
            Button("Share", menu, myApp.ShowAndroidShare);

            var settingsPanel = Make("SettingsPanel", null);
            var sound = Make("Sound", settingsPanel).AddComponent<ToggleSound>();
            sound.MyToggle = sound.gameObject.AddComponent<Toggle>();
            sound.MyToggle.onValueChanged.AddListener(sound.SwitchSound);
            sound.MyAudioSource = Make("SoundSource", null).AddComponent<AudioSource>();
            var music = Make("Music", settingsPanel).AddComponent<ToggleMusic>();
            music.MyToggle = music.gameObject.AddComponent<Toggle>();
            music.MyToggle.onValueChanged.AddListener(music.SwitchMusic);
            music.MyAudioSource = Make("MusicSource", null).AddComponent<AudioSource>();

            // MyAds comes before the panels, as UpdatePrivacyUI needs its Instance; the GDPR window
            // and the MainGame prefab stay inactive.
            foreach (var name in new[] { "MyApp", "MyAds", "PrivacyPanel", "Menu", "SoundSource", "MusicSource", "SettingsPanel" })
                Objects[name].SetActive(true);
        }

        /// <summary>Handles one command a frame, until quit or the end of input; paced, a frame takes its real time.</summary>
        public void Run(BlockingCollection<string> input, bool paced)
        {
            while (true)
            {
                if (Time.time >= _waitUntil)
                {
                    if (input.TryTake(out var line))
                    {
                        try
                        {
                            if (!Handle(line.Trim().Split(' ', 2)))
                                return;
                        }
                        catch (KeyNotFoundException)
                        {
                            Console.WriteLine("no such object: " + line);
                        }
                    }
                    else if (input.IsCompleted)
                        return;
                }

                EngineHost.Frame();
                if (paced)
                    Thread.Sleep(1000 / Math.Max(Application.targetFrameRate, 1));
                else
                    // Unpaced, the clock goes on only once work off the main thread is done.
                    while (EngineHost.IsWaiting)
                        Thread.Sleep(1);
            }
        }

        private bool Handle(string[] command)
        {
            var name = command.Length > 1 ? command[1] : "";
            switch (command[0])
            {
                case "tap":
                    var button = Objects[name].GetComponent<Button>();
                    if (button.interactable && button.gameObject.activeInHierarchy)
                        button.onClick.Invoke();
                    else
                        Console.WriteLine(name + " can't be tapped now");
                    break;
                case "toggle":
                    var toggle = Objects[name].GetComponent<Toggle>();
                    toggle.isOn = !toggle.isOn;
                    break;
                case "open":
                case "close":
                    Objects[name].SetActive(command[0] == "open");
                    break;
                case "interstitial":
                    MyAds.Instance.ShowInterstitial(Callback);
                    break;
                case "rewarded":
                    MyAds.Instance.ShowRewardedVideo(Callback);
                    break;
                case "banner":
                    MyAds.Instance.ShowBanner();
                    break;
                case "hidebanner":
                    MyAds.Instance.HideBanner();
                    break;
                case "pause":
                case "resume":
                    EngineHost.Pause(command[0] == "pause");
                    break;
                case "focus":
                case "unfocus":
                    EngineHost.Focus(command[0] == "focus");
                    break;
                case "wait":
                    _waitUntil = Time.time + float.Parse(name, CultureInfo.InvariantCulture);
                    break;
                case "screen":
                    foreach (var panel in new[] { "LoadingCanvas", "LoadingCamera", "GDPRWindow", "PrivacyPanel", "SettingsPanel" })
                        Console.WriteLine(panel + ": " + (Objects[panel].activeInHierarchy ? "open" : "closed"));
                    Console.WriteLine("TrackingStatusNotice: " + Objects["TrackingStatusNotice"].GetComponent<TextMeshProUGUI>().text);
                    Console.WriteLine("Privacy: " + (Objects["Privacy"].GetComponent<Button>().interactable ? "tappable" : "not tappable"));
                    foreach (var toggleName in new[] { "Sound", "Music" })
                        Console.WriteLine(toggleName + ": " + (Objects[toggleName].GetComponent<Toggle>().isOn ? "on" : "off"));
                    break;
                case "quit":
                    return false;
                case "":
                    break;
                default:
                    Console.WriteLine("unknown command: " + string.Join(" ", command));
                    break;
            }

            return true;
        }

        private static void Callback() => Console.WriteLine("callback");

        private GameObject Make(string name, GameObject parent)
        {
            var gameObject = new GameObject(name);
            if (parent == null)
                gameObject.SetActive(false);
            else
                gameObject.transform.parent = parent.transform;
            return Objects[name] = gameObject;
        }

        private Button Button(string name, GameObject parent, UnityAction onClick)
        {
            var button = Make(name, parent).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        private static void Serialize(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
