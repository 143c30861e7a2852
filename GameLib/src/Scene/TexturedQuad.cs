/*
 * Renders a flat rectangle built from one or more stacked layers. Each layer has its own texture,
 * sprite-sheet frame, local offset, local Z rotation and BasicEffect. Position, uniform X/Y scale,
 * X, Y and Z rotation, tint, alpha and brightness are shared and pushed into every layer's data
 * whenever they change. Each layer keeps its own world matrix, rebuilt as scale × rotation ×
 * translation, so draw only copies precomputed matrices into the effect. Layers must be added
 * before loadContent creates their effects. loadContent must run before draw or any setter that
 * touches an effect.
 */
using System.Collections.Generic;
using GameLib.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameLib.Scene
{
    public class TexturedQuad : Object3D, MoveAnimationTarget3D, UniformScaleAnimationTarget, RotateAnimationTarget3D, AlphaAnimationTarget
    {
        // Rotatation matrices
        Matrix mXRotationMatrix = Matrix.Identity;
        /// <summary>
        /// The X and Y rotation matrices are shared by all layers; Z rotation is kept per layer
        /// because each layer adds its own local angle.
        /// </summary>
        Matrix mYRotationMatrix = Matrix.Identity;
        // rotation values
        Vector3 mRotationValues = Vector3.Zero;


        /// <summary>
        /// Quad center in world space; each layer's local offset is added to it.
        /// </summary>
        private Vector3 mPos;
        private float mWidth;
        private float mHeight;
        private List<QuadInfo> mQuadInfos;
        /// <summary>
        /// Applied only to X and Y, since the quad is flat.
        /// </summary>
        private float mScale = 1;
        private Vector3 mTint = Vector3.One;
        private float mAlpha = 1;
        private float mDiffuseBrightness = 1;
        private float mSpecularBrightness = 1;

        #region Publikt interface
        public Vector3 Pos
        {
            get
            {
                return mPos;
            }
            set
            {
                // Equal values are ignored, so repeated sets from an animation don't rebuild every
                // layer's world matrix.
                if (mPos != value)
                {
                    mPos = value;
                    calculateWorld();
                }
            }
        }

        public float Scale
        {
            get
            {
                return mScale;
            }
            set
            {
                if (mScale != value)
                {
                    mScale = value;
                    calculateScale();
                }
            }
        }

        public Vector3 Tint
        {
            get
            {
                return mTint;
            }
            set
            {
                if (mTint != value)
                {
                    mTint = value;
                    calculateColors();
                }
            }
        }

        public float Alpha
        {
            get
            {
                return mAlpha;
            }
            set
            {
                if (mAlpha != value)
                {
                    mAlpha = value;
                    // Needs loadContent first, because the effects are created there.
                    foreach (QuadInfo qi in mQuadInfos)
                    {
                        qi.mEffect.Alpha = mAlpha;
                    }
                }
            }
        }

        public float DiffuseBrightness
        {
            get
            {
                return mDiffuseBrightness;
            }
            set
            {
                if (mDiffuseBrightness != value)
                {
                    mDiffuseBrightness = value;
                    calculateColors();
                }
            }
        }

        public float SpecularBrightness
        {
            get
            {
                return mSpecularBrightness;
            }
            set
            {
                if (mSpecularBrightness != value)
                {
                    mSpecularBrightness = value;
                    calculateColors();
                }
            }
        }

        public TexturedQuad(Vector3 pos, float width, float height, string textureName) : this(pos, width, height, textureName, 1, 1) { }

        /// <summary>
        /// frameCountX and frameCountY split the texture into a grid of equal frames; the first
        /// layer starts on frame (0, 0).
        /// </summary>
        public TexturedQuad(Vector3 pos, float width, float height, string textureName, int frameCountX, int frameCountY)
        {
            mPos = pos;
            mWidth = width;
            mHeight = height;

            mQuadInfos = new List<QuadInfo>();
            addLayer(textureName, frameCountX, frameCountY);
        }



        /// <summary>
        /// Every layer uses the quad's width and height. A new layer starts with identity scale and
        /// rotation matrices. It picks up the quad's current Scale or rotation only when those are
        /// next recalculated.
        /// </summary>
        public void addLayer(string textureName, float frameCountX, float frameCountY)
        {
            QuadInfo qi = new QuadInfo();
            mQuadInfos.Add(qi);
            qi.mPos = Vector3.Zero;
            qi.mTextureName = textureName;
            qi.mRotationMatrix = Matrix.Identity;
            qi.mZRotationMatrix = Matrix.Identity;
            qi.mScaleMatrix = Matrix.Identity;
            // Frame size in texture coordinates: 4 frames across gives 0.25 per frame.
            qi.mFrameWidth = 1.0f / frameCountX;
            qi.mFrameHeight = 1.0f / frameCountY;
            int index = mQuadInfos.Count - 1;

            // Set vertices
            qi.mVertices = new VertexPositionNormalTexture[4];
            // Corners are top-left, top-right, bottom-left and bottom-right, centered on the
            // origin in the XY plane. Width 2 and height 1 put vertex 0 at (-1, 0.5, 0).
            qi.mVertices[0].Position = new Vector3(-mWidth / 2, mHeight / 2, 0);
            qi.mVertices[1].Position = new Vector3(mWidth / 2, mHeight / 2, 0);
            qi.mVertices[2].Position = new Vector3(-mWidth / 2, -mHeight / 2, 0);
            qi.mVertices[3].Position = new Vector3(mWidth / 2, -mHeight / 2, 0);
            // All normals point along +Z (XNA's Vector3.Backward), so the lit side faces +Z.
            qi.mVertices[0].Normal = Vector3.Backward;
            qi.mVertices[1].Normal = Vector3.Backward;
            qi.mVertices[2].Normal = Vector3.Backward;
            qi.mVertices[3].Normal = Vector3.Backward;

            // Set indices
            qi.mIndices = new int[6];
            // Two triangles, 0-1-3 and 0-3-2, share the diagonal from top-left to bottom-right.
            qi.mIndices[0] = 0;
            qi.mIndices[1] = 1;
            qi.mIndices[2] = 3;
            qi.mIndices[3] = 0;
            qi.mIndices[4] = 3;
            qi.mIndices[5] = 2;

            setCurrentFrame(index, 0, 0);
            calculateWorld(index);
        }

        public void loadContent(GraphicsDevice graphicsDevice, ContentManager content, Matrix projection)
        {
            foreach (QuadInfo qi in mQuadInfos)
            {
                qi.mEffect = new BasicEffect(graphicsDevice);
                qi.mEffect.EnableDefaultLighting();
                // Lights 1 and 2 are switched off, leaving DirectionalLight0 as the only light,
                // whose colors calculateColors sets.
                qi.mEffect.DirectionalLight1.Enabled = false;
                qi.mEffect.DirectionalLight2.Enabled = false;
                qi.mEffect.Projection = projection;
                qi.mEffect.PreferPerPixelLighting = true;
                qi.mEffect.TextureEnabled = true;
                qi.mEffect.Texture = content.Load<Texture2D>(qi.mTextureName);
            }

            // Applies the current tint and brightness to the newly created effects.
            calculateColors();

            foreach (QuadInfo qi in mQuadInfos)
            {
                qi.mVertexDeclaration = new VertexDeclaration(VertexPositionNormalTexture.VertexElements);
            }

        }

        public void draw(GraphicsDevice graphics, Matrix view, BoundingFrustum boundingFrustum)
        {
            foreach (QuadInfo qi in mQuadInfos)
            {
                graphics.VertexDeclaration = qi.mVertexDeclaration;
                qi.mEffect.View = view;
                // World comes precomputed from calculateWorld; only the view is supplied per draw
                // call.
                qi.mEffect.World = qi.mWorld;
                qi.mEffect.Begin();
                foreach (EffectPass pass in qi.mEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    // Draws 4 vertices as 2 triangles straight from the layer's arrays.
                    graphics.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(
                        PrimitiveType.TriangleList, qi.mVertices, 0, 4, qi.mIndices, 0, 2);
                    pass.End();
                }
                qi.mEffect.End();
            }

        }

        public void setPreferPerPixelLighting(bool prefer)
        {
            foreach (QuadInfo qi in mQuadInfos)
            {
                qi.mEffect.PreferPerPixelLighting = prefer;
            }
        }

        public void setSpecularPower(float power)
        {
            foreach (QuadInfo qi in mQuadInfos)
            {
                qi.mEffect.SpecularPower = power;
            }
        }

        public void setLocalPos(int layer, Vector3 pos)
        {
            mQuadInfos[layer].mPos = pos;
            calculateWorld(layer);
        }

        public void setLocalZRotation(int layer, float rotation)
        {
            mQuadInfos[layer].mLocalZRotationValue = rotation;
            // Combines the quad's shared Z angle with this layer's own, the same way setRotation
            // rebuilds it.
            mQuadInfos[layer].mZRotationMatrix = Matrix.CreateRotationZ(mRotationValues.Z + rotation);
            calculateRotation(layer);
        }

        public void setCurrentFrame(int layer, int frameIndexX, int frameIndexY)
        {
            QuadInfo qi = mQuadInfos[layer];
            float width = qi.mFrameWidth;
            float height = qi.mFrameHeight;
            // With 4×2 frames and frame (1, 1), width is 0.25 and height 0.5, so the frame spans
            // (0.25, 0.5) to (0.5, 1.0).
            Vector2 firstFrameCoord = new Vector2(frameIndexX * width, frameIndexY * height);
            Vector2 lastFrameCoord = new Vector2((frameIndexX + 1) * width, (frameIndexY + 1) * height);
            // Vertex 0 at the top-left gets the frame's top-left coordinate and vertex 3 the
            // bottom-right, keeping the image upright.
            qi.mVertices[0].TextureCoordinate = firstFrameCoord;
            qi.mVertices[1].TextureCoordinate = new Vector2(lastFrameCoord.X, firstFrameCoord.Y);
            qi.mVertices[2].TextureCoordinate = new Vector2(firstFrameCoord.X, lastFrameCoord.Y);
            qi.mVertices[3].TextureCoordinate = lastFrameCoord;
        }

        public void setPosAndRotation(Vector3 pos, RotateAnimation3D.Axis axis, float rotation)
        {
            // No world rebuild here. setRotation ends in calculateRotation, which rebuilds every
            // layer's world matrix and so picks up the new position.
            mPos = pos;
            setRotation(axis, rotation);
        }

        #endregion

        #region Privata hjälpmetoder


        #region Rotation methods
        private void calculateRotation(int layer)
        {
            // With XNA's row-vector order, X is applied first, then Y, then this layer's Z.
            mQuadInfos[layer].mRotationMatrix = mXRotationMatrix * mYRotationMatrix * mQuadInfos[layer].mZRotationMatrix;
            calculateWorld(layer);
        }

        private void calculateRotation()
        {
            for (int i = 0; i < mQuadInfos.Count; i++)
            {
                calculateRotation(i);
            }
        }
        #endregion

        #region Scale methods
        private void calculateScale(int layer)
        {
            // Z stays 1 because the quad has no depth.
            mQuadInfos[layer].mScaleMatrix = Matrix.CreateScale(mScale, mScale, 1);
            calculateWorld(layer);
        }

        private void calculateScale()
        {
            for (int i = 0; i < mQuadInfos.Count; i++)
            {
                calculateScale(i);
            }
        }
        #endregion

        #region World methods
        private void calculateWorld(int layer)
        {
            // The layer's local offset is added to mPos after scaling and rotation, so it is not
            // rotated or scaled with the quad.
            mQuadInfos[layer].mWorld =
                mQuadInfos[layer].mScaleMatrix *
                mQuadInfos[layer].mRotationMatrix *
                Matrix.CreateTranslation(mQuadInfos[layer].mPos + mPos);
        }

        private void calculateWorld()
        {
            for (int i = 0; i < mQuadInfos.Count; i++)
            {
                calculateWorld(i);
            }
        }
        #endregion

        private void calculateColors()
        {
            // Tint (1, 0.5, 0.5) with diffuse brightness 2 gives diffuse (2, 1, 1).
            Vector3 diffuseColor = mTint * mDiffuseBrightness;
            Vector3 specularColor = mTint * mSpecularBrightness;
            foreach (QuadInfo qi in mQuadInfos)
            {
                qi.mEffect.DirectionalLight0.DiffuseColor = diffuseColor;
                qi.mEffect.DirectionalLight0.SpecularColor = specularColor;
            }
        }
        #endregion
        #region implements MoveAnimationTarget3D

        /// <summary>
        /// Unlike the Pos setter, this always rebuilds all world matrices, even when the position
        /// is unchanged.
        /// </summary>
        public void setPos(float x, float y, float z)
        {
            mPos.X = x;
            mPos.Y = y;
            mPos.Z = z;
            calculateWorld();
        }

        #endregion

        #region implements RotateAnimationTarget3D

        public float getRotation(RotateAnimation3D.Axis axis)
        {
            switch (axis)
            {
                case RotateAnimation3D.Axis.Y:
                    return mRotationValues.Y;
                case RotateAnimation3D.Axis.Z:
                    return mRotationValues.Z;
                // Any axis other than Y or Z, including X, returns the X value.
                default:
                    return mRotationValues.X;
            }
        }

        /// <summary>
        /// Sets the current rotation.
        /// </summary>
        /// <param name="axis">The axis to rotate around.</param>
        /// <param name="rotation">The rotation.</param>
        public void setRotation(RotateAnimation3D.Axis axis, float rotation)
        {
            switch (axis)
            {
                case RotateAnimation3D.Axis.X:
                    mRotationValues.X = rotation;
                    mXRotationMatrix = Matrix.CreateRotationX(rotation);
                    break;

                case RotateAnimation3D.Axis.Y:
                    mRotationValues.Y = rotation;
                    mYRotationMatrix = Matrix.CreateRotationY(rotation);
                    break;

                case RotateAnimation3D.Axis.Z:
                    mRotationValues.Z = rotation;
                    foreach (QuadInfo qi in mQuadInfos)
                    {
                        // Each layer's Z matrix combines the shared angle with the local angle set
                        // by setLocalZRotation.
                        qi.mZRotationMatrix = Matrix.CreateRotationZ(rotation + qi.mLocalZRotationValue);
                    }
                    break;
            }
            // Rebuilds rotation and world for every layer, whichever axis changed.
            calculateRotation();
        }
        #endregion
    }

    /// <summary>
    /// Plain holder for diffuse, ambient, specular and emissive colors; the constructor sets all
    /// four fields.
    /// </summary>
    public struct ModelColor
    {
        public Vector3 mDiffuse;
        public Vector3 mAmbient;
        public Vector3 mSpecular;
        public Vector3 mEmissive;

        public ModelColor(Vector3 diffuse, Vector3 ambient, Vector3 specular, Vector3 emissive)
        {
            mDiffuse = diffuse;
            mAmbient = ambient;
            mSpecular = specular;
            mEmissive = emissive;
        }
    }
}
