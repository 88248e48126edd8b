// Stand-in for RhinoCommon: Curve.Offset towards a point, which Rhino3dm lacks, as an extension member.
// Each point moves along tangent x normal, to the side of the curve where the direction point lies.
// Polylines are offset exactly with their corners met; arcs and circles in the plane of the normal keep
// their centre; other curves are sampled (said at the member).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class CurveOffsetTowardPoint
    {
        extension(Curve curve)
        {
            /// <summary>
            /// The curve offset by distance in the plane of normal, to the side where directionPoint lies (judged
            /// at the curve point closest to it). The corner style is not applied: polyline corners are met
            /// sharp. Free-form curves are sampled (32 points per span) and each sample moved sideways. Polyline
            /// and sampled offsets are degree-1 NURBS curves whose knots are the curve's own parameters, so that
            /// PointAt(t) of the offset lies beside PointAt(t) of the curve.
            /// </summary>
            public Curve[] Offset(Point3d directionPoint, Vector3d normal, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
            {
                if (curve == null || !curve.IsValid || !curve.ClosestPoint(directionPoint, out double tc)) return null;
                Vector3d Side(Vector3d tangent) { var n = Vector3d.CrossProduct(tangent, normal); n.Unitize(); return n; }
                var side = Side(curve.TangentAt(tc));
                double d = side * (directionPoint - curve.PointAt(tc)) < 0 ? -distance : distance;
                if (curve.TryGetArc(out Arc arc, tolerance) && arc.Plane.ZAxis.IsParallelTo(normal) != 0)
                {
                    double r = arc.Radius + d * Math.Sign(side * (curve.PointAt(tc) - arc.Center));
                    if (r <= 0) return new Curve[0];
                    var scaled = curve.DuplicateCurve();
                    scaled.Transform(Transform.Scale(arc.Center, r / arc.Radius));
                    return new[] { scaled };
                }
                double[] ts;
                var moved = new List<Point3d>();
                if (curve.TryGetPolyline(out Polyline pl, out ts))
                {
                    var sides = Enumerable.Range(0, pl.Count - 1).Select(i => Side(pl[i + 1] - pl[i])).ToList();
                    for (int i = 0; i < pl.Count; i++)
                    {
                        // The two neighbouring segments' offset lines meet at the vertex moved by d (a + b) / (1 + a·b).
                        var a = i > 0 ? sides[i - 1] : pl.IsClosed ? sides[sides.Count - 1] : sides[0];
                        var b = i < sides.Count ? sides[i] : pl.IsClosed ? sides[0] : sides[sides.Count - 1];
                        moved.Add(pl[i] + d * (a + b) / (1 + a * b));
                    }
                }
                else
                {
                    int count = 32 * Math.Max(1, curve.SpanCount);
                    ts = Enumerable.Range(0, count + 1).Select(i => curve.Domain.ParameterAt(i / (double)count)).ToArray();
                    moved.AddRange(ts.Select(t => curve.PointAt(t) + d * Side(curve.TangentAt(t))));
                }
                var offset = new NurbsCurve(3, false, 2, moved.Count);
                for (int i = 0; i < moved.Count; i++)
                {
                    offset.Points.SetPoint(i, moved[i]);
                    offset.Knots[i] = ts[i];
                }
                return new Curve[] { offset };
            }
        }
    }
}
