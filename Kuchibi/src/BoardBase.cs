/*
 * Runs one 9×9 board of connecting stones. The constructor builds the grid and one extra queue per
 * column, and init() fills the grid from saved game data and starts the drop-in. After that,
 * Update() drives a phase machine over mBoardPhase. In PLAY the player, or a recorded replay,
 * moves the cursor and flips a stone; checkForIgnitionAfterFlip traces the chain with
 * collectConnectedStones and, on a loop, streak or straight pair, igniteConnectedStones removes
 * and scores the stones. Once the score manager is ready for more, refill drops stones down and
 * adds new ones, then checkForIgnitionAfterRefill looks for combos across the whole board. In live
 * play every flip, joker choice, random stone and queue index is written to mReplayDataWriter, and
 * in replay mode they are read back in that same order, so those calls must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GameLib.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using GameLib;
using GameLib.GamePad;
using GameLib.Animation;
using Kuchibi.Scene;
using ExtraType = Kuchibi.Stones.Extra.ExtraType;
using Kuchibi.Stones;
using GameLib.IO;
using GameLib.UI;
using Kuchibi.UI;

namespace Kuchibi{
	/// <summary>
	/// Abstract board that subclasses finish by supplying the game-end dialog text; they may also
	/// override the virtual hooks for ignition, kuchibi handling and refill stones.
	/// </summary>
	public abstract class BoardBase : DrawableKuchibiGameComponent{
		/// <summary>
		/// PLAY accepts input. MOVE_CURSOR lasts until the Cursor callback set in the constructor
		/// returns to PLAY. COLLECT_SCORES and REFILL follow an ignition. WAIT_FOR_SCORE, when set,
		/// waits for the score manager to go idle before a turn completes. GAME_OVER and GAME_WON
		/// run handleBoardPhaseGameEnd.
		/// </summary>
		public enum BoardPhase{ PLAY, MOVE_CURSOR, COLLECT_SCORES, REFILL, WAIT_FOR_SCORE, GAME_OVER, GAME_WON }
		/// <summary>
		/// Directions a stone can be entered or left by; getReverseDir maps each one to its
		/// opposite and maps NONE to NONE.
		/// </summary>
		public enum Dir{ NONE, TOP, RIGHT, BOTTOM, LEFT }
		/// <summary>
		/// The flip and refill checks choose LOOP, STREAK_* or STRAIGHT_PAIR; super bomb victims
		/// are ignited with EXTRA.
		/// </summary>
		public enum IgnitionReason{ NONE, LOOP, STREAK_VERTICAL, STREAK_HORIZONTAL, STRAIGHT_PAIR, EXTRA }

		/// <summary>
		/// Starting position of the board background in init(); mBoardMoveAnimation then moves it
		/// to GameBase.SCREEN_CENTER over BOARD_MOVE_DURATION.
		/// </summary>
		private static readonly Vector2 INVISIBLE_BOARD_POS = new Vector2(640f, 1289f);
		public const int BOARD_SIZE = 9;
		/// <summary>
		/// 81 cells; used as the capacity of lists that can hold every stone on the board.
		/// </summary>
		public const int FIELD_COUNT = BOARD_SIZE * BOARD_SIZE;
		/// <summary>
		/// Highest valid row or column index (8), used for cursor clamping and for the bottom-up
		/// drop order.
		/// </summary>
		public const int BOARD_SIZE_MINUS_1 = BOARD_SIZE - 1;
		public const int BORDER_WIDTH = 8;
		/// <summary>
		/// Delay added per place in a column's drop order, so place 3 starts 0.06 later than place
		/// 0.
		/// </summary>
		private const float REFILL_DROP_START_DELAY_FACTOR = 0.02f;
		/// <summary>
		/// Wait passed to getStickDirection8, which controls how fast a held stick repeats cursor
		/// steps.
		/// </summary>
		private const float STICK_WAIT_TIME = 0.075f;
		private const float BOARD_MOVE_DURATION = 1f;
		private const float BOARD_MOVE_FACTOR = 0.5f;
		private static readonly Color STANDARD_SPARK_COLOR = Color.Yellow;
		private static readonly Color BOMB_SPARK_COLOR = new Color(60, 60, 255);
		private static readonly Color SUPER_BOMB_SPARK_COLOR = new Color(255, 60, 60);
		private static readonly Color KUCHIBI_SPARK_COLOR = Color.Yellow;
		/// <summary>
		/// Replay sentinels are negative points, so they can never equal a board cell;
		/// handleBoardPhasePlay tells a real target from a sentinel by checking X &gt;= 0.
		/// </summary>
		protected static readonly Point REPLAY_READ_NEXT_COORDS = new Point(-1,-1);
		protected static readonly Point REPLAY_COMPLETE = new Point(-2,-2);
		/// <summary>
		/// Passed to GameTimer once the replay ends, to hold the final board before returning to
		/// the main menu.
		/// </summary>
		private const int REPLAY_COMPLETE_DELAY = 3000;
		/// <summary>
		/// Pause between single cursor steps while a replay walks toward its target cell.
		/// </summary>
		private const float REPLAY_MOVE_INTERVAL_DURATION = 0.13125f;
		/// <summary>
		/// Pause after a new target is read, before the cursor starts moving toward it.
		/// </summary>
		private const float REPLAY_FLIP_INTERVAL_DURATION = 0.35f;
		public static readonly Point REPLAY_DROP_SCRAMBLE_STONE_MARKER = new Point(-3,-3);
		public static readonly Point REPLAY_WAIT_FOR_DROP_SCRAMBLE_STONE = new Point(-4,-4);

		/// <summary>
		/// Indexed [x, y], with y growing downward, as the refill drop shows. Cells are null
		/// between an ignition and the next refill.
		/// </summary>
		protected BasicStone[,] mStones;

		protected Point mCurrent;
		/// <summary>
		/// Running counts of straight and corner stones; createRandomStone uses their ratio. Every
		/// creation, ignition and recreation of a stone must adjust them.
		/// </summary>
		protected int mStraightCount, mCornerCount;

		protected StoneAnimations mStoneAnimations;
		protected Cursor mCursor;
		protected Sprite mBackground;
		protected GameTimer mLoadUnloadContentTimer;
		protected GameTimer mGameEndTimer;
		protected MoveAnimation2D mBoardMoveAnimation;
		/// <summary>
		/// True from init() until the first PLAY update; while it is set, Draw hides the extra
		/// queues.
		/// </summary>
		protected bool mBoardMovingAndStonesDropping;
		/// <summary>
		/// Message shown when Start is pressed outside PLAY; the PLAY branch of Update later closes
		/// it or turns it into the pause menu.
		/// </summary>
		protected KuchibiMessageDialog mPausingGameMessage;

		protected StickControl mStick = StickControl.getControl(StickControl.St.LEFT);
		protected ButtonControl mAButton = ButtonControl.getControl(ButtonControl.Bt.A);
		protected ButtonControl mLButton = ButtonControl.getControl(ButtonControl.Bt.LEFT_SHOULDER);
		protected ButtonControl mRButton = ButtonControl.getControl(ButtonControl.Bt.RIGHT_SHOULDER);
		protected ButtonControl mStartButton = ButtonControl.getControl(ButtonControl.Bt.START);
		protected ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
		protected ButtonControl mBackButton = ButtonControl.getControl(ButtonControl.Bt.BACK);

		/// <summary>
		/// Scratch lists reused for every ignition. collectConnectedStones(int, int) clears them,
		/// then fills them with the two halves of the chain through one stone.
		/// </summary>
		protected List<BasicStone> mConnectedStonesLeft = new List<BasicStone>(5 + BOARD_SIZE * 2);
		protected List<BasicStone> mConnectedStonesRight = new List<BasicStone>(5 + BOARD_SIZE * 2);
		protected List<BasicStone> mKuchibiStones = new List<BasicStone>(5 + FIELD_COUNT);
		/// <summary>
		/// Stones to put back on the board with a new extra once an ignition has scored them, such
		/// as a flipped stone that becomes a bomb.
		/// </summary>
		protected List<Pair<BasicStone,ExtraType>> mStonesToRecreateAfterIgnition = new List<Pair<BasicStone,ExtraType>>(FIELD_COUNT);
		protected List<SuperBombVictim> mSuperBombVictims = new List<SuperBombVictim>(5 + FIELD_COUNT);
		/// <summary>
		/// One queue of upcoming extras per column; a refill takes extras from the front of its
		/// column's queue.
		/// </summary>
		protected List<ExtraQueueElem>[] mExtraQueue;
		/// <summary>
		/// Scratch list of the column indices that share the shortest queue, filled by
		/// getNextExtraQueueIndex.
		/// </summary>
		protected List<int> mExtraQueueDistributor;
		protected bool mReplayMode;
		protected TypedMemoryWriter mReplayDataWriter;
		protected TypedReader mReplayDataReader;
		/// <summary>
		/// Either the cell the replay cursor walks to next, or one of the REPLAY_* sentinels.
		/// </summary>
		protected Point mReplayTargetCoords;
		/// <summary>
		/// Pause before the next replay step; null means the next step may run now.
		/// </summary>
		protected GameTimer mReplayCursorTimer;

		protected MedalData mMedalData;
		protected JokerSelector mJokerSelector;
		protected ExplosionManager mExplosionManager;
		protected ScoreManager mScoreManager;
		protected ExclamationManager mExclamationManager;
		protected GameHUD mHUD;
		protected BoardPhase mBoardPhase;

		public GameHUD MyHUD{
			get{ return mHUD; }
		}

		public BoardPhase MyBoardPhase{
			get{ return mBoardPhase; }
		}

		/// <summary>
		/// A stone queued by collectSuperBombVictims, with the score and delay step it will be
		/// ignited with after the main chain.
		/// </summary>
		protected struct SuperBombVictim{
			public BasicStone mStone;
			public int mScore;
			public int mDelayIndex;

			public SuperBombVictim(BasicStone stone, int score, int delayIndex){
				mStone = stone;
				mScore = score;
				mDelayIndex = delayIndex;
			}
		}

		/// <summary>
		/// Starts hidden and disabled; show() makes the board visible, and init() must run before
		/// the first Update so the managers and the background exist.
		/// </summary>
		public BoardBase(KuchibiGame myGame, GameHUD hud) : base(myGame){
			// Runs when a cursor move finishes. It ends MOVE_CURSOR and gives the stone under the
			// cursor to the animations; arriving in any other phase trips the assert.
			mCursor = new Cursor(myGame, delegate(float totalProgress){
				if(mBoardPhase == BoardPhase.MOVE_CURSOR){
					mBoardPhase = BoardPhase.PLAY;
					mStoneAnimations.setCursorStone(mStones[mCurrent.X, mCurrent.Y]);
				}else{
					Debug.Assert(false);
				}
			});
			mHUD = hud;
			// The HUD is registered with the game as its own component, so it is updated and drawn
			// separately from this board.
			mMyGame.registerStandardComponent(mHUD);
			mStones = new BasicStone[BOARD_SIZE, BOARD_SIZE];
			mStoneAnimations = new StoneAnimations(this, mStones, myGame.Content.Load<Texture2D>("Images/stones"));
			mExtraQueueDistributor = new List<int>();
			mExtraQueue = new List<ExtraQueueElem>[BOARD_SIZE];
			// Each column gets an empty queue here; initBoardState fills them in init().
			for(int c = 0; c < mExtraQueue.Length; c++){
				mExtraQueue[c] = new List<ExtraQueueElem>();
			}
			// DrawOrder and UpdateOrder of 1000 place the board relative to the game's other
			// components.
			DrawOrder = 1000;
			UpdateOrder = 1000;
			Visible = false;
			Enabled = false;
		}
	
		/// <summary>
		/// Base reset only clears the HUD; subclasses add their own state.
		/// </summary>
		public virtual void reset(){
			mHUD.reset();
		}
	
		public void show(){
			Visible = true;
			Enabled = true;
		}
	
		/// <summary>
		/// Also hides the shared score, explosion, exclamation and joker managers. It detaches the
		/// HUD from the medal notifier, so medal messages stop while the board is hidden.
		/// </summary>
		public virtual void hide(){
			Visible = false;
			Enabled = false;
			mScoreManager.hide();
			mExplosionManager.hide();
			mHUD.hide();
			mExclamationManager.hide();
			mJokerSelector.hide(false);
			mMyGame.MedalNotifier.setCurrentHUD(null);
		}
	
		public void enterHelpPage(){
			hide();
		}

		/// <summary>
		/// show() alone leaves the HUD hidden and detached, so leaving the help page also restores
		/// both.
		/// </summary>
		public virtual void exitHelpPage(){
			show();
			mHUD.show();
			mMyGame.MedalNotifier.setCurrentHUD(mHUD);
		}
	
		/// <summary>
		/// A null reader starts live play; any other reader replays recorded data.
		/// </summary>
		public virtual void init(TypedReader replayDataReader){
			GameDataBase gameData = mMyGame.SaveGame.getGameData();
			mReplayMode = replayDataReader != null;
			if(!mReplayMode){
				// A new recording begins with the game mode and the full game data, so a replay
				// can rebuild the starting state before it reads any moves.
				mReplayDataWriter = new TypedMemoryWriter(0);
				mReplayDataWriter.write((int) mMyGame.Mode);
				gameData.write(mReplayDataWriter);
			}else{
				mReplayDataReader = replayDataReader;
				// The first replay step reads the first recorded cell.
				mReplayTargetCoords = REPLAY_READ_NEXT_COORDS;
				mReplayCursorTimer = null;
			}
			mScoreManager = mMyGame.ScoreManager;
			mJokerSelector = mMyGame.JokerSelector;
			mExplosionManager = mMyGame.ExplosionManager;
			mExclamationManager = mMyGame.ExclamationManager;
			mMedalData = mMyGame.SaveGame.MedalData;
			mMedalData.init(mMyGame.MedalNotifier, mReplayMode);
			mMyGame.MedalNotifier.setCurrentHUD(mHUD);
			// The level, 1 to 9, selects the board image and, as level - 1, the cursor frame.
			int level = gameData.getLevelInRange1To9();
			mBackground = new Sprite("Images/Boards/boardLevel" + level, INVISIBLE_BOARD_POS, Color.White, mMyGame.Content);
			setBackgroundForLevel(level);
			mBoardMoveAnimation = new MoveAnimation2D();
			mBoardMoveAnimation.move(mBackground, BOARD_MOVE_DURATION, BOARD_MOVE_FACTOR, GameBase.SCREEN_CENTER);
			mBoardMovingAndStonesDropping = true;
			mStoneAnimations.stop();
			// Fills mStones and mExtraQueue from the saved state; the straight and corner counts
			// are then recomputed from the grid.
			gameData.initBoardState(mStones, mExtraQueue, mMyGame);
			mCornerCount = 0;
			mStraightCount = 0;
			for(int x = 0; x < BOARD_SIZE; x++){
				for(int y = 0; y < BOARD_SIZE; y++){
					if(mStones[x,y] is StraightStone){
						mStraightCount++;
					}else if(mStones[x,y] is CornerStone){
						mCornerCount++;
					}
					BasicStone stone = mStones[x,y];
					if(stone != null){
						// Rows are numbered from the bottom for the drop order. Row y = 8 gets
						// place 0 and a delay of 1, while row y = 0 gets place 8 and a delay of
						// 1.16, so lower stones fall first.
						int posInRefillQueue = BoardBase.BOARD_SIZE_MINUS_1 - y;
						stone.initDropAnimation(posInRefillQueue, posInRefillQueue * REFILL_DROP_START_DELAY_FACTOR + 1f);
					}
				}
			}
			// The cursor starts on the centre cell (4, 4).
			mCurrent = new Point(BOARD_SIZE / 2, BOARD_SIZE / 2);
			mCursor.Pos = BasicStone.getStoneSpritePos(mCurrent.X, mCurrent.Y);
			mCursor.setCurrentFrame(level - 1, mMyGame.SaveGame.ColorBlindActive);
			// Fills any cells initBoardState left empty and switches to REFILL, so combos on the
			// starting board are checked once the drop ends.
			refill(1f);
			mStoneAnimations.start();
			RumbleManager.rumble(mMyGame.GameInitComponent.PlayerIndex, new RumbleManager.Value[]{
				new RumbleManager.Value(0f,0f,1.5f),
				new RumbleManager.Value(0.2f,0f,0.25f),
				new RumbleManager.Value(0.5f,0f,0.25f),
				new RumbleManager.Value(1f,1f,0.5f)
			});
			mHUD.init(gameData.GameDifficulty, mReplayMode);
			mHUD.show();
			mScoreManager.initTotalScore();
			mExplosionManager.setBoard(this);
		}
	
		/// <summary>
		/// Records the current score as a highscore in the save game, the game data list and the
		/// top scores. Only the lists that took the entry are queued for saving, and the board
		/// state and save game are always queued.
		/// </summary>
		public void saveGame(){
			GameDataBase gameData = mMyGame.SaveGame.getGameData();
			HighscoreLists.Entry highscore = new HighscoreLists.Entry(gameData.CurrentHighscoreID, mMyGame.GameInitComponent.Gamertag, gameData.TotalScore, gameData.getActualLevel());
			mMyGame.SaveGame.addHighscoreForCurrentModeAndDifficulty(highscore);
			int place = mMyGame.GameData.addHighscoreForCurrentModeAndDifficulty(highscore);
			if(place >= 0){
				mMyGame.SaveWorker.addSaveClient(mMyGame.GameData);
			}
			if(mMyGame.TopScores.addTopscoreForCurrentModeAndDifficulty(highscore)){
				mMyGame.SaveWorker.addSaveClient(mMyGame.TopScores);
			}
			saveBoardState(gameData);
			mMyGame.SaveWorker.addSaveClient(mMyGame.SaveGame);
		}

		protected virtual void saveBoardState(GameDataBase gameData){
			gameData.saveBoardState(mStones, mExtraQueue, this);
		}
	
		//PUBLIC METHODS:
	
		public override void Draw(GameTime gameTime){
			// BackToFront sorting means each sprite's layer depth, not the order of the calls,
			// decides what is drawn on top.
			mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
			mBackground.draw(mSpriteBatch);
			for(int r = 0; r < BOARD_SIZE; r++){
				for(int c = 0; c < BOARD_SIZE; c++){
					BasicStone stone = mStones[r, c];
					if(stone != null){
						stone.draw(mSpriteBatch);
					}
				}
			}
			// The cursor is shown only while input or a cursor move is possible.
			if(mBoardPhase == BoardPhase.PLAY || mBoardPhase == BoardPhase.MOVE_CURSOR){
				mCursor.draw(mSpriteBatch);
			}
			if(!mBoardMovingAndStonesDropping){
				for(int c = 0; c < mExtraQueue.Length; c++){
					// Each queue is drawn from its last element to its first.
					for(int i = mExtraQueue[c].Count - 1; i >= 0; i--){
						mExtraQueue[c][i].draw(mSpriteBatch);
					}
				}
			}
			mSpriteBatch.End();
		}
	
		/// <summary>
		/// Per frame: timers, the replay exit, animations, a pause check, play time, Start
		/// handling, then the phase logic. Animations and the cursor keep running while the game is
		/// paused, because the paused return comes after them.
		/// </summary>
		public override void Update(GameTime gameTime){
			TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
			float elapsedSeconds = (float) elapsedGameTime.TotalSeconds;
			if(mLoadUnloadContentTimer != null){
				mLoadUnloadContentTimer.update(elapsedSeconds);
				if(mLoadUnloadContentTimer.isExpired()){
					mLoadUnloadContentTimer = null;
				}
			}
			if(mBoardMoveAnimation != null){
				mBoardMoveAnimation.update(elapsedSeconds);
				if(!mBoardMoveAnimation.isRunning()){
					mBoardMoveAnimation = null;
				}
			}
			GamePadState pad = GamePad.GetState(mMyGame.PlayerIndex);
			// Back or B leaves a replay, but only after the board has finished sliding in.
			if(mReplayMode && mBoardMoveAnimation == null){
				if(mBackButton.isTriggered(pad, elapsedSeconds) || mBButton.isTriggered(pad, elapsedSeconds)){
					mMyGame.switchPhase(Phase.MAIN_MENU);
					return;
				}
			}
			mStoneAnimations.update(elapsedSeconds);
			mCursor.update(elapsedSeconds);
			if(mMyGame.isPaused()){
				return;
			}
			// Play time is counted in ticks and only while not paused.
			mMedalData.registerTotalValue(gameTime.ElapsedGameTime.Ticks, MedalData.MedalType.TOTAL_PLAYTIME);
			bool openPauseMenu = mStartButton.isTriggered(pad, elapsedSeconds) && !mReplayMode;
			// Start outside PLAY cannot pause mid-ignition, so a message dialog is shown instead
			// and the pause is deferred.
			if(openPauseMenu && mBoardPhase != BoardPhase.PLAY && mPausingGameMessage == null){
				mPausingGameMessage = new KuchibiMessageDialog(Properties.Resources.pausingGameDialog_title, Properties.Resources.pausingGameDialog_message, 0, true, mMyGame, null);
				mMyGame.Dialogs.showDialog(mPausingGameMessage);
			}
			try{
				switch(mBoardPhase){
					case BoardPhase.PLAY:
						if(!mReplayMode && handleContextHelpMessage(mMyGame.SaveGame.getGameData())){
							//display help message and return
						}else{
							// When PLAY resumes and the message is still showing, it is closed and
							// no pause happens this frame. On a later frame, once the dialog no
							// longer shows, the field is cleared and the pause menu opens.
							if(openPauseMenu || mPausingGameMessage != null){
								if(mPausingGameMessage != null){
									if(mMyGame.Dialogs.isCurrentlyShowing(mPausingGameMessage)){
										mPausingGameMessage.closeDialog();
										openPauseMenu = false;
									}else{
										mPausingGameMessage = null;
										openPauseMenu = true;
									}
								}
								if(openPauseMenu){
									mMyGame.pauseGame();
									mMyGame.Dialogs.showDialog(new PauseDialog(mMyGame));
									mMyGame.SoundBank.PlayCue("Menu Select");
								}
							}else{
								// The tutorial gets the first say; input is handled only on frames
								// where it shows no message.
								Tutorial tutorial = mMyGame.SaveGame.Tutorial;
								tutorial.playingPhase(mReplayMode);
								if(!tutorial.showMessage(mMyGame)){
									handleBoardPhasePlay(elapsedSeconds, pad);
								}
							}
						}
						break;
					case BoardPhase.COLLECT_SCORES:
						// Refill starts once the score manager reports it can take more.
						if(mScoreManager.Phase == ScoreManager.ScorePhase.CHECK_FOR_MORE){
							refill(0f);
						}
						break;
					case BoardPhase.REFILL:
						{
							// Stones are animated here while they fall. Once none is dropping, the
							// whole board is checked for combos, and any ignition moves the phase
							// to COLLECT_SCORES, which repeats the cycle.
							bool dropping = false;
							for(int x = 0; x < BOARD_SIZE; x++){
								for(int y = 0; y < BOARD_SIZE; y++){
									BasicStone stone = mStones[x,y];
									if(stone != null){
										stone.update(elapsedSeconds);
										dropping |= stone.IsDropping;
									}
								}
							}
							if(!dropping){
								checkForIgnitionAfterRefill();
							}
						}
						break;
					case BoardPhase.WAIT_FOR_SCORE:
						// The level check and completeTurn run only if the hook returned the board
						// to PLAY.
						if(mScoreManager.Phase == ScoreManager.ScorePhase.NONE){
							handleBoardPhaseWaitForScoreCompleted();
							if(mBoardPhase == BoardPhase.PLAY){
								GameDataBase gameData = mMyGame.SaveGame.getGameData();
								if(gameData.checkForNextLevel()){
									advanceToNextLevel(gameData);
								}
								completeTurn();
							}
							mHUD.showStatus();
						}
						break;
					case BoardPhase.GAME_WON:
						handleBoardPhaseGameEnd(elapsedSeconds, false);
						break;
					case BoardPhase.GAME_OVER:
						handleBoardPhaseGameEnd(elapsedSeconds, true);
						break;
				}
			}catch(System.IO.IOException e){
				if(mReplayMode){
					mMyGame.switchPhase(Phase.MAIN_MENU);
				}else{
					throw e;
				}
			}
		}

		/// <summary>
		/// In trial mode, past level 2 it pauses and shows a teaser. Choice 0 unpauses and choice 1
		/// returns to the menu. Returning true skips input for this frame.
		/// </summary>
		protected virtual bool handleContextHelpMessage(GameDataBase gameData){
			if(Guide.IsTrialMode && gameData.getActualLevel() > 2){
				RumbleManager.stopAll();
				mMyGame.pauseGame();
				mMyGame.Dialogs.showDialog(new FullVersionTeaserDialog(Properties.Resources.fullVersionTeaserDialog_msg_introOnlyTwoLevels, Properties.Resources.fullVersionTeaserDialog_msg_unlockNowIntroOnlyTwoLevels, Properties.Resources.fullVersionTeaserDialog_msg_backToMainMenu, mMyGame, delegate(int selectedChoice){
					switch(selectedChoice){
						case 0:	mMyGame.unpauseGame();	break;
						case 1:	mMyGame.backToMainMenu();	break;
					}
				}));
				return true;
			}else{
				return false;
			}
		}
	
		/// <summary>
		/// Returns true when this frame consumed input or advanced the replay. A replay returns
		/// false only when it meets the drop scramble marker.
		/// </summary>
		protected virtual bool handleBoardPhasePlay(float elapsedSeconds, GamePadState pad){
			// The first PLAY frame ends the initial drop, which makes the extra queues visible in
			// Draw.
			if(mBoardMovingAndStonesDropping){
				mBoardMovingAndStonesDropping = false;
			}
			for(int x = 0; x < BOARD_SIZE; x++){
				for(int y = 0; y < BOARD_SIZE; y++){
					BasicStone stone = mStones[x,y];
					if(stone != null){
						stone.update(elapsedSeconds);
					}
				}
			}
			// One replay action per frame, in this order: wait out the timer, flip when the cursor
			// is on the target, step toward the target, or read the next target. From (4,4) with
			// target (6,3), the first step goes to (5,3) and the next to (6,3); the cell is then
			// flipped.
			if(mReplayMode){
				if(mReplayCursorTimer != null){
					mReplayCursorTimer.update((double) elapsedSeconds);
					if(mReplayCursorTimer.isExpired()){
						mReplayCursorTimer = null;
					}
				}else if(mReplayTargetCoords == mCurrent){
					flipCurrentStoneOrActivateJoker();
					if(mBoardPhase == BoardPhase.PLAY){
						mReplayTargetCoords = REPLAY_READ_NEXT_COORDS;
					}else{
						mReplayTargetCoords = REPLAY_COMPLETE;
						mReplayCursorTimer = new GameTimer(REPLAY_COMPLETE_DELAY);
					}
				}else if(mReplayTargetCoords.X >= 0){
					// Both axes move on the same step, so the cursor moves diagonally until one
					// coordinate matches.
					if(mCurrent.X < mReplayTargetCoords.X){
						mCurrent.X++;
					}else if(mCurrent.X > mReplayTargetCoords.X){
						mCurrent.X--;
					}
					if(mCurrent.Y < mReplayTargetCoords.Y){
						mCurrent.Y++;
					}else if(mCurrent.Y > mReplayTargetCoords.Y){
						mCurrent.Y--;
					}
					mBoardPhase = BoardPhase.MOVE_CURSOR;
					mCursor.move(BasicStone.getStoneSpritePos(mCurrent.X, mCurrent.Y));
					mReplayCursorTimer = new GameTimer(REPLAY_MOVE_INTERVAL_DURATION);
				}else if(mReplayTargetCoords == REPLAY_READ_NEXT_COORDS){
					try{
						mReplayTargetCoords = mReplayDataReader.readPoint();
						// The scramble marker gets no timer, so the next frame handles it at once.
						if(mReplayTargetCoords != REPLAY_DROP_SCRAMBLE_STONE_MARKER){
							mReplayCursorTimer = new GameTimer(REPLAY_FLIP_INTERVAL_DURATION);
						}
					}catch(System.IO.EndOfStreamException){
						mReplayTargetCoords = REPLAY_COMPLETE;
						mReplayCursorTimer = new GameTimer(REPLAY_COMPLETE_DELAY);
					}
				}else if(mReplayTargetCoords == REPLAY_DROP_SCRAMBLE_STONE_MARKER){
					// None of the branches here matches the wait value, so the replay does not
					// advance while it is set.
					mReplayTargetCoords = REPLAY_WAIT_FOR_DROP_SCRAMBLE_STONE;
					return false;
				}else if(mReplayTargetCoords == REPLAY_COMPLETE){
					mMyGame.switchPhase(Phase.MAIN_MENU);
				}
				return true;
			}else{
				// Cursor and flip input are ignored while the joker selector is open.
				if(!mJokerSelector.Enabled){
					StickControl.Dir dir = mStick.getStickDirection8(pad, elapsedSeconds, STICK_WAIT_TIME);
					if(dir != StickControl.Dir.NONE && dir != StickControl.Dir.UNCHANGED){
						// newCurrent keeps the position from before the move. The checks clamp the
						// cursor to the board, and a diagonal stick moves both axes.
						Point newCurrent = mCurrent;
						if(mCurrent.X > 0 && StickControl.isLeft(dir)){
							mCurrent.X--;
						}else if(mCurrent.X < BoardBase.BOARD_SIZE_MINUS_1 && StickControl.isRight(dir)){
							mCurrent.X++;
						}
						if(mCurrent.Y > 0 && StickControl.isUp(dir)){
							mCurrent.Y--;
						}else if(mCurrent.Y < BoardBase.BOARD_SIZE_MINUS_1 && StickControl.isDown(dir)){
							mCurrent.Y++;
						}
						// Pushing toward an edge changes nothing and keeps PLAY, but still counts
						// as handled input.
						if(newCurrent != mCurrent){
							mBoardPhase = BoardPhase.MOVE_CURSOR;
							mCursor.move(BasicStone.getStoneSpritePos(mCurrent.X, mCurrent.Y));
						}
						return true;
					}else if(mAButton.isTriggered(pad, elapsedSeconds) || mLButton.isTriggered(pad, elapsedSeconds) || mRButton.isTriggered(pad, elapsedSeconds)){
						flipCurrentStoneOrActivateJoker();
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Base behaviour just returns to PLAY; subclasses can finish extra work first or choose
		/// another phase.
		/// </summary>
		protected virtual void handleBoardPhaseWaitForScoreCompleted(){
			mBoardPhase = BoardPhase.PLAY;
		}

		/// <summary>
		/// Gives the finished turn's recording to the medal data. In live play it then starts a new
		/// recording: the mode first, then the game data after saveBoardState, so the next turn
		/// replays from the current board.
		/// </summary>
		protected virtual void completeTurn(){
			mMedalData.completeTurn(mReplayDataWriter);
			if(!mReplayMode) {
				mReplayDataWriter = new TypedMemoryWriter(0);
				mReplayDataWriter.write((int) mMyGame.Mode);
				GameDataBase gameData = mMyGame.SaveGame.getGameData();
				saveBoardState(gameData);
				gameData.write(mReplayDataWriter);
			}
		}

		/// <summary>
		/// Does nothing until mGameEndTimer is set. When it expires, the score is recorded like in
		/// saveGame, and the end dialog is shown; its OK button resets the saved game and returns
		/// to the menu.
		/// </summary>
		private void handleBoardPhaseGameEnd(float elapsedSeconds, bool gameOver){
			if(mGameEndTimer != null){
				mGameEndTimer.update(elapsedSeconds);
				if(mGameEndTimer.isExpired()){
					mGameEndTimer = null;
					GameDataBase gameData = mMyGame.SaveGame.getGameData();
					HighscoreLists.Entry highscore = new HighscoreLists.Entry(gameData.CurrentHighscoreID, mMyGame.GameInitComponent.Gamertag, gameData.TotalScore, gameData.getActualLevel());
					mMyGame.SaveGame.addHighscoreForCurrentModeAndDifficulty(highscore);
					int place = mMyGame.GameData.addHighscoreForCurrentModeAndDifficulty(highscore);
					if(place >= 0){
						mMyGame.SaveWorker.addSaveClient(mMyGame.GameData);
					}
					if(mMyGame.TopScores.addTopscoreForCurrentModeAndDifficulty(highscore)){
						mMyGame.SaveWorker.addSaveClient(mMyGame.TopScores);
					}
					string title, text;
					int textWidth;
					defineGameEndDialogValues(gameOver, out title, out text, out textWidth);
					// A place of 0 or more means the score made the list; it is shown counted from
					// 1.
					if(place >= 0){
						text += "\n " + string.Format(Properties.Resources.gameEndDialog_msg_newHighscore, place + 1);
					}
					mMyGame.Dialogs.showDialog(new KuchibiConfirmDialog(title, text, textWidth, Properties.Resources.msg_ok, true, mMyGame, delegate{
						mMyGame.SaveGame.resetGame();
						mMyGame.SaveWorker.addSaveClient(mMyGame.SaveGame);
						mMyGame.switchPhase(Phase.MAIN_MENU);
					}));
				}
			}
		}

		protected abstract void defineGameEndDialogValues(bool gameOver, out string title, out string text, out int textWidth);
	
		/// <summary>
		/// Replaces the joker under the cursor with one of six stones chosen by dir: 0 and 3 give
		/// straight stones, 1, 2, 4 and 5 give corner stones. The golden flag carries over. The
		/// cell and the stone are recorded, which is the order flipCurrentStoneOrActivateJoker
		/// reads them back in replay mode.
		/// </summary>
		public void setJokerSelection(int dir){
			bool golden = mStones[mCurrent.X, mCurrent.Y].IsGolden;
			switch(dir){
				case 0:	mStones[mCurrent.X, mCurrent.Y] = new StraightStone(mCurrent, 0.0, -1, 0f, mStones, mMyGame);	mStraightCount++;	break;
				case 1:	mStones[mCurrent.X, mCurrent.Y] = new CornerStone(mCurrent, 0.4, -1, 0f, mStones, mMyGame);	mCornerCount++;	break;
				case 2:	mStones[mCurrent.X, mCurrent.Y] = new CornerStone(mCurrent, 0.6, -1, 0f, mStones, mMyGame);	mCornerCount++;	break;
				case 3:	mStones[mCurrent.X, mCurrent.Y] = new StraightStone(mCurrent, 1.0, -1, 0f, mStones, mMyGame);	mStraightCount++;	break;
				case 4:	mStones[mCurrent.X, mCurrent.Y] = new CornerStone(mCurrent, 1.0, -1, 0f, mStones, mMyGame);	mCornerCount++;	break;
				case 5:	mStones[mCurrent.X, mCurrent.Y] = new CornerStone(mCurrent, 0.0, -1, 0f, mStones, mMyGame);	mCornerCount++;	break;
			}
			mStones[mCurrent.X, mCurrent.Y].IsGolden = golden;
			mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_JOKERS);
			mStoneAnimations.setCursorStone(mStones[mCurrent.X, mCurrent.Y]);
			mReplayDataWriter.write(mCurrent);
			mStones[mCurrent.X, mCurrent.Y].write(mReplayDataWriter);
			mCursor.showJokerSelectionSparkles();
			checkForIgnitionAfterFlip();
		}
	
		//PROTECTED METHODS:
	
		private void flipCurrentStoneOrActivateJoker(){
			BasicStone currentStone = mStones[mCurrent.X, mCurrent.Y];
			if(currentStone != null && !currentStone.IsLocked){
				// In live play a joker opens the selector, and setJokerSelection does the rest. In
				// a replay the chosen stone is read straight from the recording.
				if(currentStone.Extra is JokerExtra){
					if(mReplayMode){
						mStones[mCurrent.X, mCurrent.Y] = BasicStone.readStone(mCurrent, mReplayDataReader, mStones, mMyGame);
						mStoneAnimations.setCursorStone(mStones[mCurrent.X, mCurrent.Y]);
						checkForIgnitionAfterFlip();
					}else{
						mJokerSelector.show();
					}
				}else{
					bool flipped = false;
					// A straight stone always flips.
					if(currentStone is StraightStone){
						((StraightStone) currentStone).flip();
						flipped = true;
						mMyGame.SaveGame.Tutorial.stoneFlipped(true, 0, mReplayMode);
					}else if(currentStone is CornerStone){
						// A corner stone looks at the neighbours in its two exit directions. When
						// exactly one has IsBasic false, it flips using that exit; when both are
						// basic it flips twice; when neither is, nothing flips. The tutorial is
						// told 0, 1 or 2.
						Dir exitDir1 = currentStone.getInitialExitDir(false);
						Dir exitDir2 = currentStone.getInitialExitDir(true);
						BasicStone stone1 = currentStone.getNextStone(exitDir1);
						BasicStone stone2 = currentStone.getNextStone(exitDir2);
						if(!stone1.IsBasic && stone2.IsBasic){
							((CornerStone) currentStone).flip(exitDir1);
							flipped = true;
							mMyGame.SaveGame.Tutorial.stoneFlipped(false, 1, mReplayMode);
						}else if(stone1.IsBasic && !stone2.IsBasic){
							((CornerStone) currentStone).flip(exitDir2);
							flipped = true;
							mMyGame.SaveGame.Tutorial.stoneFlipped(false, 1, mReplayMode);
						}else if(stone1.IsBasic && stone2.IsBasic){
							((CornerStone) currentStone).flip(exitDir1);
							((CornerStone) currentStone).flip(getReverseDir(exitDir2));
							flipped = true;
							mMyGame.SaveGame.Tutorial.stoneFlipped(false, 2, mReplayMode);
						}else{
							mMyGame.SaveGame.Tutorial.stoneFlipped(false, 0, mReplayMode);
						}
					}
					// Only real flips are recorded and checked for ignition; a refused flip
					// rumbles instead.
					if(flipped){
						if(!mReplayMode){
							mReplayDataWriter.write(mCurrent);
						}
						checkForIgnitionAfterFlip();
					}else{
						RumbleManager.rumble(mMyGame.GameInitComponent.PlayerIndex, 0f, 0.6f, 0.2f);
					}
				}
			}else{
				RumbleManager.rumble(mMyGame.GameInitComponent.PlayerIndex, 0f, 0.6f, 0.2f);
			}
		}
	
		/// <summary>
		/// Traces the chain through the cursor stone. The last entry of each list is where that
		/// half stopped, and the order of the tests decides the reason: loop, vertical streak,
		/// horizontal streak, straight pair.
		/// </summary>
		private void checkForIgnitionAfterFlip(){
			this.collectConnectedStones(mCurrent.X, mCurrent.Y);
			BasicStone currentStone = mStones[mCurrent.X, mCurrent.Y];
			BasicStone stoneLeft = mConnectedStonesLeft[mConnectedStonesLeft.Count - 1];
			BasicStone stoneRight = mConnectedStonesRight[mConnectedStonesRight.Count - 1];
			//check for loop:
			IgnitionReason ignitionReason;
			ExtraType extraToRecreate;
			int scoreMultiplier;
			// Both halves ending on the same stone that is not basic means the chain closed on
			// itself. If it encloses stones it is a kuchibi with multiplier 5; otherwise it is a
			// loop with multiplier 2.
			if(!stoneLeft.IsBasic && stoneLeft == stoneRight){
				ignitionReason = IgnitionReason.LOOP;
				extraToRecreate = ExtraType.BOMB_LOOP;
				if(collectKuchibiStones(mCurrent)){
					scoreMultiplier = 5;
					mExclamationManager.showExclamation(Properties.Resources.exclamation_kuchibi, currentStone.Pos, Color.Magenta, Color.Yellow, "Kuchibi");
					mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_KUCHIBIS);
				}else{
					scoreMultiplier = 2;
					mExclamationManager.showExclamation(Properties.Resources.exclamation_loop, currentStone.Pos, Color.Red, Color.Yellow, "Loop");
					mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_LOOPS);
				}
			//check for vertical streak:
			}else if((stoneLeft == BasicStone.TOP && stoneRight == BasicStone.BOTTOM) || (stoneLeft == BasicStone.BOTTOM && stoneRight == BasicStone.TOP)){
				ignitionReason = IgnitionReason.STREAK_VERTICAL;
				extraToRecreate = ExtraType.BOMB_VERTICAL;
				scoreMultiplier = 2;
				mExclamationManager.showExclamation(Properties.Resources.exclamation_streak, currentStone.Pos, new Color(0, 255, 0), Color.Yellow, "Streak");
				mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_STREAKS);
			//check for horizontal streak:
			}else if((stoneLeft == BasicStone.LEFT && stoneRight == BasicStone.RIGHT) || (stoneLeft == BasicStone.RIGHT && stoneRight == BasicStone.LEFT)){
				ignitionReason = IgnitionReason.STREAK_HORIZONTAL;
				extraToRecreate = ExtraType.BOMB_HORIZONTAL;
				scoreMultiplier = 2;
				mExclamationManager.showExclamation(Properties.Resources.exclamation_streak, currentStone.Pos, Color.DeepPink, Color.Yellow, "Streak");
				mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_STREAKS);
			//check for straight pair:
			}else if(currentStone is StraightStone && (mConnectedStonesLeft[0] is StraightStone || mConnectedStonesRight[0] is StraightStone)){
				ignitionReason = IgnitionReason.STRAIGHT_PAIR;
				extraToRecreate = ExtraType.NONE;
				scoreMultiplier = 1;
			}else{
				ignitionReason = IgnitionReason.NONE;
				extraToRecreate = ExtraType.NONE;
				scoreMultiplier = 0;
			}
			if(ignitionReason != IgnitionReason.NONE){
				if(extraToRecreate != ExtraType.NONE){
					// The flipped stone is put back after the explosion with the bomb extra chosen
					// above.
					addStoneToRecreateAfterIgnition(currentStone, extraToRecreate);
				}
				igniteConnectedStones(currentStone, mConnectedStonesLeft, mConnectedStonesRight, scoreMultiplier, ignitionReason);
				mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_IGNITIONS);
				// The phase switches only while the score manager is enabled.
				if(mScoreManager.Enabled){
					mBoardPhase = BoardPhase.COLLECT_SCORES;
					mMyGame.SaveGame.getGameData().incrementExplosionCount(ignitionReason, this);
					mHUD.showStatus();
				}
			}else{
				mMyGame.SoundBank.PlayCue("Stone Flip");
			}
		}
	
		/// <summary>
		/// Checks every stone after a refill. Multipliers are double those of a flip (4 or 10
		/// instead of 2 or 5), and there is no straight pair case. Ignited stones are set to null,
		/// so later cells of the same chain are skipped by the null check.
		/// </summary>
		protected virtual void checkForIgnitionAfterRefill(){
			bool ignition = false;
			for(int x = 0; x < BOARD_SIZE; x++){
				for(int y = 0; y < BOARD_SIZE; y++){
					BasicStone stone = mStones[x,y];
					if(stone != null){
						// collectKuchibiStones is given (x, y), so the enclosed area is measured
						// around this stone, the same stone the lists come from.
						this.collectConnectedStones(x, y);
						BasicStone stoneLeft = mConnectedStonesLeft[mConnectedStonesLeft.Count - 1];
						BasicStone stoneRight = mConnectedStonesRight[mConnectedStonesRight.Count - 1];
						//check for loop:
						IgnitionReason ignitionReason;
						ExtraType extraToRecreate;
						int scoreMultiplier;
						if(!stoneLeft.IsBasic && stoneLeft == stoneRight){
							if(collectKuchibiStones(new Point(x, y))){
								ignitionReason = IgnitionReason.LOOP;
								extraToRecreate = ExtraType.SUPER_BOMB_LOOP;
								scoreMultiplier = 10;
								mExclamationManager.showExclamation(Properties.Resources.exclamation_comboKuchibi, stone.Pos, Color.Magenta, Color.Yellow, "Kuchibi");
								mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_KUCHIBIS);
							}else{
								ignitionReason = IgnitionReason.LOOP;
								extraToRecreate = ExtraType.BOMB_LOOP;
								scoreMultiplier = 4;
								mExclamationManager.showExclamation(Properties.Resources.exclamation_comboLoop, stone.Pos, Color.Red, Color.Yellow, "Loop");
								mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_LOOPS);
							}
							// Each combo adds to the per-turn and total combo counts.
							mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_COMBOS_PER_TURN);
							mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_COMBOS);
						//check for vertical streak:
						}else if((stoneLeft == BasicStone.TOP && stoneRight == BasicStone.BOTTOM) || (stoneLeft == BasicStone.BOTTOM && stoneRight == BasicStone.TOP)){
							ignitionReason = IgnitionReason.STREAK_VERTICAL;
							extraToRecreate = ExtraType.BOMB_VERTICAL;
							scoreMultiplier = 4;
							mExclamationManager.showExclamation(Properties.Resources.exclamation_comboStreak, stone.Pos, new Color(0, 255, 0), Color.Yellow, "Streak");
							mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_COMBOS_PER_TURN);
							mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_STREAKS);
							mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_COMBOS);
						//check for horizontal streak:
						}else if((stoneLeft == BasicStone.LEFT && stoneRight == BasicStone.RIGHT) || (stoneLeft == BasicStone.RIGHT && stoneRight == BasicStone.LEFT)){
							ignitionReason = IgnitionReason.STREAK_HORIZONTAL;
							extraToRecreate = ExtraType.BOMB_HORIZONTAL;
							scoreMultiplier = 4;
							mExclamationManager.showExclamation(Properties.Resources.exclamation_comboStreak, stone.Pos, Color.DeepPink, Color.Yellow, "Streak");
							mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_COMBOS_PER_TURN);
							mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_STREAKS);
							mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_COMBOS);
						}else{
							ignitionReason = IgnitionReason.NONE;
							extraToRecreate = ExtraType.NONE;
							scoreMultiplier = 1;
						}
						if(ignitionReason != IgnitionReason.NONE){
							if(extraToRecreate != ExtraType.NONE){
								addStoneToRecreateAfterIgnition(stone, extraToRecreate);
							}
							igniteConnectedStones(stone, mConnectedStonesLeft, mConnectedStonesRight, scoreMultiplier, ignitionReason);
							mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_IGNITIONS);
							mMyGame.SaveGame.getGameData().incrementExplosionCount(ignitionReason, this);
							mHUD.showStatus();
							ignition = true;
						}
					}
				}
			}
			if(ignition){
				mBoardPhase = BoardPhase.COLLECT_SCORES;
			}
		}

		/// <summary>
		/// Ignites the stone at (x, y) with super bomb or bomb sparks. Coordinates off the board
		/// and empty cells are ignored. The stone's own extra is applied with a null ignition
		/// stone.
		/// </summary>
		public void igniteStoneAtPos(int x, int y, int score, IgnitionReason ignitionReason, int delayIndex, bool superBomb, Vector2 parentPos){
			if(x >= 0 && x < BOARD_SIZE && y >= 0 && y < BOARD_SIZE){
				BasicStone stone = mStones[x, y];
				if(stone != null){
					int multiplier = igniteStone(stone, score, delayIndex);
					if(multiplier > 1){
						mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_MULTIPLIERS_PER_TURN);
						mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_MULTIPLIERS);
					}
					mExplosionManager.explodeStone(stone, delayIndex, superBomb ? SUPER_BOMB_SPARK_COLOR : BOMB_SPARK_COLOR, parentPos);
					if(stone.Extra != null){
						stone.Extra.apply(score, null, ignitionReason, delayIndex);
					}
				}
			}
		}

		/// <summary>
		/// Scores a traced chain in several passes. First the medals, then the scores walking out
		/// from the ignition stone one step at a time, then the kuchibi stones. A second walk
		/// applies the extras, then come the explosions, the super bomb victims, and the stones put
		/// back.
		/// </summary>
		private void igniteConnectedStones(BasicStone ignitionStone, List<BasicStone> stonesLeft, List<BasicStone> stonesRight, int scoreMultiplier, IgnitionReason ignitionReason){
			GameDataBase gameData = mMyGame.SaveGame.getGameData();
			// Lets the game data check for a win before any stone is removed from the grid.
			gameData.checkForWinningCondition(ignitionReason, ignitionStone, new List<BasicStone>[]{stonesLeft, stonesRight});
			// Golden counts only if the ignition stone and every non-basic stone on both sides is
			// golden; the basic ends are ignored.
			bool allStonesGolden = ignitionStone.IsGolden;
			for(int i = 0; allStonesGolden && i < stonesLeft.Count; i++){
				allStonesGolden &= stonesLeft[i].IsGolden || stonesLeft[i].IsBasic;
			}
			for(int i = 0; allStonesGolden && i < stonesRight.Count; i++){
				allStonesGolden &= stonesRight[i].IsGolden || stonesRight[i].IsBasic;
			}
			switch(ignitionReason){
				case IgnitionReason.STRAIGHT_PAIR:
					int n1 = stonesLeft.Count;
					if(n1 > 0 && stonesLeft[n1 - 1].IsBasic){
						n1--;
					}
					int n2 = stonesRight.Count;
					if(n2 > 0 && stonesRight[n2 - 1].IsBasic){
						n2--;
					}
					// n1 and n2 drop a basic end stone, so the length is the stones on both sides
					// plus the ignition stone.
					mMedalData.registerMaximumValue(n1 + n2 + 1, MedalData.MedalType.LONGEST_CHAIN);
					if(allStonesGolden){
						mMedalData.registerMaximumValue(n1 + n2 + 1, MedalData.MedalType.LONGEST_CHAIN_OF_GOLDEN_STONES);
					}
					break;
				case IgnitionReason.LOOP:
					if(mKuchibiStones.Count == 0){
						// The shared far stone is in both lists and the ignition stone in neither,
						// so the sum is the loop length: a ring of 4 gives [A, C] + [B, C] = 4.
						mMedalData.registerMaximumValue(stonesLeft.Count + stonesRight.Count, MedalData.MedalType.LONGEST_LOOP);
					}
					if(allStonesGolden){
						mMedalData.registerMaximumValue(stonesLeft.Count + stonesRight.Count, MedalData.MedalType.LONGEST_CHAIN_OF_GOLDEN_STONES);
					}
					break;
				case IgnitionReason.STREAK_VERTICAL:
				case IgnitionReason.STREAK_HORIZONTAL:
					// Both lists end in a sentinel. With two stones on each side, [A1, A2, TOP] +
					// [B1, B2, BOTTOM] gives 6 - 1 = 5, the streak including the ignition stone.
					mMedalData.registerMaximumValue(stonesLeft.Count + stonesRight.Count - 1, MedalData.MedalType.LONGEST_STREAK);
					if(allStonesGolden){
						mMedalData.registerMaximumValue(stonesLeft.Count + stonesRight.Count - 1, MedalData.MedalType.LONGEST_CHAIN_OF_GOLDEN_STONES);
					}
					break;
			}
			int multiplier;
			if(canIgniteStone(ignitionStone, ignitionReason, -1f)){
				// The ignition stone scores at delay step 1; its extra's multiplier seeds both
				// sides.
				multiplier = igniteStone(ignitionStone, scoreMultiplier, 1);
			}else{
				multiplier = 1;
			}
			if(multiplier > 1){
				mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_MULTIPLIERS_PER_TURN);
				mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_MULTIPLIERS);
			}
			// Each side keeps its own running multiplier, and multiplier2 is the step number,
			// starting at 2. With scoreMultiplier 2, a left neighbour scores 2*2*1 = 4; if its
			// extra multiplies by 3 it registers 12, and the next left stone starts from 3*2*3 =
			// 18.
			int multiplierLeft = multiplier;
			int multiplierRight = multiplier;
			int multiplier2 = 1;
			if(stonesLeft != null && stonesRight != null){
				for(int i = 0; i < stonesLeft.Count || i < stonesRight.Count; i++){
					multiplier2++;
					BasicStone stoneLeft = null;
					BasicStone stoneRight = null;
					if(i < stonesLeft.Count){
						stoneLeft = stonesLeft[i];
					}
					if(i < stonesRight.Count){
						stoneRight = stonesRight[i];
					}
					int currentMultiplier = 1;
					// Equal entries at one step mean both walks reached the same stone, the far
					// end of a loop. It is scored once, on the side with the larger multiplier,
					// and the walk stops there.
					if(stoneLeft == stoneRight){
						if(stoneLeft == null || stoneLeft.IsBasic || !canIgniteStone(stoneLeft, ignitionReason, -1f)) break;
						//same:
						if(multiplierLeft >= multiplierRight){
							currentMultiplier = igniteStone(stoneLeft, multiplier2*scoreMultiplier*multiplierLeft, multiplier2);
							multiplierLeft *= currentMultiplier;
						}else{
							currentMultiplier = igniteStone(stoneRight, multiplier2*scoreMultiplier*multiplierRight, multiplier2);
							multiplierRight *= currentMultiplier;
						}
						break;
					}else{
						if(stoneLeft != null && !stoneLeft.IsBasic && canIgniteStone(stoneLeft, ignitionReason, -1f)){
							currentMultiplier = igniteStone(stoneLeft, multiplier2*scoreMultiplier*multiplierLeft, multiplier2);
							multiplierLeft *= currentMultiplier;
						}
	
						if(stoneRight != null && !stoneRight.IsBasic && canIgniteStone(stoneRight, ignitionReason, -1f)){
							currentMultiplier = igniteStone(stoneRight, multiplier2*scoreMultiplier*multiplierRight, multiplier2);
							multiplierRight *= currentMultiplier;
						}
					}
					if(currentMultiplier > 1){
						mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_MULTIPLIERS_PER_TURN);
						mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_MULTIPLIERS);
					}
				}
			}
	
			mMedalData.registerMaximumValue(multiplierLeft, MedalData.MedalType.HIGHEST_ACCUMULATED_MULTIPLIER);
			mMedalData.registerMaximumValue(multiplierRight, MedalData.MedalType.HIGHEST_ACCUMULATED_MULTIPLIER);
		
			//explode kuchibi:
			if(mKuchibiStones.Count > 0){
				mMedalData.registerMaximumValue(mKuchibiStones.Count, MedalData.MedalType.MOST_STONES_INSIDE_KUCHIBI);
				if(!handleKuchibi(gameData)){
					int delayIndex = multiplier2;
					multiplier2 *= scoreMultiplier * Math.Max(multiplierLeft, multiplierRight);
					// An EmptyStone built from the first enclosed stone is queued to come back as
					// a joker.
					mStonesToRecreateAfterIgnition.Add(new Pair<BasicStone, ExtraType>(new EmptyStone(mKuchibiStones[0]), ExtraType.JOKER));
					for(int i = 0; i < mKuchibiStones.Count; i++){
						int m = igniteStone(mKuchibiStones[i], multiplier2, delayIndex);
						if(m > 1){
							mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_MULTIPLIERS_PER_TURN);
							mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_MULTIPLIERS);
						}
						if(i > 0){	//don't show sparks for first stone
							mExplosionManager.explodeStone(mKuchibiStones[i], delayIndex, KUCHIBI_SPARK_COLOR, Vector2.Zero);
						}
					}
				}
			}
		
			// Extras are applied only after all scoring, so an extra that ignites more stones acts
			// on a board where this chain is already removed.
			if(ignitionStone.Extra != null){
				ignitionStone.Extra.apply(scoreMultiplier*multiplier, ignitionStone, ignitionReason, 1);
				if(multiplier > 1){
					mExclamationManager.showExclamation("x" + multiplier, ignitionStone.Pos, Color.Cyan, Color.Magenta, "Multiplier Value", null, false);
				}
			}
			// The second walk rebuilds the running multipliers from getScoreMultiplier, so each
			// extra gets a value that includes its own multiplier. A multiplier exclamation
			// appears only where a stone raises it.
			if(stonesLeft != null && stonesRight != null){
				multiplierLeft = multiplierRight = multiplier;
				multiplier2 = 1;
				for(int i = 0; i < stonesLeft.Count || i < stonesRight.Count; i++){
					multiplier2++;
					BasicStone stoneLeft = null;
					BasicStone stoneRight = null;
					if(i < stonesLeft.Count){
						stoneLeft = stonesLeft[i];
					}
					if(i < stonesRight.Count){
						stoneRight = stonesRight[i];
					}
					// The delay grows by 0.1 per step: the first neighbours (multiplier2 = 2) get
					// 0.15.
					float delay = 0.05f + (multiplier2 - 1)*0.1f;
					if(stoneLeft == stoneRight){
						if(stoneLeft == null || stoneLeft.Extra == null) break;
						//same:
						if(multiplierLeft >= multiplierRight){
							int newMultiplier = stoneLeft.Extra.getScoreMultiplier();
							if(newMultiplier > 1){
								multiplierLeft *= newMultiplier;
								mExclamationManager.showExclamation("x" + multiplierLeft, stoneLeft.Pos, Color.Cyan, Color.Magenta, "Multiplier Value", delay, false);
							}
							stoneLeft.Extra.apply(multiplier2*scoreMultiplier*multiplierLeft, ignitionStone, ignitionReason, multiplier2);
						}else{
							int newMultiplier = stoneRight.Extra.getScoreMultiplier();
							if(newMultiplier > 1){
								multiplierRight *= newMultiplier;
								mExclamationManager.showExclamation("x" + multiplierRight, stoneRight.Pos, Color.Cyan, Color.Magenta, "Multiplier Value", delay, false);
							}
							stoneRight.Extra.apply(multiplier2*scoreMultiplier*multiplierRight, ignitionStone, ignitionReason, multiplier2);
						}
						break;
					}
					if(stoneLeft != null && stoneLeft.Extra != null){
						int newMultiplier = stoneLeft.Extra.getScoreMultiplier();
						if(newMultiplier > 1){
							multiplierLeft *= newMultiplier;
							mExclamationManager.showExclamation("x" + multiplierLeft, stoneLeft.Pos, Color.Cyan, Color.Magenta, "Multiplier Value", delay, false);
						}
						stoneLeft.Extra.apply(multiplier2*scoreMultiplier*multiplierLeft, ignitionStone, ignitionReason, multiplier2);
					}
					if(stoneRight != null && stoneRight.Extra != null){
						int newMultiplier = stoneRight.Extra.getScoreMultiplier();
						if(newMultiplier > 1){
							multiplierRight *= newMultiplier;
							mExclamationManager.showExclamation("x" + multiplierRight, stoneRight.Pos, Color.Cyan, Color.Magenta, "Multiplier Value", delay, false);
						}
						stoneRight.Extra.apply(multiplier2*scoreMultiplier*multiplierRight, ignitionStone, ignitionReason, multiplier2);
					}
				}
			}

			if(stonesLeft != null && stonesRight != null){
				mExplosionManager.explodeConnectedStones(ignitionStone, stonesLeft, false, false, 1, STANDARD_SPARK_COLOR, mStonesToRecreateAfterIgnition, ignitionReason);
				// The fourth argument is true only when both halves end on the same stone.
				mExplosionManager.explodeConnectedStones(ignitionStone, stonesRight, true, stonesLeft.Count > 0 && stonesRight.Count > 0 && stonesLeft[stonesLeft.Count - 1] == stonesRight[stonesRight.Count - 1], 1, STANDARD_SPARK_COLOR, mStonesToRecreateAfterIgnition, ignitionReason);
			}
			int superBombVictimIndex = 0;
			// An index loop reads Count on every pass, so victims added while earlier ones are
			// ignited are handled too; a foreach would throw on such an addition.
			while(superBombVictimIndex < mSuperBombVictims.Count){
				SuperBombVictim victim = mSuperBombVictims[superBombVictimIndex++];
				Point pos = victim.mStone.Coords;
				igniteStoneAtPos(pos.X, pos.Y, victim.mScore, IgnitionReason.EXTRA, victim.mDelayIndex, true, Vector2.Zero);
			}
			// Puts recreated stones back into the grid after igniteStone cleared their cells,
			// resets their sprite fade, scale and rotation, and counts them again.
			foreach(Pair<BasicStone,ExtraType> recreateStonesPair in mStonesToRecreateAfterIgnition){
				recreateStonesPair.Left.setExtra(recreateStonesPair.Right);
				mMyGame.SaveGame.Tutorial.extraAdded(recreateStonesPair.Right, false, mReplayMode);
				Point pos = recreateStonesPair.Left.Coords;
				mStones[pos.X, pos.Y] = recreateStonesPair.Left;
				recreateStonesPair.Left.Sprite.Alpha = 1f;
				recreateStonesPair.Left.Sprite.Scale = 1f;
				recreateStonesPair.Left.Sprite.Rotation = 0f;
				if(recreateStonesPair.Left is StraightStone){
					mStraightCount++;
				}else if(recreateStonesPair.Left is CornerStone){
					mCornerCount++;
				}
			}
		}

		/// <summary>
		/// Base rule lets every stone ignite; subclasses can hold stones back, and the delay is not
		/// used here.
		/// </summary>
		public virtual bool canIgniteStone(BasicStone stone, IgnitionReason ignitionReason, float delay){
			return true;
		}

		/// <summary>
		/// Returning true means the subclass handled the enclosed stones, and the default kuchibi
		/// scoring is skipped.
		/// </summary>
		protected virtual bool handleKuchibi(GameDataBase gameData){
			return false;
		}
	
		/// <summary>
		/// Removes the stone from the grid and the counts, multiplies the score by its extra's
		/// multiplier, and doubles it for an EmptyStone. With score 12 and multiplier 2, an
		/// EmptyStone registers 48. The extra's multiplier is returned for the caller's chain.
		/// </summary>
		protected virtual int igniteStone(BasicStone stone, int score, int delayIndex){
			if(stone is StraightStone){
				mStraightCount--;
			}else if(stone is CornerStone){
				mCornerCount--;
			}
			Point pos = stone.Coords;
			mStones[pos.X, pos.Y] = null;
			int multiplier;
			if(stone.Extra != null){
				multiplier = stone.Extra.getScoreMultiplier();
			}else{
				multiplier = 1;
			}
			score *= multiplier;
			if(stone is EmptyStone){
				score *= 2;
			}
			mScoreManager.registerScore(score, stone.Pos, delayIndex);
			mMedalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_STONES_PER_TURN);
			mMedalData.registerAccumulatedValue(score, MedalData.MedalType.HIGHEST_SCORE_PER_TURN);
			mMedalData.registerMaximumValue(score, MedalData.MedalType.HIGHEST_SCORE_PER_STONE);
			mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_STONES);
			return multiplier;
		}
	
		/// <summary>
		/// Clears every per-ignition list before tracing, so the data from a previous ignition
		/// never mixes with this one.
		/// </summary>
		protected virtual void collectConnectedStones(int x, int y){
			mConnectedStonesLeft.Clear();
			mConnectedStonesRight.Clear();
			mStonesToRecreateAfterIgnition.Clear();
			mSuperBombVictims.Clear();
			mKuchibiStones.Clear();
			collectConnectedStones(mStones[x, y], mConnectedStonesLeft, mConnectedStonesRight);
		}
	
		/// <summary>
		/// Walks both ends of the chain one stone per pass until both halves reach a basic stone or
		/// meet at the same stone. Each list holds the connected stones in order from the start and
		/// ends with the stone where its half stopped, so neither list is ever empty. getNextStone
		/// is dereferenced, so it must return a stone, not null, at the board edges.
		/// </summary>
		public static void collectConnectedStones(BasicStone stone, List<BasicStone> stonesLeft, List<BasicStone> stonesRight){
			Dir exitDirLeft = stone.getInitialExitDir(false);
			Dir exitDirRight = stone.getInitialExitDir(true);
			BasicStone neighborLeft = stone.getNextStone(exitDirLeft);
			BasicStone neighborRight = stone.getNextStone(exitDirRight);
			while(!neighborLeft.IsBasic || !neighborRight.IsBasic){
				//check for loop:
				if(neighborLeft == neighborRight){
					break;
				}
				//check for connection to left side:
				if(!neighborLeft.IsBasic){
					stonesLeft.Add(neighborLeft);
					exitDirLeft = neighborLeft.getNextExitDir(exitDirLeft);
					neighborLeft = neighborLeft.getNextStone(exitDirLeft);
				}
				//check for connection to right side:
				if(!neighborRight.IsBasic){
					stonesRight.Add(neighborRight);
					exitDirRight = neighborRight.getNextExitDir(exitDirRight);
					neighborRight = neighborRight.getNextStone(exitDirRight);
				}
			}
			stonesLeft.Add(neighborLeft);
			stonesRight.Add(neighborRight);
		}
	
		/// <summary>
		/// Builds the bounding box of the chain and the centre stone. Each cell inside that is not
		/// on the chain is checked for chain stones to its left, right, top and bottom. Cells with
		/// all four are enclosed; a ring around the single cell (4,4) encloses that one cell.
		/// </summary>
		private bool collectKuchibiStones(Point center){
			Point topRight = center;
			Point bottomLeft = center;
			foreach(BasicStone stone in mConnectedStonesLeft){
				Point pos = stone.Coords;
				topRight.X = Math.Max(topRight.X, pos.X);
				topRight.Y = Math.Max(topRight.Y, pos.Y);
				bottomLeft.X = Math.Min(bottomLeft.X, pos.X);
				bottomLeft.Y = Math.Min(bottomLeft.Y, pos.Y);
			}
			foreach(BasicStone stone in mConnectedStonesRight){
				Point pos = stone.Coords;
				topRight.X = Math.Max(topRight.X, pos.X);
				topRight.Y = Math.Max(topRight.Y, pos.Y);
				bottomLeft.X = Math.Min(bottomLeft.X, pos.X);
				bottomLeft.Y = Math.Min(bottomLeft.Y, pos.Y);
			}
			BasicStone ignitionStone = mStones[center.X, center.Y];
			for(int c = bottomLeft.X; c <= topRight.X; c++){
				for(int r = bottomLeft.Y; r <= topRight.Y; r++){
					BasicStone stone = mStones[c, r];
					if(stone != ignitionStone && !mConnectedStonesLeft.Contains(stone) && !mConnectedStonesRight.Contains(stone)){
						bool top = false;
						for(int r2 = c - 1; !top && r2 >= 0; r2--){
							top = isConnectedStone(r2, r, ignitionStone);
						}
						bool right = false;
						for(int c2 = c + 1; !right && c2 < BOARD_SIZE; c2++){
							right = isConnectedStone(c2, r, ignitionStone);
						}
						bool bottom = false;
						for(int r2 = r - 1; !bottom && r2 >= 0; r2--){
							bottom = isConnectedStone(c, r2, ignitionStone);
						}
						bool left = false;
						for(int r2 = r + 1; !left && r2 < BOARD_SIZE; r2++){
							left = isConnectedStone(c, r2, ignitionStone);
						}
						if(top && right && bottom && left){
							mKuchibiStones.Add(stone);
						}
					}
				}
			}
			return mKuchibiStones.Count > 0;
		}
	
		/// <summary>
		/// True for the ignition stone or any stone in either traced half.
		/// </summary>
		private bool isConnectedStone(int x, int y, BasicStone ignitionStone){
			BasicStone stone = mStones[x, y];
			return stone == ignitionStone || mConnectedStonesLeft.Contains(stone) || mConnectedStonesRight.Contains(stone);
		}
	
		/// <summary>
		/// Sets REFILL and counts every empty cell. Each column is compacted from the bottom, with
		/// every stone falling by the number of empty cells below it, and the top is then refilled.
		/// </summary>
		protected virtual void refill(float additionalDropDelay){
			mBoardPhase = BoardPhase.REFILL;
			int missingStoneCount = 0;
			for(int c = 0; c < BOARD_SIZE; c++){
				for(int r = 0; r < BOARD_SIZE; r++){
					if(mStones[c,r] == null){
						missingStoneCount++;
					}
				}
			}
			for(int x = 0; x < BOARD_SIZE; x++){
				int emptyCount = 0;
				int existsCount = 0;
				for(int y = BOARD_SIZE - 1; y >= 0; y--){
					BasicStone stone = mStones[x,y];
					if(stone == null){
						emptyCount++;
						// existsCount restarts at every gap, so each group of stones above a gap
						// falls in a stagger that begins with its lowest stone.
						existsCount = 0;
					}else{
						if(emptyCount > 0){
							stone.drop(emptyCount, existsCount * REFILL_DROP_START_DELAY_FACTOR);
							// The old cell is not cleared here. After the pass, only the top
							// emptyCount cells still hold old references, and addRefillStones
							// overwrites them.
							mStones[x,(y+emptyCount)] = stone;
						}
						existsCount++;
					}
				}
				// missingStoneCount carries over from column to column and falls by one for each
				// ordinary refill stone.
				missingStoneCount = addRefillStones(x, missingStoneCount, emptyCount, additionalDropDelay);
			}
			// The cursor cell may now hold a different stone.
			mStoneAnimations.setCursorStone(mStones[mCurrent.X, mCurrent.Y]);
		}

		protected virtual int addRefillStones(int x, int missingStoneCount, int emptyCount, float additionalDropDelay){
			// Fills cells emptyCount-1 up to 0. The lowest new stone gets drop place 0, so it
			// falls first.
			for(int y = emptyCount - 1; y >= 0; y--){
				int posInRefillQueue = emptyCount - 1 - y;
				float dropDelay = posInRefillQueue * REFILL_DROP_START_DELAY_FACTOR + additionalDropDelay;
				// A subclass may supply a special stone. Otherwise the column's next queued extra
				// is used, and a JOKER extra makes an EmptyStone.
				BasicStone newStone = createSpecialRefillStone(x, y, posInRefillQueue, dropDelay);
				if(newStone == null){
					ExtraType extra = ExtraType.NONE;
					if(mExtraQueue != null && mExtraQueue[x].Count > 0){
						extra = getExtraFromQueue(x, 0);
					}
					newStone = createRefillStoneWithExtra(x, y, extra, missingStoneCount, posInRefillQueue, dropDelay);
					missingStoneCount--;
				}
				mStones[x, y] = newStone;
			}
			return missingStoneCount;
		}

		protected virtual BasicStone createSpecialRefillStone(int x, int y, int posInRefillQueue, float dropDelay){
			return null;
		}

		protected virtual BasicStone createRefillStoneWithExtra(int x, int y, ExtraType extra, int missingStoneCount, int posInRefillQueue, float dropDelay){
			BasicStone stone;
			if(extra == ExtraType.JOKER){
				stone = new EmptyStone(new Point(x, y), posInRefillQueue, dropDelay, mStones, mMyGame);
			}else{
				stone = createRandomStone(x, y, posInRefillQueue, dropDelay);
			}
			// Ordinary refills also call setExtra, with NONE when the queue was empty.
			stone.setExtra(extra);
			return stone;
		}
	
		/// <summary>
		/// Removes the extra at extraPos and moves every later element one place forward for
		/// display.
		/// </summary>
		protected ExtraType getExtraFromQueue(int queueIndex, int extraPos){
			ExtraType type = mExtraQueue[queueIndex][extraPos].Type;
			mExtraQueue[queueIndex].RemoveAt(extraPos);
			for(int i = extraPos; i < mExtraQueue[queueIndex].Count; i++){
				mExtraQueue[queueIndex][i].decreasePosInQueue();
			}
			return type;
		}
	
		public void addStoneToRecreateAfterIgnition(BasicStone stone, ExtraType extra){
			mStonesToRecreateAfterIgnition.Add(new Pair<BasicStone, ExtraType>(stone, extra));
		}
	
		public void removeStoneFromRecreateAfterIgnition(BasicStone stone){
			for(int i = 0; i < mStonesToRecreateAfterIgnition.Count; i++){
				if(mStonesToRecreateAfterIgnition[i].Left == stone){
					mStonesToRecreateAfterIgnition.RemoveAt(i);
				}
			}
		}
	
		/// <summary>
		/// Queues the chain through the stone at (x, y) as super bomb victims. The traced lists are
		/// local, so the member chain lists of the running ignition stay intact. Each step adds 1
		/// to the score and delay, so with base 10 and delay 2 the first neighbours get 11 and 3.
		/// Basic stones and stones already queued are skipped.
		/// </summary>
		public void collectSuperBombVictims(int x, int y, int baseScore, int delayIndex){
			if(x >= 0 && x < BOARD_SIZE && y >= 0 && y < BOARD_SIZE){
				BasicStone stone = mStones[x, y];
				if(stone != null){
					List<BasicStone> l = new List<BasicStone>();
					List<BasicStone> r = new List<BasicStone>();
					collectConnectedStones(stone, l, r);
					for(int i = 0; i < l.Count || i < r.Count; i++){
						baseScore += 1;
						delayIndex += 1;
						BasicStone left = null;
						BasicStone right = null;
						if(i < l.Count){
							left = l[i];
						}
						if(i < r.Count){
							right = r[i];
						}
						if(left != null && !left.IsBasic && !checkIfStoneAlreadySuperBombVictim(left)){
							mSuperBombVictims.Add(new SuperBombVictim(left, baseScore, delayIndex));
						}
						// When both halves reach the same stone it has just been added from the
						// left, so the walk stops.
						if(left == right) break;
						if(right != null && !right.IsBasic && !checkIfStoneAlreadySuperBombVictim(right)){
							mSuperBombVictims.Add(new SuperBombVictim(right, baseScore, delayIndex));
						}
					}
				}
			}
		}
	
		private bool checkIfStoneAlreadySuperBombVictim(BasicStone stone){
			foreach(SuperBombVictim victim in mSuperBombVictims){
				if(victim.mStone == stone){
					return true;
				}
			}
			return false;
		}
	
		/// <summary>
		/// In a replay the next recorded stone is read. In live play the chance of a straight stone
		/// equals the share of corner stones: with 30 corners and 20 straights it is 0.6, which
		/// pulls the mix toward equal. With no stones the chance is 0.5. The new stone is recorded
		/// in the same order the replay reads it.
		/// </summary>
		protected BasicStone createRandomStone(int x, int y, int posInRefillQueue, float refillDelay){
			if(mReplayMode){
				BasicStone stone = BasicStone.readStone(new Point(x, y), mReplayDataReader, mStones, mMyGame);
				stone.initDropAnimation(posInRefillQueue, refillDelay);
				return stone;
			}
			int n = mStraightCount + mCornerCount;
			BasicStone stone1;
			if(KuchibiGame.sRandom.NextDouble() <= (n == 0 ? 0.5 : ((double) mCornerCount) / ((double) n))){
				mStraightCount++;
				stone1 = new StraightStone(new Point(x, y), KuchibiGame.sRandom.NextDouble(), posInRefillQueue, refillDelay, mStones, mMyGame);
			}else{
				mCornerCount++;
				stone1 = new CornerStone(new Point(x, y), KuchibiGame.sRandom.NextDouble(), posInRefillQueue, refillDelay, mStones, mMyGame);
			}
			stone1.write(mReplayDataWriter);
			return stone1;
		}
	
		public int getExtraQueueCount(int index){
			return mExtraQueue[index].Count;
		}
	
		public void addExtraToQueue(int index, ExtraType extra){
			// New extras go to the end of the queue, so their place equals the old count.
			mExtraQueue[index].Add(new ExtraQueueElem(extra, index, mExtraQueue[index].Count, mMyGame));
			mMyGame.SaveGame.Tutorial.extraAdded(extra, true, mReplayMode);
		}
	
		/// <summary>
		/// Picks a random column among those with the shortest queue. With counts 2, 1, 1, 3, ...
		/// it picks column 1 or 2. The choice is recorded, and a replay reads it back.
		/// </summary>
		public int getNextExtraQueueIndex(){
			if(mReplayMode){
				return mReplayDataReader.readInt();
			}
			int size = int.MaxValue;
			for(int i = 0; i < BoardBase.BOARD_SIZE; i++){
				int queueSize = mExtraQueue[i].Count;
				// The first column always has fewer than int.MaxValue entries, which clears
				// results left from the previous call.
				if(queueSize == size){
					mExtraQueueDistributor.Add(i);
				}else if(queueSize < size){
					size = queueSize;
					mExtraQueueDistributor.Clear();
					mExtraQueueDistributor.Add(i);
				}
			}
			int index = mExtraQueueDistributor[KuchibiGame.sRandom.Next(mExtraQueueDistributor.Count)];
			mReplayDataWriter.write(index);
			return index;
		}
	
		/// <summary>
		/// Unlike init(), the new background is placed at the screen centre at once, with no slide.
		/// </summary>
		public virtual void advanceToNextLevel(GameDataBase gameData){
			gameData.advanceToNextLevel();
			mStoneAnimations.switchStoneSpritesToNextLevel();
			int level = gameData.getLevelInRange1To9();
			mCursor.setCurrentFrame(level - 1, mMyGame.SaveGame.ColorBlindActive);
			mBackground = new Sprite("Images/Boards/boardLevel" + level, GameBase.SCREEN_CENTER, Color.White, mMyGame.Content);
			setBackgroundForLevel(level);
			mExclamationManager.showExclamation(Properties.Resources.exclamation_newLevel, GameBase.SCREEN_CENTER, Color.Lerp(HUD.COLORS[level - 1], Color.White, 0.25f), Color.Yellow, "New Level");
			mMedalData.registerTotalValue(1, MedalData.MedalType.TOTAL_LEVELS);
		}
	
		public void setBackgroundForLevel(int level){
			mMyGame.Background.setLevelBackground(level, mMyGame.Content);
		}
	
		protected void setFuseVisibility(bool visible){
			for(int c = 0; c < BOARD_SIZE; c++){
				for(int r = 0; r < BOARD_SIZE; r++){
					BasicStone stone = mStones[c, r];
					// Empty stones are left out, so only other stones get their fuse layer
					// toggled.
					if(stone != null && !(stone is EmptyStone)){
						stone.Sprite.getLayer("fuse").Visible = visible;
					}
				}
			}
		}
	
		public void setColorBlindMode(bool active){
			for(int x = 0; x < BOARD_SIZE; x++){
				for(int y = 0; y < BOARD_SIZE; y++){
					if(mStones[x, y] != null){
						mStones[x, y].setColorBlindMode(active);
					}
				}
			}
			// The cursor frame depends on both the level and the colour-blind setting, so it is
			// reset too.
			int level = mMyGame.SaveGame.getGameData().getLevelInRange1To9();
			mCursor.setCurrentFrame(level - 1, active);
		}

		public static Dir getReverseDir(Dir dir){
			switch(dir){
				case Dir.TOP:		return Dir.BOTTOM;
				case Dir.RIGHT:	return Dir.LEFT;
				case Dir.BOTTOM:	return Dir.TOP;
				case Dir.LEFT:		return Dir.RIGHT;
			}
			return Dir.NONE;
		}
	}
}
