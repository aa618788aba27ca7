/*
 * Geometry helpers for circles. A Euclidean distance function feeds an overlap test on centers and
 * radii. Each rectangle-based overload first converts its bounding box into a center and radius,
 * then reaches that same test. The rectangle forms read only the width, so each rectangle is
 * treated as a square holding its circle.
 */
using System;
using System.Drawing;

namespace BRITETIX
{
    public static class BRITETIXMath
    {

        public static double DistanceBetweenPoints(double x1, double y1, double x2, double y2)
        {
            var distanceX = x2 - x1;
            var distanceY = y2 - y1;
            var toPowerX = distanceX * distanceX;
            var toPowerY = distanceY * distanceY;
            var powerAddition = toPowerX + toPowerY;
            // This is the plain square root of dx² + dy². For example, (0,0) to (3,4) gives 9 + 16
            // = 25, whose root is 5.
            return Math.Sqrt(powerAddition);
        }

        public static bool CirclesIntersect(double center1x, double center1y, double radius1, double center2x, double center2y, double radius2)
        {
            var dist = DistanceBetweenPoints(center1x, center1y, center2x, center2y);
            var rr = radius1 + radius2;
            // The comparison is strict, so circles that only touch count as not intersecting.
            // Radii 2 and 3 with centers 5 apart return false.
            return dist < rr;
        }

        public static bool CirclesIntersect(PointF center1, PointF center2, double radius1, double radius2)
        {
            return CirclesIntersect(center1.X, center1.Y, radius1, center2.X, center2.Y, radius2);
        }

        public static bool CirclesIntersectR(double circle1left, double circle1top, double Circle1WidthAndHeight, double circle2left, double circle2top, double Circle2WidthAndHeight)
        {
            double C1X, C1Y, R1;
            CircleAsRectangleToCircleAsCenterAndRadius(circle1left, circle1top, Circle1WidthAndHeight, out C1X, out C1Y, out R1);

            double C2X, C2Y, R2;
            CircleAsRectangleToCircleAsCenterAndRadius(circle2left, circle2top, Circle2WidthAndHeight, out C2X, out C2Y, out R2);

            return CirclesIntersect(C1X, C1Y, R1, C2X, C2Y, R2);
        }

        public static bool CirclesIntersectR(RectangleF r1, RectangleF r2)
        {
            // The height is ignored, and only Width sets the diameter.
            return CirclesIntersectR(r1.X, r1.Y, r1.Width, r2.X, r2.Y, r2.Width);
        }

        public static void CircleAsRectangleToCircleAsCenterAndRadius(RectangleF r, out double CenterX, out double CenterY, out double Radius)
        {            
            CircleAsRectangleToCircleAsCenterAndRadius(r.X, r.Y, r.Width, out CenterX, out CenterY, out Radius);
        }

        public static void CircleAsRectangleToCircleAsCenterAndRadius(RectangleF r, out PointF Center, out double Radius)
        {
            double cx, cy;
            CircleAsRectangleToCircleAsCenterAndRadius(r, out cx, out cy, out Radius);
            // Narrowing to float keeps only about seven significant digits of each coordinate.
            Center = new PointF((float)cx, (float)cy);
        }

        public static void CircleAsRectangleToCircleAsCenterAndRadius(double CircleLeft, double CircleTop, double CircleWidthAndHeight, out double CenterX, out double CenterY, out double Radius)
        {
            // The radius is half the side, and the center sits one radius in from the left and
            // top. For example, left 10, top 20 and width 8 give radius 4 and center (14, 24).
            Radius = CircleWidthAndHeight / 2;
            CenterX = CircleLeft + Radius;
            CenterY = CircleTop + Radius;
        }

    }
}
