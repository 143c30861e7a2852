namespace GameLib.Animation.Predef {
	/// <summary>
	/// Predefined class that's handy for alpha fading with a target.
	/// </summary>
	public class AlphaFadeOut : AlphaAnimation {

		/// <summary>
		/// Pre-sets an alpha animation that animates alpha from 1 to 0 without initial delay.
		/// </summary>
		/// <param name="duration">The length of the fading animation.</param>
		public AlphaFadeOut(AlphaAnimationTarget target, float duration) {
			init(target, 1);
			addAlphas(duration, 1, 0);
		}

		/// <summary>
		/// Pre-sets an alpha animation that animates alpha from 1 to 0 with initial delay.
		/// </summary>
		/// <param name="duration">The length of the fading animation.</param>
		/// <param name="initialDelay">The initial delay until the animation starts.</param>
		public AlphaFadeOut(AlphaAnimationTarget target, float duration, float initialDelay) {
			init(target, 1);
			// The delay keyframe holds alpha for initialDelay before the fade keyframe runs.
			addAlphas(initialDelay, 1, NO_ALPHA_CHANGE);
			addAlphas(duration, 1, 0);
		}

		public override void start() {
			// Starts from the target's current alpha instead of 1. This must come before
			// base.start(), which reads mInitialAlpha.
			mInitialAlpha = mTarget.Alpha;
			base.start();
		}
	}
}
