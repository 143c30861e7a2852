/*
 * Simulates one short-lived 2D sprite whose position, colour or alpha, scale and rotation can each
 * be tweened over its lifetime. A caller runs init first, which sets the lifetime and turns every
 * tween off. It then runs any of the initX methods, which read that lifetime to size their tween,
 * and calls update each frame until isActive returns false. Each tween starts once the remaining
 * time drops below its duration. It eases by raising its 0..1 progress to a power.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Scene;

namespace GameLib.Particle {
    public class Particle2D : Sprite {

        /// <summary>
        /// Total lifetime in seconds as given to init; each initX call scales it by its delay
        /// factor, so init must run before them.
        /// </summary>
        private float mParticleLiftetime;
        /// <summary>
        /// Counts down in update and is clamped at zero; every tween measures its progress against
        /// it.
        /// </summary>
        private float mRemainingTime;
        /// <summary>
        /// Added to the move offset on every update, so the move end point shifts by this amount
        /// per call.
        /// </summary>
        private Vector2 mGravity;
        /// <summary>
        /// Only stored and exposed through MoveAngle; no movement code here reads it.
        /// </summary>
        private float mMoveAngle;

        struct Vector2ParticleInfo { // hier in opaker Struktur um Zugriffe zu vereinfachen
            public bool mActive;
            public float mDuration;
            public float mAnimFactor;
            
            public float mX;
            public float mY;
            public float mDeltaX;
            public float mDeltaY;
        }
        /// <summary>
        /// Holds the move start point and the offset to the end point; once moving starts, update
        /// adds gravity to the offset, so it no longer equals end minus start.
        /// </summary>
        Vector2ParticleInfo mMoveInfo;

        struct ColorParticleInfo { // hier in opaker Struktur um Zugriffe zu vereinfachen
            public bool mActive;
            public float mDuration;
            public float mAnimFactor;
            
            public byte mStartR;
            public byte mStartG;
            public byte mStartB;
            public byte mStartA;
            public int mDeltaR;
            public int mDeltaG;
            public int mDeltaB;
            public int mDeltaA;
        }
        ColorParticleInfo mColorInfo;

        struct FloatParticleInfo { // hier in opaker Struktur um Zugriffe zu vereinfachen
            public bool mActive;
            public float mDuration;
            public float mAnimFactor;
            
            public float mStart;
            public float mDelta;
        }
        /// <summary>
        /// Alpha, scale and rotation share one layout: a start value and the change to reach by the
        /// end of the tween.
        /// </summary>
        private FloatParticleInfo mAlphaInfo;
        private FloatParticleInfo mScaleInfo;
        private FloatParticleInfo mRotationInfo;

        public float MoveAngle {
            get { return mMoveAngle; }
        }

        public Particle2D() : base() {
        }

        /// <summary>
        /// Also resets the remaining time, so calling init again restarts the particle with every
        /// tween inactive until its own init method is called.
        /// </summary>
        public void init(float particleLifetime, Color color, Vector2 gravity) {
            this.mParticleLiftetime = particleLifetime;
            this.Color = color;
            this.mRemainingTime = particleLifetime;
            this.mGravity = gravity;

            mMoveInfo.mActive = false;
            mColorInfo.mActive = false;
            mAlphaInfo.mActive = false;
            mScaleInfo.mActive = false;
            mRotationInfo.mActive = false;
        }

        /// <summary>
        /// Init for move particle with position change
        /// </summary>
        public void initMove(float startX, float startY, float endX, float endY, float delayFactor, float animFactor,
                             float angle) {

            mMoveInfo.mActive = true;
            // The tween fills the last (1 - delayFactor) of the lifetime. With a lifetime of 2 s
            // and delayFactor 0.25 the duration is 1.5 s, so movement begins after 0.5 s and ends
            // as the lifetime runs out.
            mMoveInfo.mDuration = mParticleLiftetime * (1.0f - delayFactor);
            mMoveInfo.mAnimFactor = animFactor;

            mMoveInfo.mX = startX;
            mMoveInfo.mY = startY;
            mMoveInfo.mDeltaX = endX - startX;
            mMoveInfo.mDeltaY = endY - startY;
            // Places the sprite at the start point at once, so it sits there during the delay
            // instead of at an old position.
            mPos.X = startX;
            mPos.Y = startY;
            mMoveAngle = angle;
        }

        public void initColorChange(Color start, Color end, float delayFactor, float animFactor) {
            mColorInfo.mActive = true;
            mColorInfo.mDuration = mParticleLiftetime * (1.0f - delayFactor);
            mColorInfo.mAnimFactor = animFactor;

            mColorInfo.mStartR = start.R;
            mColorInfo.mStartG = start.G;
            mColorInfo.mStartB = start.B;
            mColorInfo.mStartA = start.A;
            // Deltas are ints because a channel can fall: end R 0 from start R 200 gives -200.
            mColorInfo.mDeltaR = end.R - start.R;
            mColorInfo.mDeltaG = end.G - start.G;
            mColorInfo.mDeltaB = end.B - start.B;
            mColorInfo.mDeltaA = end.A - start.A;
            // Going through the Color property also sets the stored alpha from start.A.
            this.Color = start;
        }

        public void initAlphaChange(float start, float end, float delayFactor, float animFactor) {
            mAlphaInfo.mActive = true;
            mAlphaInfo.mDuration = mParticleLiftetime * (1.0f - delayFactor);
            mAlphaInfo.mAnimFactor = animFactor;

            mAlphaInfo.mStart = start;
            mAlphaInfo.mDelta = end - start;
            // The Alpha setter also writes the alpha byte of the colour, so both start in step.
            this.Alpha = start;
        }

        public void initScale(float start, float end, float delayFactor, float animFactor) {
            mScaleInfo.mActive = true;
            mScaleInfo.mDuration = mParticleLiftetime * (1.0f - delayFactor);
            mScaleInfo.mAnimFactor = animFactor;

            mScaleInfo.mStart = start;
            mScaleInfo.mDelta = end - start;
            this.mScale = start;
        }

        public void initRotation(float start, float end, float delayFactor, float animFactor) {
            mRotationInfo.mActive = true;
            mRotationInfo.mDuration = mParticleLiftetime * (1.0f - delayFactor);
            mRotationInfo.mAnimFactor = animFactor;

            mRotationInfo.mStart = start;
            mRotationInfo.mDelta = end - start;
            this.mRotation = start;
        }

        public void update(float elapsedSeconds) {
            mRemainingTime -= elapsedSeconds;
            // Clamping makes the final progress exactly 1, so each tween lands on its end value
            // rather than past it.
            if (mRemainingTime < 0.0f) {
                mRemainingTime = 0.0f;
            }

            if (mMoveInfo.mActive  &&  mRemainingTime < mMoveInfo.mDuration) {
                // Progress runs from 0 where the tween starts to 1 at the end of life; with a
                // duration of 1.5 s and 0.75 s remaining it is 0.5.
                float animTime = (mMoveInfo.mDuration - mRemainingTime) / mMoveInfo.mDuration;
                // A factor of 2 turns progress 0.5 into 0.25, starting slowly and speeding up; a
                // factor below 1 does the opposite, and 1 skips the Pow call.
                if (mMoveInfo.mAnimFactor != 1.0f) {
                    animTime = (float)Math.Pow(animTime, mMoveInfo.mAnimFactor);
                }
                // Gravity accumulates into the offset on each call, so the path bends further
                // toward the gravity direction as frames pass.
                mMoveInfo.mDeltaX += mGravity.X;
                mMoveInfo.mDeltaY += mGravity.Y;
                this.mPos.X = mMoveInfo.mX + mMoveInfo.mDeltaX * animTime;
                this.mPos.Y = mMoveInfo.mY + mMoveInfo.mDeltaY * animTime;
            }

            if (mAlphaInfo.mActive  &&  mRemainingTime < mAlphaInfo.mDuration) { // Alpha-Werte gehen vor Farbwerten...
                float animTime = (mAlphaInfo.mDuration - mRemainingTime) / mAlphaInfo.mDuration;
                if (mAlphaInfo.mAnimFactor != 1.0f) {
                    animTime = (float)Math.Pow(animTime, mAlphaInfo.mAnimFactor);
                }
                this.Alpha = mAlphaInfo.mStart + mAlphaInfo.mDelta * animTime;

            } else if (mColorInfo.mActive  &&  mRemainingTime < mColorInfo.mDuration) {
                // Each channel is start plus delta times progress, cast back to a byte: start R
                // 200, delta -200 and progress 0.5 give R 100.
                float animTime = (mColorInfo.mDuration - mRemainingTime) / mColorInfo.mDuration;
                if (mColorInfo.mAnimFactor != 1.0f) {
                    animTime = (float)Math.Pow(animTime, mColorInfo.mAnimFactor);
                }
                this.mColor.R = (byte)(mColorInfo.mStartR + mColorInfo.mDeltaR * animTime);
                this.mColor.G = (byte)(mColorInfo.mStartG + mColorInfo.mDeltaG * animTime);
                this.mColor.B = (byte)(mColorInfo.mStartB + mColorInfo.mDeltaB * animTime);
                this.mColor.A = (byte)(mColorInfo.mStartA + mColorInfo.mDeltaA * animTime);
                // The channels were written directly, so mAlpha is refreshed here to match the new
                // alpha byte, as the Color setter would do.
                this.mAlpha = mColor.A / 255.0f;
            }

            if (mScaleInfo.mActive  &&  mRemainingTime < mScaleInfo.mDuration) {
                float animTime = (mScaleInfo.mDuration - mRemainingTime) / mScaleInfo.mDuration;
                if (mScaleInfo.mAnimFactor != 1.0f) {
                    animTime = (float)Math.Pow(animTime, mScaleInfo.mAnimFactor);
                }
                this.mScale = mScaleInfo.mStart + mScaleInfo.mDelta * animTime;
            }

            if (mRotationInfo.mActive  &&  mRemainingTime < mRotationInfo.mDuration) {
                float animTime = (mRotationInfo.mDuration - mRemainingTime) / mRotationInfo.mDuration;
                if (mRotationInfo.mAnimFactor != 1.0f) {
                    animTime = (float)Math.Pow(animTime, mRotationInfo.mAnimFactor);
                }
                this.mRotation = mRotationInfo.mStart + mRotationInfo.mDelta * animTime;

            }

        }

        public bool isActive() {
            // Turns false once the remaining time reaches the zero that update clamps it to, and
            // stays false until init runs again.
            return (mRemainingTime > 0.0f);
        }

        /// <summary>
        /// Adds a one-off offset to the move target, the same way update adds mGravity; it changes
        /// position only while the move tween is running.
        /// </summary>
        public void applyGravity(Vector2 gravity) {
            mMoveInfo.mDeltaX += gravity.X;
            mMoveInfo.mDeltaY += gravity.Y;
        }
    }
}
