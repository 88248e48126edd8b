using System;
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
        static string Id(GeometryBase g) => RhinoDoc.ActiveDoc.Objects.Add(g).ToString();
        static string Rect(double x0, double y0, double x1, double y1) => Id(new PolylineCurve(new[] {
            new Point3d(x0, y0, 0), new Point3d(x1, y0, 0), new Point3d(x1, y1, 0), new Point3d(x0, y1, 0), new Point3d(x0, y0, 0) }));
        static string Token(int id) => StringTable.Default.p3FUn4AA20(id).ToString();
        static T One<T>(GH_Component c, int output) => Host.OutValues<T>(c, output).Single();

        /// <summary>Clicks the component's context-menu item with this text, as the example's --menu does, and solves again.</summary>
        static GH_Component Click(GH_Component c, string text)
        {
            Example.Program.ClickMenu(c, text);
            return Host.Resolve(c);
        }

        [Fact]
        public void CreateLineReflectsTheFirstPointByDefaultAndJoinsThePointsWithTheOptionOff()
        {
            Host.NewDocuments();
            var c = Host.Solve("CreateLine", "{1,0,0}", "{3,0,0}");
            Assert.Equal(new Line(new Point3d(-1, 0, 0), new Point3d(3, 0, 0)), One<Line>(c, 0));
            Click(c, Token(8888));
            Assert.Equal(new Line(new Point3d(1, 0, 0), new Point3d(3, 0, 0)), One<Line>(c, 0));
        }

        [Fact]
        public void Vector3dIsParallelGivesOneMinusOneOrZero()
        {
            Host.NewDocuments();
            Assert.Equal(1, One<int>(Host.Solve("Vector3d_IsParallel", "{1,0,0}", "{2,0,0}"), 0));
            Assert.Equal(-1, One<int>(Host.Solve("Vector3d_IsParallel", "{1,0,0}", "{-3,0,0}"), 0));
            Assert.Equal(0, One<int>(Host.Solve("Vector3d_IsParallel", "{1,0,0}", "{0,1,0}"), 0));
        }

        [Fact]
        public void SetPtXyzReplacesOnlyTheGivenCoordinates()
        {
            Host.NewDocuments();
            var c = Host.Solve("SetPt_XYZ", "{1,2,3}", "7.5", "-", "-");
            Assert.Equal(new Point3d(7.5, 2, 3), One<Point3d>(c, 0));
        }

        [Fact]
        public void SetPtXyzMenuTextBoxStoresThePrecisionWhenClicked()
        {
            Host.NewDocuments();
            var c = Host.Solve("SetPt_XYZ", "{1,2,3}", "7.5", "-", "-");
            var menu = new ContextMenuStrip();
            c.AppendMenuItems(menu);
            var format = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == Token(2754));
            var box = (ToolStripTextBox)format.DropDownItems[0];
            box.Text = "-2";
            box.PerformClick();
            Assert.Equal("2", c.GetValue(Token(2754), (string)null));
            Assert.Equal(Token(2754), c.Message);
            // The format text is a hidden string, so the rounding itself cannot be read here: the point
            // comes out whole either way.
            Host.Resolve(c);
            Assert.Single(Host.Out(c, 0));
        }
    }
}
