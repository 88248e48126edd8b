/*
 * Builds Rhino documents holding layers, a block named Door, point clouds, texts and dots, then
 * solves the layer, block, text and dot components through Host and checks their outputs. Door and
 * Layers set up the document and return object ids as strings, because the components take their
 * inputs as text. Saved writes the document to a temporary .3dm and then makes a fresh document
 * active, so the file-mode tests read the file and not the document that built it. Menu clicks a
 * context-menu item and hands back the resolved component, and Branch reads one output branch by
 * its path text.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>Issue 8: layers, blocks, texts and dots of the Rhino document or of a .3dm file.</summary>
    public class LayerBlockTextTests
    {
        /// <summary>Block Door (a line (0,0,0)-(1,0,0) and a dot "A"/"sec" at (1,2,0)) placed with a move; returns the instance id.</summary>
        static string Door(RhinoDoc doc, Vector3d move, int layer = 0)
        {
            // The dot sits at (1,2,0) in block space, so an instance moved by (5,0,0) shows it at
            // (6,2,0), which is what ExplodeDotReadsDotsInsideBlocks expects.
            var dot = new TextDot("A", new Point3d(1, 2, 0)) { SecondaryText = "sec" };
            // The definition's base point is the origin, so the move vector becomes the instance's
            // insertion point: with move (5,2,0) the line runs from (5,2,0) to (6,2,0).
            int def = doc.InstanceDefinitions.Add("Door", "", Point3d.Origin, new GeometryBase[] { new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)), dot });
            // The layer index defaults to 0, the document's first layer, which the tests call
            // Default.
            return doc.Objects.AddInstanceObject(def, Transform.Translation(move), new ObjectAttributes { LayerIndex = layer }).ToString();
        }

        /// <summary>Layers Default, A, A::B and a deleted X; line L and box B on A, point P on A::B. Returns the ids L, B, P.</summary>
        static string[] Layers(RhinoDoc doc)
        {
            int a = doc.Layers.Add(new Layer { Name = "A" });
            // B is a child of A, so its full path is A::B. GetLayerName reports that path, and
            // file-mode GetLayerObjects takes it.
            int b = doc.Layers.Add(new Layer { Name = "B", ParentLayerId = doc.Layers[a].Id });
            // X is added and deleted at once so that GetLayerName can be checked to leave deleted
            // layers out. The Assert stops the setup if the delete does not succeed.
            Assert.True(doc.Layers.Delete(doc.Layers.Add(new Layer { Name = "X" }), true));
            var box = new Box(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), new Interval(0, 1)).ToBrep();
            // The ids come back in the order line, box, point, so ids[0] and ids[1] are on A and
            // ids[2] is on A::B.
            return new[]
            {
                doc.Objects.AddLine(new Line(0, 0, 0, 1, 0, 0), new ObjectAttributes { LayerIndex = a }),
                doc.Objects.AddBrep(box, new ObjectAttributes { LayerIndex = a }),
                doc.Objects.AddPoint(new Point3d(3, 3, 0), new ObjectAttributes { LayerIndex = b }),
            }.Select(g => g.ToString()).ToArray();
        }

        /// <summary>The document written to a .3dm in the temp folder, then a fresh document made active.</summary>
        static string Saved(RhinoDoc doc)
        {
            // A GUID file name keeps tests that run together from writing the same file. Each
            // caller deletes the file when it is done.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".3dm");
            Assert.True(doc.SaveAs(path));
            Host.NewDocuments();
            return path;
        }

        /// <summary>
        /// Tests go on with the returned component because a menu item can change its parameters.
        /// The file-mode tests check this by counting inputs and outputs.
        /// </summary>
        static GH_Component Menu(GH_Component c, string item)
        {
            Example.Program.ClickMenu(c, item);
            return Host.Resolve(c);
        }

        /// <summary>
        /// Returns null when no branch has the given path text, such as "{0;1}", so an Assert.Equal
        /// against an array fails instead of throwing. Each item is unwrapped from its goo and
        /// turned into text, and a null item stays null.
        /// </summary>
        static string[] Branch(GH_Component c, int output, string path) =>
            c.Params.Output[output].VolatileData.Paths.Any(p => p.ToString() == path)
                ? c.Params.Output[output].VolatileData.get_Branch(c.Params.Output[output].VolatileData.Paths.First(p => p.ToString() == path))
                    .Cast<object>().Select(g => Grasshopper.Kernel.Types.GH_Format.Unwrap(g)?.ToString()).ToArray()
                : null;

        [Fact]
        public void GetLayerNameListsTheLayersThatAreNotDeleted()
        {
            // Default, A and A::B are expected in that order, and the deleted X is absent.
            Layers(Host.NewDocuments());
            var c = Host.Solve("GetLayerName", "false");
            Assert.Equal(new[] { "Default", "A", "A::B" }, Host.Out(c, 0));
        }

        [Fact]
        public void GetLayerNameFileModeListsTheFilesLayers()
        {
            var doc = Host.NewDocuments();
            doc.Layers.Add(new Layer { Name = "Walls" });
            var path = Saved(doc);
            // Turning on file mode gives the component a second input for the file path, which is
            // checked next. Only the file's Default and Walls layers are listed.
            var c = Menu(Host.Solve("GetLayerName", "false", path), "Read from 3dm file");
            Assert.Equal(2, c.Params.Input.Count);
            Assert.Equal(new[] { "Default", "Walls" }, Host.Out(c, 0));
            File.Delete(path);
        }

        [Fact]
        public void GetLayerObjectsGivesABranchPerLayer()
        {
            var ids = Layers(Host.NewDocuments());
            // Two layer names give two branches: {0;0} holds A's line and box, and {0;1} holds B's
            // point. Here B is the short name, while the file mode below uses A::B.
            var c = Host.Solve("GetLayerObjects", "A;B");
            Assert.Equal(new[] { "LineCurve", "Brep" }, Host.OutValues<object>(c, 0).Take(2).Select(g => g.GetType().Name));
            Assert.Equal(new[] { ids[0], ids[1] }, Branch(c, 2, "{0;0}"));
            Assert.Equal(new[] { ids[2] }, Branch(c, 2, "{0;1}"));
            Assert.Equal(new[] { new Point3d(3, 3, 0).ToString() }, Branch(c, 0, "{0;1}"));

            // The third input is the integer value of ObjectType.Curve. Only the line passes this
            // filter, both in the flat output and in branch {0;0}.
            c = Host.Solve("GetLayerObjects", "A;B", ((int)ObjectType.Curve).ToString());
            Assert.Equal(new[] { ids[0] }, Host.Out(c, 2));
            Assert.Equal(new[] { ids[0] }, Branch(c, 2, "{0;0}"));
        }

        [Fact]
        public void GetLayerObjectsFileModeReadsTheFilesLayers()
        {
            var doc = Host.NewDocuments();
            var ids = Layers(doc);
            var path = Saved(doc);
            // In file mode the layers are named by full path. After "Limited scope but Tidy" there
            // are two outputs, and the branch paths gain a level, so the point is found at
            // {0;0;1}.
            var c = Menu(Host.Solve("GetLayerObjects", "A;A::B", "-", path), "Limited scope but Tidy");
            Assert.Equal(2, c.Params.Output.Count);
            Assert.Equal(new[] { "LineCurve", "Brep" }, Host.OutValues<object>(c, 0).Take(2).Select(g => g.GetType().Name));
            Assert.Equal(new[] { new Point3d(3, 3, 0).ToString() }, Branch(c, 0, "{0;0;1}"));
            ((ILanlalorUpdataInterface)c).UpdateParam(GetLayerObjects.MenuTexts);
            Assert.Equal(GetLayerObjects.MenuTexts[5], c.Params.Output[1].Description);
            File.Delete(path);
        }

        [Fact]
        public void GetLayerObjectsExplodesBlocksAndPointCloudsUnlessTurnedOff()
        {
            var doc = Host.NewDocuments();
            Door(doc, new Vector3d(5, 2, 0));
            doc.Objects.AddPointCloud(new PointCloud(new[] { new Point3d(1, 1, 0), new Point3d(2, 2, 0) }));
            // By default the Door instance breaks into its line and dot, and the two-point cloud
            // breaks into two points. Output 2 still holds one id per document object, so it has
            // two.
            var c = Host.Solve("GetLayerObjects", "Default");
            Assert.Equal(new[] { "LineCurve", "TextDot", "Point3d", "Point3d" }, Host.OutValues<object>(c, 0).Select(g => g.GetType().Name));
            Assert.Equal(2, Host.Out(c, 2).Count);

            // After this menu item the instance and the cloud come through whole, as one
            // InstanceReferenceGeometry and one PointCloud.
            Menu(c, "Edit custom layout");
            Assert.Equal(new[] { "InstanceReferenceGeometry", "PointCloud" }, Host.OutValues<object>(c, 0).Select(g => g.GetType().Name));
        }

        [Fact]
        public void BakeBlockBakesEachBranchAsABlock()
        {
            var doc = Host.NewDocuments();
            var box = doc.Objects.AddBrep(new Box(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), new Interval(0, 1)).ToBrep());
            // The inputs are the bake toggle (true), the box id, a base point and the name "Wall".
            // The definition's name only has to start with "Wall".
            var c = Host.Solve("Bake_Block", "true", box.ToString(), "{0,0,0}", "Wall");
            var def = doc.InstanceDefinitions.Single();
            Assert.StartsWith("Wall", def.Name);
            Assert.Equal(new[] { def.Name }, Host.Out(c, 1));
            // Output 0 holds the new instance's id. That instance must point to the single
            // definition, and it must be the only instance in the document.
            var instance = (InstanceObject)doc.Objects.FindId(Host.OutValues<Guid>(c, 0).Single());
            Assert.Equal(def.Id, instance.InstanceDefinition.Id);
            Assert.Single(doc.Objects.OfType<InstanceObject>());
        }

        [Fact]
        public void BakeBlockWithTheToggleOffBakesNothing()
        {
            var doc = Host.NewDocuments();
            var box = doc.Objects.AddBrep(new Box(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), new Interval(0, 1)).ToBrep());
            // With the toggle false, no definition is created and the id output stays empty.
            var c = Host.Solve("Bake_Block", "false", box.ToString(), "{0,0,0}", "Wall");
            Assert.Empty(doc.InstanceDefinitions);
            Assert.Empty(Host.Out(c, 0));
        }

        [Fact]
        public void ExplodeBlockPlacesTheBlockGeometry()
        {
            var id = Door(Host.NewDocuments(), new Vector3d(5, 2, 0));
            var c = Host.Solve("Explode_Block", id, "false");
            // The Door instance is placed at (5,2,0), so the block's line from (0,0,0) to (1,0,0)
            // comes out from (5,2,0) to (6,2,0).
            var line = (Curve)Host.OutValues<object>(c, 0)[0];
            Assert.Equal(new Point3d(5, 2, 0), line.PointAtStart);
            Assert.Equal(new Point3d(6, 2, 0), line.PointAtEnd);
            // The second geometry item, for the block's dot, is null.
            Assert.Null(Host.OutValues<object>(c, 0)[1]);
            Assert.Equal(new[] { "Door" }, Host.Out(c, 1));
            // Output 1 gives the block name, output 2 the insertion point and output 3 two items,
            // one per part of the block.
            Assert.Equal(new[] { new Point3d(5, 2, 0) }, Host.OutValues<Point3d>(c, 2));
            Assert.Equal(2, Host.Out(c, 3).Count);
        }

        /// <summary>Issue 23: a block whose first part is a nested block is placed at its own insertion point.</summary>
        [Fact]
        public void ExplodeBlockOfANestedBlockGivesTheInstancesPosition()
        {
            var doc = Host.NewDocuments();
            // This call adds the Door definition that the Wall definition refers to. It also
            // places one Door instance at the origin.
            Door(doc, Vector3d.Zero);
            var door = new InstanceReferenceGeometry(doc.InstanceDefinitions.Find("Door").Id, Transform.Translation(3, 0, 0));
            int wall = doc.InstanceDefinitions.Add("Wall", "", Point3d.Origin, new GeometryBase[] { door });
            // Wall holds a Door moved by (3,0,0), and Wall is placed at (5,2,0). The line
            // therefore starts at 0+3+5 = 8 on x and 2 on y.
            var c = Host.Solve("Explode_Block", doc.Objects.AddInstanceObject(wall, Transform.Translation(5, 2, 0)).ToString(), "false");
            Assert.Equal(new Point3d(8, 2, 0), ((Curve)Host.OutValues<object>(c, 0)[0]).PointAtStart);
            // The position reported is Wall's insertion point (5,2,0), not the nested Door's
            // (8,2,0).
            Assert.Equal(new[] { new Point3d(5, 2, 0) }, Host.OutValues<Point3d>(c, 2));
        }

        [Fact]
        public void ExplodeTextGivesPlaneTextOutlinesAndRectangle()
        {
            var doc = Host.NewDocuments();
            var text = new TextEntity { Plane = new Plane(new Point3d(10, 5, 0), Vector3d.ZAxis), PlainText = "AB", TextHeight = 1, Justification = TextJustification.BottomLeft };
            // The three switches after the id are true, true, false. Output 0 is the text plane, 1
            // the text, 2 the outlines and 3 the rectangle.
            var c = Host.Solve("ExplodeText", doc.Objects.AddText(text).ToString(), "true", "true", "false");
            Assert.Equal(new Point3d(10, 5, 0), Host.OutValues<Plane>(c, 0).Single().Origin);
            Assert.Equal(new[] { "AB" }, Host.Out(c, 1));
            var curves = Host.OutValues<Curve>(c, 2);
            // All five outline curves come out in one branch and each one is closed.
            Assert.Single(c.Params.Output[2].VolatileData.Paths);
            Assert.Equal(5, curves.Count);
            Assert.All(curves, k => Assert.True(k.IsClosed));
            var box = BoundingBox.Empty;
            foreach (var k in curves) box.Union(k.GetBoundingBox(true));
            // The text is bottom-left justified at (10,5,0) with height 1, so the outlines start
            // near x 10 and span y 5 to 6. This is checked to one decimal place.
            Assert.Equal(10, box.Min.X, 1);
            Assert.Equal(5, box.Min.Y, 1);
            Assert.Equal(6, box.Max.Y, 1);
            // Rhino3dm measures text without glyphs (an empty box), so only the rectangle's plane is checked.
            Assert.Equal(new Point3d(10, 5, 0), Host.OutValues<Rectangle3d>(c, 3).Single().Plane.Origin);
        }

        [Fact]
        public void ExplodeTextOpensBlocks()
        {
            var doc = Host.NewDocuments();
            var text = new TextEntity { Plane = Plane.WorldXY, PlainText = "T", TextHeight = 1 };
            int def = doc.InstanceDefinitions.Add("Label", "", Point3d.Origin, new GeometryBase[] { text });
            // The Label block's text plane is at the world origin. An instance moved by (0,3,0)
            // must report the plane origin at (0,3,0).
            var id = doc.Objects.AddInstanceObject(def, Transform.Translation(0, 3, 0));
            var c = Host.Solve("ExplodeText", id.ToString(), "false", "false", "false");
            Assert.Equal(new Point3d(0, 3, 0), Host.OutValues<Plane>(c, 0).Single().Origin);
            Assert.Equal(new[] { "T" }, Host.Out(c, 1));
        }

        [Fact]
        public void ExplodeDotReadsDotsInsideBlocks()
        {
            var id = Door(Host.NewDocuments(), new Vector3d(5, 0, 0));
            var c = Host.Solve("Explode_Dot", id, "false");
            // Door moved by (5,0,0) moves the dot from (1,2,0) to (6,2,0). Its main and secondary
            // texts come out separately.
            Assert.Equal(new[] { new Point3d(6, 2, 0) }, Host.OutValues<Point3d>(c, 0));
            Assert.Equal(new[] { "A" }, Host.Out(c, 1));
            Assert.Equal(new[] { "sec" }, Host.Out(c, 2));
        }
    }
}
