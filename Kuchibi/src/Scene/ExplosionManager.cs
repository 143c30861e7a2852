/*
 * Plays stone explosion effects: each stone pops with a sound, fade, scale and quarter turn, and
 * particle bursts and spark trails run alongside. The public explode methods enable and show the
 * component, then queue animations into mAnimations and particle sources into mParticleSources.
 * Update advances both, and once no animation is running it clears everything and switches itself
 * off. Call setBoard before any explode method, because addStoneAnimations asks mBoard whether a
 * stone may ignite. Draw renders only the buffered stones; the particles belong to the separate
 * particle component that the constructor registers.
 */
using System.Collections.Generic;

using GameLib;
using GameLib.Animation;
using GameLib.GamePad;
using GameLib.Particle;
using GameLib.Scene;

using Kuchibi.Stones;
using ExtraType = Kuchibi.Stones.Extra.ExtraType;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Kuchibi.Scene
{
	public class ExplosionManager : DrawableKuchibiGameComponent
	{
		public const float IGNITION_DURATION = 0.1f;
		public const float BOMB_EXPLOSION_DURATION = 0.3f;
		public const float IGNITION_STONE_EXPLOSION_DURATION = 0.2f;
		public const float FADE_DURATION = 0.2f;
		public const float STONE_SCALE_FACTOR = 1.3f;

		public static readonly Rectangle SMALL_PARTICLE_IMAGE_RECT_1 = new Rectangle(0, 0, 23, 23);
		public static readonly Rectangle SMALL_PARTICLE_IMAGE_RECT_2 = new Rectangle(23, 0, 23, 23);
		public static readonly Rectangle SMALL_PARTICLE_IMAGE_RECT_3 = new Rectangle(46, 0, 23, 23);

		public static readonly Rectangle SPEAR_PARTICLE_IMAGE_RECT_1 = new Rectangle(0, 23, 48, 5);
		public static readonly Rectangle SPEAR_PARTICLE_IMAGE_RECT_2 = new Rectangle(48, 23, 20, 5);

		public static readonly Rectangle STAR_PARTICLE_IMAGE_RECT_1 = new Rectangle(0, 28, 43, 43);
		public static readonly Rectangle STAR_PARTICLE_IMAGE_RECT_2 = new Rectangle(43, 28, 26, 26);
		public static readonly Rectangle STAR_PARTICLE_IMAGE_RECT_3 = new Rectangle(43, 54, 15, 15);
		public static readonly Rectangle STAR_PARTICLE_IMAGE_RECT_4 = new Rectangle(58, 54, 11, 11);

		public static readonly Rectangle TINY_SPARKLE_IMAGE_RECT = new Rectangle(69, 0, 9, 9);

		public static readonly Color SMALL_PARTICLE_SECONDARY_COLOR = Color.White;
		public static readonly Color[] SPEAR_PARTICLE_COLORS_STANDARD = new Color[] { Color.Yellow, Color.White };
		public static readonly Color[] SPEAR_PARTICLE_COLORS_GAME_OVER = new Color[] { Color.Gray, Color.White };


		public static readonly Color[] STAR_PARTICLE_COLORS = new Color[] {
			Color.Yellow,
			Color.Red,
			Color.Blue,
			Color.Cyan,
			Color.Magenta,
			Color.Green,
			Color.Orange
		};

		private List<BasicStone> mStonesBuffer;
		private Particle2DSourceList mParticleSources;
		private AnimationContainer mAnimations;


		private Texture2D mTexture;
		private SoundBank mSoundBank;

		private BoardBase mBoard;

		private Particle2DGameComponent mParticleManager;
		public Particle2DGameComponent ParticleManager { get { return mParticleManager; } }


		public ExplosionManager(KuchibiGame myGame) : base(myGame)
		{
			// Every spawner writes into this component's ParticleContainer through the manager, so
			// the component must exist before any spawner is built.
			mParticleManager = new Particle2DGameComponent(1130, mMyGame);
			mMyGame.registerStandardComponent(mParticleManager);

			mStonesBuffer = new List<BasicStone>();
			mParticleSources = new Particle2DSourceList();
			mAnimations = new AnimationContainer();

			mTexture = Game.Content.Load<Texture2D>("Images/particles");

			mSoundBank = mMyGame.SoundBank;

			DrawOrder = 1010;

			// The component starts off; the explode methods turn it on and Update turns it off
			// again.
			Enabled = false;
			Visible = false;
		}

		/// <summary>
		/// Clears the shared particle container, the stone buffer, the sources and the animations,
		/// but leaves Enabled and Visible alone. hide sets those as well.
		/// </summary>
		public void reset()
		{
			mParticleManager.ParticleContainer.reset();

			mStonesBuffer.Clear();
			mParticleSources.reset();
			mAnimations.clear();
		}

		public void hide()
		{
			Enabled = false;
			Visible = false;

			reset();
		}

		public void setBoard(BoardBase board)
		{
			mBoard = board;
		}

		public override void Update(GameTime gameTime)
		{
			float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

			mParticleSources.update(elapsedSeconds);
			mAnimations.update(elapsedSeconds);

			// The particle sources end with the last animation, so a source that outlives every
			// animation is cut short here.
			if (!mAnimations.isRunning())
			{
				mStonesBuffer.Clear();
				mAnimations.clear();

				mParticleSources.reset();
				Enabled = false;
				Visible = false;
			}
		}

		public override void Draw(GameTime gameTime)
		{
			// Immediate sort mode draws the stones in the order they were buffered.
			mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
			foreach (BasicStone stone in mStonesBuffer)
			{
				stone.draw(mSpriteBatch);
			}
			mSpriteBatch.End();
		}

		/// <summary>
		/// Pops a single stone after a delay based on its index. parentPos selects the particles:
		/// Vector2.UnitY gives none, Vector2.Zero gives a burst at the stone, and any other
		/// position sends a burst travelling from there to the stone.
		/// </summary>
		public void explodeStone(BasicStone stone, int delayIndex, Color color, Vector2 parentPos)
		{
			Enabled = true;
			Visible = true;

			float delay = 0f;
			// The stone at index 0 or 1 has no wait; index 3 waits 0.05 + 2 × 0.1 = 0.25 s. The
			// stone pops BOMB_EXPLOSION_DURATION later, when the travelling particles arrive.
			if (delayIndex > 1)
			{
				delay = .05f + (delayIndex - 1) * IGNITION_DURATION;
			}
			addStoneAnimations(stone, delay + BOMB_EXPLOSION_DURATION, null, BoardBase.IgnitionReason.EXTRA);

			// level completed bombs don't have parentPos and thus are just associated with a MyParticleSource without MoveAnimation2D
			// UnitY as parentPos indicates that no particles should be shown
			if (parentPos != Vector2.UnitY)
			{
				if (parentPos != Vector2.Zero)
				{
					// The particle count comes from the travel distance, e.g. 150 px / 15 gives 10
					// particles per spawning.
					float moveDistance = (parentPos - stone.Pos).Length();
					MyParticleSource bombStoneParticleSource = new MyParticleSource(parentPos, delay, delay + BOMB_EXPLOSION_DURATION, mParticleSources, new SmallParticleSpawner((int)(moveDistance / 15), color, 150, this));

					MoveAnimation2D bombStoneMoveAnimation = new MoveAnimation2D();
					bombStoneMoveAnimation.init(bombStoneParticleSource);
					// The burst holds at parentPos for the delay, then moves to the stone in 0.3
					// s, ending when the source's lifetime ends.
					bombStoneMoveAnimation.addPositions(delay, 1f, MoveAnimation2D.NO_MOVE);
					bombStoneMoveAnimation.addPositions(BOMB_EXPLOSION_DURATION, 1f, stone.Pos);
					bombStoneMoveAnimation.start();
					mAnimations.add(bombStoneMoveAnimation);
				}
				else
				{
					new MyParticleSource(stone.Pos, delay, delay + BOMB_EXPLOSION_DURATION, mParticleSources, new SmallParticleSpawner(5, color, 150, this));
				}
			}

			// This only does something when the stone carries a bomb extra.
			addBombSparks(stone, delay);
		}

		/// <summary>
		/// Sends a spark trail from the ignition stone along the chain, popping each stone in turn.
		/// The ignition stone pops at delay + 0.05. List entry i pops at delay + 0.05 + (i + 1) ×
		/// 0.1, so with a delay of 0, i = 0 pops at 0.15 and i = 2 at 0.35. Basic stones in the
		/// list add no path point and do not pop.
		/// </summary>
		public void explodeConnectedStones(BasicStone ignitionStone, List<BasicStone> stones, bool reverse, bool skipLast, int delayIndex, Color color, List<Pair<BasicStone, ExtraType>> stonesToRecreateAfterIgnition, BoardBase.IgnitionReason ignitionReason)
		{
			Enabled = true;
			Visible = true;

			float delay = 0f;
			if (delayIndex > 1)
			{
				delay = .05f + (delayIndex - 1) * IGNITION_DURATION;
			}

			// delay and moveAnimationDelay should be equal (it looks much better) but it's not important
			float moveAnimationDelay = delay + .05f;

			addStoneAnimations(ignitionStone, moveAnimationDelay, stonesToRecreateAfterIgnition, ignitionReason);

			// Only a forward chain bursts at the ignition stone at time 0: bomb sparks if it is a
			// bomb, otherwise small stars.
			if (!reverse)
			{
				if (!addBombSparks(ignitionStone, 0))
				{
					new MyParticleSource(ignitionStone.Pos, 0, IGNITION_STONE_EXPLOSION_DURATION, mParticleSources, new SmallStarParticleSpawner(this));
				}
			}

			// The source is created with lifetime -1 and is taken out by the move animation's
			// EndDelegate below.
			MyParticleSource particleSource = new MyParticleSource(ignitionStone.Pos, 0, -1f, mParticleSources, new SmallParticleSpawner(8, color, 200, this));
			SpearParticleSpawner spearParticleSpawner = new SpearParticleSpawner(SPEAR_PARTICLE_COLORS_STANDARD, this);
			spearParticleSpawner.setSmall();
			particleSource.addSpawner(spearParticleSpawner);

			MoveAnimation2D moveAnimation = new MoveAnimation2D();
			moveAnimation.init(particleSource);

			// Each call returns the direction it ended with, and the next stone takes it, so the
			// trail's turns join up.
			BoardBase.Dir prevDir = ignitionStone.addSparksAnimationPositions(moveAnimation, BoardBase.Dir.NONE, reverse);

			if (stones.Count > 0)
			{
				int stonesCount = stones.Count;
				for (int i = 0; i < stonesCount; ++i)
				{
					BasicStone stone = stones[i];
					if (!stone.IsBasic)
					{
						// This check sits inside the non-basic branch; a basic last entry is
						// skipped anyway.
						if (skipLast && i == stonesCount - 1)
						{
							continue;
						}

						prevDir = stone.addSparksAnimationPositions(moveAnimation, prevDir, reverse);

						moveAnimationDelay = delay + .05f + (i + 1) * IGNITION_DURATION;

						addStoneAnimations(stone, moveAnimationDelay, stonesToRecreateAfterIgnition, ignitionReason);

						addBombSparks(stone, moveAnimationDelay);
					}
				}
			}

			moveAnimation.EndDelegate = delegate(float totalProgress)
			{
				// using the SpearParticleSpawner's end to remove mParticleSource does not work
				// (it wouldn't be removed immediately after the spear end which could lead to another move animation delay)
				mParticleSources.remove(particleSource);
			};
			moveAnimation.start();
			mAnimations.add(moveAnimation);
		}

		/// <summary>
		/// Runs a spiral over the 9×9 board, moving inwards ring by ring. Each stone gets the next
		/// delay index, and one particle source follows each straight leg. The outer ring has 9
		/// stones along y = 0, 8 along x = 8, 8 back along y = 8 and 7 up x = 0, for 32 in total.
		/// Returns the delay of the last stone plus 0.6 s.
		/// </summary>
		public float explodeAllStonesAfterGameEnd(BasicStone[,] stones, bool gameOver)
		{
			Enabled = true;
			Visible = true;

			// create particle source right at board origin that follows a MoveAnimation2D along the explosion path
			MyParticleSource particleSource = new MyParticleSource(BasicStone.getStoneSpritePos(0, 0), 0, -1f, mParticleSources, new SmallParticleSpawner(8, Color.Yellow, 200, this));

			MoveAnimation2D moveAnimation = new MoveAnimation2D();
			moveAnimation.init(particleSource);

			int delay = 0;

			int x = 0;
			int y = 0;
			int path = 8;

			float animationDelay = 0f;

			// create spiral path
			// delay is calculated for every stone respectively and not in a general way outside
			// since the timing fits better with the explosionstone animation

			for (; path >= x; x++)
			{
				int stonesCount = 0;

				while (x <= path)
				{
					animationDelay = explodeStoneAfterGameEnd(stones[x++, y], delay++, gameOver);
					stonesCount++;
				}
				// This undoes the post-increment overshoot, so the corner is the last stone that
				// exploded.
				x--;
				// A leg takes 0.06 s per stone, so the first 9-stone leg takes 0.54 s.
				moveAnimation.addPositions(.06f * stonesCount, 1f, BasicStone.getStoneSpritePos(x, y));
				y++;

				stonesCount = 0;
				while (y <= path)
				{
					animationDelay = explodeStoneAfterGameEnd(stones[x, y++], delay++, gameOver);
					stonesCount++;
				}
				y--;
				moveAnimation.addPositions(.06f * stonesCount, 1f, BasicStone.getStoneSpritePos(x, y));
				x--;

				stonesCount = 0;
				while (x >= (8 - path))
				{
					animationDelay = explodeStoneAfterGameEnd(stones[x--, y], delay++, gameOver);
					stonesCount++;
				}
				x++;
				moveAnimation.addPositions(.06f * stonesCount, 1f, BasicStone.getStoneSpritePos(x, y));
				y--;
				// path shrinks before the upward leg, so that leg stops at row 8 − 7 = 1 and does
				// not return to row 0, which is already done.
				path--;

				stonesCount = 0;
				while (y >= (8 - path))
				{
					animationDelay = explodeStoneAfterGameEnd(stones[x, y--], delay++, gameOver);
					stonesCount++;
				}
				y++;
				moveAnimation.addPositions(.06f * stonesCount, 1f, BasicStone.getStoneSpritePos(x, y));
			}

			moveAnimation.EndDelegate = delegate(float totalProgress)
			{
				mParticleSources.remove(particleSource);
			};
			moveAnimation.start();
			mAnimations.add(moveAnimation);

			RumbleManager.rumble(mMyGame.GameInitComponent.PlayerIndex, 0, 1, .5f);

			// animationDelay comes from the last call, even when that cell was null.
			return animationDelay + .6f;
		}

		/// <summary>
		/// Pops one stone in the end-of-game sweep and returns its delay. The delay is (0.05 + (i −
		/// 1) × 0.1) × 0.6 for i &gt; 0; i = 1 gives 0.03 and i = 10 gives 0.57. A null cell spawns
		/// nothing but still returns its delay.
		/// </summary>
		private float explodeStoneAfterGameEnd(BasicStone stone, int delayIndex, bool gameOver)
		{
			Color[] colors = gameOver ? SPEAR_PARTICLE_COLORS_GAME_OVER : SPEAR_PARTICLE_COLORS_STANDARD;

			float delay = 0f;
			if (delayIndex > 0)
			{
				delay = (.05f + (delayIndex - 1) * IGNITION_DURATION) * .6f;
			}
			if (stone != null)
			{
				// On game over, skull stones do not pop; they only get a gray and white star
				// burst.
				if (gameOver && stone.Extra is SkullExtra)
				{
					new MyParticleSource(stone.Pos, delay, delay + BOMB_EXPLOSION_DURATION, mParticleSources, new StarParticleSpawner(SPEAR_PARTICLE_COLORS_GAME_OVER, this));
				}
				else
				{
					addStoneAnimations(stone, delay + BOMB_EXPLOSION_DURATION, null, BoardBase.IgnitionReason.EXTRA);

					new MyParticleSource(stone.Pos, delay, delay + BOMB_EXPLOSION_DURATION, mParticleSources, new SpearParticleSpawner(colors, this));

					if (!gameOver)
					{
						// These are the four corners (0,0), (0,8), (8,0), (8,8) and the centre
						// (4,4).
						if (stone.Coords.X == 0 && (stone.Coords.Y == 0 || stone.Coords.Y == 8) || stone.Coords.X == 8 && (stone.Coords.Y == 0 || stone.Coords.Y == 8) || stone.Coords.X == 4 && stone.Coords.Y == 4)
						{
							new MyParticleSource(stone.Pos, delay, delay + BOMB_EXPLOSION_DURATION, mParticleSources, new StarParticleSpawner(STAR_PARTICLE_COLORS, this));
						}
					}
				}
			}

			return delay;
		}

		/// <summary>
		/// If the board refuses ignition, only the "Skull No Pop" cue plays, at the delay. A stone
		/// found as the Left of any recreate pair gets nothing at all. Any other stone is buffered
		/// for Draw and gets, all timed from the delay, a pop cue, a fade-out over 0.2 s, a scale
		/// to 1.3 and a quarter turn.
		/// </summary>
		private void addStoneAnimations(BasicStone stone, float delay, List<Pair<BasicStone, ExtraType>> stonesToRecreateAfterIgnition, BoardBase.IgnitionReason ignitionReason)
		{
			if (!mBoard.canIgniteStone(stone, ignitionReason, delay))
			{
				mAnimations.add(new TimerAnimation(delay, delegate(float totalProgress) { mSoundBank.PlayCue("Skull No Pop"); }));
				return;
			}

			if (stonesToRecreateAfterIgnition != null)
			{
				foreach (Pair<BasicStone, ExtraType> oldToNewStonePair in stonesToRecreateAfterIgnition)
				{
					// This compares references, so only the very same stone object matches.
					if (oldToNewStonePair.Left == stone)
					{
						// return if stone is currently extra stone that will be replaced anyway
						return;
					}
				}
			}

			// The stone stays in the buffer, and so keeps being drawn, until Update clears it
			// after every animation has finished.
			mStonesBuffer.Add(stone);
			MultiSprite stoneSprite = stone.Sprite;

			mAnimations.add(new TimerAnimation(delay, delegate(float totalProgress) { mSoundBank.PlayCue("Stone Pop"); }));

			GameLib.Animation.Predef.AlphaFadeOut fade = new GameLib.Animation.Predef.AlphaFadeOut(stoneSprite, FADE_DURATION, delay);
			fade.start();
			mAnimations.add(fade);

			UniformScaleAnimation scale = new UniformScaleAnimation();
			scale.init(stoneSprite, 1);
			scale.addScales(delay, 1, float.PositiveInfinity);
			scale.addScales(FADE_DURATION, 1, STONE_SCALE_FACTOR);
			scale.start();
			mAnimations.add(scale);

			RotateAnimation2D ra = new RotateAnimation2D();
			ra.init(stoneSprite, 0);
			// The first step turns by 0 and only holds the rotation until delay + 0.05. The second
			// turns by π/2 radians over 0.15 s.
			ra.addRotateBy(delay + 0.05f, 1, 0);
			ra.addRotateBy(0.15f, 1, 1.5707964f);
			ra.start();
			mAnimations.add(ra);
		}

		/// <summary>
		/// For a bomb stone, starts spear and star bursts at the delay and queues the bomb cue,
		/// rumble and ripple warp for that moment. Returns whether the stone was a bomb, and
		/// explodeConnectedStones falls back to small stars when it was not.
		/// </summary>
		private bool addBombSparks(BasicStone stone, float delay)
		{
			if (Extra.isBombExtra(stone.Extra))
			{
				new MyParticleSource(stone.Pos, delay, delay + BOMB_EXPLOSION_DURATION, mParticleSources, new SpearParticleSpawner(SPEAR_PARTICLE_COLORS_STANDARD, this));

				new MyParticleSource(stone.Pos, delay, delay + BOMB_EXPLOSION_DURATION, mParticleSources, new StarParticleSpawner(STAR_PARTICLE_COLORS, this));

				mAnimations.add(new TimerAnimation(delay, delegate(float totalProgress)
				{
					mSoundBank.PlayCue("Bomb");
					RumbleManager.rumble(mMyGame.GameInitComponent.PlayerIndex, .7f, 1, BOMB_EXPLOSION_DURATION);
					mMyGame.WarpEffect.addRippleWarp(stone.Pos, IGNITION_DURATION, 1.2f, 3, 2, 1, .5f);
				}));

				return true;
			}
			return false;
		}

		/// <summary>
		/// Two star bursts start at once, one gray and white and one multicoloured. Unlike the
		/// explode methods, this leaves Enabled and Visible unchanged and adds no animation.
		/// </summary>
		public void showScrambleGameOverSparksAtPos(Vector2 pos)
		{
			new MyParticleSource(pos, 0, BOMB_EXPLOSION_DURATION, mParticleSources, new StarParticleSpawner(SPEAR_PARTICLE_COLORS_GAME_OVER, this));

			new MyParticleSource(pos, 0, BOMB_EXPLOSION_DURATION, mParticleSources, new StarParticleSpawner(STAR_PARTICLE_COLORS, this));
		}

		/// <summary>
		/// The constructor registers the source in the given list and sets its start delay, so
		/// callers can create it with new and drop the reference.
		/// </summary>
		private class MyParticleSource : Particle2DSource
		{
			public MyParticleSource(Vector2 pos, float delay, float lifetime, Particle2DSourceList sourcesList, Particle2DSpawner spawner)
				: base(pos, lifetime, -1, sourcesList, spawner)
			{

				StartDelay = delay;

				sourcesList.add(this);
			}
		}

		/// <summary>
		/// Each spawning sends out 15 spear particles to a radius of 300. Their scale shrinks after
		/// 0.25 s and their alpha fades after 0.5 s; setSmall cuts the lifetime, radius and count.
		/// </summary>
		private class SpearParticleSpawner : PointParticle2DSpawner
		{
			private int mColorIndex;
			private Color[] mColors;

			public SpearParticleSpawner(Color[] colors, ExplosionManager manager)
				: base(/* countPerSpawning = */ 15,
					manager.mTexture,
					/* spawnRefPos = */ Vector2.Zero,
					manager.mParticleManager.ParticleContainer,

					SPEAR_PARTICLE_IMAGE_RECT_1,
					SPEAR_PARTICLE_IMAGE_RECT_2)
			{

				mColors = colors;

				mParticleLifetime = .5f;

				mTargetRadius.mValue = 300;

				mTargetAlpha.mValue = 0;
				mTargetAlpha.mDelay = .5f;

				mTargetScale.mValue = 0;
				mTargetScale.mDelay = .25f;
			}

			protected override void initParticle(Particle2D particle, Vector2 pos)
			{
				// Integer division changes the colour every two particles: indices 0 and 1 get
				// colors[0], 2 and 3 get colors[1], 4 and 5 get colors[0] again. Only the first
				// two entries are ever used.
				mColor = mColors[(mColorIndex++ / 2) % 2];

				base.initParticle(particle, pos);
				// The sprite's rotation matches its direction of travel, so each spear points
				// outward.
				particle.Rotation = particle.MoveAngle;
			}

			public void setSmall()
			{
				mParticleLifetime = .25f;
				mTargetRadius.mValue = 120;
				mCountPerSpawning = 5;
			}
		}

		/// <summary>
		/// Shared setup for star bursts: particles fade and shrink after 0.5 s and turn two full
		/// turns. Colours go through the whole array in order.
		/// </summary>
		private abstract class StarParticleSpawnerBase : PointParticle2DSpawner
		{
			private int mColorIndex;
			private Color[] mColors;

			public StarParticleSpawnerBase(int countPerSpawning, Color[] colors, ExplosionManager manager, params Rectangle[] sourceRects)
				: base(countPerSpawning,
					manager.mTexture,
					Vector2.Zero,
					manager.mParticleManager.ParticleContainer,
					sourceRects)
			{

				mColors = colors;

				mTargetAlpha.mValue = 0;
				mTargetAlpha.mDelay = .5f;

				mTargetScale.mValue = 0;
				mTargetScale.mDelay = .5f;

				mTargetRotation.mValue = MathHelper.TwoPi * 2;
			}

			protected override void initParticle(Particle2D particle, Vector2 pos)
			{
				// With the seven colours, the eighth particle starts again at Yellow.
				mColor = mColors[mColorIndex++ % mColors.Length];

				base.initParticle(particle, pos);
			}
		}

		/// <summary>
		/// The large burst: 5 particles per spawning from all four star images, a 1.2 s lifetime
		/// and a radius of 600.
		/// </summary>
		private class StarParticleSpawner : StarParticleSpawnerBase
		{
			public StarParticleSpawner(Color[] colors, ExplosionManager manager)
				: base(5,
					colors,
					manager,
					STAR_PARTICLE_IMAGE_RECT_1,
					STAR_PARTICLE_IMAGE_RECT_2,
					STAR_PARTICLE_IMAGE_RECT_3,
					STAR_PARTICLE_IMAGE_RECT_4)
			{

				mParticleLifetime = 1.2f;

				mTargetRadius.mValue = 600;
			}
		}

		/// <summary>
		/// The small burst uses only the two smallest star images, with 3 particles, a 0.5 s
		/// lifetime and a radius of 190.
		/// </summary>
		private class SmallStarParticleSpawner : StarParticleSpawnerBase
		{
			public SmallStarParticleSpawner(ExplosionManager manager)
				: base(3,
					STAR_PARTICLE_COLORS,
					manager,
					STAR_PARTICLE_IMAGE_RECT_3,
					STAR_PARTICLE_IMAGE_RECT_4)
			{

				mParticleLifetime = .5f;

				mTargetRadius.mValue = 190;
			}
		}

		/// <summary>
		/// Alternates between the given colour and white. It starts with white, because mUseColor1
		/// starts false. The moveDistance argument sets the target radius.
		/// </summary>
		private class SmallParticleSpawner : PointParticle2DSpawner
		{
			private Color mColor1;
			private Color mColor2 = SMALL_PARTICLE_SECONDARY_COLOR;
			private bool mUseColor1;

			public SmallParticleSpawner(int countPerSpawning, Color color, float moveDistance, ExplosionManager manager)
				: base(countPerSpawning,
					manager.mTexture,
					Vector2.Zero,
					manager.mParticleManager.ParticleContainer,
					SMALL_PARTICLE_IMAGE_RECT_1,
					SMALL_PARTICLE_IMAGE_RECT_2,
					SMALL_PARTICLE_IMAGE_RECT_3)
			{

				mParticleLifetime = .8f;

				mColor1 = color;

				mTargetRadius.mValue = moveDistance;

				mTargetAlpha.mValue = 0;
				mTargetAlpha.mDelay = .5f;

				mTargetScale.mValue = 0;

				mTargetRotation.mValue = MathHelper.TwoPi * 2;
			}

			protected override void initParticle(Particle2D particle, Vector2 pos)
			{
				if (mUseColor1)
				{
					mColor = mColor1;
				}
				else
				{
					mColor = mColor2;
				}
				mUseColor1 = !mUseColor1;

				base.initParticle(particle, pos);
			}
		}
	}
}
