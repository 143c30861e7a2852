using GameLib.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Kuchibi;
using Kuchibi.Stones;

namespace Kuchibi.Stones
{
	/// <summary>
	/// A Joker.
	/// </summary>
	public class JokerExtra : Extra
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="myStone">The BasicStone object this Extra belongs to.</param>
		/// <param name="myGame">The Game object.</param>
		public JokerExtra(ExtraType type, BasicStone myStone, KuchibiGame myGame)
			: base(type, myStone, myGame)
		{
			mType = type;
		}

		/// <summary>
		/// A joker has no effect of its own when ignited.
		/// </summary>
		override public void apply(int score, BasicStone ignitionStone, BoardBase.IgnitionReason ignitionReason, int delayIndex)
		{
			// do nothing
		}
	}
}
