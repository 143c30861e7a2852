/*
 * Drives the idle effects on a 9-by-9 grid of stones: a random single-stone twinkle every 5 to 10
 * seconds, a board-wide diagonal sweep on every tenth twinkle, a looping twinkle on the stone
 * under the cursor, a sweep that swaps stone sprites on a level change, and looping alpha,
 * rotation and offset effects on the "extra" layer of stones that carry extras. The owner calls
 * update each frame to advance the shared timer, the one-shot animation list, the cursor strip and
 * the extra container. mPhase and the single mTwinkleTimer decide which effect runs. Each
 * board-wide sweep ends in a timer callback that resets the phase and restarts the cursor twinkle
 * and the random cycle.
 */
using System;
using System.Collections.Generic;
using GameLib.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib;


namespace Kuchibi.Stones {
    public class StoneAnimations {
        const float MINIMUM_DELAY_BETWEEN_TWINKLES = 5;
        const float DELAY_RANGE_FOR_TWINKLES = 5;
        const float SPRITE_SWITCH_FOR_NEW_LEVEL_SPEED = 20f;
        const int STONE_FRAME_FIRST = 0;
        public const int STONE_FRAME_LAST = 11;
        /// <summary>
        /// At 0.083 s per frame, the 12 frames 0 to 11 of a full twinkle take about 1 second.
        /// </summary>
        const float TWINKLE_FRAME_DURATION = 0.083f;
        const float CURSOR_TWINKLE_FRAME_DURATION = 0.05f;
        const float CURSOR_TWINKLE_DELAY_DURATION = 0.5f;
        const int MEGA_TWINKLE_FREQUENCY = 10;
        const float EXTRA_TWINKLE_ALPHA_DELAY = 4.3f;
        const float EXTRA_TWINKLE_ALPHA_DURATION = 1.5f;
        const float EXTRA_TWINKLE_ALPHA = .35f;
        const float EXTRA_TWINKLE_ROTATE_AND_MOVE_DELAY = 6f;
        const float EXTRA_TWINKLE_ROTATE_AND_MOVE_DURATION = 0.65f;
        const float EXTRA_TWINKLE_ROTATE_AND_MOVE = 8f;


        
        /// <summary>
        /// NONE means idle and TWINKLE means a single random stone is playing. MEGA_TWINKLE and
        /// LEVEL_CHANGE are board-wide sweeps, and the cursor twinkle is not restarted while either
        /// one runs.
        /// </summary>
        enum Phase {
            NONE,
            TWINKLE,
            MEGA_TWINKLE,
            LEVEL_CHANGE
        }

        BoardBase mBoard;
        /// <summary>
        /// Holds the caller's array reference, so stones placed or removed on the board are seen by
        /// every later pass.
        /// </summary>
        BasicStone[,] mStones;
        List<AnimationBase> mAnimations;
        /// <summary>
        /// Only one pending timer exists at a time: the random-twinkle delay, the end of a mega
        /// twinkle or the end of a level switch. Assigning a new one replaces the old one, and
        /// stop() clears it.
        /// </summary>
        GameTimer mTwinkleTimer;
        /// <summary>
        /// Cell of the current or last random twinkle, used to avoid picking the same cell twice in
        /// a row and to detect the cursor landing on the twinkling stone.
        /// </summary>
        Point mTwinkleCoords;
        /// <summary>
        /// Counts expired random-twinkle delays; every tenth one triggers a mega twinkle instead of
        /// a single twinkle.
        /// </summary>
        int mTwinkleCount;
        Texture2D mStonesTexture;
        FilmStripAnimation mCursorTwinkleAnimation;
        BasicStone mCursorStone;
        Phase mPhase;

        AnimationContainer mExtraAnimations;
        /// <summary>
        /// Last value seen by each extra callback; a callback skips its 81-cell pass when the value
        /// is the same as on the previous call.
        /// </summary>
        float mExtraTwinkleLastValue = -1;
        float mExtraMoveLastValue = -1;



        public StoneAnimations(BoardBase board, BasicStone[,] stones, Texture2D stonesTexture) {
            mBoard = board;
            mStones = stones;
            mAnimations = new List<AnimationBase>();
            mStonesTexture = stonesTexture;
            mPhase = Phase.NONE;
            mCursorTwinkleAnimation = new FilmStripAnimation();

            mExtraAnimations = new AnimationContainer();
            {
                GenericAnimation anim = new GenericAnimation();
                anim.init(
                    delegate(float currentValue) {
                        if (currentValue != mExtraTwinkleLastValue) {
                            for (int x = 0; x < 9; x++) {
                                for (int y = 0; y < 9; y++) {
                                    BasicStone stone = mStones[x, y];
                                    if (stone != null) {
                                        // Only stones whose extra passes isTwinkleExtra have their
                                        // extra layer's alpha driven; other extras are left alone
                                        // here.
                                        if (Extra.isTwinkleExtra(stone.Extra)) {
                                            stone.Sprite.getLayer("extra").Alpha = currentValue;
                                        }
                                    }
                                }
                            }

                        }
                        mExtraTwinkleLastValue = currentValue;
                    },
                    EXTRA_TWINKLE_ALPHA
                );
                // The three steps last 1.5, 4.3 and 1.5 seconds, 7.3 seconds in total before the
                // loop repeats.
                anim.add(EXTRA_TWINKLE_ALPHA_DURATION, 1, 1);
                anim.add(EXTRA_TWINKLE_ALPHA_DELAY, 1, float.PositiveInfinity);
                anim.add(EXTRA_TWINKLE_ALPHA_DURATION, 1, EXTRA_TWINKLE_ALPHA);
                anim.Loop = true;
                anim.start();
                mExtraAnimations.add(anim);
            }


            {
                GenericAnimation anim = new GenericAnimation();
                anim.init(
                    delegate(float currentValue) {
                        if (currentValue != mExtraMoveLastValue) {
                            for (int x = 0; x < 9; x++) {
                                for (int y = 0; y < 9; y++) {
                                    BasicStone stone = mStones[x, y];
                                    if (stone != null) {
                                        Extra extra = stone.Extra;
                                        if (extra != null) {
                                            switch (extra.Type) {
                                                case Extra.ExtraType.BOMB_LOOP:
                                                case Extra.ExtraType.SUPER_BOMB_LOOP:
                                                case Extra.ExtraType.JOKER:
                                                case Extra.ExtraType.SKULL:
                                                    // A value of 8 gives (8/2)/8*π/4 = π/8, so the range
                                                    // -8 to 8 swings the layer π/8 either way. Row and
                                                    // column bombs are instead offset along their own
                                                    // axis by the raw value.
                                                    stone.Sprite.getLayer("extra").Rotation = (currentValue/2)/8*MathHelper.PiOver4;
                                                    break;
                                                case Extra.ExtraType.BOMB_HORIZONTAL:
                                                case Extra.ExtraType.SUPER_BOMB_HORIZONTAL:
                                                    stone.Sprite.getLayer("extra").Pos = new Vector2(currentValue, 0);
                                                    break;
                                                case Extra.ExtraType.BOMB_VERTICAL:
                                                case Extra.ExtraType.SUPER_BOMB_VERTICAL:
                                                    stone.Sprite.getLayer("extra").Pos = new Vector2(0, currentValue);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
 
                        }
                        mExtraMoveLastValue = currentValue;
                    },
                    0
                );
                // Two 3-second steps surround the 0.325-second step through -8, 0, 8 and 0, so the
                // motion fills only 0.325 of each 6.325-second loop.
                anim.add(EXTRA_TWINKLE_ROTATE_AND_MOVE_DELAY / 2, 1, float.PositiveInfinity);
                anim.add(
                    EXTRA_TWINKLE_ROTATE_AND_MOVE_DURATION / 2, 
                    1, 
                    -EXTRA_TWINKLE_ROTATE_AND_MOVE, 
                    0,
                    EXTRA_TWINKLE_ROTATE_AND_MOVE,
                    0
                );
                anim.add(EXTRA_TWINKLE_ROTATE_AND_MOVE_DELAY / 2, 1, float.PositiveInfinity);
                anim.Loop = true;
                anim.start();
                mExtraAnimations.add(anim);
            }
        }




        /// <summary>
        /// Advances the shared timer first, since its callback can start new effects. It then steps
        /// the one-shot animations, then the cursor strip and the extra container.
        /// </summary>
        public void update(float elapsedSeconds) {
            if (mTwinkleTimer != null) {
                mTwinkleTimer.update(elapsedSeconds);
            }

            // The index only advances while the animation is still running; a finished one is
            // removed in place, so the next animation slides into index x.
            for (int x = 0; x < mAnimations.Count; ) {
                AnimationBase animation = mAnimations[x];
                animation.update(elapsedSeconds);
                if (animation.isRunning()) {
                    x++;
                }
                else {
                    mAnimations.RemoveAt(x);
                }
            }

            mCursorTwinkleAnimation.update(elapsedSeconds);
            mExtraAnimations.update(elapsedSeconds);
        }




        /// <summary>
        /// Starts only the random-twinkle cycle; the cursor twinkle begins when setCursorStone is
        /// first given a stone.
        /// </summary>
        public void start() {
            addAnimationForRandomStone();
        }



        /// <summary>
        /// Drops the one-shot animations and the shared timer. This ends the random cycle, because
        /// its restart lives in the dropped end delegate. The cursor strip and the extra effects
        /// keep running.
        /// </summary>
        public void stop() {
            mAnimations.Clear();
            mTwinkleTimer = null;
            mPhase = Phase.NONE;
        }



        /// <summary>
        /// Passing the same stone again does nothing, so calling this every frame won't restart the
        /// cursor strip. Passing null stops the twinkle without starting a new one.
        /// </summary>
        public void setCursorStone(BasicStone stone) {
            if (stone != mCursorStone) {
                stopSelectedStoneTwinkle();
                mCursorStone = stone;
                startSelectedStoneTwinkle();
            }
        }


        void startSelectedStoneTwinkle() {
            // Skipped during board-wide sweeps; their end callbacks set the phase to NONE and call
            // this again.
            if (mPhase != Phase.LEVEL_CHANGE && mPhase != Phase.MEGA_TWINKLE) {
                if (mPhase == Phase.TWINKLE) {
                    // If the cursor lands on the stone being randomly twinkled, that twinkle is
                    // cancelled with stop(). Because stop() also drops the rescheduling end
                    // delegate, the cycle is restarted with a fresh 5 to 10 second delay.
                    if (mCursorStone != null && mTwinkleCoords == mCursorStone.Coords) {
                        stop();
                        addAnimationForRandomStone();
                    }
                }
                if (mCursorStone != null) {
                    mCursorTwinkleAnimation.init(mCursorStone.Sprite.getLayer("stone"));
                    mCursorTwinkleAnimation.addFrames(CURSOR_TWINKLE_FRAME_DURATION, MEGA_TWINKLE_FREQUENCY, STONE_FRAME_FIRST, false);
                    mCursorTwinkleAnimation.addFrames(CURSOR_TWINKLE_FRAME_DURATION, STONE_FRAME_LAST, STONE_FRAME_LAST, true);
                    mCursorTwinkleAnimation.addFrames(CURSOR_TWINKLE_DELAY_DURATION, -1, -1, true);
                    // Loops until stopSelectedStoneTwinkle stops it, with the 0.5-second last step
                    // between repeats.
                    mCursorTwinkleAnimation.Loop = true;
                    mCursorTwinkleAnimation.start();
                }
            }
        }

   
        
        
        void stopSelectedStoneTwinkle() {
            mCursorTwinkleAnimation.stop();
            if (mCursorStone != null) {
                // Puts the old cursor stone back on frame 11 so it isn't left mid-twinkle; the
                // sweeps call this before taking over every stone.
                mCursorStone.Sprite.getLayer("stone").CurrentFrame = STONE_FRAME_LAST;
            }
        }


        


        /// <summary>
        /// Each stone plays frames 0 to 5 with its current sprites. Its end delegate then swaps in
        /// the next level's frames from mStonesTexture and plays 6 to 11, so the change happens
        /// mid-twinkle.
        /// </summary>
        public void switchStoneSpritesToNextLevel() {
            stop();
            stopSelectedStoneTwinkle();
            mPhase = Phase.LEVEL_CHANGE;
            for (int x = 0; x < 9; x++) {
                for (int y = 0; y < 9; y++) {
                    FilmStripAnimation anim = new FilmStripAnimation();

                    BasicStone stone = mStones[x, y];
                    if (stone != null) {
                        anim.init(stone.Sprite.getLayer("stone"));
                        // The first step lasts (x+y)/20 seconds: cell (0,0) starts at once and
                        // (8,8) starts 0.8 s later, which gives a diagonal sweep.
                        anim.addFrames((x + y) / SPRITE_SWITCH_FOR_NEW_LEVEL_SPEED, -1, -1, true);
                        anim.addFrames(TWINKLE_FRAME_DURATION, 0, 5, true);
                        anim.start();
                        anim.EndDelegate = 
                            delegate(float totalProgress) {
                                stone.Sprite.getLayer("stone").setNewFrames(5, mStonesTexture, stone.getSpriteFramesForLevel());
                                anim.animate(stone.Sprite.getLayer("stone"), TWINKLE_FRAME_DURATION, 6, STONE_FRAME_LAST, true);
                                // Cleared so that the end of the second strip doesn't swap the
                                // frames again.
                                anim.EndDelegate = null;
                            };
                        mAnimations.Add(anim);
                    }
                }
            }

            // Lasts 1.8 seconds; then the phase returns to NONE and the cursor and random twinkles
            // restart.
            mTwinkleTimer = new GameTimer(
                getDurationOfLevelSwitch(),
                new TimerExpiredDelegate(
                    delegate() {
                        mPhase = Phase.NONE;
                        startSelectedStoneTwinkle();
                        addAnimationForRandomStone();
                    }
                )
            );

            
        }


        void startMegaTwinkle() {
            stop();
            stopSelectedStoneTwinkle();
            mPhase = Phase.MEGA_TWINKLE;
            for (int x = 0; x < 9; x++) {
                for (int y = 0; y < 9; y++) {
                    FilmStripAnimation anim = new FilmStripAnimation();

                    BasicStone stone = mStones[x, y];
                    if (stone != null) {
                        anim.init(stone.Sprite.getLayer("stone"));
                        // Delays run along the other diagonal: (0,8) gives (0+0)/20 = 0 and starts
                        // at once, while (8,0) gives 16/20 and starts after 0.8 s.
                        anim.addFrames((x + (8 - y)) / SPRITE_SWITCH_FOR_NEW_LEVEL_SPEED, -1, -1, true);
                        anim.addFrames(TWINKLE_FRAME_DURATION, 0, STONE_FRAME_LAST, true);
                        anim.start();
                        mAnimations.Add(anim);
                    }
                }
            }

            mTwinkleTimer = new GameTimer(
                1.8f,
                new TimerExpiredDelegate(
                    delegate() {
                        mPhase = Phase.NONE;
                        startSelectedStoneTwinkle();
                        addAnimationForRandomStone();
                    }
                )
            );
        }




        void addAnimationForRandomStone() {
            // NextDouble is in [0,1), so the delay falls in [5,10) seconds; for example, 0.4 gives
            // 5 + 0.4*5 = 7 seconds.
            float duration = MINIMUM_DELAY_BETWEEN_TWINKLES + (float)KuchibiGame.sRandom.NextDouble() * DELAY_RANGE_FOR_TWINKLES;
            mTwinkleTimer = new GameTimer(
                duration,
                new TimerExpiredDelegate(
                    delegate() {
                        mTwinkleCount++;
                        // Every tenth expiry runs a mega twinkle instead, and the mega twinkle's
                        // own timer restarts the cycle after 1.8 s.
                        if (mTwinkleCount % 10 == 0) {
                            startMegaTwinkle();
                        }
                        else {

                            // Runs when the single twinkle ends and schedules the next delay,
                            // which keeps the cycle alive.
                            AnimationEndDelegate finishedDelegate = delegate(float totalProgress) {
                                mPhase = Phase.NONE;
                                addAnimationForRandomStone();
                            };


                            mPhase = Phase.TWINKLE;
                            Point lastTwinkleCoords = mTwinkleCoords;
                            bool newStoneFound = false;
                            // Up to 20 random cells are tried. A cell qualifies if it holds a
                            // stone, isn't the previous twinkle cell and isn't under the cursor.
                            for (int x = 0; x < 20; x++) {
                                mTwinkleCoords.X = KuchibiGame.sRandom.Next(9);
                                mTwinkleCoords.Y = KuchibiGame.sRandom.Next(9);
                                newStoneFound =
                                    mStones[mTwinkleCoords.X, mTwinkleCoords.Y] != null
                                    && (mTwinkleCoords.X != lastTwinkleCoords.X || mTwinkleCoords.Y != lastTwinkleCoords.Y)
                                    && (mCursorStone == null || mTwinkleCoords.X != mCursorStone.Coords.X || mTwinkleCoords.Y != mCursorStone.Coords.Y);
                                if (newStoneFound) {
                                    break;
                                }
                            }
                            if (newStoneFound) {
                                FilmStripAnimation anim = new FilmStripAnimation();
                                anim.animate(
                                    mStones[mTwinkleCoords.X, mTwinkleCoords.Y].Sprite.getLayer("stone"),
                                    TWINKLE_FRAME_DURATION, STONE_FRAME_FIRST, STONE_FRAME_LAST, true
                                );
                                anim.EndDelegate = finishedDelegate;
                                mAnimations.Add(anim);
                            }
                            else {
                                // On a sparse board all 20 tries can fail; a short timer animation
                                // still calls finishedDelegate, so the cycle continues.
                                mAnimations.Add(
                                    new TimerAnimation(
                                        TWINKLE_FRAME_DURATION,
                                        finishedDelegate
                                    )
                                );
                            }
                        }
                    }
                )
            );
        }



        
        /// <summary>
        /// The 1.8-second length of a level switch, the same span the level-switch timer waits.
        /// </summary>
        public static float getDurationOfLevelSwitch() {
            return 0.9f * 2;
        }


    }
}
