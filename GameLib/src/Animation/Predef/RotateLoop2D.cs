using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.Animation.Predef
{
   /// <summary>
   /// A rotate loop goes between the two rotations passed in, and starts at the initial rotation passed in.
   /// 
   /// For example, if you want to loop between rotations 0.5 and 1, you can get a "smoother" rotation if
   /// you pass in 0.25, .5, 1 for the initial, rotation1, and rotation2 properties.
   /// 
   /// </summary>
    public class RotateLoop2D : RotateAnimation2D
    {
        public RotateLoop2D(RotateAnimationTarget2D target,
            float rotation1,
            float rotation2,
            float initialRotation,
            float duration)
        {
            init(target, initialRotation);
            // Time from initialRotation to rotation2, scaled so every section turns at the same
            // rate. Example: rotation1 0, rotation2 1, initial 0.5, duration 2 gives 1. Equal
            // rotations give 0.
            float firstSectionDuration = rotation2 == rotation1 ? 0 : (rotation2 - initialRotation) * duration / (rotation2 - rotation1);
            // These are relative turns; the three amounts add up to zero, so each cycle returns to
            // initialRotation and does not drift.
            addRotateBy(firstSectionDuration, 1, rotation2 - initialRotation);
            addRotateBy(duration, 1, rotation1 - rotation2);
            // This section takes duration minus the first section's time, so a cycle lasts 2 *
            // duration.
            addRotateBy(duration - firstSectionDuration, 1, initialRotation - rotation1);
            Loop = true;
        }
    }
}
