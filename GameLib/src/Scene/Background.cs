/*
 * Clears the screen to a background color, draws a list of sprites over it, and advances its own
 * animation container on each update. The sprite list and the animation update share one lock. A
 * sprite added or removed through the public methods therefore cannot change the list while Update
 * or Draw holds it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GameLib.IO;
using GameLib.Animation;

namespace GameLib.Scene
{
    /// <summary>
    /// Background clears the screen with a color and draws its sprites.
    /// </summary>
    public class Background : DrawableGameComponent
    {
        protected Color mColor;
        protected SpriteBatch mSpriteBatch;
        protected AnimationContainer mAnimations;
        private List<Sprite> mSprites;
        /// <summary>
        /// Guards mSprites and the animation update; every public member takes it.
        /// </summary>
        private object SYNC = new object();

        #region Public interface

        public Background(Color color, GameBase myGame) : base(myGame)
        {
            mColor = color;
            mSprites = new List<Sprite>();
            mAnimations = new AnimationContainer();
            mSpriteBatch = myGame.SpriteBatch;
            // DrawOrder 10 is lower than FrameContainer's 10000, so this component is drawn before
            // the frames.
            this.DrawOrder = 10;
            this.UpdateOrder = 10;
        }

        public override void Update(GameTime gameTime)
        {
            lock (SYNC)
            {
                mAnimations.update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            lock (SYNC)
            {
                // Clears the whole back buffer, so anything drawn earlier in the frame is wiped.
                mSpriteBatch.GraphicsDevice.Clear(mColor);

                mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                
                // Sprites draw in list order with immediate sorting, so later-added sprites appear
                // over earlier ones; sprites with alpha of zero or below are skipped.
                for (int i = 0; i < mSprites.Count; i++)
                {
                    Sprite sprite = mSprites[i];
                    if (sprite.Alpha > 0)
                    {
                        mSprites[i].draw(mSpriteBatch);
                    }
                }

                mSpriteBatch.End();
            }
        }

        public int getSpriteCount()
        {
            int count;
            lock (SYNC)
            {
                count = mSprites.Count;
            }
            return count;
        }

        public Sprite getSprite(int index)
        {
            Sprite spr;
            lock (SYNC)
            {
                // An index outside 0 to Count-1 makes the list throw ArgumentOutOfRangeException.
                spr = mSprites[index];
            }
            return spr;
        }

        public void addSprite(Sprite sprite)
        {
            lock (SYNC)
            {
                mSprites.Add(sprite);
            }
        }

        public void removeSprite(int index)
        {
            lock (SYNC)
            {
                mSprites.RemoveAt(index);
            }
        }

        public void removeSprite(Sprite sprite)
        {
            lock (SYNC)
            {
                // Removes only the first occurrence; a sprite not in the list is ignored.
                mSprites.Remove(sprite);
            }
        }

        public void removeSprites()
        {
            lock (SYNC)
            {
                mSprites.Clear();
            }
        }
        #endregion
    }

}
