/*
 * Plays a flip-book animation by stepping a target's current frame through a list of frame
 * numbers, one per key frame. addFrames appends a key frame and a frame number together, so
 * mFrameIndexes stays in step with the key frames and mCurrentFrame indexes both. init clears both
 * lists before a new sequence. start and nextFrame then copy the entry for the current key frame
 * to the target, so updateAnimation has nothing to do.
 */
using System.Collections.Generic;

namespace GameLib.Animation {
        
    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    // http://www.gamedev.net/topic/598955-xna-animations/
    public class FilmStripAnimation : AnimationBase {

        /// <summary>
        /// A list entry with this value leaves the target's current frame unchanged when its key
        /// frame is reached.
        /// </summary>
        public const int NO_FRAME_CHANGE = -1;

        protected FilmStripAnimationTarget mTarget;
        private List<int> mFrameIndexes;

        //------------------------------------------------------------------------------------
        public FilmStripAnimation() {
            mFrameIndexes = new List<int>();
        }

        public void animate( FilmStripAnimationTarget target, float durationPerFrame, int fromFrame, int toFrame, bool forward ) {
            init( target );
            addFrames( durationPerFrame, fromFrame, toFrame, forward );
            start();
        }

        public void init( FilmStripAnimationTarget target ) {
            mFrameIndexes.Clear();
            mTarget = target;
            // The frame list and the key frames are cleared together so that they stay in step.
            resetKeyFrames();
        }

        public override void start() {
            base.start();
            // Frames must be added before start, because an empty list has no entry at
            // mCurrentFrame to read.
            int index = mFrameIndexes[ mCurrentFrame ];
            if ( index != NO_FRAME_CHANGE ) {
                mTarget.CurrentFrame = index;
            }
        }

        //------------------------------------------------------------------------------------
        protected override void nextFrame() {
            base.nextFrame();
            // The bounds check skips the copy once the base class has advanced past the last
            // entry.
            if ( mCurrentFrame < mFrameIndexes.Count ) {
                int index = mFrameIndexes[ mCurrentFrame ];
                if ( index != NO_FRAME_CHANGE ) {
                    mTarget.CurrentFrame = mFrameIndexes[ mCurrentFrame ];
                }
            }
        }

        //------------------------------------------------------------------------------------
        protected override void updateAnimation( float totalProgress, float frameProgress ) {
            // look in NextFrame 
        }

        //------------------------------------------------------------------------------------
        public void addFrames( float durationPerFrame, int fromFrame, int toFrame, bool forward ) {
            int step = forward ? 1 : -1;
            // Moving the end one step past toFrame makes the range inclusive. From 3 to 5 forward
            // adds 3, 4 and 5, and from 5 to 3 backward stops at 2 and adds 5, 4 and 3. The loop
            // ends only on equality, so forward must match the order of the two numbers.
            toFrame += step; // decrement or increase to determine valid range in loop below
            for ( int i = fromFrame; i != toFrame; i += step ) {
                addKeyFrame( durationPerFrame, 1 );
                mFrameIndexes.Add( i );
            }
        }

    }

}
