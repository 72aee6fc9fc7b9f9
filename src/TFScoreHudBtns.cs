using UnityEngine;

/**
 * Controls whether the Shop and Retry buttons are active on the score hud
 */
public class TFScoreHudBtns : MonoBehaviour
{
    public GameObject retry;
    public GameObject shop;
    public FEDailyRewardBtn dailyReward;
    public FEBadge continueBadge;

    /// <summary>
    /// Called when the score hud is shown; each button's state is recomputed from the level manager
    /// every time, so nothing from a previous score screen carries over.
    /// </summary>
    public void DisplayBtns()
    {
        // Handle the shop button
        shop.SetActive( TFLevelManager.GetConsecutiveModeProgress() <= 0 );

        // Handle the continue badge
        if ( continueBadge != null )
            continueBadge.Number = TFLevelManager.Instance.GetNumPendingUnlocks( );

        if ( dailyReward != null )
        {
            dailyReward.ResetButton();
        }

        // Handle the retry button
        if ( TFLevelManager.Instance.CurrentArea == TFLevelManager.LevelArea.Hub && TFLevelManager.Instance.CurrentLevel.IsDailyChallenge() && TFLevelManager.Instance.CurrentLevel.LevelGoalCompleted() )
        {
            // A completed daily challenge in the hub cannot be retried, so its retry button is
            // hidden.
            retry.SetActive( false );
        }
        else if ( TFLevelManager.GetConsecutiveModeProgress() > 0 )
        {
            // Mid-way through a consecutive run there is no retry; this matches the shop being
            // hidden above.
            retry.SetActive( false );
        }
        else
        {
            retry.SetActive( true );
        }
    }
}
