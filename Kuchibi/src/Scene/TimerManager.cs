/*
 * Runs the countdown for the timed mode and shows the time left as a row of orb sprites. init
 * reads the saved timer data and the board, builds a three-frame sprite for each possible orb and
 * computes the factor that turns score into time. Each Update drains time while the board phase
 * allows it, dims an orb whenever time falls below that orb's 10-second mark, and ends the game
 * near zero. addTimeForScore and addTimeOrb add time and relight orbs, sharing the orb counts and
 * time held in the GameDataTimer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLib.Scene;
using Kuchibi.Stones;

namespace Kuchibi.Scene
{
    public class TimerManager : DrawableKuchibiGameComponent
    {
        /// <summary>
        /// Three 60x60 frames side by side in the orb texture; frame index 0 is lit, 1 dim, 2 dark.
        /// </summary>
        private static readonly Rectangle ORB_1_SOURCE_RECT = new Rectangle(0, 0, 60, 60);
        private static readonly Rectangle ORB_2_SOURCE_RECT = new Rectangle(60, 0, 60, 60);
        private static readonly Rectangle ORB_3_SOURCE_RECT = new Rectangle(120, 0, 60, 60);

        private const string ORB_LAYER = "orbs";

        /// <summary>
        /// Indexed by the integer value of GameDifficulty, so the enum's values must stay within
        /// 0..2.
        /// </summary>
        private static readonly double[] DIFFICULTY_FACTORS = new double[] { 1.0, 1.25, 1.50 };
        private const double TIMER_ADD_FACTOR_BASE = 6.0;
        private const double TIMER_ADD_FACTOR_INCREMENT_PER_LEVEL = 1.0;

        private MultiSprite[] mTimeOrbs;

        private GameDataTimer mTimerGame;

        private BoardTimer mBoard;
        /// <summary>
        /// Points scored per second of time gained; a higher factor gives less time for the same
        /// score.
        /// </summary>
        private double mTimerAddFactor;

        /// <summary>
        /// The component starts hidden and disabled; init must run before it is enabled, because
        /// Update and Draw use the fields it sets.
        /// </summary>
        public TimerManager(KuchibiGame myGame) : base(myGame)
        {
            DrawOrder = 1100;
            Visible = false;
            Enabled = false;
        }

        public void init()
        {
            mTimerGame = (GameDataTimer)mMyGame.SaveGame.getGameData();
            mBoard = (BoardTimer)mMyGame.getBoard();

            // Centres the row on x = 640; e.g. with 4 orbs the spacing is 137 and the first orb
            // sits at 640 - 137*3/2 = 434.5, so the orbs fall at 434.5, 571.5, 708.5 and 845.5.
            float orbRectMargin = 548f / mTimerGame.MaxTimeOrbCount;
            Vector2 spritePos = BasicStone.getStoneSpritePos(0, 8);
            spritePos.X = 640f - orbRectMargin * (mTimerGame.MaxTimeOrbCount - 1) / 2f;
            // Moves Y to the midpoint between the stone row's Y and 758.
            spritePos.Y += (720f - spritePos.Y + 30f + 8f) / 2f;

            Texture2D orbsTexture = mMyGame.Content.Load<Texture2D>("Images/time orbs");
            mTimeOrbs = new MultiSprite[mTimerGame.MaxTimeOrbCount];
            for (int i = 0; i < mTimeOrbs.Length; i++)
            {
                mTimeOrbs[i] = new MultiSprite();

                Rectangle[] sourceRects = new Rectangle[3];
                sourceRects[0] = ORB_1_SOURCE_RECT;
                sourceRects[1] = ORB_2_SOURCE_RECT;
                sourceRects[2] = ORB_3_SOURCE_RECT;
                mTimeOrbs[i].addLayer(ORB_LAYER, orbsTexture, sourceRects);
                // Vector2 is a struct, so each orb keeps its own copy of the position before X is
                // advanced.
                mTimeOrbs[i].Pos = spritePos;

                // Display current orbs as dim and empty orbs as dark
                if (i >= mTimerGame.CurrentTimeOrbCount)
                {
                    mTimeOrbs[i].getLayer(ORB_LAYER).CurrentFrame = 2; // Dark
                }
                else if (i >= mTimerGame.ActiveTimeOrbCount)
                {
                    mTimeOrbs[i].getLayer(ORB_LAYER).CurrentFrame = 1; // Dim
                }

                spritePos.X += orbRectMargin;
            }

            // Only the per-level increment is scaled by difficulty; e.g. level 3 on difficulty
            // index 2 gives 6 + 2 * 1.0 * 1.5 = 9.
            mTimerAddFactor = TIMER_ADD_FACTOR_BASE
                    + (mTimerGame.getActualLevel() - 1) * TIMER_ADD_FACTOR_INCREMENT_PER_LEVEL
                            * DIFFICULTY_FACTORS[(int)mTimerGame.GameDifficulty];
        }

        public override void Update(GameTime gameTime)
        {
            if (mMyGame.isPaused())
            {
                return;
            }

            // Time drains only in board phases ordered at or before COLLECT_SCORES, so this relies
            // on the enum order.
            if (mBoard.MyBoardPhase <= BoardBase.BoardPhase.COLLECT_SCORES)
            {
                double oldTime = mTimerGame.TimeInMillis;
                double newTime = oldTime - gameTime.ElapsedGameTime.TotalMilliseconds;
                mTimerGame.TimeInMillis = newTime;
                // Compares whole milliseconds, so the HUD refreshes only when the truncated value
                // drops.
                if ((int)newTime < (int)oldTime)
                {
                    mBoard.MyHUD.showStatus();
                }

                // Check if time orbs are removed as time goes below a multiple of 10 seconds (until the 1 sec
                // mark is reached)
                if (newTime > 999.0)
                {
                    // Mark of the last active orb; e.g. with 3 active orbs it is 21000, so falling
                    // below 21 s leaves 2 active and dims orb index 2; at most one orb is dimmed
                    // per frame.
                    int mark = (mTimerGame.ActiveTimeOrbCount - 1) * 10000 + 1000;
                    if (oldTime >= mark && newTime < mark)
                    {
                        mMyGame.SoundBank.PlayCue("Time Orb Removed");
                        GameLib.GamePad.RumbleManager.rumble(mMyGame.PlayerIndex, 0.3f, 1.0f, 0.2f);

                        mTimerGame.ActiveTimeOrbCount--;
                        mTimeOrbs[mTimerGame.ActiveTimeOrbCount].getLayer(ORB_LAYER).CurrentFrame = 1; // dim
                    }

                    // Display warnings when entering the final 5 seconds
                    else if (oldTime > 6000.0 && newTime < 6000.0
                            || oldTime > 5000.0 && newTime < 5000.0
                            || oldTime > 4000.0 && newTime < 4000.0
                            || oldTime > 3000.0 && newTime < 3000.0
                            || oldTime > 2000.0 && newTime < 2000.0)
                    {
                        mMyGame.SoundBank.PlayCue("Time Orb Removed");
                        GameLib.GamePad.RumbleManager.rumble(mMyGame.PlayerIndex, 0.3f, 1.0f, 0.2f);
                    }
                }
                else
                {
                    // Reached once time is 999 ms or less, after the last orb has already been
                    // dimmed at the 1000 ms mark.
                    mTimeOrbs[0].getLayer(ORB_LAYER).CurrentFrame = 1; // Dim
                    mBoard.gameOver();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Immediate sort mode draws each orb in loop order, and SaveState restores device
            // state changed by the batch.
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            foreach (MultiSprite orb in mTimeOrbs)
            {
                orb.draw(mSpriteBatch);
            }

            mSpriteBatch.End();
        }

        public void addTimeForScore(long score)
        {
            double oldTime = mTimerGame.TimeInMillis;
            // E.g. a score of 900 with factor 9 adds 100000 ms (100 s), capped at
            // getCurrentMaxTime.
            double newTime = System.Math.Min(oldTime + score * 1000.0 / mTimerAddFactor, 
                    mTimerGame.getCurrentMaxTime());
            mTimerGame.TimeInMillis = newTime;
            if ((int)newTime > (int)oldTime)
            {
                mBoard.MyHUD.showStatus();

                // Check if a time orb should be added because the time crosses a multiple of 10 seconds
                // upwards
                bool orbAdded = false;
                // Each 10-second mark crossed upward adds one active orb; e.g. with 1 active,
                // going from 8000 to 25000 passes 11000 and 21000 and leaves 3 active.
                for (int mark = mTimerGame.ActiveTimeOrbCount * 10000 + 1000; oldTime < mark && newTime >= mark; 
                        mark += 10000)
                {
                    // The sound and relight happen only if at least one increment turned a dim orb
                    // back on.
                    orbAdded |= mTimerGame.ActiveTimeOrbCount < mTimerGame.CurrentTimeOrbCount;
                    mTimerGame.ActiveTimeOrbCount++;
                }

                if (orbAdded)
                {
                    mMyGame.SoundBank.PlayCue("Time Orb Added");

                    lightUpActiveTimeOrbs();
                }
            }
        }

        public void addTimeOrb()
        {
            mTimerGame.CurrentTimeOrbCount++;
            // Refills every earned orb and the time to the new maximum.
            mTimerGame.ActiveTimeOrbCount = mTimerGame.CurrentTimeOrbCount;
            mTimerGame.TimeInMillis = mTimerGame.getCurrentMaxTime();
            lightUpActiveTimeOrbs();
        }

        private void lightUpActiveTimeOrbs()
        {
            // Frames of orbs at or above ActiveTimeOrbCount are left as they are, so dim and dark
            // orbs stay unchanged.
            for (int i = 0; i < mTimerGame.ActiveTimeOrbCount; i++)
            {
                mTimeOrbs[i].getLayer(ORB_LAYER).CurrentFrame = 0; // Default
            }
        }

        public void advanceLevel()
        {
            // Adds the same step that init applies per level, so the factor matches what init
            // would compute for the next level.
            mTimerAddFactor += TIMER_ADD_FACTOR_INCREMENT_PER_LEVEL * DIFFICULTY_FACTORS[(int)mTimerGame.GameDifficulty];
        }
    }
}
