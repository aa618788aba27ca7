/*
 * Value pair that carries a Sprite and a Layer together.
 */
namespace BRITETIX.SpriteEngine1
{
    public struct SpriteAndLayer
    {
        public Sprite Sprite;
        public Layer Layer;
    }
}
