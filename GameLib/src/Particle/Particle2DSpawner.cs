/*
 * Spawns batches of 2D particles from a shared container and sets up their motion.
 * spawnNewParticles asks the container for up to the configured count of particles and skips any
 * null result. It gives each particle the texture with the next source rectangle in round-robin
 * order, then passes it to the subclass's initParticle. PointParticle2DSpawner sends each particle
 * outward from the spawn point in a random direction within an angle range. It adds alpha, scale
 * and rotation animations only when their targets differ from the neutral values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.Particle
{
    public abstract class Particle2DSpawner
    {

        protected Vector2 mGravity;
        protected int mCountPerSpawning;
        protected Texture2D mTexture;
        protected Rectangle[] mSourceRects;
        protected int mNextSourceIndex;
        protected Particle2DContainer mContainer;
        protected Color mColor = Color.White;
        public Color Color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        /// <summary>
        /// Static, so all spawners draw from one shared random sequence.
        /// </summary>
        protected static System.Random sRandom = new System.Random();

        /// <summary>
        /// A target value for one particle animation together with its delay and animation factor,
        /// passed unchanged to the particle's init methods.
        /// </summary>
        protected struct FloatParticleProperty
        {
            public float mValue;
            public float mDelay;
            public float mAnimFactor;

            public FloatParticleProperty(float value, float delay, float animFactor)
            {
                mValue = value;
                mDelay = delay;
                mAnimFactor = animFactor;
            }
        }

        protected Particle2DSpawner(int countPerSpawning, Texture2D texture, Vector2 gravity, Particle2DContainer container,
                                    params Rectangle[] sourceRects)
        {
            mCountPerSpawning = countPerSpawning;
            mContainer = container;
            mTexture = texture;
            mSourceRects = sourceRects;
            mGravity = gravity;
        }

        protected abstract void initParticle(Particle2D particle, Vector2 pos);

        public virtual void spawnNewParticles(Vector2 pos)
        {
            for (int i = 0; i < mCountPerSpawning; i++)
            {
                Particle2D p = mContainer.activateParticle();
                // A null means no particle was available; it is skipped and the loop still tries
                // the remaining count.
                if (p != null)
                {
                    if (mSourceRects != null && mSourceRects.Length > 0)
                    {
                        p.setTexture(mTexture, mSourceRects[mNextSourceIndex++]);
                        // Wraps the index, so three rectangles give 0, 1, 2, 0, and so on. The
                        // index is a field, so the sequence carries on across calls.
                        if (mNextSourceIndex >= mSourceRects.Length)
                            mNextSourceIndex = 0;
                    }
                    else
                    {
                        p.setTexture(mTexture, null);
                    }
                    initParticle(p, pos);
                }
            }
        }
    }

    public class PointParticle2DSpawner : Particle2DSpawner
    {

        protected float mParticleLifetime = 1;
        protected float mStartAngle = 0;
        protected float mAngle = MathHelper.TwoPi;
        protected FloatParticleProperty mTargetRadius = new FloatParticleProperty(50, 0, 1);
        protected FloatParticleProperty mTargetAlpha = new FloatParticleProperty(1, 0, 1);
        protected FloatParticleProperty mTargetScale = new FloatParticleProperty(1, 0, 1);
        protected FloatParticleProperty mTargetRotation = new FloatParticleProperty(0, 0, 1);
        protected float mRandomRotationOffset;
        protected float mTargetRadiusStartOffset;

        public PointParticle2DSpawner(int countPerSpawning, Texture2D texture, Vector2 gravity, Particle2DContainer container,
                                      params Rectangle[] sourceRects)
            : base(countPerSpawning, texture, gravity, container, sourceRects)
        {
        }

        protected override void initParticle(Particle2D particle, Vector2 pos)
        {
            particle.init(mParticleLifetime, mColor, mGravity);

            // The angle is uniform in [mStartAngle, mStartAngle + mAngle). The defaults 0 and 2π
            // cover the full circle.
            double rot = mStartAngle + sRandom.NextDouble() * mAngle;
            Vector2 dir = new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot));

            if (mTargetRadiusStartOffset > 0)
            {
                // Moves the start point outward along the chosen direction, so particles begin on
                // a ring of that radius rather than at the centre.
                pos += dir * mTargetRadiusStartOffset;
            }

            dir *= mTargetRadius.mValue;

            // The target is the start plus the direction scaled by the radius. With radius 50 and
            // angle 0, a particle starting at (10,10) moves to (60,10). The angle itself is passed
            // along too.
            particle.initMove(pos.X, pos.Y, pos.X + dir.X, pos.Y + dir.Y, mTargetRadius.mDelay, mTargetRadius.mAnimFactor, (float)rot);

            // Alpha and scale both animate from 1, so a target of 1 would change nothing and is
            // skipped.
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
                // The start rotation is random in [0, mRandomRotationOffset), and the end adds the
                // fixed rotation amount. Each particle therefore turns by the same amount from a
                // different start. An offset of 0 makes every start 0.
                float startValue = (float)sRandom.NextDouble() * mRandomRotationOffset;
                particle.initRotation(startValue, startValue + mTargetRotation.mValue, mTargetRotation.mDelay, mTargetRotation.mAnimFactor);
            }
        }

    }
}
