// Stand-in for RhinoCommon: Curve.CreateInterpolatedCurve, which Rhino3dm lacks. The curve passes through
// the points as a C1 cubic: one Bezier span per chord, knots at the cumulative chord lengths, tangents
// from the neighbouring points (not Rhino's C2 fit, which would outgrow its callers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class CurveInterpolation
    {
        extension(Curve)
        {
            /// <summary>A curve through the points; degree 1 gives the polyline, any other degree the cubic.</summary>
            public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree)
            {
                var pts = points?.ToList();
                if (pts == null || pts.Count < 2) return null;
                return degree == 1 ? new PolylineCurve(pts) : Through(pts, false);
            }
        }

        /// <summary>The C1 cubic through the points; closed takes the tangent at the seam from both sides.</summary>
        internal static Curve Through(IList<Point3d> input, bool closed)
        {
            var pts = new List<Point3d> { input[0] };
            foreach (var p in input.Skip(1)) if (p.DistanceTo(pts[pts.Count - 1]) > 1e-12) pts.Add(p);
            int n = pts.Count - 1;
            if (n < 2) return n < 1 ? null : new LineCurve(pts[0], pts[1]);
            closed = closed && pts[0].DistanceTo(pts[n]) < 1e-9;
            var h = Enumerable.Range(0, n).Select(i => pts[i].DistanceTo(pts[i + 1])).ToArray();
            Vector3d Tangent(int i)
            {
                if ((i == 0 || i == n) && closed) return (pts[1] - pts[n - 1]) / (h[0] + h[n - 1]);
                if (i == 0) return (pts[1] - pts[0]) / h[0];
                if (i == n) return (pts[n] - pts[n - 1]) / h[n - 1];
                return (pts[i + 1] - pts[i - 1]) / (h[i - 1] + h[i]);
            }
            var nc = new NurbsCurve(3, 3 * n + 1);
            double t = 0;
            for (int i = 0; i < n; i++)
            {
                nc.Points.SetPoint(3 * i, pts[i]);
                nc.Points.SetPoint(3 * i + 1, pts[i] + Tangent(i) * h[i] / 3);
                nc.Points.SetPoint(3 * i + 2, pts[i + 1] - Tangent(i + 1) * h[i] / 3);
                for (int k = 0; k < 3; k++) nc.Knots[3 * i + k] = t;
                t += h[i];
            }
            nc.Points.SetPoint(3 * n, pts[n]);
            for (int k = 0; k < 3; k++) nc.Knots[3 * n + k] = t;
            return nc;
        }
    }
}
