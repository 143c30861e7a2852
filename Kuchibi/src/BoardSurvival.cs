/*
 * Runs the survival mode on a 9 by 9 board, hooking into BoardBase through overrides. New stones
 * drop in only at a level start or at the start of a new game; at other times cleared cells stay
 * empty. A locked stone resists ignition unless the difficulty is easy, the ignition comes from an
 * extra, or the stone carries a bomb. A refused ignition can schedule an unlock, but the stone
 * stays blocked until the scoring phase empties the blocked set. Pressing X surrenders the level:
 * remaining stones are locked and the next level refills the free cells, or the game ends when no
 * cell is free.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Kuchibi.Stones;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameLib.GamePad;
using Microsoft.Xna.Framework.Graphics;
using GameLib.IO;
using GameLib.Animation;
using GameLib;
using System.Xml.Serialization;
using Kuchibi.Scene;
using Microsoft.Xna.Framework.Audio;
using GameLib.UI;
using Kuchibi.UI;
using Kuchibi.UI.Help;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Kuchibi
{
    public class BoardSurvival : BoardBase
    {
        /// <summary>
        /// Set once the locked-stones bonus or the board-cleared bonus has been paid in this level,
        /// so the 555 bonus is paid at most once per level; it is restored in init and written back
        /// in saveBoardState.
        /// </summary>
        private bool mIsLockedStonesClearedBonusAwarededForLevel;
        /// <summary>
        /// Stones whose ignition was refused since the last scoring phase, used as a set (key and
        /// value are the same stone); a stone unlocked by its timer in the meantime still cannot
        /// ignite until this is cleared.
        /// </summary>
        private Dictionary<BasicStone, BasicStone> mStonesStillLocked;
        /// <summary>
        /// Lets addRefillStones create stones; it is true for a new game and at each level start,
        /// and refill resets it to false after one pass.
        /// </summary>
        private bool mAllowRefill;
        /// <summary>
        /// True only on easy difficulty, where locked stones ignite like any other stone.
        /// </summary>
        private bool mAllowIgnitionOfLockedStones;
        private ButtonControl mXButton = ButtonControl.getControl(ButtonControl.Bt.X);
        /// <summary>
        /// Pending timers that unlock stones after their ignition delay; they are advanced in
        /// Update.
        /// </summary>
        private AnimationContainer mUnlockStoneAnimations;
        /// <summary>
        /// Scratch list of free slot indices, reused by advanceToNextLevel when it spreads extras.
        /// </summary>
        private List<byte> mPossibleExtraQueuePositions;

        public BoardSurvival(KuchibiGame myGame) :
            base(myGame, new SurvivalGameHUD(myGame))
        {
            mStonesStillLocked = new Dictionary<BasicStone, BasicStone>();
            mUnlockStoneAnimations = new AnimationContainer();
            mPossibleExtraQueuePositions = new List<byte>();
        }

        public override void init(TypedReader replayDataReader)
        {
            GameDataSurvival gameData = (GameDataSurvival)mMyGame.SaveGame.getGameData();
            // Only a new game gets the first refill; a resumed game keeps its empty cells empty
            // until the next level starts.
            mAllowRefill = gameData.isNewGame();
            mAllowIgnitionOfLockedStones = gameData.GameDifficulty == GameDataBase.Difficulty.EASY;
            mIsLockedStonesClearedBonusAwarededForLevel = gameData.IsLockedStonesClearedBonusAwardedForLevel;
            // The flags are set before base.init so they are already in place for whatever the
            // base does through the overridden hooks.
            base.init(replayDataReader);
        }

        protected override void saveBoardState(GameDataBase gameData)
        {
            ((GameDataSurvival)gameData).IsLockedStonesClearedBonusAwardedForLevel = mIsLockedStonesClearedBonusAwarededForLevel;

            // The bonus flag is stored before the base save, so it is part of the same saved game
            // data.
            base.saveBoardState(gameData);
        }

        public override void Update(GameTime gameTime)
        {
            // Unlock timers run before the base update, so a stone whose delay runs out in this
            // frame is already unlocked for this frame's board logic.
            mUnlockStoneAnimations.update((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }

        protected override bool handleContextHelpMessage(GameDataBase gameData)
        {
            // The base phases take priority; survival messages are checked only when the base
            // showed nothing.
            if (base.handleContextHelpMessage(gameData))
            {
                return true;
            }

            switch (((GameDataSurvival)gameData).MyContextHelpPhase)
            {
                case GameDataSurvival.ContextHelpPhase.SHOW_SURVIVAL_MESSAGE:
                    mMyGame.Dialogs.showDialog(new TutorialDialog(Properties.Resources.contextHelp_survival_title, Properties.Resources.contextHelp_survival_msg, mMyGame));
                    mMyGame.SoundBank.PlayCue("Tutorial");
                    break;
                // This phase is advanced by the surrender code in handleBoardPhasePlay, not here.
                case GameDataSurvival.ContextHelpPhase.WAIT_FOR_LEVEL_SURRENDER:
                    // Do nothing - is triggered in code
                    return false;
                case GameDataSurvival.ContextHelpPhase.SHOW_LOCKED_STONES_MESSAGE:
                    string msg;
                    // Any difficulty other than easy or medium gets the hard text.
                    if (gameData.GameDifficulty == GameDataBase.Difficulty.EASY)
                    {
                        msg = Properties.Resources.contextHelp_survival_msg_lockedStonesEasy;
                    }
                    else if (gameData.GameDifficulty == GameDataBase.Difficulty.MEDIUM)
                    {
                        msg = Properties.Resources.contextHelp_survival_msg_lockedStonesMedium;
                    }
                    else
                    {
                        msg = Properties.Resources.contextHelp_survival_msg_lockedStonesHard;
                    }
                    mMyGame.Dialogs.showDialog(new TutorialDialog(Properties.Resources.contextHelp_survival_title_lockedStones, msg, mMyGame));
                    mMyGame.SoundBank.PlayCue("Tutorial");
                    break;
                default:
                    return false;
            }

            // Only phases that showed a dialog reach this point; the game pauses and the phase
            // moves on, so the next call shows the next message.
            RumbleManager.stopAll();
            mMyGame.pauseGame();

            gameData.incrementContextHelpPhase();

            return true;
        }

        protected override bool handleBoardPhasePlay(float elapsedSeconds, GamePadState pad)
        {
            if (base.handleBoardPhasePlay(elapsedSeconds, pad))
            {
                return true;
            }

            // X surrenders the level, but only when the joker selector is closed and not during a
            // replay; returning true consumes the input for this frame.
            if (!mJokerSelector.Enabled && mXButton.isTriggered(pad, elapsedSeconds) && !mReplayMode)
            {
                GameDataSurvival gameData = (GameDataSurvival)mMyGame.SaveGame.getGameData();
                // In hard mode, remove all remaining locked stones.
                if (gameData.GameDifficulty == GameDataBase.Difficulty.HARD)
                {
                    for (int x = 0; x < 9; x++)
                    {
                        for (int y = 0; y < 9; y++)
                        {
                            // Every locked stone is replaced; the straight and corner counters
                            // drop with it so they keep matching the board.
                            BasicStone stone = mStones[x, y];
                            if (stone != null && stone.IsLocked)
                            {
                                if (stone is StraightStone)
                                {
                                    mStraightCount--;
                                }
                                else if (stone is CornerStone)
                                {
                                    mCornerCount--;
                                }
                                // Convert to empty stone (could have been a locked extra stone)
                                stone = new EmptyStone(stone);
                                stone.setExtra(Extra.ExtraType.NONE);
                                mStones[x, y] = stone;
                            }
                        }
                    }
                }

                // Counts null cells only; EmptyStone placeholders are not counted.
                int emptyStones = 0;
                // Lock all remaining stones
                for (int x = 0; x < 9; x++)
                {
                    for (int y = 0; y < 9; y++)
                    {
                        BasicStone stone = mStones[x, y];
                        if (stone != null)
                        {
                            stone.IsLocked = true;
                        }
                        else
                        {
                            emptyStones++;
                        }
                    }
                }

                // With at least one free cell the next level can refill it; a board of 81 stones,
                // placeholders included, ends the game.
                if( emptyStones > 0 )
                {
                    advanceToNextLevel(mMyGame.SaveGame.getGameData());

                    // Finish the surrender contextual help once a level was surrendered with stones left.
                    if (emptyStones < 81 &&
                        gameData.MyContextHelpPhase == GameDataSurvival.ContextHelpPhase.WAIT_FOR_LEVEL_SURRENDER)
                    {
                        // Fewer than 81 free cells means some stones were left, e.g. 30 free cells
                        // leaves 51 stones; surrendering an empty board does not complete this
                        // help step.
                        gameData.incrementContextHelpPhase();
                    }
                }
                else
                {
                    mBoardPhase = BoardPhase.GAME_OVER;
                    mExclamationManager.showExclamation(Properties.Resources.exclamation_gameOver, GameLib.GameBase.SCREEN_CENTER,
                        Color.White, Color.Magenta, "Game Over", 0f, 0.25f, 4f, 0.5f);
                    // The game-end timer lasts as long as the final explosion that
                    // explodeAllStonesAfterGameEnd sets up.
                    mGameEndTimer = new GameTimer(mExplosionManager.explodeAllStonesAfterGameEnd(mStones, true));

                    mScoreManager.hide();
                }

                return true;
            }

            return false;
        }

        protected override void handleBoardPhaseWaitForScoreCompleted()
        {
            // It is possible that stones were ignited, but had been locked. So empty the dictionary
            // in advance.
            mStonesStillLocked.Clear();

            // Check if board cleared or all locked stones removed.
            int stones = 0;
            int lockedStones = 0;
            // Counts every stone and the locked ones among them to choose between the two bonuses
            // below.
            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    BasicStone stone = mStones[x, y];
                    if (stone != null)
                    {
                        stones++;
                        if (stone.IsLocked)
                        {
                            lockedStones++;
                        }
                    }
                }
            }

            // Check if board cleared.
            if (stones == 0)
            {
                GameDataBase gameData = mMyGame.SaveGame.getGameData();
                // The board-cleared bonus of 1111 goes into the game score, the medal total and
                // the HUD in turn.
                gameData.addScore(1111, mScoreManager, mHUD);
                mMyGame.SaveGame.MedalData.registerTotalValue(1111, MedalData.MedalType.TOTAL_SCORE);
                mMyGame.getBoard().MyHUD.setScore(mMyGame.SaveGame.getGameData().TotalScore);

                mExclamationManager.showExclamation(Properties.Resources.exclamation_bonusBoardCleared + " +1111",
                    GameLib.GameBase.SCREEN_CENTER, Color.Yellow, Color.Red, "Board Cleared",
                    delegate() { advanceToNextLevel(gameData);
                                    mIsLockedStonesClearedBonusAwarededForLevel = true;});
            }
            else if (lockedStones == 0 && !mIsLockedStonesClearedBonusAwarededForLevel)
            {
                // Reached only with stones left, none of them locked and no bonus yet in this
                // level; an empty board takes the branch above instead.
                mExclamationManager.showExclamation(Properties.Resources.exclamation_bonusAllLockedRemoved + " +555",
                    GameLib.GameBase.SCREEN_CENTER, Color.Yellow, Color.Red, "Locked Stones Cleared");
                mMyGame.SaveGame.getGameData().addScore(555, mScoreManager, mHUD);
                mMyGame.SaveGame.MedalData.registerTotalValue(555, MedalData.MedalType.TOTAL_SCORE);
                mMyGame.getBoard().MyHUD.setScore(mMyGame.SaveGame.getGameData().TotalScore);

                mIsLockedStonesClearedBonusAwarededForLevel = true;
            }

            // The base runs after the bonuses, so they are already in the score when it goes on.
            base.handleBoardPhaseWaitForScoreCompleted();
        }

        override public bool canIgniteStone(BasicStone stone, IgnitionReason ignitionReason, float delay)
        {
            // A stone ignites when any one of these holds; e.g. on medium, an unlocked stone hit
            // by a normal chain ignites only if its ignition was not refused earlier this round.
            bool ignite = mAllowIgnitionOfLockedStones ||
                          ignitionReason == IgnitionReason.EXTRA ||
                          stone.Extra is BombExtra ||
                          (!stone.IsLocked && !mStonesStillLocked.ContainsKey(stone));
            if (!ignite)
            {
                // The check keeps Dictionary.Add from throwing when the same stone is refused
                // twice in one round.
                if (!mStonesStillLocked.ContainsKey(stone))
                {
                    mStonesStillLocked.Add(stone, stone);
                }

                // Stone is locked. Maybe unlock now?
                if (delay > -1)
                {
                    // A delay of -1 or less schedules no unlock; otherwise the stone unlocks after
                    // the delay but stays in mStonesStillLocked, so it can ignite only in a later
                    // round.
                    mUnlockStoneAnimations.add(
                        new TimerAnimation(delay, delegate(float totalProgress) { stone.IsLocked = false; }));
                }
            }
            return ignite;
        }

        protected override void defineGameEndDialogValues(bool gameOver, out string title, out string text, out int textWidth)
        {
            title = Properties.Resources.survivalGameOverDialog_title;
            // N0 formats the score with group separators and no decimals, e.g. 12345 becomes
            // "12,345" under an English culture.
            text = string.Format(Properties.Resources.survivalGameOverDialog_msg,
                                 mMyGame.SaveGame.getGameData().TotalScore.ToString("N0"),
                                 mMyGame.getTextForCurrentDifficulty());
            textWidth = 600;
        }

        protected override void checkForIgnitionAfterRefill()
        {
            base.checkForIgnitionAfterRefill();

            // Unless the base already moved on to collecting scores, the round is closed at once
            // by waiting for the score and ending the score round.
            if (mBoardPhase != BoardPhase.COLLECT_SCORES)
            {
                mBoardPhase = BoardPhase.WAIT_FOR_SCORE;
                mScoreManager.endRound();
            }
        }

        protected override void refill(float additionalDropDelay)
        {
            base.refill(additionalDropDelay);
            // The permission lasts for a single refill; later refills within the level add no
            // stones.
            mAllowRefill = false;
        }

        protected override int addRefillStones(int x, int missingStoneCount, int emptyCount, float additionalDropDelay)
        {
            if (mAllowRefill)
            {
                return base.addRefillStones(x, missingStoneCount, emptyCount, additionalDropDelay);
            }
            else
            {
                // Without permission, the top emptyCount cells (y from emptyCount - 1 down to 0)
                // are set to null, one subtraction each; e.g. emptyCount 3 and missingStoneCount 3
                // returns 0.
                for (int y = emptyCount - 1; y >= 0; y--)
                {
                    mStones[x, y] = null;
                    missingStoneCount--;
                }

                return missingStoneCount;
            }
        }

        public override void advanceToNextLevel(GameDataBase gameData)
        {
            base.advanceToNextLevel(gameData);

            // Each new level can pay the locked-stones bonus again and may refill once.
            mIsLockedStonesClearedBonusAwarededForLevel = false;
            mAllowRefill = true;
            if (mExtraQueue != null)
            {
                // For each row in the extra queue
                for (int x = 0; x < 9; x++)
                {
                    // Only queues for this x that hold extras are spread; empty queues are left as
                    // they are.
                    int elements = mExtraQueue[x].Count;
                    if (elements > 0)
                    {
                        int emptyStones = 0;
                        // Check how many stones are still empty. 
                        for (int y = 0; y < 9; y++)
                        {
                            if (mStones[x, y] == null)
                            {
                                emptyStones++;
                            }
                        }

                        // Spread the extra queue elements randomly over the empty positions
                        // if there are more empty stones than extra queue elements.
                        if (emptyStones > elements)
                        {
                            // With more free cells than extras, the queue is rebuilt with one slot
                            // per free cell, and each extra goes to a random slot.
                            mPossibleExtraQueuePositions.Clear();

                            List<ExtraQueueElem> currentExtraQueue = mExtraQueue[x];
                            // Set up list of possible positions
                            mExtraQueue[x] = new List<ExtraQueueElem>();
                            // The slots start as NONE placeholders, so the new queue is as long as
                            // the number of free cells.
                            for (byte y = 0; y < emptyStones; y++)
                            {
                                mPossibleExtraQueuePositions.Add(y);
                                mExtraQueue[x].Add(new ExtraQueueElem(Extra.ExtraType.NONE, x, y, mMyGame));
                            }

                            // Find new random position for each extra
                            foreach (ExtraQueueElem extraElem in currentExtraQueue)
                            {
                                // Each extra takes a random remaining slot, which is then removed;
                                // e.g. 2 extras and 5 free cells: the first picks from 5 slots and
                                // the second from the remaining 4, so no slot is used twice.
                                int index = KuchibiGame.sRandom.Next(mPossibleExtraQueuePositions.Count);
                                mExtraQueue[x][mPossibleExtraQueuePositions[index]] = 
                                    extraElem;
                                mPossibleExtraQueuePositions.RemoveAt(index);
                            }
                        }
                    }
                }
            }
            // This refill sees mAllowRefill set to true above, fills the free cells, and then
            // clears the permission.
            refill(0);
        }
    }
}
