/*
 * Declares an internal static class with one public static PointF array field.
 */
using System.Drawing;

namespace BRITETIX
{
    internal static class Parallelogram
    {
        public static PointF[] k;


    }
}
