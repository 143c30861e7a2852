/*
 * Animates a target's four-part model color (diffuse, ambient, specular, emissive) through a chain
 * of keyframe sections. init clears the color list and the base keyframes, addColors appends one
 * section and one target color per entry, and start snaps the target to the initial color. From
 * then on the base class drives the animation: updateAnimation blends the begin and end colors,
 * and nextFrame moves both one section ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GameLib.Scene;

namespace GameLib.Animation
{
    public class ModelColorAnimation : AnimationBase
    {
        #region static values

        /// <summary>
        /// The negative diffuse X is the marker addColors tests for, so passing this value repeats
        /// the previous target color instead of setting one.
        /// </summary>
        public static readonly ModelColor NO_COLOR_CHANGE = new ModelColor(
            -Vector3.One,
            Vector3.Zero,
            Vector3.Zero,
            Vector3.Zero);

        #endregion

        #region members

        protected ModelColorAnimationTarget mTarget;

        /// <summary>
        /// One target color per keyframe section, indexed by mCurrentFrame, so it must stay the
        /// same length as the base's section list.
        /// </summary>
        private List<ModelColor> mColors;

        protected ModelColor mInitialColor;

        /// <summary>
        /// Colors at the start and end of the section now playing.
        /// </summary>
        private ModelColor mBeginColor;
        private ModelColor mEndColor;
        #endregion

        public ModelColorAnimation()
        {
            mColors = new List<ModelColor>();
        }

        public void changeColor(ModelColorAnimationTarget target, float duration, float animFactor,
            ModelColor initialColor, params ModelColor[] colors)
        {
            // Order matters: start reads mColors[mCurrentFrame], so at least one color must be
            // added before it runs.
            init(target, initialColor);
            addColors(duration, animFactor, colors);
            start();
        }

        public void init(ModelColorAnimationTarget target, ModelColor initialColor)
        {
            mColors.Clear();
            mTarget = target;
            mInitialColor = initialColor;
            // Clears the base sections too, keeping them in step with the cleared mColors.
            resetKeyFrames();
        }

        public override void start()
        {
            base.start();

            mBeginColor = mInitialColor;
            mTarget.Color = mBeginColor;
            mEndColor = mColors[mCurrentFrame];
        }

        protected override void nextFrame()
        {
            base.nextFrame();
            // The end of the finished section becomes the start of the next one.
            mBeginColor = mEndColor;
            // After the last section, mCurrentFrame passes the list end; the guard keeps the last
            // end color instead of indexing out of range.
            if (mCurrentFrame < mColors.Count)
            {
                mEndColor = mColors[mCurrentFrame];
            }
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            // Blends each component linearly by frameProgress alone. For example, diffuse X 0.2 to
            // 1.0 at progress 0.5 gives 0.6.
            mTarget.Color = new ModelColor(
                mBeginColor.mDiffuse + (mEndColor.mDiffuse - mBeginColor.mDiffuse) * frameProgress,
                mBeginColor.mAmbient + (mEndColor.mAmbient - mBeginColor.mAmbient) * frameProgress,
                mBeginColor.mSpecular + (mEndColor.mSpecular - mBeginColor.mSpecular) * frameProgress,
                mBeginColor.mEmissive + (mEndColor.mEmissive - mBeginColor.mEmissive) * frameProgress);
        }

        #region multi animation

        public void addColors(float duration, float animFactor, params ModelColor[] colors)
        {
            foreach (ModelColor c in colors)
            {
                addKeyFrame(duration, animFactor);
                // With initial white and colors (NO_COLOR_CHANGE, red), the first section targets
                // white and the second red.
                if (c.mDiffuse.X < 0)
                {
                    mColors.Add(
                        (mColors.Count == 0) ?
                        mInitialColor :
                        mColors[mColors.Count - 1]);
                }
                else
                {
                    mColors.Add(c);
                }
            }
        }
        #endregion
    }
}
