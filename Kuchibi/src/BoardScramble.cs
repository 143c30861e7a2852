/*
 * Runs the scramble-mode board, where a ScrambleStoneManager that shares the board's stone grid
 * handles stones entering one at a time. A new game keeps only 3, 4 or 5 bottom rows, depending on
 * difficulty. After that, refills add no stones and only clear the emptied top cells. The
 * manager's state is saved and restored through GameDataScramble, and it is given the replay
 * reader or writer that matches the mode. createNextStone, checkForLoop, gameOver and
 * continueReplayAfterStoneDrop are public entry points for code outside the board, and holding X
 * asks the manager to drop its stone at once.
 */
using GameLib;
using GameLib.IO;
using GameLib.UI;
using GameLib.Animation;
using GameLib.GamePad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Kuchibi.UI;
using Kuchibi.UI.Help;
using Kuchibi.Stones;
using Kuchibi.Scene;

namespace Kuchibi
{
	public class BoardScramble : BoardBase
	{
		/// <summary>
		/// Number of bottom rows kept at the start of a new game; any difficulty not listed falls
		/// back to the easy count.
		/// </summary>
		private const int INITIAL_ROW_COUND_EASY	= 3;
		private const int INITIAL_ROW_COUND_MEDIUM	= 4;
		private const int INITIAL_ROW_COUND_HARD	= 5;

		/// <summary>
		/// The manager gets this board and the same mStones array, so both see one grid.
		/// </summary>
		public BoardScramble(KuchibiGame myGame) : base(myGame, new ScrambleGameHUD(myGame))
		{
			mScrambleManager = new ScrambleStoneManager(this, mStones, myGame);
			myGame.registerStandardComponent(mScrambleManager);
		}

		public override void hide()
		{
			base.hide();
			mScrambleManager.Visible = false;
			mScrambleManager.Enabled = false;
		}

		public override void exitHelpPage()
		{
			base.exitHelpPage();
			mScrambleManager.Visible = true;
			mScrambleManager.Enabled = true;
		}

		public override void init(GameLib.IO.TypedReader replayDataReader)
		{
			// Whether this is a new game is read before base.init runs, and it decides whether the
			// first refill trims the board down to the starting rows.
			GameDataScramble gameData = (GameDataScramble)mMyGame.SaveGame.getGameData();
			
			mInitialRefill = gameData.isNewGame();
			base.init(replayDataReader);

			// Replays feed the manager from the replay reader; live play has it record to the
			// writer.
			if (mReplayMode)
			{
				mScrambleManager.setReplayReader(mReplayDataReader);
			}
			else
			{
				mScrambleManager.setReplayWriter(mReplayDataWriter);
			}

			gameData.initScrambleManagerState(mScrambleManager);
		}

		protected override void completeTurn()
		{
			// While recording, the manager is handed the board's current replay writer again after
			// every completed turn.
			base.completeTurn();

			if (!mReplayMode)
			{
				mScrambleManager.setReplayWriter(mReplayDataWriter);
			}
		}

		protected override void saveBoardState(GameDataBase gameData)
		{
			((GameDataScramble)gameData).saveScrambleManagerState(mScrambleManager);
			base.saveBoardState(gameData);
		}

		public override void Update(GameTime gameTime)
		{
			// Fuse visibility changes only when the pause state changes: pausing hides the fuses
			// and resuming shows them.
			if (mMyGame.isPaused() != mFusesHiddenDuringPause)
			{
				mFusesHiddenDuringPause = mMyGame.isPaused();
				setFuseVisibility(!mFusesHiddenDuringPause);
			}

			// A loop check asked for by checkForLoop waits until the board is back in PLAY, then
			// forces a REFILL pass.
			if (mCheckForLoop)
			{
				if (mBoardPhase == BoardPhase.PLAY)
				{
					mCheckForLoop = false;
					mBoardPhase = BoardPhase.REFILL;
				}
			}

			base.Update(gameTime);

			// The X button is read directly from the pad state, so it triggers on every frame it
			// is held. It works only while the game is not paused, the phase is at or before
			// REFILL in enum order, and the joker selector is closed.
			if (!mMyGame.isPaused() && mBoardPhase <= BoardPhase.REFILL)
			{
				if (!mJokerSelector.Enabled)
				{
					if (GamePad.GetState(mMyGame.PlayerIndex).Buttons.X == ButtonState.Pressed)
					{
						mScrambleManager.dropStoneNow();
					}
				}
			}
		}

		/// <summary>
		/// Shows the scramble tutorial once: it pauses the game, stops rumble and advances the
		/// phase so it does not repeat. The base message takes priority.
		/// </summary>
		protected override bool handleContextHelpMessage(GameDataBase gameData)
		{
			if (base.handleContextHelpMessage(gameData))
			{
				return true;
			}

			GameDataScramble scrambleData = (GameDataScramble)gameData;
			GameDataScramble.ContextHelpPhase phase = scrambleData.MyContextHelpPhase;

			if (phase == GameDataScramble.ContextHelpPhase.SHOW_SCRAMBLE_MESSAGE)
			{
				mMyGame.Dialogs.showDialog(
					new TutorialDialog(Kuchibi.Properties.Resources.contextHelp_scramble_title
						, Kuchibi.Properties.Resources.contextHelp_scramble_msg, mMyGame));

				mMyGame.SoundBank.PlayCue("Tutorial");
				RumbleManager.stopAll();
				mMyGame.pauseGame();
				gameData.incrementContextHelpPhase();
				return true;
			}

			return false;
		}

		protected override bool handleBoardPhasePlay(float elapsedSeconds, GamePadState pad)
		{
			if (mBoardMovingAndStonesDropping)
			{
				mScrambleManager.Visible = true;
				mScrambleManager.Enabled = true;
			}

			if (base.handleBoardPhasePlay(elapsedSeconds, pad))
			{
				return true;
			}

			// During a replay, any frame the base did not use drops the manager's stone
			// immediately.
			if (mReplayMode)
			{
				mScrambleManager.dropStoneNow();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds the next stone for column x at row 0, using the first queued extra of that column
		/// or none. Its drop animation is stopped so the stone starts at rest.
		/// </summary>
		public BasicStone createNextStone(int x)
		{
			Extra.ExtraType extra = Extra.ExtraType.NONE;

			if (mExtraQueue != null && mExtraQueue[x].Count > 0)
			{
				extra = getExtraFromQueue(x, 0);
			}

			BasicStone stone = createRefillStoneWithExtra(x, 0, extra, 0, 0, 0.0f);
			stone.stopDropAnimation();

			return stone;
		}

		protected override void defineGameEndDialogValues(bool gameOver, out string title, out string text, out int textWidth)
		{
			// The same game-over text is used whatever gameOver says, in a dialog 700 pixels wide.
			title = Kuchibi.Properties.Resources.scrambleGameOverDialog_title;
			text = string.Format(Kuchibi.Properties.Resources.scrambleGameOverDialog_msg
				, mMyGame.SaveGame.getGameData().TotalScore.ToString("N0"), mMyGame.getTextForCurrentDifficulty());
			textWidth = 700;
		}

		protected override void checkForIgnitionAfterRefill()
		{
			base.checkForIgnitionAfterRefill();

			// Scramble has no skull pass, so a refill that starts no new ignition ends the round.
			if (mBoardPhase != BoardPhase.COLLECT_SCORES)
			{
				mBoardPhase = BoardPhase.WAIT_FOR_SCORE;
				mScoreManager.endRound();
			}
		}

		/// <summary>
		/// Only sets a flag; Update acts on it once the board reaches PLAY.
		/// </summary>
		public void checkForLoop()
		{
			mCheckForLoop = true;
		}

		protected override void refill(float additionalDropDelay)
		{
			base.refill(additionalDropDelay);
			// Only the first refill after a new game trims the board.
			mInitialRefill = false;
		}

		/// <summary>
		/// On the first refill the base fills the column, then cells from row 8 - rowCount up to
		/// row 0 are cleared. With MEDIUM (4 rows), rows 4 to 0 are emptied and rows 5 to 8 stay.
		/// Every cleared stone that is not straight is counted as a corner. Later refills add
		/// nothing: the top emptyCount cells are cleared and missingStoneCount is lowered once per
		/// cell. For example, emptyCount 2 clears rows 1 and 0 and lowers the count by 2.
		/// </summary>
		protected override int addRefillStones(int x, int missingStoneCount, int emptyCount, float additionalDropDelay)
		{
			if (mInitialRefill)
			{
				int rowCount;
				GameDataBase.Difficulty gameDifficulty = mMyGame.SaveGame.getGameData().GameDifficulty;

				if (gameDifficulty == GameDataBase.Difficulty.EASY)
				{
					rowCount = INITIAL_ROW_COUND_EASY;
				}
				else if (gameDifficulty == GameDataBase.Difficulty.MEDIUM)
				{
					rowCount = INITIAL_ROW_COUND_MEDIUM;
				}
				else if (gameDifficulty == GameDataBase.Difficulty.HARD)
				{
					rowCount = INITIAL_ROW_COUND_HARD;
				}
				else
				{
					rowCount = INITIAL_ROW_COUND_EASY;
				}

				missingStoneCount = base.addRefillStones(x, missingStoneCount, emptyCount, additionalDropDelay);
				emptyCount -= rowCount;

				for (int y = 9 - rowCount - 1; y >= 0; y--)
				{
					if (mStones[x, y] is StraightStone)
					{
						mStraightCount--;
					}
					else
					{
						mCornerCount--;
					}
					mStones[x, y] = null;
				}
			}
			else
			{
				for (int y = emptyCount - 1; y >= 0; y--)
				{
					mStones[x, y] = null;
					missingStoneCount--;
				}
			}

			return missingStoneCount;
		}

		/// <summary>
		/// After the base advance, the manager and the joker selector's colours are updated for the
		/// new level.
		/// </summary>
		public override void advanceToNextLevel(GameDataBase gameData)
		{
			base.advanceToNextLevel(gameData);

			mScrambleManager.advanceToNextLevel();

			mJokerSelector.setColorsForLevel();
		}

		/// <summary>
		/// Ends the game at once and shows game-over sparks at the position of the last dropping
		/// stone. The end timer follows the all-stones explosion, and the score overlay is hidden.
		/// </summary>
		public void gameOver(Vector2 lastDroppingStonePos)
		{
			mBoardPhase = BoardPhase.GAME_OVER;

			mExclamationManager.showExclamation(Kuchibi.Properties.Resources.exclamation_gameOver
				, GameBase.SCREEN_CENTER, Color.White, Color.Magenta, "Game Over"
				, 0.0f, 0.25f, 4.0f, 0.5f);

			mGameEndTimer = new GameTimer(mExplosionManager.explodeAllStonesAfterGameEnd(mStones, true));
			mExplosionManager.showScrambleGameOverSparksAtPos(lastDroppingStonePos);
			mScoreManager.hide();
		}

		/// <summary>
		/// Sets the replay target back to REPLAY_READ_NEXT_COORDS so the replay reads its next
		/// coordinates.
		/// </summary>
		public void continueReplayAfterStoneDrop()
		{
			mReplayTargetCoords = REPLAY_READ_NEXT_COORDS;
		}

		protected ScrambleStoneManager mScrambleManager;
		private bool mInitialRefill;
		private bool mFusesHiddenDuringPause;
		private bool mCheckForLoop;
	}
}
