using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.Animation
{
    /// <summary>
    /// Animation class that just updates a passed timer duration
    /// </summary>
    public class TimerAnimation : AnimationBase
    {
        /// <summary>
        /// Creates a new automatic timer.
        /// </summary>
        public TimerAnimation()
            : base()
        {
        }

        /// <summary>
        /// Creates a new automatic timer of a given length.
        /// </summary>
        /// <param name="duration">How many seconds should this animation last?</param>
        public TimerAnimation(float duration)
            : base()
        {
            // Starts running at once, so this timer needs no separate start call and ends after
            // duration seconds.
            startTimer(duration);
        }

        /// <summary>
        /// Creates a new automatic timer of a given length with a callback function
        /// </summary>
        /// <param name="duration">How many seconds should this animation last?</param>
        /// <param name="endDelegate">The callback function that gets called when the timer ends.</param>
        public TimerAnimation(float duration, AnimationEndDelegate endDelegate)
            : base()
        {
            // Same as the one-argument form, but endDelegate is also stored as the callback for
            // when the timer ends.
            startTimer(duration, endDelegate);
        }

        /// <summary>
        /// Starts a new timer (with no callback).
        /// </summary>
        /// <param name="duration">How many seconds should this animation last?</param>
        public void startTimer(float duration)
        {
            startTimer(duration, null);
        }

        /// <summary>
        /// Starts a new timer with a callback when it ends
        /// </summary>
        /// <param name="duration">How many seconds should this animation last?</param>
        /// <param name="endDelegate">The callback function that gets called when the timer ends.</param>
        public void startTimer(float duration, AnimationEndDelegate endDelegate)
        {
            // Clears earlier key frames first, so calling startTimer again restarts with only this
            // one frame instead of adding to the old ones.
            resetKeyFrames();
            // The single key frame's length is the timer's whole length; its value of 1.0 is not
            // read anywhere here, since updateAnimation does nothing.
            addKeyFrame(duration, 1.0f);
            start();
            // A null endDelegate replaces any earlier callback, so restarting without one drops
            // the previous callback.
            EndDelegate = endDelegate;
        }

        /// <summary>
        /// Handle any custom animation here - here, nothign's done.
        /// </summary>
        /// <param name="totalProgress"></param>
        /// <param name="frameProgress"></param>
        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            //does nothing
        }
    }
}
