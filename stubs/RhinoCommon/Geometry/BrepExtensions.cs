// Stand-in for RhinoCommon: Brep and BrepFace members that Rhino3dm lacks (volume, area, closest
// point, joining, splitting a face), computed from Rhino3dm's surfaces, trims and its brep builder.
// Untrimmed faces are integrated with Gauss-Legendre over their spans, planar trimmed faces from
// their sampled loops, other trimmed faces on a parameter grid clipped to the trim.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Rhino.Geometry
{
    /// <summary>Face helpers: trim loops in parameter space, inside tests, area/volume integrals, meshing.</summary>
    internal static class BrepMath
    {
        static readonly ConditionalWeakTable<Brep, Dictionary<int, List<(bool outer, Point2d[] poly)>>> loopCache = new ConditionalWeakTable<Brep, Dictionary<int, List<(bool, Point2d[])>>>();

        public static List<(bool outer, Point2d[] poly)> Loops2d(BrepFace face)
        {
            var perFace = loopCache.GetOrCreateValue(face.Brep);
            lock (perFace)
            {
                if (perFace.TryGetValue(face.FaceIndex, out var loops)) return loops;
                loops = new List<(bool, Point2d[])>();
                foreach (var loop in face.Loops)
                {
                    var c = loop.To2dCurve();
                    if (c == null) continue;
                    var pts = Numeric.Points(c, Numeric.Parameters(c, 32)).Select(p => new Point2d(p.X, p.Y)).ToArray();
                    loops.Add((loop.LoopType == BrepLoopType.Outer, pts));
                }
                perFace[face.FaceIndex] = loops;
                return loops;
            }
        }

        public static bool InsideFace(BrepFace face, double u, double v)
        {
            if (!face.Domain(0).IncludesParameter(u) || !face.Domain(1).IncludesParameter(v)) return false;
            if (face.IsSurface) return true;
            var p = new Point2d(u, v);
            bool inside = false;
            foreach (var (outer, poly) in Loops2d(face))
            {
                if (outer) inside |= PolygonMath.Inside(poly, p);
                else if (PolygonMath.Inside(poly, p)) return false;
            }
            return inside;
        }

        static double Sign(BrepFace face) => face.OrientationIsReversed ? -1 : 1;

        /// <summary>Area and the face's share of the enclosed volume (divergence theorem, 1/3 ∫ P·n dA).</summary>
        public static (double area, double volume) Integrals(BrepFace face)
        {
            double area = 0, volume = 0, s = Sign(face);
            if (!face.IsSurface && face.TryGetPlane(out Plane plane, 1e-8))
            {
                // Planar trimmed face: the loops' vector areas, outer minus holes.
                foreach (var loop in face.Loops)
                {
                    var c = loop.To3dCurve();
                    if (c == null) continue;
                    // Green's theorem: A = 1/2 ∮ (P × P')·n dt, integrated span by span.
                    var spans = Numeric.Spans(c);
                    double twice = 0;
                    for (int i = 0; i + 1 < spans.Length; i++)
                        twice += Numeric.Integrate(t => { var d = c.DerivativeAt(t, 1); return Vector3d.CrossProduct(d[0], d[1]) * plane.ZAxis; }, spans[i], spans[i + 1]);
                    double a = Math.Abs(0.5 * twice);
                    area += loop.LoopType == BrepLoopType.Outer ? a : -a;
                }
                face.ClosestPoint(plane.Origin, out double u0, out double v0);
                // A face's NormalAt already points the face's way (reversed faces included).
                var n = face.NormalAt(u0, v0);
                n.Unitize();
                volume = area * (new Vector3d(plane.Origin) * n) / 3.0;
                return (area, volume);
            }
            Interval du = face.Domain(0), dv = face.Domain(1);
            var su = face.GetSpanVector(0);
            var sv = face.GetSpanVector(1);
            void Add(double u, double v, double w)
            {
                if (!face.IsSurface && !InsideFace(face, u, v)) return;
                if (!face.Evaluate(u, v, 1, out Point3d p, out Vector3d[] d) || d == null || d.Length < 2) return;
                var n = Vector3d.CrossProduct(d[0], d[1]);
                area += w * n.Length;
                volume += s * w * (new Vector3d(p) * n) / 3.0;
            }
            if (face.IsSurface)
            {
                for (int i = 0; i + 1 < su.Length; i++)
                    for (int j = 0; j + 1 < sv.Length; j++)
                        Numeric.Gauss2D(new Interval(su[i], su[i + 1]), new Interval(sv[j], sv[j + 1]), 2, Add);
            }
            else
            {
                int n = 96;
                double hu = du.Length / n, hv = dv.Length / n;
                for (int i = 0; i < n; i++)
                    for (int j = 0; j < n; j++)
                        Add(du.T0 + (i + 0.5) * hu, dv.T0 + (j + 0.5) * hv, hu * hv);
            }
            return (area, volume);
        }

        /// <summary>
        /// A render-like mesh of the face: a grid over an untrimmed face, the triangulated outer loop of
        /// a planar trimmed face without holes, else the grid cells whose corners lie inside the trim.
        /// </summary>
        public static Mesh FaceMesh(BrepFace face, int density = 8)
        {
            var mesh = new Mesh();
            bool flip = face.OrientationIsReversed;
            var loops = face.IsSurface ? null : Loops2d(face);
            if (loops != null && loops.Count == 1 && face.IsPlanar(1e-8))
            {
                var poly = loops[0].poly.Take(loops[0].poly.Length - 1).ToList();
                foreach (var p in poly) mesh.Vertices.Add(face.PointAt(p.X, p.Y));
                foreach (var (a, b, c) in EarClip(poly)) { if (flip) mesh.Faces.AddFace(a, c, b); else mesh.Faces.AddFace(a, b, c); }
            }
            else
            {
                bool planar = face.IsSurface && face.IsPlanar(1e-8);
                int nu = planar ? 1 : Math.Min(48, density * Math.Max(1, face.SpanCount(0)) * (face.IsSurface ? 1 : 4));
                int nv = planar ? 1 : Math.Min(48, density * Math.Max(1, face.SpanCount(1)) * (face.IsSurface ? 1 : 4));
                Interval du = face.Domain(0), dv = face.Domain(1);
                var index = new int[nu + 1, nv + 1];
                for (int i = 0; i <= nu; i++)
                    for (int j = 0; j <= nv; j++)
                    {
                        double u = du.ParameterAt((double)i / nu), v = dv.ParameterAt((double)j / nv);
                        index[i, j] = loops == null || InsideFace(face, u, v) ? mesh.Vertices.Add(face.PointAt(u, v)) : -1;
                    }
                for (int i = 0; i < nu; i++)
                    for (int j = 0; j < nv; j++)
                    {
                        int a = index[i, j], b = index[i + 1, j], c = index[i + 1, j + 1], d = index[i, j + 1];
                        if (a < 0 || b < 0 || c < 0 || d < 0) continue;
                        if (flip) mesh.Faces.AddFace(a, d, c, b); else mesh.Faces.AddFace(a, b, c, d);
                    }
            }
            mesh.Normals.ComputeNormals();
            return mesh;
        }

        /// <summary>Ear clipping of a simple polygon; returns index triples.</summary>
        public static List<(int, int, int)> EarClip(IList<Point2d> poly)
        {
            var result = new List<(int, int, int)>();
            var idx = Enumerable.Range(0, poly.Count).ToList();
            if (PolygonMath.SignedArea(poly) < 0) idx.Reverse();
            double Cross(Point2d a, Point2d b, Point2d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
            int guard = 0;
            while (idx.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count; i++)
                {
                    int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count];
                    if (Cross(poly[a], poly[b], poly[c]) <= 1e-14) continue;
                    bool ear = true;
                    foreach (int k in idx)
                        if (k != a && k != b && k != c && Cross(poly[a], poly[b], poly[k]) > 0 && Cross(poly[b], poly[c], poly[k]) > 0 && Cross(poly[c], poly[a], poly[k]) > 0) { ear = false; break; }
                    if (!ear) continue;
                    result.Add((a, b, c));
                    idx.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped) break;
            }
            if (idx.Count == 3) result.Add((idx[0], idx[1], idx[2]));
            return result;
        }

        public static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            Vector3d ab = b - a, ac = c - a, ap = p - a;
            double d1 = ab * ap, d2 = ac * ap;
            if (d1 <= 0 && d2 <= 0) return a;
            Vector3d bp = p - b; double d3 = ab * bp, d4 = ac * bp;
            if (d3 >= 0 && d4 <= d3) return b;
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            Vector3d cp = p - c; double d5 = ab * cp, d6 = ac * cp;
            if (d6 >= 0 && d5 <= d6) return c;
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            double den = 1.0 / (va + vb + vc);
            return a + ab * (vb * den) + ac * (vc * den);
        }

        public static IEnumerable<(Point3d a, Point3d b, Point3d c)> Triangles(Mesh mesh)
        {
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                var f = mesh.Faces[i];
                Point3d a = mesh.Vertices[f.A], b = mesh.Vertices[f.B], c = mesh.Vertices[f.C];
                yield return (a, b, c);
                if (f.IsQuad) yield return (a, c, mesh.Vertices[f.D]);
            }
        }

        static bool SameCurve(Curve a, Curve b, double tol)
        {
            Point3d a0 = a.PointAtStart, a1 = a.PointAtEnd, am = a.PointAt(a.Domain.Mid);
            bool fwd = a0.DistanceTo(b.PointAtStart) <= tol && a1.DistanceTo(b.PointAtEnd) <= tol;
            bool rev = a0.DistanceTo(b.PointAtEnd) <= tol && a1.DistanceTo(b.PointAtStart) <= tol;
            if (!fwd && !rev) return false;
            b.ClosestPoint(am, out double t);
            return b.PointAt(t).DistanceTo(am) <= tol;
        }

        /// <summary>Breps whose naked edges coincide, grouped (connected components).</summary>
        public static List<List<Brep>> Groups(List<Brep> breps, double tol)
        {
            var naked = breps.Select(b => b.Edges.Where(e => e.Valence == EdgeAdjacency.Naked).Select(e => e.DuplicateCurve()).ToList()).ToList();
            var parent = Enumerable.Range(0, breps.Count).ToArray();
            int Find(int i) => parent[i] == i ? i : parent[i] = Find(parent[i]);
            for (int i = 0; i < breps.Count; i++)
                for (int j = i + 1; j < breps.Count; j++)
                    if (Find(i) != Find(j) && naked[i].Any(a => naked[j].Any(b => SameCurve(a, b, tol)))) parent[Find(i)] = Find(j);
            return Enumerable.Range(0, breps.Count).GroupBy(Find).Select(g => g.Select(i => breps[i]).ToList()).ToList();
        }

        /// <summary>One brep holding every face of the group, with coinciding edges shared (mated).</summary>
        public static Brep Merge(List<Brep> group, double tol)
        {
            var r = new Brep();
            var edges = new List<BrepEdge>();
            BrepVertex Vertex(Point3d p)
            {
                foreach (var v in r.Vertices) if (v.Location.DistanceTo(p) <= tol) return v;
                return r.Vertices.Add(p, tol);
            }
            foreach (var b in group)
                foreach (var f in b.Faces)
                {
                    var nf = r.Faces.Add(r.AddSurface(f.UnderlyingSurface()));
                    nf.OrientationIsReversed = f.OrientationIsReversed;
                    foreach (var loop in f.Loops)
                    {
                        var nl = r.Loops.Add(loop.LoopType, nf);
                        foreach (var trim in loop.Trims)
                        {
                            var c2 = trim.DuplicateCurve();
                            int ci2 = r.AddTrimCurve(c2);
                            var edge = trim.Edge;
                            BrepTrim nt;
                            if (edge == null)
                            {
                                var sp = f.PointAt(c2.PointAtStart.X, c2.PointAtStart.Y);
                                nt = r.Trims.AddSingularTrim(Vertex(sp), nl, trim.IsoStatus, ci2);
                            }
                            else
                            {
                                var e3 = edge.DuplicateCurve();
                                var start3 = f.PointAt(c2.PointAtStart.X, c2.PointAtStart.Y);
                                var ne = edges.FirstOrDefault(e => e.TrimCount < 2 && SameCurve(e3, e, tol));
                                if (ne == null)
                                {
                                    ne = r.Edges.Add(Vertex(e3.PointAtStart), Vertex(e3.PointAtEnd), r.AddEdgeCurve(e3), tol);
                                    edges.Add(ne);
                                }
                                bool rev = start3.DistanceTo(ne.PointAtEnd) < start3.DistanceTo(ne.PointAtStart);
                                nt = r.Trims.Add(ne, rev, nl, ci2);
                            }
                            trim.GetTolerances(out double tu, out double tv);
                            nt.SetTolerances(tu >= 0 ? tu : 0, tv >= 0 ? tv : 0);
                            nt.IsoStatus = trim.IsoStatus;
                            nt.TrimType = trim.TrimType;
                        }
                    }
                }
            foreach (var t in r.Trims)
                if (t.TrimType != BrepTrimType.Singular && t.Edge != null)
                    t.TrimType = t.Edge.TrimCount > 1 ? (t.Edge.AdjacentFaces().Distinct().Count() == 1 ? BrepTrimType.Seam : BrepTrimType.Mated) : BrepTrimType.Boundary;
            r.SetTrimIsoFlags();
            // Edge and trim tolerances stay as given: openNURBS alone cannot measure them.
            r.SetTolerancesBoxesAndFlags(true, true, false, false, true, true, true, true);
            return r;
        }

        // ---- splitting a planar region by paths (for BrepFace.Split) ----

        static bool SegSeg(Point2d a, Point2d b, Point2d c, Point2d d, out double s, out double t)
        {
            double den = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
            s = t = 0;
            if (Math.Abs(den) < 1e-14) return false;
            s = ((c.X - a.X) * (d.Y - c.Y) - (c.Y - a.Y) * (d.X - c.X)) / den;
            t = ((c.X - a.X) * (b.Y - a.Y) - (c.Y - a.Y) * (b.X - a.X)) / den;
            return s >= -1e-12 && s <= 1 + 1e-12 && t >= -1e-12 && t <= 1 + 1e-12;
        }

        static double BoundaryDistance(List<Point2d> poly, Point2d p)
        {
            double best = double.MaxValue;
            for (int i = 0; i < poly.Count; i++)
            {
                var l = new Line(new Point3d(poly[i].X, poly[i].Y, 0), new Point3d(poly[(i + 1) % poly.Count].X, poly[(i + 1) % poly.Count].Y, 0));
                best = Math.Min(best, l.DistanceTo(new Point3d(p.X, p.Y, 0), true));
            }
            return best;
        }

        /// <summary>Splits a closed polygon (no repeated last point) by an open path wherever the path crosses it.</summary>
        public static List<List<Point2d>> SplitPolygon(List<Point2d> poly, List<Point2d> path, double tol, int depth = 0)
        {
            var hits = new List<(double s, int edge, double t, Point2d p)>();
            for (int i = 0; i + 1 < path.Count; i++)
                for (int e = 0; e < poly.Count; e++)
                    if (SegSeg(path[i], path[i + 1], poly[e], poly[(e + 1) % poly.Count], out double s, out double t))
                    {
                        var p = new Point2d(path[i].X + s * (path[i + 1].X - path[i].X), path[i].Y + s * (path[i + 1].Y - path[i].Y));
                        if (!hits.Any(h => h.p.DistanceTo(p) <= tol)) hits.Add((i + s, e, t, p));
                    }
            hits.Sort((x, y) => x.s.CompareTo(y.s));
            for (int k = 0; k + 1 < hits.Count && depth < 64; k++)
            {
                var h0 = hits[k]; var h1 = hits[k + 1];
                var chord = new List<Point2d> { h0.p };
                for (int i = (int)Math.Floor(h0.s) + 1; i <= h1.s && i < path.Count; i++) if (path[i].DistanceTo(chord[chord.Count - 1]) > tol) chord.Add(path[i]);
                if (h1.p.DistanceTo(chord[chord.Count - 1]) > tol) chord.Add(h1.p); else chord[chord.Count - 1] = h1.p;
                var mid = chord.Count > 2 ? chord[1] : new Point2d(0.5 * (h0.p.X + h1.p.X), 0.5 * (h0.p.Y + h1.p.Y));
                if (chord.Count > 2 && BoundaryDistance(poly, mid) <= tol) mid = new Point2d(0.5 * (chord[0].X + chord[1].X), 0.5 * (chord[0].Y + chord[1].Y));
                if (!PolygonMath.Inside(poly, mid) || BoundaryDistance(poly, mid) <= tol) continue;
                // Walk the boundary from h0 to h1 (polygon A) and from h1 to h0 (polygon B).
                List<Point2d> Walk(int e0, Point2d from, int e1, Point2d to)
                {
                    var w = new List<Point2d> { from };
                    for (int e = e0; e != e1; e = (e + 1) % poly.Count) w.Add(poly[(e + 1) % poly.Count]);
                    w.Add(to);
                    return w;
                }
                bool sameEdge = h0.edge == h1.edge;
                var a = sameEdge && h0.t > h1.t ? Walk(h0.edge, h0.p, h1.edge, h1.p) : sameEdge ? new List<Point2d> { h0.p, h1.p } : Walk(h0.edge, h0.p, h1.edge, h1.p);
                var b = sameEdge && h0.t > h1.t ? new List<Point2d> { h1.p, h0.p } : sameEdge ? Walk(h1.edge, h1.p, h0.edge, h0.p) : Walk(h1.edge, h1.p, h0.edge, h0.p);
                var polyA = a.Concat(Enumerable.Reverse(chord).Skip(1).Take(chord.Count - 2)).ToList();
                var polyB = b.Concat(chord.Skip(1).Take(chord.Count - 2)).ToList();
                if (Math.Abs(PolygonMath.SignedArea(polyA)) <= tol * tol || Math.Abs(PolygonMath.SignedArea(polyB)) <= tol * tol) continue;
                return SplitPolygon(Clean(polyA, tol), path, tol, depth + 1).Concat(SplitPolygon(Clean(polyB, tol), path, tol, depth + 1)).ToList();
            }
            return new List<List<Point2d>> { poly };
        }

        static List<Point2d> Clean(List<Point2d> poly, double tol)
        {
            var r = new List<Point2d>();
            foreach (var p in poly) if (r.Count == 0 || r[r.Count - 1].DistanceTo(p) > tol) r.Add(p);
            if (r.Count > 1 && r[0].DistanceTo(r[r.Count - 1]) <= tol) r.RemoveAt(r.Count - 1);
            return r;
        }
    }

    public static class BrepExtensions
    {
        extension(Brep brep)
        {
            /// <summary>Enclosed volume (divergence theorem over the faces); meaningful for closed breps.</summary>
            public double GetVolume() => Math.Abs(brep.Faces.Sum(f => BrepMath.Integrals(f).volume));

            // Both tolerances are ignored, and the fixed quadrature of the parameterless overload
            // is used. RhinoCommon passes them on to its volume computation.
            public double GetVolume(double relativeTolerance, double absoluteTolerance) => brep.GetVolume();

            // Each face's area comes from fixed-order quadrature, loop sampling or a 96 by 96
            // grid. The sum is therefore approximate with no error bound, whereas RhinoCommon
            // computes area to a tolerance.
            public double GetArea() => brep.Faces.Sum(f => BrepMath.Integrals(f).area);

            // Both tolerances are ignored, and the result is the same as the parameterless
            // GetArea. RhinoCommon uses them to control the accuracy of its area computation.
            public double GetArea(double relativeTolerance, double absoluteTolerance) => brep.GetArea();

            /// <summary>Closest point on the brep: on each face (inside its trim) or on an edge.</summary>
            public Point3d ClosestPoint(Point3d testPoint)
            {
                Point3d best = Point3d.Unset;
                double bd = double.MaxValue;
                void Take(Point3d q) { double d = q.DistanceTo(testPoint); if (d < bd) { bd = d; best = q; } }
                foreach (var f in brep.Faces)
                {
                    f.ClosestPoint(testPoint, out double u, out double v);
                    if (BrepMath.InsideFace(f, u, v)) Take(f.PointAt(u, v));
                }
                foreach (var e in brep.Edges)
                {
                    e.ClosestPoint(testPoint, out double t);
                    Take(e.PointAt(t));
                }
                return best;
            }
        }

        extension(Brep)
        {
            /// <summary>
            /// Joins the breps whose naked edges coincide within tolerance: each connected group becomes one
            /// brep whose coinciding edges are shared; face orientations are kept as they are.
            /// </summary>
            public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
            {
                if (brepsToJoin == null) return null;
                var breps = brepsToJoin.Where(b => b != null && b.IsValid).ToList();
                if (breps.Count == 0) return null;
                var result = new List<Brep>();
                foreach (var g in BrepMath.Groups(breps, tolerance))
                {
                    if (g.Count == 1) { result.Add(g[0].DuplicateBrep()); continue; }
                    var joined = BrepMath.Merge(g, tolerance);
                    if (joined.IsValid) result.Add(joined);
                    else result.AddRange(g.Select(b => b.DuplicateBrep()));
                }
                return result.ToArray();
            }
        }

        extension(BrepFace face)
        {
            /// <summary>
            /// Splits the face by the curves: a planar face's outer boundary is cut along each curve that
            /// crosses it (curves are projected to the face's plane and sampled), and the pieces come back
            /// as the faces of one brep. Holes of the face are not carried over; a non-planar face, or
            /// curves that cut nothing, give null.
            /// </summary>
            public Brep Split(IEnumerable<Curve> curves, double tolerance)
            {
                if (curves == null || !face.TryGetPlane(out Plane plane, Math.Max(tolerance, 1e-6))) return null;
                Point2d To2d(Point3d p) { plane.ClosestParameter(p, out double x, out double y); return new Point2d(x, y); }
                var outer = face.OuterLoop.To3dCurve();
                var poly = Numeric.Points(outer, Numeric.Parameters(outer, 32)).Select(To2d).ToList();
                if (poly.Count > 1 && poly[0].DistanceTo(poly[poly.Count - 1]) <= tolerance) poly.RemoveAt(poly.Count - 1);
                var regions = new List<List<Point2d>> { poly };
                foreach (var c in curves.Where(c => c != null))
                {
                    var path = Numeric.Points(c, Numeric.Parameters(c, 32)).Select(To2d).ToList();
                    regions = regions.SelectMany(r => BrepMath.SplitPolygon(r, path, Math.Max(tolerance, 1e-9))).ToList();
                }
                if (regions.Count < 2) return null;
                var pieces = regions.Select(r =>
                {
                    var pts = r.Select(p => plane.PointAt(p.X, p.Y)).ToList();
                    pts.Add(pts[0]);
                    return Brep.CreateTrimmedPlane(plane, new PolylineCurve(pts));
                }).Where(b => b != null).ToList();
                var joined = Brep.JoinBreps(pieces, Math.Max(tolerance, 1e-6));
                var result = new Brep();
                foreach (var b in joined) result.Append(b);
                return result;
            }
        }
    }
}
