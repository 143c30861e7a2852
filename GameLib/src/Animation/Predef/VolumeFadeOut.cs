/*
 * Sets up, without starting, a single linear key frame that lowers an audio category from the
 * initial volume to 0.
 */
using Microsoft.Xna.Framework.Audio;

namespace GameLib.Animation.Predef
{
    public class VolumeFadeOut : VolumeAnimation
    {
        public VolumeFadeOut(AudioCategory target, float duration, float initialVolume)
        {
            this.init(target, initialVolume);
            this.addVolumes(duration, 1, 0);
        }
    }
}
