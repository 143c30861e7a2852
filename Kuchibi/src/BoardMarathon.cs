/*
 * Runs the marathon-mode board on top of BoardBase, adding skulls (tracked by a SkullManager),
 * golden stones and a kuchibi power that turns the kuchibi stones golden. Before connected stones
 * are collected, countGoldenStones records how many golden stones are on the board. refill then
 * counts the golden stones that are left and stores the difference in mMissingGoldenStoneCount.
 * createRefillStoneWithExtra hands that deficit back as random golden flags on new stones. Skulls
 * found in row 8 after a refill are held in a queue for their column, and createSpecialRefillStone
 * inserts them again. After scoring, GameDataMarathon.checkForGameEnd decides between playing on,
 * a win or game over.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib;
using GameLib.UI;
using GameLib.Animation;
using GameLib.GamePad;
using Kuchibi.UI;
using Kuchibi.UI.Help;
using Kuchibi.Stones;
using Kuchibi.Scene;

namespace Kuchibi
{
	public class BoardMarathon : BoardBase
	{
		public SkullManager SkullManager
		{
			get	{ return mSkullManager; }
		}

		/// <summary>
		/// The skull manager is registered as a standard component of its own, so the board shows,
		/// hides and enables it itself. The array holds one skull queue for each of the 9 board
		/// columns.
		/// </summary>
		public BoardMarathon(KuchibiGame myGame) : base(myGame, new MarathonGameHUD(myGame))
		{
			mSkullManager = new SkullManager(mMyGame);
			mMyGame.registerStandardComponent(mSkullManager);
			mSkullsForRefill = new List<BasicStone>[9];
			for (int i = 0; i < mSkullsForRefill.Length; i++)
			{
				mSkullsForRefill[i] = new List<BasicStone>();
			}
		}

		/// <summary>
		/// base.hide does not reach the separately registered skull manager, so it is hidden and
		/// disabled here as well.
		/// </summary>
		public override void hide()
		{
			base.hide();
			mSkullManager.Visible = false;
			mSkullManager.Enabled = false;
		}

		/// <summary>
		/// Restores the skull manager that hide switched off.
		/// </summary>
		public override void exitHelpPage()
		{
			base.exitHelpPage();
			mSkullManager.Visible = true;
			mSkullManager.Enabled = true;
		}

		/// <summary>
		/// Clears the golden total for the new or loaded game after base.init has run, then hands
		/// the skull manager the current stone grid and extra queue.
		/// </summary>
		public override void init(GameLib.IO.TypedReader replayDataReader)
		{		
			base.init(replayDataReader);
			mGoldenStoneCount = 0;
			mSkullManager.init(mStones, mExtraQueue);
		}

		/// <summary>
		/// The base class gets the first chance to show a message; if it shows one, nothing more
		/// happens this call. The cast assumes the save data is marathon data. Each of the three
		/// marathon messages stops rumble, pauses the game and advances the phase, so every message
		/// appears once. A phase with no marathon message returns false and leaves the phase
		/// unchanged.
		/// </summary>
		protected override bool handleContextHelpMessage(GameDataBase gameData)
		{
			if (base.handleContextHelpMessage(gameData))
			{
				return true;
			}

			GameDataMarathon marathonData = (GameDataMarathon)gameData;
			
			switch (marathonData.MyContextHelpPhase)
			{
				case GameDataMarathon.ContextHelpPhase.SHOW_KUCHIBI_POWER_MESSAGE:
					string contextHelp_marathon_msg_kuchibiPower;
					// Any difficulty other than EASY or MEDIUM gets the hard wording.
					if (gameData.GameDifficulty == GameDataBase.Difficulty.EASY)
					{
						contextHelp_marathon_msg_kuchibiPower = Kuchibi.Properties.Resources.contextHelp_marathon_msg_kuchibiPowerEasy;
					}
					else if (gameData.GameDifficulty == GameDataBase.Difficulty.MEDIUM)
					{
						contextHelp_marathon_msg_kuchibiPower = Kuchibi.Properties.Resources.contextHelp_marathon_msg_kuchibiPowerMedium;
					}
					else
					{
						contextHelp_marathon_msg_kuchibiPower = Kuchibi.Properties.Resources.contextHelp_marathon_msg_kuchibiPowerHard;
					}

					mMyGame.Dialogs.showDialog(
						new TutorialDialog(Kuchibi.Properties.Resources.contextHelp_marathon_title_kuchibiPower
							, contextHelp_marathon_msg_kuchibiPower, mMyGame));

					mMyGame.SoundBank.PlayCue("Tutorial");

					break;

				case GameDataMarathon.ContextHelpPhase.SHOW_GOLDEN_STONES_MESSAGE:
					mMyGame.Dialogs.showDialog(
						new TutorialDialog(Kuchibi.Properties.Resources.contextHelp_marathon_title_goldenStones
							, Kuchibi.Properties.Resources.contextHelp_marathon_msg_goldenStones, mMyGame));

					mMyGame.SoundBank.PlayCue("Tutorial");

					break;

				case GameDataMarathon.ContextHelpPhase.SHOW_WIN_CONDITION_MESSAGE:
					mMyGame.Dialogs.showDialog(
						new TutorialDialog(Kuchibi.Properties.Resources.contextHelp_marathon_title_winCondition
							, Kuchibi.Properties.Resources.contextHelp_marathon_msg_winCondition, mMyGame));

					mMyGame.SoundBank.PlayCue("Tutorial");

					break;

				default:
					return false;
			}

			// Shared tail for all three dialogs, reached only by the cases that broke out of the
			// switch.
			RumbleManager.stopAll();
			mMyGame.pauseGame();
			marathonData.incrementContextHelpPhase();
			return true;
		}

		protected override bool handleBoardPhasePlay(float elapsedSeconds, GamePadState pad)
		{
			// The skull manager may have been hidden (for example by hide), and it is switched
			// back on once the board is moving and stones are dropping.
			if (mBoardMovingAndStonesDropping)
			{
				mSkullManager.Visible = true;
				mSkullManager.Enabled = true;
			}

			return base.handleBoardPhasePlay(elapsedSeconds, pad);
		}

		/// <summary>
		/// Runs once the score display has finished. A kuchibi power spent during the turn is reset
		/// only now, and then the game-end check sets the next board phase. Any phase other than
		/// GAME_WON or GAME_OVER lets play continue unchanged.
		/// </summary>
		protected override void handleBoardPhaseWaitForScoreCompleted()
		{
			GameDataMarathon marathonData = (GameDataMarathon)mMyGame.SaveGame.getGameData();

			if (mMustResetKuchibiPower)
			{
				marathonData.resetKuchibiPower();
				mMustResetKuchibiPower = false;
			}

			//
			// Check if the game has ended
			//
			mBoardPhase = marathonData.checkForGameEnd(mStones, mSkullManager);

			switch (mBoardPhase)
			{
				case BoardPhase.GAME_WON:
					{
						mMyGame.SoundBank.PlayCue("Bomb");
						mMyGame.Background.playGameWonMusic();
						mExclamationManager.showExclamation(Kuchibi.Properties.Resources.exclamation_marathonWon
							, GameBase.SCREEN_CENTER, Color.White, Color.Yellow, "Game Won Cheer"
							, 0.0f, 0.25f, 4.0f, 0.5f);

						mExclamationManager.showExclamation(Kuchibi.Properties.Resources.exclamation_marathonWonSubtitle
							, GameBase.SCREEN_CENTER, Color.White, Color.Yellow, null
							, 0.5f, 0.25f, 4.0f, 0.5f);

						// The end timer runs for the value the all-stones explosion returns, and
						// the false argument differs from the game-over call below.
						mGameEndTimer = new GameTimer(mExplosionManager.explodeAllStonesAfterGameEnd(mStones, false));

						// A win doubles the total score through the HUD before the score overlay
						// is hidden.
						marathonData.doubleScore(mHUD);
						mScoreManager.hide();

						break;
					}

				case BoardPhase.GAME_OVER:

					mExclamationManager.showExclamation(Kuchibi.Properties.Resources.exclamation_gameOver
						, GameBase.SCREEN_CENTER, Color.White, Color.Magenta, "Game Over"
						, 0.0f, 0.25f, 4.0f, 0.5f);

					mGameEndTimer = new GameTimer(mExplosionManager.explodeAllStonesAfterGameEnd(mStones, true));
					mScoreManager.hide();
					break;
			}
		}

		/// <summary>
		/// Every other pairing of reason and stone is allowed, and the delay has no effect here.
		/// </summary>
		public override bool canIgniteStone(BasicStone stone, IgnitionReason ignitionReason, float delay)
		{
			// Skulls cannot be ignited by a straight pair.
			return ignitionReason != IgnitionReason.STRAIGHT_PAIR || !(stone.Extra is SkullExtra);
		}

		/// <summary>
		/// Does something only while the kuchibi power is available; otherwise it returns false and
		/// the board is untouched. The power is flagged to reset after scoring. If the tutorial is
		/// waiting for golden stones, the phase advances so the golden-stone message comes next.
		/// </summary>
		protected override bool handleKuchibi(GameDataBase gameData)
		{
			GameDataMarathon marathonData = (GameDataMarathon)gameData;

			if (marathonData.isKuchibiPowerAvailable())
			{
				mMustResetKuchibiPower = true;

				if (marathonData.MyContextHelpPhase == GameDataMarathon.ContextHelpPhase.WAIT_FOR_GOLDEN_STONES)
				{
					gameData.incrementContextHelpPhase();
				}

				bool bExtraBecameJoker = false;

				// Each kuchibi stone becomes golden and loses any skull. At most one stone per use
				// is chosen to be rebuilt as a joker.
				for (int i = 0; i < mKuchibiStones.Count; i++)
				{
					BasicStone stone = mKuchibiStones[i];

					// A stone is counted only the first time it turns golden, so stones that were
					// already golden do not raise the total or the medal count.
					if (!stone.IsGolden)
					{
						stone.IsGolden = true;
						mGoldenStoneCount++;
						mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_GOLDEN_STONES);
					}

					if (stone.Extra is SkullExtra)
					{
						stone.setExtra(Extra.ExtraType.NONE);
						// The skull is removed with delay index 0, with no stagger.
						mSkullManager.removeSkullFromBoard(stone.Coords, 0);
					}

					// The first stone with no extra is queued for replacement by an empty stone
					// carrying a JOKER extra. Its straight or corner counter is decremented
					// because the stone will be replaced.
					if (!bExtraBecameJoker && stone.Extra == null)
					{
						if (stone is StraightStone)
						{
							mStraightCount--;
						}
						else if (stone is CornerStone)
						{
							mCornerCount--;
						}
						mStonesToRecreateAfterIgnition.Add(
							new Pair<BasicStone, Extra.ExtraType>(new EmptyStone(stone), Extra.ExtraType.JOKER));

						bExtraBecameJoker = true;
					}
				}

				// Reports the new golden total so the medal can keep the highest value reached.
				mMedalData.registerMaximumValue(mGoldenStoneCount, MedalData.MedalType.MOST_GOLDEN_STONES);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Both texts take the total score formatted with thousand separators ("N0") and the
		/// current difficulty's text, and the dialog is 600 pixels wide in either case.
		/// </summary>
		protected override void defineGameEndDialogValues(bool gameOver, out string title, out string text, out int textWidth)
		{
			if (gameOver)
			{
				title = Kuchibi.Properties.Resources.marathonGameOverDialog_title;
				text = string.Format(Kuchibi.Properties.Resources.marathonGameOverDialog_msg
					, mMyGame.SaveGame.getGameData().TotalScore.ToString("N0"), mMyGame.getTextForCurrentDifficulty());
			}
			else
			{
				title = Kuchibi.Properties.Resources.marathonWonDialog_title;
				text = string.Format(Kuchibi.Properties.Resources.marathonWonDialog_msg
					, mMyGame.SaveGame.getGameData().TotalScore.ToString("N0"), mMyGame.getTextForCurrentDifficulty());
			}

			textWidth = 600;
		}

		/// <summary>
		/// Runs only when the base check did not start a new scoring pass. Each skull in row 8 is
		/// moved into its column's queue and its cell is cleared, then refill runs again so
		/// createSpecialRefillStone can place it back. For example, a skull at (3, 8) goes into
		/// mSkullsForRefill[3], and (3, 8) becomes null before refill(0). The round ends here only
		/// when row 8 holds no skull.
		/// </summary>
		protected override void checkForIgnitionAfterRefill()
		{
			base.checkForIgnitionAfterRefill();

			if (mBoardPhase != BoardPhase.COLLECT_SCORES)
			{
				//
				// Check if there are skulls that were refilled.
				//
				bool bSkullRefill = false;
				
				for (int x = 0; x < 9; x++)
				{
					Extra extra = mStones[x, 8].Extra;

					if (extra is SkullExtra)
					{
						bSkullRefill = true;
						mSkullsForRefill[x].Add(mStones[x, 8]);
						mStones[x, 8] = null;
					}
				}

				if (bSkullRefill)
				{
					refill(0.0f);
				}
				else
				{
					mBoardPhase = BoardPhase.WAIT_FOR_SCORE;
					mScoreManager.endRound();
				}
			}
		}

		/// <summary>
		/// After the base ignition, a skull extra is cleared and the skull manager is told, with
		/// the same delayIndex, so its removal follows the ignition sequence.
		/// </summary>
		protected override int igniteStone(BasicStone stone, int score, int delayIndex)
		{
			int scoreToDisplay = base.igniteStone(stone, score, delayIndex);

			if (stone.Extra is SkullExtra)
			{
				stone.setExtra(Extra.ExtraType.NONE);
				mSkullManager.removeSkullFromBoard(stone.Coords, delayIndex);
			}
			
			return scoreToDisplay;
		}

		/// <summary>
		/// The golden total must be taken before the base removes the connected stones, because
		/// refill compares it with what is left.
		/// </summary>
		protected override void collectConnectedStones(int x, int y)
		{
			countGoldenStones();
			base.collectConnectedStones(x, y);
		}

		/// <summary>
		/// Counts the golden stones still on the board before the base adds new stones. For
		/// example, 10 golden stones before collecting and 7 left gives a deficit of 3 to hand out
		/// to refill stones.
		/// </summary>
		protected override void refill(float additionalDropDelay)
		{
			int goldenStoneCount = 0;

			for (int x = 0; x < 9; x++)
			{
				for (int y = 0; y < 9; y++)
				{
					if (mStones[x, y] != null && mStones[x, y].IsGolden)
					{
						goldenStoneCount++;
					}
				}
			}

			mMissingGoldenStoneCount = mGoldenStoneCount - goldenStoneCount;
			base.refill(additionalDropDelay);
		}

		/// <summary>
		/// Serves a column's queued skulls in first-in, first-out order and re-inserts each one at
		/// the requested cell. Returns null when the column has no skull waiting.
		/// </summary>
		protected override BasicStone createSpecialRefillStone(int x, int y, int posInRefillQueue, float dropDelay)
		{
			if (mSkullsForRefill[x].Count > 0)
			{
				BasicStone skull = mSkullsForRefill[x][0];
				mSkullsForRefill[x].RemoveAt(0);
				skull.insertAgain(new Point(x, y), posInRefillQueue, dropDelay);
				return skull;
			}
			else
			{
				return null;
			}
		}

		protected override BasicStone createRefillStoneWithExtra(int x, int y
			, Extra.ExtraType extra, int missingStoneCount, int posInRefillQueue, float dropDelay)
		{
			// A skull coming out of the refill queue is moved in the skull manager from its extra
			// queue to the board before the stone is created.
			if (extra == Extra.ExtraType.SKULL)
			{
				mSkullManager.moveSkullFromExtraQueueToBoard();
			}

			BasicStone bs = base.createRefillStoneWithExtra(x, y, extra, missingStoneCount, posInRefillQueue, dropDelay);

			// Random.Next(n) returns 0 to n-1, so each new stone becomes golden with a chance of
			// deficit/n. For example, with 4 missing stones and a deficit of 3 the chance is 3 in
			// 4. Next(0) returns 0, so with n = 0 any positive deficit makes the stone golden.
			if (KuchibiGame.sRandom.Next(missingStoneCount) < mMissingGoldenStoneCount)
			{
				mMissingGoldenStoneCount--;
				bs.IsGolden = true;
			}

			return bs;
		}

		/// <summary>
		/// Recounts every golden stone across the full 9 by 9 grid, replacing the running total
		/// that handleKuchibi raises.
		/// </summary>
		public void countGoldenStones()
		{
			mGoldenStoneCount = 0;

			for (int x = 0; x < 9; x++)
			{
				for (int y = 0; y < 9; y++)
				{
					if (mStones[x, y] != null && mStones[x, y].IsGolden)
					{
						mGoldenStoneCount++;
					}
				}
			}
		}

		/// <summary>
		/// One queue per column of skulls taken off row 8 and waiting to be re-inserted.
		/// </summary>
		private List<BasicStone>[] mSkullsForRefill;
		/// <summary>
		/// Set when the kuchibi power is used, and cleared once the power is reset after scoring.
		/// </summary>
		private bool mMustResetKuchibiPower;
		private int mGoldenStoneCount;
		/// <summary>
		/// Golden stones lost in the last collection that have not yet been handed back to refill
		/// stones.
		/// </summary>
		private int mMissingGoldenStoneCount;
		private SkullManager mSkullManager;
	}
}
