/*
 * Shows whether the daily challenge is available today or tomorrow, along with its coin reward;
 * both labels refresh on enable. Release either starts the challenge or shows a wait message.
 */
using UnityEngine;

public class FEDailyChallenge : MonoBehaviour {
	
        public CCText todayTomorrow;

        public CCText reward;

        void OnEnable()
        {
                todayTomorrow.Text = GetDay();
                reward.Text = GetReward().ToString();
        }

        public static string GetDay()
        {
                if (UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.IsDailyChallangeAvaiable())
                {
                        return Language.Get("Today");
                }

                return Language.Get("Tomorrow");
        }

        /// <summary>
        /// The coin amount comes from the challenge manager for a streak count chosen below.
        /// </summary>
        public static int GetReward()
        {
                int numChallengesCompleted = 0;

                if (UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.IsDailyChallangeAvaiable())
                {
                        // While the challenge is available, the streak counts only if the last
                        // completion was under 2 days ago. Example: finished 1 day ago keeps the
                        // streak, while 3 days ago pays the reward for a streak of 0.
                        if (UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetDaysSinceLastCompletedChallange() < 2)
                        {
                                numChallengesCompleted = UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetConsecutiveDailyChallangesCompleted();
                        }
                        else
                        {
                                numChallengesCompleted = 0;
                        }
                }
                else
                {
                        // While it is not available, the current streak count is used without the
                        // day check.
                        numChallengesCompleted = UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetConsecutiveDailyChallangesCompleted();
                }

                return UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.GetNumCoins(numChallengesCompleted);
        }

        private void OnRelease(UIUser user)
        {
                if (UtilsMonoSingleton<TFPlayerChallengeMgr>.Instance.IsDailyChallangeAvaiable())
                {
                        // The current level is set to the daily challenge track in the current
                        // group's series and area before the challenge is started.
                        UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(UtilsMonoSceneSingleton<FELevelGroup>.Instance.currentGroup.series,
                                                                                        UtilsMonoSceneSingleton<FELevelGroup>.Instance.currentGroup.area,
                                                                                        TFTrackTypes.DAILY_CHALLANGE);
                        FELevelStadium.OnPlayDailyChallenge(user);
                }
                else
                {
                        UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("DailyWait"), Language.Get("Ok"), string.Empty, null, null, true, FEQuestion.Characters.Bouncer);
                }
        }
}
