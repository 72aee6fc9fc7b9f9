/*
 * Builds and scrolls the leaderboard list for the current level. OnEnter takes the level's
 * leaderboard, subscribes to Facebook login changes and score updates, and registers itself as
 * pages.userData. SwitchTab then rebuilds filteredList from the visible, scored entries, decides
 * whether a Facebook login row is added, sizes TFPages and scrolls toward the main user.
 * FEChallengeListEntry rows read filteredList and facebookButtonIndex back through pages.userData.
 * OnLeave unsubscribes and drops the list, so it pairs with OnEnter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FEHUD2Leaderboard : MonoBehaviour
{
        public UtilsCameraMask maskCamera;
        public TFPages pages;
        public CCText centeredMessage;
        public bool allowSetup;

        /// <summary>
        /// -1 means no login row; otherwise this is the list position where the login row is
        /// inserted.
        /// </summary>
        public int facebookButtonIndex;
        public GameObject loginFacebookButton;

        private int ourScore;

        private ulong metaData;

        private int maxSelectable;

        public DLeaderboard leaderboard;

        private bool canInteract;

        public SortedList<FESendChallengeScreen.ListEntry, FESendChallengeScreen.ListEntry> filteredList;

        /// <summary>
        /// Rebuilds only on a real change, because whether the login row appears depends on
        /// canInteract.
        /// </summary>
        public void CanInteract(bool canInteract)
        {
                if (this.canInteract != canInteract)
                {
                        this.canInteract = canInteract;

                        SwitchTab();
                }
        }

        void OnEnter()
        {
                leaderboard = UtilsMonoSceneSingleton<TFLevelManager>.Instance.CurrentLevel.GetLeaderboard();

                UtilsMonoSingleton<SocialSystemManager>.Instance.AddFBLoginStateChangeDelegate(FBStateChanged);

                Setup();

                UIUser picker = FindObjectOfType(typeof(UIUser)) as UIUser;

                // Adds the scrollMask1 layer to the first UIUser found, so that rows under the
                // mask camera receive input.
                picker.layerMask |= 1 << (LayerMask.NameToLayer("scrollMask1"));

                if (leaderboard != null)
                {
                        leaderboard.scoresUpdatedEvent += ScoresUpdated;
                }
        }

        private void FBStateChangedWithoutSwitchTab()
        {
                bool showLogin = false;

                if (!UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn())
                {
                        showLogin = true;
                }

                if (loginFacebookButton != null)
                {
                        loginFacebookButton.SetActive(showLogin);
                }
        }

        private void FBStateChanged()
        {
                FBStateChangedWithoutSwitchTab();
                SwitchTab();
        }

        void ScoresUpdated(DLeaderboard leaderboard)
        {
                SwitchTab();
        }

        void SwitchTab()
        {
                string failMessage = string.Empty;

                // The page is saved before the rebuild and restored after ResendOnSetUpPage.
                float oldPage = pages.curPage;

                FBStateChangedWithoutSwitchTab();

                filteredList = new SortedList<FESendChallengeScreen.ListEntry, FESendChallengeScreen.ListEntry>();

                allowSetup = false;

                failMessage = SetupLeaderboard();

                maxSelectable = 0;

                float ourPosition = 0;

                // maxSelectable counts the enabled entries, and ourPosition holds the 1-based
                // count of the main user's first enabled entry, or 0 if there is none.
                foreach (FESendChallengeScreen.ListEntry entry in filteredList.Keys)
                {
                        if (entry.enabled)
                        {
                                maxSelectable++;

                                if (ourPosition == 0 && entry.User.IsMainUser())
                                {
                                        ourPosition = maxSelectable;
                                }
                        }
                }


                if (centeredMessage != null)
                {
                        centeredMessage.gameObject.SetActive(failMessage != null);

                        if (failMessage != null)
                        {
                                centeredMessage.Text = failMessage;
                        }
                }

                pages.ResendOnSetUpPage();

                pages.curPage = oldPage;

                // Example: 20 enabled entries with the main user 5th gives 20 - 5 - 2 = 13, then
                // clamped to between 0 and numPages - numPagesVisibleAtOnce.
                ourPosition = maxSelectable - ourPosition - 2;

                if (ourPosition > pages.numPages - pages.numPagesVisibleAtOnce)
                {
                        ourPosition = pages.numPages - pages.numPagesVisibleAtOnce;
                }

                if (ourPosition < 0)
                {
                        ourPosition = 0;
                }

                pages.ScrollTo(ourPosition);
        }

        private string Setup()
        {
                string failMessage = null;

                pages.userData = this;

                UtilsPrefabSingleton guiCamera = UtilsPrefabSingleton.instances["GUI_Camera"];

                maskCamera.ParentCamera = guiCamera.GetComponent<Camera>();

                if (leaderboard == null)
                {
                        // Falls back to "leaderboard0" when the level gave no leaderboard.
                        leaderboard = DLeaderboard.GetLeaderboard("leaderboard0");
                }

                SwitchTab();

                return string.Empty;
        }

        private string SetupLeaderboard()
        {
                ourScore = 0;
                metaData = 0;

                FESendChallengeScreen.ListEntry us = null;

                // Keeps only entries that are not hidden and have a score above zero; the main
                // user's highest score and its metadata are recorded.
                foreach (DLeaderboard.Entry entry in leaderboard.entries.Keys)
                {
                        if (!entry.hidden)
                        {
                                if (entry.Score > 0)
                                {
                                        FESendChallengeScreen.ListEntry listEntry = new FESendChallengeScreen.ListEntry(entry);

                                        if (entry.user.IsMainUser())
                                        {
                                                us = listEntry;

                                                if (entry.Score > ourScore)
                                                {
                                                        ourScore = entry.Score;
                                                        metaData = entry.UserData64;
                                                }
                                        }

                                        // SortedList.Add throws ArgumentException if an equal key
                                        // is already present.
                                        filteredList.Add(listEntry, listEntry);
                                }
                        }
                }

                float position = 0;

                if (us != null)
                {
                        // Finds the main user's index in the sorted keys; without a main user the
                        // position stays 0.
                        for (int i = 0; i < filteredList.Count; i++)
                        {
                                if (filteredList.Keys[i].User.IsMainUser())
                                {
                                        position = i;
                                        break;
                                }
                        }

                        int num = filteredList.Count - Mathf.RoundToInt(position);
                }
                else
                {
                        position = 0;
                }

                // A login row is added only when the player is not logged in to Facebook and
                // interaction is allowed, and it goes at the main user's index.
                if (UtilsMonoSingleton<SocialSystemManager>.Instance.IsFBLoggedIn() || !canInteract)
                {
                        facebookButtonIndex = -1;
                }
                else
                {
                        facebookButtonIndex = Mathf.RoundToInt(position);
                }

                // Example: 20 entries, main user at index 5, 6 pages visible: 20 - 5 - 1 = 14,
                // then minus 5 gives 9.
                position = filteredList.Count - position - 1;

                position -= (pages.numPagesVisibleAtOnce - 1);

                if (position < 0)
                {
                        position = 0;
                }

                // One extra page holds the login row when there is one.
                pages.numPages = filteredList.Count + (facebookButtonIndex >= 0 ? 1 : 0);

                if (position > filteredList.Count - pages.numPagesVisibleAtOnce)
                {
                        position = filteredList.Count - pages.numPagesVisibleAtOnce;
                }

                pages.ResetPages();

                pages.SetScrollPos(position);

                return null;
        }

        public void OnLeave()
        {
                UtilsMonoSingleton<SocialSystemManager>.Instance.RemoveFBLoginStateChangeDelegate(FBStateChanged);
                if (leaderboard != null)
                {
                        leaderboard.scoresUpdatedEvent -= ScoresUpdated;
                }
                // filteredList is null after this until SwitchTab builds a new one.
                filteredList.Clear();
                filteredList = null;
        }

        public void Open(DLeaderboard leaderboard)
        {
                // Replaces the shown leaderboard and rebuilds the list through Setup.
                this.leaderboard = leaderboard;

                string failMessage = Setup();
        }
}
