/*
 * Spawns 2D particles along a line segment and sends each one outward in a direction picked from
 * an angle range, optionally fading, scaling and rotating it on the way.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace GameLib.Particle
{
    public class LineParticle2DSpawner : Particle2DSpawner
    {
        protected float mStartAngle;
        //[optional] Parameter
        protected float mParticleLifetime = 1;
        protected float mAngle = MathHelper.TwoPi;
        protected Vector2 mLine = Vector2.Zero;
        protected FloatParticleProperty mTargetRadius = new FloatParticleProperty(50, 0, 1);
        protected FloatParticleProperty mTargetAlpha = new FloatParticleProperty(1, 0, 1);
        protected FloatParticleProperty mTargetScale = new FloatParticleProperty(1, 0, 1);
        protected FloatParticleProperty mTargetRotation = new FloatParticleProperty(0, 0, 1);

        public LineParticle2DSpawner(int countPerSpawning, Texture2D texture, Vector2 gravity, Particle2DContainer container, params Rectangle[] sourceRects)
            : base(countPerSpawning, texture, gravity, container, sourceRects) { }

        protected override void initParticle(Particle2D particle, Vector2 pos)
        {
            particle.init(mParticleLifetime, mColor, mGravity);
            // One random value in [0,1) sets both the spawn offset and the direction, so where a
            // particle starts on the line decides where it flies. Example: 0.25 gives an offset of
            // -0.5 × mLine and, with mStartAngle 0 and mAngle 2π, an angle of π/2, which points
            // along +Y.
            double countFactor = sRandom.NextDouble();
            pos += mLine * (float)(countFactor * 2 - 1);
            double angle = mStartAngle + countFactor * mAngle;
            Vector2 target = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            target *= mTargetRadius.mValue;
            particle.initMove(pos.X, pos.Y, pos.X + target.X, pos.Y + target.Y, mTargetRadius.mDelay, mTargetRadius.mAnimFactor, (float)angle);

            // Changes are animated from alpha 1, scale 1 and rotation 0, so each is set up only
            // when its target differs from that start value.
            if (mTargetAlpha.mValue != 1)
            {
                particle.initAlphaChange(1, mTargetAlpha.mValue, mTargetAlpha.mDelay, mTargetAlpha.mAnimFactor);
            }
            if (mTargetScale.mValue != 1)
            {
                particle.initScale(1, mTargetScale.mValue, mTargetScale.mDelay, mTargetScale.mAnimFactor);
            }
            if (mTargetRotation.mValue != 0)
            {
                particle.initRotation(0, mTargetRotation.mValue, mTargetRotation.mDelay, mTargetRotation.mAnimFactor);
            }
        }
    }
}
