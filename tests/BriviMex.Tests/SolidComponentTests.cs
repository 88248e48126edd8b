/*
 * Solves the surface and solid components on geometry added to the active Rhino document, and
 * checks their outputs against hand-computed bounds and volumes. Helpers add geometry and return
 * its id as text, and Host.Solve takes several ids in one input joined by semicolons. Click and
 * ClickOwn fire context-menu items before outputs are read again. Most tests start with
 * Host.NewDocuments, so objects from one test do not leak into the next.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The surface and solid components (issue 6), solved as the host solves them.</summary>
    public class SolidComponentTests
    {
        static string Text(int id) => StringTable.Default.p3FUn4AA20(id);
        /// <summary>
        /// The new object's id, as text, is what Host.Solve takes as an input.
        /// </summary>
        static string Add(GeometryBase g) => RhinoDoc.ActiveDoc.Objects.Add(g).ToString();
        static Brep Solid(GH_Component c) => Host.OutValues<Brep>(c, 0).Single();
        static void Click(GH_Component c, string text) => Example.Program.ClickMenu(c, text);
        /// <summary>
        /// Compares with a precision of six decimal places, so small numeric noise in the solids
        /// does not fail the checks.
        /// </summary>
        static void Z(double min, double max, Brep b) { var bb = b.GetBoundingBox(true); Assert.Equal(min, bb.Min.Z, 6); Assert.Equal(max, bb.Max.Z, 6); }
        static string Circle() => Add(new ArcCurve(new Circle(Plane.WorldXY, 1)));
        /// <summary>
        /// A square plane from a to b in both x and y; Plane10(0, 10) is a 10 x 10 square.
        /// </summary>
        static string Plane10(double a, double b) => Add(new PlaneSurface(Plane.WorldXY, new Interval(a, b), new Interval(a, b)));
        /// <summary>
        /// A 2 x 3 x 4 box, so its volume is 24.
        /// </summary>
        static string Box() => Add(Brep.CreateFromBox(new BoundingBox(0, 0, 0, 2, 3, 4)));
        static string Ids(params string[] ids) => string.Join(";", ids);

        /// <summary>A 10 x 10 face with a centred 2 x 2 hole.</summary>
        static string Holed()
        {
            Curve Square(double a, double b) => new PolylineCurve(new[] { new Point3d(a, a, 0), new Point3d(b, a, 0), new Point3d(b, b, 0), new Point3d(a, b, 0), new Point3d(a, a, 0) });
            var face = Brep.CreateTrimmedPlane(Plane.WorldXY, Square(0, 10));
            // Loop 0 of the trimmed plane's single face gets the 4..6 square as a hole, leaving an
            // area of 100 − 4 = 96.
            face.Loops.AddPlanarFaceLoop(0, BrepLoopType.Inner, new[] { Square(4, 6) });
            return Add(face);
        }

        /// <summary>Clicks the component's own item: the last one with this text (Surface_Extrusion's own "Preview"
        /// comes after the standard one).</summary>
        static void ClickOwn(GH_Component c, string text)
        {
            // A fresh strip filled by AppendMenuItems holds the standard items and the component's
            // own, in that order.
            var menu = new System.Windows.Forms.ContextMenuStrip();
            c.AppendMenuItems(menu);
            menu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().Last(i => i.Text == text).PerformClick();
        }

        [Fact]
        public void BoxExtrusionDropsASphereAndPassesTheBoxAfterIt()
        {
            Host.NewDocuments();
            // The sphere comes first in the list, so the box is found only if the component keeps
            // going after the sphere is dropped.
            var c = Host.Solve("BoxExtrusion", Ids(Add(Brep.CreateFromSphere(new Sphere(Point3d.Origin, 1))), Box()));
            // The 2 x 3 x 4 box gives 24; no messages means dropping the sphere raised no warning.
            Assert.Equal(24, Host.OutValues<Box>(c, 0).Single().Volume, 6);
            Assert.Empty(c.Messages);
        }

        [Fact]
        public void BoxExtrusionDropsASmallPrismThatIsNoBox()
        {
            Host.NewDocuments();
            // Its volume is far from its box's, yet the two differ by less than the length tolerance 0.001.
            var triangle = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(0.05, 0, 0), new Point3d(0, 0.05, 0), new Point3d(0, 0, 0) });
            // With cap set to true, Extrusion.Create gives a closed prism of volume
            // 0.5·0.05·0.05·0.05 = 0.0000625, half of its box's 0.000125.
            Assert.Empty(Host.Out(Host.Solve("BoxExtrusion", Add(Extrusion.Create(triangle, 0.05, true).ToBrep())), 0));
        }

        [Fact]
        public void CurveExtrusionExtrudesAPlanarCurveAndCaps()
        {
            Host.NewDocuments();
            var c = Host.Solve("Curve_Extrusion", Circle(), "3", "true");
            var b = Solid(c);
            Assert.True(b.IsSolid);
            Z(0, 3, b);
            // A circle of radius 1 extruded 3 high has volume π·1²·3 = 3π.
            Assert.Equal(3 * Math.PI, b.GetVolume(), 6);
        }

        [Fact]
        public void CurveExtrusionDoubleSidedRunsBothWays()
        {
            Host.NewDocuments();
            var c = Host.Solve("Curve_Extrusion", Circle(), "3", "true");
            Click(c, "Double-sided extrusion");
            // Double-sided extrusion takes the same height downward as well, so z spans −3 to 3.
            Z(-3, 3, Solid(c));
        }

        [Fact]
        public void CurveExtrusionDoubleSidedLeavesTheInputCurveInPlace()
        {
            Host.NewDocuments();
            // A curve parameter hands on its own curve: solving again still runs from -3 to 3.
            var c = Host.Solve("Curve_Extrusion", "Curve:" + Circle(), "3", "true");
            Click(c, "Double-sided extrusion");
            // Host.Resolve solves the component again, and the span must stay −3..3 rather than
            // shift.
            Z(-3, 3, Solid(Host.Resolve(c)));
        }

        [Fact]
        public void CylinderFromDefaults()
        {
            Host.NewDocuments();
            var b = Solid(Host.Solve("Cylinder"));
            Assert.True(b.IsSolid);
            Z(0, 2, b);
            // A volume of 2π over the z range 0..2 matches radius 1 and height 2.
            Assert.Equal(2 * Math.PI, b.GetVolume(), 6);
        }

        [Fact]
        public void CylinderCentredRunsBothWays()
        {
            Host.NewDocuments();
            var c = Host.Solve("Cylinder");
            Click(c, Text(8888));
            // The centred option puts the solid on both sides of the base plane: −2 to 2.
            Z(-2, 2, Solid(c));
        }

        [Fact]
        public void TubeFromDefaultsIsTheWallBetweenBothRadii()
        {
            Host.NewDocuments();
            var b = Solid(Host.Solve("Tube"));
            Assert.True(b.IsSolid);
            Assert.Equal(12 * Math.PI, b.GetVolume(), 6);
        }

        [Fact]
        public void TubeFinalizeCentresIt()
        {
            Host.NewDocuments();
            var c = Host.Solve("Tube");
            Click(c, "Finalize");
            // After Finalize the tube spans z −4 to 4.
            Z(-4, 4, Solid(c));
        }

        [Fact]
        public void SurfaceExtrusionKeepsTheHole()
        {
            Host.NewDocuments();
            var b = Solid(Host.Solve("Surface_Extrusion", Holed(), "3"));
            Assert.True(b.IsSolid);
            Z(0, 3, b);
            // 96 of face area times height 3 gives 288, which shows the hole was cut through the
            // solid.
            Assert.Equal(288, b.GetVolume(), 6);
        }

        [Fact]
        public void SurfaceExtrusionOfADownFacingFaceStaysUnderIt()
        {
            Host.NewDocuments();
            var face = Brep.CreateTrimmedPlane(Plane.WorldXY, new PolylineCurve(new[] { new Point3d(-4, 0, 0), new Point3d(0, 0, 0), new Point3d(0, 2, 0), new Point3d(-4, 2, 0), new Point3d(-4, 0, 0) }));
            // Flip turns the face to point down, so the extrusion has to follow the face's own
            // direction and go to z −3.
            face.Flip();
            var b = Solid(Host.Solve("Surface_Extrusion", Add(face), "3"));
            Z(-3, 0, b);
            // X stays within −4..0, so the solid keeps the face's outline.
            Assert.Equal(-4, b.GetBoundingBox(true).Min.X, 6);
            Assert.Equal(0, b.GetBoundingBox(true).Max.X, 6);
        }

        [Fact]
        public void SurfaceExtrusionStateStraddlesTheFace()
        {
            Host.NewDocuments();
            var c = Host.Solve("Surface_Extrusion", Holed(), "3");
            Click(c, "State");
            var b = Solid(c);
            Z(-3, 3, b);
            // State extrudes 3 each way, doubling the volume to 2·288 = 576.
            Assert.Equal(576, b.GetVolume(), 6);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OffsetOnSrfOffsetsAcrossTheSurfaceToItsEdges(bool tasks)
        {
            Host.NewDocuments();
            // A line at y = 5 from x 2 to 8, offset by 1 on the 0..10 plane.
            var c = Host.Solve("Offset_on_Srf", Add(new LineCurve(new Point3d(2, 5, 0), new Point3d(8, 5, 0))), "1", Plane10(0, 10));
            // The component starts with UseTasks on; the click turns it off, so both paths are
            // run.
            if (!tasks) Click(c, "Parallel Computing");
            Assert.Equal(tasks, c.UseTasks);
            var crv = Host.OutValues<Curve>(c, 0).Single();
            Assert.True(crv.IsLinear(1e-6));
            // The offset reaches both edges of the surface: x runs from 0 to 10 instead of 2 to 8.
            Assert.Equal(0, crv.PointAtStart.X, 6);
            Assert.Equal(10, crv.PointAtEnd.X, 6);
            // The offset line sits 1 from y = 5, at 4 or 6, and stays level.
            Assert.Equal(1, Math.Abs(crv.PointAtStart.Y - 5), 6);
            Assert.Equal(crv.PointAtStart.Y, crv.PointAtEnd.Y, 6);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SurfaceTypeTellsPlanarRuledAndDoubleCurved(bool tasks)
        {
            Host.NewDocuments();
            var cylinder = Add(new Rhino.Geometry.Cylinder(new Circle(Plane.WorldXY, 1), 2).ToNurbsSurface());
            // A band of a sphere, away from the poles (where Rhino3dm has no curvature to give).
            var sphere = new Sphere(Point3d.Origin, 1).ToNurbsSurface();
            // The sphere is trimmed to −1..1 in its second direction, which keeps a band away from
            // the poles.
            var patch = Add(sphere.Trim(sphere.Domain(0), new Interval(-1, 1)));
            var c = Host.Solve("SurfaceType", Ids(Plane10(-5, 5), cylinder, patch));
            if (!tasks) Click(c, "Parallel Computing");
            Assert.Equal(tasks, c.UseTasks);
            // The results come back in input order: plane, cylinder, sphere band.
            Assert.Equal(new[] { "Planar", "Ruled", "DoubleCurved" }, Host.Out(c, 0));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeleteDupGeometryDeletesOrGroupsDuplicates(bool tasks)
        {
            Host.NewDocuments();
            var box = Box();
            // The second Box() call adds a new object with the same geometry, so items 0 and 2 are
            // duplicates.
            var c = Host.Solve("DeleteDupGeometry", Ids(box, Add(Brep.CreateFromSphere(new Sphere(new Point3d(10, 0, 0), 1))), Box()));
            if (!tasks) Click(c, "Parallel Computing");
            Assert.Equal(tasks, c.UseTasks);
            var kept = Host.OutValues<GeometryBase>(c, 0);
            // The duplicate box is removed, leaving the box's 24 and the unit sphere's 4π/3.
            Assert.Equal(new[] { 24, 4 * Math.PI / 3 }, kept.Select(g => Math.Round(((Brep)g).GetVolume(), 6)).ToArray(), new RoundedComparer());
            // Output 1 holds the original indices of the kept items.
            Assert.Equal(new[] { "0", "1" }, Host.Out(c, 1));
            Click(c, "删除重复项");
            // After the click the duplicates are grouped instead of deleted: branch {0;0} holds
            // items 0 and 2 and branch {0;1} holds item 1.
            Assert.Equal(new[] { "{0;0}", "{0;1}" }, c.Params.Output[1].VolatileData.Paths.Select(p => p.ToString()));
            Assert.Equal(new[] { "0", "2", "1" }, Host.Out(c, 1));
            // All three items remain in output 0.
            Assert.Equal(3, Host.Out(c, 0).Count);
        }

        class RoundedComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6;
            /// <summary>
            /// Every value hashes to the same bucket, so Equals with its 1e-6 tolerance alone
            /// decides equality; a real hash could split values that count as equal.
            /// </summary>
            public int GetHashCode(double d) => 0;
        }

        /// <summary>Bake (the standard menu item) adds the solids as extrusions; with the component's own
        /// option switched off it falls back to the default bake of the output.</summary>
        [Theory]
        [InlineData("BoxExtrusion", "8942", true)]
        [InlineData("BoxExtrusion", "8942", false)]
        [InlineData("Curve_Extrusion", "Bake as extrusion", true)]
        [InlineData("Curve_Extrusion", "Bake as extrusion", false)]
        [InlineData("Cylinder", "8942", true)]
        [InlineData("Cylinder", "8942", false)]
        [InlineData("Tube", "Draw Polygon as Curve", true)]
        [InlineData("Tube", "Draw Polygon as Curve", false)]
        [InlineData("Surface_Extrusion", "Preview", true)]
        [InlineData("Surface_Extrusion", "Preview", false)]
        public void BakeAddsExtrusionsOrTheOutput(string component, string option, bool asExtrusion)
        {
            var doc = Host.NewDocuments();
            // Cylinder and Tube get no inputs and run on their defaults.
            var inputs = component == "BoxExtrusion" ? new[] { Box() } : component == "Curve_Extrusion" ? new[] { Circle(), "3", "true" }
                : component == "Surface_Extrusion" ? new[] { Holed(), "3" } : new string[0];
            int before = doc.Objects.Count();
            var c = Host.Solve(component, inputs);
            // A numeric option is a string-table number and is turned into menu text first;
            // ClickOwn picks the component's own item over a standard one with the same text.
            if (!asExtrusion) ClickOwn(c, int.TryParse(option, out int id) ? Text(id) : option);
            Click(c, "Bake");
            var added = doc.Objects.Skip(before).ToList();
            Assert.Single(added);
            // Exactly one object is baked: an extrusion by default, or a Brep once the option is
            // switched off.
            Assert.Equal(asExtrusion ? ObjectType.Extrusion : ObjectType.Brep, added[0].ObjectType);
        }

        /// <summary>Each instance bakes its own solids: a second instance solved after the first (3 high, the
        /// other 5) neither adds to nor clears what the first bakes.</summary>
        [Theory]
        [InlineData("BoxExtrusion")]
        [InlineData("Curve_Extrusion")]
        [InlineData("Cylinder")]
        [InlineData("Tube")]
        [InlineData("Surface_Extrusion")]
        public void BakeAddsOnlyThisInstancesExtrusions(string component)
        {
            var doc = Host.NewDocuments();
            string[] Inputs(double h) => component == "BoxExtrusion" ? new[] { Add(Brep.CreateFromBox(new BoundingBox(0, 0, 0, 2, 3, h))) }
                : component == "Curve_Extrusion" ? new[] { Circle(), h.ToString(), "true" }
                : component == "Cylinder" ? new[] { "-", "1", h.ToString() } : component == "Tube" ? new[] { "-", "2", "1", h.ToString() }
                : new[] { Holed(), h.ToString() };
            var first = Host.Solve(component, Inputs(3));
            // The second instance is solved but never baked; it only has to stay out of the first
            // one's bake.
            Host.Solve(component, Inputs(5));
            int before = doc.Objects.Count();
            Click(first, "Bake");
            var added = doc.Objects.Skip(before).ToList();
            Assert.Single(added);
            // The baked object tops out at 3, the first instance's height, not 5.
            Assert.Equal(3, added[0].Geometry.GetBoundingBox(true).Max.Z, 6);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExtendCrvOnSrfExtendsToTheSurfaceEdge(bool tasks)
        {
            Host.NewDocuments();
            var srf = Add(new PlaneSurface(Plane.WorldXY, new Interval(-5, 5), new Interval(-5, 5)));
            var c = Host.Solve("ExtendCrvOnSrf", Add(new LineCurve(new Point3d(-1, 0, 0), new Point3d(1, 0, 0))), srf);
            if (!tasks) Click(c, "Parallel Computing");
            Assert.Equal(tasks, c.UseTasks);
            var crv = Host.OutValues<Curve>(c, 0).Single();
            // Exact equality holds because both ends land on the plane's −5 and 5 edges.
            Assert.Equal(new Point3d(-5, 0, 0), crv.PointAtStart);
            Assert.Equal(new Point3d(5, 0, 0), crv.PointAtEnd);
        }

        [Fact]
        public void RulePaths()
        {
            Host.NewDocuments();
            // A curve on a cylinder is extended along the surface to both of its edges.
            var cyl = Add(new Rhino.Geometry.Cylinder(new Circle(Plane.WorldXY, 1), 2).ToNurbsSurface());
            // A vertical segment at x = 1 on the radius-1 cylinder, from z 0.5 to 1.5, is extended
            // to the surface's z 0..2.
            var up = Host.OutValues<Curve>(Host.Solve("ExtendCrvOnSrf", Add(new LineCurve(new Point3d(1, 0, 0.5), new Point3d(1, 0, 1.5))), cyl), 0).Single();
            Assert.Equal(0, up.PointAtStart.DistanceTo(new Point3d(1, 0, 0)), 6);
            Assert.Equal(0, up.PointAtEnd.DistanceTo(new Point3d(1, 0, 2)), 6);
            // A curve that is not planar has no normal to extrude along: no output.
            var bent = Add(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(1, 1, 1) }));
            Assert.Empty(Host.Out(Host.Solve("Curve_Extrusion", bent, "3", "true"), 0));
            // A zero radius makes an invalid cylinder: no output, and nothing to bake.
            // A face that is not planar has no single direction to extrude along: no output.
            Assert.Empty(Host.Out(Host.Solve("Surface_Extrusion", cyl, "3"), 0));
            // A zero offset distance passes the curve through unchanged.
            var line = new LineCurve(new Point3d(2, 5, 0), new Point3d(8, 5, 0));
            var same = Host.OutValues<Curve>(Host.Solve("Offset_on_Srf", Add(line), "0", Plane10(0, 10)), 0).Single();
            // The same input gives the same endpoints, compared exactly.
            Assert.Equal(line.PointAtStart, same.PointAtStart);
            Assert.Equal(line.PointAtEnd, same.PointAtEnd);
            // A Cylinder solved with "0" as its second input.
            var none = Host.Solve("Cylinder", "-", "0");
            Assert.Empty(Host.Out(none, 0));
            int count = RhinoDoc.ActiveDoc.Objects.Count();
            Click(none, "Bake");
            // An unchanged object count shows that Bake adds nothing when the output is empty.
            Assert.Equal(count, RhinoDoc.ActiveDoc.Objects.Count());
        }
    }
}
