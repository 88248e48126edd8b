// Stand-in for RhinoCommon: curve intersections that Rhino3dm lacks (Intersection.CurveCurve,
// CurveSelf, CurveBrep) and the CurveIntersections list they return. Curves are sampled into
// polylines (exact for lines and polylines), segment pairs within tolerance give candidates, and
// each candidate is refined on the real curves; collinear segment pairs give overlap events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhino.Geometry.Intersect
{
    /// <summary>The events of a curve intersection, ordered along the first curve.</summary>
    public class CurveIntersections : IEnumerable<IntersectionEvent>, IDisposable
    {
        readonly List<IntersectionEvent> _events;
        internal CurveIntersections(IEnumerable<IntersectionEvent> events) { _events = events.ToList(); }
        public int Count => _events.Count;
        public IntersectionEvent this[int index] => _events[index];
        public void CopyTo(IntersectionEvent[] array, int arrayIndex) => _events.CopyTo(array, arrayIndex);
        public IEnumerator<IntersectionEvent> GetEnumerator() => _events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _events.GetEnumerator();
        /// <summary>
        /// Dispose does nothing in this stub. RhinoCommon's CurveIntersections frees the native
        /// event array it wraps.
        /// </summary>
        public void Dispose() { }
    }

    public static class IntersectionExtensions
    {
        // Rhino3dm's IntersectionEvent keeps its values in internal fields (set by its native
        // intersectors); the stand-in fills them the same way.
        static readonly Type E = typeof(IntersectionEvent);
        static void Set(IntersectionEvent e, string field, object value) =>
            E.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(e, value);

        internal static IntersectionEvent Point(Point3d pa, Point3d pb, double ta, double tb)
        {
            var e = new IntersectionEvent();
            Set(e, "m_type", 1);
            Set(e, "m_A0", pa); Set(e, "m_A1", pa); Set(e, "m_B0", pb); Set(e, "m_B1", pb);
            Set(e, "m_a0", ta); Set(e, "m_a1", ta); Set(e, "m_b0", tb); Set(e, "m_b1", tb);
            return e;
        }

        internal static IntersectionEvent Overlap(Curve a, Curve b, Interval ia, Interval ib)
        {
            var e = new IntersectionEvent();
            Set(e, "m_type", 2);
            Set(e, "m_A0", a.PointAt(ia.T0)); Set(e, "m_A1", a.PointAt(ia.T1)); Set(e, "m_B0", b.PointAt(ib.T0)); Set(e, "m_B1", b.PointAt(ib.T1));
            Set(e, "m_a0", ia.T0); Set(e, "m_a1", ia.T1); Set(e, "m_b0", ib.T0); Set(e, "m_b1", ib.T1);
            return e;
        }

        /// <summary>Closest points of segments p0-p1 and q0-q1 as fractions s, t; false when parallel.</summary>
        static bool SegmentClosest(Point3d p0, Point3d p1, Point3d q0, Point3d q1, out double s, out double t)
        {
            Vector3d d1 = p1 - p0, d2 = q1 - q0, r = p0 - q0;
            double a = d1 * d1, e = d2 * d2, f = d2 * r, c = d1 * r, b = d1 * d2, den = a * e - b * b;
            s = t = 0;
            if (a < 1e-24 || e < 1e-24 || den <= 1e-12 * a * e) return false;
            s = Math.Max(0, Math.Min(1, (b * f - c * e) / den));
            t = (b * s + f) / e;
            if (t < 0) { t = 0; s = Math.Max(0, Math.Min(1, -c / a)); }
            else if (t > 1) { t = 1; s = Math.Max(0, Math.Min(1, (b - c) / a)); }
            return true;
        }

        static (double, double) Refine(Curve a, Curve b, double ta, double tb, Interval ra, Interval rb, bool straightA, bool straightB)
        {
            if (straightA && straightB) return (ta, tb);
            for (int k = 0; k < 12; k++)
            {
                var pb = b.PointAt(tb);
                ta = Numeric.Minimize(x => a.PointAt(x).DistanceToSquared(pb), ra.T0, ra.T1);
                var pa = a.PointAt(ta);
                tb = Numeric.Minimize(x => b.PointAt(x).DistanceToSquared(pa), rb.T0, rb.T1);
            }
            return (ta, tb);
        }

        static List<IntersectionEvent> Intersect(Curve a, Curve b, double tol, bool self)
        {
            bool sa = a.TryGetPolyline(out Polyline _) || a.IsLinear(1e-12), sb = b.TryGetPolyline(out Polyline _) || b.IsLinear(1e-12);
            var ta = Numeric.Parameters(a, 48); var tb = self ? ta : Numeric.Parameters(b, 48);
            var pa = Numeric.Points(a, ta); var pb = self ? pa : Numeric.Points(b, tb);
            var events = new List<IntersectionEvent>();
            int na = ta.Count - 1, nb = tb.Count - 1;
            for (int i = 0; i < na; i++)
            {
                var boxA = new BoundingBox(new[] { pa[i], pa[i + 1] });
                double slackA = sa ? 0 : pa[i].DistanceTo(pa[i + 1]) * 0.25;
                for (int j = self ? i + 2 : 0; j < nb; j++)
                {
                    if (self && a.IsClosed && i == 0 && j == nb - 1) continue;
                    var boxB = new BoundingBox(new[] { pb[j], pb[j + 1] });
                    double slack = tol + slackA + (sb ? 0 : pb[j].DistanceTo(pb[j + 1]) * 0.25);
                    boxB.Inflate(slack);
                    if (!BoundingBox.Intersection(boxA, boxB).IsValid) continue;
                    Interval ra = new Interval(ta[i], ta[i + 1]), rb = new Interval(tb[j], tb[j + 1]);
                    if (SegmentClosest(pa[i], pa[i + 1], pb[j], pb[j + 1], out double s, out double t))
                    {
                        double da = ra.ParameterAt(s), db = rb.ParameterAt(t);
                        if (pa[i] + (pa[i + 1] - pa[i]) * s is var x && x.DistanceTo(pb[j] + (pb[j + 1] - pb[j]) * t) > slack) continue;
                        var wa = new Interval(ta[Math.Max(0, i - 1)], ta[Math.Min(na, i + 2)]);
                        var wb = new Interval(tb[Math.Max(0, j - 1)], tb[Math.Min(nb, j + 2)]);
                        (da, db) = Refine(a, b, da, db, sa ? ra : wa, sb ? rb : wb, sa, sb);
                        Point3d qa = a.PointAt(da), qb = b.PointAt(db);
                        if (qa.DistanceTo(qb) <= tol && !events.Any(e => e.PointA.DistanceTo(qa) <= tol || (e.IsOverlap && e.OverlapA.IncludesParameter(da))))
                            events.Add(Point(qa, qb, da, db));
                    }
                    else if (sa && sb && new Line(pa[i], pa[i + 1]).DistanceTo(pb[j], false) <= tol)
                    {
                        // Collinear segments: the shared stretch is an overlap.
                        var la = new Line(pa[i], pa[i + 1]);
                        double f0 = la.ClosestParameter(pb[j]), f1 = la.ClosestParameter(pb[j + 1]);
                        double lo = Math.Max(0, Math.Min(f0, f1)), hi = Math.Min(1, Math.Max(f0, f1));
                        if ((hi - lo) * la.Length <= tol)
                        {
                            if (hi >= lo - tol / Math.Max(la.Length, 1e-12))
                            {
                                double f = Math.Max(0, Math.Min(1, 0.5 * (lo + hi)));
                                var q = la.PointAt(f);
                                var lb = new Line(pb[j], pb[j + 1]);
                                double g = Math.Max(0, Math.Min(1, lb.ClosestParameter(q)));
                                if (!events.Any(e => e.PointA.DistanceTo(q) <= tol)) events.Add(Point(q, lb.PointAt(g), ra.ParameterAt(f), rb.ParameterAt(g)));
                            }
                            continue;
                        }
                        var lbb = new Line(pb[j], pb[j + 1]);
                        double g0 = lbb.ClosestParameter(la.PointAt(lo)), g1 = lbb.ClosestParameter(la.PointAt(hi));
                        var ia = new Interval(ra.ParameterAt(lo), ra.ParameterAt(hi));
                        var ib = new Interval(rb.ParameterAt(g0), rb.ParameterAt(g1));
                        events.RemoveAll(e => e.IsPoint && ia.IncludesParameter(e.ParameterA));
                        events.Add(Overlap(a, b, ia, ib));
                    }
                }
            }
            // Overlaps that continue from one segment into the next are joined.
            var sorted = events.OrderBy(e => e.ParameterA).ToList();
            for (int k = sorted.Count - 1; k > 0; k--)
                if (sorted[k].IsOverlap && sorted[k - 1].IsOverlap && Math.Abs(sorted[k - 1].OverlapA.T1 - sorted[k].OverlapA.T0) < 1e-9)
                {
                    var ob = new Interval(sorted[k - 1].OverlapB.T0, sorted[k].OverlapB.T1);
                    sorted[k - 1] = Overlap(a, b, new Interval(sorted[k - 1].OverlapA.T0, sorted[k].OverlapA.T1), ob);
                    sorted.RemoveAt(k);
                }
            return sorted;
        }

        extension(Intersection)
        {
            public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
            {
                if (curveA == null || curveB == null) return null;
                // The overlapTolerance argument is ignored in this stub, unlike RhinoCommon, which
                // uses it to decide overlaps. Here an overlap comes only from collinear segments
                // where both curves are polylines or lines. Coincident arcs or free-form curves
                // therefore give point events at most, where RhinoCommon reports overlaps. A
                // tolerance of zero or less is raised to 1e-12.
                return new CurveIntersections(Intersect(curveA, curveB, Math.Max(tolerance, 1e-12), false));
            }

            /// <summary>Points where the curve crosses itself (neighbouring sample segments are not compared).</summary>
            public static CurveIntersections CurveSelf(Curve curve, double tolerance)
            {
                if (curve == null) return null;
                return new CurveIntersections(Intersect(curve, curve, Math.Max(tolerance, 1e-12), true));
            }

            /// <summary>
            /// Where the curve meets the brep: stretches of the curve lying on the brep (within tolerance
            /// at every sample) come back as overlap curves, crossings of the brep's faces (against the
            /// stand-in's face meshes, refined to the brep) as points.
            /// </summary>
            public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
            {
                overlapCurves = new Curve[0];
                intersectionPoints = new Point3d[0];
                if (curve == null || brep == null) return false;
                var ts = new List<double>();
                var baseTs = Numeric.Parameters(curve, 32);
                for (int i = 0; i + 1 < baseTs.Count; i++)
                    for (int k = 0; k < 16; k++) ts.Add(baseTs[i] + (baseTs[i + 1] - baseTs[i]) * k / 16);
                ts.Add(baseTs[baseTs.Count - 1]);
                bool On(double t) { var p = curve.PointAt(t); return brep.ClosestPoint(p).DistanceTo(p) <= tolerance; }
                double Edge(double inside, double outside)
                {
                    for (int k = 0; k < 40; k++) { double m = 0.5 * (inside + outside); if (On(m)) inside = m; else outside = m; }
                    return inside;
                }
                var on = ts.Select(On).ToArray();
                var overlaps = new List<Curve>();
                var ranges = new List<Interval>();
                for (int i = 0; i < ts.Count;)
                {
                    if (!on[i]) { i++; continue; }
                    int j = i;
                    while (j + 1 < ts.Count && on[j + 1]) j++;
                    if (j > i)
                    {
                        double a = i > 0 ? Edge(ts[i], ts[i - 1]) : ts[i], b = j + 1 < ts.Count ? Edge(ts[j], ts[j + 1]) : ts[j];
                        ranges.Add(new Interval(a, b));
                        overlaps.Add(curve.Trim(a, b));
                    }
                    i = j + 1;
                }
                var points = new List<Point3d>();
                var meshes = brep.Faces.Select(f => BrepMath.FaceMesh(f)).ToList();
                for (int i = 0; i + 1 < ts.Count; i++)
                {
                    Point3d p0 = curve.PointAt(ts[i]), p1 = curve.PointAt(ts[i + 1]);
                    var dir = p1 - p0;
                    foreach (var m in meshes)
                        foreach (var (a, b, c) in BrepMath.Triangles(m))
                            if (MeshExtensions.RayTriangle(p0, dir, a, b, c, out double f) && f >= 0 && f <= 1)
                            {
                                double t = ts[i] + f * (ts[i + 1] - ts[i]);
                                var q = curve.PointAt(t);
                                if (ranges.Any(r => r.IncludesParameter(t) || curve.PointAt(r.T0).DistanceTo(q) <= tolerance || curve.PointAt(r.T1).DistanceTo(q) <= tolerance)) continue;
                                if (!points.Any(x => x.DistanceTo(q) <= tolerance)) points.Add(q);
                            }
                }
                overlapCurves = overlaps.Where(c => c != null).ToArray();
                intersectionPoints = points.ToArray();
                return true;
            }
        }
    }
}
