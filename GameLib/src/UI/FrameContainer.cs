using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.UI
{
    /// <summary>
    /// <para>The FrameContainer manages drawing and updating of frames. All frames that
    /// should be updated and drawn must be added to the container. A frame that has
    /// been added do not need to be drawn. Frames can be "visible" or "hidden". Hidden
    /// frames are not drawn or updated but still added to the container.</para>
    /// </summary>
    public class FrameContainer : DrawableGameComponent
    {
        private List<Frame> mVisibleFrames;
        private List<Frame> mHiddenFrames;
        private SpriteBatch mSpriteBatch;

        /// <summary>
        /// Creates a FrameContainer.
        /// </summary>
        /// <param name="myGame">The Game object.</param>
        public FrameContainer(GameBase myGame)
            : base(myGame)
        {
            mSpriteBatch = myGame.SpriteBatch;
            mVisibleFrames = new List<Frame>();
            mHiddenFrames = new List<Frame>();
            // With the higher order, frames update and draw after lower-ordered components such as
            // Background (10), so they appear on top of it.
            this.DrawOrder = 10000;
            this.UpdateOrder = 10000;

        }

        /// <summary>
        /// Updates all visible frames.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Frames must not show, hide or remove frames from inside updateAnimations. Changing
            // the list during this loop throws.
            foreach (Frame frame in mVisibleFrames)
            {
                frame.updateAnimations(deltaTime);
            }
        }

        /// <summary>
        /// Draws all visible frames.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // Immediate mode draws in list order, so the most recently shown frame is drawn on
            // top. SaveState restores the device state after End.
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            foreach (Frame frame in mVisibleFrames)
            {
                frame.draw();
            }
            mSpriteBatch.End();
        }

        /// <summary>
        /// Registers a frame with the FrameContainer. A registered frame will never be garbage collected.
        /// </summary>
        /// <param name="text">The frame to register.</param>
        public void registerFrame(Frame text)
        {
            // New frames start hidden, and showFrame makes them visible. Registering the same
            // frame twice puts it in the list twice.
            mHiddenFrames.Add(text);
        }

        /// <summary>
        /// Makes the frame visible. The frame will be updated and drawn by the FrameContainer.
        /// </summary>
        /// <param name="frame">The frame to show.</param>
        public void showFrame(Frame frame)
        {
            int hiddenIndex = mHiddenFrames.IndexOf(frame);
            if (hiddenIndex > -1)
            {
                mHiddenFrames.RemoveAt(hiddenIndex);
                mVisibleFrames.Add(frame);
                // Animations restart only on the hidden-to-visible change. Showing a frame that is
                // already visible does nothing.
                frame.startAnimations(true);
            }
            else if (mVisibleFrames.IndexOf(frame) == -1)
            {
                throw new Exception("Trying to show frame that has never been registered");
            }
        }

        /// <summary>
        /// Hides the frame. The frame will not be updated and drawn by the FrameContainer.
        /// </summary>
        /// <param name="frame">the frame to hide</param>
        public void hideFrame(Frame frame)
        {
            int visibleIndex = mVisibleFrames.IndexOf(frame);
            if (visibleIndex > -1)
            {
                mVisibleFrames.RemoveAt(visibleIndex);
                mHiddenFrames.Add(frame);
            }
            else if (mHiddenFrames.IndexOf(frame) == -1)
            {
                // Hiding a frame that is already hidden does nothing.
                throw new Exception("Trying to hide frame that has never been registered");
            }
        }

        /// <summary>
        /// Removes the frame from the FrameContainer.
        /// </summary>
        /// <param name="frame">The frame to be removed.</param>
        public void removeFrame(Frame frame)
        {
            // Raises no error if the frame was never registered.
            mVisibleFrames.Remove(frame);
            mHiddenFrames.Remove(frame);
        }

        public Boolean isVisible(Frame frame)
        {
            return mVisibleFrames.Contains(frame);
        }
    }
}
