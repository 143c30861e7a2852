using GameLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Kuchibi
{
	/// <summary>
	/// Main class of Kuchibi, Entry point.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Main method.
		/// </summary>
		/// <param name="args">Program execution arguments, NOT USED.</param>
		static void Main(string[] args)
		{
			// Arguments are passed on to runGame as they are; their use is not visible here.
			GameLib.Util.runGame<KuchibiGame>(
				"Fonts/PakenhamFree36White",
				0.75f
			);
		}
	}
}
