// Stand-in for Rhino: Curve.ExtendOnSurface, which Rhino3dm lacks. Each end of a curve lying on the
// surface is extended along its end tangent, carried into the surface's parameter space, on a straight
// line in (u, v) up to the edge of the surface's domain (a BrepFace's untrimmed domain), sampled back
// onto the surface, and joined to the curve. Rhino follows the surface more exactly; on a plane the
// two agree.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class CurveExtendOnSurfaceExtensions
    {
        const int Samples = 32;

        extension(Curve curve)
        {
            /// <summary>The curve extended on the surface to its edge at the given end(s); null when no end can be extended.</summary>
            public Curve ExtendOnSurface(CurveEnd side, Surface surface)
            {
                if (curve == null || surface == null || !curve.IsValid || curve.IsClosed) return null;
                var parts = new List<Curve>();
                Curve start = (side == CurveEnd.Start || side == CurveEnd.Both) ? Extension(surface, curve.PointAtStart, -curve.TangentAtStart) : null;
                Curve end = (side == CurveEnd.End || side == CurveEnd.Both) ? Extension(surface, curve.PointAtEnd, curve.TangentAtEnd) : null;
                if (start == null && end == null) return null;
                if (start != null) { start.Reverse(); parts.Add(start); }
                parts.Add(curve.DuplicateCurve());
                if (end != null) parts.Add(end);
                var joined = Curve.JoinCurves(parts, RhinoMath.SqrtEpsilon * 100, true);
                return joined != null && joined.Length == 1 ? joined[0] : null;
            }
        }

        /// <summary>The piece from the point on the surface along the direction to the domain's edge, or null.</summary>
        static Curve Extension(Surface srf, Point3d point, Vector3d direction)
        {
            var (u, v) = SurfaceParameters(srf, point);
            if (!srf.Evaluate(u, v, 1, out Point3d _, out Vector3d[] d) || d == null || d.Length < 2) return null;
            // The direction in (u, v): least squares of du*Su + dv*Sv = direction.
            double a = d[0] * d[0], b = d[0] * d[1], c = d[1] * d[1], det = a * c - b * b;
            if (Math.Abs(det) < 1e-300) return null;
            double ru = direction * d[0], rv = direction * d[1];
            double du = (c * ru - b * rv) / det, dv = (a * rv - b * ru) / det;
            double reach = Math.Min(Reach(srf.Domain(0), u, du), Reach(srf.Domain(1), v, dv));
            if (double.IsInfinity(reach) || reach * Math.Sqrt(du * du + dv * dv) < 1e-9) return null;
            int n = srf.IsPlanar() ? 1 : Samples;
            var points = Enumerable.Range(0, n + 1).Select(i => srf.PointAt(u + du * reach * i / n, v + dv * reach * i / n)).ToList();
            points[0] = point;
            return n == 1 ? new LineCurve(points[0], points[1]) : (Curve)new PolylineCurve(points);
        }

        /// <summary>How far the parameter can go from t at rate dt before leaving the domain.</summary>
        static double Reach(Interval domain, double t, double dt)
        {
            if (Math.Abs(dt) < 1e-14) return double.PositiveInfinity;
            return Math.Max(0, ((dt > 0 ? domain.Max : domain.Min) - t) / dt);
        }

        /// <summary>The surface parameters nearest the point: the best of a sample grid, refined by Newton steps.</summary>
        internal static (double u, double v) SurfaceParameters(Surface srf, Point3d point)
        {
            Interval iu = srf.Domain(0), iv = srf.Domain(1);
            double bu = iu.Mid, bv = iv.Mid, best = double.MaxValue;
            for (int i = 0; i <= 16; i++)
                for (int j = 0; j <= 16; j++)
                {
                    double u = iu.ParameterAt(i / 16.0), v = iv.ParameterAt(j / 16.0);
                    double dist = srf.PointAt(u, v).DistanceToSquared(point);
                    if (dist < best) { best = dist; bu = u; bv = v; }
                }
            for (int k = 0; k < 50; k++)
            {
                if (!srf.Evaluate(bu, bv, 1, out Point3d p, out Vector3d[] d) || d == null || d.Length < 2) break;
                Vector3d r = point - p;
                double a = d[0] * d[0], b = d[0] * d[1], c = d[1] * d[1], det = a * c - b * b;
                if (Math.Abs(det) < 1e-300) break;
                double ru = r * d[0], rv = r * d[1];
                double su = (c * ru - b * rv) / det, sv = (a * rv - b * ru) / det;
                bu = Math.Max(iu.Min, Math.Min(iu.Max, bu + su));
                bv = Math.Max(iv.Min, Math.Min(iv.Max, bv + sv));
                if (Math.Abs(su) + Math.Abs(sv) < 1e-14) break;
            }
            return (bu, bv);
        }
    }
}
