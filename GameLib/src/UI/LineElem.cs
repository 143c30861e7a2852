using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLib.Animation;

namespace GameLib.UI
{
	/// <summary>
	/// A line composed of text elements
	/// </summary>
	public class LineElem : UIElem, AlphaAnimationTarget
	{
		/// <summary>
		/// Create an empty line
		/// </summary>
		public LineElem()
		{
		}

		/// <summary>
		/// Create a line with a single element
		/// </summary>
		public LineElem(AtomicElem elem, float fixedWidth)
		{
			// Must be set before addElems, because updateBounds reads it.
			mFixedWidth = fixedWidth;
			addElems(elem);
		}

		/// <summary>
		/// Removes all elements in line
		/// </summary>
		public void clear()
		{
			// mElemYOffsets is indexed in step with mElems, so both lists are cleared together.
			mElems.Clear();
			mElemYOffsets.Clear();
		}

		/// <summary>
		/// Add a text to line
		/// </summary>
		/// <param name="font">The font of all text added</param>
		/// <param name="color">The color of all text added</param>
		/// <param name="elems">The text to add on line</param>
		public void addElems(SpriteFont font, float fontScale, Color color, params string[] elems)
		{
			// Each string becomes its own TextElem, and all of them share the font, scale and
			// color.
			foreach (string e in elems)
				mElems.Add(new TextElem(e, font, fontScale, color));
			updateBounds();
		}

		/// <summary>
		/// Add a text with a scale of 1 to line
		/// </summary>
		/// <param name="font">The font of all text added</param>
		/// <param name="color">The color of all text added</param>
		/// <param name="elems">The text to add on line</param>
		public void addElems(SpriteFont font, Color color, params string[] elems)
		{
			addElems(font, 1.0f, color, elems);
		}

		public void addElems(params AtomicElem[] elems)
		{
			foreach (AtomicElem e in elems)
				mElems.Add(e);
			updateBounds();
		}

		/// <summary>
		/// Gets the last text element on the line
		/// </summary>
		public TextElem getLastText()
		{
			// Walks back from the end and skips elements that are not text. Returns null if there
			// are none.
			for (int i = mElems.Count - 1; i >= 0; --i)
			{
				if (mElems[i] is TextElem)
					return (TextElem)mElems[i];
			}
			return null;
		}

		/// <summary>
		/// Gets the element with index
		/// </summary>
		public AtomicElem getElem(int index)
		{
			return mElems[index];
		}

		/// <summary>
		/// Get the number of elements on the line
		/// </summary>
		public int Count
		{
			get { return mElems.Count; }
		}

		public void updateBounds()
		{
			// Width is the sum of the element widths and height is the tallest element. With no
			// elements, the height stays float.MinValue.
			mElemBounds = new Vector2(0, float.MinValue);

			foreach (AtomicElem elem in mElems)
			{
				mElemBounds.X += elem.Bounds.X;
				mElemBounds.Y = System.Math.Max(mElemBounds.Y, elem.Bounds.Y);
			}

			mBounds = mElemBounds;
			// A fixed width changes only the reported bounds. Alignment in calculatePos still uses
			// the content width in mElemBounds.
			if (mFixedWidth > 0.0f)
				mBounds.X = mFixedWidth;

			mElemYOffsets.Clear();

			foreach (AtomicElem elem in mElems)
				mElemYOffsets.Add(new Vector2(0, (mBounds.Y - elem.Bounds.Y) / 2.0f));
		}

		protected override void calculatePos()
		{
			Vector2 pos = mOriPos;

			// Example: mParentWidth 200 and content width 120 shift by 40 for CENTER and 80 for
			// RIGHT. Any other value leaves the x position unchanged.
			switch (mParentAlign)
			{
				case Align.CENTER :
					pos.X += (mParentWidth - mElemBounds.X) / 2.0f;
					break;
				case Align.RIGHT :
					pos.X += (mParentWidth - mElemBounds.X);
					break;
			}

			// Relies on updateBounds having run after the last change, so that mElemYOffsets[i]
			// matches mElems[i]. Each element is placed at the running x, which then advances by
			// its width.
			for (int i = 0; i < mElems.Count; ++i)
			{
				mElems[i].setPosInfo(pos + mElemYOffsets[i], 0.0f, Align.LEFT);
				pos.X += mElems[i].Bounds.X;
			}
		}

		public override void draw(SpriteBatch spriteBatch)
		{
			foreach (AtomicElem elem in mElems)
				elem.draw(spriteBatch);
		}

		/// <summary>
		/// The alpha this line
		/// </summary>
		public float Alpha
		{
			// Reads only the first element. On an empty line the List indexer throws
			// ArgumentOutOfRangeException.
			get { return mElems[0].Alpha; }
			set
			{
				foreach (AtomicElem elem in mElems)
					elem.Alpha = value;
			}
		}

		private List<AtomicElem> mElems = new List<AtomicElem>();
		private List<Vector2> mElemYOffsets = new List<Vector2>();
		private Vector2 mElemBounds;
		private float mFixedWidth;
	}
}
