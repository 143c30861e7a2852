/*
 * Wraps a Particle2DContainer as a drawable component: it advances the container by the elapsed
 * seconds on each update and draws it with the game's shared SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.Particle
{
	public class Particle2DGameComponent : DrawableGameComponent
	{
		private SpriteBatch mSpriteBatch;
		private Particle2DContainer mParticleContainer;

		public Particle2DContainer ParticleContainer
		{
			get { return mParticleContainer; }
		}

		public Particle2DGameComponent(int drawOrder, GameBase myGame):base(myGame)
		{
			mParticleContainer = new Particle2DContainer(myGame);
			mSpriteBatch = myGame.SpriteBatch;
			DrawOrder = drawOrder;
		}

		public override void Update(GameTime gameTime)
		{
			// Elapsed time is converted to float seconds; for example, a 60 Hz frame gives about
			// 0.0167.
			mParticleContainer.update((float)gameTime.ElapsedGameTime.TotalSeconds);
		}

		public override void Draw(GameTime gameTime)
		{
			// The batch is not begun at all when there is nothing to draw; SaveState restores
			// device state after End.
			if (mParticleContainer.hasActiveParticles())
			{
				mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
				mParticleContainer.draw(mSpriteBatch);
				mSpriteBatch.End();
			}
		}
	}
}
