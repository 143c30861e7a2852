/*
 * Shows credits as a column of centred lines of text and images that scroll up the screen in a
 * loop until B or Back hides the dialog. Each Line records its starting y in initPos. A
 * GenericAnimation built by initAnimation drives setPos, which moves every line to its starting y
 * plus one shared offset. initAnimation must run before update, because update advances the
 * animation unconditionally. draw replaces Frame.draw, so only the credit lines are drawn, not the
 * background or the frame's own lines.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib;
using GameLib.Animation;
using GameLib.UI;
using System.Collections.Generic;
using System;
using GameLib.GamePad;

namespace GameLib.UI {

    //------------------------------------------------------------------------------------
    // http://www.codeproject.com/Articles/30098/Scrolling-component-in-XNA-game
    public class ScrollingCreditsDialogBase : Dialog2DBase {

        protected GameBase mMyGame;

        // The ScrollingCreditsDialog class is based on the Dialog2DBase class
        // which is derived from Frame.  We're going a little different route
        // here because we don't want these items to flip to a new page or have
        // a "quit" button.  Instead we want them to be scrolled past the top
        // of the view.
        protected class Line {

            /// <summary>
            /// Elements drawn side by side; addText and addImage append them in left-to-right
            /// order.
            /// </summary>
            private List<Elem> mElems;
            /// <summary>
            /// Starting y from initPos. Every scroll offset is added to this value, not to the
            /// current position.
            /// </summary>
            private float mOriYPos;

            public Line() {
                mElems = new List<Elem>();
            }

            public void draw( SpriteBatch spriteBatch ) {
                foreach ( Elem elem in mElems ) {
                    elem.draw( spriteBatch );
                }
            }

            public TextElem addText( string text, SpriteFont font, Color color ) {
                TextElem textElem = new TextElem( text, font, color );
                mElems.Add( textElem );
                return textElem;
            }

            public ImageElem addImage( Texture2D texture, Rectangle? sourceRect ) {
                ImageElem imageElem = new ImageElem( texture, sourceRect );
                mElems.Add( imageElem );
                return imageElem;
            }

            /// <summary>
            /// Height of the tallest element, or 0 for a line with no elements.
            /// </summary>
            public float getHeight() {
                float height = 0;
                foreach ( Elem elem in mElems ) {
                    height = Math.Max( height, elem.mBounds.Y );
                }
                return height;
            }

            public void initPos( float y ) {
                mOriYPos = y;

                // Want to center line, so we need to know the size of the line and
                // all its elements before placing.
                float totalWidth = 0;
                foreach ( Elem elem in mElems ) {
                    totalWidth += elem.mBounds.X;
                }

                // Centres the line on x 640, half of a 1280-wide screen. Each element's x is its
                // centre because its origin is half its size. Widths of 200 and 100 give a total
                // of 300, a start of 490, and centres at 590 and 740.
                float xPos = 640f - ( totalWidth / 2.0f );
                foreach ( Elem elem in mElems ) {
                    // y is the center of the tallest element in the set
                    elem.mPos.Y = y;
                    elem.mPos.X = xPos + ( elem.mBounds.X / 2.0f );
                    xPos += elem.mBounds.X;
                }
            }

            public void setYPosOffset( float offset ) {
                // Every element gets the same y, so elements of different heights stay centred on
                // one line.
                float ypos = mOriYPos + offset;
                foreach ( Elem elem in mElems ) {
                    elem.mPos.Y = ypos;
                }
            }

        }

        protected abstract class Elem {

            public Vector2 mPos;
            public Vector2 mBounds;
            public Color mColor;
            public Vector2 mOrigin;

            public abstract void draw( SpriteBatch spriteBatch );

            protected Elem( Vector2 bounds ) {
                mBounds = bounds;
                // The origin is half the size rounded to whole pixels, so mPos is the element's
                // centre. Math.Round rounds halves to even, so bounds of 101x31 give an origin of
                // 50x16.
                mOrigin.X = (float)Math.Round( mBounds.X / 2.0f );
                mOrigin.Y = (float)Math.Round( mBounds.Y / 2.0f );
            }

        }

        protected class TextElem : Elem {

            public string mText;
            public SpriteFont mFont;
            /// <summary>
            /// Scale is applied only when drawing. mBounds and mOrigin are measured unscaled, so
            /// line layout ignores the scale.
            /// </summary>
            public float mScale = 1;

            /// <summary>
            /// Size is measured once from the font, so changing mText later leaves mBounds and
            /// mOrigin at the old size.
            /// </summary>
            public TextElem( string text, SpriteFont font, Color color ) : base( font.MeasureString( text ) ) {
                mText = text;
                mFont = font;
                mColor = color;
            }

            public override void draw( SpriteBatch spriteBatch ) {
                spriteBatch.DrawString( mFont, mText, mPos, mColor, 0, mOrigin, mScale, SpriteEffects.None, 0 );
            }

        }

        protected class ImageElem : Elem {

            public Texture2D mTexture;
            public Rectangle? mSourceRect;

            /// <summary>
            /// Size comes from the source rectangle when one is given, and otherwise from the whole
            /// texture.
            /// </summary>
            public ImageElem( Texture2D texture, Rectangle? sourceRect ) : base( ( sourceRect.HasValue ? new Vector2( sourceRect.Value.Width, sourceRect.Value.Height ) : new Vector2( texture.Width, texture.Height ) ) ) {
                mTexture = texture;
                mSourceRect = sourceRect;
                // White draws the image in its own colours.
                mColor = Color.White;
            }

            public override void draw( SpriteBatch spriteBatch ) {
                spriteBatch.Draw( mTexture, mPos, mSourceRect, mColor, 0, mOrigin, 1, SpriteEffects.None, 0 );
            }
        }

        private List<Line> mCreditLines;
        private GenericAnimation mMoveAnimation;

        /// <summary>
        /// As with other dialogs, getting an existing shared control marks it held, so a B or Back
        /// press still down when the dialog is built does not close it.
        /// </summary>
        private ButtonControl mBButton = ButtonControl.getControl( ButtonControl.Bt.B );
        private ButtonControl mBackButton = ButtonControl.getControl( ButtonControl.Bt.BACK );

        public ScrollingCreditsDialogBase( 
            string selectSoundName,
            GameBase myGame ) : base( selectSoundName, myGame ) {

            mMyGame = myGame;
            mCreditLines = new List<Line>();
        }

        protected void initAnimation( 
            float duration,
            float topOffset,
            float creditsHeight ) {

            // We add a bit of height to allow the fade to complete at the same time the top
            // stuff is passing completely off the screen.
            mMoveAnimation = new GenericAnimation();
            mMoveAnimation.change( 
                new SetValueDelegate( setPos ),
                duration,
                1f,
                0,
                new float[] { topOffset - creditsHeight - 720f } );
            // Looping makes the scroll repeat rather than stop at the final offset.
            mMoveAnimation.Loop = true;
        }

        public override void update( GamePadState pad, float elapsedSeconds ) {

            mMoveAnimation.update( elapsedSeconds );

            if ( mBButton.isTriggered( pad, elapsedSeconds ) ||
                 mBackButton.isTriggered( pad, elapsedSeconds ) ) {

                // Hides this dialog through the game's dialog list, then plays the select cue.
                mMyGame.Dialogs.hideCurrentDialog();
                mMyGame.SoundBank.PlayCue( mSelectSoundName );
            }
        }

        /// <summary>
        /// Draws only the credit lines and skips the background and the lines that Frame.draw would
        /// draw.
        /// </summary>
        public override void draw() {
            foreach ( Line line in mCreditLines ) {
                line.draw( mSpriteBatch );
            }
        }

        public void setPos( float value ) {
            foreach ( var line in mCreditLines ) {
                line.setYPosOffset( value );
            }
        }

        /// <summary>
        /// Each addLine call makes a one-element line and appends it to the scroll. The returned
        /// line can take more elements, and its position is set only by initPos.
        /// </summary>
        protected Line addLine( string text, SpriteFont font, Color color ) {
            Line line = new Line();
            line.addText( text, font, color );
            mCreditLines.Add( line );
            return line;
        }

        protected Line addLine( Texture2D texture, Rectangle? sourceRect ) {
            Line line = new Line();
            line.addImage( texture, sourceRect );
            mCreditLines.Add( line );
            return line;
        }
    }

}
