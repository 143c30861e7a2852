/*
 * Collects the points of each scoring event into a per-round total and then hands that total to
 * the saved game data. registerScore spawns a floating Score text that waits, scales and then
 * flies to the round-total ScoreValue, whose end delegate adds its points when it arrives.
 * endRound saves the total, fades and lifts the round-total text, and may award one multiplier
 * extra that flies to the board's extra queue. Update advances every shared animation in
 * mAnimations and moves the phase on once none are running. initTotalScore must run before
 * registerScore, because it loads the multiplier thresholds that registerScore reads.
 */
using System.Collections.Generic;
using GameLib.Scene;
using Microsoft.Xna.Framework.Graphics;
using GameLib.UI;
using Microsoft.Xna.Framework;
using ExtraType = Kuchibi.Stones.Extra.ExtraType;
using GameLib;
using GameLib.Animation;
using Microsoft.Xna.Framework.Storage;

namespace Kuchibi.Scene
{
    public class ScoreManager : DrawableKuchibiGameComponent
    {
        /// <summary>
        /// Starts hidden and disabled. registerScore switches both on, and completeAddToTotal or
        /// hide switches them off again.
        /// </summary>
        public ScoreManager(KuchibiGame myGame) : base(myGame)
        {
            mFont = mMyGame.StandardFont;
            mExtras = new List<Sprite>();
            mAnimations = new AnimationContainer();
            mScores = new List<Score>();
            mScore = new ScoreValue(mMyGame.LargeFont);
            mScoreAlphaAnim = new AlphaAnimation();
            mScoreMoveAnim = new MoveAnimation2D();
            mPhase = ScorePhase.NONE;
            DrawOrder = 1120;
            UpdateOrder = 1000;
            Enabled = false;
            Visible = false;
        }

        /// <summary>
        /// Drops pending floating scores, extra sprites and animations without touching the round
        /// total or its position, which resetScore handles.
        /// </summary>
        public void reset()
        {
            mPhase = ScorePhase.NONE;
            mExtras.Clear();
            mAnimations.clear();
            mScores.Clear();
        }

        public void hide()
        {
	        Enabled = false;
	        Visible = false;
	        reset();
        }

        public override void Draw(GameTime gameTime)
        {
            // Immediate sort mode keeps the call order, so floating scores sit under the round
            // total and extra sprites are drawn on top.
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            foreach(Score score in mScores)
            {
                score.draw(mSpriteBatch);
            }

            mScore.draw(mSpriteBatch);

            foreach(Sprite extra in mExtras)
            {
                extra.draw(mSpriteBatch);
            }

            mSpriteBatch.End();
        }

        public override void Update(GameTime gameTime)
        {
            // All animations share one container, so the phase advances only after every floating
            // score, fade and extra flight has finished.
            mAnimations.update((float)gameTime.ElapsedGameTime.TotalSeconds);
            if (!mAnimations.isRunning())
            {
	            switch(mPhase)
                {
		            case ScorePhase.COLLECT:
			            // Check if there is another score to collect.
			            mPhase = ScorePhase.CHECK_FOR_MORE;
			            break;
		            // Reached only after endRound has scheduled its fade, lift and any extra
		            // flight.
		            case ScorePhase.ADD_TO_TOTAL:
                        completeAddToTotal();
			            break;
	            }
            }
        }

        public void setColor(Color color)
        {
            // mColor is also the color a floating Score switches to once it leaves BOARD_SQUARE.
            mColor = color;
            mScore.Color = color;
        }

        public void initTotalScore()
        {
            resetScore();

            // The HUD shows the saved overall total, while the round total stays at zero until
            // scores arrive.
            GameDataBase data = mMyGame.SaveGame.getGameData(); 
            mMyGame.getBoard().MyHUD.setScore(data.TotalScore);

            mMultiplierExtras = data.getMultiplierExtras();
        }

        static readonly Color MOVING_SCORE_INITIAL_COLOR = Color.White;
        static readonly BoundingSquare BOARD_SQUARE = new BoundingSquare(366, 634, 914, 86);

        public void registerScore(long scoreValue, Vector2 pos, int delayIndex)
        {
	        // Staggers events fired together: delayIndex 1 waits 0.05 s and delayIndex 3 waits
	        // 0.25 s.
	        float delay = 0.05f + (float)(delayIndex-1)*0.1f;

	        Enabled = true;
	        Visible = true;
	        mPhase = ScorePhase.COLLECT;

            Score score = new Score(scoreValue, pos, mFont, this);

	        mScores.Add(score);

	        // The running sum is compared with the first multiplier threshold, so the exclamation
	        // appears once per round, when that sum first reaches it.
	        mScoreSoMultiplierExclamation += scoreValue;

	        if (!mMultiplierExclamationShown && mScoreSoMultiplierExclamation >= mMultiplierExtras[0].Left)
	        {
                mMyGame.ExclamationManager.showExclamation(Properties.Resources.exclamation_multiplier, pos,
			        Color.DeepSkyBlue, Color.Yellow, "Multiplier", delay);
		        mMultiplierExclamationShown = true;
	        }

	        mLastScorePos = pos;

	        // The first scale segment spans the stagger delay and the second lasts SCALE_DURATION.
	        UniformScaleAnimation scaleAnim = new UniformScaleAnimation();
            mAnimations.add(scaleAnim);
            scaleAnim.init(score, 0);
	        scaleAnim.addScales(delay, 1, float.PositiveInfinity);
	        scaleAnim.addScales(SCALE_DURATION, 1, 0.75f);
	        scaleAnim.start();

            Vector2 targetPos = mScore.Pos;
	        // The duration of the movement has been calculated and stored before
	        // assuming that the distance between the board and the target is one screen.
	        // All we have to do is scale the duration accordingly!
            float moveDuration = (targetPos - pos).Length() / 1280f * MOVE_DURATION_OVER_FULL_SCREEN;

            // Example: a score 640 px from the round total moves for 0.5 s and starts after delay
            // + 0.15 + 0.5 s, so the pop finishes before the flight begins.
            MoveAnimation2D moveAnim = new MoveAnimation2D();
            mAnimations.add(moveAnim);
            moveAnim.init(score);
            moveAnim.addPositions(delay + SCALE_DURATION + WAIT_BEFORE_MOVE_DURATION, 1, MoveAnimation2D.NO_MOVE);
            moveAnim.addPositions(moveDuration, 0.75f, new Vector2[] { targetPos });
            // On arrival the floating text hides itself and adds its points to mScore, so the
            // round total grows only as each score lands.
            moveAnim.EndDelegate = score.fadeOutCompleted;
            moveAnim.start();
        }

        public long endRound()
        {
            // mScore.Score holds only the points of scores that have already landed.
            long totalScoreOfRound = mScore.Score;

            // A round with no points skips saving, medals and animations, and goes straight back
            // to NONE.
            if (totalScoreOfRound == 0)
            {
                mPhase = ScorePhase.NONE;
                return totalScoreOfRound;
            }

            mMyGame.SaveGame.getGameData().addScore(totalScoreOfRound, this, mMyGame.getBoard().MyHUD);
            mMyGame.SaveGame.MedalData.registerTotalValue(totalScoreOfRound, MedalData.MedalType.TOTAL_SCORE);

            // The fade to alpha 0 and the lift by ROUND_SCORE_OFFSET_Y both take
            // ROUND_SCORE_FADE_DURATION, moving the round total up toward the HUD score it was
            // placed below.
            mAnimations.add(mScoreMoveAnim);
            mAnimations.add(mScoreAlphaAnim);
            mScoreAlphaAnim.changeAlpha(mScore, ROUND_SCORE_FADE_DURATION, 1, 1, new float[] { 0 });
            mScoreMoveAnim.init(mScore);
            mScoreMoveAnim.addMoveByY(ROUND_SCORE_FADE_DURATION, 1, new float[] { -ROUND_SCORE_OFFSET_Y });
            mScoreMoveAnim.start();

            // Scans from the last entry and awards only the first one whose threshold Left the
            // round total reaches. With thresholds 1000 and 5000 in that order, a 6200 round gets
            // only the 5000 entry's extra.
            for (int i = mMultiplierExtras.Length - 1; i >= 0; i--)
            {
                if (mMultiplierExtras[i].Left <= totalScoreOfRound)
                {
                    addExtra(mMultiplierExtras[i].Right);
                    break;
                }
            }

            // Update calls completeAddToTotal once these animations and the extra flight finish.
            mPhase = ScorePhase.ADD_TO_TOTAL;

            return totalScoreOfRound;
        }

        private void completeAddToTotal()
        {
            // Refreshes the HUD from saved data, which addScore in endRound has already increased.
            mMyGame.getBoard().MyHUD.setScore(mMyGame.SaveGame.getGameData().TotalScore);
            resetScore();
	        mAnimations.clear();
	        mScores.Clear();
	        Enabled = false;
	        Visible = false;
	        mPhase = ScorePhase.NONE;
        }

        public void addExtra(ExtraType type)
        {
	        // The queue slot is fetched now and captured by the end delegate, so the extra lands
	        // in the slot chosen at launch.
	        int index = mMyGame.getBoard().getNextExtraQueueIndex();

	        Vector2 extraPosition = mScore.Pos;
	        Vector2 targetPos = getTargetPosInExtraQueue(index, mMyGame);
            float moveDuration = getMoveDuration(extraPosition, targetPos);

	        Sprite extra = new Sprite("Images/extras", extraPosition,
                Kuchibi.Stones.Extra.getSpriteSheetSourceRectForExtraInQueue(type), Color.White, mMyGame.Content);
            extra.setPos(extraPosition.X, extraPosition.Y);
	        mExtras.Add(extra);

	        MoveAnimation2D moveAnim = new MoveAnimation2D();
	        moveAnim.move(extra, moveDuration, MOVE_ANIM_FACTOR, new Vector2[] { targetPos });
	        // The board receives the extra only when the sprite arrives. The sprite is then
	        // removed from mExtras so it is no longer drawn.
	        moveAnim.EndDelegate = delegate(float totalProgress) {
                    mMyGame.getBoard().addExtraToQueue(index, type);
                    mExtras.Remove(extra);
                };        

            mAnimations.add(moveAnim);
        }

        private void resetScore()
        {
            mScore.Score = 0;
            Vector2 scorePos = mMyGame.getBoard().MyHUD.getScoreBottomRightPos();
            // Places the round total ROUND_SCORE_OFFSET_Y below the HUD score's bottom-right
            // corner, raised by half of Bounds.Y and right-aligned.
            scorePos.Y += ROUND_SCORE_OFFSET_Y - mScore.Bounds.Y / 2;
            mScore.setPosInfo(scorePos, 0, Align.RIGHT);
            mScore.Alpha = 1;
            mScoreSoMultiplierExclamation = 0;
            mMultiplierExclamationShown = false;
        }

        public static Vector2 getTargetPosInExtraQueue(int index, KuchibiGame myGame)
        {
            Vector2 targetPos = Kuchibi.Stones.BasicStone.getExtraQueueElemSpritePos(index);
            // Each item already in the slot lifts the target by 10 px, so a slot holding 2 extras
            // receives the next one 20 px above its base position.
            targetPos.Y -= 10 * myGame.getBoard().getExtraQueueCount(index);
            return targetPos;
        }

        public static float getMoveDuration(Vector2 startPos, Vector2 targetPos)
        {
            // Scales MOVE_DURATION_OVER_FULL_SCREEN by the distance over 1280 px, so a 320 px trip
            // takes 0.25 s.
            return (targetPos - startPos).Length() / 1280f * MOVE_DURATION_OVER_FULL_SCREEN;
        }


        /// <summary>
        /// Round-total text. It is drawn only once it is above zero, so nothing shows before the
        /// first score lands.
        /// </summary>
        class ScoreValue : TextElem
        {
            public ScoreValue(SpriteFont font)
                : base("", font, Color.White)
            { }

            private long mScore;
            public long Score
            {
                get { return mScore; }
                set
                {
                    mScore = value;
                    // N0 adds group separators: under an en-US culture, 12345 becomes +12,345.
                    Text = "+" + mScore.ToString("N0");
                }
            }

            public override void draw(SpriteBatch spriteBatch)
            {
                if (mScore > 0)
                {
                    base.draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Floating text for one scoring event. It starts at scale 0, centered and raised by half
        /// its height above the given point.
        /// </summary>
        class Score : TextElem
        {
            public Score(long score, Vector2 pos, SpriteFont font, ScoreManager manager)
                : base("+" + score, font, MOVING_SCORE_INITIAL_COLOR)
            {
                mVisible = true;
                mScore = score;
                Scale = 0;
                pos.Y -= mBounds.Y / 2;
                setPosInfo(pos, 0, Align.CENTER);
                mScoreManager = manager;
            }

            public override void draw(SpriteBatch spriteBatch)
            {
                if (mVisible)
                {
                    base.draw(spriteBatch);
                }
            }

            public void fadeOutCompleted(float totalProgress)
            {
                // Adds to the outer manager's private round total, which a nested class may reach.
                mScoreManager.mScore.Score += mScore;
                mVisible = false;
            }

            public override void setPos(float x, float y)
            {
                base.setPos(x, y);
                // The color switches only while the text is still the initial white, so it changes
                // once: the first time the position falls outside BOARD_SQUARE.
                if (mColor == MOVING_SCORE_INITIAL_COLOR)
                {
                    if (!BOARD_SQUARE.isInside(x, y))
                    {
                        Color = mScoreManager.mColor;
                    }
                }
            }

            bool mVisible;
            long mScore;
            ScoreManager mScoreManager;
        }

        /// <summary>
        /// Update sets CHECK_FOR_MORE after collecting, and callers read it through Phase.
        /// </summary>
        public enum ScorePhase { NONE, COLLECT, CHECK_FOR_MORE, ADD_TO_TOTAL };

        public ScorePhase Phase
        {
	        get { return mPhase; }
        }

        ScoreValue mScore;
        AlphaAnimation mScoreAlphaAnim;
        MoveAnimation2D mScoreMoveAnim;

        const float WAIT_BEFORE_MOVE_DURATION = 0.5f;
	    const float MOVE_DURATION_OVER_FULL_SCREEN = 1.0f;

        const float SCALE_DURATION = 0.15f;

	    public const float MOVE_ANIM_FACTOR = 0.75f;

	    const float FONT_SCALE = 0.75f;
        const float ROUND_SCORE_FADE_DURATION = 0.3f;

        const int ROUND_SCORE_OFFSET_Y = 70;

	    List<Sprite> mExtras;
        AnimationContainer mAnimations;

        List<Score> mScores;

	    SpriteFont mFont;
        Color mColor;

        /// <summary>
        /// Pairs of score threshold (Left) and awarded extra (Right), loaded by initTotalScore.
        /// </summary>
        Pair<int, ExtraType>[] mMultiplierExtras;

	    long mScoreSoMultiplierExclamation;
	    bool mMultiplierExclamationShown;

	    Vector2 mLastScorePos;

        ScorePhase mPhase;
    }
}
