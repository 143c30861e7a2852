/*
 * Public fields, with no behaviour, holding what is needed to place and draw one textured quad:
 * position, transform matrices, vertex and index data, effect, texture name and frame size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.Scene
{
	internal class QuadInfo
	{
		public Vector3 mPos;
		public Matrix mScaleMatrix, mRotationMatrix, mZRotationMatrix;
		public float mLocalZRotationValue;
		public VertexPositionNormalTexture[] mVertices;
		public int[] mIndices;
		public BasicEffect mEffect;
		public VertexDeclaration mVertexDeclaration;
		public string mTextureName;
		public float mFrameWidth, mFrameHeight;
		public Matrix mWorld;
	}
}
