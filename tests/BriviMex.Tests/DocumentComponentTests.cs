using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>Issue 7: components that act on the Rhino document, through their canvas buttons and dialogs.</summary>
    public class DocumentComponentTests
    {
        static RhinoDoc doc;
        static Guid A, B;

        static void TwoCurves()
        {
            doc = Host.NewDocuments();
            A = doc.Objects.AddLine(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
            B = doc.Objects.AddLine(new Line(new Point3d(0, 5, 0), new Point3d(10, 5, 0)));
        }

        static Guid AddBox(double x0, double y0, double z0, double x1, double y1, double z1) =>
            RhinoDoc.ActiveDoc.Objects.AddBrep(new Box(new BoundingBox(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1))).ToBrep());

        /// <summary>Lays the component out away from its panels and clicks the middle of the named button rectangle.</summary>
        static void Click(GH_Component c, string button)
        {
            var a = c.Attributes;
            a.Pivot = new PointF(400, 300);
            a.PerformLayout();
            var r = (RectangleF)a.GetType().GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a);
            Instances.DocumentEditor.Canvas.ClickAt(new PointF(r.X + r.Width / 2, r.Y + r.Height / 2));
        }

        /// <summary>
        /// Answers the modal windows the code opens, in turn, as a person would: each step gets the next window
        /// that shows (a WinForms timer runs inside the window's own message loop).
        /// </summary>
        static void WhenShown(params Action<Form>[] steps)
        {
            var queue = new Queue<Action<Form>>(steps);
            var done = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 30 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !done.Contains(f));
                if (form == null) return;
                done.Add(form);
                queue.Dequeue()(form);
                if (queue.Count == 0) timer.Stop();
            };
            timer.Start();
        }

        static IEnumerable<T> All<T>(Control c) where T : Control =>
            c.Controls.OfType<T>().Concat(c.Controls.Cast<Control>().SelectMany(All<T>));

        [Fact]
        public void SelectGuidSelectsAndDeselectsTheInput()
        {
            TwoCurves();
            var c = Host.Solve("SelectGuid", A + ";" + B);
            Click(c, "butonBounds");
            Assert.Equal(2, doc.Objects.GetSelectedObjects(false, false).Count());
            Click(c, "butonBounds_2");
            Assert.Empty(doc.Objects.GetSelectedObjects(false, false));
        }

        [Fact]
        public void HideGuidHidesThenShowsOnlyTheInput()
        {
            TwoCurves();
            var c = Host.Solve("HideGuid", A.ToString());
            Click(c, "inputButtonBounds");
            Assert.True(doc.Objects.Find(A).IsHidden);
            Assert.False(doc.Objects.Find(B).IsHidden);
            Click(c, "outputButtonBounds");
            Assert.True(doc.Objects.Find(A).IsNormal);
        }

        [Fact]
        public void LockGuidLocksThenUnlocks()
        {
            TwoCurves();
            var c = Host.Solve("LockGuid", A.ToString());
            Click(c, "leftButtonBounds");
            Assert.True(doc.Objects.Find(A).IsLocked);
            Assert.False(doc.Objects.Find(B).IsLocked);
            Click(c, "rightButtonBounds");
            Assert.True(doc.Objects.Find(A).IsNormal);
        }

        [Fact]
        public void DeleteGuidDeletesOnTheScheduledSolutionAndRestores()
        {
            TwoCurves();
            var c = Host.Solve("DeleteGuid", A.ToString());
            Click(c, "deleteButtonBounds");
            Assert.NotNull(doc.Objects.Find(A));
            Assert.True(Host.Document.RunScheduledSolution());
            Assert.Null(doc.Objects.Find(A));
            Assert.NotNull(doc.Objects.Find(B));

            Click(c, "restoreButtonBounds");
            Assert.Equal(2, doc.Objects.Count);
            Assert.Contains(doc.Objects, o => o.Id != B && ((Curve)o.Geometry).PointAtEnd == new Point3d(10, 0, 0));
        }

        [Fact]
        public void GeometryLocationGivesTheBottomCentreOfTheBox()
        {
            Host.NewDocuments();
            var id = AddBox(0, 0, 2, 4, 6, 10);
            var c = Host.Solve("Geometry_Location", id.ToString());
            Assert.Equal(new Point3d(2, 3, 2), Host.OutValues<Point3d>(c, 0).Single());
        }

        [Fact]
        public void GeometryLocationOfAMissingObjectIsEmpty()
        {
            Host.NewDocuments();
            var c = Host.Solve("Geometry_Location", Guid.NewGuid().ToString());
            Assert.Empty(Host.Out(c, 0));
        }

        [Fact]
        public void ObjectTypeFiltersGivesTheCheckedTypesAsCodesOrNames()
        {
            Host.NewDocuments();
            var c = Host.Solve("ObjectTypeFilters", "false");
            c.Attributes.Pivot = new PointF(400, 300);
            c.Attributes.PerformLayout();
            WhenShown(form =>
            {
                var list = All<CheckedListBox>(form).Single();
                list.SetItemChecked(list.Items.IndexOf("Curve"), true);
                list.SetItemChecked(list.Items.IndexOf("Brep"), true);
                All<Button>(form).Single(b => b.DialogResult == DialogResult.OK).PerformClick();
            });
            Instances.DocumentEditor.Canvas.DoubleClickAt(((GH_ComponentAttributes)c.Attributes).ContentBox.Location + new SizeF(40, 10));
            Assert.Equal(new[] { "4", "16" }, Host.Out(c, 0));

            Example.Program.ClickMenu(c, "Output Codes");
            Assert.Equal(new[] { "Curve", "Brep" }, Host.Out(c, 0));

            c.Params.Input[0].RemoveAllSources();
            Example.Program.SetInputs(c, new[] { "true" });
            Host.Resolve(c);
            Assert.Empty(Host.Out(c, 0));
            Assert.False(c.GetValue("Curve", true));
        }
    }
}
