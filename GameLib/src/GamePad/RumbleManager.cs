/*
 * Drives gamepad vibration for each player through static calls backed by one game component.
 * create must run first: it builds the shared collections and the component, which starts
 * disabled. rumble finds or makes the single Rumbler for a PlayerIndex and starts its sequence of
 * values. On each Update the component counts down the current value of every active Rumbler and
 * steps to the next one. When a sequence runs out, the Rumbler turns its pad off and leaves the
 * active list. Every static entry point and Update take the SYNC lock around the shared
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameLib.GamePad
{
    /// <summary>
    /// handles rumble on the modern gamepads
    /// it can queue multiple rumble values per player
    /// </summary>
    public class RumbleManager : GameComponent
    {

        #region Fields


        /// <summary>
        /// Shared by every static method and Update. The lock is reentrant on the same thread, so
        /// setActive can call stopAll while holding it.
        /// </summary>
        private static readonly object SYNC = new object();

        /// <summary>
        /// Holds one Rumbler per player. An entry stays here after its sequence ends and is reused
        /// by later rumble calls.
        /// </summary>
        private static Dictionary<PlayerIndex, Rumbler> sRumblers;
        /// <summary>
        /// Holds only the Rumblers whose sequence is still running. A Rumbler removes itself from
        /// this list from inside Update when it finishes.
        /// </summary>
        private static List<Rumbler> sActiveRumblers;

        /// <summary>
        /// Stays null until create runs, and rumble and setActive dereference it, so both need
        /// create first.
        /// </summary>
        private static RumbleManager sManager;


        #endregion


        #region Value Containers


        /// <summary>
        /// a container for one rumble value
        /// </summary>
        public struct Value 
        {
            /// <summary>
            /// The two motor strengths are passed straight to GamePad.SetVibration. mDuration is in
            /// seconds, because Update subtracts elapsed seconds from it.
            /// </summary>
            public float mLowFrequency;
            public float mHighFrequency;
            public float mDuration;

            public Value(float lowFrequency, float highFrequency, float duration)
            {
                mLowFrequency = lowFrequency;
                mHighFrequency = highFrequency;
                mDuration = duration;
            }

        }


        /// <summary>
        /// a container class manages a desired rumble value list
        /// </summary>
        private class Rumbler
        {
            private PlayerIndex mPlayerIndex;
            private Value[] mValues;
            /// <summary>
            /// Index of the value currently applied, or -1 before the first one is applied.
            /// </summary>
            private int mValueIndex;
            /// <summary>
            /// Time left on the current value. It can go below zero, and the overshoot is not
            /// carried into the next value. Example: a duration of 0.5 with 0.2 s frames reads 0.3,
            /// then 0.1, then -0.1, so the next value starts after 0.6 s.
            /// </summary>
            private float mRemainingDuration;
            private bool mPaused;

            public Rumbler(PlayerIndex playerIndex)
            {
                mPlayerIndex = playerIndex;
            }

            /// <summary>
            /// Replaces any running sequence for this player, restarts it at the first value and
            /// clears a pause. An empty array turns vibration off at once and drops the Rumbler
            /// from the active list.
            /// </summary>
            public void start(Value[] values)
            {
                mValues = values;
                mValueIndex = -1;
                mPaused = false;

                // A restart while still active must not list the Rumbler twice, or Update would
                // step it twice per frame.
                if (!sActiveRumblers.Contains(this))
                {
                    sActiveRumblers.Add(this);
                }
                applyNextValue();
            }

            /// <summary>
            /// Advances at most one value per call, even when the elapsed time covers several short
            /// durations. A zero-duration value still vibrates for one frame.
            /// </summary>
            public void update(float elapsedSeconds)
            {
                if(!mPaused)
                {
                    mRemainingDuration -= elapsedSeconds;
                    if (mRemainingDuration <= 0)
                    {
                        applyNextValue();
                    }
                }
            }

            private void applyNextValue()
            {
                mValueIndex++;

                if (mValueIndex < mValues.Length)
                {
                    Microsoft.Xna.Framework.Input.GamePad.SetVibration(mPlayerIndex, mValues[mValueIndex].mLowFrequency, mValues[mValueIndex].mHighFrequency);
                    mRemainingDuration = mValues[mValueIndex].mDuration;
                }
                else
                {
                    Microsoft.Xna.Framework.Input.GamePad.SetVibration(mPlayerIndex, 0, 0);
                    // Removing during Update's loop works because that loop runs from the end of
                    // the list down.
                    sActiveRumblers.Remove(this);
                }
            }

            /// <summary>
            /// Reached only through the static pause, which walks active Rumblers, so mValueIndex
            /// points at a valid value here. Unpausing reapplies the current strengths and leaves
            /// the remaining time as it was.
            /// </summary>
            public void pause(bool pause)
            {
                mPaused = pause;
                if (mPaused)
                {
                    Microsoft.Xna.Framework.Input.GamePad.SetVibration(mPlayerIndex, 0, 0);
                }
                else
                {
                    Microsoft.Xna.Framework.Input.GamePad.SetVibration(mPlayerIndex, mValues[mValueIndex].mLowFrequency, mValues[mValueIndex].mHighFrequency);
                }
            }

            public void stop()
            {
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(mPlayerIndex, 0, 0);
            }
        }


        #endregion


        #region Static Manager Interaction


        /// <summary>
        /// Only the first call builds anything, and any later call is ignored.
        /// </summary>
        public static void create(GameBase myGame)
        {
            if (sManager == null)
            {
                sRumblers = new Dictionary<PlayerIndex, Rumbler>();
                sActiveRumblers = new List<Rumbler>();

                sManager = new RumbleManager(myGame);
            }
        }


        /// <summary>
        /// starts a rumbler on given index
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <param name="lowFrequency"></param>
        /// <param name="highFrequency"></param>
        /// <param name="duration"></param>
        public static void rumble(PlayerIndex playerIndex, float lowFrequency, float highFrequency, float duration)
        {
            rumble(playerIndex, new RumbleManager.Value(lowFrequency, highFrequency, duration));
        }

        /// <summary>
        /// starts a rumbler on given index
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <param name="values"></param>
        public static void rumble(PlayerIndex playerIndex, params Value[] values)
        {
            // While the manager is disabled, requests are dropped rather than queued.
            if (!sManager.Enabled)
            {
                return;
            }

            lock (SYNC)
            {
                Rumbler rumbler;
                if (!sRumblers.ContainsKey(playerIndex))
                {
                    rumbler = new Rumbler(playerIndex);
                    sRumblers[playerIndex] = rumbler;
                }
                else
                {
                    rumbler = sRumblers[playerIndex];
                }
                rumbler.start(values);
            }
        } 


        /// <summary>
        /// pauses/unpauses all active rumblers
        /// </summary>
        /// <param name="pause">wether to pause or unpause</param>
        public static void pause(bool pause)
        {   
            lock (SYNC)
            {
                // The null check lets pause run before create.
                if(sActiveRumblers != null)
                {
                    foreach(Rumbler rumble in sActiveRumblers)
                    {
                        rumble.pause(pause);
                    }
                }
            }
        }


        /// <summary>
        /// stops all active rumblers
        /// </summary>
        ///
        public static void stopAll()
        {   
            lock (SYNC)
            {
                // Zeroes all four pads, whether or not they were rumbling. The Rumblers stay in
                // sRumblers with their old state until the next rumble restarts them.
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(PlayerIndex.One, 0, 0);
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(PlayerIndex.Two, 0, 0);
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(PlayerIndex.Three, 0, 0);
                Microsoft.Xna.Framework.Input.GamePad.SetVibration(PlayerIndex.Four, 0, 0);
                if (sActiveRumblers != null)
                {
                    sActiveRumblers.Clear();
                }
            }
        }


        /// <summary>
        /// turn active state on/off
        /// warning: call this function only with gui thread to prevent concurrency problems
        /// </summary>
        /// <param name="active">wether you wish the manager to rumble or not</param>
        public static void setActive(bool active)
        {
            lock(SYNC)
            {
                stopAll();
                sManager.Enabled = active;
            }
        }


        #endregion
        
        #region Constructors


        private RumbleManager(GameBase myGame)
            : base(myGame)
        {
            myGame.registerStandardComponent(this);

            // Starts disabled, so rumble does nothing until setActive(true).
            Enabled = false;
        }




        #endregion


        #region Update Loop
       
        
        /// <summary>
        /// Runs from the last Rumbler to the first, because a Rumbler whose sequence ends removes
        /// itself from sActiveRumblers during its update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            lock (SYNC)
            {
                if (sActiveRumblers.Count > 0)
                {
                    for (int i = sActiveRumblers.Count - 1; i >= 0; i--)
                    {
                        sActiveRumblers[i].update((float)gameTime.ElapsedGameTime.TotalSeconds);
                    }
                }
            }
        }


        #endregion

    }

}
