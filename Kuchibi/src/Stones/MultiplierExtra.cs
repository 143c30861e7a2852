/*
 * Adds a score multiplier to a stone without doing anything on ignition. getScoreMultiplier maps
 * MULTIPLIER_2 to MULTIPLIER_5 to factors 2 to 5.
 */
namespace Kuchibi.Stones
{
	public class MultiplierExtra : Extra
	{
		public MultiplierExtra(Extra.ExtraType type, BasicStone myStone, KuchibiGame myGame) : base(type, myStone, myGame)
		{
			mType = type;
		}

		public override void apply(int score, BasicStone ignitionStone
			, BoardBase.IgnitionReason ignitionReason, int delayIndex)
		{
			// Nothing to be done here.
		}

		public override int getScoreMultiplier()
		{
			switch (mType)
			{
				case Extra.ExtraType.MULTIPLIER_2:
					return 2;
				case Extra.ExtraType.MULTIPLIER_3:
					return 3;
				case Extra.ExtraType.MULTIPLIER_4:
					return 4;
				case Extra.ExtraType.MULTIPLIER_5:
					return 5;
				default:
					// Any other type gives 1, which leaves the score unchanged.
					return 1;
			}
		}
	}
}
