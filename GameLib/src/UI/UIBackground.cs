/*
 * Draws a tinted background, either one texture stretched over the destination or a nine-slice
 * frame cut from the texture, with any attached sprites drawn on top. Constructors load the
 * texture and fix the tint; the nine-slice constructors also precompute the nine source rectangles
 * from the frame widths. setDestination must be called before draw, since it computes the
 * rectangles that draw uses. update only advances attached animations. Alpha and Color stay in
 * step, and Alpha is also pushed to every attached sprite.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Scene;
using GameLib.Animation;


namespace GameLib.UI
{
	/// <summary>
	/// Draws a 2d background image.
	/// </summary>
	public class UIBackground : ColorAnimationTarget, AlphaAnimationTarget
	{
		private Texture2D mTexture;
		private Color mColor;
		private float mAlpha;
		protected int mPadding;
		private Rectangle mDestination;
		protected List<ISprite> mSprites;
		
		private bool mUse9Grid;
		protected int m9GridTopFrame;
		protected int m9GridBottomFrame;
		protected int m9GridLeftFrame;
		protected int m9GridRightFrame;
		private Rectangle m9GridTopLeftSource;
		private Rectangle m9GridTopRightSource;
		private Rectangle m9GridBottomLeftSource;
		private Rectangle m9GridBottomRightSource;
		private Rectangle m9GridTopSource;
		private Rectangle m9GridBottomSource;
		private Rectangle m9GridLeftSource;
		private Rectangle m9GridRightSource;
		private Rectangle m9GridCenterSource;
		private Rectangle m9GridTopLeftDest;
		private Rectangle m9GridTopRightDest;
		private Rectangle m9GridBottomLeftDest;
		private Rectangle m9GridBottomRightDest;
		private Rectangle m9GridTopDest;
		private Rectangle m9GridBottomDest;
		private Rectangle m9GridLeftDest;
		private Rectangle m9GridRightDest;
		private Rectangle m9GridCenterDest;
		
		protected AnimationContainer mAnimations;

		/// <summary>
		/// Setting Color also derives mAlpha from its A channel, e.g. A = 51 gives 0.2.
		/// </summary>
		public Color Color { get { return mColor; } set { mColor = value; mAlpha = (float)value.A / 255f; } }
		/// <summary>
		/// Writes the alpha back into the tint's A byte, e.g. 0.5 becomes 127, and forwards the
		/// float to each attached sprite.
		/// </summary>
		public float Alpha { get { return mAlpha; } set { mAlpha = value; mColor.A = (byte) (value * 255f); 
				if (mSprites != null) { 
					foreach (ISprite sprite in mSprites) { sprite.Alpha = value; } } }}

		public Rectangle Destination { get { return mDestination; } }

		/// <summary>
		/// Uses a plain white texture, so the tint colour becomes the colour of a solid block.
		/// </summary>
		public UIBackground (Color color, int padding, ContentManager content)
				: this("Images/white", color, padding, content)
		{}
		
		public UIBackground(string textureName, Color color, int padding, ContentManager content)
				: this(textureName, color, color.A / 255f, padding, content)
		{
		}
		
		public UIBackground (string textureName, Color color, float alpha, int padding, ContentManager content)
		{
			mTexture = content.Load<Texture2D>(textureName);
			// The alpha argument replaces the colour's own A channel.
			mColor = new Color(color.R, color.G, color.B, (byte) (alpha * 255f));
			mPadding = padding;
		}

		public UIBackground (string textureName, Color color, int topFrame, int bottomFrame, int leftFrame, int rightFrame, ContentManager content)
				: this(textureName, color, 1.0f, topFrame, bottomFrame, leftFrame, rightFrame, content)
		{
		}
		
		/// <summary>
		/// Padding is forced to 0 here; the frame widths take its place around the content area.
		/// </summary>
		public UIBackground (string textureName, Color color, float alpha, int topFrame, int bottomFrame, int leftFrame, int rightFrame, ContentManager content)
				: this(textureName, color, alpha, 0, content)
		{
			mUse9Grid = true;
			// Source slices are measured from the texture's edges, e.g. a 64x64 texture with 8
			// pixel frames gives 8x8 corners, a top edge of (8, 0, 48, 8) and a centre of (8, 8,
			// 48, 48); edges and centre are stretched to their destinations at draw time.
			m9GridTopLeftSource = new Rectangle(0, 0, leftFrame, topFrame);
			m9GridTopRightSource = new Rectangle(mTexture.Width - rightFrame, 0, rightFrame, topFrame);
			m9GridBottomLeftSource = new Rectangle(0, mTexture.Height - bottomFrame, leftFrame, bottomFrame);
			m9GridBottomRightSource = new Rectangle(mTexture.Width - rightFrame, mTexture.Height - bottomFrame, rightFrame, bottomFrame);
			m9GridTopSource = new Rectangle(leftFrame, 0, mTexture.Width - leftFrame - rightFrame, topFrame);
			m9GridBottomSource = new Rectangle(leftFrame, mTexture.Height - bottomFrame, mTexture.Width - leftFrame - rightFrame, bottomFrame);
			m9GridLeftSource = new Rectangle(0, topFrame, leftFrame, mTexture.Height - topFrame - bottomFrame);
			m9GridRightSource = new Rectangle(mTexture.Width - rightFrame, topFrame, rightFrame, mTexture.Height - topFrame - bottomFrame);
			m9GridCenterSource = new Rectangle(leftFrame, topFrame, mTexture.Width - leftFrame - rightFrame, mTexture.Height - topFrame - bottomFrame);
			m9GridTopFrame = topFrame;
			m9GridBottomFrame = bottomFrame;
			m9GridLeftFrame = leftFrame;
			m9GridRightFrame = rightFrame;
		}

		public void update(float elapsedSeconds)
		{
			if (mAnimations != null) {
				mAnimations.update(elapsedSeconds);
			}
		}
		
		public void draw(SpriteBatch spriteBatch)
		{
			// Nine-slice mode ignores mDestination and draws the nine precomputed pieces; sprites
			// come last so they sit above the background.
			if (mUse9Grid == false) {
				spriteBatch.Draw(mTexture, mDestination, mColor);
			}
			else {
				spriteBatch.Draw(mTexture, m9GridTopLeftDest, m9GridTopLeftSource, mColor);
				spriteBatch.Draw(mTexture, m9GridTopRightDest, m9GridTopRightSource, mColor);
				spriteBatch.Draw(mTexture, m9GridBottomLeftDest, m9GridBottomLeftSource, mColor);
				spriteBatch.Draw(mTexture, m9GridBottomRightDest, m9GridBottomRightSource, mColor);
				spriteBatch.Draw(mTexture, m9GridTopDest, m9GridTopSource, mColor);
				spriteBatch.Draw(mTexture, m9GridBottomDest, m9GridBottomSource, mColor);
				spriteBatch.Draw(mTexture, m9GridLeftDest, m9GridLeftSource, mColor);
				spriteBatch.Draw(mTexture, m9GridRightDest, m9GridRightSource, mColor);
				spriteBatch.Draw(mTexture, m9GridCenterDest, m9GridCenterSource, mColor);
			}
			if (mSprites != null) {
				foreach (ISprite sprite in mSprites) {
					sprite.draw(spriteBatch);
				}
			}
		}

		public virtual void setDestination(Vector2 pos, Vector2 bounds)
		{
			// Padding grows the rectangle on every side, e.g. pos (100, 50), bounds (200, 100) and
			// padding 10 give (90, 40, 220, 120).
			mDestination = new Rectangle((int)pos.X - mPadding, (int)pos.Y - mPadding, (int)bounds.X + (mPadding*2), (int)bounds.Y + (mPadding*2));
			// In nine-slice mode the frame is placed outside pos and bounds, which become the
			// centre piece, e.g. with pos (100, 50), bounds (200, 100) and 8 pixel frames the
			// top-left corner is (92, 42, 8, 8), the top edge (100, 42, 200, 8) and the
			// bottom-right corner (300, 150, 8, 8).
			if (mUse9Grid == true) {
				m9GridTopLeftDest = new Rectangle((int)pos.X - m9GridLeftFrame, (int)pos.Y - m9GridTopFrame, m9GridLeftFrame, m9GridTopFrame);
				m9GridTopRightDest = new Rectangle((int)pos.X + (int)bounds.X, (int)pos.Y - m9GridTopFrame, m9GridRightFrame, m9GridTopFrame);
				m9GridBottomLeftDest = new Rectangle((int)pos.X - m9GridLeftFrame, (int)pos.Y + (int)bounds.Y, m9GridLeftFrame, m9GridBottomFrame);
				m9GridBottomRightDest = new Rectangle((int)pos.X + (int)bounds.X, (int)pos.Y + (int)bounds.Y, m9GridRightFrame, m9GridBottomFrame);
				m9GridTopDest = new Rectangle((int)pos.X, (int)pos.Y - m9GridTopFrame, (int)bounds.X, m9GridTopFrame);
				m9GridBottomDest = new Rectangle((int)pos.X, (int)pos.Y + (int)bounds.Y, (int)bounds.X, m9GridBottomFrame);
				m9GridLeftDest = new Rectangle((int)pos.X - m9GridLeftFrame, (int)pos.Y, m9GridLeftFrame, (int)bounds.Y);
				m9GridRightDest = new Rectangle((int)pos.X + (int)bounds.X, (int)pos.Y, m9GridRightFrame, (int)bounds.Y);
				m9GridCenterDest = new Rectangle((int)pos.X, (int)pos.Y, (int)bounds.X, (int)bounds.Y);
			}
		}
		
		public void setCenteredDestinationWithOriginalTextureSize()
		{
			// Centres the texture at its own size on the point (640, 360) using integer halves,
			// e.g. a 100x50 texture lands at (590, 335).
			setDestination(new Vector2(640 - mTexture.Width / 2, 360 - mTexture.Height / 2), new Vector2(mTexture.Width, mTexture.Height));
		}
		
		/// <summary>
		/// The list is created on first use, so a background with no sprites skips the sprite loops
		/// in draw and Alpha.
		/// </summary>
		public void addSprite(ISprite sprite)
		{
			if (mSprites == null) {
				mSprites = new List<ISprite>();
			}
			mSprites.Add(sprite);
		}
		
		/// <summary>
		/// Created lazily like the sprite list, so update does nothing until an animation is added.
		/// </summary>
		public void addAnimation(AnimationBase animation)
		{
			if (mAnimations == null) {
				mAnimations = new AnimationContainer();
			}
			mAnimations.add(animation);
		}
	}
}
