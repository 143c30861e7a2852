/*
 * Marks a stone as a skull; the extra does nothing on ignition, and board code acts on its type.
 */
namespace Kuchibi.Stones
{
	public class SkullExtra : Extra
	{
		public SkullExtra(Extra.ExtraType type, BasicStone myStone, KuchibiGame myGame) : base(type, myStone, myGame)
		{
			mType = type;
		}

		public override void apply(int score, BasicStone ignitionStone
			, BoardBase.IgnitionReason ignitionReason, int delayIndex)
		{
			// Nothing to be done here.
		}
	}
}
