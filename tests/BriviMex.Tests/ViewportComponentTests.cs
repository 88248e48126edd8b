/*
 * Tests that solve components, named by class and given string inputs, in a chosen named view.
 * After a redraw they check the component outputs, the changed document objects and the draw calls
 * that the active view's display pipeline records as strings. SolveInView sets the camera before
 * the solve, then Redraw draws. If a solution was scheduled during that draw, Redraw runs it and
 * draws once more, so outputs that depend on drawing are refreshed. Dispose clears the component
 * canvas so later tests don't see old previews. Calls, F and V build and filter the recorded
 * strings with invariant number formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The viewport and preview components, solved and redrawn as the example does.</summary>
    public class ViewportComponentTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own document, whose
        /// views are found below by the names Top, Front and Perspective.
        /// </summary>
        readonly RhinoDoc rhino = Host.NewDocuments();

        public void Dispose() => ClearCanvas();

        /// <summary>Takes the components off the canvas so later redraws do not draw them.</summary>
        static void ClearCanvas()
        {
            // Iterates a ToList snapshot, so removing objects does not change the collection being
            // enumerated.
            foreach (var o in Host.Document.Objects.ToList()) Host.Document.RemoveObject(o, false);
        }

        /// <summary>The example's run: active view, solve, redraw, a scheduled solution once more.</summary>
        GH_Component SolveInView(string view, string className, params string[] values)
        {
            // The active view is set before the solve so the component reads this view's camera.
            rhino.Views.ActiveView = rhino.Views.Find(view, false);
            var c = Host.Solve(className, values);
            Redraw();
            return c;
        }

        void Redraw()
        {
            rhino.Views.Redraw();
            // The second redraw happens only when a scheduled solution actually ran, so its new
            // outputs are drawn.
            if (Host.Document.RunScheduledSolution()) rhino.Views.Redraw();
        }

        /// <summary>
        /// Follows whichever view is active, so it changes when a test switches views.
        /// </summary>
        RhinoViewport Viewport => rhino.Views.ActiveView.ActiveViewport;

        /// <summary>
        /// Matching the name plus "(" keeps out methods whose names only start with the same text.
        /// </summary>
        List<string> Calls(string method) =>
            rhino.Views.ActiveView.DisplayPipeline.DrawCalls.Where(s => s.StartsWith(method + "(")).ToList();

        /// <summary>
        /// Up to four decimals with trailing zeros dropped and a dot separator, e.g. 20 gives "20"
        /// and 1.23456 gives "1.2346", matching the recorded strings.
        /// </summary>
        static string F(double d) => d.ToString("0.####", CultureInfo.InvariantCulture);
        /// <summary>
        /// For example, the world Z axis gives "&lt;0,0,1&gt;".
        /// </summary>
        static string V(Vector3d v) => "<" + F(v.X) + "," + F(v.Y) + "," + F(v.Z) + ">";

        /// <summary>
        /// Closed 4 by 2 rectangle in the plane x = 0 (first point repeated), so its normal lies
        /// along X and its centre is (0,2,1).
        /// </summary>
        static readonly Point3d[] RectangleYZ =
            { new Point3d(0, 0, 0), new Point3d(0, 4, 0), new Point3d(0, 4, 2), new Point3d(0, 0, 2), new Point3d(0, 0, 0) };

        #region CameraPlane
        [Fact]
        public void CameraPlaneInTheTopViewFacesUp()
        {
            var c = SolveInView("Top", "CameraPlane", "{1,2,3}");
            var plane = Host.OutValues<Plane>(c, 0).Single();
            Assert.Equal(new Point3d(1, 2, 3), plane.Origin);
            // The Top camera looks down, so the plane's normal is +Z.
            Assert.True(plane.ZAxis.EpsilonEquals(Vector3d.ZAxis, 1e-9));
        }

        [Fact]
        public void CameraPlaneFollowsTheCameraThroughItsScheduledSolution()
        {
            var c = SolveInView("Top", "CameraPlane", "{1,2,3}");
            rhino.Views.ActiveView = rhino.Views.Find("Front", false);
            // The plane changes only through the solution that the redraw schedules for the new
            // camera.
            Redraw();
            var plane = Host.OutValues<Plane>(c, 0).Single();
            var toCamera = Viewport.CameraLocation - plane.Origin;
            // IsParallelTo gives 1 for same sense, -1 for opposite and 0 for neither, so the
            // normal points against the camera direction.
            Assert.Equal(1, plane.ZAxis.IsParallelTo(-Viewport.CameraDirection));
            // A positive dot product means the normal points from the origin toward the camera.
            Assert.True(plane.ZAxis * toCamera > 0);
        }
        #endregion

        #region GeometryFaceToCamera
        [Fact]
        public void GeometryFaceToCameraTurnsARectangleToTheFrontCamera()
        {
            var id = rhino.Objects.AddPolyline(RectangleYZ);
            var c = SolveInView("Front", "GeometryFaceToCamera", "true", id.ToString());
            Assert.True(((Curve)rhino.Objects.FindId(id).Geometry).TryGetPlane(out var plane));
            // The Front camera looks along Y, so either sign of Y as the turned normal is
            // accepted.
            Assert.NotEqual(0, plane.ZAxis.IsParallelTo(Vector3d.YAxis));
            Assert.NotEmpty(Calls("PushModelTransform"));
            // The line output is the one of the last draw, so the next solution gives it.
            var line = Host.OutValues<Line>(Host.Resolve(c), 0).Single();
            // The line points back toward the camera, against its view direction.
            Assert.Equal(1, line.Direction.IsParallelTo(-Viewport.CameraDirection));
        }

        [Fact]
        public void GeometryFaceToCameraTurnsAnOpenMeshByItsBoundary()
        {
            var mesh = new Mesh();
            foreach (var p in RectangleYZ.Take(4)) mesh.Vertices.Add(p);
            // One quad on the rectangle's corners gives an open mesh whose boundary has a plane.
            mesh.Faces.AddFace(0, 1, 2, 3);
            var id = rhino.Objects.AddMesh(mesh);
            SolveInView("Front", "GeometryFaceToCamera", "true", id.ToString());
            var turned = (Mesh)rhino.Objects.FindId(id).Geometry;
            // Turning about the centre into the Front-facing plane puts every vertex at the
            // centre's y, (0 + 4) / 2 = 2.
            Assert.All(turned.Vertices, v => Assert.Equal(2, v.Y, 6));
        }

        [Fact]
        public void GeometryFaceToCameraLeavesObjectsWhenNotDisplayedOrSeenFromAbove()
        {
            var id = rhino.Objects.AddPolyline(RectangleYZ);
            SolveInView("Front", "GeometryFaceToCamera", "false", id.ToString());
            // With the first input false, no transformed drawing is recorded.
            Assert.Empty(Calls("PushModelTransform"));
            SolveInView("Top", "GeometryFaceToCamera", "true", id.ToString());
            Assert.True(((Curve)rhino.Objects.FindId(id).Geometry).TryGetPlane(out var plane));
            // Seen from the Top view, the rectangle keeps its X-facing normal.
            Assert.NotEqual(0, plane.ZAxis.IsParallelTo(Vector3d.XAxis));
        }

        /// <summary>Issue 23: an object deleted after the solution is left out of the next frames.</summary>
        [Fact]
        public void GeometryFaceToCameraSkipsAnObjectDeletedSinceTheSolution()
        {
            var deleted = rhino.Objects.AddPolyline(RectangleYZ);
            var kept = rhino.Objects.AddPolyline(RectangleYZ);
            // Several object ids are given as one input, separated by ";".
            SolveInView("Top", "GeometryFaceToCamera", "true", deleted + ";" + kept);
            rhino.Objects.Delete(deleted, true);
            rhino.Views.ActiveView = rhino.Views.Find("Front", false);
            // The next frame runs with one id gone and a new camera, and the kept rectangle must
            // still turn.
            Redraw();
            Assert.True(((Curve)rhino.Objects.FindId(kept).Geometry).TryGetPlane(out var plane));
            Assert.NotEqual(0, plane.ZAxis.IsParallelTo(Vector3d.YAxis));
        }

        /// <summary>Issue 24: an object of a kind with no normal, after one with a normal, stays as it is.</summary>
        [Fact]
        public void GeometryFaceToCameraLeavesAnExtrusionAfterARectangle()
        {
            var rectangle = rhino.Objects.AddPolyline(RectangleYZ);
            // A 4 by 1 profile at x = 20 extruded by 5 has a box up to (24,1,5), so an unchanged
            // box shows it was not turned.
            var profile = new Rectangle3d(new Plane(new Point3d(20, 0, 0), Vector3d.ZAxis), 4, 1).ToNurbsCurve();
            var extrusion = rhino.Objects.AddExtrusion(Extrusion.Create(profile, 5, true));
            SolveInView("Front", "GeometryFaceToCamera", "true", rectangle + ";" + extrusion);
            var box = rhino.Objects.FindId(extrusion).Geometry.GetBoundingBox(true);
            Assert.Equal(new Point3d(24, 1, 5), box.Max);
        }

        /// <summary>Issue 24: an annotation other than a text, a leader here, turns by its own plane.</summary>
        [Fact]
        public void GeometryFaceToCameraTurnsALeader()
        {
            // The leader's plane is spanned by Y and Z, so its normal starts along X.
            var plane = new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);
            var id = rhino.Objects.Add(Leader.Create("A", plane, new DimensionStyle(), new[] { new Point3d(0, 0, 0), new Point3d(0, 2, 2) }));
            SolveInView("Front", "GeometryFaceToCamera", "true", id.ToString());
            Assert.NotEqual(0, ((Leader)rhino.Objects.FindId(id).Geometry).Plane.ZAxis.IsParallelTo(Vector3d.YAxis));
        }
        #endregion

        #region Text_Tag_Camera
        [Fact]
        public void TextTagCameraDrawsTheLabelFacingTheActiveCamera()
        {
            SolveInView("Perspective", "Text_Tag_Camera", "{0,0,0}", "A", "20");
            Viewport.GetCameraFrame(out var frame);
            Viewport.GetWorldToScreenScale(Point3d.Origin, out var pixels);
            // The text lies in the camera frame's X and Y axes, and its height is 20 divided by
            // pixels per unit, e.g. 10 pixels per unit gives 2.
            Assert.Equal(new[] { $"Draw3dText(\"A\", Black, plane {{0,0,0}} x{V(frame.XAxis)} y{V(frame.YAxis)}, {F(20 / pixels)}, \"Segoe UI\")" },
                Calls("Draw3dText"));
        }

        [Fact]
        public void TextTagCameraWorldCoordinateOffKeepsTheSizeInModelUnits()
        {
            var c = SolveInView("Perspective", "Text_Tag_Camera", "{0,0,0}", "A", "20");
            Example.Program.ClickMenu(c, "World Coordinate");
            Redraw();
            // After the menu click, the size 20 is drawn as given, without the pixel conversion.
            Assert.EndsWith(", 20, \"Segoe UI\")", Calls("Draw3dText").Single());
        }
        #endregion

        #region Curve_Offset_Direction
        /// <summary>Start and end of each recorded arrow, read back from its text "{x,y,z}-{x,y,z}".</summary>
        List<Line> Arrows() => Calls("DrawLineArrow").Select(s =>
        {
            // From "DrawLineArrow({1,2,3}-{4,5,6}...)", the first brace group gives 1,2,3 and the
            // group after "-{" gives 4,5,6.
            var n = s.Substring(s.IndexOf('{')).Split('}')[0].Trim('{').Split(',')
                .Concat(s.Substring(s.IndexOf("-{") + 1).Split('}')[0].Trim('{').Split(','))
                .Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            return new Line(n[0], n[1], n[2], n[3], n[4], n[5]);
        }).ToList();

        [Fact]
        public void CurveOffsetDirectionDrawsArrowsToTheOffsetSideOfACircle()
        {
            var id = rhino.Objects.AddCurve(new ArcCurve(new Circle(5)));
            SolveInView("Top", "Curve_Offset_Direction", id.ToString(), "2", "4");
            // A closed curve divided into 3 segments gives 3 points (its start is its end).
            var arrows = Arrows();
            Assert.Equal(3, arrows.Count);
            Assert.All(arrows, a => Assert.Equal(5, a.From.DistanceTo(Point3d.Origin), 3));
            // Each arrow starts on the radius-5 circle and points outward from the centre.
            Assert.All(arrows, a => Assert.Equal(1, a.Direction.IsParallelTo(a.From - Point3d.Origin)));
        }

        [Fact]
        public void CurveOffsetDirectionArrowsFollowThePlaneNormalAndCount()
        {
            var id = rhino.Objects.AddCurve(new ArcCurve(new Circle(5)));
            // A unit circle whose plane has axes X and -Y, so its normal is -Z. Passed as the
            // extra input, it turns every arrow inward.
            var flipped = rhino.Objects.AddCurve(new ArcCurve(new Circle(new Plane(Point3d.Origin, Vector3d.XAxis, -Vector3d.YAxis), 1)));
            SolveInView("Top", "Curve_Offset_Direction", id.ToString(), "2", "4", flipped.ToString());
            Assert.All(Arrows(), a => Assert.Equal(-1, a.Direction.IsParallelTo(a.From - Point3d.Origin)));
            var line = rhino.Objects.AddLine(new Line(0, 0, 0, 10, 0, 0));
            // Removes the first component so only the next one draws arrows.
            ClearCanvas();
            SolveInView("Top", "Curve_Offset_Direction", line.ToString(), "2", "0");
            // For the 10-long line the single arrow starts at its midpoint, (5,0,0).
            Assert.Equal(new Point3d(5, 0, 0), Arrows().Single().From);
        }
        #endregion

        [Fact]
        public void HiddenOutputsAreNotPreviewed()
        {
            var open = rhino.Objects.AddCurve(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0) }));
            var c = SolveInView("Top", "PolyLineCurve_Angle", open.ToString(), "2");
            Assert.NotEmpty(Host.Out(c, 2));
            Assert.False(c.ClippingBox.IsValid);
            // Output 2 has values, yet with no clipping box and no draw calls, the hidden output
            // adds nothing to the preview.
            Assert.Empty(rhino.Views.ActiveView.DisplayPipeline.DrawCalls);
        }
    }
}
