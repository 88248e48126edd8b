/*
 * Solves the curve and point components by name with text inputs through Host, then checks their
 * outputs, messages and stored settings against values worked out by hand. Geometry is added to
 * the active Rhino document and passed in by id. Points are written as "{x,y,z}" text, lists are
 * joined with ';', and "-" marks an input left unset. Click and TypePrecision work a component's
 * context menu as a user does. Click also solves the component again, so several tests check one
 * setting before and after a menu click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>Issue 5: the curve and point components, solved as the host solves them.</summary>
    public class CurveComponentTests
    {
        /// <summary>
        /// Adds the geometry to the active document and returns its id as text, the form the
        /// components take as input.
        /// </summary>
        static string Id(GeometryBase g) => RhinoDoc.ActiveDoc.Objects.Add(g).ToString();
        /// <summary>
        /// A closed rectangle as a five-point polyline whose last point repeats the first;
        /// Rect(0,0,10,10) has a perimeter of 40.
        /// </summary>
        static string Rect(double x0, double y0, double x1, double y1) => Id(new PolylineCurve(new[] {
            new Point3d(x0, y0, 0), new Point3d(x1, y0, 0), new Point3d(x1, y1, 0), new Point3d(x0, y1, 0), new Point3d(x0, y0, 0) }));
        /// <summary>
        /// Menu and setting texts come from the string table by number, so the tests compare
        /// against what the components show.
        /// </summary>
        static string Token(int id) => StringTable.Default.p3FUn4AA20(id).ToString();
        /// <summary>
        /// Single throws unless the output holds exactly one value, so it checks the count as well.
        /// </summary>
        static T One<T>(GH_Component c, int output) => Host.OutValues<T>(c, output).Single();
        /// <summary>
        /// Formats points as "{x,y,z}" joined by ';', e.g. (1,1,0) and (2,2,0) give
        /// "{1,1,0};{2,2,0}".
        /// </summary>
        static string Points(params Point3d[] pts) => string.Join(";", pts.Select(p => $"{{{p.X},{p.Y},{p.Z}}}"));
        /// <summary>
        /// A radius-5 circle at the origin; the normal sets its direction, so -Z gives a circle
        /// that is clockwise seen from above.
        /// </summary>
        static string Circle(Vector3d normal) => Id(new Circle(new Plane(Point3d.Origin, normal), 5).ToNurbsCurve());

        /// <summary>Clicks the component's context-menu item with this text, as the example's --menu does, and solves again.</summary>
        static GH_Component Click(GH_Component c, string text)
        {
            Example.Program.ClickMenu(c, text);
            // The asserts that follow read outputs, so the new solution must be in place before
            // returning.
            return Host.Resolve(c);
        }

        [Fact]
        public void CreateLineReflectsTheFirstPointByDefaultAndJoinsThePointsWithTheOptionOff()
        {
            Host.NewDocuments();
            var c = Host.Solve("CreateLine", "{1,0,0}", "{3,0,0}");
            // The first point (1,0,0) comes out as (-1,0,0), while the second stays at (3,0,0).
            Assert.Equal(new Line(new Point3d(-1, 0, 0), new Point3d(3, 0, 0)), One<Line>(c, 0));
            // The item Token(8888) turns the option off, and the line then joins the two points as
            // given.
            Click(c, Token(8888));
            Assert.Equal(new Line(new Point3d(1, 0, 0), new Point3d(3, 0, 0)), One<Line>(c, 0));
        }

        [Fact]
        public void Vector3dIsParallelGivesOneMinusOneOrZero()
        {
            Host.NewDocuments();
            // Same direction gives 1, opposite gives -1 and perpendicular gives 0; as {2,0,0} and
            // {-3,0,0} show, the second vector's length plays no part.
            Assert.Equal(1, One<int>(Host.Solve("Vector3d_IsParallel", "{1,0,0}", "{2,0,0}"), 0));
            Assert.Equal(-1, One<int>(Host.Solve("Vector3d_IsParallel", "{1,0,0}", "{-3,0,0}"), 0));
            Assert.Equal(0, One<int>(Host.Solve("Vector3d_IsParallel", "{1,0,0}", "{0,1,0}"), 0));
        }

        [Fact]
        public void SetPtXyzReplacesOnlyTheGivenCoordinates()
        {
            Host.NewDocuments();
            // The point is {1,2,3} and X is 7.5; Y and Z are "-", so 2 and 3 survive.
            var c = Host.Solve("SetPt_XYZ", "{1,2,3}", "7.5", "-", "-");
            Assert.Equal(new Point3d(7.5, 2, 3), One<Point3d>(c, 0));
        }

        /// <summary>Types the text into the precision box of SetPt_XYZ's menu and clicks it, as a user does.</summary>
        static void TypePrecision(GH_Component c, string text)
        {
            // A fresh menu, not the canvas's, so the component builds its items without the
            // editor.
            var menu = new ContextMenuStrip();
            c.AppendMenuItems(menu);
            // The first drop-down item under the entry titled Token(2754) is the text box.
            var box = (ToolStripTextBox)menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == Token(2754)).DropDownItems[0];
            box.Text = text;
            box.PerformClick();
        }

        [Fact]
        public void SetPtXyzPrecisionIgnoresTextThatIsNoNumber()
        {
            // Needs no document of its own: all the inputs are text, and only the stored value is
            // checked.
            var c = Host.Solve("SetPt_XYZ", "{1,2,3}", "7.5", "-", "-");
            TypePrecision(c, "abc");
            // Text that is no number stores nothing, so the lookup falls back to the null default.
            Assert.Null(c.GetValue(Token(2754), (string)null));
        }

        [Fact]
        public void SetPtXyzPrecisionIsStoredAgainAfterItWasCleared()
        {
            var c = Host.Solve("SetPt_XYZ", "{1,2,3}", "7.5", "-", "-");
            // Store, clear with empty text, store again; the last value must stick, so clearing
            // must not block later writes.
            foreach (var text in new[] { "2", "", "2" }) TypePrecision(c, text);
            Assert.Equal("2", c.GetValue(Token(2754), (string)null));
        }

        [Fact]
        public void SetPtXyzDescribesEachInputInChinese()
        {
            bool chinese = DataInteractionClass.Display;
            // DisChin(true) changes the descriptions of the component built next; the finally
            // block restores the starting Display value even if the assert fails.
            DataInteractionClass.DisChin(true);
            try
            {
                var c = new SetPt_XYZ();
                Assert.Equal(new[] { "Point", "X_0", "Y_0", "Z_0" }, c.Params.Input.ConvertAll(p => p.Description));
            }
            finally { DataInteractionClass.DisChin(chinese); }
        }

        [Fact]
        public void LineSdlRunsTheFirstLengthForwardAndTheSecondBack()
        {
            Host.NewDocuments();
            // From z=3, the first length 2 runs forward along +Z to z=5, and the second length 1
            // runs back to z=2, whatever the direction vector's own length of 5.
            var c = Host.Solve("Line_SDL", "{1,2,3}", "{0,0,5}", "2", "1");
            Assert.Equal(new Line(new Point3d(1, 2, 2), new Point3d(1, 2, 5)), One<Line>(c, 0));
        }

        [Fact]
        public void PolygonGivesTheClosedRegularPolygonAndItsLength()
        {
            Host.NewDocuments();
            // Default plane, circumradius 3, six sides.
            var c = Host.Solve("Polygon", "-", "3", "6");
            var pl = ((PolylineCurve)One<Curve>(c, 0)).ToPolyline();
            // Six sides give seven points, the last repeating the first.
            Assert.Equal(7, pl.Count);
            Assert.True(pl.IsClosed);
            Assert.All(pl, p => Assert.Equal(0, p.Z, 9));
            Assert.All(pl.GetSegments(), l => Assert.Equal(3, l.Length, 9));
            // A regular hexagon's side equals its circumradius, so the length is 6·3 = 18.
            Assert.Equal(18, One<double>(c, 1), 9);
        }

        [Fact]
        public void PolygonMenuPutsTheSideMiddlesOnTheCircle()
        {
            Host.NewDocuments();
            // The item "Update geometry" changes the placement, and Click solves again before the
            // length is read.
            var c = Click(Host.Solve("Polygon", "-", "3", "6"), "Update geometry");
            // The corners move out from the circumradius 3 to 3 / cos 30°.
            Assert.Equal(18 / Math.Cos(Math.PI / 6), One<double>(c, 1), 9);
        }

        [Fact]
        public void PolygonFilletRoundsTheCorners()
        {
            Host.NewDocuments();
            // The fifth input 0.5 is the fillet radius.
            var c = Host.Solve("Polygon", "-", "3", "6", "0.5");
            var curve = One<Curve>(c, 0);
            // Filleting turns the polyline into a PolyCurve.
            Assert.IsType<PolyCurve>(curve);
            // Each of the six 60° turns trades 2·0.5·tan 30° of straight for an arc of 0.5·π/3.
            Assert.Equal(18 - 6 * (Math.Tan(Math.PI / 6) - Math.PI / 6), One<double>(c, 1), 6);
            // The reported length must match the curve's own length; 18 − 6·(0.57735 − 0.52360) ≈
            // 17.678.
            Assert.Equal(One<double>(c, 1), curve.GetLength(), 6);
        }

        [Fact]
        public void PolygonWarnsBelowThreeSides()
        {
            Host.NewDocuments();
            // Two sides is below three, so the curve output stays empty.
            var c = Host.Solve("Polygon", "-", "3", "2");
            Assert.Empty(Host.Out(c, 0));
            // In English the warning is the English list's.
            Assert.Equal(new[] { "plane/Slider" }, c.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void FilletCornersRoundsTheShallowCornersOfAnOctagon()
        {
            Host.NewDocuments();
            // Circumradius that makes each side 3: side = 2r·sin(π/8), so r = 1.5/sin 22.5° ≈
            // 3.92, and eight sides give 24.
            double r = 1.5 / Math.Sin(Math.PI / 8);
            // Nine points, with i % 8 bringing the last back onto the first to close the octagon.
            var octagon = Id(new PolylineCurve(Enumerable.Range(0, 9).Select(i => new Point3d(r * Math.Cos(i % 8 * Math.PI / 4), r * Math.Sin(i % 8 * Math.PI / 4), 0))));
            // With radius 0.5, each corner loses about 0.4142 − 0.3927 ≈ 0.0215, so the expected
            // length is about 23.83, checked to three places.
            var c = Host.Solve("FilletCorners", octagon, "0.5");
            // Each of the eight 45° turns trades 2·0.5·tan 22.5° of straight for an arc of 0.5·π/4.
            Assert.Equal(24 - 8 * (Math.Tan(Math.PI / 8) - 0.5 * Math.PI / 4), One<Curve>(c, 0).GetLength(), 3);
        }

        [Fact]
        public void IsClockwiseJudgesOnThePlaneAndTurnsTheCurveClockwise()
        {
            Host.NewDocuments();
            // A counterclockwise circle (normal +Z) is reported as not clockwise, and output 1
            // hands it on turned clockwise.
            var c = Host.Solve("IsClockwise", Circle(Vector3d.ZAxis));
            Assert.False(One<bool>(c, 0));
            Assert.Equal(CurveOrientation.Clockwise, One<Curve>(c, 1).ClosedCurveOrientation(Plane.WorldXY));
            // A curve's plane follows its direction, so a clockwise circle hands on a plane facing -Z.
            c = Host.Solve("IsClockwise", Circle(Vector3d.ZAxis), Circle(-Vector3d.ZAxis));
            // Judged on the second circle's plane, which faces -Z, the +Z circle reads as
            // clockwise.
            Assert.True(One<bool>(c, 0));
        }

        [Fact]
        public void IsClockwiseMenuTurnsTheCurveCounterClockwise()
        {
            Host.NewDocuments();
            // Token(670) switches the output direction, so the same circle comes out
            // counterclockwise.
            var c = Click(Host.Solve("IsClockwise", Circle(Vector3d.ZAxis)), Token(670));
            Assert.False(One<bool>(c, 0));
            Assert.Equal(CurveOrientation.CounterClockwise, One<Curve>(c, 1).ClosedCurveOrientation(Plane.WorldXY));
        }

        [Fact]
        public void IsClockwiseLeavesTheInputCurveAsItWas()
        {
            Host.NewDocuments();
            // A curve parameter hands on its own curve: solving again sees it still counterclockwise.
            var c = Host.Resolve(Host.Solve("IsClockwise", "Curve:" + Circle(Vector3d.ZAxis)));
            Assert.False(One<bool>(c, 0));
            Assert.Equal(CurveOrientation.Clockwise, One<Curve>(c, 1).ClosedCurveOrientation(Plane.WorldXY));
        }

        [Fact]
        public void OffsetCurveGivesTheShortSideTheLongSideOrBoth()
        {
            Host.NewDocuments();
            // A 10×10 square offset by 1: the inner square has perimeter 4·8 = 32, and the outer
            // one with sharp corners 4·12 = 48.
            var c = Host.Solve("Offset_Curve", Rect(0, 0, 10, 10), "1");
            Assert.Equal(new[] { 32.0 }, Host.OutValues<Curve>(c, 0).Select(x => Math.Round(x.GetLength(), 6)));
            // Token(2830) picks the longer side; Token(2856) then gives both, shorter first.
            Click(c, Token(2830));
            Assert.Equal(new[] { 48.0 }, Host.OutValues<Curve>(c, 0).Select(x => Math.Round(x.GetLength(), 6)));
            Click(c, Token(2856));
            Assert.Equal(new[] { 32.0, 48.0 }, Host.OutValues<Curve>(c, 0).Select(x => Math.Round(x.GetLength(), 6)));
        }

        /// <summary>An inward offset of 6 fails on a circle of radius 5: the shorter side gives nothing, both
        /// sides and the longer side give the outer one (without caps on an open arc), and the component does
        /// not fail.</summary>
        [Fact]
        public void OffsetCurveGivesWhatItCanWhenTheInwardOffsetFails()
        {
            Host.NewDocuments();
            // Radius 5 offset by 6: inward has no result, and outward gives radius 11 and a length
            // of 22π ≈ 69.115.
            var c = Host.Solve("Offset_Curve", Circle(Vector3d.ZAxis), "6");
            Assert.Empty(Host.Out(c, 0));
            // The failed inward side must not become an error message.
            Assert.Empty(c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Click(c, Token(2856));
            Assert.Equal(new[] { Math.Round(22 * Math.PI, 6) }, Host.OutValues<Curve>(c, 0).Select(x => Math.Round(x.GetLength(), 6)));
            // Half circle of radius 5 through (0,5,0); offset outward to radius 11, it is 11π
            // long, and the expected length is the arc's alone.
            var arc = Id(new ArcCurve(new Arc(new Point3d(5, 0, 0), new Point3d(0, 5, 0), new Point3d(-5, 0, 0))));
            c = Click(Host.Solve("Offset_Curve", arc, "6", "-", "-", "1"), Token(2856));
            Assert.Equal(new[] { Math.Round(11 * Math.PI, 6) }, Host.OutValues<Curve>(c, 0).Select(x => Math.Round(x.GetLength(), 6)));
            // Clockwise, the circle's first offset is the inward one: the longer side is the other.
            c = Click(Host.Solve("Offset_Curve", Circle(-Vector3d.ZAxis), "6"), Token(2830));
            Assert.Equal(new[] { Math.Round(22 * Math.PI, 6) }, Host.OutValues<Curve>(c, 0).Select(x => Math.Round(x.GetLength(), 6)));
        }

        [Fact]
        public void OffsetCurveRoundsTheOpenedCornersWhenAsked()
        {
            Host.NewDocuments();
            // With the fourth input at 1, the outer offset of the square is four 10-long sides
            // plus four quarter arcs of radius 1: 40 + 2π ≈ 46.283.
            var c = Click(Host.Solve("Offset_Curve", Rect(0, 0, 10, 10), "1", "-", "1"), Token(2830));
            Assert.Equal(40 + 2 * Math.PI, One<Curve>(c, 0).GetLength(), 3);
        }

        [Fact]
        public void SplitCurvesSplitsAtTheCrossings()
        {
            Host.NewDocuments();
            // The two lines cross once at (5,0,0), and each is cut there into two halves of length
            // 5.
            var a = Id(new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
            var b = Id(new LineCurve(new Point3d(5, -5, 0), new Point3d(5, 5, 0)));
            var c = Host.Solve("Split_Curves", a + ";" + b);
            var curves = c.Params.Output[0].VolatileData;
            // Each input curve gets its own branch, {0;0} and {0;1}.
            Assert.Equal(new[] { "{0;0}", "{0;1}" }, curves.Paths.Select(p => p.ToString()));
            Assert.All(Host.OutValues<Curve>(c, 0), x => Assert.Equal(5, x.GetLength(), 6));
            // Two pieces per branch, four in all.
            Assert.Equal(4, curves.DataCount);
            // Output 1 holds the crossing, which every entry places at (5,0,0).
            Assert.All(Host.OutValues<Point3d>(c, 1), p => Assert.Equal(new Point3d(5, 0, 0), p));
        }

        [Fact]
        public void DeleteDupCurveKeepsFirstOccurrencesOrGroupsTheCopies()
        {
            Host.NewDocuments();
            Curve A = new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0)), B = new LineCurve(new Point3d(5, -5, 0), new Point3d(5, 5, 0));
            // Five separate document objects made from copies, with indices 0 to 4: A, B, A, B and
            // a short line; the two A objects match only by geometry.
            var ids = string.Join(";", new[] { A, B, A, B, new LineCurve(new Point3d(0, 3, 0), new Point3d(1, 3, 0)) }.Select(x => Id(x.DuplicateCurve())));
            var c = Host.Solve("DeleteDupCurve", ids);
            Assert.Equal(3, Host.Out(c, 0).Count);
            // Output 1 lists the indices of first occurrences: 0, 1 and 4.
            Assert.Equal(new[] { "0", "1", "4" }, Host.Out(c, 1));
            // With Token(9832) on, output 1 gets one branch per distinct curve listing all its
            // indices, and output 0 keeps all five curves.
            Click(c, Token(9832));
            var groups = c.Params.Output[1].VolatileData;
            // Joins each branch's items with spaces, e.g. the branch for A gives "0 2".
            Assert.Equal(new[] { "0 2", "1 3", "4" }, groups.Paths.Select(p => string.Join(" ", groups.get_Branch(p).Cast<IGH_Goo>().Select(g => g.ToString()))));
            Assert.Equal(5, c.Params.Output[0].VolatileData.DataCount);
        }

        [Fact]
        public void SortPointListSortsAlongTheFittedCurve()
        {
            Host.NewDocuments();
            // Output 1 gives, for each sorted place, the index in the input: x=0 is at index 3,
            // x=1 at 1, x=2 at 2 and x=3 at 0.
            var c = Host.Solve("SortPointList", "{3,0,0};{1,0,0};{2,0,0};{0,0,0}");
            Assert.Equal(new[] { 0.0, 1, 2, 3 }, Host.OutValues<Point3d>(c, 0).Select(p => p.X));
            Assert.Equal(new[] { 3, 1, 2, 0 }, Host.OutValues<int>(c, 1));
        }

        [Fact]
        public void PolyLineCurveAngleMeasuresEachCorner()
        {
            Host.NewDocuments();
            var zigzag = Id(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(20, 10, 0) }));
            // Two right-angle turns, at (10,0,0) and (10,10,0).
            var c = Host.Solve("PolyLineCurve_Angle", zigzag, "2");
            Assert.Equal(new[] { 90.0, 90 }, Host.OutValues<double>(c, 0).Select(a => Math.Round(a, 9)));
            Assert.Equal(4, Host.Out(c, 2).Count);
            // A circle has no corners, and it draws a warning.
            c = Host.Solve("PolyLineCurve_Angle", Circle(Vector3d.ZAxis), "2");
            Assert.Contains(c.Messages, m => m.Level == GH_RuntimeMessageLevel.Warning);
        }

        [Fact]
        public void MinBoundingBoxFollowsTheRotatedRectangleAndSkipsNonPlanarCurves()
        {
            Host.NewDocuments();
            var r = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 2, 0), new Point3d(0, 2, 0), new Point3d(0, 0, 0) });
            // A 4×2 rectangle turned 30° about the origin; the box found must still have area 8
            // and sides 2 and 4.
            r.Rotate(Math.PI / 6, Vector3d.ZAxis, Point3d.Origin);
            var c = Host.Solve("PolylineCurve_MinBoundingBox", Id(r));
            var rect = One<Rectangle3d>(c, 0);
            Assert.Equal(8, rect.Area, 6);
            Assert.Equal(new[] { 2.0, 4 }, new[] { rect.Width, rect.Height }.OrderBy(x => x).Select(x => Math.Round(x, 6)));
            Assert.True(One<Plane>(c, 1).IsValid);
            // A curve that is no polyline is sampled with the angle tolerance in radians.
            var ellipse = new Ellipse(Plane.WorldXY, 2, 1).ToNurbsCurve();
            ellipse.Rotate(Math.PI / 6, Vector3d.ZAxis, Point3d.Origin);
            // An ellipse with semi-axes 2 and 1 fits a 4×2 box of area 8, checked to only two
            // places because the curve is sampled.
            Assert.Equal(8, One<Rectangle3d>(Host.Solve("PolylineCurve_MinBoundingBox", Id(ellipse)), 0).Area, 2);
            // Control points at heights 0, 3, 0 and 4 make the cubic non-planar, so each output
            // holds one null entry.
            var bent = Curve.CreateControlPointCurve(new[] { new Point3d(0, 0, 0), new Point3d(5, 0, 3), new Point3d(5, 5, 0), new Point3d(0, 5, 4) }, 3);
            c = Host.Solve("PolylineCurve_MinBoundingBox", Id(bent));
            Assert.Equal(new string[] { null }, Host.Out(c, 0));
            Assert.Equal(new string[] { null }, Host.Out(c, 1));
        }

        [Fact]
        public void Populate2CScattersDistinctPointsInsideTheSameWayEachRun()
        {
            Host.NewDocuments();
            // A 10×10 square with no hole and 10 as the third input, the point count that the
            // distinct check expects.
            var c = Host.Solve("Populate_2C", Rect(0, 0, 10, 10), "-", "10", "5");
            var pts = Host.OutValues<Point3d>(c, 0);
            Assert.Equal(10, pts.Distinct().Count());
            // Each point lies strictly inside the square, on z=0.
            Assert.All(pts, p => Assert.True(p.X > 0 && p.X < 10 && p.Y > 0 && p.Y < 10 && p.Z == 0));
            // Solving again gives the same points in the same order.
            Assert.Equal(pts, Host.OutValues<Point3d>(Host.Resolve(c), 0));
        }

        [Fact]
        public void Populate2CKeepsOutOfHolesAndCountsTheGivenPoints()
        {
            Host.NewDocuments();
            var hole = Id(new Circle(new Point3d(5, 5, 0), 3).ToNurbsCurve());
            // A radius-3 circle at the square's centre serves as the hole, and the two given
            // points count toward the ten.
            var c = Host.Solve("Populate_2C", Rect(0, 0, 10, 10), hole, "10", "5", Points(new Point3d(1, 1, 0), new Point3d(2, 2, 0)));
            var pts = Host.OutValues<Point3d>(c, 0);
            Assert.Equal(10, pts.Count);
            // The given points come first in the output.
            Assert.Equal(new Point3d(1, 1, 0), pts[0]);
            // Only the generated points after the two given ones are checked to lie outside the
            // hole.
            Assert.All(pts.Skip(2), p => Assert.True(p.DistanceTo(new Point3d(5, 5, 0)) > 3));
        }

        [Fact]
        public void Populate2CRejectsAnOpenBoundary()
        {
            Host.NewDocuments();
            // Three points with no return to the start, so the boundary is open.
            var open = Id(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0) }));
            var c = Host.Solve("Populate_2C", open, "-", "10", "5");
            // An open boundary gives no points and an error message.
            Assert.Empty(Host.Out(c, 0));
            Assert.Contains(c.Messages, m => m.Level == GH_RuntimeMessageLevel.Error);
        }
    }
}
