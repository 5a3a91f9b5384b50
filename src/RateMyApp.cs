/*
 * Opens the store's rating page through Application.OpenURL; only the Android constant is used,
 * whatever the platform.
 */
using UnityEngine;

/// <summary>
/// /////////////ALL RATE CODE//////////////
/// </summary>
public class RateMyApp : MonoBehaviour
{

    public const string AppId = "YOUR_APP_STORE_ID";
    public const string AppURL_IOS = "itms-apps://itunes.apple.com/app/id" + AppId;
    public const string RateAppURL_IOS = "itms-apps://itunes.apple.com/app/viewContentsUserReviews?id=" + AppId;
    public const string RateAppURL_Android = "market://details?id=com.telbetor.pixall";

    public static void CallRateMyApp()
    {
        string url = RateAppURL_Android;
        // Opening is skipped when the chosen URL is null or empty.
        if (!string.IsNullOrEmpty(url))
        {
            DebugLogger.LogDebug("ReviewReminder-Launch Rate And Review : " + url, "RateMyApp");
            Application.OpenURL(url);
        }
    }
}
