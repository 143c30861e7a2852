/*
 * A UI element that takes up paddingX by paddingY in its bounds but does nothing when positioned
 * or drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using GameLib.Scene;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.UI
{
	public class PaddingElem:AtomicElem
	{
		public PaddingElem(float paddingX, float paddingY) :
			base(Color.White)
		{
			mBounds = new Vector2(paddingX, paddingY);
		}

		protected override void calculatePos()
		{
		}

		public override void draw(SpriteBatch spriteBatch)
		{
		}
	}
}
