/*
 * Runs the game HUD: each frame it shows the confirm button only when painting is allowed, and it
 * shows or hides the HUD animation from the grid zoom test and the visualization mode flag.
 * Confirm paints the selected palette colour at the pixel under the camera and resets the timer;
 * the ads button asks for a rewarded video, and closing it clears the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{

    public Button confirmButton;
    public Button showAdsButton;
    public bool isVisualizationModeActive = true;

    public static HUD Instance { get; private set; }
    public bool isHudVisible { get; set; }
    private Animator animator {
        get { return GetComponent<Animator>(); }
    }
    public bool isHUDInTransition
    {
        get {
            // Counts as in transition while the current state has not played once through or a
            // blend is running.
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime  < 1 || animator.IsInTransition(0);
        }
    }
    public static int isForceVisualization { get; set; }

    void LateUpdate()
    {
        confirmButton.gameObject.SetActive(!Timer.Instance.isBlocked && TutorialManager.isTutorialCompleted(2));
        ToggleHudDisplay();
    }
    
    void AnimateShowHud()
    {
        // The visibility check ensures Play runs only on a change, so the animation is not
        // restarted every frame.
        if (!isHudVisible)
        {
            DebugLogger.LogDebug("show hud", this);
            GetComponent<Animator>().Play("ShowHUD");
            isHudVisible = true;
        }
    }

    void AnimateHideHud()
    {
        if (isHudVisible)
        {
            DebugLogger.LogDebug("hide hud", this);
            GetComponent<Animator>().Play("HideHUD");
            isHudVisible = false;
        }
    }

    public void ToggleHudDisplay()
    {
        if (Grid.Instance == null)
        {
            return;
        }
        // When zoomed in, an active visualization mode hides the HUD and otherwise it is shown;
        // zooming out ends visualization mode and hides it.
        if (Grid.Instance.isZoomSuitableForGrid)
        {
            if (isVisualizationModeActive)
            {
                AnimateHideHud();
            }
            else
            {
                AnimateShowHud();
            }
        }
        else if (!Grid.Instance.isZoomSuitableForGrid)
        {
            isVisualizationModeActive = false;
            AnimateHideHud();
        }
    }

    public void OnEnable()
    {
        Instance = this;
        isHudVisible = true;
        confirmButton.onClick.AddListener(OnConfirmSelected);
        showAdsButton.onClick.AddListener(OnShowAdsClicked);
        ToggleHudDisplay();
        // Paired with the unsubscribe in OnDisable, so a disabled HUD gets no pinch callbacks.
        CameraController.OnPinchZoom_Listener += OnZoomOrPinch;
    }

    void OnDisable()
    {
        confirmButton.onClick.RemoveListener(OnConfirmSelected);
        showAdsButton.onClick.RemoveListener(OnShowAdsClicked);
        CameraController.OnPinchZoom_Listener -= OnZoomOrPinch;
    }

    void OnZoomOrPinch()
    {
        // Any pinch ends visualization mode, so the HUD comes back the next time the zoom passes
        // the grid test.
        isVisualizationModeActive = false;
    }

    void OnConfirmSelected()
    {
        // Repeats the confirm button's visibility test and also refuses while cross-promotion is
        // shown.
        if (Timer.Instance.isBlocked || !TutorialManager.isTutorialCompleted(2) || TelbetorAds.isCrossPromotionShown)
        {
            return;
        }
        var camPos = Camera.main.transform.localPosition;
        int cx;
        int cy;
        var chunk = CanvasChunk.GetChunkAndPixel(camPos.x, camPos.y, out cx, out cy);
        if (chunk)
        {
            chunk.SetPixel(cx, cy, Palette.Instance.currentSelectedColorIndex);
            Timer.Instance.ResetTimer();
        }
    }

    void OnShowAdsClicked()
    {
        DebugLogger.LogDebug("Show Ads Clicked", this);
        // A missing ads manager and a refused show are both handled as a failure.
        if (!RewardedVideoManager.Instance || !RewardedVideoManager.Instance.ShowRewardedAds(OnAdsCloseClicked, OnAdsFailed))
        {
            OnAdsFailed();
        }
    }

    void OnAdsFailed()
    {
        DebugLogger.LogDebug("Ads Failed callback", this);
        // With no network, isNetworkAvailable already shows its own toast, so the user sees one
        // message either way.
        if (ChunkNetwork.isNetworkAvailable)
        {
            Toast.DisplayToast("Ads are not available right now!\nPlease try again later", Toast.ToastTypes.Warning);
        }
    }

    void OnAdsCloseClicked()
    {
        Timer.Instance.ClearTimer();
    }

}
