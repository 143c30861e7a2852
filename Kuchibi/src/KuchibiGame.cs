/*
 * Builds the game's fonts, colours, components and four mode boards, then drives play through a
 * phase state machine. Startup runs loadContentAsyncPart1 (fonts, components, texture preloads),
 * then loadContentAsyncPart2 (game data and top-score lists), then loadPlayerData, which needs
 * that game data. switchPhase calls leavePhase while mPhase still holds the old phase, stores the
 * new one, then calls enterPhase with the old one, so each side can react to where control comes
 * from or goes. mMode selects the board, music and text lookups; replayMedal sets mMode from
 * replay data and keeps the reader for the board.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameLib.IO;
using GameLib.Scene;
using GameLib.UI;

using GameLib.Net;
using Kuchibi.TopScore;

using Kuchibi.Scene;
using Kuchibi.UI;
using Kuchibi.Properties;

namespace Kuchibi
{
	public class KuchibiGame : GameLib.GameBase
	{
		public static Random sRandom = new Random();

		public static readonly Color TEXT_COLOR = new Color(26, 130, 199);
		public static readonly Color DIALOG_TITLE_COLOR = new Color(9, 46, 71);
		public static readonly Color DIALOG_STRIP_TEXT_COLOR = Color.White;
		public static readonly Color DIALOG_CHOICE_COLOR = TEXT_COLOR;
		public static readonly Color DIALOG_SELECTED_CHOICE_COLOR = DIALOG_TITLE_COLOR;

		public const char A_BUTTON_IN_SMALL_FONT = '\x80';
		public const char B_BUTTON_IN_SMALL_FONT = '\x81';
		public const char X_BUTTON_IN_SMALL_FONT = '\x82';
		public const char Y_BUTTON_IN_SMALL_FONT = '\x83';

		/// <summary>
		/// These are raw values cast to GamerPresenceMode. The first is set in every menu phase and
		/// during replays, the second only in the PLAY phase.
		/// </summary>
		private const GamerPresenceMode PRESENCE_IN_MENUS = (GamerPresenceMode)46;
		private const GamerPresenceMode PRESENCE_PLAYING = (GamerPresenceMode)17;

		private GameBackground mBackground;
		private Phase mPhase = Phase.START;
		private Mode mMode;

		private GameData mGameData;
		private SaveGame mSaveGame;

		private SpriteFont mSmallFont;
		private SpriteFont mLargeFont;

		private JokerSelector mJokerSelector;
		private ExplosionManager mExplosionManager;
		private WarpEffect mWarpEffect;
		private ScoreManager mScoreManager;
		private ExclamationManager mExclamationManager;
		private MedalNotifier mMedalNotifier;

		private KuchibiTopScoreListContainer mTopScores;
		private OnlineDataSyncManager mTopScoreManager;

		// if we're in replay mode, this is the stream of saved actions
		private TypedReader mReplayDataReader;

		/// <summary>
		/// There is one board per mode, created once in loadContentAsyncPart1 and reused for later
		/// games; resetGameToDetectPlayerState resets each one.
		/// </summary>
		private BoardMarathon mMarathonBoard;
		private BoardTimer mTimerBoard;
		private BoardSurvival mSurvivalBoard;
		private BoardScramble mScrambleBoard;

		public override String GameName
		{
			get { return "Kuchibi"; }
		}

		public GameBackground Background
		{
			get { return mBackground; }
		}

		public Phase Phase
		{
			get { return mPhase; }
		}

		public Mode Mode
		{
			get { return mMode; }
			set { mMode = value; }
		}

		public GameData GameData
		{
			get { return mGameData; }
		}

		public SaveGame SaveGame
		{
			get { return mSaveGame; }
		}

		public SpriteFont SmallFont
		{
			get { return mSmallFont; }
		}

		public SpriteFont LargeFont
		{
			get { return mLargeFont; }
		}

		public JokerSelector JokerSelector
		{
			get { return mJokerSelector; }
		}

		public ExplosionManager ExplosionManager
		{
			get { return mExplosionManager; }
		}

		public WarpEffect WarpEffect
		{
			get { return mWarpEffect; }
		}

		public ScoreManager ScoreManager
		{
			get { return mScoreManager; }
		}

		public ExclamationManager ExclamationManager
		{
			get { return mExclamationManager; }
		}

		public MedalNotifier MedalNotifier
		{
			get { return mMedalNotifier; }
		}

		public KuchibiTopScoreListContainer TopScores
		{
			get { return mTopScores; }
		}

		public OnlineDataSyncManager TopScoreManager
		{
			get { return mTopScoreManager; }
		}

		public KuchibiGame()
			: base(500, "Fonts/PakenhamFree52White", "Kuchibi", "Wave Bank", "Sound Bank")
		{
		}

		protected override void LoadContent()
		{
			base.LoadContent();

			mStandardFont.Spacing = 2.125f; // for example, the game name display

			GameLib.GamePad.RumbleManager.create(this);
		}

		public override void loadContentAsyncPart1()
		{
			base.loadContentAsyncPart1();

			// --- ALL FONTS MUST BE LOADED IN THIS STEP ---
			mSmallFont = Content.Load<SpriteFont>("Fonts/PakenhamFree36White");
			mSmallFont.Spacing = 1.1f;

			mLargeFont = Content.Load<SpriteFont>("Fonts/PakenhamFree72White");
			mLargeFont.Spacing = 3.5f;

			mBackground = new GameBackground(this);
			// Each component here is passed to registerStandardComponent, while the top-score
			// manager below is added to Components directly instead.
			registerStandardComponent(mBackground);

			mExplosionManager = new ExplosionManager(this);
			registerStandardComponent(mExplosionManager);

			mWarpEffect = new WarpEffect(1110, this);
			registerStandardComponent(mWarpEffect);

			mMarathonBoard = new BoardMarathon(this);
			registerStandardComponent(mMarathonBoard);

			mTimerBoard = new BoardTimer(this);
			registerStandardComponent(mTimerBoard);

			mSurvivalBoard = new BoardSurvival(this);
			registerStandardComponent(mSurvivalBoard);

			mScrambleBoard = new BoardScramble(this);
			registerStandardComponent(mScrambleBoard);

			mJokerSelector = new JokerSelector(this);
			registerStandardComponent(mJokerSelector);

			mScoreManager = new ScoreManager(this);
			registerStandardComponent(mScoreManager);

			mExclamationManager = new ExclamationManager(this);
			registerStandardComponent(mExclamationManager);

			mMedalNotifier = new MedalNotifier(this);
			registerStandardComponent(mMedalNotifier);

			mTopScoreManager = new OnlineDataSyncManager(1, this);
			Components.Add(mTopScoreManager);

			// The loaded textures are discarded here. ContentManager caches each asset by name, so
			// these calls only warm the cache, and later Load calls for the same names return the
			// cached instances.
			for (int i = 1; i <= 9; ++i)
			{
				Content.Load<Texture2D>("Images/Boards/boardLevel" + i);
				Content.Load<Texture2D>("Images/Backgrounds/backgroundLevel" + i + "-1");
				Content.Load<Texture2D>("Images/Backgrounds/backgroundLevel" + i + "-2");
				Content.Load<Texture2D>("Images/Backgrounds/backgroundLevel" + i + "-3");
			}
			Content.Load<Texture2D>("Images/Backgrounds/backgroundMain-1");
			Content.Load<Texture2D>("Images/Backgrounds/backgroundMain-2");
			Content.Load<Texture2D>("Images/Backgrounds/backgroundMain-3");

			Content.Load<Texture2D>("Images/controller");
			Content.Load<Texture2D>("Images/cursors");
			Content.Load<Texture2D>("Images/extras");
			Content.Load<Texture2D>("Images/help");
			Content.Load<Texture2D>("Images/hudStrips");
			Content.Load<Texture2D>("Images/joker pointer");
			Content.Load<Texture2D>("Images/kuchibi title");
			Content.Load<Texture2D>("Images/medals");
			Content.Load<Texture2D>("Images/medalsLarge");
			Content.Load<Texture2D>("Images/medalsListHighlight");
			Content.Load<Texture2D>("Images/particles");
			Content.Load<Texture2D>("Images/stones with connectors");
			Content.Load<Texture2D>("Images/stones");
			Content.Load<Texture2D>("Images/time orbs");
			Content.Load<Texture2D>("Images/titleSafeCornerArrow");
			Content.Load<Texture2D>("Images/trial teaser screen");
			Content.Load<Texture2D>("Images/ui background opaque");
			Content.Load<Texture2D>("Images/ui background");
			Content.Load<Texture2D>("Images/moreDalriNoGames");
		}

		public override void loadContentAsyncPart2()
		{
			// NB this is done after loading of all game assets was done
			mGameData = new GameData(this);
			// mTopScores is created here but is handed to the top-score manager only when
			// startTopScoreManager runs on the first entry to the main menu.
			mTopScores = new KuchibiTopScoreListContainer(this);
		}

		public override void loadPlayerData()
		{
			mSaveGame = new SaveGame(this);

			// Merges the saved player highscores into the shared lists through addAll, which keeps
			// each list to ten entries and one per id; this relies on mGameData from
			// loadContentAsyncPart2.
			mGameData.CommonHighscores.addAll(mSaveGame.PlayerHighscores);

			mBackground.SoundFXVolume = mSaveGame.SoundFXVolume; // but music volume is not set until we're done with the load process
			mBackground.setMusicVolumeAfterLoad(mSaveGame.MusicVolume);
		}

		public override void resetGameToDetectPlayerState()
		{
			base.resetGameToDetectPlayerState();

			mBackground.reset();

			mMarathonBoard.reset();
			mTimerBoard.reset();
			mSurvivalBoard.reset();
			mScrambleBoard.reset();

			mJokerSelector.reset();
			mScoreManager.reset();
			mExplosionManager.reset();
			mExclamationManager.reset();
			mMedalNotifier.reset();

			mTopScoreManager.stop(null); // NB user might have canceled the "try signing in" process

			GameLib.GamePad.RumbleManager.stopAll();

			TopScoresDialog.sIntroMessageWasDisplayed = false;

			// Resetting to START makes the next entry into MAIN_MENU take the from-START path,
			// which delays the main dialog and starts the top-score manager again after it was
			// stopped above.
			mPhase = Phase.START;
		}

		protected override GameLib.GameInitComponent createGameInitComponent()
		{
			return new KuchibiGameInitComponent(this);
		}

		public override String getResourceText(String key)
		{
			return Resources.ResourceManager.GetString(key, Resources.Culture);
		}

		public override void cleanupAfterCrash()
		{
			base.cleanupAfterCrash();

			// The null check covers a crash before loadContentAsyncPart1 created the manager, and
			// a failure while stopping it is swallowed so it does not escape this cleanup.
			if (mTopScoreManager != null)
			{
				try
				{
					mTopScoreManager.stop(null);
				}
				catch (Exception)
				{
					// ignore
				}
			}
		}

		public BoardBase getBoard()
		{
			// Returns null for any mode outside the four cases; the PLAY and REPLAY handlers use
			// the result without a check, so mMode must hold one of the four before those phases.
			switch (mMode)
			{
				case Mode.MARATHON: return mMarathonBoard;
				case Mode.TIMER: return mTimerBoard;
				case Mode.SURVIVAL: return mSurvivalBoard;
				case Mode.SCRAMBLE: return mScrambleBoard;

				default: return null;
			}
		}

		public String getTextForCurrentMode()
		{
			return getTextForMode(mMode);
		}

		public static String getTextForMode(Mode mode)
		{
			switch (mode)
			{
				case Mode.MARATHON: return Resources.mergeName_marathonGame;
				case Mode.TIMER: return Resources.mergeName_timerGame;
				case Mode.SURVIVAL: return Resources.mergeName_survivalGame;
				case Mode.SCRAMBLE: return Resources.mergeName_scrambleGame;

				default: return null;
			}
		}

		public String getMusicNameForCurrentMode()
		{
			switch (mMode)
			{
				case Mode.MARATHON: return "Double Drift";
				case Mode.TIMER: return "Griphop";
				case Mode.SURVIVAL: return "Tea Roots";
				case Mode.SCRAMBLE: return "Lachaim";

				default: return null;
			}
		}

		public String getTextForCurrentDifficulty()
		{
			return getTextForDifficulty(mSaveGame.getGameData().GameDifficulty);
		}

		public void replayMedal(Byte[] replayData)
		{
			// The replay stream starts with the mode as an int, followed by that mode's game data.
			// The rest stays in mReplayDataReader until enterPhase passes it to the board's init
			// in REPLAY.
			mReplayDataReader = new TypedReader(new System.IO.MemoryStream(replayData));

			mMode = (Mode)mReplayDataReader.readInt();

			GameDataBase game = null;
			switch (mMode)
			{
				case Mode.MARATHON: game = new GameDataMarathon(mReplayDataReader); break;
				case Mode.TIMER: game = new GameDataTimer(mReplayDataReader); break;
				case Mode.SURVIVAL: game = new GameDataSurvival(mReplayDataReader); break;
				case Mode.SCRAMBLE: game = new GameDataScramble(mReplayDataReader); break;
			}
			mSaveGame.setReplayGame(game);

			switchPhase(Phase.REPLAY);
		}

		public void backToMainMenu()
		{
			// The board is saved before the storage-device check, so this happens on both paths.
			getBoard().saveGame();

			// Unpausing and the switch to MAIN_MENU live in this delegate, so on the dialog path
			// they run only when the confirm dialog closes.
			ConfirmDialogClosedDelegate backToMenu = delegate()
			{
				unpauseGame();
				switchPhase(Phase.MAIN_MENU);
			};

			if (mSaveWorker.StorageDevice == null) // circumvent the auto-save process if we're not connected to a memory device
			{
				backToMenu();
				return;
			}

			KuchibiConfirmDialog dialog = new KuchibiConfirmDialog(Resources.autoSaveDialog_title, Resources.autoSaveDialog_msg, 0,
				Resources.msg_ok, true, this, backToMenu);

			Dialogs.showDialog(dialog);
		}

		public void startTopScoreManager()
		{
			SignedInGamer player = mGameInitComponent.Player;
			// Online syncing starts only for a gamer who is signed in to Live and whose privileges
			// allow online sessions; otherwise nothing starts.
			if (player != null && player.IsSignedInToLive && player.Privileges.AllowOnlineSessions)
			{
				mTopScoreManager.start(player, mTopScores);
			}
		}

		public void switchPhase(Phase nextPhase)
		{
			leavePhase(nextPhase);

			Phase previousPhase = mPhase;
			mPhase = nextPhase;

			enterPhase(previousPhase);
		}

		private void leavePhase(Phase nextPhase)
		{
			switch (mPhase)
			{
				case Phase.MAIN_MENU:
					// Going to a replay only hides the dialogs, so the medals dialog stays
					// current. Leaving REPLAY casts Dialogs.getCurrent() to MedalsDialog, and
					// entering MAIN_MENU from REPLAY makes the dialogs visible again instead of
					// opening a new MainDialog.
					if (nextPhase == Phase.REPLAY)
					{
						Dialogs.setDialogsVisible(false);
					}
					else
					{
						Dialogs.hideCurrentDialog();
					}
					break;

				case Phase.SELECT_GAME_MODE:
					Dialogs.hideCurrentDialog();
					break;

				case Phase.SELECT_DIFFICULTY:
					Dialogs.hideCurrentDialog();
					break;

				case Phase.PLAY:
					getBoard().hide();
					Dialogs.hideCurrentDialog(); // the pause menu
					GameLib.GamePad.RumbleManager.stopAll();
					break;

				case Phase.REPLAY:
					getBoard().hide();
					((MedalsDialog)Dialogs.getCurrent()).initAfterReplayDelay(); // go back to the same tab in the medals screen at replay end
					break;
			}
		}

		private void enterPhase(Phase previousPhase)
		{
			switch (mPhase)
			{
				case Phase.MAIN_MENU:
					mGameInitComponent.setGamerPresence(PRESENCE_IN_MENUS, null);

					bool didDelay = false;
					// Coming from START, PLAY or REPLAY, the background is switched and the new
					// dialog waits one second; the first argument is false only when returning
					// from a replay.
					if (previousPhase == Phase.START || previousPhase == Phase.PLAY || previousPhase == Phase.REPLAY)
					{
						mBackground.setMainBackground(previousPhase != Phase.REPLAY, false);
						didDelay = true;
					}

					if (previousPhase == Phase.REPLAY)
					{
						Dialogs.setDialogsVisible(true);
					}
					else
					{
						MainDialog dialog = new MainDialog(this);
						if (didDelay)
						{
							dialog.setDelayTimer(1f);
						}
						Dialogs.showDialog(dialog);
					}

					// Only arrival from START starts the top-score manager, which
					// resetGameToDetectPlayerState stops before setting START again.
					if (previousPhase == Phase.START)
					{
						startTopScoreManager();
					}
					break;

				case Phase.SELECT_GAME_MODE:
					mGameInitComponent.setGamerPresence(PRESENCE_IN_MENUS, null);

					bool didDelay2 = false;
					// Returning from a game switches the background and delays the mode dialog by
					// one second, as in MAIN_MENU.
					if (previousPhase == Phase.PLAY)
					{
						mBackground.setMainBackground(true, false);
						didDelay2 = true;
					}

					GameModeDialog dialog2 = new GameModeDialog(this);
					if (didDelay2)
					{
						dialog2.setDelayTimer(1f);
					}
					Dialogs.showDialog(dialog2);
					break;

				case Phase.SELECT_DIFFICULTY:
					mGameInitComponent.setGamerPresence(PRESENCE_IN_MENUS, null);
					Dialogs.showDialog(new DifficultyDialog(this));
					break;

				case Phase.PLAY:
					mGameInitComponent.setGamerPresence(PRESENCE_PLAYING, null);

					BoardBase board = getBoard();
					board.show();
					// A null reader starts a normal game, while REPLAY passes mReplayDataReader so
					// the board is driven by recorded data.
					board.init(null);
					board.MyHUD.showStatus();
					break;

				case Phase.REPLAY:
					mGameInitComponent.setGamerPresence(PRESENCE_IN_MENUS, null);

					BoardBase board2 = getBoard();
					board2.show();
					board2.init(mReplayDataReader);
					board2.MyHUD.showStatus();
					break;
			}
		}

		public static String getTextForDifficulty(GameDataBase.Difficulty difficulty)
		{
			switch (difficulty)
			{
				case GameDataBase.Difficulty.EASY: return Resources.difficultyDialog_msg_easy;
				case GameDataBase.Difficulty.MEDIUM: return Resources.difficultyDialog_msg_medium;
				case GameDataBase.Difficulty.HARD: return Resources.difficultyDialog_msg_hard;
				// Any difficulty outside the three values gives null.
				default: return null;
			}
		}
	}
}
