/*
 * Holds a lazily created list of AnimationBase objects and forwards start, stop and update to each
 * one in list order, so a group of animations can be driven as one IAnimation. Every member takes
 * the same lock, and C# locks are re-entrant, so an animation called from inside a loop may call
 * back into the container on the same thread. The list stays null until the first add and is null
 * again after clear. The index-based getters, removeAt and getCount therefore need at least one
 * add since construction or the last clear.
 */
using System;
using System.Collections.Generic;

namespace GameLib.Animation
{
    public class AnimationContainer : IAnimation
    {
        private Object SYNC = new Object();

        private List<AnimationBase> mAnimations;


        /// <summary>
        /// Returns the object it was given, so a caller can create, register and configure an
        /// animation in one expression. Adding the same animation twice keeps two entries.
        /// </summary>
        public T add<T>(T animation) where T : AnimationBase
        {
            lock (SYNC)
            {
                if (mAnimations == null)
                        mAnimations = new List<AnimationBase>();
                mAnimations.Add(animation);
                return animation;
            }
        }

        public void remove(AnimationBase animation)
        {
            lock (SYNC)
            {
                if (mAnimations != null)
                    mAnimations.Remove(animation);
            }
        }

        public void removeAt(int index)
        {
            lock (SYNC)
            {
                mAnimations.RemoveAt(index);
            }
        }

        public void removeType(Type type)
        {
            lock (SYNC)
            {
                // Read backwards so that, for instance, recursive calls such as below can
                // remove in-between animations.
                // e.g. At position 0 there's Alpha Animation, at position 1 an 
                // AppearRotateFade animation which ADDS 2 more Alpha animations.
                if (mAnimations != null)
                {
                    for (int i = mAnimations.Count - 1; i >= 0; i--)
                    {
                        // Matches the exact runtime type only, so instances of subclasses of the
                        // given type stay in the list.
                        if (mAnimations[i].GetType() == type)
                            mAnimations.RemoveAt(i);
                    }
                }
            }
        }

        public void clear()
        {
            lock (SYNC)
            {
                // Drops the list instead of emptying it. The next add creates a new one, and the
                // count and index getters throw on the null list until then.
                mAnimations = null;
            }
        }

        public void clearInactive()
        {
            lock (SYNC)
            {
                // Read backwards so that, for instance, recursive calls such as below can
                // remove in-between animations.
                // e.g. At position 0 there's Alpha Animation, at position 1 an 
                // AppearRotateFade animation which ADDS 2 more Alpha animations.
                if (mAnimations != null)
                {
                    for (int i = mAnimations.Count - 1; i >= 0; i--)
                    {
                        // Keeps only the animations whose isRunning returns true.
                        if (!mAnimations[i].isRunning())
                            mAnimations.RemoveAt(i);
                    }
                }
            }
        }

        public void start()
        {
            lock (SYNC)
            {
                if (mAnimations != null)
                    foreach (AnimationBase eff in mAnimations)
                    {
                        eff.start();
                    }
            }
        }

        public void stop()
        {
            lock (SYNC)
            {
                if (mAnimations != null)
                    foreach (AnimationBase eff in mAnimations)
                    {
                        eff.stop();
                    }
            }
        }

        public void update(float elapsedSeconds)
        {
            lock (SYNC)
            {
                if (mAnimations != null)
                    foreach (AnimationBase eff in mAnimations)
                    {
                        eff.update(elapsedSeconds);
                    }
            }
        }

        public bool hasAnimations()
        {
            lock (SYNC)
            {
                // False before the first add, after clear, and when removals have emptied the
                // list.
                return (mAnimations != null && mAnimations.Count > 0);
            }
        }

        /// <summary>
        /// True as soon as any child is running. A null or empty list gives false, so an empty
        /// container counts as finished.
        /// </summary>
        public bool isRunning()
        {
            lock (SYNC)
            {
                if (mAnimations != null)
                    foreach (AnimationBase eff in mAnimations)
                    {
                        if (eff.isRunning())
                            return true;
                    }
                return false;
            }
        }

        public float getTotalProgress(int index)
        {
            lock (SYNC)
            {
                return mAnimations[index].getTotalProgress();
            }
        }

        public float getDuration(int index)
        {
            lock (SYNC)
            {
                return mAnimations[index].Duration;
            }
        }

        public AnimationBase get(int index)
        {
            lock (SYNC)
            {
                return mAnimations[index];
            }
        }

        public AnimationBase getLast()
        {
            lock (SYNC)
            {
                // The most recently added animation that is still in the list, because removals
                // keep the remaining order.
                return mAnimations[mAnimations.Count - 1];
            }
        }

        public int getCount()
        {
            lock (SYNC)
            {
                return mAnimations.Count;
            }
        }


    } // end class AnimationContainer
} // end namespace
