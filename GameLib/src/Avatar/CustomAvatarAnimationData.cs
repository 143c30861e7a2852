using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace GameLib.Avatar
{
    /// <summary>
    /// Contains general data about a custom avatar animation.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        #region Public properties

        /// <summary>
        /// Gets the name of the animation.
        /// </summary>
        [ContentSerializer]
        public string Name { get; private set; }

        /// <summary>
        /// Gets the length of the animation.
        /// </summary>
        [ContentSerializer]
        public TimeSpan Length { get; private set; }

        /// <summary>
        /// Gets the keyframes of the animation.
        /// </summary>
        [ContentSerializer]
        public List<AvatarKeyFrame> Keyframes { get; private set; }
        #endregion


        #region Constructors

        /// <summary>
        /// Ctor used only when serialzing via content pipeline.
        /// </summary>
        private CustomAvatarAnimationData() { }


        /// <summary>
        /// Initializes a new animation object.
        /// </summary>
        /// <param name="name">
        /// The name of the animation.
        /// </param>
        /// <param name="length">
        /// The length of the animation.
        /// </param>
        /// <param name="keyframes">
        /// The keyframes of the animation.
        /// </param>
        public CustomAvatarAnimationData(string name, TimeSpan length, List<AvatarKeyFrame> keyframes)
        {
            // An empty name is rejected too, though it is reported as ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            // Negative lengths fail here as well as zero.
            if (length <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("length",
                    "The length of the animation cannot be zero.");
            }
            // An empty list is rejected the same way as a null one, as ArgumentNullException.
            if (keyframes == null || keyframes.Count <= 0)
            {
                throw new ArgumentNullException("keyframes");
            }

            Name = name;
            Length = length;
            // The list is kept by reference, so later changes by the caller show up in Keyframes.
            Keyframes = keyframes;
        }
        #endregion
    }
}
