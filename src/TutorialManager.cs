/*
 * Runs a four-step onboarding the first time the manager is ever enabled. At startup a persistent
 * manager object is created unless onboarding is already done. When not blocked, each LateUpdate
 * either watches the current tip or shows the next one through TipsHandler, subscribing a
 * completion handler to the palette, camera touches or a HUD button. A handler marks its step
 * complete and unsubscribes. LateUpdate then hides the tip, increments the saved count and starts
 * a one-second pause, and after step four it destroys the manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

	static TutorialManager Instance = null;

	const string TutorialManager_Key = "TutorialManager_Key";
	const string TutorialManagerFirstLaunch_Key = "TutorialManagerFirstLaunch_Key";
	const int TotalNoOfTutorails = 4;

	public static int TutorialsCompleted
	{
		get
		{
			return PlayerPrefs.GetInt(TutorialManager_Key, 0);
		}
		set
		{
			PlayerPrefs.SetInt(TutorialManager_Key, value);
		}
	}

	static int TutorialsFirstLaunch
	{
		get
		{
			return PlayerPrefs.GetInt(TutorialManagerFirstLaunch_Key, 0);
		}
		set
		{
			PlayerPrefs.SetInt(TutorialManagerFirstLaunch_Key, value);
		}
	}

	public static bool isOnBoardingCompleted
	{
		get
		{
			return TutorialsCompleted >= TotalNoOfTutorails;
		}
	}

	/// <summary>
	/// Example: with two steps completed, step 1 counts as done unless the manager is blocked. Once
	/// all four are done, every step counts.
	/// </summary>
	public static bool isTutorialCompleted(int tutorialNB)
	{
		return isOnBoardingCompleted || (TutorialsCompleted >= tutorialNB && !isTutorialBusy);
	}

	static bool isTutorialBusy
	{
		get
		{
			return Instance ? Instance.isBlocked : false;
		}
	}

	[RuntimeInitializeOnLoadMethod]
	static void StartTutorialManager()
	{
		if (Instance == null && !isOnBoardingCompleted)
		{
			GameObject TutorialManagerGO = new GameObject("TutorialManager");
			Instance = TutorialManagerGO.AddComponent<TutorialManager>();
			DontDestroyOnLoad(Instance.gameObject);
		}
	}

	public static void DestroyTutorialManager()
	{
		if (Instance && Instance.gameObject)
		{
			DestroyObject(Instance.gameObject);
		}

		Instance = null;
	}

	#region Setup Functions
	void OnEnable()
	{
		// On every enable after the first, the count is set to five, past the total, so onboarding
		// counts as complete and the manager destroys itself below.
		if (TutorialsFirstLaunch != 0)
		{
			TutorialsCompleted = TotalNoOfTutorails + 1;
		}
		TutorialsFirstLaunch = 1;

		isCurrentTutorialCompleted = false;
		isTutorialHiddenForVisualization = false;
		isTutorialShown = false;

		// The first tip waits this one second plus DelayforNextTip, so it appears about two
		// seconds after enabling.
		TutorialBlockStartTime = System.DateTime.Now.AddSeconds(DelayforInitialTip);

		if (isOnBoardingCompleted)
		{
			DestroyTutorialManager();
			return;
		}
	}

	System.DateTime PanTimerStartTime = System.DateTime.MinValue;
	const float DelayForPanTip = 30;
	const int DelayforNextTip = 1;
	const int MinDelayForSkipTimer = 30;
	const int MinDelayForPanTimer = 30;

	#region Actions Functions
	public const string tipSelectColor = "Select a color and\nscroll to see more colors";
	public const string tipCrosshair = "Move the screen to choose\na pixel in the canvas";
	public const string tipTapToPaint = "Tap here to color the pixel\nand draw with your friends";
	public const string tipSkipTimer = "Wait 3 mins for your next pixel or\nwatch an ad to skip the wait";

	const float DelayforInitialTip = 1;
	
	void OnColorSelected()
	{
		if (HUD.Instance.isHUDInTransition)
		{
			return;
		}

		DebugLogger.LogDebug("OnColor Selected", this);
		isCurrentTutorialCompleted = true;
		// Each handler unsubscribes once it completes, so it fires only once, and each ignores
		// events while the HUD is in transition.
		Palette.onColorSelected_Listener -= OnColorSelected;
	}

	void OnTouchesEnded()
	{
		if (HUD.Instance.isHUDInTransition)
		{
			return;
		}

		// A lifted touch completes the pan step only after the 30-second MinDelayForPanTimer that
		// was set when the tip appeared.
		if (!canDisablePanTimer)
		{
			return;
		}

		DebugLogger.LogDebug("On Crosshairmovement", this);
		isCurrentTutorialCompleted = true;
		CameraController.OnTouchLifted_Listener -= OnTouchesEnded;
	}

	System.DateTime SkipTimerStartTime = System.DateTime.MinValue;

	void OnConfirmSelected()
	{
		if (HUD.Instance.isHUDInTransition)
		{
			return;
		}

		DebugLogger.LogDebug("On Confirm Selected", this);
		isCurrentTutorialCompleted = true;
		HUD.Instance.confirmButton.onClick.RemoveListener(OnConfirmSelected);
	}

	public void OnskipAdsSelected()
	{
		if (HUD.Instance.isHUDInTransition)
		{
			return;
		}

		if (!canDisableSkipTimer)
		{
			return;
		}

		DebugLogger.LogDebug("On SkipAds Selected", this);
		isCurrentTutorialCompleted = true;
		HUD.Instance.showAdsButton.onClick.RemoveListener(OnskipAdsSelected);
		// This handler is attached both to the ads button and to touch lifts, so both
		// subscriptions are removed.
		CameraController.OnTouchLifted_Listener -= OnskipAdsSelected;
	}

	public void OnSkipAdsButtonSelected()
	{
		// Setting MinValue makes canDisableSkipTimer true at once, so the next skip attempt
		// completes the step without the 30-second wait.
		SkipTimerStartTime = System.DateTime.MinValue;
	}
	#endregion

	void LateUpdate()
	{
		if (isTutorialShown)
		{
			if (isCurrentTutorialCompleted)
			{
				isTutorialShown = false;
				TipsHandler.HideTips();

				// The count is saved, and restarting the block time spaces the steps by
				// DelayforNextTip seconds.
				TutorialsCompleted ++;
				TutorialBlockStartTime = System.DateTime.Now;
			}
			else
			{
				// On the skip-timer step, once Timer no longer blocks, the handler is polled every
				// frame and completes the step when its 30-second delay has passed.
				if (TutorialsCompleted == 3 && !Timer.Instance.isBlocked)
				{
					OnskipAdsSelected();
				}
			}
			
			// When the HUD hides, the tip is hidden but the step is not counted. The flag stops
			// the step's listeners from being added again when the tip is shown again.
			if (!HUD.Instance.isHudVisible && !isTutorialHiddenForVisualization)
			{
				isTutorialHiddenForVisualization = true;
				isTutorialShown = false;
				TipsHandler.HideTips();
			}
		}
		else if(!isBlocked)
		{
			switch(TutorialsCompleted)
			{
				case 0:
					RectTransform PaletteRect = Palette.Instance.gameObject.GetComponent<RectTransform>();
					// Example: a palette at (0, -400) that is 800 by 100 gives a tip target of
					// (-200, -300).
					Vector2 position0 = new Vector2(PaletteRect.localPosition.x - (PaletteRect.rect.width/4), PaletteRect.localPosition.y + PaletteRect.rect.height);
					isTutorialShown = TipsHandler.ShowTips(tipSelectColor, position0);
					isCurrentTutorialCompleted = false;
					if (!isTutorialHiddenForVisualization)
					{
						Palette.onColorSelected_Listener += OnColorSelected;
					}
					isTutorialHiddenForVisualization = false;
					break;
				case 1:
					isTutorialShown = TipsHandler.ShowTips(tipCrosshair, new Vector2(0,0));
					isCurrentTutorialCompleted = false;
					DebugLogger.LogDebug("DateTime Noiw : " + System.DateTime.Now);
					PanTimerStartTime = System.DateTime.Now.AddSeconds(MinDelayForPanTimer);
					DebugLogger.LogDebug("PanTimer : " + PanTimerStartTime + " canSkipPan : " + canDisablePanTimer);
					// Removing before adding keeps exactly one subscription, however often this
					// step is shown.
					CameraController.OnTouchLifted_Listener -= OnTouchesEnded;
					CameraController.OnTouchLifted_Listener += OnTouchesEnded;
					isTutorialHiddenForVisualization = false;
					break;
				case 2:
					RectTransform confirmButtonRect = HUD.Instance.confirmButton.GetComponent<RectTransform>();
					Vector2 position2 = new Vector2(confirmButtonRect.localPosition.x - (confirmButtonRect.rect.width/2), confirmButtonRect.localPosition.y + confirmButtonRect.rect.height);
					isTutorialShown = TipsHandler.ShowTips(tipTapToPaint, position2);
					isCurrentTutorialCompleted = false;
					if (!isTutorialHiddenForVisualization)
					{
						HUD.Instance.confirmButton.onClick.AddListener(OnConfirmSelected);
					}
					isTutorialHiddenForVisualization = false;

					break;
				case 3:
					PaletteRect = Palette.Instance.gameObject.GetComponent<RectTransform>();
					Vector2 position3 = new Vector2(PaletteRect.localPosition.x, PaletteRect.localPosition.y + PaletteRect.rect.height);
					isTutorialShown = TipsHandler.ShowTips(tipSkipTimer, position3);
					isCurrentTutorialCompleted = false;
					SkipTimerStartTime = System.DateTime.Now.AddSeconds(MinDelayForSkipTimer);
					if (!isTutorialHiddenForVisualization)
					{
						HUD.Instance.showAdsButton.onClick.AddListener(OnskipAdsSelected);
						CameraController.OnTouchLifted_Listener += OnskipAdsSelected;
					}
					isTutorialHiddenForVisualization = false;
					
					break;
				case TotalNoOfTutorails:
					DestroyTutorialManager();
					break;
			}
		}
	}

	System.DateTime TutorialBlockStartTime = System.DateTime.MinValue;
	public System.DateTime TutorialBlockEndTime
	{
		get
		{
			return TutorialBlockStartTime.AddSeconds(DelayforNextTip);
		}
	}
	public System.TimeSpan TutorialBlockTimeLeft
	{
		get
		{
			return TutorialBlockEndTime - System.DateTime.Now;
		}
	}

	public bool isBlocked
	{
		get
		{
			// Blocked when there is no HUD, while it is in transition or hidden, or during the
			// pause after a step.
			return !HUD.Instance || //no HUD. We might be in Tutorial only Scene
				HUD.Instance.isHUDInTransition || !HUD.Instance.isHudVisible || 
				TutorialBlockTimeLeft.TotalSeconds > 0;
		}
	}

	bool isCurrentTutorialCompleted { get; set; }
	bool isTutorialShown { get; set; }
	bool isTutorialHiddenForVisualization { get; set; }
	bool canDisablePanTimer
	{
		get
		{
			// PanTimerStartTime holds a future instant, so this becomes true once that instant
			// passes; at MinValue it is always true.
			return (System.DateTime.Now - PanTimerStartTime).TotalSeconds >= 0;
		}
	}

	bool canDisableSkipTimer
	{
		get
		{
			return (System.DateTime.Now - SkipTimerStartTime).TotalSeconds >= 0;
		}
	}
	#endregion
}
