/*
 * Spawns each particle on the border of an axis-aligned box of size mSize centred on the spawn
 * position. It picks one of the active sides at random and sends the particle outward from it.
 * initParticle sets the start position, the movement end point and optional alpha, scale and
 * rotation changes for one particle. setActiveSides limits which sides initParticle may pick by
 * rewriting mSideIndexes and mSideCount, the state the two methods share.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.Particle {

	/// <summary>
	/// A particle spawner that spawns particles on a the borders of an invisible rectangle.
	/// These particles can also be animated to spawn with a random delay and animate their properties filter.
	/// </summary>
	public class BoxParticle2DSpawner : Particle2DSpawner {

		public enum Side {
			TOP = 1, RIGHT = 2, BOTTOM = 4, LEFT = 8
		}

		/// <summary>
		/// Only the first mSideCount entries are picked from; entries past that are ignored.
		/// </summary>
		private Side[] mSideIndexes;
		private int mSideCount;

		protected float mRandomRotationOffset = 0;
		protected float mRandomStartOffset = 0;

		protected float mParticleLifetime = 1;
		protected Vector2 mSize = Vector2.One;
		protected FloatParticleProperty mTargetRadius = new FloatParticleProperty(50, 0, 1);
		protected FloatParticleProperty mTargetAlpha = new FloatParticleProperty(1, 0, 1);
		protected FloatParticleProperty mTargetScale = new FloatParticleProperty(1, 0, 1);
		protected FloatParticleProperty mTargetRotation = new FloatParticleProperty(0, 0, 1);
	
		public BoxParticle2DSpawner(int countPerSpawning, Texture2D texture, Vector2 gravity, Particle2DContainer container, params Rectangle[] sourceRects)
		: base(countPerSpawning, texture, gravity, container, sourceRects) {
			mSideIndexes = new Side[] { Side.TOP, Side.RIGHT, Side.BOTTOM, Side.LEFT };
			mSideCount = 4;
		}

		protected override void initParticle(Particle2D particle, Vector2 pos) {
			particle.init(mParticleLifetime, mColor, mGravity);
			double rndTime = sRandom.NextDouble();
			Vector2 vecOffset = Vector2.Zero;
			double rndDir = 0;
			// One random draw, rndTime in [0,1), fixes both where along the side the particle
			// starts and which way it heads, so the two are linked.
			switch (mSideIndexes[sRandom.Next(mSideCount)]) {
				case Side.TOP:
					pos.Y -= (mSize.Y / 2 + (float)sRandom.NextDouble() * mRandomStartOffset);
					vecOffset.X = mSize.X / 2;
					// Angles are in radians with Y pointing down on screen. This quarter-turn
					// range is centred on 3π/2, which points straight up, outward from the top
					// side.
					rndDir = 5 * Math.PI / 4 + rndTime * Math.PI / 2;
					break;
				case Side.RIGHT:
					pos.X += (mSize.X / 2 + (float)sRandom.NextDouble() * mRandomStartOffset);
					vecOffset.Y = mSize.Y / 2;
					rndDir = 7 * Math.PI / 4 + rndTime * Math.PI / 2;
					break;
				case Side.BOTTOM:
					pos.Y += (mSize.Y / 2 + (float)sRandom.NextDouble() * mRandomStartOffset);
					vecOffset.X = -mSize.X / 2;
					rndDir = Math.PI / 4 + rndTime * Math.PI / 2;
					break;
				case Side.LEFT:
					pos.X -= (mSize.X / 2 + (float)sRandom.NextDouble() * mRandomStartOffset);
					vecOffset.Y = -mSize.Y / 2;
					rndDir = 3 * Math.PI / 4 + rndTime * Math.PI / 2;
					break;
			}
			// Slides the particle along the chosen side by between minus and plus half its length.
			// For TOP, rndTime 0 puts it at the left end heading up-left (5π/4), and rndTime near
			// 1 puts it near the right end heading up-right (7π/4), so particles fan out toward
			// the corners.
			pos += vecOffset * (float)(rndTime * 2 - 1);

			Vector2 vecSpeed = new Vector2((float)Math.Cos(rndDir), (float)Math.Sin(rndDir));
			vecSpeed *= mTargetRadius.mValue;
			// The end point is the start pushed mTargetRadius.mValue along the direction, so that
			// value is the travel distance.
			particle.initMove(pos.X, pos.Y, pos.X + vecSpeed.X, pos.Y + vecSpeed.Y, mTargetRadius.mDelay, mTargetRadius.mAnimFactor, (float)rndDir);
			// Alpha and scale start at 1, and rotation starts from a random angle below
			// mRandomRotationOffset. Each change is set up only when its target differs from the
			// neutral value.
			if (mTargetAlpha.mValue != 1)
				particle.initAlphaChange(1, mTargetAlpha.mValue, mTargetAlpha.mDelay, mTargetAlpha.mAnimFactor);
			if (mTargetScale.mValue != 1)
				particle.initScale(1, mTargetScale.mValue, mTargetScale.mDelay, mTargetScale.mAnimFactor);
			if (mTargetRotation.mValue != 0) {
				float startAngle = (float)(sRandom.NextDouble() * mRandomRotationOffset);
				particle.initRotation(startAngle, startAngle + mTargetRotation.mValue, mTargetRotation.mDelay, mTargetRotation.mAnimFactor);
			}
		}

		/// <summary>
		/// sDefines which of the four sides TOP/RIGHT/BOTTOM/LEFT are used for spawning the particles.
		/// </summary>
		public void setActiveSides(int sides) {
			// The bit values match the Side enum, so sides is a combination of those flags. For
			// example, 5 (TOP | BOTTOM) leaves TOP, BOTTOM with mSideCount 2, in top, right,
			// bottom, left order.
			mSideCount = 0;
			
			if ((sides & 1) > 0)
				mSideIndexes[mSideCount++] = Side.TOP;
			if ((sides & 2) > 0)
				mSideIndexes[mSideCount++] = Side.RIGHT;
			if ((sides & 4) > 0)
				mSideIndexes[mSideCount++] = Side.BOTTOM;
			if ((sides & 8) > 0)
				mSideIndexes[mSideCount++] = Side.LEFT;
			
		}
	}
}
