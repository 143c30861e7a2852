/*
 * Draws a textured 2D sprite by passing its stored state unchanged to SpriteBatch.Draw: texture,
 * source rectangle, position, origin, rotation, uniform scale and tint. setTexture puts the origin
 * at the centre of the drawn area, so position, rotation and scaling refer to that centre. Color
 * and Alpha are two views of one tint, and each setter updates the other.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameLib.Animation;

namespace GameLib.Scene {
    public class Sprite : ISprite, ColorAnimationTarget, AlphaAnimationTarget, RotateAnimationTarget2D, UniformScaleAnimationTarget, MoveAnimationTarget2D {
        /// <summary>
        /// Null after the protected constructor until setTexture runs; draw, Width, Height,
        /// TextureWidth and TextureHeight all read it.
        /// </summary>
        protected Texture2D mTexture;
        /// <summary>
        /// When null, the whole texture is drawn.
        /// </summary>
        protected Rectangle? mSourceRect;
        protected float mScale = 1.0f;
        protected float mRotation = 0.0f;
        protected Color mColor;
        /// <summary>
        /// Alpha from 0 to 1, kept in step with mColor.A by the constructors and the Color and
        /// Alpha setters; subclasses that write mColor directly must update it themselves.
        /// </summary>
        protected float mAlpha;
        protected Vector2 mOrigin;
        protected Vector2 mPos;

        public Sprite(String textureName, Vector2 pos, Color color, ContentManager content) {
            setTexture(textureName, null, content);
            mPos = pos;
            mColor = color;
            mAlpha = (float)color.A / 255.0f;
        }

        public Sprite(String textureName, Vector2 pos, Rectangle sourceRect, Color color, ContentManager content) {
            setTexture(textureName, sourceRect, content);
            mPos = pos;
            mColor = color;
            mAlpha = (float)color.A / 255.0f;
        }

        /// <summary>
        /// Leaves the texture unset and the colour at its default, for subclasses that fill in
        /// their state later.
        /// </summary>
        protected Sprite() {
        }

        public void setTexture(String textureName, ContentManager content) {
            setTexture(content.Load<Texture2D>(textureName), null);
        }

        public void setTexture(String textureName, Rectangle? sourceRect, ContentManager content) {
            setTexture(content.Load<Texture2D>(textureName), sourceRect);
        }

        public void setTexture(Texture2D texture, Rectangle? sourceRect) {
            mTexture = texture;
            mSourceRect = sourceRect;
            if (mSourceRect.HasValue) {
                // The origin is the centre rounded to whole pixels; Math.Round sends halves to the
                // even neighbour, so a width of 33 gives 16 and a width of 35 gives 18.
                mOrigin.X = (float) Math.Round(mSourceRect.Value.Width / 2.0);
                mOrigin.Y = (float) Math.Round(mSourceRect.Value.Height / 2.0);
            } else {
                // Without a source rectangle the texture is dereferenced, so a null texture throws
                // here.
                mOrigin.X = (float) Math.Round(mTexture.Width / 2.0);
                mOrigin.Y = (float) Math.Round(mTexture.Height / 2.0);
            }
        }

        public void draw(SpriteBatch spriteBatch) {
            // mPos is where the origin lands on screen, rotation and scale are applied around it,
            // and layer depth is fixed at 0.
            spriteBatch.Draw(mTexture, mPos, mSourceRect, mColor, mRotation, mOrigin, mScale, SpriteEffects.None, 0.0f);
        }

        public void draw(SpriteBatch spriteBatch, SpriteEffects effects) {
            spriteBatch.Draw(mTexture, mPos, mSourceRect, mColor, mRotation, mOrigin, mScale, effects, 0.0f);
        }

        public void setPos(float x, float y) {
            mPos.X = x;
            mPos.Y = y;
        }

        public Vector2 Pos {
            get {
                return mPos;
            }
            set {
                mPos = value;
            }
        }

        public Vector2 Origin {
            get {
                return mOrigin;
            }
            set {
                mOrigin = value;
            }
        }

        public float Rotation {
            get {
                return mRotation;
            }
            set {
                mRotation = value;
            }
        }

        public float Scale {
            get {
                return mScale;
            }
            set {
                mScale = value;
            }
        }

        public Color Color {
            get {
                return mColor;
            }
            set {
                mColor = value;
                // An alpha byte of 128 gives mAlpha of about 0.502.
                mAlpha = mColor.A / 255.0f;
            }
        }

        public float Alpha {
            get {
                return mAlpha;
            }
            set {
                mAlpha = value;
                // Keeps the red, green and blue bits of the packed value and replaces its top byte
                // with the alpha; 0.5 becomes 127 because the cast truncates 127.5.
                mColor.PackedValue = (mColor.PackedValue & 0x00FFFFFFu) + ((uint)(value * 255) << 24);
            }
        }

        /// <summary>
        /// Breite nach Anwendung der SourceRectangles
        /// </summary>
        public int Width {
            get {
                // Comparing the nullable rectangle with null tests whether a source rectangle is
                // set.
                if (mSourceRect == null) {
                    return mTexture.Width;
                } else {
                    return mSourceRect.Value.Width;
                }
            }
        }

        /// <summary>
        /// Höhe nach Anwendung der SourceRectangles
        /// </summary>
        public int Height {
            get {
                if (mSourceRect == null) {
                    return mTexture.Height;
                } else {
                    return mSourceRect.Value.Height;
                }
            }
        }

        /// <summary>
        /// Breite ohne Anwendung der SourceRectangles
        /// </summary>
        public int TextureWidth {
            get {
                return mTexture.Width;
            }
        }

        /// <summary>
        /// Höhe ohne Anwendung der SourceRectangles
        /// </summary>
        public int TextureHeight {
            get {
                return mTexture.Height;
            }
        }

    }
}
