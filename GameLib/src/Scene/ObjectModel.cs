using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace GameLib.Scene
{
    /// <summary>
    /// Represents a 3D-model and it's texture(s).
    /// </summary>
    public class ObjectModel
    {
        protected Model mModel;
        protected Matrix[] mTransforms;
        
        /// <summary>
        /// Creates a new ObjectModel from a 3D-model.
        /// </summary>
        /// <param name="content">The ContentManager to use for model loading.</param>
        /// <param name="contentName">The model asset name.</param>
        /// <param name="projection">The projection matrix.</param>
        public ObjectModel(ContentManager content, string contentName, Matrix projection)
        {
            mModel = content.Load<Model>(contentName);
            mTransforms = new Matrix[mModel.Bones.Count];
            // Bone transforms are copied once here, so later changes to the model's bones are not
            // reflected when drawing.
            mModel.CopyAbsoluteBoneTransformsTo(mTransforms);
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                // Every mesh effect must be a BasicEffect. Any other effect type throws an
                // InvalidCastException in this loop.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = projection;
                }
            }
        }

        /// <summary>
        /// Turns per pixel lighting on and off for the model.
        /// </summary>
        public void setPreferPerPixelLighting(bool prefer)
        {
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.PreferPerPixelLighting = prefer;
                }
            }
        }

        /// <summary>
        /// Sets the colors for the model.
        /// </summary>
        /// <param name="diffuse">The diffuse color or NULL to keep old color.</param>
        /// <param name="ambient">The ambient color or NULL to keep old color.</param>
        /// <param name="specular">The specular color or NULL to keep old color.</param>
        /// <param name="emissive">The emissive color or NULL to keep old color.</param>
        public void setColors(Nullable<Vector3> diffuse, Nullable<Vector3> ambient, Nullable<Vector3> specular, Nullable<Vector3> emissive)
        {
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Each colour is applied to every effect of every mesh. A null argument leaves
                    // that colour as it was.
                    if (diffuse.HasValue)
                    {
                        effect.DiffuseColor = (Vector3)diffuse;
                    }
                    if (ambient.HasValue)
                    {
                        effect.AmbientLightColor = (Vector3)ambient;
                    }
                    if (specular.HasValue)
                    {
                        effect.SpecularColor = (Vector3)specular;
                    }
                    if (emissive.HasValue)
                    {
                        effect.EmissiveColor = (Vector3)emissive;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the model.
        /// </summary>
        /// <param name="pos">The position at which to draw the model.</param>
        /// <param name="view">A view matrix.</param>
        public void draw(Vector3 pos, Matrix view, BoundingFrustum boundingFrustum)
        {
            draw(pos, Matrix.Identity, view, boundingFrustum);
        }

        /// <summary>
        /// Draws the model.
        /// </summary>
        /// <param name="pos">The position at which to draw the model.</param>
        /// <param name="view">A view matrix.</param>
        /// <param name="rotation">Rotation</param>
        public void draw(Vector3 pos, Matrix rotation, Matrix view, BoundingFrustum boundingFrustum)
        {
            Matrix world;
            // An identity rotation skips a matrix multiply, and the result is the same either way.
            if (rotation == Matrix.Identity)
            {
                world = Matrix.CreateTranslation(pos);
            }
            else
            {
                // Rotation is applied before translation, so the model turns about its own origin.
                world = rotation * Matrix.CreateTranslation(pos);
            }
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere;
                // A mesh is skipped without drawing when its bounding sphere, moved by its bone's
                // absolute transform and the world matrix, lies outside the frustum.
                if (sphere.Transform(mTransforms[mesh.ParentBone.Index] * world).Intersects(boundingFrustum))
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Each mesh is placed by its bone's absolute transform, then by the shared
                        // world matrix.
                        effect.World = mTransforms[mesh.ParentBone.Index] * world;
                        effect.View = view;
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
