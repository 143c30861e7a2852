/*
 * Holds the survival-mode game data, a subclass of the base game data that switches off level
 * progress: explosions to complete a level, completion percentage and next-level checks are fixed
 * at zero or false. It has a fixed joker score, its own multiplier table, and one extra flag that
 * is saved after the base data.
 */
using GameLib;
using GameLib.IO;

using ExtraType = Kuchibi.Stones.Extra.ExtraType;

namespace Kuchibi {
	public class GameDataSurvival : GameDataBase
	{
		/// <summary>
		/// Each pair holds an int (50, 100, 200, 400) and the multiplier extra that goes with it.
		/// getMultiplierExtras returns this same static array to every instance.
		/// </summary>
		private static readonly Pair<int,ExtraType>[] MULTIPLIER_EXTRAS = new Pair<int,ExtraType>[] {
			new Pair<int,ExtraType>( 50, ExtraType.MULTIPLIER_2),
			new Pair<int,ExtraType>(100, ExtraType.MULTIPLIER_3),
			new Pair<int,ExtraType>(200, ExtraType.MULTIPLIER_4),
			new Pair<int,ExtraType>(400, ExtraType.MULTIPLIER_5)
		};

		/// <summary>
		/// MyContextHelpPhase casts the base's integer to this enum, so the order of the members
		/// decides which phase each integer means.
		/// </summary>
		public enum ContextHelpPhase
		{
			SHOW_SURVIVAL_MESSAGE,
			WAIT_FOR_LEVEL_SURRENDER,
			SHOW_LOCKED_STONES_MESSAGE,
			COMPLETE
		}

		private bool mIsLockedStonesClearedBonusAwardedForLevel;
		public bool IsLockedStonesClearedBonusAwardedForLevel { get { return mIsLockedStonesClearedBonusAwardedForLevel; } set { mIsLockedStonesClearedBonusAwardedForLevel = value; } }
		
		public ContextHelpPhase MyContextHelpPhase { get { return (ContextHelpPhase)mContextHelpPhase; } }

		public GameDataSurvival(GameDataBase.Difficulty difficulty) : base(difficulty) {
			// A new game starts with the flag set.
			this.mIsLockedStonesClearedBonusAwardedForLevel = true;
		}

		public GameDataSurvival(TypedReader reader) : base(reader) {
			// This is read after the base data, in the same order that write uses.
			this.mIsLockedStonesClearedBonusAwardedForLevel = reader.readBool();
		}

		public override void write(TypedWriter writer) {
			base.write(writer);
			// This must stay after base.write, or the reader constructor will read the wrong
			// bytes.
			writer.write(this.mIsLockedStonesClearedBonusAwardedForLevel);
		}

		public override int getScoreForNextJoker() {
			return 250;
		}

		protected override int getExplosionsToCompleteLevel(int actualLevel, int cappedLevel) {
			return 0;
		}

		public override Pair<int,ExtraType>[] getMultiplierExtras() {
			return MULTIPLIER_EXTRAS;
		}

		public override bool checkForNextLevel() {
			return false;
		}

		public override int getCompletedPercentageOfLevel() {
			return 0;
		}

		/// <summary>
		/// This stays true until the base sets a board state.
		/// </summary>
		public bool isNewGame() {
			return this.mBoardState == null;
		}
	}
}
