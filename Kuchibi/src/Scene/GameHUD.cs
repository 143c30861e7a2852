/*
 * Abstract in-game HUD that lays out a level panel on the left and a score and difficulty panel on
 * the right, each made of texts on background strips, plus a thin bar showing how much of the
 * current level is done. init builds all elements for a game, sizes each strip to its widest text,
 * moves the left group 320 pixels left and the right group 320 pixels right, and registers one
 * show/hide animation per group with the opposite offset. Subclasses add more left-side elements
 * through two hooks that init calls. While playing, showStatus and setScore refresh level
 * progress, level color, level number and the ticking score.
 */
using System;
using GameLib.Animation;
using Kuchibi.Stones;
using Kuchibi.Properties;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Kuchibi.Scene {
    public abstract class GameHUD : HUD {

        #region nested classes

        /// <summary>
        /// Progress bar drawn as a white pixel stretched over a 2-pixel-high rectangle at y 185.
        /// Its width starts at 0, so nothing is drawn until setSize gives it a positive width. It
        /// implements the move target interface so the show/hide animation can slide it with the
        /// left group.
        /// </summary>
        private class LevelCompleteProgressBar : MoveAnimationTarget2D {
            private Vector2 mBasePos;
            private Rectangle mLevelCompleteBarDestRect;
            private Texture2D mWhitePixel;

            public LevelCompleteProgressBar(KuchibiGame myGame) {
                mWhitePixel = myGame.Content.Load<Texture2D>("Images/white");
                mLevelCompleteBarDestRect = new Rectangle(0, 185, 0, 2);
                mBasePos = new Vector2(0, 185);
            }

            public void draw(SpriteBatch spriteBatch) {
                if (mLevelCompleteBarDestRect.Width > 0) {
                    spriteBatch.Draw(mWhitePixel, mLevelCompleteBarDestRect, null, LEVEL_PROGRESS_COLOR);
                }
            }

            public void setSize(int width) {
                mLevelCompleteBarDestRect.Width = width;
            }

            #region MoveAnimationTarget2D implementation

            public Vector2 Pos {
                get {
                    return mBasePos;
                }
            }

            /// <summary>
            /// Only the rectangle's X follows the new position and its Y stays at 185, so a Y value
            /// such as the NaN passed by setLevelProgress is kept in Pos but does not affect
            /// drawing.
            /// </summary>
            public void setPos(float x, float y) {
                mBasePos.X = x;
                mBasePos.Y = y;
                mLevelCompleteBarDestRect.X = (int)mBasePos.X;
            }

            #endregion
        }
        #endregion

        #region constants
        protected const float SHOW_HIDE_DURATION = 1;
        protected const float SHOW_HIDE_ANIM_FACTOR = 0.75f;
        /// <summary>
        /// Lower limit for a strip's width before the 25-pixel margin is added.
        /// </summary>
        protected const int MINIMUM_STRIP_WIDTH = 125;
        protected static readonly Color LEVEL_PROGRESS_COLOR = new Color(255, 255, 255, 220);
        #endregion

        #region non-static fields
        private LevelCompleteProgressBar mLevelCompleteProgressBar;
        #endregion

        #region constructors
        public GameHUD(KuchibiGame myGame)
            : base(myGame) {

            mLevelCompleteProgressBar = new LevelCompleteProgressBar(myGame);
            // High draw order, so the HUD is drawn after components with lower values.
            DrawOrder = 2000;
        }
        #endregion

        #region non-static methods
        public override void Draw(GameTime gameTime) {
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                                    SpriteSortMode.Immediate,
                                    SaveStateMode.SaveState);

            // The base HUD content is drawn inside this batch first, so the progress bar lands on
            // top of it; immediate sorting draws in call order.
            base.Draw(gameTime);

            mLevelCompleteProgressBar.draw(mSpriteBatch);
            mSpriteBatch.End();
        }

        /// <summary>
        /// Builds the HUD from scratch: texts, strips and show/hide animations are cleared first,
        /// so calling it again for a new game does not stack elements. The left group is built and
        /// shifted before the right-side elements are added, which keeps the right elements out of
        /// the left loops and out of the left animation array.
        /// </summary>
        public virtual void init(GameDataBase.Difficulty difficulty, bool replayMode) {
            mTexts.Clear();
            //create texts
            mTexts.Add(ElemType.LEVEL, new NumberText(0, null, 0, 140, false, mMyGame.LargeFont, true, this));
            mTexts.Add(ElemType.LEVEL_TEXT, new Text(Resources.gameHUD_level, 0, 183, false, mMyGame.SmallFont, false, this));
            if (replayMode) {
                mTexts.Add(ElemType.REPLAY, new Text(Resources.gameHUD_replay, 0, 702, false, mMyGame.SmallFont, false, this));
            }
            addAdditionalLeftTexts();
            //create strips
            int powerLevelStripWidth = MINIMUM_STRIP_WIDTH;
            foreach (Text text in mTexts.Values) {
                // The strip is as wide as the widest left text (subclass texts included), at least
                // MINIMUM_STRIP_WIDTH, plus 25. Example: text widths 98.3 and 140.2 give max(125,
                // 99, 141) = 141, so the strip is 166.
                powerLevelStripWidth = Math.Max(powerLevelStripWidth, (int)Math.Ceiling(text.getWidth()));
            }
            powerLevelStripWidth += 25;
            mStrips.Clear();
            mStrips.Add(ElemType.LEVEL, new Strip(StripType.LEFT_BOTTOM, 170, powerLevelStripWidth, this));
            if (replayMode) {
                mStrips.Add(ElemType.REPLAY, new Strip(StripType.LEFT_TOP, 689, powerLevelStripWidth, this));
            }
            addAdditionalLeftStrips(powerLevelStripWidth);
            //create show/hide animations
            MoveAnimationTarget2D[] showHideMoveTargets = new MoveAnimationTarget2D[mTexts.Count + mStrips.Count + 1];
            int showHideMoveTargetsIndex = 0;
            foreach (MoveAnimationTarget2D textOrStrip in mTexts.Values) {
                // Each left element starts 320 pixels left of its layout position; the first
                // animation is given 320 for this group.
                textOrStrip.setPos(textOrStrip.Pos.X - 320, textOrStrip.Pos.Y);
                showHideMoveTargets[showHideMoveTargetsIndex] = textOrStrip;
                showHideMoveTargetsIndex++;
            }
            foreach (MoveAnimationTarget2D textOrStrip in mStrips.Values) {
                textOrStrip.setPos(textOrStrip.Pos.X - 320, textOrStrip.Pos.Y);
                showHideMoveTargets[showHideMoveTargetsIndex] = textOrStrip;
                showHideMoveTargetsIndex++;
            }
            // The bar is placed with the same -320 offset so it starts hidden with the rest of the
            // left group.
            setLevelProgress(mMyGame.SaveGame.getGameData(), -320);
            showHideMoveTargets[showHideMoveTargetsIndex] = mLevelCompleteProgressBar;
            showHideMoveTargetsIndex++;
            {
                String difficultyText = Resources.gameHUD_difficulty + " " + mMyGame.getTextForCurrentDifficulty();
                // The score text is given the measured width of 90,000,000, formatted with group
                // separators, in the large font.
                mTexts.Add(ElemType.SCORE, new NumberText(0, null, 960, 140, true, mMyGame.LargeFont, true, mMyGame.LargeFont.MeasureString(90000000.ToString("N0")).X, this));
                mTexts.Add(ElemType.SCORE_TEXT, new Text(Resources.gameHUD_score, 960, 183, true, mMyGame.SmallFont, false, this));
                mTexts.Add(ElemType.DIFFICULTY, new Text(difficultyText, 960, 702, true, mMyGame.SmallFont, false, this));
                // The score strip follows the same rule as the left strip: the wider of the score
                // and its label, at least 125, plus 25. The difficulty strip is its text width
                // plus 25, with no minimum.
                int scoreStripWidth = Math.Max(MINIMUM_STRIP_WIDTH, (int)Math.Ceiling(mTexts[ElemType.SCORE].getWidth()));
                scoreStripWidth = Math.Max(scoreStripWidth, (int)Math.Ceiling(mTexts[ElemType.SCORE_TEXT].getWidth()));
                scoreStripWidth += 25;
                mStrips.Add(ElemType.SCORE, new Strip(StripType.RIGHT_BOTTOM, 170, scoreStripWidth, this));
                mStrips.Add(ElemType.DIFFICULTY, new Strip(StripType.RIGHT_TOP, 689, (int)Math.Ceiling(mTexts[ElemType.DIFFICULTY].getWidth() + 25), this));

                MoveAnimationTarget2D[] showHideMoveTargetsRevert = new MoveAnimationTarget2D[5];
                {
                    MoveAnimationTarget2D textOrStrip = mTexts[ElemType.SCORE_TEXT];
                    // Right elements start 320 pixels to the right, matching the -320 given to
                    // their animation below.
                    textOrStrip.setPos(textOrStrip.Pos.X + 320, textOrStrip.Pos.Y);
                    showHideMoveTargetsRevert[0] = textOrStrip;
                }
                {
                    MoveAnimationTarget2D textOrStrip = mTexts[ElemType.SCORE];
                    textOrStrip.setPos(textOrStrip.Pos.X + 320, textOrStrip.Pos.Y);
                    showHideMoveTargetsRevert[1] = textOrStrip;
                }
                {
                    MoveAnimationTarget2D textOrStrip = mStrips[ElemType.SCORE];
                    textOrStrip.setPos(textOrStrip.Pos.X + 320, textOrStrip.Pos.Y);
                    showHideMoveTargetsRevert[2] = textOrStrip;
                }
                {
                    MoveAnimationTarget2D textOrStrip = mTexts[ElemType.DIFFICULTY];
                    textOrStrip.setPos(textOrStrip.Pos.X + 320, textOrStrip.Pos.Y);
                    showHideMoveTargetsRevert[3] = textOrStrip;
                }
                {
                    MoveAnimationTarget2D textOrStrip = mStrips[ElemType.DIFFICULTY];
                    textOrStrip.setPos(textOrStrip.Pos.X + 320, textOrStrip.Pos.Y);
                    showHideMoveTargetsRevert[4] = textOrStrip;
                }

                mShowHideAnimations.Clear();
                mShowHideAnimations.Add(new ShowHideAnimationInfo(320, SHOW_HIDE_DURATION, 1, showHideMoveTargets));
                mShowHideAnimations.Add(new ShowHideAnimationInfo(-320, SHOW_HIDE_DURATION, 1, showHideMoveTargetsRevert));
            }
        }

        protected virtual void addAdditionalLeftTexts() {

        }

        protected virtual void addAdditionalLeftStrips(int maxWidthLeft) {

        }

        /// <summary>
        /// The bar's width is the share of the level done, capped at 100 percent, of the strip's
        /// straight part to the right of the bar's start. The start is the level label width plus
        /// 30 plus xOffset. Example: label width 60 and offset 0 give xPos 90; a straight part of
        /// 190 at 50 percent gives (190 - 90) / 100 * 50 = 50 pixels.
        /// </summary>
        private void setLevelProgress(GameDataBase gameData, int xOffset) {
            int percentage = Math.Min(100, gameData.getCompletedPercentageOfLevel());
            int xPos = (int)mTexts[ElemType.LEVEL_TEXT].getWidth() + 25 + 5 + xOffset;
            mLevelCompleteProgressBar.setPos(xPos, float.NaN);
            mLevelCompleteProgressBar.setSize((int)((mStrips[ElemType.LEVEL].getStraightPartWidth() - xPos) / 100f * percentage));
        }

        /// <summary>
        /// Counts the displayed score from its current value to the new one over half a second.
        /// When the count ends, the score strip is widened to the wider of the score and its label
        /// plus 25, but only if that exceeds its present width, so the strip never shrinks here.
        /// </summary>
        public void setScore(long score) {
            NumberText scoreDisplay = (NumberText)mTexts[ElemType.SCORE];
            NumberTickAnimation numTickAnimation = new NumberTickAnimation();
            numTickAnimation.changeValue(scoreDisplay, 0.5f, scoreDisplay.NumberValue, score);
            numTickAnimation.EndDelegate = delegate(float totalProgress) {
                int newMaxWidth = (int)Math.Ceiling(mTexts[ElemType.SCORE_TEXT].getWidth());
                newMaxWidth = Math.Max(newMaxWidth, (int)Math.Ceiling(scoreDisplay.getWidth()));
                mStrips[ElemType.SCORE].setWidthIfLarger(newMaxWidth + 25);
            };
            mAnimations.add(numTickAnimation);
        }

        /// <summary>
        /// X is fixed at 1255; Y is the score text's vertical position 140 plus half its height.
        /// </summary>
        public Vector2 getScoreBottomRightPos() {
            return new Vector2(1255, 140 + mTexts[ElemType.SCORE].getHeight() / 2);
        }

        /// <summary>
        /// The game data is used without a null check, so a game must be in progress, or a replay
        /// set, before this is called. The color index is the level mapped to 1..9 minus one, so
        /// 0..8 into COLORS. A color of TransparentBlack counts as not set yet and is replaced at
        /// once; any other change fades over half a level-switch duration. The score manager gets
        /// the new color right away, even while the HUD fade runs.
        /// </summary>
        public virtual void showStatus() {
            GameDataBase gameData = mMyGame.SaveGame.getGameData();
            setLevelProgress(gameData, 0);
            Color newColor = COLORS[gameData.getLevelInRange1To9() - 1];
            if (newColor != mColor) {
                if (mColor == Color.TransparentBlack) {
                    mColor = newColor;
                } else {
                    ColorAnimation colorAnimation = new ColorAnimation();
                    colorAnimation.changeColor(this, StoneAnimations.getDurationOfLevelSwitch() / 2, 1, mColor, newColor);
                    mAnimations.add(colorAnimation);
                }
            }
            mMyGame.ScoreManager.setColor(newColor);
            ((NumberText)mTexts[ElemType.LEVEL]).NumberValue = gameData.getActualLevel();
        }
        #endregion
    }
}
