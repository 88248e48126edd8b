// Stand-in for RhinoCommon: curve fillets that Rhino3dm lacks (Curve.GetFilletPoints,
// CreateFilletCurves, CreateFilletCornersCurve). The fillet points are found on the tangent lines
// of the two curves: exact for lines; for curved pieces the tangent lines are re-taken at the
// points found until they settle (a circle tangent to both curves' tangent lines).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public static class CurveFilletExtensions
    {
        static double Scale(Curve c) => Math.Max(1e-9, c.GetBoundingBox(true).Diagonal.Length);

        /// <summary>
        /// The side of the corner that is kept on a curve: towards the pick point, or towards the
        /// curve's middle when the pick lies at the corner.
        /// </summary>
        static Vector3d Side(Curve c, double pick, Point3d corner, Vector3d tangent)
        {
            var toward = c.PointAt(pick) - corner;
            if (toward.Length < 1e-6 * Scale(c)) toward = c.PointAt(c.Domain.Mid) - corner;
            if (toward.Length < 1e-12) toward = c.PointAt(c.Domain.T0) - corner;
            return toward * tangent >= 0 ? tangent : -tangent;
        }

        static Curve Extended(Curve c, double length) =>
            c.IsClosed ? c.DuplicateCurve() : c.Extend(CurveEnd.Both, length, CurveExtensionStyle.Smooth) ?? c.DuplicateCurve();

        /// <summary>The part of the original curve on the pick's side of t, reaching t on its extension e where needed.</summary>
        static Curve Keep(Curve e, Curve original, double t, double pick)
        {
            e.ClosestPoint(original.PointAtStart, out double s0);
            e.ClosestPoint(original.PointAtEnd, out double s1);
            return pick < t ? e.Trim(Math.Min(s0, t), t) : e.Trim(t, Math.Max(s1, t));
        }

        extension(Curve)
        {
            public static bool GetFilletPoints(Curve curve0, Curve curve1, double radius, double t0Base, double t1Base, out double t0, out double t1, out Plane filletPlane)
            {
                t0 = t0Base; t1 = t1Base; filletPlane = Plane.Unset;
                if (curve0 == null || curve1 == null || radius <= 0) return false;
                double a = t0Base, b = t1Base;
                Vector3d keep0 = Vector3d.Unset, keep1 = Vector3d.Unset;
                for (int k = 0; k < 40; k++)
                {
                    Point3d p0 = curve0.PointAt(a), p1 = curve1.PointAt(b);
                    Vector3d v0 = curve0.TangentAt(a), v1 = curve1.TangentAt(b);
                    if (!Intersection.LineLine(new Line(p0, p0 + v0), new Line(p1, p1 + v1), out double la, out double lb)) return false;
                    Point3d corner = 0.5 * (new Line(p0, p0 + v0).PointAt(la) + new Line(p1, p1 + v1).PointAt(lb));
                    if (k == 0) { keep0 = Side(curve0, t0Base, corner, v0); keep1 = Side(curve1, t1Base, corner, v1); }
                    Vector3d d0 = v0 * keep0 >= 0 ? v0 : -v0, d1 = v1 * keep1 >= 0 ? v1 : -v1;
                    double angle = Vector3d.VectorAngle(d0, d1);
                    if (angle < 1e-9 || Math.PI - angle < 1e-9) return false;
                    double offset = radius / Math.Tan(0.5 * angle);
                    Point3d f0 = corner + d0 * offset, f1 = corner + d1 * offset;
                    curve0.ClosestPoint(f0, out double na);
                    curve1.ClosestPoint(f1, out double nb);
                    bool settled = Math.Abs(na - a) < 1e-12 * (1 + curve0.Domain.Length) && Math.Abs(nb - b) < 1e-12 * (1 + curve1.Domain.Length);
                    a = na; b = nb;
                    var bis = d0 + d1; bis.Unitize();
                    filletPlane = new Plane(corner + bis * (radius / Math.Sin(0.5 * angle)), d0, d1);
                    if (settled && k > 0) break;
                }
                t0 = a; t1 = b;
                return true;
            }

            public static Curve[] CreateFilletCurves(Curve curve0, Point3d point0, Curve curve1, Point3d point1, double radius, bool join, bool trim, bool arcExtension, double tolerance, double angleTolerance)
            {
                if (curve0 == null || curve1 == null || radius < 0) return null;
                double grow = 2 * (Scale(curve0) + Scale(curve1));
                Curve e0 = Extended(curve0, grow), e1 = Extended(curve1, grow);
                e0.ClosestPoint(point0, out double pick0);
                e1.ClosestPoint(point1, out double pick1);
                var result = new List<Curve>();
                if (radius == 0)
                {
                    var x = Intersection.CurveCurve(e0, e1, tolerance, tolerance);
                    if (x == null || x.Count == 0) return null;
                    var hit = x.OrderBy(ev => ev.PointA.DistanceTo(point0) + ev.PointA.DistanceTo(point1)).First();
                    result.Add(trim ? Keep(e0, curve0, hit.ParameterA, pick0) : curve0.DuplicateCurve());
                    result.Add(trim ? Keep(e1, curve1, hit.ParameterB, pick1) : curve1.DuplicateCurve());
                }
                else
                {
                    if (!Curve.GetFilletPoints(e0, e1, radius, pick0, pick1, out double t0, out double t1, out Plane _)) return null;
                    // The arc leaves curve0 heading away from its kept part, towards the corner.
                    var arc = new Arc(e0.PointAt(t0), pick0 < t0 ? e0.TangentAt(t0) : -e0.TangentAt(t0), e1.PointAt(t1));
                    result.Add(trim ? Keep(e0, curve0, t0, pick0) : curve0.DuplicateCurve());
                    result.Add(new ArcCurve(arc));
                    result.Add(trim ? Keep(e1, curve1, t1, pick1) : curve1.DuplicateCurve());
                }
                if (join)
                {
                    var joined = Curve.JoinCurves(result, Math.Max(tolerance, 1e-6));
                    if (joined != null && joined.Length > 0) return joined;
                }
                return result.Where(c => c != null).ToArray();
            }

            /// <summary>
            /// Rounds each kink of the curve (pieces meeting at more than angleTolerance, in radians)
            /// with an arc of the radius; null when a fillet does not fit on its pieces.
            /// </summary>
            public static Curve CreateFilletCornersCurve(Curve curve, double radius, double tolerance, double angleTolerance)
            {
                if (curve == null || radius <= 0) return null;
                var segs = curve.DuplicateSegments().ToList();
                if (segs.Count == 1 && !curve.TryGetPolyline(out Polyline _))
                {
                    // A single smooth-looking curve may still have kinks: split it there.
                    var cuts = new List<double>();
                    double from = curve.Domain.T0;
                    while (curve.GetNextDiscontinuity(Continuity.G1_continuous, from, curve.Domain.T1, out double t)) { cuts.Add(t); from = t; }
                    if (cuts.Count > 0) segs = curve.Split(cuts).ToList();
                }
                int n = segs.Count;
                bool closed = curve.IsClosed;
                var start = segs.Select(s => s.Domain.T0).ToArray();
                var end = segs.Select(s => s.Domain.T1).ToArray();
                var arcs = new Arc?[n];
                for (int i = 0; i < (closed ? n : n - 1); i++)
                {
                    int j = (i + 1) % n;
                    if (n == 1) break;
                    Curve a = segs[i], b = segs[j];
                    if (Vector3d.VectorAngle(a.TangentAtEnd, b.TangentAtStart) <= angleTolerance) continue;
                    if (!Curve.GetFilletPoints(a, b, radius, a.Domain.Mid, b.Domain.Mid, out double ta, out double tb, out Plane _)) return null;
                    if (ta <= start[i] + 1e-12 || tb >= end[j] - 1e-12) return null;
                    end[i] = ta; start[j] = tb;
                    arcs[i] = new Arc(a.PointAt(ta), a.TangentAt(ta), b.PointAt(tb));
                }
                for (int i = 0; i < n; i++) if (start[i] >= end[i]) return null;
                var pc = new PolyCurve();
                for (int i = 0; i < n; i++)
                {
                    pc.Append(segs[i].Trim(start[i], end[i]));
                    if (arcs[i].HasValue) pc.Append(arcs[i].Value);
                }
                return pc;
            }
        }
    }
}
