/*
 * Sets up, without starting, a single linear key frame that moves an audio category from the
 * initial volume to the final one, which defaults to 1.
 */
using Microsoft.Xna.Framework.Audio;


namespace GameLib.Animation.Predef
{
    public class VolumeFadeIn : VolumeAnimation
    {
        public VolumeFadeIn(AudioCategory target, float duration, float initialVolume)
            : this(target, duration, initialVolume, 1)
        {
        }

        public VolumeFadeIn(AudioCategory target, float duration, float initialVolume, float finalVolume)
        {
            this.init(target, initialVolume);
            this.addVolumes(duration, 1, finalVolume);
        }
    }
}
