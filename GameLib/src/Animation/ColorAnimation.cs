/*
 * Interpolates a target's color through a chain of keyframe colors, while AnimationBase handles
 * timing and calls nextFrame and updateAnimation. A run is set up as init, then addColors, then
 * start, and changeColor does all three. Each frame blends channel by channel from the previous
 * frame's end color to its own color. The first frame starts from the initial color.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLib.Scene;

namespace GameLib.Animation
{
    public class ColorAnimation : AnimationBase
    {
        protected ColorAnimationTarget mTarget;

        /// <summary>
        /// Parallel to the base keyframes: addColors adds one color for each addKeyFrame call, so
        /// entry n is the end color of frame n.
        /// </summary>
        List<Color> mColors;
        protected Color mInitialColor;
        Color mBeginColor;
        Color mEndColor;

        
        public ColorAnimation() : base()
        {
            mColors = new List<Color>();
        }

        /// <summary>
        /// Prepares and starts animation.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="duration">In seconds</param>
        /// <param name="initialColor"></param>
        /// <param name="colors"></param>
        public void changeColor(ColorAnimationTarget target, float duration, float animFactor,
            Color initialColor, params Color[] colors)
        {
            init(target, initialColor);
            addColors(duration, animFactor, colors);
            start();
        }

        /// <summary>
        /// Resets all frames and sets starting color to the one given.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="initialColor"></param>
        public void init(ColorAnimationTarget target, Color initialColor)
        {
            mColors.Clear();
            mTarget = target;
            mInitialColor = initialColor;
            resetKeyFrames();
        }

        public override void start()
        {
            base.start();   // Very important, do not remove.
            // Writes the initial color to the target immediately on every start, before any update
            // runs.
            mBeginColor = mInitialColor;
            mTarget.Color = mBeginColor;
            // Needs a color at mCurrentFrame, so addColors must have added at least one color
            // before start.
            mEndColor = mColors[mCurrentFrame];
        }

        protected override void nextFrame()
        {
            base.nextFrame(); // Very important, do not remove.
            mBeginColor = mEndColor;
            // Past the last frame the end color is left unchanged, so begin equals end and later
            // updates hold that color.
            if (mCurrentFrame < mColors.Count)
                mEndColor = mColors[mCurrentFrame];
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            // Each channel is begin + (end - begin) * frameProgress, truncated to a byte. For
            // example, R from 0 to 255 at frameProgress 0.5 gives 127.5, which is stored as 127.
            mTarget.Color = new Color (
                (byte)(mBeginColor.R + ((mEndColor.R - mBeginColor.R) * frameProgress)),
                (byte)(mBeginColor.G + ((mEndColor.G - mBeginColor.G) * frameProgress)),
                (byte)(mBeginColor.B + ((mEndColor.B - mBeginColor.B) * frameProgress)),
                (byte)(mBeginColor.A + ((mEndColor.A - mBeginColor.A) * frameProgress))
            );
        }

        public void addColors(float duration, float animFactor, params Color[] colors)
        {
            foreach (Color color in colors)
            {
                addKeyFrame(duration, animFactor);
                mColors.Add(color);
            }
        }
    } // end class ColorAnimation
} // end namespace
