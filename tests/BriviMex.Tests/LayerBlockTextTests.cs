using System;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    public class LayerBlockTextTests
    {
        /// <summary>Block Door (a line (0,0,0)-(1,0,0) and a dot "A"/"sec" at (1,2,0)) placed with a move; returns the instance id.</summary>
        static string Door(RhinoDoc doc, Vector3d move)
        {
            var dot = new TextDot("A", new Point3d(1, 2, 0)) { SecondaryText = "sec" };
            int def = doc.InstanceDefinitions.Add("Door", "", Point3d.Origin, new GeometryBase[] { new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)), dot });
            return doc.Objects.AddInstanceObject(def, Transform.Translation(move)).ToString();
        }

        [Fact]
        public void ExplodeBlockPlacesTheBlockGeometry()
        {
            var id = Door(Host.NewDocuments(), new Vector3d(5, 2, 0));
            var c = Host.Solve("Explode_Block", id, "false");
            var line = (Curve)Host.OutValues<object>(c, 0)[0];
            Assert.Equal(new Point3d(5, 2, 0), line.PointAtStart);
            Assert.Equal(new Point3d(6, 2, 0), line.PointAtEnd);
            Assert.Null(Host.OutValues<object>(c, 0)[1]);
            Assert.Equal(new[] { "Door" }, Host.Out(c, 1));
            Assert.Equal(new[] { new Point3d(5, 2, 0) }, Host.OutValues<Point3d>(c, 2));
            Assert.Equal(2, Host.Out(c, 3).Count);
        }

        [Fact]
        public void ExplodeDotReadsDotsInsideBlocks()
        {
            var id = Door(Host.NewDocuments(), new Vector3d(5, 0, 0));
            var c = Host.Solve("Explode_Dot", id, "false");
            Assert.Equal(new[] { new Point3d(6, 2, 0) }, Host.OutValues<Point3d>(c, 0));
            Assert.Equal(new[] { "A" }, Host.Out(c, 1));
            Assert.Equal(new[] { "sec" }, Host.Out(c, 2));
        }
    }
}
