/*
 * Drives a high-score dialog showing one of twelve score tables, picked by mScoreListIndex, where
 * index / 3 selects one of four modes and index % 3 one of three difficulties. Subclasses supply
 * the title and, for the current index, four column texts with one row per line; setDisplayTexts
 * swaps the two Content buffers and lays those texts out into the new current one. Pushing the
 * left stick left or right wraps the index, rebuilds the texts and starts a browse animation
 * during which draw slides the old and new tables through a scissor-clipped area using two
 * translation offsets. While that animation runs, update only advances it; B or Back starts the
 * hide animation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib.GamePad;
using GameLib.UI;
using Kuchibi.Properties;
using GameLib.Animation;

namespace Kuchibi.UI {
    public abstract class ScoreListDialogBase : Dialog2DBase {
        /// <summary>
        /// Column texts for one table; each string holds one row per line separated by '\n', and
        /// setDisplayTexts indexes the other three columns by the rank column's line count, so each
        /// must have at least that many lines.
        /// </summary>
        public struct Representation {
            public string mRankColumn;
            public string mGamertagColumn;
            public string mScoreColumn;
            public string mLevelColumn;
        }

        protected const int GAP = 10;
        /// <summary>
        /// LEFT_X plus BOARD_WIDTH gives RIGHT_X (376 + 548 = 904); the table's columns are laid
        /// out between these two x values.
        /// </summary>
        protected const float BOARD_WIDTH = 548.0f;
        protected const float LEFT_X = 376.0f;
        protected const float RIGHT_X = 904.0f;

        /// <summary>
        /// Extra space added under every row; the two browse constants are passed straight to
        /// GenericAnimation.change in browse.
        /// </summary>
        private const float VERT_PADDING_BETWEEN_ROWS = 2.0f;
        private const float BROWSE_SPEED = 0.25f;
        private const float BROWSE_ANIMATION_FACTOR = 0.5f;

        protected enum BrowseDir { LEFT, RIGHT, UP, DOWN }

        /// <summary>
        /// One fully laid-out table, subtitle plus four columns; two instances exist so the
        /// outgoing table can still be drawn while the incoming one slides in.
        /// </summary>
        private class Content {
            public LineContainer mSubTitle;
            public LineContainer mRankColumn;
            public LineContainer mGamertagColumn;
            public LineContainer mScoreColumn;
            public LineContainer mLevelColumn;

            public Content() {
                mSubTitle = new LineContainer();
                mRankColumn = new LineContainer();
                mGamertagColumn = new LineContainer();
                mScoreColumn = new LineContainer();
                mLevelColumn = new LineContainer();
            }
        }

        private ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
        private ButtonControl mBackButton = ButtonControl.getControl(ButtonControl.Bt.BACK);
        protected StickControl mLeftStick = StickControl.getControl(StickControl.St.LEFT);

        private Rectangle mScissorRectForLeftRight = new Rectangle(
                (int)LEFT_X - 10,
                86,
                (int)BOARD_WIDTH,
                (int)BOARD_WIDTH);

        private Rectangle mScissorRectForUpDown = new Rectangle(
                (int)LEFT_X - 10,
                86,
                (int)BOARD_WIDTH,
                (int)BOARD_WIDTH);

        /// <summary>
        /// Kept in 0 to 11 by the wrap-around in update; index 7 means mode 7 / 3 = 2 (SURVIVAL)
        /// with difficulty 7 % 3 = 1 (MEDIUM).
        /// </summary>
        protected int mScoreListIndex;

        protected KuchibiGame mMyGame;

        /// <summary>
        /// setDisplayTexts swaps these two every time it runs, so right after a change
        /// mPreviousContent holds the table that was on screen before.
        /// </summary>
        private Content mCurrentContent;
        private Content mPreviousContent;

        private LineElem mBackCtrl;
        private LineElem mNextCtrl;

        private Texture2D mStripTexture;

		/// <summary>
		/// Runs from 0 to 1 during a page change; while it runs, update ignores input and draw
		/// applies the two offsets below.
		/// </summary>
		protected GenericAnimation mBrowseAnimation;
        private BrowseDir mBrowseDir;
        /// <summary>
        /// Translations for the incoming and outgoing tables, recomputed by setBrowseAnimationValue
        /// on each animation step.
        /// </summary>
        private Vector3 mCurrentOffset;
        private Vector3 mPreviousOffset;

        public ScoreListDialogBase(KuchibiGame myGame)
            : base("Menu Select", myGame) {

            mMyGame = myGame;

            Background = new UIBackground("Images/Boards/boardLevel1", Color.White, 0, myGame.Content);

            mStripTexture = myGame.Content.Load<Texture2D>("Images/hudStrips");

            // Both page hints share this line, the back hint left-aligned at LEFT_X - 10 and the
            // next hint right-aligned at RIGHT_X + 10, so together they span the table's width.
            float backCtrlY = 654.0f;

            mBackCtrl = new LineElem();
            mBackCtrl.addElems(myGame.XBoxStickArrowsLeftRightFont, 0.5f
                , Color.White, "a");
            mBackCtrl.addElems(myGame.XBoxSticksFont, 0.5f
                , Color.White, "a");
            mBackCtrl.addElems(myGame.SmallFont, 0.75f
                , KuchibiGame.DIALOG_TITLE_COLOR, " " + Resources.msg_previousPage);
            mBackCtrl.setPosInfo(new Vector2(LEFT_X - 10, backCtrlY), 0, GameLib.UI.Align.LEFT);
            mBackCtrl.updateBounds();
            mBackCtrl.updatePos();

            mNextCtrl = new LineElem();
            mNextCtrl.addElems(myGame.SmallFont, 0.75f
                , KuchibiGame.DIALOG_TITLE_COLOR, Resources.msg_nextPage + " ");
            mNextCtrl.addElems(myGame.XBoxSticksFont, 0.5f
                , Color.White, "a");
            mNextCtrl.addElems(myGame.XBoxStickArrowsLeftRightFont, 0.5f
                , Color.White, "b");
            mNextCtrl.setPosInfo(new Vector2(RIGHT_X + 10, backCtrlY), 0, GameLib.UI.Align.RIGHT);
            mNextCtrl.updateBounds();
            mNextCtrl.updatePos();

            Anchor = Anchor.TOP_CENTER;
            mPadding = 0.0f;

            // The title must be added and measured before setDisplayTexts, which places the
            // subtitle 20 pixels below mLines.Bounds.Y.
            mLines.setTextAttributes(mMyGame.LargeFont, KuchibiGame.DIALOG_TITLE_COLOR);
            // getTitle and getHighscoreListRepresentation are called from this constructor, before
            // any subclass constructor body runs, so their overrides must not rely on state set
            // there.
            mLines.addText(getTitle());
            calcBoundsAndPositions();

            // Both buffers must exist before setDisplayTexts, which swaps them and fills whichever
            // ends up current.
            mCurrentContent = new Content();
            mPreviousContent = new Content();

            setDisplayTexts();

            mScissorRectForLeftRight = new Rectangle(
                (int)LEFT_X - 10,
                86,
                (int)BOARD_WIDTH,
                (int)BOARD_WIDTH);

            // Up/down browsing clips below the subtitle: the top moves down by the subtitle height
            // and the height shrinks by the same amount, so a 30-pixel subtitle gives a rect
            // starting at y 116 that is 518 high.
            mScissorRectForUpDown = new Rectangle(
                (int)LEFT_X - 10,
                (int)(86.0f + mCurrentContent.mSubTitle.Bounds.Y),
                (int)BOARD_WIDTH,
                (int)(BOARD_WIDTH - mCurrentContent.mSubTitle.Bounds.Y));

			mBrowseAnimation = new GenericAnimation();

            Dialog.createDialogShowHideAnimations(this, delegate (float totalProgress) {
                mMyGame.Dialogs.hideCurrentDialog();
            });
        }

        /// <summary>
        /// Hides the game background's title sprite while this dialog is up; dialogWasHidden shows
        /// it again.
        /// </summary>
        public override void showDialog() {
            mMyGame.Background.hideTitleSprite();
            base.showDialog();
        }

        public override void dialogWasHidden() {
            mMyGame.Background.showTitleSprite();
        }

        protected abstract string getTitle();
        protected abstract Representation getHighscoreListRepresentation();

        public override void update(GamePadState pad, float elapsedSeconds) {
            // browse animation is playing
            if (mBrowseAnimation.isRunning()) {
                // the browse animation is updated
                mBrowseAnimation.update(elapsedSeconds);
                // Returning here blocks stick and button input until the slide ends, so a new page
                // change can't reset the offsets mid-slide.
                return;
            }

            // From here the animation is NOT running

            StickControl.Dir dir = mLeftStick.getStickDirection2LeftRight(pad, elapsedSeconds);
            // Left wraps 0 to 11 and right wraps 11 to 0. Texts are rebuilt before browse so the
            // swap in setDisplayTexts has already moved the outgoing table into mPreviousContent
            // for the slide.
            if (dir == StickControl.Dir.LEFT) {
                mScoreListIndex--;
                if (mScoreListIndex < 0) {
                    mScoreListIndex = 11;
                }
                setDisplayTexts();
                browse(BrowseDir.LEFT);
                mMyGame.SoundBank.PlayCue("Menu Change");
            } else if (dir == StickControl.Dir.RIGHT) {
                mScoreListIndex++;
                if (mScoreListIndex >= 12) {
                    mScoreListIndex = 0;
                }
                setDisplayTexts();
                browse(BrowseDir.RIGHT);
                mMyGame.SoundBank.PlayCue("Menu Change");
            } else if (mBButton.isTriggered(pad, elapsedSeconds)
                || mBackButton.isTriggered(pad, elapsedSeconds)) {
                // B and Back both close the dialog by starting the hide animation.
                mHideAnimation.start();
                mMyGame.SoundBank.PlayCue(mSelectSoundName);
            }
        }

        public override void draw() {
            base.draw();

            if (mBrowseAnimation.isRunning()) {
                bool bTopBottomBrowse = mBrowseDir == BrowseDir.UP || mBrowseDir == BrowseDir.DOWN;

                // The batch opened by the base draw is ended so the scissor rectangle and a
                // per-table translation can go into fresh batches; the last Begin below reopens it
                // with the dialog's own transform for the rest of draw.
                mSpriteBatch.End();

                // Left/right clipping includes the subtitle row because the subtitle slides with
                // its table; up/down clipping leaves it out.
                if (bTopBottomBrowse) {
                    mMyGame.GraphicsDevice.ScissorRectangle = mScissorRectForUpDown;
                } else {
                    mMyGame.GraphicsDevice.ScissorRectangle = mScissorRectForLeftRight;
                }

                mMyGame.GraphicsDevice.RenderState.ScissorTestEnable = true;

                mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend
                    , SpriteSortMode.Deferred
                    , SaveStateMode.SaveState
                    , Matrix.CreateTranslation(mPreviousOffset));

                // On horizontal browses the old subtitle slides out with its table; on vertical
                // ones only the rows move, and the current subtitle is drawn once, unclipped,
                // after the scissor test is switched off.
                if (!bTopBottomBrowse) {
                    mPreviousContent.mSubTitle.draw(mSpriteBatch);
                }

                mPreviousContent.mRankColumn.draw(mSpriteBatch);
                mPreviousContent.mGamertagColumn.draw(mSpriteBatch);
                mPreviousContent.mScoreColumn.draw(mSpriteBatch);
                mPreviousContent.mLevelColumn.draw(mSpriteBatch);

                mSpriteBatch.End();

                mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend
                    , SpriteSortMode.Deferred
                    , SaveStateMode.SaveState
                    , Matrix.CreateTranslation(mCurrentOffset));

                if (!bTopBottomBrowse) {
                    mCurrentContent.mSubTitle.draw(mSpriteBatch);
                }

                mCurrentContent.mRankColumn.draw(mSpriteBatch);
                mCurrentContent.mGamertagColumn.draw(mSpriteBatch);
                mCurrentContent.mScoreColumn.draw(mSpriteBatch);
                mCurrentContent.mLevelColumn.draw(mSpriteBatch);

                mSpriteBatch.End();

                // Scissor testing is turned off before reopening the normal batch, so the
                // subtitle, hints and strip drawn after this are not clipped.
                mMyGame.GraphicsDevice.RenderState.ScissorTestEnable = false;

                mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred
                    , SaveStateMode.SaveState, getTransformMatrix());

                if (bTopBottomBrowse) {
                    mCurrentContent.mSubTitle.draw(mSpriteBatch);
                }


            } else {
                mCurrentContent.mSubTitle.draw(mSpriteBatch);

                mCurrentContent.mRankColumn.draw(mSpriteBatch);
                mCurrentContent.mGamertagColumn.draw(mSpriteBatch);
                mCurrentContent.mScoreColumn.draw(mSpriteBatch);
                mCurrentContent.mLevelColumn.draw(mSpriteBatch);
            }

            // Page hints and the back strip are drawn only once the dialog has finished showing
            // and while it isn't hiding.
            if (!mShowAnimation.isRunning() && !mHideAnimation.isRunning()) {
                mBackCtrl.draw(mSpriteBatch);
                mNextCtrl.draw(mSpriteBatch);

                Dialog.drawBackStrip(mSpriteBatch, mStripTexture, mMyGame);
            }
        }

        /// <summary>
        /// Every column gets a header row and then one row per line of the representation, with the
        /// rows of the GameInitComponent gamertag in yellow; columns are measured after filling and
        /// then placed: rank at LEFT_X, gamertag 10 pixels to its right, level right-aligned to
        /// RIGHT_X and score 10 pixels left of level.
        /// </summary>
        protected void setDisplayTexts() {
            Content temp = mPreviousContent;
            mPreviousContent = mCurrentContent;
            mCurrentContent = temp;

            mCurrentContent.mSubTitle.clearLines();
            mCurrentContent.mSubTitle.setTextAttributes(mMyGame.StandardFont
                , KuchibiGame.DIALOG_CHOICE_COLOR);
            mCurrentContent.mSubTitle.addText(string.Format(Resources.highscoresDialog_subTitle
                , getModeTextForCurrentListIndex()
                , getDifficultyTextForCurrentListIndex()));
            mCurrentContent.mSubTitle.calcBounds();
            // Centres the subtitle on x 640: a subtitle 300 wide starts at 490.
            mCurrentContent.mSubTitle.setPos(new Vector2(640.0f - mCurrentContent.mSubTitle.Bounds.X / 2
                , mLines.Bounds.Y + 20.0f));

            base.Background.setCenteredDestinationWithOriginalTextureSize();

            // Rows start right under the subtitle, which itself sits 20 pixels below the title's
            // bounds height.
            float posY = mLines.Bounds.Y + 20.0f + mCurrentContent.mSubTitle.Bounds.Y;

            Representation rep = getHighscoreListRepresentation();

            // split output texts by line ending
            string[] rankColumn = rep.mRankColumn.Split('\n');
            string[] gamertagColumn = rep.mGamertagColumn.Split('\n');
            string[] levelColumn = rep.mLevelColumn.Split('\n');
            string[] scoreColumn = rep.mScoreColumn.Split('\n');

            // create the lines of the table
            mCurrentContent.mRankColumn.clearLines();
            mCurrentContent.mRankColumn.setTextAttributes(mMyGame.SmallFont
                , KuchibiGame.DIALOG_CHOICE_COLOR, GameLib.UI.Align.LEFT);
            mCurrentContent.mRankColumn.addText("#");
            mCurrentContent.mRankColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

            mCurrentContent.mGamertagColumn.clearLines();
            mCurrentContent.mGamertagColumn.setTextAttributes(mMyGame.SmallFont
                , KuchibiGame.DIALOG_CHOICE_COLOR, GameLib.UI.Align.LEFT);
            mCurrentContent.mGamertagColumn.addText(Resources.highscoresDialog_msg_gamertag);
            mCurrentContent.mGamertagColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

            // The widest allowed level text is the width of "9999"; longer values are shrunk by
            // addTextInsideOfMaxLen to fit.
            Vector2 levelMaxMeasure = mMyGame.SmallFont.MeasureString("9999");
            mCurrentContent.mLevelColumn.clearLines();
            mCurrentContent.mLevelColumn.setTextAttributes(mMyGame.SmallFont
                , KuchibiGame.DIALOG_CHOICE_COLOR, GameLib.UI.Align.RIGHT);
            mCurrentContent.mLevelColumn.addText(Resources.highscoresDialog_msg_level);
            mCurrentContent.mLevelColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

            // The score limit is a ten-digit number formatted with group separators for the
            // current culture, e.g. "9,999,999,999" in English.
            Vector2 scoreMaxMeasure = mMyGame.SmallFont.MeasureString(9999999999L.ToString("N0"));
            mCurrentContent.mScoreColumn.clearLines();
            mCurrentContent.mScoreColumn.setTextAttributes(mMyGame.SmallFont
                , KuchibiGame.DIALOG_CHOICE_COLOR, GameLib.UI.Align.RIGHT);
            mCurrentContent.mScoreColumn.addText(Resources.highscoresDialog_msg_score);
            mCurrentContent.mScoreColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

            for (int i = 0; i < rankColumn.Length; i++) {
                // Matching is by exact string, so every row whose gamertag equals the player's is
                // drawn yellow in all four columns; other rows are white.
                bool playerRep = gamertagColumn[i] == mMyGame.GameInitComponent.Gamertag;

                if (playerRep) {
                    // Attributes are set again before each row because the colour can change from
                    // one row to the next.
                    mCurrentContent.mRankColumn.setTextAttributes(mMyGame.SmallFont
                    , Color.Yellow, GameLib.UI.Align.LEFT);
                } else {
                    mCurrentContent.mRankColumn.setTextAttributes(mMyGame.SmallFont
                    , Color.White, GameLib.UI.Align.LEFT);
                }
                mCurrentContent.mRankColumn.addText(rankColumn[i]);
                mCurrentContent.mRankColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

                if (playerRep) {
                    mCurrentContent.mGamertagColumn.setTextAttributes(mMyGame.SmallFont
                        , Color.Yellow, GameLib.UI.Align.LEFT);
                } else {
                    mCurrentContent.mGamertagColumn.setTextAttributes(mMyGame.SmallFont
                        , Color.White, GameLib.UI.Align.LEFT);
                }
                mCurrentContent.mGamertagColumn.addText(gamertagColumn[i]);
                mCurrentContent.mGamertagColumn.addVertPadding(VERT_PADDING_BETWEEN_ROWS);

                addTextInsideOfMaxLen(mCurrentContent.mLevelColumn, levelColumn[i], levelMaxMeasure
                    , playerRep ? Color.Yellow : Color.White);
                addTextInsideOfMaxLen(mCurrentContent.mScoreColumn, scoreColumn[i], scoreMaxMeasure
                    , playerRep ? Color.Yellow : Color.White);
            }

            // Each column is placed only after calcBounds because its x depends on measured
            // widths; a rank column 30 wide puts the gamertags at 376 + 30 + 10 = 416.
            mCurrentContent.mRankColumn.calcBounds();
            mCurrentContent.mRankColumn.setPos(new Vector2(LEFT_X, posY));

            mCurrentContent.mGamertagColumn.calcBounds();
            mCurrentContent.mGamertagColumn.setPos(new Vector2(LEFT_X
                + mCurrentContent.mRankColumn.Bounds.X + 10, posY));

            mCurrentContent.mLevelColumn.calcBounds();
            mCurrentContent.mLevelColumn.setPos(new Vector2(RIGHT_X
                - mCurrentContent.mLevelColumn.Bounds.X, posY));

            mCurrentContent.mScoreColumn.calcBounds();
            // Score right-aligns 10 pixels left of the level column: level width 40 and score
            // width 120 give x = 904 - 40 - 10 - 120 = 734.
            mCurrentContent.mScoreColumn.setPos(new Vector2(RIGHT_X
                - mCurrentContent.mLevelColumn.Bounds.X - 10 - mCurrentContent.mScoreColumn.Bounds.X, posY));
        }

        /// <summary>
        /// Lowers the scale in steps of 0.01 until the text's width fits maxMeasure.X, then centres
        /// the smaller line by splitting the lost height above and below it: scale 0.8 with a max
        /// height of 30 puts 3 pixels above and 3 + 2 = 5 below.
        /// </summary>
        private void addTextInsideOfMaxLen(LineContainer container, string text
            , Vector2 maxMeasure, Color col) {
            float scale = 1.0f;
            float padding = VERT_PADDING_BETWEEN_ROWS;
            while(mMyGame.SmallFont.MeasureString(text).X * scale > maxMeasure.X) {
                scale -= 0.01f;
            } if (scale < 1.0f) {
                float smallerHeight = (maxMeasure.Y * (1.0f - scale)) / 2.0f;
                container.addVertPadding(smallerHeight);
                padding += smallerHeight;
            }
            container.setTextAttributes(mMyGame.SmallFont, scale, col);
            container.addText(text);
            container.addVertPadding(padding);
        }

        private string getModeTextForCurrentListIndex() {
            // Integer division maps 0-2 to MARATHON, 3-5 to TIMER, 6-8 to SURVIVAL and 9-11 to
            // SCRAMBLE; the default only covers values outside 0 to 11.
            switch(mScoreListIndex / 3) {
                case 0:
                    return KuchibiGame.getTextForMode(Mode.MARATHON);
                case 1:
                    return KuchibiGame.getTextForMode(Mode.TIMER);
                case 2:
                    return KuchibiGame.getTextForMode(Mode.SURVIVAL);
                case 3:
                    return KuchibiGame.getTextForMode(Mode.SCRAMBLE);
                default:
                    return KuchibiGame.getTextForMode(Mode.MARATHON);
            }
        }

        private string getDifficultyTextForCurrentListIndex() {
            // The remainder cycles EASY, MEDIUM, HARD within each mode; for a non-negative index
            // the default case is never reached.
            switch (mScoreListIndex % 3) {
                case 0:
                    return KuchibiGame.getTextForDifficulty(GameDataBase.Difficulty.EASY);
                case 1:
                    return KuchibiGame.getTextForDifficulty(GameDataBase.Difficulty.MEDIUM);
                case 2:
                    return KuchibiGame.getTextForDifficulty(GameDataBase.Difficulty.HARD);
                default:
                    return KuchibiGame.getTextForDifficulty(GameDataBase.Difficulty.EASY);
            }
        }

        /// <summary>
        /// setDisplayTexts must already have run so mPreviousContent holds the outgoing table; the
        /// offsets are zeroed and the animation restarted, calling setBrowseAnimationValue with
        /// values from 0 to 1.
        /// </summary>
        protected void browse(BrowseDir browseDir) {
            mBrowseDir = browseDir;
            mPreviousOffset = Vector3.Zero;
            mCurrentOffset = Vector3.Zero;
            mBrowseAnimation.change(setBrowseAnimationValue, BROWSE_SPEED, BROWSE_ANIMATION_FACTOR, 0, 1);
        }

        /// <summary>
        /// Moves the old table one board width away and brings the new one in from the opposite
        /// side; for LEFT at 0.25 the old table's x is 137 and the new one's is -411, and at 1 they
        /// are 548 and 0.
        /// </summary>
        public void setBrowseAnimationValue(float currentValue) {
            switch (mBrowseDir) {
                case BrowseDir.LEFT:
                    mPreviousOffset.X = currentValue * BOARD_WIDTH;
                    mCurrentOffset.X = (currentValue - 1) * BOARD_WIDTH;
                    break;
                case BrowseDir.RIGHT:
                    mPreviousOffset.X = -currentValue * BOARD_WIDTH;
                    mCurrentOffset.X = (1.0f - currentValue) * BOARD_WIDTH;
                    break;
                case BrowseDir.UP:
                    mPreviousOffset.Y = currentValue * BOARD_WIDTH;
                    mCurrentOffset.Y = (currentValue - 1) * BOARD_WIDTH;
                    break;
                case BrowseDir.DOWN:
                    mPreviousOffset.Y = -currentValue * BOARD_WIDTH;
                    mCurrentOffset.Y = (1.0f - currentValue) * BOARD_WIDTH;
                    break;
            }
        }
    }
}
