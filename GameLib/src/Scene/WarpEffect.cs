using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
namespace GameLib.Scene
{
    /// <summary>
    /// Full-screen distortion drawn over the finished scene. It starts hidden and disabled, and
    /// runs only while at least one warp is queued.
    /// </summary>
    public class WarpEffect : DrawableGameComponent
    {
        // warps
        private List<Warp> mWarps;
        // spritebatch from game, used for fullscreen quad
        private SpriteBatch mSpriteBatch;
        // viewport size in pixel
        private Point mViewportSize;
        // the single shader effect contains all warp techniques
        private Effect mWarpEffect;
        // the displacement buffer used as input for the effect
        private RenderTarget2D mDisplacementBuffer;
        // texture used to draw displacement buffer in second pass
        private Texture2D mDisplacementTexture;

        // snapshot of last frame
        private ResolveTexture2D mPreviousScene;
        // render target to return to after the render pass
        private RenderTarget2D mOriginalRenderTarget;
        // copy of the scene drawn into the original render target, sampled while that target is drawn into
        private RenderTarget2D mSceneCopy;

        public WarpEffect(int drawOrder, GameBase myGame)
            : base(myGame)
        {
            
            mWarps = new List<Warp>();
            mSpriteBatch = myGame.SpriteBatch;

            // read back buffer size and surface format from the presentation parameters
            PresentationParameters pp = myGame.GraphicsDevice.PresentationParameters;
            SurfaceFormat format = pp.BackBufferFormat;
            mViewportSize.X = pp.BackBufferWidth;
            mViewportSize.Y = pp.BackBufferHeight;

            // One Vector2 displacement per back-buffer pixel. Every warp pass reads this buffer
            // and then writes back into it.
            mDisplacementBuffer = new RenderTarget2D(myGame.GraphicsDevice, 
                mViewportSize.X, 
                mViewportSize.Y, 
                false, 
                SurfaceFormat.Vector2, DepthFormat.None);

            // Sized and formatted like the back buffer so that it can take a resolve of it.
            mPreviousScene = new ResolveTexture2D(myGame.GraphicsDevice, 
                mViewportSize.X, 
                mViewportSize.Y, 
                1, 
                format);

            mWarpEffect = myGame.Content.Load<Effect>("FX/Warp");
            // Set only once, here. For example, a 1280x720 back buffer gives 1.78.
            mWarpEffect.Parameters["aspectRatio"].SetValue((float)mViewportSize.X / (float)mViewportSize.Y);

            DrawOrder = drawOrder;
            // The add methods switch the component on, and Update switches it off again.
            Visible = false;
            Enabled = false;
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds =  (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Iterating backwards keeps RemoveAt from skipping the element after the removed one.
            for (int i = mWarps.Count - 1; i >= 0; --i)
            {
                Warp warp = mWarps[i];
                warp.update(elapsedSeconds);
                if (!warp.isActive())
                {
                    mWarps.RemoveAt(i);
                    // Switching off when the last warp ends means Draw never runs with an empty
                    // list.
                    if (mWarps.Count == 0)
                    {
                        Visible = false;
                        Enabled = false;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // if not null, render target has been set to PreDraw3DScene
            mOriginalRenderTarget = (RenderTarget2D)GraphicsDevice.GetRenderTarget(0);
            Texture2D sceneTexture;
            // Null means the scene went to the back buffer, so the scene has to be resolved from
            // there.
            if (mOriginalRenderTarget == null)
            {
                // Recreated here because the render-target branch below disposes it.
                if (mPreviousScene == null) // ease up on the resolve
                {
                    PresentationParameters pp = GraphicsDevice.PresentationParameters;
                    mPreviousScene = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat);
                }
                GraphicsDevice.ResolveBackBuffer(mPreviousScene);
                sceneTexture = mPreviousScene;
            }
            else
            {
                if (mPreviousScene != null)
                {
                    mPreviousScene.Dispose();
                    mPreviousScene = null;
                }
                // Unbinding the target is what resolves it, so GetTexture then returns the scene
                // drawn into it.
                GraphicsDevice.SetRenderTarget(0, null); // resolve to texture
                if (mSceneCopy == null)
                {
                    mSceneCopy = new RenderTarget2D(GraphicsDevice, mOriginalRenderTarget.Width, mOriginalRenderTarget.Height, false, mOriginalRenderTarget.Format, DepthFormat.None);
                }
                GraphicsDevice.SetRenderTarget(0, mSceneCopy);
                mSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                mSpriteBatch.Draw(mOriginalRenderTarget.GetTexture(), Vector2.Zero, Color.White);
                mSpriteBatch.End();
                GraphicsDevice.SetRenderTarget(0, null);
                sceneTexture = mSceneCopy.GetTexture();
            }

            // store original depth stencil buffer and indicate that we don't want depth reading/writing for our warp effect
            DepthStencilBuffer originalDepthStencilBuffer = GraphicsDevice.DepthStencilBuffer;
            // With no depth buffer, the full-screen quads neither test nor write depth.
            GraphicsDevice.DepthStencilBuffer = null;

            GraphicsDevice.SetRenderTarget(0, mDisplacementBuffer);
            // Black clears both channels to zero, so before any warp is drawn no pixel is
            // displaced.
            GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0); // black displacement buffer
            // Each warp needs the displacement written so far. The buffer is unbound, read as a
            // texture, and bound again before the warp draws into it.
            foreach (Warp warp in mWarps)
            { 
                GraphicsDevice.SetRenderTarget(0, null);
                // resolve buffer to tetxure in order to use it as texture parameter in shader
                mDisplacementTexture = mDisplacementBuffer.GetTexture();
                // applyToEffect selects the technique, so it has to run before
                // CurrentTechnique.Passes[0] is read.
                warp.applyToEffect(mWarpEffect);
                mWarpEffect.Parameters["displacementTexture"].SetValue(mDisplacementTexture);
                GraphicsDevice.SetRenderTarget(0, mDisplacementBuffer);
                mWarpEffect.Begin();
                // Blending is off, so each pass replaces the buffer contents. Any accumulation
                // happens only through the displacementTexture parameter.
                mSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                EffectPass pass = mWarpEffect.CurrentTechnique.Passes[0];
                pass.Begin();
                mSpriteBatch.Draw(mDisplacementTexture, Vector2.Zero, Color.White);
                pass.End();
                mSpriteBatch.End();
                mWarpEffect.End();
            }
            // Returns to the target found at the start, which is the back buffer when that was
            // null.
            GraphicsDevice.SetRenderTarget(0, mOriginalRenderTarget);
            mDisplacementTexture = mDisplacementBuffer.GetTexture();

            GraphicsDevice.DepthStencilBuffer = originalDepthStencilBuffer; // set z buffer for next draw calls

            // render last frame with displacement map into the original render target. a GetTexture() call
            // on the two RenderTarget2D objects finishes their rendering
            GraphicsDevice.Clear(Color.Black);
            // Replaces the technique left by the last warp. The scene is drawn once through the
            // combined displacement map.
            mWarpEffect.CurrentTechnique = mWarpEffect.Techniques["WarpRender"];
            mWarpEffect.Parameters["displacementTexture"].SetValue(mDisplacementTexture);
            mWarpEffect.Begin();
            mSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            EffectPass lastPass = mWarpEffect.CurrentTechnique.Passes[0];
            lastPass.Begin();
            mSpriteBatch.Draw(sceneTexture, Vector2.Zero, Color.White);
            lastPass.End();
            mSpriteBatch.End();
            mWarpEffect.End();
            
        }

        // adds a bubble warp
        //pos pos of the bubble in pixels
        //finalRadius maximum bubble radius
        //initialBulgeStrength base warp factor
        //duration duration in miliseconds until effect is gone
        //animFactor controls the animtation's speed. 1 means undazzling animation, <1 means dazzling animation
        public void addBubbleWarp(Vector2 pos, float finalRadius, float initialBulgeStrength, float duration, float animFactor)
        {
            // normalize pos
            pos.X = pos.X / mViewportSize.X;
            pos.Y = pos.Y / mViewportSize.Y;
            // Only pos is normalized to 0..1 of the viewport; for example (640,360) on 1280x720
            // becomes (0.5,0.5). The radius and strength pass through unchanged.
            mWarps.Add(new BubbleWarp(pos, finalRadius, initialBulgeStrength, duration, animFactor));
            Visible = true;
            Enabled = true;
        }

        // adds a ripple warp
        //pos pos of the ripple in pixels
        //ringWidth width of one ring in pixels
        //finalRadius maximum ripple radius in pixels
        //ringCount amout of rings 
        //initialBulgeStrength base warp factor
        //duration duration in miliseconds until effect is gone
        //animFactor controls the animtation's speed. 1 means undazzling animation, <1 means dazzling animation
        public void addRippleWarp(Vector2 pos, float ringWidth, float finalRadius, int ringCount, float initialBulgeStrength, float duration, float animFactor)
        {
            // normalize pos
            pos.X = pos.X / mViewportSize.X;
            pos.Y = pos.Y / mViewportSize.Y;
            // Same position normalization as the bubble warp. Ring width and count are passed to
            // the shader as given.
            mWarps.Add(new RippleWarp(pos, ringWidth, finalRadius, ringCount, initialBulgeStrength, duration, animFactor));
            Visible = true;
            Enabled = true;
        }


        // this class saves all common attributes and behviours of a warp effect,
        // the different warps (bubble, ripple) have individual parts
        private abstract class Warp
        {
            /// <summary>
            /// Progress is animated from 0 to 1 over the duration, and each step goes to
            /// setProgress. The warp stays active only while that animation is running.
            /// </summary>
            public Warp(Vector2 pos, float finalRadius, float initialBulgeStrengh, float duration, float animFactor)
            {
                mPos = pos;
                mFinalRadius = finalRadius;
                mInitialStrength = initialBulgeStrengh;
                // mRadius stays 0 until setProgress is first called.
                mBulgeStrength = initialBulgeStrengh;
                mAnimation = new Animation.GenericAnimation();
                mAnimation.change(new Animation.SetValueDelegate(setProgress), duration, animFactor, 0f, 1f);
            }

            public void update(float elapsedSeconds)
            {
                mAnimation.update(elapsedSeconds);
            }

            public virtual void applyToEffect(Effect effect)
            {
                effect.Parameters["pos"].SetValue(mPos);
                effect.Parameters["bulgeRadius"].SetValue(mRadius);
                effect.Parameters["bulgeStrength"].SetValue(mBulgeStrength);
            }

            public bool isActive()
            {
                return mAnimation.isRunning();
            }

            /// <summary>
            /// Subclasses turn progress into radius and strength here.
            /// </summary>
            public abstract void setProgress(float totalProgress);
            private Vector2 mPos;
            private Animation.GenericAnimation mAnimation;
            protected float mRadius, mFinalRadius, mInitialStrength, mBulgeStrength;


        }


        // sets warp effect parameters for a bubble warp, called in each Draw() cylce while warp is active
        private class BubbleWarp : Warp
        {
            
            public BubbleWarp(Vector2 pos, float finalRadius, float initialBulgeStrength, float duration, float animFactor)
                : base(pos, finalRadius, initialBulgeStrength, duration, animFactor)
            {
            }

            public override void setProgress(float totalProgress)
            {
                // The radius grows linearly. Strength rises to its peak at progress 0.5 and falls
                // back to 0 at 1. With initial 2, progress 0.25 and 0.75 both give 1, and 0.5
                // gives 2.
                mRadius = mFinalRadius * totalProgress;
                if (totalProgress <= 0.5f)
                {
                    mBulgeStrength = mInitialStrength * totalProgress * 2;
                }
                else
                {
                    mBulgeStrength = mInitialStrength * (1 - totalProgress) * 2;
                }
            }

            public override void applyToEffect(Effect effect)
            {
                // Draw reads the passes from the technique chosen here.
                effect.CurrentTechnique = effect.Techniques["WarpBubble"];
                base.applyToEffect(effect);
            }

        }

        // sets warp efect painters for a ripple warp, called in each Draw() cycle while warp is active
        private class RippleWarp : Warp
        {
            public RippleWarp(Vector2 pos, float ringWidth, float finalRadius, int ringCount, float initialBulgeStrength, float duration, float animFactor)
                : base(pos, finalRadius, initialBulgeStrength, duration, animFactor)
            {
                mRingWidth = ringWidth;
                mRingCount = ringCount;
            }

            public override void setProgress(float totalProgress)
            {
                mRadius = mFinalRadius * totalProgress;
                // Strength fades linearly, so with initial 2, progress 0.25 gives 1.5 and progress
                // 1 gives 0.
                mBulgeStrength = mInitialStrength * (1 - totalProgress);
            }

            public override void applyToEffect(Effect effect)
            {
                effect.CurrentTechnique = effect.Techniques["WarpRipple"];
                // Ring count and width are set before the shared pos, radius and strength.
                effect.Parameters["rippleCount"].SetValue(mRingCount);
                effect.Parameters["rippleRingWidth"].SetValue(mRingWidth);
                base.applyToEffect(effect);
            }

            private float mRingWidth;
            private int mRingCount;
        }

    }
}
