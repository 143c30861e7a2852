/*
 * Shows the top score lists ten entries per page and remembers a page number for each list. Stick
 * up and down step through pages with wrap-around, X jumps to the page holding the signed-in
 * gamer's entry, and Y returns to the first page. These actions work only while the current list
 * has more than ten entries; any other input goes to the base dialog, which can switch lists.
 * After a list switch, the two flags that gate paging and the own-page jump are recomputed. The
 * control hints are drawn only when paging is possible and no show or hide animation is running.
 */
using System;
using GameLib.Animation;
using GameLib.GamePad;
using GameLib.UI;
using Kuchibi.Properties;
using Kuchibi.Scene;
using Kuchibi.TopScore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Kuchibi.UI {
    public class TopScoresDialog : ScoreListDialogBase {
        #region constants
        private const int PAGE_SIZE = 10;
        #endregion
        #region non-static fields
        /// <summary>
        /// Current page per score list index, so each list keeps its own page while switching
        /// between lists; the size must cover every index that mScoreListIndex can take. Twelve
        /// slots, one per score list index; an index of 12 or more would throw. Created with the
        /// field, because the base constructor already fills the page.
        /// </summary>
        private int[] mPageNumber = new int[12];
        /// <summary>
        /// Captured once in the constructor and used for every own-entry lookup afterwards.
        /// </summary>
        private String mGamertag;
        private bool mHasCurrentGamerScoreInList;
        /// <summary>
        /// True when the current list holds more than PAGE_SIZE entries; it gates all four paging
        /// actions and the hints.
        /// </summary>
        private bool mHasMoreThanOnePage;
        private LineContainer mUpDownCtrl;
        private LineElem mFirstPageCtrl;
        private LineElem mOwnPageCtrl;
        private ButtonControl mXButton;
        private ButtonControl mYButton;
        #endregion
        #region static fields
        public static bool sIntroMessageWasDisplayed = false;
        #endregion
        #region non-static fields

        /// <summary>
        /// Reused buffer that fillPage refills for each page; slots with no entry are null.
        /// </summary>
        private KuchibiTopScoreEntry[] mEntryPage = new KuchibiTopScoreEntry[PAGE_SIZE];
        #endregion

        #region constructors
        public TopScoresDialog(KuchibiGame myGame)
            : base(myGame) {

            mXButton = ButtonControl.getControl(ButtonControl.Bt.X);
            mYButton = ButtonControl.getControl(ButtonControl.Bt.Y);

            // All hints are right-aligned at x 934 (1294 - 360). The up/down hint is placed first,
            // against y 634, and the first-page and own-page hints are each moved up from the
            // previous position by an amount taken from their bounds plus 20.
            mUpDownCtrl = new LineContainer();
            mUpDownCtrl.setTextAttributes(myGame.XBoxStickArrowsUpDownFont, 0.5f, Color.White, Align.RIGHT);
            mUpDownCtrl.addHorzPadding(5);
            mUpDownCtrl.addText("a");
            mUpDownCtrl.addBreak();
            mUpDownCtrl.setTextAttributes(myGame.XBoxSticksFont, 0.5f, Color.White);
            mUpDownCtrl.addText("a"); // Xbox stick
            mUpDownCtrl.setTextAttributes(myGame.SmallFont, 0.75f, KuchibiGame.DIALOG_TITLE_COLOR);
            mUpDownCtrl.addText(" " + Resources.topscoresDialog_msg_pageUpDown);
            mUpDownCtrl.addBreak();
            mUpDownCtrl.setTextAttributes(myGame.XBoxStickArrowsUpDownFont, 0.5f, Color.White);
            mUpDownCtrl.addHorzPadding(5);
            mUpDownCtrl.addText("b");
            mUpDownCtrl.calcBounds();
            float yPos = (634) - mUpDownCtrl.Bounds.Y;
            mUpDownCtrl.setPos(new Vector2(1294 - 360, yPos));

            mFirstPageCtrl = new LineElem();
            mFirstPageCtrl.addElems(new PaddingElem(4, 0));
            mFirstPageCtrl.addElems(myGame.SmallFont, 1f, Color.White, ((char)0x83).ToString());
            mFirstPageCtrl.addElems(myGame.SmallFont, 0.75f, KuchibiGame.DIALOG_TITLE_COLOR, " " + Resources.topscoresDialog_msg_showFirstRank);
            mFirstPageCtrl.updateBounds();
            yPos -= mFirstPageCtrl.Bounds.Y + 20 - myGame.XBoxStickArrowsUpDownFont.MeasureString("a").Y*0.5f;
            mFirstPageCtrl.setPosInfo(new Vector2(1294 - 360, yPos), 0f, Align.RIGHT);
            mFirstPageCtrl.updatePos();

            mOwnPageCtrl = new LineElem();
            mOwnPageCtrl.addElems(new PaddingElem(4, 0));
            mOwnPageCtrl.addElems(myGame.SmallFont, 1f, Color.White, ((char)0x82).ToString());
            mOwnPageCtrl.addElems(myGame.SmallFont, 0.75f, KuchibiGame.DIALOG_TITLE_COLOR, " " + Resources.topscoresDialog_msg_showOwnRank);
            mOwnPageCtrl.updateBounds();
            yPos -= mOwnPageCtrl.Bounds.Y + 20;
            mOwnPageCtrl.setPosInfo(new Vector2(1294 - 360, yPos), 0f, Align.RIGHT);
            mOwnPageCtrl.updatePos();

            mGamertag = mMyGame.GameInitComponent.Gamertag;
            determineIfCurrentGamerIsInList();
            // Only the starting list is checked here; update repeats both checks whenever the list
            // changes.
            mHasMoreThanOnePage = mMyGame.TopScores.getListSize(mScoreListIndex) > PAGE_SIZE;
        }
        #endregion
        #region non-static methods
        protected override String getTitle() {
            return Resources.topscoresDialog_title;
        }

        /// <summary>
        /// Rows come from the current page of the current list. The first place is page times 10,
        /// and each of the four columns is one newline-separated string. A missing entry adds a
        /// single space, so all columns keep the same row count. Ranks are shown 1-based: on page
        /// 2, row i = 3 shows 3 + 1 + 20 = 24.
        /// </summary>
        protected override Representation getHighscoreListRepresentation() {
            Representation res = new Representation();
            int firstPlace = mPageNumber[mScoreListIndex] * PAGE_SIZE;
            mMyGame.TopScores.fillPage(mScoreListIndex, firstPlace, mEntryPage);
            for (int i = 0; i < mEntryPage.Length; i++) {
                if (i > 0) {
                    res.mRankColumn += "\n";
                    res.mGamertagColumn += "\n";
                    res.mScoreColumn += "\n";
                    res.mLevelColumn += "\n";
                }
                KuchibiTopScoreEntry eEntry = mEntryPage[i];
                if (eEntry == null) {
                    res.mRankColumn += " ";
                    res.mGamertagColumn += " ";
                    res.mScoreColumn += " ";
                    res.mLevelColumn += " ";
                    continue;
                }
                res.mRankColumn += (i + 1 + firstPlace);
                res.mGamertagColumn += eEntry.Gamertag;
                res.mScoreColumn += eEntry.Score.ToString("N0");
                res.mLevelColumn += eEntry.Level;
            }
            return res;
        }

        public override void update(GamePadState pad, float elapsedSeconds) {
            // While a page change animates, input is ignored and only the animation advances.
            if (mBrowseAnimation.isRunning()) {
                mBrowseAnimation.update(elapsedSeconds);
                return;
            }

            StickControl.Dir dir = mLeftStick.getStickDirection2UpDown(pad, elapsedSeconds);
            // The branches exclude each other, so at most one action is taken per update, with the
            // stick checked before the buttons.
            if (mHasMoreThanOnePage && dir == StickControl.Dir.UP) {
                mPageNumber[mScoreListIndex]--;
                if (mPageNumber[mScoreListIndex] < 0) {
                    // Stepping up from page 0 wraps to the last page, (size - 1) / 10. With 35
                    // entries that is 34 / 10 = 3, the page showing ranks 31 to 35.
                    mPageNumber[mScoreListIndex] = (mMyGame.TopScores.getListSize(mScoreListIndex) - 1) / PAGE_SIZE;
                }
                setDisplayTexts();
                browse(BrowseDir.UP);
                mMyGame.SoundBank.PlayCue("Menu Change");
            } else if (mHasMoreThanOnePage && dir == StickControl.Dir.DOWN) {
                mPageNumber[mScoreListIndex]++;
                // Stepping past the last page wraps back to page 0.
                if (mPageNumber[mScoreListIndex] > (mMyGame.TopScores.getListSize(mScoreListIndex) - 1) / PAGE_SIZE) {
                    mPageNumber[mScoreListIndex] = 0;
                }
                setDisplayTexts();
                browse(BrowseDir.DOWN);
                mMyGame.SoundBank.PlayCue("Menu Change");
            } else if (mHasMoreThanOnePage && mXButton.isTriggered(pad, elapsedSeconds)) {
                // X does nothing unless the gamer has an entry in this list, so indexOf below does
                // not return -1.
                if (mHasCurrentGamerScoreInList) {
                    //only carry out operation if current gamer has score entry
                    int currentPage = mPageNumber[mScoreListIndex];
                    // The page is the entry's zero-based index divided by 10; for example, index
                    // 27 gives page 2.
                    mPageNumber[mScoreListIndex] = mMyGame.TopScores.indexOf(mScoreListIndex, mGamertag) / PAGE_SIZE;
                    setDisplayTexts();
                    // The browse direction follows the page change; when the gamer is already on
                    // that page, the DOWN animation is used.
                    if (currentPage > mPageNumber[mScoreListIndex]) {
                        //current page goes up
                        browse(BrowseDir.UP);
                    } else {
                        //current page goes down
                        browse(BrowseDir.DOWN);
                    }
                    mMyGame.SoundBank.PlayCue("Menu Change");
                }
            } else if (mHasMoreThanOnePage && mYButton.isTriggered(pad, elapsedSeconds)) {
                mPageNumber[mScoreListIndex] = 0;
                setDisplayTexts();
                browse(BrowseDir.UP);
                mMyGame.SoundBank.PlayCue("Menu Change");
            } else {
                // Only the base update can switch lists, so the flags are refreshed only when the
                // index differs afterwards.
                int oldScoreListIndex = mScoreListIndex;
                base.update(pad, elapsedSeconds);
                if (oldScoreListIndex != mScoreListIndex) {
                    determineIfCurrentGamerIsInList();
                    mHasMoreThanOnePage = mMyGame.TopScores.getListSize(mScoreListIndex) > PAGE_SIZE;
                }
            }
        }

        public override void draw() {
            base.draw();
            // The own-page hint needs both flags, matching the conditions of the X action.
            if (!mShowAnimation.isRunning() && !mHideAnimation.isRunning()) {
                if (mHasMoreThanOnePage) {
                    mUpDownCtrl.draw(mSpriteBatch);
                    mFirstPageCtrl.draw(mSpriteBatch);
                    if (mHasCurrentGamerScoreInList) {
                        mOwnPageCtrl.draw(mSpriteBatch);
                    }
                }
            }
        }

        /// <summary>
        /// The gamer counts as listed only when a player is present, signed in to Live, and the
        /// stored gamertag is found in the current list; without a Live sign-in the flag stays
        /// false even if the gamertag appears.
        /// </summary>
        private void determineIfCurrentGamerIsInList() {
            SignedInGamer trialGamer = mMyGame.GameInitComponent.Player;
            mHasCurrentGamerScoreInList = trialGamer != null && trialGamer.IsSignedInToLive
                && mMyGame.TopScores.indexOf(mScoreListIndex, mGamertag) != -1;
        }
        #endregion
    }
}
