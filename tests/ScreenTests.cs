/*
 * Drives the HUD through the Player's commands and checks what the screen shows: palette selection
 * and the crosshair, the cooldown timer and its notification, the ad button, drag and pinch on the
 * camera, grid lines, the settings panel and its links, the back button, toast order, and the log
 * prefix and JSON output. Restart builds a new scene on the same prefs, so whatever survives it is
 * what the game stored.
 */
using System.Linq;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : SceneTest
{
    [Fact]
    public void APickedColourIsHighlightedTakenByTheCrosshairAndRemembered()
    {
        Launch();
        Do("tap Palette_Color_Item_9");
        Assert.Equal(Vector3.one * 1.15f, GameObject.Find("Palette_Color_Item_9").transform.localScale);
        Assert.Equal(Vector3.one, GameObject.Find("Palette_Color_Item_3").transform.localScale);
        Assert.Equal(Colour(9), Object.FindObjectOfType<Crosshair>().GetComponent<SpriteRenderer>().color);
        Timer.Instance.ResetTimer();
        Frames(1);
        // GameObject.Find only matches active objects, so null means the ScrollView is no longer
        // shown once the cooldown has begun.
        Assert.Null(GameObject.Find("ScrollView"));
        // Prefs survive Restart, so the chosen index comes back.
        Restart();
        Assert.Equal(9, Palette.Instance.currentSelectedColorIndex);
    }

    [Fact]
    public void TheCooldownShowsAsMinutesAndSecondsAndSurvivesARestart()
    {
        Launch();
        // Null here because the timer text is not active before any cooldown has started.
        Assert.Null(TextOf("TimerText"));
        Timer.Instance.ResetTimer();
        Restart();
        Assert.True(Timer.Instance.isBlocked);
        // The pattern accepts 02:xx or 03:xx, so the check allows for time passing between
        // ResetTimer and this line.
        Assert.Matches("^0[23]:[0-5][0-9]$", TextOf("TimerText"));
    }

    [Fact]
    public void AWatchedAdEndsTheWaitAndWithoutAnAdManagerAToastSaysSo()
    {
        Launch();
        Timer.Instance.ResetTimer();
        Frames(1);
        Do("tap ShowAdsButton");
        Assert.False(Timer.Instance.isBlocked);
        Timer.Instance.ResetTimer();
        // Destroy is carried out at the end of the frame, hence the frame before the next tap.
        Object.Destroy(Object.FindObjectOfType<RewardedVideoManager>().gameObject);
        Frames(1);
        Do("tap ShowAdsButton");
        Assert.True(Timer.Instance.isBlocked);
        Assert.StartsWith("Ads are not available right now!", TextOf("Message"));
    }

    [Fact]
    public void LeavingDuringTheCooldownSchedulesANotificationAndComingBackCancelsIt()
    {
        Launch();
        Timer.Instance.ResetTimer();
        Player.Do("pause");
        Assert.Equal(180, LocalNotificationManager.scheduled.Single());
        Player.Do("resume");
        Assert.Empty(LocalNotificationManager.scheduled);
    }

    [Fact]
    public void ADragMovesTheCanvasAndAPinchZoomsAndShowsOrHidesTheHud()
    {
        Launch();
        Do("drag -96 0");
        // Dragging 96 pixels to the left moves the camera to x 54, and the crosshair's pixel
        // follows to (54, 49).
        Assert.Equal(54, Camera.main.transform.localPosition.x, 3);
        Assert.Equal("(54, 49)", TextOf("Coordinates"));
        Assert.False(HUD.Instance.isHudVisible);
        Do("pinch 2");
        Assert.Equal(20, Camera.main.orthographicSize, 3);
        Assert.True(HUD.Instance.isHudVisible);
        Do("pinch 0.1");
        Assert.False(HUD.Instance.isHudVisible);
    }

    [Fact]
    public void TheCoordinatesAreThoseOfThePixelUnderTheCrosshairAndNoneOffTheCanvas()
    {
        Launch();
        Assert.Equal("(50, 49)", TextOf("Coordinates"));
        // x -5 lies left of the canvas, so the coordinates text is emptied.
        Camera.main.transform.localPosition = new Vector3(-5, 50, -10);
        Frames(1);
        Assert.Equal("", TextOf("Coordinates"));
    }

    [Fact]
    public void TheCrosshairSitsOnThePixelInTheSelectedColourAndHidesDuringTheCooldown()
    {
        Launch();
        Do("pinch 1.5");
        Camera.main.transform.localPosition = new Vector3(10.2f, 20.7f, -10);
        Frames(1);
        var crosshair = Object.FindObjectOfType<Crosshair>();
        var renderer = crosshair.GetComponent<SpriteRenderer>();
        // The crosshair centres on the pixel: 10.2 floors to 10 and 20.7 to 20, and each gains
        // 0.5.
        Assert.Equal(new Vector3(10.5f, 20.5f, 0), crosshair.transform.localPosition);
        // Colour 3 is the selection a fresh launch starts with, since the prefs were cleared.
        Assert.Equal((Colour(3), true), (renderer.color, renderer.enabled));
        Timer.Instance.ResetTimer();
        Frames(1);
        Assert.False(renderer.enabled || crosshair.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void GridLinesAndTheVisualizationButtonShowOnlyWhenZoomedIn()
    {
        Launch();
        // GL.lines counts the grid lines drawn, so 0 means no grid is shown.
        Assert.Equal(0, GL.lines);
        Do("tap SettingsButton");
        Do("tap Btn_Grid_On");
        Assert.True(GL.lines > 0);
        // Zooming far out hides the grid and puts the visualization button's Animator in its hide
        // state.
        Do("pinch 0.1");
        Assert.Equal(0, GL.lines);
        Assert.Equal("VisualizationButtonHide", Object.FindObjectOfType<SettingsPanel>().VisualizationButton.GetComponent<Animator>().state);
    }

    [Fact]
    public void TheSettingsSwitchAndRememberToggleVisualizationAndOpenTheirLinks()
    {
        Launch();
        Do("tap VisualizationButton");
        Assert.True(HUD.Instance.isHudVisible);
        Do("tap VisualizationButton");
        Assert.False(HUD.Instance.isHudVisible);
        Do("tap SettingsButton");
        Assert.Equal("ExtendSettings", Object.FindObjectOfType<SettingsPanel>().GetComponent<Animator>().state);
        Do("tap Btn_Grid_On");
        Do("tap Btn_Sound_Off");
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("GridUserKey"), PlayerPrefs.GetInt("SoundUserKey")));
        Restart();
        var settings = Object.FindObjectOfType<SettingsPanel>();
        Assert.Equal((false, true, true, false), (settings.Btn_Grid_On.activeSelf, settings.Btn_Grid_Off.activeSelf, settings.Btn_Sound_On.activeSelf, settings.Btn_Sound_Off.activeSelf));
        Do("tap SettingsButton");
        Do("tap RateUs");
        Do("tap FacebookLike");
        AndroidJavaObject.installedPackages.Add("com.facebook.katana");
        Do("tap FacebookLike");
        AndroidJavaObject.installedPackages.Clear();
        // A second tap on SettingsButton closes the panel.
        Do("tap SettingsButton");
        Assert.False(settings.panel.activeSelf);
        // The stub's OpenURL prints each address, so the output holds every link that was opened.
        Assert.Contains("Open URL: market://details?id=", output.ToString());
        Assert.Contains("Open URL: http://www.facebook.com/", output.ToString());
        Assert.Contains("Open URL: fb://page/", output.ToString());
    }

    [Fact]
    public void BackAsksFirstAndQuitsWhenPressedAgainWithinTwoSeconds()
    {
        Launch();
        Frames(5);
        Do("back");
        Assert.Equal("PRESS BACK ONE MORE TIME TO QUIT", TextOf("Message"));
        // Three frames of one second each run past the two-second window, so this Back shows the
        // prompt again instead of quitting.
        Frames(3, 1);
        Do("back");
        Assert.Equal("ToastAppear", Object.FindObjectOfType<Toast>().GetComponent<Animator>().state);
        Assert.False(EngineLoop.quit);
        // Pressed again within the window, Back quits through Application.Quit, which sets
        // EngineLoop.quit.
        Do("back");
        Assert.True(EngineLoop.quit);
    }

    [Fact]
    public void ToastsShowOneAtATimeImmediateOnesFirstInTheirTypesColours()
    {
        Launch();
        Frames(5);
        Toast.DisplayToast("first", Toast.ToastTypes.Warning);
        Toast.DisplayToast("second", Toast.ToastTypes.Info);
        // The immediate toast jumps ahead of the two queued ones.
        Toast.DisplayToastImmediate("now", Toast.ToastTypes.Info);
        Frames(1);
        Assert.Equal("now", TextOf("Message"));
        // Frames are 0.1 seconds long: 2.3 seconds in, the immediate toast is still shown, and
        // after 5 more frames the first queued one has replaced it.
        Frames(22);
        Assert.Equal("now", TextOf("Message"));
        Frames(5);
        var toast = Object.FindObjectOfType<Toast>();
        // The Warning toast's background is the first entry of toastTypes.
        Assert.Equal(("first", toast.toastTypes[0].bgColor), (TextOf("Message"), toast.BgImage.color));
        Frames(30);
        Assert.Equal("second", TextOf("Message"));
    }

    [Fact]
    public void DebugMessagesCarryTheAppObjectAndTagPrefixes()
    {
        // Runs without Launch; a bare GameObject named object, holding a ToggleButton, supplies
        // the object prefix.
        DebugLogger.LogDebug("message", "tag", new GameObject("object").AddComponent<ToggleButton>());
        Assert.Contains("[CANVAS] [object] [tag] message", output.ToString());
    }

    /// <summary>
    /// The stub's SerializeObject hands the array to System.Text.Json, which writes it with no
    /// spaces.
    /// </summary>
    [Fact]
    public void AJsonArrayPrintsAsJson() => Assert.Equal("[1,\"a\"]", new JsonArray { 1, "a" }.ToString());
}
