/*
 * Draws a background texture at a position, with a tint that starts white and fully opaque. update
 * forwards the elapsed time to an optional move animation and an optional alpha animation. Each is
 * assigned through a write-only property, and either may be left null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content; 
using GameLib.Animation;

namespace GameLib.UI {
    public class BackgroundImage : MoveAnimationTarget2D, AlphaAnimationTarget {
        private Color mColor = Color.White;
        private Texture2D mTexture;
        protected float mAlpha = 1.0f;
        private Vector2 mPos;
        private MoveAnimation2D mMoveAnimation;
        private AlphaAnimation mAlphaAnimation;

        public BackgroundImage(ContentManager content, string name) {
            mTexture = content.Load<Texture2D>(name);
        }

        public void setPos(float x, float y) {
            mPos.X = x;
            mPos.Y = y;
        }

        public void draw(SpriteBatch spriteBatch) {
            // Draws at the texture's own size with no rotation, scaling or origin offset, so mPos
            // is the top-left corner.
            spriteBatch.Draw(mTexture, mPos, mColor);
        }

        public void update(float elapsedSeconds) {
            if (mMoveAnimation != null) {
                mMoveAnimation.update(elapsedSeconds);
            }
            if (mAlphaAnimation != null) {
                mAlphaAnimation.update(elapsedSeconds);
            }
        }

        public Vector2 Pos {
            get {
                return mPos;
            }
        }

        public float Alpha {
            get {
                return this.mAlpha;
            }
            set {
                mAlpha = value;
                // Rebuilds the colour with the new alpha byte while red, green and blue stay as
                // they were; 0.5 gives 127.
                mColor = new Color(mColor.R, mColor.G, mColor.B, (byte)(value * 255));
            }
        }

        public MoveAnimation2D MoveAnimation {
            set {
                this.mMoveAnimation = value;
            }
        }

        public AlphaAnimation AlphaAnimation {
            set {
                this.mAlphaAnimation = value;
            }
        }
    }
}
