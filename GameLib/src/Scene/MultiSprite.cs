/*
 * Draws a sprite built from named layers, each with its own list of texture frames. Every layer
 * keeps absolute position, rotation, scale, alpha and flip values that combine its own value with
 * the sprite's. A layer setter stores the relative value and recomputes the absolute one from the
 * parent's fields. The sprite's setters store their value and then reassign each layer its own
 * value to re-run that computation. Frames read the parent layer's absolute fields when drawing,
 * and layers live both in a list, which fixes draw order, and in a dictionary keyed by id.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLib.Animation;

namespace GameLib.Scene {

	/// <summary>
	/// This class represents a sprite that's made up of multiple, movable sub-sprites (called layers).
	/// </summary>
	public class MultiSprite : ISprite, AlphaAnimationTarget, RotateAnimationTarget2D, UniformScaleAnimationTarget, MoveAnimationTarget2D {

		/// <summary>
		/// Represents a moveable/rotateable/scaleable layer of the multisprite.
		/// The pos/rotation/scale uf the layer are relative to the multisprite.
		/// </summary>
		public class Layer : ColorAnimationTarget, AlphaAnimationTarget, RotateAnimationTarget2D, UniformScaleAnimationTarget, FilmStripAnimationTarget {
			/// <summary>
			/// The setters read this sprite's mPos, mRotation, mScale, mAlpha and mSpriteEffects
			/// whenever they recompute an absolute value.
			/// </summary>
			private MultiSprite mParentSprite;
			private List<Frame> mFrames;
			/// <summary>
			/// Index into mFrames used by draw and getCurrentBounds. It is not range-checked, so it
			/// must stay below getFrameCount() or those calls throw.
			/// </summary>
			private int mCurrentFrame = 0;

			/// <summary>
			/// The values absolute* are relative to the absolute value of the parent layer.
			/// The non-absolute value is the value relative to the multisprite (=its parent).
			/// </summary>
			private Vector2 mAbsolutePos = Vector2.Zero;
			private Vector2 mPos = Vector2.Zero;

			private float mAbsoluteRotation = 0;
			private float mRotation = 0;

			private float mAbsoluteScale = 1;
			private float mScale = 1;

			private Color mAbsoluteColor = Color.White;
			private Color mColor = Color.White;

			private float mAbsoluteAlpha = 1;
			private float mAlpha = 1;

			private SpriteEffects mAbsoluteSpriteEffects;
			private SpriteEffects mSpriteEffects;

			private bool mVisible = true;




			public Layer(MultiSprite parentSprite, Texture2D texture,  params Rectangle[] frames) {
				mParentSprite = parentSprite;
				mFrames = new List<Frame>();
				foreach (Rectangle frame in frames) {
					mFrames.Add(new Frame(this, texture, frame));
				}
			}


			public int CurrentFrame {
				get { return mCurrentFrame; }
				set { mCurrentFrame = value; }
			}

			public Vector2 Pos {
				get { return mPos; }
				set {
					mPos = value;
					// This is plain addition, so the sprite's Rotation and Scale do not move or
					// stretch the layer's offset. For example, a sprite at (100, 50) with layer
					// Pos (10, 0) draws the layer at (110, 50).
					mAbsolutePos = mPos + mParentSprite.mPos;
				}
			}

			public float Rotation {
				get { return mRotation; }
				set {
					mRotation = value;
					mAbsoluteRotation = mRotation + mParentSprite.mRotation;
				}
			}

			public float Scale {
				get { return mScale; }
				set {
					mScale = value;
					// Scales multiply, so a layer at 0.5 under a sprite at 2 draws at 1.
					mAbsoluteScale = mScale * mParentSprite.mScale;
				}
			}

			public Color Color {
				get { return mColor; }
				set {
					mColor = value;
					// The colour's own alpha byte becomes the layer alpha, so A = 128 gives about
					// 0.502. The Alpha setter takes the RGB part from mColor, which is why mColor
					// must be assigned first.
					Alpha = mColor.A / 255f;
				}
			}

			public float Alpha {
				get { return mAlpha; }
				set {
					mAlpha = value;
					mAbsoluteAlpha = mAlpha * mParentSprite.mAlpha;
					// Keeps mColor's RGB bytes and replaces the top byte with the combined alpha
					// scaled to 0–255 and truncated. For example, a layer at 0.5 under a sprite at
					// 1 gives 127.5, stored as 127.
					mAbsoluteColor.PackedValue = (mColor.PackedValue & 0x00FFFFFF) + ((uint)(mAbsoluteAlpha * 0xFF) << 24);
				}
			}

			public SpriteEffects SpriteEffects {
				get { return mSpriteEffects; }
				set {
					mSpriteEffects = value;
					mAbsoluteSpriteEffects = 0;
					// Each flip is the exclusive-or of the layer's and the sprite's setting, so a
					// layer and a sprite both flipped horizontally draw unflipped.
					if ((mSpriteEffects == SpriteEffects.FlipHorizontally) ^ (mParentSprite.mSpriteEffects == SpriteEffects.FlipHorizontally)) {
						mAbsoluteSpriteEffects |= SpriteEffects.FlipHorizontally;
					}
					if ((mSpriteEffects == SpriteEffects.FlipVertically) ^ (mParentSprite.mSpriteEffects == SpriteEffects.FlipVertically)) {
						mAbsoluteSpriteEffects |= SpriteEffects.FlipVertically;
					}
				}
			}

			public bool Visible {
				get { return mVisible; }
				set { mVisible = value; }
			}


			public void draw(SpriteBatch spriteBatch) {
				if (mVisible) {
					// A hidden layer skips drawing but keeps all of its state.
					mFrames[mCurrentFrame].draw(spriteBatch);
				}
			}

			/// <summary>
			/// Adds a frame in <paramref name="texture"/> specified with <paramref name="sourceRect"/> to the end of the frame list.
			/// </summary>
			public void addFrame(Texture2D texture, Rectangle sourceRect) {
				mFrames.Add(new Frame(this, texture, sourceRect));
			}

			/// <summary>
			/// Clears the frame list and replaces it with the given frames.
			/// </summary>
			public void setNewFrames(int currentFrame, Texture2D texture, params Rectangle[] frames) {
				// The current index is replaced afterwards with the caller's value, which must fit
				// the new list.
				mFrames.Clear();
				foreach ( Rectangle frame in frames) {
					mFrames.Add(new Frame(this, texture, frame));
				}
				mCurrentFrame = currentFrame;
			}

			/// <summary>
			/// Retrieves how many frames this layer has.
			/// </summary>
			public int getFrameCount() {
				return mFrames.Count;
			}

			public Vector2 getCurrentBounds() {
				return mFrames[mCurrentFrame].getBounds();
			}


			/// <summary>
			/// Holds one source rectangle and draws it with the parent layer's absolute values.
			/// </summary>
			private class Frame {
				private Layer mParentLayer;
				private Texture2D mTexture;
				private Rectangle mSourceRect;
				private Vector2 mOrigin;


				public Frame(Layer parentLayer, Texture2D texture, Rectangle sourceRect) {
					mParentLayer = parentLayer;
					mTexture = texture;
					mSourceRect = sourceRect;
					// The origin is the rectangle's centre, so the layer's position marks where
					// that centre lands, and rotation and scale pivot around it. A 64×32 rectangle
					// gives origin (32, 16).
					mOrigin = new Vector2(mSourceRect.Width / 2f, mSourceRect.Height / 2f);
				}

				public void draw(SpriteBatch spriteBatch) {
					// Every frame uses layer depth 0, so overlap is decided by the order of Draw
					// calls when the batch draws in call order.
					spriteBatch.Draw(mTexture, mParentLayer.mAbsolutePos, mSourceRect, mParentLayer.mAbsoluteColor, mParentLayer.mAbsoluteRotation, mOrigin, mParentLayer.mAbsoluteScale, mParentLayer.mAbsoluteSpriteEffects, 0);
				}

				public Vector2 getBounds() {
					// Returns the size of the unscaled source rectangle; the layer's scale is not
					// applied.
					return new Vector2(mSourceRect.Width, mSourceRect.Height);
				}
			}
		}
		

		private List<Layer> mLayersList;
		/// <summary>
		/// Maps ids to the same Layer objects held in mLayersList.
		/// </summary>
		private Dictionary<String, Layer> mLayersTable;

		private Vector2 mPos = Vector2.Zero;
		private float mRotation = 0;
		private float mScale = 1;
		private float mAlpha = 1;
		private SpriteEffects mSpriteEffects;

		
		public MultiSprite() {
			mLayersList = new List<Layer>();
			mLayersTable = new Dictionary<string, Layer>();
		}

		public Vector2 Pos {
			get { return mPos; }
			set {
				mPos = value;
				foreach (Layer layer in mLayersList) {
					// Reassigning a layer its own value runs its setter, which recomputes the
					// absolute position from the new sprite position.
					layer.Pos = layer.Pos;
				}
			}
		}

		public float Rotation {
			get { return mRotation; }
			set {
				mRotation = value;
				foreach (Layer layer in mLayersList) {
					layer.Rotation = layer.Rotation;
				}
			}
		}

		public float Scale {
			get { return mScale; }
			set {
				mScale = value;
				foreach (Layer layer in mLayersList) {
					layer.Scale = layer.Scale;
				}
			}
		}

		public float Alpha {
			get { return mAlpha; }
			set {
				mAlpha = value;
				foreach (Layer layer in mLayersList) {
					layer.Alpha = layer.Alpha;
				}
			}
		}

		public SpriteEffects SpriteEffects {
			get { return mSpriteEffects; }
			set {
				mSpriteEffects = value;
				foreach (Layer layer in mLayersList) {
					layer.SpriteEffects = layer.SpriteEffects;
				}
			}
		}


		public void draw(SpriteBatch spriteBatch) {
			// Layers draw in the order they were added, so later layers paint over earlier ones
			// when the batch draws in call order.
			foreach (Layer layer in mLayersList) {
				layer.draw(spriteBatch);
			}
		}

		/// <summary>
		/// Adds a layer with the given frames at the front.
		/// Every frame is given as a rectangle in the given texture.
		/// </summary>
		public void addLayer(String id, Texture2D texture, params Rectangle[] frames) {
			Layer layer = new Layer(this, texture, frames);
			mLayersList.Add(layer);
			// Dictionary.Add throws ArgumentException for an id that is already present.
			mLayersTable.Add(id, layer);
		}

		public Layer getLayer(String id) {
			// The indexer throws KeyNotFoundException for an unknown id.
			return mLayersTable[id];
		}

		public int getLayerCount() {
			return mLayersList.Count;
		}

		public void setPos(float x, float y) {
			// Sets the fields directly instead of going through Pos, then refreshes the layers in
			// the same way.
			mPos.X = x;
			mPos.Y = y;
			foreach (Layer layer in mLayersList) {
				layer.Pos = layer.Pos;
			}
		}
	}
}
