using System;

using Microsoft.Xna.Framework;

namespace GameLib.Scene {

	/// <summary>
	/// Represents a bounding square using floats.
	/// </summary>
	public struct BoundingSquare {
		/// <summary>
		/// Y grows upward here: the top-left corner holds the larger Y and the bottom-right the
		/// smaller. Height and isInside both expect TopLeft.Y &gt;= BottomRight.Y.
		/// </summary>
		private Vector2 mTopLeft, mBottomRight;

		/// <summary>
		/// Returns the width of this instance (based on Top-Left/Bottom-Right).
		/// </summary>
		public float Width {
			get { return mBottomRight.X - mTopLeft.X; }
		}

		/// <summary>
		/// Returns the height of this instance (based on Top-Left/Bottom-Right).
		/// </summary>
		public float Height {
			// Example: top-left (0, 10) and bottom-right (5, 2) give width 5 and height 8.
			get { return mTopLeft.Y - mBottomRight.Y; }
		}

		/// <summary>
		/// The position of the instance's top-left corner.
		/// </summary>
		public Vector2 TopLeft {
			get { return mTopLeft; }
		}
		
		/// <summary>
		/// The position of the instance's bottom-right corner.
		/// </summary>
		public Vector2 BottomRight {
			get { return mBottomRight; }
		}


		public BoundingSquare(float x, float y)
			: this(new Vector2(x, y)) {
		}

		/// <summary>
		/// A point gives a square of zero width and height, which serves as a starting value for
		/// add().
		/// </summary>
		public BoundingSquare(Vector2 point) {
			mTopLeft = point;
			mBottomRight = point;
		}

		public BoundingSquare(float topX, float topY, float bottomX, float bottomY)
			: this(new Vector2(topX, topY), new Vector2(bottomX, bottomY)) {
		}

		public BoundingSquare(Vector2 topLeft, Vector2 bottomRight) {
			mTopLeft = topLeft;
			mBottomRight = bottomRight;
		}

		public BoundingSquare(BoundingSquare other) {
			mTopLeft = other.mTopLeft;
			mBottomRight = other.mBottomRight;
		}

		public BoundingSquare(BoundingSquare other, float otherXOffset, float otherYOffset) {
			mTopLeft = other.mTopLeft;
			mTopLeft.X += otherXOffset;
			mTopLeft.Y += otherYOffset;
			mBottomRight = other.mBottomRight;
			mBottomRight.X += otherXOffset;
			mBottomRight.Y += otherYOffset;
		}

		public BoundingSquare(BoundingSquare other, Vector2 otherOffset) {
			mTopLeft = other.mTopLeft + otherOffset;
			mBottomRight = other.mBottomRight + otherOffset;
		}

		/// <summary>
		/// Determines if the specified point is within this bounding square.
		/// </summary>
		public bool isInside(Vector2 pos) {
			return isInside(pos.X, pos.Y);
		}

		/// <summary>
		/// Determines if the specified point is within this bounding square.
		/// </summary>
		public bool isInside(float x, float y) {
			// Inclusive on every edge, so points on the border count as inside.
			return x >= mTopLeft.X && x <= mBottomRight.X && 
				y <= mTopLeft.Y && y >= mBottomRight.Y;
		}

		/// <summary>
		/// Retrieves the distance from the specified point to the closest point of this square.
		/// </summary>
		public Vector2 getDistanceFromSquare(float x, float y) {
			// Per axis, the result is 0 inside that span, otherwise the signed offset from the
			// nearer edge. For (0, 10)-(5, 2), the point (-3, 12) gives (-3, 2).
			float distX = 0, distY = 0;
			if (x < mTopLeft.X) {
				distX = x - mTopLeft.X;
			}
			else if (x > mBottomRight.X) {
				distX = x - mBottomRight.X;
			}
			if (y > mTopLeft.Y) {
				distY = y - mTopLeft.Y;
			}
			else if (y < mBottomRight.Y) {
				distY = y - mBottomRight.Y;
			}
			return new Vector2(distX, distY);
		}

		/// <summary>
		/// Extends this square to also enclose the specified point.
		/// </summary>
		public void add(float x, float y) {
			// Top keeps the larger Y and bottom the smaller, matching the upward Y axis.
			mTopLeft.X = Math.Min(mTopLeft.X, x);
			mTopLeft.Y = Math.Max(mTopLeft.Y, y);
			mBottomRight.X = Math.Max(mBottomRight.X, x);
			mBottomRight.Y = Math.Min(mBottomRight.Y, y);
		}

		/// <summary>
		/// Extends this square to also enclose the specified point.
		/// </summary>
		public void add(Vector2 point) {
			add(point.X, point.Y);
		}

		/// <summary>
		/// Extends this square to also enclose the specified square.
		/// </summary>
		public void add(BoundingSquare other) {
			// The two corners span the other square, so adding both encloses it.
			add(other.mTopLeft);
			add(other.mBottomRight);
		}
	}
}
