using System.Drawing.Drawing2D;

namespace BRITETIX.SpriteEngine1
{
    /// <summary>
    /// Speficies a sprite and its transformation matrix.
    /// </summary>
    public class SpriteAndMatrix : DisposableObject
    {
        public Sprite Sprite;
        /// <summary>
        /// A Matrix by which the Sprite is transformed in the Layer prior to Drawing.
        /// </summary>
        public Matrix Matrix;
        /// <summary>
        /// Disposes the Matrix, which this object owns. The Sprite is not disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Matrix.Dispose();
            }
        }
        /// <summary>
        /// Takes ownership of AMatrix, which is disposed along with this object.
        /// </summary>
        public SpriteAndMatrix(Sprite ASprite, Matrix AMatrix)
        {
            Sprite = ASprite;
            Matrix = AMatrix;
        }
    }
}
