// Stand-in for RhinoCommon: Brep.CreatePlanarBreps and BrepFace.IsPointOnFace, which Rhino3dm lacks.
// Planar breps are Rhino3dm trimmed planes (outer loop) with the nested curves added as inner loops;
// the point test runs on the face's 2-D loops, each sampled into a polygon (64 points per span).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class BrepPlanar
    {
        extension(Brep)
        {
            public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => Brep.CreatePlanarBreps(new[] { inputLoop }, tolerance);

            /// <summary>
            /// One brep per outer curve: closed planar curves inside an odd number of the others are holes of the
            /// smallest curve around them. Null when no closed planar curve is given.
            /// </summary>
            public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
            {
                var loops = new List<(Curve curve, Plane plane, Point2d[] poly, double area)>();
                foreach (var c in inputLoops ?? Enumerable.Empty<Curve>())
                    if (c != null && c.IsClosed && c.TryGetPlane(out Plane pl, tolerance))
                    {
                        var poly = Polygon(c, pl);
                        loops.Add((c, pl, poly, Math.Abs(SignedArea(poly))));
                    }
                bool Inside(int inner, int outer) => inner != outer && loops[inner].curve.IsInPlane(loops[outer].plane, tolerance) &&
                    loops[outer].plane.ClosestParameter(loops[inner].curve.PointAtStart, out double s, out double t) &&
                    Contains(loops[outer].poly, new Point2d(s, t)) && loops[inner].area < loops[outer].area;
                var depth = loops.Select((_, i) => Enumerable.Range(0, loops.Count).Count(j => Inside(i, j))).ToList();
                var breps = new List<Brep>();
                for (int i = 0; i < loops.Count; i++)
                {
                    if (depth[i] % 2 != 0) continue;
                    var brep = Brep.CreateTrimmedPlane(loops[i].plane, loops[i].curve);
                    if (brep == null) continue;
                    for (int j = 0; j < loops.Count; j++)
                        if (depth[j] == depth[i] + 1 && Inside(j, i))
                            brep.Loops.AddPlanarFaceLoop(0, BrepLoopType.Inner, new[] { loops[j].curve });
                    breps.Add(brep);
                }
                return breps.Count == 0 ? null : breps.ToArray();
            }
        }

        extension(BrepFace face)
        {
            /// <summary>Where the surface point (u, v) lies: inside the outer loop and outside every hole, on a loop, or outside.</summary>
            public PointFaceRelation IsPointOnFace(double u, double v)
            {
                var p = new Point2d(u, v);
                double tol = 1e-9 * (face.Domain(0).Length + face.Domain(1).Length);
                bool interior = true;
                foreach (BrepLoop loop in face.Loops)
                {
                    var poly = Polygon(loop.To2dCurve(), Plane.WorldXY);
                    for (int i = 0; i + 1 < poly.Length; i++)
                        if (new Line(new Point3d(poly[i].X, poly[i].Y, 0), new Point3d(poly[i + 1].X, poly[i + 1].Y, 0)).DistanceTo(new Point3d(u, v, 0), true) <= tol)
                            return PointFaceRelation.Boundary;
                    bool inside = Contains(poly, p);
                    if (loop.LoopType == BrepLoopType.Outer ? !inside : inside) interior = false;
                }
                return interior ? PointFaceRelation.Interior : PointFaceRelation.Exterior;
            }
        }

        /// <summary>The curve's points in the plane's coordinates: a polyline's corners, else 64 samples per span.</summary>
        static Point2d[] Polygon(Curve c, Plane plane)
        {
            var pts = new List<Point3d>();
            if (c.TryGetPolyline(out Polyline pl)) pts.AddRange(pl);
            else
            {
                int n = 64 * Math.Max(1, c.SpanCount);
                for (int i = 0; i <= n; i++) pts.Add(c.PointAt(c.Domain.ParameterAt(i / (double)n)));
            }
            return pts.Select(q => { plane.ClosestParameter(q, out double s, out double t); return new Point2d(s, t); }).ToArray();
        }

        static bool Contains(Point2d[] poly, Point2d p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            return inside;
        }

        static double SignedArea(Point2d[] poly)
        {
            double a = 0;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) a += poly[j].X * poly[i].Y - poly[i].X * poly[j].Y;
            return a / 2;
        }
    }
}
