/*
 * Interpolates a single float between keyframe values and passes each result to a callback, with
 * AnimationBase handling the keyframe timing. init clears the values and stores the callback and
 * starting value. add or addChangeBy then append one keyframe per value, and start pushes the
 * starting value and aims at the first keyframe. As frames advance, nextFrame makes the previous
 * end value the new beginning, and updateAnimation blends between the two. change runs init, add
 * and start in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameLib.Animation
{
    public class GenericAnimation : AnimationBase
    {
        /// <summary>
        /// Passing this to add repeats the previous keyframe's value, or the initial value, so that
        /// keyframe holds still for its duration.
        /// </summary>
        public const float NO_VALUE_CHANGE = float.PositiveInfinity;

        protected SetValueDelegate mSetValueCallback;
        private List<float> mValues;
        protected float mInitialValue;
        private float mBeginValue;
        private float mEndValue;

        /// <summary>
        /// Constructor.
        /// </summary>
        public GenericAnimation()
        {
            mValues = new List<float>();
        }
        


        public void change(SetValueDelegate setValueDelegate, float duration, float animFactor, float initialValue, params float[] values)
        {
            init(setValueDelegate, initialValue);
            add(duration, animFactor, values);
            start();
        }

        public void init(SetValueDelegate setValueDelegate, float initialValue)
        {
            mValues.Clear();
            mSetValueCallback = setValueDelegate;
            mInitialValue = initialValue;
            resetKeyFrames();
        }


        public override void start()
        {
            base.start();
            mBeginValue = mInitialValue;
            mSetValueCallback(mBeginValue);
            // Values must be added before start, since the first target is read from the list
            // here.
            mEndValue = mValues[mCurrentFrame];
        }


        protected override void nextFrame()
        {
            base.nextFrame();
            mBeginValue = mEndValue;
            // Past the last keyframe the end value is left as it is, so begin and end are equal
            // and the output stays at the last value.
            if (mCurrentFrame < mValues.Count)
            {
                mEndValue = mValues[mCurrentFrame];
            }
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            // Linear blend: begin 2, end 6 and frameProgress 0.25 give 2 + 4 × 0.25 = 3.
            mSetValueCallback(mBeginValue + (mEndValue - mBeginValue) * frameProgress);
        }


        public void add(float duration, float animFactor, params float[] values)
        {
            foreach (float value in values)
            {
                addKeyFrame(duration, animFactor);
                if (value == NO_VALUE_CHANGE)
                {
                    // Example: initial 0 with add(d, f, 5, NO_VALUE_CHANGE) stores 5 and then 5
                    // again.
                    mValues.Add(mValues.Count == 0 ? mInitialValue : mValues[mValues.Count - 1]);
                }
                else
                {
                    mValues.Add(value);
                }
            }
        }

        public void addChangeBy(float duration, float animFactor, params float[] values)
        {
            foreach (float value in values)
            {
                addKeyFrame(duration, animFactor);
                float prevValue = mValues.Count == 0 ? mInitialValue : mValues[mValues.Count - 1];
                // Each delta adds to the value before it: initial 2 with deltas 1 and 3 gives
                // keyframe values 3 and 6.
                mValues.Add(prevValue + value);
            }
        }
    }
}
