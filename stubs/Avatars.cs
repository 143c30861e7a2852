// Stand-in for the console's avatars (AvatarDescription, AvatarRenderer, AvatarAnimation in
// Microsoft.Xna.Framework.GamerServices), which no package serves and this machine cannot draw:
// descriptions are always valid, the renderer keeps its matrices and draws nothing, preset
// animations keep time over a resting pose.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType { Female, Male }

    public enum AvatarAnimationPreset { Stand0, Stand1, Stand2, Stand3, Stand4, Stand5, Stand6, Stand7, Celebrate, Clap, Wave }

    public struct AvatarExpression { }

    public interface IAvatarAnimation
    {
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        TimeSpan CurrentPosition { get; set; }
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    public class AvatarDescription
    {
        private static readonly Random sRandom = new Random();

        private AvatarDescription(AvatarBodyType bodyType) { BodyType = bodyType; }

        public AvatarBodyType BodyType { get; private set; }
        public bool IsValid { get { return true; } }

        public static AvatarDescription CreateRandom() { return CreateRandom((AvatarBodyType)sRandom.Next(2)); }
        public static AvatarDescription CreateRandom(AvatarBodyType bodyType) { return new AvatarDescription(bodyType); }
    }

    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        public AvatarRenderer(AvatarDescription description) { Description = description; }

        public AvatarDescription Description { get; private set; }
        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public bool IsDisposed { get; private set; }

        /// <summary>Avatars can't be drawn here: nothing is drawn.</summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression) { }

        public void Dispose() { IsDisposed = true; }
    }

    public class AvatarAnimation : IAvatarAnimation
    {
        private static readonly ReadOnlyCollection<Matrix> RestingPose =
            new ReadOnlyCollection<Matrix>(new List<Matrix>(new Matrix[AvatarRenderer.BoneCount]).ConvertAll(m => Matrix.Identity));
        private TimeSpan mPosition;

        public AvatarAnimation(AvatarAnimationPreset preset) { Preset = preset; }

        public AvatarAnimationPreset Preset { get; private set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get { return RestingPose; } }
        /// <summary>
        /// Every preset lasts two seconds in this stub, unlike XNA, where the length depends on the
        /// preset's animation.
        /// </summary>
        public TimeSpan Length { get { return TimeSpan.FromSeconds(2); } }

        public TimeSpan CurrentPosition
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            mPosition += elapsedAnimationTime;
            if (mPosition >= Length)
                mPosition = loop ? TimeSpan.FromTicks(mPosition.Ticks % Length.Ticks) : Length;
        }
    }
}
