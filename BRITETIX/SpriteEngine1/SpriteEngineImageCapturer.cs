/*
 * Abstract callback that receives a Bitmap and the redrawn Region.
 */
using System.Drawing;

namespace BRITETIX.SpriteEngine1
{
    public abstract class SpriteEngineImageCapturer
    {
        public abstract void ImageReady(Bitmap SpriteEngineImage, Region RedrawnRegion);
    }
}
