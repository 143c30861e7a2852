/*
 * Runs the timed game mode on top of the shared board logic, with a TimerManager component that is
 * registered with the game at construction. Each overridden hook calls the base behaviour first
 * and then adds its timer step. The end of a round credits time for the round's score, kuchibi
 * events add time orbs, and level advances advance the timer. Pause changes hide or show the
 * fuses, and a one-time context help dialog explains the timer.
 */
using GameLib;
using GameLib.IO;
using GameLib.UI;
using Kuchibi.Properties;
using Kuchibi.Scene;
using Kuchibi.UI.Help;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Kuchibi {
    public class BoardTimer : BoardBase {

        private TimerManager mTimerManager;
        /// <summary>
        /// Holds the last pause state acted on, so Update calls setFuseVisibility only when the
        /// game pauses or unpauses, not on every frame.
        /// </summary>
        private bool mFusesHiddenDuringPause;

        public BoardTimer(KuchibiGame myGame) : base(myGame, new TimerGameHUD(myGame)) {
            mTimerManager = new TimerManager(mMyGame);
            mMyGame.registerStandardComponent(mTimerManager);
        }

        public override void hide() {
            base.hide();
            mTimerManager.Visible = false;
            mTimerManager.Enabled = false;
        }

        public override void exitHelpPage() {
            base.exitHelpPage();
            // hide switches the timer off, and it is switched back on here once the base board has
            // restored itself.
            mTimerManager.Visible = true;
            mTimerManager.Enabled = true;
        }

        public override void init(TypedReader replayDataReader) {
            base.init(replayDataReader);

            mTimerManager.init();
        }

        public override void Update(GameTime gameTime) {
            if (mMyGame.isPaused() != mFusesHiddenDuringPause) {
                mFusesHiddenDuringPause = mMyGame.isPaused();
                setFuseVisibility(!mFusesHiddenDuringPause);
            }
            base.Update(gameTime);
        }

        protected override bool handleContextHelpMessage(GameDataBase gameData) {
            if (base.handleContextHelpMessage(gameData)) {
                return true;
            }

            // After the dialog is shown, the help phase is incremented so the timer message
            // appears only once, and the game is paused with rumble stopped while the dialog is
            // open.
            GameDataTimer.ContextHelpPhase contextHelpPhase = ((GameDataTimer)gameData).MyContextHelpPhase;
            if (contextHelpPhase == GameDataTimer.ContextHelpPhase.SHOW_TIMER_MESSAGE) {
                mMyGame.Dialogs.showDialog(new TutorialDialog(Resources.contextHelp_timer_title, Resources.contextHelp_timer_msg, mMyGame));
                mMyGame.SoundBank.PlayCue("Tutorial");

                GameLib.GamePad.RumbleManager.stopAll();
                mMyGame.pauseGame();
                gameData.incrementContextHelpPhase();
                return true;
            }

            return false;
        }

        protected override bool handleBoardPhasePlay(float elapsedSeconds, GamePadState pad) {
            if (mBoardMovingAndStonesDropping) {
                // The timer is made visible and active again whenever this phase runs while the
                // board is moving and stones are dropping.
                mTimerManager.Visible = true;
                mTimerManager.Enabled = true;
            }
            return base.handleBoardPhasePlay(elapsedSeconds, pad);
        }

        protected override bool handleKuchibi(GameDataBase gameData) {
            mTimerManager.addTimeOrb();
            return false;
        }

        public void gameOver() {
            mBoardPhase = BoardPhase.GAME_OVER;
            mExclamationManager.showExclamation(Resources.exclamation_gameOver, GameBase.SCREEN_CENTER, Color.White, Color.Magenta, "Game Over", 0f, 0.25f, 4f, 0.5f);
            // The game end timer is built from the value that explodeAllStonesAfterGameEnd returns
            // for the remaining stones.
            mGameEndTimer = new GameTimer(mExplosionManager.explodeAllStonesAfterGameEnd(mStones, true));
            mScoreManager.hide();
        }

        protected override void defineGameEndDialogValues(bool gameOver, out string title, out string text, out int textWidth) {
            title = Resources.timerGameOverDialog_title;
            // The total score is formatted with group separators, for example 1234567 becomes
            // 1,234,567 under an English culture.
            text = string.Format(Resources.timerGameOverDialog_msg, mMyGame.SaveGame.getGameData().TotalScore.ToString("N0"), mMyGame.getTextForCurrentDifficulty());
            textWidth = 600;
        }

        protected override void checkForIgnitionAfterRefill() {
            base.checkForIgnitionAfterRefill();
            // Unless scores are already being collected, the round ends here: endRound returns the
            // round's score, and addTimeForScore turns it into extra time.
            if (mBoardPhase != BoardPhase.COLLECT_SCORES) {
                mBoardPhase = BoardPhase.WAIT_FOR_SCORE;
                long score = mScoreManager.endRound();
                mTimerManager.addTimeForScore(score);
            }
        }

        public override void advanceToNextLevel(GameDataBase gameData) {
            base.advanceToNextLevel(gameData);
            mTimerManager.advanceLevel();
        }
    }
}
