/*
 * Emits particles from a movable 2D point: after its start delay it passes its position to every
 * spawner. It spawns on each update when the frequency is LIVE_FOREVER, or otherwise once
 * frequency seconds have passed since the last spawn. When a finite lifetime elapses it removes
 * itself from its source list and ignores further updates.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameLib.Particle
{
    public class Particle2DSource : Animation.MoveAnimationTarget2D
    {
        /// <summary>
        /// Sentinel for both lifetime and frequency: a lifetime never expires, and a frequency
        /// makes every update spawn.
        /// </summary>
        public const float LIVE_FOREVER = -1f;

        private float mLifetime;
        private float mFrequencyInSeconds;
        private double mProgressTime;
        private double mLastParticleTime;

        private List<Particle2DSpawner> mSpawners;
        private Particle2DSourceList mSources;

        private Vector2 mPos;
        public Vector2 Pos
        {
            set { mPos = value; }
            get { return mPos; }
        }

        private float mStartDelay;
        public float StartDelay
        {
            get { return mStartDelay; }
            set
            {
                mStartDelay = value;
                // Counting the interval from the delay means the first spawn comes one frequency
                // after the delay ends, for example delay 1 and frequency 0.5 spawn first at 1.5.
                mLastParticleTime = mStartDelay;
            }
        }

        public Particle2DSource(Vector2 pos, float lifetime, float frequencyInSeconds, Particle2DSourceList sources, Particle2DSpawner spawner)
        {
            mPos = pos;
            mLifetime = lifetime;
            mFrequencyInSeconds = frequencyInSeconds;
            mSources = sources;
            mSpawners = new List<Particle2DSpawner>();
            mSpawners.Add(spawner);
        }

        public void addSpawner(Particle2DSpawner spawner)
        {
            mSpawners.Add(spawner);
        }

        public void update(float elapsedSeconds)
        {
            // Guards against updates that arrive after the source has expired.
            if (mLifetime != LIVE_FOREVER && mProgressTime >= mLifetime)
            {
                return;
            }
            if (mProgressTime < mStartDelay)
            {
                mProgressTime += elapsedSeconds;
            }
            else if (mFrequencyInSeconds == LIVE_FOREVER)
            {
                mProgressTime += elapsedSeconds;
                spawnNewParticles();
            }
            else
            {
                mProgressTime += elapsedSeconds;
                if (mLastParticleTime + mFrequencyInSeconds <= mProgressTime)
                {
                    spawnNewParticles();
                    // The next interval counts from the actual frame time, so with 0.3 second
                    // frames and frequency 0.5, spawns land at 0.6, 1.2 and 1.8.
                    mLastParticleTime = mProgressTime;
                }
            }
            if (mLifetime != LIVE_FOREVER && mProgressTime >= mLifetime)
            {
                if (mSources != null)
                {
                    mSources.remove(this);
                }
            }
        }

        private void spawnNewParticles()
        {
            foreach (Particle2DSpawner spawner in mSpawners)
            {
                spawner.spawnNewParticles(mPos);
            }
        }

        public void setPos(float x, float y)
        {
            mPos.X = x;
            mPos.Y = y;
        }
    }
}
