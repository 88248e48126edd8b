using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Lanlalor.Geometry
{
    /// <summary>
    /// How the polygon sits on its theoretical circle, the circle through the corners of a regular
    /// polygon whose sides are Size long.
    /// </summary>
    public enum PolygonType
    {
        /// <summary>The circle is circumscribed: the corners lie on it, so every side is exactly Size.</summary>
        TheoretCircumscribed,
        /// <summary>The circle passes through the middle of each side, so the sides come out longer than Size.</summary>
        Medium
    }

    /// <summary>
    /// 正多边形: a regular polygon on a plane, centred on the plane's origin, first corner on its X axis.
    /// </summary>
    public class LanlalorPolygon
    {
        public Plane BasePlane { get; }
        public double Size { get; }
        public int Count { get; }
        public PolygonType Type { get; }

        public LanlalorPolygon(Plane basePlane, double size, int count, PolygonType type)
        {
            BasePlane = basePlane;
            Size = size;
            Count = count;
            Type = type;
        }

        /// <summary>
        /// The closed polygon as a PolylineCurve of Count + 1 points (the last repeats the first), running
        /// counter-clockwise about the plane's normal; null for fewer than three sides or a size not above 0.
        /// </summary>
        public Curve Create()
        {
            if (Count < 3 || Size <= 0) return null;
            // Radius of the theoretical circle: the circumradius of a regular polygon with side Size.
            double radius = Size / (2 * Math.Sin(Math.PI / Count));
            // Medium: the side midpoints lie on the circle, so the corners sit further out.
            if (Type == PolygonType.Medium) radius /= Math.Cos(Math.PI / Count);

            var points = new List<Point3d>();
            for (int i = 0; i <= Count; i++)
            {
                double angle = 2 * Math.PI * (i % Count) / Count;
                points.Add(BasePlane.PointAt(radius * Math.Cos(angle), radius * Math.Sin(angle)));
            }
            return new PolylineCurve(points);
        }
    }
}
