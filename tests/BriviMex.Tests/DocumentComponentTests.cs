/*
 * Drives the plug-in's document components the way a person would. Host makes a fresh Rhino and
 * Grasshopper document, a component is solved with panel inputs, and its canvas buttons are
 * pressed by reading each button's private rectangle and clicking its centre. Modal dialogs that
 * these clicks open are answered by a WinForms timer, which must be started beforehand and hands
 * each newly shown window to the next queued step. The Rhino document, the two curve ids and the
 * timer are static. The tests therefore rely on the assembly attribute in Host, which runs them
 * one at a time, and on Dispose stopping the timer.
 */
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
    public class DocumentComponentTests : IDisposable
    {
        /// <summary>The answering timer stops with its test, so it answers no later test's windows.</summary>
        public void Dispose() => driver?.Stop();

        static RhinoDoc doc;
        /// <summary>
        /// Ids of the two parallel lines TwoCurves adds: A runs along y = 0 from x 0 to 10, and B
        /// runs along y = 5.
        /// </summary>
        static Guid A, B;

        static void TwoCurves()
        {
            doc = Host.NewDocuments();
            A = doc.Objects.AddLine(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
            B = doc.Objects.AddLine(new Line(new Point3d(0, 5, 0), new Point3d(10, 5, 0)));
        }

        /// <summary>
        /// Adds an axis-aligned box brep spanned by two opposite corners and returns its id; for
        /// example, (0,0,0) to (4,2,3) is 4 along x, 2 along y and 3 high.
        /// </summary>
        static Guid AddBox(double x0, double y0, double z0, double x1, double y1, double z1) =>
            RhinoDoc.ActiveDoc.Objects.AddBrep(new Box(new BoundingBox(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1))).ToBrep());

        /// <summary>Lays the component out away from its panels and clicks the middle of the named button rectangle.</summary>
        static void Click(GH_Component c, string button)
        {
            var a = c.Attributes;
            a.Pivot = new PointF(400, 300);
            // Layout must run after the pivot changes so the button rectangles are recomputed
            // before they are read.
            a.PerformLayout();
            // The rectangle is read by name from a private instance field of the attributes
            // object; a wrong name makes GetField return null, and the call then throws.
            var r = (RectangleF)a.GetType().GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a);
            // For example, a rectangle at (410, 320) sized 60 by 20 is clicked at (440, 330).
            Instances.DocumentEditor.Canvas.ClickAt(new PointF(r.X + r.Width / 2, r.Y + r.Height / 2));
        }

        /// <summary>
        /// Static so that Dispose and the next WhenShown call can stop a timer started earlier.
        /// </summary>
        static System.Windows.Forms.Timer driver;
        /// <summary>
        /// Collects windows shown after the queued steps ran out; a test clears it first and
        /// asserts that it stays empty.
        /// </summary>
        static readonly List<Form> unexpected = new List<Form>();
        /// <summary>
        /// The queue of the latest WhenShown call, kept so a test can check that every step was
        /// used.
        /// </summary>
        static Queue<Action<Form>> pending;

        /// <summary>
        /// Answers the modal windows the code opens, in turn, as a person would: each step gets the next window
        /// that shows (a WinForms timer runs inside the window's own message loop). A window beyond the steps
        /// is closed and kept in <see cref="unexpected"/>.
        /// </summary>
        static void WhenShown(params Action<Form>[] steps)
        {
            // Stopping the earlier timer keeps two drivers from both answering the same window.
            driver?.Stop();
            var queue = pending = new Queue<Action<Form>>(steps);
            // Windows already handed to a step are remembered, so a window still open on a later
            // tick is not answered twice.
            var done = new HashSet<Form>();
            driver = new System.Windows.Forms.Timer { Interval = 30 };
            driver.Tick += (s, e) =>
            {
                // LastOrDefault takes the most recently opened modal window, so a confirmation
                // opened over a dialog is answered before the dialog.
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !done.Contains(f));
                if (form == null) return;
                done.Add(form);
                // Once the steps run out, the default step records the window and closes it.
                Action<Form> step = queue.Count > 0 ? queue.Dequeue() : f => { unexpected.Add(f); f.Close(); };
                form.BeginInvoke(new Action(() => step(form)));  // not inside Tick: a window the step opens must let the timer run
            };
            driver.Start();
        }

        /// <summary>
        /// Searches the whole control tree, direct children of type T first and then the children
        /// of each child, so controls nested inside panels are found.
        /// </summary>
        static IEnumerable<T> All<T>(Control c) where T : Control =>
            c.Controls.OfType<T>().Concat(c.Controls.Cast<Control>().SelectMany(All<T>));

        [Fact]
        public void SelectGuidSelectsAndDeselectsTheInput()
        {
            TwoCurves();
            // Both ids go in as one semicolon-separated text value on one panel.
            var c = Host.Solve("SelectGuid", A + ";" + B);
            Click(c, "butonBounds");
            // The two false arguments leave lights and grips out of the selected objects; both
            // curves must be selected.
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
            // IsNormal means A is visible and unlocked again.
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
            // The click only schedules a solution, so A still exists until RunScheduledSolution
            // runs it; that call returns true because a solution was pending.
            Assert.NotNull(doc.Objects.Find(A));
            Assert.True(Host.Document.RunScheduledSolution());
            Assert.Null(doc.Objects.Find(A));
            Assert.NotNull(doc.Objects.Find(B));

            Click(c, "restoreButtonBounds");
            // Restoring adds a new object rather than reviving A's id, so it is found by its end
            // point (10,0,0), which only A had; a count of 2 shows nothing extra was added.
            Assert.Equal(2, doc.Objects.Count);
            Assert.Contains(doc.Objects, o => o.Id != B && ((Curve)o.Geometry).PointAtEnd == new Point3d(10, 0, 0));
        }

        [Fact]
        public void GeometryLocationGivesTheCentreOfTheBox()
        {
            Host.NewDocuments();
            var id = AddBox(0, 0, 2, 4, 6, 10);
            var c = Host.Solve("Geometry_Location", id.ToString());
            // The box from (0,0,2) to (4,6,10) has its centre at ((0+4)/2, (0+6)/2, (2+10)/2) =
            // (2,3,6).
            Assert.Equal(new Point3d(2, 3, 6), Host.OutValues<Point3d>(c, 0).Single());
        }

        [Fact]
        public void GeometryLocationOfAMissingObjectIsEmpty()
        {
            Host.NewDocuments();
            // A random id matches no object, so the output gets no item at all.
            var c = Host.Solve("Geometry_Location", Guid.NewGuid().ToString());
            Assert.Empty(Host.Out(c, 0));
        }

        [Fact]
        public void ObjectTypeFiltersGivesTheCheckedTypesAsCodesOrNames()
        {
            Host.NewDocuments();
            var c = Host.Solve("ObjectTypeFilters", "false");
            // The double click below targets the content box, so the component needs a known
            // layout first.
            c.Attributes.Pivot = new PointF(400, 300);
            c.Attributes.PerformLayout();
            // The step is queued before the double click, which opens the modal type dialog and
            // returns only after the step presses OK.
            WhenShown(form =>
            {
                var list = All<CheckedListBox>(form).Single();
                list.SetItemChecked(list.Items.IndexOf("Curve"), true);
                list.SetItemChecked(list.Items.IndexOf("Brep"), true);
                All<Button>(form).Single(b => b.DialogResult == DialogResult.OK).PerformClick();
            });
            Instances.DocumentEditor.Canvas.DoubleClickAt(((GH_ComponentAttributes)c.Attributes).ContentBox.Location + new SizeF(40, 10));
            // Checked types come out as Rhino ObjectType values: Curve is 4 and Brep is 16.
            Assert.Equal(new[] { "4", "16" }, Host.Out(c, 0));

            // The menu item switches the output from codes to type names.
            Example.Program.ClickMenu(c, "Output Codes");
            Assert.Equal(new[] { "Curve", "Brep" }, Host.Out(c, 0));

            c.Params.Input[0].RemoveAllSources();
            Example.Program.SetInputs(c, new[] { "true" });
            Host.Resolve(c);
            Assert.Empty(Host.Out(c, 0));
            // Feeding true empties the output and clears the stored Curve check: GetValue reads
            // false even though its default is true.
            Assert.False(c.GetValue("Curve", true));
        }

        /// <summary>
        /// The true argument asks for an accurate bounding box rather than a loose one.
        /// </summary>
        static BoundingBox BoxOf(Guid id) => RhinoDoc.ActiveDoc.Objects.Find(id).Geometry.GetBoundingBox(true);

        /// <summary>
        /// Points are compared within a distance of 1e-6, since transforms leave tiny rounding
        /// errors.
        /// </summary>
        static void Near(Point3d expected, Point3d actual) => Assert.True(expected.DistanceTo(actual) < 1e-6, $"{expected} != {actual}");

        [Fact]
        public void AddGeometryPastesGroupedCopiesStandingOnThePoints()
        {
            Host.NewDocuments();
            var box = AddBox(0, 0, 0, 4, 2, 3);
            // Inputs in order: run switch, source id, target points, then two ranges, the last of
            // which is the rotation in degrees, as the next test shows.
            var c = Host.Solve("AddGeometry", "true", box.ToString(), "{10,0,0};{20,0,0}", "1 To 1", "0 To 0");
            var ids = Host.OutValues<Guid>(c, 0);
            Assert.Equal(2, ids.Count);
            // Each copy stands centred on its point: the 4 by 2 footprint centred at (10,0) gives
            // a min of (8,-1,0), and the 3 high copy at (20,0) reaches a max of (22,1,3).
            Near(new Point3d(8, -1, 0), BoxOf(ids[0]).Min);
            Near(new Point3d(22, 1, 3), BoxOf(ids[1]).Max);
            // Both copies must share one group, and that group must be the only one in the
            // document.
            var groups = ids.Select(id => RhinoDoc.ActiveDoc.Objects.Find(id).Attributes.GetGroupList().Single()).Distinct();
            Assert.Single(groups);
            Assert.Equal(1, RhinoDoc.ActiveDoc.Groups.Count);
        }

        [Fact]
        public void AddGeometryRotatesByDegreesAndItsSwitchLeavesTheCopiesUngrouped()
        {
            Host.NewDocuments();
            var box = AddBox(0, 0, 0, 4, 2, 3);
            var c = Example.Program.CreateComponent(Host.PlugIn, "AddGeometry");
            // Switch is clicked before the component is added and solved, so the first solution
            // already runs without grouping.
            Example.Program.ClickMenu(c, "Switch");
            Host.Document.AddObject(c, false);
            Example.Program.SetInputs(c, new[] { "true", box.ToString(), "{10,0,0}", "1 To 1", "90 To 90" });
            Host.Document.NewSolution(false);
            var b = BoxOf(Host.OutValues<Guid>(c, 0).Single());
            // Turning 90 degrees swaps the 4 by 2 footprint to 2 by 4, so around (10,0) it spans x
            // 9 to 11 and y -2 to 2.
            Near(new Point3d(9, -2, 0), b.Min);
            Near(new Point3d(11, 2, 3), b.Max);
            Assert.Equal(0, RhinoDoc.ActiveDoc.Groups.Count);
        }

        [Fact]
        public void AddGeometrysPutsTheCopiesOfOneSourceInOneBranch()
        {
            Host.NewDocuments();
            var box = AddBox(0, 0, 0, 4, 2, 3);
            var c = Host.Solve("AddGeometrys", "true", box.ToString(), "{10,0,0};{20,0,0}", "1 To 1", "0 To 0");
            var output = c.Params.Output[0].VolatileData;
            // Copies of one source share one path even with two target points.
            Assert.Equal(1, output.PathCount);
            var ids = Host.OutValues<Guid>(c, 0);
            Assert.Equal(2, ids.Count);
            // Order inside the branch is not asserted, so the copy with the smallest min x is
            // taken: the one at (10,0,0), with min (8,-1,0).
            Near(new Point3d(8, -1, 0), BoxOf(ids.OrderBy(id => BoxOf(id).Min.X).First()).Min);
        }

        static GH_Component TransformBox(Guid box, bool grouping)
        {
            var c = Example.Program.CreateComponent(Host.PlugIn, "Transform_RhinoObject");
            // With grouping off, the named menu item is clicked once, before the component is
            // added.
            if (!grouping) Example.Program.ClickMenu(c, "Lanlalor_Duplicate_Originalobject");
            Host.Document.AddObject(c, false);
            // SetInputs fills only the first two inputs; the transform input gets a parameter of
            // its own.
            Example.Program.SetInputs(c, new[] { "true", box.ToString() });
            var xform = new Grasshopper.Kernel.Parameters.Param_Transform();
            // Persistent data on the parameter: a translation of 10 along x.
            xform.SetPersistentData(new Grasshopper.Kernel.Types.GH_Transform(Transform.Translation(10, 0, 0)));
            Host.Document.AddObject(xform, false);
            c.Params.Input[2].AddSource(xform);
            Host.Document.NewSolution(false);
            return c;
        }

        [Fact]
        public void TransformRhinoObjectAddsAGroupedMovedCopy()
        {
            Host.NewDocuments();
            var box = AddBox(0, 0, 0, 4, 2, 3);
            var id = Host.OutValues<Guid>(TransformBox(box, true), 0).Single();
            Assert.NotEqual(box, id);
            // The copy's box min moves from (0,0,0) to (10,0,0), while the source box stays where
            // it was.
            Near(new Point3d(10, 0, 0), BoxOf(id).Min);
            Near(new Point3d(0, 0, 0), BoxOf(box).Min);
            Assert.Equal("Transform_Object_0", RhinoDoc.ActiveDoc.Objects.Find(id).Name);
            // The copy is named Transform_Object_0, and group index 0 holds only the copy.
            Assert.Single(RhinoDoc.ActiveDoc.Groups.GroupMembers(0));
        }

        [Fact]
        public void TransformRhinoObjectMenuOffOutputsTheCopyWithoutGroup()
        {
            Host.NewDocuments();
            var box = AddBox(0, 0, 0, 4, 2, 3);
            var c = TransformBox(box, false);
            var id = Host.OutValues<Guid>(c, 0).Single();
            Near(new Point3d(10, 0, 0), BoxOf(id).Min);
            // The document holds just the source and one copy, with no group.
            Assert.Equal(2, RhinoDoc.ActiveDoc.Objects.Count);
            Assert.Equal(0, RhinoDoc.ActiveDoc.Groups.Count);
        }

        [Fact]
        public void TransformRhinoObjectPassesAnEmptyBranchOfIds()
        {
            Host.NewDocuments();
            var box = AddBox(0, 0, 0, 4, 2, 3);
            var c = TransformBox(box, true);
            var ids = new Grasshopper.Kernel.Parameters.Param_Guid();
            ids.PersistentData.Append(new Grasshopper.Kernel.Types.GH_Guid(box), new Grasshopper.Kernel.Data.GH_Path(0));
            // Path {0} carries the box id, and EnsurePath adds an empty path {1}.
            ids.PersistentData.EnsurePath(1);
            Host.Document.AddObject(ids, false);
            c.Params.Input[1].RemoveAllSources();
            c.Params.Input[1].AddSource(ids);
            Host.Resolve(c);
            // No warning or error is raised; the empty branch still yields an output path, so two
            // paths hold one copy.
            Assert.Equal(GH_RuntimeMessageLevel.Blank, c.RuntimeMessageLevel);
            Assert.Single(Host.Out(c, 0));
            Assert.Equal(2, c.Params.Output[0].VolatileData.PathCount);
        }

        [Fact]
        public void GetGuidCapturesTheSelectionGroupedByType()
        {
            doc = Host.NewDocuments();
            var line = doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(5, 0, 0)));
            var box = AddBox(0, 0, 0, 1, 1, 1);
            // Selected in the order box, then line.
            doc.Objects.Select(new[] { box, line }, true);
            var c = Host.Solve("GetGuid");
            Click(c, "bottomBand");
            Assert.True(Host.Document.RunScheduledSolution());
            var guids = c.Params.Output[0].VolatileData;
            // Ids are split into one branch per type, the curve in {0} and the brep in {1}, and
            // output 3 names the types in that same order.
            Assert.Equal(new[] { line.ToString() }, guids.get_Branch(new Grasshopper.Kernel.Data.GH_Path(0)).Cast<object>().Select(g => g.ToString()));
            Assert.Equal(new[] { box.ToString() }, guids.get_Branch(new Grasshopper.Kernel.Data.GH_Path(1)).Cast<object>().Select(g => g.ToString()));
            Assert.Equal(new[] { "Curve", "Brep" }, Host.Out(c, 3));

            // What was captured is kept with the file while the menu option is on, and dropped once it is off.
            var kept = new GH_IO.Serialization.GH_Chunk("GetGuid");
            // Writing to a chunk and reading it into a new component brings back the captured
            // types on that component's next solution.
            c.Write(kept);
            var read = Host.Solve("GetGuid");
            read.Read(kept);
            Assert.Equal(new[] { "Curve", "Brep" }, Host.Out(Host.Resolve(read), 3));
            // This menu item is clicked once here, and the chunk written afterwards has no
            // GuidName chunk at index 0.
            Example.Program.ClickMenu(c, "保留树状数据结构");
            var dropped = new GH_IO.Serialization.GH_Chunk("GetGuid");
            c.Write(dropped);
            Assert.False(dropped.ChunkExists("GuidName", 0));
        }

        [Fact]
        public void GetGuidNamesTheTypeOfEachCloudsBranch()
        {
            doc = Host.NewDocuments();
            var cloud = new PointCloud(new[] { new Point3d(1, 1, 0), new Point3d(2, 2, 0) });
            // Both clouds use the same geometry but are separate objects with separate ids.
            var first = doc.Objects.AddPointCloud(cloud);
            var second = doc.Objects.AddPointCloud(cloud);
            var line = doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(5, 0, 0)));
            doc.Objects.Select(new[] { first, second, line }, true);
            var c = Host.Solve("GetGuid");
            Click(c, "bottomBand");
            Assert.True(Host.Document.RunScheduledSolution());
            Assert.Equal(new[] { first, second, line }, Host.OutValues<Guid>(c, 0));
            // Each cloud gets its own entry and its own type name.
            Assert.Equal(new[] { "PointSet", "PointSet", "Curve" }, Host.Out(c, 3));

            // An object deleted since it was picked is left out; the others stay on the outputs.
            doc.Objects.Delete(second, true);
            Assert.Equal(new[] { first, line }, Host.OutValues<Guid>(Host.Resolve(c), 0));
            Assert.Equal(new[] { "PointSet", "Curve" }, Host.Out(c, 3));
        }

        [Fact]
        public void GetGuidTopButtonKeepsThePickOrder()
        {
            doc = Host.NewDocuments();
            var first = doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(5, 0, 0)));
            var second = doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(0, 5, 0)));
            var c = Host.Solve("GetGuid");
            // The top button toggles a mode in which the picks made after it are kept in order.
            Click(c, "topBand");
            try
            {
                doc.Objects.Select(second, true);
                doc.Objects.Select(first, true);
                Click(c, "bottomBand");
                Host.Document.RunScheduledSolution();
                // Selecting second before first yields that order, not the order in which the
                // lines were added.
                Assert.Equal(new[] { second, first }, Host.OutValues<Guid>(c, 0));
            }
            finally { Click(c, "topBand"); }
        }

        /// <summary>
        /// Looks up one of the plug-in's texts by number, so buttons and menu items are found by
        /// the same text the plug-in shows.
        /// </summary>
        static string Token(int id) => StringTable.Default.p3FUn4AA20(id);

        /// <summary>
        /// Single throws when no button, or more than one, has the text.
        /// </summary>
        static void PressButton(Form form, string text) => All<Button>(form).Single(b => b.Text == text).PerformClick();

        /// <summary>Stores the input as a named set through SaveGuid's dialog (and answers its confirmation, if shown).</summary>
        static void StoreSet(GH_Component c, string name, bool confirmation)
        {
            var steps = new List<Action<Form>>
            {
                form =>
                {
                    // The name dialog must contain exactly one text box.
                    All<TextBox>(form).Single().Text = name;
                    PressButton(form, Token(33152));
                },
            };
            // When a confirmation window is expected, its first button is pressed.
            if (confirmation) steps.Add(box => All<Button>(box).First().PerformClick());
            // The steps are queued before the click, because the click opens the modal dialog and
            // returns only after it closes.
            WhenShown(steps.ToArray());
            Click(c, "buttonBounds");
        }

        /// <summary>Chooses the stored sets with these names in SaveGuid's dialog and saves them to the output.</summary>
        static void ChooseSets(GH_Component c, params string[] names)
        {
            WhenShown(form =>
            {
                foreach (ListViewItem item in All<ListView>(form).Single().Items)
                    item.Selected = names.Contains(item.SubItems[1].Text);
                PressButton(form, Token(29464));
            });
            Click(c, "buttonBounds");
        }

        [Fact]
        public void SaveGuidStoresAndOutputsChosenSetsThatSurviveWriteAndRead()
        {
            TwoCurves();
            var c = Host.Solve("SaveGuid", A + ";" + B);
            StoreSet(c, "pair", true);
            // An empty queue shows that both the name dialog and the confirmation were shown.
            Assert.Empty(pending);
            // Storing a set alone puts nothing on the output.
            Assert.Empty(Host.Out(c, 0));
            ChooseSets(c, "pair");
            Assert.Equal(new[] { A.ToString(), B.ToString() }, Host.Out(c, 0));

            var archive = new GH_IO.Serialization.GH_Chunk("SaveGuid");
            c.Write(archive);
            var read = Host.Solve("SaveGuid");
            read.Read(archive);
            // The read copy outputs the chosen set on its first solution, so the choice is written
            // along with the sets.
            Assert.Equal(new[] { A.ToString(), B.ToString() }, Host.Out(Host.Resolve(read), 0));
            ChooseSets(read, "pair");
            Assert.Equal(new[] { A.ToString(), B.ToString() }, Host.Out(read, 0));
        }

        [Fact]
        public void SaveGuidMenuOptionTurnsTheConfirmationOffAndAGripIsStoredByItsOwner()
        {
            TwoCurves();
            var curve = doc.Objects.Find(A);
            curve.GripsOn = true;
            var grip = curve.GetGrips()[1];
            var c = Host.Solve("SaveGuid", grip.Id.ToString());
            // Cleared before the menu click, so only windows from this test count.
            unexpected.Clear();
            Example.Program.ClickMenu(c, Token(42862));
            StoreSet(c, "grip", false);
            doc.Objects.Find(A).GripsOn = false;
            doc.Objects.Find(A).GripsOn = true;
            var again = doc.Objects.Find(A).GetGrips()[1];
            // Turning grips off and on gives the grip a new id.
            Assert.NotEqual(grip.Id, again.Id);
            ChooseSets(c, "grip");
            // The stored set yields the grip at index 1 of A under its new id, and no confirmation
            // window appeared.
            Assert.Equal(new[] { again.Id.ToString() }, Host.Out(c, 0));
            Assert.Empty(unexpected);
        }

        static void Input(GH_Component c, string value)
        {
            // The old source is removed first, so the new value replaces the input instead of
            // being added to it.
            c.Params.Input[0].RemoveAllSources();
            Example.Program.SetInputs(c, new[] { value });
            Host.Resolve(c);
        }

        // SaveGuid on the second grip of curve A, after one click on its menu toggle.
        static GH_Component SaveGuidOnAGripOfA(out string grip)
        {
            TwoCurves();
            doc.Objects.Find(A).GripsOn = true;
            grip = doc.Objects.Find(A).GetGrips()[1].Id.ToString();
            var c = Host.Solve("SaveGuid", grip);
            Example.Program.ClickMenu(c, Token(42862));
            return c;
        }

        [Fact]
        public void SaveGuidForgetsTheGripsOfAReplacedOrRemovedSet()
        {
            var c = SaveGuidOnAGripOfA(out var grip);
            StoreSet(c, "set", false);
            Input(c, A + ";" + B);
            // Storing under the used name 'set' again is told to answer one more window after the
            // name dialog.
            StoreSet(c, "set", true);
            ChooseSets(c, "set");
            Assert.Equal(new[] { A.ToString(), B.ToString() }, Host.Out(c, 0));

            Input(c, grip);
            StoreSet(c, "set", true);
            WhenShown(form =>
            {
                // The first stored set is selected, and the dialog's button with that table text
                // is pressed.
                All<ListView>(form).Single().Items[0].Selected = true;
                PressButton(form, Token(9816));
            });
            Click(c, "buttonBounds");
            Input(c, A + ";" + B);
            // Storing under 'set' after that needs no extra window, and choosing it gives only A
            // and B, with no grip left over.
            StoreSet(c, "set", false);
            ChooseSets(c, "set");
            Assert.Equal(new[] { A.ToString(), B.ToString() }, Host.Out(c, 0));
        }

        [Fact]
        public void SaveGuidKeepsTheGripForASecondSaveAndRestoresPastADeletedOwner()
        {
            var c = SaveGuidOnAGripOfA(out var grip);
            StoreSet(c, "one", false);
            StoreSet(c, "two", false);
            ChooseSets(c, "two");
            // The grip stored under a second name still comes out with its id when that name is
            // chosen.
            Assert.Equal(new[] { grip }, Host.Out(c, 0));

            // A set whose owner was deleted keeps the owner's id; the other chosen sets are output too.
            Input(c, B.ToString());
            StoreSet(c, "pair", false);
            doc.Objects.Delete(A, true);
            ChooseSets(c, "one", "pair");
            // With A deleted, set 'one' gives A's own id in place of its grip, followed by B from
            // 'pair'.
            Assert.Equal(new[] { A.ToString(), B.ToString() }, Host.Out(c, 0));
        }
    }
}
