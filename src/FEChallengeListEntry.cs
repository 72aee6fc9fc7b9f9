/*
 * Fills one row of a scrolling list with a challenge or leaderboard entry and passes the row's
 * input back to the screen that owns the list. OnSetUpPage gets a page from TFPages and reads the
 * owner from pages.userData, which is an FESendChallengeScreen or otherwise an FEHUD2Leaderboard.
 * It turns the page number into a list index and sets the avatar, name, score, bike icon, tick and
 * setup buttons, rank and background tint. Awake must run first, because it caches the layout
 * positions, localized captions and base colours that OnSetUpPage reuses. The index and pages
 * saved by OnSetUpPage are what the input handlers use to call the send-challenge screen, the
 * pages scroller or a question dialog.
 */
using UnityEngine;
using SmoothMoves;

public class FEChallengeListEntry : MonoBehaviour
{
        public CCText name;

        public CCText score;

        public TDQStretch avatarImage;

        public TDQStretch tickQuad;

        public GameObject setupButton;

        /// <summary>
        /// Found among the setup button's children in Awake; OnSetUpPage writes either the Play or
        /// the Setup caption into it.
        /// </summary>
        private CCText setupCCText;

        public TDQStretch bike;

        public CCText description;

        public CCText rank;

        public GameObject leaderboardOffset;

        public TDBitmap tickBitmap;

        public TDBitmap crossBitmap;

        public TDQuad background;

        public TDQuad background2;

        public GameObject logintoFacebook;

        public float challengeSetupPos = 662f;

        /// <summary>
        /// Local x of the score label when neither the tick nor the setup button is shown.
        /// </summary>
        public float scorePosWhenNoButtons = 890f;

        /// <summary>
        /// Local x of the score label when the tick button is shown; Awake takes it from the
        /// label's starting position.
        /// </summary>
        private float tickXPos;

        /// <summary>
        /// Local x of the score label when the setup button is shown; Awake shifts it left by how
        /// much wider the setup button's collider is than the tick button's.
        /// </summary>
        private float setupXPos;

        /// <summary>
        /// Position in the owner's filteredList for the row last set up; the input handlers pass it
        /// back to the owning screen.
        /// </summary>
        private int index;

        private bool isFacebookButton;

        /// <summary>
        /// The tick button parent's starting x; it is restored in every mode except
        /// ReceivedChallengeDesc.
        /// </summary>
        private float normalTickPos;

        private string playText;

        private string setupText;

        private Vector3 leaderboardOffsetPos;

        /// <summary>
        /// Tint for the main user's row; left fully zero in the inspector, Awake replaces it with
        /// the background's own colour.
        /// </summary>
        public Color usColor = new Color(0f, 0f, 0f, 0f);

        private Color normalColor = new Color(0f, 0f, 0f, 0f);

        /// <summary>
        /// The tick button parent's x in ReceivedChallengeDesc mode.
        /// </summary>
        private float withSetupTickPos = 595f;

        private TFPages pages;

        private void Awake()
        {
                if (setupButton != null)
                {
                        setupButton.SetActive(true);
                        setupCCText = setupButton.GetComponentInChildren<CCText>();
                }

                if (tickQuad != null)
                {
                        normalTickPos = tickQuad.transform.parent.localPosition.x;
                }

                // Example: score at x 900, setup collider 200 wide, tick collider 80 wide, so
                // setupXPos = 900 - (200 - 80) = 780. When setupButton is set, tickQuad must be
                // set too, because its parent collider is read here.
                tickXPos = score.transform.localPosition.x;
                setupXPos = tickXPos;

                if (setupButton != null)
                {
                        setupXPos -= setupButton.GetComponent<BoxCollider>().size.x - tickQuad.transform.parent.GetComponent<BoxCollider>().size.x;
                }

                playText = Language.Get("ButtonPlay");
                setupText = Language.Get("ButtonSetup");

                if (leaderboardOffset)
                {
                        leaderboardOffsetPos = leaderboardOffset.transform.localPosition;
                }

                if (background != null)
                {
                        // All four channels at zero counts as "not set", so the main user's tint
                        // then matches the normal background; normalColor always comes from the
                        // background.
                        if (usColor.a == 0 && usColor.r == 0 && usColor.g == 0 && usColor.b == 0)
                        {
                                usColor = background.Color;
                        }

                        normalColor = background.Color;
                }
        }

        private void OnSetUpPage(TFPages.SetupPage page)
        {
                pages = page.pages;

                FESendChallengeScreen sendChallengeScreen = page.pages.userData as FESendChallengeScreen;
                FESendChallengeScreen.Modes mode = FESendChallengeScreen.Modes.Leaderboard;
                bool hasSendChallengeButton = false;

                bool allowSetup = false;
                FESendChallengeScreen.ListEntry entry = null;
                // Pages count from the end of the list: with 10 pages, page 0 maps to index 9 and
                // page 9 maps to index 0.
                index = page.pages.numPages - page.page - 1;

                bool facebookButton = false;
                int offset = 0;
                User user = null;

                if (sendChallengeScreen != null)
                {
                        mode = sendChallengeScreen.mode;

                        hasSendChallengeButton = mode == FESendChallengeScreen.Modes.SendChallenge || sendChallengeScreen.mode == FESendChallengeScreen.Modes.SendChallengeFB;
                        allowSetup = sendChallengeScreen.allowSetup;
                        entry = sendChallengeScreen.filteredList.Keys[index];
                }
                else
                {
                        FEHUD2Leaderboard leaderboard = page.pages.userData as FEHUD2Leaderboard;

                        // A Facebook login row takes the slot at facebookButtonIndex and has no
                        // entry, so later indices move down by one to keep addressing
                        // filteredList. Example: button at 3, index 5 reads key 4. The offset of
                        // -1 keeps the rank numbers counting real entries only.
                        if (leaderboard.facebookButtonIndex >= 0)
                        {
                                offset = -1;

                                if (leaderboard.facebookButtonIndex == index)
                                {
                                        facebookButton = true;
                                }
                                else if (index > leaderboard.facebookButtonIndex)
                                {
                                        --index;
                                }
                        }

                        if (!facebookButton)
                        {
                                entry = leaderboard.filteredList.Keys[index];
                        }
                }

                if (entry != null)
                {
                        user = entry.User;
                }

                avatarImage.transform.parent.gameObject.SetActive(user != null);

                if (user != null)
                {
                        avatarImage.Bitmap = user.GetPicture();
                        name.Text = user.name;
                }

                // The tick shows in both send modes. In ReceivedChallengeDesc it also shows for a
                // non-daily challenge that can be declined. A disabled entry hides it again just
                // below.
                bool showTick = hasSendChallengeButton;

                if (mode == FESendChallengeScreen.Modes.ReceivedChallengeDesc)
                {
                        if (entry != null && !entry.isDailyChallenge && entry.GetChallenge().CanDecline())
                        {
                                showTick = true;
                        }
                }

                if (entry != null)
                {
                        if (!entry.enabled)
                        {
                                score.Text = Language.Get("Challenged");
                                showTick = false;
                        }
                        else
                        {
                                // A score of zero or less leaves the label blank instead of
                                // showing 0.
                                score.Text = entry.Score > 0 ? entry.Score.ToString() : string.Empty;
                        }
                }

                if (bike)
                {
                        bike.gameObject.SetActive(user != null);

                        if (user != null)
                        {
                                // The bike ID is read from the entry's metadata and resolved to
                                // that bike's shop icon; user is non-null only when entry is
                                // non-null, so entry is safe to use here.
                                bike.Bitmap = UtilsMonoSceneSingleton<TFBikeManager>.Instance.GetBikeByID(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetBikeIDFromMetaData(entry.MetaData)).shopIcon;
                        }
                }

                if (sendChallengeScreen != null)
                {
                        tickQuad.transform.parent.gameObject.SetActive(showTick);

                        // The setup button shows only without the tick button; the allowSetup branch
                        // below can still switch it off.
                        setupButton.SetActive(!hasSendChallengeButton);

                        Vector3 pos = score.transform.localPosition;

                        // In send modes the score sits at tickXPos, and the tick graphic shows
                        // only if this index is selected. In other modes it moves to setupXPos, or
                        // to scorePosWhenNoButtons with the setup button hidden when setup is not
                        // allowed.
                        if (hasSendChallengeButton)
                        {
                                tickQuad.gameObject.SetActive(UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.IsSelected(index));
                                tickQuad.Bitmap = tickBitmap;
                                pos.x = tickXPos;
                        }
                        else
                        {
                                pos.x = setupXPos;

                                if (!allowSetup)
                                {
                                        pos.x = scorePosWhenNoButtons;
                                        setupButton.SetActive(false);
                                }

                                tickQuad.Bitmap = crossBitmap;
                        }

                        score.transform.localPosition = pos;

                        description.gameObject.SetActive(mode == FESendChallengeScreen.Modes.ReceivedChallengeDesc);
                        // Reads entry without a null check, so every row on a send-challenge
                        // screen is expected to have an entry.
                        description.Text = entry.GetDescription();

                        name.gameObject.SetActive(!(mode == FESendChallengeScreen.Modes.ReceivedChallengeDesc));

                        score.gameObject.SetActive(!(mode == FESendChallengeScreen.Modes.ReceivedChallengeDesc));

                        pos = tickQuad.transform.parent.localPosition;
                        // In description mode the tick moves to withSetupTickPos and the setup
                        // button is captioned Play; otherwise the prefab position and the Setup
                        // caption apply.
                        pos.x = mode == FESendChallengeScreen.Modes.ReceivedChallengeDesc ? withSetupTickPos : normalTickPos;
                        tickQuad.transform.parent.transform.localPosition = pos;

                        setupCCText.Text = mode == FESendChallengeScreen.Modes.ReceivedChallengeDesc ? playText : setupText;
                }
                else
                {
                        if (description)
                        {
                                description.gameObject.SetActive(false);
                        }

                        score.gameObject.SetActive(!facebookButton);
                        name.gameObject.SetActive(!facebookButton);
                }

                if (mode == FESendChallengeScreen.Modes.Leaderboard)
                {
                        leaderboardOffset.transform.localPosition = leaderboardOffsetPos;
                        // Rank counts down from the top of the page range. With 10 entries and no
                        // Facebook row, index 9 gets rank 1 and index 0 gets rank 10. With a
                        // Facebook row, numPages is 11, and the offset of -1 gives the same
                        // numbers.
                        int number = page.pages.numPages - index + offset;
                        rank.Text = number.ToString() + ")";
                        rank.gameObject.SetActive(!facebookButton);
                }
                else
                {
                        leaderboardOffset.transform.localPosition = Vector3.zero;

                        rank.gameObject.SetActive(false);
                }

                if (background != null)
                {
                        // The main user's row gets usColor and every other row gets normalColor.
                        Color newColor = (user != null && user.IsMainUser()) ? usColor : normalColor;

                        Color oldColor = background.Color;

                        // Only RGB is compared and copied; each corner keeps its own alpha. The
                        // loop runs over background's corner count and uses the same count for
                        // background2.
                        if (newColor.r != oldColor.r || newColor.g != oldColor.g || newColor.b != oldColor.b)
                        {
                                TDQuad.QuadColors colors = background.Colors;
                                TDQuad.QuadColors colors2 = background2.Colors;

                                for (int i = 0; i < colors.colors.Length; i++)
                                {
                                        newColor.a = colors.colors[i].a;
                                        colors.colors[i] = newColor;

                                        newColor.a = colors2.colors[i].a;
                                        colors2.colors[i] = newColor;
                                }
                                background.UpdateColors();
                                background2.UpdateColors();
                        }
                }

                // Stored for OnRelease, which tells the login row apart from ordinary entries.
                isFacebookButton = facebookButton;

                if (logintoFacebook != null)
                {
                        logintoFacebook.SetActive(facebookButton);
                }
        }

        private void OnSetup(UIUser user)
        {
                // Both OnSetup and OnToggle hand this row's index to the send-challenge screen
                // singleton, which acts on its own list.
                UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.OnSetup(index);
        }

        private void OnToggle(UIUser user)
        {
                UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.OnToggle(index);
        }

        private void OnDrag(UIUser user)
        {
                // The drag handlers forward to the pages scroller, so dragging on a row scrolls
                // the whole list.
                pages.OnDrag(user);
        }

        private void OnDragUpdate(UIUser user)
        {
                pages.OnDragUpdate(user);
        }

        private void OnDrop(UIUser user)
        {
                pages.OnDrop(user);
        }

        private void OnRelease(UIUser user)
        {
                // Release acts only when a leaderboard owns the list: the Facebook row starts a
                // Facebook login, and any other row asks to challenge that user, except for the
                // main user's own row.
                FEHUD2Leaderboard leaderboard = pages.userData as FEHUD2Leaderboard;

                if (leaderboard != null)
                {
                        if (isFacebookButton)
                        {
                                UtilsMonoSingleton<SocialSystemManager>.Instance.ConnectToFaceBook(true, "Leaderboard", null, null, null);
                        }
                        else
                        {
                                FESendChallengeScreen.ListEntry entry = leaderboard.filteredList.Keys[index];

                                if (!entry.User.IsMainUser())
                                {
                                        string message = string.Format(Language.Get("AskChallengeUser"), entry.User.name, UtilsMonoSceneSingleton<FEResultsScreen>.Instance.GetBestScore());

                                        // The entry goes in as the question's userData and comes
                                        // back to AnswerChallengeQuestion.
                                        UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("Cancel"), Language.Get("ButtonOk"), AnswerChallengeQuestion, entry, true, FEQuestion.Characters.None);
                                }
                        }
                }
        }

        private void AnswerChallengeQuestion(int answer, object userData)
        {
                // Only answer 2 goes on to the challenge; any other answer returns without acting.
                if (answer != 2)
                {
                        return;
                }

                FESendChallengeScreen.ListEntry entry = userData as FESendChallengeScreen.ListEntry;

                FEHUD2Leaderboard leaderboard = pages.userData as FEHUD2Leaderboard;

                // Sends the challenge with the results screen's best score, fresh score metadata
                // from the level manager and the leaderboard that owns this list.
                UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.DoChallenge(entry, UtilsMonoSceneSingleton<FEResultsScreen>.Instance.GetBestScore(), UtilsMonoSceneSingleton<TFLevelManager>.Instance.CreateScoreMetaData(), leaderboard.leaderboard);
        }
}
