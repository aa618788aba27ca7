/*
 * Plain value bundle holding a time, a Sprite, a Layer and a Point.
 */
using System.Drawing;

namespace BRITETIX.SpriteEngine1
{
    public struct ClickInfo 
    {
        public long Time;
        public Sprite Sprite;
        public Layer Layer;
        public Point SpriteEnginePoint;
    }
}
