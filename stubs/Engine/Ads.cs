// Stand-in for the ad services that the game links against (the cross promotion, the rewarded
// video manager and HeyZap's mediation test suite): they are not rebuilt, nothing is shown, and
// each call prints what it does. The rewarded video plays at once and rewards the player.
using UnityEngine;
using UnityEngine.Events;

public static class TelbetorAds
{
    public static bool isCrossPromotionShown;
}

public class RewardedVideoManager : MonoBehaviour
{
    public static RewardedVideoManager Instance { get; private set; }

    void OnEnable()
    {
        Instance = this;
    }

    public bool ShowRewardedAds(UnityAction onClose, UnityAction onFailed)
    {
        Debug.Log("Rewarded video shown");
        onClose();
        return true;
    }
}

public static class HeyZapAdManager
{
    public static void OpenMediationTest() => Debug.Log("Mediation test suite opened");
}
