using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using GameLib;
using GameLib.Animation;
using GameLib.Scene;
using GameLib.Particle;
using Kuchibi.Stones;
using Kuchibi.Scene;

namespace Kuchibi
{
	public class Cursor : MoveAnimationTarget2D
	{
		//--------------------------------------------------------------------------
		private static readonly Rectangle[] CURSOR_SOURCE_RECTS = {
			new Rectangle(0,   0, 74, 74), 
			new Rectangle(74,  0, 74, 74), 
			new Rectangle(148, 0, 74, 74), 

			new Rectangle(0,   74, 74, 74), 
			new Rectangle(74,  74, 74, 74), 
			new Rectangle(148, 74, 74, 74), 

			new Rectangle(0,   148, 74, 74), 
			new Rectangle(74,  148, 74, 74), 
			new Rectangle(148, 148, 74, 74), 

			new Rectangle(0, 222, 74, 74)
		};

		//must be in the same order as CURSOR_SOURCE_RECTS!!
		//do NOT edit this order without changing the array above!!
		private static readonly Color[] CURSOR_COLORS = {
			new Color(255, 0, 0), 
			new Color(0, 255, 0), 
			new Color(255, 128, 0), 

			new Color(255, 0, 128),
			new Color(128, 255, 0), 
			new Color(255, 64, 0), 

			new Color(0, 255, 255), 
			new Color(255, 0, 64), 
			new Color(0, 128, 255), 

			new Color(0, 0, 0)
		};

		private const string CURSOR_LAYER = "cursor";
		private const int CURSOR_SIZE = 74;
		private const float CURSOR_MOVE_TIME = 0.1f;

		//--------------------------------------------------------------------------
		private MultiSprite mCursor;
		private MoveAnimation2D mCursorAnimation;

		//--------------------------------------------------------------------------
		/// <summary>
		/// the particle source that spawns the sparkles for this cursor
		/// </summary>
		private Particle2DSource mSparkleSource;

		/// <summary>
		/// the particle spawner that drives the sparkle source
		/// </summary>
		private SparkleSpawner mSparkleSpawner;

		/// <summary>
		/// set this to false if the sparkling has to stop
		/// </summary>
		private bool mSparklesActive;

		//--------------------------------------------------------------------------
		/// <summary>
		/// the particle source that spawns the sparkles for this cursor whenever a joker is selected
		/// </summary>
		private Particle2DSource mJokerSparkleSource;

		/// <summary>
		/// the particle spawner that drives the sparkle source for joker selections
		/// </summary>
		private SparkleSpawner mJokerSparkleSpawner;

		/// <summary>
		/// if this is >0, then the joker sparkles will be activated and then decreased until it is 0
		/// </summary>
		private int mJokerSparklesActiveCounter;


		//--------------------------------------------------------------------------
		public Vector2 Pos
		{
			get
			{
				return mCursor.Pos;
			}
			set
			{
				setPos(value.X, value.Y);
			}
		}


		//--------------------------------------------------------------------------
		public Cursor(KuchibiGame myGame, AnimationEndDelegate cursorAnimationEndDelegate)
		{
			//init the game objects
			mCursor = new MultiSprite();

			Texture2D text = myGame.Content.Load<Texture2D>("Images/cursors");
			mCursor.addLayer(CURSOR_LAYER, text, CURSOR_SOURCE_RECTS);

			mCursorAnimation = new MoveAnimation2D();
			mCursorAnimation.EndDelegate = delegate(float totalProgress)
			{
				mSparklesActive = false;
				cursorAnimationEndDelegate(totalProgress);
			};

			//load the image used for the sparkles
			text = myGame.Content.Load<Texture2D>("Images/particles");

			//create the particle spawn source
			mSparkleSpawner = new SparkleSpawner(2, 20, 10, text, myGame.ExplosionManager.ParticleManager.ParticleContainer);
			mSparkleSource = new Particle2DSource(Vector2.Zero, -1, -1, null, mSparkleSpawner);

			//create the joker sparkles
			mJokerSparkleSpawner = new SparkleSpawner(10, 40, 20, text, myGame.ExplosionManager.ParticleManager.ParticleContainer);
			mJokerSparkleSource = new Particle2DSource(Vector2.Zero, -1, -1, null, mJokerSparkleSpawner);
		}


		//--------------------------------------------------------------------------
		public void draw(SpriteBatch spriteBatch)
		{
			mCursor.draw(spriteBatch);
		}


		//--------------------------------------------------------------------------
		public void update(float elapsedSeconds)
		{
			mCursorAnimation.update(elapsedSeconds);

			//spawn the joker sparkles
			if(mJokerSparklesActiveCounter > 0)
			{
				mJokerSparkleSource.Pos = mCursor.Pos;
				mJokerSparkleSource.update(elapsedSeconds);

				mJokerSparklesActiveCounter--;
			}

			//spawn the normal sparkles
			if(mSparklesActive)
			{
				mSparkleSource.update(elapsedSeconds);
			}
		}


		//--------------------------------------------------------------------------
		public void setPos(float x, float y)
		{
			mCursor.setPos(x, y);
			mSparkleSource.setPos(x, y);
		}


		//--------------------------------------------------------------------------
		public void setCurrentFrame(int frameIndex, bool colorBlindMode)
		{
			if(colorBlindMode)
			{
				//use the super cursor that can be seen on all stones
				frameIndex = 9;
			}

			mCursor.getLayer(CURSOR_LAYER).CurrentFrame = frameIndex;

			//make sure the particle source uses the correct color as well
			mSparkleSpawner.mCursorColorIndex = frameIndex;

			//make sure the particle source uses the correct color as well
			mJokerSparkleSpawner.mCursorColorIndex = frameIndex;
		}


		//--------------------------------------------------------------------------
		public void move(Vector2 pos)
		{
			mCursorAnimation.move(this, CURSOR_MOVE_TIME, 1, pos);
			mSparklesActive = true;

			//define the side(s) from which the sparkles will spritzen out

			Vector2 curPos = mCursor.Pos;
			int sides = 0;

			if(pos.X > curPos.X)
			{
				sides |= 8;
			}
			if(pos.X < curPos.X)
			{
				sides |= 2;
			}
			if(pos.Y > curPos.Y)
			{
				sides |= 1;
			}
			if(pos.Y < curPos.Y)
			{
				sides |= 4;
			}

			mSparkleSpawner.setActiveSides(sides);
		}


		//--------------------------------------------------------------------------
		public void showJokerSelectionSparkles()
		{
			mJokerSparklesActiveCounter = 5;
		}


		//--------------------------------------------------------------------------
		// INNER CLASSES
		//--------------------------------------------------------------------------

		//--------------------------------------------------------------------------
		private class SparkleSpawner : BoxParticle2DSpawner
		{
			//--------------------------------------------------------------------------
			private int mColorUsageIndex;
			public int mCursorColorIndex;


			//--------------------------------------------------------------------------
			public SparkleSpawner(int countPerSpawning, float targetRadius, float randomStartOffset, Texture2D texture, 
									Particle2DContainer particleManager) 
				:	
				base(countPerSpawning, texture, Vector2.Zero, particleManager, 
					new Rectangle[]{ExplosionManager.TINY_SPARKLE_IMAGE_RECT})
			{
				mParticleLifetime = 0.5f;
				mTargetRadius.mValue = targetRadius;
				mTargetAlpha.mValue = 0;
				mTargetAlpha.mDelay = 0.5f;
				mTargetScale.mValue = 0;
				mTargetScale.mDelay = 0.5f;
				mRandomStartOffset = randomStartOffset;
				mRandomRotationOffset = (float)Math.PI / 2.0f;
				mSize = new Vector2(60, 60);
			}


			//--------------------------------------------------------------------------
			protected override void initParticle(Particle2D particle, Vector2 pos)
			{
				//every 3rd time, set a new color for this particle
				if(mColorUsageIndex % 3 == 0)
				{
					mColor = CURSOR_COLORS[mCursorColorIndex];
				}
				else
				{
					mColor = Color.White;
				}

				mColorUsageIndex++;

				mTargetRotation.mValue = (float)Math.PI / 4 +
										(float)Math.PI / 4 * (float)sRandom.NextDouble();

				base.initParticle(particle, pos);
			}
		}
	}
}
