/*
 * Shows content as a set of pages that the player flips with the left stick or D-pad and closes
 * with B or Back. Page 0 is the frame's own mLines. selectPage swaps mLines to the chosen page so
 * that the inherited Frame.draw shows it. For layout, calcInnerBounds sizes the frame to the
 * largest page plus a row of optional back, next and quit controls, and it stores mPageBounds and
 * mMaxCtrlY. setInnerPos then reads those values, and Frame.calcBoundsAndPositions calls the two
 * methods in that order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameLib.GamePad;
using GameLib.Animation;

namespace GameLib.UI {

    //------------------------------------------------------------------------------------
    // These are provided as a utility class, but it is not required that any frame be 
    // derived from this class.
    // 2D dialogs will have Matrix.Identity as their transform matrix so they will 
    // not be transformed as they are drawn.
    // Begin/End in each dialog's Draw method.
    public abstract class PagedDialog : Frame, IDialog {

        /// <summary>
        /// Vertical gap between the tallest page and the control row.
        /// </summary>
        private const float PADDING_ABOVE_ELEMS = 25;
        /// <summary>
        /// Horizontal gap counted between neighbouring controls when the row width is totalled.
        /// </summary>
        private const float PADDING_BETWEEN_ELEMS = 10;

        protected int mCurrentPageIndex;

        /// <summary>
        /// Both wrap flags start true. Flipping right from the last page goes to the first, and
        /// flipping left from the first goes to the last.
        /// </summary>
        protected bool mWrapEndToStart = true;
        protected bool mWrapStartToEnd = true;

        protected List<LineContainer> mPages;
        /// <summary>
        /// Always the newest page: the constructor points it at the first page, and addPage moves
        /// it to each page it adds.
        /// </summary>
        protected LineContainer mLastPage;

        private Vector2 mPageBounds;

        protected UIElem mBackCtrl;
        protected UIElem mNextCtrl;
        protected UIElem mQuitCtrl;
        /// <summary>
        /// Height of the tallest control. It is set in calcInnerBounds and used in setInnerPos to
        /// centre shorter controls in the row.
        /// </summary>
        private float mMaxCtrlY;

        protected string mFlipPageSoundName;
        protected string mQuitSoundName;

        protected GameBase mMyGame;

        /// <summary>
        /// getControl runs when the dialog is built. If the shared instance for a button already
        /// exists, it is marked held, so a press still down at that moment does not close this
        /// dialog until the button is released and pressed again.
        /// </summary>
        private ButtonControl mBButton = ButtonControl.getControl( ButtonControl.Bt.B );
        private ButtonControl mBackButton = ButtonControl.getControl( ButtonControl.Bt.BACK );
        private StickControl mLeftStick = StickControl.getControl( StickControl.St.LEFT_OR_DPAD );

        public int PageCount { get { return mPages.Count; } }

        public PagedDialog( 
            string flipPageSoundName,
            string quitSoundName,
            GameBase myGame ) : base( myGame ) {

            mMyGame = myGame;
            mPages = new List<LineContainer>();
            // The frame's own line container becomes page 0, so content added through Lines before
            // any selectPage lands on the first page.
            mPages.Add( mLines );
            mLastPage = mLines;
            mFlipPageSoundName = flipPageSoundName;
            mQuitSoundName = quitSoundName;
            Anchor = Anchor.CENTER;
        }

        //------------------------------------------------------------------------------------
        // IDialog interface implementation
        public virtual void showDialog() { 
            // Possible to override, but most dialogs don't need to do this.
        }

        public virtual void dialogWasHidden() { 
            // Possible to override, but most dialogs don't need to do this.
        }

        public virtual Matrix getTransformMatrix() {
            return Matrix.Identity;
        }

        // Buttons here will be those the Dialog is in charge of handling.  It might
        // also get other information.  For example, the AwardDialog will check for the 
        // selected item in the inventory dialog so it knows what award the user has 
        // chosen.
        public virtual void update( GamePadState pad, float elapsedSeconds ) {

            // Dialog must update its own background.
            if ( Background != null ) {
                Background.update( elapsedSeconds );
            }

            // Because || short-circuits, the Back control is not polled in a frame where B fires.
            if ( mBButton.isTriggered( pad, elapsedSeconds ) ||
                 mBackButton.isTriggered( pad, elapsedSeconds ) ) {

                // dialogClosed runs before the quit cue plays; a null sound name only skips the
                // cue.
                dialogClosed();
                if ( mQuitSoundName != null ) {
                    mMyGame.SoundBank.PlayCue( mQuitSoundName );
                }

            } else {
                // Left and right move one page. At either end a wrap flag decides whether to jump
                // to the other end or stay put.
                StickControl.Dir dir = mLeftStick.getStickDirection2LeftRight( pad, elapsedSeconds );
                if ( dir == StickControl.Dir.LEFT ) {
                    if ( mCurrentPageIndex > 0 ) {
                        flipPage( mCurrentPageIndex - 1 );
                    } else if ( mWrapStartToEnd ) {
                        flipPage( mPages.Count - 1 );
                    }
                } else if ( dir == StickControl.Dir.RIGHT ) {
                    if ( mCurrentPageIndex < mPages.Count - 1 ) {
                        flipPage( mCurrentPageIndex + 1 );
                    } else if ( mWrapEndToStart ) {
                        flipPage( 0 );
                    }
                }
            }
        }

        public virtual void preDraw() { }
        
        protected abstract void dialogClosed();
        
        protected virtual void flipPage( int index ) {
            selectPage( index );
            if ( mFlipPageSoundName != null ) {
                mMyGame.SoundBank.PlayCue( mFlipPageSoundName );
            }
        }

        public void addPage() {
            mLastPage = new LineContainer();
            mPages.Add( mLastPage );
        }

        /// <summary>
        /// index must lie in 0 to PageCount - 1, because the list indexer throws otherwise.
        /// Replacing mLines makes the base draw and the Lines property use the chosen page.
        /// </summary>
        public void selectPage( int index ) {
            mLines = mPages[ index ];
            mCurrentPageIndex = index;
        }

        public override void draw() {
            base.draw(); // frame will draw the selected page
            if ( mBackCtrl != null ) {
                // The back control is drawn only when going back is possible: wrapping is on, or
                // the current page is not the first. The next control mirrors this for the last
                // page.
                if ( mWrapStartToEnd || mCurrentPageIndex > 0 ) {
                    mBackCtrl.draw( mSpriteBatch );
                }
            }
            if ( mNextCtrl != null ) {
                if ( mWrapEndToStart || mCurrentPageIndex < mPages.Count - 1 ) {
                    mNextCtrl.draw( mSpriteBatch );
                }
            }
            if ( mQuitCtrl != null ) {
                mQuitCtrl.draw( mSpriteBatch );
            }
        }

        //---------------------------------------------------------------------------------------
        protected override Vector2 calcInnerBounds() {
            // Every page is measured, and the widest width and the tallest height are kept
            // separately. For example, pages of 400x200 and 300x250 give 400x250, so flipping
            // never changes the frame size.
            Vector2 retValue = Vector2.Zero;
            foreach ( LineContainer page in mPages ) {
                page.calcBounds();
                Vector2 pageSize = page.Bounds;
                retValue.X = System.Math.Max( retValue.X, pageSize.X );
                retValue.Y = System.Math.Max( retValue.Y, pageSize.Y );
            }
 
            // page controls get special handling because they are special controls.
            mMaxCtrlY = 0;
            float controlXSpanTotal = 0;
            float controlYSpaceAbove = 0;
 
            Vector2 controlBounds;
            if ( mBackCtrl != null ) {
                controlBounds = mBackCtrl.Bounds;
                controlXSpanTotal += controlBounds.X;
                mMaxCtrlY = System.Math.Max( mMaxCtrlY, controlBounds.Y );
                controlYSpaceAbove = PADDING_ABOVE_ELEMS;
            }
 
            if ( mNextCtrl != null ) {
                controlBounds = mNextCtrl.Bounds;
                controlXSpanTotal += controlBounds.X;
                mMaxCtrlY = System.Math.Max( mMaxCtrlY, controlBounds.Y );
                controlYSpaceAbove = PADDING_ABOVE_ELEMS;
                if ( mBackCtrl != null ) { // space between back and next 
                    controlXSpanTotal += PADDING_BETWEEN_ELEMS;
                }
            }

            if ( mQuitCtrl != null ) {
                controlBounds = mQuitCtrl.Bounds;
                controlXSpanTotal += controlBounds.X;
                mMaxCtrlY = System.Math.Max( mMaxCtrlY, controlBounds.Y );
                controlYSpaceAbove = PADDING_ABOVE_ELEMS;
                // Example: back 100x30, next 120x40 and quit 80x20 give a row width of 100 + 120 +
                // 10 + 80 + 10 = 320 and mMaxCtrlY = 40.
                if ( mBackCtrl != null || mNextCtrl != null ) { // space between quit & back & next 
                    controlXSpanTotal += PADDING_BETWEEN_ELEMS;
                }
            }
 
            // Only the page size is kept for setInnerPos, before the control row is added.
            mPageBounds = retValue;
 
            retValue.X = System.Math.Max( retValue.X, controlXSpanTotal );
            // With the pages above, the result is max(400, 320) by 250 + 40 + 25, which is
            // 400x315. With no controls, both additions are zero and the page size is returned.
            retValue.Y = retValue.Y + mMaxCtrlY + controlYSpaceAbove;
 
            return retValue;
        }

        protected override void setInnerPos( Vector2 pos ) {
            foreach ( LineContainer page in mPages ) {
                page.setPos( pos );
            }

            // All pages share one position, and the control row starts below the tallest page plus
            // the gap above it.
            pos.Y = pos.Y + mPageBounds.Y + PADDING_ABOVE_ELEMS;
            if ( mBackCtrl != null ) {
                Vector2 controlPos = pos;
                // Centres a shorter control in the row: a back control 30 high with mMaxCtrlY 40
                // moves down 5.
                controlPos.Y = controlPos.Y + ( mMaxCtrlY - mBackCtrl.Bounds.Y ) / 2;
                // Each control is placed across the page width with its own alignment: back on the
                // left, next on the right and quit in the centre.
                mBackCtrl.setPosInfo( controlPos, mPageBounds.X, Align.LEFT );
            }
            if ( mNextCtrl != null ) {
                Vector2 controlPos = pos;
                controlPos.Y = controlPos.Y + ( mMaxCtrlY - mNextCtrl.Bounds.Y ) / 2;
                mNextCtrl.setPosInfo( controlPos, mPageBounds.X, Align.RIGHT );
            }
            if ( mQuitCtrl != null ) {
                Vector2 controlPos = pos;
                controlPos.Y = controlPos.Y + ( mMaxCtrlY - mQuitCtrl.Bounds.Y ) / 2;
                mQuitCtrl.setPosInfo( controlPos, mPageBounds.X, Align.CENTER );
            }
        }
    }

}
