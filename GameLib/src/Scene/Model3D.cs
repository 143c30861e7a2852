/*
 * Draws a loaded 3D model with its own copy of every mesh part's BasicEffect, so colour, alpha,
 * lighting and transforms set here affect only this instance. Position, uniform scale, per-axis
 * rotation and an extra world matrix are each kept as a matrix. Each transform setter rebuilds its
 * matrix and calls calculateWorld, which writes the combined transform into every effect copy.
 * draw then hands the copies to the shared mesh parts before drawing each mesh.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Animation;

namespace GameLib.Scene
{
    public class Model3D : Object3D, MoveAnimationTarget3D, UniformScaleAnimationTarget, RotateAnimationTarget3D, AlphaAnimationTarget, ModelColorAnimationTarget
    {
        /// <summary>
        /// Extra transform applied after scale, rotation and translation; the World setter replaces
        /// it.
        /// </summary>
        private Matrix mWorld = Matrix.Identity;
        private Matrix mTranslationMatrix = Matrix.Identity;
        private Vector3 mPos = Vector3.Zero;
        private Matrix mScaleMatrix = Matrix.Identity;
        private float mScale = 1;
        private float mAlpha = 1;
        private Matrix mRotationMatrix = Matrix.Identity;
        private Matrix mXRotationMatrix = Matrix.Identity;
        private Matrix mYRotationMatrix = Matrix.Identity;
        private Matrix mZRotationMatrix = Matrix.Identity;
        /// <summary>
        /// Current angle in radians per axis, kept so getRotation can return it without reading it
        /// back from the matrices.
        /// </summary>
        private Vector3 mRotationValues = Vector3.Zero;

        private Model mModel;
        /// <summary>
        /// Absolute bone transforms, copied once in the constructor and indexed by each mesh's
        /// parent bone.
        /// </summary>
        private Matrix[] mTransforms;
        /// <summary>
        /// One cloned effect per mesh part, indexed [mesh][part] in the same order as mModel.Meshes
        /// and their MeshParts.
        /// </summary>
        private BasicEffect[][] mEffects;
        private ModelColor mColor;

        public Matrix World
        {
            get
            {
                return mWorld;
            }

            set
            {
                mWorld = value;
                mTranslationMatrix = Matrix.CreateTranslation(mPos);
                calculateWorld();
            }
        }

        public Vector3 Pos
        {
            get
            {
                return mPos;
            }

            set
            {
                mPos = value;
                mTranslationMatrix = Matrix.CreateTranslation(mPos);
                calculateWorld();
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
                mScale = value;
                mScaleMatrix = Matrix.CreateScale(mScale);
                calculateWorld();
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
                mAlpha = value;
                // Applied immediately to every effect copy, so draw needs no extra step.
                foreach (BasicEffect[] effectArr in mEffects)
                {
                    foreach (BasicEffect effect in effectArr)
                    {
                        effect.Alpha = mAlpha;
                    }
                }
            }
        }

        public ModelColor Color
        {
            get
            {
                return mColor;
            }

            // The getter returns the last struct set here, not values read back from the effects.
            set
            {
                mColor = value;
                foreach (BasicEffect[] effectArr in mEffects)
                {
                    foreach (BasicEffect effect in effectArr)
                    {
                        effect.DiffuseColor = value.mDiffuse;
                        effect.AmbientLightColor = value.mAmbient;
                        effect.SpecularColor = value.mSpecular;
                        effect.EmissiveColor = value.mEmissive;
                    }
                }
            }
        }

        public Model3D(ContentManager content, string contentName, Matrix projection, GraphicsDevice graphics)
        {
            //Model einlesen
            mModel = content.Load<Model>(contentName);

            //Transformationen
            /**
             * Ein Transformation stellt eine Verschiebung, Drehung oder Skalierung eines oder mehrerer Fixpunkte da
             * Matrizen benutzen
             * https://de.wikipedia.org/wiki/Lineare_Abbildungen_von_Drehungen_und_Spiegelungen
             */
            mTransforms = new Matrix[mModel.Bones.Count];
            // Computed once, so the bone hierarchy stays as it was at load. calculateWorld
            // multiplies each mesh by its parent bone's entry.
            mModel.CopyAbsoluteBoneTransformsTo(mTransforms);

            //Meshes sind sichtbare Teile eines 3D-Objekts
            ModelMeshCollection meshes = mModel.Meshes;
            //Effekte für die Meshes
            mEffects = new BasicEffect[meshes.Count][];
            for (int i = 0; i < mEffects.Length; ++i)
            {
                //Effekte werden eigentlich immer auf MeshParts angewendet.
                ModelMeshPartCollection parts = meshes[i].MeshParts;
                mEffects[i] = new BasicEffect[parts.Count];
                for (int j = 0; j < mEffects[i].Length; ++j)
                {
                    // Cloning keeps this instance's settings from leaking to others that share the
                    // same loaded Model. The part's effect must be a BasicEffect; otherwise the
                    // as-cast gives null and the next line throws.
                    mEffects[i][j] = parts[j].Effect.Clone(graphics) as BasicEffect;
                    mEffects[i][j].EnableDefaultLighting();
                    mEffects[i][j].Projection = projection;
                    //Shader sind viel besser, aber BasicEffect sollte es auch tun. Shader können auch Animationen der Bones auslesen
                }
            }
            // The initial colour comes from the first part of the first mesh, so the model needs
            // at least one mesh part. Other parts may differ until Color is set.
            mColor = new ModelColor(mEffects[0][0].DiffuseColor, mEffects[0][0].AmbientLightColor, mEffects[0][0].SpecularColor, mEffects[0][0].EmissiveColor);

            // final steps
            calculateWorld();
        }

        public virtual void draw(GraphicsDevice graphics, Matrix view, BoundingFrustum boundingFrustum)
        {
            ModelMeshCollection meshes = mModel.Meshes;
            for (int i = 0; i < meshes.Count; ++i)
            {
                ModelMeshPartCollection parts = meshes[i].MeshParts;
                for (int j = 0; j < parts.Count; ++j)
                {
                    // The mesh parts belong to the shared Model, so the copied effects are swapped
                    // in right before each mesh draws. Only View changes per frame here.
                    mEffects[i][j].View = view;
                    parts[j].Effect = mEffects[i][j];
                }
                meshes[i].Draw();
            }
        }

        /// <summary>
        /// Standard-Lightning is per Vertex, which is faster. If a model looks bad *looking* at vertices, you can turn this on (default is off)
        /// </summary>
        public virtual void setPreferPerPixelLighting(bool prefer)
        {
            foreach (BasicEffect[] effectArr in mEffects)
            {
                foreach (BasicEffect effect in effectArr)
                {
                    effect.PreferPerPixelLighting = prefer;
                }
            }
        }

        public virtual void setPos(float x, float y, float z)
        {
            mPos.X = x;
            mPos.Y = y;
            mPos.Z = z;
            mTranslationMatrix = Matrix.CreateTranslation(mPos);
            calculateWorld();
        }

        public virtual float getRotation(RotateAnimation3D.Axis axis)
        {
            switch (axis)
            {
                case RotateAnimation3D.Axis.X:
                // Any axis value other than Y or Z falls through to X.
                default:
                    return mRotationValues.X;
                case RotateAnimation3D.Axis.Y:
                    return mRotationValues.Y;
                case RotateAnimation3D.Axis.Z:
                    return mRotationValues.Z;
            }
        }

        /// <summary>
        /// An axis outside X, Y and Z changes no angle, but the combined matrix and the world
        /// transform are still rebuilt.
        /// </summary>
        public virtual void setRotation(RotateAnimation3D.Axis axis, float rotation)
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
                    mZRotationMatrix = Matrix.CreateRotationZ(rotation);
                    break;
            }
            // X rotation is applied first, then Y, then Z, since XNA multiplies row vectors from
            // the left.
            mRotationMatrix = mXRotationMatrix * mYRotationMatrix * mZRotationMatrix;
            calculateWorld();
        }

        private void calculateWorld()
        {
            // Applies scale, then rotation, then translation, then mWorld. Example: scale 2, no
            // rotation, Pos (1,0,0) and an identity mWorld map the vertex (1,0,0) to (2,0,0) and
            // then to (3,0,0).
            Matrix world = mScaleMatrix *
                mRotationMatrix *
                mTranslationMatrix *
                mWorld;

            ModelMeshCollection meshes = mModel.Meshes;
            for (int i = 0; i < meshes.Count; ++i)
            {
                ModelMeshPartCollection parts = meshes[i].MeshParts;
                for (int j = 0; j < parts.Count; ++j)
                {
                    // The bone transform comes first, placing the mesh inside the model before the
                    // instance transform moves it.
                    mEffects[i][j].World = mTransforms[meshes[i].ParentBone.Index] * world;
                }
            }
        }

        /// <summary>
        /// The constructor sets the projection once; call this whenever it changes, for example
        /// after the viewport is resized.
        /// </summary>
        public void setProjection(Matrix projection)
        {
            for (int i = 0; i < mEffects.Length; ++i)
            {
                for (int j = 0; j < mEffects[i].Length; ++j)
                {
                    mEffects[i][j].Projection = projection;
                }
            }
        }
    }
}
