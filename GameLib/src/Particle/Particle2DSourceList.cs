/*
 * Keeps a list of Particle2DSource objects that callers add and remove by reference. update
 * forwards one frame's elapsed seconds to each of them, and reset empties the list.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace GameLib.Particle
{
    /// <summary>
    /// a simpel container class to manage a whole bunch of particle sources
    /// </summary>
    public class Particle2DSourceList
    {

        #region Fields


        private List<Particle2DSource> mParticleSources;


        #endregion


        #region Constructors


        public Particle2DSourceList() 
        {
            mParticleSources = new List<Particle2DSource>();
        }


        #endregion



        #region Game Loop

        public void update(float elapsedSeconds)
        {
            // Sources are updated from the most recently added back to the first.
            int i = mParticleSources.Count - 1;
            while (i >= 0)
            {
                mParticleSources[i--].update(elapsedSeconds);
            }
        }

        public void reset()
        {
            mParticleSources.Clear();
        }

        public void add(Particle2DSource source)
        {
            mParticleSources.Add(source);
        }

        public void remove(Particle2DSource source)
        {
            mParticleSources.Remove(source);
        }
        #endregion

    }

}
