using System.Collections.Generic;
using System;
using Kuchibi.Stones;
using Kuchibi.Scene;
using GameLib;
using GameLib.IO;
using System.IO;

namespace Kuchibi
{

	/// <summary>
	/// A class that contains all data that is associated with a player's game (especially the stats)
    /// </summary>
	public abstract class GameDataBase {

		/// <summary>
		/// A version counter used for (de)serialization of board state data.
		/// </summary>
		private const int BOARD_STATE_DATA_VERSION = 0;

		/// <summary>
		/// all possible difficulties 
		/// </summary>
		public enum Difficulty {EASY, MEDIUM, HARD};
		/// <summary>
		/// the difficulty
		/// </summary>
		protected Difficulty mDifficulty;
		/// <summary>
		/// the total score
		/// </summary>
		protected long mTotalScore;
		/// <summary>
		/// the total explosion count
		/// </summary>
		protected int mTotalExplosions;
		/// <summary>
		/// the highscoreID
		/// </summary>
		Guid mCurrentHighscoreID;		
		/// <summary>
		/// the current level
		/// </summary>
		protected int mLevel;
		/// <summary>
		/// At which total score has the last joker been given?
		/// </summary>
		protected long mLastJokerScore;
		/// <summary>
		/// A binary representation of the board state (for savegame purposes)
		/// </summary>
		protected byte[] mBoardState;
		protected int mContextHelpPhase;

		/// <summary>
		/// Gets the difficulty.
		/// </summary>
		/// <value>the difficulty</value>
		public Difficulty GameDifficulty {
			get {
				return mDifficulty;
			}
		}

		/// <summary>
		/// Gets the total score.
		/// </summary>
		/// <value>the total score</value>
		public long TotalScore {
			get {
				return mTotalScore;
			}			
		}

		/// <summary>
		/// Gets the total explosion count.
		/// </summary>
		/// <value>the total explosion count</value>
		public int TotalExplosions {
			get {
				return mTotalExplosions;
			}			
		}

		/// <summary>
		/// Gets the ID of the highscore that is 
		/// currently being played with.
		/// </summary>
		/// <value>the current highscore ID</value>
		public Guid CurrentHighscoreID {
			get {
				return mCurrentHighscoreID;
			}
		}

		/// <summary>
		/// Initializes a new game data object
        /// </summary>
		public GameDataBase(Difficulty difficulty) {
			mDifficulty = difficulty;
			mLevel = 1;
			mTotalScore = 0;
			mTotalExplosions = 0;
			mLastJokerScore = 0;
			mCurrentHighscoreID = Guid.NewGuid();
			mContextHelpPhase = 0;
			mBoardState = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GameDataBase"/> class.
		/// </summary>
		/// <param name="reader">the TypedReader to read the Stats from</param>
		public GameDataBase(TypedReader reader) {
			// The field order must match write() exactly, because the stream holds no field names.
			mDifficulty = (Difficulty) reader.readInt();
			mLevel = reader.readInt();
			mTotalScore = reader.readLong();
			mTotalExplosions = reader.readInt();
			mLastJokerScore = reader.readLong();
			// The highscore ID is stored as its 16-byte array form and read back through the Guid
			// byte constructor.
			mCurrentHighscoreID = new Guid(reader.readBytes());
			mContextHelpPhase = reader.readInt();
			// Board state can be null for a game that was never saved with a board; initBoardState
			// treats null as an empty grid.
			mBoardState = reader.readBytes();
		}

        /// <summary>
        /// writes the GameDataBase to a specified TypedWriter
        /// </summary>
        /// <param name="writer">the writer to write to</param>
		public virtual void write(TypedWriter writer) {
			// Any change to this order has to be mirrored in the reader constructor; subclasses
			// append their own fields after this block.
			writer.write((int) mDifficulty);
			writer.write(mLevel);
			writer.write(mTotalScore);
			writer.write(mTotalExplosions);
			writer.write(mLastJokerScore);
			writer.write(mCurrentHighscoreID.ToByteArray());
			writer.write(mContextHelpPhase);
			writer.write(mBoardState);
		}

		/// <summary>
		/// Saves a serialized form of all board data (stones, automatic extra queues)
		/// for savegame purposes.
		/// </summary>
		/// <param name="stones">the stones on the board</param>
		/// <param name="extraQueue">the automatic extra queues per column</param>
		public void saveBoardState(BasicStone[,] stones, List<ExtraQueueElem>[] extraQueue, BoardBase board) {
			MemoryStream ms = new MemoryStream();
			TypedWriter writer = new TypedWriter(ms, BOARD_STATE_DATA_VERSION);
			// Layout per column: 9 presence flags, each followed by stone data when true, then the
			// extra queue count and the extra types; initBoardState reads the same order.
			for(int x = 0; x < 9; x++) {
				for(int y = 0; y < 9; y++) {
                    BasicStone stone = stones[x, y];
                    writer.write(stone != null);
					if (stone != null) {
						stone.write(writer);
					}			
				}
				// Automatic extras
				writer.write(extraQueue[x].Count);
				foreach (ExtraQueueElem extraElem in extraQueue[x]) {
					writer.write((int) extraElem.Type);
				}
			}
			// ToArray still works on a closed MemoryStream, so closing it before copying keeps the
			// written bytes.
			ms.Close();
			mBoardState = ms.ToArray();		
		}

		/// <summary>
		/// Loads a serialized form of all board data (stones, automatic extra queues).
		/// </summary>
		/// <param name="stones">the stones on the board</param>
		/// <param name="extraQueue">the automatic extra queues per column</param>
		/// <param name="myGame">the game</param>
		public virtual void initBoardState(BasicStone[,] stones, List<ExtraQueueElem>[] extraQueue, KuchibiGame myGame) {
			// Clear the grid
			if (mBoardState == null) {
				for(int x = 0; x < 9; x++) {
					for(int y = 0; y < 9; y++) {
						stones[x, y] = null;
					}
					// The queues are cleared, not replaced, so the caller's list objects stay in
					// use.
					extraQueue[x].Clear();
				}
			} else {
				MemoryStream ms = new MemoryStream(mBoardState);
				TypedReader reader = new TypedReader(ms);
				for (int x = 0; x < 9; x++) {
					for (int y = 0; y < 9; y++) {
						bool nonNullStone = reader.readBool();
						if (nonNullStone) {
							stones[x, y] = BasicStone.readStone(new Microsoft.Xna.Framework.Point(x, y), reader, stones, myGame);
						} else {
							stones[x, y] = null;
						}
					}
					extraQueue[x].Clear();
					int extraCount = reader.readInt();
					for (int i = 0; i < extraCount; i++) {
						// The queue index i is passed to each element so the restored order
						// matches the saved order.
						extraQueue[x].Add(new ExtraQueueElem((Extra.ExtraType) reader.readInt(), x, i, myGame));
					}
				}
			}
		}

		/// <summary>
		/// Add the given score to the total score
		/// </summary>
		/// <param name="score">the score to add</param>
		/// <param name="scoreManager">the scoreManager (for the extra objects)</param>
		public virtual void addScore(long score, ScoreManager scoreManager, GameHUD hud) {
			mTotalScore += score;

			int jokerNumber = 0;
			// The threshold is constant, so one large score can cross several thresholds at once
			// and the loop handles each.
			int jokerScoreRequired = getScoreForNextJoker();

			while (mTotalScore >= mLastJokerScore + jokerScoreRequired) {
				// new joker (add extra joker every third joker).
				mLastJokerScore += jokerScoreRequired;
				// jokerNumber counts thresholds crossed by this one call, so an extra joker is
				// added for the 1st, 4th and 7th, at most three per call; with 500 per joker,
				// gaining 2000 at once crosses four thresholds and gives two jokers.
				if (jokerNumber <= 6 && (jokerNumber % 3) == 0) {
					scoreManager.addExtra(Extra.ExtraType.JOKER);
				}
				jokerNumber++;
			}

			hud.showStatus();
		}

		/// <summary>
		/// Increments the explosion count by one.
		/// </summary>
		/// <param name="ignitionReason">the reason of the ignition</param>
		/// <param name="board">the board</param>
		public virtual void incrementExplosionCount(BoardBase.IgnitionReason ignitionReason, BoardBase board) {
			mTotalExplosions++;
		}

		/// <summary>
		/// Accept winning stones. If a winning condition is met, this method is
		/// overridden to start an endgame.
		/// </summary>
		/// <param name="ignitionReason">the reason of the ignition</param>
		/// <param name="ignitionStone">the stone that caused the ignition</param>
		/// <param name="connectedStones">the connected stones</param>
		public virtual void checkForWinningCondition(BoardBase.IgnitionReason ignitionReason, BasicStone ignitionStone,
			params List<BasicStone>[] connectedStones) {
			// Do nothing by default....
		}

		/// <summary>
		/// Checks if the game has reached a point where we want to be awarded a new level.
		/// If this is false and a new level is started, the level will be the same as before.
		/// </summary>
		/// <value><c>true</c> if the game is to start with a new level; otherwise, <c>false</c>.</value>
		public virtual bool checkForNextLevel() {
			return getCompletedPercentageOfLevel() >= 100;
		}

		/// <summary>
		/// Returns the percentage of completion of the current level (actual level) in relation to
		/// the number of collected explosions for this level.
		/// </summary>
		/// <returns>the completed percentage</returns>
		public virtual int getCompletedPercentageOfLevel() {
			// Both totals are cumulative counts, so the percentage covers only the explosions
			// within the current level; at level 1 the previous total is 0.
			int previousLevelExplosions = getExplosionsToCompleteLevel(mLevel - 1, getCappedLevel(mDifficulty, mLevel - 1));
			int currentLevelExplosions = getExplosionsToCompleteLevel(mLevel, getCappedLevel(mDifficulty, mLevel));
			// Not clamped: it exceeds 100 when explosions go past the target, which
			// checkForNextLevel accepts as done.
			return (int) ((float) (mTotalExplosions - previousLevelExplosions) * 100f / (currentLevelExplosions - previousLevelExplosions));
		}

		
		/// <summary>
		/// Returns the total number of explosions needed to complete the specified level.
		/// </summary>
		/// <param name="actualLevel">the actual level</param>
		/// <param name="cappedLevel">the level capped by difficulty</param>
		/// <returns>the total number of explosions</returns>
		protected virtual int getExplosionsToCompleteLevel(int actualLevel, int cappedLevel) {
			switch(cappedLevel) {
				case 1:
					return 20;
				case 2:
					return 41;
				case 3:
					return 64;
				case 4:
					return 90;
				case 5:
					return 120;
				case 6:
					return 155;
				case 7:
					// Beyond the cap the last level's step repeats; on easy, level 9 needs 196 +
					// 41 * 2 = 278 explosions.
					return 196 + 41 * (actualLevel - 7);
				case 8:
					return 244 + 48 * (actualLevel - 8);
				case 9:
					return 300 + 56 * (actualLevel - 9);
				case 0:
				default:
					return 0;
			}
		}

		public abstract int getScoreForNextJoker();

		public abstract Pair<int, Extra.ExtraType>[] getMultiplierExtras();

		/// <summary>
		/// Easy stops at 7, medium at 8 and hard at 9; higher actual levels reuse the capped table
		/// row with a linear increase.
		/// </summary>
		public static int getCappedLevel(Difficulty difficulty, int level) {
			if (difficulty == Difficulty.EASY) {
				return Math.Min(7, level);
			} else if (difficulty == Difficulty.MEDIUM) {
				return Math.Min(8, level);
			} else {
				return Math.Min(9, level);
			}
		}

		/// <summary>
		/// returns the current level between 1 and 9
		/// </summary>
		/// <returns>the current level</returns>
		public int getLevelInRange1To9() {
			// Wraps the level into 1..9, so level 10 shows as 1 and level 18 as 9.
			return ((mLevel - 1) % 9) + 1;
		}

		/// <summary>
		/// Returns the actual level (which may be way higher than 9)
		/// </summary>
		/// <returns>The actual level</returns>
		public int getActualLevel() {
			return mLevel;
		}

		/// <summary>
		/// advances to the next level
		/// </summary>
		public void advanceToNextLevel() {
			++mLevel;
		}

		public void incrementContextHelpPhase() {
			mContextHelpPhase++;
		}

	}

    /// <summary>
    /// GameData subclass for Timer Mode
    /// </summary>
	public class GameDataTimer : GameDataBase {
		public enum ContextHelpPhase { SHOW_TIMER_MESSAGE, COMPLETE }
		/// <summary>
		/// the time left
		/// </summary>
		double mTimeInMillis;
		/// <summary>
		/// the current amount of time orbs
		/// </summary>
		int mCurrentTimeOrbCount;
		/// <summary>
		/// the active amount of time orbs
		/// </summary>
		int mActiveTimeOrbCount;
		/// <summary>
		/// the max amount of time orbs
		/// </summary>
		int mMaxTimeOrbCount;

		private static readonly Pair<int, Extra.ExtraType>[] MULTIPLIER_EXTRAS = new Pair<int, Extra.ExtraType>[] {
			 new Pair<int, Extra.ExtraType>(90,  Extra.ExtraType.MULTIPLIER_2),
			 new Pair<int, Extra.ExtraType>(180, Extra.ExtraType.MULTIPLIER_3),
			 new Pair<int, Extra.ExtraType>(360, Extra.ExtraType.MULTIPLIER_4),
			 new Pair<int, Extra.ExtraType>(720, Extra.ExtraType.MULTIPLIER_5)
		};

		public double TimeInMillis {
			get {
				return mTimeInMillis;
			}
			set {
				// Remaining time never goes below zero.
				mTimeInMillis = Math.Max(0, value);
			}
		}

		public int CurrentTimeOrbCount {
			get {
				return mCurrentTimeOrbCount;
			}
			set {
				// The current orb count is capped by the maximum, and the active count by the
				// current one, so they stay ordered active <= current <= max when set through
				// these properties.
				mCurrentTimeOrbCount = Math.Min(mMaxTimeOrbCount,value);
			}
		}

		public int ActiveTimeOrbCount {
			get {
				return mActiveTimeOrbCount;
			}
			set {
				mActiveTimeOrbCount = Math.Min(mCurrentTimeOrbCount,value);
			}
		}

		public int MaxTimeOrbCount {
			get {
				return mMaxTimeOrbCount;
			}
		}

		public ContextHelpPhase MyContextHelpPhase {
			get { return (ContextHelpPhase) mContextHelpPhase; }
		}

		/// <summary>
		/// Constructor for initial GameDataTimer object
		/// </summary>
		/// <param name="difficulty">the difficulty singifier</param>
		public GameDataTimer(Difficulty difficulty) : base(difficulty) {
			// the number of time orbs depends on the difficulty
			switch (mDifficulty) {
				case Difficulty.EASY:
					mCurrentTimeOrbCount = 6;
					mMaxTimeOrbCount = 12;
					break;
				case Difficulty.MEDIUM:
					mCurrentTimeOrbCount = 5;
					mMaxTimeOrbCount = 10;
					break;
				case Difficulty.HARD:
					mCurrentTimeOrbCount = 4;
					mMaxTimeOrbCount = 8;
					break;
			}
			mActiveTimeOrbCount = mCurrentTimeOrbCount;
			// Must follow the orb setup, because the maximum time depends on mCurrentTimeOrbCount.
			mTimeInMillis = getCurrentMaxTime();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GameDataTimer"/> class.
		/// </summary>
		/// <param name="reader">the TypedReader to read the values from</param>
		public GameDataTimer(TypedReader reader) : base(reader) {
			// Read after the base fields, in the same order as write() appends them.
			mTimeInMillis = reader.readDouble();
			mCurrentTimeOrbCount = reader.readInt();
			mActiveTimeOrbCount = reader.readInt();
			mMaxTimeOrbCount = reader.readInt();
		}

		/// <summary>
		/// writes to a specified TypedWriter
		/// </summary>
		/// <param name="writer">the writer to write to</param>
		public override void write(TypedWriter writer) {
			base.write(writer);			 
			writer.write(mTimeInMillis);
			writer.write(mCurrentTimeOrbCount);
			writer.write(mActiveTimeOrbCount);
			writer.write(mMaxTimeOrbCount);
		}

		public override int getScoreForNextJoker() {
			return 500;
		}

		/// <summary>
		/// Gets the multiplier extras associted with a game mode
		/// </summary>
		/// <returns>the pairs of multiplier extras</returns>
		public override Pair<int, Extra.ExtraType>[] getMultiplierExtras() {
			return MULTIPLIER_EXTRAS;
		}

        /// <summary>
        /// determines the max time for the current number of time orbs
        /// </summary>
		/// <returns>The current max time</returns>
		public double getCurrentMaxTime() {
			// Each orb is worth 10 seconds plus a 999 ms margin; 5 orbs give 50999 ms.
			return (this.mCurrentTimeOrbCount*10000)+999;
		}
	}

}
