/*
 * Holds the saved state of a scramble-mode game on top of GameDataBase: a running count of dropped
 * stones and a byte snapshot of a ScrambleStoneManager. saveScrambleManagerState takes the
 * snapshot and initScrambleManagerState feeds it back to a manager. Both fields are written after
 * the base data, in the same order the reader constructor reads them. The dropped-stone count
 * drives the level progress percentage.
 */
using GameLib.IO;
using Kuchibi.Scene;
using ExtraType = Kuchibi.Stones.Extra.ExtraType;
using System.IO;

namespace Kuchibi
{
    public class GameDataScramble : GameDataBase
    {
        private const int SCRAMBLE_MANAGER_STATE_DATA_VERSION = 1;

        public enum ContextHelpPhase
        {
            SHOW_SCRAMBLE_MESSAGE = 0,
            COMPLETE,
        }

        /// <summary>
        /// getMultiplierExtras returns this array directly, so every caller shares this one array
        /// instance.
        /// </summary>
        private static readonly GameLib.Pair<int, ExtraType>[] MULTIPLIER_EXTRAS = new GameLib.Pair<int,ExtraType>[] {
            new GameLib.Pair<int, ExtraType>(50, ExtraType.MULTIPLIER_2),
            new GameLib.Pair<int, ExtraType>(100, ExtraType.MULTIPLIER_3),
            new GameLib.Pair<int, ExtraType>(200, ExtraType.MULTIPLIER_4),
            new GameLib.Pair<int, ExtraType>(400, ExtraType.MULTIPLIER_5),
        };

        /// <summary>
        /// Null until the first save; in that case initScrambleManagerState passes a null reader to
        /// the manager.
        /// </summary>
        private byte[] mScrambleManagerState;
        private int mTotalStonesDropped;

        public ContextHelpPhase MyContextHelpPhase
        {
            get { return (ContextHelpPhase)this.mContextHelpPhase; }
        }

        public GameDataScramble(Difficulty difficulty) : base(difficulty)
        {
            this.mScrambleManagerState = null;
        }

        public GameDataScramble(GameLib.IO.TypedReader reader) : base(reader)
        {
            this.mTotalStonesDropped = reader.readInt();
            this.mScrambleManagerState = reader.readBytes();
        }

        public override void write(GameLib.IO.TypedWriter writer)
        {
            base.write(writer);
            writer.write(this.mTotalStonesDropped);
            writer.write(this.mScrambleManagerState);
        }

        public override int getScoreForNextJoker()
        {
            return 250;
        }

        public override GameLib.Pair<int, ExtraType>[] getMultiplierExtras()
        {
            return MULTIPLIER_EXTRAS;
        }

        public void saveScrambleManagerState(ScrambleStoneManager manager)
        {
            MemoryStream stream = new MemoryStream();
            // Version 1 is stamped on the snapshot; the stream is closed before ToArray, which
            // MemoryStream still allows after Close.
            TypedWriter writer = new TypedWriter(stream, SCRAMBLE_MANAGER_STATE_DATA_VERSION);
            manager.write(writer);
            stream.Close();
            this.mScrambleManagerState = stream.ToArray();
        }

        public void initScrambleManagerState(ScrambleStoneManager manager)
        {
            if (this.mScrambleManagerState == null)
            {
                manager.read(null, mDifficulty);
            }
            else
            {
                manager.read(new TypedReader(new MemoryStream(this.mScrambleManagerState)), mDifficulty);
            }
        }

        public bool isNewGame()
        {
            // A new game is detected by the absent board state in the base data, not by the
            // scramble snapshot.
            return this.mBoardState == null;
        }

        public override int getCompletedPercentageOfLevel()
        {
            int currentLimit = getExplosionsToCompleteLevel(this.mLevel - 1,
                GameDataBase.getCappedLevel(this.mDifficulty, this.mLevel - 1));
            int nextLimit = getExplosionsToCompleteLevel(this.mLevel,
                GameDataBase.getCappedLevel(this.mDifficulty, this.mLevel));

            // Gives how far the dropped-stone total has moved from the previous level's limit
            // toward this level's limit, e.g. limits 100 and 300 with 150 dropped give
            // (150-100)*100/200 = 25.
            return (int)((this.mTotalStonesDropped - currentLimit) * 100.0f / (nextLimit - currentLimit));
        }

        public void incrementDroppedStonesCount()
        {
            this.mTotalStonesDropped++;
        }
    }
}
