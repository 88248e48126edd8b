// Stand-in for RhinoCommon: Curve.Offset in a plane and Curve.Simplify, which Rhino3dm lacks, computed
// from Rhino3dm's curve evaluation. Polylines are offset exactly, segment by segment, with the corner
// style applied where the offset opens a gap; circles and arcs keep their centre; other curves are
// sampled and interpolated (said at the member). Self-intersections of large offsets are not trimmed.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public static class CurveOffset
    {
        extension(Curve curve)
        {
            /// <summary>
            /// The curve offset in the plane: a positive distance goes to the right of the curve's direction
            /// (tangent × plane normal). Free-form curves are sampled (32 points per span), the samples moved
            /// along the in-plane normal and interpolated again.
            /// </summary>
            public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
            {
                if (curve == null || !curve.IsValid) return null;
                if (curve.TryGetPolyline(out Polyline pl))
                    return new[] { OffsetPolyline(pl, plane.ZAxis, distance, cornerStyle) };
                if (curve is PolyCurve pc && pc.Explode().All(s => s.IsLinear(tolerance)))
                {
                    var pts = new Polyline { pc.PointAtStart };
                    foreach (var s in pc.Explode()) pts.Add(s.PointAtEnd);
                    return new[] { OffsetPolyline(pts, plane.ZAxis, distance, cornerStyle) };
                }
                Vector3d Side(double t) { var n = Vector3d.CrossProduct(curve.TangentAt(t), plane.ZAxis); n.Unitize(); return n; }
                if (curve.TryGetArc(out Arc arc, tolerance))
                {
                    // Same centre, radius grown or shrunk by the distance towards the offset side.
                    double t0 = curve.Domain.T0;
                    double r = arc.Radius + distance * Math.Sign(Side(t0) * (curve.PointAt(t0) - arc.Center));
                    // An inward offset past the centre fails, and Rhino gives null for a failed offset.
                    if (r <= 0) return null;
                    var copy = curve.DuplicateCurve();
                    copy.Transform(Transform.Scale(arc.Center, r / arc.Radius));
                    return new[] { copy };
                }
                var samples = new List<Point3d>();
                int count = 32 * Math.Max(1, curve.SpanCount);
                for (int i = 0; i <= count; i++)
                {
                    double t = curve.Domain.ParameterAt(i / (double)count);
                    samples.Add(curve.PointAt(t) + distance * Side(t));
                }
                return new[] { CurveInterpolation.Through(samples, curve.IsClosed) };
            }

            /// <summary>
            /// The curve rebuilt from its segments: with RebuildLines, segments straight within the tolerance
            /// become lines; with RebuildArcs, circular ones become arcs; with Merge, consecutive lines
            /// within the angle tolerance of each other become one line. All-line results are polylines.
            /// </summary>
            public Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians)
            {
                if (curve == null || !curve.IsValid) return null;
                var segs = new List<Curve>();
                if (curve.TryGetPolyline(out Polyline pl))
                    for (int i = 0; i + 1 < pl.Count; i++) segs.Add(new LineCurve(pl[i], pl[i + 1]));
                else if (curve is PolyCurve pc) segs.AddRange(pc.Explode());
                else segs.Add(curve.DuplicateCurve());
                for (int i = 0; i < segs.Count; i++)
                {
                    if ((options & CurveSimplifyOptions.RebuildLines) != 0 && !(segs[i] is LineCurve) && segs[i].IsLinear(distanceTolerance))
                        segs[i] = new LineCurve(segs[i].PointAtStart, segs[i].PointAtEnd);
                    else if ((options & CurveSimplifyOptions.RebuildArcs) != 0 && !(segs[i] is ArcCurve) && segs[i].TryGetArc(out Arc a, distanceTolerance))
                        segs[i] = new ArcCurve(a);
                }
                bool Collinear(Curve a, Curve b) => a is LineCurve && b is LineCurve &&
                    Vector3d.VectorAngle(a.PointAtEnd - a.PointAtStart, b.PointAtEnd - b.PointAtStart) <= angleToleranceRadians;
                if ((options & CurveSimplifyOptions.Merge) != 0)
                {
                    for (int i = segs.Count - 1; i > 0; i--)
                        if (Collinear(segs[i - 1], segs[i]))
                        {
                            segs[i - 1] = new LineCurve(segs[i - 1].PointAtStart, segs[i].PointAtEnd);
                            segs.RemoveAt(i);
                        }
                    // A closed curve whose seam sits inside a straight stretch gets one line across the seam.
                    if (curve.IsClosed && segs.Count > 2 && Collinear(segs[segs.Count - 1], segs[0]))
                    {
                        segs[0] = new LineCurve(segs[segs.Count - 1].PointAtStart, segs[0].PointAtEnd);
                        segs.RemoveAt(segs.Count - 1);
                    }
                }
                if (segs.All(s => s is LineCurve))
                {
                    var pts = new Polyline { segs[0].PointAtStart };
                    foreach (var s in segs) pts.Add(s.PointAtEnd);
                    return new PolylineCurve(pts);
                }
                var result = new PolyCurve();
                foreach (var s in segs) result.Append(s);
                return result;
            }
        }

        /// <summary>
        /// Each segment moved by the distance to its right side; where two moved segments overlap they are cut at
        /// their crossing (also every corner for Sharp); where they open a gap it is closed by an arc about the
        /// corner (Round, Smooth), a straight line (Chamfer) or the crossing (Sharp, None).
        /// </summary>
        static Curve OffsetPolyline(Polyline pl, Vector3d normal, double d, CurveOffsetCornerStyle style)
        {
            bool closed = pl.IsClosed;
            int n = pl.Count - 1;
            var lines = new Line[n];
            var dirs = new Vector3d[n];
            for (int i = 0; i < n; i++)
            {
                dirs[i] = pl[i + 1] - pl[i];
                dirs[i].Unitize();
                var side = Vector3d.CrossProduct(dirs[i], normal);
                side.Unitize();
                lines[i] = new Line(pl[i] + d * side, pl[i + 1] + d * side);
            }
            // Corner k joins segment k-1 to segment k: where the first ends, where the second starts, the piece between.
            var ends = new Point3d[n + 1];
            var starts = new Point3d[n + 1];
            var pieces = new Curve[n + 1];
            ends[n] = lines[n - 1].To;
            starts[0] = lines[0].From;
            for (int k = closed ? 0 : 1; k < n; k++)
            {
                Line a = lines[(k + n - 1) % n], b = lines[k];
                double turn = Vector3d.CrossProduct(dirs[(k + n - 1) % n], dirs[k]) * normal;
                bool gap = d * turn > 0;
                if (Math.Abs(turn) < 1e-12)
                    ends[k] = starts[k] = b.From;
                else if (gap && (style == CurveOffsetCornerStyle.Round || style == CurveOffsetCornerStyle.Smooth))
                {
                    ends[k] = a.To; starts[k] = b.From;
                    pieces[k] = new ArcCurve(new Arc(a.To, dirs[(k + n - 1) % n], b.From));
                }
                else if (gap && style == CurveOffsetCornerStyle.Chamfer)
                {
                    ends[k] = a.To; starts[k] = b.From;
                    pieces[k] = new LineCurve(a.To, b.From);
                }
                else
                {
                    Intersection.LineLine(a, b, out double ta, out _);
                    ends[k] = starts[k] = a.PointAt(ta);
                }
            }
            if (closed) { ends[n] = ends[0]; starts[n] = starts[0]; pieces[n] = pieces[0]; }
            if (pieces.All(p => p == null))
            {
                var pts = new Polyline { starts[0] };
                for (int k = 1; k <= n; k++) pts.Add(ends[k]);
                return new PolylineCurve(pts);
            }
            var result = new PolyCurve();
            for (int i = 0; i < n; i++)
            {
                result.Append(new Line(starts[i], ends[i + 1]));
                if (pieces[i + 1] != null) result.Append(pieces[i + 1]);
            }
            return result;
        }
    }
}
