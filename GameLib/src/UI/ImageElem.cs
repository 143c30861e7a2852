/*
 * Draws a texture, or a source rectangle of it, as a UI element stretched to a set size, then
 * draws any attached text blocks over it. The constructors load or take the texture, default the
 * source to the whole texture and the size to the texture size, and put the origin at the rounded
 * centre. calculatePos and setPos build the scaled destination rectangle and reposition the texts
 * from the element's position. draw then renders the texture and the texts. Setting Alpha passes
 * the value on to every text.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameLib.UI
{
    public class ImageElem : AtomicElem
    {
        #region Fields

        private Texture2D mTexture;
        /// <summary>
        /// The part of the texture that is drawn, in texels.
        /// </summary>
        private Rectangle mSourceRect;
        /// <summary>
        /// The on-screen target. Its X and Y are the point where mOrigin lands, while its size is
        /// mBounds times mScale.
        /// </summary>
        private Rectangle mDestinationRect;
        /// <summary>
        /// Stays null until the first addText.
        /// </summary>
        private List<TextInfo> mTexts;

        private SpriteEffects mSpriteEffects;

        #endregion

	    #region Properties

        public SpriteEffects SpriteEffects
        {
            get { return mSpriteEffects; }
            set { mSpriteEffects = value; }
        }

        public override float Alpha
        {
            set 
            { 
                base.Alpha = value;
                if (mTexts != null)
                {
                    foreach (TextInfo text in mTexts)
                    {
                        text.mText.Alpha = value;
                    }
                }
            }
        }

		#endregion

        #region Constructors

        #region Other overloads
        public ImageElem(string textureName, Color color, ContentManager content)
            : this(content.Load<Texture2D>(textureName), color)
        {
        }

        public ImageElem(string textureName, Rectangle sourceRect, Color color, ContentManager content)
            : this(content.Load<Texture2D>(textureName), sourceRect, color)
        {
        }

        public ImageElem(string textureName, float width, float height, Color color, ContentManager content)
            : this(content.Load<Texture2D>(textureName), width, height, color)
        {
        }

        /// <summary>
        /// A width of -1 tells the main constructor to use the texture's own size.
        /// </summary>
        public ImageElem(Texture2D texture, Color color)
            : this(texture, -1, -1, color)
        {
        }

        /// <summary>
        /// Sizes the element from the rectangle. The main constructor first sets the source to the
        /// whole texture, and this body then replaces it.
        /// </summary>
        public ImageElem(Texture2D texture, Rectangle sourceRect, Color color)
            : this(texture, sourceRect.Width, sourceRect.Height, color)
        {
            mSourceRect = sourceRect;
        }

        #endregion
        /// <summary>
        /// Initializes the new ImageElem.
        /// </summary>
        /// <param name="texture">The texture this element is based on.</param>
        /// <param name="width">The width of the element.</param>
        /// <param name="height">The height of the element.</param>
        /// <param name="color">The color tint to use when drawing the element.</param>
        public ImageElem(Texture2D texture, float width, float height, Color color)
            : base(color)
        {
            mTexture = texture;

            mSourceRect = new Rectangle(0, 0, mTexture.Width, mTexture.Height);

            // Only the width is checked, so when it is -1 the height argument is ignored.
            if (width == -1)
            {
                setSize(mTexture.Width, mTexture.Height);
            }
            else
            {
                setSize(width, height);
            }

            // The origin is half the size, rounded to even. Example: 101 by 50 gives 50.5 and 25,
            // and 50.5 rounds to 50, so the origin is (50, 25).
            mOrigin = new Vector2((float)Math.Round(mBounds.X / 2), (float)Math.Round(mBounds.Y / 2));
        }

        #endregion

        #region Property Setters

        /// <summary>
        /// Changes only mBounds. The destination rectangle picks up the new size on the next
        /// calculatePos or setPos.
        /// </summary>
        public void setSize(float width, float height)
        {
            mBounds.X = width;
            mBounds.Y = height;
        }

        #endregion

        #region Text

        /// <summary>
        /// Adds a new piece of text to the element.
        /// </summary>
        /// <param name="text">the text to add to the element</param>
        /// <param name="pos">the internal position of the text, origin (0, 0) is the upper left corner of the element</param>
        /// <param name="font">the font the text is to be rendered in</param>
        /// <param name="fontScale">the scale of the text</param>
        /// <param name="color">the color of the text</param>
        /// <param name="anchor">the anchor of the text, (left, top)-corner etc</param>
        public void addText(string text, Vector2 pos, SpriteFont font, float fontScale, Color color, Anchor anchor)
        {
            // Wraps the plain string in a left-aligned LineContainer so that both overloads store
            // texts the same way.
            LineContainer lineContainer = new LineContainer();
            lineContainer.setTextAttributes(font, fontScale, color, Align.LEFT);
            lineContainer.addText(text);
            addText(lineContainer, pos, anchor);
        }

        /// <summary>
        /// Adds a new piece of text to the element.
        /// </summary>
        /// <param name="text">the text to add to the element</param>
        /// <param name="pos">the internal position of the text, origin (0, 0) is the upper left corner of the element</param>
        /// <param name="anchor">the anchor of the text, (left, top)-corner etc</param>
        public void addText(LineContainer text, Vector2 pos, Anchor anchor)
        {
            if (mTexts == null)
            {
                mTexts = new List<TextInfo>();
            }

            // Bounds are measured now because setTextsPos needs them to apply the anchor.
            text.calcBounds();

            // The text is not placed until the next calculatePos or setPos.
            mTexts.Add(new TextInfo(text, pos, anchor));
        }

        #endregion

        #region Update Loop

        /// <summary>
        /// mPos becomes the element's centre. Example: with mOriPos.X 10, a width of 100 and a
        /// parent width of 400, LEFT gives 60, CENTER gives 210 and any other alignment gives 360,
        /// which puts the right edge at the parent's right. The top always sits at mOriPos.Y. The
        /// scale is applied to the size but not to these offsets.
        /// </summary>
        protected override void calculatePos()
        {
            if (mParentAlign == Align.LEFT)
            {
                mPos.X = mOriPos.X + mBounds.X / 2;
            }
            else if (mParentAlign == Align.CENTER)
            {
                mPos.X = mOriPos.X + mParentWidth / 2;
            }
            else
            {
                mPos.X = mOriPos.X + mParentWidth - mBounds.X / 2;
            }
            mPos.Y = mOriPos.Y + mBounds.Y / 2;

            mDestinationRect.X = (int)Math.Round(mPos.X);
            mDestinationRect.Y = (int)Math.Round(mPos.Y);
            mDestinationRect.Width = (int)Math.Round(mBounds.X * mScale);
            mDestinationRect.Height = (int)Math.Round(mBounds.Y * mScale);

            if (mTexts != null)
            {
                setTextsPos();
            }
        }

        public override void setPos(float x, float y)
        {
            base.setPos(x, y);

            // Takes the base class's rounded position here instead of rounding mPos as
            // calculatePos does.
            mDestinationRect.X = (int)mRoundedPos.X;
            mDestinationRect.Y = (int)mRoundedPos.Y;
            mDestinationRect.Width = (int)Math.Round(mBounds.X * mScale);
            mDestinationRect.Height = (int)Math.Round(mBounds.Y * mScale);

            if (mTexts != null)
            {
                setTextsPos();
            }
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            // mOrigin is in element units, but SpriteBatch expects the origin in source texels, so
            // it is scaled by source size over bounds. Example: bounds of 200 by 100 with a 100 by
            // 50 source map an origin of (100, 50) to (50, 25).
            Vector2 sourceOrigin = new Vector2(mOrigin.X * mSourceRect.Width / mBounds.X, mOrigin.Y * mSourceRect.Height / mBounds.Y);
            spriteBatch.Draw(mTexture, mDestinationRect, mSourceRect, mColor, mRotation, sourceOrigin, mSpriteEffects, 0);
            if (mTexts != null)
            {
                foreach (TextInfo text in mTexts)
                {
                    text.mText.draw(spriteBatch);
                }
            }
        }

        private void setTextsPos()
        {
            foreach (TextInfo text in mTexts)
            {
                // mPos minus mOrigin is the element's top-left corner, and the text's internal
                // offset is added to that. Texts ignore the element's scale and rotation.
                Vector2 pos = mPos - mOrigin + text.mInternalPos;

                // Shifts the point so the chosen corner or edge of the text lands on it. Example:
                // CENTER with text bounds of 80 by 20 moves the point by (-40, -10). Anchors with
                // no case leave the point as the text's top-left.
                switch (text.mAnchor)
                {
                    case Anchor.LEFT:
                        pos.Y -= text.mText.Bounds.Y / 2;
                        break;
                    case Anchor.BOTTOM_LEFT:
                        pos.Y -= text.mText.Bounds.Y;
                        break;
                    case Anchor.CENTER:
                        pos.X -= text.mText.Bounds.X / 2;
                        pos.Y -= text.mText.Bounds.Y / 2;
                        break;
                    case Anchor.TOP_CENTER:
                        pos.X -= text.mText.Bounds.X / 2;
                        break;
                    case Anchor.BOTTOM_CENTER:
                        pos.X -= text.mText.Bounds.X / 2;
                        pos.Y -= text.mText.Bounds.Y;
                        break;
                    case Anchor.RIGHT:
                        pos.X -= text.mText.Bounds.X;
                        pos.Y -= text.mText.Bounds.Y / 2;
                        break;
                    case Anchor.TOP_RIGHT:
                        pos.X -= text.mText.Bounds.X;
                        break;
                    case Anchor.BOTTOM_RIGHT:
                        pos.X -= text.mText.Bounds.X;
                        pos.Y -= text.mText.Bounds.Y;
                        break;
                }
                text.mText.setPos(pos);
            }
        }

        #endregion

        #region Conatiner Class

        /// <summary>
        /// A value type whose mText field refers to the LineContainer, so setting its position
        /// inside foreach reaches the stored text.
        /// </summary>
        protected struct TextInfo
        {
            public LineContainer mText;
            public Vector2 mInternalPos;
            public Anchor mAnchor;

            public TextInfo(LineContainer text, Vector2 internalPos, Anchor anchor)
            {
                mText = text;
                mInternalPos = internalPos;
                mAnchor = anchor;
            }
        }

        #endregion
    }
}
