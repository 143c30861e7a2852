using Microsoft.Xna.Framework;

namespace GameLib.Animation {

    // Moves several targets together as one; the position reported is that of the
    // first target.
    public class MoveAnimationMultiTarget2D : MoveAnimationTarget2D {

        MoveAnimationTarget2D[] mTargets;

        public MoveAnimationMultiTarget2D( params MoveAnimationTarget2D[] targets ) {
            mTargets = targets;
        }

        /// <summary>
        /// Needs at least one target; with none, reading Pos throws.
        /// </summary>
        public Vector2 Pos { get { return mTargets[ 0 ].Pos; } }

        /// <summary>
        /// Every target gets the same coordinates, so offsets between them are not kept.
        /// </summary>
        public void setPos( float x, float y ) {
            for ( int i = 0; i < mTargets.Length; ++i ) {
                mTargets[ i ].setPos( x, y );
            }
        }
    }

}
