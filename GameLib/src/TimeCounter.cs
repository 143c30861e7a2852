using Microsoft.Xna.Framework;

namespace GameLib
{
    /// <summary>
    /// a counter that counts milliseconds passing, 
    /// optimized for use in xbox environment
    /// </summary>
    public class TimeCounter
    {

        #region Fields 


        private double mElapsedMilliseconds;

        #endregion


	    #region Properties


        public double Elapsed
        {
            get { return mElapsedMilliseconds; }
        }

        #endregion


        #region Update Loop


        /// <summary>
        /// Adds game time, not wall-clock time, and there is no reset, so Elapsed only grows.
        /// </summary>
        public void update(GameTime gameTime)
        {
            mElapsedMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;
        }
        

        #endregion

    }

}
