/*
 * Drives the settings menu: it keeps grid and sound choices in PlayerPrefs, matches each on/off
 * button pair to them on enable, and forwards the rate and like buttons. Each LateUpdate reads the
 * grid's zoom state. When zoom suits the grid it shows the visualization button. Otherwise it
 * collapses an extended panel and hides that button. It also installs a back-key quit-confirmation
 * handler, which removes itself after a press and is reinstalled two seconds later.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
	public GameObject panel;

	public GameObject Btn_Grid_On;
	public GameObject Btn_Grid_Off;

	public GameObject Btn_Sound_On;
	public GameObject Btn_Sound_Off;


	public GameObject VisualizationButton;

	bool isSettingsExtended;

	#region Static Elements
	const string GridUserKey = "GridUserKey";
	const string SoundUserKey = "SoundUserKey";
	const string ExitConfirmationMessage = "PRESS BACK ONE MORE TIME TO QUIT";

	/// <summary>
	/// Stored inverted, so 0 means on; with no saved value the default 1 reads as off, so the grid
	/// starts disabled.
	/// </summary>
	public static bool UserTurnedOnGrid
	{
		get
		{
			return PlayerPrefs.GetInt(GridUserKey, 1) == 0;
		}
		set
		{
			PlayerPrefs.SetInt(GridUserKey, value ? 0 : 1);
		}
	}

	/// <summary>
	/// Uses the same inverted encoding, but the default 0 reads as on, so sound starts enabled.
	/// </summary>
	public static bool UserTurnedOnSound
	{
		get
		{
			return PlayerPrefs.GetInt(SoundUserKey, 0) == 0;
		}
		set
		{
			PlayerPrefs.SetInt(SoundUserKey, value ? 0 : 1);
		}
	}
	#endregion

	#region Setup Functions
	void OnEnable()
	{
		// Each On button shows only while its setting is off, and each Off button only while it is
		// on.
		Btn_Grid_On.SetActive(!UserTurnedOnGrid);
		Btn_Grid_Off.SetActive(UserTurnedOnGrid);

		Btn_Sound_On.SetActive(!UserTurnedOnSound);
		Btn_Sound_Off.SetActive(UserTurnedOnSound);
		SetQuitConfirmation();
	}

	void LateUpdate()
	{
		if (Grid.Instance == null)
		{
			return;
		}
		if (Grid.Instance.isZoomSuitableForGrid)
		{
			ShowVisualization();
		}
		else
		{
			if (isSettingsExtended)
			{
				TogglePanelSettings();
			}
			HideVisualization();
		}
	}

	/// <summary>
	/// Shows the exit message, then clears this handler and reinstalls it two seconds later, so a
	/// second back press in that window does not reach this method.
	/// </summary>
	void OnQuitConfirmation()
	{
		Toast.DisplayToastImmediate(ExitConfirmationMessage, Toast.ToastTypes.Info);

		AndroidBackKeyHandler.Instance.SetQuitConfirmationHandler(null);
		// Invoke finds the method by name, so renaming SetQuitConfirmation stops the handler from
		// being reinstalled.
		Invoke("SetQuitConfirmation", 2f);
	}
	
	void SetQuitConfirmation()
	{
		AndroidBackKeyHandler.Instance.SetQuitConfirmationHandler(OnQuitConfirmation);
	}
	#endregion

	#region Settings Button Functions
	public void EnableGrid()
	{
		DebugLogger.LogDebug("EnableGrid", this);

		UserTurnedOnGrid = true;
	}
	public void DisableGrid()
	{
		DebugLogger.LogDebug("DisableGrid");

		UserTurnedOnGrid = false;
	}
	public void EnableSound()
	{
		DebugLogger.LogDebug("EnableSound", this);
		UserTurnedOnSound = true;
	}
	public void DisableSound()
	{
		DebugLogger.LogDebug("DisableSound", this);
		UserTurnedOnSound = false;
	}
	public void RateUs()
	{
		DebugLogger.LogDebug("RateUs", this);
		
		RateMyApp.CallRateMyApp();
		
		HeyZapAdManager.OpenMediationTest();
	}
	public void FacebookLike()
	{
		DebugLogger.LogDebug("FacebookLike", this);

		if (checkPackageAppIsPresent("com.facebook.katana"))
		{
			//Call FB App
			Application.OpenURL("fb://page/000000000000000");
		}
		else
		{
			//Open FB page
			Application.OpenURL("http://www.facebook.com/examplegamestudio");
		}
	}
	/// <summary>
	/// Asks the current Android activity's package manager for all installed packages through JNI
	/// and scans them one by one for an exact name match; returns false when none matches.
	/// </summary>
	static bool checkPackageAppIsPresent(string package)
	{
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);

		int packageCount = appList.Call<int>("size");

		//loop over all installed apps, returns false if the package is not installed
		for (int i = 0; i < packageCount; i++)
		{
			AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
			string packageName = appInfo.Get<string>("packageName");

			// check the package name is equals to the package
			if (packageName.CompareTo(package) == 0)
			{
				return true;
			}

		}
		return false;
	}

	#region Optimisation
	public void TogglePanelSettings()
	{
		DebugLogger.LogDebug("Toggle Panel Settings", this);

		if (panel == null)
		{
			return;
		}
		
		// While the cross-promotion is shown, the panel may only be collapsed, never extended.
		if (TelbetorAds.isCrossPromotionShown && !isSettingsExtended)
		{
			return;
		}


		if (isSettingsExtended)
		{
			GetComponent<Animator>().Play("DefractSettings");
		}
		else
		{
			GetComponent<Animator>().Play("ExtendSettings");
		}
		
		// The flag is read before it flips, so extending activates the panel and collapsing
		// deactivates it.
		panel.SetActive(!isSettingsExtended);
		isSettingsExtended = !isSettingsExtended;
	}

	public void ToggleVisualization()
	{
		HUD.Instance.isVisualizationModeActive = !HUD.Instance.isVisualizationModeActive;
	}
	
	/// <summary>
	/// LateUpdate calls Hide and Show every frame, so this flag makes each animation replay only on
	/// a real change.
	/// </summary>
	bool isVisualizationButtonVisible = true;
	public void HideVisualization()
	{
		if (!isVisualizationButtonVisible)
		{
			return;
		}
		
		isVisualizationButtonVisible = false;
		VisualizationButton.GetComponent<Animator>().Play("VisualizationButtonHide");
	}

	public void ShowVisualization()
	{
		if (isVisualizationButtonVisible)
		{
			return;
		}
		
		isVisualizationButtonVisible = true;
		VisualizationButton.GetComponent<Animator>().Play("VisualizationButton");
	}
	#endregion
	#endregion
}
