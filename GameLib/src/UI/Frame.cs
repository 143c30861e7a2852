using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Animation;

namespace GameLib.UI {
    // A frame is composed of one or more lines of text; each line can contain both text and images.
    // Frame contains the Draw method for all contained items, but the containing class must 
    // handle the Update (because the containing class typically gets input from a game pad and 
    // passes key information to the frame).
    // Frame can be used for both full screen frames (frame that a player sees when the game starts)
    // or for a floating frame (a frame that appears over the top of another frame, such as a 
    // dialog box).
    // Full screen frame has a Position of ( 0, 0 ).  Its size is the full screen.
    // A floating frame has a specific x and y position and a size.
    // A frame can contain one or more strings to display text.  If the frame contains more than one 
    // pieces of text, each piece of text will appear on its own line.  Multiple sets of strings can
    // be added to the same frame to create multiple pages.
    public class Frame : AlphaAnimationTarget {

        protected SpriteBatch mSpriteBatch;
       
        /// <summary>
        /// Pairs an animation with whether startAnimations( true ) should start it.
        /// </summary>
        private struct AnimationInfo {
            public IAnimation mAnimation;
            public bool mStartOnShow;
            public AnimationInfo( IAnimation animation, bool startOnShow ) {
                mAnimation = animation;
                mStartOnShow = startOnShow;
            }
        }
        /// <summary>
        /// Created on the first addAnimation; null means the frame has no animations.
        /// </summary>
        private List<AnimationInfo> mAnimations;
       
        protected float mPadding;
        protected LineContainer mLines;
        private Anchor mAnchor;
        private UIBackground mBackground;

        public float Padding { 
            get { return mPadding; } 
            set { mPadding = value; } 
        }
        public LineContainer Lines { get { return mLines; } }
        public Anchor Anchor { get { return mAnchor; } set { mAnchor = value; } }
        public UIBackground Background { 
            get { return mBackground; } 
            // Layout is recomputed at once from the current lines, anchor and padding. Per the
            // note on calcBoundsAndPositions, this overrides destinations of running animations.
            set {
                mBackground = value;
                calcBoundsAndPositions();
            }
        } 

        // IAlphaAnimation interface implementation
        public virtual float Alpha {
            // With a background, the reported alpha is the background's. The setter keeps
            // background and lines in step.
            get {
                if ( mBackground == null ) {
                    return mLines.Alpha;
                } else {
                    return mBackground.Alpha;
                }
            }
            set {
                if ( mBackground != null ) {
                    mBackground.Alpha = value;
                }
                mLines.Alpha = value;
            }
        }

        public Frame( GameBase myGame ) : this( myGame, null ) { }
        /// <summary>
        /// The frame registers itself only when a container is given. Padding defaults to 64 and
        /// the anchor to top-left.
        /// </summary>
        public Frame( GameBase myGame, FrameContainer container ) {
            mLines = new LineContainer();
            mSpriteBatch = myGame.SpriteBatch;
            mAnchor = Anchor.TOP_LEFT;
            mPadding = 64;
            if ( container != null ) {
                container.registerFrame( this );
            }
        }

        //----------------------------------------------------------------------------------------
        // needed to make any animations within the frame run.  
        // Sub classes should also call this to get any animation manager 
        // controlled animations (if any) to update.
        public virtual void updateAnimations( float elapsedSeconds ) {
            // Only animations registered through addAnimation advance here; without this call they
            // never progress.
            if ( mAnimations != null ) {
                foreach ( AnimationInfo info in mAnimations ) {
                    info.mAnimation.update( elapsedSeconds );
                }
            }
        }

        //---------------------------------------------------------------------------------------
        // Overide for more complicated frames.
        public virtual void draw() {
            if ( mBackground != null ) {
                mBackground.draw( mSpriteBatch );
            }
            mLines.draw( mSpriteBatch );
        }

        public void addAnimation( IAnimation animation, bool startOnShow ) {
            if ( mAnimations == null ) {
                mAnimations = new List<AnimationInfo>();
            }
            mAnimations.Add( new AnimationInfo( animation, startOnShow ) );
        }

        // Passing true for startOnShowAnimations only starts animations which have 
        // been set to animate when the frame is first shown.
        public void startAnimations( bool onlyStartOnShowAnimations ) {
            if ( mAnimations != null ) {
                foreach ( AnimationInfo info in mAnimations ) {
                    // With true, only entries flagged startOnShow start; with false, every entry
                    // starts.
                    if ( !onlyStartOnShowAnimations || info.mStartOnShow ) {
                        info.mAnimation.start();
                    }
                }
            }
        }

        // stop all attached animations.
        public void stopAnimations() {
            if ( mAnimations != null ) {
                foreach ( AnimationInfo info in mAnimations ) {
                    info.mAnimation.stop();
                }
            }
        }

        // Based on the anchor and size of the frame, this function calculates frame position.
        // Call this once after the frame has been created and the screen size has been 
        // set.  Calling it multiple times could interupt animations because the Background
        // object and the Lines object will have the setDestination call which will overide 
        // the animation destinations.
        // This function puts the text at the upper/left corner of the frame.  The text can 
        // be positioned differently within the frame after this call by adjusting the positions 
        // on individual texts.
        public void calcBoundsAndPositions() {
            // The screen is taken as 1280 by 720. Top anchors sit 5 pixels above the padding line
            // and bottom anchors 5 below it. With padding 64 and an inner size of 400 by 200,
            // CENTER gives ( 440, 260 ), TOP_RIGHT ( 816, 59 ) and BOTTOM_LEFT ( 64, 461 ).
            Vector2 innerFrameDimensions = calcInnerBounds();
            Vector2 innerFramePos;
            switch ( mAnchor ) {
                // Any anchor value not listed is placed as top-left.
                default:
                case Anchor.TOP_LEFT:
                    innerFramePos = new Vector2( mPadding, mPadding - 5 );
                    break;
                case Anchor.TOP_CENTER:
                    innerFramePos = new Vector2( ( 1280f - innerFrameDimensions.X ) / 2.0f, mPadding - 5 );
                    break;
                case Anchor.TOP_RIGHT:
                    innerFramePos = new Vector2( 1280f - innerFrameDimensions.X - mPadding, mPadding - 5 );
                    break;
                case Anchor.LEFT:
                    innerFramePos = new Vector2( mPadding, ( 720f - innerFrameDimensions.Y ) / 2.0f );
                    break;
                case Anchor.CENTER:
                    innerFramePos = new Vector2( ( 1280f - innerFrameDimensions.X ) / 2.0f, ( 720f - innerFrameDimensions.Y ) / 2.0f );
                    break;
                case Anchor.RIGHT:
                    innerFramePos = new Vector2( 1280f - innerFrameDimensions.X - mPadding, ( 720f - innerFrameDimensions.Y ) / 2.0f );
                    break;
                case Anchor.BOTTOM_LEFT:
                    innerFramePos = new Vector2( mPadding, 720f - innerFrameDimensions.Y - mPadding + 5 );
                    break;
                case Anchor.BOTTOM_CENTER:
                    innerFramePos = new Vector2( ( 1280f - innerFrameDimensions.X ) / 2.0f, 720f - innerFrameDimensions.Y - mPadding + 5 );
                    break;
                case Anchor.BOTTOM_RIGHT:
                    innerFramePos = new Vector2( 1280f - innerFrameDimensions.X - mPadding, 720f - innerFrameDimensions.Y - mPadding + 5 );
                    break;
            }

            // The background gets the same position and size as the inner area.
            if ( mBackground != null ) {
                mBackground.setDestination( innerFramePos, innerFrameDimensions );
            }
            // Subclasses that override calcInnerBounds and setInnerPos rely on this order: bounds
            // are computed first, then positions.
            setInnerPos( innerFramePos );
        }

        //---------------------------------------------------------------------------------------
        // The return value for this function, indicates the inside area where 
        // UI could be drawn.  Does not include the background or padding.  
        // Overide to specify the dimensions needed for a specific frame.
        protected virtual Vector2 calcInnerBounds() {
            mLines.calcBounds();
            return mLines.Bounds;
        }

        //----------------------------------------------------------------------------------------
        // Overide this if implementing a more complicated frame.
        protected virtual void setInnerPos( Vector2 pos ) {
            mLines.setPos( pos );
        }
    }

}
