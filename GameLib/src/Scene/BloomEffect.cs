/*
 * Applies a bloom post-process. prepare runs before the scene is drawn, and apply runs after it.
 * apply extracts bright areas into a half-size target, blurs them horizontally and then vertically
 * by ping-ponging between two half-size targets, and then combines the result with scene textures
 * onto the original target. With no render target bound, scene copies come from resolving the back
 * buffer; otherwise the scene is redirected into an own full-size render target. prepare records
 * mOriginalRenderTarget, which apply reads, so the two calls must be paired.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.Scene
{
	public class BloomEffect
	{
		private Effect mBloomExtractEffect;
		private Effect mBloomCombineEffect;
		private Effect mGaussianBlurEffect;

		/// <summary>
		/// Content captured in prepare before the scene is drawn; apply binds it to texture slot 2.
		/// </summary>
		private Texture2D mPreviousSceneTexture;
		/// <summary>
		/// The scene drawn between prepare and apply; it is the extract source and is bound to slot
		/// 1.
		/// </summary>
		private Texture2D mBloomSceneTexture;
		private ResolveTexture2D mPreviousScene;
		private ResolveTexture2D mBloomScene;
		/// <summary>
		/// Half-size targets that alternate as source and destination across the extract and blur
		/// passes.
		/// </summary>
		private RenderTarget2D mRenderTarget1;
		private RenderTarget2D mRenderTarget2;
		private RenderTarget2D mSceneRenderTarget;
		/// <summary>
		/// The target bound when prepare ran; null means the back buffer. apply restores it before
		/// the combine pass.
		/// </summary>
		private RenderTarget2D mOriginalRenderTarget;

		private float mBloomThreshold;
		
		private float mBlurAmount;

		private float mBloomIntensity;

		private float mBaseIntensity;

		private float mBloomSaturation;

		private float mBaseSaturation;
		
		public float BloomThreshold
		{
			get
			{
				return mBloomThreshold;
			}
		}

		/// <summary>
		/// Setters only store the value; it reaches the shaders on the next apply.
		/// </summary>
		public void setmBloomThreshold(float value)
		{
			mBloomThreshold = value;
		}
        
		public float BlurAmount
		{
			get
			{
				return mBlurAmount;
			}
		}

		public void setmBlurAmount(float value)
		{
			mBlurAmount = value;
		}

		public float BloomIntensity
		{
			get
			{
				return mBloomIntensity;
			}
		}

		public void setmBloomIntensity(float value)
		{
			mBloomIntensity = value;
		}

		public float BaseIntensity
		{
			get
			{
				return mBaseIntensity;
			}
		}

		public void setmBaseIntensity(float value)
		{
			mBaseIntensity = value;
		}

		public float BloomSaturation
		{
			get
			{
				return mBloomSaturation;
			}
		}

		public void setmBloomSaturation(float value)
		{
			mBloomSaturation = value;
		}

		public float BaseSaturation
		{
			get
			{
				return mBaseSaturation;
			}
		}

		public void setmBaseSaturation(float value)
		{
			mBaseSaturation = value;
		}

		public BloomEffect(float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity,float bloomSaturation, float baseSaturation, GameBase myGame)
		{
			GraphicsDevice graphics = myGame.GraphicsDevice;
			ContentManager content = myGame.Content;

			mBloomThreshold = bloomThreshold;
			mBlurAmount = blurAmount;
			mBloomIntensity = bloomIntensity;
			mBaseIntensity = baseIntensity;
			mBloomSaturation = bloomSaturation;
			mBaseSaturation = baseSaturation;
			
			mBloomExtractEffect = content.Load<Effect>("FX\\BloomExtract");
			mBloomCombineEffect = content.Load<Effect>("FX\\BloomCombine");
			mGaussianBlurEffect = content.Load<Effect>("FX\\GaussianBlur");

			PresentationParameters pp = graphics.PresentationParameters;
			// Bloom works at half resolution; for example, 1280x720 gives 640x360 targets.
			int width = pp.BackBufferWidth / 2;
			int height = pp.BackBufferHeight / 2;
			SurfaceFormat format = pp.BackBufferFormat;
			MultiSampleType mulType = pp.MultiSampleType;
			int muliQu = pp.MultiSampleQuality;
            
			mRenderTarget1 = new RenderTarget2D(graphics, width, height, false, format, DepthFormat.Depth24Stencil8, (int)mulType, RenderTargetUsage.PreserveContents);
			mRenderTarget2 = new RenderTarget2D(graphics, width, height, false, format, DepthFormat.Depth24Stencil8, (int)mulType, RenderTargetUsage.PreserveContents);
		}

		public void prepare(GraphicsDevice graphics)
		{
			mOriginalRenderTarget = (RenderTarget2D)graphics.GetRenderTarget(0);

			if (mOriginalRenderTarget == null)
			{
				// Resources are created lazily on first use. Switching paths disposes the other
				// path's resources, as initRenderTargets shows.
				if (mPreviousScene == null)
				{
					initRenderTargets(graphics, true);
				}

				// Captures what is already in the back buffer before the scene for this frame is
				// drawn.
				graphics.ResolveBackBuffer(mPreviousScene);

				mPreviousSceneTexture = mPreviousScene;
			}
			else
			{
				if (mSceneRenderTarget == null)
				{
					initRenderTargets(graphics, false);
				}


				// The original target is unbound so its texture can be read, and then scene
				// drawing is redirected into mSceneRenderTarget.
				graphics.SetRenderTarget(0, null);
				mPreviousSceneTexture = mOriginalRenderTarget.GetTexture();
				graphics.SetRenderTarget(0, mSceneRenderTarget);
			}

			// Clearing ensures the bloom source contains only what is drawn after prepare.
			graphics.Clear(Color.TransparentBlack);
		}

		public void apply(SpriteBatch spriteBatch)
		{
			GraphicsDevice graphics = spriteBatch.GraphicsDevice;

			// This branch choice relies on prepare having set mOriginalRenderTarget for the same
			// frame.
			if (mOriginalRenderTarget == null)
			{
				graphics.ResolveBackBuffer(mBloomScene);
				mBloomSceneTexture = mBloomScene;
			}
			else
			{
				graphics.SetRenderTarget(0, null);
				mBloomSceneTexture = mSceneRenderTarget.GetTexture();
			}

			mBloomExtractEffect.Parameters["BloomThreshold"].SetValue(mBloomThreshold);
			draw(mBloomSceneTexture, mRenderTarget1, mBloomExtractEffect, graphics, spriteBatch);

			// Horizontal pass with one-texel steps along X; for a 640-wide target, dx is 1/640.
			setBlurEffectParameters(1.0f / (mRenderTarget1.Width), 0);
			draw(mRenderTarget1.GetTexture(), mRenderTarget2, mGaussianBlurEffect, graphics, spriteBatch);

			// Vertical pass; mRenderTarget1 and mRenderTarget2 share a size, so either height
			// works.
			setBlurEffectParameters(0, 1.0f / mRenderTarget1.Height);
			draw(mRenderTarget2.GetTexture(), mRenderTarget1, mGaussianBlurEffect, graphics, spriteBatch);

			EffectParameterCollection parameters = mBloomCombineEffect.Parameters;
			parameters["BloomIntensity"].SetValue(mBloomIntensity);
			parameters["BaseIntensity"].SetValue(mBaseIntensity);
			parameters["BloomSaturation"].SetValue(mBloomSaturation);
			parameters["BaseSaturation"].SetValue(mBaseSaturation);

			graphics.SetRenderTarget(0, mOriginalRenderTarget);

			// Slots 1 and 2 are set after the original target is rebound and just before the
			// combine draw; the blurred texture goes through the sprite batch.
			graphics.Textures[1] = mBloomSceneTexture;

			graphics.Textures[2] = mPreviousSceneTexture;

			// Drawn at the full scene size, not at the half-size bloom resolution.
			draw(mRenderTarget1.GetTexture(), mPreviousSceneTexture.Width, mPreviousSceneTexture.Height, mBloomCombineEffect, spriteBatch);
           }

		/// <summary>
		/// Sized to the full back buffer. Creating one path's resources disposes the other path's,
		/// so only one set is alive at a time.
		/// </summary>
		private void initRenderTargets(GraphicsDevice graphics, bool forStandardBackbuffer)
		{
			
			PresentationParameters pp = graphics.PresentationParameters;
			int width = pp.BackBufferWidth;
			int height = pp.BackBufferHeight;
			SurfaceFormat format = pp.BackBufferFormat;

			if (forStandardBackbuffer)
			{
				mPreviousScene = new ResolveTexture2D(graphics, width, height, 1, format);
				mBloomScene = new ResolveTexture2D(graphics, width, height, 1, format);

				if (mSceneRenderTarget != null)
				{
					mSceneRenderTarget.Dispose();
					mSceneRenderTarget = null;
				}
			}
			else
			{
				mSceneRenderTarget = new RenderTarget2D(graphics, width, height, false, format, DepthFormat.Depth24Stencil8, (int)pp.MultiSampleType, RenderTargetUsage.PreserveContents);

				if (mPreviousScene != null)
				{
					mPreviousScene.Dispose();
					mPreviousScene = null;
					mBloomScene.Dispose();
					mBloomScene = null;
				}
			}
		}


		/// <summary>
		/// Renders into the target and then unbinds it, so its texture can be read by the next
		/// pass.
		/// </summary>
		private void draw(Texture2D texture, RenderTarget2D renderTarget, Effect effect, GraphicsDevice graphics, SpriteBatch spriteBatch)
		{
			graphics.SetRenderTarget(0, renderTarget);
			draw(texture, renderTarget.Width, renderTarget.Height, effect, spriteBatch);
			graphics.SetRenderTarget(0, null);
		}

		private void draw(Texture2D texture, int width, int height, Effect effect, SpriteBatch spriteBatch)
		{
			// The effect pass is begun after the immediate batch has set its own shader, so the
			// sprite is drawn with the pass's shader at Draw. SaveState restores device state
			// afterwards.
			spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);
			effect.Begin();
			effect.CurrentTechnique.Passes[0].Begin();
            
			spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            
			spriteBatch.End();
			effect.CurrentTechnique.Passes[0].End();
			effect.End();
		}
		
		/// <summary>
		/// Builds a symmetric kernel from a centre tap plus pairs of equal weight at mirrored
		/// offsets, then normalises the weights to sum to 1.
		/// </summary>
		private void setBlurEffectParameters(float dx, float dy)
		{
			EffectParameter weightsParameter = mGaussianBlurEffect.Parameters["SampleWeights"];
			EffectParameter offsetsParameter = mGaussianBlurEffect.Parameters["SampleOffsets"];

			// The sample count comes from the shader's array size; for example, 15 gives the
			// centre plus 7 pairs filling indices 1 to 14.
			int sampleCount = weightsParameter.Elements.Count;
			float[] sampleWeights = new float[sampleCount];
			Vector2[] sampleOffsets = new Vector2[sampleCount];

			
			sampleWeights[0] = computeGaussian(0);
			sampleOffsets[0] = new Vector2(0);
            
			float totalWeights = sampleWeights[0];
            
			for (int i = 0; i < sampleCount / 2; i++)
			{
				float weight = computeGaussian(i + 1);

				sampleWeights[i * 2 + 1] = weight;
				sampleWeights[i * 2 + 2] = weight;

				totalWeights += weight * 2;

				// Pair offsets are 1.5, 3.5, 5.5 and so on, in units of the step (dx, dy).
				float sampleOffset = i * 2 + 1.5f;

				Vector2 delta = new Vector2(dx, dy) * sampleOffset;

				sampleOffsets[i * 2 + 1] = delta;
				sampleOffsets[i * 2 + 2] = -delta;
			}

			// Normalising keeps overall brightness unchanged whatever mBlurAmount is.
			for (int i = 0; i < sampleWeights.Length; i++)
			{
				sampleWeights[i] /= totalWeights;
			}

			weightsParameter.SetValue(sampleWeights);
			offsetsParameter.SetValue(sampleOffsets);
		}

		private float computeGaussian(float n)
		{
			// Gaussian density with variance mBlurAmount; with mBlurAmount 4, n = 0 gives
			// 1/sqrt(8π), about 0.199.
			return (float)(1.0 / Math.Sqrt(2 * Math.PI * mBlurAmount) * Math.Exp(-(n * n) / (2 * mBlurAmount)));
		}
	}
}
