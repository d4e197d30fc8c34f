/*
 * Pairs one bitmap frame with a numeric duration for image animation.
 */
using System.Windows.Media.Imaging;

namespace EffectConfigModule.ImageAnimationHelp
{
    public struct KeyFrame
    {
        public BitmapSource AFrame;
        public double Duration;
    }
}
