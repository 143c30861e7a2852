/*
 * Wraps an avatar renderer and keeps the avatar's position, unit up vector, forward rotation and
 * uniform scale, rebuilding the renderer's world matrix whenever any of them changes. Preset and
 * custom animations are cached in dictionaries on first load or start. update advances the active
 * animation, copies its bone transforms and, when a non-looping one reaches its end, clears it and
 * calls the end delegate. draw then renders those bones with the expression. Because it exposes
 * Pos, setPos and Scale, move and scale animations can drive it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using GameLib.Animation;

namespace GameLib.Avatar
{
    public delegate void AvatarAnimationEndDelegate(Avatar avatar);

    public class Avatar : MoveAnimationTarget3D, UniformScaleAnimationTarget
    {
        private bool mVisible;

        public Vector3 Up
        {
            get { return mUp; }
            set
            {
                // Up is stored at unit length, which getMidPos and the axis rotation in
                // calculateWorld rely on.
                mUp = Vector3.Normalize(value);
                calculateWorld();
            }
        }

        private Vector3 mUp = Vector3.Up;

        /// <summary>
        /// Kept in step with mScale by the Scale setter; the identity matrix matches the initial
        /// scale of 1.
        /// </summary>
        private Matrix mScaleMatrix = Matrix.Identity;
        private float mScale = 1f;

        public float ForwardRotation
        {
            get { return mForwardRotation; }
            set
            {
                mForwardRotation = value;
                calculateWorld();
            }
        }

        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; }
        }

        public Vector3 Pos
        {
            get { return mPos; }
            set
            {
                mPos = value;
                calculateWorld();
            }
        }

        public float Scale
        {
            get { return mScale; }
            set
            {
                mScale = value;
                mScaleMatrix = Matrix.CreateScale(mScale);
                calculateWorld();
            }
        }

        private AvatarRenderer mRenderer;
        private Dictionary<AvatarAnimationPreset, AvatarAnimation> mPresetAnimations;
        private AvatarAnimation mActivePresetAnimation;
        private Dictionary<String, CustomAvatarAnimationPlayer> mCustomAnimations;
        private CustomAvatarAnimationPlayer mActiveCustomAnimation;
        
        private AvatarAnimationEndDelegate mAnimationEndDelegate;
        private bool mLoopAnimation;
        private IList<Matrix> mBones;
        private AvatarExpression mExpression;
        private float mForwardRotation;
        private Vector3 mPos;

        private Avatar(AvatarRenderer renderer, Vector3 pos, Matrix view, Matrix projection)
        {
            mVisible = true;
            mPresetAnimations = new Dictionary<AvatarAnimationPreset, AvatarAnimation>();
            mCustomAnimations = new Dictionary<string, CustomAvatarAnimationPlayer>();
            // Bones start from the Stand0 preset's transforms, so draw has a pose before any
            // animation is started.
            mBones = new AvatarAnimation(AvatarAnimationPreset.Stand0).BoneTransforms;
            mExpression = new AvatarExpression();

            mRenderer = renderer;
            mPos = pos;
            mRenderer.View = view;
            mRenderer.Projection = projection;
            // calculateWorld writes the renderer's World, so it must run after mRenderer is
            // assigned.
            calculateWorld();

        }

        public Avatar(SignedInGamer gamer, Vector3 pos, Matrix view, Matrix projection)
            : this(getRendererForGamer(gamer), pos, view, projection)
        {
        }

        private static AvatarRenderer getRendererForGamer(SignedInGamer gamer)
        {
            // Falls back to a random avatar when there is no gamer or the gamer's avatar
            // description is not valid.
            if (gamer != null)
            {
                AvatarDescription avatarDesc = gamer.Avatar;
                if (avatarDesc.IsValid)
                {
                    return new AvatarRenderer(avatarDesc);
                }
            }
            return new AvatarRenderer(AvatarDescription.CreateRandom());
        }

        public Avatar(AvatarBodyType type, Vector3 pos, Matrix view, Matrix projection)
            : this(new AvatarRenderer(AvatarDescription.CreateRandom(type)), pos, view, projection)
        {
        }

        /// <summary>
        /// Hidden avatars are not advanced. A custom animation takes precedence, and while one is
        /// active the preset animation is not advanced. A non-looping animation counts as finished
        /// only when CurrentPosition equals Length exactly. It is then dropped and the delegate
        /// fires once, while mBones keeps its final pose.
        /// </summary>
        public virtual void update(TimeSpan elapsedGameTime)
        {
            if (mVisible)
            {
                if (mActiveCustomAnimation != null)
                {
                    mActiveCustomAnimation.Update(elapsedGameTime, mLoopAnimation);
                    mBones = mActiveCustomAnimation.BoneTransforms;
                    if (!mLoopAnimation && mActiveCustomAnimation.CurrentPosition == mActiveCustomAnimation.Length)
                    {
                        mActiveCustomAnimation = null;
                        if (mAnimationEndDelegate != null)
                        {
                            mAnimationEndDelegate(this);
                        }
                    }
                }
                else if (mActivePresetAnimation != null)
                {
                    mActivePresetAnimation.Update(elapsedGameTime, mLoopAnimation);
                    mBones = mActivePresetAnimation.BoneTransforms;
                    if (!mLoopAnimation && mActivePresetAnimation.CurrentPosition == mActivePresetAnimation.Length)
                    {
                        mActivePresetAnimation = null;
                        if (mAnimationEndDelegate != null)
                        {
                            mAnimationEndDelegate(this);
                        }
                    }
                }

            }
        }

        public void draw()
        {
            if (mVisible)
            {
                mRenderer.Draw(mBones, mExpression);
            }
        }

        public void unload()
        {
            mRenderer.Dispose();
        }

        public Vector3 getMidPos()
        {
            // Because mUp is unit length, this is the point one unit along the up vector from the
            // position.
            return mPos + mUp;
        }

        public void setView(Matrix view)
        {
            mRenderer.View = view;
        }

        public void setProjection(Matrix projection)
        {
            mRenderer.Projection = projection;
        }

        public void loadAnimation(AvatarAnimationPreset preset)
        {
            // Each preset is created once and then reused, so starting it again only rewinds the
            // cached instance.
            if (!mPresetAnimations.ContainsKey(preset))
            {
                mPresetAnimations[preset] = new AvatarAnimation(preset);
            }
        }

        /// <summary>
        /// Loads the preset on first use and rewinds it to zero. The loop flag and end delegate are
        /// shared with custom animations, so this replaces whatever an earlier start of either kind
        /// set.
        /// </summary>
        public void startAnimation(AvatarAnimationPreset preset, bool loop, AvatarAnimationEndDelegate endDelegate)
        {
            if (!mPresetAnimations.ContainsKey(preset))
            {
                loadAnimation(preset);
            }
            mActivePresetAnimation = mPresetAnimations[preset];
            mActivePresetAnimation.CurrentPosition = TimeSpan.Zero;
            mLoopAnimation = loop;
            mAnimationEndDelegate = endDelegate;
        }

        public void loadAnimation(String name, ContentManager content)
        {
            if (!mCustomAnimations.ContainsKey(name))
            {
                CustomAvatarAnimationData animData;
                // The asset is loaded through the content manager by name, and the player is
                // cached under that same name for later starts.
                animData = content.Load<CustomAvatarAnimationData>(name);
                mCustomAnimations[name] = new CustomAvatarAnimationPlayer(animData.Name, animData.Length, animData.Keyframes);
            }
        }

        public void startAnimation(String name, bool loop, AvatarAnimationEndDelegate endDelegate, ContentManager content)
        {
            if (!mCustomAnimations.ContainsKey(name))
            {
                loadAnimation(name, content);
            }
            mActiveCustomAnimation = mCustomAnimations[name];
            mActiveCustomAnimation.CurrentPosition = TimeSpan.Zero;
            mLoopAnimation = loop;
            mAnimationEndDelegate = endDelegate;
        }

        /// <summary>
        /// Implements the move target interface; every call rebuilds the world matrix.
        /// </summary>
        public void setPos(float x, float y, float z)
        {
            mPos.X = x;
            mPos.Y = y;
            mPos.Z = z;
            calculateWorld();
        }

        public void setOrientation(float forwardRotation, Vector3 up)
        {
            mForwardRotation = forwardRotation;
            mUp = Vector3.Normalize(up);
            calculateWorld();
        }

        /// <summary>
        /// A horizontal up (Y of 0) uses Down as forward, and a vertical up uses Forward. Otherwise
        /// forward is perpendicular to up, in the vertical plane through up. For example, up
        /// (0.707, 0.707, 0) gives right = (0.707, 0, 0) × up = (0, 0, 0.5). Then forward = up ×
        /// right = (0.354, -0.354, 0), normalized to (0.707, -0.707, 0), which leans down the way
        /// up tilts.
        /// </summary>
        private void calculateWorld()
        {
            Vector3 forward;
            if (mUp.Y == 0)
            {
                forward = Vector3.Down;
            } 
            else if (mUp.X == 0 && mUp.Z == 0)
            {
                forward = Vector3.Forward;
            } 
            else
            {
                Vector3 right = Vector3.Cross(new Vector3(mUp.X, 0, mUp.Z), mUp);
                if (mUp.Y >= 0)
                {
                    forward = Vector3.Cross(mUp, right);
                } 
                else
                {
                    forward = Vector3.Cross(right, mUp);
                }
                forward.Normalize();
            }
            
            // Forward rotation spins the forward vector around up, so it turns the avatar without
            // tilting it.
            if (mForwardRotation != 0)
            {
                forward = Vector3.Transform(forward, Matrix.CreateFromAxisAngle(mUp, mForwardRotation));   
            }
            // Scale is multiplied first, so it acts in object space before the orientation and
            // translation from CreateWorld.
            mRenderer.World = mScaleMatrix * Matrix.CreateWorld(mPos, forward, mUp);
        }

        public Matrix getWorld()
        {
            return mRenderer.World;
        }
    }
}
