/*
 * Calls the Lanlalor helper library directly, without components. It covers list slicing, seeded
 * random counts and splits, duplicate removal and grouping, data-tree matching and XML settings.
 * It also covers curve fillets, orientation, splitting, minimum bounding boxes, angles,
 * extrusions, brep face sorting, the start program's descriptions and finding objects by layer.
 * Poly and Square10 build planar polylines from x,y pairs. Several tests call Host.NewDocuments
 * first so they start from a fresh active document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Lanlalor.Data;
using Lanlalor.Geometry;
using Lanlalor.LanlalorDoc;
using Lanlalor.Tools;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The Lanlalor library rules that the components' jobs rest on.</summary>
    public class LibraryTests
    {
        /// <summary>
        /// Shared input 0..9. It is also the expected sorted result when ten random integers are
        /// drawn from [0,10).
        /// </summary>
        static readonly List<int> ZeroToNine = Enumerable.Range(0, 10).ToList();

        static PolylineCurve Poly(params double[] xy)
        {
            var pts = new List<Point3d>();
            // Reads the values as x,y pairs at z 0. An odd trailing value is ignored, because the
            // loop needs both i and i+1.
            for (int i = 0; i + 1 < xy.Length; i += 2) pts.Add(new Point3d(xy[i], xy[i + 1], 0));
            return new PolylineCurve(pts);
        }

        /// <summary>
        /// A property, so each use builds a new curve. This matters because the orientation test
        /// reverses the square in place.
        /// </summary>
        static PolylineCurve Square10 => Poly(0, 0, 10, 0, 10, 10, 0, 10, 0, 0);

        // ---- lists ----

        [Fact]
        public void TryGetIntervalData2SlicesInclusiveForwardAndBackward()
        {
            // TryGetIntervalData2 includes both ends, so 2..5 gives four items. Negative indexes
            // count from the end, so -1 is 9 and -4 is 6, and step -1 walks backwards.
            // TryGetIntervalData leaves out the end. Equal start and end throw.
            Assert.Equal(new[] { 2, 3, 4, 5 }, ZeroToNine.TryGetIntervalData2(2, 5));
            Assert.Equal(new[] { 9, 8, 7, 6 }, ZeroToNine.TryGetIntervalData2(-1, -4, -1));
            Assert.Equal(new[] { 2, 3, 4 }, ZeroToNine.TryGetIntervalData(2, 5));
            Assert.Throws<Exception>(() => ZeroToNine.TryGetIntervalData2(3, 3));
        }

        [Fact]
        public void RandomCountAndRandomSplitAreFixedBySeed()
        {
            // The same seed, 7, gives the same list. Drawing 10 distinct integers from [0,10)
            // gives a shuffled 0..9 that is not in order. Asking for 5 distinct integers from
            // [0,3), which holds only 3, throws.
            var a = LanlalorTools.CreateRandomCount<int>(new Interval(0, 10), 10, 7);
            Assert.Equal(a, LanlalorTools.CreateRandomCount<int>(new Interval(0, 10), 10, 7));
            Assert.Equal(ZeroToNine, a.OrderBy(x => x));
            Assert.NotEqual(ZeroToNine, a);
            var d = LanlalorTools.CreateRandomCount<double>(new Interval(2, 3), 5, 1);
            Assert.True(d.Count == 5 && d.All(x => x >= 2 && x < 3));
            Assert.Throws<Exception>(() => LanlalorTools.CreateRandomCount<int>(new Interval(0, 3), 5, 1));

            var items = ZeroToNine.Select(i => "x" + i).ToList();
            // Each share is floored and the last group takes the rest: 10 items over 1:1:1 give 3,
            // 3 and 4. The same seed gives the same order of indexes as CreateRandomCount, and the
            // groups hold the items at those indexes.
            var groups = items.RandomSplitList(new List<double> { 1, 1, 1 }, 7, out List<List<int>> idx);
            Assert.Equal(new[] { 3, 3, 4 }, groups.Select(g => g.Count));
            Assert.Equal(a, idx.SelectMany(i => i));
            Assert.Equal(idx.SelectMany(i => i).Select(i => "x" + i), groups.SelectMany(g => g));

            // The old method can draw item 0 into an early group too.
            var oldIdx = new Grasshopper.DataTree<int>();
            // With ratios 9:1, every index still appears exactly once across the tree's branches.
            items.RandomSplitListold(new List<double> { 9, 1 }, 7, ref oldIdx);
            Assert.Equal(ZeroToNine, oldIdx.AllData().OrderBy(i => i));
            Assert.NotEqual(new[] { 0 }, oldIdx.Branch(1));
        }

        [Fact]
        public void SplitListDropsTheSizesPastTheItems()
        {
            // The sizes 6, 6, 6 over ten items give 6 and then the remaining 4. The third size has
            // nothing left and is dropped, and the items keep their order.
            var tree = ZeroToNine.SplitList(new[] { 6, 6, 6 });
            Assert.Equal(new[] { 6, 4 }, tree.TreeToList().Select(l => l.Count));
            Assert.Equal(ZeroToNine, tree.AllData());
        }

        [Fact]
        public void ComparerClassMatchesEqualGeometryInHashSets()
        {
            // The comparer is built from a lambda that compares locations. Two distinct Point
            // objects at (1,2,3) count once, so two points remain.
            var comparer = new ComparerClass<Rhino.Geometry.Point>((a, b) => a.Location == b.Location);
            var points = new[] { new Rhino.Geometry.Point(new Point3d(1, 2, 3)), new Rhino.Geometry.Point(new Point3d(1, 2, 3)), new Rhino.Geometry.Point(Point3d.Origin) };
            Assert.Equal(2, points.Distinct(comparer).Count());
        }

        [Fact]
        public void DeleteDupAndDupGroupKeepFirstAndGroupInFirstSeenOrder()
        {
            var text = new[] { "a", "b", "a", "c", "b" };
            var idx = new List<int>();
            // DeleteDup keeps the first of each value and gives back its index. With a,b,a,c,b the
            // kept indexes are 0, 1 and 3.
            Assert.Equal(new[] { "a", "b", "c" }, text.DeleteDup(ref idx));
            Assert.Equal(new[] { 0, 1, 3 }, idx);
            var groups = new List<List<int>>();
            // DupGroup groups equal values in first-seen order: a at 0 and 2, b at 1 and 4, c at
            // 3.
            Assert.Equal(new[] { "a,a", "b,b", "c" }, text.DupGroup(ref groups).Select(g => string.Join(",", g)));
            Assert.Equal(new[] { "0,2", "1,4", "3" }, groups.Select(g => string.Join(",", g)));

            // Geometry: equal geometry (not the same object) counts as a duplicate.
            Curve A() => new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0));
            Curve B() => new LineCurve(new Point3d(0, 1, 0), new Point3d(1, 1, 0));
            Curve C() => new LineCurve(new Point3d(0, 2, 0), new Point3d(1, 3, 0));
            // A() and B() build new curves on each call, so duplicates are found by equal geometry
            // and not by reference.
            var geos = new List<GeometryBase> { A(), B(), A(), C(), B() };
            var gi = new List<int>();
            Assert.Equal(3, LanlalorBrep.DeleteDup(geos, ref gi).Count);
            Assert.Equal(new[] { 0, 1, 3 }, gi);
            // Runs both the serial and the task variants. The groups are sorted before they are
            // compared, so only their content is checked and not their order.
            foreach (var task in new[] { false, true })
            {
                var gg = new List<List<int>>();
                var grouped = task ? LanlalorBrep.DupGroupTask(geos, ref gg) : LanlalorBrep.DupGroup(geos, ref gg);
                Assert.Equal(new[] { "0,2", "1,4", "3" }, gg.Select(g => string.Join(",", g)).OrderBy(s => s));
                Assert.Equal(new[] { 2, 2, 1 }, grouped.Select(g => g.Count).OrderByDescending(n => n));
            }
        }

        [Fact]
        public void MatchDataTreePadsPathsAndItemsWithTheLastOnesAndCutsLongerBranches()
        {
            var d1 = new GH_Structure<GH_Integer>();
            d1.AppendRange(new[] { 1, 2, 3 }.Select(i => new GH_Integer(i)), new GH_Path(0));
            d1.AppendRange(new[] { 4 }.Select(i => new GH_Integer(i)), new GH_Path(1));
            var d2 = new GH_Structure<GH_String>();
            d2.AppendRange(new[] { "p", "q" }.Select(s => new GH_String(s)), new GH_Path(0));
            // d2 has only {0}: p,q. Matching it to d1 adds path {1} by repeating the last branch.
            // It pads {0} with the last item q to d1's three items, and cuts {1} to d1's one item,
            // which leaves p.
            var m = d1.MatchDataTree(d2);
            Assert.Equal(new[] { "{0}", "{1}" }, m.Paths.Select(p => p.ToString()));
            Assert.Equal(new[] { "p", "q", "q" }, m.Branches[0].Select(g => g.Value));
            Assert.Equal(new[] { "p" }, m.Branches[1].Select(g => g.Value));

            // Each inner array gets its own path. The empty array keeps {1} as an empty branch,
            // and TreeToList gives back the counts 2, 0 and 1.
            var tree = LanlalorDataTree.ListToTree(new[] { new[] { 1, 2 }, new int[0], new[] { 3 } });
            Assert.Equal(new[] { "{0}", "{1}", "{2}" }, tree.Paths.Select(p => p.ToString()));
            Assert.Equal(new[] { 1, 2, 3 }, tree.AllData());
            Assert.Equal(new[] { 2, 0, 1 }, tree.TreeToList().Select(l => l.Count));

            // Padding a branch leaves the second tree's own branch as it was.
            var one = new GH_Structure<GH_String>();
            one.Append(new GH_String("p"), new GH_Path(0));
            var three = new GH_Structure<GH_Integer>();
            three.AppendRange(new[] { 1, 2, 3 }.Select(i => new GH_Integer(i)), new GH_Path(0));
            // Padding one item to three returns a new tree of 3 items, while one still holds its
            // single item. The same holds for MatchDataTree2 and for the DataTree overload.
            Assert.Equal(3, three.MatchDataTree(one).DataCount);
            Assert.Equal(3, three.MatchDataTree2(one).DataCount);
            Assert.Equal(1, one.DataCount);
            var plain = new Grasshopper.DataTree<string>(new[] { "p" }, new GH_Path(0));
            Assert.Equal(3, new Grasshopper.DataTree<int>(new[] { 1, 2, 3 }, new GH_Path(0)).MatchDataTree(plain).DataCount);
            Assert.Single(plain.AllData());
        }

        [Fact]
        public void XmlCreateWriteAndReadBack()
        {
            // A unique file name in the temp folder. The finally block deletes it even when an
            // assertion fails.
            var path = Path.Combine(Path.GetTempPath(), "lanlalor-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var names = new List<string> { "Language", "Version" };
                XmlReadAndWrite.XmlCreate(path, "Root", "Setting", names, new List<string> { "en", "1" });
                Assert.Equal(new[] { "en", "1" }, XmlReadAndWrite.XmlRead(path, "Root", "Setting", names));
                // XmlWrite changes only Version, and Language stays en. Reading a name that is not
                // in the file throws.
                XmlReadAndWrite.XmlWrite(path, "Root", "Setting", new List<string> { "Version" }, new List<string> { "2" });
                Assert.Equal(new[] { "en", "2" }, XmlReadAndWrite.XmlRead(path, "Root", "Setting", names));
                Assert.ThrowsAny<Exception>(() => XmlReadAndWrite.XmlRead(path, "Root", "Setting", new List<string> { "Missing" }));
            }
            finally { File.Delete(path); }
        }

        // ---- curves ----

        [Fact]
        public void FilletPolylineCornersRoundsEveryCornerOfAClosedSquare()
        {
            Host.NewDocuments();
            var pts = new Point3dList(Square10.ToArray());
            // Each corner of the 10 square cuts 2 from both of its legs, leaving 4 x 6 = 24. The
            // four quarter arcs of radius 2 add 4 x pi. The result is 24 + 4 pi.
            var filleted = pts.FilletPolylineCorners(2);
            Assert.True(filleted.IsClosed);
            Assert.Equal(24 + 4 * Math.PI, filleted.GetLength(), 6);
            // Open: only the inner corner; legs shorter than twice the offset cap the fillet.
            var open = new Point3dList(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0)).FilletPolylineCorners(2);
            // The two legs of 10 each lose 2, leaving 16, and one quarter arc of radius 2 adds pi.
            Assert.Equal(16 + Math.PI, open.GetLength(), 6);
            // Open with no corner to round: the straight piece alone.
            var straight = new Point3dList(new Point3d(0, 0, 0), new Point3d(10, 0, 0)).FilletPolylineCorners(2);
            // A single segment has no corner, so it comes back valid with its length of 10.
            Assert.True(straight.IsValid);
            Assert.Equal(10, straight.GetLength(), 6);
            // The stand-in's own corner fillet gives the same closed shape.
            Assert.Equal(24 + 4 * Math.PI, Curve.CreateFilletCornersCurve(Square10, 2, 0.001, 0.01).GetLength(), 6);
        }

        [Fact]
        public void CreateFilletRoundsAKinkShallowerThanOneRadian()
        {
            Host.NewDocuments();
            var kink = Poly(0, 0, 10, 0, 20, 5);
            // The second leg heads along (10,5), so the turn at (10,0) is atan(0.5), about 0.46
            // rad. A radius-2 fillet trims 2 tan(turn/2) from each leg and adds an arc of 2 x
            // turn.
            double turn = Math.Atan(0.5);
            Assert.Equal(kink.GetLength() - 4 * Math.Tan(turn / 2) + 2 * turn, kink.CreateFillet(2).GetLength(), 6);
        }

        [Fact]
        public void CreateFilletByDistanceJoinsALegThatStartsAtTheCorner()
        {
            Host.NewDocuments();
            // The legs meet at (10,0). The result is one joined curve: 8 + 8 of leg plus a quarter
            // arc of pi.
            var fillet = Assert.Single(Poly(0, 0, 10, 0).CreateFilletByDistance(Poly(10, 0, 10, 10), 2));
            Assert.Equal(16 + Math.PI, fillet.GetLength(), 6);
        }

        [Fact]
        public void MyCurveOrientationFollowsTheTurnAndForLinesTheEndNearerTheOrigin()
        {
            var square = Square10;
            // Square10 runs (0,0), (10,0), (10,10), which is counter-clockwise in WorldXY.
            // Reversing it gives clockwise.
            Assert.Equal(CurveOrientation.CounterClockwise, square.MyCurveOrientation(Plane.WorldXY));
            square.Reverse();
            Assert.Equal(CurveOrientation.Clockwise, square.MyCurveOrientation(Plane.WorldXY));
            // An open arc-like polyline is closed through its control points first.
            Assert.Equal(CurveOrientation.CounterClockwise, Poly(0, 0, 10, 0, 10, 10).MyCurveOrientation(Plane.WorldXY));
            // A line from (1,0) to (9,0) starts at the end nearer the origin and counts as
            // clockwise. The reversed line counts as counter-clockwise.
            Assert.Equal(CurveOrientation.Clockwise, Poly(1, 0, 9, 0).MyCurveOrientation(Plane.WorldXY));
            Assert.Equal(CurveOrientation.CounterClockwise, Poly(9, 0, 1, 0).MyCurveOrientation(Plane.WorldXY));
        }

        [Fact]
        public void SplitCurvesCutsCrossingLinesIntoHalvesAtTheirCrossing()
        {
            Host.NewDocuments();
            var curves = new List<Curve> { new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0)), new LineCurve(new Point3d(5, -5, 0), new Point3d(5, 5, 0)) };
            foreach (var task in new[] { false, true })
            {
                var pts = new List<List<Point3d>>();
                // The lines cross at (5,0,0). Each is cut into two halves of length 5, and each
                // curve's list of cut points holds that one point.
                var parts = task ? curves.SplitCurvesTask(ref pts) : curves.SplitCurves(ref pts);
                Assert.Equal(new[] { 2, 2 }, parts.Select(p => p.Count));
                Assert.All(parts.SelectMany(p => p), c => Assert.Equal(5, c.GetLength(), 9));
                Assert.All(pts, p => Assert.Equal(new Point3d(5, 0, 0), Assert.Single(p)));
            }
        }

        [Fact]
        public void GetMinBoundingBoxAlignsWithTheRotatedRectangle()
        {
            var rect = Poly(0, 0, 4, 0, 4, 2, 0, 2, 0, 0);
            rect.Rotate(Math.PI / 6, Vector3d.ZAxis, Point3d.Origin);
            // The 4 x 2 rectangle is turned 30 degrees, so its minimum box keeps area 8. The box
            // plane's X axis must be parallel or perpendicular to the turned edge, so the dot
            // product's absolute value is 0 or 1.
            var box = rect.GetMinBoundingBox(out Plane plane);
            Assert.Equal(8, box.Area, 6);
            double along = Math.Abs(plane.XAxis * new Vector3d(Math.Cos(Math.PI / 6), Math.Sin(Math.PI / 6), 0));
            Assert.Equal(0, Math.Min(along, 1 - along), 6);
            // A straight line spans no area, so its box is as invalid as Rectangle3d.Unset.
            Assert.Equal(Rectangle3d.Unset.IsValid, Poly(0, 0, 5, 0).GetMinBoundingBox(out _).IsValid);
        }

        [Fact]
        public void GetMinBoundingBoxRefinesWithMoreIterations()
        {
            var points = new PolylineCurve(new[] { new Point3d(8, 2, 5), new Point3d(0, 9, 8), new Point3d(2, 8, 2), new Point3d(8, 10, 1), new Point3d(0, 8, 3), new Point3d(1, 4, 10) });
            Plane plane = Plane.Unset;
            // Six scattered 3D points. The plane passed by ref comes back as the frame of the box
            // that is found.
            double once = points.GetMinBoundingBox(Plane.WorldXY, ref plane).Volume;
            var box = points.GetMinBoundingBox(Plane.WorldXY, ref plane, 5);
            // Five passes must shrink the volume by more than 1 compared with the single call. The
            // box must also match the points' bounding box in the returned plane.
            Assert.True(box.Volume < once - 1, box.Volume + " after 5 passes, " + once + " after 2");
            Assert.Equal(box.Volume, points.GetBoundingBox(plane).Volume, 6);
        }

        [Fact]
        public void TryGetPolyLineCurveAngleGivesInnerAnglesAtTheCorners()
        {
            var corners = new List<Point3d>();
            // The closed square gives 90 degrees at each corner. The corners start at (10,0), and
            // the start point (0,0) comes last.
            Assert.Equal(new[] { 90.0, 90, 90, 90 }, Square10.ToPolyline().TryGetPolyLineCurveAngle(ref corners).Select(a => Math.Round(a, 9)));
            Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0), new Point3d(0, 0, 0) }, corners);
            var open = Poly(0, 0, 10, 0, 0, 10).ToPolyline();
            // In the open (0,0)-(10,0)-(0,10) polyline, the only inner vertex is (10,0). Its legs
            // point along (-10,0) and (-10,10), which are 45 degrees apart.
            Assert.Equal(45, Assert.Single(open.TryGetPolyLineCurveAngle(ref corners)), 9);
            Assert.Equal(new Point3d(10, 0, 0), Assert.Single(corners));
            var planes = new List<Plane>();
            // With a first argument of 1, two corner points come back, and the first is (9,0,0),
            // one unit back from the corner along the first leg.
            Assert.Equal(45, Assert.Single(open.TryGetPolyLineCurveAngle(1, ref corners, ref planes)), 9);
            Assert.Equal(2, corners.Count);
            Assert.Equal(new Point3d(9, 0, 0), corners[0]);
        }

        [Fact]
        public void IsRectangleAcceptsARotatedRectangle()
        {
            Host.NewDocuments();
            var rect = Poly(0, 0, 4, 0, 4, 2, 0, 2, 0, 0);
            // The rectangle is turned 30 degrees about (1,2,0) and still has right angles. Moving
            // one corner to (5,2) breaks them.
            rect.Rotate(Math.PI / 6, Vector3d.ZAxis, new Point3d(1, 2, 0));
            Assert.True(rect.ToPolyline().IsRectangle());
            Assert.False(Poly(0, 0, 4, 0, 5, 2, 0, 2, 0, 0).ToPolyline().IsRectangle());
        }

        [Fact]
        public void MyVector3dAngleAndAlignPlaneTurnTowardsTheVector()
        {
            Host.NewDocuments();
            Assert.Equal(Math.PI / 4, Vector3d.XAxis.MyVector3dAngle(new Vector3d(1, 1, 0)), 9);
            var plane = Plane.WorldXY;
            double angle = 0;
            // Turning WorldXY so its X axis points along Y gives back true and an angle of pi/2 by
            // ref.
            Assert.True(LanlalorPlane.AlignPlane(ref plane, new Vector3d(0, 1, 0), ref angle));
            Assert.Equal(Math.PI / 2, angle, 9);
            Assert.True(plane.XAxis.EpsilonEquals(Vector3d.YAxis, 1e-9));
        }

        // ---- solids and the document ----

        [Fact]
        public void CreateExtrusionBuildsASolidOverTheProfileWithItsHoles()
        {
            Host.NewDocuments();
            var hole = Poly(1, 1, 2, 1, 2, 2, 1, 2, 1, 1);
            // The outer profile is 4 x 2 with a 1 x 1 hole, extruded to height 3. The volume is 4
            // x 2 x 3 - 3 = 21.
            var ext = LanlalorExtrusion.CreateExtrusion(Poly(0, 0, 4, 0, 4, 2, 0, 2, 0, 0), new Curve[] { hole }, 3, Vector3d.ZAxis);
            Assert.NotNull(ext);
            var brep = ext.ToBrep();
            Assert.True(brep.IsSolid);
            Assert.Equal(4 * 2 * 3 - 3, brep.GetVolume(), 6);
            var box = ext.GetBoundingBox(true);
            // The corners are rounded to 9 digits and compared as text, so tiny floating errors do
            // not fail the match.
            Assert.Equal(new BoundingBox(0, 0, 0, 4, 2, 3).ToString(), new BoundingBox(Math.Round(box.Min.X, 9), Math.Round(box.Min.Y, 9), Math.Round(box.Min.Z, 9), Math.Round(box.Max.X, 9), Math.Round(box.Max.Y, 9), Math.Round(box.Max.Z, 9)).ToString());
            // A height of 0 gives null.
            Assert.Null(LanlalorExtrusion.CreateExtrusion(Poly(0, 0, 4, 0, 4, 2, 0, 2, 0, 0), new Curve[0], 0, Vector3d.ZAxis));
        }

        [Fact]
        public void SortBrepFacesTakesEveryFaceOfSeparatePiecesAndSharedSurfaces()
        {
            Host.NewDocuments();
            var two = Brep.CreateFromBox(new BoundingBox(5, 0, 0, 6, 1, 1));
            two.Append(Brep.CreateFromBox(new BoundingBox(0, 0, 0, 1, 1, 1)));
            // Two separate boxes held in one brep come out as two solids.
            Assert.Equal(new[] { true, true }, two.SortBrepFaces().Select(b => b.IsSolid));

            // Along the curve by each face's own midpoint: a domain away from zero, and two faces on one surface.
            var line = new LineCurve(new Point3d(0, 0.5, 0), new Point3d(50, 0.5, 0));
            var strips = Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(30, 40), new Interval(0, 1)));
            strips.Append(Brep.CreateFromSurface(new PlaneSurface(new Plane(new Point3d(20, 0, 0), Vector3d.ZAxis), new Interval(0, 9), new Interval(0, 1))));
            // The first strip's x domain is 30..40, away from zero, and the second's plane starts
            // at x 20. Ordered along the line by each face's midpoint, the strip at x 20 comes
            // first although it was appended second.
            Assert.Equal(new[] { 20.0, 30 }, strips.SortBrepFaces(line).Select(b => Math.Round(b.GetBoundingBox(true).Min.X, 6)));
            var shared = new Brep();
            // Both faces are trimmed from this one 0..20 surface, at x 0..9 and x 11..20, and each
            // face must come out as its own piece.
            int srf = shared.AddSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 20), new Interval(0, 1)));
            foreach (var x in new[] { 0.0, 11 })
                shared.Loops.AddPlanarFaceLoop(shared.Faces.Add(srf).FaceIndex, BrepLoopType.Outer, new[] { Poly(x, 0, x + 9, 0, x + 9, 1, x, 1, x, 0) });
            Assert.Equal(2, shared.SortBrepFaces(line).Length);
        }

        [Fact]
        public void TheStartPrintsCurveLengthsAndSolidVolumesOrAreas()
        {
            Assert.Equal("LineCurve length 10 from {0, 0, 0} to {10, 0, 0}", Example.Program.Describe(new GH_Curve(new LineCurve(Point3d.Origin, new Point3d(10, 0, 0)))));
            // The 2 x 3 x 4 box is solid, so its volume of 24 is printed. The trimmed 10 square is
            // open, so its area of 100 is printed.
            Assert.Equal("Brep solid volume 24 box {0, 0, 0}-{2, 3, 4}", Example.Program.Describe(new GH_Brep(Brep.CreateFromBox(new BoundingBox(0, 0, 0, 2, 3, 4)))));
            Assert.StartsWith("Brep area 100 box", Example.Program.Describe(new GH_Brep(Brep.CreateTrimmedPlane(Plane.WorldXY, Square10))));
        }

        [Fact]
        public void FindObjectsByLayerTakesFullPathOrNameFiltersAndSelects()
        {
            var doc = Host.NewDocuments();
            int parent = doc.Layers.Add(new Layer { Name = "Parent" });
            int child = doc.Layers.Add(new Layer { Name = "Child", ParentLayerId = doc.Layers[parent].Id });
            var on = new ObjectAttributes { LayerIndex = child };
            var line = doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(1, 0, 0)), on);
            var point = doc.Objects.AddPoint(new Point3d(2, 0, 0), on);
            // This point goes on the default layer, so no search by Parent::Child or Child finds
            // it.
            doc.Objects.AddPoint(new Point3d(3, 0, 0));

            Assert.Equal(2, LanlalorLayer.FindObjectsByLayer("Parent::Child", false, null).Count);
            // A search by the short name with a curve filter and the select flag gives only the
            // line. The line is selected and the point is not.
            var curves = LanlalorLayer.FindObjectsByLayer("Child", true, new List<ObjectType> { ObjectType.Curve });
            Assert.IsAssignableFrom<Curve>(Assert.Single(curves));
            Assert.True(doc.Objects.Find(line).IsSelected(false) > 0);
            Assert.Equal(0, doc.Objects.Find(point).IsSelected(false));
            // An empty layer name gives null instead of a list.
            Assert.Null(LanlalorLayer.FindObjectsByLayer("", false, null));
        }
    }
}
