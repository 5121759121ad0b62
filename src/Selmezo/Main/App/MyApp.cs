/*
 * Bootstraps the app as a singleton. Awake counts the launch in PlayerPrefs, shows the loading
 * canvas and camera, and sets frame-rate, sleep and logging options. Start runs a coroutine that
 * finds or instantiates the MainGame, starts it, and then hides the loading screen. Lifecycle
 * callbacks keep status flags, which the static IsActive and IsActiveForce expose to other
 * classes.
 */
namespace Selmezo.Main.App
{
	using I2.Loc;
	using System.Collections;
	using System.Collections.Generic;
	using Selmezo.GameLayer;
	using UnityEngine;

	public class MyApp : Singleton<MyApp>
	{
		/// <summary>
		/// typeof concatenation gives the full type name, so Tag reads "{Selmezo.Main.App.MyApp}".
		/// </summary>
		private static readonly string Tag = "{" + typeof(MyApp) + "}";
		[SerializeField] private Camera _cameraLoading;
		[SerializeField] private Canvas _canvasLoading;
		[SerializeField] private MainGame _mainGamePrefab;

		private MyApp()
		{
		}

		public bool IsStarted { get; private set; }
		public bool IsEnabled { get; private set; }
		public bool IsPaused { get; private set; }
		public bool IsOnFocus { get; private set; }
		public bool IsDestroying { get; private set; }
		public bool IsApplicationQuitting { get; private set; }

		/// <summary>
		/// This is stricter than IsActive because it also needs focus and no pause. IsActive is
		/// evaluated first, so a null Instance is logged and short-circuits to false.
		/// </summary>
		public static bool IsActiveForce => IsActive && Instance != null && Instance.IsOnFocus && !Instance.IsPaused;

		public static bool IsActive
		{
			get
			{
				if (Instance == null)
					Debug.LogError(Tag + " Warning: instance is null!");

				return Instance != null && Instance.IsStarted && Instance.IsEnabled && !Instance.IsDestroying && !Instance.IsApplicationQuitting;
			}
		}

		#region Instance

		/// <summary>
		/// Returns true only for the registered singleton. Awake, OnEnable and Start use it so that
		/// a second MyApp does not change the shared flags. OnDisable, OnDestroy and the
		/// application callbacks set their flags without this check.
		/// </summary>
		private bool CheckInstance()
		{
			if (Instance == this) return true;

			if (Instance == null)
				Debug.LogWarning(Tag + " Instance == null.");
			else if (Instance != null && Instance != this)
				Debug.LogError(Tag + " several instances");

			return false;
		}

		#endregion

		public override string ToString()
		{
			string s = "...";

			s += "\nIsStarted=" + IsStarted;
			s += "\nIsEnabled=" + IsEnabled;
			s += "\nIsPaused=" + IsPaused;
			s += "\nIsOnFocus=" + IsOnFocus;
			s += "\nIsDestroying=" + IsDestroying;
			s += "\nIsApplicationQuitting=" + IsApplicationQuitting;

			return s;
		}

		#region LaunchCount

		private static bool _isLaunchCounted;
		private static int _appLaunchCnt;

		internal static int AppLaunchCnt
		{
			get
			{

				// This is a fallback for a read that runs before this Awake has called
				// CountLaunch. Counting here keeps the number right, and the guard in CountLaunch
				// stops a second increment.
				if (!_isLaunchCounted)
				{
					Debug.LogWarning(Tag + " IsFirstLaunch=need to count. Please check script execution order.");
					CountLaunch();
				}

				return _appLaunchCnt;
			}
		}

		/// <summary>
		/// True only when the stored counter was missing or 0 before this session's increment.
		/// </summary>
		internal static bool IsFirstLaunch => AppLaunchCnt == 1;

		#endregion

		#region Rate

		internal static bool IsRated => PlayerPrefs.HasKey(MySource.RatedKey);

		#endregion

		#region init

		private void Awake()
		{
			Debug.Log(Tag + " Awake ==========================================================================");

			if (CheckInstance())
			{
				IsStarted = false;
				IsEnabled = false;
				IsDestroying = false;
				IsApplicationQuitting = false;
				IsPaused = false;
				IsOnFocus = true;
			}

			// AwakeSetup runs even when CheckInstance fails. A duplicate reapplies the global
			// settings, but its launch count is a no-op after the first.
			AwakeSetup();
		}

		private void OnEnable()
		{
			Debug.Log(Tag + " OnEnable");

			if (CheckInstance())
				IsEnabled = true;
		}

		private void OnApplicationFocus(bool focusStatus)
		{
			Debug.Log(Tag + " OnApplicationFocus:" + focusStatus);
			IsOnFocus = focusStatus;
		}

		private void OnApplicationPause(bool isPause)
		{
			Debug.Log(Tag + " OnApplicationPause:" + isPause);
			IsPaused = isPause;
		}

		private void Start()
		{
			Debug.Log(Tag + " Start ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");

			if (CheckInstance())
			{
				IsStarted = true;
				StartCoroutine(InitAfterStart());
			}

		}

		private void OnApplicationQuit()
		{
			Debug.Log(Tag + " OnApplicationQuit");
			IsApplicationQuitting = true;
		}

		private void OnDisable()
		{
			Debug.Log(Tag + " OnDisable");
			IsEnabled = false;
		}

		private void OnDestroy()
		{
			Debug.Log(Tag + " OnDestroy");
			IsDestroying = true;
		}

		private void AwakeSetup()
		{
			CountLaunch();

			if (_canvasLoading != null)
				_canvasLoading.gameObject.SetActive(true);

			if (_cameraLoading != null)
				_cameraLoading.gameObject.SetActive(true);

			Application.runInBackground = false;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			QualitySettings.vSyncCount = 0;
			// vSyncCount is 0 so that the 30 fps target takes effect, because Unity ignores
			// targetFrameRate while vSync is on.
			Application.targetFrameRate = 30;
			// After this line, Debug.Log output is switched off in non-debug builds.
			Debug.unityLogger.logEnabled = Debug.isDebugBuild;
		}

		private static void CountLaunch()
		{
			if (_isLaunchCounted)
				return;

			// The flag is set first so that the AppLaunchCnt getter used below returns the field
			// instead of calling CountLaunch again.
			_isLaunchCounted = true;
			// For example, a stored 4 becomes 5 and is saved at once. A missing key reads as 0, so
			// the first launch stores 1.
			_appLaunchCnt = PlayerPrefs.GetInt(MySource.AppLaunchCounterKey, 0);
			_appLaunchCnt++;
			PlayerPrefs.SetInt(MySource.AppLaunchCounterKey, AppLaunchCnt);
			PlayerPrefs.Save();
			Debug.Log(Tag + " Launch cnt=" + _appLaunchCnt + "; IsFirstLaunch=" + IsFirstLaunch);
		}

		private IEnumerator InitAfterStart()
		{
			Debug.Log(Tag + ": InitAfterStart. Status: " + ToString());
			// Each yield waits one frame, so finding the game, instantiating it, starting it and
			// hiding the loading screen happen on separate frames.
			yield return null;
			yield return null;

			// A MainGame already in the scene wins. The prefab is instantiated as a child of this
			// object only when none is found.
			var mainGame = FindObjectOfType<MainGame>();
			yield return null;
			yield return null;

			if (mainGame != null)
				Debug.Log(Tag + ". MainGame already instantiated in gameobject " + mainGame.name);
			else if (_mainGamePrefab != null)
			{
				mainGame = Instantiate(_mainGamePrefab, transform);
				Debug.Log(Tag + ": no MainGame in the current scene. Instantiate from prefab " + _mainGamePrefab.name);
			}

			yield return null;
			yield return null;

			// Counts only if AwakeSetup has not, so the launch count exists before MainGame
			// starts.
			CountLaunch();

			if (mainGame != null)
			{
				mainGame.StartGame();
			}

			yield return null;
			yield return null;
			yield return null;

			// The loading screen is hidden even when there is neither a MainGame nor a prefab.
			if (_canvasLoading != null)
				_canvasLoading.gameObject.SetActive(false);

			if (_cameraLoading != null)
				_cameraLoading.gameObject.SetActive(false);
		}

		#endregion

		#region actions

		public void ShowMoreGames()
		{
			Application.OpenURL(MySource.StoreLink);
		}

		public void ShowRate()
		{
			Application.OpenURL(MySource.ApplicationLink);
			// The rated flag is saved as soon as the link opens, so IsRated becomes true whether
			// or not the user actually rates.
			PlayerPrefs.SetInt(MySource.RatedKey, MySource.RatedValue);
			PlayerPrefs.Save();
		}

		public void ShowPolicy()
		{
			Application.OpenURL(MySource.PolicyLink);
		}

		public void ShowAndroidShare()
		{
			// The body is the localized description, then a space and a newline, then the store
			// link. The subject is the localized title.
			ShareAndroidMy(ScriptLocalization._share__Description +" \n" +MySource.ApplicationLink, ScriptLocalization._share__Title);
			
		}

		void ShareAndroidMy(string body, string subject)
		{
			using (var intentClass = new AndroidJavaClass("android.content.Intent"))
			using (var intentObject = new AndroidJavaObject("android.content.Intent"))
			{
				using (intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"))) { }
				using (intentObject.Call<AndroidJavaObject>("setType", "text/*")) { }
				using (intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject)) { }
				using (intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body)) { }

				using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using (var currentActivityObject = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					var shouldChoose = true;
					var dialogTitle = "Select sharing app";
					if (shouldChoose)
					{
						using (var jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, dialogTitle))
							currentActivityObject.Call("startActivity", jChooser);
					}
					else
					{
						currentActivityObject.Call("startActivity", intentObject);
					}
				}
			}
		}

        #endregion

    }
}
