/*
 * Abstract base for obstacle triggers: subclasses implement InitialiseInstance and call
 * TriggerScoreMessageAndEvent when the bike passes an obstacle. That method latches the triggered
 * flag, and only if the bike exists and has not crashed does it play a crowd gasp, add a fixed
 * stunt score, feed the score to the petrol system, bump the near-miss statistic, announce danger
 * and raise the static ObstacleEnteredEvent.
 */
using UnityEngine;

public abstract class TFObstacleTriggerBase : MonoBehaviour {

    public enum ObstacleType
    {
        ringOfFire,
        painOfGlass,
        shark,
        helicopter,
 
        /// <summary>
        /// max follows the real entries, so its integer value equals their count.
        /// </summary>
        max
    }

    protected const float scoreMessageTime = 1.0f;
    protected const int obstaclePoints = 100;

    public ObstacleType type;
    public GameObject scorePrefab;
    public TDBitmap obstacleBitmap;
    
    // Private
    protected bool triggered = false;

    protected GameObject scoreMessage = null;
    protected float scoreAliveTime;
    protected bool scoreAlive;

    protected PlayMakerFSM messageFSM = null;
    protected bool scoreMessageInit;
    protected MessageObject newScoreMessage = null;

    public delegate void ObstacleEntered(ObstacleType obstacleType);

    /// <summary>
    /// Static, so one subscriber list is shared across every obstacle; handlers receive the
    /// obstacle's type.
    /// </summary>
    public static ObstacleEntered ObstacleEnteredEvent = null;

    public abstract void InitialiseInstance();

    protected void InitialiseScoreMessage(ObstacleType obstacleType)
    {
    }

    protected void UpdateScoreMessage()
    {
    }

    protected void TriggerScoreMessageAndEvent(string messageText)
    {
        // The latch is set before the crash check, so an obstacle entered after a crash will not
        // score on a later call either.
        if(!triggered)
        {
            triggered = true;

            TFGameMgr gameManager = UtilsMonoSceneSingleton<TFGameMgr>.Instance;

            if(gameManager.BikeJump && gameManager.BikeJump.HasBikeCrashed() == false)
            {
                UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayCrowdReaction(TFSoundMgr.CrowdReactionType.gasp);

                // AddStuntScore is given the base 100 points and returns the score it actually
                // awarded, which is what the petrol system receives.
                int score = UtilsMonoSceneSingleton<TFJumpStats>.Instance.AddStuntScore(obstaclePoints, messageText
                                                                                                      , TFJumpStats.TrickType.obstacle
                                                                                                      , messageFSM
                                                                                                      , null
                                                                                                      , obstacleBitmap
                                                                                                      , TFPickuUp.PickUpType.Max);
                gameManager.BikePetrol.ObstacleScored(score);

                // The near-miss statistic is recorded under the obstacle type's integer value as
                // its index.
                TFPlayerStats.IncreaseStat(TFPlayerStats.StatType.nearMisses, 1, (int)type);

                UtilsMonoSingleton<TFLevelAnnouncer>.Instance.GeneralDanger();
                
                if (ObstacleEnteredEvent != null)
                {
                    ObstacleEnteredEvent(this.type);
                }
            }
        }
    }

    public void ResetTrigger()
    {
        ResetScoreMessage();
    }

    public void ResetScoreMessage()
    {
    }
}
