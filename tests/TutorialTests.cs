/*
 * Tests drive the tutorial in a launched scene by sending gestures and taps, then checking the tip
 * text after each step. Real-time waits are skipped by using reflection to set a private
 * start-time field to the earliest date, so no test has to sleep.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TutorialTests : SceneTest
{
    /// <summary>Lets a wait of the tutorial's, in real time, pass at once.</summary>
    static void Expire(string startTime) => typeof(TutorialManager).GetField(startTime, BindingFlags.Instance | BindingFlags.NonPublic)
        .SetValue(Object.FindObjectOfType<TutorialManager>(), DateTime.MinValue);

    /// <summary>
    /// Runs one frame, expires the block wait, runs another frame, then requires the shown tip to
    /// match.
    /// </summary>
    static void NextTip(string tip)
    {
        Frames(1);
        Expire("TutorialBlockStartTime");
        Frames(1);
        Assert.Equal(tip, TextOf("TipText"));
    }

    [Fact]
    public void TheFourTipsComeInTurnAndEachStepWaitsForItsAction()
    {
        Launch(tutorialDone: false);
        Do("pinch 1.5");
        Frames(1, 1);
        NextTip(TutorialManager.tipSelectColor);
        Do("tap Palette_Color_Item_5");
        NextTip(TutorialManager.tipCrosshair);
        Do("drag 10 0");
        // The first drag already counts one completed tutorial; expiring the pan wait lets the
        // second drag bring up the tap-to-paint tip.
        Assert.Equal(1, TutorialManager.TutorialsCompleted);
        Expire("PanTimerStartTime");
        Do("drag 10 0");
        NextTip(TutorialManager.tipTapToPaint);
        Do("tap ConfirmButton");
        NextTip(TutorialManager.tipSkipTimer);
        Object.FindObjectOfType<TutorialManager>().OnSkipAdsButtonSelected();
        Do("tap ShowAdsButton");
        Assert.True(TutorialManager.isOnBoardingCompleted);
        Assert.Null(TextOf("TipText"));
    }

    [Fact]
    public void ASecondLaunchSkipsTheTutorial()
    {
        Launch(tutorialDone: false);
        Assert.NotNull(Object.FindObjectOfType<TutorialManager>());
        // Even with the flag unset, the restart finishes onboarding after a single pinch.
        Restart(tutorialDone: false);
        Do("pinch 1.5");
        Assert.True(TutorialManager.isOnBoardingCompleted);
        Assert.Null(TextOf("TipText"));
    }

    [Fact]
    public void ATipGoesBelowATargetUpTopAndAboveOneDownBelowWithinTheScreen()
    {
        Launch();
        TipsHandler.ShowTips("up", new Vector2(600, 500));
        Transform tip = GameObject.Find("Tips").transform, arrow = GameObject.Find("Triangle").transform;
        // For a target at (600, 500) the tip sits lower, at y 360, pulled in to x 240; for (-100,
        // -500) it sits higher, at y -360.
        Assert.Equal((new Vector3(240, 360, 0), new Vector3(280, 40, 0)), (tip.localPosition, arrow.localPosition));
        TipsHandler.ShowTips("down", new Vector2(-100, -500));
        Assert.Equal((new Vector3(-100, -360, 0), new Vector3(0, -40, 0)), (tip.localPosition, arrow.localPosition));
    }
}
