/*
 * Counts down a duration kept in milliseconds, driven by update with elapsed seconds, and can fire
 * a callback once when the time runs out. The constructors and restart overloads accept either int
 * milliseconds or float seconds. They all end in one of the two-argument restart methods, which
 * set the remaining time and the callback together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib
{
    public class GameTimer
    {
        private double mDurationInMillis;
        private TimerExpiredDelegate mExpiredDelegate;

        public GameTimer(int durationInMillis)
        {
            restart(durationInMillis, null);
        }

        public GameTimer(int durationInMillis, TimerExpiredDelegate expiredDelegate)
        {
            restart(durationInMillis, expiredDelegate);
        }

        public GameTimer(float durationInSeconds)
        {
            restart(durationInSeconds, null);
        }

        public GameTimer(float durationInSeconds, TimerExpiredDelegate expiredDelegate)
        {
            restart(durationInSeconds, expiredDelegate);
        }

        public void update(double elapsedSeconds)
        {
            // Converts seconds to milliseconds. The remaining time can go below zero and keeps
            // falling, so isExpired stays true once reached.
            mDurationInMillis -= elapsedSeconds * 1000;
            if (mExpiredDelegate != null && mDurationInMillis <= 0)
            {
                // The callback is cleared before it is invoked, so it fires only once however long
                // update keeps running. A callback that calls restart with a new delegate keeps
                // that delegate.
                TimerExpiredDelegate expired = mExpiredDelegate;
                mExpiredDelegate = null;
                expired();
            }
        }

        public bool isExpired()
        {
            return mDurationInMillis <= 0;
        }

        public void restart(int durationInMillis)
        {
            restart(durationInMillis, null);
        }

        public void restart(int durationInMillis, TimerExpiredDelegate expiredDelegate)
        {
            mDurationInMillis = durationInMillis;
            mExpiredDelegate = expiredDelegate;
        }

        public void restart(float durationInSeconds)
        {
            restart(durationInSeconds, null);
        }

        public void restart(float durationInSeconds, TimerExpiredDelegate expiredDelegate)
        {
            // Truncates to whole milliseconds, so 1.2345 seconds becomes 1234 ms.
            mDurationInMillis = (int)(durationInSeconds * 1000);
            mExpiredDelegate = expiredDelegate;
        }
    }
}
