using System;
using System.Collections.Generic;

namespace GameLib.Animation {
	public class AlphaAnimation : AnimationBase {
		/// <summary>
		/// This sentinel means "keep the previous alpha" and is resolved when the keyframe is
		/// added. It turns a keyframe into a pause.
		/// </summary>
		public const float NO_ALPHA_CHANGE = float.PositiveInfinity;

		protected AlphaAnimationTarget mTarget;
		private List<float> mAlphas;

		protected float mInitialAlpha;
		private float mBeginAlpha;
		private float mEndAlpha;


		public AlphaAnimation() {
			mAlphas = new List<float>();
		}

		/// <summary>
		/// Starts an animation sequence with the given alphas (in the alpha-value-format) and duration (time to afford an alpha).
		/// </summary>
		public void changeAlpha(AlphaAnimationTarget target, float duration, float animFactor, float initialAlpha, params float[] alphas) {
			init(target, initialAlpha);
			addAlphas(duration, animFactor, alphas);
			start();
		}

		/// <summary>
		/// Initializes this instance with the given target, but doesn't sStart it
		/// To sStart the animation call start()
		/// </summary>
		public void init(AlphaAnimationTarget target, float initialAlpha) {
			// Clears keyframes and alphas so a reused instance starts empty.
			mAlphas.Clear();
			mTarget = target;
			mInitialAlpha = initialAlpha;
			resetKeyFrames();
		}

		public override void start() {
			base.start();
			mBeginAlpha = mInitialAlpha;
			// Needs at least one alpha added. The target jumps to the initial alpha before
			// interpolating.
			mTarget.Alpha = mBeginAlpha;
			mEndAlpha = mAlphas[mCurrentFrame];
		}

		protected override void nextFrame() {
			base.nextFrame();
			mBeginAlpha = mEndAlpha;
			// Past the last keyframe the end alpha stays, so begin and end match and alpha holds.
			if (mCurrentFrame < mAlphas.Count) {
				mEndAlpha = mAlphas[mCurrentFrame];
			}
		}

		protected override void updateAnimation(float totalProgress, float frameProgress) {
			// Linear between keyframe values: begin 1, end 0 and frameProgress 0.25 give 0.75.
			mTarget.Alpha = mBeginAlpha + (mEndAlpha - mBeginAlpha) * frameProgress;
		}

		/// <summary>
		/// Adds the specified list of alphas to this sequence.
		/// </summary>
		public void addAlphas(float duration, float animFactor, params float[] alphas) {
			foreach (float alpha in alphas) {
				addKeyFrame(duration, animFactor);
				if (alpha == NO_ALPHA_CHANGE) {
					// Copies the preceding stored alpha, or mInitialAlpha for the first keyframe.
					mAlphas.Add(mAlphas.Count == 0 ? mInitialAlpha : mAlphas[mAlphas.Count - 1]);
				}
				else {
					mAlphas.Add(alpha);
				}
			}
		}

		/// <summary>
		/// Adds steps of alpha change to this sequence.
		/// </summary>
		public void addChangeAlphaBy(float duration, float animFactor, params float[] alphas) {
			foreach (float distance in alphas) {
				addKeyFrame(duration, animFactor);
				// Steps accumulate from the previous target: initial 0.2 with steps 0.3, 0.3 gives
				// 0.5 and 0.8. Nothing clamps the sum.
				float lastAlpha = mAlphas.Count == 0 ? mInitialAlpha : mAlphas[mAlphas.Count - 1];
				mAlphas.Add(lastAlpha + distance);
			}
		}
	}
}
