using UnityEngine;

/// <summary>
/// Provides an abstract interface for a challenge/level selection to check if the
/// game-mode/area will allow them to start.
/// </summary>
public abstract class TFLevelConditionBase : MonoBehaviour
{
    /// <summary>
    /// Shared across all scenes; created lazily by Init and never rebuilt.
    /// </summary>
    private static TFLevelConditionBike[] bikeTiers = null;

    /// <summary>
    /// Initialize all the shared instances of bike tier requirements.
    /// </summary>
    private static void Init()
    {
        if (bikeTiers != null)
        {
            return;
        }

        // One requirement per tier 1 to 4, where index i holds tier i + 1.
        bikeTiers = new TFLevelConditionBike[4];
        for (int i = 0; i < bikeTiers.Length; ++i)
        {
            GameObject go = new GameObject("Security_BikeTier" + (i + 1).ToString());
            // Kept alive across scene loads so the static references remain valid.
            DontDestroyOnLoad(go);
            bikeTiers[i] = go.AddComponent<TFLevelConditionBike>();
            // These shared requirements demand the exact tier, not a higher one.
            bikeTiers[i].betterBikeAllowed = false;
            bikeTiers[i].bikeTier = i + 1;
            bikeTiers[i].switchBikeMessageID = "Security_BikeTier" + (i + 1).ToString();
            bikeTiers[i].buyBikeMessageID = bikeTiers[i].switchBikeMessageID;
        }
    }
    /// <summary>
    /// Level components are checked first and the first non-null result wins; the series tier check
    /// runs only when none of them objects.
    /// </summary>
    public static FEShop.OpenShopData CanStartLevel(UIUser user, FEShop.OpenShopData inProgress = null)
    {
        Init();
        TFLevelConditionBase[] components = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.gameObject.GetComponents<TFLevelConditionBase>();
        foreach (TFLevelConditionBase check in components)
        {
            FEShop.OpenShopData result = check.CheckCanStartLevel(user, inProgress);
            if (result != null)
            {
                return result;
            }
        }

        // A server value other than 0 switches off the per-series tier requirement.
        if (ServerStats.GetInt("AllowAllTierBikesOnLevels", 0) == 0)
        {
            // The series number selects the shared bike tier requirement
            if (UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentArea >= TFLevelManager.AreaType.Championship)
            {
                // Series number 1 maps to index 0, so only series 1 to 4 are in range.
                return bikeTiers[UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentSeriesNum - 1].CheckCanStartLevel(user, inProgress);
            }
        }
        return null;
    }

    protected abstract FEShop.OpenShopData CheckCanStartLevel(UIUser user, FEShop.OpenShopData inProgress);
}
