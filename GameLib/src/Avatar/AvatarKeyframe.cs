using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GameLib.Avatar
{
	/// <summary>
	/// Descibes the position of a single bone at a single point in time.
	/// </summary>
	public class AvatarKeyFrame
    {
		/// <summary>
		/// Constructs a new animation keyframe.
		/// </summary>
		public AvatarKeyFrame(int bone, TimeSpan time, Matrix transform)
		{
			Bone = bone;
			Time = time;
			Transform = transform;
		}

		/// <summary>
		/// Lets the content serializer build an instance and fill the [ContentSerializer]
		/// properties through their private setters.
		/// </summary>
		private AvatarKeyFrame()
		{
		}

        /// <summary>
        /// Gets the index of the target bone that is targeted by this keyframe.
        /// </summary>
		[ContentSerializer]
		public int Bone { get; private set; }

        /// <summary>
        /// Gets the time offset from the start of the animation to this keyframe.
        /// </summary>
		[ContentSerializer]
        public TimeSpan Time { get; private set; }

        /// <summary>
        /// Gets the bone transform for this animation keyframe.
        /// </summary>
		[ContentSerializer]
        public Matrix Transform { get; private set; }
    }
}
