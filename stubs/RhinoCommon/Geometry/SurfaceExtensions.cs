// Stand-in for RhinoCommon: Surface members that Rhino3dm lacks (closest point, rebuild), computed
// from Rhino3dm's surface evaluation: the closest point by grid sampling refined with Gauss-Newton
// steps, the rebuild by a uniform clamped NURBS whose control points sit on the surface.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class SurfaceExtensions
    {
        extension(Surface surface)
        {
            public bool ClosestPoint(Point3d testPoint, out double u, out double v)
            {
                Interval du = surface.Domain(0), dv = surface.Domain(1);
                int nu = Math.Min(40, 8 * Math.Max(1, surface.SpanCount(0))), nv = Math.Min(40, 8 * Math.Max(1, surface.SpanCount(1)));
                var starts = new List<(double d, double u, double v)>();
                for (int i = 0; i <= nu; i++)
                    for (int j = 0; j <= nv; j++)
                    {
                        double a = du.ParameterAt((double)i / nu), b = dv.ParameterAt((double)j / nv);
                        starts.Add((surface.PointAt(a, b).DistanceToSquared(testPoint), a, b));
                    }
                u = du.T0; v = dv.T0;
                double best = double.MaxValue;
                foreach (var s in starts.OrderBy(s => s.d).Take(4))
                {
                    double a = s.u, b = s.v;
                    for (int k = 0; k < 30; k++)
                    {
                        if (!surface.Evaluate(a, b, 1, out Point3d p, out Vector3d[] d) || d == null || d.Length < 2) break;
                        Vector3d su = d[0], sv = d[1], r = testPoint - p;
                        double a11 = su * su, a12 = su * sv, a22 = sv * sv, b1 = su * r, b2 = sv * r, det = a11 * a22 - a12 * a12;
                        if (Math.Abs(det) < 1e-30) break;
                        double sa = (b1 * a22 - b2 * a12) / det, sb = (a11 * b2 - a12 * b1) / det;
                        double na = Math.Max(du.Min, Math.Min(du.Max, a + sa)), nb = Math.Max(dv.Min, Math.Min(dv.Max, b + sb));
                        bool done = Math.Abs(na - a) < 1e-13 * (1 + du.Length) && Math.Abs(nb - b) < 1e-13 * (1 + dv.Length);
                        a = na; b = nb;
                        if (done) break;
                    }
                    double dist = surface.PointAt(a, b).DistanceToSquared(testPoint);
                    if (dist < best) { best = dist; u = a; v = b; }
                }
                return testPoint.IsValid;
            }

            /// <summary>
            /// A NURBS surface of the given degrees and control point counts with uniform clamped knots
            /// over the surface's domain; each control point is the surface's point at its Greville
            /// parameters (an approximation of the shape, exact for planes and ruled directions).
            /// </summary>
            public NurbsSurface Rebuild(int uDegree, int vDegree, int uPointCount, int vPointCount)
            {
                if (uPointCount <= uDegree || vPointCount <= vDegree) return null;
                var ns = NurbsSurface.Create(3, false, uDegree + 1, vDegree + 1, uPointCount, vPointCount);
                double[] Knots(Interval d, int deg, int n)
                {
                    var k = new double[n + deg - 1];
                    for (int i = 0; i < k.Length; i++) k[i] = d.ParameterAt(Math.Max(0, Math.Min(1, (double)(i - deg + 1) / (n - deg))));
                    return k;
                }
                var ku = Knots(surface.Domain(0), uDegree, uPointCount);
                var kv = Knots(surface.Domain(1), vDegree, vPointCount);
                for (int i = 0; i < ku.Length; i++) ns.KnotsU[i] = ku[i];
                for (int i = 0; i < kv.Length; i++) ns.KnotsV[i] = kv[i];
                double Greville(double[] k, int deg, int i) => Enumerable.Range(i, deg).Select(x => k[x]).Average();
                for (int i = 0; i < uPointCount; i++)
                    for (int j = 0; j < vPointCount; j++)
                        ns.Points.SetPoint(i, j, surface.PointAt(Greville(ku, uDegree, i), Greville(kv, vDegree, j)));
                return ns;
            }
        }
    }
}
