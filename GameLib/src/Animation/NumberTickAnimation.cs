using System;
using System.Collections.Generic;

namespace GameLib.Animation {
	public class NumberTickAnimation : AnimationBase {
		/// <summary>
		/// long.MaxValue is reserved as "keep the previous value", so it cannot itself be a target.
		/// </summary>
		public const long NO_NUMBER_CHANGE = long.MaxValue;
		public const float DEFAULT_STEP_DURATION = 0.1f;

		private NumberTickAnimationTarget mTarget;
		private List<long> mNumberValues;

		private long mInitialValue;
		private long mBeginValue;
		private long mEndValue;

		private float mStepDuration;


		/// <summary>
		/// Creates a NumberTickAnimation.
		/// </summary>
		public NumberTickAnimation() : this(DEFAULT_STEP_DURATION) {}

		/// <summary>
		/// Creates a NumberTickAnimation with the given step duration.
		/// </summary>
		public NumberTickAnimation(float stepDuration) {
			mStepDuration = stepDuration;
			mNumberValues = new List<long>();
		}
		

		/// <summary>
		/// Starts an animation sequence with the given numbers and duration (time to afford a number).
		/// </summary>
		public void changeValue(NumberTickAnimationTarget target, float duration, long initialValue, params long[] values) {
			init(target, initialValue);
			addValues(duration, values);
			start();
		}

		/// <summary>
		/// Initializes this instance with the given target, but doesn't sStart it
		/// To sStart the animation call start()
		/// </summary>
		public void init(NumberTickAnimationTarget target, long initialValue) {
			mNumberValues.Clear();
			mTarget = target;
			mInitialValue = initialValue;
			resetKeyFrames();
		}

		public override void start() {
			base.start();
			mBeginValue = mInitialValue;
			mTarget.NumberValue = mBeginValue;
			// Needs at least one value added. The target shows the initial value at once.
			mEndValue = mNumberValues[mCurrentFrame];
		}

		protected override void nextFrame() {
			base.nextFrame();
			mBeginValue = mEndValue;
			if (mCurrentFrame < mNumberValues.Count) {
				mEndValue = mNumberValues[mCurrentFrame];
			}
		}

		protected override void updateAnimation(float totalProgress, float frameProgress) {
			// At the end of a keyframe the exact end value is shown, since stepped progress can
			// stop short of it.
			if (frameProgress == 1) {
				mTarget.NumberValue = mEndValue;
				return;
			}
			float duration = mKeyFrames[mCurrentFrame].mDuration;
			// Progress is rounded down to whole steps of mStepDuration, so the number changes in
			// ticks. With duration 1, step 0.1 and frameProgress 0.37 this gives 0.3, so 0 to 100
			// shows 30.
			float calculatedProgress = (int)((frameProgress * duration) / mStepDuration) * mStepDuration / duration;
			mTarget.NumberValue = mBeginValue + (long)((mEndValue - mBeginValue) * calculatedProgress);
		}

		/// <summary>
		/// Adds the specified list of values to this sequence.
		/// </summary>
		public void addValues(float duration, params long[] values) {
			foreach (long value in values) {
				// Number keyframes always use an animFactor of 1.
				addKeyFrame(duration, 1);
				if (value == NO_NUMBER_CHANGE) {
					mNumberValues.Add(mNumberValues.Count == 0 ? mInitialValue : mNumberValues[mNumberValues.Count - 1]);
				}
				else {
					mNumberValues.Add(value);
				}
			}
		}

		/// <summary>
		/// Adds steps of value change to this sequence.
		/// </summary>
		public void addChangeValueBy(float duration, params long[] values) {
			foreach (long distance in values) {
				addKeyFrame(duration, 1);
				// Steps accumulate from the previous value: initial 10 with steps 5, 5 gives 15
				// and 20.
				long lastNumber = mNumberValues.Count == 0 ? mInitialValue : mNumberValues[mNumberValues.Count - 1];
				mNumberValues.Add(lastNumber + distance);
			}
		}
	}
}
