// Stand-in for RhinoCommon: Curve members that Rhino3dm lacks (length, length parameters, closest
// point, division, extension, segments, polyline conversion, containment, projection), computed
// from Rhino3dm's curve evaluation. Lengths are integrated numerically (Gauss-Legendre per span);
// closest points are found by sampling and refining; where a member has to build a new curve it
// works on sampled points (said at the member).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>Numeric helpers shared by the stand-in's geometry extension members.</summary>
    internal static class Numeric
    {
        static readonly double[] GaussX = { -0.9602898564975363, -0.7966664774136267, -0.5255324099163290, -0.1834346424956498, 0.1834346424956498, 0.5255324099163290, 0.7966664774136267, 0.9602898564975363 };
        static readonly double[] GaussW = { 0.1012285362903763, 0.2223810344533745, 0.3137066458778873, 0.3626837833783620, 0.3626837833783620, 0.3137066458778873, 0.2223810344533745, 0.1012285362903763 };

        /// <summary>∫ f over [a, b], 8-point Gauss-Legendre on n equal pieces.</summary>
        public static double Integrate(Func<double, double> f, double a, double b, int n = 8)
        {
            double sum = 0, h = (b - a) / n;
            for (int i = 0; i < n; i++)
            {
                double m = a + (i + 0.5) * h, r = 0.5 * h;
                for (int k = 0; k < 8; k++) sum += GaussW[k] * r * f(m + r * GaussX[k]);
            }
            return sum;
        }

        public static void Gauss2D(Interval u, Interval v, int n, Action<double, double, double> f)
        {
            double hu = u.Length / n, hv = v.Length / n;
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    for (int a = 0; a < 8; a++)
                        for (int b = 0; b < 8; b++)
                            f(u.T0 + (i + 0.5 + 0.5 * GaussX[a]) * hu, v.T0 + (j + 0.5 + 0.5 * GaussX[b]) * hv, GaussW[a] * GaussW[b] * 0.25 * hu * hv);
        }

        /// <summary>Golden-section search for the minimum of f on [a, b].</summary>
        public static double Minimize(Func<double, double> f, double a, double b)
        {
            const double g = 0.6180339887498949;
            double c = b - g * (b - a), d = a + g * (b - a), fc = f(c), fd = f(d);
            for (int i = 0; i < 80 && b - a > 1e-14 * (1 + Math.Abs(a)); i++)
            {
                if (fc < fd) { b = d; d = c; fd = fc; c = b - g * (b - a); fc = f(c); }
                else { a = c; c = d; fc = fd; d = a + g * (b - a); fd = f(d); }
            }
            return 0.5 * (a + b);
        }

        /// <summary>Span breaks of a curve's domain.</summary>
        public static double[] Spans(Curve c)
        {
            // Rhino3dm's native library has no SpanVector: take a polycurve's segments and each
            // piece's distinct NURBS knots, mapped onto the curve's domain.
            var d = c.Domain;
            var s = new List<double>();
            if (c is PolyCurve pc && pc.SegmentCount > 0)
                for (int i = 0; i < pc.SegmentCount; i++)
                {
                    var sd = pc.SegmentDomain(i);
                    var seg = pc.SegmentCurve(i);
                    var sub = Spans(seg);
                    s.AddRange(sub.Select(x => sd.ParameterAt(seg.Domain.NormalizedParameterAt(x))));
                }
            else if (c.ToNurbsCurve() is NurbsCurve nc)
            {
                var nd = nc.Domain;
                for (int i = 0; i < nc.Knots.Count; i++)
                    if (nc.Knots[i] >= nd.T0 && nc.Knots[i] <= nd.T1) s.Add(d.ParameterAt(nd.NormalizedParameterAt(nc.Knots[i])));
            }
            s.Add(d.T0); s.Add(d.T1);
            s.Sort();
            var r = new List<double>();
            foreach (var x in s) if (r.Count == 0 || x - r[r.Count - 1] > 1e-12 * (1 + d.Length)) r.Add(x);
            return r.ToArray();
        }

        /// <summary>Parameters sampling the curve: its vertices where it is a polyline, else perSpan pieces per span.</summary>
        public static List<double> Parameters(Curve c, int perSpan = 32)
        {
            var spans = Spans(c);
            var ts = new List<double> { spans[0] };
            bool straight = c.TryGetPolyline(out Polyline _) || c.IsLinear(1e-12);
            for (int i = 0; i + 1 < spans.Length; i++)
            {
                int n = straight ? 1 : perSpan;
                for (int k = 1; k <= n; k++) ts.Add(spans[i] + (spans[i + 1] - spans[i]) * k / n);
            }
            return ts;
        }

        public static Point3d[] Points(Curve c, List<double> ts) => ts.Select(c.PointAt).ToArray();

        public static double SpeedAt(Curve c, double t)
        {
            var d = c.DerivativeAt(t, 1);
            return d != null && d.Length > 1 ? d[1].Length : 0;
        }

        /// <summary>Length of the curve between parameters a and b (a &lt;= b).</summary>
        public static double Length(Curve c, double a, double b)
        {
            double sum = 0;
            var spans = Spans(c);
            for (int i = 0; i + 1 < spans.Length; i++)
            {
                double s0 = Math.Max(a, spans[i]), s1 = Math.Min(b, spans[i + 1]);
                if (s1 > s0) sum += Integrate(t => SpeedAt(c, t), s0, s1);
            }
            return sum;
        }

        /// <summary>The parameter at arc length s from the start (bisection on the span lengths).</summary>
        public static double ParameterAtLength(Curve c, double s)
        {
            var spans = Spans(c);
            double acc = 0;
            for (int i = 0; i + 1 < spans.Length; i++)
            {
                double l = Length(c, spans[i], spans[i + 1]);
                if (acc + l >= s || i + 2 == spans.Length)
                {
                    double lo = spans[i], hi = spans[i + 1], rest = s - acc;
                    for (int k = 0; k < 60; k++)
                    {
                        double mid = 0.5 * (lo + hi);
                        if (Length(c, spans[i], mid) < rest) lo = mid; else hi = mid;
                    }
                    return 0.5 * (lo + hi);
                }
                acc += l;
            }
            return c.Domain.T1;
        }

        /// <summary>Closest parameter on the curve to p: sampled, then refined on the neighbourhood of the best samples.</summary>
        public static double ClosestParameter(Curve c, Point3d p)
        {
            var ts = Parameters(c, 24);
            if (c.TryGetPolyline(out Polyline _))
            {
                double best = ts[0], bd = double.MaxValue;
                for (int i = 0; i + 1 < ts.Count; i++)
                {
                    var line = new Line(c.PointAt(ts[i]), c.PointAt(ts[i + 1]));
                    double f = line.ClosestParameter(p);
                    f = Math.Max(0, Math.Min(1, f));
                    double d = line.PointAt(f).DistanceTo(p);
                    if (d < bd) { bd = d; best = ts[i] + f * (ts[i + 1] - ts[i]); }
                }
                return best;
            }
            var order = Enumerable.Range(0, ts.Count).OrderBy(i => c.PointAt(ts[i]).DistanceToSquared(p)).Take(3);
            double bt = ts[0], bdist = double.MaxValue;
            foreach (int i in order)
            {
                double a = ts[Math.Max(0, i - 1)], b = ts[Math.Min(ts.Count - 1, i + 1)];
                double t = Polish(c, p, Minimize(x => c.PointAt(x).DistanceToSquared(p), a, b), a, b);
                double d = c.PointAt(t).DistanceToSquared(p);
                if (d < bdist) { bdist = d; bt = t; }
            }
            return bt;
        }

        /// <summary>Newton steps on (C(t) - p)·C'(t) = 0 from t, kept inside [a, b].</summary>
        public static double Polish(Curve c, Point3d p, double t, double a, double b)
        {
            for (int k = 0; k < 8; k++)
            {
                var d = c.DerivativeAt(t, 2);
                if (d == null || d.Length < 3) break;
                var r = d[0] - new Vector3d(p);
                double g = r * d[1], h = d[1] * d[1] + r * d[2];
                if (h <= 1e-300) break;
                double n = Math.Max(a, Math.Min(b, t - g / h));
                if (c.PointAt(n).DistanceToSquared(p) > c.PointAt(t).DistanceToSquared(p)) break;
                t = n;
            }
            return t;
        }

        /// <summary>A degree-3 curve through the points (a polyline for fewer than four).</summary>
        public static Curve Through(IList<Point3d> pts, bool closed = false)
        {
            var list = pts.ToList();
            if (closed && list.Count > 2 && list[0].DistanceTo(list[list.Count - 1]) > 1e-9) list.Add(list[0]);
            return list.Count < 4 ? new PolylineCurve(list) : CreateInterpolated(list);
        }

        static Curve CreateInterpolated(List<Point3d> pts)
        {
            // Catmull-Rom through the points, written as cubic Bezier spans joined into one NURBS curve; each
            // handle is scaled by its span's share of the neighbouring chords, so unevenly spaced points on a
            // line stay on the line (with even spacing, between inner points, this is the plain 1/6 of Catmull-Rom).
            var nc = new NurbsCurve(3, 3 * (pts.Count - 1) + 1);
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                Point3d p0 = pts[Math.Max(0, i - 1)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(pts.Count - 1, i + 2)];
                double c = p1.DistanceTo(p2), a = p0.DistanceTo(p1) + c, b = c + p2.DistanceTo(p3);
                nc.Points.SetPoint(3 * i, p1);
                nc.Points.SetPoint(3 * i + 1, a > 0 ? p1 + (p2 - p0) * (c / a / 3.0) : p1);
                nc.Points.SetPoint(3 * i + 2, b > 0 ? p2 - (p3 - p1) * (c / b / 3.0) : p2);
            }
            nc.Points.SetPoint(3 * (pts.Count - 1), pts[pts.Count - 1]);
            int kc = nc.Knots.Count;
            for (int k = 0; k < kc; k++) nc.Knots[k] = k / 3;
            return nc;
        }
    }

    public static class CurveExtensions
    {
        extension(Curve curve)
        {
            /// <summary>Arc length of the whole curve.</summary>
            public double GetLength() => Numeric.Length(curve, curve.Domain.T0, curve.Domain.T1);

            /// <summary>Arc length of the part of the curve over subdomain.</summary>
            public double GetLength(Interval subdomain) => Numeric.Length(curve, Math.Min(subdomain.T0, subdomain.T1), Math.Max(subdomain.T0, subdomain.T1));

            public bool ClosestPoint(Point3d testPoint, out double t)
            {
                t = Numeric.ClosestParameter(curve, testPoint);
                return testPoint.IsValid;
            }

            public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
            {
                t = Numeric.ClosestParameter(curve, testPoint);
                return maximumDistance <= 0 || curve.PointAt(t).DistanceTo(testPoint) <= maximumDistance;
            }

            public bool LengthParameter(double segmentLength, out double t)
            {
                double length = curve.GetLength();
                t = Numeric.ParameterAtLength(curve, segmentLength);
                return segmentLength >= -1e-12 && segmentLength <= length + 1e-9;
            }

            public bool NormalizedLengthParameter(double s, out double t)
            {
                t = Numeric.ParameterAtLength(curve, s * curve.GetLength());
                return s >= 0 && s <= 1;
            }

            /// <summary>Parameters (and points) dividing the curve into segmentCount pieces of equal length.</summary>
            public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
            {
                points = null;
                if (segmentCount < 1) return null;
                double length = curve.GetLength();
                var ts = new List<double>();
                int last = curve.IsClosed ? segmentCount - 1 : segmentCount;
                for (int i = includeEnds ? 0 : 1; i <= (includeEnds ? last : segmentCount - 1); i++)
                    ts.Add(i == 0 ? curve.Domain.T0 : i == segmentCount ? curve.Domain.T1 : Numeric.ParameterAtLength(curve, length * i / segmentCount));
                points = ts.Select(curve.PointAt).ToArray();
                return ts.ToArray();
            }

            public double[] DivideByCount(int segmentCount, bool includeEnds) => curve.DivideByCount(segmentCount, includeEnds, out Point3d[] _);

            /// <summary>
            /// Extends the curve at one or both ends by length: a line continues straight, an arc along
            /// its circle (Arc or Smooth style); any other curve gets a tangent line segment joined on.
            /// </summary>
            public Curve Extend(CurveEnd side, double length, CurveExtensionStyle style)
            {
                if (side == CurveEnd.None || length <= 0 || curve.IsClosed) return curve.DuplicateCurve();
                bool start = side == CurveEnd.Start || side == CurveEnd.Both, end = side == CurveEnd.End || side == CurveEnd.Both;
                if (curve.IsLinear(1e-9))
                {
                    var dir = curve.PointAtEnd - curve.PointAtStart;
                    dir.Unitize();
                    return new LineCurve(start ? curve.PointAtStart - dir * length : curve.PointAtStart, end ? curve.PointAtEnd + dir * length : curve.PointAtEnd);
                }
                if (style != CurveExtensionStyle.Line && curve.TryGetArc(out Arc arc, 1e-9))
                {
                    double da = length / arc.Radius;
                    var angles = arc.AngleDomain;
                    var grown = arc;
                    grown.AngleDomain = new Interval(angles.T0 - (start ? da : 0), angles.T1 + (end ? da : 0));
                    if (grown.AngleDomain.Length < 2 * Math.PI) return new ArcCurve(grown);
                }
                var parts = new List<Curve>();
                if (start) parts.Add(new LineCurve(curve.PointAtStart - curve.TangentAtStart * length, curve.PointAtStart));
                parts.Add(curve.DuplicateCurve());
                if (end) parts.Add(new LineCurve(curve.PointAtEnd, curve.PointAtEnd + curve.TangentAtEnd * length));
                var joined = Curve.JoinCurves(parts, 1e-6, true);
                return joined != null && joined.Length == 1 ? joined[0] : null;
            }

            public Curve Extend(CurveEnd side, CurveExtensionStyle style, Point3d endPoint)
            {
                var p = side == CurveEnd.Start ? curve.PointAtStart : curve.PointAtEnd;
                return curve.Extend(side, p.DistanceTo(endPoint), style);
            }

            /// <summary>
            /// Extends the curve on the surface until the surface's edge: from each chosen end it steps
            /// along the tangent, pulls each step to the surface and stops where the pull reaches the
            /// domain's boundary; the curve is rebuilt through the sampled points.
            /// </summary>
            public Curve ExtendOnSurface(CurveEnd side, Surface surface)
            {
                if (surface == null || curve.IsClosed) return null;
                var pts = Numeric.Points(curve, Numeric.Parameters(curve, 16)).ToList();
                double step = curve.GetLength() / 32, size = surface.GetBoundingBox(true).Diagonal.Length;
                List<Point3d> Grow(Point3d from, Vector3d dir)
                {
                    var added = new List<Point3d>();
                    for (double walked = 0; walked < 4 * size && step > 0; walked += step)
                    {
                        var next = from + dir * step;
                        surface.ClosestPoint(next, out double u, out double v);
                        var onSrf = surface.PointAt(u, v);
                        var dir2 = onSrf - from;
                        if (!dir2.Unitize()) break;
                        added.Add(onSrf);
                        bool edge = (!surface.IsClosed(0) && !surface.Domain(0).IncludesParameter(u, true)) || (!surface.IsClosed(1) && !surface.Domain(1).IncludesParameter(v, true));
                        if (edge) break;
                        dir = dir2; from = onSrf;
                    }
                    return added;
                }
                if (side == CurveEnd.Start || side == CurveEnd.Both) { var g = Grow(curve.PointAtStart, -curve.TangentAtStart); g.Reverse(); pts.InsertRange(0, g); }
                if (side == CurveEnd.End || side == CurveEnd.Both) pts.AddRange(Grow(curve.PointAtEnd, curve.TangentAtEnd));
                return Numeric.Through(pts);
            }

            /// <summary>
            /// Offsets the curve on the surface by distance: each sample moves that far along the surface,
            /// across the curve (normal × tangent), and is pulled back to the surface; the result is
            /// rebuilt through the moved samples (fitTolerance is not used to refit).
            /// </summary>
            public Curve[] OffsetOnSurface(Surface surface, double distance, double fittingTolerance)
            {
                if (surface == null) return null;
                var ts = Numeric.Parameters(curve, 24);
                var pts = new List<Point3d>();
                foreach (var t in ts)
                {
                    var p = curve.PointAt(t);
                    surface.ClosestPoint(p, out double u, out double v);
                    var n = surface.NormalAt(u, v);
                    var side = Vector3d.CrossProduct(n, curve.TangentAt(t));
                    if (!side.Unitize()) continue;
                    Point3d q = p;
                    int steps = 8;
                    for (int k = 0; k < steps; k++)
                    {
                        surface.ClosestPoint(q + side * (distance / steps), out u, out v);
                        q = surface.PointAt(u, v);
                        side = Vector3d.CrossProduct(surface.NormalAt(u, v), curve.TangentAt(t));
                        side.Unitize();
                    }
                    pts.Add(q);
                }
                if (pts.Count < 2) return new Curve[0];
                if (curve.IsClosed) pts[pts.Count - 1] = pts[0];
                return new[] { Numeric.Through(pts) };
            }

            /// <summary>The curve's pieces: a polyline's segments as lines, a polycurve's segments, else the curve itself.</summary>
            public Curve[] DuplicateSegments()
            {
                if (curve is PolyCurve pc)
                {
                    var list = new List<Curve>();
                    for (int i = 0; i < pc.SegmentCount; i++)
                    {
                        var seg = pc.SegmentCurve(i);
                        if (seg is PolyCurve || seg is PolylineCurve) list.AddRange(seg.DuplicateSegments());
                        else list.Add(seg.DuplicateCurve());
                    }
                    return list.ToArray();
                }
                if (curve.TryGetPolyline(out Polyline pl))
                    return pl.GetSegments().Where(l => l.Length > 0).Select(l => (Curve)new LineCurve(l)).ToArray();
                return new[] { curve.DuplicateCurve() };
            }

            /// <summary>
            /// A polyline approximation: each parameter interval is halved until its chord stays within
            /// tolerance of the curve and its end tangents within angleTolerance (radians), and no edge
            /// is longer than maximumLength (0: no limit) or, where it can be kept, shorter than minimumLength.
            /// </summary>
            public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
            {
                if (curve.TryGetPolyline(out Polyline exact) && maximumLength <= 0) return exact.ToPolylineCurve();
                var pts = new List<Point3d> { curve.PointAtStart };
                var spans = Numeric.Spans(curve);
                void Add(double a, double b, int depth)
                {
                    Point3d pa = curve.PointAt(a), pb = curve.PointAt(b), pm = curve.PointAt(0.5 * (a + b));
                    double chord = pa.DistanceTo(pb);
                    bool split = depth < 16 && chord > minimumLength &&
                        (new Line(pa, pb).DistanceTo(pm, true) > tolerance
                         || (angleTolerance > 0 && Vector3d.VectorAngle(curve.TangentAt(a), curve.TangentAt(b)) > angleTolerance)
                         || (maximumLength > 0 && chord > maximumLength)
                         || depth < 2 && !curve.IsLinear(tolerance));
                    if (split) { Add(a, 0.5 * (a + b), depth + 1); Add(0.5 * (a + b), b, depth + 1); }
                    else pts.Add(pb);
                }
                for (int i = 0; i + 1 < spans.Length; i++) Add(spans[i], spans[i + 1], 0);
                return new PolylineCurve(pts);
            }

            /// <summary>Whether a point lies inside, outside or on this closed planar curve, tested in plane.</summary>
            public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
            {
                if (!curve.IsClosed) return PointContainment.Unset;
                var t = Numeric.ClosestParameter(curve, testPoint);
                var q = plane.ClosestPoint(testPoint);
                var onCurve = plane.ClosestPoint(curve.PointAt(t));
                if (onCurve.DistanceTo(q) <= tolerance) return PointContainment.Coincident;
                var poly = Numeric.Points(curve, Numeric.Parameters(curve, 64)).Select(p => { plane.ClosestParameter(p, out double x, out double y); return new Point2d(x, y); }).ToList();
                plane.ClosestParameter(testPoint, out double px, out double py);
                return PolygonMath.Inside(poly, new Point2d(px, py)) ? PointContainment.Inside : PointContainment.Outside;
            }

            public PointContainment Contains(Point3d testPoint) => curve.Contains(testPoint, curve.TryGetPlane(out Plane p) ? p : Plane.WorldXY, 0.001);

            /// <summary>
            /// Pulls the curve onto the face: samples moved to their closest points on the face's
            /// surface; the runs of samples inside the face's trim become curves through those points.
            /// </summary>
            public Curve[] PullToBrepFace(BrepFace face, double tolerance)
            {
                var result = new List<Curve>();
                var run = new List<Point3d>();
                foreach (var t in Numeric.Parameters(curve, 32))
                {
                    face.ClosestPoint(curve.PointAt(t), out double u, out double v);
                    if (BrepMath.InsideFace(face, u, v)) run.Add(face.PointAt(u, v));
                    else { if (run.Count > 1) result.Add(Numeric.Through(run)); run = new List<Point3d>(); }
                }
                if (run.Count > 1) result.Add(Numeric.Through(run));
                return result.ToArray();
            }
        }

        extension(Curve)
        {
            /// <summary>The curve projected straight onto the plane.</summary>
            public static Curve ProjectToPlane(Curve curve, Plane plane)
            {
                var copy = curve.DuplicateCurve();
                return copy.Transform(Transform.PlanarProjection(plane)) ? copy : null;
            }
        }
    }

    /// <summary>2-D polygon helpers in plane or surface-parameter coordinates.</summary>
    internal static class PolygonMath
    {
        public static bool Inside(IList<Point2d> poly, Point2d p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) &&
                    p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            return inside;
        }

        public static double SignedArea(IList<Point2d> poly)
        {
            double a = 0;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++) a += poly[j].X * poly[i].Y - poly[i].X * poly[j].Y;
            return 0.5 * a;
        }
    }
}
