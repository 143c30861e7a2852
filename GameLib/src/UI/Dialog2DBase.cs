using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Animation;
using GameLib;

namespace GameLib.UI {
    //------------------------------------------------------------------------------------
    // These are provided as a utility class, but it is not required that any frame be 
    // derived from this class.
    // 2D dialogs will have Matrix.Identity as their transform matrix so they will 
    // not be transformed as they are drawn.
    // Begin/End in each dialog's Draw method.
    public abstract class Dialog2DBase : Frame, IDialog {

        protected string mSelectSoundName;
        protected Matrix mTransformMatrix;
        protected IAnimation mShowAnimation;
        protected IAnimation mHideAnimation;

        public Matrix TransformationMatrix { get { return mTransformMatrix; } set { mTransformMatrix = value; } }

        /// <summary>
        /// Registered with startOnShow false, so startAnimations( true ) leaves it alone and
        /// showDialog starts it. Registration also lets updateAnimations advance it.
        /// </summary>
        public IAnimation ShowAnimation {
            get { return mShowAnimation; }
            set {
                mShowAnimation = value;
                addAnimation( mShowAnimation, false );
            }
        }

        /// <summary>
        /// Also registered with startOnShow false, so only startAnimations( false ) or an explicit
        /// start runs it.
        /// </summary>
        public IAnimation HideAnimation {
            get { return mHideAnimation; }
            set {
                mHideAnimation = value;
                addAnimation( mHideAnimation, false );
            }
        }

        /// <summary>
        /// Centered by default with an identity transform, so the dialog draws untransformed unless
        /// TransformationMatrix is set.
        /// </summary>
        public Dialog2DBase( string selectSoundName, GameBase myGame ) : base( myGame ) {
            mSelectSoundName = selectSoundName;
            Anchor = Anchor.CENTER;
            mTransformMatrix = Matrix.Identity;
        }

        //------------------------------------------------------------------------------------
        // IDialog interface implementation
        public virtual void showDialog() {
            if ( mShowAnimation != null ) {
                mShowAnimation.start();
            }
        }

        public virtual void dialogWasHidden() { }

        // Buttons here will be those the Dialog is in charge of handling.  It might
        // also get other information.  For example, the AwardDialog will check for the 
        // selected item in the inventory dialog so it knows what award the user has 
        // chosen.
        public virtual void update( GamePadState pad, float elapsedSeconds ) {

            // Dialog must update its own background.
            UIBackground background = Background;
            if ( background != null ) {
                background.update( elapsedSeconds );
            }
        }

        public virtual void preDraw() { }

        public virtual Matrix getTransformMatrix() {
            return mTransformMatrix;
        }

    }

}
