using Microsoft.Xna.Framework;
using Kuchibi.Scene;

namespace Kuchibi.Stones
{
	/// <summary>
	/// Contains the logic for the Bomb extra.
	/// </summary>
	public class BombExtra : Extra
	{
		/// <summary>
		/// Determines how the score of the exploded stones is calculated.
		/// Normally, these stones contribute their own value to the overall
		/// score. For the bomb, give them the double value.
		/// </summary>
		private const int SCORE_MULTIPLIER = 2;
		/// <summary>
		/// the indexes that need to be added to a startposition
		/// to blow up the neighbour stones when we get an extra loop
		/// </summary>		
		private static readonly int[][] LOOP_INDEXES = {
			new int[] {-1,-1},
			new int[] {0,-1},
			new int[] {1,-1},
			new int[] {-1,0},
			new int[] {1,0},
			new int[] {-1,1},
			new int[] {0,1},
			new int[] {1,1}
		};


        /// <summary>
        /// Initializes a new instance of the <see cref="BombExtra"/> class.
        /// </summary>
        /// <param name="type">the type of the extra (i.e.: Extra.ExtraType.BOMB_LOOP)</param>
        /// <param name="myStone">the stone that owns this extra</param>
        /// <param name="myGame">the game</param>
		public BombExtra(ExtraType type, BasicStone myStone, KuchibiGame myGame) : base(type, myStone, myGame)
		{
			mType = type;
		}


        /// <summary>
        /// extra action handling: explodes the stone
        /// 
        /// <para>
        /// type loop: explodes the 8 neighbours
        /// </para>
        /// 
        /// <para>
        /// horizontal and vertical bombs explode the row or column in which
        /// the stone resides
        /// </para>
        /// </summary>
        /// <param name="score">the score of the stone, which gets multiplied by SCORE_MULTIPLIER</param>
		public override void apply(int score, BasicStone ignitionStone, BoardBase.IgnitionReason ignitionReason, int delayIndex) {			
			// Coordinates and position are read once up front; the ignition calls below use them
			// after the board has started marking victims.
			Point myCoords = mMyStone.Coords;
			Vector2 myPos = mMyStone.Pos;
			BoardBase theBoard = mMyGame.getBoard();

			// The score passed in is doubled for every bomb; super bombs double it again below, so
			// a stone worth 10 gives 20 for a bomb and 40 for a super bomb.
			score *= SCORE_MULTIPLIER;

            // Game statistics
            MedalData medalData = mMyGame.SaveGame.MedalData;
            // Counted before any victim is handled, so a bomb that is only upgraded to a super
            // bomb still counts as one bomb this turn.
            medalData.registerAccumulatedValue(1, MedalData.MedalType.MOST_BOMBS_PER_TURN);
            medalData.registerTotalValue(1, MedalData.MedalType.TOTAL_BOMBS);

			// Explode the victims
			switch(mType) {
				// First pass only for super bombs: victims are collected with the quadrupled
				// score, then ignited in the second switch.
				case ExtraType.SUPER_BOMB_LOOP:
					score *= SCORE_MULTIPLIER;
					// The eight offsets can reach outside the 9x9 grid at an edge or corner; the
					// board call receives those coordinates unchanged.
					for(int i = 0; i < LOOP_INDEXES.GetLength(0); i++) {
						theBoard.collectSuperBombVictims((int)myCoords.X + LOOP_INDEXES[i][0], (int)myCoords.Y + LOOP_INDEXES[i][1], score, delayIndex);
					}
					break;
				case ExtraType.SUPER_BOMB_HORIZONTAL:
					score *= SCORE_MULTIPLIER;
					// Rows are 9 stones wide; the bomb's own column is skipped so the bomb does
					// not hit itself.
					for(int i = 0; i < 9; i++) {
						if(i != (int)myCoords.X) {
							theBoard.collectSuperBombVictims(i, (int)myCoords.Y, score, delayIndex);
						}
					}
					break;
				case ExtraType.SUPER_BOMB_VERTICAL:
					score *= SCORE_MULTIPLIER;
					// Columns are 9 stones high; the bomb's own row is skipped so the bomb does
					// not hit itself.
					for(int i = 0; i < 9; i++) {
						if(i != (int)myCoords.Y) {
							theBoard.collectSuperBombVictims((int)myCoords.X, i, score, delayIndex);
						}
					}
					break;
            }

            
			// now the stones are marked as victims but do not get ignited 
			switch(mType) {
				case ExtraType.SUPER_BOMB_LOOP:
					// a super bomb loop destroys the stones that were ignited by a loop
					if (ignitionStone != null && ignitionReason == BoardBase.IgnitionReason.LOOP) {
						theBoard.removeStoneFromRecreateAfterIgnition(ignitionStone);
						theBoard.addStoneToRecreateAfterIgnition(new EmptyStone(ignitionStone), ExtraType.JOKER);
						break;
					}
					// igniting the victims
					for(int i = 0; i < LOOP_INDEXES.GetLength(0); i++) {
						theBoard.igniteStoneAtPos((int)myCoords.X + LOOP_INDEXES[i][0], (int)myCoords.Y + LOOP_INDEXES[i][1], score, BoardBase.IgnitionReason.EXTRA, delayIndex, true, myPos);
					}
					break;
				// The plain bomb has the same branch, but the bomb itself is queued for recreation
				// as a super bomb instead of igniting its neighbours.
				case ExtraType.BOMB_LOOP:
					// a normal bomb loop ignited by another loop becomes a super bomb loop
					if (ignitionStone != null && ignitionReason == BoardBase.IgnitionReason.LOOP) {
						// The igniting stone is taken out of the recreate list first, so only the
						// upgraded bomb is recreated in its place.
						theBoard.removeStoneFromRecreateAfterIgnition(ignitionStone);
						theBoard.addStoneToRecreateAfterIgnition(mMyStone, ExtraType.SUPER_BOMB_LOOP);
						break;
					}
					// igniting the victims
					for(int i = 0; i < LOOP_INDEXES.GetLength(0); i++) {
						theBoard.igniteStoneAtPos((int)myCoords.X + LOOP_INDEXES[i][0], (int)myCoords.Y + LOOP_INDEXES[i][1], score, BoardBase.IgnitionReason.EXTRA, delayIndex, false, myPos);
					}
					break;
				case ExtraType.SUPER_BOMB_HORIZONTAL:
					// a super bomb horizontal destroys the stones that were ignited by horizontal streaks 
					if (ignitionStone != null && ignitionReason == BoardBase.IgnitionReason.STREAK_HORIZONTAL) {
						theBoard.removeStoneFromRecreateAfterIgnition(ignitionStone);
						theBoard.addStoneToRecreateAfterIgnition(new EmptyStone(ignitionStone), ExtraType.JOKER);
						break;
					}
					// igniting the victims
					for(int i = 0; i < 9; i++) {
						// The two outer stones of the row get the bomb's position and the inner
						// ones get Vector2.UnitY; the last boolean is true for super bombs and
						// false for plain ones.
						if(i != (int)myCoords.X) 
							theBoard.igniteStoneAtPos(i, (int)myCoords.Y, score, BoardBase.IgnitionReason.EXTRA, delayIndex, true, i == 0 || i == 8 ? myPos : Vector2.UnitY);
					}
					break;
				case ExtraType.BOMB_HORIZONTAL:
					// a normal bomb horizontal ignited by horizontal streaks becomes a super bomb horizontal
					if (ignitionStone != null && ignitionReason == BoardBase.IgnitionReason.STREAK_HORIZONTAL) {
						theBoard.removeStoneFromRecreateAfterIgnition(ignitionStone);
						theBoard.addStoneToRecreateAfterIgnition(mMyStone, ExtraType.SUPER_BOMB_HORIZONTAL);
						break;
					}
					// igniting the victims
					for(int i = 0; i < 9; i++) {
						if(i != (int)myCoords.X) 
							theBoard.igniteStoneAtPos(i, (int)myCoords.Y, score, BoardBase.IgnitionReason.EXTRA, delayIndex, false, i == 0 || i == 8 ? myPos : Vector2.UnitY);
					}
					break;
				case ExtraType.SUPER_BOMB_VERTICAL:
					// a super bomb vertical destroys the stones that were ignited by vertical streaks 
					if (ignitionStone != null && ignitionReason == BoardBase.IgnitionReason.STREAK_VERTICAL) {
						theBoard.removeStoneFromRecreateAfterIgnition(ignitionStone);
						theBoard.addStoneToRecreateAfterIgnition(new EmptyStone(ignitionStone), ExtraType.JOKER);
						break;
					}
					// igniting the victims
					for(int i = 0; i < 9; i++) {
						if(i != (int)myCoords.Y) 
							theBoard.igniteStoneAtPos((int)myCoords.X, i, score, BoardBase.IgnitionReason.EXTRA, delayIndex, true, i == 0 || i == 8 ? myPos : Vector2.UnitY);
					}
					break;
				case ExtraType.BOMB_VERTICAL:
					// a normal bomb vertical ignited by vertical streaks becomes a super bomb vertical
					if (ignitionStone != null && ignitionReason == BoardBase.IgnitionReason.STREAK_VERTICAL) {
						theBoard.removeStoneFromRecreateAfterIgnition(ignitionStone);
						theBoard.addStoneToRecreateAfterIgnition(mMyStone, ExtraType.SUPER_BOMB_VERTICAL);
						break;
					}
					// igniting the victims
					for(int i = 0; i < 9; i++) {
						if(i != (int)myCoords.Y) 
							theBoard.igniteStoneAtPos((int)myCoords.X, i, score, BoardBase.IgnitionReason.EXTRA, delayIndex, false, i == 0 || i == 8 ? myPos : Vector2.UnitY);
					}
					break;
			}
		}
	}
}
